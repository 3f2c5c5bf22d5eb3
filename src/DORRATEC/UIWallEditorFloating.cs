using System.Collections.Generic;
using UnityEngine;
using DORRATEC.UndoRedo;

namespace DORRATEC
{
    /// <summary>
    /// A floating menu for the wall that was clicked. It highlights that wall and remembers where
    /// the click landed, so a point or divisions can be added there.
    /// </summary>
    public class UIWallEditorFloating : MonoBehaviour
    {
        public Material selectedWallMaterial;
        public UIWallDivisionEditor wallDivisionEditor;

        [SerializeField]
        private List<UIFollowPoint> uiPoints = new List<UIFollowPoint>();

        /// <summary>
        /// The worldPoint of the webSpace of where the user clicked
        /// to place the point that we should create a wall drag point
        /// </summary>
        private Vector3 wallPointPos;

        /// <summary>
        /// The wall we want to place a point on
        /// </summary>
        private Transform wall;
        private Material previousMaterial;

        /// <summary>
        /// set the position of the UI element in screenspace
        /// and then keep track of world position as well
        /// this was done to stay away from webGL canvas issues when
        /// calculating the world space position of the point
        /// </summary>
        /// <param name="mousePos"></param>
        /// <param name="worldPos"></param>
        public void SetPosition(Vector3 mousePos, Vector3 worldPos, Transform targetWall)
        {
            // Puts the previous wall's material back before a new wall is highlighted. Skipping
            // this would leave the old wall showing the selection material.
            if (wall != null)
            {
                //set old wall back to original material
                wall.GetComponent<MeshRenderer>().material = previousMaterial;
            }
            transform.position = mousePos;
            wallPointPos = worldPos;
            wall = targetWall;
            UIRoomEditor.instance.CreateWallDragPoint(wall);
            MeshRenderer wallMeshRenderer = wall.GetComponent<MeshRenderer>();
            //save old material
            previousMaterial = wallMeshRenderer.material;
            wallMeshRenderer.material = selectedWallMaterial;
        }

        public void DeselectWall()
        {
            // Moves the menu off screen instead of deactivating it.
            transform.position = new Vector3(-1000, -1000, 0);
            if (wall != null)
            {
                wall.GetComponent<MeshRenderer>().material = previousMaterial;
            }
            wall = null;
        }

        public void CreatePoint()
        {
            // Goes through the undo system so that adding the point can be undone.
            UndoRedoSystemRoomEditor.Instance.ExecuteAddWallMarkerCommand(wallPointPos, wall);
        }

        public void OpenWallDivisionEditor(bool turnOn)
        {
            wallDivisionEditor.gameObject.SetActive(turnOn);
            // SetWall is called even when turnOn is false.
            wallDivisionEditor.SetWall(wall);
        }
    }
}
