/*
 * Handles the mouse each frame in the 2D room editor so wall decor can be placed and moved. In
 * holding mode, a new copy follows the cursor; a left press places it, and a right press or
 * leaving the 2D state destroys it. In dragging mode, an existing decor that is pressed a second
 * time is taken out of MeshCreator, follows the cursor, and is re-added on mouse up. In both modes
 * the object is parented to the last BackWall-tagged object the ray hit and is clamped along that
 * wall's segment. Outside these modes, pressing a wall opens the wall options and pressing a decor
 * selects it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DORRATEC.UndoRedo;

namespace DORRATEC
{
    public class WallDecorPlacer : MonoBehaviour
    {

        public bool DraggingWallObj
        {
            get { return draggingWallObj; }
        }

        public Texture2D cursorGrab;
        public UIHeldDrawingIndicator heldWallIndicator;
        /// <summary>
        /// Added to half the collider width, so the decor keeps at least this gap from each end of
        /// the wall.
        /// </summary>
        public float padding = .1f;

        private GameObject heldObj;
        /// <summary>
        /// Kept across frames so a held object stays on its last wall when the ray misses or hits
        /// something other than a wall.
        /// </summary>
        private GameObject lastHitWall;
        private bool holdingWallObj = false;
        private bool draggingWallObj = false;

        private void Update()
        {
            // Also runs while holding outside RoomEdit2D, so that the state check below can cancel
            // the held object.
            if (StateManager.Instance.isCurrentState(VSBState.RoomEdit2D) || holdingWallObj)
            {
                // This comes first and clears draggingWallObj, so the mouse-up branch further down
                // does not run again for the same release.
                if (draggingWallObj && Input.GetMouseButtonUp(0))
                {
                    PlaceDraggedWallDecor();
                }

                //start moving existing wall decors
                if (Input.GetMouseButtonDown(0))
                {

                    // Pointer id -1 is the mouse; presses over UI elements are ignored.
                    if (!EventSystem.current.IsPointerOverGameObject(-1))
                    {
                        RaycastHit hit;

                        //start dragging wall decor on mouse down
                        if (Physics.Raycast(UIRoomEditor.instance.roomEditorCamera.ScreenPointToRay(Input.mousePosition), out hit))
                        {
                            if (hit.transform.tag == "BackWall")
                            {
                                //select the wall
                                Vector3 worldPoint = UIRoomEditor.instance.roomEditorCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, UIRoomEditor.instance.roomEditorCamera.nearClipPlane));
                                // While holding, a press on a wall opens no menu, because that
                                // press places the held object further down.
                                if (!holdingWallObj)
                                {
                                    //set wall editor menu 
                                    UIRoomEditor.instance.wallOptions.SetPosition(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0), worldPoint, hit.transform);

                                    //removes other options
                                    UIRoomEditor.instance.HideDeletePointOption();
                                    UIRoomEditor.instance.HideDeleteWallDecorOption();
                                }
                            }

                            if (hit.transform.tag == "WallDecor")
                            {
                                if (!holdingWallObj)
                                {
                                    // The collider sits on a child, so its parent is treated as
                                    // the decor root. Pressing a decor whose delete option is
                                    // already shown starts a drag; the first press only selects
                                    // it.
                                    if (hit.transform.parent.gameObject == UIRoomEditor.instance.deleteWallDecorOption.wallDecor)
                                    {
                                        StartDraggingWallDecorMode(hit.transform.parent.gameObject);
                                    }
                                    else
                                    {
                                        //select the wall decor
                                        WallDecorSelect(hit.transform.parent.gameObject);
                                    }

                                }
                            }
                        }
                        else
                        {
                            //mouse did not hit a wall so hide wall point creator marker
                            UIRoomEditor.instance.DestroyWallDragPoint();
                        }

                    }
                }
                if (holdingWallObj || draggingWallObj)
                {

                    if (holdingWallObj)
                    {
                        // Cancelling returns at once, so the destroyed object is not moved later
                        // in this frame.
                        if (Input.GetMouseButtonDown(1) || !StateManager.Instance.isCurrentState(VSBState.RoomEdit2D))
                        {
                            //exit wall decor mode
                            CancelPlacingHeldObj();
                            return;
                        }
                    }

                    // The point is taken at the near clip plane; only its x and z are used for
                    // positioning.
                    Vector3 worldPoint = UIRoomEditor.instance.roomEditorCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, UIRoomEditor.instance.roomEditorCamera.nearClipPlane));

                    //move wall decor
                    RaycastHit hit;
                    if (Physics.Raycast(UIRoomEditor.instance.roomEditorCamera.ScreenPointToRay(Input.mousePosition), out hit))
                    {
                        if (hit.transform.tag == "BackWall")
                        {
                            lastHitWall = hit.transform.gameObject;
                        }
                    }

                    // Until some wall has been hit, the object is neither moved nor placed.
                    if (lastHitWall != null)
                    {
                        UpdateWallDecorLocation(worldPoint, lastHitWall);
                        //place held obj
                        if (Input.GetMouseButtonDown(0))
                        {

                            if (holdingWallObj)
                            {
                                PlaceHeldObj();
                            }
                        }

                        if (Input.GetMouseButtonUp(0))
                        {

                            if (draggingWallObj)
                            {
                                PlaceHeldObj();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removing the decor from MeshCreator keeps it out of the stored decor while it moves;
        /// PlaceDraggedWallDecor adds it back.
        /// </summary>
        void StartDraggingWallDecorMode(GameObject wallDecor)
        {
            heldObj = wallDecor;
            // The decor's own wall, not the last one hovered while other decor was held.
            lastHitWall = wallDecor.transform.parent.gameObject;
            Debug.Log(heldObj.name);
            draggingWallObj = true;
            MeshCreator.instance.RemoveWallDecor(heldObj);
            UIRoomEditor.instance.HideDeleteWallDecorOption();

            // The hotspot is the centre of the grab image, for example (16, 16) for a 32 by 32
            // texture.
            Cursor.SetCursor(cursorGrab, new Vector2(cursorGrab.width / 2, cursorGrab.height / 2), CursorMode.Auto);
        }

        /// <summary>
        /// Re-registers the dragged object and selects it, which moves the delete option to its new
        /// position. heldObj still refers to the decor afterwards.
        /// </summary>
        void PlaceDraggedWallDecor()
        {
            if (draggingWallObj)
            {
                draggingWallObj = false;
                MeshCreator.instance.AddWallDecor(heldObj);
                WallDecorSelect(heldObj);
                ExitWallDecorMode();
            }
        }

        /// <summary>
        /// Callers are not made to wait: the menus and cursor change at once, while the copy is
        /// created only after the delay. holdingWallObj stays false until then, so Update ignores
        /// this window.
        /// </summary>
        async public void StartHoldingWallDecorMode(GameObject objToHold)
        {
            //so the same mouse down doesn't register again
            UIRoomEditor.instance.HideDeletePointOption();
            UIRoomEditor.instance.HideWallOption();

            Cursor.SetCursor(cursorGrab, new Vector2(cursorGrab.width / 2, cursorGrab.height / 2), CursorMode.Auto);

            await new WaitForSeconds(.125f);
            GameObject heldObj = Instantiate(objToHold);
            // The first position comes from the raw mouse position; Update then moves the copy
            // onto a wall once one has been hit.
            heldObj.transform.position = UIRoomEditor.instance.roomEditorCamera.ScreenToWorldPoint(Input.mousePosition);
            holdingWallObj = true;
            this.heldObj = heldObj;
        }

        /// <summary>
        /// heldObj must be non-null here; the reference is cleared after the object is destroyed.
        /// </summary>
        public void CancelPlacingHeldObj()
        {
            Destroy(heldObj.gameObject);
            heldObj = null;
            ExitWallDecorMode();
        }

        public void PlaceHeldObj()
        {
            MeshCreator.instance.AddWallDecor(heldObj);
            WallDecorSelect(heldObj);
            heldObj = null;

            ExitWallDecorMode();
        }

        /// <summary>
        /// Only holdingWallObj is reset; draggingWallObj is cleared by PlaceDraggedWallDecor.
        /// </summary>
        void ExitWallDecorMode()
        {
            holdingWallObj = false;
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }

        /// <summary>
        /// The decor stored in deleteWallDecorOption is the one Update compares against to tell a
        /// second press, which starts a drag, from a first.
        /// </summary>
        void WallDecorSelect(GameObject wallDecor)
        {
            //show options to delete
            Vector3 pos = UIRoomEditor.instance.roomEditorCamera.WorldToScreenPoint(wallDecor.transform.position);
            UIRoomEditor.instance.deleteWallDecorOption.SetPosition(new Vector3(pos.x, pos.y, 0), wallDecor);
            UIRoomEditor.instance.HideDeletePointOption();
            UIRoomEditor.instance.HideWallOption();
        }

        /// <summary>
        /// The object is projected onto the wall segment A to B and clamped between its ends. For
        /// example, with A=(0,0), B=(4,0), box width 1, scale 1 and padding 0.1, the limits are 0.6
        /// and 3.4, so a cursor at x=5 puts the object at (3.4, 0, 0).
        /// </summary>
        void UpdateWallDecorLocation(Vector3 worldLocation, GameObject hitObj)
        {
            if (hitObj.tag == "BackWall")
            {
                if (heldObj.transform.parent == null || heldObj.transform.parent != hitObj.transform)
                {
                    // Local rotation is zeroed on reparenting, so the decor takes the wall's
                    // orientation.
                    heldObj.transform.SetParent(hitObj.transform);
                    heldObj.transform.localEulerAngles = Vector3.zero;
                }
            }

            if (lastHitWall != null)
            {
                (Vector2 worldPointA, Vector2 worldPointB) = MeshCreator.instance.GetWallPoints(lastHitWall);
                Vector2 dir = worldPointB - worldPointA;
                float maxDistance = dir.magnitude;
                BoxCollider box = heldObj.GetComponentInChildren<BoxCollider>();
                //this gets the x size of the collider in local space.  Multiplys it by the scale and divids it by two
                //so it becomes half the width
                float halfObjDist = (box.size.x * box.transform.localScale.x) / 2 + padding;
                //so it doesn't go off the end of the line
                if (maxDistance - halfObjDist > 0)
                {
                    maxDistance -= halfObjDist;
                }
                else
                {
                    // On a wall shorter than half the object, the upper limit falls to 0.01.
                    maxDistance = .01f;
                }
                dir.Normalize();

                // The dot product with the unit direction gives the distance along the wall from
                // A, using only the cursor's x and z.
                float distanceAlongWall = Vector2.Dot(new Vector2(worldLocation.x, worldLocation.z) - worldPointA, dir);
                distanceAlongWall = Mathf.Clamp(distanceAlongWall, halfObjDist, maxDistance);
                Vector2 pos = worldPointA + dir * distanceAlongWall;
                // Height is set to 0 here; the wall points are 2D x/z pairs.
                heldObj.transform.position = new Vector3(pos.x, 0, pos.y);
            }
        }
    }
}
