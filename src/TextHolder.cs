/// <summary>
/// Serializable pair of a name and the text stored under it.
/// </summary>
[System.Serializable]
public class TextHolder
        {
    public string textName;
    public string text;
        }
