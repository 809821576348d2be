namespace VelveZo.NightScript {
	/// <summary>
	/// A sound id of the phone gallery.
	/// The editor offers the names to pick from; at run time it is a plain string. Named in
	/// [ParameterClassType].
	/// </summary>
	public class AudioSelectionParameter : StringParameter {

		public AudioSelectionParameter (string paramName, string def) : base(paramName, def) { }
	}
}
