/*
 * Data contracts for the JSON responses of a remote product, series, category, project, spec and
 * collaborator API, bound by Newtonsoft.Json to public fields by name. Most types only hold data.
 * Product, series and match results also carry helpers that turn a loosely typed JObject block
 * into typed arrays: each property value is serialized back to a string and then deserialized into
 * the target type. Those calls use either the shared settings on RequestQueries or local settings
 * whose error handler swallows failures. Scene model types hold saved room layouts inside project
 * or spec config containers.
 */
using DORRATEC;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using Newtonsoft.Json.Serialization;
using DORRATEC.NetworkService;
using UnityEngine;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine.Rendering;
using ErrorEventArgs = Newtonsoft.Json.Serialization.ErrorEventArgs;

namespace VSBCommon.Remote.Types
{
    /// <summary>
    /// One product record. Blocks whose shape varies (attributes, dateModified, ean, factoryId,
    /// itemNumber, locale, meta) are kept as JObject so any object parses. The attributes block is
    /// read only through the two helper methods below.
    /// </summary>
    [System.Serializable]
    //===============Products/Serieses Query Response================
    public class ProductResult
    {
        public long id;
        public string name;
        public JObject attributes;
        public string brand;
        public long category;
        public string categoryName;
        public CreatorData createdBy;
        public string dateAdded;
        public JObject dateModified;
        public string description;
        public JObject ean;
        public JObject factoryId;
        public ProductResultFile file;
        public bool isCompetitor;
        public JObject itemNumber;
        public JObject locale;
        public JObject meta;
        public CreatorData modifiedBy;
        public Price price;
        public string productNumber;
        public long series;
        public string sku;
        public string source;
        public string status;
        public string testStatus;
        public ProductResultUnavailability unavailability;
        public string upc;

        /// <summary>
        /// Builds (name, description) pairs for display from the attributes object. An attribute
        /// without a name is skipped. Null or empty attributes log a message and return an empty
        /// list, never null.
        /// </summary>
        public List<(string, string)> ProductAttributesData()
        {
            List<(string, string)> productAttribList = new List<(string, string)>();

            if (attributes != null && attributes.Count > 0)
            {
                // The first Children() yields the JProperty entries and the second yields each
                // property's value. The attribute keys are therefore dropped, and each attribute
                // object is read in document order.
                foreach (var attrib in attributes.Children().Children())
                {
                    string name = (string)attrib["name"];
                    if (!string.IsNullOrEmpty(name))
                    {
                        // Only the first character is upper-cased, so "finish type" becomes
                        // "Finish type". The IsNullOrEmpty guard ensures Substring(0, 1) has a
                        // character to take.
                        name = name.Substring(0, 1).ToUpper() + name.Substring(1);
                        string description = (string)attrib["description"];
                        productAttribList.Add((name, description));
                    }
                }
            }
            else
            {
                Debug.Log($"Error stringing attributes in product {id}:{productNumber} - no attribute data");
            }
            return productAttribList;
        }

        /// <summary>
        /// Turns each attribute value into a ProductAttributeData. When attributes is null or has
        /// no properties, it logs and returns an empty array rather than null.
        /// </summary>
        public ProductAttributeData[] GetAttributeData()
        {
            List<ProductAttributeData> adlist = new List<ProductAttributeData>();
            if (attributes == null || attributes.Count == 0)
            {
                Debug.Log($"No product attributes to deserialize in product {id}:{productNumber}");
                return adlist.ToArray();
            }

            foreach (var attrib in attributes.Children().Children())
            {
                // The round trip through a string lets the shared
                // RequestQueries.jsonSerializerSettings apply to each attribute object separately.
                string data = JsonConvert.SerializeObject(attrib);
                ProductAttributeData attributeData = JsonConvert.DeserializeObject<ProductAttributeData>(data, RequestQueries.jsonSerializerSettings);
                adlist.Add(attributeData);
            }
            return adlist.ToArray();
        }

        /// <summary>
        /// Marks every deserialization error as handled, so Json.NET moves on to the next member
        /// instead of throwing.
        /// </summary>
        void HandleDeserializationError(object sender, ErrorEventArgs errorArgs)
        {
            var currentError = errorArgs.ErrorContext.Error.Message;
            errorArgs.ErrorContext.Handled = true;
        }

        /// <summary>
        /// Amounts are held as strings, one set per currency. Turning them into numbers is left to
        /// whoever reads them.
        /// </summary>
        [System.Serializable]
        public class USD
        {
            public string cost;
            public string list;
            public string sell;
        }

        [System.Serializable]
        public class CAD
        {
            public string cost;
            public string list;
            public string sell;
        }

        [System.Serializable]
        public class Default
        {
            public USD USD;
            public CAD CAD;
        }

        /// <summary>
        /// The @ prefix lets the reserved word serve as a field name. Reflection reports the name
        /// as "default", so it binds the JSON key "default".
        /// </summary>
        [System.Serializable]
        public class Price
        {
            public Default @default;
        }

        /// <summary>
        /// File links for a product: the main image, the Unity asset bundles and the document
        /// media.
        /// </summary>
        [System.Serializable]
        public class ProductResultFile
        {
            public FileImage images;
            public ProductResultFileUnity unity;
            public ProductResultFileMedia media;
        }

        [System.Serializable]
        public class ProductResultFileMedia
        {
            public FileData revit;
            public FileData manufacturer_cutsheet;
            public FileData roughin;
        }

        [System.Serializable]
        public class ProductResultFileUnity
        {
            /// <summary>
            /// A top-level bundle name sits beside per-platform entries. Each platform entry
            /// carries its own bundle and version strings.
            /// </summary>
            public string assetBundle;
            public ProductResultFileUnityPlatform windows;
            public ProductResultFileUnityPlatform webgl;
            public FileUnityMountingOffsets mountingOffsets;
        }

        [System.Serializable]
        public class ProductResultFileUnityPlatform
        {
            public string assetBundle;
            public string assetBundleVersion;
        }

        /// <summary>
        /// Mounting heights are kept as strings, so any numeric conversion happens at the point of
        /// use. Series records deliver this same type through SeriesResult.GetMountingOffsets.
        /// </summary>
        [System.Serializable]
        public class FileUnityMountingOffsets
        {
            public string mountHeight;
            public string handicapHeight;
            public string childHeight;
            public string mountTop;
            public string mountUnder;
            public string mountCountertop;
            public string OBCHeight;
            public string ADAHeight;
            public string NBCHeight;
        }
        


        /// <summary>
        /// This pair mirrors the JSON shape {"unity":{"windows":{...}}}. The WebGL pair below
        /// mirrors the same shape with a "webgl" key.
        /// </summary>
        [System.Serializable]
        public class ProductResultFileUnityWindows
        {
            public ProductResultFileUnityPlatformWindows unity;
        }

        [System.Serializable]
        public class ProductResultFileUnityPlatformWindows
        {
            public ProductResultFileUnityPlatform windows;
        }

        [System.Serializable]
        public class ProductResultFileUnityWebGL
        {
            public ProductResultFileUnityPlatformWebGL unity;
        }

        [System.Serializable]
        public class ProductResultFileUnityPlatformWebGL
        {
            public ProductResultFileUnityPlatform webgl;
        }
        [System.Serializable]
        public class ProductResultFileUnityMountingOffsets
        {
            public FileUnityMountingOffsets mountingOffsets;

            /// <summary>
            /// A newly constructed instance always has a non-null mountingOffsets object.
            /// </summary>
            public ProductResultFileUnityMountingOffsets()
            {
                mountingOffsets = new FileUnityMountingOffsets();
            }
        }

        [System.Serializable]
        public class ProductResultMedia
        {
            public ProductResultMediaImages images;
        }

        [System.Serializable]
        public class ProductResultMediaImages
        {
            public string main;
        }
        [System.Serializable]
        public class ProductResultUnavailability
        {
            /// <summary>
            /// The JsonProperty attribute binds the JSON key "default" to the field named
            /// container.
            /// </summary>
            [JsonProperty("default")]
            public ProductResultUnavailabilityContainer container;
        }

        /// <summary>
        /// The three location levels reuse one id/value entry type.
        /// </summary>
        [System.Serializable]
        public class ProductResultUnavailabilityContainer
        {
            public ProductResultUnavailabilityCountry[] country;
            public ProductResultUnavailabilityCountry[] province;
            public ProductResultUnavailabilityCountry[] city;
        }
        [System.Serializable]
        public class ProductResultUnavailabilityCountry
        {
            public long id;
            public string value;
        }
    }

    /// <summary>
    /// Target type of ProductResult.GetAttributeData. Price stays a JObject because its shape is
    /// not fixed here.
    /// </summary>
    [System.Serializable]
    public class ProductAttributeData
    {
        public long id;
        public long optionId;
        public string name;
        public string description;
        public JObject price;
        public string unit;
        public string value;
        public string valueType;
        public string suffix;
        public string key;

        public string attributeKey;
    }
    /// <summary>
    /// One series record. Several fields are typed differently from their ProductResult
    /// counterparts: ean, factoryId and dateModified are strings here, while sku and upc are
    /// JObject. Each type follows the shape of its own payload.
    /// </summary>
    [System.Serializable]
    public class SeriesResult
    {
        public long id;
        public string name;
        public JObject attributes;
        public string brand;
        public long category;
        public string categoryName;
        public SeriesResultConfigurator configurator;
        public CreatorData createdBy;
        public string dateAdded;
        public string dateModified;
        public string description;
        public string ean;
        public string factoryId;
        public SeriesResultFile file;
        public long firmId;
        public bool isCompetitor;
        public bool isConfigurator;
        public JObject locale;
        public JObject mask;
        public ProductResult.ProductResultMedia media;
        public CreatorData modifiedBy;
        public ProductResult.Price price;
        public string productNumber;
        public JObject sku;
        public string source;
        public string status;
        public string testStatus;
        public ProductResult.ProductResultUnavailability unavailability;
        public JObject upc;

        /// <summary>
        /// Turns each attribute value into a SeriesAttributeData using the lenient local settings.
        /// Unlike the sibling helpers, it returns null rather than an empty array when attributes
        /// is null, so callers must check for null.
        /// </summary>
        public SeriesAttributeData[] SeriesAttributesData()
        {
            //Attribute missing, or it doesn't have children
            if (attributes?.Children().Equals(null) != false || attributes?.Children().Children() == null)
            {
                // This is reached only when attributes is null, because null?.Equals gives a null
                // bool? and null != false is true. For any JObject, Children().Equals(null) is
                // false and Children().Children() is a non-null sequence, so an empty object
                // yields an empty array instead.
                return null;
            }

            List<SeriesAttributeData> attribList = new List<SeriesAttributeData>();

            //The result that contains errors for keys that equal an empty object
            JsonSerializerSettings jsonErrorSettings = new JsonSerializerSettings
            {
                Error = HandleDeserializationError,
                NullValueHandling = NullValueHandling.Ignore
            };

            foreach (var attrib in attributes.Children().Children())
            {
                // The property name of each attribute is not copied into key here, so key holds
                // only what the value object itself contains. MatchProductAttributes, by contrast,
                // fills key from the property names.
                SeriesAttributeData seriesAttrib = JsonConvert.DeserializeObject<SeriesAttributeData>(JsonConvert.SerializeObject(attrib), jsonErrorSettings);
                attribList.Add(seriesAttrib);
            }

            return attribList.ToArray();
        }
        /// <summary>
        /// Expects file.unity.mountingOffsets to be an object whose property values are offset
        /// objects. Each value becomes one FileUnityMountingOffsets, in document order, and the
        /// property keys are dropped.
        /// </summary>
        public ProductResult.FileUnityMountingOffsets[] GetMountingOffsets()
        {
            List<ProductResult.FileUnityMountingOffsets> offsets = new List<ProductResult.FileUnityMountingOffsets>();
            // A missing file block, or missing or empty offsets, give an empty array, never null.
            if (file == null || file.unity == null || file.unity.mountingOffsets == null || file.unity.mountingOffsets.Count == 0)
            {
                Debug.Log($"No mounting offsets to deserialize in series {id}:{name}");
                return offsets.ToArray();
            }

            foreach (var offsetToken in file.unity.mountingOffsets.Children().Children())
            {
                // Each entry is logged before it is parsed with the shared RequestQueries
                // settings.
                string data = JsonConvert.SerializeObject(offsetToken);
                Debug.Log("Deserializing mounting offsets: " + data);
                ProductResult.FileUnityMountingOffsets offset = JsonConvert.DeserializeObject<ProductResult.FileUnityMountingOffsets>(data, RequestQueries.jsonSerializerSettings);
                offsets.Add(offset);
            }
            return offsets.ToArray();
        }
        /// <summary>
        /// Marks every deserialization error as handled, so SeriesAttributesData keeps parsing the
        /// remaining members.
        /// </summary>
        void HandleDeserializationError(object sender, ErrorEventArgs errorArgs)
        {
            var currentError = errorArgs.ErrorContext.Error.Message;
            errorArgs.ErrorContext.Handled = true;
        }
        /// <summary>
        /// The revit and cutsheet entries appear twice: as plain strings directly on file and as
        /// FileData under media. The two are bound independently.
        /// </summary>
        [System.Serializable]
        public class SeriesResultFile
        {
            public FileImage images;
            public SeriesResultFileMedia media;
            public SeriesResultFileUnity unity;
            public string revit;
            public string manufacturer_cutsheet;
        }

        [System.Serializable]
        public class SeriesResultFileMedia
        {
            public FileData revit;
            public FileData manufacturer_cutsheet;
        }

        [System.Serializable]
        public class SeriesResultFileUnity
        {
            public string assetBundle;
            public ProductResult.ProductResultFileUnityPlatform windows;
            public ProductResult.ProductResultFileUnityPlatform webgl;
            /// <summary>
            /// The offsets are kept as a raw JObject here, which is why GetMountingOffsets parses
            /// them by hand.
            /// </summary>
            public JObject mountingOffsets;
        }

        [System.Serializable]
        public class SeriesResultConfigurator
        {
            /// <summary>
            /// Options for the configurator. The groups are left untyped, and the mask and name are
            /// plain strings.
            /// </summary>
            public SeriesResultConfiguratorOptions options;

        }

        [System.Serializable]
        public class SeriesResultConfiguratorOptions
        {
            public JObject groups;
            public string mask;
            public string name;
        }
    }

    /// <summary>
    /// One configurable attribute of a series. The flags mark it as an attribute, as an option, or
    /// as required, and values lists its selectable options.
    /// </summary>
    [System.Serializable]
    public class SeriesAttributeData
    {

        public long id;

        public string key;

        public string name;

        public bool isAttribute;

        public bool isOption;

        public bool require;

        //banned attributes {id,exclude:[]}
        public JObject exclude;

        public SeriesAttributeDataOptions[] values;
    }
    /// <summary>
    /// One selectable value of a series attribute. Its media, price, suffix and exclusion data stay
    /// untyped.
    /// </summary>
    [System.Serializable]
    public class SeriesAttributeDataOptions
    {
        public long id;

        public string description;

        public JObject[] media;

        public JObject price;

        public string value;

        public string valueType;

        public JObject suffix;

        public JObject[] exclude;

    }

    [System.Serializable]
    public class CategoryResult
    {
        /// <summary>
        /// A category with its division numbers and the product types listed under it.
        /// </summary>
        public string categoryType;
        public string divisionNumber;
        public string subtier2_division_numbers;
        public ProductType[] productTypes;

        [System.Serializable]
        public class ProductType
        {
            public long id;

            public string name;
            public string divisionName;
            public string divisionNumber;

            public string png;
            public ProductResult.ProductResultMedia media;

        }
    }

    //Response Objects
    [System.Serializable]
    public class CategoryFilterResult : AttributeFilterResult
    {
        /// <summary>
        /// Inherits value and label and adds child filters, giving a two-level tree: a category
        /// filter with its own label and the attribute options beneath it.
        /// </summary>
        public AttributeFilterResult[] values;
    }

    [System.Serializable]
    public class AttributeFilterResult
    {
        public string value;
        public string label;
    }

    [System.Serializable]
    public class ProductGetResponse : AbstractResponse
    {
        /// <summary>
        /// Get and search responses share one payload type, so both are read through
        /// payload.product.
        /// </summary>
        public ProductResponsePayload payload;
    }


    [System.Serializable]
    public class ProductSearchResponse : AbstractResponse
    {
        public ProductResponsePayload payload;
    }

    /// <summary>
    /// The search results are nested under the "product" key. That key holds attribute filters,
    /// products, product categories and series side by side.
    /// </summary>
    [System.Serializable]
    public class ProductResponsePayload
    {
        public ProductSearchContainer product;
        [System.Serializable]
        public class ProductSearchContainer
        {
            public CategoryFilterResult[] attributes;
            public ProductResult[] product;
            public CategoryResult[] productCategories;
            public SeriesResult[] series;
        }
    }

    [System.Serializable]
    public class PimGetResponse : AbstractResponse
    {
        /// <summary>
        /// The PIM data is read through payload.pim, which holds product and series arrays.
        /// </summary>
        public PimResponsePayload payload;

    }

    [System.Serializable]
    public class PimResponsePayload
    {
        public PimContainer pim;
        [System.Serializable]
        public class PimContainer
        {
            public ProductResult[] product;
            public SeriesResult[] series;
        }
    }

    /// <summary>
    /// For representing file elements within the API
    /// </summary>
    [System.Serializable]

    public class FileImage
    {
        /// <summary>
        /// The main image's file record.
        /// </summary>
        public FileData main;
    }

    [System.Serializable]
    public class FileData
    {
        /// <summary>
        /// The numeric id and the string fileId are separate fields, and both are bound from the
        /// JSON.
        /// </summary>
        public long id;
        public string label;
        public string url;
        public string fileId;
        public string filename;
        public string mimeType;
        public long size;
    }

    //Match Product

    [System.Serializable]
    public class MatchProductResponse : AbstractResponse
    {
        /// <summary>
        /// The matched result is read through payload.product. It holds the matched attribute
        /// object and the products.
        /// </summary>
        public MatchProductPayload payload;

        [System.Serializable]
        public class MatchProductPayload
        {
            public MatchProductResult product;
        }
    }

    [System.Serializable]
    public class MatchProductResult
    {
        //attribute key-value pair
        public JObject attribute;
        /// <summary>
        /// The products that matched, alongside the attribute object the helper below parses.
        /// </summary>
        public ProductResult[] product;

        /// <summary>
        /// Like SeriesAttributesData, this returns null only when attribute is null. It also stamps
        /// each parsed attribute with its property name as key, recovering the names with a
        /// separate token walk.
        /// </summary>
        public SeriesAttributeData[] MatchProductAttributes()
        {
            if (attribute?.Children().Equals(null) != false || attribute?.Children().Children() == null)
            {
                return null;
            }

            List<SeriesAttributeData> attribList = new List<SeriesAttributeData>();

            //The result that contains errors for keys that equal an empty object
            JsonSerializerSettings jsonErrorSettings = new JsonSerializerSettings
            {
                Error = HandleDeserializationError,
                NullValueHandling = NullValueHandling.Ignore
            };

            // The walk over the text of the same object is needed because Children().Children()
            // below yields only values, with the property names lost.
            JsonTextReader reader = new JsonTextReader(new StringReader(attribute.ToString()));
            // levelCounter is the number of objects currently open. The root object brings it to
            // 1, so a PropertyName seen at depth 1 is a top-level key; arrays leave the count
            // unchanged. For {"color":{"id":1,"values":[{"id":2}]},"size":{}}, keys becomes
            // ["color","size"].
            int levelCounter = 0;
            List<string> keys = new List<string>();
            while (reader.Read())
            {
                // The enum is compared by its name text, which matches JsonToken.StartObject and
                // JsonToken.EndObject.
                if (reader.TokenType.ToString() == "StartObject")
                {
                    levelCounter++;
                }

                if (reader.TokenType.ToString() == "EndObject")
                {
                    levelCounter--;
                }
                if (reader.TokenType.ToString() == "PropertyName" && levelCounter == 1)
                {
                    keys.Add(reader.Value.ToString());
                }
            }
            int index = 0;

            // Values and keys are paired by position. Both walks go through the same JObject in
            // document order, so the nth value lines up with the nth key.
            foreach (var attrib in attribute.Children().Children())
            {
                SeriesAttributeData seriesAttrib = JsonConvert.DeserializeObject<SeriesAttributeData>(JsonConvert.SerializeObject(attrib), jsonErrorSettings);
                // This overwrites any key value that came from the attribute object itself.
                seriesAttrib.key = keys[index];
                attribList.Add(seriesAttrib);
                index++;
            }

            return attribList.ToArray();
        }
        /// <summary>
        /// Marks every deserialization error as handled, so MatchProductAttributes keeps parsing
        /// the remaining members.
        /// </summary>
        void HandleDeserializationError(object sender, ErrorEventArgs errorArgs)
        {
            var currentError = errorArgs.ErrorContext.Error.Message;
            errorArgs.ErrorContext.Handled = true;
        }

    }
    
    [System.Serializable]
    public class ProductMaterialBundleResponse : AbstractResponse
    {
        /// <summary>
        /// The bundle entries are read through payload.product.assetBundle.
        /// </summary>
        public ProductMaterialBundlePayload payload;
    }
    
    [System.Serializable]
    public class ProductMaterialBundlePayload
    {
        public ProductMaterialBundle product;
    }
    
    [System.Serializable]
    public class ProductMaterialBundle
    {
        public MaterialAssetBundle[] assetBundle;
    }
    
    /// <summary>
    /// One bundle entry per platform, holding the file id and the modification data.
    /// </summary>
    [System.Serializable]
    public class MaterialAssetBundle
    {
        public long id;
        public string platform;
        public string fileId;
        public string modifiedDate;
        public CreatorData modifiedBy;
    }
    
    //===============Project Query Response Types================
    [System.Serializable]
    public class ProjectResponse : AbstractResponse
    {
        /// <summary>
        /// The projects are read through payload.project.project.
        /// </summary>
        public ProjectPayload payload;

        [System.Serializable]
        public class ProjectPayload
        {
            public ProjectContainer project;
            [System.Serializable]
            public class ProjectContainer
            {
                public ProjectResult[] project;
            }

        }
    }

    /// <summary>
    /// One project. Here area is a long, while SpecResult keeps its area as a string.
    /// </summary>
    [System.Serializable]
    public class ProjectResult
    {
        public string address;
        public long area;
        public string bidDate;
        public BuildingClassContainer building;
        /// <summary>
        /// The collaborators on this project, each with a project id and a spec permission. The
        /// specs field lists the spec ids and names only.
        /// </summary>
        public CollaboratorData[] collaborators;
        public CreatorData createdBy;
        public string createdDate;
        public CreatorData doneBy;
        public long id;
        public bool isCollaborated;
        public bool isMaster;
        public LocationContainer location;
        public CreatorData modifiedBy;
        public string modifiedDate;
        public string name;
        public string permission;
        public PhaseContainer phase;
        public string quotePermission;
        public SpecId[] specs;
        public string specPermission;
    }

    [System.Serializable]
    public class CollaboratorData
    {
        public string email;
        public long id;
        public long projectId;
        public string specPermission;
    }

    [System.Serializable]
    public class SpecId
    {
        public long id;
        public string name;
    }


    [System.Serializable]
    public class BuildingClassContainer
    {
        /// <summary>
        /// Building classes each nest their own building types, so the hierarchy is class, then
        /// type.
        /// </summary>
        public BuildingClassItem[] buildingClasses;
    }

    [System.Serializable]
    public class PhaseContainer
    {
        /// <summary>
        /// The phase's parent is a string, and the ids of its project and office are longs.
        /// </summary>
        public long createdByOffice;
        public string createdDate;
        public bool isDefault;
        public string name;
        public long officeId;
        public string parent;
        public long projectId;
        public string title;
    }

    [System.Serializable]
    public class LocationContainer
    {
        /// <summary>
        /// The address lines and postal code are strings, while the city, country and province are
        /// id/value items.
        /// </summary>
        public string address1;
        public string address2;
        public LocationItem city;
        public LocationItem country;
        public string postalZip;
        public LocationItem province;
    }

    [System.Serializable]
    public class LocationItem
    {
        public long id;
        public string value;
    }

    [System.Serializable]
    public class BuildingClassItem
    {
        public BuildingTypeItem[] buildingTypes;
        public long id;
        public string value;
    }

    [System.Serializable]
    public class BuildingTypeItem
    {
        public long id;
        public string value;
    }

    [System.Serializable]
    public class ProjectSearchResponse : AbstractResponse
    {
        /// <summary>
        /// The search results are read through payload.project.projects, with count carried next to
        /// them.
        /// </summary>
        public ProjectSearchPayload payload;
        [System.Serializable]
        public class ProjectSearchPayload
        {
            public ProjectSearchContainer project;
        }
    }

    [System.Serializable]
    public class ProjectSearchContainer
    {
        public ProjectResult[] projects;
        public int count;
    }

    //=================Get Collaborators===========================
    [System.Serializable]
    public class CollaboratorsResponse : AbstractResponse
    {
        /// <summary>
        /// The collaborators are read through payload.account.collaborator.
        /// </summary>
        public CollaboratorsPayload payload;

        [System.Serializable]
        public class CollaboratorsPayload
        {
            public CollaboratorsContainer account;
        }
    }

    [System.Serializable]
    public class CollaboratorsContainer
    {
        public CollaboratorItem[] collaborator;
    }

    [System.Serializable]
    public class CollaboratorItem
    {
        public string company;
        public long id;
        public string name;
        public string permissions;
        public string phone;
        public string type;
    }

    //=============Get Project VSB Config=============
    [System.Serializable]
    public class ProjectVSBConfigGetResponse
    {
        /// <summary>
        /// This type does not derive from AbstractResponse. The config is reached through
        /// payload.project.vsbConfig.
        /// </summary>
        public ProjectVSBConfigGetResponsePayload payload;
        [System.Serializable]
        public class ProjectVSBConfigGetResponsePayload
        {

            public ProjectVSBConfigGetContainer project;
            [System.Serializable]
            public class ProjectVSBConfigGetContainer
            {
                public ProjectVSBConfigResponse vsbConfig;
            }
            
        }
    }

    /// <summary>
    /// The config of a project: the scene models as an array, plus the creation and modification
    /// metadata. ToString prints only the metadata, not the config contents.
    /// </summary>
    [System.Serializable]
    public class ProjectVSBConfigResponse
    {
        public string createdBy;
        public ProjectSceneModel[] config;
        public string createdDate;
        public string modifiedDate;
        public string referenceId;
        public override string ToString()
        {
            return $"Spec vsb config metadata - specId: {referenceId}, createdBy: {createdBy}, createdDate: {createdDate}, modifiedDate: {modifiedDate}";
        }

        //Constructors
        public ProjectVSBConfigResponse(ProjectSceneModel projectConfig)
        {
            // Wraps a single scene model in a one-element array. The metadata fields are left
            // null.
            this.config = new ProjectSceneModel[1];
            this.config[0] = projectConfig;
        }
    }

    [System.Serializable]
    public class ProjectVSBConfig
    {
        public ProjectSceneModel[] config;

        /// <summary>
        /// The same one-element array wrapping as above, without any metadata fields.
        /// </summary>
        public ProjectVSBConfig(ProjectSceneModel projectConfig)
        {
            this.config = new ProjectSceneModel[1];
            this.config[0] = projectConfig;
        }
    }


    [System.Serializable]
    public class ProjectSceneModel
    {
        /// <summary>
        /// A saved project scene: the project id, its room definitions and lastRoomId.
        /// </summary>
        public string projectId;
        public RoomDefinitionJson[] roomDefinition;
        public int lastRoomId;

        //Copy Constructor
        public ProjectSceneModel(ProjectSceneModel projectConfig)
        {
            // A shallow copy. The roomDefinition array is shared, so changing an element through
            // either object affects both.
            this.projectId = projectConfig.projectId;
            this.roomDefinition = projectConfig.roomDefinition;
            this.lastRoomId = projectConfig.lastRoomId;
        }

        //Constructor for Saving
        public ProjectSceneModel(string id)
        {
            this.projectId = id;
            // A new scene starts with an empty array rather than null, so reading Length or
            // iterating needs no null check. lastRoomId starts at 0.
            this.roomDefinition = new RoomDefinitionJson[0];
            this.lastRoomId = 0;
        }
    }

    //=================Get EmailExists=================
    [System.Serializable]
    public class EmailExistsResponse : AbstractResponse
    {
        /// <summary>
        /// The answer is read through payload.auth.isUnique.
        /// </summary>
        public EmailExistsPayload payload;

        [System.Serializable]
        public class EmailExistsPayload
        {
            public AuthInfo auth;
            [System.Serializable]

            public class AuthInfo
            {
                public bool isUnique;
            }
        }
    }

    #region SpecDrawing
    [System.Serializable]
    public class VSBMeta
    {
        /// <summary>
        /// Positions are stored as plain float arrays. numConnections is stored apart from the
        /// connections array, and nothing here keeps the two equal.
        /// </summary>
        public string type;
        public float[] position;
        public int numConnections;
        public Connection[] connections;

        [System.Serializable]
        public class Connection
        {
            public float[] position;
            public string type;
        }
    }

    [System.Serializable]
    public class SpecResult
    {
        /// <summary>
        /// One spec, with its drawings and address. The collaborators, forecasts and tags are plain
        /// string arrays.
        /// </summary>
        public long id;
        public string name;
        public LocationData address;
        public string area;
        public string bidDate;
        public string[] collaborators;
        public SpecDrawing[] drawings;
        public string internalNo;
        public CreatorData modifiedBy;
        public string modifiedDate;
        public string mySqlId;
        public long projectId;
        public string[] specForecasts;
        public string[] tags;

        [System.Serializable]
        public class SpecDrawing
        {
            public string id;
            public string name;
            public CreatorData createdBy;
            public string createdDate;
            public string description;
            public CreatorData doneBy;
            public CreatorData modifiedBy;
            public string modifiedDate;
            public string mySqlId;
            public string note;
            public bool useAccessibilityStandard;
            public ProductResult[] products;
            
            /// <summary>
            /// Copies the listed fields into a DrawingPatchResult. The description, note,
            /// createdDate, mySqlId and modifiedBy are not copied. Int32.Parse turns an id of "42"
            /// into 42. It throws ArgumentNullException for a null id, FormatException for
            /// non-numeric text and OverflowException above Int32.MaxValue. The products array is
            /// shared, not copied.
            /// </summary>
            public DrawingPatchResult drawingPatchResult()
            {
                return new DrawingPatchResult
                {
                    id = Int32.Parse(id),
                    name = name,
                    createdBy = createdBy,
                    doneBy = doneBy,
                    modifiedDate = modifiedDate,
                    products = products,
                    useAccessibilityStandard = useAccessibilityStandard
                };
            }
        }
    }
    //=================Spec Search Query=================
    [Serializable]
    public class SpecSearchResponse : AbstractResponse
    {
        /// <summary>
        /// The search results are read through payload.spec.specs, with count carried next to them.
        /// </summary>
        public SpecSearchPayload payload;
        [Serializable]
        public class SpecSearchPayload
        {
            public SpecSearchContainer spec;
        }
    }

    [Serializable]
    public class SpecSearchContainer
    {
        public SpecResult[] specs;
        public int count;
    }
    //=================Spec Get Query=================
    [Serializable]
    public class SpecGetResponse : AbstractResponse
    {
        /// <summary>
        /// The specs are read through payload.spec.spec.
        /// </summary>
        public SpecGetResponsePayload payload;
        [Serializable]
        public class SpecGetResponsePayload
        {
            public SpecGetContainer spec;
            [Serializable]
            public class SpecGetContainer
            {
                public SpecResult[] spec;
            }
        }
    }

    //=================Spec VSB Config Get=================
    [Serializable]
    public class SpecVSBConfigGetResponse
    {
        /// <summary>
        /// This type does not derive from AbstractResponse either. The config is reached through
        /// payload.spec.vsbConfig.
        /// </summary>
        public SpecVSBConfigGetResponsePayload payload;
        [Serializable]
        public class SpecVSBConfigGetResponsePayload
        {

            /// <summary>
            /// The fully qualified type name refers to the nested container declared just below.
            /// </summary>
            public SpecVSBConfigGetResponse.SpecVSBConfigGetResponsePayload.SpecVSBConfigGetContainer spec;
            [Serializable]
            public class SpecVSBConfigGetContainer
            {
                public SpecVSBConfigResponse vsbConfig;
            }
        }
    }

    [Serializable]
    public class SpecVSBConfigTemplateContainer
    {
        /// <summary>
        /// Several spec configs returned together, each with its own metadata.
        /// </summary>
        public SpecVSBConfigResponse[] vsbConfigs;
    }

    [Serializable]
    public class SpecVSBConfigResponse
    {
        public string createdBy;
        public SpecSceneModel config;
        public string createdDate;
        public string modifiedDate;
        public string referenceId;
        public override string ToString()
        {
            return $"Spec vsb config metadata - specId: {referenceId}, createdBy: {createdBy}, createdDate: {createdDate}, modifiedDate: {modifiedDate}";
        }

        //Constructors
        public SpecVSBConfigResponse(SpecSceneModel sceneModel)
        {
            // Sets only config, leaving the metadata fields null.
            this.config = sceneModel;
        }
    }

    [Serializable]
    public class SpecVSBConfig
    {
        /// <summary>
        /// Carries a single scene model with no metadata.
        /// </summary>
        public SpecSceneModel config;

        public SpecVSBConfig(SpecSceneModel sceneModel)
        {
            this.config = sceneModel;
        }
    }

    [Serializable]
    public class LocationData
    {
        /// <summary>
        /// A spec's address. Its LocationInfo ids are int, whereas LocationItem ids in the project
        /// types are long.
        /// </summary>
        public string address1;
        public string address2;
        public LocationInfo city;
        public LocationInfo country;
        public LocationInfo province;
        public string streetnumber;
        public string zipcode;

        [Serializable]
        public class LocationInfo
        {
            public int id;
            public string value;
        }
    }
    #endregion

    /// <summary>
    /// Data Container for Spec Drawings copy between masters projects and created new projects
    /// </summary>
    [System.Serializable]
    public class CopyMastersDrawingsToProjectQuery
    {
        /// <summary>
        /// Lists spec ids, each with the ids of its drawings. Both kinds of id are int.
        /// </summary>
        public MastersSpecs[] specs;

        [System.Serializable]
        public class MastersSpecs
        {
            public int id;
            public MastersDrawings[] drawings;

            [System.Serializable]
            public class MastersDrawings
            {
                public int id;
            }
        }
    }
}
