/*
 * Shows a button prompt as the player approaches and lets the nearest interactable be used. Each
 * instance moves between Far, Nearby and Close in Update using squared distances to the player; at
 * most one instance holds the static close slot, and only that one accepts OnExamined. Once used,
 * it becomes the static active one, and while its target is busy every interactable drops back to
 * Far.
 */
using UnityEngine;

public class Interactable : Trigger
{
	public ButtonPrompt buttonPromptPrefab;
	public Transform buttonIconLocator;

	public float closeRange = 2f;
	public float farRange = 6f;

	public bool startEnabled = true;
	public string label = "???";

	public bool useZForDistance = true;

	PlayerCharacter _currentPlayer;
	ButtonPrompt _buttonPrompt;
	bool _isEnabled = true;

	public enum InteractableRange
	{
		Far,
		Nearby,
		Close,
	}
	InteractableRange _currentRange;

	bool _isReadyForInteraction;

	/// <summary>
	/// Shared by all instances; EnableGlobalUse sets it and a level load sets it back to true.
	/// </summary>
	static bool _globallyActive = true;

	public override Color handleColor
	{
		get { return new Color(0.25f, 0.25f, 0.8f, 0.3f); }
	}

	public bool isTargetBusy
	{
		get { return (triggerable != null && triggerable.isBusy); }
	}

	static Interactable _currentActive;
	public static Interactable currentClose
	{
		get { return _currentClose; }
	}

	public static Interactable currentActive
	{
		get { return _currentActive; }
	}

	void OnLevelWasLoaded(int level)
	{
		_globallyActive = true;
	}

	void Start()
	{
		_buttonPrompt = Instantiate(buttonPromptPrefab);
		if (buttonIconLocator != null)
		{
			_buttonPrompt.SetTargetObject(buttonIconLocator);
		}
		else
		{
			_buttonPrompt.SetTargetObject(transform);
		}
		_buttonPrompt.label = label;
		_buttonPrompt.Deactivate();

		if (!startEnabled)
		{
			_isEnabled = false;
		}
	}

	void OnDisable()
	{
		OnFar();
	}

	void Update()
	{
		if (_currentActive != null)
		{
			if (!_currentActive.isTargetBusy)
			{
				_currentActive = null;
			}
		}

		// Readiness is set at the start of a frame, so an instance that becomes Close is usable
		// from its next Update on.
		if (_currentClose == this)
		{
			_isReadyForInteraction = true;
		}

		if (_currentPlayer != null)
		{
			if (_isEnabled && !isCurrentlyDisabled)
			{
				float dist = 0f;
				if(useZForDistance)
				{
					dist = (_currentPlayer.transform.position - transform.position).sqrMagnitude;
				}
				else
				{
					dist = (_currentPlayer.transform.position - transform.position).xy3().sqrMagnitude;
				}

				// While any interactable is in use, this one hides its prompt and skips range
				// checks.
				if (_currentActive != null)
				{
					if (_currentRange != InteractableRange.Far)
					{
						OnFar();
					}
					return;
				}

				switch (_currentRange)
				{
					case InteractableRange.Far:
						// Compared squared: with farRange 6 the limit is 36, so a player 5 units
						// away (25) becomes Nearby, and the recursive Update can go on to Close in
						// the same frame.
						if (_globallyActive && dist < farRange*farRange)
						{
							OnNearby();
							Update();
						}
						break;

					case InteractableRange.Nearby:
						// Close also needs this one to be nearer the player than the current close
						// holder, measured with plain distances.
						if (_globallyActive && dist < closeRange*closeRange && IsFacing() && (_currentClose == null || Vector3.Distance(_currentClose.transform.position, _currentPlayer.transform.position) > Vector3.Distance(transform.position, _currentPlayer.transform.position)))
						{
							OnClose();
						}
						else if (dist > farRange*farRange || !_globallyActive)
						{
							OnFar();
						}
						break;
					case InteractableRange.Close:
						// Losing the close slot to another instance or leaving close range drops
						// this one to Nearby.
						if (_currentClose != this || dist > closeRange*closeRange || !IsFacing() || !_globallyActive)
						{
							OnNearby();
							Update();	//Recurse once if we're no longer the close one.
							return;
						}
						break;
				}
			}
			
		}
		else
		{
			_currentPlayer = PlayerCharacter.main;
		}
	}

	public static void EnableGlobalUse(bool enable)
	{
		_globallyActive = enable;
	}


	public void EnableUse(bool enable)
	{
		_isEnabled = enable;
		if (!_isEnabled)
		{
			OnFar();
		}
	}


	public bool IsFacing()
	{
		return true;
	}

	public void SetClose()
	{
		OnClose();
	}

	public void OnExamined()
	{
		if (_isReadyForInteraction && _globallyActive && enabled)
		{
			TriggerUsed(TriggerState.Entered);

			// Marking this active before OnFar makes every other instance's Update hide its prompt
			// until the target stops being busy.
			_currentActive = this;
			OnFar();

			if (onExamined != null)
			{
				onExamined();
			}
		}
	}


	public static MessageDelegate onExamined;

	void OnFar()
	{
		// OnDisable can run before Start has created the prompt, hence the check.
		if (_buttonPrompt != null)
		{
			_buttonPrompt.OnFar();
		}
		_currentRange = InteractableRange.Far;
		_isReadyForInteraction = false;

		if (_currentClose == this)
		{
			_currentClose = null;
		}
	}

	void OnNearby()
	{
		_buttonPrompt.OnNearby();
		_currentRange = InteractableRange.Nearby;

		_isReadyForInteraction = false;
		if (_currentClose == this)
		{
			_currentClose = null;
		}
	}

	void OnClose()
	{
		_buttonPrompt.OnClose();
		_currentRange = InteractableRange.Close;
		_currentClose = this;
	}

	static Interactable _currentClose;
}
