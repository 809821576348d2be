// Stand-in for the iTween plug-in (global class iTween), which tweens transforms and values over
// time. Own code written from the game's callers (TalkOption, CharacterProps, ContactsView,
// AlertListView, FlipperGameManager): MoveTo, RotateTo, RotateBy, ScaleBy, ValueTo, Stop, Hash
// and EaseType.
//
// Each call adds an iTween component to the target GameObject. Its Update waits "delay" seconds,
// then takes the start value from the target and moves towards the end value over "time"
// seconds along the ease curve, each frame by Time.deltaTime (Time.unscaledDeltaTime when
// "ignoretimescale" is true); at the end it sets the end value exactly, sends "oncomplete" and
// destroys itself. A new tween of the same kind on the same GameObject (move, rotate, scale)
// replaces the running one; value tweens run side by side. Stop(GameObject) ends every tween on
// that GameObject at once, without callbacks.
//
// Hash keys are matched without regard to case. Keys read:
//   all:      time (seconds, default 1), speed (units, degrees or value units a second; used when
//             time is not given), delay (seconds, default 0), easetype (an EaseType or its name,
//             default easeOutExpo), ignoretimescale (bool),
//             onstart / onupdate / oncomplete (method names, sent with SendMessage),
//             onstarttarget / onupdatetarget / oncompletetarget (GameObject, default the tweened
//             one), onstartparams / onupdateparams / oncompleteparams (the argument);
//   MoveTo:   position (Vector3 or Transform), or x / y / z for single axes; islocal (bool:
//             localPosition rather than position);
//   RotateTo: rotation (Euler angles as a Vector3, or a Transform), or x / y / z; islocal (bool:
//             localEulerAngles rather than eulerAngles); each angle turns the short way round;
//   RotateBy: amount (Vector3 in full turns, times 360 degrees), or x / y / z; islocal;
//   ScaleBy:  amount (Vector3, multiplies localScale per axis), or x / y / z;
//   ValueTo:  from, to (float, double, int, Vector2, Vector3, Color or Rect); onupdate is sent the
//             current value each frame, as the type of "from".

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad,
		easeOutQuad,
		easeInOutQuad,
		easeInCubic,
		easeOutCubic,
		easeInOutCubic,
		easeInQuart,
		easeOutQuart,
		easeInOutQuart,
		easeInQuint,
		easeOutQuint,
		easeInOutQuint,
		easeInSine,
		easeOutSine,
		easeInOutSine,
		easeInExpo,
		easeOutExpo,
		easeInOutExpo,
		easeInCirc,
		easeOutCirc,
		easeInOutCirc,
		linear,
		spring,
		bounce,
		easeInBounce,
		easeOutBounce,
		easeInOutBounce,
		easeInBack,
		easeOutBack,
		easeInOutBack,
		elastic,
		easeInElastic,
		easeOutElastic,
		easeInOutElastic,
		punch,
	}

	enum Kind
	{
		Move,
		Rotate,
		Scale,
		Value,
	}

	// ---------------------------------------------------------------- public API

	/// <summary>
	/// A Hashtable of the key/value pairs given one after the other. An odd count is an error:
	/// the last key is dropped and the error logged.
	/// </summary>
	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable();
		if (args == null)
		{
			return table;
		}
		if (args.Length % 2 != 0)
		{
			Debug.LogError("iTween.Hash: an odd number of arguments was given; the last key has no value and is dropped.");
		}
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	/// <summary>Moves the target to "position" (or "x"/"y"/"z"), local when "islocal".</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Move, "MoveTo");
	}

	/// <summary>Rotates the target to the Euler angles "rotation" (or "x"/"y"/"z"), local when "islocal".</summary>
	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Rotate, "RotateTo");
	}

	/// <summary>Rotates the target by "amount" full turns per axis, local when "islocal".</summary>
	public static void RotateBy(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Rotate, "RotateBy");
	}

	/// <summary>Multiplies the target's local scale by "amount" per axis.</summary>
	public static void ScaleBy(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Scale, "ScaleBy");
	}

	/// <summary>Sends the value going from "from" to "to" to the "onupdate" method each frame.</summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Value, "ValueTo");
	}

	/// <summary>Ends every tween on the target at once, without callbacks.</summary>
	public static void Stop(GameObject target)
	{
		if (target == null)
		{
			return;
		}
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.Kill();
		}
	}

	// ---------------------------------------------------------------- the running tween

	Kind _kind;
	string _method;
	Dictionary<string, object> _args;
	float _duration;
	float _delayLeft;
	bool _unscaled;
	EaseType _ease;
	bool _isLocal;
	bool _started;
	bool _killed;
	float _elapsed;
	Func<float, float> _curve;

	// Transform tweens: start and end as Vector3 (position, Euler angles or scale).
	Vector3 _from;
	Vector3 _to;

	// Value tweens: start and end as up to four components, and how to box them again.
	float[] _valueFrom;
	float[] _valueTo;
	Func<float[], object> _valueBox;

	static void Launch(GameObject target, Hashtable hash, Kind kind, string method)
	{
		if (target == null)
		{
			Debug.LogError("iTween." + method + ": the target GameObject is null.");
			return;
		}
		Dictionary<string, object> args = Normalize(hash);

		if (kind != Kind.Value)
		{
			foreach (iTween other in target.GetComponents<iTween>())
			{
				if (!other._killed && other._kind == kind)
				{
					other.Kill();
				}
			}
		}

		iTween tween = target.AddComponent<iTween>();
		tween._kind = kind;
		tween._method = method;
		tween._args = args;
		tween._ease = ReadEase(args);
		tween._curve = Curve(tween._ease);
		tween._delayLeft = ReadFloat(args, "delay", 0f);
		tween._unscaled = ReadBool(args, "ignoretimescale", false);
		tween._isLocal = ReadBool(args, "islocal", false);
		tween._duration = ReadFloat(args, "time", 1f);
	}

	static Dictionary<string, object> Normalize(Hashtable hash)
	{
		var args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		if (hash != null)
		{
			foreach (DictionaryEntry entry in hash)
			{
				if (entry.Key != null)
				{
					args[entry.Key.ToString()] = entry.Value;
				}
			}
		}
		return args;
	}

	void Kill()
	{
		_killed = true;
		Destroy(this);
	}

	void Update()
	{
		if (_killed || _args == null)
		{
			return;
		}
		float dt = _unscaled ? Time.unscaledDeltaTime : Time.deltaTime;

		if (!_started)
		{
			if (_delayLeft > 0f)
			{
				_delayLeft -= dt;
				if (_delayLeft > 0f)
				{
					return;
				}
				// The frame that ends the delay starts the tween without advancing it.
				dt = 0f;
			}
			Begin();
			if (_killed)
			{
				return;
			}
		}

		_elapsed += dt;
		bool done = _duration <= 0f || _elapsed >= _duration;
		float t = done ? 1f : _elapsed / _duration;
		Apply(done ? EndFraction() : _curve(t));
		SendCallback("onupdate", _kind == Kind.Value ? CurrentValue(done ? EndFraction() : _curve(t)) : null);

		if (done && !_killed)
		{
			_killed = true;
			SendCallback("oncomplete", null);
			Destroy(this);
		}
	}

	// Every curve ends at 1 except punch, which comes back to the start.
	float EndFraction()
	{
		return _ease == EaseType.punch ? _curve(1f) : 1f;
	}

	void Begin()
	{
		_started = true;
		Transform t = transform;
		float distance;
		switch (_kind)
		{
			case Kind.Move:
			{
				_from = _isLocal ? t.localPosition : t.position;
				_to = ReadAxes(ReadTarget("position", _from, tt => _isLocal ? tt.localPosition : tt.position));
				distance = Length(Sub(_to, _from));
				break;
			}
			case Kind.Rotate:
			{
				_from = _isLocal ? t.localEulerAngles : t.eulerAngles;
				if (_method == "RotateBy")
				{
					Vector3 amount = ReadAxes(ReadVector(_args, "amount", new Vector3(0f, 0f, 0f)));
					_to = new Vector3(_from.x + amount.x * 360f, _from.y + amount.y * 360f, _from.z + amount.z * 360f);
				}
				else
				{
					Vector3 to = ReadAxes(ReadTarget("rotation", _from, tt => _isLocal ? tt.localEulerAngles : tt.eulerAngles));
					_to = new Vector3(_from.x + ShortAngle(_from.x, to.x), _from.y + ShortAngle(_from.y, to.y), _from.z + ShortAngle(_from.z, to.z));
				}
				distance = Length(Sub(_to, _from));
				break;
			}
			case Kind.Scale:
			{
				_from = t.localScale;
				Vector3 amount = ReadAxes(ReadVector(_args, "amount", new Vector3(1f, 1f, 1f)));
				_to = new Vector3(_from.x * amount.x, _from.y * amount.y, _from.z * amount.z);
				distance = Length(Sub(_to, _from));
				break;
			}
			default:
			{
				object from, to;
				_args.TryGetValue("from", out from);
				_args.TryGetValue("to", out to);
				if (!Unpack(from, out _valueFrom, out _valueBox) || !Unpack(to, out _valueTo, out _))
				{
					Debug.LogError("iTween.ValueTo: \"from\" and \"to\" must be numbers, Vector2, Vector3, Color or Rect of the same kind.");
					Kill();
					return;
				}
				if (_valueTo.Length != _valueFrom.Length)
				{
					Debug.LogError("iTween.ValueTo: \"from\" and \"to\" are not of the same kind.");
					Kill();
					return;
				}
				float sum = 0f;
				for (int i = 0; i < _valueFrom.Length; i++)
				{
					float d = _valueTo[i] - _valueFrom[i];
					sum += d * d;
				}
				distance = (float)Math.Sqrt(sum);
				break;
			}
		}

		if (!_args.ContainsKey("time") && _args.ContainsKey("speed"))
		{
			float speed = ReadFloat(_args, "speed", 0f);
			_duration = speed > 0f ? distance / speed : 0f;
		}

		SendCallback("onstart", null);
	}

	void Apply(float fraction)
	{
		Transform t = transform;
		switch (_kind)
		{
			case Kind.Move:
			{
				Vector3 v = Lerp(_from, _to, fraction);
				if (_isLocal)
				{
					t.localPosition = v;
				}
				else
				{
					t.position = v;
				}
				break;
			}
			case Kind.Rotate:
			{
				Vector3 v = Lerp(_from, _to, fraction);
				if (_isLocal)
				{
					t.localEulerAngles = v;
				}
				else
				{
					t.eulerAngles = v;
				}
				break;
			}
			case Kind.Scale:
				t.localScale = Lerp(_from, _to, fraction);
				break;
		}
	}

	object CurrentValue(float fraction)
	{
		var current = new float[_valueFrom.Length];
		for (int i = 0; i < current.Length; i++)
		{
			current[i] = _valueFrom[i] + (_valueTo[i] - _valueFrom[i]) * fraction;
		}
		return _valueBox(current);
	}

	/// <summary>
	/// Sends the callback named by key ("onupdate", ...) to its target, with value when given,
	/// else with the "...params" argument, if any.
	/// </summary>
	void SendCallback(string key, object value)
	{
		object nameObj;
		if (!_args.TryGetValue(key, out nameObj) || nameObj == null)
		{
			return;
		}
		string methodName = nameObj.ToString();
		if (methodName.Length == 0)
		{
			return;
		}
		GameObject receiver = gameObject;
		object targetObj;
		if (_args.TryGetValue(key + "target", out targetObj) && targetObj != null)
		{
			receiver = targetObj as GameObject;
			if (receiver == null && targetObj is Component)
			{
				receiver = ((Component)targetObj).gameObject;
			}
		}
		if (receiver == null)
		{
			return;
		}
		object argument = value;
		if (argument == null)
		{
			_args.TryGetValue(key + "params", out argument);
		}
		if (argument != null)
		{
			receiver.SendMessage(methodName, argument, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			receiver.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
		}
	}

	// ---------------------------------------------------------------- argument reading

	static float ReadFloat(Dictionary<string, object> args, string key, float fallback)
	{
		object value;
		if (!args.TryGetValue(key, out value) || value == null)
		{
			return fallback;
		}
		try
		{
			return Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			Debug.LogError("iTween: \"" + key + "\" is not a number: " + value);
			return fallback;
		}
	}

	static bool ReadBool(Dictionary<string, object> args, string key, bool fallback)
	{
		object value;
		if (!args.TryGetValue(key, out value) || value == null)
		{
			return fallback;
		}
		if (value is bool)
		{
			return (bool)value;
		}
		bool parsed;
		return bool.TryParse(value.ToString(), out parsed) ? parsed : fallback;
	}

	static Vector3 ReadVector(Dictionary<string, object> args, string key, Vector3 fallback)
	{
		object value;
		if (!args.TryGetValue(key, out value) || value == null)
		{
			return fallback;
		}
		if (value is Vector3)
		{
			return (Vector3)value;
		}
		if (value is Vector2)
		{
			Vector2 v2 = (Vector2)value;
			return new Vector3(v2.x, v2.y, fallback.z);
		}
		Debug.LogError("iTween: \"" + key + "\" is not a Vector3: " + value);
		return fallback;
	}

	/// <summary>The target under that key: a Vector3, or a Transform's vector; the current value when none is given.</summary>
	Vector3 ReadTarget(string key, Vector3 current, System.Func<Transform, Vector3> of)
	{
		object value;
		if (!_args.TryGetValue(key, out value) || value == null) return current;
		Transform targetTransform = value as Transform;
		return targetTransform != null ? of(targetTransform) : (Vector3)value;
	}

	/// <summary>The vector with any of "x", "y", "z" given in the arguments put in its place.</summary>
	Vector3 ReadAxes(Vector3 v)
	{
		return new Vector3(ReadFloat(_args, "x", v.x), ReadFloat(_args, "y", v.y), ReadFloat(_args, "z", v.z));
	}

	static EaseType ReadEase(Dictionary<string, object> args)
	{
		object value;
		if (!args.TryGetValue("easetype", out value) || value == null)
		{
			return EaseType.easeOutExpo;
		}
		if (value is EaseType)
		{
			return (EaseType)value;
		}
		EaseType parsed;
		if (Enum.TryParse(value.ToString(), true, out parsed))
		{
			return parsed;
		}
		Debug.LogError("iTween: unknown easetype " + value);
		return EaseType.easeOutExpo;
	}

	static bool Unpack(object value, out float[] parts, out Func<float[], object> box)
	{
		switch (value)
		{
			case float f:
				parts = new[] { f };
				box = p => p[0];
				return true;
			case double d:
				parts = new[] { (float)d };
				box = p => (double)p[0];
				return true;
			case int i:
				parts = new[] { (float)i };
				box = p => (int)Math.Round(p[0]);
				return true;
			case Vector2 v2:
				parts = new[] { v2.x, v2.y };
				box = p => new Vector2(p[0], p[1]);
				return true;
			case Vector3 v3:
				parts = new[] { v3.x, v3.y, v3.z };
				box = p => new Vector3(p[0], p[1], p[2]);
				return true;
			case Color c:
				parts = new[] { c.r, c.g, c.b, c.a };
				box = p => new Color(p[0], p[1], p[2], p[3]);
				return true;
			case Rect r:
				parts = new[] { r.x, r.y, r.width, r.height };
				box = p => new Rect(p[0], p[1], p[2], p[3]);
				return true;
			default:
				parts = null;
				box = null;
				return false;
		}
	}

	// ---------------------------------------------------------------- vector helpers

	static Vector3 Lerp(Vector3 a, Vector3 b, float f)
	{
		return new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f);
	}

	static Vector3 Sub(Vector3 a, Vector3 b)
	{
		return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	}

	static float Length(Vector3 v)
	{
		return (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
	}

	/// <summary>The turn from angle a to angle b the short way round, in (-180, 180].</summary>
	static float ShortAngle(float a, float b)
	{
		float d = (b - a) % 360f;
		if (d > 180f)
		{
			d -= 360f;
		}
		else if (d <= -180f)
		{
			d += 360f;
		}
		return d;
	}

	// ---------------------------------------------------------------- ease curves

	/// <summary>The curve of an ease type: the fraction of the way at time fraction t in [0, 1].</summary>
	static Func<float, float> Curve(EaseType ease)
	{
		switch (ease)
		{
			case EaseType.linear: return t => t;
			case EaseType.easeInQuad: return t => t * t;
			case EaseType.easeOutQuad: return t => 1f - (1f - t) * (1f - t);
			case EaseType.easeInOutQuad: return t => t < 0.5f ? 2f * t * t : 1f - Pow(-2f * t + 2f, 2) / 2f;
			case EaseType.easeInCubic: return t => t * t * t;
			case EaseType.easeOutCubic: return t => 1f - Pow(1f - t, 3);
			case EaseType.easeInOutCubic: return t => t < 0.5f ? 4f * t * t * t : 1f - Pow(-2f * t + 2f, 3) / 2f;
			case EaseType.easeInQuart: return t => Pow(t, 4);
			case EaseType.easeOutQuart: return t => 1f - Pow(1f - t, 4);
			case EaseType.easeInOutQuart: return t => t < 0.5f ? 8f * Pow(t, 4) : 1f - Pow(-2f * t + 2f, 4) / 2f;
			case EaseType.easeInQuint: return t => Pow(t, 5);
			case EaseType.easeOutQuint: return t => 1f - Pow(1f - t, 5);
			case EaseType.easeInOutQuint: return t => t < 0.5f ? 16f * Pow(t, 5) : 1f - Pow(-2f * t + 2f, 5) / 2f;
			case EaseType.easeInSine: return t => 1f - (float)Math.Cos(t * Math.PI / 2.0);
			case EaseType.easeOutSine: return t => (float)Math.Sin(t * Math.PI / 2.0);
			case EaseType.easeInOutSine: return t => -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
			case EaseType.easeInExpo: return t => t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * t - 10.0);
			case EaseType.easeOutExpo: return t => t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);
			case EaseType.easeInOutExpo:
				return t => t <= 0f ? 0f : t >= 1f ? 1f
					: t < 0.5f ? (float)Math.Pow(2.0, 20.0 * t - 10.0) / 2f
					: (2f - (float)Math.Pow(2.0, -20.0 * t + 10.0)) / 2f;
			case EaseType.easeInCirc: return t => 1f - (float)Math.Sqrt(1.0 - t * t);
			case EaseType.easeOutCirc: return t => (float)Math.Sqrt(1.0 - (t - 1.0) * (t - 1.0));
			case EaseType.easeInOutCirc:
				return t => t < 0.5f
					? (1f - (float)Math.Sqrt(1.0 - 4.0 * t * t)) / 2f
					: ((float)Math.Sqrt(1.0 - Math.Pow(-2.0 * t + 2.0, 2)) + 1f) / 2f;
			case EaseType.bounce:
			case EaseType.easeOutBounce: return BounceOut;
			case EaseType.easeInBounce: return t => 1f - BounceOut(1f - t);
			case EaseType.easeInOutBounce: return t => t < 0.5f ? (1f - BounceOut(1f - 2f * t)) / 2f : (1f + BounceOut(2f * t - 1f)) / 2f;
			case EaseType.easeInBack: return t => BackC3 * t * t * t - BackC1 * t * t;
			case EaseType.easeOutBack: return t => 1f + BackC3 * Pow(t - 1f, 3) + BackC1 * Pow(t - 1f, 2);
			case EaseType.easeInOutBack:
				return t => t < 0.5f
					? Pow(2f * t, 2) * ((BackC2 + 1f) * 2f * t - BackC2) / 2f
					: (Pow(2f * t - 2f, 2) * ((BackC2 + 1f) * (t * 2f - 2f) + BackC2) + 2f) / 2f;
			case EaseType.easeInElastic:
				return t => t <= 0f ? 0f : t >= 1f ? 1f
					: -(float)(Math.Pow(2.0, 10.0 * t - 10.0) * Math.Sin((t * 10.0 - 10.75) * ElasticC4));
			case EaseType.elastic:
			case EaseType.easeOutElastic:
				return t => t <= 0f ? 0f : t >= 1f ? 1f
					: (float)(Math.Pow(2.0, -10.0 * t) * Math.Sin((t * 10.0 - 0.75) * ElasticC4)) + 1f;
			case EaseType.easeInOutElastic:
				return t => t <= 0f ? 0f : t >= 1f ? 1f
					: t < 0.5f ? -(float)(Math.Pow(2.0, 20.0 * t - 10.0) * Math.Sin((20.0 * t - 11.125) * ElasticC5)) / 2f
					: (float)(Math.Pow(2.0, -20.0 * t + 10.0) * Math.Sin((20.0 * t - 11.125) * ElasticC5)) / 2f + 1f;
			case EaseType.spring:
				// A damped spring: it overshoots the end, swings back and settles on it.
				return t => t >= 1f ? 1f : 1f - (float)(Math.Cos(t * Math.PI * 4.5) * Math.Exp(-6.0 * t)) * (1f - t);
			case EaseType.punch:
				// A knock towards the end value that shakes back to the start: 0 at both ends.
				return t => t <= 0f || t >= 1f ? 0f : (float)(Math.Exp(-4.0 * t) * Math.Sin(t * Math.PI * 4.0));
			default:
				return t => t;
		}
	}

	const float BackC1 = 1.70158f;
	const float BackC2 = BackC1 * 1.525f;
	const float BackC3 = BackC1 + 1f;
	const double ElasticC4 = 2.0 * Math.PI / 3.0;
	const double ElasticC5 = 2.0 * Math.PI / 4.5;

	static float Pow(float x, int n)
	{
		float r = 1f;
		for (int i = 0; i < n; i++)
		{
			r *= x;
		}
		return r;
	}

	static float BounceOut(float t)
	{
		const float n1 = 7.5625f;
		const float d1 = 2.75f;
		if (t < 1f / d1)
		{
			return n1 * t * t;
		}
		if (t < 2f / d1)
		{
			t -= 1.5f / d1;
			return n1 * t * t + 0.75f;
		}
		if (t < 2.5f / d1)
		{
			t -= 2.25f / d1;
			return n1 * t * t + 0.9375f;
		}
		t -= 2.625f / d1;
		return n1 * t * t + 0.984375f;
	}
}
