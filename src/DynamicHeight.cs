using UnityEngine;

/// <summary>
/// Sizes a scroll content of the prototype chat to the height its rows add up to: ChatLog adds
/// 130 per bubble to messageHeight, ContactManager 325 per contact to contactHeight.
/// </summary>
public class DynamicHeight : MonoBehaviour
{
    public static float messageHeight = 0f;
    public static float contactHeight = 0f;

    /// <summary>
    /// Follows contactHeight when set, otherwise messageHeight.
    /// </summary>
    public bool isContactList = false;

    void Update()
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        if (rectTransform == null)
        {
            return;
        }
        Vector2 size = rectTransform.sizeDelta;
        size.y = isContactList ? contactHeight : messageHeight;
        rectTransform.sizeDelta = size;
    }
}
