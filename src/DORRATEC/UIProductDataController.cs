/*
 * Holds the widgets and prefab references for one product row and reacts to it. Hovering shows the
 * info image. Selecting opens the offline detail card with the linked prefab's ProductObject
 * product and UIOfflineProductImage sprite.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace DORRATEC
{

    public class UIProductDataController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public TextMeshProUGUI headerText;
        public TextMeshProUGUI dataText;
        public Image infoImage;
        public GameObject linkedPrefab;
        public Image productImage;
        public string linkedPrefabName;
        public string linkedPrefabDisplayName;

        public void OfflineProductSelected()
        {
            ProductObject prod = linkedPrefab.GetComponent<ProductObject>();
            Sprite prefabImage = linkedPrefab.GetComponent<UIOfflineProductImage>()?.OfflineImage;

            UIManager.Instance.ShowOfflineProductDetailCard(true, prod?.product, prefabImage);
        }

        public void OfflineProductNameUnderlineAsHovered(bool underline)
        {
            // Bitwise flag operations change only the underline bit, so any other style already
            // set, such as bold, is kept.
            if (underline)
                headerText.fontStyle = headerText.fontStyle | TMPro.FontStyles.Underline; //Appends
            else
                headerText.fontStyle = headerText.fontStyle & ~TMPro.FontStyles.Underline; //Removes
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            infoImage.enabled = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            infoImage.enabled = false;
        }
    }

}
