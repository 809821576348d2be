using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// The reply bar of the open thread: the three replies of a pending choice, staged by a tap and
/// then sent, and the photo picker that sends an attachment (FlipperGameManager.SendAttachment).
/// </summary>
public class TextInputView : MonoBehaviour
{
    /// <summary>
    /// (thread, index) when the player sends a reply; index is 1, 2 or 3 for choice1, choice2 or
    /// choice3, the value CharacterChatController.EnterChoice takes.
    /// </summary>
    public event Action<string, int> onChoiceMade;

    [SerializeField] private Text[] optionTexts;
    [SerializeField] private Text stagedText;
    [SerializeField] private GameObject textPanel;
    [SerializeField] private GameObject photoPanel;
    [SerializeField] private AttachmentButton photoOptionPrefab;

    private string _thread = string.Empty;
    private int _staged = 0;

    /// <summary>
    /// Whether the text replies are offered.
    /// </summary>
    public bool textEnabled
    {
        get { return textPanel.activeSelf; }
        set { textPanel.SetActive(value); }
    }

    /// <summary>
    /// Whether the text replies or the photo picker are offered.
    /// </summary>
    public bool textOrPhotosEnabled
    {
        get { return textPanel.activeSelf || photoPanel.activeSelf; }
    }

    /// <summary>
    /// Offers the three replies of the thread's pending choice.
    /// </summary>
    public void SetOptions(string thread, string choice1, string choice2, string choice3)
    {
        _thread = thread;
        string[] choices = { choice1, choice2, choice3 };
        for (int i = 0; i < optionTexts.Length; i++)
        {
            optionTexts[i].text = choices[i];
            optionTexts[i].transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(choices[i]));
        }
    }

    public void ClearOptions()
    {
        foreach (Text option in optionTexts)
        {
            option.text = string.Empty;
            option.transform.parent.gameObject.SetActive(false);
        }
        UnstageOption();
        textEnabled = false;
    }

    /// <summary>
    /// A tap on reply 1, 2 or 3 puts it in the field, ready to send.
    /// </summary>
    public void StageOption(int index)
    {
        if (string.IsNullOrEmpty(optionTexts[index - 1].text))
        {
            return;
        }
        _staged = index;
        stagedText.text = optionTexts[index - 1].text;
    }

    /// <summary>
    /// Sends the staged reply.
    /// </summary>
    public void SendOption()
    {
        int index = _staged;
        if (index == 0)
        {
            return;
        }
        UnstageOption();
        if (onChoiceMade != null)
        {
            onChoiceMade(_thread, index);
        }
    }

    /// <summary>
    /// Drops the reply staged for sending, if any.
    /// </summary>
    public void UnstageOption()
    {
        _staged = 0;
        stagedText.text = string.Empty;
    }

    /// <summary>
    /// Opens the picker with every unlocked photo and video, or closes it when open; a tap on one
    /// sends it into the open thread.
    /// </summary>
    public void ShowPhotoOptions()
    {
        bool open = photoPanel.activeSelf;
        HidePhotoOptions();
        if (open)
        {
            return;
        }
        FlipperGameState state = FlipperGameManager.main.gameState;
        foreach (string id in state.photoKnowledgeID)
        {
            AddPhotoOption(AttachmentButton.AttachmentType.Photo, id);
        }
        foreach (string id in state.videoKnowledgeID)
        {
            AddPhotoOption(AttachmentButton.AttachmentType.Video, id);
        }
        photoPanel.SetActive(true);
    }

    void AddPhotoOption(AttachmentButton.AttachmentType type, string id)
    {
        AttachmentButton option = Instantiate(photoOptionPrefab);
        option.transform.SetParent(photoPanel.transform, false);
        option.SetAttachment(type, id);
        option.sendOnTap = true;
    }

    public void HidePhotoOptions()
    {
        foreach (Transform child in photoPanel.transform)
        {
            Destroy(child.gameObject);
        }
        photoPanel.SetActive(false);
    }
}
