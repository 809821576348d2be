using System;
using System.Collections.Generic;
using System.Globalization;

namespace VelveZo.NightScript {
	/// <summary>
	/// A string parameter; null is kept as the empty string. The picker parameters named in
	/// [ParameterClassType] (variables, scenes, photos, characters…) derive from it.
	/// </summary>
	public class StringParameter : Parameter {

		public StringParameter (string paramName, string def) : base(paramName, def != null ? def : string.Empty) { }

		public override Type rawValueType { get { return typeof(string); } }

		public string stringValue {
			get { return (string)_value; }
			set { _value = value != null ? value : string.Empty; }
		}

		protected override void LoadValueFromDict (Dictionary<string, object> data) {
			object value = data["value"];
			stringValue = value as string != null ? (string)value : Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}
}
