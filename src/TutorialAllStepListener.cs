/*
 * Passes every tutorial step number from TutorialManager on to a UnityEvent while the component is
 * enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialAllStepListener : MonoBehaviour
{
    public UnityEvent<int> OnStep;

    private void OnEnable()
    {
        TutorialManager.Instance.OnTutorialStep += OnTutorialStep;
    }

    private void OnDisable()
    {
        // The manager may already be gone during teardown, so the unsubscribe checks for null
        // first.
        if ((TutorialManager.Instance != null)) TutorialManager.Instance.OnTutorialStep -= OnTutorialStep;
    }

    protected void OnTutorialStep(int step)
    {
        OnStep?.Invoke(step);
    }
}
