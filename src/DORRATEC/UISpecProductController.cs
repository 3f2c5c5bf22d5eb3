/*
 * Shows one product in a drawing's product slots. Selecting it opens the product detail card for
 * productId, and hovering toggles an underline on the product name.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Remote = VSBCommon.Remote;

namespace DORRATEC
{
    public class UISpecProductController : MonoBehaviour
    {
        public Image imageIcon;
        public TextMeshProUGUI productName;
        public TextMeshProUGUI productNumber;
        public TextMeshProUGUI productCategory;

        public string productId;

        public void SpecProductSelected()
        {
            UIManager.Instance.ShowProductDetailCard(true, productId);
        }

        public void SpecProductNameUnderlineAsHovered(bool underline)
        {
            if (underline)
            {
                productName.fontStyle |= TMPro.FontStyles.Underline;
            }
            else
            {
                // XOR flips the underline bit, so this clears the underline only when a preceding
                // true call has set it.
                productName.fontStyle ^= TMPro.FontStyles.Underline;
            }
        }
    }
}
