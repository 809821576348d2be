/// <summary>
/// The option picked in a TalkSelection. None (0) means nothing is picked yet; NoSelection is the
/// same value under the name the InitiateChoice command waits on. Else is a time-out.
/// </summary>
public enum SelectedChoice
{
	None = 0,
	NoSelection = None,
	Left,
	Right,
	Top,
	Else
}
