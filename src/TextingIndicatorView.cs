/*
 * Configures the typing indicator for a one-to-one or group chat. In groups it shows the sender's
 * name and avatar, taken from contact knowledge when a game manager exists, and uses a left
 * padding of 27 and a top padding of 8, as ChatMessageView uses for group bubbles.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextingIndicatorView : MonoBehaviour
{
    [SerializeField] private HorizontalLayoutGroup horzGroup;
    [SerializeField] private VerticalLayoutGroup vertGroup;
    [SerializeField] private Image characterImage;
    [SerializeField] private Text characterText;

    public void Setup(bool isGroup, string characterName = "")
    {
        // The lookup runs even outside groups, where the name and image are then hidden, and it
        // uses the empty default when no name is given.
        if (FlipperGameManager.main != null)
        {
            ContactKnowledgeManager knowledge = FlipperGameManager.main.contactKnowledge;
            characterText.text = knowledge.CheckForName(characterName);
            characterImage.sprite = knowledge.CheckForImage(characterName);
        }

        characterImage.gameObject.SetActive(isGroup);
        characterText.gameObject.SetActive(isGroup);
        horzGroup.padding.left = isGroup ? 27 : 8;
        horzGroup.padding.right = isGroup ? 18 : 37;
        horzGroup.padding.top = isGroup ? 8 : 0;
        horzGroup.padding.bottom = isGroup ? 0 : 8;
    }
}
