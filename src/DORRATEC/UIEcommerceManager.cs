/*
 * Keeps one item object per drawing id, made from the prefab under the container. Adding and
 * removing keep the dictionary, the count label and the card's cart status in step. Adding a
 * drawing already in the cart, or removing an id that is not, changes nothing.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORRATEC
{
    /// <summary>
    /// The cart: the spec's drawings the user means to order, one item each with the card's image
    /// and title. The cards show whether their drawing is in it.
    /// </summary>
    public class UIEcommerceManager : MonoBehaviour
    {
        public static UIEcommerceManager Instance;

        public Transform cartItemsContainer;
        public GameObject cartItemPrefab;
        public TextMeshProUGUI cartCount;

        /// <summary>
        /// Keyed by DrawingID; the item objects are destroyed here when removed.
        /// </summary>
        private readonly Dictionary<string, GameObject> cartItems = new Dictionary<string, GameObject>();

        private void Awake()
        {
            Instance = this;
        }

        public bool CheckIfDrawingIsInCart(UISpecDrawingController drawing)
        {
            return cartItems.ContainsKey(drawing.Drawing.DrawingID);
        }

        public void AddItemToCart(UISpecDrawingController drawing, Sprite image, Color color)
        {
            if (CheckIfDrawingIsInCart(drawing))
            {
                return;
            }
            GameObject item = Instantiate(cartItemPrefab, cartItemsContainer);
            item.name = drawing.Drawing.DrawingID;
            // The first Image found on the item or its children takes both the sprite and the
            // tint.
            item.GetComponentInChildren<Image>().sprite = image;
            item.GetComponentInChildren<Image>().color = color;
            item.GetComponentInChildren<TextMeshProUGUI>().text = drawing.Drawing.DrawingTitle;
            cartItems.Add(drawing.Drawing.DrawingID, item);
            drawing.UpdateCartStatus(true);
            // The label shows the number of entries: two adds then one removal show "1".
            cartCount.text = cartItems.Count.ToString();
        }

        public void RemoveItemFromCart(string drawingId)
        {
            if (!cartItems.TryGetValue(drawingId, out GameObject item))
            {
                return;
            }
            Destroy(item);
            cartItems.Remove(drawingId);
            // With no card of that id, no card is updated.
            UIManager.Instance.uiMySpecManager.uiSpecDrawingControllers.Find(card => card.Drawing.DrawingID == drawingId)?.UpdateCartStatus(false);
            cartCount.text = cartItems.Count.ToString();
        }
    }
}
