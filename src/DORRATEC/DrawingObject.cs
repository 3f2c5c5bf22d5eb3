using UnityEngine;
using VSBCommon.Remote.Types;

namespace DORRATEC
{
    /// <summary>
    /// A drawing of the spec in the scene, with the drawing's data: the root of its products'
    /// models.
    /// </summary>
    public class DrawingObject : MonoBehaviour
    {
        public SpecResult.SpecDrawing drawing;
        /// <summary>
        /// The model of the drawing's first product, whose mount height and colliders place the
        /// drawing; null when that product has no model.
        /// </summary>
        public ProductObject mainProduct;
    }
}
