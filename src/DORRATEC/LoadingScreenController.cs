/*
 * Spins a loading throbber endlessly; the tween is built on the first enable, paused on disable
 * and resumed on later enables instead of being rebuilt.
 */
using UnityEngine;
using DG.Tweening;

namespace DORRATEC
{
    public class LoadingScreenController : MonoBehaviour
    {
        [SerializeField] RectTransform throbberTransform;
        Vector3 rotationStep = new Vector3(0, 0, -35);
        Tweener throbberRot;

        public void OnEnable()
        {
            if (throbberRot != null) throbberRot.Play();
            else AnimateThrobber();
        }

        public void OnDisable()
        {
            throbberRot.Pause();
        }

        public void AnimateThrobber()
        {
            // Each 0.1-second step adds -35 degrees on Z, and incremental looping with -1 repeats
            // forever, adding to the rotation each cycle rather than snapping back.
            throbberRot = throbberTransform.DOBlendableLocalRotateBy(rotationStep, .1f, RotateMode.Fast).SetLoops(-1, LoopType.Incremental);
        }
    }
}
