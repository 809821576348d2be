using UnityEngine;
using System;

/// <summary>
/// Full-screen view of one attachment, opened by tapping an AttachmentButton; Back closes it.
/// </summary>
public class PreviewScreen : MonoBehaviour
{
    /// <summary>
    /// The button whose attachment is shown.
    /// </summary>
    [HideInInspector]
    public AttachmentButton button;

    private bool _isShowing = false;

    public bool isShowing { get { return _isShowing; } }

    /// <summary>
    /// Opens the preview of the entry with this id in the database of its type.
    /// </summary>
    public void Show(AttachmentButton.AttachmentType type, string id)
    {
        throw new NotImplementedException("PreviewScreen.Show: issue 5");
    }

    public void Hide()
    {
        throw new NotImplementedException("PreviewScreen.Hide: issue 5");
    }
}
