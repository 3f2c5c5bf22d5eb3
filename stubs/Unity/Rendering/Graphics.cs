// Stand-in for UnityEngine.Graphics (Unity engine), written for this project's callers.
namespace UnityEngine
{
    public static class Graphics
    {
        /// <summary>Nothing is drawn.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
        }
    }
}
