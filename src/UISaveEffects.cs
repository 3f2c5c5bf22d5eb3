/*
 * Plays a save confirmation. The save image tweens to the end colour, the pop-up fades in, and the
 * colour tweens back over two seconds while the save button stays disabled until that sequence
 * completes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UISaveEffects : MonoBehaviour
{

    public Image saveImage;
    public Image endColor;
    public Color start;
    public Color end;
    public CanvasGroup popup;

	private void Start()
	{
        end = endColor.color;
	}


    public void SaveEffect()
	{
        start = saveImage.color;

        Sequence mySequences = DOTween.Sequence();
        ButtonActivation(false);

        mySequences.Append(saveImage.DOColor(end, .5f));
        mySequences.Append(popup.DOFade(1, 0.25f));
        mySequences.Append(saveImage.DOColor(start, 2));
        mySequences.OnComplete(() => { ButtonActivation(true); });

        // This fade sits outside the sequence, so its five second delay counts from the call, not
        // from the sequence's end.
        popup.DOFade(0, .25f).SetDelay(5);
    }

    public void ButtonActivation(bool state)
	{
        saveImage.GetComponent<Button>().interactable = state;
	}

}
