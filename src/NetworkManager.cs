/*
 * Wraps Unity WWW requests in a static registry keyed by a caller-chosen mode string. Four
 * dictionaries hold each request's WWW object, status, start time and timeout, and the request,
 * reset and check methods keep them in step. A caller starts a GET or POST, then polls
 * CheckWwwAccessMode or IsWwwFinished until the status leaves Access. It then reads the result as
 * text, CSV rows or JSON and can clear the mode with ResetRequest. URLs are built from a host
 * picked by build type, a fixed path and session query parameters. It also queues launcher
 * requests, parses CSV and XML, and Rijndael-encrypts strings to Base64.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;
using UnityEngine;


public static class NetworkManager
{
	/// <summary>
    /// サーバー遷移環境
    /// </summary>
    public const string DEV_SERVER_ENV = "c";
	
	/// <summary>
    /// ドメインを管理する変数
    /// </summary>
    private static string fqdn = null;
    /// <summary>
    /// Overrides for FQDN and SFQDN: while null, the getters pick a built-in host, and any value
    /// set through the setters is returned as is.
    /// </summary>
    private static string sfqdn = null;
	
	/// <summary>
    /// ネットワークのパラメータデータ
    /// </summary>
	public static Dictionary<string, object> SendGameData = new Dictionary<string, object>();
	/// <summary>
	/// Queue of launcher requests: keys are "Launcher" plus the caller's key and serve both as the
	/// request mode and as the lookup for a matching post body in SendGameData; values are the
	/// URLs.
	/// </summary>
	public static Dictionary<string, string> SendGameCue = new Dictionary<string, string>();
	
	/// <summary>
    /// 接続時間を管理する変数
    /// </summary>
    private static Dictionary<string, float> connectTimes = new Dictionary<string, float>();

    /// <summary>
    /// 独自タイムアウト時間
    /// </summary>
    private static Dictionary<string, int> customTimeOuts = new Dictionary<string, int>();
	
	/// <summary>
    /// アクセス状況を管理する変数
    /// </summary>
    private static Dictionary<string, NetworkConst.Status> accessModes = new Dictionary<string, NetworkConst.Status>();
	
	 /// <summary>
    /// ダウンロードデータを管理する変数
    /// </summary>
    private static Dictionary<string, WWW> wwwObjects = new Dictionary<string, WWW>();
	
	/// <summary>
    /// ヘッダー情報
    /// </summary>
    private static Hashtable headers = new Hashtable();
	
	/// <summary>
    /// 送受信クラスの初期化
    /// </summary>
    public static void Initialize()
    {
        // Hashtable.Add throws ArgumentException on a second call, so Initialize must run once;
        // requests made before it carry no extra headers.
        headers.Add("User-Agent", "SWFC-U/n/" + SystemInfo.operatingSystem + "/" + SystemInfo.deviceModel);
    }
	
	/// <summary>
    /// サーバーアドレス
    /// </summary>
    public static string FQDN
    {
        get
        {
            // A set override wins. Otherwise release builds always get the production host, and
            // debug builds choose by the first letter of DEV_SERVER_ENV, with unknown letters
            // falling back to the same host as "d".
            if (fqdn == null)
            {
                if (Debug.isDebugBuild == true)
                {
                    if (DEV_SERVER_ENV.StartsWith("s"))
                    {
                        return "http://stg.game-server.example/";
                    }
                    else if (DEV_SERVER_ENV.StartsWith("c"))
                    {
                        return "http://chk.game-server.example/";
                    }
                    else if (DEV_SERVER_ENV.StartsWith("d"))
                    {
                        return "http://dev.game-server.example/";
                    }
                    else
                    {
                        return "http://dev.game-server.example/";
                    }
                }
                else
                {
                    return "http://www.game-server.example/";
                }
            }
            else
            {
                return fqdn;
            }
        }
        set { fqdn = value; }
    }
	
	/// <summary>
	/// サーバーアドレス
	/// </summary>
	public static string SFQDN
	{
	    get
		{
		    // Same selection as FQDN but for secure hosts; in debug builds the "d" and fallback
		    // branches return the plain http development host rather than an https one.
		    if (sfqdn == null)
			{
			    if (Debug.isDebugBuild == true)
				{
				    if (DEV_SERVER_ENV.StartsWith("s"))
					{
					    return "https://stg.secure.game-server.example/";
					}
					else if (DEV_SERVER_ENV.StartsWith("c"))
					{
					    return "https://chk.secure.game-server.example/";
					}
					else if (DEV_SERVER_ENV.StartsWith("d"))
					{
					    return "http://dev.game-server.example/";
					}
					else
					{
					    return "http://dev.game-server.example/";
					}
				}
				else
				{
				    return "https://www.secure.game-server.example/";
				}
			}
			else
			{
			    return sfqdn;
			}
		}
	    set { sfqdn = value; }
	}
	
    /// <summary>
    /// 基本的なサーバーアドレスを取得する(正規の時と dev時の振り分け付き)
    /// </summary>
    /// <returns>アドレス</returns>
    public static string GetBaseServer(bool isSecure = false)
    {
		// Both build branches below append the same path, so the result depends only on which host
		// property is chosen.
		string url = isSecure ? SFQDN : FQDN;
        if (Debug.isDebugBuild == true)
        {
            return url + "amw/naboo/";
        }
        else
        {
            return url + "amw/naboo/";
        }
    }
	
	/// <summary>
    /// サーバーのアドレスを取得する
    /// </summary>
    /// <param name="url">リクエスト先URL</param>
    /// <param name="query">attach post data</param>
    /// <returns>アドレス</returns>
    public static string GetUri(string url, Dictionary<string, string> query = null, bool isSecure = false)
    {
        string uri = GetBaseServer(isSecure);

        // A non-empty url is appended to the base with its own query, while an empty one leaves
        // the base alone; the session parameters are added either way. Example: url "a.php" with
        // query {x:"1"} gives base + "a.php?x=1&PHPSESSID=<session>&opensocial_viewer_id=<user>".
        if (!string.IsNullOrEmpty(url))
        {
            uri += AddParam(url, query);
        }

        // AddParam escapes each value with Uri.EscapeDataString, which throws
        // ArgumentNullException if either setting value is null.
        Dictionary<string, string> param = new Dictionary<string, string>(){
            {"PHPSESSID", SWFCCommon.setting.PHP_SESSION_ID},
           	{"opensocial_viewer_id", SWFCCommon.setting.PHP_USER_ID}
        };
 
        uri = AddParam(uri, param);
        return uri;
    }

    /// <summary>
    /// APIURLを取得する
    /// </summary>
    /// <param name="key">URLのキー</param>
    public static string GetApiUrl(string key)
    {
        string url = string.Empty;
        // TryGetValue overwrites url with null on a miss, so an unknown key returns null, not the
        // empty string it was initialised to.
        if (!NetworkConst.ApiUrls.TryGetValue(key, out url))
        {
            DebugEx.LogWarning("リンク" + key + "は存在しません.");
        }
        return url;
    }

    /// <summary>
    /// インクルードファイルのURLを取得する
    /// </summary>
    /// <param name="key">URLのキー</param>
    public static string GetContentUrl(string key)
    {
        string url = string.Empty;
        // As in GetApiUrl, a missing key returns null after the warning.
        if (!NetworkConst.ContentsUrls.TryGetValue(key, out url))
        {
            DebugEx.LogWarning("リンク" + key + "は存在しません.");
        }
        return url;
    }
	
	/// <summary>
	/// ダウンロードオブジェクト数取得
	/// </summary>
    /// <returns>オブジェクト数</returns>
    public static int GetWwwObjectNum()
    {
        return wwwObjects.Count;
    }

    /// <summary>
    /// GETでの接続
    /// </summary>
	/// <param name="mode">モード</param>
	/// <param name="url">リクエストURI</param>
    /// <param name="query">attach post data</param>
	/// <param name="timeOut">タイムアウト数</param>
    public static void RequestHttp(string mode, string url, Dictionary<string, string> query = null, int timeOut = 60)
    {
		// A mode whose last request is still in Access is ignored, so one mode never runs two
		// requests at once. Its status must first move on through CheckWwwAccessMode or be cleared
		// with ResetAccessMode or ResetRequest. An empty url is also ignored silently.
		if ((accessModes.ContainsKey(mode) && accessModes[mode].Equals(NetworkConst.Status.Access)) || string.IsNullOrEmpty(url))
		{
			return;
		}

        wwwObjects[mode] = null;

        url = AddParam(url, query);

		// The WWW, Access status, start time and timeout are stored together; CheckWwwAccessMode
		// needs all of them to detect completion or timeout.
		wwwObjects[mode] = new WWW(url, null, headers);
		accessModes[mode] = NetworkConst.Status.Access;
		connectTimes[mode] = Time.realtimeSinceStartup;
		SetTimeOut(mode, timeOut);
    }
	
    /// <summary>
    /// POST接続(Dictionary)
    /// </summary>
	/// <param name="mode">モード</param>
	/// <param name="url">リクエストURI</param>
    /// <param name="postData">attach post data</param>
	/// <param name="timeOut">タイムアウト数</param>
    public static void RequestPostHttp(string mode, string url, Dictionary<string, string> postData, int timeOut = 60)
	{
		string param = string.Empty;
		int i = 0;
		// Builds a form-encoded body, with i only marking the first pair so no leading & is
		// written. Example: {a:"x y", b:null} gives "a=x%20y&b=". A null postData throws in the
		// foreach.
		foreach (KeyValuePair<string, string> p in postData)
		{
	        param = param + ((i == 0) ? string.Empty : "&") + Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty);
	        i++;	
		}
		RequestPostHttp(mode, url, param, timeOut);
	}
	
    /// <summary>
    /// POST接続
    /// </summary>
	/// <param name="mode">モード</param>
	/// <param name="url">リクエストURI</param>
    /// <param name="postData">attach post data</param>
	/// <param name="timeOut">タイムアウト数</param>
    public static void RequestPostHttp(string mode, string url, string postData, int timeOut = 60)
    {
        // Same guards as RequestHttp. The body is sent as UTF-8 bytes, and the URL gets no query
        // parameters here, so callers needing session values pass a URL built by GetUri.
        if ((accessModes.ContainsKey(mode) && accessModes[mode].Equals(NetworkConst.Status.Access)) || string.IsNullOrEmpty(url))
        {
            return;
        }
        wwwObjects[mode] = new WWW(url, (postData != null) ? System.Text.Encoding.UTF8.GetBytes(postData) : null, headers);
        accessModes[mode] = NetworkConst.Status.Access;
        connectTimes[mode] = Time.realtimeSinceStartup;
        SetTimeOut(mode, timeOut);
    }
	
    /// <summary>
    /// GETパラメータをURLに振りやる.
    /// </summary>
    /// <param name="url">リクエストURI</param>
    /// <param name="param">パラメータ</param>
    /// <returns>url?key=val&key2=val2...</returns>
    public static string AddParam(string url, Dictionary<string, string> param)
    {
        // An empty url or a null or empty param returns url unchanged. Otherwise pairs are escaped
        // and joined with &, prefixed by & if url already has a ? and by ? if not; "a.php?x=1"
        // plus {y:"2"} gives "a.php?x=1&y=2". A null value throws, since EscapeDataString rejects
        // null.
        if (!string.IsNullOrEmpty(url) && param != null && param.Count > 0)
        {
            string kvStr = string.Empty;
            int i = 0;
            foreach (var kvp in param)
            {
                kvStr = kvStr + ((i++ > 0) ? "&" : string.Empty) + Uri.EscapeDataString(kvp.Key) + "=" + Uri.EscapeDataString(kvp.Value);
            }
            return url + (url.Contains('?') ? "&" : "?") + kvStr;
        }
        else
        {
            return url;
        }
    }

    /// <summary>
    /// 接続管理情報を削除する
    /// </summary>
	/// <param name="mode">モード</param>
    public static void ResetRequest(string mode)
    {
        // Disposes the WWW, then drops all four per-mode entries so the next request for this mode
        // starts fresh; removing absent keys does nothing.
        if (wwwObjects.ContainsKey(mode))
        {
            wwwObjects[mode].Dispose();
        }

        wwwObjects.Remove(mode);
        accessModes.Remove(mode);
        connectTimes.Remove(mode);
        customTimeOuts.Remove(mode);
    }
	
    /// <summary>
    /// 管理している接続情報を全て削除する
    /// </summary>
    public static void ResetAllRequest()
    {
        // Disposes every stored WWW before clearing, leaving no mode in Access.
        foreach (WWW www in wwwObjects.Values)
        {
            www.Dispose();
        }

        wwwObjects.Clear();
        accessModes.Clear();
        connectTimes.Clear();
        customTimeOuts.Clear();
    }
	
    /// <summary>
    /// タイムアウト時間を変更する
    /// </summary>
	/// <param name="mode">モード</param>
	/// <param name="timeOut">タイムアウト時間</param>
    public static void SetTimeOut(string mode, int timeOut)
    {
        // Seconds, compared against Time.realtimeSinceStartup in CheckWwwAccessMode.
        customTimeOuts[mode] = timeOut;
    }
	
    /// <summary>
	/// タイムアウト時間を取得する
	/// </summary>
	/// <param name="mode">モード</param>
	/// <returns>タイムアウト時間</returns>
	public static int GetTimeOut(string mode)
    {
        int timeOut;
        if (!customTimeOuts.TryGetValue(mode, out timeOut))
        {
            // Modes with no stored value fall back to 60 seconds, the same as the request methods'
            // default.
            timeOut = 60;
        }
        return timeOut;
    }
	
    /// <summary>
    /// アクセス状況を管理しているフラグをリセットする
    /// </summary>
	/// <param name="mode">モード</param>
    public static void ResetAccessMode(string mode)
    {
        // Only an existing entry is changed and the WWW object is kept, so GetWwwData still
        // returns the old result while a new request for the mode is allowed.
        if (accessModes.ContainsKey(mode))
        {
            accessModes[mode] = NetworkConst.Status.NoAccess;
        }
    }

    /// <summary>
    /// アクセス状況を取得する
    /// </summary>
	/// <param name="mode">モード</param>
	/// <returns>アクセス状況</returns>
    public static NetworkConst.Status GetWwwAccess(string mode)
    {
        // Reads the stored status only; unlike CheckWwwAccessMode, it never advances it or adds an
        // entry.
        return (accessModes.ContainsKey(mode)) ? accessModes[mode] : NetworkConst.Status.NoAccess;
    }
	
    /// <summary>
    /// モードからデータを取得する
    /// </summary>
	/// <param name="mode">モード</param>
	/// <returns>データ</returns>
    public static WWW GetWwwData(string mode)
    {
        return (wwwObjects.ContainsKey(mode)) ? wwwObjects[mode] : null;
    }
	
    /// <summary>
    /// モードからCSVデータを取得する
    /// </summary>
	/// <param name="mode">モード</param>
	/// <returns>CSVのデータ</returns>
    public static ArrayList GetWwwCsvToArrayList(string mode)
    {
        WWW www = GetWwwData(mode);

        if(www == null)
        {
            return null;
        }

        // CsvToArrayList throws ApplicationException on an unmatched quote, so a malformed body
        // surfaces here.
        return CsvToArrayList(www.text);
    }
	
    /// <summary>
    /// モードからJSONデータを取得する
    /// </summary>
	/// <param name="mode">モード</param>
	/// <returns>JSONのデータ</returns>
    public static object GetWwwJsonObject(string mode)
    {
		WWW www = GetWwwData(mode);
		if (www == null)
		{
			return null;
		}
		string wwwText = www.text;
		// A missing request and an empty body both return null before MiniJSON is called.
		if (string.IsNullOrEmpty(wwwText))
		{
			return null;
		}

        return MiniJSON.Json.Deserialize(wwwText);
    }
	
    /// <summary>
    /// ダウンロードオブジェクトのアクセス状況を返却
    /// </summary>
    /// <param name="mode">モード</param>
    /// <returns>アクセス状況</returns>
    public static NetworkConst.Status CheckWwwAccessMode(string mode)
    {
        // Polls a mode and advances its status, and only the Access state moves. An unknown mode
        // is added as NoAccess, so the final indexer read cannot throw.
        if (!accessModes.ContainsKey(mode))
        {
            accessModes[mode] = NetworkConst.Status.NoAccess;
        }
        else if (wwwObjects.ContainsKey(mode) && wwwObjects[mode] != null && wwwObjects[mode].isDone && accessModes[mode].Equals(NetworkConst.Status.Access))
        {
            // A finished WWW with a null error becomes Finished, and any error text makes it
            // Error; once either is set, later polls leave it alone.
            if (wwwObjects[mode].error == null)
            {
                accessModes[mode] = NetworkConst.Status.Finished;
            }
            else
            {
                accessModes[mode] = NetworkConst.Status.Error;
            }
        }
        else if (wwwObjects.ContainsKey(mode) && wwwObjects[mode] != null && !wwwObjects[mode].isDone && accessModes[mode].Equals(NetworkConst.Status.Access))
        {
            // Restores a start time if it was removed, so the timeout then counts from this poll.
            if (!connectTimes.ContainsKey(mode))
            {
                connectTimes[mode] = Time.realtimeSinceStartup;
            }

            // The test is strictly greater than start plus timeout: for a request started at 10 s
            // with 60 s, a poll at 70 s stays Access and one at 70.5 s becomes TimeOut. The WWW
            // keeps running and stays stored.
            if (connectTimes[mode] + GetTimeOut(mode) < Time.realtimeSinceStartup)
            {
                accessModes[mode] = NetworkConst.Status.TimeOut;
            }
        }

        return accessModes[mode];
    }
	
    /// <summary>
    /// ダウンロードが完了したか
    /// </summary>
    /// <param name="mode">モード</param>
    /// <returns>ダウンロードが完了しているか</returns>
    public static bool IsWwwFinished(string mode)
    {
        // The check creates the entry for an unknown mode, so the indexer below cannot throw.
        // Error and TimeOut both return false, so callers need GetWwwAccess to tell failure from
        // waiting.
        CheckWwwAccessMode(mode);
        return (accessModes[mode].Equals(NetworkConst.Status.Finished)) ? true : false;
    }
	
    /// <summary>
    /// モードに対しての進行度を返す
    /// </summary>
    /// <param name="mode">モード</param>
    /// <returns>進行度</returns>
    public static int GetProgress(string mode)
    {
        // Progress runs from 0 to 1 and is rounded up, so 0.421 gives 43. The stored status is
        // read without polling, so a done request still marked Access reports its own progress
        // until CheckWwwAccessMode runs. NoAccess, Error and TimeOut give -1.
        if (wwwObjects.ContainsKey(mode) && wwwObjects[mode] != null && GetWwwAccess(mode).Equals(NetworkConst.Status.Access))
        {
            return Mathf.CeilToInt(wwwObjects[mode].progress * 100);
        }
        else if (GetWwwAccess(mode).Equals(NetworkConst.Status.Finished))
        {
            return 100;
        }
        return -1;
    }

    /// <summary>
    /// XMLから必要データをノードとして読み込み、ノードリストとして返す.
    /// </summary>
    /// <param name="xml">XMLの文字列</param>
    /// <param name="selectNode">探したいノード名</param>
    /// <returns>必要なノード</returns>
    public static XmlNodeList GetXmlNodeList(string xml, string selectNode)
    {
        XmlDocument xmlDoc = new XmlDocument();
        // A null resolver stops XmlDocument from fetching external DTDs or entities named in the
        // text; LoadXml throws XmlException on malformed input, and selectNode is an XPath
        // expression.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(xml);
        return xmlDoc.SelectNodes(selectNode);
    }

    /// <summary>
    /// XMLからそのノードが持つすべての子ノードをツリー状に表示する
    /// </summary>
    /// <param name="node">XMLのノード</param>
    public static void DisplayTree(XmlNode node)
    {
        // Walks the subtree depth first, visiting each node before its children in document order;
        // recursion depth equals tree depth.
        if (node != null)
        {
            Format(node);
        }
        if (node != null && node.HasChildNodes)
        {
            node = node.FirstChild;
            while (node != null)
            {
                DisplayTree(node);
                node = node.NextSibling; // 次の兄弟ノード
            }
        }
    }

    /// <summary>
    /// ノードの表示整形
    /// </summary>
    /// <param name="node">XMLのノード</param>
    private static void Format(XmlNode node)
    {
        // Leaf nodes print nothing; only elements that have children log their attributes, one
        // line per attribute.
        if (!node.HasChildNodes)
        {
        }
        else if (node.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap nodeMap = node.Attributes;
            foreach (XmlNode xn in nodeMap)
            {
                DebugEx.Log(" " + xn.Name + "<" + xn.Value + "> "); // 属性を表示
            }
        }
    }
	
    /// <summary>
    /// CSVを配列にして返す
    /// </summary>
    /// <param name="csvText">CSVの文字列</param>
    /// <returns>配列化したCSV</returns>
    public static ArrayList CsvToArrayList(String csvText)
    {
        // Returns one ArrayList of string fields per line. Only CR and LF at the very start and
        // end are trimmed, and rows split on \n, with the \r of a CRLF row removed by TrimEnd on
        // unquoted fields. Empty input gives one row holding one empty string, and null throws.
        csvText = csvText.Trim(new char[] { '\r', '\n' });
        ArrayList lines = new ArrayList();
        ArrayList items = new ArrayList();
        int leng = csvText.Length;
        int startPos = 0;
        int endPos = 0;
        string item = string.Empty;

        while (true)
        {
            // Spaces and tabs before every field are skipped, whether it is quoted or not.
            while (startPos < leng && (csvText.Substring(startPos, 1) == " " || csvText.Substring(startPos, 1) == "\t"))
            {
                startPos++;
            }

            if (startPos < leng && csvText.Substring(startPos, 1) == "\"")
            {
                endPos = startPos;
                while (true)
                {
                    // Searches for the closing quote, treating a quote followed by another quote
                    // as an escaped pair and stepping past both. Example: "b""c" stops at its last
                    // quote and becomes b"c. Newlines inside quotes stay in the field, and a
                    // missing closing quote throws.
                    endPos = csvText.IndexOf("\"", endPos + 1);
                    if (endPos < 0)
                    {
                        throw new ApplicationException("\"が不正");
                    }
                    if (endPos + 1 == leng || (csvText.Substring(endPos + 1, 1) != "\""))
                    {
                        break;
                    }
                    endPos += 1; // 空文脈対応
                }
                item = csvText.Substring(startPos, endPos - startPos + 1);
                item = item.Substring(1, item.Length - 2).Replace("\"\"", "\"");
                endPos = endPos + 1;

                // Anything after the closing quote up to the next comma or newline is dropped, so
                // "x" y, keeps only x.
                while (endPos < leng && csvText.Substring(endPos, 1) != "," && csvText.Substring(endPos, 1) != "\n")
                {
                    endPos++;
                }
            }
            else
            {
                endPos = startPos;
                while (endPos < leng && csvText.Substring(endPos, 1) != "," && csvText.Substring(endPos, 1) != "\n")
                {
                    endPos++;
                }
                item = csvText.Substring(startPos, endPos - startPos);
                // Removes trailing spaces and a \r left before \n.
                item = item.TrimEnd();
            }

            items.Add(item);
            // A field ending at \n or at the end of the text closes the row, so a trailing comma
            // as in "a," adds an empty last field. The next row's list is pre-sized to this row's
            // width.
            if (endPos >= leng || csvText.Substring(endPos, 1) == "\n")
            {
                items.TrimToSize();
                lines.Add(items);
                items = new ArrayList(items.Count);
                if (endPos >= leng)
                {
                    break;
                }
            }
            // Steps past the comma or newline that ended the field.
            startPos = endPos + 1;
        }

        lines.TrimToSize();
        return lines;
    }
	
	/// <summary>
    /// パラメータを送受するDictionaryを格納するDictionaryをセットする
    /// </summary>
	/// <param name="key">キー</param>
	/// <param name="postForm">送信データ</param>
	public static void SetSendingGameData(string key, Dictionary<string, string> postForm) 
	{
		// Remove then Add replaces any earlier body for the key. The "Launcher" prefix matches the
		// one SetSendingGameCue adds, so RequestSendingGameData can pair queue entries with
		// bodies.
		SendGameData.Remove("Launcher" + key);
		SendGameData.Add("Launcher" + key, postForm);
	}
	
	/// <summary>
    /// パラメータを送受するDictionaryを格納するDictionaryを取得する
    /// </summary>
	/// <param name="key">キー</param>
	/// <returns>送信データ</returns>
	public static Dictionary<string, string> GetSendingGameData(string key) 
	{
		object postForm;
		
		
		// The key is used as given, without the prefix, so direct callers must pass the prefixed
		// key; a value of another type throws InvalidCastException.
		if (SendGameData.TryGetValue(key, out postForm))
		{
			return (Dictionary<string, string>)postForm;
		}
		return null;
	}
	
	/// <summary>
    /// 送受信URLをつれてDictionaryにキーでキューイングする
    /// </summary>
	/// <param name="key">キー</param>
	/// <param name="url">送信URL</param>
	public static void SetSendingGameCue(string key, string url) 
	{
		// A second call with the same key replaces the URL, so each key holds at most one request.
		SendGameCue["Launcher" + key] = url;
	}
	
	/// <summary>
    /// キューイングしているゲームデータを引っ張ってくる
    /// </summary>
	/// <returns>送信Keyリスト</returns>
	public static List<string> RequestSendingGameData()
	{
		List<string> keyList = new List<string>();
		// Each queued entry is sent with its prefixed key as the mode: by POST when a body was
		// stored, by GET otherwise, with a 60-second timeout. A mode still in Access is skipped by
		// the request methods but still appears in the returned list. The queue is left intact
		// until DeleteGameCueData.
		foreach (KeyValuePair<string, string> kvp in SendGameCue)
		{
			Dictionary<string, string> postData = new Dictionary<string, string>();
			keyList.Add(kvp.Key);
			postData = GetSendingGameData(kvp.Key);
			
			if (postData == null)
			{
				RequestHttp(kvp.Key, kvp.Value, null, 60);
			}
			else
			{
				RequestPostHttp(kvp.Key, kvp.Value, postData, 60);
			}
		}
		return keyList;
	}
	
	/// <summary>
    /// コキュー削除
    /// </summary>
	public static void DeleteGameCueData()
	{
		// Clears bodies and URLs together; requests already started keep running under their
		// modes.
		SendGameData.Clear();
		SendGameCue.Clear();
	}
	
	public static void DebugOutWwwObjectsKey()
	{
	}

    /// <summary>
    /// データ暗号化
    /// </summary>
    /// <param name="Data">暗号対象データ</param>
    /// <param name="hash">Hash</param>
    /// <returns>暗号化データ</returns>
    public static string CryptEnc(string Data, string hash)
    {
        // Hashes over 16 characters are cut to 16, and ones under 8 return the empty string. Their
        // ASCII bytes form the Rijndael key, which must be 16, 24 or 32 bytes, so a hash of 8 to
        // 15 characters makes CreateEncryptor throw and the catch also returns empty. A null hash
        // throws before the try.
        if (hash.Length > 16)
        {
            hash = hash.Substring(0, 16);
        }
        else if (hash.Length < 8)
        {
            return String.Empty;
        }

        try
        {
            Byte[] Key = Encoding.ASCII.GetBytes(hash);
            Byte[] IV = Encoding.ASCII.GetBytes("IV_PLACEHOLDER16");
            Byte[] BData = Encoding.UTF8.GetBytes(Data);

            Byte[] oBytes = new Byte[0];

            RijndaelManaged oRijndael = new RijndaelManaged();
            oRijndael.Mode = CipherMode.CBC;
            // Zero padding fills the last block with zero bytes; CryptDec must use the same mode,
            // padding, key and IV to recover the text.
            oRijndael.Padding = PaddingMode.Zeros;
            ICryptoTransform Crypt = oRijndael.CreateEncryptor(Key, IV);
            oBytes = Crypt.TransformFinalBlock(BData, 0, BData.Length);
            oRijndael.Clear();

            // Output is the Base64 of whole 16-byte blocks. Any exception, including one from a
            // null Data, is logged and turned into the empty string.
            return Convert.ToBase64String(oBytes, 0, oBytes.Length);
        }
        catch (Exception e)
        {
            DebugEx.Log(e.ToString());
            DebugEx.Log(e.Message.ToString());
            DebugEx.Log(e.StackTrace.ToString());
            return String.Empty;
        }
    }

    /// <summary>
    /// データ暗号化
    /// </summary>
    /// <param name="Data">暗号対象データ</param>
    /// <returns>暗号化データ</returns>
    public static string CryptEnc(string Data)
    {
        // Uses a fixed built-in key string, which goes through the same length rules as a
        // caller-supplied hash.
        return CryptEnc(Data, "CERTIFY_KEY_PLACEHOLDER");
    }

    /// <summary>
    /// データ復号
    /// </summary>
    /// <param name="Data">復号対象データ</param>
    /// <param name="hash">Hash</param>
    /// <returns>復号データ</returns>
    public static string CryptDec(string Data, string hash)
    {
        // Same key rules as CryptEnc; both directions must agree on key and IV.
        if (hash.Length > 16)
        {
            hash = hash.Substring(0, 16);
        }
        else if (hash.Length < 8)
        {
            return String.Empty;
        }

        try
        {
            Byte[] Key = Encoding.ASCII.GetBytes(hash);
            Byte[] IV = Encoding.ASCII.GetBytes("IV_PLACEHOLDER16");
            // Invalid Base64 throws FormatException here, which, like any decryption failure, is
            // caught and returns the empty string.
            Byte[] BData = Convert.FromBase64String(Data);;
           
            Byte[] oBytes = new Byte[0];

            RijndaelManaged oRijndael = new RijndaelManaged();
            oRijndael.Mode = CipherMode.CBC;
            oRijndael.Padding = PaddingMode.Zeros;
            ICryptoTransform Crypt = oRijndael.CreateDecryptor(Key, IV);
            oBytes = Crypt.TransformFinalBlock(BData, 0, BData.Length);
            // Zero padding is not stripped on decryption, so padding bytes added by CryptEnc come
            // back as trailing '\0' characters.
            return Encoding.UTF8.GetString(oBytes);
        }
        catch (Exception)
        {
            return String.Empty;
        }
    }

    /// <summary>
    /// データ復号
    /// </summary>
    /// <param name="Data">復号対象データ</param>
    /// <returns>復号データ</returns>
    public static string CryptDec(string Data)
    {
        return CryptDec(Data, "CERTIFY_KEY_PLACEHOLDER");
    }
}
