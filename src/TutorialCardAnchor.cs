/*
 * While enabled, takes each tutorial card request and, when the step is listed in Steps, asks
 * TutorialManager to place the card under this transform.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialCardAnchor : MonoBehaviour
{
    public List<int> Steps;

    private void OnEnable()
    {
        TutorialManager.Instance.OnTutorialStepCard += OnStepChange;
    }

    private void OnDisable()
    {
        TutorialManager.Instance.OnTutorialStepCard -= OnStepChange;
    }


    protected void OnStepChange(int step, string text, Vector2 size, Vector3 pos)
    {
        if (Steps.Contains(step))
        {
            TutorialManager.Instance.SetCard(step, text, size, pos, transform);
        }
    }
}
