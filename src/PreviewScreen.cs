using UnityEngine;
using UnityEngine.UI;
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

    [SerializeField] private Image image;
    [SerializeField] private Text nameText;

    private bool _isShowing = false;

    public bool isShowing { get { return _isShowing; } }

    /// <summary>
    /// Opens the preview of the entry with this id in the database of its type.
    /// </summary>
    public void Show(AttachmentButton.AttachmentType type, string id)
    {
        DatabaseEntry entry = AttachmentButton.GetEntry(type, id);
        image.sprite = AttachmentButton.GetImage(entry);
        nameText.text = entry != null ? entry.name : id;
        gameObject.SetActive(true);
        _isShowing = true;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        _isShowing = false;
    }
}
