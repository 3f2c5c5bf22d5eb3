using System.Collections.Generic;
using UnityEngine;

namespace DORRATEC.UndoRedo
{
    /// <summary>
    /// Runs the 2D room editor's changes to the corner points of the room, and saves the room.
    /// </summary>
    public class UndoRedoSystemRoomEditor : MonoBehaviour
    {
        public static UndoRedoSystemRoomEditor Instance;

        // A room needs three corners at least.
        private const int MinWallPoints = 3;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Splits the wall with a new corner where the click fell on it (its point on the wall's
        /// line). The new wall takes the split wall's divisions; the decor stays on the first part.
        /// </summary>
        public void ExecuteAddWallMarkerCommand(Vector3 position, Transform wall)
        {
            List<WallProperties> walls = MeshCreator.instance.wallProperties;
            int index = MeshCreator.instance.walls.IndexOf(wall.gameObject);
            (Vector2 a, Vector2 b) = MeshCreator.instance.GetWallPoints(wall.gameObject);
            Vector2 dir = (b - a).normalized;
            Vector2 point = a + dir * Vector2.Dot(new Vector2(position.x, position.z) - a, dir);
            WallProperties split = new WallProperties(new WallPropertiesJson(walls[index]));
            split.wallPoints = new Vector3(point.x, 0, point.y);
            split.wallDecorTypes.Clear();
            split.wallDecorLocalPos.Clear();
            walls.Insert(index + 1, split);
            Rebuild();
        }

        /// <summary>
        /// Takes the corner out, joining its two walls; refused when the room would have fewer
        /// than three corners. The decor of the wall that starts at the corner goes with it.
        /// </summary>
        public void ExecuteRemoveWallMarkerCommand(int id)
        {
            List<WallProperties> walls = MeshCreator.instance.wallProperties;
            if (walls.Count <= MinWallPoints)
            {
                Debug.LogWarning("A room needs " + MinWallPoints + " corners at least.");
                return;
            }
            walls.RemoveAt(id);
            Rebuild();
        }

        private void Rebuild()
        {
            UIRoomEditor.instance.HideWallOption();
            UIRoomEditor.instance.HideDeletePointOption();
            UIRoomEditor.instance.HideDeleteWallDecorOption();
            UIRoomEditor.instance.DestroyWallDragPoint();
            MeshCreator.instance.CreateRoom(true, false);
            MeshCreator.instance.BackWallColliders(true);
            UIRoomEditor.instance.RemoveMarkers();
            UIRoomEditor.instance.CreateMarkers();
            UIRoomEditor.instance.ResetUI();
            RoomManager.Instance.SaveRoomConfig(false);
        }
    }
}
