/*
 * Holds the app's global configuration as public static fields grouped in nested classes: runtime
 * flags and timings, preference and storage key names, URL fragments and marker strings, colours,
 * web-view command strings, and sound and BGM names. No logic runs here except field initializers,
 * which C# runs in textual order when each nested class is first touched. A field built from
 * another field (SESSION_EXPIRE_LONG, PATH_DL_SOUND_TABLE, TITLE_DEBUG_MENU, the url tokens, the
 * command strings) takes that field's value at that moment and does not follow later assignments.
 * Every field outside Colors is a writable static, so any code can change these values at runtime.
 */
using UnityEngine;
using MiniJSON;

/**
 * SWFCCommon
 * 設定類
 */
public class SWFCCommon : MonoBehaviour
{
    /// <summary>
    /// Flags, timings, key names, marker strings and session values shared across the app; several
    /// later fields here and in url and command are computed from earlier ones, so declaration
    /// order matters.
    /// </summary>
    public static class setting
    {
        // BuidEnv
        public static bool IS_MASTER = false;

        // **** 変更 **** 以下設定
        public static bool       FLG_SPLASH_FULLSCREEN     = true;
        public static bool       FLG_STARTING_FULLSCREEN   = true;
        public static bool       FLG_APP_FULLSCREEN        = false;
        public static bool       FLG_ERR_DEBUG_LOG         = true;    // このフラグはdeleteしないPlugin/Error/ErrorPluginで使用する
		public static bool       FLG_BROWSER               = false;
		public static bool		FLG_CACHE		   = false;
		public static bool		FLG_APPCACHE		   = false;
        public static bool       FLG_REQUEST_HANDLER       = true;
		public static bool		FLG_VERSION_CHECK		   = true;
        public static bool       SOUND_MENU                = true;
        public static bool       FLG_USE_ORIGINAL_ANDROID4_GREEFRAME = true;    // Android4でのWebViewLayoutでの描画リークを回避する為の独自処理
        public static bool       FLG_USE_INTERNAL_STORAGE_ONLY = true;    // ファイルアクセス(AndroidWrapper.cs)で
                                                                            // 外部ストレージへのアクセスをさせない時にtrue
        public static long       LONG_PRESS_TIME           = 200L;    // ms
        public static int        SPLASH_SHOW_TIME          = 1000;   // スプラッシュ画像表示ms
        public static int        SPLASH_ANIM_TIME          = 500;    // スプラッシュ後詰め画像が消えるms
        public static int        SESSION_EXPIRE            = 900;    // [sec]
        /// <summary>
        /// Derived once at type initialization: 900 seconds times 1000L gives 900000 as a long;
        /// assigning SESSION_EXPIRE later leaves this value unchanged.
        /// </summary>
        public static long       SESSION_EXPIRE_LONG       = SESSION_EXPIRE * 1000L;
        /// <summary>
        /// 60 * 1000 = 60000, an int product well inside int range.
        /// </summary>
        public static int        LOADING_LIMIT             = 60 * 1000;
        public static float      VAL_DUCKING               = 0.20f;  // Ducking時のボリューム
        public static int        VOL_DEFAULT               = 75;     // デフォルトのsoundボリューム値
        /// <summary>
        /// Sentinel values for "no value": -1 for integers and the empty string (STR_NULL below)
        /// for strings.
        /// </summary>
        public static int        INT_NULL                  = -1;
        public static int        CONNECT_TIMEOUT_SHORT     = 5000;
        public static int        CONNECT_TIMEOUT_LONG      = 15000;
        public static string     STR_NULL                  = string.Empty;
        public static string     KEY_VOL_BGM               = "vol_bgm";
        public static string     KEY_VOL_SE                = "vol_se";
        public static string     KEY_SOUND_ON              = "player_sound_on";
        public static string     KEY_CUR_BGM               = "player_cur_bgm";
        public static string     KEY_CUR_LOOP              = "player_cur_loop";
        public static string     KEY_APP_VERS              = "app_version";
        public static string     KEY_APP_PREF              = "SWFC_APP_PREF";
        public static string     KEY_APP_REST              = "SWFC_APP_REST";
        public static string     KEY_APP_TIMEOUT           = "SWFC_TIMEOUT";
        public static string     KEY_SSL_BASE_URL          = "SSL_URL";
        public static string     KEY_ASSET_VERS            = "asset_version";
        public static string     KEY_ASSET_BACKGROUND_VERS = "background_asset_version";
        public static string     KEY_USE_TWEENC            = "flag_use_tweenc";
        public static string     KEY_USE_NEWMENU           = "flag_use_newmenu";
        /// <summary>
        /// These four keys begin with a slash, unlike the other KEY_ names here.
        /// </summary>
        public static string     KEY_FILETIME              = "/__time";
        public static string     KEY_FILEEXIST             = "/__exist";
        public static string     KEY_FILEMIME              = "/__mime";
        public static string     KEY_FILEENC               = "/__enc";
        public static string     VAL_TRUE                  = "true";
        public static string     VAL_FALSE                 = "false";
        public static string     KEY_SESSION_ID            = "PHPSESSID";
        public static bool       FLG_EVALJS                = true;
        public static string     BUILD_ENV                 = "_dev";

       // 移動webURL(個人情報関係の取扱で別URLにPOST送信する必要がある場合に使用)
        public static string     URL_ERROR                 = "file:///android_asset/error/error.html";
        /// <summary>
        /// The %s slots are printf-style rather than C# {0} slots, so string.Format does not fill
        /// them; the two check URLs differ only in the final m parameter, 99 versus 2.
        /// </summary>
        public static string     URL_ASSET_UPDATE          = "api/init/check?v=%s&ln=%s&d=%s&m=99";
        public static string     URL_ASSET_UPDATE2         = "api/init/check?v=%s&ln=%s&d=%s&m=2";
        public static string     DIR_NOIFRAME              = "web";
        public static string     PACKAGE_NAME              = "jp.garvetra.swfc";
        public static string     KEY_NOTIFICATION_STR      = "Notif_Str";

        /// <summary>
        /// Marker text placed where the session id belongs in url.SESSION_TOKEN,
        /// url.RETRY_SESSION_TOKEN and url.AJAXLOAD_POST.
        /// </summary>
        public static string     PHP_SESSION_REPLACED_STR  = "___*SESSION_ID*___";
        public static string     BASE_URL_RPL              = "__**GOTOPAGE**__";
        public static string     ERR_STR                   = "__**ERR_MESSAGE**__";
        public static string     ACC_TIME                  = "__**TIME**__";
        public static string     STR_BUTTON                = "__**BUTTON**__";
        /// <summary>
        /// VAR_NUM and VAR_AUGMENT are the markers built into command.CMD_UPDATE_SCROLL.
        /// </summary>
        public static string     VAR_NUM                   = "__**var**__";
        public static string     VAR_AUGMENT               = "__**aug**__";
        /// <summary>
        /// These two use single asterisks, unlike the double-asterisk markers above; refer to them
        /// through these fields rather than retyping the text. They feed
        /// command.CMD_UPDATE_WINDOWSIZE.
        /// </summary>
        public static string     VAR_WV_H                  = "__*H_WV*__";
        public static string     VAR_WV_W                  = "__*W_WV*__";
        public static string     PATH_DL_APP_ASSETS	       = "app_assets/android/";
        /// <summary>
        /// Built at type initialization from the field above, giving
        /// app_assets/android/a_sound_update.sdt; it must stay declared after PATH_DL_APP_ASSETS,
        /// because a null prefix concatenates as nothing and would leave just the file name.
        /// </summary>
        public static string     PATH_DL_SOUND_TABLE       = PATH_DL_APP_ASSETS + "a_sound_update.sdt";

        public static string     C2DM_REG_MAIL             = "dummy";
        public static string     GCM_SENDER_ID             = "YOUR_GCM_SENDER_ID";
        /// <summary>
        /// Starts at -1, the same value as INT_NULL.
        /// </summary>
        public static int        cur_version               = -1;
        /// <summary>
        /// Empty until assigned at runtime; url fields that concatenate these values copy whatever
        /// they hold when url is first initialized.
        /// </summary>
        public static string     PHP_SESSION_ID            = string.Empty;
        public static string     PHP_USER_ID               = string.Empty;
        public static string     OPEN_ID                   = string.Empty;

        public static int        ACTIVITY_REQUEST_PURCHASE = 573004;         // consts.AndroidManifest.xmlにしか無い定義
        public static int        ACTIVITY_REQUEST_VERUP    = 573010;

        /// <summary>
        /// Evaluated once at type initialization from IS_MASTER, which is declared above: with
        /// IS_MASTER false this is true. Setting IS_MASTER at runtime does not change it.
        /// </summary>
        public static bool       TITLE_DEBUG_MENU          = !IS_MASTER && true;   /* タイトルでのデバッグメニュー表示制御 */
	}

    // iOS版1.2.1とコード合わせ
    /**
     * エラー設定
     */
    public static class error
    {
        public static int VERSION_STAT_ERROR        =  0;   // ***
    }

    // webページ: プラグイン登録メソッド群から呼ばれるもの
    /**
     * webページ設定
     */
    public static class url
    {
        public static string URL_PLAIN_FILENAME    = "plain.html";
        public static string URL_SESSION_FILENAME  = "session_timeout.html";

        // url: 以下は _loginurl に入る設定。別でPHPSESSIONとか付けて _loginurl の _loginpageurl から読みこむ
        public static string URL_BASE       = "%2Falk%2Fweb%2F";
        /// <summary>
        /// Percent-encoded pieces, so the whole path can travel as a single query parameter value;
        /// this appends the encoded content-viewer path to URL_BASE.
        /// </summary>
        public static string URL_CONTENT_VIEWER_ENC = URL_BASE + "content_viewer%2Fcontent_viewer.php";
        public static string URL_LOADPAGE_ENC       = "%3Fload_page%3D";
        /// <summary>
        /// OPEN_ID is copied in when url initializes, usually still the empty string, while the
        /// session id stays as the marker; %26 separators keep the whole token percent-encoded.
        /// </summary>
        public static string SESSION_TOKEN  = "PHPSESSID%3D" + setting.PHP_SESSION_REPLACED_STR +
                                              "%26opensocial_viewer_id%3D" + setting.OPEN_ID +
                                              "%26u%3D";
        public static string RETRY_OPEN_ID_TOKEN =  "%26opensocial_viewer_id%3D" + setting.OPEN_ID;

        ////////////////////////////////////////////////
        // swfc側でSession切れになったときにWebページから返却するために使用するURL
        public static string RETRY_SESSION_TOKEN =  "PHPSESSID=" + setting.PHP_SESSION_REPLACED_STR + "&u=";
        /// <summary>
        /// Unlike the tokens above, this uses the stored session id itself rather than the marker,
        /// with plain ?, = and &amp; characters; both values are fixed when url is initialized.
        /// </summary>
        public static string SESSION_URL    = "?PHPSESSID=" + setting.PHP_SESSION_ID + "&opensocial_viewer_id=" + setting.OPEN_ID;

        public static string TIME_URL       = "&u=";
        public static string REPLAY_FLG     = "&replay=yes";

        /// <summary>
        /// Each doubled backslash in the literal yields a single backslash, so the string holds
        /// backslash-escaped single quotes around PHPSESSID and the marker.
        /// </summary>
        public static string AJAXLOAD_POST  = "\\',{\\'PHPSESSID\\':\\'" + setting.PHP_SESSION_REPLACED_STR + "\\'},function(){})\"}'";  // AjaxLoadプラグイン(UnicodeEscape)

        public static string URL_REG_TOKEN_POSTPARAM = "device_token";
        public static string URL_REG_TOKEN_OPEN_ID   = "open_id";
        public static string URL_REG_TOKEN_IS_ANDROID= "is_android";
        public static string URL_CACHE_PARAM         = "?p=";


        ////////////////////////////////////////////////
        // webページデフォルト値

        // Native背景URLに表示するページ
        public static string URL_WEB_HOME_PAGE      = "home/home";

        // Global側の背景ページ
        public static string URL_WEB_GLOBAL_MENU = "home/global_menu?open_id=0&dev_type=android";

        /// <summary>
        /// Returns the empty string for every input; baseUrl is not read.
        /// </summary>
        public static string toAbsolute(string baseUrl)
        {
            return string.Empty;
        }
    }

    /**
     * カラー設定
     */
    public class Colors
    {
		/// <summary>
		/// Color32 channels are bytes 0–255 in R, G, B, A order; every colour here has alpha 255,
		/// so all are fully opaque. Unlike the other nested classes, these fields are readonly.
		/// </summary>
		public static readonly Color32 NORMAL		= new Color32( 146, 215, 255, 255 );
		public static readonly Color32 LIGHT_SIDE	= new Color32( 0, 120, 190, 255 );
		public static readonly Color32 DARK_SIDE	= new Color32( 165, 0, 0, 255 );
		public static readonly Color32 NEUTRAL		= new Color32( 200, 200, 200, 255 ); 
    }

    /**
     * コマンド設定
     */
    public static class command
    {
		/// <summary>
		/// CMD_SCHEME followed by CMD_SCHEME_DELIM gives the dciapp scheme prefix ending in ://.
		/// </summary>
		public static string CMD_SCHEME 			= "dciapp";
		public static string CMD_SCHEME_DELIM 	 	= "://";
	    public static string CMDOP_LOAD_URL         = "url";

        // コマンドオプション
        public static string CMDOP_SOUND_FILE       = "file";
        public static string CMDOP_SOUND_IMMD       = "immediate";
        public static string CMDOP_SOUND_LOOP       = "loop";

        public static string CMD_BACK               = "javascript:jump_prev_page();";
        /// <summary>
        /// Built when command initializes, from setting's marker fields at that moment; the two
        /// scroll markers sit side by side inside the parentheses, while the window-size command
        /// below puts the height marker, a comma, then the width marker.
        /// </summary>
        public static string CMD_UPDATE_SCROLL      = "javascript:update_scroll_value("+ setting.VAR_NUM +setting.VAR_AUGMENT+")";
        public static string CMD_UPDATE_WINDOWSIZE  = "javascript:update_window_size("+setting.VAR_WV_H +","+setting.VAR_WV_W+")";
        public static string LOGIN_CALLBACK         = "_LOGINCALLBACK_";
    }

    /**
     * 効果音設定
     */
    public static class se
    {
        /// <summary>
        /// Prefix text se_dk_; none of the other se names here start with it.
        /// </summary>
        public static string DUCKING_PREFIX = "se_dk_" ;

        // cs_core_menu
        public static string SE_DECIDE    = "se_decide"   ;
        public static string SE_DECIDE2   = "se_decide2"  ;
        public static string SE_TAP       = "se_tap"      ;
        // cs_menu_settings
        public static string SE_SETTINGMENU_ON    = "se_decide"   ;
        /// <summary>
        /// SE_SETTINGMENU_ON shares the name se_decide with SE_DECIDE, so both resolve to the same
        /// sound name, while the OFF name is se_cancel.
        /// </summary>
        public static string SE_SETTINGMENU_OFF   = "se_cancel"  ;
    }

    /**
     * BGM設定
     */
    public static class bgm
    {
        // cs_core_manager
        public static string BGM_MAIN_THEME   = "bg_theme"    ;
        // cs_battle_00prologue
        public static string BGM_PROLOGUE     = "bg_prologue"   ;
	}
}
