/*
 * Drives the home screen: Start requests the "home" API, turns the JSON reply (or a test asset
 * when BaseSystem is unavailable) into a dictionary, and either shows a shared error dialog or
 * hands the dictionary to parseAndApplyUserData. parseAndApplyUserData first stores the language
 * code and multi-language strings in fields, because later steps read them for banner image paths
 * and for tutorial, goals and session texts. It then calls a fixed sequence of get* methods that
 * fill in player stats, banners, popups, badges and locks, and ANDs their results. Inspector-wired
 * templates are cloned per banner or news entry and then destroyed. OnDestroy unregisters badges
 * and resets asset-bundle requests.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Events;

/// <summary>
/// MonoBehaviour with no public API beyond its inspector fields. Everything is triggered from
/// Start, and most methods read one branch of the home JSON and tolerate missing keys by returning
/// false rather than throwing.
/// </summary>
public class Home : MonoBehaviour
{
	#region フィールド
	/// <summary>
	/// ニュースダイアログに関する設定項目
	/// </summary>
	[Header("■ニュースダイアログに関する設定項目")]
	public NewsDialogSettings NewsDialog = new NewsDialogSettings();

	/// <summary>
	/// バッジを付ける設定項目
	/// </summary>
	[Header("■バッジをつけるGameObject")]
	public BadgedGameObjects badgedGameObjects = new BadgedGameObjects();

	/// <summary>
	/// 四角バナーに関する設定項目
	/// </summary>
	[Header("■四角バナーに関する設定項目")]
	public Banners.BannerSettings SquareBanner = new Banners.BannerSettings();
	/// <summary>
	/// Template for button banners. getButtonBanner clones its GameObjectElement once per
	/// button_banner entry under the template's parent, then destroys the template. It needs its
	/// ImageElement, ButtonElement and TextElement set, or no banner is built and the method
	/// reports failure.
	/// </summary>
	public Banners.BannerSettings ButtonBanner = new Banners.BannerSettings();

	/// <summary>
	/// デイリーポップアップの子要素
	/// </summary>
	[Tooltip("デイリーポップアップの子要素")]
	public Banners.BannerSettings DailyPopup = new Banners.BannerSettings();

	/// <summary>
	/// イベントポップアップの子要素
	/// </summary>
	[Tooltip("イベントポップアップの子要素")]
	public Banners.BannerSettings EventPopup = new Banners.BannerSettings();
	#endregion

	#region public属性パラメータ群
	#region テスト用JSON
	/// <summary>
	/// Read only when BaseSystem.IsAvailable is false. Start then deserializes this asset instead
	/// of the network reply, so it must hold a JSON object shaped like the home API response.
	/// </summary>
	[Header("■テスト用JSON")]
	[Tooltip("テスト用JSON デバイス上では適用されません")]
	public TextAsset JsonTestLocation;
	#endregion 
	#region コンテンツに関する設定項目
	[Header("■コンテンツに関する設定項目")]
	[Tooltip("カードGameObject")]
	public GameObject GameObjectPlayerCard;
	/// <summary>
	/// Hidden only after the leader-card asset bundle finishes downloading successfully. On a
	/// failed download it stays active.
	/// </summary>
	[Tooltip("カード読み込みGameObject")]
	public GameObject GameObjectLeaderCardLoadingSpinner;
	/// <summary>
	/// getPlayer moves this horizontally to force_pt / force_pt_max times 157, keeping its y. A
	/// negative ratio moves it left of zero.
	/// </summary>
	[Tooltip("フォースインジケーター(ピカピカ)RectTransform")]
	public RectTransform RectTransformForceRatio;
	[Tooltip("フォース名を適用するText")]
	public Text TextForceName;
	[Tooltip("コールサインを適用するText")]
	public Text TextPlayerCallsign;
	/// <summary>
	/// getMdsList writes the title of the mds_list entry with the largest id here, or deactivates
	/// this Text when no entry has both id and title.
	/// </summary>
	[Tooltip("告知を適用するText")]
	public Text TextAnnouncement;
	/// <summary>
	/// Shown only when mds_list_num is greater than zero. The count goes into TextAnnouncementBadge
	/// either way.
	/// </summary>
	[Tooltip("告知バッジGameObject")]
	public GameObject GameObjectAnnouncementBadge;
	[Tooltip("告知バッジText")]
	public Text TextAnnouncementBadge;
	[Tooltip("レベルを適用するText")]
	public Text TextLevel;
	[Tooltip("経験値EXPを適用するText")]
	public Text TextExperience;
	/// <summary>
	/// The fill width is the current width multiplied by now_exp / nextexp. The width set in the
	/// scene therefore acts as the full gauge, and the scaling is done once per load.
	/// </summary>
	[Tooltip("EXPゲージの中身のRectTransform")]
	public RectTransform RectTransformExperienceGaugeFilled;
	[Tooltip("EPを適用するText")]
	public Text TextEP;
	/// <summary>
	/// Scaled like the EXP gauge, by hp / hp_max from the player branch. The label is TextEP, not a
	/// Text named after hp.
	/// </summary>
	[Tooltip("EPゲージの中身のRectTransform")]
	public RectTransform RectTransformEPGaugeFilled;
	[Tooltip("BPを適用するText")]
	public Text TextBP;
	/// <summary>
	/// Scaled by amp / (amp_max + amp_boost), so the boost enlarges the denominator shown in
	/// TextBP.
	/// </summary>
	[Tooltip("BPゲージの中身のRectTransform")]
	public RectTransform RectTransformBPGaugeFilled;
	[Tooltip("APを適用するText")]
	public Text TextAP;
	[Tooltip("クレジットを適用するText")]
	public Text TextCredit;
	[Tooltip("クリスタル所持数を適用するText")]
	public Text TextCrystal;
	[Tooltip("バトルストレングスを適用するText")]
	public Text TextDeckScore;
	/// <summary>
	/// The dialog that each cloned news button cancels before it plays a sound and opens the item's
	/// link.
	/// </summary>
	[Tooltip("ニュースダイアログ")]
	public Dialog DialogNews;
	/// <summary>
	/// Template for the home news list. getNewsList writes each entry's detail into TextNewsElement
	/// just before cloning this object, so every clone starts from that text. The template is
	/// destroyed after the loop.
	/// </summary>
	[Tooltip("ニュースの要素の1つ")]
	public GameObject GameObjectNewsElement;
	[Tooltip("ニュースの要素の文言Text")]
	public Text TextNewsElement;
	/// <summary>
	/// Deactivated when whats_new_list.count is 0. Any other count only updates the text and leaves
	/// the active state as the scene set it.
	/// </summary>
	[Tooltip("ニュースバッジGameObject")]
	public GameObject GameObjectNewsUpdatesBadgeCount;
	[Tooltip("ニュースバッジText")]
	public Text TextNewsUpdatesBadgeCount;
	/// <summary>
	/// Filled by a separate download keyed on league_battle.class_id. It is hidden when class_id is
	/// not positive or when league_battle is absent.
	/// </summary>
	[Tooltip("リーグバッジImage")]
	public UnityEngine.UI.Image ImageLeagueBattleClassInsignia;
	#endregion
	#region リーダーカード詳細ポップアップ
	/// <summary>
	/// Filled by getLeaderCardDetail. The image comes from the "_ll.png" variant of the leader-card
	/// thumb, while the home card itself uses the "_l.png" asset bundle.
	/// </summary>
	[Header("■リーダーカード詳細")]
	[Tooltip("リーダーカードLL画像")]
	public Image LeaderCardDetailImageElement;
	[Tooltip("リーダーカードATK")]
	public Text LeaderCardDetailAtkText;
	[Tooltip("リーダーカードDEF")]
	public Text LeaderCardDetailDefText;
	[Tooltip("リーダーカード変更ボタンテキスト")]
	public Text LeaderCardDetailChangeText;
	#endregion
	#region サイド別に表示/非表示するGameObject群
	/// <summary>
	/// Exactly one of the two is active after getPlayer: the light object when force_pt is zero or
	/// more, the dark object otherwise. getEventBackground later forces the light object on when an
	/// event background loads.
	/// </summary>
	[Header("■サイド別に表示/非表示するGameObject群")]
	[Tooltip("ライトサイド時")]
	public GameObject GameObjectActivedWhenLightSide;
	[Tooltip("ダークサイド時")]
	public GameObject GameObjectActivedWhenDarkSide;
	#endregion
	#region Goalsボタンに関する設定項目
	/// <summary>
	/// getGoalsButton switches off any inspector listener named LoadURL on this button and adds one
	/// that opens goals_link instead.
	/// </summary>
	[Header("■Goalsボタン")]
	[Tooltip("Goalsボタン")]
	public Button GoalsButton;
	/// <summary>
	/// These three objects stay as the scene set them until getSquareBanner activates one or two of
	/// them according to the first square banner's type. It then writes into their child named
	/// "Label".
	/// </summary>
	[Tooltip("四角バナースタート要素")]
	public GameObject GameObjectSquareBannerStart;
	[Tooltip("四角バナーエンド要素")]
	public GameObject GameObjectSquareBannerEnd;
	[Tooltip("四角バナーネクスト要素")]
	public GameObject GameObjectSquareBannerNext;
	#endregion
	#region ボタンバナーに関する設定項目
	/// <summary>
	/// Its title is replaced with the raw information_text, with localization off, before the
	/// button banner clones are built. Each clone's click cancels this dialog.
	/// </summary>
	[Header("■ボタンバナーに関する設定項目")]
	[Tooltip("ボタンバナーダイアログ")]
	public Dialog DialogButtonBanner;
	#endregion
	#region デイリーポップアップに関する設定項目
	/// <summary>
	/// デイリーポップアップの親要素
	/// </summary>
	[Header("■デイリーポップアップに関する設定項目")]
	[Tooltip("デイリーポップアップの親要素")]
	public Dialog DialogDailyPopup;
	#endregion
	#region イベントポップアップに関する設定項目
	/// <summary>
	/// getPopup shows this dialog for the first event_popup entry that has thumb, uri and message.
	/// When it is shown, the daily popup is skipped.
	/// </summary>
	[Header("■イベントポップアップに関する設定項目")]
	[Tooltip("イベントポップアップの親要素")]
	public Dialog DialogEventPopup;
	/// <summary>
	/// Set from the chosen event entry's date_text when present; otherwise left unchanged.
	/// </summary>
	[Tooltip("イベントポップアップ日付表示")]
	public Text EventPopupDateTextElement;
	/// <summary>
	/// Receives the top-level information_text, the same string used as the event dialog's title.
	/// </summary>
	[Tooltip("イベントポップアップボタン文言")
	]
	public Text EventPopupButtonTextElement;
	#endregion
	#region Tutorialバルーンに関する設定項目
	/// <summary>
	/// Tutorialのゲームオブジェクト要素
	/// </summary>
	[Header("■Tutorialバルーンに関する設定項目")]
	[Tooltip("Tutorialのゲームオブジェクト要素")]
	public GameObject TutorialGameObjectElement;
	/// <summary>
	/// Tutorialの要素のコメントText
	/// </summary>
	[Tooltip("Tutorialの要素のコメントText")]
	public Text TutorialCommentTextElement;
	/// <summary>
	/// Tutorialの矢印のゲームオブジェクト要素
	/// </summary>
	[Tooltip("Tutorialの矢印のゲームオブジェクト要素")]
	public GameObject TutorialArrowGameObjectElement;
	#endregion
	#region Goalsバルーンに関する設定項目
	/// <summary>
	/// Goalsのゲームオブジェクト要素
	/// </summary>
	[Header("■Goalsバルーンに関する設定項目")]
	[Tooltip("Goalsのゲームオブジェクト要素")]
	public GameObject GoalsGameObjectElement;
	/// <summary>
	/// Goalsの画像要素
	/// </summary>
	[Tooltip("Goalsの画像要素")]
	public Image GoalsImageElement;
	/// <summary>
	/// Goalsの要素のタイトルText
	/// </summary>
	[Tooltip("Goalsの要素のタイトルText")]
	public Text GoalsTitleTextElement;
	/// <summary>
	/// Goalsの要素のコメントText
	/// </summary>
	[Tooltip("Goalsの要素のコメントText")]
	public Text GoalsCommentTextElement;
	/// <summary>
	/// Goalsの矢印のゲームオブジェクト要素
	/// </summary>
	[Tooltip("Goalsの矢印のゲームオブジェクト要素")]
	public GameObject GoalsArrowGameObjectElement;
	#endregion

	#region セッション切れ復帰ポップアップに関する設定項目
	/// <summary>
	/// getSessionError fills its direct children named "Title" and "Text" from multi-language
	/// strings, then activates it when session_error_flg is the boolean true.
	/// </summary>
	[Header("■セッション切れ復帰ポップアップに関する設定項目")]
	public GameObject SessionErrorPopup;
	#endregion

	#region ｲﾍﾞﾝﾄ用背景差し替え
	/// <summary>
	/// Gets the first background_info thumb as its sprite once that download succeeds.
	/// </summary>
	[Header("■ｲﾍﾞﾝﾄ用背景差し替え")]
	public SpriteRenderer EventBackgroundSpriteRenderer;
	#endregion
	#region オーバーレイ
	/// <summary>
	/// The tutorial balloon activates one overlay: the gacha step uses
	/// OverlayExceptGachaGameObject, every other step uses OverlayAllGameObject. Both must be
	/// assigned for the steps that use them.
	/// </summary>
	[Header("■オーバーレイ")]
	public GameObject OverlayExceptGachaGameObject;
	public GameObject OverlayAllGameObject;
	#endregion
	#endregion

	#region private属性パラメータ群
	/// <summary>
	/// Set from player.info.force_pt. It is kept as a field because the force-ratio calculation
	/// reads it when force_pt_max is parsed. When force_pt is missing, the ratio uses whatever
	/// value the field already holds, 0 on first load.
	/// </summary>
	private int forcePoint;
    /// <summary>
    /// Created at most once by createErrorDialog and reused by every failure path of the home
    /// request, so repeated failures reconfigure one dialog instead of stacking new ones.
    /// </summary>
    private AlertDialog errorDialog;
    /// <summary>
    /// Filled from multi_language_config at the start of parseAndApplyUserData and read afterwards
    /// by the leader-card, session-error, tutorial and goals code. It stays null when the key is
    /// absent or not an object.
    /// </summary>
    private IDictionary multiLanguageConfigDict;
    /// <summary>
    /// Inserted into every banner image path as img/unity/banner/{langCode}/…. It falls back to
    /// "en" when lang_code is missing, and getCarouselBanner also passes it to the carousel.
    /// </summary>
    private string langCode;
    #endregion
	#region メソッド
	/// <summary>
	/// Entry point. It starts one request and lets its callbacks do all the work, so nothing on
	/// screen changes until the response arrives except the loading text.
	/// </summary>
	void Start()
	{
        // Keeps the loading screen up. Each of the three callbacks below ends with
        // FinishLoadingScene, so the screen clears on success, timeout and failure alike.
        BaseSystem.KeepLoadingScene();

		// Shows a localized loading message in the news text while the home data is fetched.
		if (TextNewsElement != null)
		{
			TextNewsElement.text = Localization.GetValue("UNITY_CLIENT_LOADING");
		}

		// The client is bound to this MonoBehaviour. The same home API URL is computed again on
		// the next line only for logging.
		WWWKit.WWWClient www = new WWWKit.WWWClient(this, NetworkManager.GetUri(NetworkManager.GetApiUrl("home")));
		DebugEx.Log(NetworkManager.GetUri(NetworkManager.GetApiUrl("home")));
        // Success callback. A null dictionary, from empty text, invalid JSON or a top-level value
        // that is not an object, is shown as a communication error.
        www.OnDone = delegate (WWW WWW) {
            DebugEx.Log("RESULT -------------------------------------------------------\n" + WWW.text + "\n-----------------------------------------------------");
            IDictionary dictionary = null;
            // On a device the server body is used. Otherwise JsonTestLocation replaces the network
            // reply, even though the request itself was still made.
            if (BaseSystem.IsAvailable) {
                // An empty body is never deserialized, so dictionary stays null and the else
                // branch below shows the communication error.
                if (!String.IsNullOrEmpty(WWW.text)) {
                    dictionary = MiniJSON.Json.Deserialize(WWW.text) as IDictionary;
                }
            } else {
                DebugEx.Log("Local -------------------------------------------------------\n" + JsonTestLocation.text + "\n-----------------------------------------------------");
                dictionary = MiniJSON.Json.Deserialize(JsonTestLocation.text) as IDictionary;
            }
            if (dictionary != null) {
                DebugEx.Log("JSONデシリアライズ成功.");
                #region 内容エラー処理
                bool isError = false;
                string description = String.Empty;
                // Only an Int64 code is examined, which is the type MiniJSON gives integral
                // numbers. A code of 200 passes, 300 or more marks an error, and a missing or
                // non-integer code counts as success. The message is kept only when it is a
                // string.
                if (dictionary.Contains("code") && dictionary["code"] is Int64) {
                    int code = Convert.ToInt32(dictionary["code"]);
                    if (code >= 300) {
                        isError = true;
                    }
                    if (dictionary.Contains("message") && dictionary["message"] is string) {
                        description = Convert.ToString(dictionary["message"]);
                    }
                }
                #endregion
                #region 処理分岐
                if (isError) {
                    createErrorDialog();
                    // The server message is passed as the lookup value, with the localized
                    // communication-error text as the third argument. An empty message still
                    // reaches this call.
                    errorDialog.Detail = Localization.GetValue(description, false, Localization.GetValue("UNITY_CLIENT_ERROR_NETWORK_COMMUNICATION"));
                    errorDialog.Show();
                } else {
                    if (dictionary.Contains("is_debug")) {
                        // Debug buttons are enabled only when the server sends a true is_debug and
                        // the build is a debug build. Otherwise they are explicitly turned off.
                        BaseSystem.SetDebugButtonsActived(Convert.ToBoolean(dictionary["is_debug"]) && Debug.isDebugBuild);
                    }
                    // The combined success flag returned here is not used, so a partial parse
                    // still leaves the home screen up.
                    parseAndApplyUserData(dictionary);
                }
                #endregion
            } else {
                DebugEx.LogWarning("JSONデシリアライズ失敗.");
                createErrorDialog();
                errorDialog.Detail = Localization.GetValue("UNITY_CLIENT_ERROR_NETWORK_COMMUNICATION");
                errorDialog.Show();
            }
            // Runs after both the error and success branches, closing the loading state started in
            // Start.
            BaseSystem.FinishLoadingScene();
        };

        // Raised when the client gives up on the request. It reuses the shared dialog with the
        // timeout text instead of the communication text.
        www.OnDisposed = () => {
            createErrorDialog();
            errorDialog.Detail = Localization.GetValue("UNITY_CLIENT_ERROR_NETWORK_TIMEOUT");
            errorDialog.Show();
            BaseSystem.FinishLoadingScene();
        };
        // Transport failure shows the same communication-error text as an unparsable reply.
        www.OnFail = (WWW WWW) => {
            createErrorDialog();
            errorDialog.Detail = Localization.GetValue("UNITY_CLIENT_ERROR_NETWORK_COMMUNICATION");
            errorDialog.Show();
            BaseSystem.FinishLoadingScene();
        };
		// Sent only after all three callbacks are assigned, so none of them can be missed.
		www.Request();
    }

    /// <summary>
    /// Builds the dialog on first use only. Later calls return immediately, so callers must set
    /// Detail after calling this rather than relying on a fresh dialog.
    /// </summary>
    private void createErrorDialog() {
        if (errorDialog != null) {
            return;
        }
        errorDialog = AlertDialog.Create();
        errorDialog.Title = Localization.StringConsts.Error;
        // OK leaves the home screen entirely and loads the "Title" scene.
        errorDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(true, Localization.StringConsts.OK, (System.Action)(() => {
            BaseSystem.LoadScene("Title");
        }));
        // The neutral button is configured as disabled, leaving only OK and Retry.
        errorDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false, string.Empty, null);
        // Retry reloads the home content URL through BaseSystem.LoadUrl instead of calling Start
        // again.
        errorDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, Localization.StringConsts.Retry, (System.Action)(() => {
            BaseSystem.LoadUrl(NetworkManager.GetUri(NetworkManager.GetContentUrl("home::home")));
        }));
        // The dialog cannot be dismissed without choosing one of the two buttons.
        errorDialog.Cancelable = false;
    }

    /// <summary>
    /// Each step is written as step(dictionary) &amp;&amp; success, with the call on the left, so
    /// it always runs even after an earlier step has failed. The result is true only if every step
    /// taken returned true.
    /// </summary>
    private bool parseAndApplyUserData(IDictionary dictionary) {
        bool success = true;

        #region 言語
        // Language data is parsed before anything else because later steps build URLs from
        // langCode and read strings from multiLanguageConfigDict.
        if (dictionary.Contains("multi_language_config")) {
            this.multiLanguageConfigDict = dictionary["multi_language_config"] as IDictionary;
        }
        if (dictionary.Contains("lang_code")) {
            this.langCode = Convert.ToString(dictionary["lang_code"]);
        } else {
            this.langCode = "en";
        }
        #endregion

        #region リーダーカード
        // Runs as a coroutine across frames, and its outcome does not count toward success.
        StartCoroutine(getLeaderCard(dictionary));
        #endregion

        #region プレイヤー 画面左のプレイヤー情報
        // Player stats for the left panel. A missing field marks failure but does not stop the
        // remaining fields from being applied.
        success = getPlayer(dictionary) && success;
        #endregion

        #region プレイヤー 詳細ポップアップのリーダーカード
        success = getLeaderCardDetail(dictionary) && success;
        #endregion

        #region プレイヤー Header上側
        success = getHeaderPlayer(dictionary) && success;
        #endregion

        #region コボット情報
        success = getBattleStrength(dictionary) && success;
        #endregion

        #region Crystal
        success = getCrystal(dictionary) && success;
        #endregion

        #region Lock情報
        success = getFooterLockInformation(dictionary) && success;
        #endregion

        #region その他のゲーム
        success = getOtherGamesUrl(dictionary) && success;
        #endregion

        #region BGM
        success = getBgm(dictionary) && success;
        #endregion

        #region Goalsボタン
        success = getGoalsButton(dictionary) && success;
        #endregion

        #region お知らせ ダイアログ
        success = getNoticeDialog(dictionary) && success;
        #endregion
        #region ローカル通知 登録
        success = getLocalNotification(dictionary) && success;
        #endregion

        // Without is_tutorial, the method returns false after the common steps above have already
        // been applied. The tutorial and normal-mode steps are then skipped.
        if (!dictionary.Contains("is_tutorial")) {
            return false;
        }
        // In tutorial mode only the tutorial balloon and carousel are set up. News, announcements,
        // square, button and menu banners, popups, goals balloon, session popup, event background
        // and badges are all left untouched.
        if (Convert.ToBoolean(dictionary["is_tutorial"])) {
            #region チュートリアル
            success = getTutorialBalloon(dictionary) && success;
            #endregion
            #region カルーセルバナーの画像取得
            success = getCarouselBanner(dictionary) && success;
            #endregion
        } else {
            #region What's New 更新履歴
            success = getNewsList(dictionary) && success;
            #endregion

            #region 管理からのお知らせ 1件分
            success = getMdsListNum(dictionary) && success;
            #endregion

            #region 管理からのお知らせ 一覧
            success = getMdsList(dictionary) && success;
            #endregion

            #region カルーセルバナーの画像取得
            success = getCarouselBanner(dictionary) && success;
            #endregion

            #region 四角バナー
            success = getSquareBanner(dictionary) && success;
            #endregion

            #region ボタンバナー
            success = getButtonBanner(dictionary) && success;
            #endregion

            #region メニューバナー
            success = getMenuBanner(dictionary) && success;
            #endregion

            #region ポップアップ
            success = getPopup(dictionary) && success;
            #endregion

            #region ゴールズバルーン
            success = getGoalsBalloon(dictionary) && success;
            #endregion

            #region セッションエラーポップアップ
            success = getSessionError(dictionary) && success;
            #endregion
            #region ｲﾍﾞﾝﾄ用背景差し替え
            success = getEventBackground(dictionary) && success;
            #endregion

            #region バッジ表示
            success = getBadgeInformation(dictionary) && success;
            #endregion

            #region 右下のモードボタンのアルタートアイコン付与
            success = getFooterBadgeAlertInformation(dictionary) && success;
            #endregion

        }
        // True only if every step called in this branch reported success.
        return success;
    }

    /// <summary>
    /// Returns false immediately when player is absent or not an object. Otherwise each sub-field
    /// is applied independently, and any missing key or unassigned UI reference only clears
    /// success.
    /// </summary>
    private bool getPlayer(IDictionary dictionary) {
        if (!dictionary.Contains("player") || !(dictionary["player"] is IDictionary)) {
            return false;
        }
        bool success = true;
        IDictionary localDictionary = dictionary["player"] as IDictionary;
        if (localDictionary.Contains("name") && TextPlayerCallsign != null) {
            TextPlayerCallsign.text = Convert.ToString(localDictionary["name"]);
        } else {
            success = false;
        }
        if (localDictionary.Contains("level") && TextLevel != null) {
            TextLevel.text = Convert.ToString(localDictionary["level"]);
        } else {
            success = false;
        }
        if (localDictionary.Contains("hp") && localDictionary.Contains("hp_max")
            && TextEP != null && RectTransformEPGaugeFilled != null) {
            // Example: hp 30 and hp_max 120 display "30 / 120" and shrink the gauge to a quarter
            // of its current width.
            double hp = Convert.ToDouble(localDictionary["hp"]);
            double hpMax = Convert.ToDouble(localDictionary["hp_max"]);
            TextEP.text = Convert.ToString(hp) + " / " + Convert.ToString(hpMax);
            RectTransformEPGaugeFilled.sizeDelta = new Vector2((float)(hp / hpMax) * RectTransformEPGaugeFilled.sizeDelta.x, RectTransformEPGaugeFilled.sizeDelta.y);
        } else {
            success = false;
        }
        if (localDictionary.Contains("amp") && localDictionary.Contains("amp_max") && localDictionary.Contains("amp_boost")
            && TextBP != null && RectTransformBPGaugeFilled != null) {
            int amp = Convert.ToInt32(localDictionary["amp"]);
            // The displayed maximum includes the boost. Example: amp 5, amp_max 10, amp_boost 2
            // display "5 / 12" and scale the gauge by 5/12, about 0.417.
            int ampMax = Convert.ToInt32(localDictionary["amp_max"]) + Convert.ToInt32(localDictionary["amp_boost"]);
            TextBP.text = Convert.ToString(amp) + " / " + Convert.ToString(ampMax);
            // Both operands are cast to float first, so the ratio is not truncated by integer
            // division.
            RectTransformBPGaugeFilled.sizeDelta = new Vector2((float)amp / (float)ampMax * RectTransformBPGaugeFilled.sizeDelta.x, RectTransformBPGaugeFilled.sizeDelta.y);
        } else {
            success = false;
        }
        if (localDictionary.Contains("friend_point") && TextAP != null) {
            TextAP.text = Convert.ToString(localDictionary["friend_point"]);
        } else {
            success = false;
        }
        if (localDictionary.Contains("money") && TextCredit != null) {
            TextCredit.text = Convert.ToString(localDictionary["money"]);
        } else {
            success = false;
        }
        // league_battle is optional. Its absence simply hides the insignia, and failure is
        // reported only when the image reference itself is missing.
        if (localDictionary.Contains("league_battle") && localDictionary["league_battle"] is IDictionary) {
            IDictionary leagueBattle = (IDictionary)localDictionary["league_battle"];
            if (leagueBattle.Contains("class_id") && ImageLeagueBattleClassInsignia != null) {
                int classId = Convert.ToInt32(leagueBattle["class_id"]);
                DebugEx.Log(classId);
                if (classId > 0) {
                    // The class id is zero-padded to two digits. Example: class_id 7 requests
                    // img/league/insignia/insignia_07_ms.png, and 12 requests insignia_12_ms.png.
                    WWWKit.WWWClient www = new WWWKit.WWWClient(this, NetworkManager.GetBaseServer(false) + "img/league/insignia/insignia_" + classId.ToString().PadLeft(2, '0') + "_ms.png");
                    www.OnDone = (WWW WWW) => {
                        // The image stays inactive until this download callback runs, and then it
                        // is activated with the new sprite.
                        ImageLeagueBattleClassInsignia.sprite = Sprite.Create(WWW.texture, new Rect(0, 0, WWW.texture.width, WWW.texture.height), Vector2.zero);
                        ImageLeagueBattleClassInsignia.gameObject.SetActive(true);
                    };
                    www.Request();
                } else {
                    // A class id of 0 or below means no insignia, so the image is hidden without
                    // any download.
                    ImageLeagueBattleClassInsignia.gameObject.SetActive(false);
                }
            } else {
                success = false;
            }
        } else {
            if (ImageLeagueBattleClassInsignia != null) {
                ImageLeagueBattleClassInsignia.gameObject.SetActive(false);
            } else {
                success = false;
            }
        }
        if (localDictionary.Contains("info") && localDictionary["info"] is IDictionary) {
            IDictionary info = (IDictionary)localDictionary["info"];
            if (info.Contains("degree_name") && TextForceName != null) {
                TextForceName.text = Convert.ToString(info["degree_name"]);
            } else {
                success = false;
            }
            // The sign of force_pt decides the side. 0 counts as light, and the result is also
            // written to the shared SideColor.Side used outside this class.
            if (info.Contains("force_pt")) {
                this.forcePoint = Convert.ToInt32(info["force_pt"]);
                bool isLightSide = (forcePoint >= 0);
                SideColor.Side = (isLightSide) ? SideColor.SideType.Light : SideColor.SideType.Dark;
                if (GameObjectActivedWhenLightSide != null && GameObjectActivedWhenDarkSide != null) {
                    GameObjectActivedWhenLightSide.SetActive(isLightSide);
                    GameObjectActivedWhenDarkSide.SetActive(!isLightSide);
                } else {
                    success = false;
                }
            } else {
                success = false;
            }
            // Example: force_pt -40 with force_pt_max 80 gives a ratio of -0.5 and an x of -78.5,
            // while 80 of 80 gives 157.
            if (info.Contains("force_pt_max")) {
                float forcePointMax = (float)Convert.ToDouble(info["force_pt_max"]);
                float forceRatio = (float)this.forcePoint / forcePointMax;
                if (RectTransformForceRatio != null) {
                    RectTransformForceRatio.anchoredPosition = new Vector2(forceRatio * 157.0f, RectTransformForceRatio.anchoredPosition.y);
                } else {
                    success = false;
                }
            } else {
                success = false;
            }
        } else {
            success = false;
        }
        return success;
    }

    /// <summary>
    /// Reads header_player for the EXP line. Example: now_exp 250 and nextexp 1000 display "EXP :
    /// 250 / 1000" (with the localized prefix) and fill a quarter of the gauge's current width.
    /// </summary>
    private bool getHeaderPlayer(IDictionary dictionary) {
        if (!dictionary.Contains("header_player") || !(dictionary["header_player"] is IDictionary)) {
            return false;
        }
        bool success = true;
        IDictionary localDictionary = dictionary["header_player"] as IDictionary;
        if (localDictionary.Contains("now_exp") && localDictionary.Contains("nextexp")
            && TextExperience != null && RectTransformExperienceGaugeFilled != null) {
            double nowExp = Convert.ToDouble(localDictionary["now_exp"]);
            double nextExp = Convert.ToDouble(localDictionary["nextexp"]);
            TextExperience.text = Localization.GetValue("UNITY_CLIENT_EXP") + " : " + Convert.ToString(nowExp) + " / " + Convert.ToString(nextExp);
            RectTransformExperienceGaugeFilled.sizeDelta = new Vector2((float)(nowExp / nextExp) * RectTransformExperienceGaugeFilled.sizeDelta.x, RectTransformExperienceGaugeFilled.sizeDelta.y);
        } else {
            success = false;
        }
        return success;
    }

    /// <summary>
    /// Coroutine that loads the home leader-card texture from an asset bundle. A thumb value T maps
    /// to the path img/T_l.png, which AssetBundleManager resolves to a bundle filename and then a
    /// full URL.
    /// </summary>
    private IEnumerator getLeaderCard(IDictionary dictionary) {
        if (!dictionary.Contains("leader_card") || !(dictionary["leader_card"] is IDictionary)) {
            yield break;
        }
        IDictionary leaderCardDict = dictionary["leader_card"] as IDictionary;
        if (!leaderCardDict.Contains("thumb") || GameObjectPlayerCard == null) {
            yield break;
        }

        string path = "img/" + Convert.ToString(leaderCardDict["thumb"]) + "_l.png";
        string filename = AssetBundleManager.GetFilenameByPath(path);
        string url = AssetBundleManager.BaseUrl + AssetBundleManager.GetPathByFilename(filename);
        // The request runs as its own coroutine while this one polls once per frame until the
        // status leaves Access.
        StartCoroutine(AssetBundleManager.Request(url));
        while (AssetBundleManager.CheckWwwAccessMode(url) == AssetBundleConst.Status.Access) {
            yield return null;
        }
        // Only the Finished status applies the texture and hides the spinner. Any other end state
        // just logs a warning with that status.
        if (AssetBundleManager.CheckWwwAccessMode(url) == AssetBundleConst.Status.Finished) {
            AssetBundle ab = AssetBundleManager.GetAssetBundle(url);
            Texture2D tex = ab.mainAsset as Texture2D;
            if (GameObjectLeaderCardLoadingSpinner != null) {
                GameObjectLeaderCardLoadingSpinner.SetActive(false);
            }
            // A MaterialPropertyBlock sets _MainTex on this renderer only, leaving the shared
            // material unchanged.
            MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
            materialPropertyBlock.AddTexture("_MainTex", tex);
            GameObjectPlayerCard.renderer.SetPropertyBlock(materialPropertyBlock);
            DebugEx.Log("画像DL完了!!!!:" + url);
        } else {
            DebugEx.LogWarning("Failed to download. " + url + " mode:" + AssetBundleManager.CheckWwwAccessMode(url));
        }
        // The request is reset whether the download succeeded or not, so the same URL can be
        // requested again later.
        AssetBundleManager.ResetRequest(url);
    }

    /// <summary>
    /// Fills the leader-card detail popup. Missing attack, defence or label text is tolerated
    /// silently; only a missing thumb or image reference reports failure.
    /// </summary>
    private bool getLeaderCardDetail(IDictionary dictionary) {
        if (!dictionary.Contains("leader_card") || !(dictionary["leader_card"] is IDictionary)) {
            return false;
        }
        bool success = true;
        IDictionary leaderCardDict = dictionary["leader_card"] as IDictionary;
        if (leaderCardDict.Contains("attack") && LeaderCardDetailAtkText != null) {
            LeaderCardDetailAtkText.text = Convert.ToString(leaderCardDict["attack"]);
        }
        if (leaderCardDict.Contains("defence") && LeaderCardDetailDefText != null) {
            LeaderCardDetailDefText.text = Convert.ToString(leaderCardDict["defence"]);
        }
        // multiLanguageConfigDict is already set at this point because parseAndApplyUserData
        // assigns it before calling this method.
        if (multiLanguageConfigDict != null && multiLanguageConfigDict.Contains("CAMEL_CHANGELEADERCARD")
            && LeaderCardDetailChangeText != null) {
            LeaderCardDetailChangeText.text = Convert.ToString(multiLanguageConfigDict["CAMEL_CHANGELEADERCARD"]);
        }
        if (leaderCardDict.Contains("thumb") && LeaderCardDetailImageElement != null) {
            // Unlike the home card, the detail image is a plain texture download of the "_ll.png"
            // variant, turned into a sprite with its pivot at the bottom-left (Vector2.zero).
            WWWKit.WWWClient www = new WWWKit.WWWClient(this, NetworkManager.GetBaseServer(false) + "img/" + Convert.ToString(leaderCardDict["thumb"]) + "_ll.png");
            www.OnDone = (WWW WWW) => {
                Texture2D tex = WWW.texture;
                LeaderCardDetailImageElement.sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), Vector2.zero);
            };
            www.Request();
        } else {
            success = false;
        }
        return success;
    }

    /// <summary>
    /// Shows crystal.total_num as text without any formatting. A missing crystal object or
    /// total_num reports failure.
    /// </summary>
    private bool getCrystal(IDictionary dictionary) {
        if (!dictionary.Contains("crystal") || !(dictionary["crystal"] is IDictionary)) {
            return false;
        }
        bool success = true;
        IDictionary localDictionary = dictionary["crystal"] as IDictionary;
        if (localDictionary.Contains("total_num") && TextCrystal != null) {
            TextCrystal.text = Convert.ToString(localDictionary["total_num"]);
        } else {
            success = false;
        }
        return success;
    }

    /// <summary>
    /// deck_score is read from the top level of the response, not from the player branch.
    /// </summary>
    private bool getBattleStrength(IDictionary dictionary) {
        bool success = true;
        if (dictionary.Contains("deck_score") && TextDeckScore != null) {
            TextDeckScore.text = Convert.ToString(dictionary["deck_score"]);
        } else {
            success = false;
        }
        return success;
    }

    /// <summary>
    /// Builds both the home news strip and the news dialog from whats_new_list. Each object-valued
    /// key is one item, while "count" and "updates_text" are special keys. Failure is reported only
    /// when a required UI reference is unassigned.
    /// </summary>
    private bool getNewsList(IDictionary dictionary) {
        if (!dictionary.Contains("whats_new_list") || !(dictionary["whats_new_list"] is IDictionary)) {
            return false;
        }
        bool success = true;
        IDictionary localDictionary = dictionary["whats_new_list"] as IDictionary;
        // The parents are captured before the loop because both templates are destroyed after it,
        // and every clone is attached to these parents.
        Transform GameObjectNewsElementParent = this.GameObjectNewsElement.transform.parent;
        Transform GameObjectDialogNewsElementParent = this.NewsDialog.GameObjectNewsElement.transform.parent;
        if (this.GameObjectNewsElement != null && TextNewsElement != null
            && this.NewsDialog.GameObjectNewsElement != null && this.NewsDialog.TextNewsElement != null && this.NewsDialog.ButtonNewsElement != null
            && TextNewsUpdatesBadgeCount != null && GameObjectNewsUpdatesBadgeCount != null && DialogNews != null) {
            // Items are emitted in the dictionary's key order. Any key that is neither an object
            // nor "count" or "updates_text" is ignored.
            foreach (string key in localDictionary.Keys) {
                if (localDictionary[key] is IDictionary) {
                    IDictionary newsDataDictionary = (IDictionary)localDictionary[key];
                    if (newsDataDictionary.Contains("detail") && newsDataDictionary.Contains("link")) {
                        string detail = Convert.ToString(newsDataDictionary["detail"]);
                        string link = Convert.ToString(newsDataDictionary["link"]);
                        TextNewsElement.text = detail;
                        // Instantiate creates the clone without a parent. After SetParent, which
                        // keeps world position, localScale is forced back to one so the clone
                        // matches its siblings.
                        Transform instanceNewsElementTransform = ((GameObject)Instantiate(GameObjectNewsElement)).transform;
                        instanceNewsElementTransform.SetParent(GameObjectNewsElementParent);
                        instanceNewsElementTransform.localScale = Vector3.one;
                        NewsDialog.TextNewsElement.text = detail;
                        // The template's runtime click listeners are cleared before it is cloned
                        // for the dialog list.
                        NewsDialog.ButtonNewsElement.onClick.RemoveAllListeners();
                        ActionEvent newsDialogActionEvent = NewsDialog.GameObjectNewsElement.GetComponent<ActionEvent>();
                        Transform dialogInstanceNewsElementTransform = ((GameObject)Instantiate(NewsDialog.GameObjectNewsElement)).transform;
                        dialogInstanceNewsElementTransform.gameObject.GetComponent<Button>().onClick.AddListener(
                            () => {
                                newsDialogActionEvent.CancelDialog(DialogNews);
                                global::DNSound.PlayWithName("se_sys_menu_entr");
                                // link is declared inside the loop body, so each clone's closure
                                // keeps its own item's link rather than the last one.
                                BaseSystem.LoadUrl(link);
                                DebugEx.Log("test " + link);
                            }
                        );
                        dialogInstanceNewsElementTransform.SetParent(GameObjectDialogNewsElementParent);
                        dialogInstanceNewsElementTransform.localScale = Vector3.one;
                    }
                } else if (key == "count") {
                    // Example: count 0 hides the badge with its text set to "0", while count 4
                    // shows "4" and leaves the badge's visibility as it was.
                    int cnt = Convert.ToInt32(localDictionary[key]);
 					TextNewsUpdatesBadgeCount.text = Convert.ToString(cnt);
                    if (cnt == 0) {
                        GameObjectNewsUpdatesBadgeCount.SetActive(false);
                    }
                } else if (key == "updates_text") {
                    NewsDialog.TextNews.text = Convert.ToString(localDictionary[key]);
                }
            }
            // Removing the templates leaves only the clones in both lists.
            Destroy(this.GameObjectNewsElement);
            Destroy(this.NewsDialog.GameObjectNewsElement);
        } else {
            success = false;
        }
        return success;
    }

	/// <summary>
	/// 管理からのお知らせ 一覧を適用する
	/// </summary>
	/// <param name="dictionary"></param>
	/// <returns></returns>
	private bool getMdsList(IDictionary dictionary) {
		// mds_list must be a JSON array. An object or a missing key returns false before any UI
		// changes.
		if (!dictionary.Contains("mds_list") || !(dictionary["mds_list"] is IList)) {
			return false;
		}

        bool success = true;
        if (TextAnnouncement != null) {
            IList mdsList = dictionary["mds_list"] as IList;
            IDictionary displayMdsDictionary = null;
            // Starting from Int32.MinValue lets any real id win the first comparison. The
            // strictly-greater test keeps the largest id and, on ties, the earlier entry. Example:
            // ids 3, 9, 5 select the entry with id 9.
            int displayId = Int32.MinValue;
            foreach (object obj in mdsList) {
                if (!(obj is IDictionary)) {
                    continue;
                }
                IDictionary mdsDictionary = obj as IDictionary;
                if (!mdsDictionary.Contains("id") || !mdsDictionary.Contains("title")) {
                    continue;
                }
                int id = Convert.ToInt32(mdsDictionary["id"]);
                if (displayId < id) {
                    displayId = id;
                    displayMdsDictionary = mdsDictionary;
                }
            }
            if (TextAnnouncement != null) {
                if (displayMdsDictionary != null) {
                    TextAnnouncement.text = Convert.ToString(displayMdsDictionary["title"]);
                } else {
                    // When no entry has both id and title, the announcement line is hidden rather
                    // than left with stale text.
                    TextAnnouncement.gameObject.SetActive(false);
                }
            }
        } else {
            success = false;
        }
        return success;
	}

    /// <summary>
    /// 管理からのお知らせ 1件分を適用する
    /// </summary>
    /// <param name="dictionary"></param>
    /// <returns></returns>
    private bool getMdsListNum(IDictionary dictionary) {
        // mds_list_num is converted even if it arrives as a string. The badge is shown for any
        // count above zero.
        if (!dictionary.Contains("mds_list_num")) {
            return false;
        }
        bool success = true;
        int mdsNumber = 0;
        if (GameObjectAnnouncementBadge != null && TextAnnouncementBadge != null) {
            mdsNumber = Convert.ToInt32(dictionary["mds_list_num"]);
            GameObjectAnnouncementBadge.SetActive(mdsNumber > 0);
            TextAnnouncementBadge.text = Convert.ToString(mdsNumber);
        } else {
            success = false;
        }
        
        return success;
    }

    /// <summary>
    /// ベルアイコン付与を適用する
    /// </summary>
    /// <param name="dictionary"></param>
    /// <returns></returns>
    private bool getBadgeInformation(IDictionary dictionary) {
        // The inbox badge is registered only for a positive gift_num. A zero count neither
        // registers nor removes one, so whatever state Badge already holds for that object is
        // kept.
        bool success = true;
        if (dictionary.Contains("gift_num") && this.badgedGameObjects.GameObjectInbox != null) {
            int numberOfPresent = Convert.ToInt32(dictionary["gift_num"]);
            if (numberOfPresent > 0) {
                Badge.Register(this.badgedGameObjects.GameObjectInbox, numberOfPresent.ToString());
            }
        } else {
            success = false;
        }
        if (dictionary.Contains("normal_comp") && dictionary.Contains("daily_comp") && this.badgedGameObjects.GameObjectGoals != null) {
            // The goals badge needs both normal_comp and daily_comp to be true, and its label is
            // always "！".
            if (Convert.ToBoolean(dictionary["normal_comp"]) && Convert.ToBoolean(dictionary["daily_comp"])) {
                Badge.Register(this.badgedGameObjects.GameObjectGoals, "！");
            }
        } else {
            success = false;
        }
        return success;
    }

	/// <summary>
	/// カルーセルバナーを適用する
	/// </summary>
	/// <param name="dictionary"></param>
    /// <returns></returns>
	private bool getCarouselBanner(IDictionary dictionary) {
		// Passes the raw carousel list and the current langCode to Banners.Carousel. The image
		// loading and layout happen there, not in this class.
		bool success = true;
        if (!dictionary.Contains("banner_info") || !(dictionary["banner_info"] is IDictionary)) {
            return false;
        }
        IDictionary bannerInfoDict = dictionary["banner_info"] as IDictionary;
        if (!bannerInfoDict.Contains("carousel_banner") || !(bannerInfoDict["carousel_banner"] is IList)) {
            return false;
        }
        IList carousel_bannerList = bannerInfoDict["carousel_banner"] as IList;
        Banners.Carousel.setCarouselBannerInfoList(carousel_bannerList);
        Banners.Carousel.setLangCode(langCode);

		return success;
	}


	/// <summary>
	/// ボタンバナーを適用する
	/// </summary>
	/// <param name="dictionary"></param>
    /// <returns></returns>
    private bool getButtonBanner(IDictionary dictionary){
		// Builds one clone of the ButtonBanner template per dictionary entry in
		// banner_info.button_banner. Non-dictionary entries are logged and skipped.
		bool success = true;
        int count = 0;
        if (!dictionary.Contains("banner_info") || !(dictionary["banner_info"] is IDictionary)) {
            return false;
        }
        IDictionary bannerInfoDict = dictionary["banner_info"] as IDictionary;
        if (!bannerInfoDict.Contains("button_banner") || !(bannerInfoDict["button_banner"] is IList)) {
            return false;
        }
        bool isSetBanner=true;
        // The title is set before the banners are built. ShouldUseLocalization is turned off so
        // the server text is shown as sent.
        if (DialogButtonBanner != null && dictionary.Contains("information_text"))
        {
            DialogButtonBanner.InitParams.Title = Convert.ToString(dictionary["information_text"]);
            DialogButtonBanner.InitParams.ShouldUseLocalization = false;
        }
        IList button_bannerList = bannerInfoDict["button_banner"] as IList;
        // The template's parent is read before the template is destroyed, and all clones are
        // attached to it.
        Transform targetParent = ButtonBanner.GameObjectElement.transform.parent;
        if (ButtonBanner.GameObjectElement != null && ButtonBanner.ImageElement != null && ButtonBanner.ButtonElement != null && ButtonBanner.TextElement != null) {
			foreach (object obj in button_bannerList) {
				if(!(obj is IDictionary))
				{
					DebugEx.Log("obj is not dictionary.");
				}
				else {
                    IDictionary buttonBannerDict = obj as IDictionary;
                    // setBanner returns true on every path, so count ends up equal to the number
                    // of dictionary entries and is only logged.
                    isSetBanner = setBanner(buttonBannerDict, ButtonBanner, targetParent, DialogButtonBanner, null);
					if(isSetBanner)
					{
						count++;
					}
				}
			}
            // The template is destroyed only in the branch where all its parts were assigned.
            // Otherwise it stays, and the method reports failure.
            Destroy(ButtonBanner.GameObjectElement);
            DebugEx.Log(count);
        } else {
            success = false;
        }
        return success;
	}

    /// <summary>
    /// ポップアップを適用する
    /// </summary>
    /// <param name="dictionary"></param>
    /// <returns></returns>
    private bool getPopup(IDictionary dictionary){
        // Runs only when is_popup_dialog is true. The event popup takes priority, and the daily
        // popup is considered only if no event popup was shown.
        bool success = true;
        if (dictionary.Contains("is_popup_dialog") && Convert.ToBoolean(dictionary["is_popup_dialog"])) {
            bool isPopupBanner = false;
            if (!dictionary.Contains("popup_info") || !(dictionary["popup_info"] is IDictionary)) {
                return false;
            }
            IDictionary popupInfoDict = dictionary["popup_info"] as IDictionary;
            // Requires is_event_popup to be true and a DialogEventPopup. A missing or non-list
            // event_popup returns false before the daily popup is tried.
            if (dictionary.Contains("is_event_popup") && Convert.ToBoolean(dictionary["is_event_popup"]) && DialogEventPopup != null) {
                int count = 0;
                if (!popupInfoDict.Contains("event_popup") || !(popupInfoDict["event_popup"] is IList)) {
                    return false;
                }
                IList event_popupList = popupInfoDict["event_popup"] as IList; ;
                if (EventPopup.GameObjectElement != null && EventPopup.ImageElement != null && EventPopup.ButtonElement != null && EventPopup.TextElement != null) {
                    //CloseButtonで消す用（共通）
                    Events.ActionEvent eventPopupActionEvent = EventPopup.ButtonElement.GetComponent<Events.ActionEvent>();
                    // Entries update one shared EventPopup element instead of being cloned, so
                    // only the entry that triggers the dialog matters.
                    foreach (object obj in event_popupList) {
                        if(!(obj is IDictionary)){
                            continue;
                        }
                        IDictionary eventPopupBannerDict = (IDictionary)obj;
                        // An entry without thumb, uri and message is skipped, and the loop moves
                        // on to the next one.
                        if (eventPopupBannerDict.Contains("thumb") && EventPopup.ImageElement != null
                            && eventPopupBannerDict.Contains("uri") && EventPopup.ButtonElement != null
                            && eventPopupBannerDict.Contains("message") && EventPopup.TextElement != null) {
                            #region イベントポップアップの1件分
                            //Image取得、適用
                            WWWKit.WWWClient popupWww = new WWWKit.WWWClient(this, NetworkManager.GetBaseServer(false) + "img/unity/banner/" + langCode + "/" + Convert.ToString(eventPopupBannerDict["thumb"]));
                            // The sprite is replaced only if the download reports no error and
                            // yields a texture. The dialog may already be visible before the image
                            // arrives.
                            popupWww.OnDone = (WWW WWW) => {
                                if (WWW.error == null && WWW.texture != null) {
                                    EventPopup.ImageElement.sprite = Sprite.Create(WWW.texture, new Rect(0, 0, WWW.texture.width, WWW.texture.height), Vector2.zero);
                                }
                            };
                            popupWww.Request();
                            //文言補完
                            EventPopup.TextElement.text = Convert.ToString(eventPopupBannerDict["message"]);

                            //リンク設定
                            //detailのリンク付与をクリア
                            {
                                // Inspector-bound LoadURL listeners are switched off so that only
                                // the runtime listener added below opens a page.
                                int count2 = EventPopup.ButtonElement.GetComponent<Button>().onClick.GetPersistentEventCount();
                                for (int i = 0; i < count2; i++) {
                                    if (EventPopup.ButtonElement.GetComponent<Button>().onClick.GetPersistentMethodName(i) == "LoadURL") {
                                        EventPopup.ButtonElement.GetComponent<Button>().onClick.SetPersistentListenerState(i, UnityEngine.Events.UnityEventCallState.Off);
                                    }
                                }
                            }
                            // The click first closes the dialog through the shared ActionEvent,
                            // then loads the entry's uri through NetworkManager.GetUri.
                            EventPopup.ButtonElement.GetComponent<Button>().onClick.AddListener(() => {
                                DebugEx.Log("======= chk event popup link =======");
                                eventPopupActionEvent.CancelDialog(DialogEventPopup);
                                BaseSystem.LoadUrl(NetworkManager.GetUri(Convert.ToString(eventPopupBannerDict["uri"])));
                            });

                            if (dictionary.Contains("information_text") && EventPopupButtonTextElement != null)
                            {
                                EventPopupButtonTextElement.text = Convert.ToString(dictionary["information_text"]);
                            }

                            if (eventPopupBannerDict.Contains("date_text") && EventPopupDateTextElement != null)
                            {
                                EventPopupDateTextElement.text = Convert.ToString(eventPopupBannerDict["date_text"]);
                            }
                            count++;
                            #endregion
                        }
                        // Checked inside the loop, so the first entry that qualifies opens the
                        // dialog and breaks out. Non-qualifying entries before it leave count at 0
                        // and the loop continues.
                        if (count > 0 && DialogEventPopup != null) {
                            if (dictionary.Contains("information_text"))
                            {
                                DialogEventPopup.InitParams.Title = Convert.ToString(dictionary["information_text"]);
                                DialogEventPopup.InitParams.ShouldUseLocalization = false;
                            }
                            eventPopupActionEvent.ShowDialog(DialogEventPopup);
                            isPopupBanner = true;

                            break;  //表示出来るのは1つだけ
                        }
                    }
                }
            }

            //イベントバナーを適用しない場合はデイリーポップアップを適用する
            if (!isPopupBanner && dictionary.Contains("is_announcement_popup") && Convert.ToBoolean(dictionary["is_announcement_popup"]) && DialogDailyPopup != null) {
                // Daily popup path: each daily_popup_banner entry becomes a clone of the
                // DailyPopup template. A missing or non-list value returns false.
                int count = 0;
                if (!popupInfoDict.Contains("daily_popup_banner") || !(popupInfoDict["daily_popup_banner"] is IList)) {
                    return false;
                }
                bool isSetDailyPopup = true;
                IList daily_popup_bannerList = popupInfoDict["daily_popup_banner"] as IList; ;
                //バナー含有共通設定
                Events.ActionEvent dailyPopupActionEvent = DailyPopup.ButtonElement.GetComponent<Events.ActionEvent>();
                // The parent is taken from the template before it is destroyed, and the clones are
                // attached to it.
                Transform targetParent = DailyPopup.GameObjectElement.transform.parent;

                if (DailyPopup.GameObjectElement != null && DailyPopup.ImageElement != null && DailyPopup.ButtonElement != null && DailyPopup.TextElement != null) {
                    foreach (object obj in daily_popup_bannerList) {
                        if (!(obj is IDictionary)) {
                            continue;
                        }
                        IDictionary dailyPopupBannerDict = (IDictionary)obj;
                        // Each clone gets its own link and image, and its button cancels
                        // DialogDailyPopup when clicked.
                        isSetDailyPopup = setBanner(dailyPopupBannerDict, DailyPopup, targetParent, DialogDailyPopup, null);
                        if(isSetDailyPopup)
                        {
                            count++;
                        }
                    }
                    // Destroying the template leaves only the clones in the popup.
                    Destroy(DailyPopup.GameObjectElement);
                    DebugEx.Log(count);
                    if (count > 0 && DialogDailyPopup != null) {
                        if (dictionary.Contains("information_text"))
                        {
                            DialogDailyPopup.InitParams.Title = Convert.ToString(dictionary["information_text"]);
                            DialogDailyPopup.InitParams.ShouldUseLocalization = false;
                        }
                        // The dialog opens only when at least one entry was turned into a clone.
                        // Its title is the raw information_text when one is sent.
                        dailyPopupActionEvent.ShowDialog(DialogDailyPopup);
                    }
                } else {
                    success = false;
                }
            }
        }
        return success;
    }

	/// <summary>
	/// 四角バナーを適用する
	/// </summary>
	/// <param name="dictionary"></param>
    /// <returns></returns>
    private bool getSquareBanner(IDictionary dictionary){
        // Only the first dictionary entry of square_banner is used: the break at the end of the
        // loop body runs whether or not that entry was handled.
        if (!dictionary.Contains("banner_info") || !(dictionary["banner_info"] is IDictionary)) {
            return false;
        }
        IDictionary bannerInfoDict = dictionary["banner_info"] as IDictionary;
        if (!bannerInfoDict.Contains("square_banner") || !(bannerInfoDict["square_banner"] is IList)) {
            return false;
        }
        IList square_bannerList = bannerInfoDict["square_banner"] as IList;
        bool success = true;
        bool isSetBanner = true;
        IDictionary squareBannerDict = null;

        foreach (object obj in square_bannerList) {
            if (!(obj is IDictionary)) {
                continue;
            }
            squareBannerDict = obj as IDictionary;
            // Passing no parent makes setBanner edit the template in place. The template is also
            // passed as the object to activate once its image loads.
            isSetBanner = setBanner(squareBannerDict, SquareBanner, null,null , SquareBanner.GameObjectElement);
            if (isSetBanner && squareBannerDict.Contains("type")) {
                string type = Convert.ToString(squareBannerDict["type"]);
                // Type "1" labels the start marker, "2" the end marker, "3" the next marker, and
                // "4" both start and end. Any other type writes message into the banner's child
                // named "LabelComment".
                switch (type) {
                    case "1":   //バナーOnly Startのみ
                        if (squareBannerDict.Contains("label_start")) {
                            GameObjectSquareBannerStart.SetActive(true);
                            foreach(Transform obj2 in GameObjectSquareBannerStart.transform){
                                if(obj2.name=="Label"){
                                    obj2.GetComponent<Text>().text = Convert.ToString(squareBannerDict["label_start"]);
                                    break;
                                }
                            }
                        }
                    break;
                    case "2"://バナーOnly  Endのみ
                        if (squareBannerDict.Contains("label_end")) {
                            GameObjectSquareBannerEnd.SetActive(true);
                            foreach(Transform obj2 in GameObjectSquareBannerEnd.transform){
                                if(obj2.name=="Label"){
                                    obj2.GetComponent<Text>().text = Convert.ToString(squareBannerDict["label_end"]);
                                    break;
                                }
                            }
                        }
                    break;
                    case "3":   //バナーOnly　Nextのみ
                        if (squareBannerDict.Contains("label_next")) {
                            GameObjectSquareBannerNext.SetActive(true);
                            foreach(Transform obj2 in GameObjectSquareBannerNext.transform){
                                if(obj2.name=="Label"){
                                    obj2.GetComponent<Text>().text = Convert.ToString(squareBannerDict["label_next"]);
                                    break;
                                }
                            }
                        }
                    break;
                    case "4":   //バナーOnly start と end
                        if (squareBannerDict.Contains("label_start") && squareBannerDict.Contains("label_end")) {
                            GameObjectSquareBannerStart.SetActive(true);
                            foreach(Transform obj2 in GameObjectSquareBannerStart.transform){
                                if(obj2.name=="Label"){
                                    obj2.GetComponent<Text>().text = Convert.ToString(squareBannerDict["label_start"]);
                                    break;
                                }
                            }
                            GameObjectSquareBannerEnd.SetActive(true);
                            foreach(Transform obj2 in GameObjectSquareBannerEnd.transform){
                                if(obj2.name=="Label"){
                                    obj2.GetComponent<Text>().text = Convert.ToString(squareBannerDict["label_end"]);
                                    break;
                                }
                            }
                        }
                    break;
                    default:
                        if (squareBannerDict.Contains("message")) {
                            foreach(Transform obj2 in SquareBanner.GameObjectElement.transform){
                                if(obj2.name=="LabelComment"){
                                    obj2.GetComponent<Text>().text = Convert.ToString(squareBannerDict["message"]);
                                    break;
                                }
                            }
                        }
                    break;
                }
            }
            // Leaves after the first dictionary entry.
            break;
        }
        return success;
	}

	/// <summary>
	/// セッションエラー復帰ポップアップを適用する
	/// </summary>
	/// <param name="dictionary"></param>
    /// <returns></returns>
    private bool getSessionError(IDictionary dictionary) {
        // Acts only when session_error_flg is the boolean true. Only direct children that carry a
        // Text and are named "Title" or "Text" are filled, from CAPS_WELCOMEBACK and
        // TXT_HOME_WELCOMEBACK.
        bool success = true;
        if (dictionary.Contains("session_error_flg")
            && dictionary["session_error_flg"] is bool
            && Convert.ToBoolean(dictionary["session_error_flg"])) {
                foreach (Transform transform in this.SessionErrorPopup.transform) {
                    if (transform.gameObject.GetComponent<Text>() != null) {
                        if (transform.name == "Title") {
                            if (multiLanguageConfigDict.Contains("CAPS_WELCOMEBACK")) {
                                transform.gameObject.GetComponent<Text>().text = Convert.ToString(multiLanguageConfigDict["CAPS_WELCOMEBACK"]);
                            }
                        }
                        if (transform.name == "Text") {
                            if (multiLanguageConfigDict.Contains("TXT_HOME_WELCOMEBACK")) {
                                transform.gameObject.GetComponent<Text>().text = Convert.ToString(multiLanguageConfigDict["TXT_HOME_WELCOMEBACK"]);
                            }
                        }
                    }
                }
                this.SessionErrorPopup.SetActive(true);
            }
        return success;
    }

	/// <summary>
	/// ｲﾍﾞﾝﾄ用背景差し替え
	/// </summary>
	/// <param name="dictionary"></param>
    /// <returns></returns>
    private bool getEventBackground(IDictionary dictionary) {
		bool success = true;
		// Nothing happens unless the sprite renderer is assigned and background_info is a list.
		// The method reports success in every case.
		if (this.EventBackgroundSpriteRenderer != null
            && dictionary.Contains("background_info")
            && dictionary["background_info"] is IList) {
            IList backGroundList = dictionary["background_info"] as IList;
            foreach (object obj in backGroundList) {
                if (!(obj is IDictionary)) {
                    continue;
                }
                IDictionary backGroundDict = obj as IDictionary;
                //差し替え背景の適用
                if (backGroundDict.Contains("thumb") && EventPopup.ImageElement != null) {
                    // The background image follows the same URL scheme as banners:
                    // img/unity/banner/{langCode}/{thumb}.
                    WWWKit.WWWClient www = new WWWKit.WWWClient(this, NetworkManager.GetBaseServer(false) + "img/unity/banner/" + langCode + "/" + Convert.ToString(backGroundDict["thumb"]));
                    www.OnDone = (WWW WWW) => {
                        if (WWW.error == null && WWW.texture != null) {
                            EventBackgroundSpriteRenderer.sprite = Sprite.Create(WWW.texture, new Rect(0, 0, WWW.texture.width, WWW.texture.height), Vector2.zero);
                            // A loaded event background forces the light-side objects on and the
                            // dark-side ones off, whatever force_pt decided earlier.
                            GameObjectActivedWhenLightSide.SetActive(true);
                            GameObjectActivedWhenDarkSide.SetActive(false);
                        }
                    };
                    www.Request();
                    // Only the first entry with a thumb is requested.
                    break;//複数バナーの場合は最初のものだけを表示
                }
            }
		}
		return success;
	}


	/// <summary>
	/// バナーを適用する
	/// </summary>
	/// <param name="bannerDict"></param>
	/// <param name="bannerElement"></param>
	/// <param name="parentTransform"></param>
	/// <param name="dialogElement"></param>
	/// <param name="setActivGameobj"></param>
	/// <returns></returns>
    private bool setBanner(IDictionary bannerDict,Banners.BannerSettings bannerElement,Transform parentTransform,Dialog dialogElement, GameObject setActivGameobj)
    {
        // Shared by the button banners, daily popup and square banner. When parentTransform is
        // given, the template is cloned and the clone receives the link and image. When it is
        // null, the template itself is modified. The return value is always true.
        bool success = true;

        if (bannerDict.Contains("message") && bannerElement.TextElement != null)
        {
            DebugEx.Log("================message===================" + Convert.ToString(bannerDict["message"]));
            bannerElement.TextElement.text = Convert.ToString(bannerDict["message"]);
            // The text color is forced to opaque white each time a message is applied.
            bannerElement.TextElement.color = new Color(1, 1, 1, 1);
        }

        //ボタン設定をまとめておく
        Banners.Banner.setBannerDetail(bannerDict, bannerElement);

        if (parentTransform != null)
        {
            Transform instanceBannerTransform = ((GameObject)Instantiate(bannerElement.GameObjectElement)).transform;
            if (dialogElement != null)
            {
                var actionEvent = bannerElement.ButtonElement.GetComponent<Events.ActionEvent>();
                Button controlButton=null;
                // The cancel listener goes on the clone's own Button if it has one, and otherwise
                // on the template's ButtonElement.
                if(instanceBannerTransform.gameObject.GetComponent<Button>()!=null){
                    controlButton=instanceBannerTransform.gameObject.GetComponent<Button>();
                }else{
                    controlButton=bannerElement.ButtonElement;
                }
                // The ActionEvent comes from the template's button. Without one, clicking the
                // banner does not close the dialog.
                if(actionEvent != null){
                    controlButton.onClick.AddListener(() =>{
                        actionEvent.CancelDialog(dialogElement);
                    });
                }
            }

            // The image is loaded and the clone attached to the parent only when setLink finds a
            // uri and a Button on the clone's root.
            if (setLink(bannerDict, instanceBannerTransform))
            {
                // Picks the last direct child named "Banner" that has an Image. When there is
                // none, index 0 is used. Example: children Frame, Banner, Label give index 1.
                int bannerIndex=0;
                foreach(Transform obj in instanceBannerTransform)
                {
                    if (obj.name == "Banner"&&obj.GetComponent<Image>()!=null)
                    {
                        bannerIndex=obj.GetSiblingIndex();
                    }
                }
                setImage(bannerDict, instanceBannerTransform.GetChild(bannerIndex).GetComponent<Image>(), setActivGameobj);
                instanceBannerTransform.SetParent(parentTransform);
                instanceBannerTransform.localScale = Vector3.one;
            }
        }
        else
        {
            // In-place mode links the template's own root object and loads the image into its
            // ImageElement.
            if (setLink(bannerDict, bannerElement.GameObjectElement.transform))
            {
                setImage(bannerDict, bannerElement.ImageElement, setActivGameobj);
            }
        }
        return success;
    }


	/// <summary>
	/// 画像を適用する
	/// </summary>
	/// <param name="dict"></param>
	/// <param name="ImageGameObj"></param>
	void setImage(System.Collections.IDictionary dict,UnityEngine.UI.Image ImageGameObj,GameObject setActivGameObj)
	{
		// Downloads dict["thumb"] from img/unity/banner/{langCode}/. The thumb key is read without
		// a Contains check, so callers must have it in the dictionary.
		DebugEx.Log("===================="+ dict["thumb"] +"====================");
		WWWKit.WWWClient www = new WWWKit.WWWClient(this, NetworkManager.GetBaseServer(false) + "img/unity/banner/" + langCode + "/" + Convert.ToString(dict["thumb"]));
		www.OnDone = (WWW WWW) => {
			if (WWW.error == null && WWW.texture != null) {
				DebugEx.Log("====================setImage OK! ====================");
				// The downloaded data is copied into a new ARGB32 texture without mipmaps, and the
				// sprite uses the downloaded texture's full size with its pivot at the
				// bottom-left.
				Texture2D texture = new Texture2D(WWW.texture.width,WWW.texture.height,TextureFormat.ARGB32,false);
				WWW.LoadImageIntoTexture(texture);
				ImageGameObj.sprite = Sprite.Create(texture, new Rect(0, 0, WWW.texture.width, WWW.texture.height), Vector2.zero);
				// The optional object is activated only after a successful download, which is how
				// the square banner appears once its picture is ready.
				if(setActivGameObj != null)
				{
                    setActivGameObj.SetActive(true);
				}
			}
		};
		www.Request();
	}


	/// <summary>
	/// リンクを適用する
	/// </summary>
	/// <param name="dict"></param>
	/// <param name="transformObj"></param>
	bool setLink(System.Collections.IDictionary dict, Transform transformObj)
    {
        // Returns false, leaving the button untouched, when the dictionary lacks uri or the object
        // has no Button on its root.
        bool success = true;

        Button button = transformObj.gameObject.GetComponent<Button>();
        if (dict.Contains("uri") && button != null) {
            // Persistent (inspector) listeners named LoadURL are disabled rather than removed, and
            // the other persistent listeners keep firing.
            int listenerCount = button.onClick.GetPersistentEventCount();
            for (int i = 0; i < listenerCount; i++) {
                if (button.onClick.GetPersistentMethodName(i) == "LoadURL") {
                        button.onClick.SetPersistentListenerState(i, UnityEngine.Events.UnityEventCallState.Off);
                }
            }
            // The uri is read from the captured dictionary when clicked and resolved through
            // NetworkManager.GetUri.
            button.onClick.AddListener(() => {
                BaseSystem.LoadUrl(NetworkManager.GetUri(Convert.ToString(dict["uri"])));
            });
        } else {
            success = false;
        }
        return success;
	}

	/// <summary>
	/// チュートリアルバルーンを適用する
	/// </summary>
	/// <returns></returns>
	/// <param name="dictionary"></param>
    private bool getTutorialBalloon(IDictionary dictionary)
    {
        // Maps tutorial_flag to a balloon text, an arrow position and an overlay. "battle",
        // "enhance" and "gacha" are special, and any other value uses the first home tutorial text
        // with the quest arrow.
        bool success = true;
        if (dictionary.Contains("tutorial_flag"))
        {
            string tutorialFlagString = Convert.ToString(dictionary["tutorial_flag"]);
            GameObject overlayGameObject = null;
            switch (tutorialFlagString)
            {
                case "battle":
                    if (multiLanguageConfigDict.Contains("tutorial_txt_home_02"))
                    {
                        TutorialCommentTextElement.text = Convert.ToString(multiLanguageConfigDict["tutorial_txt_home_02"]);
                    }
                    //アロー位置の適用
                    setMenuArrow("battle", TutorialArrowGameObjectElement);
                    overlayGameObject = OverlayAllGameObject;
                    break;
                case "enhance":
                    if (multiLanguageConfigDict.Contains("tutorial_txt_home_04"))
                    {
                        TutorialCommentTextElement.text = Convert.ToString(multiLanguageConfigDict["tutorial_txt_home_04"]);
                    }
                    //アロー位置の適用
                    setMenuArrow("cards", TutorialArrowGameObjectElement);
                    overlayGameObject = OverlayAllGameObject;
                    break;
                case "gacha":
                    if (multiLanguageConfigDict.Contains("tutorial_txt_home_03"))
                    {
                        TutorialCommentTextElement.text = Convert.ToString(multiLanguageConfigDict["tutorial_txt_home_03"]);
                    }
                    //アロー位置の適用
                    setMenuArrow("center",TutorialArrowGameObjectElement);
                    // For the gacha step the balloon is moved 72 units up from its current local
                    // position.
                    Vector3 pos = TutorialGameObjectElement.transform.localPosition;
                    pos.y += 72.0f;
                    TutorialGameObjectElement.transform.localPosition = pos;
                    overlayGameObject = OverlayExceptGachaGameObject;
                    break;
                default:
                    if (multiLanguageConfigDict.Contains("tutorial_txt_home_01"))
                    {
                        TutorialCommentTextElement.text = Convert.ToString(multiLanguageConfigDict["tutorial_txt_home_01"]);
                    }
                    DebugEx.Log(TutorialCommentTextElement.text);
                    //アロー位置の適用
                    setMenuArrow("quest", TutorialArrowGameObjectElement);
                    overlayGameObject = OverlayAllGameObject;
                    break;
            }

            //表示
            TutorialGameObjectElement.SetActive(true);
            // The balloon and the chosen overlay are activated together. Without a tutorial_flag
            // neither is shown, yet the method still returns true.
            overlayGameObject.SetActive(true);
        }
        return success;
	}

	/// <summary>
	/// Goalsボタンリンクを適用する
	/// </summary>
	/// <param name="dictionary"></param>
    /// <returns></returns>
    private bool getGoalsButton(IDictionary dictionary) {
		// Reports success even when goals_link or the button is missing.
		bool success = true;
		if (dictionary.Contains("goals_link") && GoalsButton != null) {
            int listenerCount = GoalsButton.onClick.GetPersistentEventCount();
            for (int i = 0; i < listenerCount; i++) {
                if (GoalsButton.onClick.GetPersistentMethodName(i) == "LoadURL") {
                        GoalsButton.onClick.SetPersistentListenerState(i, UnityEngine.Events.UnityEventCallState.Off);
                }
            }
            GoalsButton.onClick.AddListener(() => {
                // Unlike the other links, goals_link is passed to LoadUrl as sent, without going
                // through NetworkManager.GetUri.
                BaseSystem.LoadUrl(Convert.ToString(dictionary["goals_link"]));
            });
        }
		return success;
	}

	/// <summary>
	/// ゴールズバルーンを適用する
	/// </summary>
	/// <returns></returns>
	/// <param name="dictionary"></param>
    private bool getGoalsBalloon(IDictionary dictionary)
    {
        // goals_flg must be present, otherwise the method returns false. When it is false, or the
        // mission.task objects are missing, nothing is shown and success is still reported.
        if (!dictionary.Contains("goals_flg")) {
            return false;
        }
        bool isExistGoals = Convert.ToBoolean(dictionary["goals_flg"]);
        DebugEx.Log(isExistGoals);
        bool success = true;
        if (isExistGoals && dictionary.Contains("mission") && dictionary["mission"] is IDictionary) {
            IDictionary missionDict = dictionary["mission"] as IDictionary;
            if (missionDict.Contains("task") && missionDict["task"] is IDictionary) {
                IDictionary taskDict = missionDict["task"] as IDictionary;
                // Example: title "Win 3", reward_text "100" and CAMEL_REWARD "Reward" produce "Win
                // 3\nReward:100". With no title, the text starts at the reward label.
                string comment = string.Empty;
                if (taskDict.Contains("title")) {
                    comment += Convert.ToString(taskDict["title"]);
                }
                if (taskDict.Contains("reward_text")) {
                    if (comment != string.Empty) {
                        comment += "\n";
                    }
                    if (multiLanguageConfigDict.Contains("CAMEL_REWARD")) {
                        comment += Convert.ToString(multiLanguageConfigDict["CAMEL_REWARD"]) + ":";
                    }
                    comment += Convert.ToString(taskDict["reward_text"]);
                }
                // When neither title nor reward_text is present, the balloon stays hidden.
                if (comment != string.Empty) {
                    GoalsCommentTextElement.text = comment;
                    if (taskDict.Contains("crystal_in_reward") && Convert.ToBoolean(taskDict["crystal_in_reward"])) {
                        // crystal_in_reward tints the goals image with the first color, and every
                        // other case uses the second.
                        GoalsImageElement.color = new Color(1.0f, 0.598f, 0.0f);
                    } else {
                        GoalsImageElement.color = new Color(0.0f, 0.628f, 1.0f);
                    }
                    if (taskDict.Contains("goal_id") && GoalsArrowGameObjectElement != null) {
                        string goalId = Convert.ToString(taskDict["goal_id"]);
                        //アロー位置の適用
                        switch (goalId) {
                            // Goal ids "ft01" to "ft04" point the arrow at allies, quest, battle
                            // and cards. "ft00", any other id or a missing goal_id hides it.
                            case "ft01":
                                setMenuArrow("allies", GoalsArrowGameObjectElement);
                                break;
                            case "ft02":
                                setMenuArrow("quest", GoalsArrowGameObjectElement);
                                break;
                            case "ft03":
                                setMenuArrow("battle", GoalsArrowGameObjectElement);
                                break;
                            case "ft04":
                                setMenuArrow("cards", GoalsArrowGameObjectElement);
                                break;
                            case "ft00":
                            default: 
                                setMenuArrow("none", GoalsArrowGameObjectElement);
                                break;
                        }
                    } else {
                        setMenuArrow("none", GoalsArrowGameObjectElement);
                    }
                    //表示
                    GoalsGameObjectElement.SetActive(true);
                }
            }
        }
        return success;
	}

	/// <summary>
	/// メニューバナーを適用する
	/// </summary>
	/// <param name="dictionary"></param>
    /// <returns></returns>
	private bool getMenuBanner(IDictionary dictionary) {
		// Only the first dictionary entry of menu_banner is considered. If it lacks thumb or uri
		// nothing is requested, and the loop still stops.
		bool success = true;

        if (dictionary.Contains("banner_info") && dictionary["banner_info"] is IDictionary) {
            IDictionary bannerInfoDict = dictionary["banner_info"] as IDictionary;
            if (bannerInfoDict.Contains("menu_banner") && bannerInfoDict["menu_banner"] is IList) {
                IList menuBannerList = bannerInfoDict["menu_banner"] as IList;
                IDictionary menuBannerDict = null;

                foreach (object obj in menuBannerList) {
                    if (!(obj is IDictionary)) {
                        continue;
                    }
                    menuBannerDict = obj as IDictionary;
                    if (menuBannerDict.Contains("thumb") && menuBannerDict.Contains("uri")) {
                        WWWKit.WWWClient www = new WWWKit.WWWClient(this, NetworkManager.GetBaseServer(false) + "img/unity/banner/" + langCode + "/" + Convert.ToString(menuBannerDict["thumb"]));
                        www.OnDone = (WWW WWW) => {
                            if (WWW.error == null && WWW.texture != null) {
                                DebugEx.Log("=========================Menu Banner OK! ==========================");
                                Sprite sprite = Sprite.Create(WWW.texture, new Rect(0, 0, WWW.texture.width, WWW.texture.height), Vector2.zero);
                                // BaseSystem receives the sprite and a callback that opens the
                                // banner's uri. That callback is where the menu banner's click is
                                // handled.
                                BaseSystem.SetGlobalMenuBanner(sprite, () => {
                                    BaseSystem.LoadUrl(NetworkManager.GetUri(Convert.ToString(menuBannerDict["uri"])));
                                });
                            }
                        };
                        www.Request();
                    }
                    break; // 複数バナーの場合は最初のものだけ表示
                }
            }
        }
		return success;
	}

    /// <summary>
    /// 右下アラート付けを適用する
    /// </summary>
    /// <param name="dictionary"></param>
    /// <returns></returns>
    private bool getFooterBadgeAlertInformation(IDictionary dictionary) {
        // Sets badge and alert markers on footer and submenu buttons from badge_alert_info. The
        // is-checks use the concrete Dictionary<string, object>, which is what MiniJSON produces
        // for objects.
        bool success = true;

        if (!dictionary.Contains("badge_alert_info") || !(dictionary["badge_alert_info"] is System.Collections.Generic.Dictionary<string, object>)) {
            return false;
        }
		DebugEx.Log("OK!!!");
        foreach (var miniMenu in dictionary["badge_alert_info"] as System.Collections.Generic.Dictionary<string, object>) {
            if (!((miniMenu).Value is System.Collections.Generic.Dictionary<string, object>)) {
                continue;
            }
            string miniMenuKey = miniMenu.Key;
            foreach (var submenu in (miniMenu).Value as System.Collections.Generic.Dictionary<string, object>) {
                bool containBadge = false;
                bool containAlert = false;
                string badgeString = string.Empty;
                bool alertBool = false;
                System.Nullable<BaseSystem.NotificationAllowedButtonType> buttonType = null;
                // Flat form: the submenu key itself is "badge" or "alert", and the marker goes on
                // the footer button of the outer key. Example: {"quest":{"badge":"3"}} shows "3"
                // on the quest footer button.
                if (!((submenu).Value is IDictionary)) {
                    //アイコン表示のみ
                    switch (miniMenuKey) {
                    case "allies":
                        buttonType = BaseSystem.NotificationAllowedButtonType.FooterAlly;
                        break;
                    case "quest":
                        buttonType = BaseSystem.NotificationAllowedButtonType.FooterQuest;
                        break;
                    case "battle":
                        buttonType = BaseSystem.NotificationAllowedButtonType.FooterBattle;
                        break;
                    case "cards":
                        buttonType = BaseSystem.NotificationAllowedButtonType.FooterCard;
                        break;
                    }

                    //アイコンの中身はbadgeかalertの2択
                    containBadge = (submenu).Key == "badge";
                    badgeString = containBadge ? Convert.ToString((submenu).Value) : string.Empty;
                    containAlert = (submenu).Key == "alert";
                    alertBool = containAlert ? Convert.ToBoolean((submenu).Value) : false;
                } else {
                    //階層型
                    DebugEx.Log(miniMenuKey);
                     DebugEx.Log(submenu.Key);
                    string subMenuKey = submenu.Key;
                    IDictionary subMenuValueIDictionary = (submenu).Value as IDictionary;

                    //それぞれのボタンによって何を行うかを分ける
                    if (miniMenuKey == "allies") {
                        switch (subMenuKey) {
                        case "legion":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuAllyButtonLegion;
                            break;
                        case "legion_chat":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuAllyButtonLegionChat;
                            break;
                        case "trade":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuAllyButtonTrade;
                            break;
                        case "list":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuAllyButtonAllyList;
                            break;
                        case "request":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuAllyButtonAllyAddition;
                            break;
                        case "message":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuAllyButtonComlink;
                            break;
                        case "update":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuAllyButtonAllyUpdates;
                            break;
                        }
                    } else if (miniMenuKey == "quest") {
                        switch (subMenuKey) {
                        case "quest":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuQuestButtonQuestNormal;
                            break;
                        case "current_quest":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuQuestButtonQuestNormalCurrent;
                            break;
                        case "map":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuQuestButtonQuestMap;
                            break;
                        case "current_map":
                            // Inside this switch, continue moves on to the next submenu, so
                            // "current_map" is skipped entirely.
                            continue;
                        }

                    } else if (miniMenuKey == "battle") {
                        switch (subMenuKey) {
                        case "battle":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuBattleButtonBattle;
                            break;
                        case "ranking":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuBattleButtonBattleRanking;
                            break;
                        case "history":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuBattleButtonBattleHistory;
                            break;
                        case "league":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuBattleButtonLeagueBattle;
                            break;
                        case "training":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuBattleButtonTrainingRoom;
                            break;
                        }
                    } else if (miniMenuKey == "cards") {
                        switch (subMenuKey) {
                        case "arrange":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuCardButtonFormation;
                            break;
                        case "draw":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuCardButtonCardPack;
                            break;
                        case "enhance":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuCardButtonEnhance;
                            break;
                        case "evolve":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuCardButtonEvolve;
                            break;
                        case "skill":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuCardButtonUpgrade;
                            break;
                        case "card_binder":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuCardButtonCardBinder;
                            break;
                        case "hangar":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuCardButtonHangar;
                            break;
                        case "card_archives":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuCardButtonCardArchives;
                            break;
                        case "sell":
                            buttonType = BaseSystem.NotificationAllowedButtonType.MenuCardButtonCardSelling;
                            break;
                        }
                    }
                    DebugEx.Log(subMenuValueIDictionary == null);
                    DebugEx.Log(subMenuValueIDictionary.Contains("badge"));
                    DebugEx.Log(subMenuValueIDictionary.Contains("alert"));
                    containBadge = subMenuValueIDictionary.Contains("badge");
                    badgeString = containBadge ? Convert.ToString(subMenuValueIDictionary["badge"]) : string.Empty;
                    containAlert = subMenuValueIDictionary.Contains("alert");
                    alertBool = containAlert ? Convert.ToBoolean(subMenuValueIDictionary["alert"]) : false;
                }
                // Keys with no mapping leave buttonType null and produce no marker.
                if (buttonType == null) {
                    continue;
                }
                if (containBadge) {   //バッジ
                    // The badge is switched on only for a non-empty string, so an empty badge
                    // value hides it.
                    BaseSystem.SetHoverElementActived((BaseSystem.NotificationAllowedButtonType)buttonType, badgeString != string.Empty, BaseSystem.HoverElementType.Badge, badgeString);
                }
                if (containAlert) {  //アラート
                    // The alert is turned on or off by its boolean value.
                    BaseSystem.SetHoverElementActived((BaseSystem.NotificationAllowedButtonType)buttonType, alertBool, BaseSystem.HoverElementType.Alert, string.Empty);
                }
            }
        }


        return success;
    }





	/// <summary>
	/// 右下南京錠付けを適用する
	/// </summary>
	/// <param name="dictionary"></param>
    /// <returns></returns>
	private bool getFooterLockInformation(IDictionary dictionary)
    {
        // Lock markers from game_open_info. Each submenu value is an "open" flag. The "main" key
        // of allies, quest, battle and cards maps to the footer buttons, and "global", "card_pack"
        // and "crystal" map to header buttons.
        bool success = true;
        if (!dictionary.Contains("game_open_info") || !(dictionary["game_open_info"] is System.Collections.Generic.Dictionary<string, object>)) {
            return false;
        }
        foreach (var miniMenu in dictionary["game_open_info"] as System.Collections.Generic.Dictionary<string, object>) {
            if (!((miniMenu).Value is System.Collections.Generic.Dictionary<string, object>)) {
                continue;
            }
            string miniMenuKey = miniMenu.Key;
            foreach (var submenu in (miniMenu).Value as System.Collections.Generic.Dictionary<string, object>) {
                System.Nullable<BaseSystem.NotificationAllowedButtonType> buttonType = null;
                string submenuKey = submenu.Key;
                // A lock is shown unless the value is the boolean true. Example: false or a
                // non-boolean shows the lock, true hides it.
                bool isShowLock = true;
                if (submenu.Value is bool) {
                    isShowLock = !Convert.ToBoolean(submenu.Value);
                }
                if (miniMenuKey== "allies") {
                    switch (submenuKey) {
                    case "main":
                        buttonType = BaseSystem.NotificationAllowedButtonType.FooterAlly;
                        break;
                    case "legion":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuAllyButtonLegion;
                        break;
                    case "legion_chat":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuAllyButtonLegionChat;
                        break;
                    case "trade":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuAllyButtonTrade;
                        break;
                    case "list":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuAllyButtonAllyList;
                        break;
                    case "request":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuAllyButtonAllyAddition;
                        break;
                    case "message":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuAllyButtonComlink;
                        break;
                    case "update":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuAllyButtonAllyUpdates;
                        break;
                    }
                } else if (miniMenuKey == "quest") {
                    switch (submenuKey) {
                    case "main":
                        buttonType = BaseSystem.NotificationAllowedButtonType.FooterQuest;
                        break;
                    case "quest":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuQuestButtonQuestNormal;
                        break;
                    case "current_quest":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuQuestButtonQuestNormalCurrent;
                        break;
                    case "map":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuQuestButtonQuestMap;
                        break;
                    case "current_map":
                        continue;
                    }
                } else if (miniMenuKey == "battle") {
                    switch (submenuKey) {
                    case "main":
                        buttonType = BaseSystem.NotificationAllowedButtonType.FooterBattle;
                        break;
                    case "battle":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuBattleButtonBattle;
                        break;
                    case "ranking":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuBattleButtonBattleRanking;
                        break;
                    case "history":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuBattleButtonBattleHistory;
                        break;
                    case "league":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuBattleButtonLeagueBattle;
                        break;
                    case "training":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuBattleButtonTrainingRoom;
                        break;
                    }
                } else if (miniMenuKey == "cards") {
                    switch (submenuKey) {
                    case "main":
                        buttonType = BaseSystem.NotificationAllowedButtonType.FooterCard;
                        break;
                    case "draw":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuCardButtonCardPack;
                        break;
                    case "arrange":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuCardButtonFormation;
                        break;
                    case "enhance":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuCardButtonEnhance;
                        break;
                    case "evolve":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuCardButtonEvolve;
                        break;
                    case "skill":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuCardButtonUpgrade;
                        break;
                    case "card_binder":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuCardButtonCardBinder;
                        break;
                    case "hangar":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuCardButtonHangar;
                        break;
                    case "card_archives":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuCardButtonCardArchives;
                        break;
                    case "sell":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuCardButtonCardSelling;
                        break;
                    }
                } else if (miniMenuKey == "global") {
                    switch (submenuKey) {
                    case "main":
                        buttonType = BaseSystem.NotificationAllowedButtonType.HeaderGlobalMenu;
                        break;
                    case "enhance":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuGlobalButtonEnhance;
                        break;
                    case "evolve":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuGlobalButtonEvolve;
                        break;
                    case "skill":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuGlobalButtonUpgrade;
                        break;
                    case "arrange":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuGlobalButtonFormation;
                        break;
                    case "deck_comp":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuGlobalButtonPlayerDeck;
                        break;
                    case "hangar":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuGlobalButtonHangar;
                        break;
                    case "item":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuGlobalButtonItem;
                        break;
                    case "inbox":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuGlobalButtonInbox;
                        break;
                    case "trade":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuGlobalButtonTrade;
                        break;
                    case "legion":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuGlobalButtonLegion;
                        break;
                    case "ranking":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuGlobalButtonBattleRanking;
                        break;
                    case "goals":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuGlobalButtonGoals;
                        break;
                    case "blueprint":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuGlobalButtonBlueprint;
                        break;
                    case "wish_list":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuGlobalButtonWishList;
                        break;
                    case "status":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuGlobalButtonStatus;
                        break;
                    case "settings":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuGlobalButtonSettings;
                        break;
                    case "help":
                        buttonType = BaseSystem.NotificationAllowedButtonType.MenuGlobalButtonHelp;
                        break;
                    }
                } else if (miniMenuKey == "card_pack"&&submenuKey== "main") {
                    buttonType = BaseSystem.NotificationAllowedButtonType.HeaderCardPack;
                } else if (miniMenuKey == "crystal"&&submenuKey=="main") {
                    buttonType = BaseSystem.NotificationAllowedButtonType.HeaderShop;
                }
                if (buttonType != null) {
                    // Called for every mapped key, so locks are both set and cleared here.
                    BaseSystem.SetHoverElementActived((BaseSystem.NotificationAllowedButtonType)buttonType, isShowLock, BaseSystem.HoverElementType.Lock, string.Empty);
                }
            }
        }
        return success;
	}



	/// <summary>
	/// 共通メニュー画面へ遷移するボタンのリンク登録
	/// </summary>
	/// <param name="dictionary"></param>
    /// <returns></returns>
    private bool getOtherGamesUrl(IDictionary dictionary) {
        // The URL is passed through as sent. A missing key only reports failure.
        if (dictionary.Contains("other_games_url")) {
            BaseSystem.SetOtherGameButton(Convert.ToString(dictionary["other_games_url"]));
            return true;
        }
        return false;
    }

	/// <summary>
	/// Bgmを適用する
	/// </summary>
	/// <param name="dictionary"></param>
    /// <returns></returns>
    private bool getBgm(IDictionary dictionary) {
        // The track name is handed to DNSound as sent. Without swc_bgm no track is started and
        // failure is reported.
        bool success = true;
        if (dictionary.Contains("swc_bgm")) {
            global::DNSound.PlayWithName(Convert.ToString(dictionary["swc_bgm"]));
        } else {
            success = false;
        }
        return success;
    }
	#region AlertDialog
    /// <summary>
    /// Shows a server-defined alert dialog when notice_dialog_info is an object. Missing title or
    /// detail become empty strings, and missing buttons keep default-constructed ButtonSettings.
    /// </summary>
    private bool getNoticeDialog(IDictionary dictionary) {
        bool success = true;
        if (dictionary.Contains("notice_dialog_info") && dictionary["notice_dialog_info"] is IDictionary) {
            IDictionary noticeDialogInfoDict = dictionary["notice_dialog_info"] as IDictionary;
            AlertDialog dialog = AlertDialog.Create();
            string title = string.Empty;
            string detail = string.Empty;
            AlertDialog.ButtonSettings negativeButton = new AlertDialog.ButtonSettings();
            AlertDialog.ButtonSettings positiveButton = new AlertDialog.ButtonSettings();
            AlertDialog.ButtonSettings neutralButton = new AlertDialog.ButtonSettings();
            bool cancelable = false;
            // Dismiss is the cancel mode. Cancelable stays false unless the server sets the cancel
            // flag to true.
            dialog.CancelMode = Dialog.CancelModeType.Dismiss;
            if (noticeDialogInfoDict.Contains("title")) {
                title = Convert.ToString(noticeDialogInfoDict["title"]);
            }
            if (noticeDialogInfoDict.Contains("detail")) {
                detail = Convert.ToString(noticeDialogInfoDict["detail"]);
            }
            if (noticeDialogInfoDict.Contains("negative") && noticeDialogInfoDict["negative"] is IDictionary) {
                negativeButton = getAlertDialogButtonInfo(noticeDialogInfoDict["negative"] as IDictionary);
            }
            if (noticeDialogInfoDict.Contains("positive") && noticeDialogInfoDict["positive"] is IDictionary) {
                positiveButton = getAlertDialogButtonInfo(noticeDialogInfoDict["positive"] as IDictionary);
            }
            if (noticeDialogInfoDict.Contains("neutral") && noticeDialogInfoDict["neutral"] is IDictionary) {
                neutralButton = getAlertDialogButtonInfo(noticeDialogInfoDict["neutral"] as IDictionary);
            }
            if (noticeDialogInfoDict.Contains("calcelable")) {
                cancelable = Convert.ToBoolean(noticeDialogInfoDict["calcelable"]);
            }
            dialog.Title = title;
            dialog.Detail = detail;
            dialog.NegativeButtonSettings = negativeButton;
            dialog.PositiveButtonSettings = positiveButton;
            dialog.NeutralButtonSettings = neutralButton;
            dialog.Cancelable = cancelable;
            dialog.Show();

        }
        return success;
    }


    /// <summary>
    /// Replaces all scheduled local pushes with the ones in local_notification. Text without any
    /// double quote is first rewritten into JSON. Example: [{message:Hi,sec:[60,120]}] becomes
    /// [{"message":"Hi","sec":["60","120"]}].
    /// </summary>
    private bool getLocalNotification(IDictionary dictionary) {
        bool success = true;
        if (dictionary.Contains("local_notification")) {
            string str = Convert.ToString(dictionary["local_notification"]);
            if (!str.Contains("\"")) {
                str = str.Replace("{", "{\"");
                str = str.Replace(":", "\":\"");
                str = str.Replace(",", "\",\"");
                str = str.Replace("[", "[\"");
                str = str.Replace("]", "\"]");
                str = str.Replace("[\"{", "[{");
                str = str.Replace("}\"]", "}]");
                str = str.Replace("\"[", "[");
                str = str.Replace("\"{\"", "{\"");
                str = str.Replace("}\"", "}");
            }
            IList list = MiniJSON.Json.Deserialize(str) as IList;
            // Nothing is cleared when the text does not parse to a list, so earlier notifications
            // stay scheduled.
            if (list == null) {
                return success;
            }
            // Existing local pushes are removed only after a list was parsed, just before the new
            // ones are registered.
            GcmPlugin.Instance.LocalPushRemoveAll();
            // Ids run across all messages. Example: two messages with 2 and 3 delays register ids
            // 0 to 4, each with its delay in seconds.
            int id = 0;
            foreach (object obj in list) {
                IDictionary ndictionary = obj as IDictionary;
                if (ndictionary == null) {
                    continue;
                }
                if (!ndictionary.Contains("message") || !(ndictionary["message"] is string)) {
                    continue;
                }
                if (!ndictionary.Contains("sec") || !(ndictionary["sec"] is IList)) {
                    continue;
                }
                string message = ndictionary["message"] as string;
                IList sec = ndictionary["sec"] as IList;
                foreach (object obj2 in sec) {
                    int secInt = Convert.ToInt32(obj2);
                    GcmPlugin.Instance.LocalPushRegist(id, secInt, message);
                    DebugEx.Log("LocalpushRegistAll LocalPushRegist " + id + ", " + secInt + ", " + message);
                    id++;
                }
            }
        }
        return success;
    }
    #endregion

    /// <summary>
    /// メニューミニパネルのアローの位置を設定する
    /// </summary>
    /// <param name="position"></param>
    /// <param name="arrowGameObj"></param>
    static void setMenuArrow(string position, GameObject arrowGameObj) {
        // Offsets the arrow from its current local x in steps of 77: allies −115.5, quest −38.5,
        // battle +38.5, cards +115.5. "center" keeps x and shows the arrow, and any other value
        // hides it. The offsets add to the existing position.
        bool displayArrow = false;
        float displayMenuListWidth = 77.0f;
        Vector3 arrowPos = arrowGameObj.transform.localPosition;
        switch (position) {
		case "allies":
            //チュートリアルの揃う
			arrowPos.x -= displayMenuListWidth / 2.0f + displayMenuListWidth;
			displayArrow = true;
			break;
		case "quest":
			//チュートリアルの挑む
			arrowPos.x -= displayMenuListWidth / 2.0f;
			displayArrow = true;
			break;
		case "battle":
			//チュートリアルの戦う
			arrowPos.x += displayMenuListWidth / 2.0f;
			displayArrow = true;
			break;
		case "cards":
			//チュートリアルの集める
			arrowPos.x += displayMenuListWidth / 2.0f + displayMenuListWidth;
			displayArrow = true;
			break;
        case "center":
                displayArrow = true;
                break;
		case "none":
		default:
			//どれでもない場合
			break;
		}
        arrowGameObj.transform.localPosition = arrowPos;
        arrowGameObj.SetActive(displayArrow);
	}

	/// <summary>
	/// Returns a disabled button unless both enabled is true and a label is given. uri takes
	/// precedence over otherApplication for the click action, and the sound name from se is
	/// optional.
	/// </summary>
	private AlertDialog.ButtonSettings getAlertDialogButtonInfo(IDictionary dict) {
		AlertDialog.ButtonSettings setting = new AlertDialog.ButtonSettings();
		setting.Enabled = false;
		if (dict.Contains("enabled") && Convert.ToBoolean(dict["enabled"]) && dict.Contains("label")) {
			setting.Label = Convert.ToString(dict["label"]);
			setting.Enabled = true;
            if (dict.Contains("uri")) {
                setting.OnClick = () => {
                    BaseSystem.LoadUrl(NetworkManager.GetUri(Convert.ToString(dict["uri"])));
                };
            } else if (dict.Contains("otherApplication")) {
                setting.OnClick = () => {
                    UnityEngine.Application.OpenURL(Convert.ToString(dict["otherApplication"]));
                };
            }
            if (dict.Contains("se")) {
                setting.SE = Convert.ToString(dict["se"]);
            }
		}
		return setting;
	}

    /// <summary>
    /// Removes the inbox and goals badge registrations and resets every AssetBundleManager request,
    /// including a leader-card download still in progress.
    /// </summary>
    void OnDestroy() {
        Badge.Unregister(this.badgedGameObjects.GameObjectInbox);
        Badge.Unregister(this.badgedGameObjects.GameObjectGoals);
        AssetBundleManager.ResetAllRequest();
    }

	#endregion
}
