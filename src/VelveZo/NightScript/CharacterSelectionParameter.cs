namespace VelveZo.NightScript {
	/// <summary>
	/// A character id of the CharacterDatabase.
	/// The editor offers the names to pick from; at run time it is a plain string. Named in
	/// [ParameterClassType].
	/// </summary>
	public class CharacterSelectionParameter : StringParameter {

		public CharacterSelectionParameter (string paramName, string def) : base(paramName, def) { }
	}
}
