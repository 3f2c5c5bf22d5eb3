/*
 * Moves a panel between an expanded and a collapsed height and swaps which content panel is
 * visible. The Reset methods apply the end state at once. Collapse and Expand instead run
 * coroutines that step the RectTransform height by animationStep every frame-timed interval.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UINewProjectIndexController : MonoBehaviour
{
    public float expandHeight = 460f, collapseHeight = 100f;
    float animationDuration = 0.2f, animationStep = 30f;
    RectTransform rectTransform;
    public GameObject expandPanel, collapsePanel;
    public Scrollbar buildingInfoScrollbar;

    void Awake()
    {
        rectTransform = gameObject.GetComponent<RectTransform>();
    }

    public void ResetToExpand(bool enable = true)
    {
        collapsePanel.SetActive(false);
        // Only the height changes; the width is kept. The collapsed content is always hidden,
        // while the expanded content is shown only when enable is true.
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, expandHeight);
        expandPanel.SetActive(enable);
    }

    public void ResetToCollapse(bool enable)
    {
        expandPanel.SetActive(false);
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, collapseHeight);
        collapsePanel.SetActive(enable);
    }

    public void Collapse(bool enable = true)
    {
        StartCoroutine(I_Collapse(enable));
    }

    public void Expand(bool enable = true)
    {
        StartCoroutine(I_Expand(enable));
    }

    IEnumerator I_Collapse(bool enable)
    {
        // This spreads the step count over animationDuration. With the defaults, (460 - 100) / 30
        // = 12 steps, so each step lasts 0.2 / 12 ≈ 0.0167 s.
        var stepDuration = animationDuration / ((expandHeight - collapseHeight) / animationStep);
        expandPanel.SetActive(false);
        // Starting from expandHeight gives the subtractions a known base, whatever the current
        // height is.
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, expandHeight);

        for (float i = 0; i < animationDuration; i += stepDuration)
        {
            rectTransform.sizeDelta = new Vector2(
                rectTransform.sizeDelta.x, rectTransform.sizeDelta.y - animationStep);
            // Needs a VerticalLayoutGroup on the parent; otherwise GetComponent returns null and
            // this access throws. childScaleHeight is off during each wait and back on after it.
            transform.parent.GetComponent<VerticalLayoutGroup>().childScaleHeight = false;
            yield return new WaitForSeconds(stepDuration);
            transform.parent.GetComponent<VerticalLayoutGroup>().childScaleHeight = true;
        }

        // This snaps to the exact target, because the float loop's accumulated steps may not land
        // exactly on collapseHeight.
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, collapseHeight);
        collapsePanel.SetActive(enable);
        buildingInfoScrollbar.value = 1;
    }

    IEnumerator I_Expand(bool enable)
    {
        // This uses the same step count as I_Collapse, but the height grows from collapseHeight to
        // expandHeight.
        var stepDuration = animationDuration / ((expandHeight - collapseHeight) / animationStep);
        collapsePanel.SetActive(false);
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, collapseHeight);

        for (float i = 0; i < animationDuration; i += stepDuration)
        {
            rectTransform.sizeDelta = new Vector2(
                rectTransform.sizeDelta.x, rectTransform.sizeDelta.y + animationStep);
            transform.parent.GetComponent<VerticalLayoutGroup>().childScaleHeight = false;
            yield return new WaitForSeconds(stepDuration);
            transform.parent.GetComponent<VerticalLayoutGroup>().childScaleHeight = true;
        }

        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, expandHeight);
        expandPanel.SetActive(enable);
    }
}
