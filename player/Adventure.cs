// The host's part: see Scenes.cs.
using UnityEngine;

public static partial class Adventure
{
    public static void Register()
    {

    }
}
