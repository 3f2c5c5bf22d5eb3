/*
 * Pairs a palette schema with one palette colour for serialization.
 */
namespace DORRATEC
{
    [System.Serializable]
    public class PaletteContainer
    {
        public PaletteSchema palette;
        public PaletteColor paletteColor;
    }
}
