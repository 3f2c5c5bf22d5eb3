using System;
using VSBCommon.Remote;

namespace VSBRemoteSession {
	/// <summary>
	/// The asset pipeline's login: keeps the account and the token it got, and logs in again only
	/// when the account changed, there is no token yet, or a new one is asked for.
	/// </summary>
	public static class Session {
		private static String username;
		private static String password;
		private static String token;

		public static void SetUsername(String value) {
			if (value != username) token = null;
			username = value;
		}

		public static void SetPassword(String value) {
			if (value != password) token = null;
			password = value;
		}

		public static String GetToken(String uri, bool forceNew) {
			if (forceNew || token == null) {
				token = new AuthRequest().GetToken(uri, username, password);
			}
			return token;
		}
	}
}
