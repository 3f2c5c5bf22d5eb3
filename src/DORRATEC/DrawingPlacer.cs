using UnityEngine;
using UnityEngine.EventSystems;

namespace DORRATEC
{
    /// <summary>
    /// Moves a new drawing with the cursor over the room: each frame a ray from the room's camera
    /// (the main camera) finds the wall, floor or product under the cursor and the placement rules set the drawing
    /// there. A left click (not on the UI) places it; a right click drops it.
    /// </summary>
    public class DrawingPlacer : MonoBehaviour
    {
        public static DrawingPlacer Instance;

        /// <summary>
        /// The mode's values under the name the drawing cards use.
        /// </summary>
        public static class PlacementMode
        {
            public const DORRATEC.PlacementMode None = DORRATEC.PlacementMode.None;
        }

        public DORRATEC.PlacementMode placementMode = DORRATEC.PlacementMode.None;
        public WorldPlacementRulesEngine rulesEngine;

        private DrawingObject heldDrawing;
        private int releasedFrame = -1;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// The drawing follows the cursor until it is placed; its colliders are off meanwhile, so
        /// the ray passes through it. A placed drawing, a spec drawing or an offline product
        /// (isSpecDrawing false), joins the drawings in the room, which are saved with the room.
        /// </summary>
        public void PickAndMoveNewDrawing(GameObject drawing, bool isSpecDrawing = true)
        {
            heldDrawing = drawing.GetComponent<DrawingObject>();
            SetCollidersEnabled(false);
            placementMode = DORRATEC.PlacementMode.Single;
        }

        /// <summary>
        /// A drawing is held, or was placed or dropped in this frame: the click was for it.
        /// </summary>
        public bool IsHoldingDrawing()
        {
            return placementMode != DORRATEC.PlacementMode.None || releasedFrame == Time.frameCount;
        }

        private void Update()
        {
            if (placementMode != DORRATEC.PlacementMode.Single)
            {
                return;
            }
            if (Input.GetMouseButtonDown(1))
            {
                Destroy(heldDrawing.gameObject);
                placementMode = DORRATEC.PlacementMode.None;
                releasedFrame = Time.frameCount;
                return;
            }

            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
            {
                GameObject element = hit.collider.gameObject;
                RayHitMetadata rayHitMetadata = new RayHitMetadata
                {
                    isWorldHit = ProductUtils.IsRoomWallElement(element) || ProductUtils.IsProductObject(element),
                    worldTag = element.tag,
                    worldElementHit = element,
                    worldHitInfo = hit,
                    worldHitPosition = hit.point
                };
                rulesEngine.PlaceDrawingInWorld(heldDrawing, hit.point, rayHitMetadata);
            }

            if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
            {
                SetCollidersEnabled(true);
                placementMode = DORRATEC.PlacementMode.None;
                releasedFrame = Time.frameCount;
                SpecSceneManager.Instance.AddDrawingToSpecScene(heldDrawing);
                RoomManager.Instance.SaveRoomConfig(false);
            }
        }

        private void SetCollidersEnabled(bool isEnabled)
        {
            foreach (Collider collider in heldDrawing.GetComponentsInChildren<Collider>(true))
            {
                collider.enabled = isEnabled;
            }
        }
    }
}
