/*
 * Holds the catalog record of one placed product and manages its fit box, its mounting heights,
 * its link to a parent and its configurable parts. Mounting heights flow from
 * product.file.unity.mountingOffsets into availableOffsetHeights through UpdateMountHeights, and
 * currentOffsetHeight is normally one entry of that list. SetSmartAssetConfiguration can replace
 * those offsets, so the list reflects them only after the next rebuild. Connect and Disconnect
 * keep connectedToParentObject, connectionObjectUsed and the slot's busy flag in step, and
 * reparent the transform. UpdateSeriesData fills the series field from the remote series search.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using DORRATEC.NetworkService;
using Newtonsoft.Json;
using System.Threading.Tasks;
using VSBRemoteSession;
using VSBCommon.Remote;
using VSBCommon.Remote.Types;

namespace DORRATEC
{
    /// <summary>
    /// Unity component for the product's root object; Awake reads AssetMetadata and Collider
    /// components from this same object, not from its children.
    /// </summary>
    public class ProductObject : MonoBehaviour
    {
        /// <summary>
        /// Catalog record; its file.unity.mountingOffsets is both the source of the mount heights
        /// and the target that smart configuration overwrites.
        /// </summary>
        public ProductResult product;
        /// <summary>
        /// Filled by UpdateSeriesData with the first series whose test status is not pending; left
        /// as it was when none qualifies.
        /// </summary>
        public SeriesResult series;
        /// <summary>
        /// After UpdateMountHeights it holds at most one entry per height name, in ascending
        /// heightValue order; Connect takes its first entry as the lowest height.
        /// </summary>
        public List<OffsetHeight> availableOffsetHeights = new List<OffsetHeight>();

        /// <summary>
        /// Cached in Awake; SetSmartAssetConfiguration reads smartAssets from it, while
        /// GeneratePrimitiveCollider and GetProductCategory fetch the component again.
        /// </summary>
        public AssetMetadata assetMetadata;

        // If the product is connected, the following parameters are set
        public ProductObject connectedToParentObject;
        /// <summary>
        /// The connection slot this product occupies, or null after a direct connection. Disconnect
        /// frees the slot but keeps the reference, and the next Connect overwrites it.
        /// </summary>
        public ConnectionObject connectionObjectUsed;
        /// <summary>
        /// True when Connect attached the product straight under the parent, with no connection
        /// slot.
        /// </summary>
        public bool connectedDirectlyToParent;
        /// <summary>
        /// Disconnect reparents the product to this object's transform, so it has to be set before
        /// a connected product is disconnected.
        /// </summary>
        public DrawingObject hostDrawingObject;

        /// <summary>
        /// Inspector-set attribute list that TestSmartAssetConfiguration feeds to
        /// SetSmartAssetConfiguration.
        /// </summary>
        [SerializeField] private ProductAttributeData[] attributes = new ProductAttributeData[0];
        /// <summary>
        /// Box measured by GeneratePrimitiveCollider in the product's unrotated frame, relative to
        /// its pivot.
        /// </summary>
        private Bounds bounds;

        /// <summary>
        /// Collider components on this object, captured once in Awake; a BoxCollider added later by
        /// GeneratePrimitiveCollider is not in this array.
        /// </summary>
        public Collider[] colliders;

        /// <summary>
        /// Normally one entry of availableOffsetHeights, chosen by name; the object overload of
        /// SetCurrentOffsetHeight can set any object, in the list or not.
        /// </summary>
        public OffsetHeight currentOffsetHeight;

        private void Awake()
        {
            assetMetadata = GetComponent<AssetMetadata>();
            colliders = GetComponents<Collider>();
        }


        /// <summary>
        /// Fits a BoxCollider around all child mesh renderers. Renderer bounds are world-space and
        /// axis-aligned, so the object is first moved to the origin and unrotated; those bounds
        /// then line up with the object's own axes and can be copied into the collider's local
        /// centre and size.
        /// </summary>
        public void GeneratePrimitiveCollider()
        {
            assetMetadata = GetComponent<AssetMetadata>();
            Vector3 originalRot = gameObject.transform.eulerAngles;
            Vector3 originalPos = gameObject.transform.position;

            gameObject.transform.position = Vector3.zero;
            gameObject.transform.eulerAngles = Vector3.zero;

            MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
            // The box starts empty at the origin on each call, so it always includes the origin. A
            // product with no mesh renderers gets a zero-size box at its origin.
            bounds = new Bounds(Vector3.zero, Vector3.zero); // backup just in case

            foreach (MeshRenderer m in meshRenderers)
            {
                Bounds newBounds = new Bounds(m.bounds.center, m.bounds.size);
                newBounds.center -= transform.position;
                // Example: one mesh with centre (0, 2, 0) and size (1, 2, 1) spans y 1 to 3;
                // encapsulating the starting box at the origin stretches it to y 0 to 3, giving
                // centre (0, 1.5, 0) and size (1, 3, 1).
                bounds.Encapsulate(newBounds);
            }

            BoxCollider boxCollider = gameObject.GetOrAddComponent<BoxCollider>();
            boxCollider.center = bounds.center;
            boxCollider.size = bounds.size;

            // Position and rotation are put back after measuring, so the call leaves the object
            // where it was; scale is never touched.
            gameObject.transform.position = originalPos;
            gameObject.transform.eulerAngles = originalRot;

            Debug.Log("Product object " + gameObject.name + " initialized!");
        }


        /// <summary>
        /// Rebuilds the list from the product's mounting offsets, sorts it by height and picks
        /// Standard only when no height is selected yet. If the product has no Standard entry, the
        /// selection stays unchanged. A height already selected takes the rebuilt entry of its name.
        /// </summary>
        public void UpdateMountHeights()
        {
            availableOffsetHeights.Clear();
            // Entries are added in the fixed order of the offset fields; the sort below then puts
            // them in height order.
            UpdateProductSpecificMountHeights();

            // Sort available heights in ascending order based on the heightValue.
            if (availableOffsetHeights.Count > 1)
                availableOffsetHeights.Sort((OffsetHeight a, OffsetHeight b) => a.heightValue.CompareTo(b.heightValue));

            if (currentOffsetHeight.heightName == OffsetHeight.HeightName.None)
            {
                SetCurrentOffsetHeight(OffsetHeight.HeightName.Standard);
            }
            else
            {
                // The result is ignored: when the selected name has no entry in the rebuilt list,
                // currentOffsetHeight keeps pointing at the old object, which is no longer in the
                // list.
                SetCurrentOffsetHeight(currentOffsetHeight.heightName);
            }
        }

        /// <summary>
        /// Set offset height on the product
        /// </summary>
        public void SetDefaultMountHeight()
        {
            // Unlike UpdateMountHeights, this neither rebuilds the list nor re-binds an existing
            // selection; it only fills an empty one, and only if the list already holds a Standard
            // entry.
            if (currentOffsetHeight.heightName == OffsetHeight.HeightName.None)
            {
                SetCurrentOffsetHeight(OffsetHeight.HeightName.Standard);
            }
        }


        /// <summary>
        /// Reads the nine offset strings of the product's mounting offsets, each tied to its own
        /// height name. With no product, file, unity block or offsets object, the list stays as the
        /// caller left it, which is empty after UpdateMountHeights.
        /// </summary>
        private void UpdateProductSpecificMountHeights()
        {
            if (product?.file?.unity?.mountingOffsets != null)
            {
                var offsets = product.file.unity.mountingOffsets;
                TryAddOffsetHeight(offsets.mountHeight, OffsetHeight.HeightName.Standard);
                TryAddOffsetHeight(offsets.handicapHeight, OffsetHeight.HeightName.Handicap);
                TryAddOffsetHeight(offsets.childHeight, OffsetHeight.HeightName.Child);
                TryAddOffsetHeight(offsets.mountTop, OffsetHeight.HeightName.MountTop);
                TryAddOffsetHeight(offsets.mountUnder, OffsetHeight.HeightName.MountUnder);
                TryAddOffsetHeight(offsets.mountCountertop, OffsetHeight.HeightName.MountCountertop);
                TryAddOffsetHeight(offsets.OBCHeight, OffsetHeight.HeightName.OBCHeight);
                TryAddOffsetHeight(offsets.ADAHeight, OffsetHeight.HeightName.ADAHeight);
                TryAddOffsetHeight(offsets.NBCHeight, OffsetHeight.HeightName.NBCHeight);
            }
        }

        /// <summary>
        /// Example: "36.5" gives 36.5, while "36,5" fails because the style allows no group
        /// separators; null, empty or non-numeric text is skipped too, so that height name gets no
        /// entry.
        /// </summary>
        private void TryAddOffsetHeight(string heightValueStr, OffsetHeight.HeightName heightName)
        {
            float heightValue = 0f;
            // The heights come from the API with a dot as the decimal separator, whatever the
            // machine's locale.
            if (!string.IsNullOrEmpty(heightValueStr) && float.TryParse(heightValueStr, NumberStyles.Float, CultureInfo.InvariantCulture, out heightValue))
            {
                AddOrUpdateOffsetHeight(heightValue, heightName, heightValueStr);
            }
        }

        /// <summary>
        /// The loop runs through the whole list and updates every entry of the name, not just the
        /// first. The source text is kept as the label, so what is shown matches the original
        /// string rather than a reformatted float.
        /// </summary>
        private void AddOrUpdateOffsetHeight(float heightValue, OffsetHeight.HeightName heightName, string heightValueStr)
        {
            bool entryFound = false;
            foreach (var offsetHeight in availableOffsetHeights)
            {
                if (offsetHeight.heightName == heightName)
                {
                    entryFound = true;
                    offsetHeight.heightValue = heightValue;
                    offsetHeight.heightLabel = heightValueStr;
                }
            }
            if (!entryFound)
            {
                availableOffsetHeights.Add(new OffsetHeight(heightValue, heightName, heightValueStr));
            }
        }


        /// <summary>
        /// Fetches AssetMetadata again rather than using the field cached in Awake; returns null
        /// and logs an error when the component is missing.
        /// </summary>
        public ProductCategory GetProductCategory()
        {
            ProductCategory category = null;
            AssetMetadata productMetadata = GetComponent<AssetMetadata>();
            if (productMetadata != null)
            {
                category = productMetadata.productCategory;
            }
            else
            {
                Debug.LogError($"Could not determine product category for {this}");
            }
            return category;
        }

        /// <summary>
        /// Connects this product to a parent product, either through a connection object or directly.
        /// </summary>
        /// <param name="parentProduct"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        public bool Connect(ProductObject parentProduct, ConnectionObject connection)
        {
            // This product is already connected
            if (connectedToParentObject != null)
            {
                // Nothing is changed on this path; the existing parent, slot and transform stay as
                // they were.
                Debug.LogWarning("Connection of product " + gameObject.name + " to parent " + parentProduct.gameObject.name + " failed. " +
                    "Product " + gameObject.name + " is already connected to " + connectedToParentObject.gameObject.name);
                return false;
            }

            // Recorded before branching, so a direct connection stores null here.
            connectionObjectUsed = connection;

            if (connection != null) // parent is a wall
            {
                // The product snaps to the connection's transform with zero local offset and
                // rotation, taking its position and facing entirely from the slot.
                gameObject.transform.SetParent(connection.gameObject.transform);
                transform.localPosition = Vector3.zero;
                transform.localEulerAngles = Vector3.zero;
                connection.connectionInUse = true; // connection becomes occupied
                connectedDirectlyToParent = false;
            }
            else // parent is the drawing
            {
                gameObject.transform.SetParent(parentProduct.gameObject.transform);

                // A direct connection overrides any earlier selection with the lowest height,
                // since the list is sorted ascending. Example: heights of 36 and 48 inches and a
                // parent at world y 0.5 m give a local y of 36 × 0.0254 − 0.5 = 0.4144 m.
                if (availableOffsetHeights.Count > 0)
                {
                    currentOffsetHeight = availableOffsetHeights[0];
                    // Heights are stored in inches and converted to metres. The parent's world
                    // height is subtracted, so the product sits at its height above the floor.
                    transform.localPosition = new Vector3(0f,
                        Utils.InchToMetre(availableOffsetHeights[0].heightValue) - parentProduct.transform.position.y,
                        0f);
                }
                else
                {
                    // Without mount heights the product sits at the parent's pivot.
                    transform.localPosition = Vector3.zero;
                }
                connectedDirectlyToParent = true;
            }

            connectedToParentObject = parentProduct;
            return true;
        }

        /// <summary>
        /// Does nothing for an unconnected product. Assigning transform.parent keeps the world
        /// position, so the product stays where it was, now under the host drawing;
        /// connectedDirectlyToParent is left as it was.
        /// </summary>
        public void Disconnect()
        {
            if (connectedToParentObject != null)
            {
                if (connectionObjectUsed != null)
                {
                    // Frees the slot so another product can connect through it.
                    connectionObjectUsed.connectionInUse = false;
                }
                connectedToParentObject = null;
                transform.parent = hostDrawingObject.transform;
            }
        }

        public bool IsConnected()
        {
            return connectedToParentObject != null;
        }


        /*********************BELOW: Setters/Getters***********************/
        /// <summary>
        /// <para>Gets the number of available offset heights. Does not consider structures.</para>
        /// </summary>
        /// <returns></returns>
        public int GetOffsetHeightsCount()
        {
            // The field starts as an empty list, so -1 appears only if something assigns null; an
            // empty list gives 0.
            if (availableOffsetHeights != null)
            {
                return availableOffsetHeights.Count;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// <para>Returns the current offset height.</para>
        /// </summary>
        /// <returns></returns>
        public OffsetHeight GetCurrentOffsetHeight()
        {
            return currentOffsetHeight;
        }

        /// <summary>
        /// <para>Returns the current offset height value. If the product has no attacment offset, return 0.</para>
        /// </summary>
        /// <returns></returns>
        public float GetCurrentOffsetHeightValue()
        {
            // Null and None both read as no offset; a real value is returned in inches, as stored.
            if (currentOffsetHeight == null || currentOffsetHeight.heightName == OffsetHeight.HeightName.None)
            {
                return 0f;
            }
            else
            {
                return currentOffsetHeight.heightValue;
            }
        }

        /// <summary>
        /// Picks the first entry with the name and returns true; with no match it returns false and
        /// leaves the current selection alone.
        /// </summary>
        public bool SetCurrentOffsetHeight(OffsetHeight.HeightName offsetHeightName)
        {
            foreach (var offsetHeight in availableOffsetHeights)
            {
                if (offsetHeight.heightName == offsetHeightName)
                {
                    currentOffsetHeight = offsetHeight;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes the object as given, without checking that it belongs to availableOffsetHeights.
        /// </summary>
        public void SetCurrentOffsetHeight(OffsetHeight offsetHeight)
        {
            currentOffsetHeight = offsetHeight;
        }


        /// <summary>
        /// <para>Gets the list of values (in inches) for the available offset heights. Does not consider structures.</para>
        /// </summary>
        /// <returns></returns>
        public List<float> GetAvailableOffsetHeightValues()
        {
            // Copies the values in list order, which is ascending after UpdateMountHeights; an
            // empty list gives an empty result.
            List<float> availableOffsetHeightValues = new List<float>(availableOffsetHeights.Count);
            for (int i = 0; i < availableOffsetHeights.Count; i++)
            {
                availableOffsetHeightValues.Add(availableOffsetHeights[i].heightValue);
            }
            return availableOffsetHeightValues;
        }

        /// <summary>
        /// Runs the configuration with the inspector-set attributes field.
        /// </summary>
        public void TestSmartAssetConfiguration()
        {
            SetSmartAssetConfiguration(attributes);
        }

        /// <summary>
        /// Applies incoming attribute values to the smart asset in two passes. The first pass
        /// handles keys without a default configuration: the entry whose attributesName equals the
        /// value is picked, and its models, material and offsets are applied. The second pass goes
        /// over each default configuration and picks between the default and option entries sharing
        /// its name. Returns early, with a log, when the metadata has no smart assets.
        /// </summary>
        public void SetSmartAssetConfiguration(ProductAttributeData[] productAttribute)
        {
            if (assetMetadata.smartAssets == null)
            {
                Debug.Log("This product (" + product.name + ") does not contain smart configuration");
                return;
            }

            // Entries with isOption false are the defaults; their keys are skipped in the first
            // pass and resolved in the second.
            List<SeriesConfiguration> defaultConfigurations = assetMetadata.smartAssets.configurations.FindAll(x => x.isOption == false);

            for (int i = 0; i < productAttribute.Length; i++)
            {
                string productAttributeKey = productAttribute[i].attributeKey;
                string productAttributeValue = productAttribute[i].value;

                List<SeriesConfiguration> attributeGroup = assetMetadata.smartAssets.configurations.FindAll(x => x.attributeKey == productAttributeKey);

                //Check when product doesnt have any smart configuration assosciated with the data
                if (attributeGroup.Count == 0)
                {
                    // Keys or values with no matching configuration are ignored, not reported.
                    continue;
                }

                SeriesConfiguration selectedAttribute = attributeGroup.Find(x => x.attributesName == productAttributeValue);

                //Check when product doesnt have any smart configuration assosciated with the data
                if (selectedAttribute == null)
                {
                    continue;
                }

                bool defaultExists = defaultConfigurations.Find(x => x.attributeKey == productAttributeKey) != null;

                if (defaultExists)
                {
                    // Keys that have a default are left to the second pass, so each is configured
                    // only once.
                    continue;
                }

                // Models are switched only when the chosen entry has objects of its own; materials
                // come after models because only objects still active receive them.
                if (selectedAttribute.FBX.Count > 0)
                {
                    ConfigureSmartAssetModels(attributeGroup, selectedAttribute);
                }

                if (selectedAttribute.selectedMaterial.Length > 0)
                {
                    ConfigureSmartAssetMaterials(selectedAttribute);
                }

                if (selectedAttribute.hasMountingOffset)
                {
                    ConfigureSmartAssetMountingOffsets(selectedAttribute);
                }
            }

            List<ProductAttributeData> productAttributeList = new List<ProductAttributeData>(productAttribute);

            for (int i = 0; i < defaultConfigurations.Count; i++)
            {
                string productAttributeKey = defaultConfigurations[i].attributeKey;
                string productAttributeValue = defaultConfigurations[i].attributesName;

                // Groups by attributesName, not by key, so the default entry and any option entry
                // with the same name fall into one group.
                List<SeriesConfiguration> attributeGroup = assetMetadata.smartAssets.configurations.FindAll(x => x.attributesName == productAttributeValue);

                if (attributeGroup.Count == 0)
                {
                    continue;
                }

                bool hasAttribute = productAttributeList.Find(x => x.value == productAttributeValue) != null;

                // If the incoming attributes include a value equal to this name, the entry with
                // isOption true is chosen; otherwise the default itself is chosen. With no entry
                // of the needed kind, the name is skipped.
                SeriesConfiguration selectedAttribute = attributeGroup.Find(x => x.isOption == hasAttribute);

                if (selectedAttribute == null)
                {
                    continue;
                }

                // Unlike the first pass, models are configured here even when the chosen entry has
                // no objects, so the other entries' objects are still hidden.
                ConfigureSmartAssetModels(attributeGroup, selectedAttribute);

                if (selectedAttribute.selectedMaterial.Length > 0)
                {
                    ConfigureSmartAssetMaterials(selectedAttribute);
                }

                if (selectedAttribute.hasMountingOffset)
                {
                    ConfigureSmartAssetMountingOffsets(selectedAttribute);
                }
            }
        }

        /// <summary>
        /// Hides every object of the other entries that the chosen entry does not also use. It
        /// never activates anything, so objects hidden by an earlier call stay hidden.
        /// </summary>
        private void ConfigureSmartAssetModels(List<SeriesConfiguration> allConfigsInAttribute, SeriesConfiguration selectedConfigInAttribute)
        {
            // Removes the chosen entry from the group list passed in; that list comes from
            // FindAll, so the configurations list itself is not changed.
            allConfigsInAttribute.Remove(selectedConfigInAttribute);

            for (int m = 0; m < allConfigsInAttribute.Count; m++)
            {
                for (int f = 0; f < allConfigsInAttribute[m].FBX.Count; f++)
                {
                    if (!selectedConfigInAttribute.FBX.Contains(allConfigsInAttribute[m].FBX[f]))
                    {
                        allConfigsInAttribute[m].FBX[f].SetActive(false);
                    }
                }
            }
        }

        private void ConfigureSmartAssetMaterials(SeriesConfiguration selectedConfigInAttribute)
        {
            string materialName = selectedConfigInAttribute.selectedMaterial;

            // The material is looked up by name in the shared materials database of
            // SpecBuilder.Instance.
            Material selectedMat = SpecBuilder.Instance.materialsDB.materialLists.Find(x => x.materialName == materialName).material;

            for (int f = 0; f < selectedConfigInAttribute.FBX.Count; f++)
            {
                // Inactive objects are skipped, so objects hidden by the models step keep their
                // materials.
                if (selectedConfigInAttribute.FBX[f].activeSelf)
                {
                    selectedConfigInAttribute.FBX[f].GetComponent<Renderer>().material = selectedMat;
                }
            }
        }

        /// <summary>
        /// Replaces the product's mounting offsets with the chosen entry's, creating the unity
        /// block when it is missing. availableOffsetHeights is not touched; the new heights appear
        /// only after the next UpdateMountHeights.
        /// </summary>
        private void ConfigureSmartAssetMountingOffsets(SeriesConfiguration selectedConfigInAttribute)
        {
            ProductResult.FileUnityMountingOffsets selectedMountingOffsets = selectedConfigInAttribute.selectedOffset;

            if (product.file.unity == null)
            {
                product.file.unity = new ProductResult.ProductResultFileUnity();
            }

            product.file.unity.mountingOffsets = selectedMountingOffsets;
        }

        public async Task UpdateSeriesData(ENVIRONMENT env)
        {
            string appId = ApiConfig.APP_ID;

            Debug.Log($"Searching with app ID: {appId} on {env}");

            // Credentials go into the shared Session before the token request that uses them.
            Session.SetUsername(AssetPipelineConfig.username);
            Session.SetPassword(AssetPipelineConfig.password);

            string authToken = Session.GetToken(AssetPipelineConfig.AUTH_LOGIN_URI(env), false);

            // The series name is parsed from the GameObject's name, so renaming the object changes
            // what is searched for.
            string seriesName = AssetPipelineConfig.ParseProductNumber(gameObject.name);

            // Retrieve product from remote
            ProductRequest request = new ProductRequest(RequestQueries.HEADER_APP_ID, appId);
            request.SetToken(authToken);

            // The local array shadows the series field, which is why the result is written through
            // this.series.
            SeriesResult[] series = await request.SearchSeriesAsync
                (
                AssetPipelineConfig.SERIES_SEARCH_URI(env),
                RequestQueries.SeriesSearchBySeriesName(seriesName)
                );

            List<SeriesResult> passedSeries = new List<SeriesResult>();
            // Select all series that passed QA
            for (int i = 0; i < series.Length; i++)
            {
                // Case-insensitive: Pending, PENDING and pending are all excluded, and any other
                // status passes.
                if (series[i].testStatus.ToLower() != "pending")
                {
                    passedSeries.Add(series[i]);
                }
            }

            if (passedSeries.Count > 0)
            {
                // Takes the first passing result in the order the search returned them.
                this.series = passedSeries[0];
            }
            else
            {
                // With no passing series the field is left unchanged, and the series status is
                // logged instead.
                Debug.LogError(VSBCommon.Remote.SqlRequest.DebugSeriesStatus(env, seriesName));
            }
        }
    }
}
