using UnityEngine;

/// <summary>
/// A theme's palette as the editor lists it, for picking a colour reference from it.
/// </summary>
public class PaletteSchema : ScriptableObject
{
}
