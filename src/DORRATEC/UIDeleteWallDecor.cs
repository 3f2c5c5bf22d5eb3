/*
 * Puts a delete button beside a chosen wall decoration and highlights it with selectedMaterial,
 * restoring the previous decoration's material when the selection moves. Deleting removes the
 * decor from MeshCreator, destroys it, saves the room and hides the option.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace DORRATEC
{

    public class UIDeleteWallDecor : MonoBehaviour
    {

        public GameObject wallDecor;
        public Material selectedMaterial;
        private Material originalMaterial;
        public void SetPosition(Vector3 pos, GameObject wallDecor)
        {
            // Restoring first keeps the previously chosen decor from staying painted with the
            // selection material after the choice changes.
            if (this.wallDecor != null)
            {
                Renderer renderer = this.wallDecor.GetComponentInChildren<Renderer>();
                renderer.material = originalMaterial;
            }
            transform.position = pos;
            this.wallDecor = wallDecor;
            if (wallDecor != null)
            {
                Renderer renderer = wallDecor.GetComponentInChildren<Renderer>();
                originalMaterial = renderer.material;
                renderer.material = selectedMaterial;
            }
        }

        public void RemoveWallDecor()
        {
            MeshCreator.instance.RemoveWallDecor(wallDecor);
            Destroy(wallDecor);
            RoomManager.Instance.SaveRoomConfig(false);

            UIRoomEditor.instance.HideDeleteWallDecorOption();
        }
    }
}
