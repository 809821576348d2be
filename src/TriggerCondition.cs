/*
 * Conditions that test global variables by name: a flag being set or not, an integer compared with
 * compareValue, or a string equal to compareString. NestedTriggerCondition adds AndChildren and
 * OrChildren over a list of child conditions and otherwise behaves as its base.
 */
using UnityEngine;
using System.Collections.Generic;
using VelveZo.NightScript;

[System.Serializable]
public class NestedTriggerCondition : TriggerCondition
{
	public List<TriggerCondition> children = new List<TriggerCondition>();

	public override bool isTrue
	{
		get
		{
			bool isTrue = false;
			switch(conditionType)
			{
				// True for an empty list; evaluation stops at the first false child.
				case ConditionType.AndChildren:
					isTrue = true;
					foreach (var child in children)
					{
						if (!child.isTrue)
						{
							isTrue = false;
							break;
						}
					}
					break;
				case ConditionType.OrChildren:
					// False for an empty list; evaluation stops at the first true child.
					foreach (var child in children)
					{
						if (child.isTrue)
						{
							isTrue = true;
							break;
						}
					}
					break;
				default:
					isTrue = base.isTrue;
					break;
			}
			return isTrue;
		}
	}
}

[System.Serializable]
public class TriggerCondition
{
	public ConditionType conditionType = ConditionType.If;

	[GlobalVariableBool]
	public string flagName = string.Empty;

	[GlobalVariableInteger]
	public string intName = string.Empty;

	[GlobalVariableString]
	public string stringName = string.Empty;

	public int compareValue = 0;
	public string compareString = string.Empty;

	/// <summary>
	/// One cache shared by the flag, integer and string reads, keyed only by variable name.
	/// </summary>
	VelveZo.NightScript.Parameter _param;

	public virtual bool isTrue
	{
		get
		{
			bool isTrue = false;
			// AndChildren and OrChildren fall to the default here and read false outside the
			// nested type.
			switch (conditionType)
			{
				case ConditionType.None:
					isTrue = true;
					break;
				case ConditionType.IfNot:
					isTrue = !GetFlag(flagName);
					break;
				case ConditionType.If:
					isTrue = GetFlag(flagName);
					break;

				case ConditionType.IfEqual:
					isTrue = GetInt(intName) == compareValue;
					break;

				case ConditionType.IfNotEqual:
					isTrue = GetInt(intName) != compareValue;
					break;

				// With the variable at 3 and compareValue 5, IfLess is true and IfGreater false.
				case ConditionType.IfLess:
					isTrue = GetInt(intName) < compareValue;
					break;

				case ConditionType.IfGreater:
					isTrue = GetInt(intName) > compareValue;
					break;

				case ConditionType.IfStringEqual:
					// C# string equality is ordinal and case-sensitive.
					isTrue = GetString(stringName) == compareString;
					break;

				default:
					isTrue = false;
					break;
			}
			return isTrue;
		}
	}

	bool GetFlag(string valName)
	{
		if (_param == null || _param.name != valName)
		{
			_param = GlobalVariableManager.main.GetVariable(valName);
			if (_param == null)
			{
				return false;
			}

			if (_param.rawValueType != typeof(bool))
			{
				_param = null;
			}
		}

		if (_param != null)
		{
			return ((bool)_param.value);
		}

		return false;
	}
	
	int GetInt(string valName)
	{
		// A missing variable, or one not holding an int, reads as 0; a wrong type is fetched again
		// on each call.
		if (_param == null || _param.name != valName)
		{
			_param = GlobalVariableManager.main.GetVariable(valName);
			if (_param == null)
			{
				return 0;
			}

			if (_param.rawValueType != typeof(int))
			{
				_param = null;
			}
		}

		if (_param != null)
		{
			return ((int)_param.value);
		}

		return 0;
	}

	string GetString(string valName)
	{
		// Missing or non-string variables read as empty.
		if (_param == null || _param.name != valName)
		{
			_param = GlobalVariableManager.main.GetVariable(valName);
			if (_param == null)
			{
				return string.Empty;
			}

			if (_param.rawValueType != typeof(string))
			{
				_param = null;
			}
		}

		if (_param != null)
		{
			return ((string)_param.value);
		}

		return string.Empty;
	}
}
