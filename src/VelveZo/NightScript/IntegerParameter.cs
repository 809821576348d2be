using System;
using System.Collections.Generic;
using System.Globalization;

namespace VelveZo.NightScript {
	/// <summary>
	/// An int parameter. A saved number of another type is converted when loaded.
	/// </summary>
	public class IntegerParameter : Parameter {

		public IntegerParameter (string paramName, int def) : base(paramName, def) { }

		public override Type rawValueType { get { return typeof(int); } }

		protected override void LoadValueFromDict (Dictionary<string, object> data) {
			_value = Convert.ToInt32(data["value"], CultureInfo.InvariantCulture);
		}
	}
}
