/*
 * Stores and reads device and player settings. Some values live in Unity PlayerPrefs through the
 * private typed get and set helpers at the end of the class. Others are handed to
 * SysdataPlugin.Instance, and currency and initial currency are written to both, then read from
 * the plugin first. Each private set helper writes PlayerPrefs, saves at once and mirrors the
 * value into cachedList. Reads use cachedList only when UseCache is on and the cached object has
 * the requested type; otherwise they fall back to PlayerPrefs and then to a default. Language and
 * locale prefer a stored default over the platform value, and the volume setters pair the stored
 * preference with the live master volume in USnd.AudioManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using MiniJSON;
using Jalvabex.Consts;


namespace Jalvabex.Core {
    public static class SystemData {
        /// <summary>
        /// Stringのnullを表す文字列
        /// </summary>
        public const string NULL_STRING = "__NULL_STRING__";

        /// <summary>
        /// Used only as the argument to SysdataPlugin.Instance.VerifySignature in
        /// VerifyApplication.
        /// </summary>
        private const string signature = "RMJ/sVzpiBKaCJpmR86z0Q";
		/// <summary>
		/// Serves both as the expected package for VerifyPackageName2 and as the suffix of
		/// StoreUrl, so changing it affects the check and the store link together.
		/// </summary>
		private const string packageName = "jp.garvetra.swfc";

		/// <summary>
		/// SystemDataに保存する際のPlayerPrefsキー（DeviceUniqueID）
		/// </summary>
		private const string SYSDATA_UNIQUE_ID = "SYSDATA_UNIQUE_ID";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（Token）
        /// </summary>
        private const string SYSDATA_TOKEN = "SYSDATA_TOKEN";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（DeviceHash）
        /// </summary>
        private const string SYSDATA_DEVICE_HASH = "SYSDATA_DEVICE_HASH";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（SoundOff）
        /// </summary>
        private const string SYSDATA_SOUND_OFF = "SYSDATA_SOUND_OFF";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（BgmVolume）
        /// </summary>
        private const string SYSDATA_BGM_VOLUME = "SYSDATA_BGM_VOLUME";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（SeVolume）
        /// </summary>
        private const string SYSDATA_SE_VOLUME = "SYSDATA_SE_VOLUME";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（InfoDialog）
        /// </summary>
        private const string SYSDATA_INFO_DIALOG = "SYSDATA_INFO_DIALOG";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（Currency）
        /// </summary>
        private const string SYSDATA_CURRENCY = "SYSDATA_CURRENCY";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（InitialCurrency）
        /// </summary>
        private const string SYSDATA_INITIAL_CURRENCY = "SYSDATA_INITIAL_CURRENCY";

        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（Language）
        /// iOSでデフォルト言語を上書きする場合があるので使用しない
        /// </summary>
        private const string SYSDATA_LANGUAGE = "SYSDATA_LANGUAGE";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（Prologue）
        /// </summary>
        private const string SYSDATA_PROLOGUE = "SYSDATA_PROLOGUE";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（FOX）
        /// </summary>
        private const string SYSDATA_ADFOX = "SYSDATA_ADFOX";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（SDK_INT）
        /// </summary>
        private const string SYSDATA_OS_VERSION = "SYSDATA_OS_VERSION";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（VersionName）
        /// </summary>
        private const string SYSDATA_APP_VERSION = "SYSDATA_APP_VERSION";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（CPU）
        /// </summary>
        private const string SYSDATA_DEVICE_NAME = "SYSDATA_DEVICE_NAME";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（DeepLink用URLパラメータ）
        /// </summary>
        private const string SYSDATA_DEEPLINK_PARAM = "SYSDATA_DEEPLINK_PARAM";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（デバッグ用モード設定）
        /// </summary>
        private const string SYSDATA_DEBUG_MODE = "SYSDATA_DEBUG_MODE";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（Locale）
        /// </summary>
        private const string SYSDATA_LOCALE = "SYSDATA_LOCALE";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（プロローグコールサイン）
        /// </summary>
        private const string SYSDATA_PROLOGUE_CALLSIGN = "SYSDATA_PROLOGUE_CALLSIGN";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（デフォルト言語設定）
        /// </summary>
        private const string SYSDATA_DEFAULT_LANGUAGE = "SYSDATA_DEFAULT_LANGUAGE";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（デフォルトロケール設定）
        /// </summary>
        private const string SYSDATA_DEFAULT_LOCALE = "SYSDATA_DEFAULT_LOCALE";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（DeepLinkスキーマ）
        /// </summary>
        private const string SYSDATA_SCHEME = "SYSDATA_SCHEME";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（広告管理用ユーザID）
        /// </summary>
        private const string SYSDATA_ADX_ID = "SYSDATA_ADX_ID";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（初期化アクセス用URL）
        /// </summary>
        private const string SYSDATA_INITIALIZE_URL = "SYSDATA_INITIALIZE_URL";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（戦闘速度）
        /// </summary>
        private const string SYSDATA_BATTLE_SPEED = "SYSDATA_BATTLE_SPEED";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（艦隊戦の盤面）
        /// </summary>
        private const string SYSDATA_WARSHIP_COMBAT_LAYOUT = "SYSDATA_WARSHIP_COMBAT_LAYOUT";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（ローカルパスワードの生成日時）
        /// </summary>
        private const string SYSDATA_LOCAL_PASSWORD_DATE = "SYSDATA_LOCAL_PASSWORD_DATE";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（クエスト結果 for 起動待ち）
        /// </summary>
        private const string SYSDATA_QUEST_RESULT = "SYSDATA_QUEST_RESULT";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（クエスト再開 for 起動待ち）
        /// </summary>
        private const string SYSDATA_QUEST_RESUME = "SYSDATA_QUEST_RESUME";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（チャットウィンドウ高さ）
        /// </summary>
        private const string SYSDATA_CHATWINDOW_HEIGHT = "SYSDATA_CHATWINDOW_HEIGHT";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（画面サイズに関するパラメータ）
        /// </summary>
        private const string SYSDATA_DENSITY = "SYSDATA_DENSITY";
        private const string SYSDATA_DENSITY_DPI = "SYSDATA_DENSITY_DPI";
        private const string SYSDATA_WIDTH_PIXEL = "SYSDATA_WIDTH_PIXEL";
        private const string SYSDATA_HEIGHT_PIXEL = "SYSDATA_HEIGHT_PIXEL";
        private const string SYSDATA_ROOT_DEVICE = "SYSDATA_ROOT_DEVICE";
        private const string SYSDATA_X_DPI = "SYSDATA_X_DPI";
        private const string SYSDATA_Y_DPI = "SYSDATA_Y_DPI";
        private const string SYSDATA_SCALEED_DENSITY = "SYSDATA_SCALEED_DENSITY";
        private const string SYSDATA_BUILD_VERSION = "SYSDATA_BUILD_VERSION";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（デッキ編成状態）
        /// </summary>
        private const string SYSDATA_DECK_EDIT = "SYSDATA_DECK_EDIT";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（デッキ編成並び替え状態）
        /// </summary>
        private const string SYSDATA_DECK_SORT_STATUS = "SYSDATA_DECK_SORT_STATUS";
        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（Swfログ関連）
        /// </summary>
        private const string SYSDATA_SWF_LOG = "SYSDATA_SWF_LOG";

        /// <summary>
        /// SystemDataに保存する際のPlayerPrefsキー（アセット）
        /// </summary>
        private const string SYSDATA_CARDLIST = "SYSDATA_CARDLIST";
        private const string SYSDATA_CARDSELL_LIST = "SYSDATA_CARDSELL_LIST";

        /// <summary>
        /// Holds values written during this session by the set helpers, keyed by PlayerPrefs key
        /// and boxed as string, int or float. Reads never fill it, so a key appears here only after
        /// it has been set.
        /// </summary>
        static Dictionary<string, object> cachedList;

        /// <summary>
        /// The cache starts disabled, so the first read after type initialization goes straight to
        /// PlayerPrefs; that read then turns UseCache on.
        /// </summary>
        static SystemData() {
            UseCache = false;
            cachedList = new Dictionary<string, object>();
        }

        /// <summary>
        /// SistemData ->(UseCache = false)-> PlayerPrefs
        /// SistemData ->(UseCache = true) -> cachedList-PlayerPrefs
        /// </summary>
        /// <value><c>true</c> if use cache; otherwise, <c>false</c>.</value>
        public static bool UseCache { get; set; }

        /// <summary>
        /// ユーザ情報のAccountKey
        /// </summary>
        public static string AccountKey { get; set; }

        /// <summary>
		/// 使用HardwareAcceleratedフラグをゲッター
        /// </summary>
        /// <returns><c>true</c>使用する<c>false</c>使用しない.</returns>
		public static bool UseHardwareAccelerated {
			// A missing key reads as 1, so hardware acceleration counts as enabled until it is
			// explicitly set false. The flag is stored as int 1 or 0 because PlayerPrefs has no
			// bool.
			get {
                bool canUse = true;
                canUse = (getIntValue("UseHardwareAcceleratedU5",1) == 1);
				return canUse;
			}
			set {
                setIntValue("UseHardwareAcceleratedU5", (value)? 1: 0);
			}
		}

		/// <summary>
		/// SWFC-2160対応
		/// WKWebViewを使用しないフラグ
		/// オフ機能だけ残る
		/// </summary>
		public static bool DontUseWKWebView
		{
			get
			{
				bool flag = false;
				return flag;
			}
			set
			{
                
			}
		}

		/// <summary>
		/// 所属軍団グループチャットの最終既読メッセージID
		/// </summary>
		public static ulong LastLegionChatID {
			// Stored as a decimal string because PlayerPrefs ints are 32-bit and cannot hold a
			// ulong. A missing key (empty string) or text that does not parse yields 0.
			get {
				ulong id;
				return ulong.TryParse(getStringValue("LastLegionChatID"), out id) ? id : 0 ;
			}
			
			set {
                setStringValue("LastLegionChatID", value.ToString());
			} 
		}

		/// <summary>
		/// 最低アプリバージョン
		/// </summary>
		public static string MinAppVersion
		{
			// Kept only in memory and never written to PlayerPrefs, so it is null at every launch
			// until assigned.
			get;
			set;
		}

        /// <summary>
        /// 更新フラグ
        /// </summary>
        public static bool NeedUpdate {
            // In memory only, so it is false at every launch until something sets it.
            get;
            set;
        }

        /// <summary>
        /// Write-only: the text goes straight to the plugin's clipboard copy and nothing is kept
        /// here to read back.
        /// </summary>
        public static string Clipboard {
            set {
                SysdataPlugin.Instance.CopyToClipboard(value);
            }
        }

        /// <summary>
        /// 今のバージョン
        /// </summary>
        /// <value>The version.</value>
        public static Version Version
        {
            get
            {
                //現在のバージョン
                Version localVersion = null;
                // System.Version throws on null, empty or malformed text, including a single
                // number such as "5". Any exception from either the plugin call or the parse
                // therefore yields 0.0.0.
                try
                {
                    localVersion = new Version(SysdataPlugin.Instance.GetVersionName());
                }
                catch
                {
                    localVersion = new Version(0 , 0 , 0);
                }
                return localVersion;
            }
        }

        /// <summary>
        /// 最終バージョン
        /// </summary>
        public static Version LastVersion
        {
            get
            {
                Version localVersion = null;
                try
                {
                    // Reads the value saved by UpdateLastVersion. With nothing saved, the default
                    // "0.0.0" parses normally, and corrupt text also falls back to 0.0.0, so the
                    // result is never null.
                    localVersion = new Version(getStringValue("LastVersion" , "0.0.0"));
                }
                catch
                {
                    localVersion = new Version(0 , 0 , 0);
                }
                return localVersion;
            }
        }

		/// <summary>
		/// Saves the plugin's current version name under LastVersion so that later LastVersion
		/// reads can be set against Version. Any exception from the plugin or the write is
		/// swallowed.
		/// </summary>
		public static void UpdateLastVersion()
		{
			try
			{
                setStringValue("LastVersion" , SysdataPlugin.Instance.GetVersionName());
			}
			catch {}
		}
		/// <summary>
		/// その他のゲームのURL
		/// </summary>
		public static string OtherGameUrl
		{
			get
			{
				// A missing key returns an empty string, not null.
				return getStringValue("OtherGameUrl");
			}
			set
			{
                setStringValue("OtherGameUrl", value);
			}
		}

		/// <summary>
		/// ストアのURL
		/// </summary>
		public static string StoreUrl
		{
			get
			{
				// Built from packageName with the store deep-link scheme rather than read from
				// storage.
				return "market://details?id=" + SystemData.packageName;
			}
		}

		/// <summary>
		/// チャットの削除する数
		/// </summary>
		public static int ChatReadMax
		{
			get
			{
				// A missing key reads as 0, the default of the one-argument getIntValue.
				return getIntValue("ChatReadMax");
			}
			set
			{
                setIntValue("ChatReadMax", value);
			}
		}

		//チャットの再生間隔(ユーザが閉じてる状態の時)
		/// <summary>
		/// チャットの再生間隔(ユーザが閉じてる状態の時)
		/// </summary>
		public static float ChatIntervalTimeWhenClose
		{
			get
			{
				// The one-argument getFloatValue defaults to 1f, so an interval that was never
				// stored reads as 1.
				return getFloatValue("ChatIntervalTimeWhenClose");
			}
			set
			{
                setFloatValue("ChatIntervalTimeWhenClose", value);
			}
		}

		//チャットの再生間隔(ユーザが開いてる状態の時)
		/// <summary>
		/// チャットの再生間隔(ユーザが開いてる状態の時)
		/// </summary>
		public static float ChatIntervalTimeWhenOpen
		{
			get
			{
				// Same 1f default as the closed-state interval when the key is missing.
				return getFloatValue("ChatIntervalTimeWhenOpen");
			}
			set
			{
                setFloatValue("ChatIntervalTimeWhenOpen", value);
			}
		}

        /// <summary>
        /// 所属陣営
        /// </summary>
        public static Jalvabex.Consts.Force.ForceType Force
        {
            get
            {
                // A stored 0, which is also what a missing key returns, maps to ForceType.Light.
                // Any other stored int is cast as it stands.
                int f = getIntValue("Force");
                return (Jalvabex.Consts.Force.ForceType)(f == 0 ? (int)Jalvabex.Consts.Force.ForceType.Light : f);
            }
            set
            {
                setIntValue("Force", (int)value);
            }
        }

        /// <summary>
        /// アプリの署名とパッケージ名を検証し、不正なら終了する
        /// </summary>
        public static void VerifyApplication ()
        {
            // All three checks run before the decision, and Application.Quit is called if any of
            // them returns false.
            bool isSignatureCheck = SysdataPlugin.Instance.VerifySignature(signature);
            bool isPackageCheck1 = SysdataPlugin.Instance.VerifyPackageName1();
            bool isPackageCheck2 = SysdataPlugin.Instance.VerifyPackageName2(packageName);
            if (!isSignatureCheck || !isPackageCheck1 || !isPackageCheck2)
            {
                Application.Quit();
            }
        }

        /// <summary>
        /// ローカルパスワードの生成日時の設定
        /// </summary>
        public static void SetLocalPasswordDate(bool isNow = true)
        {
            // When isNow is false, a fixed date far in the past is stored instead of the current
            // local time.
            DateTime value = System.DateTime.Now;
            if (!isNow)
            {
                value = new System.DateTime(2000, 1, 1, 0, 0, 0);
            }
            // Written as the DateTime.ToBinary long in decimal text, so the DateTime.Kind survives
            // the round trip through a string.
            setStringValue(SYSDATA_LOCAL_PASSWORD_DATE, value.ToBinary().ToString());
        }
        /// <summary>
        /// ローカルパスワードの生成日時の取得
        /// </summary>
        /// <returns></returns>
        public static DateTime GetLocalPasswordDate()
        {
            // This reads and writes SYSDATA_LOCAL_PASSWORD_DATE, a key of its own.
            string value = getStringValue(SYSDATA_LOCAL_PASSWORD_DATE);
            // An empty result covers both a missing key and an empty stored value. The fixed
            // default date is written and read back, so the parse below gets numeric text unless
            // the stored value holds something else, in which case Convert.ToInt64 throws.
            if (value == null || value.Equals(string.Empty)) 
            {
                Debug.LogWarning("SYSDATA_LOCAL_PASSWORD_DATE is not set");
                SetLocalPasswordDate(false);
                // The re-read can be served from cachedList, because the setter just mirrored the
                // value there and the previous read turned UseCache on.
                value = getStringValue(SYSDATA_LOCAL_PASSWORD_DATE);
            }
            DateTime time = DateTime.FromBinary(Convert.ToInt64(value));
            return time;
        }
        /// <summary>
        /// 戦闘速度の設定
        /// </summary>
        public static void SetBattleSpeed(int speed) 
        {
            setIntValue(SYSDATA_BATTLE_SPEED, speed);
        }
        /// <summary>
        /// 戦闘速度の取得
        /// </summary>
        public static int GetBattleSpeed() 
        {
            // A missing key returns 0.
            return getIntValue(SYSDATA_BATTLE_SPEED);
        }
        /// <summary>
        /// 艦隊戦の盤面の設定
        /// </summary>
        public static void SetWarshipCombatLayout(int value)
        {
            setIntValue(SYSDATA_WARSHIP_COMBAT_LAYOUT, value);
        }
        /// <summary>
        /// 艦隊戦の盤面の取得
        /// </summary>
        public static int GetWarshipCombatLayout()
        {
            // A missing key returns 0.
            return getIntValue(SYSDATA_WARSHIP_COMBAT_LAYOUT);
        }

        /// <summary>
        /// ユーザーIDのセット
        /// </summary>
        public static void SetUserId(string userId)
        {
            // User ID and token are kept by the plugin, not in PlayerPrefs.
            SysdataPlugin.Instance.SetId(userId);
        }
        /// <summary>
        /// ユーザーIDのゲッター
        /// </summary>
        public static string GetUserId()
        {
            string id = string.Empty;
            id = SysdataPlugin.Instance.GetId();
            return id;
        }
        /// <summary>
        /// ユーザートークンのセット
        /// </summary>
        public static void SetUserToken(string token)
        {
            SysdataPlugin.Instance.SetToken(token);
        }
        /// <summary>
        /// ユーザートークンのゲッター
        /// </summary>
        public static string GetUserToken()
        {
            string token = string.Empty;
            token = SysdataPlugin.Instance.GetToken();
            return token;
        }

        /// <summary>
        /// Deviceハッシュのゲッター
        /// </summary>
        public static string GetDeviceHash()
        {
            return SysdataPlugin.Instance.GetDeviceHash();
        }
        /// <summary>
        /// Deviceハッシュ(レガシー)のゲッター
        /// </summary>
        public static string GetLegacyDeviceHash()
        {
            return SysdataPlugin.Instance.GetLegacyDeviceHash();
        }

        /// <summary>
        /// Currencyのセット
        /// </summary>
        public static void SetCurrency(string value)
        {
            // Written to PlayerPrefs first and then to the plugin, so GetCurrency still has the
            // PlayerPrefs copy if the plugin later returns nothing.
            setStringValue(SYSDATA_CURRENCY, value);
            SysdataPlugin.Instance.SetCurrency(value);
        }
        /// <summary>
        /// Currencyのゲッター
        /// </summary>
        public static string GetCurrency()
        {
            string ret = SysdataPlugin.Instance.GetCurrency();

            // The plugin value wins. Only a null or empty plugin result falls back to the
            // PlayerPrefs copy, which is itself empty if it was never set.
            if (string.IsNullOrEmpty(ret))
            {
                ret = getStringValue(SYSDATA_CURRENCY);
            }

            return ret;
        }

        /// <summary>
        /// InitialCurrencyのセット
        /// </summary>
        public static void SetInitialCurrency(string value)
        {
            setStringValue(SYSDATA_INITIAL_CURRENCY, value);
            // Same two-store write as SetCurrency; GetInitialCurrency reads the plugin first.
            SysdataPlugin.Instance.SetInitialCurrency(value);
        }
        /// <summary>
        /// InitialCurrencyのゲッター
        /// </summary>
        public static string GetInitialCurrency()
        {
            string ret = SysdataPlugin.Instance.GetInitialCurrency();

            // A null or empty plugin value falls back to the PlayerPrefs copy, which is empty if
            // never set.
            if (string.IsNullOrEmpty(ret))
            {
                ret = getStringValue(SYSDATA_INITIAL_CURRENCY);
            }
            
            return ret;
        }

        /// <summary>
        /// プラットフォームが判別したロケールを取得
        /// </summary>
        public static string GetNativeLocale()
        {
            string locale = string.Empty;
            locale = SysdataPlugin.Instance.GetLocale();
            return locale;
        }

		public static string GetLocale()
		{
			// A non-empty stored default locale overrides the one the platform reports.
			string locale = !string.IsNullOrEmpty(GetDefaultLocale()) ? GetDefaultLocale() : GetNativeLocale();

			// 言語コードの取得(先頭2文字を言語、5文字以上なら残りを国として処理する)
			int length = locale.Length;
			// Example: "ja_JP" has length 5, so language is "ja" and country is "_JP". Remove
			// keeps everything after the first two characters, separator included, giving "ja_JP"
			// if "ja" is listed or "en_JP" if not. "jaJ" (length 3) drops the rest and gives "ja",
			// and anything shorter than two characters becomes "en".
			if(!string.IsNullOrEmpty(locale) && length >= 2)
			{
				string language = locale.Substring(0, 2);
				string country = (length >= 5) ? locale.Remove(0, 2) : string.Empty;
				
                // Only the two-letter prefix is checked against Language.List; the country part is
                // kept unchanged even when the language falls back to "en".
                language = Jalvabex.Consts.Language.List.Contains(language) ? language : "en";

				locale = language + country;
			}
			else
			{
				// デフォルト
				locale = "en";
			}

			return locale;
		}

		/// <summary>
		/// GetLanguage treats an empty stored default as unset, so storing an empty string brings
		/// back the platform language.
		/// </summary>
		public static void SetDefaultLanguage(string value)
		{
			setStringValue(SYSDATA_DEFAULT_LANGUAGE, value);
		}

		public static string GetDefaultLanguage()
		{
			return getStringValue(SYSDATA_DEFAULT_LANGUAGE);
		}

		/// <summary>
		/// GetLocale treats an empty stored default as unset, so storing an empty string brings
		/// back the platform locale.
		/// </summary>
		public static void SetDefaultLocale(string value)
		{
			setStringValue(SYSDATA_DEFAULT_LOCALE, value);
		}

		public static string GetDefaultLocale()
		{
			return getStringValue(SYSDATA_DEFAULT_LOCALE);
		}

        /// <summary>
        /// OS名のゲッター
        /// </summary>
        public static string GetOsName()
        {
            return SysdataPlugin.Instance.GetOsName();
        }

		/// <summary>
		/// プラットフォームが判別した言語を取得
		/// </summary>
		/// <returns>2バイト言語コード</returns>
		public static string GetNativeLanguage()
        {
            string language = string.Empty;
            language = SysdataPlugin.Instance.GetLanguage();
            return language;
        }

		/// <summary>
		/// 使用言語のゲッター
		/// </summary>
		public static string GetLanguage()
		{
			string language = string.Empty;

			// Unlike GetLocale, the Contains check below compares the whole string. A native value
			// of "fr" that is not in Language.List becomes "en", and a longer code must appear in
			// the list verbatim.
			language = !string.IsNullOrEmpty(GetDefaultLanguage()) ? GetDefaultLanguage() : GetNativeLanguage();

			// 対応言語以外はenに変更
			language = Jalvabex.Consts.Language.List.Contains(language) ? language : "en";

			return language;
		}

        /// <summary>
        /// デッキ編成状態のセット
        /// </summary>
        public static void SetDeckEdit(string value)
        {
            setStringValue(SYSDATA_DECK_EDIT, value);
        }
        /// <summary>
        /// デッキ編成状態のゲッター
        /// </summary>
        public static string GetDeckEdit()
        {
            // A missing key returns an empty string.
            return getStringValue(SYSDATA_DECK_EDIT);
        }
        /// <summary>
        /// デッキ編成並び替え状態のセット
        /// </summary>
        public static void SetDeckSortStatus(int value)
        {
            setIntValue(SYSDATA_DECK_SORT_STATUS, value);
        }
        /// <summary>
        /// デッキ編成並び替え状態のゲッター
        /// </summary>
        public static int GetDeckSortStatus()
        {
            // A missing key returns 0.
            return getIntValue(SYSDATA_DECK_SORT_STATUS);
        }

        /// <summary>
        /// クエスト結果(起動待ち)のセット
        /// </summary>
        public static void SetQuestResult(string value)
        {
            setStringValue(SYSDATA_QUEST_RESULT, value);
        }
        /// <summary>
        /// クエスト結果(起動待ち)のゲッター
        /// </summary>
        public static string GetQuestResult()
        {
            // Stored as an opaque string; a missing key reads back as an empty string, not null.
            return getStringValue(SYSDATA_QUEST_RESULT);
        }

        /// <summary>
        /// クエスト再開ここから(起動待ち)のセット
        /// </summary>
        public static void SetQuestResume(string value)
        {
            setStringValue(SYSDATA_QUEST_RESUME, value);
        }
        /// <summary>
        /// クエスト再開ここから(起動待ち)のゲッター
        /// </summary>
        public static string GetQuestResume()
        {
            // Stored as an opaque string; a missing key reads back as an empty string, not null.
            return getStringValue(SYSDATA_QUEST_RESUME);
        }

        /// <summary>
        /// チャットウィンドウの高さのセット
        /// </summary>
        public static void SetChatWindowHeight(float height) 
        {
            setFloatValue(SYSDATA_CHATWINDOW_HEIGHT, height);
        }
        /// <summary>
        /// チャットウィンドウの高さのゲッター
        /// </summary>
        public static float GetChatWindowHeight() 
        {
            // 0.5f is returned when nothing is stored, instead of the 1f default of the
            // one-argument float read.
            return getFloatValue(SYSDATA_CHATWINDOW_HEIGHT, 0.5f);
        }

        /// <summary>
        /// プロローグのセット
        /// </summary>
        public static void SetPrologue(int value)
        {
            setIntValue(SYSDATA_PROLOGUE, value);
        }
        /// <summary>
        /// プロローグのゲッター
        /// </summary>
        public static int GetPrologue()
        {
            int prologue = -1;
            // A missing key yields 0 from getIntValue, so the result is 0, not -1, before anything
            // is stored.
            prologue = getIntValue(SYSDATA_PROLOGUE);
            return prologue;
        }
        /// <summary>
        /// プローグコールサインのセット
        /// </summary>
        public static void SetPrologueCallSign(string value)
        {
            setStringValue(SYSDATA_PROLOGUE_CALLSIGN, value);
        }
        /// <summary>
        /// プローグコールサインのゲッター
        /// </summary>
        public static string GetPrologueCallSign()
        {
            return getStringValue(SYSDATA_PROLOGUE_CALLSIGN);
        }

        /// <summary>
        /// サウンドオフフラグのセッター
        /// </summary>
        /// <param name="flag">flag.</param>
        public static void SetSoundOff(bool flag)
        {
            // The flag goes to the plugin first. Both master volumes are then applied: 0 when
            // sound is off, otherwise the stored volumes or, if none are stored, the plugin's own
            // volumes.
            SysdataPlugin.Instance.SetSoundOff(flag);
            
            float bgm = 0f;
            float se = 0f;
            if(!flag) {
                // These values skip the Clamp01 used by GetBgmVolume and GetSeVolume. Unlike
                // SetBgmVolume, this path does not check whether other audio is playing before
                // restoring BGM.
                bgm = getFloatValue(SYSDATA_BGM_VOLUME, SysdataPlugin.Instance.GetBgmVolume());
                se = getFloatValue(SYSDATA_SE_VOLUME, SysdataPlugin.Instance.GetSeVolume());
            }
            USnd.AudioManager.SetMasterVolume("BGM", bgm, -1f);
            USnd.AudioManager.SetMasterVolume("SE", se, -1f);
        }

        /// <summary>
        /// サウンドオフフラグのゲッター
        /// </summary>
        public static bool GetSoundOff()
        {
            bool flag = true;
            // The flag lives in the plugin only; PlayerPrefs is not read.
            flag = SysdataPlugin.Instance.GetSoundOff();
            return flag;
        }

        /// <summary>
        /// BGM音量のセッター
        /// </summary>
        public static void SetBgmVolume(float volume)
        {
            // Example: 1.3 becomes 1 and -0.2 becomes 0, and this clamped value is what gets
            // saved.
            float vol = volume;
            if (vol < 0f) vol = 0f;
            else if (vol > 1f) vol = 1f;

            float newVol = vol;

            // Muting changes only the applied level. With sound off or other audio playing, vol is
            // still stored while BGM plays at 0, so the user's level comes back when the stored
            // value is applied again.
            if (SysdataPlugin.Instance.GetSoundOff()) {
                newVol = 0f;
            }

            // SetSeVolume has no such check, so sound effects keep their level while other audio
            // plays.
            if (USndPlugin.IsMusicPlaying() || USndPlugin.IsOtherAudioPlaying())
            {
                // 他アプリで再生中ならUnityの音量は0
                newVol = 0f;
            }

            setFloatValue(SYSDATA_BGM_VOLUME, vol);
            USnd.AudioManager.SetMasterVolume("BGM", newVol, -1f);
        }

        /// <summary>
        /// BGM音量のゲッター
        /// </summary>
        public static float GetBgmVolume()
        {
            // When nothing is stored, the plugin's volume is used, and Clamp01 keeps either source
            // within 0..1.
            return Mathf.Clamp01(getFloatValue(SYSDATA_BGM_VOLUME, SysdataPlugin.Instance.GetBgmVolume()));
        }

        /// <summary>
        /// SE音量のセッター
        /// </summary>
        public static void SetSeVolume(float volume)
        {
            float vol = volume;
            if (vol < 0f) vol = 0f;
            else if (vol > 1f) vol = 1f;

            float newVol = vol;
            // Sound-off mutes the applied SE level, but the clamped vol is still saved for later.
            if (SysdataPlugin.Instance.GetSoundOff()) {
                newVol = 0f;
            }
            setFloatValue(SYSDATA_SE_VOLUME, vol);
            USnd.AudioManager.SetMasterVolume("SE", newVol, -1f);
        }

        /// <summary>
        /// SE音量のゲッター
        /// </summary>
        public static float GetSeVolume()
        {
            return Mathf.Clamp01(getFloatValue(SYSDATA_SE_VOLUME, SysdataPlugin.Instance.GetSeVolume()));
        }

        /// <summary>
        /// 情報ダイアログフラグのセッター
        /// </summary>
        /// <param name="flag">flag.</param>
        public static void SetInfoDialog(bool flag)
        {
            // The flag is kept by the plugin only; nothing goes to PlayerPrefs or cachedList.
            SysdataPlugin.Instance.SetInfoDialog(flag);
        }

        /// <summary>
        /// 情報ダイアログフラグのゲッター
        /// </summary>
        public static bool GetInfoDialog()
        {
            bool flag = true;
            flag = SysdataPlugin.Instance.GetInfoDialog();
            return flag;
        }

        /// <summary>
        /// 未使用
        /// </summary>
        public static void SetFox(int value)
        {
        }

        /// <summary>
        /// 未使用
        /// </summary>
        public static int GetFox()
        {
            int sdk = -1;
            return sdk;
        }

        /// <summary>
        /// OSバージョンのゲッター
        /// </summary>
        public static string GetOsVersion()
        {
            string version = string.Empty;
            version = SysdataPlugin.Instance.GetOsVersion();
            return version;
        }
        public static float GetOsVersionNum()
        {
            float version = 0f;
            version = SysdataPlugin.Instance.GetOsVersionNum();
            return version;
        }

        /// <summary>
        /// Returns the raw plugin string, unlike Version, which parses it and falls back to 0.0.0
        /// on failure.
        /// </summary>
        [Obsolete("This method is obsolete. Use Version property instead.")]
        public static string GetVersionName()
        {
            return SysdataPlugin.Instance.GetVersionName();
        }

        /// <summary>
        /// デバイス名のゲッター
        /// </summary>
        public static string GetDeviceName()
        {
            string name = string.Empty;
            name = SysdataPlugin.Instance.GetDeviceName();
            return name;
        }

        /// <summary>
        /// DeepLink用URLパラメータのセッター
        /// </summary>
        public static void SetDeepParam(string param)
        {
            // The parameter is kept by the plugin only; this class stores nothing.
            SysdataPlugin.Instance.SetDeepParam(param);
        }

        /// <summary>
        /// DeepLink用URLパラメータのゲッター
        /// </summary>
        public static string GetDeepParam()
        {
            string param = string.Empty;
            param = SysdataPlugin.Instance.GetDeepParam();
            return param;
        }

		/// <summary>
		/// デバイスのシリアル番号
		/// </summary>
		/// <returns>The serial.</returns>
		public static long GetSerial()
		{
			return SysdataPlugin.Instance.GetSerial();
		}

		/// <summary>
		/// 画面密度のゲッター
		/// </summary>
		/// <returns>The density.</returns>
		public static float GetDensity()
		{
			float density = 0;
			density = SysdataPlugin.Instance.GetDensity();
			return density;
		}

		/// <summary>
		/// 画面密度(DPI)のゲッター
		/// </summary>
		/// <returns>The density dpi.</returns>
		public static int GetDensityDpi()
		{
			int dpi = 0;
			dpi = SysdataPlugin.Instance.GetDensityDpi();
			return dpi;
		}

		/// <summary>
		/// 画面縦解像度(ピクセル)のゲッター
		/// </summary>
		/// <returns>The height pixels.</returns>
		public static int GetHeightPixels()
		{
			int height = 0;
			height = SysdataPlugin.Instance.GetHeightPixels();
			return height;
		} 

		/// <summary>
		/// 画面横解像度(ピクセル)のゲッター
		/// </summary>
		/// <returns>The width pixels.</returns>
		public static int GetWidthPixels()
		{
			int width = 0;
			width = SysdataPlugin.Instance.GetWidthPixels();
			return width;
		}

		/// <summary>
		/// 文字拡大率のゲッター
		/// </summary>
		/// <returns>The scaled density.</returns>
		public static float GetScaledDensity()
		{
			float density = 1f;
			density = SysdataPlugin.Instance.GetScaledDensity();
			return density;
		}

		/// <summary>
		/// 画面水平密度のゲッター
		/// </summary>
		/// <returns>The xdpi.</returns>
		public static float GetXdpi()
		{
			float dpi = 1f;
			dpi = SysdataPlugin.Instance.GetXdpi();
			return dpi;
		}

		/// <summary>
		/// 画面垂直密度のゲッター
		/// </summary>
		/// <returns>The ydpi.</returns>
		public static float GetYdpi()
		{
			float dpi = 1f;
			dpi = SysdataPlugin.Instance.GetYdpi();
			return dpi;
		}

        /// <summary>
        /// ビルドバージョンのゲッター
        /// </summary>
        /// <returns>The build version.</returns>
        public static int GetBuildVersion()
        {
            int version = 0;
            version = SysdataPlugin.Instance.GetBuildVersion();
            return version;
        }

		/// <summary>
		/// ルート権限のゲッター
		/// </summary>
		/// <returns>The root device.</returns>
		public static bool GetRootDevice()
		{
			bool root = false;
			root = SysdataPlugin.Instance.GetRootDevice();
			return root;
		}

        /// <summary>
        /// deeplink用のスキームを設定
        /// </summary>
        /// <param name="scheme">Scheme.</param>
        public static void SetScheme(string scheme)
        {
            // The scheme is held by the plugin; nothing is written to PlayerPrefs or cachedList
            // here.
            SysdataPlugin.Instance.SetScheme(scheme);
        }

        /// <summary>
        /// deeplink用のスキームを取得
        /// </summary>
        /// <returns>The scheme.</returns>
        public static string GetScheme()
        {
            string scheme = string.Empty;
            scheme = SysdataPlugin.Instance.GetScheme();
            return scheme;
        }

        /// <summary>
        /// Adxの設定
        /// </summary>
        /// <param name="adxId">Adx identifier.</param>
        public static void SetAdxId(string adxId)
        {
            // The ID is held by the plugin; nothing is written to PlayerPrefs or cachedList here.
            SysdataPlugin.Instance.SetAdxId(adxId);
        }

        /// <summary>
        /// AdxIdのゲッター
        /// </summary>
        /// <returns>The adx identifier.</returns>
        public static string GetAdxId()
        {
            string adxId = string.Empty;
            adxId = SysdataPlugin.Instance.GetAdxId();
            return adxId;
        }

        /// <summary>
        /// 初期化アクセス用URLのセッター
        /// </summary>
        /// <param name="url">URL.</param>
        public static void SetInitializeUrl(string url)
        {
            // The URL is held by the plugin; nothing is written to PlayerPrefs or cachedList here.
            SysdataPlugin.Instance.SetInitializeUrl(url);
        }

        /// <summary>
        /// 初期化アクセス用URLのゲッター
        /// </summary>
        /// <returns>The initialize URL.</returns>
        public static string GetInitializeUrl() 
        {
            string url = string.Empty;
            url = SysdataPlugin.Instance.GetInitializeUrl();
            return url;
        }

        //----------

        /// <summary>
        /// アセットのセッター
        /// </summary>
        public static void SetCardList(IDictionary<string, object> value)
        {
            // Serialized to JSON with MiniJSON and stored under SYSDATA_CARDLIST. SetCardListCsv
            // writes the same key, so the last writer decides what both getters return.
            setStringValue(SYSDATA_CARDLIST, Json.Serialize(value));
        }
        /// <summary>
        /// アセットのゲッター
        /// </summary>
        /// <returns>The card list.</returns>
        public static IDictionary<string, object> GetCardList()
        {
            // A missing key reads as an empty string and yields null. Non-empty text is parsed
            // with Json.Deserialize and cast, so it must be a JSON object for the cast to
            // IDictionary to succeed.
            string tmp = getStringValue(SYSDATA_CARDLIST);
            // Logs the whole stored string on every call.
            Debug.Log("GetCardList:"+ tmp);

            if (tmp != string.Empty)
            {
                return  (IDictionary<string, object>)Json.Deserialize(tmp);
            }

           return null;
        }

		/// <summary>
		/// カードリストのCSVのセッター
		/// </summary>
		/// <param name="value">CSVの文字列</param>
		public static void SetCardListCsv(string value)
		{
            // Replaces any JSON written by SetCardList, since both use SYSDATA_CARDLIST.
            setStringValue(SYSDATA_CARDLIST, value);
		}

		/// <summary>
		/// カードリストのCSVのゲッター
		/// </summary>
		public static string GetCardListCsv()
		{
			return getStringValue(SYSDATA_CARDLIST);
		}

		/// <summary>
		/// 売却画面の種類・絞込・並び順 (type,filter,sort)
		/// </summary>
		public static void SetCardSellList(string value)
		{
			// Type, filter and sort are stored together as one string; this class does not split
			// or check it.
			setStringValue(SYSDATA_CARDSELL_LIST, value);
		}

		public static string GetCardSellList()
		{
			return getStringValue(SYSDATA_CARDSELL_LIST);
		}

        //---- 値を設定
        private static void setStringValue(string key, string value)
        {
            // PlayerPrefs.Save runs on every write, so the value is flushed immediately. The cache
            // is updated whether or not UseCache is on, so a later cached read sees this value.
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
            // An existing entry is replaced even if it held another type, such as an int stored
            // earlier under the same key.
            if (cachedList.ContainsKey(key))
            { cachedList[key] = value; }
            else{ cachedList.Add(key, value); }
        }
        //---- 値を取得
        private static string getStringValue(string key)
        {
            // The default is string.Empty, so a key that was never stored reads as empty rather
            // than null.
            return getStringValue(key, string.Empty);
        }
        private static string getStringValue(string key, string defaultValue)
        {
            string ret = defaultValue;
            // The cache is used only when it is enabled and the cached object is a string. Any
            // other type, or a key not set this session, falls through to PlayerPrefs, and then to
            // defaultValue when PlayerPrefs lacks the key.
            if (UseCache && cachedList.ContainsKey(key) && cachedList[key] is string) {
                ret = (cachedList[key] as string);
            } else if(PlayerPrefs.HasKey(key)) {
                ret = PlayerPrefs.GetString(key);
            }
            // Every read turns caching on, so setting UseCache to false only makes the next single
            // read skip cachedList.
            UseCache = true;
            return ret;
        }

        //---- 値を設定
        private static void setIntValue(string key, int value)
        {
            // Same write, Save and mirror order as setStringValue, with the int boxed in
            // cachedList.
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
            if (cachedList.ContainsKey(key))
            { cachedList[key] = value; }
            else{
                cachedList.Add(key, value);
            }
        }
        //---- 値を取得
        private static int getIntValue(string key)
        {
            // A missing int key reads as 0.
            return getIntValue(key, 0);
        }
        private static int getIntValue(string key, int defaultValue)
        {
            int ret = defaultValue;
            // Example: after setIntValue("Force", 2), a later read returns the boxed 2 from
            // cachedList once UseCache is on. If the last write to that key was a string, the is
            // int test fails and PlayerPrefs.GetInt is used.
            if (UseCache && cachedList.ContainsKey(key) && cachedList[key] is int) {
                ret = (int)cachedList[key];
            } else if(PlayerPrefs.HasKey(key)) {
                ret = PlayerPrefs.GetInt(key);
            }
            UseCache = true;
            return ret;
        }   

        //---- 値を設定
        private static void setFloatValue(string key, float value)
        {
            // Same write, Save and mirror order as the other setters, with the float boxed in
            // cachedList.
            PlayerPrefs.SetFloat(key, value);
            PlayerPrefs.Save();
            if (cachedList.ContainsKey(key))
            { cachedList[key] = value; }
            else{
                cachedList.Add(key, value);
            }
        }
        //---- 値を取得
        private static float getFloatValue(string key)
        {
            // The float default is 1f, not 0, which is what the chat interval properties return
            // when unset.
            return getFloatValue(key, 1f);
        }
        private static float getFloatValue(string key, float defaultValue)
        {
            float ret = defaultValue;
            // The type test is exact: a boxed int under the same key does not pass the is float
            // test, so the read goes to PlayerPrefs.
            if (UseCache && cachedList.ContainsKey(key) && cachedList[key] is float) {
                ret = (float)cachedList[key];
            } else if(PlayerPrefs.HasKey(key)) {
                ret = PlayerPrefs.GetFloat(key);
            }
            UseCache = true;
            return ret;
        }
    }
}
