using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Walks the user through the room editor one step at a time. Each step goes to every
/// TutorialAllStepListener, and its card to the TutorialCardAnchors; the anchor that lists the step
/// places the card.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public static TutorialManager Instance;

    public Action<int> OnTutorialStep;
    public Action<int, string, Vector2, Vector3> OnTutorialStepCard;

    [Serializable]
    public class TutorialStep
    {
        public string text;
        public Vector2 size;
        public Vector3 position;
    }

    public List<TutorialStep> steps;
    public RectTransform card;
    public TMP_Text cardText;

    int currentStep = -1;
    bool shownOnStartup;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        StateManager.Instance.OnStateEnterCallback += OnStateEnter;
    }

    /// <summary>
    /// With "tutorial on startup" set, the first room the user opens starts the tutorial once.
    /// </summary>
    void OnStateEnter(VSBState state)
    {
        if (state == VSBState.RoomEdit3D && UISettingsManager.isTutorialStartupOn && !shownOnStartup)
        {
            shownOnStartup = true;
            StartTutorial();
        }
    }

    public void StartTutorial()
    {
        ShowStep(0);
    }

    public void OnNextButton()
    {
        ShowStep(currentStep + 1);
    }

    /// <summary>
    /// Past the last step the card hides and the tutorial ends.
    /// </summary>
    void ShowStep(int step)
    {
        currentStep = step;
        if (step >= steps.Count)
        {
            card.gameObject.SetActive(false);
            return;
        }
        OnTutorialStep?.Invoke(step);
        OnTutorialStepCard?.Invoke(step, steps[step].text, steps[step].size, steps[step].position);
    }

    public void SetCard(int step, string text, Vector2 size, Vector3 pos, Transform parent)
    {
        card.SetParent(parent, false);
        card.sizeDelta = size;
        card.localPosition = pos;
        cardText.text = text;
        card.gameObject.SetActive(true);
    }
}
