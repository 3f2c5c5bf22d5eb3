/*
 * Fades two canvas groups in opposite directions as the state machine moves into or out of a set
 * of states. Entering a listed state from an unlisted one fades IncludeFade in and ExcludeFade out
 * after EnterDelay. Leaving does the reverse after ExitDelay. EnterState sets the shared fields
 * endValue, t and fadeDuration and restarts the single FadeUI enumerator, which reads those fields
 * each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;


public class UiTransition : MonoBehaviour
{
	VSBState previousState;

	[SerializeField]
	private List<VSBState> State = new List<VSBState>();
	[SerializeField, Range(0.01f, 4f)]
	private float FadeInDuration = .4f;
	[SerializeField, Range(0.01f, 4f)]
	private float FadeOutDuration = .4f;
	[SerializeField]
	private CanvasGroup IncludeFade;
	[SerializeField]
	private CanvasGroup ExcludeFade;
	[SerializeField, Range(0f, 10f)]
	private float EnterDelay;
	[SerializeField, Range(0f, 10f)]
	private float ExitDelay;

	float endValue;
	float fadeDuration;
	float t;
	/// <summary>
	/// False while the enter or exit delay for the current fade has not yet been waited out.
	/// </summary>
	bool isCoroutineRunning = false;
	

	IEnumerator co;

	private void OnEnable()
	{
		co = FadeUI();
		StateManager.Instance.OnStateEnterCallback += EnterState;
	}


	private void OnDisable()
	{
        if((StateManager.Instance == null)) return;
        StateManager.Instance.OnStateEnterCallback -= EnterState;
	}


	protected void EnterState(VSBState currentState)
	{
		// A move between two listed states, or between two unlisted ones, matches neither branch
		// and changes nothing.
		if (State.Contains(currentState) && !State.Contains(previousState))
		{			
			// The same enumerator is reused, so a running fade, or one still waiting out its
			// delay, is stopped before t and endValue are reset; restarted, it goes on past the delay.
			StopCoroutine(co);

			endValue = 1;
			t = 0;
			fadeDuration = FadeInDuration;
			StartCoroutine(co);		
		}


		if (State.Contains(previousState) && !State.Contains(currentState))
		{
			StopCoroutine(co);

			endValue = 0;
			t = 0;
			fadeDuration = FadeOutDuration;
			StartCoroutine(co);		
		}
		previousState = currentState;
	}




	public IEnumerator FadeUI()
    {
		while (t != fadeDuration)
        {
			if(!isCoroutineRunning)
            {
				if (endValue == 0)
				{
					yield return new WaitForSeconds(ExitDelay);
				}
                else
                {
					yield return new WaitForSeconds(EnterDelay);
				}
				isCoroutineRunning = true;
			}

			if (IncludeFade != null)
            {								
				// Each frame, alpha moves a fraction t of the way to endValue. t rises by
				// deltaTime over the duration, and Lerp clamps it at 1, so alpha lands exactly on
				// the target once t reaches 1.
				IncludeFade.alpha = Mathf.Lerp(IncludeFade.alpha, endValue, t);
				// The group accepts input only when fully opaque.
				IncludeFade.interactable = IncludeFade.alpha == 1 ? true : false;
				IncludeFade.blocksRaycasts = IncludeFade.alpha == 1 ? true : false;
				if (IncludeFade.alpha == endValue)
				{
					isCoroutineRunning = false;
					StopCoroutine(co);
				}
            }

			if (ExcludeFade != null)
            {
				// The excluded group targets 1 minus endValue, which is 0 when fading in.
				ExcludeFade.alpha = Mathf.Lerp(ExcludeFade.alpha, endValue * -1 + 1, t);
                ExcludeFade.interactable = ExcludeFade.alpha == 1 ? true : false;
                ExcludeFade.blocksRaycasts = ExcludeFade.alpha == 1 ? true : false;
                if (ExcludeFade.alpha == endValue * -1 + 1)
                {
                    isCoroutineRunning = false;
                    StopCoroutine(co);
                }
            }

			yield return new WaitForEndOfFrame();
			t += Time.deltaTime / fadeDuration;
		}
    }
}
