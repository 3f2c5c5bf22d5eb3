using System;

namespace DORRATEC.NetworkService
{
    /// <summary>
    /// Settings of the asset pipeline, which checks and updates series and products in the product
    /// data. Its addresses come from the same base URL as ApiConfig; the environment picks the
    /// database schema of the SQL checks. The account is read from ASSET_PIPELINE_USERNAME and
    /// ASSET_PIPELINE_PASSWORD.
    /// </summary>
    public static class AssetPipelineConfig
    {
        public static string username => Environment.GetEnvironmentVariable("ASSET_PIPELINE_USERNAME");
        public static string password => Environment.GetEnvironmentVariable("ASSET_PIPELINE_PASSWORD");

        public static string AUTH_LOGIN_URI(ENVIRONMENT env) => ApiConfig.API_AUTH_LOGIN;
        public static string SERIES_SEARCH_URI(ENVIRONMENT env) => ApiConfig.API_PRODUCT_SERIES_SEARCH_URI;
        public static string PRODUCT_PIM_URI(ENVIRONMENT env) => ApiConfig.BASE_URL + "/pim/product";
        public static string SERIES_PIM_URI(ENVIRONMENT env) => ApiConfig.BASE_URL + "/pim/series";
        public static string PRODUCT_MATERIAL_UPLOAD_URI(ENVIRONMENT env, string platform, string fileId) => ApiConfig.BASE_URL + "/pim/material/" + platform + "/" + fileId;

        /// <summary>
        /// The product number an asset's object is named after, without the engine's "(Clone)".
        /// </summary>
        public static string ParseProductNumber(string objectName)
        {
            return objectName.Replace("(Clone)", "").Trim();
        }
    }
}
