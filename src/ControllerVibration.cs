using UnityEngine;
using InControl;

/// <summary>
/// Single entry point for controller rumble.
/// </summary>
public static class ControllerVibration {
    public static void SetVibration(float amount) {
        InputManager.ActiveDevice.Vibrate(amount);
    }
}
