using System;
using System.Collections;

namespace VelveZo.NightScript {
	/// <summary>
	/// The keys of the dialog lines a PlayLines node plays, picked in the editor from the chosen
	/// package; at run time a plain list of strings. Named in [ParameterClassType].
	/// </summary>
	public class DialogLinesListParameter : ListParameter {

		public DialogLinesListParameter (string paramName, IList list, Type elementType) : base(paramName, list, elementType) { }
	}
}
