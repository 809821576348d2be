/*
 * A stack of states where each state decides, through pausePrevious, whether the states beneath it
 * keep updating. Pushing pauses the states that stop updating and then enters the new one;
 * removing exits states from the top down and unpauses those that become exposed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class State
{
	public virtual bool pausePrevious
	{
		get { return true; }
	}

	public virtual System.Type requiredStateMachineType
	{
		get { return typeof(StateMachine); }
	}

	private bool _isActive = false;
	public bool isActive
	{
		get { return _isActive; }
	}

	protected StateMachine _stateMachine;

	public event MessageDelegate onExit;

	public void SetStateMachine(StateMachine sm)
	{
		_stateMachine = sm;
	}

	public void Update(float delta)
	{
		if (isActive)
		{
			OnUpdate(delta);
		}
	}

	public void Enter()
	{
		_isActive = true;
		OnEnter();
	}

	public void Exit()
	{
		_isActive = false;
		OnExit();

		if (onExit != null)
		{
			onExit();
		}
	}
	
	/// <summary>
	/// Pausing does not clear isActive; buried states stop updating only because
	/// StateMachine.Update stops at a state that pauses them.
	/// </summary>
	public void Pause()
	{
		OnPause();
	}

	public void Unpause()
	{
		OnUnpause();
	}

	protected virtual void OnUpdate(float delta) { }
	protected virtual void OnEnter() { }
	protected virtual void OnExit() { }
	protected virtual void OnUnpause() { }
	protected virtual void OnPause() { }
}

public class StateMachine
{
	Stack<State> _states = new Stack<State>();

	public State currentTopState
	{
		// Peek throws InvalidOperationException on an empty stack.
		get { return _states.Peek(); }
	}

	public void Update(float delta)
	{
		// A Stack enumerates from the top, so updates run downward until they reach a state that
		// pauses the ones beneath it. A copy is walked, so a state may push or remove states here.
		foreach (var state in _states.ToArray())
		{
			if (state.isActive)
			{
				state.Update(delta);

				if (state.pausePrevious)
				{
					break;
				}
			}
			else
			{
				Debug.Log(state + " is not active");
			}
		}
	}

	public void PushState(State state)
	{
		if (state != null)
		{
			// A state asking for a derived machine type is refused by a plain StateMachine.
			if (state.requiredStateMachineType.IsAssignableFrom(GetType()))
			{
				state.SetStateMachine(this);
				_states.Push(state);
				// Runs before Enter so the buried states are paused before the new one starts.
				PauseNewlyBuriedStates();
				state.Enter();
			}
			else
			{
				Debug.LogError("State of type '" + state.GetType().ToString() + "' not compatible with '" + GetType().ToString() + "'.");
			}
		}
	}

	public void RemoveState(State state)
	{
		// If state is not on the stack, every state is popped and exited.
		while (_states.Count > 0)
		{
			var removed = _states.Pop();

			removed.Exit();

			if (removed.pausePrevious)
			{
				UnpauseFromTop();
			}

			if (removed == state)
			{
				break;
			}
		}
	}

	void PauseNewlyBuriedStates()
	{
		bool didPause = false;

		// Stack enumeration goes top-down: with New (pauses), A, B (pauses), C, both A and B are
		// paused and C, already paused beneath B, is left alone.
		foreach (var state in _states)
		{
			if (didPause)
			{
				state.Pause();
			}

			if (state.pausePrevious)
			{
				if (didPause)
				{
					break;
				}
				didPause = true;
			}
		}
	}

	void UnpauseFromTop()
	{
		foreach (var state in _states)
		{
			state.Unpause();
			
			if (state.pausePrevious)
			{
				break;
			}
		}
	}
}
