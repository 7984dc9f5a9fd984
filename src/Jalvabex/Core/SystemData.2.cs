using System;
using UnityEngine;
using MiniJSON;
using System.Text;
using JALVABEX.Core;

namespace JALVABEX.Core {
    /// <summary>
    /// システムデータ
    /// </summary>
    public class SystemData : MonoBehaviour {
        /// <summary>
        /// null文字列
        /// </summary>
        public const string NULL_STRING = "__NULL_STRING__";

        ///ユーザー情報系保存場所
        private const string SYSDATA_UNIQUE_ID = "SYSDATA_UNIQUE_ID"; // ユニークID keyは 「SYSDATA_UNIQUE_ID」

        private const string SYSDATA_TOKEN = "SYSDATA_TOKEN"; // トークン
        private const string SYSDATA_DEVICE_HASH = "SYSDATA_DEVICE_HASH"; // デバイスID

        /// 音関連保存場所
        private const string SYSDATA_SOUND_OFF = "SYSDATA_SOUND_OFF"; // サウンドオン・オフ
        private const string SYSDATA_BGM_VOLUME = "SYSDATA_BGM_VOLUME"; // BGM音量
        private const string SYSDATA_SE_VOLUME = "SYSDATA_SE_VOLUME"; // SE音量

        /// 表示物関連保存場所
        private const string SYSDATA_INFO_DIALOG = "SYSDATA_INFO_DIALOG"; // 警告メッセージ外部ブラウザ設定

        /*
		 * 通貨
		 */
        private const string SYSDATA_CURRENCY = "SYSDATA_CURRENCY"; // 通貨コード

        private const string SYSDATA_INITIAL_CURRENCY = "SYSDATA_INITIAL_CURRENCY"; // 初期通貨コード

        /*
		 * 規約
		 */
        private const string SYSDATA_LANGUAGE = "SYSDATA_LANGUAGE"; // 規約ロケール JP,ENの形式
        private const string SYSDATA_PROLOGUE = "SYSDATA_PROLOGUE"; // プロローグ状態

        private const string SYSDATA_ADFOX = "SYSDATA_ADFOX"; // ADFOX

        /*
		 * システム
		 */
        private const string SYSDATA_OS_VERSION = "SYSDATA_OS_VERSION"; // OSバージョン 01.00.00
        private const string SYSDATA_APP_VERSION = "SYSDATA_APP_VERSION"; // アプリバージョン 01.00
        private const string SYSDATA_DEVICE_NAME = "SYSDATA_DEVICE_NAME"; // デバイス名

        /*
		 * AppsFlyer
		 */
        private const string SYSDATA_DEEPLINK_PARAM = "SYSDATA_DEEPLINK_PARAM"; // DeepLinkのパラメーター
        
        private const string SYSDATA_DEBUG_MODE = "SYSDATA_DEBUG_MODE";

        /*
		 * ロケール
		 */
        private const string SYSDATA_LOCALE = "SYSDATA_LOCALE"; // ロケール

        /*
		 * プロローグ
		 */
        private const string SYSDATA_PROLOGUE_CALLSIGN = "SYSDATA_PROLOGUE_CALLSIGN"; // コールサイン

        /*
		 * 強制言語切り替え
		 */
        private const string SYSDATA_DEFAULT_LANGUAGE = "SYSDATA_DEFAULT_LANGUAGE";

        /*
		 * 強制ロケール切り替え
		 */
        private const string SYSDATA_DEFAULT_LOCALE = "SYSDATA_DEFAULT_LOCALE";

        /*
		 * スキーム
		 */
        private const string SYSDATA_SCHEME = "SYSDATA_SCHEME";

        /*
		 * ADXID
		 */
        private const string SYSDATA_ADX_ID = "SYSDATA_ADX_ID";

        /*
		 * Init URL
		 */
        private const string SYSDATA_INITIALIZE_URL = "SYSDATA_INITIALIZE_URL";

        /*
		 * その他
		 */

        private const string SYSDATA_BATTLE_SPEED = "SYSDATA_BATTLE_SPEED";

        /// <summary>
        /// Maps the 0..1 volume to percent, for example 0.5 gives 50.
        /// </summary>
        private const int SOUND_RATIO = 100;

        public static void SetBattleSpeed(int speed)
        {
            setIntValue(SYSDATA_BATTLE_SPEED, speed);
        }

        public static int GetBattleSpeed()
        {
            return getIntValue(SYSDATA_BATTLE_SPEED);
        }

        public static void SetDebugMode(bool mode)
        {
            SysdataPlugin.Instance.SetDebugMode(mode);
        }

        /*
		 * デバイス情報
		 */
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
        /// Sets the user id.
        /// </summary>
        /// <param name='userId'>
        /// User identifier.
        /// </param>
        public static void SetUserId(string userId)
        {
            // User id, token and device hash are kept by the native plugin, not PlayerPrefs.
            SysdataPlugin.Instance.SetId(userId);
        }

        /// <summary>
        /// Gets the user id.
        /// </summary>
        /// <returns>
        /// The user id.
        /// </returns>
        public static string GetUserId()
        {
            string value = string.Empty;
            
            value = SysdataPlugin.Instance.GetId();
            
            return value;
        }

        /// <summary>
        /// Sets the user token.
        /// </summary>
        /// <param name='token'>
        /// Token.
        /// </param>
        public static void SetUserToken(string token)
        {
            SysdataPlugin.Instance.SetToken(token);
        }

        /// <summary>
        /// Gets the user token.
        /// </summary>
        /// <returns>
        /// The user token.
        /// </returns>
        public static string GetUserToken()
        {
            string value = string.Empty;
            
            value = SysdataPlugin.Instance.GetToken();
            
            return value;
        }

        /// <summary>
        /// Gets the device hash.
        /// </summary>
        /// <returns>
        /// The device identifier.
        /// </returns>
        public static string GetDeviceHash()
        {
            string value = string.Empty;
            
            value =  SysdataPlugin.Instance.GetDeviceHash();
            
            return value;
        }

        /// <summary>
        /// Sets the currency.
        /// </summary>
        /// <param name='value'>
        /// Value.
        /// </param>
        public static void SetCurrency(string value)
        {
            // Written to both stores so GetCurrency can fall back to PlayerPrefs when the plugin
            // returns empty.
            setStringValue(SYSDATA_CURRENCY, value);
            SysdataPlugin.Instance.SetCurrency(value);
        }

        /// <summary>
        /// Gets the currency.
        /// </summary>
        /// <returns>
        /// The currency.
        /// </returns>
        public static string GetCurrency()
        {
            // The plugin value wins; PlayerPrefs is used only when the plugin gives null or empty.
            string value = SysdataPlugin.Instance.GetCurrency();
            if (string.IsNullOrEmpty(value)) {
                value = getStringValue(SYSDATA_CURRENCY);
            }
            return value;
        }

        /// <summary>
        /// Sets the initial currency.
        /// </summary>
        /// <param name='value'>
        /// Value.
        /// </param>
        public static void SetInitialCurrency(string value)
        {
            // Same dual write as SetCurrency, backing the fallback in GetInitialCurrency.
            setStringValue(SYSDATA_INITIAL_CURRENCY, value);
            SysdataPlugin.Instance.SetInitialCurrency(value);
        }

        /// <summary>
        /// Gets the initial currency.
        /// </summary>
        /// <returns>
        /// The initial currency.
        /// </returns>
        public static string GetInitialCurrency()
        {
            string value = SysdataPlugin.Instance.GetInitialCurrency();
            if (string.IsNullOrEmpty(value)) {
                value = getStringValue(SYSDATA_INITIAL_CURRENCY);
            }
            return value;
        }


        /// <summary>
        /// Gets the locale.
        /// </summary>
        /// <returns>
        /// The locale.
        /// </returns>
        public static string GetNativeLocale()
        {
            string value = string.Empty;

            value = SysdataPlugin.Instance.GetLocale();

            return value;
        }

        /// <summary>
        /// Gets the locale.
        /// </summary>
        /// <returns>
        /// The locale.
        /// </returns>
        public static string GetLocale()
        {
            string result;
            // A forced locale overrides the native one.
            string value = !string.IsNullOrEmpty(GetDefaultLocale()) ? GetDefaultLocale() : GetNativeLocale();


            // Throws if the native locale is null while no forced locale is set, because Length is
            // read before the null check.
            int len = value.Length;

            if (!string.IsNullOrEmpty(value) && len >= 2) {
                // The first two characters are the language. Anything past them is kept only if
                // the whole value is at least five long, for example "ja_JP" gives "ja" + "_JP"
                // and "jaJ" gives "ja".
                string language = value.Substring(0, 2);
                string place = len >= 5 ? value.Remove(0, 2) : string.Empty;
                // Unsupported languages become "en" while the region part is kept, for example
                // "xx_YY" gives "en_YY".
                language = Localization.Language.List.Contains(language) ? language : "en";
                value = language + place;
            } else {
                // Values under two characters fall back to plain "en".
                value = "en";
            }


            result = value;
            
            return result;
        }

        /// <summary>
        /// 強制言語を設定します.
        /// </summary>
        public static void SetDefaultLanguage(string value)
        {
            setStringValue(SYSDATA_DEFAULT_LANGUAGE, value);
        }

        /// <summary>
        /// 強制言語を取得します.
        /// </summary>
        public static string GetDefaultLanguage()
        {
            return getStringValue(SYSDATA_DEFAULT_LANGUAGE);
        }

        /// <summary>
        /// 強制ロケールを設定します.
        /// </summary>
        public static void SetDefaultLocale(string value)
        {
            setStringValue(SYSDATA_DEFAULT_LOCALE, value);
        }

        /// <summary>
        /// 強制ロケールを取得します.
        /// </summary>
        public static string GetDefaultLocale()
        {
            return getStringValue(SYSDATA_DEFAULT_LOCALE);
        }

        /// <summary>
        /// ロケール等を設定
        /// </summary>
        public static void SetLanguage(string language)
        {
            SysdataPlugin.Instance.SetLanguage(language);
        }

        public static string GetOsName()
        {
            return SysdataPlugin.Instance.GetOsName();
        }

        /// <summary>
        /// Gets the language.
        /// </summary>
        /// <returns>
        /// The language.
        /// </returns>
        public static string GetNativeLanguage()
        {
            string value = string.Empty;
            
            value = SysdataPlugin.Instance.GetLanguage();
            
            return value;
        }

        /// <summary>
        /// Gets the language.
        /// </summary>
        /// <returns>
        /// The language.
        /// </returns>
        public static string GetLanguage()
        {
            string result = string.Empty;
            // A forced language overrides the native one; the result is always in
            // Localization.Language.List or is "en".
            result = !string.IsNullOrEmpty(GetDefaultLanguage()) ? GetDefaultLanguage() : GetNativeLanguage();
            result = Localization.Language.List.Contains(result) ? result : "en";

            return result;
        }

        /// <summary>
        /// デッキ編集時のオールAテーブル利用フラグ
        /// </summary>
        /// <param name="value">Value.</param>
        public static void SetDeckEdit(string value)
        {
            setStringValue(SYSDATA_DECK_EDIT, value);
        }


        /// <summary>
        /// デッキ編集時のオールAテーブル利用フラグ
        /// </summary>
        /// <returns>The deck edit.</returns>
        public static string GetDeckEdit()
        {
            return getStringValue(SYSDATA_DECK_EDIT);
        }

		
		private const string SYSDATA_DECK_EDIT = "SYSDATA_DECK_EDIT";

		private const string SYSDATA_DECK_SORT_STATUS = "SYSDATA_DECK_SORT_STATUS";


		/// <summary>
		/// Sets the deck sort status.
		/// </summary>
		/// <param name="value">Value.</param>
		public static void SetDeckSortStatus(int value)
		{
			setIntValue(SYSDATA_DECK_SORT_STATUS, value);
		}

		/// <summary>
		/// Gets the deck sort status.
		/// </summary>
		/// <returns>The deck sort status.</returns>
		public static int GetDeckSortStatus()
		{
			return getIntValue(SYSDATA_DECK_SORT_STATUS);
		}

		
		/// <summary>
		/// スワログ
		/// </summary>
		private const string SYSDATA_SWF_LOG = "SYSDATA_SWF_LOG";

        /// <summary>
        /// カード売却処理
        /// </summary>
        private const string SYSDATA_CARDSELL_LIST = "SYSDATA_CARDSELL_LIST";

        //クエスト結果表示用試合リザルト保存場所
        private const string SYSDATA_QUEST_RESULT = "SYSDATA_QUEST_RESULT";
        /// <summary>
        /// クエスト結果表示用情報を書き込む
        /// </summary>
        /// <param name="value"></param>
        public static void SetQuestResult(string value)
        {
            setStringValue(SYSDATA_QUEST_RESULT, value);
        }

        /// <summary>
        /// クエスト結果表示用情報を読み出し
        /// </summary>
        /// <returns></returns>
        public static string GetQuestResult()
        {
            return getStringValue(SYSDATA_QUEST_RESULT);
        }

        /// <summary>
        /// Sets the prologue.
        /// </summary>
        /// <param name='value'>
        /// Value.
        /// </param>
        public static void SetPrologue(int value)
        {
            setIntValue(SYSDATA_PROLOGUE, value);
        }

        /// <summary>
        /// Gets the prologue.
        /// </summary>
        /// <returns>
        /// The prologue.
        /// </returns>
        public static int GetPrologue()
        {
            // The -1 is overwritten; an unset prologue reads as 0 through getIntValue.
            int value = -1;

            value = getIntValue(SYSDATA_PROLOGUE);
            
            return value;
        }

        /// <summary>
        /// プロローグ　コールサイン保存
        /// </summary>
        /// <param name="value"></param>
        public static void SetPrologueCallSign(string value)
        {
            setStringValue(SYSDATA_PROLOGUE_CALLSIGN, value);
        }

        /// <summary>
        /// プロローグ　コールサインを読み出し
        /// </summary>
        public static string GetPrologueCallSign()
        {
            return getStringValue(SYSDATA_PROLOGUE_CALLSIGN);
        }



        /// <summary>
        /// Sets the sound off.
        /// </summary>
        /// <param name='flag'>
        /// If set to <c>true</c> flag.
        /// </param>
        public static void SetSoundOff(bool flag)
        {
            // The mute flag is stored first, then master volumes are reapplied from the saved
            // levels, or 0 when muted.
            SysdataPlugin.Instance.SetSoundOff(flag);

            float tempBgmVolume = 0.0f;
            float tempSeVolume = 0.0f;
            if (!flag)
            {
                tempBgmVolume = SysdataPlugin.Instance.GetBgmVolume();
                tempSeVolume = SysdataPlugin.Instance.GetSeVolume();
            }

            // The last argument 0 is passed to DNSound unchanged.
            DNSound.SetMasterVolume((int)SoundDefine.Master.BGM,
                                    (int)(tempBgmVolume * 100.0f),
                                    0);
            DNSound.SetMasterVolume((int)SoundDefine.Master.SE,
                                    (int)(tempSeVolume * 100.0f),
                                    0);
        }

        /// <summary>
        /// Gets the sound off.
        /// </summary>
        /// <returns>
        /// The sound off.
        /// </returns>
        public static bool GetSoundOff()
        {
            bool value = true;
            
            value = SysdataPlugin.Instance.GetSoundOff();
            
            return value;
        }

        /// <summary>
        /// Sets the bgm volume.
        /// </summary>
        /// <param name='volume'>
        /// Volume.
        /// </param>
        public static void SetBgmVolume(float volume)
        {
            float tempVolume = volume;
            // Clamped to 0..1 before saving, for example 1.3 is stored as 1.
            if (tempVolume < 0.0f)
            {
                tempVolume = 0.0f;
            }
            else if (tempVolume > 1.0f)
            {
                tempVolume = 1.0f;
            }

            // この時点でBGMを再生してサウンドファイル関連を動作させると
            // 以下の関数内部でSysdataPluginListener.SetBgmVolume()が呼ばれてStackOverFlowになる
            float temp = tempVolume;
            // Muting or other playing audio lowers only the applied volume; the stored level
            // stays, so it comes back on unmute.
            if (SysdataPlugin.Instance.GetSoundOff())
            {
                temp = 0.0f;
            }

            // When other audio is playing, BGM is silenced while the stored level is kept.
            if (DNSound.IsOtherAudioPlaying()) {
                temp = 0f;
            }

            // Saves the unmuted clamped level while the applied BGM volume may be 0.
            SysdataPlugin.Instance.SetBgmVolume(tempVolume);
            DNSound.SetMasterVolume((int)SoundDefine.Master.BGM,
                                    (int)(temp * 100.0f),
                                    0);

        }

        /// <summary>
        /// Gets the bgm volume.
        /// </summary>
        /// <returns>
        /// The bgm volume.
        /// </returns>
        public static float GetBgmVolume()
        {
            float value = -1.0f;
            
            value = SysdataPlugin.Instance.GetBgmVolume();
            
            return value;
        }

        /// <summary>
        /// Sets the se volume.
        /// </summary>
        /// <param name='volume'>
        /// Volume.
        /// </param>
        public static void SetSeVolume(float volume)
        {
            float tempVolume = volume;
            // Clamped to 0..1 like BGM, but SE ignores other playing audio and only honours mute.
            if (tempVolume < 0.0f)
            {
                tempVolume = 0.0f;
            }
            else if (tempVolume > 1.0f)
            {
                tempVolume = 1.0f;
            }

            float temp = tempVolume;
            if (SysdataPlugin.Instance.GetSoundOff())
            {
                temp = 0.0f;
            }

            SysdataPlugin.Instance.SetSeVolume(tempVolume);
            DNSound.SetMasterVolume((int)SoundDefine.Master.SE,
                                    (int)(temp * 100.0f),
                                    0);

        }

        /// <summary>
        /// Gets the se volume.
        /// </summary>
        /// <returns>
        /// The se volume.
        /// </returns>
        public static float GetSeVolume()
        {
            float value = -1.0f;
            
            value = SysdataPlugin.Instance.GetSeVolume();
            
            return value;
        }

        /// <summary>
        /// Sets the info dialog.
        /// </summary>
        /// <param name='flag'>
        /// If set to <c>true</c> flag.
        /// </param>
        public static void SetInfoDialog(bool flag)
        {
            SysdataPlugin.Instance.SetInfoDialog(flag);
        }

        /// <summary>
        /// Gets the info dialog.
        /// </summary>
        /// <returns>
        /// The info dialog.
        /// </returns>
        public static bool GetInfoDialog()
        {
            bool value = true;
            
            value = SysdataPlugin.Instance.GetInfoDialog();
            
            return value;
        }

        /// <summary>
        /// ADFOXフラグ
        /// </summary>
        /// <param name='value'>
        /// Value.
        /// </param>
        public static void SetFox(int value)
        {
        }

        /// <summary>
        /// ADFOXフラグ
        /// </summary>
        /// <returns>
        /// The fox.
        /// </returns>
        public static int GetFox()
        {
            // Always returns -1, and SetFox stores nothing.
            int value = -1;
            return value;
        }

        /*
		 * OSVersion
		 */

        /// <summary>
        /// Gets the os version.
        /// </summary>
        /// <returns>
        /// The os version.
        /// </returns>
        public static string GetOsVersion()
        {
            string value = string.Empty;
            
            value = SysdataPlugin.Instance.GetOsVersion();
            
            return value;
        }

        /// <summary>
        /// Gets the os version integer.
        /// </summary>
        /// <returns>The os version integer.</returns>
        public static float GetOsVersionNum()
        {
            float value = 0;

            value = SysdataPlugin.Instance.GetOsVersionNum();

            return value;
        }

        /*
		 * アプリバージョン
		 */
        public static string GetVersionName()
        {
            return SysdataPlugin.Instance.GetVersionName();
        }

        /// <summary>
        /// 最小のアプリバージョン
        /// </summary>
        public static string MinAppVersion {
            get;
            set;
        }

        /// <summary>
        /// アプリ更新の必要があるフラグ
        /// </summary>
        public static bool NeedUpdate {
            get;
            set;
        }

        /// <summary>
        /// デバイス名は取得する
        /// </summary>
        /// <returns>
        /// The device name.
        /// </returns>
        public static string GetDeviceName()
        {
            string value = string.Empty;

            value = SysdataPlugin.Instance.GetDeviceName();
            return value;
        }

        /// <summary>
        /// DeepLinkのパラメータを保存
        /// </summary>
        /// <param name="param"></param>
        public static void SetDeepParam(string param)
        {
            SysdataPlugin.Instance.SetDeepParam(param);
        }

        /// <summary>
        /// パラメータを取得
        /// </summary>
        /// <returns></returns>
        public static string GetDeepParam()
        {
            string value = string.Empty;

            value = SysdataPlugin.Instance.GetDeepParam();

            return value;
        }

        public static long GetSerial()
        {
            long value = 0;
            value =  SysdataPlugin.Instance.GetSerial();
            return value;
        }

        
		/// <summary>
		/// Web表示
		/// </summary>
		/// <param name="url">URL.</param>
		public static void ShowWeb(string url)
		{
			SysdataPlugin.Instance.ShowWebView(url);
		}

        /// <summary>
		/// ストア表示
		/// </summary>
		public static void ShowStore(){
            string url = null;
            // Fixed store listing opened through the market scheme; the empty check below never
            // fails.
            url = ("market://details?id=jp.garvetra.swfc");
            Debug.Log("ShowStore : " + url);
            if (!string.IsNullOrEmpty(url)){
                Application.OpenURL(url);
            }
        }

        /// <summary>
        /// Sets the card sell list.
        /// </summary>
        /// <param name="value">Value.</param>
        public static void SetCardSellList(string value)
        {
            setStringValue(SYSDATA_CARDSELL_LIST, value);
        }
        
        /// <summary>
        /// Gets the card sell list.
        /// </summary>
        /// <returns>The card sell list.</returns>
        public static string GetCardSellList()
        {
            return getStringValue(SYSDATA_CARDSELL_LIST);
        }


		/// <summary>
		/// 画面密度取得
		/// </summary>
		/// <returns>The density.</returns>
		public static float GetDensity()
		{
			float value = 0;
            
            value = SysdataPlugin.Instance.GetDensity();
            
            return value;
		}

		/// <summary>
		/// 画面密度DPI取得
		/// </summary>
		/// <returns>The density dpi.</returns>
		public static int GetDensityDpi()
		{
			int value = 0;
            
            value = SysdataPlugin.Instance.GetDensityDpi();
            
            return value;
		}

		/// <summary>
		/// 画面高さ取得
		/// </summary>
		/// <returns>The height pixels.</returns>
		public static int GetHeightPixels()
		{
			int value = 0;
            
			value = SysdataPlugin.Instance.GetHeightPixels();
            
            return value;
		}

		/// <summary>
		/// 画面幅取得
		/// </summary>
		/// <returns>The width pixels.</returns>
		public static int GetWidthPixels()
		{
			int value = 0;

			value = SysdataPlugin.Instance.GetWidthPixels();
            
            return value;
		}

		/// <summary>
		/// スケール密度取得
		/// </summary>
		/// <returns>The scaled density.</returns>
		public static float GetScaledDensity()
		{
			float value = 1;

			value = SysdataPlugin.Instance.GetScaledDensity();
            
            return value;
		}

		/// <summary>
		/// X方向DPI取得
		/// </summary>
		/// <returns>The x dpi.</returns>
		public static float GetXdpi()
		{
			float value = 1;
            
			value = SysdataPlugin.Instance.GetXdpi();
            
            return value;
		}

		/// <summary>
		/// Y方向DPI取得
		/// </summary>
		/// <returns>The y dpi.</returns>
		public static float GetYdpi()
		{
			float value = 1;
            
            value = SysdataPlugin.Instance.GetYdpi();
            
            return value;
		}

        public static int GetBuildVersion()
        {
            int value = 0;
            
            value = SysdataPlugin.Instance.GetBuildVersion();
            
            return value;
        }

        /// <summary>
        /// ルート端末取得.
        /// </summary>
        /// <returns>The root device.</returns>
        public static bool GetRootDevice()
        {
            bool value = false;
            
            value = SysdataPlugin.Instance.GetRootDevice();
            
            return value;
        }

        /// <summary>
        /// One entry per ad or tracking SDK in the order adx, fox, app, appsflyer; 1 means stop and
        /// 0 means run. Debug builds never stop any.
        /// </summary>
        public static int[] stopAd()
        {
            int[] value = new int[4];

            if (UnityEngine.Debug.isDebugBuild)
            {
                value[0] = 0;
                value[1] = 0;
                value[2] = 0;
                value[3] = 0;
            }
            else
            {
                value[0] = stopAdx();
                value[1] = stopFox();
                value[2] = stopApp();
                value[3] = stopAppsFlyer();
            }
            return value;
        }

        public static int stopAdx()
        {
            string value = GetInitializeUrl();
            // Any initialize URL stops the check with 0, and GetUserId must give a non-empty id
            // before the flag is read.
            if (!value.Equals(string.Empty))
            {
                return 0;
            }
            string str = GetUserId();
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }


            // The flag comes from Settings.getAdEnable. 1 runs the SDK, 2 stops it only when a
            // user id exists, and any other value stops it.
            int adpram = Settings.getAdEnable("adx");
            if (adpram == 1)
            {
                return 0;
            }
            if (adpram == 2)
            {
                // Always false here, since an empty id already returned above.
                if (string.IsNullOrEmpty(str))
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            return 1;
        }

        public static int stopFox()
        {
            int adpram = Settings.getAdEnable("fox");
            if (adpram == 1)
            {
                return 0;
            }
            // Mode 2 stops the SDK only once a user id exists.
            if (adpram == 2)
            {
                string str = GetUserId();
                if (string.IsNullOrEmpty(str))
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            return 1;
        }

        public static int stopApp()
        {
            int adpram = Settings.getAdEnable("app");
            if (adpram == 1)
            {
                return 0;
            }
            if (adpram == 2)
            {
                string str = GetUserId();
                if (string.IsNullOrEmpty(str))
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            return 1;
        }



        public static int stopAppsFlyer()
        {
            // AppsFlyer is never stopped.
            return 0;
        }

        /// <summary>
        /// スキームを保存
        /// </summary>
        /// <param name="scheme"></param>
        public static void SetScheme(string scheme)
        {
            SysdataPlugin.Instance.SetScheme(scheme);
        }

        /// <summary>
        /// スキームを取得
        /// </summary>
        public static string GetScheme()
        {
            string value = string.Empty;

            value = SysdataPlugin.Instance.GetScheme();

            return value;
        }

        /// <summary>
        /// ユニークIDを保存
        /// </summary>
        /// <param name="adxId"></param>
        public static void SetAdxId(string adxId)
        {
            SysdataPlugin.Instance.SetAdxId(adxId);
        }

        /// <summary>
        /// ユニークIDを取得
        /// </summary>
        /// <returns></returns>
        public static string GetAdxId()
        {
            string value = string.Empty;

            value = SysdataPlugin.Instance.GetAdxId();

            return value;
        }

        /// <summary>
        /// 初期化処理用を保存
        /// </summary>
        /// <param name="url"></param>
        public static void SetInitializeUrl(string url)
        {
            SysdataPlugin.Instance.SetInitializeUrl(url);
        }

        /// <summary>
        /// 初期化処理用を取得
        /// </summary>
        /// <returns></returns>
        public static string GetInitializeUrl()
        {
            string value = string.Empty;

            value = SysdataPlugin.Instance.GetInitializeUrl();

            return value;
        }

        private const string SYSDATA_USE_HARDWARE_ACCELERATED = "SYSDATA_USE_HARDWARE_ACCELERATED";
		

        /// <summary>
        /// ハードウェアアクセラレーションの使用フラグ (端末全体に影響するため注意)
        /// </summary>
        /// <value><c>true</c> if [is use hardware accelerated]; otherwise, <c>false</c>.</value>
        public static bool UseHardwareAccelerated
        {
            get
            {
                bool value = false;
                // Stored as an int; unset or any value other than 1 reads as false.
                value = (getIntValue(SYSDATA_USE_HARDWARE_ACCELERATED) == 1);
                return value;
            }
            set
            {
                setIntValue(SYSDATA_USE_HARDWARE_ACCELERATED, value ? 1 : 0);
            }
        }

		
		/// <summary>
		/// クリップボードのデータを設定
		/// </summary>
		/// <value>The clipboard.</value>
		public static string Clipboard
		{
			set
			{
				// Write-only; the text goes straight to the native clipboard.
				SysdataPlugin.Instance.CopyToClipboard(value);
			}
		}

        /// <summary>
        /// Resets the setting values.
        /// </summary>
        public static void ResetSettingValues()
        {
            // Only the hardware acceleration flag is reset; other settings are left alone.
            UseHardwareAccelerated = false;
        }
        
        
        private static void setStringValue(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        /// <summary>
        /// Missing keys give an empty string, so callers cannot tell unset from stored empty.
        /// </summary>
        private static string getStringValue(string key)
        {
            string value = string.Empty;
            if (PlayerPrefs.HasKey(key))
            {
                value = PlayerPrefs.GetString(key);
            }

            return value;
        }

        private static void setIntValue(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        /// <summary>
        /// Missing keys give 0.
        /// </summary>
        private static int getIntValue(string key)
        {
            int value = 0;
            if (PlayerPrefs.HasKey(key))
            {
                value = PlayerPrefs.GetInt(key);
            }

            return value;
        }

        private static void setFloatValue(string key, float value)
        {
            PlayerPrefs.SetFloat(key, value);
        }

        private static float getFloatValue(string key)
        {
            // Missing float keys give 1.0, unlike the int and string getters.
            float value = 1.0f;
            if (PlayerPrefs.HasKey(key))
            {
                value = PlayerPrefs.GetFloat(key);
            }

            return value;
        }
    }
}
