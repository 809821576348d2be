namespace VelveZo.NightScript {
	/// <summary>
	/// The name of a prop of the chosen character.
	/// The editor offers the names to pick from; at run time it is a plain string. Named in
	/// [ParameterClassType].
	/// </summary>
	public class CharacterPropParameter : StringParameter {

		public CharacterPropParameter (string paramName, string def) : base(paramName, def) { }
	}
}
