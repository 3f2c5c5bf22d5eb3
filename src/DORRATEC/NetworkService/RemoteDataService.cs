/*
 * Puts the program's whole web API behind one scene component, with account, list, project, spec,
 * room-config, drawing, product, image and file calls. Awake sets the static instance and attaches
 * one component per service type to the same object. Login posts the credentials, keeps the
 * returned token and user, and puts the token on the general service's headers. The other services
 * are handed the token on each call. Responses are read as JSON into the shared response types,
 * and a failed request ends as null or false. Until Login succeeds the token is null, so calls go
 * out without it.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using VSBCommon.Remote.Types;

namespace DORRATEC.NetworkService
{
    /// <summary>
    /// The program's one door to the web API: it keeps the session and answers the screens through
    /// the service classes. Calls that fail answer null (or false), as the screens check.
    /// </summary>
    public class RemoteDataService : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; if several of these components wake, the one that woke last is the
        /// instance.
        /// </summary>
        public static RemoteDataService Instance;

        /// <summary>
        /// Looked up or added in Awake by Service&lt;T&gt;, so a service placed on the object in
        /// the scene is reused rather than duplicated.
        /// </summary>
        private ProductService productService;
        private DrawingService drawingService;
        private ImageService imageService;
        private FileService fileService;
        private ListService listService;
        // Account, project and spec calls; it carries the session token once logged in.
        private WebService webService;

        /// <summary>
        /// Null until Login succeeds. The specialised services get it as an argument on each call;
        /// webService gets it once as a stored header.
        /// </summary>
        private string token;
        /// <summary>
        /// The account from the login answer. The name and email getters read it, so they answer
        /// null before any login.
        /// </summary>
        private UserResult user;

        private void Awake()
        {
            Instance = this;
            productService = Service<ProductService>();
            drawingService = Service<DrawingService>();
            imageService = Service<ImageService>();
            fileService = Service<FileService>();
            listService = Service<ListService>();
            webService = gameObject.AddComponent<WebService>();
            // Stored on webService alone, so these headers go with its later requests but not with
            // the specialised services, which hold their own header sets.
            webService.SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            webService.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
        }

        // The scene's service on this object, else a new one.
        private T Service<T>() where T : WebService
        {
            // GetComponent also matches subclasses of T, so any component of type T or derived
            // from it is taken.
            T service = GetComponent<T>();
            return service != null ? service : gameObject.AddComponent<T>();
        }

        private static async Task<T> Read<T>(Task<string> call) where T : class
        {
            // A null text means the request failed, and it is passed on as a null result rather
            // than parsed.
            string responseJsonText = await call;
            // The shared serializer settings are used here and when project bodies are written, so
            // both directions agree on the JSON shape.
            return responseJsonText == null ? null : JsonConvert.DeserializeObject<T>(responseJsonText, RequestQueries.jsonSerializerSettings);
        }

        #region Account

        /// <summary>
        /// 0 when logged in, 1 when the server refuses the credentials, 2 on any other failure.
        /// </summary>
        public async Task<int> Login(string username, string password)
        {
            // The credentials go as a form, not JSON. The request is built here rather than on
            // webService, whose stored Content-Type header says JSON.
            WWWForm form = new WWWForm();
            form.AddField("username", username);
            form.AddField("password", password);
            using (UnityWebRequest request = UnityWebRequest.Post(ApiConfig.API_AUTH_LOGIN, form))
            {
                // Only the app id is added: no token exists yet, and the form's own encoding
                // header stays as UnityWebRequest.Post sets it.
                request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
                await request.SendWebRequest();
                // Tested before the general error test, so a 401 always answers 1 rather than 2,
                // whatever that test makes of it.
                if (request.responseCode == 401)
                    return 1;
                if (NetworkUtils.IsNetworkError(request))
                {
                    Debug.LogError($"Login failed, responseCode: {request.responseCode}, error: {request.error}");
                    return 2;
                }
                LoginResponse response = JsonUtility.FromJson<LoginResponse>(request.downloadHandler.text);
                // A success status without a token counts as failure 2. The null-conditional chain
                // also covers a body that parses to null or has no payload or auth.
                if (string.IsNullOrEmpty(response?.payload?.auth?.token))
                    return 2;
                token = response.payload.auth.token;
                user = response.payload.auth.user;
                // From here every webService call carries the token. The specialised services read
                // the token field instead.
                webService.SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
                return 0;
            }
        }

        public string GetGivenName()
        {
            return user?.givenName;
        }

        public string GetFamilyName()
        {
            return user?.familyName;
        }

        public string GetEmail()
        {
            return user?.email;
        }

        public async Task<UserResult> GetUserInfo()
        {
            // Asks the server each time and does not refresh the user field that the getters above
            // read.
            return (await Read<UserResponse>(webService.GET(ApiConfig.API_USER_INFO)))?.payload.user;
        }

        /// <summary>
        /// True when no account has this email yet, i.e. it is free to register.
        /// </summary>
        public async Task<bool> DoesEmailExist(string email)
        {
            var response = await Read<EmailExistsResponse>(webService.POST(ApiConfig.API_AUTH_EMAIL_EXISTS, JsonConvert.SerializeObject(new { email })));
            // A failed call answers false, the same as an email already taken.
            return response != null && response.payload.auth.isUnique;
        }

        public async Task<bool> TrySignUp(SignUp signUp)
        {
            // True when any body came back; what the body says is not read. The three calls below
            // follow the same rule.
            return await webService.POST(ApiConfig.API_AUTH_SIGN_UP, RequestQueries.SignUpData(signUp)) != null;
        }

        public async Task<bool> TryForgotPassword(string email)
        {
            return await webService.POST(ApiConfig.API_AUTH_FORGOT_PASSWORD, JsonConvert.SerializeObject(new { email })) != null;
        }

        public async Task<bool> ResetPassword(string key, string password)
        {
            return await webService.POST(ApiConfig.API_AUTH_RESET_PASSWORD, JsonConvert.SerializeObject(new { key, password })) != null;
        }

        public async Task<bool> VerifyPassword(string password)
        {
            string responseJsonText = await webService.POST(ApiConfig.API_AUTH_VERIFY_PASSWORD, JsonConvert.SerializeObject(new { password }));
            // SelectToken answers null when the path is missing, and the cast keeps it as a null
            // bool?. So a body without payload.auth.verified answers false, as a false value does.
            return responseJsonText != null && (bool?)JObject.Parse(responseJsonText).SelectToken("payload.auth.verified") == true;
        }

        public async Task<bool> ChangePassword(string currentPassword, string newPassword)
        {
            return await webService.POST(ApiConfig.API_AUTH_CHANGE_PASSWORD, JsonConvert.SerializeObject(new { currentPassword, newPassword })) != null;
        }

        #endregion

        #region Lists

        public Task<ListItem[]> GetCountriesListAsync()
        {
            return listService.GetListAsync(ApiConfig.API_LIST_COUNTRIES);
        }

        public Task<ListItem[]> GetStatesListAsync(string countryId)
        {
            // The country id fills the URL template's placeholder. States, cities and building
            // types are built the same way from their parent's id.
            return listService.GetListAsync(string.Format(ApiConfig.API_LIST_STATES, countryId));
        }

        public Task<ListItem[]> GetCitiesListAsync(string stateId)
        {
            return listService.GetListAsync(string.Format(ApiConfig.API_LIST_CITIES, stateId));
        }

        public Task<ListItem[]> GetFirmTypeListAsync()
        {
            // Firm types go through their own list-service call rather than GetListAsync with a
            // URL.
            return listService.GetFirmTypeAsync();
        }

        public Task<ListItem[]> GetBuildingClassListAsync()
        {
            return listService.GetListAsync(ApiConfig.API_LIST_BUILDING_CLASSES);
        }

        public Task<ListItem[]> GetBuildingTypeListAsync(string buildingClassId)
        {
            return listService.GetListAsync(string.Format(ApiConfig.API_LIST_BUILDING_TYPES, buildingClassId));
        }

        #endregion

        #region Projects and masters

        // page counts pages of limit items, as the search bodies take it.
        public async Task<ProjectSearchContainer> GetAllProjectsAsync(int limit, int page = 0)
        {
            // Answers the search container, with its list and whatever paging data the response
            // type holds. A failed call answers null.
            return (await Read<ProjectSearchResponse>(webService.POST(ApiConfig.API_PROJECT_SEARCH, RequestQueries.AllProjects(limit, page))))?.payload.project;
        }

        public async Task<ProjectSearchContainer> GetProjectsByNameAsync(int limit, int page, string name)
        {
            return (await Read<ProjectSearchResponse>(webService.POST(ApiConfig.API_PROJECT_SEARCH, RequestQueries.SearchProjectsByName(limit, page, name))))?.payload.project;
        }

        public async Task<ProjectSearchContainer> GetAllMastersProjectsAsync(int limit, int page)
        {
            // Masters searches reuse the project query builders and differ only in the search URL.
            return (await Read<ProjectSearchResponse>(webService.POST(ApiConfig.API_MASTERS_SEARCH, RequestQueries.AllProjects(limit, page))))?.payload.project;
        }

        public async Task<ProjectSearchContainer> GetMastersProjectsAsync(int limit, int page, string name)
        {
            return (await Read<ProjectSearchResponse>(webService.POST(ApiConfig.API_MASTERS_SEARCH, RequestQueries.SearchProjectsByName(limit, page, name))))?.payload.project;
        }

        public Task<ProjectResponse> GetProjectResponseAsync(string projectId)
        {
            return Read<ProjectResponse>(webService.GET(string.Format(ApiConfig.API_PROJECT_GET, projectId)));
        }

        public Task<ProjectResponse> GetMastersProjectResponseAsync(string mastersId)
        {
            return Read<ProjectResponse>(webService.GET(string.Format(ApiConfig.API_MASTERS_GET, mastersId)));
        }

        public async Task<ProjectResult> GetProjectAsync(string projectId)
        {
            // Goes through GetProjectResponseAsync and keeps just the first project of its list.
            return First(await GetProjectResponseAsync(projectId));
        }

        public async Task<ProjectResult> CreateNewProject(ProjectInfo projectInfo)
        {
            return First(await Read<ProjectResponse>(webService.POST(ApiConfig.API_PROJECT, RequestQueries.ProjectInfo(projectInfo))));
        }

        public async Task<ProjectResult> CreateNewMasters(ProjectInfo mastersInfo)
        {
            return First(await Read<ProjectResponse>(webService.POST(ApiConfig.API_MASTERS, RequestQueries.MastersInfo(mastersInfo))));
        }

        public Task EditProjectAsync(string projectId, ProjectResult project)
        {
            // The whole project is sent as the PATCH body, serialized with the same settings Read
            // uses to parse it.
            return webService.PATCH(string.Format(ApiConfig.API_PROJECT_GET, projectId), JsonConvert.SerializeObject(project, RequestQueries.jsonSerializerSettings));
        }

        public Task EditMastersAsync(string mastersId, ProjectResult masters)
        {
            return webService.PATCH(string.Format(ApiConfig.API_MASTERS_GET, mastersId), JsonConvert.SerializeObject(masters, RequestQueries.jsonSerializerSettings));
        }

        public async Task<ProjectResult> DuplicateMastersAsync(string mastersId)
        {
            // The POST carries an empty JSON object as its body; the masters id travels in the
            // URL.
            return First(await Read<ProjectResponse>(webService.POST(string.Format(ApiConfig.API_MASTERS_DUPLICATE, mastersId), "{}")));
        }

        /// <summary>
        /// Copies every spec of the masters into the project and answers the project.
        /// </summary>
        public async Task<ProjectResult> CopyMasterToProject(string mastersId, string projectId)
        {
            // Both ids fill the URL template: masters first, project second.
            return First(await Read<ProjectResponse>(webService.POST(string.Format(ApiConfig.API_MASTERS_COPY_TO_PROJECT, mastersId, projectId), RequestQueries.MastersCopyToProjectQuery)));
        }

        public Task DeleteProjectAsync(string projectId)
        {
            return webService.DELETE(string.Format(ApiConfig.API_PROJECT_GET, projectId));
        }

        public Task DeleteMastersAsync(string mastersId)
        {
            return webService.DELETE(string.Format(ApiConfig.API_MASTERS_GET, mastersId));
        }

        private static ProjectResult First(ProjectResponse response)
        {
            // The project search responses nest the list one level deeper, as
            // payload.project.project. A null response answers null.
            return response?.payload.project.project[0];
        }

        #endregion

        #region Specs

        public async Task<SpecSearchContainer> GetAllSpecsAsync(int limit, int page)
        {
            return (await Read<SpecSearchResponse>(webService.POST(ApiConfig.API_SPEC_SEARCH, RequestQueries.AllSpecs(limit, page))))?.payload.spec;
        }

        public async Task<SpecSearchContainer> GetSpecsByNameAsync(int limit, int page, string name)
        {
            return (await Read<SpecSearchResponse>(webService.POST(ApiConfig.API_SPEC_SEARCH, RequestQueries.SearchSpecsByName(limit, page, name))))?.payload.spec;
        }

        public async Task<SpecResult> GetSpecAsync(string specId)
        {
            return First(await Read<SpecGetResponse>(webService.GET(string.Format(ApiConfig.API_SPEC_GET, specId))));
        }

        public async Task<SpecResult> GetMastersSpecAsync(string specId)
        {
            return First(await Read<SpecGetResponse>(webService.GET(string.Format(ApiConfig.API_MASTERS_SPEC_GET, specId))));
        }

        public async Task<SpecResult> CreateNewSpecAsync(string name)
        {
            return First(await Read<SpecGetResponse>(webService.POST(ApiConfig.API_SPEC, JsonConvert.SerializeObject(new { name }))));
        }

        public Task AddSpecToMasterAsync(string name, string mastersId)
        {
            return webService.POST(ApiConfig.API_MASTERS_SPEC, RequestQueries.MastersSpecProjectData(name, mastersId));
        }

        public Task LinkSpecToProject(string specId, string projectId)
        {
            return webService.POST(string.Format(ApiConfig.API_SPEC_LINK_PROJECT, specId, projectId), "{}");
        }

        public Task RenameSpecAsync(string specId, string name, bool isMasters)
        {
            // The flag only picks the URL template; the body is the same { name } object for both
            // kinds of spec.
            return webService.PATCH(string.Format(isMasters ? ApiConfig.API_MASTERS_SPEC_GET : ApiConfig.API_SPEC_GET, specId), JsonConvert.SerializeObject(new { name }));
        }

        public Task DeleteSpecAsync(string specId)
        {
            return webService.DELETE(string.Format(ApiConfig.API_SPEC_GET, specId));
        }

        public Task DeleteMastersSpecAsync(string specId)
        {
            return webService.DELETE(string.Format(ApiConfig.API_MASTERS_SPEC_GET, specId));
        }

        private static SpecResult First(SpecGetResponse response)
        {
            // The SpecResult counterpart of the project First, reading payload.spec.spec.
            return response?.payload.spec.spec[0];
        }

        #endregion

        #region Room configs

        // The saved room configs are read and written with the engine's JSON rules, as the scene
        // models are plain serializable classes.

        /// <summary>
        /// The spec's saved room, or null when it was never saved or the call failed.
        /// </summary>
        public async Task<SpecSceneModel> GetSpecVSBConfigAsync(string specId)
        {
            string responseJsonText = await webService.GET(string.Format(ApiConfig.API_SPEC_VSB_CONFIG, specId));
            // vsbConfig is null when the spec was never saved, and the ?. turns that into a null
            // result instead of an exception.
            return responseJsonText == null ? null : JsonUtility.FromJson<SpecVSBConfigGetResponse>(responseJsonText).payload.spec.vsbConfig?.config;
        }

        /// <summary>
        /// The project's saved room templates, or null when they were never saved or the call
        /// failed.
        /// </summary>
        public async Task<ProjectSceneModel> GetProjectVSBConfigAsync(string projectId)
        {
            string responseJsonText = await webService.GET(string.Format(ApiConfig.API_PROJECT_VSB_CONFIG, projectId));
            // Projects keep their config as an array. Only its first entry is used.
            ProjectSceneModel[] config = responseJsonText == null ? null : JsonUtility.FromJson<ProjectVSBConfigGetResponse>(responseJsonText).payload.project.vsbConfig?.config;
            // The lifted comparison null > 0 is false. So a missing config and an empty array both
            // answer null, and [x, y] answers x.
            return config?.Length > 0 ? config[0] : null;
        }

        public async Task<bool> SaveSpecVSBConfigAsync(string specId, SpecSceneModel config)
        {
            // The model is wrapped in SpecVSBConfig before being written with the engine's JSON
            // rules. The answer is true when any body came back.
            return await webService.POST(string.Format(ApiConfig.API_SPEC_VSB_CONFIG, specId), JsonUtility.ToJson(new SpecVSBConfig(config))) != null;
        }

        public async Task<bool> SaveProjectVSBConfigAsync(string projectId, ProjectSceneModel config)
        {
            // The project model is wrapped in ProjectVSBConfig, the shape the GET above reads back
            // through vsbConfig.config.
            return await webService.POST(string.Format(ApiConfig.API_PROJECT_VSB_CONFIG, projectId), JsonUtility.ToJson(new ProjectVSBConfig(config))) != null;
        }

        #endregion

        #region Drawings

        /// <summary>
        /// What a drawing of the open spec misses, or null when it misses nothing or the call
        /// failed.
        /// </summary>
        public Task<DrawingSpecValidateResponse> ValidateDrawing(string drawingId, string categoryId = "")
        {
            // The spec is not a parameter: it is always the spec VsbApplication currently holds
            // open. An empty categoryId is passed on as given.
            return drawingService.ValidateDrawingAsync(token, VsbApplication.Instance.specId, drawingId, categoryId);
        }

        public Task<string> DeleteDrawingAsync(string specId, string drawingId)
        {
            return drawingService.DeleteDrawingAsync(token, specId, drawingId);
        }

        /// <summary>
        /// A new empty drawing of the spec, or null when the backend refuses it.
        /// </summary>
        public async Task<SpecResult.SpecDrawing> CreateDrawingAsync(string specId)
        {
            // Only an ArgumentNullException from the drawing service becomes null; any other
            // exception reaches the caller.
            try
            {
                return await drawingService.CreateDrawingAsync(token, specId);
            }
            catch (System.ArgumentNullException)
            {
                return null;
            }
        }

        /// <summary>
        /// Saves the drawing's name, products and flags; null when it fails.
        /// </summary>
        public Task<string> PatchDrawingAsync(string specId, SpecResult.SpecDrawing drawing)
        {
            // The drawing's id selects the drawing, and the body is what drawingPatchResult builds
            // from it.
            return drawingService.PatchDrawingAsync(token, specId, drawing.id, drawing.drawingPatchResult());
        }

        #endregion

        #region Products

        public Task<ProductResult[]> SearchProductsAsync(string query, CancellationToken ct)
        {
            // Searches through the product service, passing the token and cancellation token; the
            // last argument is passed as null.
            return productService.SearchProductsAsync(token, query, ct, null);
        }

        public Task<SeriesResult[]> SearchSeriesAsync(string query, CancellationToken ct)
        {
            return productService.SearchSeriesAsync(token, query, ct);
        }

        public Task<SeriesResult> GetSeriesAsync(string seriesId, CancellationToken ct)
        {
            return productService.GetSeriesAsync(token, seriesId, ct);
        }

        /// <summary>
        /// Null when there are no products, which the search screen reads as nothing found.
        /// </summary>
        public Dictionary<string, ProductResult[]> OrganizeProductsBySeriesNumber(ProductResult[] products)
        {
            // Products is checked here so the product service is never handed null.
            return products == null ? null : productService.OrganizeProductsBySeriesNumber(products);
        }

        public Task<CategoryFilterResult[]> GetCategoryFiltersAsync(string categoryId)
        {
            return productService.GetCategoryFilters(token, categoryId);
        }

        public Task<CategoryResult[]> GetCategoriesAsync()
        {
            return productService.GetCategoriesAsync(token);
        }

        /// <summary>
        /// The products of the series that have the chosen attribute values, and the values still
        /// open for each option.
        /// </summary>
        public Task<MatchProductResult> MatchProductAsync(string seriesId, SeriesAttributeData[] chosenAttributes, CancellationToken ct = default)
        {
            // The chosen attributes are turned into the request form by RequestQueries before the
            // call. The token goes second here, unlike the other product calls.
            return productService.MatchProductAsync(seriesId, token, RequestQueries.FormatMatchProductAttributes(chosenAttributes), ct);
        }

        /// <summary>
        /// Downloads the series' asset bundle. The engine loads the model out of the bundle (and
        /// caches it by version); this build has no bundle loader, so the model is a 1 m box named
        /// after the series, tagged and carrying its ProductObject and collider as the bundles'
        /// models do. Null when the download fails.
        /// </summary>
        public async Task<GameObject> DownloadProductAssetAsync(string productId, string seriesId, string assetBundle, string assetBundleVersion)
        {
            // The bundle is fetched through the file URL with the bundle's file id. Token and app
            // id are set by hand, since this request bypasses webService.
            using (UnityWebRequest request = UnityWebRequest.Get(string.Format(ApiConfig.API_FILE, assetBundle)))
            {
                request.SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
                request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
                await request.SendWebRequest();
                if (NetworkUtils.IsNetworkError(request))
                {
                    // The version is only logged; nothing here uses it to pick or cache the
                    // download.
                    Debug.LogError($"Failed downloading asset bundle {assetBundle} v{assetBundleVersion} of product {productId}, responseCode: {request.responseCode}, error: {request.error}");
                    return null;
                }
            }
            // The request is disposed before the model is built. Each series gets its own
            // GameObject named after the series id.
            GameObject model = new GameObject(seriesId, typeof(MeshFilter), typeof(MeshRenderer));
            model.tag = "Product";
            // The mesh holds only bounds. Centre y 0.5 and size 1 give a box from y 0 to 1 and
            // from −0.5 to 0.5 in x and z, so its base sits on the object's origin.
            model.GetComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(new Vector3(0f, 0.5f, 0f), Vector3.one) };
            // Added after the bounds are set, so the collider is generated with the mesh already
            // in place.
            model.AddComponent<ProductObject>().GeneratePrimitiveCollider();
            return model;
        }

        #endregion

        #region Images and files

        public Task<Texture2D> GetProductImageOutsideOfSpecAsync(ProductResult product, CancellationToken ct = default)
        {
            return imageService.GetProductImageOutsideOfSpec(token, product, ct);
        }

        public Task<Texture2D> GetSeriesImageOutsideOfSpecAsync(SeriesResult series, CancellationToken ct)
        {
            return imageService.GetSeriesImageOutsideOfSpec(token, series, ct);
        }

        public Task DownloadCategoryImagesAsync(CategoryResult categoryResult)
        {
            return imageService.DownloadCategoryImagesAsync(token, categoryResult);
        }

        public Texture2D GetCategoryImage(string categoryId)
        {
            // Synchronous, unlike the call above, and takes no token. It reads what the image
            // service already holds, so the category's images are presumably downloaded first
            // through DownloadCategoryImagesAsync.
            return imageService.GetCategoryImage(categoryId);
        }

        public Task<Texture2D> GetImageOutsideOfCache(string fileId)
        {
            return imageService.DownloadImageOutsideOfCacheAsync(fileId);
        }

        public void DownloadRevitFileAsync(string fileId, string fileName)
        {
            // Returns nothing, so the caller can't await the download or learn whether it worked.
            // The file id fills the same file URL template used for asset bundles.
            fileService.DownloadRevitFileAsync(token, fileName, string.Format(ApiConfig.API_FILE, fileId));
        }

        public void DownloadSpecSheetAsync(string fileId, string fileName)
        {
            // Works like the Revit download, through the file service's spec-sheet call.
            fileService.DownloadSpecSheetAsync(token, fileName, string.Format(ApiConfig.API_FILE, fileId));
        }

        #endregion
    }
}
