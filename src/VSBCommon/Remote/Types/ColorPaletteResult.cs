using Newtonsoft.Json.Linq;

namespace VSBCommon.Remote.Types
{
    /// <summary>
    /// A white-label palette: one field per colour category, each mapping a colour name to
    /// "#RRGGBB[AA]", "rgb(r,g,b)" or "rgba(r,g,b,a)". WhiteLabelConfig finds the category by field
    /// name, so these stay public fields named as the web API names the categories.
    /// </summary>
    [System.Serializable]
    public class ColorPaletteResult
    {
        public JObject primary;
        public JObject secondary;
        public JObject neutral;
        public JObject status;
        public JObject text;
        public JObject background;
    }
}
