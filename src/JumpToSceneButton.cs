/*
 * Jumps to a configured game state. Activate writes the progress string and the scene-state number
 * to global variables, rebuilds the party from up to four character IDs, resumes the enclosing
 * pause menu and loads the scene at the spawn point.
 */
using System.Collections.Generic;
using UnityEngine;

public class JumpToSceneButton : MonoBehaviour
{
    public int sceneState;
    [SceneReference]
    public string sceneName = string.Empty;
    public string spawnPoint = string.Empty;
    public string timeOfDay = string.Empty;

    [CharacterReference]
    public string member1 = string.Empty;
    [CharacterReference]
    public string member2 = string.Empty;
    [CharacterReference]
    public string member3 = string.Empty;
    [CharacterReference]
    public string member4 = string.Empty;

    [GlobalVariableBool]
    public List<string> turnFlagsOn = new List<string>();
    [GlobalVariableBool]
    public List<string> turnFlagsOff = new List<string>();

    public void Activate()
    {
        GlobalVariableManager.main.SetString("global_progress",timeOfDay);
        GlobalVariableManager.main.SetInt("global_scenestate",sceneState);
        // The party is cleared first so the listed members replace it; empty member fields are
        // skipped.
        Party.ClearParty();

        if (!string.IsNullOrEmpty(member1))
            Party.AddToParty(member1);
        if (!string.IsNullOrEmpty(member2))
            Party.AddToParty(member2);
        if (!string.IsNullOrEmpty(member3))
            Party.AddToParty(member3);
        if (!string.IsNullOrEmpty(member4))
            Party.AddToParty(member4);

        // Requires a PauseMenu on this object or a parent; the menu is resumed before the level
        // load starts.
        GetComponentInParent<PauseMenu>().OnResume();
        LevelLoader.main.LoadLevel(sceneName,spawnPoint);
    }
}
