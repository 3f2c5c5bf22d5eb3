/*
 * Moves between the two registration pages by animating the bottom offset (offsetMin.y) of this
 * RectTransform between -60 and 420. The company info panel shows on page one and the role panel
 * on page two. NextPage and PreviousPage each start a coroutine. It hides the outgoing panel, sets
 * the start offset, and steps by 30 for 0.2 s. It then sets the exact end offset and shows the
 * incoming panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIRegistrationIndexController : MonoBehaviour
{
    RectTransform rectTransform;
    public GameObject companyInfoPanel;
    public GameObject rolePanel;
    float pageOneBottom = -60;
    float pageTwoBottom = 420;
    float animationDuration = 0.2f;
    float animationStep = 30;

    void Awake() {
        // Cached here; every method reads it, so Awake must run first.
        rectTransform = gameObject.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Goes straight to page one with no animation.
    /// </summary>
    public void ResetToPageOne() {
        rolePanel.SetActive(false);
        rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, pageOneBottom);
        companyInfoPanel.SetActive(true);
    }

    public void NextPage() {
        StartCoroutine(I_NextPage());
    }

    public void PreviousPage() {
        StartCoroutine(I_PreviousPage());
    }




    IEnumerator I_NextPage() {
        // A gap of 480 over steps of 30 gives 16 steps, so each tick is 0.2/16 = 0.0125 s.
        float stepDuration = animationDuration / ((pageTwoBottom-pageOneBottom)/animationStep);
        companyInfoPanel.SetActive(false);
        // Starting from the exact page-one offset keeps the slide the same wherever an earlier
        // animation stopped.
        rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, pageOneBottom);

        for (float i=0; i<animationDuration; i+=stepDuration) {
            rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, rectTransform.offsetMin.y+animationStep);
            yield return new WaitForSeconds(stepDuration);
        }

        // Sets the exact end offset, since timed ticks may not add up to 480.
        rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, pageTwoBottom);
        rolePanel.SetActive(true);
        // Role choices are cleared each time page two opens; the true argument also fires the
        // toggles' change callbacks.
        rolePanel.GetComponentInChildren<ToggleGroup>().SetAllTogglesOff(true);
    }

    IEnumerator I_PreviousPage() {

        float stepDuration = animationDuration / ((pageTwoBottom-pageOneBottom)/animationStep);
        rolePanel.SetActive(false);
        // Starts from the exact page-two offset, as I_NextPage does for page one.
        rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, pageTwoBottom);

        for (float i=0; i<animationDuration; i+=stepDuration) {
            rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, rectTransform.offsetMin.y-animationStep);
            yield return new WaitForSeconds(stepDuration);
        }

        rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, pageOneBottom);
        companyInfoPanel.SetActive(true);
    }
}
