/*
 * Fades a list of images to transparent after a delay and then deactivates them, running as a
 * coroutine that StartFade launches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIFade : MonoBehaviour
{
    [SerializeField][Range(0.01f, 4f)] private float FadeDuration = 0.4f;
    [SerializeField][Range(0f, 10f)] private float FadeDelay = 0.2f;
    public List<Image> fadeImg = new List<Image>();

    private float t = 0;
    bool isCoroutineRunning;
    /// <summary>
    /// Created on each enable; StartFade resets t and starts this same enumerator.
    /// </summary>
    IEnumerator co;

    private void OnEnable()
    {
        co = FadeUI();
    }

    public void StartFade()
    {
        t = 0;
        StartCoroutine(co);
    }

    protected IEnumerator FadeUI()
    {
        while (t != FadeDuration)
        {
            if (!isCoroutineRunning)
            {
                // The delay is waited once per run, tracked by isCoroutineRunning, before any
                // alpha changes.
                yield return new WaitForSeconds(FadeDelay);
                isCoroutineRunning = true;
            }

            if (fadeImg.Count > 0)
            {
                for (int i = 0; i < fadeImg.Count; i++)
                {
                    // Each frame, alpha moves from its current value toward 0 by fraction t, so
                    // the fade speeds up. Mathf.Lerp clamps t at 1, so alpha becomes exactly 0
                    // once t reaches 1.
                    fadeImg[i].color = new Color(fadeImg[i].color.r, fadeImg[i].color.g, fadeImg[i].color.b, Mathf.Lerp(fadeImg[i].color.a, 0, t));
                }

                if (fadeImg[0].color.a == 0)
                {
                    isCoroutineRunning = false;
                    StopCoroutine(co);

                    for (int i = 0; i < fadeImg.Count; i++)
                    {
                        fadeImg[i].gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                // With no images there is nothing to fade, so the fade ends at once.
                isCoroutineRunning = false;
                StopCoroutine(co);
            }

            yield return new WaitForEndOfFrame();
            // At 60 fps with a 0.4 second duration, t grows by about 0.042 per frame and reaches 1
            // after about 24 frames.
            t += Time.deltaTime / FadeDuration;
        }
    }
}
