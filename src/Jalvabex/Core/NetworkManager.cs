/*
 * Static wrapper that starts HTTP requests under a caller-chosen mode string and forwards the work
 * to NetworkManagerSecured. It keeps the returned request handle in managerAdapter, keyed by that
 * mode. Callers start a request with RequestHttp or RequestPostHttp and poll it with
 * CheckWwwAccessMode, IsWwwFinished or GetProgress. They read the result with GetWwwData or
 * GetWwwJsonObject and then free the mode with ResetRequest or ResetAllRequest. A mode stays taken
 * until it is reset, so another request under the same mode is ignored. GetUri builds full URLs
 * from the base server, the path, the query and the session parameters.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalvabex.Network;
using MiniJSON;

namespace Jalvabex.Core
{
	/// <summary>
	/// ネットワークマネージャー(旧/インターン専属)
	/// </summary>
	[System.Obsolete("NetwrokManagerSecured を使用して下さい.", false)]
	public static class NetworkManager
	{
		#region 主な定義

		/// <summary>
		/// CheckWwwAccessMode produces these values. Negative values mean failure, NoAccess means
		/// the mode has no request, Access means it is still running and Finished means it
		/// succeeded.
		/// </summary>
		public enum Status {
			Error	= -9,
			TimeOut	= -1,
			NoAccess= 0,
			Access,
			Finished,
		}

		#endregion

		#region 変数

		// WWWの管理用
		static Dictionary<string, int>	managerAdapter	= new Dictionary<string, int>();

		#endregion

		#region ヘルパ

		/// <summary>
		/// Set from outside; GetUri appends it only when it is non-empty.
		/// </summary>
		public static string SessionID {
			get;
			set;
		}

		public static string UserID {
			get;
			set;
		}

		/// <summary>
		/// Nothing here reads this property: the 60-second defaults on RequestHttp and
		/// RequestPostHttp are separate literals.
		/// </summary>
		public static int TimeOut {
			get {
				return 60;
			}
		}

		/// <summary>
		/// Asks the secured manager for the Native user agent on every read, with no caching.
		/// </summary>
		public static string UserAgent {
			get {
				return NetworkManagerSecured.Instance.GetUserAgent(NetworkManagerSecured.UserAgentType.Native);
			}
		}

		private static bool isDebugBuild {
			get {
				return Debug.isDebugBuild;
			}
		}
		
		#endregion


		/// <summary>
		/// 初期化
		/// </summary>
		public static void Initialize() {
		}


		/// <summary>
		/// ベースサーバーURLを取得
		/// </summary>
		/// <returns></returns>
		public static string GetBaseServer(bool isSecure = false) {
			return NetworkManagerSecured.Instance.GetBaseServer(isSecure);
		}

		/// <summary>
		/// URI取得(リクエストに必要なパラメータ付きURLを取得)
		/// </summary>
		/// <param name="url"></param>
		/// <param name="query"></param>
		/// <returns></returns>
		public static string GetUri(string url, Dictionary<string, string> query = null, bool isSecure = false) {
			// Example: url "a.php" with query {x=1} becomes the base server plus AddQuery("a.php",
			// query), and the session parameters are then added to that whole string. An empty url
			// leaves only the base server plus the session parameters.
			string uri = GetBaseServer(isSecure);
			if (!string.IsNullOrEmpty(url)) {
				uri += AddParam(url, query);
			}
			
			// GET:セッションID付与
			var check = new Dictionary<string,string>();
			
			if (!string.IsNullOrEmpty(SessionID)) {
				check.Add("PHPSESSID", SessionID);
			}
			
			if (!string.IsNullOrEmpty(UserID)) {
				check.Add("opensocial_viewer_id", UserID);
			}
			
			// The session and user parameters go onto the full URI, after the caller's query.
			uri = AddParam(uri, check);

			return uri;
		}



		/// <summary>
		/// HTTPリクエスト
		/// </summary>
		/// <param name="mode"></param>
		/// <param name="url"></param>
		public static void RequestHttp(string mode, string url, Dictionary<string, string> query = null, int timeOut = 60) {
			// A mode that already holds a handle returns without starting anything, so
			// ResetRequest must run before the mode can be reused.
			if (managerAdapter.ContainsKey(mode)) return;
			
			// Only the caller's query is appended here; no base server and no session parameters
			// are added, so url must already be complete. Null is passed where RequestPostHttp
			// passes its form data.
			int num = NetworkManagerSecured.Instance.Request(AddParam(url, query), false, null, timeOut);
			// The stored handle is what every status, result and release call looks up by mode.
			managerAdapter.Add(mode, num);
		}

		/// <summary>
		/// HTTPリクエスト
		/// POSTパターン
		/// </summary>
		/// <param name="mode"></param>
		/// <param name="postData"></param>
		public static void RequestPostHttp(string mode, string url, Dictionary<string, string> postData, int timeOut = 60) {
			if (managerAdapter.ContainsKey(mode)) return;

			// The URL is sent as given; postData is forwarded unchanged.
			int num = NetworkManagerSecured.Instance.Request(url, false, postData, timeOut);
			managerAdapter.Add(mode, num);
		}

		/// <summary>
		/// パラメータをURLに追加
		/// </summary>
		/// <param name="url"></param>
		/// <param name="param"></param>
		/// <returns></returns>
		public static string AddParam(string url, Dictionary<string, string> param) {
			return NetworkUtility.AddQuery(url, param);
		}

		/// <summary>
		/// 1件のキャンセル
		/// </summary>
		/// <param name="mode"></param>
		public static void ResetRequest(string mode) {
			
			if (managerAdapter.ContainsKey(mode)) {
				// Releasing before removing keeps a handle from staying in the secured manager
				// with no key left to reach it.
				NetworkManagerSecured.Instance.Release(managerAdapter[mode]);
				managerAdapter.Remove(mode);
			}
		}

		/// <summary>
		/// 全件のキャンセル
		/// </summary>
		public static void ResetAllRequest() {
			// Each handle is released inside the loop, but the keys are cleared only after it,
			// because changing the dictionary while it is being enumerated would throw.
			foreach(var item in managerAdapter.Keys) {
				NetworkManagerSecured.Instance.Release(managerAdapter[item]);
			}

			managerAdapter.Clear();
		}
		
		/// <summary>
		/// 成否状態の取得
		/// </summary>
		/// <param name="mode"></param>
		/// <returns></returns>
		public static WWW GetWwwData(string mode) {
			if (managerAdapter.ContainsKey(mode))
			{
				return NetworkManagerSecured.Instance.GetWww(managerAdapter[mode]);
			}
			
			// An unknown mode gives null, not an error.
			return null;
		}

		public static object GetWwwJsonObject(string mode) {
			WWW www = GetWwwData(mode);
			string json = ((object)www != null) ? www.text : null;
			// Missing or empty response text gives null instead of a parse attempt.
			if (string.IsNullOrEmpty(json)) return null;

			// MiniJSON returns a Dictionary<string, object>, a List<object> or a primitive value,
			// depending on the top-level JSON value.
			return Json.Deserialize(json);
		}
		
		/// <summary>
		/// 待機状態の取得
		/// </summary>
		/// <returns></returns>
		public static Status CheckWwwAccessMode(string mode) {
			if (managerAdapter.ContainsKey(mode))
			{
				var status = NetworkManagerSecured.Instance.GetStatus(managerAdapter[mode]);
				// Busy maps to Access, Success to Finished, Error to Error and TimeOut to TimeOut.
				// Any other status falls through to NoAccess.
				switch (status) {
				case NetworkManagerSecured.StatusType.Busy:
					return Status.Access;
				case NetworkManagerSecured.StatusType.Success:
					return Status.Finished;
				case NetworkManagerSecured.StatusType.Error:
					return Status.Error;
				case NetworkManagerSecured.StatusType.TimeOut:
					return Status.TimeOut;
				}
			}

			return Status.NoAccess;
		}
		
		/// <summary>
		/// 該当通信が終了しているかどうか
		/// </summary>
		/// <returns></returns>
		public static bool IsWwwFinished(string mode) {
			if (managerAdapter.ContainsKey(mode))
			{
				var status = NetworkManagerSecured.Instance.GetStatus(managerAdapter[mode]);
				// Only Success gives true, so Error and TimeOut also give false here. Use
				// CheckWwwAccessMode to tell failure apart from waiting.
				return (status == NetworkManagerSecured.StatusType.Success);
			}

			return false;
		}
		
		/// <summary>
		/// 通信経過状況を取得する
		/// </summary>
		/// <returns></returns>
		public static int GetProgress(string mode) {
			
			if (managerAdapter.ContainsKey(mode))
			{
				var www = NetworkManagerSecured.Instance.GetWww(managerAdapter[mode]);
				// Progress from 0 to 1 becomes a percentage rounded up; for example 0.421 gives
				// 42.1 and then 43. A null WWW gives 0.
				return ((object)www != null) ? Mathf.CeilToInt(www.progress * 100.0f) : 0;
			}

			// -1 tells an unknown mode apart from a request sitting at 0 percent.
			return -1;
		}
	}
}
