using System;
using System.Collections.Generic;

namespace VelveZo.NightScript {
	/// <summary>
	/// An argument of a type no other parameter handles (a Vector3, say). It keeps the method's
	/// default (null when there is none, which a value type reads as its zero value), can be fed
	/// through its port, and is not saved.
	/// </summary>
	public class UnsupportedParameter : Parameter {

		public UnsupportedParameter (string paramName, object def) : base(paramName, def == DBNull.Value ? null : def) { }

		public override Dictionary<string, object> ToDict () {
			var dict = base.ToDict();
			dict["value"] = null;
			return dict;
		}

		protected override void LoadValueFromDict (Dictionary<string, object> data) {
			// The value has no JSON form; the default stays.
		}
	}
}
