using System.Collections.Generic;
using UnityEngine;

namespace DORRATEC
{
    /// <summary>
    /// What a drawing card of the spec panel shows: the drawing and its products. Not the spec's
    /// drawing record (SpecResult.SpecDrawing).
    /// </summary>
    [System.Serializable]
    public class SpecDrawing
    {
        public string DrawingID;
        public string DrawingTitle;
        public string DrawingProductQuantity;
        public List<SpecProduct> specProduct = new List<SpecProduct>();

        [System.Serializable]
        public class SpecProduct
        {
            public string productID;
            public Texture2D productImage;
            public string productName;
            public string productNumber;
            public string productCategory;
        }
    }
}
