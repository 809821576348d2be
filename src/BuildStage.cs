/// <summary>
/// Release stage of a build; BuildData.buildVersion marks it in the version string. Saved as an
/// int in the BuildManager asset.
/// </summary>
public enum BuildStage
{
	Dev,
	Alpha,
	Beta,
	Final
}
