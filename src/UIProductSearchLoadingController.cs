/*
 * Shows a status line and a progress slider; each SetLog overload sets the text, the slider fill
 * as value over max (3 of 4 gives 0.75), or both.
 */
using UnityEngine;
using DORRATEC.NetworkService;
using TMPro;
using UnityEngine.UI;

public class UIProductSearchLoadingController : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI TMPlog;
    [SerializeField] Slider progressSlider;


    public void SetLog(string log) {
        TMPlog.text = log;
    }

    public void SetLog(string log, float value, float max) {
        TMPlog.text = log;
        progressSlider.value = value/max;
    }

    public void SetLog(float value, float max) {
        progressSlider.value = value / max;
    }
}
