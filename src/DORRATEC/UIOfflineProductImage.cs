using UnityEngine;

namespace DORRATEC
{
    /// <summary>
    /// The picture an offline product's prefab carries for its detail card.
    /// </summary>
    public class UIOfflineProductImage : MonoBehaviour
    {
        public Sprite OfflineImage;
    }
}
