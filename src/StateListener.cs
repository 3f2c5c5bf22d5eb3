using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>Hooks up UnityEvents to trigger when the added state is active.</summary>
public class StateListener : MonoBehaviour
{
	public List<VSBState> State = new List<VSBState>();

	public UnityEvent OnStateEnter;
	public UnityEvent OnStateExit;


	/// <summary>
	/// The events fire only for states in the list. Other states are ignored.
	/// </summary>
	public void EnterState(VSBState currentState)
	{
		if (State.Contains(currentState))
			OnStateEnter?.Invoke();
	}


	public void ExitState(VSBState currentState)
	{
		if (State.Contains(currentState))
			OnStateExit?.Invoke();
	}
}
