/*
 * Shows a shared UITooltip after a delay while the pointer is over this object, and hides it on
 * exit or click. Start finds the tooltip when none is assigned and caches its RectTransform and
 * HorizontalLayoutGroup. Pointer events rely on that caching having run first. On pointer enter, a
 * coroutine fills in the text, waits tooltip.delayBeforeTooltip seconds, and then places the
 * tooltip at the cursor. Exit and click stop the coroutine, so a tooltip still waiting out its
 * delay never appears.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections;
using UnityEngine.UI;
//Attach this script as a parent to the gameObject you would like to display tooltip information
public class UITooltipController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [Space(10)]
    public UITooltip tooltip;

    [Space(10)]
    [TextArea(2, 5)]
    public string tooltipText;

    private RectTransform tooltipTransform;
    private HorizontalLayoutGroup layoutGroup;

    public TMP_Text textToShow;
    private void Start()
    {
        //if tooltip is empty, auto find it
        if (tooltip == null)
        {
            // Resources.FindObjectsOfTypeAll also returns inactive objects, so a tooltip that is
            // currently hidden is still found.
            tooltip = Resources.FindObjectsOfTypeAll<UITooltip>()[0];
        }
        // When no tooltipText is set and no textToShow is assigned, the text comes from a TMP_Text
        // on this same object.
        if (string.IsNullOrEmpty(tooltipText) && textToShow == null)
        {
            textToShow = GetComponent<TMP_Text>();
        }
        tooltipTransform = tooltip.gameObject.GetComponent<RectTransform>();
        layoutGroup = tooltip.gameObject.GetComponent<HorizontalLayoutGroup>();

    }

    public void ShowTooltip()
    {
        // Stopping first means that re-entering restarts the delay instead of running two
        // coroutines at once.
        StopAllCoroutines();
        StartCoroutine(I_ShowTooltipWithDelay());
    }

    private IEnumerator I_ShowTooltipWithDelay()
    {
        //set text
        tooltip.tooltipText.text = tooltipText;
        // Explicit tooltipText takes priority. The text of textToShow is read at show time, so
        // changes made to it after Start still appear.
        if (string.IsNullOrEmpty(tooltipText) && textToShow != null)
        {
            tooltip.tooltipText.text = textToShow.text;
        }
        //wait delayBeforeTooltip time before continueing
        yield return new WaitForSeconds(tooltip.delayBeforeTooltip);
        //Adjust tooltip pivot/pos here by screen position
        Vector2 mousePos = Input.mousePosition;
        // Pivot X is 0 in the left half of the screen and 1 elsewhere. Pivot Y is 0 below 92.5% of
        // the height and 1 above. On a 1920x1080 screen, a mouse at (1500, 300) gives pivot (1,
        // 0), so the tooltip's bottom-right corner sits on the cursor. A coordinate at or below 0
        // also gives 1.
        float screenPivotX = mousePos.x > 0f && mousePos.x < Screen.width * 0.5f ? 0 : 1;
        float screenPivotY = mousePos.y > 0f && mousePos.y < Screen.height * 0.925f ? 0 : 1;
        Vector2 tooltipAnchorsAndPivot = new Vector2(screenPivotX, screenPivotY);

        // The content aligns toward the side that is pinned to the cursor.
        layoutGroup.childAlignment = screenPivotX > 0 ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft;
        tooltipTransform.anchorMin = tooltipAnchorsAndPivot;
        tooltipTransform.anchorMax = tooltipAnchorsAndPivot;
        tooltipTransform.pivot = tooltipAnchorsAndPivot;
        tooltipTransform.position = mousePos;
        tooltip.gameObject.SetActive(true);

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        ShowTooltip();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        StopAllCoroutines();
        if (tooltip.gameObject.activeInHierarchy)
        {
            tooltip.Hide();
        }
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        StopAllCoroutines();
        if (tooltip.gameObject.activeInHierarchy)
        {
            tooltip.Hide();
        }
    }

}
