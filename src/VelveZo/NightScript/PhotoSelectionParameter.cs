namespace VelveZo.NightScript {
	/// <summary>
	/// A photo id of the PhotoDatabase.
	/// The editor offers the names to pick from; at run time it is a plain string. Named in
	/// [ParameterClassType].
	/// </summary>
	public class PhotoSelectionParameter : StringParameter {

		public PhotoSelectionParameter (string paramName, string def) : base(paramName, def) { }
	}
}
