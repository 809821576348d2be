namespace VelveZo.NightScript {
	/// <summary>
	/// The name of an animator trigger of the chosen character.
	/// The editor offers the names to pick from; at run time it is a plain string. Named in
	/// [ParameterClassType].
	/// </summary>
	public class AnimatorTriggerParameter : StringParameter {

		public AnimatorTriggerParameter (string paramName, string def) : base(paramName, def) { }
	}
}
