// The host's part: the scenes and prefabs of the game, built in code with the game's classes wired as a scene would
// wire them. Scene 0 is the phone app.
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        Host.RegisterScene("Phone", () => { });
    }
}
