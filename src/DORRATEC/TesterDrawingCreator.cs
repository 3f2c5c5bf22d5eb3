/*
 * Feeds sample drawings and products, entered in the inspector, into a UIMySpecManager at start
 * and then has it build its UI. Each drawing is sent first, then its products, and
 * GenerateAllUIElements runs only after all the data is set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DORRATEC
{
    public class TesterDrawingCreator : MonoBehaviour
    {
        [SerializeField]
        private List<drawing> drawings = new List<drawing>();

        [System.Serializable]
        public class product
        {
            public Texture2D someTex;
            public string prodID;
            public string prodName;
            public string prodNo;
            public string prodCategory;

        }

        [System.Serializable]
        public class drawing
        {
            public string drawID;
            public string drawTitle;
            public string drawProdQty;
            
            public List<product> products = new List<product>();
        }

        public UIMySpecManager mySpecManager;

        private void Start()
        {
           mySpecManager.specTitle.text = "Best Saved Spec";
            for(int i=0; i < drawings.Count; i++)
            { 
                mySpecManager.SetDrawingData(drawings[i].drawID, drawings[i].drawTitle,drawings[i].drawProdQty);
                for(int j=0; j < drawings[i].products.Count; j++)
                {
                    // The loop index i ties each product to the i-th drawing passed to
                    // SetDrawingData, so products must follow their drawing in this order.
                    mySpecManager.SetProductData(i, drawings[i].products[j].prodID,
                        drawings[i].products[j].someTex,
                        drawings[i].products[j].prodName,
                        drawings[i].products[j].prodNo,
                        drawings[i].products[j].prodCategory);
                }
            }
            mySpecManager.GenerateAllUIElements();
        }

    }
}
