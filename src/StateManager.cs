using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Drives the scene's Animator, whose states are the VSBStates. VSBStateController reports each
/// enter and exit through the two callbacks, and every StateListener in the scene hears them.
/// </summary>
public class StateManager : MonoBehaviour
{
	public static StateManager Instance;

	public Animator animator;

	public Action<VSBState> OnStateEnterCallback;
	public Action<VSBState> OnStateExitCallback;

	List<StateListener> listeners = new List<StateListener>();

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		RefreshMissingExitSubs();
	}

	public bool isCurrentState(VSBState state)
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName(state.ToString());
	}

	/// <summary>
	/// Fires the state's trigger, unless the state is already current.
	/// </summary>
	public void EnterStateTrigger(VSBState state)
	{
		if (!isCurrentState(state)) SetTrigger(state + "Trigger");
	}

	public void SetTrigger(string trigger)
	{
		animator.SetTrigger(trigger);
	}

	public void EnableBool(string boolName)
	{
		animator.SetBool(boolName, true);
	}

	public void DisableBool(string boolName)
	{
		animator.SetBool(boolName, false);
	}

	/// <summary>
	/// Subscribes the StateListeners of the scene (inactive ones too) that do not hear the states
	/// yet, such as those of screens made since the last call, and drops the destroyed ones.
	/// </summary>
	public void RefreshMissingExitSubs()
	{
		foreach (StateListener listener in listeners.Where(l => l == null).ToList())
		{
			OnStateEnterCallback -= listener.EnterState;
			OnStateExitCallback -= listener.ExitState;
			listeners.Remove(listener);
		}
		foreach (StateListener listener in Resources.FindObjectsOfTypeAll<StateListener>().Except(listeners).ToList())
		{
			OnStateEnterCallback += listener.EnterState;
			OnStateExitCallback += listener.ExitState;
			listeners.Add(listener);
		}
	}
}
