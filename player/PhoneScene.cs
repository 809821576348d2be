// The host's part: see Scenes.cs.
using UnityEngine;

public static partial class PhoneScene
{
    public static void Register()
    {
        Host.RegisterScene("Phone", () => { });
    }
}
