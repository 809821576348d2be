namespace VelveZo.NightScript {
	/// <summary>
	/// The name of a dialog package.
	/// The editor offers the names to pick from; at run time it is a plain string. Named in
	/// [ParameterClassType].
	/// </summary>
	public class PackageSelectionParameter : StringParameter {

		public PackageSelectionParameter (string paramName, string def) : base(paramName, def) { }
	}
}
