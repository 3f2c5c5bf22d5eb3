// Stand-in for UnityEngine.Input (Unity engine), written for this project's callers: the mouse
// position and buttons, answered from the state that the host (the player) sets.
// A press or release made between frames (or during one) shows as Down / Up during the next frame
// only, as the engine reports input; held state lasts until released.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<int> buttonsHeld = new HashSet<int>();
        private static readonly Dictionary<int, int> buttonDownFrame = new Dictionary<int, int>();
        private static readonly Dictionary<int, int> buttonUpFrame = new Dictionary<int, int>();

        /// <summary>The pointer in screen pixels, origin at the bottom left; z is 0.</summary>
        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButtonDown(int button) => InThisFrame(buttonDownFrame, button);

        public static bool GetMouseButtonUp(int button) => InThisFrame(buttonUpFrame, button);

        // ---- Host API: the player (or a test) sets the input state between frames. ----

        public static void SetMousePosition(Vector3 position)
        {
            mousePosition = new Vector3(position.x, position.y, 0f);
        }

        /// <summary>Presses a mouse button (0 left, 1 right, 2 middle).</summary>
        public static void PressMouse(int button)
        {
            if (buttonsHeld.Add(button))
            {
                buttonDownFrame[button] = Time.frameCount + 1;
            }
        }

        public static void ReleaseMouse(int button)
        {
            if (buttonsHeld.Remove(button))
            {
                buttonUpFrame[button] = Time.frameCount + 1;
            }
        }

        /// <summary>Forgets every held button and every pending Down / Up (for a new scene).</summary>
        public static void Reset()
        {
            buttonsHeld.Clear();
            buttonDownFrame.Clear();
            buttonUpFrame.Clear();
            mousePosition = Vector3.zero;
        }

        /// <summary>True during the one frame that follows the change (Time.frameCount grows at each frame's start).</summary>
        private static bool InThisFrame<T>(Dictionary<T, int> frames, T key)
        {
            return frames.TryGetValue(key, out int frame) && frame == Time.frameCount;
        }
    }
}
