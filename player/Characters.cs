// The host's part: see Scenes.cs.
using UnityEngine;

public static partial class Characters
{
    public static void Register()
    {

    }
}
