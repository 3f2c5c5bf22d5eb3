using UnityEngine;

/// <summary>
/// A kind of connection point between products.
/// </summary>
public class ConnectionTypeSO : ScriptableObject
{
}
