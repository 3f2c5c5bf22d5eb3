// Stand-in for UnityEngine.Cursor and CursorMode (Unity engine), written for this project's
// callers. There is no pointer to draw.
namespace UnityEngine
{
    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1,
    }

    public static class Cursor
    {
        /// <summary>Nothing is drawn, so the image is not kept.</summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }
}
