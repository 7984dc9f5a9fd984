/*
 * Gathers device, account, sound, language and ad settings behind static calls, so no instance is
 * needed. Most calls go straight to SysdataPlugin.Instance. Battle speed, deck edit, prologue data
 * and default language and locale are kept in Unity PlayerPrefs through the private helpers at the
 * end. Currency values are written to both stores and read back from the plugin first, with
 * PlayerPrefs as the fallback. Version and update state are held only in static fields for the
 * life of the process. Sound setters store the volumes through the plugin and push 0–100 master
 * volumes to DNSound, and the ad checks turn Settings.getAdEnable flags into 0 or 1.
 */
using UnityEngine;
using Localization;
using common.dsp;
using common.dsp.map;
using System;
using System.Security.Cryptography;


public class SystemData : MonoBehaviour{

	public const string NULL_STRING		= "__NULL_STRING__";

	//キーとして指定する値
	static private string SYSDATA_UNIQUE_ID = "SYSDATA_UNIQUE_ID";
	static private string SYSDATA_TOKEN = "SYSDATA_TOKEN";
	static private string SYSDATA_DEVICE_HASH = "SYSDATA_DEVICE_HASH";
	static private string SYSDATA_SOUND_OFF = "SYSDATA_SOUND_OFF";
	static private string SYSDATA_BGM_VOLUME = "SYSDATA_BGM_VOLUME";
	static private string SYSDATA_SE_VOLUME = "SYSDATA_SE_VOLUME";
	static private string SYSDATA_INFO_DIALOG = "SYSDATA_INFO_DIALOG";
	/// <summary>
	/// The currency and initial-currency keys hold PlayerPrefs copies of values that are also
	/// pushed to the plugin; their getters fall back to these copies.
	/// </summary>
	static private string SYSDATA_CURRENCY = "SYSDATA_CURRENCY";
	static private string SYSDATA_INITIAL_CURRENCY = "SYSDATA_INITIAL_CURRENCY";
	static private string SYSDATA_LANGUAGE = "SYSDATA_LANGUAGE";
	static private string SYSDATA_PROLOGUE = "SYSDATA_PROLOGUE";
	static private string SYSDATA_ADFOX = "SYSDATA_ADFOX";
	static private string SYSDATA_OS_VERSION = "SYSDATA_OS_VERSION";
	static private string SYSDATA_APP_VERSION = "SYSDATA_APP_VERSION";
	static private string SYSDATA_DEVICE_NAME = "SYSDATA_DEVICE_NAME";
	static private string SYSDATA_DEEPLINK_PARAM = "SYSDATA_DEEPLINK_PARAM";
	static private string SYSDATA_DEBUG_MODE = "SYSDATA_DEBUG_MODE";
	static private string SYSDATA_LOCALE = "SYSDATA_LOCALE";
	static private string SYSDATA_PROLOGUE_CALLSIGN = "SYSDATA_PROLOGUE_CALLSIGN";
	static private string SYSDATA_DEFAULT_LANGUAGE = "SYSDATA_DEFAULT_LANGUAGE";
	static private string SYSDATA_DEFAULT_LOCALE = "SYSDATA_DEFAULT_LOCALE";
	static private string SYSDATA_SCHEME = "SYSDATA_SCHEME";
	static private string SYSDATA_ADX_ID = "SYSDATA_ADX_ID";
	static private string SYSDATA_INITIALIZE_URL = "SYSDATA_INITIALIZE_URL";
	static private string SYSDATA_BATTLE_SPEED = "SYSDATA_BATTLE_SPEED";
	static private int SOUND_RATIO = 100;//convert (0-1.0)float volume ->(0-100) DNSound volume
	static private string SYSDATA_DENSITY = "SYSDATA_DENSITY";
	static private string SYSDATA_DENSITY_DPI = "SYSDATA_DENSITY_DPI";
	static private string SYSDATA_WIDTH_PIXEL = "SYSDATA_WIDTH_PIXEL";
	static private string SYSDATA_HEIGHT_PIXEL = "SYSDATA_HEIGHT_PIXEL";
	static private string SYSDATA_ROOT_DEVICE = "SYSDATA_ROOT_DEVICE";
	static private string SYSDATA_X_DPI = "SYSDATA_X_DPI";
	static private string SYSDATA_Y_DPI = "SYSDATA_Y_DPI";
	static private string SYSDATA_SCALEED_DENSITY = "SYSDATA_SCALEED_DENSITY";
	static private string SYSDATA_BUILD_VERSION = "SYSDATA_BUILD_VERSION";

	static private string SYSDATA_DECK_EDIT = "SYSDATA_DECK_EDIT";
	
	static private string SYSDATA_SWF_LOG = "SYSDATA_SWF_LOG";
	
	/// <summary>
	/// These three live only in static memory and are not saved. They start empty or false each
	/// time the process starts, until the matching setter runs.
	/// </summary>
	static private string svnWebVersion = string.Empty;
	static private string minAppVersion = string.Empty;
	static private bool needUpdate;

	public static void SetBattleSpeed(int speed)
	{
		setIntValue(SYSDATA_BATTLE_SPEED, speed);
	}

	/// <summary>
	/// Returns 0 if SetBattleSpeed has never stored a value, because getIntValue falls back to 0
	/// for an absent key.
	/// </summary>
	public static int GetBattleSpeed()
	{
		return getIntValue(SYSDATA_BATTLE_SPEED);
	}

	/// <summary>
	/// デバッグモードの設定
	/// </summary>
	public static void SetDebugMode(bool mode)
	{
		SysdataPlugin.Instance.SetDebugMode(mode);
	}
	/// <summary>
	/// ユーザIDの設定
	/// </summary>
	/// <param name="userId">ユーザーID</param>
	public static void SetUserId(string userId)
	{
		SysdataPlugin.Instance.SetId(userId);
	}
	/// <summary>
	/// ユーザIDの取得
	/// </summary>
	/// <returns>ユーザーID</returns>
	public static string GetUserId()
	{
		string result = string.Empty;
		result = SysdataPlugin.Instance.GetId();
		return result;
	}

	/// <summary>
	/// トークンの設定
	/// </summary>
	/// <param name="token">トークン識別子</param>
	public static void SetUserToken(string token)
	{
		SysdataPlugin.Instance.SetToken(token);
	}
	/// <summary>
	/// トークンの取得
	/// </summary>
	/// <returns>トークン識別子</returns>
	public static string GetUserToken()
	{
		string result = string.Empty;
		result = SysdataPlugin.Instance.GetToken();
		return result;
	}
	/// <summary>
	/// デバイスハッシュを取得
	/// </summary>
	/// <returns>デバイスハッシュ文字列</returns>
	public static string GetDeviceHash()
	{
		string result = string.Empty;
		result = SysdataPlugin.Instance.GetDeviceHash();
		return result;
	}
	/// <summary>
	/// ガチャのコインを設定
	/// </summary>
	/// <param name="value">設定値</param>
	public static void SetCurrency(string value)
	{
		// Writes to PlayerPrefs first and then to the plugin, so GetCurrency can still answer from
		// PlayerPrefs when the plugin reports nothing.
		setStringValue(SYSDATA_CURRENCY, value);
		SysdataPlugin.Instance.SetCurrency(value);
	}

	/// <summary>
	/// ガチャのコインを取得
	/// </summary>
	/// <returns>設定値</returns>
	public static string GetCurrency()
	{
		string value = SysdataPlugin.Instance.GetCurrency();
		// A null or empty plugin result falls through to the PlayerPrefs copy, which is itself
		// empty if SetCurrency was never called.
		if(string.IsNullOrEmpty(value))
		{
			value = getStringValue(SYSDATA_CURRENCY);
		}
		return value;
	}
	
	/// <summary>
	/// 初期ガチャのコインを設定
	/// </summary>
	/// <param name="value">設定値</param>
	public static void SetInitialCurrency(string value)
	{
		setStringValue(SYSDATA_INITIAL_CURRENCY, value);
		SysdataPlugin.Instance.SetInitialCurrency(value);
	}
	
	/// <summary>
	/// 初期ガチャのコインを取得
	/// </summary>
	/// <returns>設定値</returns>
	public static string GetInitialCurrency()
	{
		string value = SysdataPlugin.Instance.GetInitialCurrency();
		// Uses the same fallback as GetCurrency, reading the initial-currency key.
		if(string.IsNullOrEmpty(value))
		{
			value = getStringValue(SYSDATA_INITIAL_CURRENCY);
		}
		return value;
	}
	
	
	
	/// <summary>
	/// システムから取得した地域コードを取得
	/// </summary>
	/// <returns>地域コード</returns>
	public static string GetNativeLocale()
	{
		string result = string.Empty;
		result = SysdataPlugin.Instance.GetLocale();
		return result;
	}
	
	/// <summary>
	/// 使用する地域コードを取得
	/// </summary>
	/// <returns>地域コード</returns>
	public static string GetLocale()
	{
		// A non-empty default locale from PlayerPrefs overrides the plugin's locale.
		// GetDefaultLocale is read twice, and each read is a PlayerPrefs lookup.
		string value = !string.IsNullOrEmpty(GetDefaultLocale()) ? GetDefaultLocale() : GetNativeLocale();
		int length = value.Length;
	    // Values shorter than two characters, including an empty one, resolve to en.
	    if(!string.IsNullOrEmpty(value) && length >= 2)
		{
			string sLang = value.Substring(0, 2);							// 言語取得
			// The first two characters are taken as the language. The rest is kept only when the
			// whole value has at least five characters: ja_JP gives ja plus _JP, while a
			// four-character value such as pt-B keeps only pt.
			string sLoc = (length >= 5) ? value.Remove(0, 2) : string.Empty;	// 地域取得
			
			// 対応言語リストにない場合は英語とする
			sLang = Language.List.Contains( sLang ) ? sLang : "en";
			// The region part survives the English substitution, so xx_YY with xx not in the list
			// becomes en_YY.
			value = sLang + sLoc;
		}
		else
		{
			value = "en";
		}
		
		return value;
	}

	/// <summary>
	/// デフォルトの言語を変更する
	/// </summary>
	public static void SetDefaultLanguage(string value)
	{
		// Stored only in PlayerPrefs. An empty value here lets GetLanguage fall back to the
		// plugin's language.
		setStringValue(SYSDATA_DEFAULT_LANGUAGE, value);
	}
	
	/// <summary>
	/// デフォルトの言語を取得する
	/// </summary>
	public static string GetDefaultLanguage()
	{
		return getStringValue(SYSDATA_DEFAULT_LANGUAGE);
	}
	
	/// <summary>
	/// デフォルトの地域を設定する
	/// </summary>
	public static void SetDefaultLocale(string value)
	{
		setStringValue(SYSDATA_DEFAULT_LOCALE, value);
	}
	
	/// <summary>
	/// デフォルトの地域を取得する
	/// </summary>
	public static string GetDefaultLocale()
	{
		return getStringValue(SYSDATA_DEFAULT_LOCALE);
	}
	
	/// <summary>
	/// 使用言語の設定
	/// </summary>
	/// <param name="language">使用言語の言語名</param>
	public static void SetLanguage(string language)
	{
		SysdataPlugin.Instance.SetLanguage(language);
	}

	/// <summary>
	/// デバイスのos名を取得
	/// </summary>
	/// <returns>デバイスのos文字列</returns>
	public static string GetOsName()
	{
		return SysdataPlugin.Instance.GetOsName();		
	}

	/// <summary>
	/// デバイスの言語設定を取得
	/// </summary>
	/// <returns>デバイスの言語設定文字列</returns>
	public static string GetNativeLanguage()
	{
		string result = string.Empty;
		result = SysdataPlugin.Instance.GetLanguage();
		return result;
	}

	/// <summary>
	/// 使用言語の取得
	/// </summary>
	/// <returns>使用言語の言語名</returns>
	public static string GetLanguage()
	{
		string result = string.Empty;
		// A non-empty PlayerPrefs default wins over the plugin's language, and the chosen value
		// must appear in Language.List or en is returned. Unlike GetLocale, nothing is trimmed to
		// two characters, so a value like en_US matches only if the list holds exactly that
		// string.
		result = (!String.IsNullOrEmpty(GetDefaultLanguage())) ? GetDefaultLanguage() : GetNativeLanguage();
		result = Language.List.Contains( result ) ? result : "en";
		return result;
	}

	public static void SetDeckEdit(string value)
	{
		DebugEx.Log("setdeckedit "+value);
		setStringValue(SYSDATA_DECK_EDIT, value);
	}
	public static string GetDeckEdit()
	{
		DebugEx.Log("getdeckedit "+getStringValue(SYSDATA_DECK_EDIT));
		// Reads PlayerPrefs twice, once for the log and once for the result; both reads give an
		// empty string if the value was never set.
		return getStringValue(SYSDATA_DECK_EDIT);
	}

	/// <summary>
	/// Prologue値の設定
	/// </summary>
	/// <param name="value">設定値</param>
	public static void SetPrologue(int value)
	{
		setIntValue(SYSDATA_PROLOGUE, value);
	}
	/// <summary>
	/// Prologue取得
	/// </summary>
	/// <returns>現在の値</returns>
	public static int GetPrologue()
	{
		// The -1 start value is overwritten. A key that was never written yields 0 from
		// getIntValue.
		int ret = -1;
		ret = getIntValue(SYSDATA_PROLOGUE);

		return ret;
	}

	/// <summary>
	/// プロローグ終了時のコールサインを保存
	/// </summary>
	/// <param name="value">保存するコールサイン</param>
	public static void SetPrologueCallSign(string value)
	{
		setStringValue(SYSDATA_PROLOGUE_CALLSIGN, value);
	}

	/// <summary>
	/// プロローグ終了時に保存したコールサインを取得
	/// </summary>
	/// <returns>保存しているコールサイン</returns>
	public static string GetPrologueCallSign()
	{
		return getStringValue(SYSDATA_PROLOGUE_CALLSIGN);
	}
	/// <summary>
	/// サウンドOFF値の設定
	/// </summary>
	/// <param name="flag">設定値</param>
	public static void SetSoundOff(bool flag)
	{
		// Only the plugin's off flag changes here. The stored BGM and SE volumes are left as they
		// are, so turning sound back on restores them.
		SysdataPlugin.Instance.SetSoundOff(flag);
		
		// DNSound へ 入力
		float bgmVolume = 0.0f;
		float seVolume  = 0.0f;
		
		// When sound is on, the stored volumes are read back from the plugin. When it is off, both
		// stay 0, which mutes DNSound channels 0 and 1.
		if (!flag)
		{
			bgmVolume = SysdataPlugin.Instance.GetBgmVolume();
			seVolume  = SysdataPlugin.Instance.GetSeVolume();
		}
		
		// Volumes are scaled by SOUND_RATIO and truncated by the int cast, so a stored 0.755
		// becomes 75.
		DNSound.SetMasterVolume(0, (int)(bgmVolume*SOUND_RATIO), 0);
		DNSound.SetMasterVolume(1, (int)(seVolume*SOUND_RATIO), 0);
	}
	/// <summary>
	/// サウンドOFF値の取得
	/// </summary>
	/// <returns>現在の値</returns>
	public static bool GetSoundOff()
	{
		bool ret = true;
		ret = SysdataPlugin.Instance.GetSoundOff();
		
		
		return ret;
	}
	/// <summary>
	/// BGMボリューム値の設定
	/// </summary>
	/// <param name="volume">設定値</param>
	public static void SetBgmVolume(float volume)
	{
		float setVol = volume;
		// Clamped to the range 0 to 1 before storage: -0.2 stores 0 and 1.4 stores 1.
		if (setVol < 0.0f)
			setVol = 0.0f;
		else if (setVol > 1.0f)
			setVol = 1.0f;
		
		// The plugin keeps the clamped value, and only the value sent to DNSound is forced to 0
		// below, so the user's volume survives muting.
		float setDnVol = setVol;
		
		if (SysdataPlugin.Instance.GetSoundOff())
		{
			setDnVol = 0.0f;
			DebugEx.Log("SOUND IS OFF");
		}
		
		// BGM on channel 0 is also muted while DNSound reports other audio playing; the stored
		// volume is still the requested one.
		if (DNSound.IsOtherAudioPlaying())
		{
			setDnVol = 0.0f;
			DebugEx.Log("OtherAudioPlaying");
		}
		
		// SharedPreference
		SysdataPlugin.Instance.SetBgmVolume(setVol);
		
		// DNSound
		DNSound.SetMasterVolume(0, (int)(setDnVol*SOUND_RATIO), 0);
		
	}
	/// <summary>
	/// BGMボリューム値の取得
	/// </summary>
	/// <returns>現在の値</returns>
	public static float GetBgmVolume()
	{
		float ret = -1;
		ret = SysdataPlugin.Instance.GetBgmVolume();
		
		return ret;
	}
	/// <summary>
	/// SEボリューム値の設定
	/// </summary>
	/// <param name="volume">設定値</param>
	public static void SetSeVolume(float volume)
	{
		// Uses the same clamp as SetBgmVolume, and the result goes to DNSound channel 1.
		float setVol = volume;
		if (setVol < 0.0f)
			setVol = 0.0f;
		else if (setVol > 1.0f)
			setVol = 1.0f;
		
		float setDnVol = setVol;
		// Only the sound-off flag mutes SE here. Unlike SetBgmVolume, other playing audio is not
		// checked.
		if (SysdataPlugin.Instance.GetSoundOff())
		{
			setDnVol = 0.0f;
		}
		
		// SharedPreference
		SysdataPlugin.Instance.SetSeVolume( setVol );
		
		// DNSound
		DNSound.SetMasterVolume(1, (int)(setDnVol*SOUND_RATIO), 0);
	}
	/// <summary>
	/// SEボリューム値の取得
	/// </summary>
	/// <returns>現在の値</returns>
	public static float GetSeVolume()
	{
		float ret = -1;
		ret = SysdataPlugin.Instance.GetSeVolume();
		return ret;
	}
	/// <summary>
	/// インフォ表示可否の設定
	/// </summary>
	/// <param name="flag">設定値（表示するならtrue）</param>
	public static void SetInfoDialog(bool flag)
	{
		SysdataPlugin.Instance.SetInfoDialog(flag);			
	}
	/// <summary>
	/// インフォ表示可否の取得
	/// </summary>
	/// <returns>現在の値</returns>
	public static bool GetInfoDialog()
	{
		bool ret = true;

		ret = SysdataPlugin.Instance.GetInfoDialog();		

		return ret;
	}

	/// <summary>
	/// fox表示可否の設定
	/// </summary>
	/// <param name="value">設定値</param>
	public static void SetFox(int value)
	{
	}
	
	/// <summary>
	/// fox表示可否の取得
	/// </summary>
	/// <returns>現在の値</returns>
	public static int GetFox()
	{
		int ret = -1;
		
		return ret;
	}
	
	/// <summary>
	/// デバイスのos情報を取得
	/// </summary>
	/// <returns>デバイスのos文字列</returns>
	public static string GetOsVersion()
	{
		string result = string.Empty;
		result = SysdataPlugin.Instance.GetOsVersion();		
		return result;
	}
	
	/// <summary>
	/// デバイスのapp情報を取得
	/// </summary>
	/// <returns>デバイスのapp文字列</returns>
	public static string GetVersionName()
	{
		string result = string.Empty;
		result = SysdataPlugin.Instance.GetVersionName();		
		return result;
	}

	/// <summary>
	/// デバイスの名前情報を取得
	/// </summary>
	/// <returns>デバイスの名前文字列</returns>
	public static string GetDeviceName()
	{
		string result = string.Empty;
		result = SysdataPlugin.Instance.GetDeviceName();		
		return result;
	}

	/// <summary>
	/// deeplinkからのパラメータを設定
	/// </summary>
	public static void SetDeepParam(string param)
	{
		SysdataPlugin.Instance.SetDeepParam(param);
	}

	/// <summary>
	/// deeplinkからのパラメータを取得
	/// </summary>
	/// <returns>deeplinkからのパラメータ文字列</returns>
	public static string GetDeepParam()
	{
		string result = string.Empty;
		result = SysdataPlugin.Instance.GetDeepParam();		
		return result;
	}

	/// <summary>
	/// シリアル取得
	/// </summary>
	/// <returns>シリアル値</returns>
	public static long GetSerial()
	{
		// In this getter and the device and display getters down to GetRootDevice, the local start
		// value is always replaced by the plugin's result before returning.
		long result = 0;
		result = SysdataPlugin.Instance.GetSerial();	
		return result;
	}
	
	public static float GetDensity()
	{
		float result = 0;
		result = SysdataPlugin.Instance.GetDensity();	
		return result;
	}

	public static int GetDensityDpi()
	{
		int result = 0;
		result = SysdataPlugin.Instance.GetDensityDpi();	
		return result;
	}

	public static int GetHeightPixels()
	{
		int result = 0;
		result = SysdataPlugin.Instance.GetHeightPixels();	
		return result;
	}

	public static int GetWidthPixels()
	{
		int result = 0;
		result = SysdataPlugin.Instance.GetWidthPixels();	
		return result;
	}

	public static float GetScaledDensity()
	{
		float result = 1.0f;
		result = SysdataPlugin.Instance.GetScaledDensity();	
		return result;
	}

	public static float GetXdpi()
	{
		float result = 1.0f;
		result = SysdataPlugin.Instance.GetXdpi();	
		return result;
	}

	public static float GetYdpi()
	{
		float result = 1.0f;
		result = SysdataPlugin.Instance.GetYdpi();	
		return result;
	}

	public static int GetBuildVersion()
	{
		int result = 0;
		result = SysdataPlugin.Instance.GetBuildVersion();	
		return result;
	}

	public static bool GetRootDevice()
	{
		bool result = false;
		result = SysdataPlugin.Instance.GetRootDevice();	
		return result;
	}
	
		/// <summary>
		/// 広告挿入のチェック局（adx,fox,app）
		/// </summary>
	public static int[] stopAd()
	{
		// Slot 0 holds the adx result, slot 1 the fox result and slot 2 the app result. Debug
		// builds set all three to 0 without consulting Settings.
		int[] rtn = new int[3];
		if (Debug.isDebugBuild)
		{
			rtn[0]=0;
			rtn[1]=0;
			rtn[2]=0;
		}
		else
		{
			rtn[0] = stopAdx();
			rtn[1] = stopFox();
			rtn[2] = stopApp();
		}
		return rtn;
	}
	
		/// <summary>
		/// 広告挿入のチェック局（adx用）
		/// </summary>
	public static int stopAdx()
	{
		// Read from the plugin through GetInitializeUrl; any non-empty URL ends the check with 0
		// before Settings is consulted.
		string initUrl = GetInitializeUrl();
		if(!initUrl.Equals(string.Empty))
		{
			// urlが取れている場合は初期立ち上げからやり直した、という事であるので、
			// 広告は出さない
			return 0;
		}
		string userId = GetUserId();
		// userIdが取れていない場合は初期起動中なので、
		// 広告は出さない
		if (string.IsNullOrEmpty(userId)) {
			return 0;
		}
		
		// Flag 1 gives 0. Flag 2 and any other value, 0 included, give 1 once the URL and user id
		// checks above have passed.
		int enableFlag = Settings.getAdEnable("adx");
		
		if (enableFlag == 1)
		{
			return 0;
		}
		else if (enableFlag == 2)
		{
			// 条件付きで表示が許可された
			if (string.IsNullOrEmpty(userId)) {
				return 0;
			}
			return 1;
		}
		
		return 1;
	}
	
		/// <summary>
		/// 広告挿入のチェック局（fox用）
		/// </summary>
	public static int stopFox()
	{
		// Follows the same mapping as stopAdx but without the initialize-URL check: flag 1 gives
		// 0, flag 2 gives 1 only with a non-empty user id, and any other value gives 1.
		int enableFlag = Settings.getAdEnable("fox");
		
		if (enableFlag == 1) {
			return 0;
		} else if (enableFlag == 2) {
			// 条件付きで表示が許可された
			string userId = GetUserId();
			if (string.IsNullOrEmpty(userId)) {
				return 0;
			}
			return 1;
		}
		
		return 1;
	}
	
	public static int stopApp()
	{
		// Applies the same rule as stopFox, using the app flag.
		int enableFlag = Settings.getAdEnable("app");
		
		if (enableFlag == 1) {
			return 0;
		} else if (enableFlag == 2) {
			// 条件付きで表示が許可された
			string userId = GetUserId();
			if (string.IsNullOrEmpty(userId)) {
				return 0;
			}
			return 1;
		}
		
		return 1;
	}

	public static void SetScheme(string scheme)
	{
		SysdataPlugin.Instance.SetScheme(scheme);
	}

	public static string GetScheme()
	{
		string result = string.Empty;
		result = SysdataPlugin.Instance.GetScheme();		
		return result;
	}

	public static void SetAdxId(string adxId)
	{
		SysdataPlugin.Instance.SetAdxId(adxId);
	}

	public static string GetAdxId()
	{
		string result = string.Empty;
		result = SysdataPlugin.Instance.GetAdxId();		
		return result;
	}

	public static void SetInitializeUrl(string url)
	{
		SysdataPlugin.Instance.SetInitializeUrl(url);
	}

	/// <summary>
	/// Read by stopAdx, where any non-empty result makes it return 0.
	/// </summary>
	public static string GetInitializeUrl()
	{
		string result = string.Empty;
		result = SysdataPlugin.Instance.GetInitializeUrl();		
		return result;
	}

	/// <summary>
	/// SVN作成バージョン取得
	/// </summary>
	/// <returns>SVN作成バージョン</returns>
	public static string GetSvnVersionName()
	{
		return SysdataPlugin.Instance.GetSvnVersionName();
	}

	/// <summary>
	/// SVN作成バージョン日付取得
	/// </summary>
	/// <returns>SVN作成バージョン日付</returns>
	public static string GetSvnVersionDate()
	{
		return SysdataPlugin.Instance.GetSvnVersionDate();
	}

	/// <summary>
	/// ビルド日付取得
	/// </summary>
	/// <returns>ビルド日付</returns>
	public static string GetSvnBuildDate()
	{
		return SysdataPlugin.Instance.GetSvnBuildDate();
	}
	
	/// <summary>
	/// Webで表示しているSVNバージョン取得
	/// </summary>
	/// <returns>Webで取得したSVNバージョン</returns>
	public static string GetSvnWebVersion()
	{
		return svnWebVersion;
	}
	
	/// <summary>
	/// Webで表示しているSVNバージョン設定
	/// </summary>
	/// <param name="version">Webで表示に使用しているSVNバージョン文字列</param>
	public static void SetSvnWebVersion(string version)
	{
		svnWebVersion = version;
	}
	
	/// <summary>
	/// アップデートに必要な最低アプリバージョン設定
	/// </summary>
	/// <param name="version">アップデートに必要な最低アプリバージョン</param>
	public static void SetMinAppVersion(string version)
	{
		minAppVersion = version;
	}
	
	/// <summary>
	/// アップデートに必要な最低アプリバージョン取得
	/// </summary>
	/// <returns>アップデートに必要な最低アプリバージョン</returns>
	public static string GetMinAppVersion()
	{
		return minAppVersion;
	}
	
	public static void SetNeedUpdate(bool state)
	{
		needUpdate = state;
	}
	
	public static bool GetNeedUpdate()
	{
		return needUpdate;
	}

	//Web urlをbrowserで開く
	public static void ShowWeb(string url)
	{
		SysdataPlugin.Instance.ShowWebView(url);
	}
	
	//GooglePlayをbrowserで開く
	public static void ShowStore()
	{
		string url=null;
		url="market://details?id=com.example.gameapp";
		DebugEx.Log("ShowStore : " + url);
		if(!string.IsNullOrEmpty(url)) Application.OpenURL(url);
	}
	
	public static void CopyToClipboard(string str)
	{
		SysdataPlugin.Instance.CopyToClipboard(str);
	}


	#region member method

	/// <summary>
	/// Prefsへ文字列設定を登録
	/// </summary>
	/// <param name="key">キー</param>
	/// <param name="value">設定したい値</param>
	private static void setStringValue(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	/// <summary>
	/// Prefsから文字列設定を取得
	/// </summary>
	/// <param name="key">キー</param>
	private static string getStringValue(string key)
	{
		string ret = string.Empty;
		// The HasKey guard makes an absent key return string.Empty, which GetLocale, GetLanguage
		// and GetCurrency treat as not set.
		if(PlayerPrefs.HasKey(key))
		{
			ret = PlayerPrefs.GetString(key);
		}
		return ret;
	}

	/// <summary>
	/// Prefsへint設定を登録
	/// </summary>
	/// <param name="key">キー</param>
	/// <param name="value">設定したい値</param>
	private static void setIntValue(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	/// <summary>
	/// Prefsからint設定を取得
	/// </summary>
	/// <param name="key">キー</param>
	private static int getIntValue(string key)
	{
		int ret = 0;
		// An absent key gives 0, which is what GetPrologue and GetBattleSpeed return before their
		// setters have run.
		if(PlayerPrefs.HasKey(key))
		{
			ret = PlayerPrefs.GetInt(key);
		}
		return ret;
	}

	/// <summary>
	/// Prefsへfloat設定を登録
	/// </summary>
	/// <param name="key">キー</param>
	/// <param name="value">設定したい値</param>
	private static void setFloatValue(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
	}

	/// <summary>
	/// Prefsからfloat設定を取得
	/// </summary>
	/// <param name="key">キー</param>
	private static float getFloatValue(string key)
	{
		float ret = 1.0f;
		if(PlayerPrefs.HasKey(key))
		{
			ret = PlayerPrefs.GetFloat(key);
		}
		return ret;
	}

	#endregion

} // end class
