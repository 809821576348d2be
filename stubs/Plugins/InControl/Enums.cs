// Stand-in for the InControl plug-in (namespace InControl), an input library over Unity's Input:
// the enums that name what an action can be bound to. Own code written from the game's callers
// (PlayerCharacter, ControllerButtonSprite, ControllerSpritesDB): the members they use and their
// natural neighbours.

namespace InControl
{
	/// <summary>
	/// A keyboard key. Each reads the UnityEngine.KeyCode of the same name, except: Shift, Alt,
	/// Command and Control read either the left or the right key; Key0..Key9 read Alpha0..Alpha9;
	/// Pad0..Pad9 and PadDivide..PadEquals read Keypad0..Keypad9 and KeypadDivide..KeypadEquals.
	/// </summary>
	public enum Key
	{
		None,
		Shift,
		Alt,
		Command,
		Control,
		LeftShift,
		LeftAlt,
		LeftCommand,
		LeftControl,
		RightShift,
		RightAlt,
		RightCommand,
		RightControl,
		Escape,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Backquote,
		Minus,
		Equals,
		Backspace,
		Tab,
		LeftBracket,
		RightBracket,
		Backslash,
		Semicolon,
		Quote,
		Return,
		Comma,
		Period,
		Slash,
		Space,
		Insert,
		Delete,
		Home,
		End,
		PageUp,
		PageDown,
		LeftArrow,
		RightArrow,
		UpArrow,
		DownArrow,
		Pad0, Pad1, Pad2, Pad3, Pad4, Pad5, Pad6, Pad7, Pad8, Pad9,
		Numlock,
		PadDivide,
		PadMultiply,
		PadMinus,
		PadPlus,
		PadEnter,
		PadPeriod,
		PadEquals,
	}

	/// <summary>
	/// A mouse input. The buttons read Input.GetMouseButton (LeftButton 0, RightButton 1,
	/// MiddleButton 2, Button4..Button7 3..6); the movements read the axes "Mouse X" and
	/// "Mouse Y", each direction giving the size of the movement that way (0 the other way); the
	/// scroll wheel reads Input.mouseScrollDelta.y the same way.
	/// </summary>
	public enum Mouse
	{
		None,
		LeftButton,
		RightButton,
		MiddleButton,
		Button4,
		Button5,
		Button6,
		Button7,
		NegativeX,
		PositiveX,
		NegativeY,
		PositiveY,
		PositiveScrollWheel,
		NegativeScrollWheel,
	}

	/// <summary>A control of a game pad; see UnityInputDevice for what each one reads.</summary>
	public enum InputControlType
	{
		None,

		LeftStickUp,
		LeftStickDown,
		LeftStickLeft,
		LeftStickRight,
		LeftStickButton,

		RightStickUp,
		RightStickDown,
		RightStickLeft,
		RightStickRight,
		RightStickButton,

		DPadUp,
		DPadDown,
		DPadLeft,
		DPadRight,

		LeftTrigger,
		RightTrigger,

		LeftBumper,
		RightBumper,

		Action1,
		Action2,
		Action3,
		Action4,

		Back,
		Start,
		Select,
		System,
		Options,
		Pause,
		Menu,

		LeftStickX,
		LeftStickY,
		RightStickX,
		RightStickY,
		DPadX,
		DPadY,
	}
}
