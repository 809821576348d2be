using UnityEngine;

/// <summary>
/// The phone's home screen. Each app button carries a badge that shows while the game state holds
/// something unread for it.
/// </summary>
public class MainMenuManager : MonoBehaviour
{
    [Header("Unread Badges")]
    public GameObject contactsBadge;
    public GameObject messagesBadge;
    public GameObject alertsBadge;
    public GameObject attachmentsBadge;

    /// <summary>
    /// Refreshes every badge; runs whenever the menu is shown.
    /// </summary>
    public void OnEnter()
    {
        CheckForUnreadContacts();
        CheckForUnreadMessages();
        CheckForUnreadAlerts();
        CheckForUnreadAttachments();
    }

    public void CheckForUnreadContacts()
    {
        FlipperGameState state = GameState();
        SetBadge(contactsBadge, state != null && state.unreadContactNames.Count > 0);
    }

    public void CheckForUnreadMessages()
    {
        FlipperGameState state = GameState();
        SetBadge(messagesBadge, state != null && state.unreadMessageNames.Count > 0);
    }

    public void CheckForUnreadAlerts()
    {
        FlipperGameState state = GameState();
        SetBadge(alertsBadge, state != null && state.unreadAlerts > 0);
    }

    public void CheckForUnreadAttachments()
    {
        FlipperGameState state = GameState();
        SetBadge(attachmentsBadge, state != null && state.unreadAttachments);
    }

    static FlipperGameState GameState()
    {
        return FlipperGameManager.main != null ? FlipperGameManager.main.gameState : null;
    }

    static void SetBadge(GameObject badge, bool on)
    {
        if (badge != null)
        {
            badge.SetActive(on);
        }
    }
}
