/*
 * Starts placing an offline drawing when its product entry is clicked. It switches to the 3D room
 * edit state if needed, builds the drawing from the names on this object's
 * UIProductDataController, and hands it to DrawingPlacer to move.
 */
using UnityEngine;

namespace DORRATEC
{
	public class UIOfflineProductsContainer : MonoBehaviour
	{
		public void SelectedDrawingProductsContainer()
		{
			// Only acts while nothing is being placed; during a placement a click does nothing.
			if (DrawingPlacer.Instance.placementMode == PlacementMode.None)
			{
				if (!StateManager.Instance.isCurrentState(VSBState.RoomEdit3D))
				{
					StateManager.Instance.EnterStateTrigger(VSBState.RoomEdit3D);
				}

				// A UIProductDataController must sit on this same GameObject, or uiPDC is null and
				// the next lines throw.
				UIProductDataController uiPDC = gameObject.GetComponent<UIProductDataController>();

				DrawingObject drawingMarker = SpecBuilder.Instance.BuildOfflineDrawing(uiPDC.linkedPrefabName, null);
				drawingMarker.drawing.name = uiPDC.linkedPrefabDisplayName;
				DrawingPlacer.Instance.PickAndMoveNewDrawing(drawingMarker.gameObject, false);
			}
		}
	}
}
