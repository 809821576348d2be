// The host's part: see Scenes.cs.
using UnityEngine;

public static partial class DialogUI
{
    public static void Register()
    {

    }
}
