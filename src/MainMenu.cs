using UnityEngine;

/// <summary>
/// The title menu that LevelLoader shows over the saved scene when a load does not begin it (the
/// splash boot and profile loads). Continue begins the scene behind it: the player spawns at the
/// saved spawn point and the delayed start triggers fire.
/// </summary>
public class MainMenu : MonoBehaviour
{
    bool _continued = false;

    public void Continue()
    {
        // The menu acts once.
        if (_continued) { return; }
        _continued = true;

        // Later loads (the LoadScene command, chapter jumps) begin their scene instead of showing
        // the menu again.
        LevelLoader.main.beginSceneOnLoad = true;
        LevelLoader.main.showMenuOnLoad = false;
        LevelLoader.main.BeginScene();

        Destroy(gameObject);
    }
}
