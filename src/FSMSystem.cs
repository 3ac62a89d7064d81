using UnityEngine;
using System.Collections.Generic;

public enum Transition
{
	ToPrepareToShoot,
	ToShoot
}

public enum StateID
{
	PreparingGame,
	PreparingToShoot,
	BulletRunning
}

/// <summary>
/// One state of an FSMSystem: its id, the transitions that leave it, and what it decides and does
/// each step.
/// </summary>
public abstract class FSMState
{
	protected StateID stateID;
	private Dictionary<Transition, StateID> _transitions = new Dictionary<Transition, StateID> ();

	public StateID ID
	{
		get { return stateID; }
	}

	public void AddTransition (Transition transition, StateID id)
	{
		_transitions[transition] = id;
	}

	/// <summary>
	/// False when this state has no such transition.
	/// </summary>
	public bool TryGetOutputState (Transition transition, out StateID id)
	{
		return _transitions.TryGetValue (transition, out id);
	}

	public abstract void Reason (GameObject player, GameObject controller);

	public abstract void Act (GameObject player, GameObject controller);
}

/// <summary>
/// Holds the registered states; the first one added is the current state.
/// </summary>
public class FSMSystem
{
	private List<FSMState> _states = new List<FSMState> ();
	private FSMState _currentState;

	public FSMState CurrentState
	{
		get { return _currentState; }
	}

	public void AddState (FSMState state)
	{
		_states.Add (state);
		if (_currentState == null)
		{
			_currentState = state;
		}
	}

	/// <summary>
	/// Moves to the registered state that the current state's transition names. A transition that
	/// the current state lacks, or whose state is not registered, is refused and logged.
	/// </summary>
	public void PerformTransition (Transition transition)
	{
		StateID id;
		if (!_currentState.TryGetOutputState (transition, out id))
		{
			Debug.Log ("FSM: state " + _currentState.ID + " has no transition " + transition);
			return;
		}
		FSMState next = _states.Find (s => s.ID == id);
		if (next == null)
		{
			Debug.Log ("FSM: transition " + transition + " leads to " + id + ", which is not registered");
			return;
		}
		_currentState = next;
	}
}
