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
        private bool heldIsSpecDrawing;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// The drawing follows the cursor until it is placed; its colliders are off meanwhile, so
        /// the ray passes through it. A placed spec drawing counts among the spec's drawings in
        /// the room; an offline product does not.
        /// </summary>
        public void PickAndMoveNewDrawing(GameObject drawing, bool isSpecDrawing = true)
        {
            heldDrawing = drawing.GetComponent<DrawingObject>();
            heldIsSpecDrawing = isSpecDrawing;
            SetCollidersEnabled(false);
            placementMode = DORRATEC.PlacementMode.Single;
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
                if (heldIsSpecDrawing)
                {
                    SpecSceneManager.Instance.AddDrawingToSpecScene(heldDrawing);
                }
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
