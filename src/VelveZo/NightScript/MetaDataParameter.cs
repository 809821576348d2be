using System;
using System.Collections.Generic;

namespace VelveZo.NightScript {
	/// <summary>
	/// The ScriptThreadMetaData argument of a command. The running thread sets it (through
	/// ScriptCommand.UpdateMetaDataRef); it has no port and nothing of it is saved.
	/// </summary>
	public class MetaDataParameter : Parameter {

		public MetaDataParameter (string paramName) : base(paramName) { }

		public override Type rawValueType { get { return typeof(ScriptThreadMetaData); } }

		public ScriptThreadMetaData metaData {
			get { return _value as ScriptThreadMetaData; }
			set { _value = value; }
		}

		public override Dictionary<string, object> ToDict () {
			var dict = base.ToDict();
			dict["value"] = null;
			return dict;
		}

		protected override void LoadValueFromDict (Dictionary<string, object> data) {
			// The metadata belongs to the thread that runs the node, not to the saved graph.
		}
	}
}
