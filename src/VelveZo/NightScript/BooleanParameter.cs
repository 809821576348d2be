/*
 * Holds a named bool flag and restores its saved value from the "value" entry of a loaded
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace VelveZo.NightScript {
	/// <summary>
	/// A bool parameter (a flag).
	/// </summary>
	public class BooleanParameter : Parameter {

		public BooleanParameter (string paramName, bool def) : base(paramName, def) { }

		public override Type rawValueType { get { return typeof(bool); } }

		protected override void LoadValueFromDict (Dictionary<string, object> data) {
			// A bool, a "true"/"False" string or a number (nonzero is true) converts; a missing
			// "value" key or any other string throws.
			_value = Convert.ToBoolean(data["value"], CultureInfo.InvariantCulture);
		}
	}
}
