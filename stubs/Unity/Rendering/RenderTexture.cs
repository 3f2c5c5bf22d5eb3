// Stand-in for UnityEngine.RenderTexture (Unity engine), written for this project's callers:
// a holder of its size. Nothing is drawn into it.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>The render texture that reads (Texture2D.ReadPixels) take their pixels from; null is the screen.</summary>
        public static RenderTexture active { get; set; }
    }
}
