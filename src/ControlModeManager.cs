/*
 * Tracks whether the player is using a controller or keyboard and mouse, and switches modes from
 * Update when one of the detection properties reports input that frame. Each switch sets cursor
 * visibility, logs the change and raises onModeChanged with the new mode. The manager is a lazily
 * resolved singleton kept across scenes, and any extra instance destroys itself in Start.
 */
using UnityEngine;
using InControl;

public enum ControlMode { KeyboardMouse, Controller }

public class ControlModeManager : SingletonBehaviour {

    /// <summary>
    /// Starts at the enum's default value, KeyboardMouse, so the first controller input seen causes
    /// a switch and an event.
    /// </summary>
    ControlMode _controlMode;

    public delegate void ControlModeDelegate(ControlMode newMode);
    /// <summary>
    /// Raised after the mode and cursor visibility have been updated, so subscribers that read
    /// controlMode see the new value.
    /// </summary>
    public event ControlModeDelegate onModeChanged;

    static ControlModeManager _main = null;
    /// <summary>
    /// Resolved on first access through getMain with dontDestroy set, so callers never need to
    /// create the manager themselves.
    /// </summary>
    public static ControlModeManager main {
        get {
            if (_main == null) {
                getMain<ControlModeManager>(ref _main, dontDestroy: true);
            }
            return _main;
        }
    }

    public ControlMode controlMode {
        get { return _controlMode; }
    }

    /// <summary>
    /// Lets startup code resolve the singleton early without reading main.
    /// </summary>
    public static void Init() {
        if (_main == null) {
            getMain<ControlModeManager>(ref _main, dontDestroy: true);
        }
    }

    void Start() {
        // Make sure we are the main
        if (_main != this) {
            Debug.Log("Detroying ControlModeManager because it is not main!");
            Destroy(gameObject);
        }
    }

    void Update() {

        // The controller check runs first, so it wins when both report input in one frame; a
        // switch only happens when the mode differs, so the event fires once per transition.
        if (usedController) {
            if (_controlMode != ControlMode.Controller) {
                SetControllerMode();
            }
        }
        else if (usedMouseKeyboard) {
            if (_controlMode != ControlMode.KeyboardMouse) {
                SetMouseKeyboardMode();
            }
        }
    }

    void LateUpdate() {

    }

    public void SetControllerMode() {
        _controlMode = ControlMode.Controller;
        Cursor.visible = false;
        Debug.Log("Switching to Controller Mode. Type: " + InputManager.ActiveDevice.Name);

        if (onModeChanged != null) {
            onModeChanged(_controlMode);
        }
    }

    public void SetMouseKeyboardMode() {
        _controlMode = ControlMode.KeyboardMouse;
        Cursor.visible = true;
        Debug.Log("Switching to Mouse/Keyboard mode.");

        if (onModeChanged != null) {
            onModeChanged(_controlMode);
        }
    }

    bool usedController {
        get {
            // With no active device this reports no controller use.
            if (InputManager.ActiveDevice == null) {
                return false;
            }
            // True when the active device reports any button, either stick or either bumper as
            // active this frame.
            return InputManager.ActiveDevice.AnyButton.State ||
                InputManager.ActiveDevice.LeftStick.State ||
                InputManager.ActiveDevice.RightStick.State ||
                InputManager.ActiveDevice.RightBumper.State ||
                InputManager.ActiveDevice.LeftBumper.State;
        }
    }

    bool usedMouseKeyboard {
        get {
            return false;
        }
    }
}
