// Stand-in for UnityEngine.UI.Selectable, Button and ColorBlock (Unity engine UI module), written for
// this project's callers. A click (OnPointerClick, which the host calls) runs onClick only when the
// button is active and interactable, and no CanvasGroup above it turns interaction off.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color selectedColor;
        public Color disabledColor;
        public float colorMultiplier;
        public float fadeDuration;

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f),
            highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
            pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
            selectedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
            disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
            colorMultiplier = 1f,
            fadeDuration = 0.1f
        };
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public ColorBlock colors
        {
            get => m_Colors;
            set => m_Colors = value;
        }

        /// <summary>Interactable, and no enabled CanvasGroup above it (or on it) turns interaction off.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>Makes this the event system's selected object (nothing happens without an event system).</summary>
        public virtual void Select()
        {
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            onClick.Invoke();
        }
    }
}
