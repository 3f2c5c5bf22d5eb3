using System;

namespace DORRATEC.NetworkService
{
    /// <summary>
    /// Application id, version and every web API address. Each address is built from one base URL
    /// read from the environment variable API_BASE_URL each time it is asked for, so a change of
    /// the variable applies to the next request. Addresses with {0}, {1}, ... are templates for
    /// string.Format.
    /// </summary>
    public static class ApiConfig
    {
        public const string APP_ID = "dorratec-vsb";
        public const string VERSION = "1.0.0";

        /// <summary>
        /// The base URL without a trailing slash; a local backend when the variable is not set.
        /// </summary>
        public static string BASE_URL => (Environment.GetEnvironmentVariable("API_BASE_URL") ?? "http://127.0.0.1:5080").TrimEnd('/');

        //---- AUTH AND ACCOUNT ----
        // POST form username=&password=
        public static string API_AUTH_LOGIN => BASE_URL + "/auth/login";
        // POST RequestQueries.SignUpData
        public static string API_AUTH_SIGN_UP => BASE_URL + "/auth/signup";
        // POST {"email":...}; answers payload.auth.isUnique
        public static string API_AUTH_EMAIL_EXISTS => BASE_URL + "/auth/email";
        // POST {"email":...}
        public static string API_AUTH_FORGOT_PASSWORD => BASE_URL + "/auth/password/forgot";
        // POST {"key":...,"password":...}
        public static string API_AUTH_RESET_PASSWORD => BASE_URL + "/auth/password/reset";
        // POST {"password":...}
        public static string API_AUTH_VERIFY_PASSWORD => BASE_URL + "/auth/password/verify";
        // POST {"currentPassword":...,"newPassword":...}
        public static string API_AUTH_CHANGE_PASSWORD => BASE_URL + "/auth/password/change";
        // POST RequestQueries.AuthConfigURLRequestBody; answers the white-label config
        public static string API_AUTH_CONFIG => BASE_URL + "/auth/config";
        public static string API_USER_INFO => BASE_URL + "/account/user";

        //---- LISTS ----
        public static string API_LIST_COUNTRIES => BASE_URL + "/list/countries";
        // {0} = country id
        public static string API_LIST_STATES => BASE_URL + "/list/countries/{0}/states";
        // {0} = state id
        public static string API_LIST_CITIES => BASE_URL + "/list/states/{0}/cities";
        public static string API_LIST_BUILDING_CLASSES => BASE_URL + "/list/building-classes";
        // {0} = building class id
        public static string API_LIST_BUILDING_TYPES => BASE_URL + "/list/building-classes/{0}/types";
        public static string API_LIST_FIRM_TYPES => BASE_URL + "/list/firm-types";

        //---- PROJECTS ----
        // POST search body
        public static string API_PROJECT_SEARCH => BASE_URL + "/project/search";
        // POST RequestQueries.ProjectInfo
        public static string API_PROJECT => BASE_URL + "/project";
        // {0} = project id; GET, PATCH (edit), DELETE
        public static string API_PROJECT_GET => BASE_URL + "/project/{0}";
        // {0} = project id; GET, POST (save)
        public static string API_PROJECT_VSB_CONFIG => BASE_URL + "/project/{0}/vsb-config";

        //---- MASTERS ----
        public static string API_MASTERS_SEARCH => BASE_URL + "/masters/search";
        // POST RequestQueries.MastersInfo
        public static string API_MASTERS => BASE_URL + "/masters";
        // {0} = masters id; GET, PATCH (edit), DELETE
        public static string API_MASTERS_GET => BASE_URL + "/masters/{0}";
        // {0} = masters id; POST
        public static string API_MASTERS_DUPLICATE => BASE_URL + "/masters/{0}/duplicate";
        // {0} = masters id, {1} = project id; POST RequestQueries.MastersCopyToProjectQuery
        public static string API_MASTERS_COPY_TO_PROJECT => BASE_URL + "/masters/{0}/copy/{1}";
        // POST RequestQueries.MastersSpecProjectData
        public static string API_MASTERS_SPEC => BASE_URL + "/masters/spec";
        // {0} = masters spec id; GET, PATCH (rename), DELETE
        public static string API_MASTERS_SPEC_GET => BASE_URL + "/masters/spec/{0}";

        //---- SPECS ----
        public static string API_SPEC_SEARCH => BASE_URL + "/spec/search";
        // POST {"name":...}
        public static string API_SPEC => BASE_URL + "/spec";
        // {0} = spec id; GET, PATCH (rename), DELETE
        public static string API_SPEC_GET => BASE_URL + "/spec/{0}";
        // {0} = spec id, {1} = project id; POST
        public static string API_SPEC_LINK_PROJECT => BASE_URL + "/spec/{0}/project/{1}";
        // {0} = spec id; GET, POST (save)
        public static string API_SPEC_VSB_CONFIG => BASE_URL + "/spec/{0}/vsb-config";
        // {0} = spec id; POST (new drawing)
        public static string API_SPEC_DRAWING => BASE_URL + "/spec/{0}/drawing";
        // {0} = spec id, {1} = drawing id; GET, PATCH, DELETE
        public static string API_SPEC_DRAWING_GET => BASE_URL + "/spec/{0}/drawing/{1}";
        // {0} = spec id, {1} = drawing id; GET [?categoryId=]
        public static string API_SPEC_DRAWING_VALIDATE => BASE_URL + "/spec/{0}/drawing/{1}/validate";

        //---- PRODUCTS ----
        public static string API_PRODUCT_SEARCH_URI => BASE_URL + "/product/search";
        public static string API_PRODUCT_SERIES_SEARCH_URI => BASE_URL + "/product/series/search";
        // {0} = series id
        public static string API_PRODUCT_SERIES => BASE_URL + "/product/series/{0}";
        // {0} = series id
        public static string API_MATCH_PRODUCT => BASE_URL + "/product/series/{0}/match";
        public static string API_PRODUCT_CATEGORIES_URI => BASE_URL + "/product/categories";
        // {0} = category id
        public static string API_PRODUCT_SPEC_PRODUCT_FILTERS => BASE_URL + "/product/categories/{0}/filters";

        //---- IMAGES AND FILES ----
        // followed by "/" + file id
        public static string API_IMAGE => BASE_URL + "/image";
        // {0} = file id, {1} = width, {2} = height
        public static string API_IMAGE_RESIZE => BASE_URL + "/image/{0}/resize/{1}/{2}";
        // {0} = file id
        public static string API_CATEGORY_IMAGE => BASE_URL + "/image/category/{0}";
        // {0} = file id
        public static string API_FILE => BASE_URL + "/file/{0}";
        public static string API_FILE_UPLOAD => BASE_URL + "/file/upload";
    }
}
