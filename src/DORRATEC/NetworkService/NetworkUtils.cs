using UnityEngine.Networking;

namespace DORRATEC.NetworkService {
    public static class NetworkUtils {
        /// <summary>
        /// UnityWebRequest로부터 통신 오류 여부 확인
        /// </summary>
        /// <param name="uwr">UnityWebRequest 인스턴스</param>
        /// <returns>통신 오류 여부</returns>
        public static bool IsNetworkError(UnityWebRequest uwr) {
            // True for both connection failures and HTTP error status codes, so callers need only
            // this one check.
            return uwr.isNetworkError || uwr.isHttpError;
        }
    }
}
