// The host's part: the scenes and prefabs of the game, built in code with the game's classes wired as a scene would
// wire them. Scene 0 is the phone app. Each part registers its own scenes and prefabs.
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        PhoneScene.Register();      // scene 0 "Phone" and the phone's prefabs
        Adventure.Register();       // "SplashScreen", "LoadingScene", "LoadingScene-Glitch", "Level1" and the world's prefabs
        Characters.Register();      // the player character and NPC prefabs
        DialogUI.Register();        // subtitle, bubbles, choice menu, tutorial prompt, main canvas, debug and settings UI
    }
}
