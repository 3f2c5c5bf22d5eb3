using System.Threading.Tasks;
using UnityEngine;
using VSBCommon.Remote.Types;

namespace DORRATEC.NetworkService {
    public class ListService : WebService {

        /// <summary>
        /// List 요청 비동기 처리
        /// </summary>
        /// <param name="url">요청 URL</param>
        /// <returns>가져온 리스트 데이터 항목</returns>
        public async Task<ListItem[]> GetListAsync(string url) {
            // Headers are set on every call because each request is sent with both the JSON
            // content type and the app ID.
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

            string responseJSON = await GET(url);
            var response = JsonUtility.FromJson<ListResponse>(responseJSON);
            // JsonUtility leaves missing fields at their defaults, so a response without payload
            // or list throws here rather than returning an empty array.
            return response.payload.list.listItems;
        }

        /// <summary>
        /// 기업종류 리스트 요청 비동기 처리
        /// </summary>
        /// <returns>가져온 리스트 데이터 항목</returns>
        public async Task<ListItem[]> GetFirmTypeAsync() {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

            // 기업종류 리스트는 서버에서 고정이므로, API 주소 내에서 직접 처리함
            string responseJSON = await GET(ApiConfig.API_LIST_FIRM_TYPES);
            // The firm type response uses its own type because its entries sit under firmTypes
            // instead of listItems.
            var response = JsonUtility.FromJson<FirmTypeResponse>(responseJSON);
            return response.payload.list.firmTypes;
        }
    }
}
