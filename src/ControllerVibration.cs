using UnityEngine;
using InControl;

/// <summary>
/// Single entry point for controller rumble; amt is the vibration amount.
/// </summary>
public static class ControllerVibration {
    public static void SetVibration(float amt) {
        InputManager.ActiveDevice.Vibrate(amt);
    }
}
