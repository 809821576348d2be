/*
 * Base for all triggers: subclasses call TriggerUsed with a state, which forwards it to the main
 * and additional Triggerables and then to the onTriggered event, unless the trigger is currently
 * disabled. Disabling depends on triggerFrequency, which may read a busy target, a per-load mark,
 * a global boolean variable or a per-save entry in TriggerDatabase, and on every listed condition
 * being true.
 */
using UnityEngine;
using System.Collections.Generic;
using VelveZo.NightScript;

public class Trigger : MonoBehaviour
{
	public Triggerable triggerable;
	public List<Triggerable> additionalTriggerables = new List<Triggerable>();

	public TriggerFrequency triggerFrequency = TriggerFrequency.OnceUntilDone;

	[GlobalVariableBool]
	[UnityEngine.Serialization.FormerlySerializedAs("onceForeverVariable")]
	public string conditionalFlag = string.Empty;

	VelveZo.NightScript.Parameter _param;

	bool _wasTriggeredThisLoad;
	[SerializeField, HideInInspector] string _triggerID = string.Empty;

	public List<NestedTriggerCondition> conditions = new List<NestedTriggerCondition>();

	public delegate void TriggerDelegate(TriggerState state);
	public event TriggerDelegate onTriggered;

	public virtual Color handleColor
	{
		get { return new Color(0.25f, 0.25f, 0.8f, 0.75f); }
	}

	public bool isCurrentlyDisabled
	{
		get
		{
			bool disabled = false;
			switch (triggerFrequency)
			{
				case TriggerFrequency.Always:
					disabled = false;
					break;
				case TriggerFrequency.OnceUntilDone:
					disabled = triggerable != null && triggerable.isBusy;
					break;
				case TriggerFrequency.OncePerLoad:
					disabled = _wasTriggeredThisLoad;
					break;
				case TriggerFrequency.IfNotFlagSet:
				// Both flag pairs read the flag the same way; only the -Set variants write it in
				// TriggerUsed.
				case TriggerFrequency.IfNotFlag:
					disabled |= GetFlag(conditionalFlag);
					break;
				case TriggerFrequency.IfFlagSet:
				case TriggerFrequency.IfFlag:
					disabled |= !GetFlag(conditionalFlag);
					break;
				case TriggerFrequency.OncePerSave:
					{
						// A missing entry leaves the trigger enabled.
						TriggerEntry entry = TriggerDatabase.main.GetEntry(_triggerID);
						if (entry != null)
						{
							disabled = entry.used;
						}
					}
					break;
			}

			return disabled || !conditionsMet;
		}
	}

	public bool conditionsMet
	{
		get
		{
			for (int i = 0; i < conditions.Count; i++)
			{
				if (!conditions[i].isTrue)
				{
					return false;
				}
			}
			return true;
		}
	}

	bool GetFlag(string valName)
	{
		// Caches the variable by name; a missing or non-bool variable reads as false and is looked
		// up again on the next call.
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
	
	void OnValidate()
	{
		// Editor-time: each trigger without an id gets a new TriggerDatabase entry named after the
		// scene and type, whose id is stored in a hidden serialized field.
		if (_triggerID == string.Empty)
		{
			TriggerEntry entry = new TriggerEntry();
			entry.name = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "_" + GetType().ToString();

			TriggerDatabase.main.Add(entry);

			_triggerID = entry.id;
		}
	}

	void Start()
	{
		if (isCurrentlyDisabled) //Redundant but useful case for triggerables avoiding weird effects on spawn.
		{
			if (triggerable != null)
			{
				triggerable.PreTrigger();
			}
			foreach (var t in additionalTriggerables)
			{
				if (t != null)
				{
					t.PreTrigger();
				}
			}
		}
	}

	protected void TriggerUsed(TriggerState state)
	{
		// While disabled, all three states are dropped, Exited and Stayed included.
		if (!isCurrentlyDisabled)
		{
			if (state == TriggerState.Entered)
			{
				_wasTriggeredThisLoad = true;

				// The flag is written before the targets run, so Entered leaves the trigger
				// disabled until the flag changes back.
				if (triggerFrequency == TriggerFrequency.IfNotFlagSet)
				{
					GlobalVariableManager.main.SetFlag(conditionalFlag, true);
				}
				else if (triggerFrequency == TriggerFrequency.IfFlagSet)
				{
					GlobalVariableManager.main.SetFlag(conditionalFlag, false);
				}
				else if (triggerFrequency == TriggerFrequency.OncePerSave)
				{
					TriggerEntry entry = TriggerDatabase.main.GetEntry(_triggerID);
					if (entry != null)
					{
						entry.SetUsed();
					}
				}
			}

			if (triggerable != null)
			{
				triggerable.Trigger(state);
			}
			foreach (var t in additionalTriggerables)
			{
				if (t != null)
				{
					t.Trigger(state);
				}
			}

			// Event listeners, such as CompoundTrigger, hear of the state after the targets.
			if (onTriggered != null)
			{
				onTriggered(state);
			}
		}
	}

	/// <summary>
	/// Clears only the per-load mark; subclasses add their own reset in OnReset.
	/// </summary>
	public void Reset()
	{
		_wasTriggeredThisLoad = false;
		OnReset();
	}

	public virtual void OnReset()
	{
	}
}
