using UnityEngine;

namespace DORRATEC
{
    /// <summary>
    /// A room template asset that a template card can point to.
    /// </summary>
    public class RoomTemplate : ScriptableObject
    {
    }
}
