/// <summary>
/// The check a TriggerCondition makes against the global variables. Saved as an int, so append new
/// members at the end.
/// </summary>
public enum ConditionType
{
	None,
	If,
	IfNot,
	IfEqual,
	IfNotEqual,
	IfLess,
	IfGreater,
	IfStringEqual,
	AndChildren,
	OrChildren
}
