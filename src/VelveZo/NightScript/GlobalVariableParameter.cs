using System;

namespace VelveZo.NightScript {
	/// <summary>
	/// The name of a global variable of the GlobalVariableManager. The editor offers the names of the
	/// variables of variableType (GetVariableNameList(variableType)); at run time it is a plain string.
	/// Named in [ParameterClassType] with the variable type as its extra argument.
	/// </summary>
	public class GlobalVariableParameter : StringParameter {

		public GlobalVariableParameter (string paramName, string def, Type variableType) : base(paramName, def) {
		}
	}
}
