using UnityEngine;

namespace DORRATEC
{
    /// <summary>
    /// The drawing editor's camera. The right panel covers the right of the screen; while it is
    /// open the camera sits panelOffset further right, so the drawing stays in the part left free.
    /// </summary>
    public class DrawingEditorCamera : MonoBehaviour
    {
        public float panelOffset = 0.5f;

        private bool panelOpen;

        public void RightPannelChanged(bool isClosed)
        {
            if (panelOpen != isClosed) return;
            panelOpen = !isClosed;
            transform.localPosition += Vector3.right * (panelOpen ? panelOffset : -panelOffset);
        }
    }
}
