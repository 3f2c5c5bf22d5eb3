/*
 * A UI handle that drags a whole wall, defined by two linked corner points. Init places it at the
 * wall's midpoint, nudged to one side, and rotates it to the wall's angle. On pointer down, the
 * offset of each linked point from the handle's ground position is recorded. During the drag, each
 * point is moved to the handle's world position plus its offset, and MeshCreator and the room mesh
 * are updated, so the wall moves without changing shape. Ending the drag deselects the points and
 * saves the room; pointer up rebuilds the markers and wall scales.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DORRATEC.UndoRedo;

namespace DORRATEC
{
    public class WallDrag : UIFollowPoint
    {
        [SerializeField]
        private List<Vector3> followPointOffset = new List<Vector3>();
        [SerializeField]
        private List<UIFollowPoint> linkedWallPoints = new List<UIFollowPoint>();

        public void SetLinkedWallPoints(List<UIFollowPoint> followPoints)
        {
            linkedWallPoints = followPoints;
        }

        private void Awake()
        {
            rt = GetComponent<RectTransform>();
            img = GetComponent<Image>();
        }

        /// <summary>
        /// With any linked points, entries 0 and 1 must exist; with an empty list nothing is set.
        /// For points (0,0,0) and (4,0,0), the vector is (4,0,0), Cross(vec, up) normalised is
        /// (0,0,1), and the handle sits at (2,0,-0.1). Vector3.Angle is unsigned, so its sign is
        /// taken from the points' z order; here it is -0, which is 0.
        /// </summary>
        public void Init(Camera roomEditorCamera, Canvas mainCanvas, float dimensions, int followPointCount)
        {
            if (linkedWallPoints.Count > 0)
            {
                Vector3 vec = linkedWallPoints[1].target - linkedWallPoints[0].target;
                Vector3 position = (vec * 0.5f) + linkedWallPoints[0].target + (Vector3.Cross(vec, Vector3.up).normalized * -0.1f);
                float angle = linkedWallPoints[0].target.z < linkedWallPoints[1].target.z ? Vector3.Angle(Vector3.right, vec) : -Vector3.Angle(Vector3.right, vec);
                transform.position = roomEditorCamera.WorldToScreenPoint(position);
                transform.rotation = Quaternion.Euler(0, 0, angle);
                rt = GetComponent<RectTransform>();
                img = GetComponent<Image>();
                mainCam = roomEditorCamera;
                myCanvas = mainCanvas;
                dimensionValue = dimensions;
                id = followPointCount;
                name = "Wall Drag Point";
            }
        }

        /// <summary>
        /// Each offset is point minus handle; for example, a point at (1,0,2) with the handle at
        /// (3,0,2) gives (-2,0,0).
        /// </summary>
        private void CalculateFollowPointOffsets()
        {
            Vector3 offset = Vector3.zero;
            // A press without a drag gets no OnEndDrag, so old offsets are cleared here too.
            followPointOffset.Clear();
            foreach (UIFollowPoint follow in linkedWallPoints)
            {
                offset = follow.target - worldLocation;
                followPointOffset.Add(offset);
                offset = Vector3.zero;
            }
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            // Takes the editor's current dimensions, which may have changed since Init.
            dimensionValue = UIRoomEditor.instance.dimensions;
            UIRoomEditor.instance.HideDeletePointOption();
            UIRoomEditor.instance.HideDeleteWallDecorOption();
            UIRoomEditor.instance.HideWallOption();

            previousPosition = rt.position;
            worldLocation = mainCam.ScreenToWorldPoint(new Vector3(rt.position.x, rt.position.y, mainCam.nearClipPlane));
            // Flattened to y=0, so offsets and moves stay on the ground plane.
            worldLocation = new Vector3(worldLocation.x, 0, worldLocation.z);
            previousWorldPosition = worldLocation;
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            // The handle's screen position is reset from its world target once the drag ends.
            pos = mainCam.WorldToScreenPoint(target);
            img.color = deselectedColor;
            foreach (UIFollowPoint follow in linkedWallPoints)
            {
                follow.Unselected();
            }
            followPointOffset.Clear();
            RoomManager.Instance.SaveRoomConfig(false);
        }

        public override void OnDrag(PointerEventData eventData)
        {
            GetAndSetWorldSpacePos();

            if (linkedWallPoints.Count > 0)
            {
                for (int i = 0; i < linkedWallPoints.Count; i++)
                {
                    linkedWallPoints[i].GetAndSetWorldSpacePos();
                    // Both ends take the handle's new position plus their own offset, so each
                    // moves by the same amount.
                    Vector3 worldPos = worldLocation + followPointOffset[i];
                    linkedWallPoints[i].transform.position = worldPos;
                    MeshCreator.instance.UpdateWallPointLocation(linkedWallPoints[i].id, worldPos);
                    // The room mesh, colliders and wall scales are rebuilt once per linked point
                    // on every drag event.
                    MeshCreator.instance.CreateRoom(false, false);
                    MeshCreator.instance.BackWallColliders(true);                   
                    linkedWallPoints[i].target = worldPos;
                    UIRoomEditor.instance.RemoveWallScales();
                    UIRoomEditor.instance.CreateWallScales();
                }
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            pos = mainCam.WorldToScreenPoint(target);
            rt.position = pos;
            UIRoomEditor.instance.HideWallOption();
            UIRoomEditor.instance.HideDeleteWallDecorOption();
            worldLocation = mainCam.ScreenToWorldPoint(new Vector3(rt.position.x, rt.position.y, mainCam.nearClipPlane));
            worldLocation = new Vector3(worldLocation.x, 0, worldLocation.z);
            GetAndSetWorldSpacePos();
            Selected();
            // Must come after worldLocation is set above, since the offsets are measured from it.
            CalculateFollowPointOffsets();

            foreach (UIFollowPoint follow in linkedWallPoints)
            {
                follow.Selected();
            }
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            print("Up on wall drag");
            UIRoomEditor.instance.RemoveWallScales();
            UIRoomEditor.instance.RemoveMarkers();
            UIRoomEditor.instance.CreateMarkers();
            UIRoomEditor.instance.CreateWallScales();
        }

        /// <summary>
        /// The empty override stops any base click handling on this handle.
        /// </summary>
        public override void OnPointerClick(PointerEventData eventData)
        {
            //do nothing
        }
    }
}
