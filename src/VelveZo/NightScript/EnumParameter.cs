using System;
using System.Collections.Generic;
using System.Globalization;

namespace VelveZo.NightScript {
	/// <summary>
	/// A parameter holding a value of an enum type; without a default it takes the enum's first value.
	/// Saved as the number of the value.
	/// </summary>
	public class EnumParameter : Parameter {

		private Type _enumType;

		public EnumParameter (string paramName, Enum def, Type enumType) : base(paramName, def) {
			_enumType = enumType;
			if (_value == null) {
				var values = Enum.GetValues(enumType);
				_value = values.Length > 0 ? values.GetValue(0) : Activator.CreateInstance(enumType);
			}
		}

		public override Type rawValueType { get { return _enumType; } }

		protected override void LoadValueFromDict (Dictionary<string, object> data) {
			object value = data["value"];
			if (value is string) _value = Enum.Parse(_enumType, (string)value);
			else _value = Enum.ToObject(_enumType, Convert.ToInt64(value, CultureInfo.InvariantCulture));
		}
	}
}
