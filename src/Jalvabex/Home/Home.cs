/*
 * Drives the home screen. Start requests one combined home payload from the server and parses it
 * with MiniJSON. On failure it shows a retry dialog; on success it passes the root dictionary to
 * deserialize. deserialize sends the payload to per-section handlers for player stats, leader
 * card, background, BGM, guild chat state, Goals links, the notice dialog and local notifications,
 * then branches on is_tutorial between a tutorial overlay and the normal news, announcement,
 * banner, popup and footer content. Several sections clone a scene template per data entry and
 * then destroy the template, while images arrive later through asset bundle coroutines or request
 * callbacks.
 */
using MiniJSON;
using Jalvabex.Apps;
using Jalvabex.AssetBundles;
using Jalvabex.Chats;
using Jalvabex.Consts;
using Jalvabex.Controllers;
using Jalvabex.Controllers.ButtonSetting;
using Jalvabex.Controllers.Slidable;
using Jalvabex.Core;
using Jalvabex.Localizations;
using Jalvabex.Network;
using Jalvabex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Jalvabex.Home
{
    /// <summary>
    /// スクリーンホーム
    /// </summary>
    public class Home : MonoBehaviour
    {
        /// <summary>プレイヤーカードUI。</summary>
        [Header("■コンテンツに関する設定項目")]
        [Tooltip("カードGameObject")]
        [SerializeField]
        private Image playerCardImageElement = null;
        /// <summary>プレイヤーのフォースIDを適応するテキスト要素。</summary>
        [Tooltip("フォース名を適用するText")]
        [SerializeField] private Text TextForceName = null;
        /// <summary>プレイヤーのコールサインを適応するテキスト要素。</summary>
        [SerializeField]
        [Tooltip("コールサインを適用するText")]
        private Text TextPlayerCallsign = null;
        /// <summary>プレイヤーのレベルを適応するテキスト要素。</summary>
        [Tooltip("レベルを適用するText")]
        [SerializeField] private Text TextLevel = null;
        /// <summary>プレイヤーの経験値EXPを適応するテキスト要素。</summary>
        [SerializeField]
        [Tooltip("経験値EXPを適用するText")]
        private Text TextExperience = null;
        /// <summary>プレイヤーの経験値ゲージの中身要素。</summary>
        [SerializeField]
        [Tooltip("EXPゲージの中身のRectTransform")]
        private RectTransform RectTransformExperienceGaugeFilled = null;
        /// <summary>プレイヤーのEPを適応するテキスト要素。</summary>
        [SerializeField]
        [Tooltip("EPを適用するText")]
        private Text TextEP = null;
        /// <summary>プレイヤーのEP(ゲージ)を適応する要素。</summary>
        [SerializeField]
        [Tooltip("EPゲージの中身のRectTransform")]
        private RectTransform RectTransformEPGaugeFilled = null;
        /// <summary>プレイヤーのBPを適応するテキスト要素。</summary>
        [Tooltip("BPを適用するText")]
        [SerializeField] private Text TextBP = null;
        /// <summary>プレイヤーのBP(ゲージ)を適応する要素。</summary>
        [SerializeField]
        [Tooltip("BPゲージの中身のRectTransform")]
        private RectTransform RectTransformBPGaugeFilled = null;
        /// <summary>プレイヤーのAPを適応するテキスト要素。</summary>
        [Tooltip("APを適用するText")]
        [SerializeField]
        private Text TextAP = null;
        /// <summary>プレイヤーのクレジットを適応するテキスト要素。</summary>
        [SerializeField]
        [FormerlySerializedAs("TextCredit")]
        [Tooltip("クレジットを適用するText")]
        private Text credit = null;
        /// <summary>プレイヤーの所持クリスタル数を適応するテキスト要素。</summary>
        [FormerlySerializedAs("TextCrystal")]
        [SerializeField]
        [Tooltip("クリスタル所持数を適用するText")]
        private Text crystal = null;
        /// <summary>バトルストレングスを適応するテキスト要素。</summary>
        [FormerlySerializedAs("TextDeckScore")]
        [SerializeField]
        [Tooltip("バトルストレングスを適用するText")]
        private Text textDeckScore = null;
        /// <summary>クエストUIを開くボタン要素。</summary>
        [Space(16)]
        [SerializeField]
        private Button buttonQuest = null;
        /// <summary>バトルUIを開くボタン要素。</summary>
        [SerializeField]
        private Button buttonBattle = null;
        /// <summary>GOALS件数バッジ要素。</summary>
        [Space(16)]
        [SerializeField]
        private Text badgeGoals = null;
        /// <summary>インボックス件数バッジ要素。</summary>
        [SerializeField]
        private Text badgeInbox = null;
        /// <summary>告知要素。</summary>
        [Tooltip("告知を適用するText")]
        [SerializeField]
        private ElementBase admin = null;
        /// <summary>告知バッジ要素。</summary>
        [SerializeField]
        [Tooltip("告知バッジ")]
        private Text adminBadge = null;
        /// <summary>ニュース要素。</summary>
        [SerializeField]
        private ElementBase playerUpdate = null;
        /// <summary>ニュースバッジ要素。</summary>
        [SerializeField]
        [Tooltip("ニュースバッジText")]
        private Text uplayerUpdateBadge = null;
        /// <summary>ニュース表示最大数</summary>
        [SerializeField]
        private int newsMax = 4;
        /// <summary>所属リーグアイコン要素。</summary>
        [Space(16)]
        [SerializeField]
        [Tooltip("リーグバッジImage")]
        private Image insignia = null;

        //リーダーカード詳細情報
        /// <summary>リーダーカード画像要素。</summary>
        [SerializeField]
        [Header("■リーダーカード詳細")]
        [Tooltip("リーダーカードLL画像")]
        private Image LeaderCardDetailImageElement = null;
        /// <summary>リーダーカード攻撃力要素。</summary>
        [SerializeField]
        [Tooltip("リーダーカードATK")]
        private Text LeaderCardDetailAtkText = null;
        /// <summary>リーダーカード防御力要素。</summary>
        [SerializeField]
        [Tooltip("リーダーカードDEF")]
        private Text LeaderCardDetailDefText = null;

        /// <summary>Goalsボタン要素。</summary>
        [Tooltip("Goalsボタン")]
        [Header("■Goalsボタン")]
        [SerializeField]
        private Button GoalsButton = null;

        // カルーセルバナー
        /// <summary>カルーセルバナー親要素。</summary>
        [SerializeField]
        [Header("■カルーセルバナーに関する設定項目")]
        private GameObject carousel = null;

        // 四角バナー（複数あり）
        /// <summary>四角バナー要素の配列。</summary>
        [SerializeField]
        [Header("■四角バナーに関する設定項目")]
        private SquareBanner[] squareBanners = new SquareBanner[0];

        // ボタンバナー
        /// <summary>ボタンバナー要素。</summary>
        [Tooltip("ボタンバナーダイアログ")]
        [SerializeField]
        [Header("■ボタンバナーに関する設定項目")]
        private Dialog DialogButtonBanner = null;

        /// <summary>
        /// Template set for button banners; deserializeButtonBanner clones GameObjectElement once
        /// per banner entry under that element's parent and then destroys the template itself.
        /// </summary>
        [SerializeField]
        private BannerSettings ButtonBanner = new BannerSettings();

        // デイリーポップアップ
        /// <summary>デイリーポップアップの親要素。</summary>
        [SerializeField]
        [Tooltip("デイリーポップアップの親要素")]
        [Header("■デイリーポップアップに関する設定項目")]
        private Dialog DialogDailyPopup = null;
        /// <summary>デイリーポップアップの子要素。</summary>
        [SerializeField]
        [Tooltip("デイリーポップアップの子要素")]
        private BannerSettings DailyPopup = new BannerSettings();

        // イベントポップアップ
        /// <summary>イベントポップアップの親要素。</summary>
        [SerializeField]
        [Tooltip("イベントポップアップの親要素")]
        [Header("■イベントポップアップに関する設定項目")]
        private Dialog DialogEventPopup = null;
        /// <summary>イベントポップアップの子要素。</summary>
        [FormerlySerializedAs("_eventPopup")]
        [SerializeField]
        [Tooltip("イベントポップアップの子要素")]
        private BannerBase eventPopup = null;

        /// <summary>プレイヤーのフォースポイント。</summary>
        private int forcePoint = 0;

        /// <summary>GoalsPopupダイアログ要素。</summary>
        [Header("■GoalsPopupに関する設定項目")]
        [SerializeField]
        [Tooltip("GoalsPopupのダイアログ要素")]
        private Dialog GoalsPopupDialogElement = null;
        /// <summary>GoalsPopup画像要素。</summary>
        [SerializeField]
        [Tooltip("GoalsPopupの画像要素")]
        private Image GoalsPopupImageElement = null;
        /// <summary>GoalsPopupコメントText要素。</summary>
        [Tooltip("GoalsPopupの要素のコメントText")]
        [SerializeField]
        private Text GoalsPopupCommentTextElement = null;
        /// <summary>GoalsPopupボタン要素。</summary>
        [Tooltip("GoalsPopupのボタン")]
        [SerializeField]
        private Button GoalsPopupButtonElement = null;
        /// <summary>GoalsPopupボタンText要素。</summary>
        [SerializeField]
        [Tooltip("GoalsPopupのボタンLabel")]
        private Text GoalsPopupButtonTextElement = null;

        /// <summary>言語コード</summary>
        private string langCode = null;

        /// <summary>通信エラーダイアログ。</summary>
        private AlertDialog errorDialog = null;

        /// <summary>背景画像要素。</summary>
        [SerializeField]
        [Header("■背景")]
        private Image background = null;
        /// <summary>現在設定されている背景画像情報。</summary>
        private string backgroundImg = null;
        /// <summary>現在設定されている枠画像情報。</summary>
        private string frameImg = null;

        /// <summary>クエスト用チュートリアルオーバーレイのプレハブ。</summary>
        [SerializeField]
        [Header("チュートリアル用オーバーレイ")]
        private ElementBase prefabTutorialOverlayQuest = null;
        /// <summary>バトル用チュートリアルオーバーレイのプレハブ。</summary>
        [SerializeField]
        private ElementBase prefabTutorialOverlayBattle = null;

        /// <summary>
        /// 通信エラーダイアログを生成する。
        /// </summary>
        private void createErrorDialog()
        {
            // The dialog is built lazily and reused, so each later failure only overwrites Detail
            // before showing it again.
            if (errorDialog != null)
            {
                return;
            }

            // The title and button wiring are set once here; callers supply the Detail text for
            // each failure.
            errorDialog = AlertDialog.Create();
            errorDialog.Title = Localization.StringConsts.Error;
            // The negative OK button leaves the home screen by loading the Opening scene, the only
            // way out since Cancelable is false below.
            errorDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(true, Localization.StringConsts.OK, () => { Controller.LoadScene("Opening", null, true, false); });
            errorDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false, string.Empty, null);
            // Retry reloads the home page URL through Controller rather than repeating the request
            // made in Start, so the whole screen is rebuilt.
            errorDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, Localization.StringConsts.Retry, () => { Controller.LoadUrl(NetworkManager.GetUri("home/home"), null, true); });
            // Without cancel the player must pick OK or Retry, so the screen is never left
            // half-loaded behind a dismissed dialog.
            errorDialog.Cancelable = false;
        }

        /// <summary>
        /// 辞書よりマスタデータをデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private void deserialize(IDictionary dictionary)
        {
            // StartCoroutine runs each coroutine up to its first yield right away, so their key
            // checks happen now while the asset downloads continue over later frames.
            StartCoroutine(deserializeLeaderCard(dictionary));
            StartCoroutine(deserializeBackground(dictionary));
            // These handlers run whether or not the player is in the tutorial; each returns
            // quietly when its key is absent.
            deserializePlayer(dictionary);
            deserializeLeaderCardDetail(dictionary as Dictionary<string, object>);
            deserializeHeaderPlayer(dictionary);
            deserializeBattleStrength(dictionary);
            deserializeCrystal(dictionary);
            deserializeBgm(dictionary);
            deserializeGuildInfo(dictionary as Dictionary<string, object>);
            deserializeGoalsButton(dictionary);
            deserializeNoticeDialog(dictionary);
            deserializeLocalNotification(dictionary);

            // When is_tutorial is missing, neither branch below runs, so news, banners, popups and
            // badges stay unfilled and the header/footer lock state is left unchanged.
            if (dictionary.Contains("is_tutorial"))
            {
                bool isTutorial = false;
                // A value Convert.ToBoolean cannot parse is logged and leaves isTutorial false,
                // which falls through to the normal, unlocked home content.
                try
                {
                    isTutorial = Convert.ToBoolean(dictionary["is_tutorial"]);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }

                if (isTutorial)
                {
                    // チュートリアル中：クエスト・バトルボタンとメニュー(ヘッダー・フッター)の動作を無効化
                    buttonQuest.gameObject.SetActive(false);
                    // Hiding both entry buttons keeps the player on the path the overlay points
                    // to, since the overlay prefab is the only guide shown.
                    buttonBattle.gameObject.SetActive(false);
                    // The tutorial path skips every banner and popup handler, so no dialog can
                    // open over the overlay.
                    deserializeTutorialOverlay(dictionary as Dictionary<string, object>);
                }
                else
                {
                    // 通常表示のコンテンツを表示
                    deserializeNews(dictionary);
                    // Announcements share the newsMax cap with the news list, so both panels show
                    // at most the same number of rows.
                    deserializeAnnouncement(dictionary);
                    deserializeCarouselBanner(dictionary);
                    deserializeSquareBanner(dictionary as Dictionary<string, object>);
                    deserializeButtonBanner(dictionary);
                    deserializeMenuBanner(dictionary);
                    // 内部でイベントポップアップとデイリーポップアップの表示切替判定している
                    deserializePopup(dictionary);
                    // Runs after deserializePopup, so when both an event or daily popup and a
                    // Goals popup apply, both dialogs get Show calls in that order.
                    deserializeGoalsPopup(dictionary);
                    deserializeBadgeInformation(dictionary as Dictionary<string, object>);
                    deserializeFooterNotification(dictionary);
                    deserializeFooterWarning(dictionary);
                }

                // Passing !isTutorial locks the header and footer during the tutorial and unlocks
                // them otherwise; header slot 1 is never touched either way.
                setHeaderAndFooterLockState(!isTutorial);
            }
        }

        /// <summary>
        /// 辞書よりプレイヤー情報をデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private void deserializePlayer(IDictionary dictionary)
        {
            // Both a missing player key and a non-dictionary value end the method, so no player
            // text or gauge is touched.
            if (!dictionary.Contains("player") || !(dictionary["player"] is IDictionary))
            {
                return;
            }

            IDictionary playerDict = dictionary["player"] as IDictionary;
            if (playerDict.Contains("name") && TextPlayerCallsign != null)
            {
                TextPlayerCallsign.text = Convert.ToString(playerDict["name"]);
            }
            if (playerDict.Contains("level") && TextLevel != null)
            {
                TextLevel.text = Convert.ToString(playerDict["level"]);
            }
            // The EP display needs both hp and hp_max plus both UI elements; if any is missing,
            // neither the text nor the gauge changes.
            if (playerDict.Contains("hp") && playerDict.Contains("hp_max") && TextEP != null && RectTransformEPGaugeFilled != null)
            {
                double hp = Convert.ToDouble(playerDict["hp"]);
                double hpMax = Convert.ToDouble(playerDict["hp_max"]);
                TextEP.text = Convert.ToString(hp) + " / " + Convert.ToString(hpMax);
                // The fill width is scaled from its current width, so the ratio equals a share of
                // the full bar only when the fill starts at full width. Example: hp 30 and hp_max
                // 120 on a 200-wide fill give 0.25 × 200 = 50.
                RectTransformEPGaugeFilled.sizeDelta = new Vector2((float)(hp / hpMax) * RectTransformEPGaugeFilled.sizeDelta.x, RectTransformEPGaugeFilled.sizeDelta.y);
            }
            // BP follows the EP pattern but reads the values as integers, so the text shows whole
            // numbers such as 3 / 5.
            if (playerDict.Contains("amp") && playerDict.Contains("amp_max") && TextBP != null && RectTransformBPGaugeFilled != null)
            {
                int amp = Convert.ToInt32(playerDict["amp"]);
                int ampMax = Convert.ToInt32(playerDict["amp_max"]);
                TextBP.text = Convert.ToString(amp) + " / " + Convert.ToString(ampMax);
                // Casting ampMax to float forces float division. With amp 3 and ampMax 5 the ratio
                // is 0.6, whereas integer division would give 0 and an empty gauge.
                RectTransformBPGaugeFilled.sizeDelta = new Vector2((amp / (float)ampMax) * RectTransformBPGaugeFilled.sizeDelta.x, RectTransformBPGaugeFilled.sizeDelta.y);
            }
            if (playerDict.Contains("friend_point") && TextAP != null)
            {
                TextAP.text = Convert.ToString(playerDict["friend_point"]);
            }
            if (playerDict.Contains("money") && credit != null)
            {
                credit.text = Convert.ToString(playerDict["money"]);
            }
            // If league_battle is absent or not a dictionary, the insignia is hidden by the else
            // branch below; if it is present without class_id, the insignia is left as it was.
            if (playerDict.Contains("league_battle") && playerDict["league_battle"] is IDictionary)
            {
                IDictionary leagueDict = (IDictionary)playerDict["league_battle"];
                if (leagueDict.Contains("class_id") && insignia != null)
                {
                    int cid = Convert.ToInt32(leagueDict["class_id"]);
                    // Only positive class ids have an insignia image; zero or negative hides the
                    // icon.
                    if (cid > 0)
                    {
                        // The class id is left-padded to two digits. Class 3 requests
                        // insignia_03_ms.png and class 12 requests insignia_12_ms.png. The icon
                        // becomes visible only inside the callback, after the texture has arrived.
                        NetworkManagerSecured.Instance.Request(NetworkManager.GetBaseServer() + "img/league/insignia/insignia_" + cid.ToString().PadLeft(2, '0') + "_ms.png", (id, www) =>
                        {
                            insignia.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), Vector2.zero);
                            insignia.gameObject.SetActive(true);
                        });
                    }
                    else
                    {
                        // A non-positive class id hides any insignia left from a previous state.
                        insignia.gameObject.SetActive(false);
                    }
                }
            }
            else if (insignia != null)
            {
                // Reached when there is no league_battle dictionary at all, so players without
                // league data never see a stale icon.
                insignia.gameObject.SetActive(false);
            }

            if (playerDict.Contains("info") && playerDict["info"] is IDictionary)
            {
                IDictionary infoDict = (IDictionary)playerDict["info"];
                if (infoDict.Contains("degree_name") && TextForceName != null)
                {
                    TextForceName.text = Convert.ToString(infoDict["degree_name"]);
                }
                // force_pt sets both the local forcePoint field and the global SystemData.Force,
                // so other screens reading SystemData see the new side after this call.
                if (infoDict.Contains("force_pt"))
                {
                    forcePoint = Convert.ToInt32(infoDict["force_pt"]);
                    // A force point of exactly 0 counts as Light. Only negative values select
                    // Dark.
                    bool isBrightForce = forcePoint >= 0;
                    SystemData.Force = isBrightForce ? Consts.Force.ForceType.Light : Consts.Force.ForceType.Dark;
                }
            }
        }

        /// <summary>
        /// 辞書よりプレイヤー情報の最初に出す分をデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        /// <remarks>
        /// header_playerから取得してくる
        /// </remarks>
        private void deserializeHeaderPlayer(IDictionary dictionary)
        {
            // Experience is read from header_player rather than player, so the two sections of the
            // payload fill different parts of the header.
            if (!dictionary.Contains("header_player") || !(dictionary["header_player"] is IDictionary))
            {
                return;
            }

            IDictionary headerPlayerDict = dictionary["header_player"] as IDictionary;

            // Like the other gauges, both values and both UI elements must be present, or the
            // experience text and bar keep their previous state.
            if (headerPlayerDict.Contains("now_exp") && headerPlayerDict.Contains("nextexp") && TextExperience != null && RectTransformExperienceGaugeFilled != null)
            {
                double playerExp = Convert.ToDouble(headerPlayerDict["now_exp"]);
                double playerExpnext = Convert.ToDouble(headerPlayerDict["nextexp"]);
                // The localized UNITY_CLIENT_EXP label prefixes the numbers, giving text like
                // "<label> : 450 / 1000".
                TextExperience.text = LocalizationManager.Instance.GetValue("UNITY_CLIENT_EXP") + " : " + Convert.ToString(playerExp) + " / " + Convert.ToString(playerExpnext);
                // Scales the current fill width by now_exp / nextexp; 450 of 1000 leaves 45
                // percent of the width as it stood before the call.
                RectTransformExperienceGaugeFilled.sizeDelta = new Vector2((float)(playerExp / playerExpnext) * RectTransformExperienceGaugeFilled.sizeDelta.x, RectTransformExperienceGaugeFilled.sizeDelta.y);
            }
        }

        /// <summary>
        /// 辞書よりリーダーカード情報をデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private IEnumerator deserializeLeaderCard(IDictionary dictionary)
        {
            // As a coroutine, this early exit ends the enumeration without a frame wait, which
            // happens immediately inside StartCoroutine.
            if(!dictionary.Contains("leader_card") || !(dictionary["leader_card"] is IDictionary))
            {
                yield break;
            }

            IDictionary leaderCardDict = dictionary["leader_card"] as IDictionary;

            // Without a thumb key or a card Image there is nothing to load, so no asset bundle
            // request is made.
            if (!leaderCardDict.Contains("thumb") || playerCardImageElement == null)
            {
                yield break;
            }

            // The large (_l) card image comes from an asset bundle, while
            // deserializeLeaderCardDetail fetches the _ll image over plain HTTP. For thumb
            // "card/123" the path is img/card/123_l.png.
            string path = "img/" + Convert.ToString(leaderCardDict["thumb"]) + "_l.png";
            string filename = AssetBundleManager.GetFilenameByUrl(path);
            string url = AssetBundleManager.GetUrlByFilename(filename);

            // The path is mapped to a bundle filename and then to its URL, and that URL is the key
            // used for every later status, get and release call.
            AssetBundleManager.Request(url, 300, string.Empty);
            // Yields one frame at a time while the bundle is still downloading, so the UI keeps
            // running while it waits.
            while (AssetBundleManager.GetStatus(url) == AssetBundleManager.Status.Access)
            {
                yield return null;
            }
            // Any final status other than Finished leaves the card sprite unchanged; the bundle is
            // still released below.
            if (AssetBundleManager.GetStatus(url) == AssetBundleManager.Status.Finished)
            {
                AssetBundle ab = AssetBundleManager.GetAssetBundle(url);
                Texture2D tex = ab.LoadMainAsset<Texture2D>();
                playerCardImageElement.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
            }
            // Released after the sprite is created, and also on failure; OnDestroy additionally
            // calls ReleaseAll when the screen goes away.
            AssetBundleManager.Release(url);
        }

        /// <summary>
        /// 辞書よりリーダーカード情報の詳細画像をデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private void deserializeLeaderCardDetail(Dictionary<string, object> dictionary)
        {
            // Uses the generic dictionary helper, so a leader_card key with a null value is
            // skipped like a missing one.
            if (!dictionary.ContainsKeyAndValueIsNotNull("leader_card"))
            {
                return;
            }
            
            Dictionary<string, object> LeaderCardDetailDict = dictionary["leader_card"] as Dictionary<string, object>;

            // Each of attack and defence is written separately, and a failure in one is logged
            // without blocking the other or the image.
            if (LeaderCardDetailDict.ContainsKeyAndValueIsNotNull("attack") && LeaderCardDetailAtkText != null)
            {
                try
                {
                    LeaderCardDetailAtkText.text = LeaderCardDetailDict["attack"].ToString(); 
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            if (LeaderCardDetailDict.ContainsKeyAndValueIsNotNull("defence") && LeaderCardDetailDefText != null)
            {
                try
                {
                    LeaderCardDetailDefText.text = LeaderCardDetailDict["defence"].ToString();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            // The detail image loads even when the ATK/DEF texts are not assigned; only the thumb
            // value is required here.
            if (LeaderCardDetailDict.ContainsKeyAndValueIsNotNull("thumb"))
            {
                // For thumb "card/123" this builds <base server>img/card/123_ll.png. The request
                // is fired without waiting, so the sprite appears whenever the callback runs.
                string url = string.Format("{0}img/{1}_ll.png", NetworkManager.GetBaseServer(), LeaderCardDetailDict["thumb"].ToString());
                NetworkManagerSecured.Instance.Request(url, (id, www) =>
                {
                    Texture2D tex = www.texture;
                    try
                    {
                        LeaderCardDetailImageElement.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                });
            }
        }

        /// <summary>
        /// 辞書よりクリスタル情報をデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private void deserializeCrystal(IDictionary dictionary)
        {
            // The crystal section must be a Dictionary<string, object>; any other shape makes
            // crystalDict null and the text is left unchanged.
            if (!dictionary.Contains("crystal"))
            {
                return;
            }
            Dictionary<string, object> crystalDict = dictionary["crystal"] as Dictionary<string, object>;
            if (crystalDict != null && crystalDict.ContainsKeyAndValueIsNotNull("total_num") && crystal != null)
            {
                crystal.text = crystalDict["total_num"].ToString();
            }
        }

        /// <summary>
        /// 辞書よりバトルストレングス情報をデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private void deserializeBattleStrength(IDictionary dictionary)
        {
            // deck_score is shown as-is through ToString, with no number formatting.
            if (dictionary.Contains("deck_score") && dictionary["deck_score"] != null && textDeckScore != null)
            {
                textDeckScore.text = dictionary["deck_score"].ToString();
            }
        }

        /// <summary>
        /// 辞書よりニュース情報をデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private void deserializeNews(IDictionary dictionary)
        {
            // News rows come from the entries of the whats_new_list object. Dictionary-valued
            // entries are headlines, and the entry named count drives the badge.
            if (!dictionary.Contains("whats_new_list"))
            {
                return;
            }

            // A whats_new_list that is not a string-keyed object ends the method before the
            // template is shown or destroyed, so the news panel stays hidden as Start left it.
            Dictionary<string, object> newsDict = dictionary["whats_new_list"] as Dictionary<string, object>;
            if (newsDict == null)
            {
                return;
            }

            // The template is made active before cloning so every clone starts active, and the
            // template itself is destroyed at the end.
            playerUpdate.gameObject.SetActive(true);
            int newsNum = 0;
            Transform tf = playerUpdate.transform.parent;
            // Entries are read in dictionary enumeration order, so the first newsMax valid
            // headlines in that order are shown.
            foreach (KeyValuePair<string, object> entry in newsDict)
            {
                if (entry.Value is Dictionary<string, object>)
                {
                    Dictionary<string, object> news = entry.Value as Dictionary<string, object>;
                    // A news item needs both detail and link; items missing either are skipped and
                    // do not count toward newsMax.
                    if (!news.ContainsKeyAndValueIsNotNull("detail") || !news.ContainsKeyAndValueIsNotNull("link"))
                    {
                        continue;
                    }

                    string headline = news["detail"].ToString();
                    string link = news["link"].ToString();

                    // Items beyond newsMax are still looped over but not instantiated, so the
                    // count entry is found wherever it sits in the object.
                    if (newsNum < newsMax)
                    {
                        // Each clone goes under the template's parent and is reset to unit scale
                        // at local origin, leaving row placement to that parent's layout.
                        ElementBase newsElement = Instantiate<ElementBase>(playerUpdate);
                        Transform newsTransform = newsElement.transform;
                        newsTransform.SetParent(tf);
                        newsTransform.localScale = Vector3.one;
                        newsTransform.localPosition = Vector3.zero;
                        newsElement.Texts[0].text = headline;
                        // The row opens its own link.
                        Button newsButton = newsElement.GetComponent<Button>();
                        if (newsButton != null)
                        {
                            // link is declared inside the loop, so each row's listener opens its
                            // own URL rather than the last one read.
                            newsButton.onClick.AddListener(() => Controller.LoadUrl(link, null, true));
                        }
                        newsNum++;
                    }
                }
                else if (entry.Key == "count")
                {
                    // A non-numeric count is logged and leaves the badge as it was. A count of 0
                    // shows "0" in a hidden badge, and 5 shows "5" visibly.
                    try
                    {
                        int count = Convert.ToInt32(entry.Value);
                        uplayerUpdateBadge.text = count.ToString();
                        uplayerUpdateBadge.gameObject.SetActive(count > 0);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
            // The template is removed after cloning, which is why this method can only build the
            // list once per scene load.
            Destroy(playerUpdate.gameObject);
        }

        /// <summary>
        /// 辞書より告知情報をデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private void deserializeAnnouncement(IDictionary dictionary)
        {
            // mds_list must be a JSON array (List<object>); anything else ends the whole method,
            // including the unread badge below.
            if (dictionary.Contains("mds_list"))
            {
                List<object> mdsArray = dictionary["mds_list"] as List<object>;
                if (mdsArray == null)
                {
                    return;
                }

                // Start already activated the template; it is set active again here so clones
                // start visible before the template is destroyed.
                admin.gameObject.SetActive(true);
                int mdsNum = 0;
                Transform tf = admin.transform.parent;
                foreach (object mdsObject in mdsArray)
                {
                    Dictionary<string, object> mds = mdsObject as Dictionary<string, object>;
                    if (mds == null || !mds.ContainsKeyAndValueIsNotNull("title"))
                    {
                        continue;
                    }

                    // Only entries with a non-null title count toward the newsMax cap, which is
                    // shared with the news list.
                    if (mdsNum < newsMax)
                    {
                        ElementBase mdsElement = Instantiate<ElementBase>(admin);
                        Transform mdsTransform = mdsElement.transform;
                        mdsTransform.SetParent(tf);
                        mdsTransform.localScale = Vector3.one;
                        mdsTransform.localPosition = Vector3.zero;
                        mdsElement.Texts[0].text = mds["title"].ToString();
                        mdsNum++;
                    }
                }
                // The template is destroyed only when mds_list was an array, so when that key is
                // absent the template stays in the scene as Start left it.
                Destroy(admin.gameObject);
            }

            // The unread count is independent of the list, so it still updates when mds_list is
            // absent.
            if (dictionary.Contains("mds_list_num"))
            {
                try
                {
                    int numUnread = Convert.ToInt32(dictionary["mds_list_num"]);
                    // The badge is hidden when the unread count is zero or below, but its text is
                    // written either way.
                    adminBadge.gameObject.SetActive(numUnread > 0);
                    adminBadge.text = numUnread.ToString();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// 辞書よりバッジ情報をデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private void deserializeBadgeInformation(Dictionary<string, object> dictionary)
        {
            // 受取箱の未開封件数を受け取ってバッジの表示/非表示切替判定
            if (dictionary.ContainsKeyAndValueIsNotNull("gift_num"))
            {
                try
                {
                    // gift_num is the unopened inbox count; 0 hides the badge and 3 shows "3".
                    int count = Convert.ToInt32(dictionary["gift_num"]);
                    badgeInbox.gameObject.SetActive(count > 0);
                    badgeInbox.text = count.ToString();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            // GOALS/デイリーミッションの完了状態を受け取ってバッジの表示/非表示切替判定
            if (dictionary.ContainsKeyAndValueIsNotNull("normal_comp") && dictionary.ContainsKeyAndValueIsNotNull("daily_comp"))
            {
                try
                {
                    // The Goals badge is shown with "！" only when both normal_comp and daily_comp
                    // convert to true; if either is false it is hidden and cleared.
                    bool hideBadge = Convert.ToBoolean(dictionary["normal_comp"]) && Convert.ToBoolean(dictionary["daily_comp"]);
                    badgeGoals.gameObject.SetActive(hideBadge);
                    badgeGoals.text = hideBadge ? "！" : string.Empty;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// 辞書よりカルーセルバナー情報をデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private void deserializeCarouselBanner(IDictionary dictionary)
        {
            // The carousel, square, button and menu banner handlers each read banner_info on their
            // own, so one malformed sub-list does not stop the others.
            if (!dictionary.Contains("banner_info") || !(dictionary["banner_info"] is IDictionary))
            {
                return;
            }

            IDictionary bannerInfoDict = dictionary["banner_info"] as IDictionary;
            if (!bannerInfoDict.Contains("carousel_banner") || !(bannerInfoDict["carousel_banner"] is IList))
            {
                return;
            }

            IList carouselBannerArray = bannerInfoDict["carousel_banner"] as IList;
            // The raw list is passed to Carousel as-is, and any per-entry checks happen inside
            // that class.
            Carousel.SetCarouselBannerInfoList(carouselBannerArray);
        }

        /// <summary>
        /// 辞書よりボタンバナー情報をデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private void deserializeButtonBanner(IDictionary dictionary)
        {
            int buttonBannerCounter = 0;
            if (!dictionary.Contains("banner_info") || !(dictionary["banner_info"] is IDictionary))
            {
                return;
            }

            IDictionary bannerInfoDict = dictionary["banner_info"] as IDictionary;
            if (!bannerInfoDict.Contains("button_banner") || !(bannerInfoDict["button_banner"] is IList))
            {
                return;
            }

            // Each banner dictionary in button_banner becomes a clone of the template, placed
            // under the template's parent.
            IList buttonBannerArray = bannerInfoDict["button_banner"] as IList;
            Transform tfButtonBanner = ButtonBanner.GameObjectElement.transform.parent;

            // All four template parts must be assigned; otherwise no clones are made and the
            // template is kept.
            if(ButtonBanner.GameObjectElement != null
                && ButtonBanner.ImageElement != null 
                && ButtonBanner.ButtonElement != null
                && ButtonBanner.TextElement != null)
            {
                foreach (object buttonBannerObject in (IEnumerable)buttonBannerArray)
                {
                    if (!(buttonBannerObject is IDictionary))
                    {
                        continue;
                    }

                    IDictionary buttonBannerDict = buttonBannerObject as IDictionary;
                    // DialogButtonBanner is passed so each clone's button also cancels that dialog
                    // when tapped, and no extra GameObject is activated after the image loads.
                    if(setBanner(buttonBannerDict, ButtonBanner.GameObjectElement, ButtonBanner.TextElement, ButtonBanner.ImageElement, ButtonBanner.ButtonElement, tfButtonBanner, DialogButtonBanner, null))
                    {
                        buttonBannerCounter += 1;
                    }
                }

                // 元のボタンバナー要素を破棄
                Destroy(ButtonBanner.GameObjectElement);
            }
        }

        /// <summary>
        /// 辞書よりデイリーポップアップ要素をデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private void deserializePopup(IDictionary dictionary)
        {
            // Popups are considered only when is_popup_dialog is true. The event popup is tried
            // first, and the daily popup is tried only if no event popup was shown.
            if (dictionary.Contains("is_popup_dialog") && Convert.ToBoolean(dictionary["is_popup_dialog"]))
            {
                bool noBannerTutorialFinished = false;

                // A missing or malformed popup_info ends the method, so neither the event popup
                // nor the daily popup appears.
                if (!dictionary.Contains("popup_info") || !(dictionary["popup_info"] is IDictionary))
                {
                    return;
                }

                IDictionary popupInfoDict = dictionary["popup_info"] as IDictionary;
                // The event branch needs is_event_popup true and an assigned dialog; otherwise
                // control goes straight to the daily popup check.
                if (dictionary.Contains("is_event_popup") && Convert.ToBoolean(dictionary["is_event_popup"]) && DialogEventPopup != null)
                {
                    int eventPopupCount = 0;
                    // If the event flag is set but event_popup is not a list, the method returns,
                    // which also skips the daily popup.
                    if (!popupInfoDict.Contains("event_popup") || !(popupInfoDict["event_popup"] is IList))
                    {
                        return;
                    }

                    IList eventPopupArray = popupInfoDict["event_popup"] as IList;
                    // When the eventPopup element reports not Valid, the event list is skipped, no
                    // event popup is shown, and the daily popup is still checked.
                    if (eventPopup.Valid)
                    {
                        foreach (object eventPopupObject in (IEnumerable)eventPopupArray)
                        {
                            if (!(eventPopupObject is IDictionary))
                            {
                                continue;
                            }

                            IDictionary eventPopupBannerDict = eventPopupObject as IDictionary;
                            // An entry needs thumb, uri and message. Entries missing any of them
                            // are passed over until one is complete.
                            if (eventPopupBannerDict.Contains("thumb") && eventPopupBannerDict.Contains("uri") && eventPopupBannerDict.Contains("message"))
                            {
                                // The banner image path contains the language code set in Start,
                                // so the same thumb can resolve to per-language art. The sprite is
                                // swapped in whenever the request returns, which may be after the
                                // dialog is already showing.
                                NetworkManagerSecured.Instance.Request(NetworkManager.GetBaseServer() + "img/unity/banner/" + langCode + "/" + Convert.ToString(eventPopupBannerDict["thumb"]), (id, www) =>
                                    {
                                        if (www.error == null && www.texture != null)
                                        {
                                            eventPopup.Image.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), Vector2.zero);
                                        }
                                    });
                                // Persistent onClick listeners named LoadURL, set up in the
                                // Inspector, are switched off so the runtime listener below
                                // controls where the tap goes.
                                var persistentCount = eventPopup.Button.GetComponent<Button>().onClick.GetPersistentEventCount();
                                for (int index = 0; index < persistentCount; index++)
                                {
                                    if (eventPopup.Button.GetComponent<Button>().onClick.GetPersistentMethodName(index).Equals("LoadURL"))
                                    {
                                        eventPopup.Button.GetComponent<Button>().onClick.SetPersistentListenerState(index, UnityEngine.Events.UnityEventCallState.Off);
                                    }
                                }

                                // Tapping closes the event dialog first and then navigates to the
                                // entry's uri, resolved through NetworkManager.GetUri.
                                eventPopup.Button.GetComponent<Button>().onClick.AddListener(() =>
                                    {
                                        DialogEventPopup.Cancel();
                                        Controller.LoadUrl(NetworkManager.GetUri(Convert.ToString(eventPopupBannerDict["uri"])), null, true);
                                    });

                                // The popup's Texts are positional: index 0 holds
                                // information_text, index 1 the date_text, and index 2 the
                                // message. Fewer than three Texts would throw here.
                                Text[] texts = eventPopup.Texts;
                                texts[2].text = Convert.ToString(eventPopupBannerDict["message"]);
                                if (dictionary.Contains("information_text"))
                                {
                                    texts[0].text = Convert.ToString(dictionary["information_text"]);
                                }
                                if (eventPopupBannerDict.Contains("date_text"))
                                {
                                    texts[1].text = Convert.ToString(eventPopupBannerDict["date_text"]);
                                }

                                eventPopupCount++;
                            }

                            // The check sits inside the loop, so the first complete entry
                            // configures the popup, shows it and breaks. Later entries are never
                            // used.
                            if (eventPopupCount > 0 && DialogEventPopup != null)
                            {
                                if (dictionary.Contains("information_text"))
                                {
                                    // information_text doubles as the dialog title, and
                                    // localization is turned off so the server string is shown
                                    // verbatim.
                                    DialogEventPopup.InitParams.Title = Convert.ToString(dictionary["information_text"]);
                                    DialogEventPopup.InitParams.ShouldUseLocalization = false;
                                }
                                DialogEventPopup.Show();

                                // Records that an event popup was shown, which suppresses the
                                // daily popup check below.
                                noBannerTutorialFinished = true;
                                break;
                            }
                        }
                    }
                }

                // The daily popup needs is_announcement_popup true, an assigned dialog, and no
                // event popup shown above.
                if (!noBannerTutorialFinished && dictionary.Contains("is_announcement_popup") && Convert.ToBoolean(dictionary["is_announcement_popup"]) && DialogDailyPopup != null)
                {
                    int dailyPopupCount = 0;
                    // Returns without showing anything when daily_popup_banner is not a list.
                    if (!popupInfoDict.Contains("daily_popup_banner") || !(popupInfoDict["daily_popup_banner"] is IList))
                    {
                        return;
                    }

                    bool hasBannerData = true;
                    IList dailyPopupArray = popupInfoDict["daily_popup_banner"] as IList;
                    // Clones of the daily template are placed under the template's parent inside
                    // the dialog.
                    Transform dailyPopupParentTransform = DailyPopup.GameObjectElement.transform.parent;

                    if (DailyPopup.GameObjectElement != null
                    && DailyPopup.ImageElement != null
                    && DailyPopup.ButtonElement != null
                    && DailyPopup.TextElement != null)
                    {
                        foreach (object dailyPopupObject in (IEnumerable)dailyPopupArray)
                        {
                            if (!(dailyPopupObject is IDictionary))
                            {
                                continue;
                            }

                            IDictionary dailyPopupDict = dailyPopupObject as IDictionary;
                            // setBanner returns true whenever it is reached, so dailyPopupCount
                            // equals the number of dictionary entries in the list.
                            hasBannerData = setBanner(dailyPopupDict, DailyPopup.GameObjectElement, DailyPopup.TextElement, DailyPopup.ImageElement, DailyPopup.ButtonElement, dailyPopupParentTransform, DialogDailyPopup, null);
                            if (hasBannerData)
                            {
                                dailyPopupCount++;
                            }
                        }
                        // The template is destroyed after cloning, whether or not any entry was
                        // valid.
                        Destroy(DailyPopup.GameObjectElement);
                        // With no dictionary entries, dailyPopupCount stays 0 and the dialog is
                        // not shown.
                        if (dailyPopupCount > 0 && DialogDailyPopup != null)
                        {
                            if (dictionary.Contains("information_text"))
                            {
                                DialogDailyPopup.InitParams.Title = Convert.ToString(dictionary["information_text"]);
                                DialogDailyPopup.InitParams.ShouldUseLocalization = false;
                            }

                            DialogDailyPopup.Show();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 辞書より四角バナー情報をデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private void deserializeSquareBanner(Dictionary<string, object> dictionary)
        {
            // Square banners pair list entries with fixed scene slots by index. Entry i fills
            // squareBanners[i].
            if (!dictionary.ContainsKeyAndValueIsNotNull("banner_info"))
            {
                return;
            }

            Dictionary<string, object> bannerInfoDict = dictionary["banner_info"] as Dictionary<string, object>;
            if (!bannerInfoDict.ContainsKeyAndValueIsNotNull("square_banner"))
            {
                return;
            }

            // square_banner must be a List<object>; it is cast without a null check.
            List<object> squareBannerArray = bannerInfoDict["square_banner"] as List<object>;
            for (int i = 0; i < squareBannerArray.Count; i++)
            {
                // Entries beyond the number of slots are dropped. With 5 entries and 3 slots, only
                // the first three appear.
                if (i >= squareBanners.Length)
                {
                    break;
                }

                Dictionary<string, object> squareBannerDict = squareBannerArray[i] as Dictionary<string, object>;
                if (squareBannerDict == null)
                {
                    continue;
                }  

                SquareBanner bannerElement = squareBanners[i];
                // An invalid slot is skipped, so the entry at that index is not shown anywhere
                // else.
                if (!bannerElement.Valid)
                {
                    continue;
                }

                // Configured in place with no parent transform, so no clone is made. Passing the
                // Image's GameObject makes it visible only after its image has loaded.
                setBanner(squareBannerDict,
                    bannerElement.gameObject,
                    bannerElement.Texts[0],
                    bannerElement.Image,
                    bannerElement.Button,
                    null,
                    null,
                    bannerElement.Image.gameObject);

                // Without a type the date and message setup below is skipped, and so is the final
                // activation, leaving the slot hidden as Start left it.
                if (!squareBannerDict.ContainsKeyAndValueIsNotNull("type"))
                {
                    continue;
                }

                // An unparsable type falls back to 0, which reaches the final else branch and
                // shows the message text.
                int bannerType = 0;
                try
                {
                    bannerType = Convert.ToInt32(squareBannerDict["type"]);
                }
                catch
                {
                    bannerType = 0;
                }

                /**
                 * バナーUI Date要素初期表示設定
                 */
                ElementBase[] bannerDates = squareBanners[i].Dates;
                // Type 1 uses the start label in Dates[0], 2 the end label in Dates[1], 3 the next
                // label in Dates[2], and 4 both start and end. Any other type shows message in
                // Texts[0].
                if (bannerType == 1)
                {
                    if (squareBannerDict.ContainsKeyAndValueIsNotNull("label_start"))
                    {
                        try
                        {
                            // Each date element's first Text takes the server label; an index
                            // missing on this slot throws and is logged by the catch.
                            ElementBase dateElement = bannerDates[0];
                            dateElement.Texts[0].text = squareBannerDict["label_start"].ToString();
                            dateElement.gameObject.SetActive(true);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
                else if (bannerType == 2)
                {
                    if (squareBannerDict.ContainsKeyAndValueIsNotNull("label_end"))
                    {
                        try
                        {
                            ElementBase dateElement = bannerDates[1];
                            dateElement.Texts[0].text = squareBannerDict["label_end"].ToString();
                            dateElement.gameObject.SetActive(true);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
                else if (bannerType == 3)
                {
                    if (squareBannerDict.ContainsKeyAndValueIsNotNull("label_next"))
                    {
                        try
                        {
                            ElementBase dateElement = bannerDates[2];
                            dateElement.Texts[0].text = squareBannerDict["label_next"].ToString();
                            dateElement.gameObject.SetActive(true);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
                else if (bannerType == 4)
                {
                    // Type 4 needs both labels present, or neither date element is shown.
                    if (squareBannerDict.ContainsKeyAndValueIsNotNull("label_start") && squareBannerDict.ContainsKeyAndValueIsNotNull("label_end"))
                    {
                        try
                        {
                            ElementBase dateElementStart = bannerDates[0];
                            ElementBase dateElementEnd = bannerDates[1];
                            dateElementStart.Texts[0].text = squareBannerDict["label_start"].ToString();
                            dateElementEnd.Texts[0].text = squareBannerDict["label_end"].ToString();
                            dateElementStart.gameObject.SetActive(true);
                            dateElementEnd.gameObject.SetActive(true);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
                else
                {
                    // The fallback writes into Texts[0], the same Text that setBanner already
                    // filled with message, and makes it visible.
                    if (squareBannerDict.ContainsKeyAndValueIsNotNull("message"))
                    {
                        try
                        {
                            Text textDate = squareBanners[i].Texts[0];
                            textDate.gameObject.SetActive(true);
                            textDate.text = squareBannerDict["message"].ToString();
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }

                // The slot becomes visible here, even if its image request is still pending.
                bannerElement.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// バナーを設定する。
        /// </summary>
        /// <param name="bannerDict">バナー辞書</param>
        /// <param name="element">元GameObjectの要素</param>
        /// <param name="text">テキスト要素</param>
        /// <param name="image">イメージ要素</param>
        /// <param name="button">ボタン要素</param>
        /// <param name="parentTransform">親Objectの要素</param>
        /// <param name="dialogElement">ダイアログ要素</param>
        /// <param name="setActivGameobj">終わったら表示させるGameObject</param>
        private bool setBanner(IDictionary bannerDict, GameObject element, Text text, Image image, Button button, Transform parentTransform, Dialog dialogElement, GameObject setActivGameobj)
        {
            // bannerResult is never set to false, so every call returns true.
            bool bannerResult = true;
            // Writing the message also forces the text color to opaque white, overriding the
            // template's color.
            if (bannerDict.Contains("message") && text != null)
            {
                text.text = Convert.ToString(bannerDict["message"]);
                text.color = new UnityEngine.Color(1, 1, 1, 1);
            }
            
            // Runs on the template's text before any clone is made, so clones created below copy
            // whatever this call sets.
            HomeBannerManager.SetBannerDetail(bannerDict as Dictionary<string, object>, text);

            // A parent transform means a list banner, so the template is cloned. Without a parent
            // the given element is configured in place, as square banners are.
            if (parentTransform != null)
            {
                // Instantiate without a parent creates the clone at the scene root until SetParent
                // below moves it.
                Transform bannerTransform = Instantiate<GameObject>(element).transform;

                //ダイアログクリック時の処理
                if (dialogElement != null)
                {
                    // Prefers a Button on the clone's root. Otherwise it falls back to the button
                    // argument, which belongs to the template, not the clone.
                    Button bannerButton = null;
                    if (bannerTransform.gameObject.GetComponent<Button>() != null)
                    {
                        bannerButton = bannerTransform.gameObject.GetComponent<Button>();
                    }
                    else
                    {
                        bannerButton = button;
                    }

                    // Tapping the banner cancels the owning dialog, in addition to any link
                    // listener added by setBannerLink.
                    bannerButton.onClick.AddListener(() =>
                    {
                        dialogElement.Cancel();
                    });
                    
                }
                // The clone is given an image and attached under the parent only if a link could
                // be set; otherwise it stays at the scene root without an image.
                if (setBannerLink(bannerDict, bannerTransform))
                {
                    int imageElementCounter = 0;
                    // Looks for a child named HomeBannerManager that has an Image. If none is
                    // found, the index stays 0 and the first child is used.
                    foreach (Transform childTransform in bannerTransform)
                    {
                        if (childTransform.name == "HomeBannerManager")
                        {
                            if (childTransform.GetComponent<Image>() != null)
                            {
                                imageElementCounter = childTransform.GetSiblingIndex();
                            }
                        }
                    }

                    // Uses the child found above, or the first child. A clone with no children
                    // would throw on GetChild(0).
                    setBannerImage(bannerDict, bannerTransform.GetChild(imageElementCounter).GetComponent<Image>(), setActivGameobj);

                    // Parenting happens after the image request is made, and the scale is reset
                    // because reparenting can change the clone's local scale.
                    bannerTransform.SetParent(parentTransform);
                    bannerTransform.localScale = Vector3.one;
                }
            }
            else
            {
                // In-place mode wires the link on the element itself and loads the image into the
                // given Image, whether or not the link succeeded.
                setBannerLink(bannerDict, element.transform);
                setBannerImage(bannerDict, image, setActivGameobj);
            }
            return bannerResult;

        }

        /// <summary>
        /// バナーの表示用の情報を設定する。
        /// </summary>
        /// <param name="dict">バナー辞書</param>
        /// <param name="ImageGameObj">イメージ要素</param>
        /// <param name="setActivGameObj">終わったら表示させるGameObject</param>
        private void setBannerImage(IDictionary dict, Image ImageGameObj, GameObject setActivGameObj)
        {
            // Builds <base server>img/unity/banner/<langCode>/<thumb>. The request is fired and
            // forgotten, and failures leave the Image's sprite unchanged.
            NetworkManagerSecured.Instance.Request(NetworkManager.GetBaseServer() + "img/unity/banner/" + langCode + "/" + Convert.ToString(dict["thumb"]), (id, www) =>
                {
                    if (www.error == null && www.texture != null)
                    {
                        Texture2D tex2D = new Texture2D(www.texture.width, www.texture.height, TextureFormat.ARGB32, false);
                        www.LoadImageIntoTexture(tex2D);
                        ImageGameObj.sprite = Sprite.Create(tex2D, new Rect(0, 0, www.texture.width, www.texture.height), Vector2.zero);
                        // The optional GameObject is activated only after a successful load, so
                        // square banner images do not show as blank frames.
                        if (setActivGameObj != null)
                        {
                            setActivGameObj.SetActive(true);
                        }

                    }
                });
        }

        /// <summary>
        ///  指定のボタンにURLを入れる。
        /// </summary>
        /// <param name="dict">バナー辞書</param>
        /// <param name="transformObj">設定対象のオブジェクト</param>
        /// <returns>リンクを設定できたか</returns>
        /// <remarks>uriが設定されていれば、リンクを設定する</remarks>
        private bool setBannerLink(IDictionary dict, Transform transformObj)
        {
            // Returns true only when the dictionary has uri and the target carries a Button;
            // otherwise nothing is wired.
            bool result = true;
            Button button = transformObj.gameObject.GetComponent<Button>();
            if (dict.Contains("uri") && button != null)
            {
                // Inspector-set listeners named LoadURL are switched off, not removed, so the
                // runtime listener below is the one that navigates.
                var persistentCount = button.onClick.GetPersistentEventCount();
                for (int index = 0; index < persistentCount; index++)
                {
                    if (button.onClick.GetPersistentMethodName(index).Equals("LoadURL"))
                    {
                        button.onClick.SetPersistentListenerState(index, UnityEngine.Events.UnityEventCallState.Off);
                    }
                }

                // The uri is read from the dictionary when tapped and resolved through
                // NetworkManager.GetUri.
                button.onClick.AddListener(() =>
                    {
                        Controller.LoadUrl(NetworkManager.GetUri(Convert.ToString(dict["uri"])), null, true);
                    });
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// ヘッダー及びフッター要素を解除する。
        /// </summary>
        /// <param name="unlock">要素ロック解除か</param>
        private void setHeaderAndFooterLockState(bool unlock)
        {
            // Header and footer buttons come from the shared Controller, so this lock state
            // outlasts this screen unless another screen resets it.
            ButtonSettingBase[] headers = Controller.Header.ButtonSettings;
            ButtonSettingBase[] footers = Controller.Footer.ButtonSettings;
            for (int i = 0; i < headers.Length; i++)
            {
                // Header button 1 is skipped, so it keeps its interactable state during the
                // tutorial too.
                if (i == 1)
                {
                    continue;
                }
                ButtonSettingBase setting = headers[i];
                setting.Button.interactable = unlock;
            }
            // Every footer button follows the unlock flag, with no exceptions.
            foreach (ButtonSettingBase setting in footers)
            {
                setting.Button.interactable = unlock;
            }
        }

        /// <summary>
        /// 辞書よりチュートリアルオーバーレイ情報をデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private void deserializeTutorialOverlay(Dictionary<string, object> dictionary)
        {
            // A missing or null tutorial_data leaves the screen with no overlay, although the
            // quest and battle buttons were already hidden by deserialize.
            if (!dictionary.ContainsKeyAndValueIsNotNull("tutorial_data"))
            {
                return;
            }

            Dictionary<string, object> tutorialDict = dictionary["tutorial_data"] as Dictionary<string, object>;
            if (tutorialDict == null)
            {
                return;
            }

            ElementBase prefab = null;
            RectTransform tutorialTransform = null;

            // Missing type and text both become empty strings. An empty type selects the quest
            // overlay, and an empty text hides the message.
            string type = tutorialDict.ContainsKeyAndValueIsNotNull("type") ? tutorialDict["type"].ToString() : string.Empty;
            string message = tutorialDict.ContainsKeyAndValueIsNotNull("text") ? tutorialDict["text"].ToString() : string.Empty;

            // The carousel is hidden before the overlay is added so it does not show through.
            carousel.gameObject.SetActive(false);

            // Only the exact string battle picks the battle overlay; quest and any other value use
            // the quest overlay.
            switch (type)
            {
                case "battle":
                    prefab = Instantiate<ElementBase>(prefabTutorialOverlayBattle);
                    break;
                case "quest":
                default:
                    prefab = Instantiate<ElementBase>(prefabTutorialOverlayQuest);
                    break;
            }


            // Only a Valid prefab's Texts are used, and the first Text receives the message.
            var texts = prefab.Valid ? prefab.Texts : null;
            if (texts != null && texts.Length > 0)
            {
                texts[0].text = message;
                texts[0].gameObject.SetActive(!string.IsNullOrEmpty(message));
            }
            tutorialTransform = prefab.GetComponent<RectTransform>();
            // The overlay becomes a child of this Home object, with its offsets zeroed so it
            // stretches to the parent's anchors.
            tutorialTransform.SetParent(transform);
            tutorialTransform.localPosition = Vector3.zero;
            tutorialTransform.offsetMin = tutorialTransform.offsetMax = Vector2.zero;
            tutorialTransform.localScale = Vector3.one;
            // Placed last among its siblings so it draws above the rest of the home UI.
            tutorialTransform.SetAsLastSibling();

        }

        /// <summary>
        /// 辞書よりGoalsボタン情報をデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private void deserializeGoalsButton(IDictionary dictionary)
        {
            // Without goals_link the GoalsButton keeps its Inspector listeners unchanged.
            if (!dictionary.Contains("goals_link") || GoalsButton == null)
            {
                return;
            }

            // As in setBannerLink, Inspector listeners named LoadURL are switched off so only the
            // server link is followed.
            var persistentCount = GoalsButton.onClick.GetPersistentEventCount();
            for (int index = 0; index < persistentCount; index++)
            {
                if (GoalsButton.onClick.GetPersistentMethodName(index).Equals("LoadURL"))
                {
                    GoalsButton.onClick.SetPersistentListenerState(index, UnityEngine.Events.UnityEventCallState.Off);
                }
            }
            // The link is read from the payload when tapped and loaded without GetUri, so
            // goals_link must already be a complete URL.
            GoalsButton.onClick.AddListener(() =>
            {
                Controller.LoadUrl(Convert.ToString(dictionary["goals_link"]), null, true);
            });

        }

        /// <summary>
        /// 辞書よりGoalsポップアップをデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private void deserializeGoalsPopup(IDictionary dictionary)
        {
            // The Goals popup appears only when goals_popup_info is a dictionary.
            if (!dictionary.Contains("goals_popup_info") || !(dictionary["goals_popup_info"] is IDictionary))
            {
                return;
            }

            IDictionary GoalsPopupInfoDict = dictionary["goals_popup_info"] as IDictionary;

            // The comment is written only when comment, a button_info dictionary and all three UI
            // elements are present.
            if (GoalsPopupInfoDict.Contains("comment")
                && GoalsPopupCommentTextElement != null
                && GoalsPopupInfoDict.Contains("button_info")
                && GoalsPopupInfoDict["button_info"] is IDictionary
                && GoalsPopupButtonElement != null
                && GoalsPopupButtonTextElement != null
                )
            {
                GoalsPopupCommentTextElement.text = Convert.ToString(GoalsPopupInfoDict["comment"]);
                IDictionary buttonInfoDict = GoalsPopupInfoDict["button_info"] as IDictionary;
                // The dialog is shown only when button_info has both uri and text; otherwise just
                // the comment text has been written.
                if (buttonInfoDict.Contains("uri") && buttonInfoDict.Contains("text"))
                {
                    // The tap closes the Goals dialog and then navigates to the resolved uri.
                    GoalsPopupButtonElement.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            GoalsPopupDialogElement.Cancel();
                            Controller.LoadUrl(NetworkManager.GetUri(Convert.ToString(buttonInfoDict["uri"])), null, true);
                        });
                    GoalsPopupButtonTextElement.text = Convert.ToString(buttonInfoDict["text"]);

                    // The button label is server text, so localization is turned off. The player
                    // may also dismiss the dialog without tapping.
                    GoalsPopupDialogElement.InitParams.ShouldUseLocalization = false;
                    GoalsPopupDialogElement.Cancelable = true;

                    GoalsPopupDialogElement.Show();
                }
            }
        }

        /// <summary>
        /// 辞書よりメニューバナー情報をデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private void deserializeMenuBanner(IDictionary dictionary)
        {
            // Only the first dictionary in menu_banner is used, and it is shared through Banner
            // instead of being drawn here.
            if (!dictionary.Contains("banner_info") || !(dictionary["banner_info"] is IDictionary))
            {
                return;
            }

            IDictionary bannerInfoDict = dictionary["banner_info"] as IDictionary;
            if (bannerInfoDict.Contains("menu_banner") && bannerInfoDict["menu_banner"] is IList)
            {
                IList menuBannerArray = bannerInfoDict["menu_banner"] as IList;
                IDictionary menuBannerDict = null;
                // The loop breaks after the first dictionary entry, whether or not that entry had
                // thumb and uri.
                foreach (object menuBannerObject in (IEnumerable)menuBannerArray)
                {
                    if (!(menuBannerObject is IDictionary))
                    {
                        continue;
                    }

                    menuBannerDict = menuBannerObject as IDictionary;
                    // An entry missing thumb or uri still ends the loop, so no menu banner is
                    // registered in that case.
                    if (menuBannerDict.Contains("thumb") && menuBannerDict.Contains("uri"))
                    {
                        NetworkManagerSecured.Instance.Request(NetworkManager.GetBaseServer() + "img/unity/banner/" + langCode + "/" + Convert.ToString(menuBannerDict["thumb"]), (id, www) =>
                            {
                                if (www.error == null && www.texture != null)
                                {
                                    var texture2D = www.texture;
                                    Sprite sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), Vector2.zero);
                                    // The sprite and resolved link go to every banner tagged
                                    // global, so the menu banner appears wherever such banners
                                    // exist.
                                    Banner.SetBannersByTags(sprite, NetworkManager.GetUri(Convert.ToString(menuBannerDict["uri"])), new string[] { "global" });
                                }
                            });
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// 辞書よりフッター通知アイコンの情報をデシリアライズする。
        /// </summary>
        /// <param name="rootDictionary">辞書</param>
        private void deserializeFooterNotification(IDictionary rootDictionary)
        {
            // footer_notification is a list of sub-lists; sub-list i holds the notification
            // strings for footer button i.
            if (!rootDictionary.Contains("footer_notification"))
            {
                return;
            }

            List<object> notificationList = rootDictionary["footer_notification"] as List<object>;

            // At least three sub-lists are required, one each for the Explore, Card and Ally
            // menus; a shorter list changes nothing.
            if (notificationList == null || notificationList.Count < 3)
            {
                return;
            }

            ButtonSettingBase[] buttonSettings = null;
            buttonSettings = Controller.Footer.ButtonSettings;

            // Footer buttons are matched to sub-lists by index, and indexes past the list are
            // skipped.
            for (int i = 0; i < buttonSettings.Length; i++)
            {
                if (i >= notificationList.Count)
                {
                    continue;
                }

                List<object> sublist = notificationList[i] as List<object>;
                if (sublist == null)
                {
                    continue;
                }

                bool isAnythingNotifying = false;
                // Indexes 0, 1 and 2 map to the Explore, Card and Ally menus. Any higher index has
                // no menu and is skipped.
                SlidableMenu menu =
                    i == 0 ? Controller.GetMenu(Controller.MenuType.Explore) :
                    i == 1 ? Controller.GetMenu(Controller.MenuType.Card) :
                    i == 2 ? Controller.GetMenu(Controller.MenuType.Ally) : null;

                Text[] notifications = menu != null ? menu.Notifications : null;
                if (notifications == null)
                {
                    continue;
                }

                // Each string updates the menu's Text at the same position. Non-string entries and
                // positions past the sub-list are skipped.
                for (int j = 0; j < notifications.Length; j++)
                {
                    if (j >= sublist.Count)
                    {
                        continue;
                    }

                    string notification = sublist[j] as string;
                    if (notification == null)
                    {
                        continue;
                    }

                    if (notifications != null)
                    {
                        notifications[j].text = notification;
                    }

                    // An empty string still overwrites the text, but only a non-empty string marks
                    // the footer button as notifying.
                    if (notification != string.Empty)
                    {
                        isAnythingNotifying = true;
                    }
                }

                // The footer button's notification flag is set only when this index had a menu and
                // a sub-list. Example: sub-list ["", "New"] sets it to true, and ["", ""] sets it
                // to false.
                buttonSettings[i].Notification = isAnythingNotifying;
            }
        }

        /// <summary>
        /// 辞書よりフッター警告アイコンの情報をデシリアライズする。
        /// </summary>
        /// <param name="rootDictionary">辞書</param>
        private void deserializeFooterWarning(IDictionary rootDictionary)
        {
            // Follows the same layout as footer_notification, but each sub-list holds booleans
            // that show or hide warning icons.
            if (!rootDictionary.Contains("footer_warning"))
            {
                return;
            }

            List<object> warningList = rootDictionary["footer_warning"] as List<object>;

            // Fewer than three sub-lists leaves every warning icon and flag unchanged.
            if (warningList == null || warningList.Count < 3)
            {
                return;
            }

            ButtonSettingBase[] buttonSettings = null;
            buttonSettings = Controller.Footer.ButtonSettings;

            for (int i = 0; i < buttonSettings.Length; i++)
            {
                if (i >= warningList.Count)
                {
                    continue;
                }

                List<object> sublist = warningList[i] as List<object>;
                if (sublist == null)
                {
                    continue;
                }

                bool isAnythingWarning = false;
                // Uses the same index-to-menu mapping as the notification handler: 0 Explore, 1
                // Card, 2 Ally.
                SlidableMenu menu =
                    i == 0 ? Controller.GetMenu(Controller.MenuType.Explore) :
                    i == 1 ? Controller.GetMenu(Controller.MenuType.Card) :
                    i == 2 ? Controller.GetMenu(Controller.MenuType.Ally) : null;

                Text[] warnings = menu != null ? menu.Warnings : null;
                if (warnings == null)
                {
                    continue;
                }

                for (int j = 0; j < warnings.Length; j++)
                {
                    if (j >= sublist.Count)
                    {
                        continue;
                    }
                    // A value Convert.ToBoolean cannot handle leaves that icon as it was and does
                    // not count as a warning.
                    try
                    {
                        // Each parsed flag shows or hides the matching warning icon. Example:
                        // [false, true] hides icon 0, shows icon 1 and marks the footer button as
                        // warning.
                        bool warning = Convert.ToBoolean(sublist[j]);
                        warnings[j].gameObject.SetActive(warning);
                        if (warning)
                        {
                            isAnythingWarning = true;
                        }
                    }
                    catch
                    {

                    }
                }

                // The button's Warning flag is true if any parsed value in this sub-list was true.
                buttonSettings[i].Warning = isAnythingWarning;
            }
        }

        /// <summary>
        /// 辞書よりBGMをデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private void deserializeBgm(IDictionary dictionary)
        {
            // Without swc_bgm the current BGM keeps playing.
            if (!dictionary.Contains("swc_bgm"))
            {
                return;
            }

            // The value is passed to USnd.AudioManager.Play as a string key.
            USnd.AudioManager.Play(Convert.ToString(dictionary["swc_bgm"]));
        }

        /// <summary>
        /// 辞書よりギルドの情報をデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private void deserializeGuildInfo(Dictionary<string, object> dictionary)
        {
            // guild_info must be a string-keyed object; any other shape is treated the same as
            // having no guild.
            bool hasGuildInfo = dictionary.ContainsKey("guild_info") && dictionary["guild_info"] is Dictionary<string, object>;
            Dictionary<string, object> guildInfoDict = hasGuildInfo ? dictionary["guild_info"] as Dictionary<string, object> : null;
            // A guild needs a guild_id that is neither "0" nor empty, plus a guild_group_id key.
            // guild_id 0 therefore means no guild.
            bool hasGuildIDAndGroupID = guildInfoDict != null
                && guildInfoDict.ContainsKey("guild_id") && guildInfoDict["guild_id"].ToString() != "0" && !string.IsNullOrEmpty(guildInfoDict["guild_id"].ToString())
                && guildInfoDict.ContainsKey("guild_group_id");

            // Without a guild, both chat IDs are reset to "0" and chat checking is stopped, so no
            // earlier guild lingers.
            if (!hasGuildIDAndGroupID)
            {
                ChatManager.LegionID = ChatManager.LegionGroupID = "0";
                ChatManager.ShouldStopCheck = true;
                return;
            }

            // Checking is re-enabled before the IDs are set. Both IDs are stored as strings
            // exactly as ToString renders them.
            ChatManager.ShouldStopCheck = false;
            ChatManager.LegionID = guildInfoDict["guild_id"].ToString();
            ChatManager.LegionGroupID = guildInfoDict["guild_group_id"].ToString();

            bool iseu = false;
            // A missing or unparsable is_executive_user is treated as false.
            try
            {
                if (guildInfoDict.ContainsKey("is_executive_user"))
                {
                    iseu = Convert.ToBoolean(guildInfoDict["is_executive_user"]);
                }
            }
            catch
            {
                iseu = false;
            }
            ChatManager.IsExecutiveUser = iseu;
        }

        /// <summary>
        /// 辞書よりノーティスダイアログをデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private void deserializeNoticeDialog(IDictionary dictionary)
        {
            // Shows a server-driven alert only when notice_dialog_info is a dictionary. Fields
            // that are absent keep the defaults set below.
            if (dictionary.Contains("notice_dialog_info") && dictionary["notice_dialog_info"] is IDictionary)
            {
                IDictionary noticeDict = dictionary["notice_dialog_info"] as IDictionary;

                AlertDialog alertDialog = AlertDialog.Create();
                string title = string.Empty;
                string detail = string.Empty;
                AlertDialog.ButtonSettings negative = new AlertDialog.ButtonSettings();
                AlertDialog.ButtonSettings positive = new AlertDialog.ButtonSettings();
                AlertDialog.ButtonSettings neutral = new AlertDialog.ButtonSettings();
                bool cancelable = false;

                // The cancel mode is Dismiss for every notice dialog.
                alertDialog.CancelMode = Dialog.CancelModeType.Dismiss;

                if (noticeDict.Contains("title"))
                {
                    title = Convert.ToString(noticeDict["title"]);
                }
                if (noticeDict.Contains("detail"))
                {
                    detail = Convert.ToString(noticeDict["detail"]);
                }
                // Each button is parsed separately; a missing or malformed entry keeps its default
                // ButtonSettings.
                if (noticeDict.Contains("negative") && noticeDict["negative"] is IDictionary)
                {
                    negative = deserializeAlertDialogButtonInfo(noticeDict["negative"] as IDictionary);
                }
                if (noticeDict.Contains("positive") && noticeDict["positive"] is IDictionary)
                {
                    positive = deserializeAlertDialogButtonInfo(noticeDict["positive"] as IDictionary);
                }
                if (noticeDict.Contains("neutral") && noticeDict["neutral"] is IDictionary)
                {
                    neutral = deserializeAlertDialogButtonInfo(noticeDict["neutral"] as IDictionary);
                }
                // The key is read as calcelable, spelled exactly that way. When it is absent, the
                // dialog cannot be cancelled.
                if (noticeDict.Contains("calcelable"))
                {
                    cancelable = Convert.ToBoolean(noticeDict["calcelable"]);
                }

                alertDialog.Title = title;
                alertDialog.Detail = detail;
                alertDialog.NegativeButtonSettings = negative;
                alertDialog.PositiveButtonSettings = positive;
                alertDialog.NeutralButtonSettings = neutral;
                // All settings are applied before Show, so the dialog opens fully configured.
                alertDialog.Cancelable = cancelable;
                alertDialog.Show();
            }
        }

        /// <summary>
        /// 辞書よりローカル通知情報をデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private void deserializeLocalNotification(IDictionary dictionary)
        {
            // local_notification is a JSON string nested inside the payload, parsed on its own
            // here.
            if (dictionary.Contains("local_notification"))
            {
                string searizedString = Convert.ToString(dictionary["local_notification"]);
                // Text without double quotes gets quotes added. Example:
                // [{message:Hi,sec:[60,120]}] becomes [{"message":"Hi","sec":["60","120"]}] after
                // the replacements below.
                if (!searizedString.Contains("\""))
                {
                    searizedString = searizedString.Replace("{", "{\"");
                    searizedString = searizedString.Replace(":", "\":\"");
                    searizedString = searizedString.Replace(",", "\",\"");
                    searizedString = searizedString.Replace("[", "[\"");
                    searizedString = searizedString.Replace("]", "\"]");
                    searizedString = searizedString.Replace("[\"{", "[{");
                    searizedString = searizedString.Replace("}\"]", "}]");
                    searizedString = searizedString.Replace("\"[", "[");
                    searizedString = searizedString.Replace("\"{\"", "{\"");
                    searizedString = searizedString.Replace("}\"", "}");
                }
                
                // Anything that does not parse to a list ends the method before existing
                // notifications are cleared.
                IList localNotificationArray = Json.Deserialize(searizedString) as IList;

                if (localNotificationArray == null)
                {
                    return;
                }

                // Every pending local notification is removed before registering the new set, so
                // the payload replaces rather than adds.
                NotificationsPlugin.GetInstance<SwfcNotificationsPlugin>().RemoveAllLocalNotification();
                // IDs run across all entries. Entries with sec [60,120] and [300] register IDs 0,
                // 1 and 2.
                int counter = 0;
                foreach (object localNotificationObject in localNotificationArray)
                {
                    IDictionary localNotificationDict = localNotificationObject as IDictionary;
                    if (localNotificationDict == null)
                    {
                        continue;
                    }
                    if (!localNotificationDict.Contains("message") || !(localNotificationDict["message"] is string))
                    {
                        continue;
                    }
                    if (!localNotificationDict.Contains("sec") || !(localNotificationDict["sec"] is IList))
                    {
                        continue;
                    }

                    string message = localNotificationDict["message"] as string;
                    IList secArray = localNotificationDict["sec"] as IList;
                    // One notification is registered per delay. Quoted numbers such as "60" still
                    // convert through Convert.ToInt32.
                    foreach (object sec in secArray)
                    {
                        int seconds = Convert.ToInt32(sec);
                        NotificationsPlugin.GetInstance<SwfcNotificationsPlugin>().RegisterLocalNotification(counter, seconds, message);
                        counter++;
                    }
                }
            }
        }

        /// <summary>
        /// 辞書よりAlertダイヤログボタン情報をデシリアライズする。
        /// </summary>
        /// <param name="dict">辞書</param>
        private AlertDialog.ButtonSettings deserializeAlertDialogButtonInfo(IDictionary dict)
        {
            // Starts disabled, so a button dictionary without a true enabled flag and a label
            // yields a hidden button.
            AlertDialog.ButtonSettings settings = new AlertDialog.ButtonSettings();
            settings.Enabled = false;
            // Both enabled and label are required. A true enabled flag without a label still
            // leaves the button disabled.
            if (dict.Contains("enabled") && Convert.ToBoolean(dict["enabled"]) && dict.Contains("label"))
            {
                settings.Label = Convert.ToString(dict["label"]);
                settings.Enabled = true;
                // uri takes precedence over otherApplication. With neither, the button is enabled
                // but OnClick is left at its default.
                if (dict.Contains("uri"))
                {
                    settings.OnClick = () =>
                        {
                            Controller.LoadUrl(NetworkManager.GetUri(Convert.ToString(dict["uri"])), null, true);
                        };
                }
                else if (dict.Contains("otherApplication"))
                {
                    settings.OnClick = () =>
                        {
                            // otherApplication is handed to Application.OpenURL, leaving the app
                            // instead of navigating inside it.
                            Application.OpenURL(Convert.ToString(dict["otherApplication"]));
                        };
                }
                // se is optional and is stored on the button settings as a string.
                if (dict.Contains("se"))
                {
                    settings.SE = Convert.ToString(dict["se"]);
                }
            }
            return settings;
        }

        /// <summary>
        /// 辞書より背景情報をデシリアライズする。
        /// </summary>
        /// <param name="dictionary">辞書</param>
        private IEnumerator deserializeBackground(IDictionary dictionary)
        {
            // The background changes only when background_info has a thumb and the background
            // Image is assigned.
            if (!dictionary.Contains("background_info") || !(dictionary["background_info"] is IDictionary))
            {
                yield break;
            }

            IDictionary backgroundDict = dictionary["background_info"] as IDictionary;
            if (!backgroundDict.Contains("thumb") || background == null)
            {
                yield break;
            }

            string tmpImg = Convert.ToString(backgroundDict["thumb"]);
            // A thumb equal to the one already recorded is skipped, avoiding a second download of
            // the same image.
            if (tmpImg == backgroundImg)
            {
                yield break;
            }

            string path = "img/" + tmpImg;
            string filename = AssetBundleManager.GetFilenameByUrl(path);
            string url = AssetBundleManager.GetUrlByFilename(filename);

            // Loads through the same asset bundle steps as the leader card, waiting frame by frame
            // while the status is Access.
            AssetBundleManager.Request(url, 300, string.Empty);
            while (AssetBundleManager.GetStatus(url) == AssetBundleManager.Status.Access)
            {
                yield return null;
            }
            if (AssetBundleManager.GetStatus(url) == AssetBundleManager.Status.Finished)
            {
                AssetBundle ab = AssetBundleManager.GetAssetBundle(url);
                Texture2D tex = ab.LoadMainAsset<Texture2D>();
                background.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
            }

            // The thumb is recorded after the attempt whether or not the download finished, so a
            // repeat of the same thumb is skipped afterwards.
            backgroundImg = tmpImg;
            AssetBundleManager.Release(url);
        }

        /// <summary>
        /// スタートメソッド。
        /// </summary>
        private void Start()
        {
            // The language must be known before any banner request, because banner image URLs
            // include langCode.
            langCode = SystemData.GetLanguage();

            // StartProcessing is paired with an EndProcessing call in each of the three request
            // callbacks below.
            Controller.SetContentArea(false, true);
            Controller.StartProcessing();

            ////戻る処理
            Controller.OnBackPressed += () =>
            {
                // Back on the home screen asks whether to quit rather than going to another
                // screen.
                Controller.ConfirmToQuit();
            };

            // The news template is hidden until deserializeNews fills and clones it. The
            // announcement template is made visible, and square banner slots stay hidden until
            // their data is applied.
            playerUpdate.gameObject.SetActive(false);
            admin.gameObject.SetActive(true);
            foreach (SquareBanner bannerElement in squareBanners)
            {
                bannerElement.gameObject.SetActive(false);
            }


            // One request combines the home and unity/home actions. The three callbacks handle a
            // response, an error, and a timeout.
            NetworkManagerSecured.Instance.Request(NetworkManager.GetUri("api/unity?act1=/home/home&act2=/unity/home"), (id, www) =>
                {
                    IDictionary dict = null;
                    if (!string.IsNullOrEmpty(www.text))
                    {
                        dict = Json.Deserialize(www.text) as IDictionary;
                    }
                    if (dict != null)
                    {
                        bool isError = false;
                        string message = string.Empty;
                        // MiniJSON parses integers as long, so code is read only when it has that
                        // type.
                        if (dict.Contains("code") && dict["code"] is long)
                        {
                            int code = Convert.ToInt32(dict["code"]);
                            // A code of 300 or more is an error. The message key, if present, is
                            // looked up in localization.
                            if (code >= 300)
                            {
                                isError = true;
                            }
                            if (dict.Contains("message") && dict["message"] is string)
                            {
                                message = Convert.ToString(dict["message"]);
                            }
                        }

                        if (isError)
                        {
                            createErrorDialog();
                            // The server message is used as a localization key, with the generic
                            // network error text as the fallback.
                            errorDialog.Detail = LocalizationManager.Instance.GetValue(message, false, LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_COMMUNICATION"));
                            errorDialog.Show();
                        }
                        else
                        {
                            // An empty or missing code, or a code below 300, counts as success and
                            // the payload is applied.
                            deserialize(dict);
                        }
                    }
                    else
                    {
                        createErrorDialog();
                        errorDialog.Detail = LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_COMMUNICATION");
                        errorDialog.Show();
                    }

                    // Processing ends after the payload is applied or an error dialog is shown,
                    // though images and coroutines may still be loading.
                    Controller.EndProcessing();
                }, id =>
                {
                    // The error callback shows the generic communication message, and Retry
                    // reloads the home page.
                    createErrorDialog();
                    errorDialog.Detail = LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_COMMUNICATION");
                    errorDialog.Show();
                    Controller.EndProcessing();
                }, id =>
                {
                    // The timeout callback uses the timeout message and otherwise behaves like the
                    // error callback.
                    createErrorDialog();
                    errorDialog.Detail = LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_TIMEOUT");
                    errorDialog.Show();
                    Controller.EndProcessing();
                });
        }

        /// <summary>
        /// 終了メソッド。
        /// </summary>
        private void OnDestroy()
        {
            // Releases every asset bundle when the home screen is destroyed, including any still
            // held after a coroutine was cut short.
            AssetBundleManager.ReleaseAll();
        }
    }
}
