// Stand-in for UnityEngine.Random (Unity engine), written for this project's callers.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        /// <summary>An integer from min (inclusive) to max (exclusive); min when the range is empty.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive > minInclusive ? generator.Next(minInclusive, maxExclusive) : minInclusive;
        }
    }
}
