/*
 * Fills and shows a product detail card. DisplayProductDetail removes the previous product's rows,
 * writes the title, image, number, manufacturer and price, and spreads each (header, body) pair
 * over two columns of row prefabs. It turns on the download buttons only for file ids that are
 * present. The layout groups stay off while rows are added and are switched back on after the end
 * of the frame. A coroutine fades the fadeImg images out after a delay; its single enumerator
 * shares t and isCoroutineRunning with DisplayProductDetail. The stored product data feeds the
 * clipboard copy, and the file ids feed the Revit and spec sheet downloads.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VSBCommon.Remote.Types;
using TMPro;

namespace DORRATEC
{
    public class UIProductDetailManager : MonoBehaviour
    {
        public TMP_InputField productTitle;
        public Image imgIcon;
        public TMP_InputField productNumber;
        public TMP_InputField manufacturerName;
        public TMP_InputField priceForProduct;
        public CanvasGroup noVSBDataIcon;
        public HorizontalLayoutGroup HLGroup;
        /// <summary>
        /// Longer titles are cut by Utils.TruncateString before they are shown.
        /// </summary>
        private const int productTitleMaxChars = 75;

        [Space(10)]
        public Transform containerColumn1;
        public Transform containerColumn2;

        [Space(10)]
        public GameObject ui_prefab_ProductData;

        /// <summary>
        /// Index of the next row. Odd values go to column 1 and even values to column 2, so the
        /// first row lands in column 1. It is reset to 1 on each display.
        /// </summary>
        private int count = 1;
        /// <summary>
        /// Rows created by PopulateContainers, destroyed again in ClearProductData.
        /// </summary>
        private List<GameObject> productDataUIItems = new List<GameObject>();
        /// <summary>
        /// Copy of the latest product data, read by OnCopyButtonPressed to build the clipboard
        /// text.
        /// </summary>
        private List<(string, string)> currentProductData = new List<(string, string)>();

        #region Download Materials

        private string revitFileId;
        public GameObject downloadRevitFileButton;
        private string specSheetFileId;
        public GameObject downloadSpecSheetButton;

        private void SetRevitFileId(string id)
        {
            revitFileId = id;
            // A null or empty id is still stored, but the button is left as ClearProductData set
            // it (hidden), so it turns on only for a real id.
            if (string.IsNullOrEmpty(id)) return;
            downloadRevitFileButton?.SetActive(true);
        }

        private void SetSpecSheetFileId(string id)
        {
            specSheetFileId = id;
            if (string.IsNullOrEmpty(id)) return;
            downloadSpecSheetButton?.SetActive(true);
        }
        #endregion

        [SerializeField, Range(0.01f, 4f)] private float FadeDuration = 0.4f;
        [SerializeField, Range(0.0f, 10f)] private float FadeDelay = 0.2f;
        public List<Image> fadeImg = new List<Image>();
        [Space(10)]
        public CanvasGroup canvasGroup;

        /// <summary>
        /// Hiding only zeroes the alpha and blocks input; the GameObject stays active, so a later
        /// ShowCard(true) just restores it.
        /// </summary>
        public void ShowCard(bool isActive)
        {
            if (!gameObject.activeSelf & isActive)
                gameObject.SetActive(true);

            if (isActive)
                canvasGroup.alpha = 1;
            else
                canvasGroup.alpha = 0;

            canvasGroup.blocksRaycasts = isActive;
            canvasGroup.interactable = isActive;
        }

        /// <summary>
        /// Fade state shared with FadeUI. t is the fade progress, isCoroutineRunning is set once
        /// the delay has passed, and co is the one enumerator reused across displays.
        /// </summary>
        private float t; private bool isCoroutineRunning; IEnumerator co;

        public async void DisplayProductDetail(string prodTitle, Sprite img, string prodNo, string manName, ProductResult.Price price, List<(string title, string body)> productData, string revitId, string pdfId, bool hasVSBData = true)
        {
            // The enumerator is created only once, so each later StartCoroutine(co) continues this
            // same iterator from where it last paused.
            if (co == null)
                co = FadeUI();

            // Stops a fade that is still underway before the images are reset.
            if (isCoroutineRunning) StopCoroutine(co);

            if (!gameObject.activeSelf)
                gameObject.SetActive(true);


            // Makes every fade image fully opaque again so the fade can play from its start.
            for (int i = 0; i < fadeImg.Count; i++)
                fadeImg[i].color = Color.white;

            t = 0; StartCoroutine(co);

            ClearProductData();
            count = 1;

            // The column layout groups are switched off while rows are rebuilt, so they are not
            // laid out again for each added row; they are re-enabled after the frame ends.
            if (HLGroup != null)
            {
                HLGroup.enabled = false;
                containerColumn1.GetComponent<VerticalLayoutGroup>().enabled = false;
                containerColumn2.GetComponent<VerticalLayoutGroup>().enabled = false;
            }

            productTitle.text = DORRATEC.Utils.TruncateString(prodTitle, productTitleMaxChars);
            imgIcon.sprite = img;
            productNumber.text = prodNo;
            manufacturerName.text = manName;

            priceForProduct.text = string.Empty;
            SetupPricing(price);

            SetRevitFileId(revitId);
            SetSpecSheetFileId(pdfId);

            if (productData != null)
            {
                // A copy, so later changes to the caller's list do not change what the copy button
                // writes.
                currentProductData = new List<(string, string)>(productData);
                foreach (var data in productData)
                    PopulateContainers(data.Item1, data.Item2);
            }

            // The icon is shown when the product has no VSB data: hasVSBData false gives alpha 1.
            if (noVSBDataIcon != null)
                SetVSBDataIcon(!hasVSBData);

            // Resumes after the end of the current frame, once the new rows exist.
            await new WaitForEndOfFrame();

            if (HLGroup != null)
            {
                HLGroup.enabled = true;
                containerColumn1.GetComponent<VerticalLayoutGroup>().enabled = true;
                containerColumn2.GetComponent<VerticalLayoutGroup>().enabled = true;
            }
        }

        /// <summary>
        /// Only two country ids get a price: one shows the CAD list price, the other the USD list
        /// price. A missing currency or list value, no location or any other country, gives
        /// "Price : - ".
        /// </summary>
        private void SetupPricing(ProductResult.Price price)
        {
            print(NetworkService.RequestQueries.Location?.country?.id);
            string priceTitle = "Price : ";

            // Both checks run, but the ids differ, so at most one appends. For example, a CAD list
            // of 120 gives "Price : 120 CAD".
            if (NetworkService.RequestQueries.Location?.country?.id == 6251999)
            {
                if (price.@default.CAD != null && price.@default.CAD.list != null)
                    priceTitle += price.@default.CAD.list + " CAD";
            }

            if (NetworkService.RequestQueries.Location?.country?.id == 6252001)
            {
                if (price.@default.USD != null && price.@default.USD.list != null)
                    priceTitle += price.@default.USD.list + " USD";
            }

            // The text is unchanged when no country matched or the matching currency had no list
            // value.
            if (priceTitle == "Price : " )
            {
                priceTitle = "Price : - ";
            }

            priceForProduct.text = priceTitle;
            print("UPDATING PRICE : " + priceTitle );
        }

        /// <summary>
        /// Works like ShowCard: alpha 1 with input on, or alpha 0 with input blocked.
        /// </summary>
        private void SetVSBDataIcon(bool isActive)
        {
            if (isActive)
                noVSBDataIcon.alpha = 1;
            else
                noVSBDataIcon.alpha = 0;

            noVSBDataIcon.blocksRaycasts = isActive;
            noVSBDataIcon.interactable = isActive;
        }

        /// <summary>
        /// Columns alternate by count. The first call (count 1) goes to column 1, the second (count
        /// 2) to column 2, and the third to column 1 again. The row prefab needs a
        /// UIProductDataController on its root to supply the header and body texts.
        /// </summary>
        public void PopulateContainers(string productDataHeader, string productDataTexts)
        {
            Transform targetContainer;
            if (count % 2 == 0)
                targetContainer = containerColumn2;
            else
                targetContainer = containerColumn1;

            GameObject row = Instantiate(ui_prefab_ProductData, targetContainer);
            TextMeshProUGUI textHeader = row.GetComponent<UIProductDataController>().headerText;
            TextMeshProUGUI textDataText = row.GetComponent<UIProductDataController>().dataText;

            textHeader.text = productDataHeader;
            textDataText.text = productDataTexts;

            productDataUIItems.Add(row);
            count++;
        }

        /// <summary>
        /// Destroys the previous product's rows and hides both download buttons; SetRevitFileId and
        /// SetSpecSheetFileId show them again only for non-empty ids.
        /// </summary>
        private void ClearProductData()
        {

            foreach (GameObject item in productDataUIItems)
            {
                Destroy(item);
            }
            productDataUIItems.Clear();
            currentProductData.Clear();

            revitFileId = "";
            if (downloadRevitFileButton)
                downloadRevitFileButton.SetActive(false);
            if (downloadSpecSheetButton)
                downloadSpecSheetButton?.SetActive(false);
        }

        /// <summary>
        /// Resolved from the __Internal library, that is, plugin code linked into the player build.
        /// </summary>
        [DllImport("__Internal")]
        public static extern void CopyPasteWriter(string text);

        /// <summary>
        /// The text has the title, number, manufacturer and price on separate lines, a blank line,
        /// a Features heading, then each stored header and body pair followed by a blank line.
        /// TextEditor.Copy puts the selected text on the system clipboard.
        /// </summary>
        public void OnCopyButtonPressed()
        {
            string clipboardText = "";

            clipboardText += productTitle.text + "\n" + productNumber.text + "\n" + manufacturerName.text + "\n" + priceForProduct.text + "\n\n";
            clipboardText += "Features" + "\n\n";

            foreach (var data in currentProductData)
            {
                clipboardText += data.Item1 + "\n" + data.Item2 + "\n\n";
            }

            TextEditor copyText = new TextEditor
            {
                text = clipboardText
            };

            copyText.SelectAll();

            copyText.Copy();
        }

        public void OnDownloadRevitFileButtonPressed()
        {
            // The file is named after the product number; for example, product 123 saves as
            // 123.rfa. The spec sheet below works the same way with .pdf.
            UIManager.Instance.remoteDataService.DownloadRevitFileAsync(revitFileId, productNumber.text + ".rfa");
        }

        public void OnDownloadSpecSheetButtonPressed()
        {
            UIManager.Instance.remoteDataService.DownloadSpecSheetAsync(specSheetFileId, productNumber.text + ".pdf");
        }

        /// <summary>
        /// Waits FadeDelay once, then on each frame lerps every image's alpha toward 0 by fraction
        /// t, and t rises by deltaTime / FadeDuration. Mathf.Lerp clamps t to 1, so with
        /// FadeDuration 0.4 every alpha reaches 0 about 0.4 s after the delay. Because each step
        /// starts from the current alpha, the fade speeds up as it goes.
        /// </summary>
        public IEnumerator FadeUI()
        {
            while (t != FadeDuration)
            {
                if (!isCoroutineRunning)
                {
                    yield return new WaitForSeconds(FadeDelay);
                    isCoroutineRunning = true;
                }

                if (fadeImg.Count > 0)
                {
                    for (int i = 0; i < fadeImg.Count; i++)
                    {
                        fadeImg[i].color = new Color(1, 1, 1, Mathf.Lerp(fadeImg[i].color.a, 0, t));
                    }
                    // The first image alone decides when the fade is finished and the coroutine
                    // stops itself.
                    if (fadeImg[0].color.a == 0)
                    {
                        isCoroutineRunning = false;
                        StopCoroutine(co);
                    }
                }

                yield return new WaitForEndOfFrame();

                t += Time.deltaTime / FadeDuration;
            }
        }

        /// <summary>
        /// Editor context-menu entries that add sample rows for checking the column layout.
        /// </summary>
        [ContextMenu("PopulateData1")]
        public void testCreateData()
        {
            PopulateContainers("Nominal Dimension", "Width : 356 mm(1/4) " + "\n" + "Length : 419 mm(1/2) " + "\n" + "Height : 718 mm(28-1/4)");
        }

        [ContextMenu("PopulateData2")]
        public void testCreateData2()
        {
            PopulateContainers("Material", "vitreous china with ShieldCoat antimicrobial surface which inhibits the growth of stain and odor");
        }

        [ContextMenu("PopulateProductDetail")]
        public void testCreateProductData()
        {
            List<(string title, string body)> testData = new List<(string, string)>();
            testData.Add(("Nominal Dimension", "Width : 356 mm(1/4) " + "\n" + "Length : 419 mm(1/2) " + "\n" + "Height : 718 mm(28-1/4)"));
            testData.Add(("Material", "vitreous china with ShieldCoat antimicrobial surface which inhibits the growth of stain and odor"));
        }
    }
}
