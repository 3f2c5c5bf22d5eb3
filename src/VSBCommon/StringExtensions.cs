using System;

namespace VSBCommon
{
    public static class StringExtensions
    {
        /// <summary>
        /// Whether value occurs in text, ignoring case; an empty value occurs in every text.
        /// </summary>
        public static bool CaseInsensitiveContains(this string text, string value)
        {
            return text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
