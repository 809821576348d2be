// Stand-in for the InControl plug-in (namespace InControl): player actions (PlayerActionSet,
// PlayerAction, PlayerOneAxisAction, PlayerTwoAxisAction) and what they are bound to. Own code
// written from the game's callers (PlayerActions.cs, PlayerCharacter.cs).
//
// An action reads its bindings: keys through UnityEngine.Input.GetKey (see the Key enum), mouse
// buttons, movement and wheel through Input (see the Mouse enum), and pad controls through
// InputManager.ActiveDevice (see UnityInputDevice). Its value is the largest of its bindings'
// values. An action set reads its actions at most once per Time.frameCount, the first time any
// of them is asked in that frame (or when InControlManager's Update advances it), so WasPressed
// and WasReleased are true for exactly one frame. A set that is not Enabled reports no input.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
	/// <summary>A group of actions read together; subclasses create their actions in their constructor.</summary>
	public abstract class PlayerActionSet
	{
		readonly List<PlayerAction> _actions = new List<PlayerAction>();
		readonly List<PlayerOneAxisAction> _oneAxisActions = new List<PlayerOneAxisAction>();
		readonly List<PlayerTwoAxisAction> _twoAxisActions = new List<PlayerTwoAxisAction>();
		int _syncedFrame = -1;
		bool _syncing;
		bool _enabled = true;

		protected PlayerActionSet()
		{
			Actions = _actions.AsReadOnly();
			InputManager.Register(this);
		}

		/// <summary>
		/// While false, every action of the set reports no input (State false, Value 0). A key still
		/// held when the set is enabled again counts as a new press.
		/// </summary>
		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		public ReadOnlyCollection<PlayerAction> Actions { get; private set; }

		protected PlayerAction CreatePlayerAction(string name)
		{
			var action = new PlayerAction(name, this);
			_actions.Add(action);
			return action;
		}

		/// <summary>An axis whose value is positive's value minus negative's.</summary>
		protected PlayerOneAxisAction CreateOneAxisPlayerAction(PlayerAction negativeAction, PlayerAction positiveAction)
		{
			var action = new PlayerOneAxisAction(this, negativeAction, positiveAction);
			_oneAxisActions.Add(action);
			return action;
		}

		/// <summary>Two axes built from four actions, X right and Y up, kept within the unit circle.</summary>
		protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeXAction, PlayerAction positiveXAction, PlayerAction negativeYAction, PlayerAction positiveYAction)
		{
			var action = new PlayerTwoAxisAction(this, negativeXAction, positiveXAction, negativeYAction, positiveYAction);
			_twoAxisActions.Add(action);
			return action;
		}

		/// <summary>Reads every action, at most once per frame.</summary>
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
				float now = Time.unscaledTime;
				if (frame < _syncedFrame)
				{
					// The clock went back (the host was reset): the old readings are forgotten.
					CommitAll(false, now);
					CommitAll(false, now);
				}
				_syncedFrame = frame;
				CommitAll(_enabled, now);
			}
			finally
			{
				_syncing = false;
			}
		}

		void CommitAll(bool read, float now)
		{
			foreach (PlayerAction action in _actions)
			{
				action.Commit(read ? action.ReadBindings() : 0f, now);
			}
			foreach (PlayerOneAxisAction axis in _oneAxisActions)
			{
				axis.Commit();
			}
			foreach (PlayerTwoAxisAction axis in _twoAxisActions)
			{
				axis.Commit();
			}
		}
	}

	/// <summary>One named action (jump, interact, ...) fed by its bindings.</summary>
	public class PlayerAction
	{
		/// <summary>The longest hold, in unscaled seconds, that still counts as a tap.</summary>
		public const float TapTime = 0.2f;

		readonly List<BindingSource> _bindings = new List<BindingSource>();
		float _value;
		float _lastValue;
		float _pressTime;
		bool _tapped;

		internal PlayerAction(string name, PlayerActionSet owner)
		{
			Name = name;
			Owner = owner;
		}

		public string Name { get; private set; }
		public PlayerActionSet Owner { get; private set; }

		public void AddDefaultBinding(Key key)
		{
			AddBinding(new KeyBindingSource(key));
		}

		public void AddDefaultBinding(InputControlType control)
		{
			AddBinding(new DeviceBindingSource(control));
		}

		public void AddDefaultBinding(Mouse mouse)
		{
			AddBinding(new MouseBindingSource(mouse));
		}

		void AddBinding(BindingSource binding)
		{
			// A binding given twice is kept once.
			if (!_bindings.Exists(b => b.Equals(binding)))
			{
				_bindings.Add(binding);
			}
		}

		/// <summary>
		/// The largest of the bindings' values: 1 for a held key or button, 0 to 1 for a stick or
		/// trigger past its dead zone, the size of the movement for the mouse and the wheel.
		/// </summary>
		public float Value { get { return Live ? _value : 0f; } }
		public float LastValue { get { return Live ? _lastValue : 0f; } }

		/// <summary>True while Value is above zero.</summary>
		public bool State { get { return Value > 0f; } }
		public bool LastState { get { return LastValue > 0f; } }

		/// <summary>True on the frame the action is first seen pressed.</summary>
		public bool WasPressed { get { return State && !LastState; } }

		/// <summary>True on the frame the action is first seen released.</summary>
		public bool WasReleased { get { return !State && LastState; } }

		/// <summary>
		/// True on the frame of a release that came within TapTime unscaled seconds of its press:
		/// a short press and release rather than a hold.
		/// </summary>
		public bool WasTapped { get { return Live && _tapped; } }

		// Brings the set up to this frame and tells whether it is enabled.
		bool Live
		{
			get
			{
				Owner.Sync();
				return Owner.Enabled;
			}
		}

		internal float ReadBindings()
		{
			float value = 0f;
			foreach (BindingSource binding in _bindings)
			{
				value = Math.Max(value, binding.GetValue());
			}
			return value;
		}

		internal void Commit(float value, float now)
		{
			_lastValue = _value;
			_value = value;
			bool state = _value > 0f;
			bool lastState = _lastValue > 0f;
			_tapped = false;
			if (state && !lastState)
			{
				_pressTime = now;
			}
			else if (!state && lastState)
			{
				_tapped = now - _pressTime <= TapTime;
			}
		}

		// Read once per frame by the owning set's update.
		internal float RawValue { get { return _value; } }
	}

	/// <summary>A one-dimensional axis from two actions: positive's value minus negative's.</summary>
	public class PlayerOneAxisAction
	{
		readonly PlayerActionSet _owner;
		readonly PlayerAction _negative;
		readonly PlayerAction _positive;
		float _value;
		float _lastValue;

		internal PlayerOneAxisAction(PlayerActionSet owner, PlayerAction negative, PlayerAction positive)
		{
			_owner = owner;
			_negative = negative;
			_positive = positive;
		}

		public float Value { get { return Live ? _value : 0f; } }

		public static implicit operator float(PlayerOneAxisAction action)
		{
			return action == null ? 0f : action.Value;
		}

		bool Live
		{
			get
			{
				_owner.Sync();
				return _owner.Enabled;
			}
		}

		internal void Commit()
		{
			_lastValue = _value;
			_value = _positive.RawValue - _negative.RawValue;
		}
	}

	/// <summary>Two axes from four actions: X = right minus left, Y = up minus down, within the unit circle.</summary>
	public class PlayerTwoAxisAction
	{
		readonly PlayerActionSet _owner;
		readonly PlayerAction _negativeX, _positiveX, _negativeY, _positiveY;
		float _x, _y;

		internal PlayerTwoAxisAction(PlayerActionSet owner, PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
		{
			_owner = owner;
			_negativeX = negativeX;
			_positiveX = positiveX;
			_negativeY = negativeY;
			_positiveY = positiveY;
		}

		public Vector2 Value { get { return Live ? new Vector2(_x, _y) : new Vector2(0f, 0f); } }

		bool Live
		{
			get
			{
				_owner.Sync();
				return _owner.Enabled;
			}
		}

		internal void Commit()
		{
			float x = _positiveX.RawValue - _negativeX.RawValue;
			float y = _positiveY.RawValue - _negativeY.RawValue;
			float length = (float)Math.Sqrt(x * x + y * y);
			if (length > 1f)
			{
				x /= length;
				y /= length;
			}
			_x = x;
			_y = y;
		}
	}

	/// <summary>Something an action can be bound to.</summary>
	internal abstract class BindingSource
	{
		public abstract float GetValue();
	}

	internal sealed class KeyBindingSource : BindingSource
	{
		readonly Key _key;
		readonly string[] _keyCodeNames;

		public KeyBindingSource(Key key)
		{
			_key = key;
			_keyCodeNames = KeyCodeNames(key);
		}

		public override float GetValue()
		{
			foreach (string name in _keyCodeNames)
			{
				if (UnityInputReader.Key(name))
				{
					return 1f;
				}
			}
			return 0f;
		}

		public override bool Equals(object obj)
		{
			return obj is KeyBindingSource other && other._key == _key;
		}

		public override int GetHashCode()
		{
			return (int)_key;
		}

		/// <summary>The UnityEngine.KeyCode names that a key reads.</summary>
		static string[] KeyCodeNames(Key key)
		{
			string name = key.ToString();
			switch (key)
			{
				case Key.None: return new string[0];
				case Key.Shift: return new[] { "LeftShift", "RightShift" };
				case Key.Alt: return new[] { "LeftAlt", "RightAlt" };
				case Key.Command: return new[] { "LeftCommand", "RightCommand" };
				case Key.Control: return new[] { "LeftControl", "RightControl" };
			}
			if (key >= Key.Key0 && key <= Key.Key9)
			{
				return new[] { "Alpha" + name.Substring(3) };
			}
			if (name.StartsWith("Pad", StringComparison.Ordinal))
			{
				return new[] { "Keypad" + name.Substring(3) };
			}
			return new[] { name };
		}
	}

	internal sealed class DeviceBindingSource : BindingSource
	{
		readonly InputControlType _control;

		public DeviceBindingSource(InputControlType control)
		{
			_control = control;
		}

		public override float GetValue()
		{
			InputDevice device = InputManager.ActiveDevice;
			return device == null ? 0f : Math.Max(0f, device.GetControl(_control).Value);
		}

		public override bool Equals(object obj)
		{
			return obj is DeviceBindingSource other && other._control == _control;
		}

		public override int GetHashCode()
		{
			return (int)_control;
		}
	}

	internal sealed class MouseBindingSource : BindingSource
	{
		readonly Mouse _mouse;

		public MouseBindingSource(Mouse mouse)
		{
			_mouse = mouse;
		}

		public override float GetValue()
		{
			switch (_mouse)
			{
				case Mouse.LeftButton: return Button(0);
				case Mouse.RightButton: return Button(1);
				case Mouse.MiddleButton: return Button(2);
				case Mouse.Button4: return Button(3);
				case Mouse.Button5: return Button(4);
				case Mouse.Button6: return Button(5);
				case Mouse.Button7: return Button(6);
				case Mouse.NegativeX: return Math.Max(0f, -UnityInputReader.Axis("Mouse X"));
				case Mouse.PositiveX: return Math.Max(0f, UnityInputReader.Axis("Mouse X"));
				case Mouse.NegativeY: return Math.Max(0f, -UnityInputReader.Axis("Mouse Y"));
				case Mouse.PositiveY: return Math.Max(0f, UnityInputReader.Axis("Mouse Y"));
				case Mouse.PositiveScrollWheel: return Math.Max(0f, UnityInputReader.ScrollY());
				case Mouse.NegativeScrollWheel: return Math.Max(0f, -UnityInputReader.ScrollY());
				default: return 0f;
			}
		}

		static float Button(int number)
		{
			return UnityInputReader.MouseButton(number) ? 1f : 0f;
		}

		public override bool Equals(object obj)
		{
			return obj is MouseBindingSource other && other._mouse == _mouse;
		}

		public override int GetHashCode()
		{
			return (int)_mouse;
		}
	}
}
