using System;
using System.Collections.Generic;
using UnityEngine;

namespace DORRATEC
{
    /// <summary>
    /// The spec's drawings placed in the room. The drawing cards count their instances here.
    /// </summary>
    public class SpecSceneManager : MonoBehaviour
    {
        public static SpecSceneManager Instance;

        public List<DrawingObject> drawingsInScene = new List<DrawingObject>();

        public event Action OnDrawingInstancesUpdated;

        private void Awake()
        {
            Instance = this;
        }

        public string GetSpecId()
        {
            return SpecBuilder.Instance.currentSpec.id.ToString();
        }

        public void AddDrawingToSpecScene(DrawingObject drawing)
        {
            drawingsInScene.Add(drawing);
            OnDrawingInstancesUpdated?.Invoke();
        }

        /// <summary>
        /// Every placed instance of the drawing leaves the room, which is saved.
        /// </summary>
        public void RemoveAllDrawingsWithIDFromSpecScene(string drawingId)
        {
            foreach (DrawingObject drawing in drawingsInScene.FindAll(d => d.drawing.id == drawingId))
            {
                Destroy(drawing.gameObject);
            }
            drawingsInScene.RemoveAll(d => d.drawing.id == drawingId);
            OnDrawingInstancesUpdated?.Invoke();
            RoomManager.Instance.SaveRoomConfig(false);
        }
    }
}
