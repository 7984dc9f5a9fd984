/*
 * Holds session-wide startup state in private static fields behind static getters and setters:
 * server and path URLs, version-up and loading flags, progress counts, account and login state,
 * user id, a file path and an ad switch string. Defaults are fixed at type initialization, with
 * the server URL and base path chosen from SWFCCommon.setting.IS_MASTER. SoundDefine, in the same
 * file, only declares enums for sound masters and categories, each ending in a member whose value
 * counts the members before it.
 */
using UnityEngine;

/**
 * Settings
 * 起動時に必要となる設定値
 */
public class Settings : MonoBehaviour
{
	// for Master
	private static string MASTER_SERVER_URL 	= "http://master.server.example";
	private static string MASTER_BASE_URL 		= "/amw/naboo/";

	/// <summary>
	/// IS_MASTER is read once when Settings initializes; changing it afterwards does not swap these
	/// values, only SetServerUrl and SetBaseUrl do.
	/// </summary>
	private static string SERVER_URL			= SWFCCommon.setting.IS_MASTER ? MASTER_SERVER_URL : "http://dev.server.example";
	private static string BASE_URL				= SWFCCommon.setting.IS_MASTER ? MASTER_BASE_URL : "/amw/grievous/";
	private static string SSL_BASE_URL			= string.Empty;
	private static string URL_GOOGLE_PLAY		= string.Empty;
	private static string MAINTENANCE_URL		= "not set url";
	private static bool IS_VERUP				= false;
	private static string INITIALIZE_PARAM		= "2";
	private static bool IS_READ_JSON			= false;
	private static bool IS_ASSETWAIT			= false;
	private static string SVN_WEB_VERSION		= string.Empty;
	private static string GAME_TRANS_MODE		= string.Empty;
	
	private static int PROGRESS_NOW				= 0;
	private static int PROGRESS_MAX				= 0;
	
	private static string ACCOUNT_KEY			= string.Empty;
	
	private static bool LOGIN_STATE				= false;

	private static bool IS_ROOT_DEVICE = false;

	private static long MY_ID = 0;

	private static string FILE_PATH = string.Empty;

	// アド発光関連
	private static string AD_ENABLE = string.Empty;

	/**
	 * getters and setters
	 */
    public static string GetServerUrl() { return SERVER_URL; }
    public static void SetServerUrl(string value) { SERVER_URL = value; }
    /// <summary>
    /// Plain concatenation with no separator, so the base path must supply its own leading slash,
    /// as both defaults do.
    /// </summary>
    public static string GetBaseUrl() { return SERVER_URL + BASE_URL; }
	public static string GetBaseUrlPath() { return BASE_URL; }
    public static void SetBaseUrl(string value) { BASE_URL = value; }
    public static string GetSslBaseUrl() { return SSL_BASE_URL; }
    public static void SetSslBaseUrl(string value) { SSL_BASE_URL = value; }
    public static string GetUrlGooglePlay() { return URL_GOOGLE_PLAY; }
    public static void SetUrlGooglePlay(string value) { URL_GOOGLE_PLAY = value; }
    /// <summary>
    /// Appends the SystemLanguage enum name, so SystemLanguage.Japanese adds ?ln=Japanese after the
    /// stored URL.
    /// </summary>
    public static string GetMaintenanceUrl() { return MAINTENANCE_URL + "?ln=" + Application.systemLanguage.ToString(); }
    public static void SetMaintenanceUrl(string value) { MAINTENANCE_URL = value; }
	public static bool GetIsVerup() { return IS_VERUP; }
	public static void SetIsVerup(bool value) { IS_VERUP = value; }
	public static string GetInitializeParam() { return INITIALIZE_PARAM; }
	public static void SetInitializeParam(string param) { INITIALIZE_PARAM = param; }
	public static bool GetIsReadJson() { return IS_READ_JSON; }
	public static void SetIsReadJson(bool value) { IS_READ_JSON = value; }
	public static bool GetIsAssetWait() { return IS_ASSETWAIT; }
	public static void SetIsAssetWait(bool value) { IS_ASSETWAIT = value; }
	public static string GetSvnWebVersion() { return SVN_WEB_VERSION; }
	public static void SetSvnWebVersion(string value) { SVN_WEB_VERSION = value; }
	public static string GetTransMode() { return GAME_TRANS_MODE; }
	public static void SetTransMode(string value) { GAME_TRANS_MODE = value; }
	
	public static int GetProgressNow() { return PROGRESS_NOW; }
	public static void SetProgressNow(int value) { PROGRESS_NOW = value; }
	
	public static int GetProgressMax() { return PROGRESS_MAX; }
	public static void SetProgressMax(int value) { PROGRESS_MAX = value; }
	
	public static string GetAccountKey() { return ACCOUNT_KEY; }
	public static void SetAccountKey(string value) { ACCOUNT_KEY = value; }
	
	public static bool GetLoginState() { return LOGIN_STATE; }
	public static void SetLoginState(bool value) { LOGIN_STATE = value; }

	// タイトル画面のURL設定
	public static string GetStartUrl ()
	{
		// Returns the same value as GetBaseUrl.
		return GetBaseUrl();
	}

	public static bool IsRootDevice()
	{
		return IS_ROOT_DEVICE;
	}

	public static void SetRootDevice( bool val  )
	{
		IS_ROOT_DEVICE = val;
	}

	public static long GetMyID()
	{
		return MY_ID;
    }

    public static void SetMyID(long val)
	{
		MY_ID = val;
	}

    public static string GetFilePath()
    {
        return FILE_PATH;
    }

    public static void SetFilePath(string val)
    {
		FILE_PATH = val;
	}

	// アド発光関連
	public static int getAdEnable(string type)
	{
		// AD_ENABLE holds comma-separated type=value pairs; while it is empty, every type counts
		// as enabled and returns 1.
		if(AD_ENABLE == string.Empty) { return 1; }

		// With "x=0,y=2", getAdEnable("y") splits into x=0 and y=2, matches y and returns 2; an
		// unknown type falls through to 1. Entries are not trimmed, so " y" does not match "y".
		string[] p = AD_ENABLE.Split(',');
		string[] a = null;
		foreach (string s in p)
		{
			a = s.Split('=');
			if(a[0].Equals(type))
			{
				// The first matching entry wins; a matching entry with no '=' throws
				// IndexOutOfRangeException, and a non-integer value throws FormatException.
				return int.Parse(a[1]);
			}
		}
		return 1;
	}
	public static void setAdEnable(string value) { AD_ENABLE = value; }
}

public class SoundDefine
{
	#region 定数定義
		 /// <summary>
		 /// Each _Max member equals the count of members before it: Master_Max is 2, Category_Max
		 /// is 5, and Stage_Max and Label_Max are 0.
		 /// </summary>
		 public enum Master :int
		 {
			  BGM = 0,
			  SE,
			  Master_Max
		 };
		 public enum Category :int
		 {
			  BGM = 0,
			  SE,
			  SE_G1,
			  SE_G2,
			  SE_G3,
			  Category_Max
		 };
		 public enum Stage :int
		 {
			  Stage_Max
		 };
		 public enum Label :int
		 {
			  Label_Max
		 };
	#endregion
}
