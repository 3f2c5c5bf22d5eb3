/*
 * Component that carries a drawing ID string on its GameObject.
 */
using UnityEngine;
using Remote = VSBCommon.Remote;

namespace DORRATEC
{
    public class UISpecProductsContainer : MonoBehaviour
    {
        public string drawingID;

        public void SelectedDrawingProductsContainer()
        {

        }
    }
}
