// Stand-in for the native device/system-data plugin (SysdataPlugin): fixed device values; ids, tokens and settings kept in PlayerPrefs.
using System;
using UnityEngine;

public class SysdataPlugin
{
	static SysdataPlugin instance;

	public static SysdataPlugin Instance {
		get {
			if (instance == null) {
				instance = new SysdataPlugin();
			}
			return instance;
		}
	}

	// PlayerPrefs keys of the plugin's own store.
	const string KEY_ID = "SysdataPlugin.Id";
	const string KEY_TOKEN = "SysdataPlugin.Token";
	const string KEY_DEVICE_HASH = "SysdataPlugin.DeviceHash";
	const string KEY_LEGACY_DEVICE_HASH = "SysdataPlugin.LegacyDeviceHash";
	const string KEY_CURRENCY = "SysdataPlugin.Currency";
	const string KEY_INITIAL_CURRENCY = "SysdataPlugin.InitialCurrency";
	const string KEY_SOUND_OFF = "SysdataPlugin.SoundOff";
	const string KEY_BGM_VOLUME = "SysdataPlugin.BgmVolume";
	const string KEY_SE_VOLUME = "SysdataPlugin.SeVolume";
	const string KEY_INFO_DIALOG = "SysdataPlugin.InfoDialog";
	const string KEY_DEEP_PARAM = "SysdataPlugin.DeepParam";
	const string KEY_SCHEME = "SysdataPlugin.Scheme";
	const string KEY_ADX_ID = "SysdataPlugin.AdxId";
	const string KEY_INITIALIZE_URL = "SysdataPlugin.InitializeUrl";

	/// <summary>The last text copied with CopyToClipboard.</summary>
	public string Clipboard { get; private set; }

	public void Initialize()
	{
	}

	//-----------------------------------
	// Stored values

	public void SetId(string id) { SetString(KEY_ID, id); }
	public string GetId() { return PlayerPrefs.GetString(KEY_ID, string.Empty); }

	public void SetToken(string token) { SetString(KEY_TOKEN, token); }
	public string GetToken() { return PlayerPrefs.GetString(KEY_TOKEN, string.Empty); }

	public void SetCurrency(string currency) { SetString(KEY_CURRENCY, currency); }
	public string GetCurrency() { return PlayerPrefs.GetString(KEY_CURRENCY, string.Empty); }

	public void SetInitialCurrency(string currency) { SetString(KEY_INITIAL_CURRENCY, currency); }
	public string GetInitialCurrency() { return PlayerPrefs.GetString(KEY_INITIAL_CURRENCY, string.Empty); }

	public void SetDeepParam(string param) { SetString(KEY_DEEP_PARAM, param); }
	public string GetDeepParam() { return PlayerPrefs.GetString(KEY_DEEP_PARAM, string.Empty); }

	public void SetScheme(string scheme) { SetString(KEY_SCHEME, scheme); }
	public string GetScheme() { return PlayerPrefs.GetString(KEY_SCHEME, string.Empty); }

	public void SetAdxId(string adxId) { SetString(KEY_ADX_ID, adxId); }
	public string GetAdxId() { return PlayerPrefs.GetString(KEY_ADX_ID, string.Empty); }

	public void SetInitializeUrl(string url) { SetString(KEY_INITIALIZE_URL, url); }
	public string GetInitializeUrl() { return PlayerPrefs.GetString(KEY_INITIALIZE_URL, string.Empty); }

	public void SetSoundOff(bool flag) { SetInt(KEY_SOUND_OFF, flag ? 1 : 0); }
	public bool GetSoundOff() { return PlayerPrefs.GetInt(KEY_SOUND_OFF, 0) != 0; }

	public void SetInfoDialog(bool flag) { SetInt(KEY_INFO_DIALOG, flag ? 1 : 0); }
	public bool GetInfoDialog() { return PlayerPrefs.GetInt(KEY_INFO_DIALOG, 0) != 0; }

	/// <summary>The plugin's default volumes (0..1).</summary>
	public float GetBgmVolume() { return PlayerPrefs.GetFloat(KEY_BGM_VOLUME, 1f); }
	public float GetSeVolume() { return PlayerPrefs.GetFloat(KEY_SE_VOLUME, 1f); }

	/// <summary>A hash made once for this install and kept.</summary>
	public string GetDeviceHash() { return GetOrMakeHash(KEY_DEVICE_HASH); }
	public string GetLegacyDeviceHash() { return GetOrMakeHash(KEY_LEGACY_DEVICE_HASH); }

	public void CopyToClipboard(string text)
	{
		Clipboard = text;
	}

	//-----------------------------------
	// Install and device

	public string GetVersionName() { return Application.version; }

	/// <summary>A genuine install: the signature and package name match.</summary>
	public bool VerifySignature(string signature) { return true; }
	public bool VerifyPackageName1() { return true; }
	public bool VerifyPackageName2(string packageName) { return true; }

	/// <summary>Test-only: the serial of another login holding this device (0: none, the default).</summary>
	public long Serial;

	/// <summary>0: no other login holds this device.</summary>
	public long GetSerial() { return Serial; }

	public bool GetRootDevice() { return false; }

	/// <summary>No re-engagement (deep link) parameter came with the launch.</summary>
	public string GetAFReEngagementParam() { return string.Empty; }

	/// <summary>
	/// These values are fixed whatever the device: Android 7.0, which is the API level 24 that
	/// GetBuildVersion gives, with an en_US locale; only the model and the screen size come from
	/// Unity.
	/// </summary>
	public string GetOsName() { return "Android"; }
	public string GetOsVersion() { return "7.0"; }
	public float GetOsVersionNum() { return 7.0f; }
	public int GetBuildVersion() { return 24; }
	public string GetDeviceName() { return SystemInfo.deviceModel; }
	public string GetLocale() { return "en_US"; }
	public string GetLanguage() { return "en"; }

	/// <summary>
	/// 320 dpi divided by Android's baseline of 160 gives the density of 2 used here.
	/// </summary>
	public float GetDensity() { return 2f; }
	public int GetDensityDpi() { return 320; }
	public float GetScaledDensity() { return 2f; }
	public float GetXdpi() { return 320f; }
	public float GetYdpi() { return 320f; }
	public int GetWidthPixels() { return Screen.width; }
	public int GetHeightPixels() { return Screen.height; }

	//-----------------------------------

	static void SetString(string key, string value)
	{
		// Null is stored as an empty string, which reads back the same as a value never set; Save
		// writes it at once.
		PlayerPrefs.SetString(key, value ?? string.Empty);
		PlayerPrefs.Save();
	}

	static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}

	static string GetOrMakeHash(string key)
	{
		string hash = PlayerPrefs.GetString(key, string.Empty);
		if (string.IsNullOrEmpty(hash)) {
			// Guid format N gives 32 lowercase hex digits with no dashes; each key gets its own
			// value, so the device hash and the legacy hash differ.
			hash = Guid.NewGuid().ToString("N");
			SetString(key, hash);
		}
		return hash;
	}
}
