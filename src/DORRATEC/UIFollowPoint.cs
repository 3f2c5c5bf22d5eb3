using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DORRATEC
{
    /// <summary>
    /// A handle of the 2D room editor on a corner point of the room: id is the point's index and
    /// target its place in the world. Clicking it offers to delete the point; dragging it moves
    /// the point, inside dimensionValue of the centre of the world on each axis.
    /// </summary>
    public class UIFollowPoint : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform rt;
        public Image img;
        public Vector3 target;
        public Camera mainCam;
        public Canvas myCanvas;
        public float dimensionValue;
        public int id;
        public Vector3 worldLocation;
        public Vector3 previousPosition;
        public Vector3 previousWorldPosition;
        public Vector3 pos;
        public Color selectedColor = new Color(1f, 0.8f, 0f);
        public Color deselectedColor = Color.white;

        /// <summary>
        /// Moves the handle to the cursor and takes the point of the floor under it as its
        /// worldLocation and target.
        /// </summary>
        public void GetAndSetWorldSpacePos()
        {
            rt.position = Input.mousePosition;
            Vector3 world = mainCam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, mainCam.nearClipPlane));
            worldLocation = new Vector3(Mathf.Clamp(world.x, -dimensionValue, dimensionValue), 0, Mathf.Clamp(world.z, -dimensionValue, dimensionValue));
            target = worldLocation;
        }

        public void Selected()
        {
            img.color = selectedColor;
        }

        public void Unselected()
        {
            img.color = deselectedColor;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            Selected();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            UIRoomEditor.instance.HideWallOption();
            UIRoomEditor.instance.HideDeleteWallDecorOption();
            UIRoomEditor.instance.deletePointOption.SetPoint(id, img, rt.position);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            UIRoomEditor.instance.HideDeletePointOption();
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            GetAndSetWorldSpacePos();
            MeshCreator.instance.UpdateWallPointLocation(id, worldLocation);
            MeshCreator.instance.CreateRoom(false, false);
            MeshCreator.instance.BackWallColliders(true);
            UIRoomEditor.instance.RemoveWallScales();
            UIRoomEditor.instance.CreateWallScales();
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            Unselected();
            RoomManager.Instance.SaveRoomConfig(false);
        }
    }
}
