/*
 * Builds one chat bubble from a raw message string. Setup first runs the three Extract methods,
 * which take the [img=...], [vid=...] and [snd=...] tags out of the message through ref and
 * resolve them against the photo, video and audio databases. It then fills the single attachment
 * button and image from the resolved entries and lays out the bubble, pointer, colours and texts
 * for either a one-to-one or a group chat. The Insert methods all write into the same button and
 * image, so when several attachments are found, the last one inserted is what the button shows.
 * Unlocks go through FlipperGameManager.main only when it exists.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class ChatMessageView : MonoBehaviour
{
    [Header("Chat Bubble Components")]
    [SerializeField] private Text messageText;
    [SerializeField] private Text timestampText;
    [SerializeField] private Image profileImage;
    [SerializeField] private Text characterName;
    [SerializeField] private Image bubbleImage;
    [SerializeField] private AttachmentButton attachmentButton;
    [SerializeField] private Image attachmentImage;
    [SerializeField] private RectTransform pointerImage;
    [SerializeField] private VerticalLayoutGroup verticalGroup;

    /// <summary>
    /// Shared by the bubble and its pointer image, so both always get the same tint: the first for
    /// the player's own messages, the second for everyone else.
    /// </summary>
    private static Color PLAYER_COLOR = new Color(0.23f, 0.369f, 0.490f);
    private static Color OTHER_COLOR = new Color(0.31f, 0.541f, 0.494f);

    /// <summary>
    /// Returns the text as Setup left it, so any attachment tags have already been removed.
    /// </summary>
    public string currentMessage
    {
        get { return messageText.text; }
    }

    /// <summary>
    /// In a group chat isPlayer is overridden to false, so group bubbles always use the left
    /// alignment and the non-player colour, even for the player's own lines.
    /// </summary>
    public void Setup(string message, string charName, string timeString, bool isPlayer, bool isGroup)
    {
        HorizontalLayoutGroup layout = GetComponent<HorizontalLayoutGroup>();

        // Images, then videos, then sounds; each pass shortens message before the next. For
        // example, "hi [img=cat] there" yields the cat entry and leaves "hi  there".
        List<PhotoEntry> images = ExtractImages(ref message);
        List<VideoEntry> videos = ExtractVideos(ref message);
        List <AudioEntry> sounds = ExtractSounds(ref message);

        // A message made only of tags and whitespace hides the bubble and leaves only the
        // attachment. message must not be null, because Trim is called on it.
        if (string.IsNullOrEmpty(message.Trim()))
        {
            bubbleImage.gameObject.SetActive(false);
        }
        else
        {
            bubbleImage.gameObject.SetActive(true);
        }

        // Only tags that resolved to an entry count here; an unresolved tag is dropped from the
        // text but does not show the button.
        if (images.Count == 0 && videos.Count == 0 && sounds.Count == 0)
        {
            attachmentButton.gameObject.SetActive(false);
        }
        else
        {
            attachmentButton.gameObject.SetActive(true);
        }

        // Each insert overwrites the button's type and id. With an image and a sound, the button
        // ends as Audio while attachmentImage keeps the photo's sprite, since the audio insert
        // never touches it.
        foreach (PhotoEntry p in images) { InsertImageAttachment(p); }
        foreach(VideoEntry v in videos) { InsertVideoAttachment(v); }
        foreach (AudioEntry a in sounds) { InsertAudioAttachment(a); }

        // One-to-one chat: there is no avatar or name, and the player's bubble is pushed right by
        // a 40 left padding, mirroring 40 on the right for the other side.
        if (!isGroup)
        {
            profileImage.gameObject.SetActive(false);
            characterName.gameObject.SetActive(false);
            layout.childAlignment = isPlayer ? TextAnchor.LowerRight : TextAnchor.LowerLeft;
            layout.padding.left = isPlayer ? 40 : 8;
            layout.padding.right = isPlayer ? 8 : 40;
            layout.padding.top = 0;
            
            // Vector2.one anchors the pointer at the top-right corner and Vector2.up, which is
            // (0,1), at the top-left; the x scale of -1 mirrors the tail so it points left.
            pointerImage.anchorMax = isPlayer ? Vector2.one : Vector2.up;
            pointerImage.anchorMin = isPlayer ? Vector2.one : Vector2.up;
            pointerImage.localScale = isPlayer ? Vector3.one : new Vector3(-1, 1, 1);
            Vector2 pos = pointerImage.anchoredPosition;
            pos.x = isPlayer ? 0.5f : -0.5f;
            pos.y = -7.5f;
            pointerImage.anchoredPosition = pos;
        }
        else
        {
            // Overrides the parameter so that the alignment and colour choices at the end of Setup
            // treat group messages as coming from others.
            isPlayer = false;
            // Without a game manager the name and avatar keep whatever the prefab or an earlier
            // Setup left in them.
            if (FlipperGameManager.main != null)
            {
                ContactKnowledgeManager knowledge = FlipperGameManager.main.contactKnowledge;
                characterName.text = knowledge.CheckForName(charName);
                profileImage.sprite = knowledge.CheckForImage(charName);
            }
            
            profileImage.gameObject.SetActive(true);
            characterName.gameObject.SetActive(true);
            layout.childAlignment = TextAnchor.LowerLeft;
            layout.padding.left = 27;
            layout.padding.right = 40;
            layout.padding.top = 8;

            pointerImage.anchorMax = Vector2.up;
            pointerImage.anchorMin = Vector2.up;
            pointerImage.localScale = new Vector3(-1, 1, 1);
            Vector2 pos = pointerImage.anchoredPosition;
            pos.x = 0;
            pos.y = -7.8f;
            pointerImage.anchoredPosition = pos;
        }

        // The chained assignment gives the timestamp and the vertical group the same corner.
        timestampText.alignment = verticalGroup.childAlignment = isPlayer ? TextAnchor.UpperRight : TextAnchor.UpperLeft;
        var color = isPlayer ? PLAYER_COLOR : OTHER_COLOR;
        // The pointer must carry an Image component, or GetComponent returns null here.
        bubbleImage.color = pointerImage.GetComponent<Image>().color = color;
        messageText.text = message;
        timestampText.text = timeString;
    }

    /// <summary>
    /// Finds the first "[img=", then the first "]" after it. The name is the text between them; 5
    /// is the length of "[img=". The whole tag is removed and the loop repeats. Example:
    /// "a[img=x]b" gives openIndex 1 and closeIndex 7, the name "x", and Remove(1, 7) leaves "ab".
    /// The lookup tries GetEntryByName first and falls back to GetEntry.
    /// </summary>
    List<PhotoEntry> ExtractImages(ref string msg)
    {
        List<PhotoEntry> list = new List<PhotoEntry>();
        while (msg.Contains("[img="))
        {
            int openIndex = msg.IndexOf("[img=");
            int closeIndex = msg.IndexOf("]", openIndex);
            // An unclosed tag stops the loop and stays in the message, so it is shown as plain
            // text.
            if (closeIndex < 0) { break; }

            if (closeIndex > openIndex)
            {
                string name = msg.Substring(openIndex + 5, closeIndex - openIndex - 5);
                PhotoEntry entry = PhotoDatabase.main.GetEntryByName(name);
                if (entry == null)
                {
                    entry = PhotoDatabase.main.GetEntry(name);
                }
                if (entry != null)
                {
                    list.Add(entry);
                }
                else
                {
                    // The name is only logged; the tag is still removed below, so it vanishes from
                    // the displayed text.
                    Debug.Log("could not find image " + name);
                }
            }

            msg = msg.Remove(openIndex, (closeIndex - openIndex) + 1);
        }

        return list;
    }

    /// <summary>
    /// Same parsing as ExtractImages, for "[vid=" tags against VideoDatabase.
    /// </summary>
    List<VideoEntry> ExtractVideos(ref string msg)
    {
        List<VideoEntry> list = new List<VideoEntry>();
        while (msg.Contains("[vid="))
        {
            int openIndex = msg.IndexOf("[vid=");
            int closeIndex = msg.IndexOf("]", openIndex);
            if (closeIndex < 0) { break; }

            if (closeIndex > openIndex)
            {
                string name = msg.Substring(openIndex + 5, closeIndex - openIndex - 5);
                VideoEntry entry = VideoDatabase.main.GetEntryByName(name);
                if (entry == null)
                {
                    entry = VideoDatabase.main.GetEntry(name);
                }
                if (entry != null)
                {
                    list.Add(entry);
                }
                else
                {
                    Debug.Log("could not find video " + name);
                }
            }

            msg = msg.Remove(openIndex, (closeIndex - openIndex) + 1);
        }

        return list;
    }

    /// <summary>
    /// Same parsing as ExtractImages, for "[snd=" tags against AudioDatabase.
    /// </summary>
    List<AudioEntry> ExtractSounds(ref string msg)
    {
        List<AudioEntry> list = new List<AudioEntry>();
        while (msg.Contains("[snd="))
        {
            int openIndex = msg.IndexOf("[snd=");
            int closeIndex = msg.IndexOf("]", openIndex);
            if (closeIndex < 0) { break; }

            if (closeIndex > openIndex)
            {
                string name = msg.Substring(openIndex + 5, closeIndex - openIndex - 5);
                AudioEntry entry = AudioDatabase.main.GetEntryByName(name);
                if (entry == null)
                {
                    entry = AudioDatabase.main.GetEntry(name);
                }
                if (entry != null)
                {
                    list.Add(entry);
                }
                else
                {
                    Debug.Log("could not find sound " + name);
                }
            }

            msg = msg.Remove(openIndex, (closeIndex - openIndex) + 1);
        }

        return list;
    }

    /// <summary>
    /// Puts the photo itself on the attachment image and points the button at the entry's id.
    /// </summary>
    void InsertImageAttachment(PhotoEntry entry)
    {
        attachmentImage.sprite = entry.image;
        attachmentButton.attachmentType = AttachmentButton.AttachmentType.Photo;
        attachmentButton.id = entry.id;

        if (FlipperGameManager.main != null)
        {
            FlipperGameManager.main.UnlockPhotoID(entry.id);
        }
    }

    /// <summary>
    /// Uses the video's preview frame as the attachment image.
    /// </summary>
    void InsertVideoAttachment(VideoEntry entry)
    {
        attachmentImage.sprite = entry.previewImage;
        attachmentButton.attachmentType = AttachmentButton.AttachmentType.Video;
        attachmentButton.id = entry.id;

        if (FlipperGameManager.main != null)
        {
            FlipperGameManager.main.UnlockVideoID(entry.id);
        }
    }

    /// <summary>
    /// Sets only the button; attachmentImage is left unchanged.
    /// </summary>
    void InsertAudioAttachment(AudioEntry entry)
    {
        attachmentButton.attachmentType = AttachmentButton.AttachmentType.Audio;
        attachmentButton.id = entry.id;

        if (FlipperGameManager.main != null)
        {
            FlipperGameManager.main.UnlockAudioID(entry.id);
        }
    }

}
