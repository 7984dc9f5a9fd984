/*
 * Static HTTP helper for a Unity client that builds server addresses and runs several WWW requests
 * at once, each tracked under a string "mode" key. The host and environment directory are derived
 * from the debug-build flag and an environment code unless they are assigned directly, and GetUri
 * adds query and session parameters to them. A request stores its WWW object, start time, timeout
 * and status in four dictionaries keyed by mode; callers poll CheckWwwAccessMode or IsWwwFinished
 * and then read the body as text, JSON or CSV. Initialize should run first so that the User-Agent
 * header and the real debug flag are in place.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Xml;
using System.Linq;




namespace JALVABEX.Core
{
    /// <summary>
    /// ネットワークマネージャー
    /// </summary>
    public static class NetworkManager
    {
        /// <summary>
        /// 開発用サーバ指定
        /// "s": ステージング
        /// "c": チェッカー
        /// "d" or その他: 指定のデバッグ用サーバ
        /// </summary>
        public const string DEV_SERVER_ENV = "d";


		#region static valiable
        /// <summary>
        /// A null value means the matching property derives its answer from DEV_SERVER_ENV on every
        /// read; assigning the property overrides that.
        /// </summary>
        private static string envDir;
        private static string sfqdn;
        private static string fqdn;

        /// <summary>
        /// Stays true until Initialize copies Debug.isDebugBuild, so any server lookup made before
        /// Initialize takes the debug branches.
        /// </summary>
        private static bool isDebugBuild = true;

		/// <summary>
		/// 通信開始時間保存用
		/// </summary>
		private static Dictionary<string,float> connectTimes = new Dictionary<string, float>();
		/// <summary>
		/// タイムアウト時間保存用
		/// </summary>
		private static Dictionary<string,int> customTimeOuts = new Dictionary<string, int>();
		/// <summary>
		/// 通信状態保存用
		/// </summary>
		private static Dictionary<string,NetworkConst.Status> accessModes = new Dictionary<string, NetworkConst.Status>();
		/// <summary>
		/// WWWオブジェクト保存用
		/// </summary>
		private static Dictionary<string,WWW> wwwObjects = new Dictionary<string, WWW>();
		
		/// <summary>
		/// UserAgent用のHeaderオブジェクト
		/// </summary>
		private static Hashtable headers = new Hashtable();

        /// <summary>
        /// Both dictionaries are keyed by "Launcher" plus a caller key; SendGameCue holds the URL
        /// and SendGameData the optional post form, and RequestSendingGameData pairs them.
        /// </summary>
        public static Dictionary<string, object> SendGameData = new Dictionary<string, object>();
        public static Dictionary<string, string> SendGameCue = new Dictionary<string, string>();
        #endregion

        #region Properties
        public static string SessionID { get; set; }
        public static string UserID { get; set; }
        public static string FQDN
        {
            get
            {
                // Nothing is cached, so the derived value is recomputed on each read until a
                // setter stores one.
                return fqdn == null ? GetFQDN(DEV_SERVER_ENV) : fqdn;
            }

            set
            {
                fqdn = value;
            }
        }

        public static string EnvDir
        {
            get
            {
                return envDir == null ? GetEnvDir(DEV_SERVER_ENV) : envDir;
            }

            set
            {
                envDir = value;
            }
        }

        public static string SFQDN
        {
            get
            {
                return sfqdn == null ? GetSFQDN(DEV_SERVER_ENV) : sfqdn;
            }

            set
            {
                sfqdn = value;
            }
        }
        #endregion

        #region initialize
        /// <summary>
        /// 初期化
        /// </summary>
        public static void Initialize()
		{
			// User-Agentをセット
			headers.Add("User-Agent",string.Format("SWFC-U/n/{0}/[{1}]/[{2}]",SystemData.GetVersionName(),SystemInfo.operatingSystem, SystemInfo.deviceModel));

            // Hashtable.Add rejects duplicate keys, so calling Initialize a second time throws on
            // the header line above before this flag is refreshed.
            isDebugBuild = Debug.isDebugBuild;
        }
        /// <summary>
        /// In a debug build the environment is matched by prefix, so "d_user1" takes the "d"
        /// branch; a release build ignores the argument and uses the production host.
        /// </summary>
        public static string GetFQDN(string devServerEnv)
        {
            if (isDebugBuild)
            {
                //ステージング環境
                if (devServerEnv.StartsWith("s"))    
                {
                    return "http://stg.game-server.example/";
                }
                //チェッカー環境
                else if (devServerEnv.StartsWith("c"))  
                {
                    return "http://chk.game-server.example/";
                }
                else if (devServerEnv.StartsWith("d"))  //開発環境
                {
					return "http://dev.game-server.example/";
                }
                else
                {
                    return "http://dev.game-server.example/";
                }
            }

            return "http://www.game-server.example/";
        }
        public static string GetSFQDN(string devServerEnv)
        {
            if (isDebugBuild)
            {
                //ステージング環境
                if (devServerEnv.StartsWith("s"))    
                {
                    return "https://stg.secure-game-server.example/";
                }
                //チェッカー環境
                else if (devServerEnv.StartsWith("c"))
                {
                    return "https://chk.secure-game-server.example/";
                }
                else if (devServerEnv.StartsWith("d"))  //開発環境
                {
					return "http://dev.game-server.example/";
                }
                else
                {
                    return "http://dev.game-server.example/";
                }
            }

            return "https://secure-game-server.example/";
        }
        /// <summary>
        /// Unlike GetFQDN, this compares exact strings, so "d_user1" gets its own directory while
        /// the host is still picked by its "d" prefix; unknown codes and release builds share one
        /// directory.
        /// </summary>
        public static string GetEnvDir(string devServerEnv)
        {
            if (isDebugBuild)
            {
                if (devServerEnv == "s")        //ステージング環境
                {
                    return "amw/naboo/";
                }
                else if (devServerEnv == "c")   //チェッカー環境
                {
                    return "amw/naboo/";
                }
                else if (devServerEnv == "d")   //開発環境
                {
                    return "amw/endor/";
                }
                else if (devServerEnv == "d_user1")
                {
                    return "amw_user/user1/";
                }
                else if (devServerEnv == "d_user2")
                {
                    return "amw_user/user1/";
                }
                else if (devServerEnv == "d_user3")
                {
                    return "amw_user/user3/";
                }
                else
                {
                    return "amw/naboo/";
                }
            }

            return "amw/naboo/";
        }
        #endregion

        #region functions
        /// <summary>
        /// サーバーURL取得
        /// </summary>
        public static string GetBaseServer(bool isSecure = false)
		{
			// With DEV_SERVER_ENV "d" in a debug build, the result is the development host
			// followed by "amw/endor/".
			string baseUri = (isSecure) ? SFQDN : FQDN;

            baseUri += EnvDir;
			
			return baseUri;
		}
		
		/// <summary>
		/// 通信するURL取得
		/// </summary>
		public static string GetUri(string url, Dictionary<string,string> query = null, bool isSecure = false)
		{
			string uri = GetBaseServer(isSecure);
			if ( !string.IsNullOrEmpty(url) )
            {
				// The caller's query is encoded here, before the session parameters. The second
				// AddParam call therefore sees a '?' and joins with '&'. For url "a.php" and query
				// {x:"1"}, the result is base + "a.php?x=1&PHPSESSID=...". When url is empty, the
				// query is dropped.
				uri = uri + AddParam(url,query);
			}

			Dictionary<string,string> param = new Dictionary<string, string>();
			if ( !string.IsNullOrEmpty(SessionID)){
				param.Add("PHPSESSID",SessionID);
			}
			if ( !string.IsNullOrEmpty(UserID)){
				param.Add("opensocial_viewer_id",UserID);
			}
			// When neither SessionID nor UserID is set, param is empty and AddParam returns uri
			// unchanged.
			uri = AddParam(uri,param);
			return uri;
		}

		public static string GetApiUrl(string key)
		{
			string url = string.Empty;
			// On a miss, TryGetValue sets url to null, so an unknown key returns null rather than
			// an empty string.
			if ( !NetworkConst.ApiUrls.TryGetValue(key,out url) ){
				Debug.LogWarning("リンク" + key + "は存在しません.");
			}
			return url;
		}

		public static string GetContentUrl(string key)
		{
			string url = string.Empty;
			if ( !NetworkConst.ContentsUrls.TryGetValue(key,out url) ){
				Debug.LogWarning("リンク" + key + "は存在しません.");
			}
			return url;
		}
		
		/// <summary>
		/// WWWオブジェクト件数を取得.
		/// </summary>
		public static int GetWwwObjectNum()
		{
			return wwwObjects.Count;
		}
		
		/// <summary>
		/// Httpリクエスト.
		/// </summary>
		public static void RequestHttp( string mode, string url, Dictionary<string,string> query = null, int timeOut = 60 )
		{
			// Only one request per mode may be in flight. A mode in Finished, Error or TimeOut can
			// be reused, and an empty URL is ignored without any log.
			if ( (accessModes.ContainsKey(mode) && accessModes[mode] == NetworkConst.Status.Access) ||
				string.IsNullOrEmpty(url)
				){
				return;
			}

			wwwObjects[mode] = null;

			url = AddParam(url,query);
			// A null body makes this a GET carrying the shared User-Agent headers.
			wwwObjects[mode] = new WWW(url, null, headers);

			accessModes[mode] = NetworkConst.Status.Access;
			// realtimeSinceStartup ignores Time.timeScale, so the timeout check in
			// CheckWwwAccessMode measures wall-clock seconds from this moment.
			connectTimes[mode] = Time.realtimeSinceStartup;
			SetTimeOut(mode,timeOut);
		}
		
		/// <summary>
		/// Httpリクエスト(ポスト).
		/// </summary>
		public static void RequestPostHttp(string mode, string url, Dictionary<string,string> postData, int timeOut = 60)
		{
			string b = string.Empty;
			int num = 0;

			// Builds an x-www-form-urlencoded body; null or empty values become "key=". For
			// example, {a:"x y", b:""} gives "a=x%20y&b=".
			foreach (KeyValuePair<string, string> pair in postData)
			{
				b = b + ((num == 0) ? string.Empty : "&") + System.Uri.EscapeDataString(pair.Key) + "=" + ((!string.IsNullOrEmpty(pair.Value))?System.Uri.EscapeDataString(pair.Value):string.Empty);
				num++;
			}

			RequestPostHttp(mode, url, b, timeOut);
		}
		
		/// <summary>
		/// Httpリクエスト(ポスト).
		/// </summary>
		public static void RequestPostHttp( string mode, string url, string postData, int timeOut = 60)
		{
			if ( (accessModes.ContainsKey(mode) && accessModes[mode] == NetworkConst.Status.Access) ||
				string.IsNullOrEmpty(url)
				){
				return;
			}
			
			// The body is sent as UTF-8 bytes, and a non-null body makes WWW issue a POST.
			wwwObjects[mode] = new WWW(url,(postData != null)?Encoding.UTF8.GetBytes(postData):null,headers);
			accessModes[mode] = NetworkConst.Status.Access;
			connectTimes[mode] = Time.realtimeSinceStartup;
			SetTimeOut(mode,timeOut);
		}
		
		/// <summary>
		/// url-encodedパラメータ追加.
		/// </summary>
		public static string AddParam( string url, Dictionary<string,string> param)
		{
			// A null url or an empty or null param dictionary returns url unchanged.
			if( url != null && param != null && param.Count > 0 ) {
				string pram = string.Empty;
				int count = 0;
				foreach( var pair in param ) {
					// The post-increment test leaves out the separator before the first pair only.
					pram = pram + ((count++ > 0 ) ? "&":string.Empty) + System.Uri.EscapeDataString(pair.Key) + "=" + ((!string.IsNullOrEmpty(pair.Value))?System.Uri.EscapeDataString(pair.Value):string.Empty);
				}
				// Contains('?') here is the LINQ character search on the string; an existing query
				// string is extended with '&' instead of a second '?'.
				return( url + (url.Contains('?') ? "&":"?" ) + pram );
			}
			return( url );
		}
		
		/// <summary>
		/// 通信状態リセット.
		/// </summary>
		public static void ResetRequest(string mode)
		{
			if ( wwwObjects.ContainsKey(mode) ){
				wwwObjects[mode].Dispose();
			}
			// Dictionary.Remove on a missing key is a no-op, so resetting an unknown mode does
			// nothing.
			wwwObjects.Remove(mode);
			accessModes.Remove(mode);
			connectTimes.Remove(mode);
			customTimeOuts.Remove(mode);
		}
		
		/// <summary>
		/// 全通信状態リセット.
		/// </summary>
		public static void ResetAllRequest()
		{
			// Every stored WWW is disposed before the four dictionaries are cleared together,
			// keeping them in step.
			foreach ( WWW www in wwwObjects.Values ){
				www.Dispose();
			}
			wwwObjects.Clear();
			accessModes.Clear();
			connectTimes.Clear();
			customTimeOuts.Clear();
		}
		
		/// <summary>
		/// タイムアウト時間を設定.
		/// </summary>
		public static void SetTimeOut(string mode,int timeOut)
		{
			customTimeOuts[mode] = timeOut;
		}

		/// <summary>
		/// タイムアウト時間を取得.
		/// </summary>
		public static int GetTimeOut(string mode)
		{
			int timeOut;
			if ( !customTimeOuts.TryGetValue(mode,out timeOut) ){
				// Falls back to 60 seconds, the same as the default timeOut of the request
				// methods.
				timeOut = 60;
			}
			return timeOut;
		}
		
		/// <summary>
		/// 通信状態をリセット(再通信用).
		/// 結果取得できるのは１度.
		/// </summary>
		public static void ResetAccessMode(string mode)
		{
			// Only the status changes; the WWW object stays, so its result can still be read
			// through GetWwwData while the mode is free for a new request.
			if ( accessModes.ContainsKey(mode) ){
				accessModes[mode] = NetworkConst.Status.NoAccess;
			}
		}
		
		/// <summary>
		/// WWWの状態を取得.
		/// </summary>
		public static NetworkConst.Status GetWwwAccess( string mode )
		{
			// Unlike CheckWwwAccessMode, an unknown mode is reported as NoAccess without adding an
			// entry.
			return( accessModes.ContainsKey(mode) ? accessModes[mode] : NetworkConst.Status.NoAccess );
		}
		
		/// <summary>
		/// WWWオブジェクトを取得
		/// </summary>
		public static WWW GetWwwData( string mode )
		{
			return( wwwObjects.ContainsKey(mode) ? wwwObjects[mode] : null );
		}
		
		/// <summary>
		/// WWWオブジェクトをCsvArrayListへ変換した結果を取得
		/// </summary>
		public static ArrayList GetWwwCsvToArrayList( string mode )
		{
		    WWW data = GetWwwData(mode);
			// Returns null when the mode has no stored WWW; otherwise parses the response text
			// with CsvToArrayList.
			return( data == null ? null : CsvToArrayList(data.text) );
		}
		
		/// <summary>
		/// WWWオブジェクトをJsonへ変換した結果を取得
		/// </summary>
		public static object GetWwwJsonObject( string mode )
		{
			string json = GetWwwData(mode).text;
			// An empty body returns null; otherwise MiniJSON's result is returned as an untyped
			// object.
			if ( string.IsNullOrEmpty(json) ){
				return(null);
			}
			return(MiniJSON.Json.Deserialize(json));
		}
		
		/// <summary>
		/// WWWのHttp通信の結果を判定
		/// </summary>
		public static NetworkConst.Status CheckWwwAccessMode( string mode )
		{
			// Status transitions: an unknown mode is registered as NoAccess. Access with a
			// finished WWW becomes Finished when error is null, and Error otherwise. Access with
			// an unfinished WWW becomes TimeOut once the limit passes. Any other state is returned
			// unchanged, so the end states persist until a reset or a new request.
			if ( !accessModes.ContainsKey(mode) ){
				accessModes[mode] = NetworkConst.Status.NoAccess;
			} else if (	wwwObjects.ContainsKey(mode) && wwwObjects[mode] != null &&
						wwwObjects[mode].isDone && accessModes[mode] == NetworkConst.Status.Access
						){
				if ( wwwObjects[mode].error == null ){
					accessModes[mode] = NetworkConst.Status.Finished;
				} else {
					accessModes[mode] = NetworkConst.Status.Error;
				}
			} else if (	wwwObjects.ContainsKey(mode) && wwwObjects[mode] != null &&
						!wwwObjects[mode].isDone && accessModes[mode] == NetworkConst.Status.Access
						) {
				if ( !connectTimes.ContainsKey(mode) ){
					// Restores a start time if it is missing, so the timeout is counted from this
					// poll.
					connectTimes[mode] = Time.realtimeSinceStartup;
				}
				// With a start of 10.0 s and a timeout of 60, the mode turns to TimeOut once
				// realtime passes 70.0; the WWW itself is not stopped.
				if ( connectTimes[mode] + GetTimeOut(mode) < Time.realtimeSinceStartup  ){
					accessModes[mode] = NetworkConst.Status.TimeOut;
				}
			}
			
			return accessModes[mode];
		}
		
		/// <summary>
		/// WWWのHttp通信が終了したか判定
		/// 失敗かタイムアウト時も終了。
		/// </summary>
		public static bool IsWwwFinished( string mode )
		{
			CheckWwwAccessMode(mode);
			// Only Finished yields true; Error and TimeOut return false just like a request still
			// running, so callers must read the status to tell them apart.
			return (accessModes[mode] == NetworkConst.Status.Finished ? true : false);
		}
		
		/// <summary>
		/// Httpリクエストの進捗率を取得(0-100)
		/// </summary>
		public static int GetProgress( string mode )
		{
			if ( wwwObjects.ContainsKey(mode) && wwwObjects[mode] != null &&
				accessModes.ContainsKey(mode) && accessModes[mode] == NetworkConst.Status.Access){
				return Mathf.CeilToInt(wwwObjects[mode].progress * 100.0f);
			} else if ( accessModes.ContainsKey(mode) && accessModes[mode] == NetworkConst.Status.Finished ){
				return 100;
			}
			return -1;
		}
		
		/// <summary>
		/// ソースからノードリストを抽出する
		/// </summary>
		public static XmlNodeList GetXmlNodeList( string xml, string selectNode )
		{
			XmlDocument xmlDoc = new XmlDocument();
			// LoadXml throws XmlException on malformed input, and selectNode is evaluated as an
			// XPath expression.
			xmlDoc.LoadXml(xml);

			return xmlDoc.SelectNodes(selectNode);
		}
		
		/// <summary>
		/// 開発用：ツリー構造表示
		/// </summary>
		public static void DisplayTree(XmlNode node)
		{
			if(node != null){
				Format(node);
			}
			// Depth-first walk in which each node is passed to Format before its children, then
			// its siblings in order.
			if (node.HasChildNodes) {
				node = node.FirstChild;
				while (node != null) {
					DisplayTree(node);
					node = node.NextSibling;
				}
			}
		}
		
		
		/// <summary>
		/// CsvをArrayListへ変換
		/// </summary>
		public static ArrayList CsvToArrayList( string csvText )
		{
			// Leading and trailing CR/LF are trimmed so a final newline does not add an empty row;
			// rows are split on '\n' only.
			csvText = csvText.Trim('\r', '\n');
			ArrayList table = new ArrayList();
			ArrayList row = new ArrayList();
			int len = csvText.Length;
			int csvIdx = 0;					// 解析中のインデックス
			int nestIdx = 0;
			string itm = string.Empty;	// 解析している値の文字列
			
			// 一行終えても解析するようにループで対応
			while ( true ) {
				// 値が始まるまで無駄な文字を飛ばす
				while(csvIdx < len && (csvText[csvIdx] == ' ' || csvText[csvIdx] == '\t') ){
					csvIdx++;	// 左側の空白文字を飛ばす
				}
				// A quoted field runs to the next quote that is not doubled; a doubled "" inside
				// it is an escaped quote and is stepped over.
				if (csvIdx < len && csvText[csvIdx] == '"') {	// 値が " で始まっていたら
					nestIdx = csvIdx;
					while (true) {					// 値が終わる " を探す
						nestIdx = csvText.IndexOf('"', nestIdx + 1);
						// An opening quote with no closing quote makes the whole parse throw.
						if (nestIdx < 0) {
							// " が見つからなかったら例外
							throw new System.ApplicationException("\"が不正");
						}
						// For the text "a""b",c the search finds the quote at 2, sees another
						// quote at 3, continues from 4, finds 5 followed by ',', and stops. The
						// field is then a"b.
						if (nestIdx + 1 == len || csvText[nestIdx + 1] != '"') {
							break;
						}
						nestIdx++;
					}
					// "CSV中の"" を " に置き換える
					itm = csvText.Substring(csvIdx, nestIdx - csvIdx + 1);
					itm = itm.Substring(1, itm.Length - 2).Replace("\"\"", "\"");
					nestIdx++;
					// Any characters between the closing quote and the next comma or newline are
					// discarded.
					while (nestIdx < len && csvText[nestIdx] != ',' && csvText[nestIdx] != '\n') {	// " の右に残っている余計な文字を飛ばす
						nestIdx++;
					}
				}
				else {
					nestIdx = csvIdx;
					// An unquoted field runs to the next comma or newline, and TrimEnd then
					// removes trailing spaces and any '\r' from CRLF text.
					while (nestIdx < len && csvText[nestIdx] != ',' && csvText[nestIdx] != '\n') {
						nestIdx++;
					}
					itm = csvText.Substring(csvIdx, nestIdx - csvIdx);
					itm = itm.TrimEnd();	// " でない場合は末尾の空白文字を取り除く
				}
				row.Add(itm);
				// A newline or the end of text closes the row. Empty input still produces one row
				// holding one empty string.
				if (nestIdx >= len || csvText[nestIdx] == '\n') {					// カンマでなければCSVの行の終わり
					row.TrimToSize();
					table.Add(row);
					// The finished row's size is used as the capacity of the next row.
					row = new ArrayList(row.Count);
					if (nestIdx >= len) {
						break;	// テキストの終端
					}
				}
				// Steps past the comma or newline that ended the field.
				csvIdx = nestIdx + 1;
			}
			
			table.TrimToSize();
			
			return table;
		}
		
		public static void SetSendingGameData( string key, Dictionary<string, string> postForm )
        {
            // Remove followed by Add replaces an earlier form under the same key instead of
            // throwing on the duplicate.
            SendGameData.Remove("Launcher" + key);
            SendGameData.Add("Launcher" + key, postForm);
        }

        public static Dictionary<string, string> GetSendingGameData( string key )
        {
            object buf;
            // The key is used as given, without the "Launcher" prefix; RequestSendingGameData
            // passes the already prefixed keys from SendGameCue.
            if( SendGameData.TryGetValue( key, out buf ) )
            {
                return (Dictionary<string, string>)buf;
            }
            return null;
        }

        public static void SetSendingGameCue( string key, string url )
        {
            // The indexer overwrites, so only the last URL per key is kept.
            SendGameCue["Launcher" + key] = url;
        }

        //****************************************************************
        // 蓄積されたデータをHTTPで送信して、
        // 送信したモード名の一覧を返す
        //****************************************************************
        public static List<string> RequestSendingGameData()
        {
            List<string> wwwMode = new List<string>();

            // Each cue entry becomes a request whose mode is its prefixed key. It is sent as a
            // POST when a form is stored and as a GET otherwise. A mode already in Access is
            // skipped by the request methods but still listed. The queues remain until
            // DeleteGameCueData.
            foreach (KeyValuePair<string, string> c in SendGameCue)
            {
                wwwMode.Add(c.Key);
                Dictionary<string, string> dic = GetSendingGameData(c.Key);
                if( dic == null )
                {
                    RequestHttp(c.Key, c.Value);
                }
                else
                {
                    RequestPostHttp(c.Key, c.Value, dic);
                }
            }
            return wwwMode;
        }

        //ゲームキュー内データ削除
        public static void DeleteGameCueData()
        {
            SendGameData.Clear();
            SendGameCue.Clear();
        }

		public static void DebugOutWwwObjectsKey()
		{
		}
		
		#region private function
		/// <summary>
		/// 暗号化
		/// </summary>
		public static string CryptEnc(string Data)
		{
			// Uses the built-in default key.
			return CryptEnc(Data, "ENCRYPTION_KEY_PLACEHOLDER");
		}
		public static string CryptEnc(string Data, string hash)
		{
			//hashが長すぎたら16文字に調整、短すぎたら空文字を返す
			if (hash.Length > 16)
			{
				// Keys longer than 16 characters are cut to 16, and keys under 8 characters return
				// an empty string.
				hash = hash.Substring(0, 16);
			}
			else if (hash.Length < 8)
			{
				return string.Empty;
			}

			try
			{
				// The ASCII bytes of hash become the AES key directly, with a fixed 16-byte IV,
				// CBC mode and PKCS7 padding. RijndaelManaged accepts only 16, 24 or 32-byte keys,
				// so after the cut only a 16-character hash is usable. Lengths 8 to 15 throw here
				// and end in the catch as an empty string.
				byte[] keyhash = System.Text.Encoding.ASCII.GetBytes(hash);
				byte[] initvect = System.Text.Encoding.ASCII.GetBytes("IV_PLACEHOLDER16");
				byte[] buffer = System.Text.Encoding.UTF8.GetBytes(Data);
				byte[] Result = new byte[0];

				System.Security.Cryptography.RijndaelManaged aes = new System.Security.Cryptography.RijndaelManaged();
				aes.Mode = System.Security.Cryptography.CipherMode.CBC;
				aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

				System.Security.Cryptography.ICryptoTransform encryptor = aes.CreateEncryptor(keyhash, initvect);
				// PKCS7 pads to whole 16-byte blocks, so 5 UTF-8 bytes encrypt to 16 bytes, which
				// is 24 Base64 characters.
				Result = encryptor.TransformFinalBlock(buffer, 0, buffer.Length);
				aes.Clear();

				return System.Convert.ToBase64String(Result, 0, Result.Length);
			}
			catch (System.Exception e)
			{
				Debug.Log(e.ToString());
				Debug.Log(e.Message);
				Debug.Log(e.StackTrace);
				return string.Empty;
			}
		}
		
		
		/// <summary>
		/// 復号化
		/// </summary>
		public static string CryptDec(string Data)
		{
			return CryptDec(Data, "ENCRYPTION_KEY_PLACEHOLDER");
		}
		public static string CryptDec(string Data, string hash)
		{
			//hashが長すぎたら16文字に調整、短すぎたら空文字を返す
			if (hash.Length > 16)
			{
				hash = hash.Substring(0, 16);
			}
			else if (hash.Length < 8)
			{
				return string.Empty;
			}

			try
			{
				byte[] keyhash = System.Text.Encoding.ASCII.GetBytes(hash);
				byte[] initvect = System.Text.Encoding.ASCII.GetBytes("IV_PLACEHOLDER16");
				// Invalid Base64, a wrong key or bad padding all throw and come back as an empty
				// string, which is indistinguishable from an encrypted empty string.
				byte[] buffer = System.Convert.FromBase64String(Data);
				byte[] Result = new byte[0];

				System.Security.Cryptography.RijndaelManaged aes = new System.Security.Cryptography.RijndaelManaged();
				aes.Mode = System.Security.Cryptography.CipherMode.CBC;
				aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

				System.Security.Cryptography.ICryptoTransform encryptor = aes.CreateDecryptor(keyhash, initvect);
				Result = encryptor.TransformFinalBlock(buffer, 0, buffer.Length);

				return System.Text.Encoding.UTF8.GetString(Result);
			}
			catch (System.Exception)
			{
				return string.Empty;
			}
		}
		
		/// <summary>
		/// ツリー構成表示(開発用)
		/// </summary>
		private static void Format(XmlNode node)
		{
			// Nodes without children are skipped, so only elements that have children get their
			// attributes logged.
			if(node.HasChildNodes == false){return;}
			if(node.NodeType == XmlNodeType.Element ){
				XmlAttributeCollection list = node.Attributes;
				foreach (XmlNode nd in list){
					Debug.Log(" " + nd.Name + "<" + nd.Value + "> ");
				}
			}
		}
		#endregion
		#endregion
		
	}
}
