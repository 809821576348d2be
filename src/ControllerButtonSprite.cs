/*
 * Picks the button icon for one input action when the object is enabled. It looks up the action's
 * sprite entry, then chooses by control mode and, in controller mode, by the InControl profile
 * family of the active device: Xbox One, Xbox 360, PlayStation 4, PlayStation 3 or generic. The
 * choice is made only in OnEnable, so a device or mode change while the object stays enabled shows
 * up only after it is re-enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;

[RequireComponent(typeof(Image))]
public class ControllerButtonSprite : MonoBehaviour
{
    public InControl.InputControlType controllerAction = InControl.InputControlType.Action1;

    void OnEnable()
    {
        ChooseSprite();
    }

    void ChooseSprite()
    {
        ControllerSpritesEntry entry = ControllerButtonSpriteManager.GetSpritesForAction(controllerAction);
        // With no entry for the action, the image is left untouched.
        if (entry != null) {
            Sprite newSprite = null;
            
            if (ControlModeManager.main.controlMode == ControlMode.Controller) {
                UnityInputDevice device = InputManager.ActiveDevice as UnityInputDevice;
                // If the active device is not a UnityInputDevice, newSprite stays null and the
                // current sprite is kept.
                if (device != null) {
                    System.Type profileType = device.Profile.GetType();
                    // Profile types are compared exactly, so a subclass of a listed profile gets
                    // the generic sprite.
                    if (profileType == typeof(XboxOneWinProfile) || profileType == typeof(XboxOneWin10Profile) || profileType == typeof(XboxOneProfile) || profileType == typeof(XboxOneMacProfile)) {
                        newSprite = entry.xboxOneSprite;
                    } else if (profileType == typeof(Xbox360WinProfile) || profileType == typeof(Xbox360MacProfile) || profileType == typeof(Xbox360LinuxProfile) || profileType == typeof(Xbox360AndroidProfile) || profileType == typeof(Xbox360AmazonProfile) || profileType == typeof(Xbox360RockCandyAndroidProfile)) {
                        newSprite = entry.xbox360Sprite;
                    } else if (profileType == typeof(PlayStation4Profile) || profileType == typeof(PlayStation4WinProfile) || profileType == typeof(PlayStation4MacUSBProfile) || profileType == typeof(PlayStation4MacBTProfile) || profileType == typeof(PlayStation4LinuxProfile) || profileType == typeof(PlayStation4AndroidProfile)) {
                        newSprite = entry.ps4Sprite;
                    } else if (profileType == typeof(PlayStation3WinProfile) || profileType == typeof(PlayStation3ShenghicWinProfile) || profileType == typeof(PlayStation3BWinProfile) || profileType == typeof(PlayStation3MacProfile) || profileType == typeof(PlayStation3LinuxProfile) || profileType == typeof(PlayStation3AndroidProfile)) {
                        newSprite = entry.ps3Sprite;
                    } else {
                        newSprite = entry.genericSprite;
                    }
                }

            } else {
                newSprite = entry.keyboardSprite;
            }

            // A null sprite in the chosen slot keeps whatever sprite the Image already shows.
            if (newSprite != null)
                GetComponent<Image>().sprite = newSprite;
        }
    }
}
