/*
 * Places a delete button at a selected wall point and, on press, removes that point through the
 * room editor's undo/redo system so the removal can be undone.
 */
using UnityEngine;
using UnityEngine.UI;
using DORRATEC.UndoRedo;

namespace DORRATEC
{
    public class UIDeletePoint : MonoBehaviour
    {
        public int id;

        public void SetPoint(int pointID, UnityEngine.UI.Image img, Vector3 pos) {
            DeselectPoint();
            id = pointID;
            transform.position = pos;
        }

        public void ResetColor()
        {
        }

        public void DeselectPoint()
        {
            // Moves the button far off-screen instead of disabling it.
            transform.position = new Vector3(-1000, -1000, 0);
        }

        public void RemoveWallPoint()
        {
            UndoRedoSystemRoomEditor.Instance.ExecuteRemoveWallMarkerCommand(id);
        }

    }
}
