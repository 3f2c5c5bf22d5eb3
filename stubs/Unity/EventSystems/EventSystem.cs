// Stand-in for UnityEngine.EventSystems.EventSystem and UIBehaviour (Unity engine UI module), written
// for this project's callers. EventSystem.current is the last enabled event system; whether the
// pointer is over a UI object is a flag that the host sets from its typed input; the selected object
// gets OnDeselect / OnSelect on its ISelectHandler / IDeselectHandler components.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components.</summary>
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private GameObject selected;

        public static EventSystem current { get; set; }

        /// <summary>Host API: whether the pointer is over a UI object now.</summary>
        public bool pointerOverGameObject { get; set; }

        public GameObject currentSelectedGameObject => selected;

        protected void OnEnable()
        {
            current = this;
        }

        protected void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        public bool IsPointerOverGameObject()
        {
            return pointerOverGameObject;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return pointerOverGameObject;
        }

        public void SetSelectedGameObject(GameObject selectedObject)
        {
            if (selected == selectedObject)
            {
                return;
            }
            GameObject previous = selected;
            selected = selectedObject;
            var data = new BaseEventData(this);
            if (previous != null)
            {
                foreach (IDeselectHandler handler in previous.GetComponents<IDeselectHandler>())
                {
                    handler.OnDeselect(data);
                }
            }
            if (selectedObject != null)
            {
                foreach (ISelectHandler handler in selectedObject.GetComponents<ISelectHandler>())
                {
                    handler.OnSelect(data);
                }
            }
        }
    }
}
