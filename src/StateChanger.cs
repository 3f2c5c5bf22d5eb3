/*
 * Turns state names into VSBState values and passes them to StateManager as trigger and bool
 * parameter names, logging each call made by string.
 */
using UnityEngine;


/// <summary>
/// Call methods on state manager to trigger state, enable/disable bool
/// eg: Designer -> Product -> Product Details
/// Call these methods to change regular (non nested) state 
/// </summary>
public class StateChanger : MonoBehaviour
{
	public void EnterStateTrigger(string stateName)
	{
		Debug.Log("Trigger " + stateName + " on " + gameObject.name);
		// An unknown name falls back to VSBState.Init, so a misspelt name still triggers Init.
		EnterStateTrigger(stringToState(stateName));
	}


	public void EnterStateTrigger(VSBState newState)
	{
		// The trigger name is the state plus "Trigger", so Product gives "ProductTrigger"; it is
		// not set when that state is already current.
		if (!StateManager.Instance.isCurrentState(newState)) StateManager.Instance.SetTrigger(newState + "Trigger");
	}


	public void EnableStateBool(string stateName)
	{
		Debug.Log("Enable bool " + stateName + " on " + gameObject.name);
		EnterStateBool(stringToState(stateName));
	}


	public void EnterStateBool(VSBState newState)
	{
		// Bool parameters are named "is" plus the state, for example "isProduct".
		StateManager.Instance.EnableBool(string.Format("is{0}", newState));
	}


	public void DisableStateBool(string stateName)
	{
		Debug.Log("Disable bool " + stateName + " on " + gameObject.name);
		ExitStateBool(stringToState(stateName));
	}


	public void ExitStateBool(VSBState newState)
	{
		StateManager.Instance.DisableBool(string.Format("is{0}", newState));
	}


	VSBState stringToState(string stateName)
	{
		// IsDefined matches member names case-sensitively, so "product" does not match Product.
		if (System.Enum.IsDefined(typeof(VSBState), stateName))
			return (VSBState)System.Enum.Parse(typeof(VSBState), stateName);

		Debug.Log("<color=orange>" + gameObject.name + " can't find " + stateName + " from the list of states");
		return VSBState.Init;
	}
}
