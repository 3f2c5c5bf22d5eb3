/*
 * Serializable wrapper holding a list of named text entries.
 */
using System.Collections.Generic;

[System.Serializable]

public class LanguageDataHolder
{
    /// <summary>
    /// Starts empty rather than null, so it can be added to at once.
    /// </summary>
    public List<TextHolder> tmpObjects = new List<TextHolder>();
}
