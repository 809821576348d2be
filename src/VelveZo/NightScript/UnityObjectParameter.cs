using System;
using System.Collections.Generic;
using System.Globalization;

namespace VelveZo.NightScript {
	/// <summary>
	/// A parameter holding a Unity object of the argument's type (a Script, a Transform…). It is
	/// saved as its id in the object reference (the Script's serializedObjects).
	/// </summary>
	public class UnityObjectParameter : Parameter {

		private Type _objectType;
		/// <summary>The id loaded last, written again when no object reference was there to resolve it.</summary>
		private int _savedID = -1;

		public UnityObjectParameter (string paramName, UnityEngine.Object def, Type objectType) : base(paramName, def) {
			_objectType = objectType != null ? objectType : typeof(UnityEngine.Object);
		}

		public override Type rawValueType { get { return _objectType; } }

		/// <summary>
		/// A destroyed object reads as null. Null may be set; other values must fit the argument type.
		/// </summary>
		public override object value {
			get {
				var obj = _value as UnityEngine.Object;
				return obj != null ? obj : null;
			}
			set {
				if (value == null) _value = null;
				else if (_objectType.IsAssignableFrom(value.GetType())) _value = value;
			}
		}

		public override Dictionary<string, object> ToDict () {
			var dict = base.ToDict();
			var obj = value as UnityEngine.Object;
			if (_objectRef != null) dict["value"] = obj != null ? _objectRef.AddObjectReference(obj) : -1;
			else {
				if (obj != null) UnityEngine.Debug.LogWarning("Parameter '" + _name + "' has no object reference, so its object is not saved.");
				dict["value"] = _savedID;
			}
			return dict;
		}

		protected override void LoadValueFromDict (Dictionary<string, object> data) {
			_savedID = data["value"] != null ? Convert.ToInt32(data["value"], CultureInfo.InvariantCulture) : -1;
			var obj = _objectRef != null ? _objectRef.GetObjectReference(_savedID) : null;
			_value = obj != null && _objectType.IsAssignableFrom(obj.GetType()) ? obj : null;
		}
	}
}
