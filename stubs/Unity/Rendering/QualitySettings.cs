// Stand-in for UnityEngine.QualitySettings (Unity engine), written for this project's callers:
// the engine's default list of quality levels and the current one.
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int level = 5;

        public static string[] names => new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            if (index >= 0 && index < names.Length)
            {
                level = index;
            }
        }
    }
}
