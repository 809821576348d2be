/*
 * A singleton asset that holds project-wide references: UI and menu prefabs, message screens, the
 * loading and default scene names, the player prefab, a white sprite, the default spawn point and
 * the default save key. Callers read all of these through the static main accessor, which resolves
 * the asset through getMain and caches it in _main.
 */
using UnityEngine;

public class GlobalValueManager : SingletonAsset
{
    private static GlobalValueManager _main = null;
    public static GlobalValueManager main
    {
        get
        {
            // The cache is passed by reference so getMain can fill it, and the result is stored
            // again here.
            _main = getMain<GlobalValueManager>(ref _main);
            return _main;
        }
    }

    [Header("Prefabs")]
    public Subtitle defaultSubtitle;
    public DialogueBox defaultDialog;
    public TalkSelection defaultChoiceUI;
    public MainCanvas defaultMainCanvas;
    public Letterbox defaultLetterbox;

    public Animator defaultSaveCanvas;
    public Animator defaultLoadCanvas;

    public MainMenu mainMenu;
    public PauseMenu pauseMenu;

    [Header("Scene Swapping")]
    [SceneReference]
    public string loadingScene;

    [SceneReference]
    public string defaultScene;

    public PlayerCharacter playerCharacterPrefab;

    [Header("Other")]
    public Animator photoNotificationPrefab;

    public Sprite whiteSprite;

    public MessageScreen yesNoMessage;
    public MessageScreen okMessage;

    public string defaultSpawnPoint = string.Empty;

    [Header("Save / Load")]
    public string defaultSaveKey = "default";
}
