// Stand-in for the InControl plug-in (namespace InControl): devices and their controls
// (InputDevice, UnityInputDevice, InputControl, TwoAxisInputControl), the device profiles that
// ControllerButtonSprite names, InputManager and InControlManager. Own code written from the
// game's callers (ControlModeManager, UIGroup, ControllerButtonSprite, StaticScriptCommands,
// PlayerCharacter).
//
// State is per frame: a device reads its inputs at most once per Time.frameCount, the first time
// anything asks in that frame (or when InControlManager's Update advances it), so WasPressed is
// true for exactly the frame a press is first seen, whichever script reads first.

using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
	/// <summary>One analog or digital control of a device, with a value from 0 to 1.</summary>
	public class InputControl
	{
		/// <summary>A control that is never pressed, for a type the device does not have.</summary>
		public static readonly InputControl Null = new InputControl(null, InputControlType.None);

		readonly InputDevice _device;
		float _value;

		internal InputControl(InputDevice device, InputControlType target)
		{
			_device = device;
			Target = target;
		}

		public InputControlType Target { get; private set; }

		public float Value { get { Sync(); return _value; } }

		/// <summary>True while the value is above zero (past the dead zone for analog controls).</summary>
		public bool State { get { return Value > 0f; } }

		void Sync()
		{
			if (_device != null)
			{
				_device.Sync();
			}
		}

		internal void Commit(float value)
		{
			_value = value;
		}
	}

	/// <summary>A stick or the D-pad: X and Y from -1 to 1 within the unit circle, Y up.</summary>
	public class TwoAxisInputControl
	{
		readonly InputDevice _device;
		float _x, _y;

		internal TwoAxisInputControl(InputDevice device)
		{
			_device = device;
		}

		/// <summary>True while the stick is out of its dead zone (the D-pad: while a direction is held).</summary>
		public bool State { get { Sync(); return _x != 0f || _y != 0f; } }
		public bool IsPressed { get { return State; } }

		void Sync()
		{
			if (_device != null)
			{
				_device.Sync();
			}
		}

		internal void Commit(float x, float y)
		{
			_x = x;
			_y = y;
		}
	}

	/// <summary>
	/// A game pad. The base class has every control but reads nothing (it is never pressed);
	/// UnityInputDevice reads the Input stand-in.
	/// </summary>
	public class InputDevice
	{
		/// <summary>The lower dead zone of the sticks and triggers: smaller raw values read 0.</summary>
		public const float DeadZone = 0.2f;

		static readonly InputControlType[] ButtonTypes =
		{
			InputControlType.Action1, InputControlType.Action2, InputControlType.Action3, InputControlType.Action4,
			InputControlType.LeftBumper, InputControlType.RightBumper, InputControlType.LeftTrigger, InputControlType.RightTrigger,
			InputControlType.LeftStickButton, InputControlType.RightStickButton,
			InputControlType.DPadUp, InputControlType.DPadDown, InputControlType.DPadLeft, InputControlType.DPadRight,
			InputControlType.Back, InputControlType.Start, InputControlType.Select, InputControlType.System,
			InputControlType.Options, InputControlType.Pause, InputControlType.Menu,
		};

		readonly Dictionary<InputControlType, InputControl> _controls = new Dictionary<InputControlType, InputControl>();
		int _syncedFrame = -1;
		bool _syncing;

		public InputDevice(string name)
		{
			Name = name;
			foreach (InputControlType type in Enum.GetValues(typeof(InputControlType)))
			{
				if (type != InputControlType.None)
				{
					_controls[type] = new InputControl(this, type);
				}
			}
			AnyButton = new InputControl(this, InputControlType.None);
			LeftStick = new TwoAxisInputControl(this);
			RightStick = new TwoAxisInputControl(this);
			DPad = new TwoAxisInputControl(this);
		}

		public string Name { get; protected set; }

		/// <summary>Pressed while any button is (the action, bumper, trigger, stick, D-pad and menu buttons).</summary>
		public InputControl AnyButton { get; private set; }
		public TwoAxisInputControl LeftStick { get; private set; }
		public TwoAxisInputControl RightStick { get; private set; }
		public TwoAxisInputControl DPad { get; private set; }

		public InputControl LeftBumper { get { return GetControl(InputControlType.LeftBumper); } }
		public InputControl RightBumper { get { return GetControl(InputControlType.RightBumper); } }

		/// <summary>The control of this type (InputControl.Null for None).</summary>
		public InputControl GetControl(InputControlType type)
		{
			InputControl control;
			return _controls.TryGetValue(type, out control) ? control : InputControl.Null;
		}

		public InputControl this[InputControlType type]
		{
			get { return GetControl(type); }
		}

		/// <summary>The left and right motor intensities last asked for (0 to 1).</summary>
		public float LastLeftVibration { get; private set; }
		public float LastRightVibration { get; private set; }

		/// <summary>Sets the rumble of the left (low frequency) and right (high frequency) motors; it is recorded, nothing shakes.</summary>
		public void Vibrate(float leftIntensity, float rightIntensity)
		{
			LastLeftVibration = Clamp01(leftIntensity);
			LastRightVibration = Clamp01(rightIntensity);
		}

		/// <summary>Sets both motors to the same intensity.</summary>
		public void Vibrate(float intensity)
		{
			Vibrate(intensity, intensity);
		}

		/// <summary>The raw reading of a stick axis, trigger or button, before dead zones; 0 here.</summary>
		protected virtual float ReadRaw(InputControlType type)
		{
			return 0f;
		}

		/// <summary>Reads every control, at most once per frame.</summary>
		internal void Sync()
		{
			int frame = Time.frameCount;
			if (frame == _syncedFrame || _syncing)
			{
				return;
			}
			_syncing = true;
			try
			{
				if (frame < _syncedFrame)
				{
					// The clock went back (the host was reset): the old readings are forgotten.
					ReadAll(true);
					ReadAll(true);
				}
				_syncedFrame = frame;
				ReadAll(false);
			}
			finally
			{
				_syncing = false;
			}
		}

		void ReadAll(bool zero)
		{
			Func<InputControlType, float> read = t => zero ? 0f : ReadRaw(t);
			float lx, ly, rx, ry;
			ApplyRadialDeadZone(read(InputControlType.LeftStickX), read(InputControlType.LeftStickY), out lx, out ly);
			ApplyRadialDeadZone(read(InputControlType.RightStickX), read(InputControlType.RightStickY), out rx, out ry);
			LeftStick.Commit(lx, ly);
			RightStick.Commit(rx, ry);
			CommitAxis(InputControlType.LeftStickX, InputControlType.LeftStickLeft, InputControlType.LeftStickRight, lx);
			CommitAxis(InputControlType.LeftStickY, InputControlType.LeftStickDown, InputControlType.LeftStickUp, ly);
			CommitAxis(InputControlType.RightStickX, InputControlType.RightStickLeft, InputControlType.RightStickRight, rx);
			CommitAxis(InputControlType.RightStickY, InputControlType.RightStickDown, InputControlType.RightStickUp, ry);

			float any = 0f;
			foreach (InputControlType type in ButtonTypes)
			{
				float raw = Clamp01(read(type));
				float value = raw;
				if (type == InputControlType.LeftTrigger || type == InputControlType.RightTrigger)
				{
					value = raw < DeadZone ? 0f : (raw - DeadZone) / (1f - DeadZone);
				}
				else if (type >= InputControlType.DPadUp && type <= InputControlType.DPadRight)
				{
					// The D-pad is digital.
					value = raw >= 0.5f ? 1f : 0f;
				}
				_controls[type].Commit(value);
				any = Math.Max(any, value);
			}
			AnyButton.Commit(any);

			float dx = _controls[InputControlType.DPadRight].Value - _controls[InputControlType.DPadLeft].Value;
			float dy = _controls[InputControlType.DPadUp].Value - _controls[InputControlType.DPadDown].Value;
			float length = (float)Math.Sqrt(dx * dx + dy * dy);
			if (length > 1f)
			{
				dx /= length;
				dy /= length;
			}
			DPad.Commit(dx, dy);
			_controls[InputControlType.DPadX].Commit(dx);
			_controls[InputControlType.DPadY].Commit(dy);
		}

		// An axis control holds the signed value; its two direction controls hold each half.
		void CommitAxis(InputControlType axis, InputControlType negative, InputControlType positive, float value)
		{
			_controls[axis].Commit(value);
			_controls[negative].Commit(Math.Max(0f, -value));
			_controls[positive].Commit(Math.Max(0f, value));
		}

		static void ApplyRadialDeadZone(float x, float y, out float outX, out float outY)
		{
			float magnitude = (float)Math.Sqrt(x * x + y * y);
			if (magnitude < DeadZone || magnitude == 0f)
			{
				outX = 0f;
				outY = 0f;
				return;
			}
			float scaled = Math.Min(1f, (magnitude - DeadZone) / (1f - DeadZone));
			outX = x / magnitude * scaled;
			outY = y / magnitude * scaled;
		}

		static float Clamp01(float v)
		{
			return v < 0f ? 0f : v > 1f ? 1f : v;
		}
	}

	/// <summary>
	/// The game pad seen through UnityEngine.Input, laid out as an Xbox 360 pad on Windows:
	/// buttons are Input.GetKey(KeyCode.JoystickButtonN) (or GetKeyDown, so a press and release
	/// within one frame is still seen), sticks, triggers and D-pad are named axes that the host
	/// sets (Input.GetAxis; an axis the host never set reads 0):
	///   JoystickButton0 Action1, 1 Action2, 2 Action3, 3 Action4, 4 LeftBumper, 5 RightBumper,
	///   6 Back and Select, 7 Start, 8 LeftStickButton, 9 RightStickButton, 10 Options, 11 Pause,
	///   12 System and Menu, 13 DPadUp, 14 DPadDown, 15 DPadLeft, 16 DPadRight,
	///   17 LeftTrigger, 18 RightTrigger;
	///   axes "Joystick LeftStick X", "Joystick LeftStick Y", "Joystick RightStick X",
	///   "Joystick RightStick Y" (-1 to 1, Y up), "Joystick DPad X", "Joystick DPad Y" (-1 to 1,
	///   Y up; also D-pad presses), "Joystick LeftTrigger", "Joystick RightTrigger" (0 to 1).
	/// A control reads the larger of its button and its axis.
	/// </summary>
	public class UnityInputDevice : InputDevice
	{
		public const string LeftStickXAxis = "Joystick LeftStick X";
		public const string LeftStickYAxis = "Joystick LeftStick Y";
		public const string RightStickXAxis = "Joystick RightStick X";
		public const string RightStickYAxis = "Joystick RightStick Y";
		public const string DPadXAxis = "Joystick DPad X";
		public const string DPadYAxis = "Joystick DPad Y";
		public const string LeftTriggerAxis = "Joystick LeftTrigger";
		public const string RightTriggerAxis = "Joystick RightTrigger";

		public UnityInputDevice(UnityInputDeviceProfile profile)
			: base(profile != null ? profile.Name : "Unity Input Device")
		{
			Profile = profile;
		}

		/// <summary>The profile of the pad: which make of controller it is.</summary>
		public UnityInputDeviceProfile Profile { get; private set; }

		protected override float ReadRaw(InputControlType type)
		{
			switch (type)
			{
				case InputControlType.LeftStickX: return UnityInputReader.Axis(LeftStickXAxis);
				case InputControlType.LeftStickY: return UnityInputReader.Axis(LeftStickYAxis);
				case InputControlType.RightStickX: return UnityInputReader.Axis(RightStickXAxis);
				case InputControlType.RightStickY: return UnityInputReader.Axis(RightStickYAxis);
				case InputControlType.Action1: return Button(0);
				case InputControlType.Action2: return Button(1);
				case InputControlType.Action3: return Button(2);
				case InputControlType.Action4: return Button(3);
				case InputControlType.LeftBumper: return Button(4);
				case InputControlType.RightBumper: return Button(5);
				case InputControlType.Back:
				case InputControlType.Select: return Button(6);
				case InputControlType.Start: return Button(7);
				case InputControlType.LeftStickButton: return Button(8);
				case InputControlType.RightStickButton: return Button(9);
				case InputControlType.Options: return Button(10);
				case InputControlType.Pause: return Button(11);
				case InputControlType.System:
				case InputControlType.Menu: return Button(12);
				case InputControlType.DPadUp: return Math.Max(Button(13), UnityInputReader.Axis(DPadYAxis));
				case InputControlType.DPadDown: return Math.Max(Button(14), -UnityInputReader.Axis(DPadYAxis));
				case InputControlType.DPadLeft: return Math.Max(Button(15), -UnityInputReader.Axis(DPadXAxis));
				case InputControlType.DPadRight: return Math.Max(Button(16), UnityInputReader.Axis(DPadXAxis));
				case InputControlType.LeftTrigger: return Math.Max(Button(17), UnityInputReader.Axis(LeftTriggerAxis));
				case InputControlType.RightTrigger: return Math.Max(Button(18), UnityInputReader.Axis(RightTriggerAxis));
				default: return 0f;
			}
		}

		static float Button(int number)
		{
			return UnityInputReader.Key("JoystickButton" + number) ? 1f : 0f;
		}
	}

	/// <summary>
	/// The make of a pad as Unity sees it. The concrete profiles below carry no mappings (every
	/// pad is read with the layout UnityInputDevice describes); their type tells which pad it is.
	/// </summary>
	public class UnityInputDeviceProfile
	{
		public UnityInputDeviceProfile()
		{
			Name = GetType().Name;
		}

		public string Name { get; protected set; }
	}

	public class XboxOneWinProfile : UnityInputDeviceProfile { }
	public class XboxOneWin10Profile : UnityInputDeviceProfile { }
	public class XboxOneProfile : UnityInputDeviceProfile { }
	public class XboxOneMacProfile : UnityInputDeviceProfile { }
	public class Xbox360WinProfile : UnityInputDeviceProfile { }
	public class Xbox360MacProfile : UnityInputDeviceProfile { }
	public class Xbox360LinuxProfile : UnityInputDeviceProfile { }
	public class Xbox360AndroidProfile : UnityInputDeviceProfile { }
	public class Xbox360AmazonProfile : UnityInputDeviceProfile { }
	public class Xbox360RockCandyAndroidProfile : UnityInputDeviceProfile { }
	public class PlayStation4Profile : UnityInputDeviceProfile { }
	public class PlayStation4WinProfile : UnityInputDeviceProfile { }
	public class PlayStation4MacUSBProfile : UnityInputDeviceProfile { }
	public class PlayStation4MacBTProfile : UnityInputDeviceProfile { }
	public class PlayStation4LinuxProfile : UnityInputDeviceProfile { }
	public class PlayStation4AndroidProfile : UnityInputDeviceProfile { }
	public class PlayStation3WinProfile : UnityInputDeviceProfile { }
	public class PlayStation3ShenghicWinProfile : UnityInputDeviceProfile { }
	public class PlayStation3BWinProfile : UnityInputDeviceProfile { }
	public class PlayStation3MacProfile : UnityInputDeviceProfile { }
	public class PlayStation3LinuxProfile : UnityInputDeviceProfile { }
	public class PlayStation3AndroidProfile : UnityInputDeviceProfile { }

	/// <summary>
	/// The devices and action sets. There is one device, the pad read through UnityEngine.Input
	/// (an Xbox 360 pad with the Windows layout, the layout UnityInputDevice reads); it is always
	/// the active device.
	/// </summary>
	public static class InputManager
	{
		static readonly UnityInputDevice _device = new UnityInputDevice(new Xbox360WinProfile());
		static readonly List<WeakReference<PlayerActionSet>> _actionSets = new List<WeakReference<PlayerActionSet>>();

		static InputManager()
		{
			Devices = new List<InputDevice> { _device }.AsReadOnly();
		}

		public static InputDevice ActiveDevice
		{
			get { return _device; }
		}

		public static System.Collections.ObjectModel.ReadOnlyCollection<InputDevice> Devices { get; private set; }

		internal static void Register(PlayerActionSet set)
		{
			lock (_actionSets)
			{
				_actionSets.Add(new WeakReference<PlayerActionSet>(set));
			}
		}

		/// <summary>Advances the devices and the live action sets to this frame (once per frame).</summary>
		internal static void UpdateAll()
		{
			_device.Sync();
			var live = new List<PlayerActionSet>();
			lock (_actionSets)
			{
				_actionSets.RemoveAll(r =>
				{
					PlayerActionSet set;
					if (r.TryGetTarget(out set))
					{
						live.Add(set);
						return false;
					}
					return true;
				});
			}
			foreach (PlayerActionSet set in live)
			{
				set.Sync();
			}
		}
	}

	/// <summary>
	/// The scene's input manager: its Update advances InControl's state once per frame, so that
	/// presses are seen on the frame they happen even when no script reads an action that frame.
	/// </summary>
	public class InControlManager : MonoBehaviour
	{
		void Update()
		{
			InputManager.UpdateAll();
		}
	}

	/// <summary>Reads UnityEngine.Input by names, so that a KeyCode or axis the engine lacks reads as not pressed.</summary>
	internal static class UnityInputReader
	{
		static readonly Dictionary<string, KeyCode?> _keyCodes = new Dictionary<string, KeyCode?>();

		public static bool Key(string keyCodeName)
		{
			KeyCode? code;
			lock (_keyCodes)
			{
				if (!_keyCodes.TryGetValue(keyCodeName, out code))
				{
					KeyCode parsed;
					code = Enum.TryParse(keyCodeName, true, out parsed) ? parsed : (KeyCode?)null;
					_keyCodes[keyCodeName] = code;
				}
			}
			return code.HasValue && (Input.GetKey(code.Value) || Input.GetKeyDown(code.Value));
		}

		public static float Axis(string axisName)
		{
			try
			{
				return Input.GetAxis(axisName);
			}
			catch (ArgumentException)
			{
				// Unity throws for an axis that is not set up; here it reads 0.
				return 0f;
			}
		}

		public static bool MouseButton(int button)
		{
			return Input.GetMouseButton(button) || Input.GetMouseButtonDown(button);
		}

		public static float ScrollY()
		{
			return Input.mouseScrollDelta.y;
		}
	}
}
