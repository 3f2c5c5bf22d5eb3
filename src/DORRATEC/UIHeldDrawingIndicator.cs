using UnityEngine;

namespace DORRATEC
{
    /// <summary>
    /// The marker shown beside the cursor while an object is held for placing.
    /// </summary>
    public class UIHeldDrawingIndicator : MonoBehaviour
    {
    }
}
