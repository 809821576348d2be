/// <summary>
/// The check a TriggerCondition makes against the global variables. Saved as an int, so append new
/// members at the end.
/// </summary>
public enum ConditionType
{
	/// <summary>Always true.</summary>
	None,
	/// <summary>The flag is true.</summary>
	If,
	/// <summary>The flag is false.</summary>
	IfNot,
	/// <summary>The integer equals compareValue.</summary>
	IfEqual,
	/// <summary>The integer differs from compareValue.</summary>
	IfNotEqual,
	/// <summary>The integer is less than compareValue.</summary>
	IfLess,
	/// <summary>The integer is greater than compareValue.</summary>
	IfGreater,
	/// <summary>The string equals compareString.</summary>
	IfStringEqual,
	/// <summary>Every child condition is true (NestedTriggerCondition).</summary>
	AndChildren,
	/// <summary>At least one child condition is true (NestedTriggerCondition).</summary>
	OrChildren
}
