namespace VelveZo.NightScript {
	/// <summary>
	/// A scene name, picked from the build's scenes (LoadScene).
	/// The editor offers the names to pick from; at run time it is a plain string. Named in
	/// [ParameterClassType].
	/// </summary>
	public class SceneSelectionParameter : StringParameter {

		public SceneSelectionParameter (string paramName, string def) : base(paramName, def) { }
	}
}
