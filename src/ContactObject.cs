/*
 * Displays one contact row: the name, a preview of the last message, an image and an unread
 * marker. The character key is kept separately from the displayed name. Taps are forwarded to
 * FlipperGameManager.main, which must exist for the mark-as-read and select methods. The _unread
 * and _init flags let the mark methods skip repeated calls while still always running the first
 * one.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContactObject : MonoBehaviour
{
    [SerializeField] private Text nameText;
    [SerializeField] private Text previewText;
    [SerializeField] private Image previewImage;
    [SerializeField] public Image unreadImage;

    private bool _unread = false;
    private bool _init = false;

    private string _characterName = string.Empty;

    public string characterName { get { return _characterName; } }

    public void UpdatePreviewText(string text)
    {
        if (previewText == null) { return; }

        // Keeps only the text between the first and second ']'. "[img=cat]hello" shows "hello",
        // while "[a]x[b]y" shows "x[b".
        if (text.Contains("]"))
        {
            text = text.Split(']')[1];
        }

        previewText.text = text;
    }

    public void MarkMessageAsRead()
    {
        // !_init makes the first call run even when the row was never marked unread, so the icon
        // is hidden at least once.
        if(_unread || !_init)
        {
            if(FlipperGameManager.main.gameState.unreadMessageNames.Contains(characterName))
            {
                FlipperGameManager.main.gameState.unreadMessageNames.Remove(characterName);
            }
            unreadImage.gameObject.SetActive(false);
            _unread = false;
            _init = true;
        }
    }

    /// <summary>
    /// Same pattern as MarkMessageAsRead, but it clears the contact-level unread list instead of
    /// the message list.
    /// </summary>
    public void MarkContactAsRead()
    {
        if(_unread || !_init)
        {
            if(FlipperGameManager.main.gameState.unreadContactNames.Contains(characterName))
            {
                FlipperGameManager.main.gameState.unreadContactNames.Remove(characterName);
            }
            unreadImage.gameObject.SetActive(false);
            _unread = false;
            _init = true;
        }
    }

    public void MarkAsUnread()
    {
        if (!_unread || !_init)
        {
            unreadImage.gameObject.SetActive(true);
            _unread = true;
            _init = true;
        }
    }

    public void UpdatePreviewImage(Sprite image)
    {
        // A null sprite is ignored and the previous preview stays.
        if (image != null)
        {
            previewImage.sprite = image;
        }
    }

    public void SetCharacterName(string character)
    {
        _characterName = character;
    }

    public string GetDisplayName()
    {
        return nameText.text;
    }

    public void SetDisplayName(string displayName)
    {
        nameText.text = displayName;
    }

    public void SelectContact()
    {
        CharacterChatController controller = FlipperGameManager.main.GetControllerForCharacter(_characterName);

        // The message is marked read only when a controller exists and has not reached a choice;
        // the transition to the chat screen happens in every case.
        if (controller != null && !controller.currentChoiceReached)
        {
            MarkMessageAsRead();
        }
        else { }
        FlipperGameManager.main.TransitionToChatScreen(this);
    }

    /// <summary>
    /// Opens the contact's profile screen, then clears the contact's unread state.
    /// </summary>
    public void SelectContactAlt()
    {
        //here we will bring us to the contact physical profile
        FlipperGameManager.main.TransitionToInfoScreen(this);
        FlipperGameManager.main.PrepInfoScreen(characterName, false);
        MarkContactAsRead();
    }

}
