/*
 * Animates the height of this window's RectTransform between the login and sign-up sizes and
 * switches which panels show. ShowLogin, ShowForgotPassword and ShowSignUp each start a coroutine
 * only when the height is not already at the target. Each coroutine hides the outgoing panels,
 * moves the height by animationStep on every tick until animationDuration has passed, then sets
 * the exact target height and tells UILoginManager which UI to present. ResetToLogin jumps to the
 * login size with no animation. Awake caches the RectTransform, so it must run before any of these
 * calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIQuickStartWindowController : MonoBehaviour
{
    /// <summary>
    /// Cached in Awake; every method reads it, so none can run before Awake.
    /// </summary>
    RectTransform rectTransform;
    public float loginHeight = 920;
    public float signupHeight = 720;
    public float originalHeight = 600;

    float animationDuration = 0.2f;
    float animationStep = 30f;

    public GameObject loginPanel;
    public GameObject signupPanel;
    public GameObject buttonsPanel;
    public GameObject loginExpandButton;
    public UILoginManager uiLoginManager;

    void Awake() {
        rectTransform = gameObject.GetComponent<RectTransform>();
    }

    public void ResetToLogin() {
        // Sets the size at once, unlike ShowLogin, which animates it.
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, loginHeight);
        loginExpandButton.SetActive(false);
        uiLoginManager.SetLoginUI(false);
        loginPanel.SetActive(true);
    }

    public void ShowLogin() {
        // An exact float comparison; it matches after an animation because each coroutine ends by
        // setting the exact height.
        if (rectTransform.sizeDelta.y != loginHeight) {
            StartCoroutine(I_ShowLogin());
        }
    }

    public void ShowForgotPassword() {
        // Already at login size: the forgot-password view opens at once. Otherwise the window
        // grows first and the coroutine opens it at the end.
        if (rectTransform.sizeDelta.y != loginHeight) {
            StartCoroutine(I_ShowForgotPassword());
        }
        else {
            uiLoginManager.OnForgotPasswordButton();
        }
    }

    public void ShowSignUp() {
        AnalyticsManager.instance.recordEvent("Sign Up - Step 1");

        if (rectTransform.sizeDelta.y != signupHeight) {
            StartCoroutine(I_ShowSignUp());
        }
    }


    IEnumerator I_ShowSignUp() {
        // Step count is the height gap over animationStep, so 920 down to 720 is 200/30 ≈ 6.7
        // steps of about 0.03 s each; a window below the sign-up height grows to it instead.
        float stepDuration = animationDuration / (Mathf.Abs(rectTransform.sizeDelta.y - signupHeight) / animationStep);
        // The loop subtracts step, so a positive step shrinks a taller window and a negative step
        // grows a shorter one.
        float step = rectTransform.sizeDelta.y > signupHeight ? animationStep : -animationStep;

        loginExpandButton.SetActive(false);
        loginPanel.SetActive(false);
        buttonsPanel.SetActive(false);

        // The loop counts time, not pixels, so the number of ticks only approximates the height
        // gap; the line after the loop corrects any overshoot.
        for (float i=0; i<animationDuration; i+=stepDuration) {
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y-step);
            yield return new WaitForSeconds(stepDuration);
        }

        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, signupHeight);
        uiLoginManager.SetSignUpUI();
    }


    IEnumerator I_ShowLogin() {
        // Grows from the current height, for example from 720 to 920: 200/30 ≈ 6.7 steps, so each
        // tick is about 0.03 s.
        float stepDuration = animationDuration / ((loginHeight-rectTransform.sizeDelta.y) / animationStep);

        loginExpandButton.SetActive(false);
        signupPanel.SetActive(false);

        for (float i=0; i<animationDuration; i+=stepDuration) {
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y+animationStep);
            yield return new WaitForSeconds(stepDuration);
        }

        // Setting the exact height here lets later ShowLogin calls see the window as already open.
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, loginHeight);
        uiLoginManager.SetLoginUI(false);
        buttonsPanel.SetActive(true);
        loginPanel.SetActive(true);
    }


    IEnumerator I_ShowForgotPassword() {
        // Same growth as I_ShowLogin, but it ends by opening the forgot-password view rather than
        // the login panel.
        float stepDuration = animationDuration / ((loginHeight-rectTransform.sizeDelta.y) / animationStep);

        loginExpandButton.SetActive(false);
        signupPanel.SetActive(false);

        for (float i=0; i<animationDuration; i+=stepDuration) {
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y+animationStep);
            yield return new WaitForSeconds(stepDuration);
        }

        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, loginHeight);
        uiLoginManager.SetLoginUI(false);
        buttonsPanel.SetActive(true);
        uiLoginManager.OnForgotPasswordButton();
    }

}
