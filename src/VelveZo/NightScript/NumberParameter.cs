using System;
using System.Collections.Generic;
using System.Globalization;

namespace VelveZo.NightScript {
	/// <summary>
	/// A float parameter. A saved number comes back from JSON as an int when it has no fraction, so
	/// it is converted to float when loaded.
	/// </summary>
	public class NumberParameter : Parameter {

		public NumberParameter (string paramName, float def) : base(paramName, def) { }

		public override Type rawValueType { get { return typeof(float); } }

		public float floatValue {
			get { return (float)_value; }
			set { _value = value; }
		}

		protected override void LoadValueFromDict (Dictionary<string, object> data) {
			_value = Convert.ToSingle(data["value"], CultureInfo.InvariantCulture);
		}
	}
}
