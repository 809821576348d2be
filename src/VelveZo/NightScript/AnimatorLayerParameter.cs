namespace VelveZo.NightScript {
	/// <summary>
	/// The name of an animator layer of the chosen character.
	/// The editor offers the names to pick from; at run time it is a plain string. Named in
	/// [ParameterClassType].
	/// </summary>
	public class AnimatorLayerParameter : StringParameter {

		public AnimatorLayerParameter (string paramName, string def) : base(paramName, def) { }
	}
}
