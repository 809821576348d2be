/*
 * Defines a database entry that holds one sprite per controller family plus a keyboard sprite,
 * keyed by an InControl action, and a singleton database that looks entries up by that action.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ControllerSpritesEntry : DatabaseEntry
{
    public Sprite genericSprite;
    public Sprite xboxOneSprite;
    public Sprite xbox360Sprite;
    public Sprite ps4Sprite;
    public Sprite ps3Sprite;
    public Sprite keyboardSprite;

    /// <summary>
    /// Key used by GetSpritesForAction; the lookup returns the first entry with this value, so
    /// later duplicates are never reached.
    /// </summary>
    public InControl.InputControlType inputMapping = InControl.InputControlType.Action1;

    public ControllerSpritesEntry()
    {

    }
}

public class ControllerButtonSpriteManager : SingletonDatabase<ControllerSpritesEntry> {
    private static ControllerButtonSpriteManager _main = null;
    public static ControllerButtonSpriteManager main {
        get { return SingletonAsset.getMain<ControllerButtonSpriteManager>(ref _main); }
    }
    /// <summary>
    /// Scans the entries in order and returns null when no entry maps the action.
    /// </summary>
    public static ControllerSpritesEntry GetSpritesForAction(InControl.InputControlType action) {
        foreach(ControllerSpritesEntry entry in main._entries) {
            if (entry.inputMapping == action) {
                return entry;
            }
        }
        return null;
    }
}
