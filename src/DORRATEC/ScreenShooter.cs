using System;
using UnityEngine;

namespace DORRATEC
{
    /// <summary>
    /// Takes the room's screenshots; UI that must stay out of a 2D room-edit screenshot listens to
    /// its start and end.
    /// </summary>
    public class ScreenShooter : MonoBehaviour
    {
        public static ScreenShooter Instance;

        public Action OnRoomEdit2DScreenshotStart;
        public Action OnRoomEdit2DScreenshotEnd;

        private void Awake()
        {
            Instance = this;
        }
    }
}
