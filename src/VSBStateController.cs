/*
 * Reports Animator state entry and exit for stateID to StateManager. A per-instance counter makes
 * repeated entries fire the callbacks only on the outermost one.
 */
using UnityEngine;


public class VSBStateController : StateMachineBehaviour
{
	public VSBState stateID;
	int stateLevels = 0;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {		
		stateLevels++;

		if(stateLevels == 1)
        {
            Debug.Log($"STATE ENTER: <color=#1874cd>{stateID}</color>");
            StateManager.Instance.OnStateEnterCallback?.Invoke(stateID);
        }				
    }


    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
		// The exit callback fires only when the count is 1, matching the entry that took the count
		// from 0 to 1.
		if (stateLevels == 1)
		{
            Debug.Log($"STATE Exit: <color=#8b0a50>{stateID}</color>");
            StateManager.Instance.OnStateExitCallback.Invoke(stateID);
		}
		stateLevels--;
	}
}
