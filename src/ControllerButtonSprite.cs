using UnityEngine;
using UnityEngine.UI;
using InControl;

[RequireComponent(typeof(Image))]
public class ControllerButtonSprite : MonoBehaviour
{
    public InControl.InputControlType controllerAction = InControl.InputControlType.Action1;

    /// <summary>
    /// The sprite is picked only on enable, so a device or mode change shows only after the object
    /// is re-enabled.
    /// </summary>
    void OnEnable()
    {
        ChooseSprite();
    }

    void ChooseSprite()
    {
        ControllerSpritesEntry entry = ControllerButtonSpriteManager.GetSpritesForAction(controllerAction);
        if (entry != null) {
            Sprite newSprite = null;
            
            if (ControlModeManager.main.controlMode == ControlMode.Controller) {
                // Devices that aren't a UnityInputDevice leave newSprite null, so the image keeps
                // its current sprite.
                UnityInputDevice device = InputManager.ActiveDevice as UnityInputDevice;
                if (device != null) {
                    // Matched by exact profile type, so subclasses and unlisted profiles fall
                    // through to the generic sprite.
                    System.Type d = device.Profile.GetType();
                    if (d == typeof(XboxOneWinProfile) || d == typeof(XboxOneWin10Profile) || d == typeof(XboxOneProfile) || d == typeof(XboxOneMacProfile)) {
                        newSprite = entry.xboxOneSprite;
                    } else if (d == typeof(Xbox360WinProfile) || d == typeof(Xbox360MacProfile) || d == typeof(Xbox360LinuxProfile) || d == typeof(Xbox360AndroidProfile) || d == typeof(Xbox360AmazonProfile) || d == typeof(Xbox360RockCandyAndroidProfile)) {
                        newSprite = entry.xbox360Sprite;
                    } else if (d == typeof(PlayStation4Profile) || d == typeof(PlayStation4WinProfile) || d == typeof(PlayStation4MacUSBProfile) || d == typeof(PlayStation4MacBTProfile) || d == typeof(PlayStation4LinuxProfile) || d == typeof(PlayStation4AndroidProfile)) {
                        newSprite = entry.ps4Sprite;
                    } else if (d == typeof(PlayStation3WinProfile) || d == typeof(PlayStation3ShenghicWinProfile) || d == typeof(PlayStation3BWinProfile) || d == typeof(PlayStation3MacProfile) || d == typeof(PlayStation3LinuxProfile) || d == typeof(PlayStation3AndroidProfile)) {
                        newSprite = entry.ps3Sprite;
                    } else {
                        newSprite = entry.genericSprite;
                    }
                }

            } else {
                // Any mode other than Controller uses the keyboard sprite.
                newSprite = entry.keyboardSprite;
            }

            // If the entry has no sprite for this case, the Image keeps whatever sprite it already
            // had.
            if (newSprite != null)
                GetComponent<Image>().sprite = newSprite;
        }
    }
}
