// Stand-in for UnityEngine.Sprite (Unity engine), written for this project's callers: a holder of
// the texture, the rectangle of it, the pivot and the pixels per unit given to Sprite.Create.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>The pivot in pixels from the rectangle's bottom-left corner, as the engine gives it.</summary>
        public Vector2 pivot { get; private set; }

        public float pixelsPerUnit { get; private set; }

        /// <param name="pivot">Relative to the rectangle: (0.5, 0.5) is the centre.</param>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            if (ReferenceEquals(texture, null)) throw new System.ArgumentNullException(nameof(texture));
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
            };
        }
    }
}
