/*
 * Each frame copies the target RectTransform's width into this object's LayoutElement preferred
 * width, writing only when the two differ by more than Approximately allows.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class SetWidthOnChange : MonoBehaviour
{
    [SerializeField] private RectTransform targetTransform;

    private LayoutElement layoutElement = null;

    // Use this for initialization
    void Start()
    {
        layoutElement = GetComponent<LayoutElement>();
    }

    // Update is called once per frame
    void Update()
    {
        // With no target assigned, the preferred width is left untouched.
        if (targetTransform == null) { return; }

        if (!Mathf.Approximately(targetTransform.rect.width, layoutElement.preferredWidth))
        {
            layoutElement.preferredWidth = targetTransform.rect.width;
        }
    }

}
