namespace VelveZo.NightScript {
	/// <summary>
	/// A spawn point name in the chosen scene (LoadScene).
	/// The editor offers the names to pick from; at run time it is a plain string. Named in
	/// [ParameterClassType].
	/// </summary>
	public class SpawnPointSelectionParameter : StringParameter {

		public SpawnPointSelectionParameter (string paramName, string def) : base(paramName, def) { }
	}
}
