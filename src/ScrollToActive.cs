/*
 * Each frame, scrolls a ScrollRect vertically so the EventSystem's selected object stays in view,
 * by setting the content's local y directly.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollToActive : MonoBehaviour
{
    public EventSystem eventSystem;
    public ScrollRect scrollRect;

    void Update()
    {
        GameObject activeObject = eventSystem.currentSelectedGameObject;
        if (activeObject != null) {
            // Walks up the parents; reaching the root without meeting the scroll rect means the
            // selection is outside it, and nothing moves.
            for (Transform t = activeObject.transform; t != scrollRect.transform; t = t.parent) {
                if (t == null)
                    return;
            }
            Vector3 localPos = scrollRect.content.InverseTransformPoint(activeObject.transform.position);
            // A sum above 0 puts the item above the top of the viewport, so the content shifts to
            // bring the item to the top.
            if (localPos.y + scrollRect.content.localPosition.y > 0f) {
                Vector3 p = scrollRect.content.transform.localPosition;
                p.y = -localPos.y;
                scrollRect.content.transform.localPosition = p;
            } else if (localPos.y + scrollRect.content.localPosition.y < -(scrollRect.GetComponent<RectTransform>().sizeDelta.y) + activeObject.GetComponent<RectTransform>().sizeDelta.y) {
                Vector3 p = scrollRect.content.transform.localPosition;
                p.y = -localPos.y - (scrollRect.GetComponent<RectTransform>().sizeDelta.y) + activeObject.GetComponent<RectTransform>().sizeDelta.y;
                scrollRect.content.transform.localPosition = p;
            }
        }
    }
}
