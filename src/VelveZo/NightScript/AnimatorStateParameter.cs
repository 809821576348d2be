namespace VelveZo.NightScript {
	/// <summary>
	/// The name of an animator state of the chosen character.
	/// The editor offers the names to pick from; at run time it is a plain string. Named in
	/// [ParameterClassType].
	/// </summary>
	public class AnimatorStateParameter : StringParameter {

		public AnimatorStateParameter (string paramName, string def) : base(paramName, def) { }
	}
}
