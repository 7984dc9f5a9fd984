/*
 * Drives the home screen. Start requests the home API payload and deserializes it with MiniJSON;
 * when App.Controller.IsAvailable is false, the inspector's test JSON replaces the response text.
 * The result either opens one shared error dialog or goes to parseAndApplyUserData. That method
 * passes the same dictionary to a chain of get* routines, each of which reads one section and
 * writes into the serialized UI references; most return false when keys or references are missing.
 * Fields set early in parsing (multiLanguageConfigDict, langCode, forcePoint, LightSideFlag) are
 * read by later routines and coroutines, so the call order matters. The is_tutorial flag chooses a
 * tutorial branch or the normal branch of news, banners, popups and badges.
 */
using UnityEngine;
using System.Collections;
using JALVABEX.AssetBundle;

namespace JALVABEX.Home
{
	public class Home : MonoBehaviour
	{
		/// <summary>
		/// Deserialized in the OnDone handler in place of the response text, and only when
		/// App.Controller.IsAvailable is false. The network request still has to reach OnDone
		/// before this asset is read.
		/// </summary>
		[Tooltip("テスト用JSON デバイス上では適用されません")]
		[Header("■テスト用JSON")]
		public TextAsset JsonTestLocation;
		/// <summary>
		/// Its renderer receives the downloaded leader card texture through a MaterialPropertyBlock
		/// in getLeaderCard. If it is null, that coroutine exits before starting any download.
		/// </summary>
		[Tooltip("カードGameObject")]
		[Header("■コンテンツに関する設定項目")]
		public GameObject GameObjectPlayerCard;
		/// <summary>
		/// Deactivated only after the leader card asset bundle reaches Finished. A failed download
		/// leaves it active.
		/// </summary>
		[Tooltip("カード読み込みGameObject")]
		public GameObject GameObjectLeaderCardLoadingSpinner;
		/// <summary>
		/// getPlayer sets anchoredPosition.x to the force ratio times 157 and keeps the current y,
		/// so the indicator moves left for negative force points and right for positive ones.
		/// </summary>
		[Tooltip("フォースインジケーター(ピカピカ)RectTransform")]
		public RectTransform RectTransformForceRatio;
		[Tooltip("フォース名を適用するText")]
		public UnityEngine.UI.Text TextForceName;
		[Tooltip("コールサインを適用するText")]
		public UnityEngine.UI.Text TextPlayerCallsign;
		[Tooltip("告知を適用するText")]
		public UnityEngine.UI.Text TextAnnouncement;
		[Tooltip("告知バッジGameObject")]
		public GameObject GameObjectAnnouncementBadge;
		[Tooltip("告知バッジText")]
		public UnityEngine.UI.Text TextAnnouncementBadge;
		[Tooltip("レベルを適用するText")]
		public UnityEngine.UI.Text TextLevel;
		[Tooltip("経験値EXPを適用するText")]
		public UnityEngine.UI.Text TextExperience;
		/// <summary>
		/// Its width is multiplied by the experience ratio, based on whatever width it has when the
		/// payload arrives. A 200-wide bar with 30 of 120 EXP becomes 50 wide.
		/// </summary>
		[Tooltip("EXPゲージの中身のRectTransform")]
		public RectTransform RectTransformExperienceGaugeFilled;
		[Tooltip("EPを適用するText")]
		public UnityEngine.UI.Text TextEP;
		[Tooltip("EPゲージの中身のRectTransform")]
		public RectTransform RectTransformEPGaugeFilled;
		[Tooltip("BPを適用するText")]
		public UnityEngine.UI.Text TextBP;
		[Tooltip("BPゲージの中身のRectTransform")]
		public RectTransform RectTransformBPGaugeFilled;
		[Tooltip("APを適用するText")]
		public UnityEngine.UI.Text TextAP;
		[Tooltip("クレジットを適用するText")]
		public UnityEngine.UI.Text TextCredit;
		[Tooltip("クリスタル所持数を適用するText")]
		public UnityEngine.UI.Text TextCrystal;
		[Tooltip("バトルストレングスを適用するText")]
		public UnityEngine.UI.Text TextDeckScore;
		/// <summary>
		/// Holds a second template row and its button and texts for the news dialog. getNewsList
		/// clones that template once per news item and then destroys it.
		/// </summary>
		[Header("■ニュースダイアログに関する設定項目")]
		public NewsDialogSettings NewsDialog = new NewsDialogSettings();
		[Tooltip("ニュースダイアログ")]
		public App.Dialog DialogNews;
		/// <summary>
		/// Used as a template: its Text is set, it is cloned under its own parent for each news
		/// item, and it is destroyed after the loop.
		/// </summary>
		[Tooltip("ニュースの要素の1つ")]
		public GameObject GameObjectNewsElement;
		[Tooltip("ニュースの要素の文言Text")]
		public UnityEngine.UI.Text TextNewsElement;
		[Tooltip("ニュースバッジGameObject")]
		public GameObject GameObjectNewsUpdatesBadgeCount;
		[Tooltip("ニュースバッジText")]
		public UnityEngine.UI.Text TextNewsUpdatesBadgeCount;
		[Tooltip("リーグバッジImage")]
		public UnityEngine.UI.Image ImageLeagueBattleClassInsignia;
		
		/// <summary>
		/// The inbox and goals objects get badges through App.Badge in getBadgeInformation.
		/// OnDestroy unregisters both.
		/// </summary>
		[Header("■バッジをつけるGameObject")]
		public BadgedGameObjects badgedGameObjects = new BadgedGameObjects();

		[Header("■リーダーカード詳細")]
		[Tooltip("リーダーカードLL画像")]
		public UnityEngine.UI.Image LeaderCardDetailImageElement;
		[Tooltip("リーダーカードATK")]
		public UnityEngine.UI.Text LeaderCardDetailAtkText;
		[Tooltip("リーダーカードDEF")]
		public UnityEngine.UI.Text LeaderCardDetailDefText;
		[Tooltip("リーダーカード変更ボタンテキスト")]
		public UnityEngine.UI.Text LeaderCardDetailChangeText;

		/// <summary>
		/// Exactly one of this pair is active after getPlayer reads force_pt. getEventBackground
		/// also searches the active one for a child named BackgroundLight or BackgroundDark.
		/// </summary>
		[Tooltip("ライトサイド時")]
		[Header("■サイド別に表示/非表示するGameObject群")]
		public GameObject GameObjectActivedWhenLightSide;
		[Tooltip("ダークサイド時")]
		public GameObject GameObjectActivedWhenDarkSide;

		[Header("■Goalsボタン")]
		[Tooltip("Goalsボタン")]
		public UnityEngine.UI.Button GoalsButton;
		
		/// <summary>
		/// Hidden by getTutorialBalloon (except for the gacha step) and by getGoalsBalloon whenever
		/// a goals balloon is shown.
		/// </summary>
		[Header("■カルーセルバナーに関する設定項目")]
		public GameObject GameObjectCarousel;
		/// <summary>
		/// Activated by getSquareBanner for type "1" (start), "2" (end), "3" (next) and "4" (start
		/// and end). Each must have a child named Label holding a Text.
		/// </summary>
		[Tooltip("四角バナースタート要素")]
		public GameObject GameObjectSquareBannerStart;
		[Tooltip("四角バナーエンド要素")]
		public GameObject GameObjectSquareBannerEnd;
		[Tooltip("四角バナーネクスト要素")]
		public GameObject GameObjectSquareBannerNext;
		/// <summary>
		/// Filled in place, not cloned: getSquareBanner calls setBanner with no parent, and the
		/// template object is activated only once its image has downloaded.
		/// </summary>
		[Header("■四角バナーに関する設定項目")]
		public BannerSettings SquareBanner = new BannerSettings();
		
		
		/// <summary>
		/// Template cloned under its own parent once per button banner entry. getButtonBanner
		/// destroys it afterwards.
		/// </summary>
		public BannerSettings ButtonBanner = new BannerSettings();
		[Header("■ボタンバナーに関する設定項目")]
		[Tooltip("ボタンバナーダイアログ")]
		public App.Dialog DialogButtonBanner;
		
		/// <summary>
		/// Shown only when at least one daily popup banner entry was processed and no event popup
		/// was shown first.
		/// </summary>
		[Header("■デイリーポップアップに関する設定項目")]
		[Tooltip("デイリーポップアップの親要素")]
		public App.Dialog DialogDailyPopup;
		[Tooltip("デイリーポップアップの子要素")]
		public BannerSettings DailyPopup = new BannerSettings();
		
		/// <summary>
		/// Filled in place from the first complete event popup entry; that single entry decides the
		/// image, message, date and link.
		/// </summary>
		[Tooltip("イベントポップアップの親要素")]
		[Header("■イベントポップアップに関する設定項目")]
		public App.Dialog DialogEventPopup;
		[Tooltip("イベントポップアップの子要素")]
		public BannerSettings EventPopup = new BannerSettings();
		[Tooltip("イベントポップアップ日付表示")]
		public UnityEngine.UI.Text EventPopupDateTextElement;
		[Tooltip("イベントポップアップボタン文言")]
		public UnityEngine.UI.Text EventPopupButtonTextElement;
		
		
		/// <summary>
		/// getTutorialBalloon fills the comment, positions the arrow with setMenuArrow and then
		/// activates the balloon.
		/// </summary>
		[Header("■Tutorialバルーンに関する設定項目")]
		[Tooltip("Tutorialのゲームオブジェクト要素")]
		public GameObject TutorialGameObjectElement;
		[Tooltip("Tutorialの要素のコメントText")]
		public UnityEngine.UI.Text TutorialCommentTextElement;
		[Tooltip("Tutorialの矢印のゲームオブジェクト要素")]
		public GameObject TutorialArrowGameObjectElement;
		
		/// <summary>
		/// getGoalsBalloon fills the title/comment, colors the image by reward kind, points the
		/// arrow and then activates the balloon.
		/// </summary>
		[Tooltip("Goalsのゲームオブジェクト要素")]
		[Header("■Goalsバルーンに関する設定項目")]
		public GameObject GoalsGameObjectElement;
		[Tooltip("Goalsの画像要素")]
		public UnityEngine.UI.Image GoalsImageElement;
		[Tooltip("Goalsの要素のタイトルText")]
		public UnityEngine.UI.Text GoalsTitleTextElement;
		[Tooltip("Goalsの要素のコメントText")]
		public UnityEngine.UI.Text GoalsCommentTextElement;
		[Tooltip("Goalsの矢印のゲームオブジェクト要素")]
		public GameObject GoalsArrowGameObjectElement;
		
		
		/// <summary>
		/// getSessionError fills its children named Title and Text from multiLanguageConfigDict and
		/// activates it.
		/// </summary>
		[Header("■セッション切れ復帰ポップアップに関する設定項目")]
		public GameObject SessionErrorPopup;

		/// <summary>
		/// getTutorialBalloon activates one of these two overlays: the except-gacha one for the
		/// gacha step, the all one for every other step.
		/// </summary>
		[Header("■オーバーレイ")]
		public GameObject OverlayExceptGachaGameObject;
		public GameObject OverlayAllGameObject;


		/// <summary>
		/// Set from info.force_pt in getPlayer and then divided by force_pt_max. It stays 0 when
		/// force_pt is absent, which places the indicator at the centre.
		/// </summary>
		private int forcePoint;
		/// <summary>
		/// Defaults to true and is overwritten in getPlayer. getEventBackground reads it later to
		/// choose the light or dark background child.
		/// </summary>
		private bool LightSideFlag = true;
		
		/// <summary>
		/// Created lazily by createErrorDialog and reused, so repeated failures reuse one dialog
		/// and only change its Detail text.
		/// </summary>
		private App.AlertDialog errorDialog;
		
		/// <summary>
		/// Set only when the payload has multi_language_config as a dictionary; otherwise it stays
		/// null. Localized strings for the leader button, session popup, tutorial and goals
		/// balloons are read from it.
		/// </summary>
		private System.Collections.IDictionary multiLanguageConfigDict;
		/// <summary>
		/// Defaults to "en" when lang_code is absent. It is used as a path segment in every banner
		/// image URL, for example img/unity/banner/en/&lt;thumb&gt;.
		/// </summary>
		private string langCode;
		
		#region Life-Cycle

		/// <summary>
		/// Runs once. It holds the loading scene, installs the back-button handler and sends the
		/// home request. Each of the three callbacks ends with FinishLoadingScene, so the loading
		/// scene is released on success, failure and disposal alike.
		/// </summary>
		void Start()
		{
			App.Controller.KeepLoadingScene();
			App.Controller.OnBackPressed += delegate()
			{
				// 確認ダイアログを表示する
				App.Controller.ConfirmToQuit();
			};
			if(TextNewsElement != null)
			{
				TextNewsElement.text = Core.Localization.GetValue("UNITY_CLIENT_LOADING");
			}
			// The home API URL is built twice, once here and once for the log line. The third
			// argument is 60.0f, and the OnDisposed handler below reports a network timeout.
			Util.WWWClient wwwClient = new Util.WWWClient(this, Core.NetworkManager.GetUri(Core.NetworkManager.GetApiUrl("home")), 60.0f);
			Debug.Log(Core.NetworkManager.GetUri(Core.NetworkManager.GetApiUrl("home")));
			wwwClient.OnDone = delegate(WWW www)
			{
				Debug.Log("RESULT -------------------------------------------------------\n"+www.text+"\n-----------------------------------------------------");
				// 結果のデシリアライズ
				System.Collections.IDictionary dictionary = null;
				// On device the response text is used, and an empty text leaves dictionary null.
				// Otherwise the test JSON is used and the response is ignored.
				if(App.Controller.IsAvailable)
				{
					if(!string.IsNullOrEmpty(www.text))
					{
						// The as-cast gives null for a JSON array or scalar root, which then takes
						// the same error path as a failed parse.
						dictionary = MiniJSON.Json.Deserialize(www.text) as System.Collections.IDictionary;
					}
				}
				else
				{
					Debug.Log("Local -------------------------------------------------------\n"+JsonTestLocation.text+"\n-----------------------------------------------------");
					dictionary = MiniJSON.Json.Deserialize(JsonTestLocation.text) as System.Collections.IDictionary;
				}

				if(dictionary != null)
				{
					Debug.Log("JSONデシリアライズ成功.");
					// エラーの処理
					bool hasError = false;
					string errorMessageKey = string.Empty;
					// The code is checked only when MiniJSON boxed it as a long (an integer
					// literal). A code sent as a string or with a fraction is ignored, so hasError
					// stays false. For example, 200 passes and 401 shows the error dialog.
					if(dictionary.Contains("code") && dictionary["code"] is long)
					{
						int code = System.Convert.ToInt32(dictionary["code"]);
						if(code >= 300)
						{
							hasError = true;
						}
						if(dictionary.Contains("message") && dictionary["message"] is string)
						{
							errorMessageKey = System.Convert.ToString(dictionary["message"]);
							
						}
					}
					if(hasError)
					{
						// The server's message is looked up as a localization key, with the
						// generic network-communication message passed as the third argument.
						createErrorDialog();
						errorDialog.Detail = Core.Localization.GetValue(errorMessageKey, false, Core.Localization.GetValue("UNITY_CLIENT_ERROR_NETWORK_COMMUNICATION"));
						errorDialog.Show();
					}
					else
					{
						// Debug buttons are enabled only when the payload says is_debug and the
						// build is also a development build.
						if(dictionary.Contains("is_debug"))
						{
							App.Controller.SetDebugButtonsActived(System.Convert.ToBoolean(dictionary["is_debug"]) && UnityEngine.Debug.isDebugBuild);
						}
						// The combined success value from parsing is discarded here, so a partly
						// filled payload still finishes loading silently.
						parseAndApplyUserData(dictionary);
					}					
				}
				else
				{
					Debug.LogWarning("JSONデシリアライズ失敗.");
					createErrorDialog();
					errorDialog.Detail = Core.Localization.GetValue("UNITY_CLIENT_ERROR_NETWORK_COMMUNICATION");
					errorDialog.Show();
				}
				
				// Reached after both the error and the success branches, so the loading scene ends
				// even while the error dialog is showing.
				App.Controller.FinishLoadingScene();
			};
			// OnDisposed reports a timeout and releases the loading scene.
			wwwClient.OnDisposed = delegate()
			{
				createErrorDialog();
				errorDialog.Detail = Core.Localization.GetValue("UNITY_CLIENT_ERROR_NETWORK_TIMEOUT");
				errorDialog.Show();
				
				App.Controller.FinishLoadingScene();
			};
			// OnFail shows the generic communication error and releases the loading scene.
			wwwClient.OnFail = delegate(WWW www)
			{
				createErrorDialog();
				errorDialog.Detail = Core.Localization.GetValue("UNITY_CLIENT_ERROR_NETWORK_COMMUNICATION");
				errorDialog.Show();
				
				App.Controller.FinishLoadingScene();
			};
			wwwClient.Request();
		}

		/// <summary>
		/// Builds the error dialog once; later calls return at once. OK loads the Opening scene,
		/// Retry reloads the home content URL, the neutral button is disabled, and the dialog
		/// cannot be cancelled, so the user must choose one of the two.
		/// </summary>
		private void createErrorDialog()
		{
			if(errorDialog != null)
			{
				return;
			}
			errorDialog = App.AlertDialog.Create();
			errorDialog.Title = Core.Localization.StringConsts.Error;
			errorDialog.NegativeButtonSettings = new App.AlertDialog.ButtonSettings(true, Core.Localization.StringConsts.OK, delegate() {
				App.Controller.LoadScene("Opening", null, true, false);
			});
			errorDialog.NeutralButtonSettings = new App.AlertDialog.ButtonSettings(false, string.Empty, null);
			errorDialog.PositiveButtonSettings = new App.AlertDialog.ButtonSettings(true, Core.Localization.StringConsts.Retry, delegate() {
				App.Controller.LoadUrl(Core.NetworkManager.GetUri(Core.NetworkManager.GetContentUrl("home::home")));
			});
			errorDialog.Cancelable = false;
		}

		/// <summary>
		/// Each section is written as success = get...(dictionary) &amp;&amp; success, with the
		/// call on the left. Every routine therefore runs even after an earlier one fails, and
		/// success ends up as the AND of all results. multiLanguageConfigDict and langCode are set
		/// first because later routines read them.
		/// </summary>
		private bool parseAndApplyUserData(System.Collections.IDictionary dictionary)
		{
			bool success = true;
			if(dictionary.Contains("multi_language_config"))
			{
				multiLanguageConfigDict = dictionary["multi_language_config"] as System.Collections.IDictionary;
			}
			if(dictionary.Contains("lang_code"))
			{
				langCode = System.Convert.ToString(dictionary["lang_code"]);
			}
			else
			{
				langCode = "en";
			}
			// The coroutine runs until its first yield, after starting the bundle request. It then
			// continues across frames while the synchronous routines below fill the rest of the
			// UI.
			StartCoroutine(getLeaderCard(dictionary));
			success = getPlayer(dictionary) && success;
			success = getLeaderCardDetail(dictionary) && success;
			success = getHeaderPlayer(dictionary) && success;
			success = getBattleStrength(dictionary) && success;
			success = getCrystal(dictionary) && success;
			success = getFooterLockInformation (dictionary) && success;
			success = getOtherGamesUrl(dictionary) && success;
			success = getBgm(dictionary) && success;
			success = getGoalsButton(dictionary) && success;
			success = getNoticeDialog(dictionary) && success;
			success = getLocalNotification(dictionary) && success;
			
			// A payload without is_tutorial still gets every common section above, but neither
			// branch below runs and the method returns false.
			if(!dictionary.Contains("is_tutorial"))
			{
				return false;
			}
			
			//チュートリアル用
			if(System.Convert.ToBoolean(dictionary["is_tutorial"]))
			{
				success = getTutorialBalloon(dictionary) && success;
				success = getCarouselBanner(dictionary) && success;
			}
			else
			{
				//通常時
				
				success = getNewsList(dictionary) && success;
				// The announcement badge count is applied before the list, but the two are
				// independent: getMdsListNum reads mds_list_num and getMdsList reads mds_list.
				success = getMdsListNum(dictionary) && success;
				success = getMdsList(dictionary) && success;
				
				// The four banner routines each re-read banner_info on their own, so a missing
				// sub-list affects only its own routine.
				success = getCarouselBanner(dictionary) && success;
				success = getSquareBanner(dictionary) && success;
				success = getButtonBanner(dictionary) && success;
				success = getMenuBanner(dictionary) && success;
				
				success = getPopup(dictionary) && success;
				success = getGoalsBalloon(dictionary) && success;
				
				success = getSessionError(dictionary) && success;
				
				// Started after getPlayer has run, so LightSideFlag already reflects force_pt when
				// the coroutine picks the background child.
				StartCoroutine(getEventBackground(dictionary));

				
				// Badges and footer alerts are applied last in the normal branch; the tutorial
				// branch never sets them.
				success = getBadgeInformation(dictionary) && success;
				success = getFooterBadgeAlertInformation(dictionary) && success;
			}
			
			return success;
		}
		
		//プレイヤーデータを取得する
		private bool getPlayer(System.Collections.IDictionary dictionary)
		{
			// Returns false without touching the UI when player is absent or not an object.
			// Otherwise each field is applied on its own, so one missing key or reference sets
			// success false but the rest are still written.
			if(!dictionary.Contains("player") || !(dictionary["player"] is System.Collections.IDictionary))
			{
				return false;
			}
			bool success = true;
			System.Collections.IDictionary playerDict = dictionary["player"] as System.Collections.IDictionary;
			
			if(playerDict.Contains("name") && TextPlayerCallsign != null)
			{
				TextPlayerCallsign.text = System.Convert.ToString(playerDict["name"]);
			}
			else
			{
				success = false;
			}
			
			if(playerDict.Contains("level") && TextLevel != null)
			{
				TextLevel.text = System.Convert.ToString(playerDict["level"]);
			}
			else
			{
				success = false;
			}
			
			// The hp pair drives the EP text and gauge as doubles. hp 45 and hp_max 60 show "45 /
			// 60" and scale the current gauge width by 0.75.
			if(playerDict.Contains("hp") && playerDict.Contains("hp_max") && TextEP != null && RectTransformEPGaugeFilled != null)
			{
				double ep = System.Convert.ToDouble(playerDict["hp"]);
				double epMax = System.Convert.ToDouble(playerDict["hp_max"]);
				TextEP.text = System.Convert.ToString(ep) + " / " + System.Convert.ToString(epMax);
				RectTransformEPGaugeFilled.sizeDelta = new Vector2((float)(ep / epMax) * RectTransformEPGaugeFilled.sizeDelta.x, RectTransformEPGaugeFilled.sizeDelta.y);
			}
			else
			{
				success = false;
			}
			
			
			
			// The amp pair drives the BP display as ints, with float division for the gauge. amp 3
			// and amp_max 5 show "3 / 5" and scale the width by 0.6.
			if(playerDict.Contains("amp") && playerDict.Contains("amp_max") && TextBP != null && RectTransformBPGaugeFilled != null)
			{
				int bp = System.Convert.ToInt32(playerDict["amp"]);
				int bpMax = System.Convert.ToInt32(playerDict["amp_max"]);
				TextBP.text = System.Convert.ToString(bp) + " / " + System.Convert.ToString(bpMax);
				RectTransformBPGaugeFilled.sizeDelta = new Vector2((float)bp / (float)bpMax * RectTransformBPGaugeFilled.sizeDelta.x, RectTransformBPGaugeFilled.sizeDelta.y);
			}
			else
			{
				success = false;
			}
			
			if(playerDict.Contains("friend_point") && TextAP != null)
			{
				TextAP.text = System.Convert.ToString(playerDict["friend_point"]);
			}
			else
			{
				success = false;
			}
			
			if(playerDict.Contains("money") && TextCredit != null)
			{
				TextCredit.text = System.Convert.ToString(playerDict["money"]);
			}
			else
			{
				success = false;
			}
			
			//リーグ
			if(playerDict.Contains("league_battle") && playerDict["league_battle"] is System.Collections.IDictionary)
			{
				// The class id is padded to two digits for the insignia file name, so 7 requests
				// insignia_07_ms.png. The image is activated only when that download completes.
				// Zero or a negative id hides it. A player with no league_battle also hides it,
				// and only a missing image reference counts as failure.
				System.Collections.IDictionary leagueBattleDict = (System.Collections.IDictionary) playerDict["league_battle"];
				if(leagueBattleDict.Contains("class_id") && ImageLeagueBattleClassInsignia != null)
				{
					int classId = System.Convert.ToInt32(leagueBattleDict["class_id"]);
					Debug.Log(classId);
					if(classId > 0)
					{
						new Util.WWWClient(this, Core.NetworkManager.GetBaseServer() + "img/league/insignia/insignia_" + classId.ToString().PadLeft(2, '0') + "_ms.png") { OnDone = delegate(WWW www) {
							
							ImageLeagueBattleClassInsignia.sprite = Sprite.Create(www.texture, new Rect(0,0,www.texture.width,www.texture.height), Vector2.zero);								
							ImageLeagueBattleClassInsignia.gameObject.SetActive(true);
						} }.Request();
					}
					else
					{
						ImageLeagueBattleClassInsignia.gameObject.SetActive(false);
					}
				}
				else
				{
					success = false;
				}
			}
			else if(ImageLeagueBattleClassInsignia != null)
			{
				ImageLeagueBattleClassInsignia.gameObject.SetActive(false);
			}
			else
			{
				success = false;
			}
			
			
			
			
			
			// info supplies the force name, the force points (whose sign picks light or dark side)
			// and the maximum used for the indicator position.
			if(playerDict.Contains("info") && playerDict["info"] is System.Collections.IDictionary)
			{
				System.Collections.IDictionary infoDict = (System.Collections.IDictionary) playerDict["info"];
				if(infoDict.Contains("degree_name") && TextForceName != null)
				{
					TextForceName.text = System.Convert.ToString(infoDict["degree_name"]);
				}
				else
				{
					success = false;
				}
				if(infoDict.Contains("force_pt"))
				{
					forcePoint = System.Convert.ToInt32(infoDict["force_pt"]);
					// Zero counts as light side. SideColor.Side and both side objects are switched
					// together from this one test.
					bool isLightSide = forcePoint >= 0;
					LightSideFlag = isLightSide;
					SideColor.Side = isLightSide ? SideColor.SideType.LightSide : SideColor.SideType.DarkSide;
					if(GameObjectActivedWhenLightSide != null && GameObjectActivedWhenDarkSide != null)
					{
						GameObjectActivedWhenLightSide.SetActive(isLightSide);
						GameObjectActivedWhenDarkSide.SetActive(!isLightSide);
					}
					else
					{
						success = false;
					}
				}
				else
				{
					success = false;
				}
				if(infoDict.Contains("force_pt_max"))
				{
					// forcePoint is an int divided by a float, so the division is fractional.
					// force_pt -300 with force_pt_max 600 gives -0.5 and an x of -78.5; a ratio of
					// 1 gives 157.
					float forcePointMax = (float)System.Convert.ToDouble(infoDict["force_pt_max"]);
					float forceRatio = forcePoint / forcePointMax;
					const int ForceRatioMax = 157;
					if(RectTransformForceRatio != null)
					{
						RectTransformForceRatio.anchoredPosition = new Vector2(forceRatio * ForceRatioMax, RectTransformForceRatio.anchoredPosition.y);
					}
					else
					{
						success = false;
					}
				}
				else
				{
					success = false;
				}
			}
			else
			{
				success = false;
			}
			
			return success;
		}
		
		//プレイヤーカード
		private bool getHeaderPlayer(System.Collections.IDictionary dictionary)
		{
			// Experience comes from header_player, not player. now_exp 250 with nextexp 1000 shows
			// the localized EXP label + " : 250 / 1000" and scales the gauge width by 0.25.
			if(!dictionary.Contains("header_player") || !(dictionary["header_player"] is System.Collections.IDictionary))
			{
				return false;
			}
			bool success = true;
			System.Collections.IDictionary headerPlayerDict = dictionary["header_player"] as System.Collections.IDictionary;
			
			if(headerPlayerDict.Contains("now_exp") && headerPlayerDict.Contains("nextexp") && TextExperience != null && RectTransformExperienceGaugeFilled != null)
			{
				double exp = System.Convert.ToDouble(headerPlayerDict["now_exp"]);
				double expMax = System.Convert.ToDouble(headerPlayerDict["nextexp"]);
				
				TextExperience.text = Core.Localization.GetValue("UNITY_CLIENT_EXP") + " : "
					+ System.Convert.ToString(exp) + " / " + System.Convert.ToString(expMax);
				RectTransformExperienceGaugeFilled.sizeDelta = new Vector2(
					(float)(exp / expMax) * RectTransformExperienceGaugeFilled.sizeDelta.x,
					RectTransformExperienceGaugeFilled.sizeDelta.y);
			}
			else
			{
				success = false;
			}
			return success;
		}

		/// <summary>
		/// リーダーカード(my_leader)を取得する
		/// </summary>
		private IEnumerator getLeaderCard(System.Collections.IDictionary dictionary)
		{
			// A coroutine, so there is no result to report: a missing leader_card, thumb or card
			// object simply ends it.
			if(!dictionary.Contains("leader_card") || !(dictionary["leader_card"] is System.Collections.IDictionary))
			{
				yield break;
			}
			System.Collections.IDictionary leaderCardDict = dictionary["leader_card"] as System.Collections.IDictionary;

			if(!leaderCardDict.Contains("thumb") || GameObjectPlayerCard == null)
			{
				yield break;
			}

			// The thumb becomes img/<thumb>_l.png, which AssetBundleManager maps to a bundle file
			// name and then to a full URL under its BaseUrl.
			string path = @"img/" + System.Convert.ToString(leaderCardDict["thumb"]) + "_l.png";

			string filename = AssetBundleManager.GetFilenameByPath(path);
			string url = AssetBundleManager.BaseUrl + AssetBundleManager.GetPathByFilename(filename);
			StartCoroutine(AssetBundleManager.Request(url));
	
			// Polls once per frame while the request is in the Access state. Any other state ends
			// the wait, and only Finished is treated as success.
			while (AssetBundleManager.CheckWwwAccessMode(url) == AssetBundleConst.Status.Access)
			{
				yield return null;
			}
			if (AssetBundleManager.CheckWwwAccessMode(url) == AssetBundleConst.Status.Finished)
			{
				UnityEngine.AssetBundle ab = AssetBundleManager.GetAssetBundle(url);
				// The bundle's mainAsset is cast to Texture; an asset of another type gives null,
				// which is still written into the block.
				Texture tex = ab.mainAsset as Texture;
				if(GameObjectLeaderCardLoadingSpinner != null)
				{
					GameObjectLeaderCardLoadingSpinner.SetActive(false);
				}
				
				// The texture is applied through a MaterialPropertyBlock, so it overrides this
				// renderer's _MainTex without editing the shared material asset.
				MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();  
				GameObjectPlayerCard.renderer.GetPropertyBlock(materialPropertyBlock);
				materialPropertyBlock.SetTexture("_MainTex", tex);
				GameObjectPlayerCard.renderer.SetPropertyBlock(materialPropertyBlock);
				materialPropertyBlock.Clear();
				Debug.Log("画像DL完了!!!!:" + url);
			}
			else
			{
				Debug.LogWarning("Failed to download. " + url + " mode:" + AssetBundleManager.CheckWwwAccessMode(url));
			}
			// The request is reset after both outcomes, so a later request for the same URL starts
			// over.
			AssetBundleManager.ResetRequest(url);
		}
		
		/// <summary>
		/// リーダーカード(my_leader)を取得する
		/// </summary>
		private bool getLeaderCardDetail(System.Collections.IDictionary dictionary)
		{	
			// Reads the same leader_card section as getLeaderCard. Attack, defence and the
			// change-button label are optional here; only a missing thumb or image reference sets
			// success false.
			if(!dictionary.Contains("leader_card") || !(dictionary["leader_card"] is System.Collections.IDictionary))
			{
				return false;
			}
			bool success = true;
			System.Collections.IDictionary leaderCardDict = dictionary["leader_card"] as System.Collections.IDictionary;
			
			
			if(leaderCardDict.Contains("attack") && LeaderCardDetailAtkText != null)
			{
				LeaderCardDetailAtkText.text = System.Convert.ToString(leaderCardDict["attack"]);
			}
			if(leaderCardDict.Contains("defence") && LeaderCardDetailDefText != null)
			{
				LeaderCardDetailDefText.text = System.Convert.ToString(leaderCardDict["defence"]);
			}
			if(multiLanguageConfigDict != null && multiLanguageConfigDict.Contains(@"CAMEL_CHANGELEADERCARD") &&  LeaderCardDetailChangeText != null) 
			{
				// Depends on multiLanguageConfigDict, which parseAndApplyUserData sets before
				// calling this routine.
				LeaderCardDetailChangeText.text = System.Convert.ToString(multiLanguageConfigDict[@"CAMEL_CHANGELEADERCARD"]);
			}
			if(leaderCardDict.Contains("thumb") && LeaderCardDetailImageElement != null)
			{
				// The large _ll.png image is fetched directly from the base server with WWWClient,
				// not through AssetBundleManager, and becomes a sprite with pivot at zero.
				new Util.WWWClient(this, Core.NetworkManager.GetBaseServer() + "img/" + System.Convert.ToString(leaderCardDict["thumb"]) + "_ll.png") { OnDone = delegate(WWW www)
				{	
					Texture2D tex = www.texture;
					LeaderCardDetailImageElement.sprite = Sprite.Create(tex, new Rect(0,0,tex.width,tex.height), Vector2.zero);
				} }.Request();
			}
			else
			{
				success = false;
			}
			
			return success;
		}	
		
		
		
		//クリスタル
		private bool getCrystal(System.Collections.IDictionary dictionary)
		{
			// Returns false when crystal is absent or not an object; otherwise it shows total_num
			// as given.
			if(!dictionary.Contains("crystal") || !(dictionary["crystal"] is System.Collections.IDictionary))
			{
				return false;
			}
			bool success = true;
			System.Collections.IDictionary crystalDict = dictionary["crystal"] as System.Collections.IDictionary;
			if(crystalDict.Contains("total_num") && TextCrystal != null)
			{
				TextCrystal.text = System.Convert.ToString(crystalDict["total_num"]);
			}
			else
			{
				success = false;
			}
			return success;
		}
		
		//バトルストレングス
		private bool getBattleStrength(System.Collections.IDictionary dictionary)
		{
			// Reads deck_score from the top level of the payload and shows it unchanged.
			bool success = true;
			if(dictionary.Contains("deck_score") && TextDeckScore != null)
			{
				TextDeckScore.text = System.Convert.ToString(dictionary["deck_score"]);
			}
			else
			{
				success = false;
			}
			return success;
		}

		//「What's New」表示項目の動的生成
		private bool getNewsList(System.Collections.IDictionary dictionary)
		{
			// For each key in whats_new_list: object values with detail and link each add one home
			// row and one dialog row, "count" sets the badge, and "updates_text" sets the dialog's
			// header text. Rows follow the dictionary's key order, and the two templates are
			// destroyed after the loop, leaving only clones.
			if(!dictionary.Contains("whats_new_list") || !(dictionary["whats_new_list"] is System.Collections.IDictionary))
			{
				return false;
			}
			
			bool success = true;
			System.Collections.IDictionary whatsNewListDict = dictionary["whats_new_list"] as System.Collections.IDictionary;
			
			Transform parent = GameObjectNewsElement.transform.parent;
			Transform NewsDialogParent = NewsDialog.GameObjectNewsElement.transform.parent;
			if(GameObjectNewsElement != null && TextNewsElement != null && NewsDialog.GameObjectNewsElement != null && NewsDialog.TextNewsElement != null && NewsDialog.ButtonNewsElement != null && TextNewsUpdatesBadgeCount != null && GameObjectNewsUpdatesBadgeCount != null && DialogNews != null)
			{
				foreach(string key in whatsNewListDict.Keys)
				{
					if(whatsNewListDict[key] is System.Collections.IDictionary)
					{
						System.Collections.IDictionary whatsNewDict = (System.Collections.IDictionary) whatsNewListDict[key];
						if(whatsNewDict.Contains("detail") && whatsNewDict.Contains("link"))
						{
							string detail = System.Convert.ToString(whatsNewDict["detail"]);
							string link = System.Convert.ToString(whatsNewDict["link"]);
							
							// The template's text is set before cloning, so each clone carries
							// this item's detail.
							TextNewsElement.text = detail;
							GameObject newElement = (GameObject)Instantiate(GameObjectNewsElement);
							Transform newElementTransform = newElement.transform;
							newElementTransform.SetParent(parent);
							newElementTransform.localScale = Vector3.one;
							
							NewsDialog.TextNewsElement.text = detail;
							// The template button's runtime listeners are cleared before cloning,
							// and the click handler is then added to the clone only.
							NewsDialog.ButtonNewsElement.onClick.RemoveAllListeners();
							Events.ActionEvent ActionEvent = NewsDialog.GameObjectNewsElement.GetComponent<Events.ActionEvent>();

							GameObject newDialogElement = (GameObject)Instantiate(NewsDialog.GameObjectNewsElement);
							// detail and link are declared inside the loop body, so each row's
							// listener captures its own link. A click cancels the news dialog,
							// plays a sound and opens that link.
							newDialogElement.gameObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate() {
								ActionEvent.CancelDialog(DialogNews);
								DNSound.PlayWithName("se_sys_menu_entr");
								App.Controller.LoadUrl(link);
								Debug.Log("test " + link);
							});
							Transform newDialogElementTransform = newDialogElement.transform;
							newDialogElementTransform.SetParent(NewsDialogParent);
							newDialogElementTransform.localScale = Vector3.one;
							
							
						}
					}
					else if(key == "count")
					{
						// A count of 0 hides the badge. A positive count only sets the text and
						// leaves the badge's active state as it was.
						int count = System.Convert.ToInt32(whatsNewListDict[key]);
						TextNewsUpdatesBadgeCount.text = System.Convert.ToString(count);
						if(count == 0)
						{
							GameObjectNewsUpdatesBadgeCount.SetActive(false);
						}
					}
					else if(key == "updates_text")
					{
						NewsDialog.TextNews.text = System.Convert.ToString(whatsNewListDict[key]);
					}
				}
				
				Destroy(GameObjectNewsElement);
				Destroy(NewsDialog.GameObjectNewsElement);
			}
			else
			{
				success = false;
			}
			
			return success;
		}

		//告知項目
		private bool getMdsList(System.Collections.IDictionary dictionary)
		{
			if(!dictionary.Contains("mds_list") || !(dictionary["mds_list"] is System.Collections.IList))
			{
				return false;
			}
			
			bool success = true;
			
			
			// Only the first element that is an object with both id and title is used. For
			// [{"id":1},{"id":2,"title":"X"}] the text becomes "X". With no match the announcement
			// text is hidden.
			if(TextAnnouncement != null)
			{
				System.Collections.IList mdsListList = dictionary["mds_list"] as System.Collections.IList;
				System.Collections.IDictionary mdsDict = null;
				foreach(object o in mdsListList)
				{
					if(!(o is System.Collections.IDictionary))
					{
						continue;
					}
					System.Collections.IDictionary candidateDict = o as System.Collections.IDictionary;
					
					if(!candidateDict.Contains("id") || !candidateDict.Contains("title"))
					{
						continue;
					}
					mdsDict = candidateDict;
					break;
				}
				
				if(TextAnnouncement != null)
				{
					if(mdsDict != null)
					{
						TextAnnouncement.text = System.Convert.ToString(mdsDict["title"]);
					}
					else
					{
						TextAnnouncement.gameObject.SetActive(false);
					}
				}
			}
			else
			{
				success = false;
			}
			

			
			return success;
		}

		private bool getMdsListNum(System.Collections.IDictionary dictionary)
		{
			// Returns false when mds_list_num is absent.
			if(!dictionary.Contains("mds_list_num"))
			{
				return false;
			}
			
			bool success = true;
			
			int count = 0;
			if(GameObjectAnnouncementBadge != null && TextAnnouncementBadge != null)
			{
				// The badge is active only for a positive count, and the text always shows the
				// number, so 3 shows "3" and 0 hides the badge.
				count = System.Convert.ToInt32(dictionary["mds_list_num"]);
				{
					GameObjectAnnouncementBadge.SetActive(count > 0);
					TextAnnouncementBadge.text = System.Convert.ToString(count);
				}
			}
			else
			{
				success = false;
			}			
			return success;
		}
		
		private bool getBadgeInformation(System.Collections.IDictionary dictionary)
		{
			bool success = true;
			//ギフト
			if(dictionary.Contains("gift_num") && badgedGameObjects.GameObjectInbox != null)
			{
				// A positive gift_num registers an inbox badge showing that number. Zero or below
				// registers nothing; OnDestroy unregisters in either case.
				int notifyingGiftNumber = System.Convert.ToInt32(dictionary["gift_num"]);
				if(notifyingGiftNumber > 0)
				{
					App.Badge.Register(badgedGameObjects.GameObjectInbox, notifyingGiftNumber.ToString());
				}
			}
			else
			{
				success = false;
			}



			// The goals badge "！" is registered only when both normal_comp and daily_comp are
			// true. Both keys must be present or success becomes false.
			if(dictionary.Contains("normal_comp") && dictionary.Contains("daily_comp") && badgedGameObjects.GameObjectGoals != null)
			{
				if(System.Convert.ToBoolean(dictionary["normal_comp"]) && System.Convert.ToBoolean(dictionary["daily_comp"]))
				{
					App.Badge.Register(badgedGameObjects.GameObjectGoals, "！");
				}
			}
			else
			{
				success = false;
			}
			return success;
		}

		//カルーセルバナー
		private bool getCarouselBanner(System.Collections.IDictionary dictionary)
		{
			bool success = true;
			
			// Needs banner_info.carousel_banner as a list; the raw list and langCode are then
			// handed to Carousel unchanged.
			if(!dictionary.Contains("banner_info") || !(dictionary["banner_info"] is System.Collections.IDictionary))
			{
				return false;
			}
			System.Collections.IDictionary bannerInfo = dictionary["banner_info"] as System.Collections.IDictionary;
			if(!bannerInfo.Contains("carousel_banner") || !(bannerInfo["carousel_banner"] is System.Collections.IList))
			{
				return false;
			}
			System.Collections.IList carouselBannerList = bannerInfo["carousel_banner"] as System.Collections.IList;
			
			
			Carousel.setCarouselBannerInfoList(carouselBannerList);
			
			Carousel.setLangCode(langCode);
			
			return success;
		}
		
		//ボタンバナー
		private bool getButtonBanner(System.Collections.IDictionary dictionary)
		{
			bool success = true;
			int banner_count = 0;
			
			if(!dictionary.Contains("banner_info") || !(dictionary["banner_info"] is System.Collections.IDictionary))
			{
				return false;
			}
			System.Collections.IDictionary bannerInfo = dictionary["banner_info"] as System.Collections.IDictionary;
			if(!bannerInfo.Contains("button_banner") || !(bannerInfo["button_banner"] is System.Collections.IList))
			{
				return false;
			}
			bool isCreate = true;
			
			// The dialog title comes straight from information_text, with ShouldUseLocalization
			// set to false beside it.
			if(DialogButtonBanner != null && dictionary.Contains("information_text"))
			{
				DialogButtonBanner.InitParams.Title = System.Convert.ToString(dictionary["information_text"]);
				DialogButtonBanner.InitParams.ShouldUseLocalization = false;
			}
			
			System.Collections.IList buttonBannerList = bannerInfo["button_banner"] as System.Collections.IList;
			Transform parent = ButtonBanner.GameObjectElement.transform.parent;
			if(ButtonBanner.GameObjectElement != null && ButtonBanner.ImageElement != null && ButtonBanner.ButtonElement != null && ButtonBanner.TextElement != null)
			{
				foreach(object o in buttonBannerList)
				{
					if(!(o is System.Collections.IDictionary))
					{
						Debug.Log("obj is not dictionary.");
						continue;
					}
					
					System.Collections.IDictionary buttonBannerDict = o as System.Collections.IDictionary;
					// setBanner always returns true, so banner_count ends up equal to the number
					// of object entries in the list. The count is only logged.
					isCreate = setBanner(buttonBannerDict, ButtonBanner, parent, DialogButtonBanner, null);
					
					
					if(isCreate)
					{
						banner_count += 1;
					}
				}

				// After cloning, the template is destroyed, so only the clones stay under the
				// parent.
				Destroy(ButtonBanner.GameObjectElement);
				Debug.Log(banner_count);
			}
			else
			{
				success = false;
			}
			
			return success;
		}
		
		//アナウンス ポップアップ
		private bool getPopup(System.Collections.IDictionary dictionary)
		{
			bool success = true;
			int banner_count = 0;
			// Nothing happens unless is_popup_dialog is true. The event popup is tried first; if
			// it is shown, EventFlag skips the daily popup.
			if(dictionary.Contains("is_popup_dialog") && System.Convert.ToBoolean(dictionary["is_popup_dialog"]))
			{
				bool EventFlag = false;
				if(!dictionary.Contains("popup_info") || !(dictionary["popup_info"] is System.Collections.IDictionary))
				{
					return false;
				}
				System.Collections.IDictionary EventInfo = dictionary["popup_info"] as System.Collections.IDictionary;
				// Requires is_event_popup, a dialog reference and popup_info.event_popup as a
				// list; a missing list returns false at once.
				if(dictionary.Contains("is_event_popup") && System.Convert.ToBoolean(dictionary["is_event_popup"]) && DialogEventPopup != null)
				{
					banner_count = 0;
					if(!EventInfo.Contains("event_popup") || !(EventInfo["event_popup"] is System.Collections.IList))
					{
						return false;
					}
					System.Collections.IList eventPopupBannerList = EventInfo["event_popup"] as System.Collections.IList;
					
					//定型
					if(EventPopup.GameObjectElement != null && EventPopup.ImageElement != null && EventPopup.ButtonElement != null && EventPopup.TextElement != null)
					{
						
						// The ActionEvent on the event popup's button is used both to show this
						// dialog and, from the click handler, to cancel it.
						Events.ActionEvent ActionEvent = EventPopup.ButtonElement.GetComponent<Events.ActionEvent>();
						foreach(object o in eventPopupBannerList)
						{
							if(!(o is System.Collections.IDictionary))
							{
								continue;
							}
							System.Collections.IDictionary eventPopupBannerDict = o as System.Collections.IDictionary;
							
							//イベントバナー
							if(eventPopupBannerDict.Contains("thumb") && EventPopup.ImageElement != null && eventPopupBannerDict.Contains("uri") && EventPopup.ButtonElement != null && eventPopupBannerDict.Contains("message") && EventPopup.TextElement != null)
							{					
								// Image, link, message, optional button text and optional date all
								// come from one entry whose thumb, uri and message are all
								// present; incomplete entries are skipped.
								new Util.WWWClient(this, Core.NetworkManager.GetBaseServer() + "img/unity/banner/" + langCode + "/" + System.Convert.ToString(eventPopupBannerDict["thumb"])) { OnDone = delegate(WWW www) {
									if(www.error == null && www.texture != null)
									{
										EventPopup.ImageElement.sprite = Sprite.Create(www.texture, new Rect(0,0,www.texture.width,www.texture.height), Vector2.zero);
									}
								} }.Request();
								// Persistent listeners named LoadURL are switched off so that only
								// the runtime listener added below navigates.
								for(int i = 0, l = EventPopup.ButtonElement.GetComponent<UnityEngine.UI.Button>().onClick.GetPersistentEventCount(); i < l; i++)
								{
									if(EventPopup.ButtonElement.GetComponent<UnityEngine.UI.Button>().onClick.GetPersistentMethodName(i) == "LoadURL")
									{
										EventPopup.ButtonElement.GetComponent<UnityEngine.UI.Button>().onClick.SetPersistentListenerState(i, UnityEngine.Events.UnityEventCallState.Off);
									}
								}
								// The listener captures this entry's dictionary and, when clicked,
								// cancels the event dialog before opening the entry's uri.
								EventPopup.ButtonElement.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate () {

									Debug.Log("======= chk event popup link =======");
									ActionEvent.CancelDialog(DialogEventPopup);
									App.Controller.LoadUrl(Core.NetworkManager.GetUri(System.Convert.ToString(eventPopupBannerDict["uri"])));
								});
								EventPopup.TextElement.text = System.Convert.ToString(eventPopupBannerDict["message"]);
								if(dictionary.Contains("information_text") && EventPopupButtonTextElement != null)
								{
									EventPopupButtonTextElement.text = System.Convert.ToString(dictionary["information_text"]);
								}
								if(eventPopupBannerDict.Contains("date_text") && EventPopupDateTextElement != null)
								{
									EventPopupDateTextElement.text = System.Convert.ToString(eventPopupBannerDict["date_text"]);
								}

								banner_count += 1;
							}
							// Checked inside the loop, so the dialog is shown right after the
							// first complete entry and the loop breaks; later entries are never
							// read.
							if(banner_count > 0 && DialogEventPopup != null)
							{
								if(dictionary.Contains("information_text"))
								{
									DialogEventPopup.InitParams.Title = System.Convert.ToString(dictionary["information_text"]);
									DialogEventPopup.InitParams.ShouldUseLocalization = false;
								}
								ActionEvent.ShowDialog(DialogEventPopup);
								EventFlag = true;
								break;
							}
						}
					}
				}
				
				// Runs only when no event popup was shown and is_announcement_popup is true. A
				// missing daily_popup_banner list returns false.
				if(!EventFlag && dictionary.Contains("is_announcement_popup") && System.Convert.ToBoolean(dictionary["is_announcement_popup"]) && DialogDailyPopup != null)
				{
					banner_count = 0;
					if(!EventInfo.Contains("daily_popup_banner") || !(EventInfo["daily_popup_banner"] is System.Collections.IList))
					{
						return false;
					}
					bool isCreate = true;
					System.Collections.IList dailyPopupBannerList = EventInfo["daily_popup_banner"] as System.Collections.IList;
					
					Events.ActionEvent ActionEvent = DailyPopup.ButtonElement.GetComponent<Events.ActionEvent>();
					Transform parent = DailyPopup.GameObjectElement.transform.parent;
					if(DailyPopup.GameObjectElement != null && DailyPopup.ImageElement != null && DailyPopup.ButtonElement != null && DailyPopup.TextElement != null)
					{
						foreach(object o in dailyPopupBannerList)
						{
							if(!(o is System.Collections.IDictionary))
							{
								continue;
							}
							System.Collections.IDictionary dailyPopupBannerDict = o as System.Collections.IDictionary;
							
							// Passing both a parent and the dialog makes setBanner clone the
							// template under that parent and make each clone's click cancel the
							// daily dialog.
							isCreate = setBanner(dailyPopupBannerDict, DailyPopup, parent, DialogDailyPopup, null);
							
							
							if(isCreate)
							{
								banner_count += 1;
							}
						}
						Destroy(DailyPopup.GameObjectElement);
						Debug.Log(banner_count);
						// Shown only when at least one object entry was processed. The title comes
						// from information_text, as with the event popup.
						if(banner_count > 0 && DialogDailyPopup != null)
						{
							if(dictionary.Contains("information_text"))
							{
								DialogDailyPopup.InitParams.Title = System.Convert.ToString(dictionary["information_text"]);
								DialogDailyPopup.InitParams.ShouldUseLocalization = false;
							}
							ActionEvent.ShowDialog(DialogDailyPopup);
						}
					}
					else
					{
						success = false;
					}
				}
			}
			return success;
		}

		//四角バナー
		private bool getSquareBanner(System.Collections.IDictionary dictionary)
		{
			// Needs banner_info.square_banner as a list. Non-object items are skipped, and the
			// break at the end of the loop body means only the first object entry is applied.
			if(!dictionary.Contains("banner_info") || !(dictionary["banner_info"] is System.Collections.IDictionary))
			{
				return false;
			}
			System.Collections.IDictionary bannerInfo = dictionary["banner_info"] as System.Collections.IDictionary;
			if(!bannerInfo.Contains("square_banner") || !(bannerInfo["square_banner"] is System.Collections.IList))
			{
				return false;
			}
			
			System.Collections.IList squareBannerList = bannerInfo["square_banner"] as System.Collections.IList;
			bool success = true;
			bool isCreate = true;
			System.Collections.IDictionary bannerDict = null;
			foreach(object o in squareBannerList)
			{
				if(!(o is System.Collections.IDictionary))
				{
					continue;
				}
				bannerDict = o as System.Collections.IDictionary;
				
				
				// No parent is passed, so setBanner fills the SquareBanner template in place and
				// activates it when its image arrives.
				isCreate = setBanner(bannerDict, SquareBanner, null, null, SquareBanner.GameObjectElement);
				
				
				if(isCreate && bannerDict.Contains("type"))
				{
					string type = System.Convert.ToString(bannerDict["type"]);
					// type is compared as a string, so a JSON number 3 and the string "3" both
					// match case "3". With type "3" and label_next "Soon", the next marker is
					// shown with its Label reading "Soon".
					switch(type)
					{
						case "1":
							if(bannerDict.Contains("label_start"))
							{
								GameObjectSquareBannerStart.SetActive(true);
								foreach(Transform t in GameObjectSquareBannerStart.transform)
								{
									if(t.name == "Label")
									{
										t.GetComponent<UnityEngine.UI.Text>().text = System.Convert.ToString(bannerDict["label_start"]);
										break;
									}
								}
							}
							break;
						case "2":
							if(bannerDict.Contains("label_end"))
							{
								GameObjectSquareBannerEnd.SetActive(true);
								foreach(Transform t in GameObjectSquareBannerEnd.transform)
								{
									if(t.name == "Label")
									{
										t.GetComponent<UnityEngine.UI.Text>().text = System.Convert.ToString(bannerDict["label_end"]);
										break;
									}
								}
							}
							break;
						case "3":
							if(bannerDict.Contains("label_next"))
							{
								GameObjectSquareBannerNext.SetActive(true);
								foreach(Transform t in GameObjectSquareBannerNext.transform)
								{
									if(t.name == "Label")
									{
										t.GetComponent<UnityEngine.UI.Text>().text = System.Convert.ToString(bannerDict["label_next"]);
										break;
									}
								}
							}
							break;
						case "4": //2がnextであることのフォローアウト対策であって、ここにくることはまず無い.
							// Both labels must be present; if either is missing, neither marker is
							// activated.
							if(bannerDict.Contains("label_start") && bannerDict.Contains("label_end"))
							{
								GameObjectSquareBannerStart.SetActive(true);
								foreach(Transform t in GameObjectSquareBannerStart.transform)
								{
									if(t.name == "Label")
									{
										t.GetComponent<UnityEngine.UI.Text>().text = System.Convert.ToString(bannerDict["label_start"]);
										break;
									}
								}
								GameObjectSquareBannerEnd.SetActive(true);
								foreach(Transform t in GameObjectSquareBannerEnd.transform)
								{
									if(t.name == "Label")
									{
										t.GetComponent<UnityEngine.UI.Text>().text = System.Convert.ToString(bannerDict["label_end"]);
										break;
									}
								}
							}
							break;
						// Any other type writes message into the template's LabelComment child.
						// setBanner has already put the same message into TextElement.
						default:
							if(bannerDict.Contains("message"))
							{
								foreach(Transform t in SquareBanner.GameObjectElement.transform)
								{
									if(t.name == "LabelComment")
									{
										t.GetComponent<UnityEngine.UI.Text>().text = System.Convert.ToString(bannerDict["message"]);
										break;
									}
								}
							}
							break;
					}
				}
				
				break;
			}
			return success;
		}
		
		//セッション切れ復帰ポップアップ
		private bool getSessionError(System.Collections.IDictionary dictionary)
		{
			bool success = true;

			// Only a boxed bool true triggers the popup; a string "true" or a number is ignored.
			// The method always returns true.
			if(dictionary.Contains("session_error_flg") && dictionary["session_error_flg"] is bool && System.Convert.ToBoolean(dictionary["session_error_flg"]))
			{
				// Children are matched by name: the Title child gets CAPS_WELCOMEBACK and the Text
				// child gets TXT_HOME_WELCOMEBACK, when those keys exist.
				foreach(Transform tag in SessionErrorPopup.transform)
				{
					if(tag.gameObject.GetComponent<UnityEngine.UI.Text>() != null && tag.name == "Title" && multiLanguageConfigDict.Contains("CAPS_WELCOMEBACK"))
					{
						tag.gameObject.GetComponent<UnityEngine.UI.Text>().text = System.Convert.ToString(multiLanguageConfigDict["CAPS_WELCOMEBACK"]);
					}
					if(tag.gameObject.GetComponent<UnityEngine.UI.Text>() != null && tag.name == "Text" && multiLanguageConfigDict.Contains("TXT_HOME_WELCOMEBACK"))
					{
						tag.gameObject.GetComponent<UnityEngine.UI.Text>().text = System.Convert.ToString(multiLanguageConfigDict["TXT_HOME_WELCOMEBACK"]);
					}
				}
				SessionErrorPopup.SetActive(true);
			}
			
			return success;
		}
		
		//背景イベント DLする
		private IEnumerator getEventBackground(System.Collections.IDictionary dictionary)
		{
			// Items without thumb are skipped. The first one with a thumb is downloaded as an
			// asset bundle, and the break after it ends the coroutine whatever the result.
			if(dictionary.Contains("event_background_info") && dictionary["event_background_info"] is System.Collections.IList)
			{
				System.Collections.IList backgroundList = dictionary["event_background_info"] as System.Collections.IList;
				
				foreach(object backgroundObj in backgroundList)
				{
					if(!(backgroundObj is System.Collections.IDictionary))
					{
						continue;
					}
					
					System.Collections.IDictionary backgroundDict = backgroundObj as System.Collections.IDictionary;
					if(backgroundDict.Contains("thumb"))
					{
						

						// The background path uses the same img/unity/banner/<langCode>/ prefix as
						// the banner images, then goes through AssetBundleManager like the leader
						// card.
						string path = @"img/unity/banner/" + langCode + @"/" + System.Convert.ToString(backgroundDict["thumb"]);
						
						Debug.Log("sato_path:" + path);
						string filename = AssetBundleManager.GetFilenameByPath(path);
						string url = AssetBundleManager.BaseUrl + AssetBundleManager.GetPathByFilename(filename);
						StartCoroutine(AssetBundleManager.Request(url));
						
						while (AssetBundleManager.CheckWwwAccessMode(url) == AssetBundleConst.Status.Access)
						{
							yield return null;
						}
						if (AssetBundleManager.CheckWwwAccessMode(url) == AssetBundleConst.Status.Finished)
						{
							UnityEngine.AssetBundle ab = AssetBundleManager.GetAssetBundle(url);
							Texture2D tex = ab.mainAsset as Texture2D;
							
							Debug.Log("sato 背景画像DL完了!!!!:" + url);
							
							GameObject backgroundGameObj;
							string child_name;
							// LightSideFlag picks the side object and the child name together. A
							// dark-side player gets the texture on BackgroundDark under the
							// dark-side object.
							if(LightSideFlag) 
							{
								backgroundGameObj = GameObjectActivedWhenLightSide;
								child_name = "BackgroundLight";
							}
							else
							{
								backgroundGameObj = GameObjectActivedWhenDarkSide;
								child_name = "BackgroundDark";
							}
							
							foreach(Transform child in backgroundGameObj.transform)
							{
								if(child.name == child_name && child.GetComponent<SpriteRenderer>() != null)
								{
									MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();  
									child.GetComponent<SpriteRenderer>().renderer.GetPropertyBlock (materialPropertyBlock);
									// The texture is put into a property block and applied to the
									// first matching child that has a SpriteRenderer; the break
									// stops at that child.
									materialPropertyBlock.AddTexture("_MainTex", tex);
									child.GetComponent<SpriteRenderer>().renderer.SetPropertyBlock(materialPropertyBlock);
									materialPropertyBlock.Clear();
									break;
								}
							}
							Debug.Log("sato 背景画像set完了!!!!:" + url);
						}
						else
						{
							Debug.LogWarning("Failed to download. " + url + " mode:" + AssetBundleManager.CheckWwwAccessMode(url));
						}
						// As in getLeaderCard, the request is reset after both success and
						// failure.
						AssetBundleManager.ResetRequest(url);
						break;
					}
				}
			}
			yield break;
		}
		

		/// <summary>
		/// Fills one banner from its dictionary and always returns true. With a parent it clones
		/// the template, optionally makes the clone cancel a dialog, and reparents the clone only
		/// if setLink succeeds. Without a parent it links and images the template itself.
		/// </summary>
		private bool setBanner(System.Collections.IDictionary bannerDict, BannerSettings bannerElement, Transform parentTransform, App.Dialog dialogElement, GameObject setActivGameobj)
		{
			bool success = true;
			// The message text is written and its color forced to opaque white before anything
			// else.
			if(bannerDict.Contains("message") && bannerElement.TextElement != null)
			{
				Debug.Log("================message===================" +  System.Convert.ToString(bannerDict["message"]));
				bannerElement.TextElement.text = System.Convert.ToString(bannerDict["message"]);
				bannerElement.TextElement.color = new Color(1f,1f,1f,1f);
			}
			
			
			// Banner.setBannerDetail receives the same dictionary and settings before any cloning,
			// so whatever it sets on the template is copied into the clone.
			Banner.setBannerDetail(bannerDict, bannerElement);
			
			if(parentTransform != null)
			{
				// The clone is made from the template after the text has been set, so it carries
				// this entry's message.
				GameObject banner = (GameObject)Instantiate(bannerElement.GameObjectElement);
				Transform bannerTransform = banner.transform;
				// The clone's own Button is preferred; if it has none, the template's
				// ButtonElement gets the dialog-cancel listener.
				if(dialogElement != null)
				{
					Events.ActionEvent ActionEvent = bannerElement.ButtonElement.GetComponent<Events.ActionEvent>();
					UnityEngine.UI.Button button = null;
					if(bannerTransform.gameObject.GetComponent<UnityEngine.UI.Button>() != null)
					{
						button = bannerTransform.gameObject.GetComponent<UnityEngine.UI.Button>();
					}
					else
					{
						button = bannerElement.ButtonElement;
					}
					if(ActionEvent != null)
					{
						button.onClick.AddListener(delegate() {
							ActionEvent.CancelDialog(dialogElement);

						});
					}
				}
				
				
				// Only when the clone has a Button and the entry has a uri does it get its image
				// and move under the parent.
				if(setLink(bannerDict, bannerTransform))
				{
					
					// The index defaults to 0, so without a child named Banner carrying an Image,
					// the first child is used. If several match, the last one wins.
					int BannerTransformIndex = 0;
					foreach(Transform tag in bannerTransform)
					{
						if(tag.name == "Banner" && tag.GetComponent<UnityEngine.UI.Image>() != null)
						{
							BannerTransformIndex = tag.GetSiblingIndex();
						}
					}
					setImage(bannerDict, bannerTransform.GetChild(BannerTransformIndex).GetComponent<UnityEngine.UI.Image>(), setActivGameobj);
					bannerTransform.SetParent(parentTransform);
					bannerTransform.localScale = Vector3.one;
				}
			}
			else
			{
				// In the in-place case, the link is attached to the template's own transform, and
				// the image goes to ImageElement only when setLink succeeds.
				if(setLink(bannerDict, bannerElement.GameObjectElement.transform))
				{
					setImage(bannerDict, bannerElement.ImageElement, setActivGameobj);
				}
			}
			return success;
		}
		
		private void setImage(System.Collections.IDictionary dict, UnityEngine.UI.Image ImageGameObj, GameObject setActivGameObj)
		{
			Debug.Log("====================" + dict["thumb"] + "====================");
			// The image is loaded asynchronously from img/unity/banner/<langCode>/<thumb>. On an
			// error or a missing texture, the image and the optional object stay as they were.
			new Util.WWWClient(this, Core.NetworkManager.GetBaseServer() + "img/unity/banner/" + langCode + "/" + System.Convert.ToString(dict["thumb"])) { OnDone = delegate(WWW www) {
				if(www.error == null && www.texture != null)
				{
					Debug.Log("====================setImage OK! ====================");
					// The download is copied into a new ARGB32 texture without mipmaps before the
					// sprite is built. setActivGameObj is activated only after that sprite is set.
					Texture2D texture  = new Texture2D(www.texture.width, www.texture.height, TextureFormat.ARGB32, false);
					www.LoadImageIntoTexture(texture);
					ImageGameObj.sprite = Sprite.Create(texture, new Rect(0,0,www.texture.width,www.texture.height), Vector2.zero);
					if(setActivGameObj != null)
					{
						setActivGameObj.SetActive(true);
					}
				}
			} }.Request();
		}

		
		private bool setLink(System.Collections.IDictionary dict, Transform transformObj)
		{
			bool success = true;
			// Fails when the dictionary has no uri or the transform's object has no Button, which
			// makes setBanner skip the image.
			UnityEngine.UI.Button button = transformObj.gameObject.GetComponent<UnityEngine.UI.Button>();
			if(dict.Contains("uri") && button != null)
			{
				// Inspector-wired LoadURL listeners are switched off, and one runtime listener
				// opens this entry's uri through GetUri.
				for(int i = 0, l = button.onClick.GetPersistentEventCount(); i < l; i++)
				{
					if(button.onClick.GetPersistentMethodName(i) == "LoadURL")
					{
						button.onClick.SetPersistentListenerState(i, UnityEngine.Events.UnityEventCallState.Off);
					}
				}
				
				button.onClick.AddListener(delegate() {
					
					App.Controller.LoadUrl(Core.NetworkManager.GetUri(System.Convert.ToString(dict["uri"])));
				});
			}
			else
			{
				success = false;
			}
			return success;
		}
		
		private bool getTutorialBalloon(System.Collections.IDictionary dictionary)
		{
			bool success = true;
			// Without tutorial_flag nothing changes. With it, the carousel is hidden first, and
			// the flag picks the comment key, arrow position and overlay. The method always
			// returns true.
			if(dictionary.Contains("tutorial_flag"))
			{
				string tutorialFlag = System.Convert.ToString(dictionary["tutorial_flag"]);
				GameObject LimitObj = null;
				if(GameObjectCarousel != null)
				{
					GameObjectCarousel.SetActive(false);
				}
				// Any value other than battle, enhance or gacha, including a missing match, falls
				// to default, which points the arrow at quest.
				switch(tutorialFlag)
				{
					case "battle":
					if(multiLanguageConfigDict.Contains("tutorial_txt_home_02"))
					{
							TutorialCommentTextElement.text = System.Convert.ToString(multiLanguageConfigDict["tutorial_txt_home_02"]);
					}
					setMenuArrow("battle", TutorialArrowGameObjectElement);
					LimitObj = OverlayAllGameObject;
					break;
					
				case "enhance":
					if(multiLanguageConfigDict.Contains("tutorial_txt_home_04"))
					{
						TutorialCommentTextElement.text = System.Convert.ToString(multiLanguageConfigDict["tutorial_txt_home_04"]);
					}
					setMenuArrow("cards", TutorialArrowGameObjectElement);
					LimitObj = OverlayAllGameObject;
					break;
					
				case "gacha":
					if(multiLanguageConfigDict.Contains("tutorial_txt_home_03"))
					{
						TutorialCommentTextElement.text = System.Convert.ToString(multiLanguageConfigDict["tutorial_txt_home_03"]);
					}
					setMenuArrow("center", TutorialArrowGameObjectElement);
					// The gacha step moves the balloon 72 units up from its current position, so a
					// y of -300 becomes -228. It also uses the except-gacha overlay and shows the
					// carousel again.
					Vector3 vec3Position = TutorialGameObjectElement.transform.localPosition;
					vec3Position.y += 72;
					TutorialGameObjectElement.transform.localPosition = vec3Position;
					LimitObj = OverlayExceptGachaGameObject;
					if(GameObjectCarousel != null)
					{
							GameObjectCarousel.SetActive(true);
					}
						break;
					
					default:
					if(multiLanguageConfigDict.Contains("tutorial_txt_home_01"))
					{
							TutorialCommentTextElement.text = System.Convert.ToString(multiLanguageConfigDict["tutorial_txt_home_01"]);
					}
					Debug.Log(TutorialCommentTextElement.text);
					setMenuArrow("quest", TutorialArrowGameObjectElement);
					LimitObj = OverlayAllGameObject;
					break;
				}
				TutorialGameObjectElement.SetActive(true);
				// The overlay chosen in the switch is activated together with the balloon.
				LimitObj.SetActive(true);
			}			
			return success;
		}
		
		private bool getGoalsButton(System.Collections.IDictionary dictionary)
		{
			bool success = true;
			// Runs only when goals_link exists and the button is assigned; otherwise nothing
			// changes and the method still returns true.
			if(dictionary.Contains("goals_link") && GoalsButton != null)
			{
				
				// LoadURL persistent listeners are switched off so that only the runtime listener
				// below opens a page.
				for(int i = 0, l = GoalsButton.onClick.GetPersistentEventCount(); i < l; i++)
				{
					if(GoalsButton.onClick.GetPersistentMethodName(i) == "LoadURL")
					{
						GoalsButton.onClick.SetPersistentListenerState(i, UnityEngine.Events.UnityEventCallState.Off);
					}
				}
				
				// The listener reads goals_link from the captured payload at click time and passes
				// it to LoadUrl without GetUri, unlike the banner links.
				GoalsButton.onClick.AddListener(delegate() {
					
					App.Controller.LoadUrl(System.Convert.ToString(dictionary["goals_link"]));
				});
			}
			return success;
		}
		
		
		
		
		private bool getGoalsBalloon(System.Collections.IDictionary dictionary)
		{
			// Returns false when goals_flg is absent. When it is false, or mission.task is
			// missing, nothing is shown and the method returns true.
			if(!dictionary.Contains("goals_flg"))
			{
				return false;
			}
			bool existMission = System.Convert.ToBoolean(dictionary["goals_flg"]);
			Debug.Log(existMission);
			bool success = true;
			if(existMission && dictionary.Contains("mission") && dictionary["mission"] is System.Collections.IDictionary)
			{
				System.Collections.IDictionary missionDict = dictionary["mission"] as System.Collections.IDictionary;
				
				if(missionDict.Contains("task") && missionDict["task"] is System.Collections.IDictionary)
				{
					System.Collections.IDictionary taskDict = missionDict["task"] as System.Collections.IDictionary;
					string commentText = string.Empty;
					
					// The comment is built from the title, a newline, the localized reward label
					// plus ":", and reward_text. Title "Win 3 battles", label "Reward" and
					// reward_text "50 Credits" give "Win 3 battles\nReward:50 Credits".
					if(taskDict.Contains("title"))
					{
						commentText = commentText + System.Convert.ToString(taskDict["title"]);
					}
					
					if(taskDict.Contains("reward_text"))
					{
						if(commentText != string.Empty)
						{
							commentText = commentText + "\n";
						}
						if(multiLanguageConfigDict.Contains("CAMEL_REWARD"))
						{
							commentText = commentText + System.Convert.ToString(multiLanguageConfigDict["CAMEL_REWARD"]) + ":";
						}
						commentText = commentText + System.Convert.ToString(taskDict["reward_text"]);
					}
					
					if(commentText != string.Empty)
					{
						GoalsCommentTextElement.text = commentText;
						if(taskDict.Contains("crystal_in_reward") && System.Convert.ToBoolean(taskDict["crystal_in_reward"]))
						{
							// The balloon image gets one fixed color when crystal_in_reward is
							// true and another for every other reward.
							GoalsImageElement.color = new Color(1f, 0.598f, 0f, 1f);
						}
						else
						{
							GoalsImageElement.color = new Color(0f, 0.628f, 1f, 1f);
						}
						
						if(taskDict.Contains("goal_id") && GoalsArrowGameObjectElement != null)
						{
							string goalId = System.Convert.ToString(taskDict["goal_id"]);

							// ft01 to ft04 point the arrow at allies, quest, battle or cards. Any
							// other goal_id, or none at all, hides the arrow.
							switch(goalId)
							{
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
								default:
									setMenuArrow("none", GoalsArrowGameObjectElement);
									break;
							}
						}
						else
						{
							setMenuArrow("none", GoalsArrowGameObjectElement);
						}

						// The goals balloon and a visible carousel never coexist; the carousel is
						// hidden whenever the balloon is shown.
						GoalsGameObjectElement.SetActive(true);
						
						
						if(GameObjectCarousel != null)
						{
							GameObjectCarousel.SetActive(false);
						}


					}
				}
			}
			return success;
		}

		private bool getMenuBanner(System.Collections.IDictionary dictionary)
		{
			bool success = true;
			// Only the first object in banner_info.menu_banner is considered, because the break
			// ends the loop after it. It registers only when that entry has thumb and uri.
			if(dictionary.Contains("banner_info") && dictionary["banner_info"] is System.Collections.IDictionary)
			{
				System.Collections.IDictionary bannerDict = dictionary["banner_info"] as System.Collections.IDictionary;
				if(bannerDict.Contains("menu_banner") && bannerDict["menu_banner"] is System.Collections.IList)
				{
					System.Collections.IList menuBannerList = bannerDict["menu_banner"] as System.Collections.IList;
					System.Collections.IDictionary menuBannerDict = null;
					foreach(object o in menuBannerList)
					{
						if(!(o is System.Collections.IDictionary))
						{
							continue;
						}
						menuBannerDict = o as System.Collections.IDictionary;
						
						// When the image downloads, the global menu banner is set to its sprite
						// with a click action that opens the entry's uri through GetUri.
						if(menuBannerDict.Contains("thumb") && menuBannerDict.Contains("uri"))
						{
							new Util.WWWClient(this, Core.NetworkManager.GetBaseServer() + "img/unity/banner/" + langCode + "/" + System.Convert.ToString(menuBannerDict["thumb"])) { OnDone = delegate(WWW www) {
								if(www.error == null && www.texture != null)
								{
									Debug.Log("=========================Menu Banner OK! ==========================");
									Sprite banner = Sprite.Create(www.texture, new Rect(0,0,www.texture.width,www.texture.height), Vector2.zero);
									App.Controller.SetGlobalMenuBanner(banner, delegate() {
										App.Controller.LoadUrl(Core.NetworkManager.GetUri(System.Convert.ToString(menuBannerDict["uri"])));
									});
								}
							} }.Request();
						}
						break;
					}
				}
			}
			return success;
		}


		
		
		
		
		private bool getFooterBadgeAlertInformation(System.Collections.IDictionary dictionary)
		{
			bool success = true;
			// badge_alert_info must be a concrete Dictionary<string, object>, the type MiniJSON
			// builds for JSON objects; any other value returns false.
			if(!dictionary.Contains("badge_alert_info") || !(dictionary["badge_alert_info"] is System.Collections.Generic.Dictionary<string, object>))
			{
				return false;
			}
			Debug.Log("OK!!!");
			// Two shapes are accepted under each parent key. Flat values such as
			// {"quest":{"badge":"2"}} apply to the footer or header button itself. Nested objects
			// such as {"quest":{"map":{"alert":true}}} apply to a menu button, here the quest map
			// button.
			foreach(System.Collections.Generic.KeyValuePair<string, object> parentPair in dictionary["badge_alert_info"] as System.Collections.Generic.Dictionary<string, object>)
			{
				if(!(parentPair.Value is System.Collections.Generic.Dictionary<string, object>))
				{
					continue;
				}
				string parentKey = parentPair.Key;
				foreach(System.Collections.Generic.KeyValuePair<string, object> childPair in parentPair.Value as System.Collections.Generic.Dictionary<string, object>)
				{
					bool containsBadge = false;
					bool containsAlert = false;
					string badgeText = string.Empty;
					bool isActive = false;

					App.Controller.NotificationAllowedButtonType? type = null;
					// In the flat form each child pair is a single key, so it sets either the
					// badge or the alert, never both.
					if(!(childPair.Value is System.Collections.IDictionary))
					{
						switch(parentKey)
						{
							case "allies":
								type = App.Controller.NotificationAllowedButtonType.FooterAlly;
								break;
							case "quest":
								type = App.Controller.NotificationAllowedButtonType.FooterQuest;
								break;
							case "battle":
								type = App.Controller.NotificationAllowedButtonType.FooterBattle;
								break;
							case "cards":
								type = App.Controller.NotificationAllowedButtonType.FooterCard;
								break;
							case "global":
								type = App.Controller.NotificationAllowedButtonType.HeaderGlobalMenu;
								break;
						}
						containsBadge = childPair.Key == "badge";
						badgeText = containsBadge ? System.Convert.ToString(childPair.Value) : string.Empty;
						containsAlert = childPair.Key == "alert";
						isActive = containsAlert ? System.Convert.ToBoolean(childPair.Value) : false;
					}
					else
					{
						// In the nested form, both badge and alert may come from the same inner
						// dictionary and are applied one after the other.
						string attachKey = childPair.Key;
						System.Collections.IDictionary attachPair = childPair.Value as System.Collections.IDictionary;

						Debug.Log(parentKey);
						Debug.Log(attachKey);
						if(parentKey == "allies")
						{
							switch(attachKey)
							{
								case "legion":
									type = App.Controller.NotificationAllowedButtonType.MenuAllyButtonLegion;
									break;
								case "legion_chat":
									type = App.Controller.NotificationAllowedButtonType.MenuAllyButtonLegionChat;
									break;
								case "trade":
									type = App.Controller.NotificationAllowedButtonType.MenuAllyButtonTrade;
									break;
								case "list":
									type = App.Controller.NotificationAllowedButtonType.MenuAllyButtonAllyList;
									break;
								case "request":
									type = App.Controller.NotificationAllowedButtonType.MenuAllyButtonAllyAddition;
									break;
								case "message":
									type = App.Controller.NotificationAllowedButtonType.MenuAllyButtonComlink;
									break;
								case "update":
									type = App.Controller.NotificationAllowedButtonType.MenuAllyButtonAllyUpdates;
									break;
							}
						}
						else if(parentKey == "quest")
						{
							switch(attachKey)
							{
								case "quest":
									type = App.Controller.NotificationAllowedButtonType.MenuQuestButtonQuestNormal;
									break;
								case "current_quest":
									type = App.Controller.NotificationAllowedButtonType.MenuQuestButtonQuestNormalCurrent;
									break;
								case "map":
									type = App.Controller.NotificationAllowedButtonType.MenuQuestButtonQuestMap;
									break;
								case "current_map":
									// current_map is mapped to null on purpose, so it is skipped
									// like any unknown key.
									type = null;
									break;
							}
						}
						else if(parentKey == "battle")
						{
							switch(attachKey)
							{
								case "battle":
									type = App.Controller.NotificationAllowedButtonType.MenuBattleButtonBattle;
									break;
								case "ranking":
									type = App.Controller.NotificationAllowedButtonType.MenuBattleButtonBattleRanking;
									break;
								case "history":
									type = App.Controller.NotificationAllowedButtonType.MenuBattleButtonBattleHistory;
									break;
								case "league":
									type = App.Controller.NotificationAllowedButtonType.MenuBattleButtonLeagueBattle;
									break;
								case "training":
									type = App.Controller.NotificationAllowedButtonType.MenuBattleButtonTrainingRoom;
									break;
							}
						}
						else if(parentKey == "cards")
						{
							switch(attachKey)
							{
								case "arrange":
									type = App.Controller.NotificationAllowedButtonType.MenuCardButtonFormation;
									break;
								case "draw":
									type = App.Controller.NotificationAllowedButtonType.MenuCardButtonCardPack;
									break;
								case "enhance":
									type = App.Controller.NotificationAllowedButtonType.MenuCardButtonEnhance;
									break;
								case "evolve":
									type = App.Controller.NotificationAllowedButtonType.MenuCardButtonEvolve;
									break;
								case "skill":
									type = App.Controller.NotificationAllowedButtonType.MenuCardButtonUpgrade;
									break;
								case "card_binder":
									type = App.Controller.NotificationAllowedButtonType.MenuCardButtonCardBinder;
									break;
								case "hangar":
									type = App.Controller.NotificationAllowedButtonType.MenuCardButtonHangar;
									break;
								case "card_archives":
									type = App.Controller.NotificationAllowedButtonType.MenuCardButtonCardArchives;
									break;
								case "sell":
									type = App.Controller.NotificationAllowedButtonType.MenuCardButtonCardSelling;
									break;
							}
						}
						else if(parentKey == "global")
						{
							switch(attachKey)
							{
								case "enhance":
									type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonEnhance;
									break;
								case "evolve":
									type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonEvolve;
									break;
								case "skill":
									type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonUpgrade;
									break;
								case "arrange":
									type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonFormation;
									break;
								case "hangar":
									type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonHangar;
									break;
								case "watto":
									type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonWattosShop;
									break;
								case "inbox":
									type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonInbox;
									break;
								case "trade":
									type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonTrade;
									break;
								case "legion":
									type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonLegion;
									break;
								case "ranking":
									type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonBattleRanking;
									break;
								case "goals":
									type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonGoals;
									break;
								case "blueprint":
									type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonBlueprint;
									break;
								case "wish_list":
									type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonWishList;
									break;
								case "status":
									type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonStatus;
									break;
								case "settings":
									type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonSettings;
									break;
								case "help":
									type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonHelp;
									break;
							}
						}
						containsBadge = attachPair.Contains("badge");
						badgeText = containsBadge ? System.Convert.ToString(attachPair["badge"]) : string.Empty;
						containsAlert = attachPair.Contains("alert");
						isActive = containsAlert ? System.Convert.ToBoolean(attachPair["alert"]) : false;
					}
					
					
					
					// Keys that map to no button leave type null and are skipped. An empty badge
					// text deactivates the badge; the alert follows its boolean.
					if(type != null)
					{
						if(containsBadge)
						{
							App.Controller.SetHoverElementActived((App.Controller.NotificationAllowedButtonType)type, badgeText != string.Empty, App.Controller.HoverElementType.Badge, badgeText);
						}
						if(containsAlert)
						{
							App.Controller.SetHoverElementActived((App.Controller.NotificationAllowedButtonType)type, isActive, App.Controller.HoverElementType.Alert, string.Empty);	
						}
					}
				}
			}
			return success;
		}
		
		
		/// <summary>
		/// フッター等のロック情報を取得、反映する
		/// </summary>
		/// <returns>プロパティの存在が確認できたかどうか</returns>
		private bool getFooterLockInformation(System.Collections.IDictionary dictionary)
		{
			bool success = true;
			// game_open_info must be a concrete Dictionary<string, object>, as for
			// badge_alert_info; each parent key names a menu group, and each child key one button
			// in it.
			if(!dictionary.Contains("game_open_info") || !(dictionary["game_open_info"] is System.Collections.Generic.Dictionary<string, object>))
			{
				return false;
			}
			foreach(System.Collections.Generic.KeyValuePair<string, object> parentPair in dictionary["game_open_info"] as System.Collections.Generic.Dictionary<string, object>)
			{
				if(!(parentPair.Value is System.Collections.Generic.Dictionary<string, object>))
				{
					continue;
				}
				string parentKey = parentPair.Key;
				foreach(System.Collections.Generic.KeyValuePair<string, object> childPair in parentPair.Value as System.Collections.Generic.Dictionary<string, object>)
				{
					App.Controller.NotificationAllowedButtonType? type = null;
					string childKey = childPair.Key;
					bool unlocked = true;
					// The value passed for the Lock element is the negation of the payload bool. A
					// non-bool value leaves it true. For example, {"battle":{"league":false}}
					// passes true for the league battle button's Lock element.
					if(childPair.Value is bool)
					{
						// falseならロック
						unlocked = !System.Convert.ToBoolean(childPair.Value);
					}
					// Besides the four menus and the global menu, the card_pack, crystal, goals
					// and inbox parents only map their main key to a header button.
					if(parentKey == "allies")
					{
						switch(childKey)
						{
							case "main":
								type = App.Controller.NotificationAllowedButtonType.FooterAlly;
								break;
							case "legion":
								type = App.Controller.NotificationAllowedButtonType.MenuAllyButtonLegion;
								break;
							case "legion_chat":
								type = App.Controller.NotificationAllowedButtonType.MenuAllyButtonLegionChat;
								break;
							case "trade":
								type = App.Controller.NotificationAllowedButtonType.MenuAllyButtonTrade;
								break;
							case "list":
								type = App.Controller.NotificationAllowedButtonType.MenuAllyButtonAllyList;
								break;
							case "request":
								type = App.Controller.NotificationAllowedButtonType.MenuAllyButtonAllyAddition;
								break;
							case "message":
								type = App.Controller.NotificationAllowedButtonType.MenuAllyButtonComlink;
								break;
							case "update":
								type = App.Controller.NotificationAllowedButtonType.MenuAllyButtonAllyUpdates;
								break;
						}
					}
					else if(parentKey == "quest")
					{
						switch(childKey)
						{
							case "main":
								type = App.Controller.NotificationAllowedButtonType.FooterQuest;
								break;
							case "quest":
								type = App.Controller.NotificationAllowedButtonType.MenuQuestButtonQuestNormal;
								break;
							case "current_quest":
								type = App.Controller.NotificationAllowedButtonType.MenuQuestButtonQuestNormalCurrent;
								break;
							case "map":
								type = App.Controller.NotificationAllowedButtonType.MenuQuestButtonQuestMap;
								break;
							case "current_map":
								type = null;
								break;
						}
					}
					else if(parentKey == "battle")
					{
						switch(childKey)
						{
							case "main":
								type = App.Controller.NotificationAllowedButtonType.FooterBattle;
								break;
							case "battle":
								type = App.Controller.NotificationAllowedButtonType.MenuBattleButtonBattle;
								break;
							case "ranking":
								type = App.Controller.NotificationAllowedButtonType.MenuBattleButtonBattleRanking;
								break;
							case "history":
								type = App.Controller.NotificationAllowedButtonType.MenuBattleButtonBattleHistory;
								break;
							case "league":
								type = App.Controller.NotificationAllowedButtonType.MenuBattleButtonLeagueBattle;
								break;
							case "training":
								type = App.Controller.NotificationAllowedButtonType.MenuBattleButtonTrainingRoom;
								break;
						}
					}
					else if(parentKey == "cards")
					{
						switch(childKey)
						{
							case "main":
								type = App.Controller.NotificationAllowedButtonType.FooterCard;
								break;
							case "draw":
								type = App.Controller.NotificationAllowedButtonType.MenuCardButtonCardPack;
								break;
							case "arrange":
								type = App.Controller.NotificationAllowedButtonType.MenuCardButtonFormation;
								break;
							case "enhance":
								type = App.Controller.NotificationAllowedButtonType.MenuCardButtonEnhance;
								break;
							case "evolve":
								type = App.Controller.NotificationAllowedButtonType.MenuCardButtonEvolve;
								break;
							case "skill":
								type = App.Controller.NotificationAllowedButtonType.MenuCardButtonUpgrade;
								break;
							case "card_binder":
								type = App.Controller.NotificationAllowedButtonType.MenuCardButtonCardBinder;
								break;
							case "hangar":
								type = App.Controller.NotificationAllowedButtonType.MenuCardButtonHangar;
								break;
							case "card_archives":
								type = App.Controller.NotificationAllowedButtonType.MenuCardButtonCardArchives;
								break;
							case "sell":
								type = App.Controller.NotificationAllowedButtonType.MenuCardButtonCardSelling;
								break;
						}
					}
					else if(parentKey == "global")
					{
						switch(childKey)
						{
							case "main":
								type = App.Controller.NotificationAllowedButtonType.HeaderGlobalMenu;
								break;
							case "enhance":
								type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonEnhance;
								break;
							case "evolve":
								type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonEvolve;
								break;
							case "skill":
								type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonUpgrade;
								break;
							case "arrange":
								type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonFormation;
								break;
							case "hangar":
								type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonHangar;
								break;
							case "watto":
								type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonWattosShop;
								break;
							case "inbox":
								type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonInbox;
								break;
							case "trade":
								type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonTrade;
								break;
							case "legion":
								type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonLegion;
								break;
							case "ranking":
								type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonBattleRanking;
								break;
							case "goals":
								type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonGoals;
								break;
							case "blueprint":
								type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonBlueprint;
								break;
							case "wish_list":
								type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonWishList;
								break;
							case "status":
								type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonStatus;
								break;
							case "settings":
								type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonSettings;
								break;
							case "help":
								type = App.Controller.NotificationAllowedButtonType.MenuGlobalButtonHelp;
								break;
						}
					}
					else if(parentKey == "card_pack")
					{
						switch(childKey)
						{
							case "main":
								type = App.Controller.NotificationAllowedButtonType.HeaderCardPack;
								break;
						}
					}
					else if(parentKey == "crystal")
					{
						switch(childKey)
						{
							case "main":
								type = App.Controller.NotificationAllowedButtonType.HeaderShop;
								break;
						}
					}
					else if(parentKey == "goals")
					{
						switch(childKey)
						{
							case "main":
								type = App.Controller.NotificationAllowedButtonType.HeaderGoals;
								break;
						}
					}
					else if(parentKey == "inbox")
					{
						switch(childKey)
						{
							case "main":
								type = App.Controller.NotificationAllowedButtonType.HeaderInbox;
								break;
						}
					}
					// The Lock element is updated only for mapped keys; current_map and unknown
					// keys are ignored.
					if(type != null)
					{
						App.Controller.SetHoverElementActived((App.Controller.NotificationAllowedButtonType)type, unlocked, App.Controller.HoverElementType.Lock, string.Empty);
					}
				}
			}
			return success;
		}

		/// <summary>
		/// 他ゲームへ遷移するリンクをセットする
		/// </summary>
		/// <returns>プロパティの存在が確認できたかどうか</returns>
		private bool getOtherGamesUrl(System.Collections.IDictionary dictionary)
		{
			// Returns true only when other_games_url is present; otherwise the other-game button
			// is left unset.
			if(dictionary.Contains("other_games_url"))
			{
				App.Controller.SetOtherGameButton(System.Convert.ToString(dictionary["other_games_url"]));
				return true;
			}
			return false;
		}

		private bool getBgm(System.Collections.IDictionary dictionary)
		{
			bool success = true;
			if(dictionary.Contains("swc_bgm"))
			{
				// The BGM name comes straight from swc_bgm. The remaining arguments are fixed, and
				// a missing key sets success false.
				DNSound.PlayWithName(System.Convert.ToString(dictionary["swc_bgm"]), -1, 100, false, false);
			}
			else
			{
				success = false;
			}
			return success;
		}
		
		//システムのお知らせ的なやつ
		private bool getNoticeDialog(System.Collections.IDictionary dictionary)
		{
			bool success = true;
			// Builds a fresh alert dialog from notice_dialog_info each time. Missing parts fall
			// back to empty text, default button settings and a non-cancelable dialog. The method
			// always returns true.
			if(dictionary.Contains("notice_dialog_info") && dictionary["notice_dialog_info"] is System.Collections.IDictionary)
			{
				System.Collections.IDictionary noticedialogInfo = dictionary["notice_dialog_info"] as System.Collections.IDictionary;
				App.AlertDialog alertDialog = App.AlertDialog.Create();
				string title = string.Empty;
				string detail = string.Empty;
				App.AlertDialog.ButtonSettings negativeButtonSettings = new App.AlertDialog.ButtonSettings();	
				App.AlertDialog.ButtonSettings positiveButtonSettings = new App.AlertDialog.ButtonSettings();	
				App.AlertDialog.ButtonSettings neutralButtonSettings = new App.AlertDialog.ButtonSettings();	
				bool cancelable = false;
				// CancelMode is set to Dismiss before any content is read.
				alertDialog.CancelMode = App.Dialog.CancelModeType.Dismiss;
				if(noticedialogInfo.Contains("title"))
				{
					title = System.Convert.ToString(noticedialogInfo["title"]);
				}
				if(noticedialogInfo.Contains("detail"))
				{
					detail = System.Convert.ToString(noticedialogInfo["detail"]);
				}
				if(noticedialogInfo.Contains("negative") && noticedialogInfo["negative"] is System.Collections.IDictionary)
				{
					negativeButtonSettings = getAlertDialogButtonInfo(noticedialogInfo["negative"] as System.Collections.IDictionary);
				}
				if(noticedialogInfo.Contains("positive") && noticedialogInfo["positive"] is System.Collections.IDictionary)
				{
					positiveButtonSettings =getAlertDialogButtonInfo(noticedialogInfo["positive"] as System.Collections.IDictionary);
				}
				if(noticedialogInfo.Contains("neutral") && noticedialogInfo["neutral"] is System.Collections.IDictionary)
				{
					neutralButtonSettings = getAlertDialogButtonInfo(noticedialogInfo["neutral"] as System.Collections.IDictionary);
				}
				// The cancelable flag is read from the key calcelable, spelled as the payload
				// provides it.
				if(noticedialogInfo.Contains("calcelable"))
				{
					cancelable = System.Convert.ToBoolean(noticedialogInfo["calcelable"]);
				}

				alertDialog.Title = title;
				alertDialog.Detail = detail;

				alertDialog.NegativeButtonSettings = negativeButtonSettings;
				alertDialog.PositiveButtonSettings = positiveButtonSettings;
				alertDialog.NeutralButtonSettings = neutralButtonSettings;
				
				alertDialog.Cancelable = cancelable;

				alertDialog.Show();
			}
			return success;
		}
		
		
		private bool getLocalNotification(System.Collections.IDictionary dictionary)
		{
			bool success = true;
			// local_notification holds a JSON-like string. A text without any double quote is
			// first rewritten into JSON by the Replace chain below.
			if(dictionary.Contains("local_notification"))
			{
				string txt = System.Convert.ToString(dictionary["local_notification"]);
				// Traced for [{message:Hi,sec:[60,120]}]: the chain quotes every key and value and
				// then removes the quotes it put around brackets and braces. The result is
				// [{"message":"Hi","sec":["60","120"]}], and the seconds are later converted from
				// those strings.
				if(!txt.Contains("\""))
				{
					txt = txt.Replace("{", "{\"");
					txt = txt.Replace(":", "\":\"");
					txt = txt.Replace(",", "\",\"");
					txt = txt.Replace("[", "[\"");
					txt = txt.Replace("]", "\"]");
					txt = txt.Replace("[\"{", "[{");
					txt = txt.Replace("}\"]", "}]");
					txt = txt.Replace("\"[", "[");
					txt = txt.Replace("\"{\"", "{\"");
					txt = txt.Replace("}\"", "}");
				}
				
				// A text that does not parse to a list returns true without removing existing
				// notifications.
				System.Collections.IList localNotificationList = MiniJSON.Json.Deserialize(txt) as System.Collections.IList;
				if(localNotificationList == null)
				{
					return success;
				}
				// All scheduled local notifications are removed before the new ones are
				// registered, so the payload replaces the whole set.
				GcmPlugin.Instance.LocalPushRemoveAll();
				// The id counter runs across all entries. Two entries with sec lists [60,120] and
				// [300] register ids 0, 1 and 2. Entries without a string message or a sec list
				// are skipped.
				int count = 0;
				foreach(object tempObj in localNotificationList)
				{
					System.Collections.IDictionary tempDict = tempObj as System.Collections.IDictionary;
					if(tempDict == null)
					{
						continue;
					}
					
					if(!tempDict.Contains("message") || !(tempDict["message"] is string))
					{
						continue;
					}
					if(!tempDict.Contains("sec") || !(tempDict["sec"] is System.Collections.IList))
					{
						continue;
					}
					string message = tempDict["message"] as string;
					System.Collections.IList secList = tempDict["sec"] as System.Collections.IList;

					foreach(object item in secList)
					{
						int sec = System.Convert.ToInt32(item);
						GcmPlugin.Instance.LocalPushRegist(count, sec, message);
						Debug.Log("LocalpushRegistAll LocalPushRegist " + count + ", " + sec + ", " + message);
						count += 1;
					}
				}
			}
			return success;
		}
		
		
		private static void setMenuArrow(string position, GameObject arrowGameObj)
		{
			// Moves the arrow relative to its current localPosition, so repeated calls add up.
			// Only the named menu positions and center show it; none and unknown strings hide it.
			bool flag = false;
			float menu = 77;
			Vector3 pos = arrowGameObj.transform.localPosition;
			// Offsets are multiples of 77: allies -115.5, quest -38.5, battle +38.5, cards +115.5.
			// center keeps the position.
			switch(position)
			{
				case "allies":
					pos.x = pos.x - (menu / 2 + menu);
					flag = true;
					break;
				case "quest":
					pos.x = pos.x - (menu / 2);
					flag = true;
					break;
				case "battle":
					pos.x = pos.x + (menu / 2);
					flag = true;
					break;
				case "cards":
					pos.x = pos.x + (menu / 2 + menu);
					flag = true;
					break;
				case "center":
					flag = true;
					break;
				case "none":
					break;
			}
			arrowGameObj.transform.localPosition = pos;
			arrowGameObj.SetActive(flag);
		}

		private App.AlertDialog.ButtonSettings getAlertDialogButtonInfo(System.Collections.IDictionary dict)
		{
			// The button stays disabled unless enabled is true and a label is given. A uri takes
			// precedence over otherApplication, and the sound name se is optional.
			App.AlertDialog.ButtonSettings alertDialogButtonSettings = new App.AlertDialog.ButtonSettings();
			alertDialogButtonSettings.Enabled = false;
			if(dict.Contains("enabled") && System.Convert.ToBoolean(dict["enabled"]) && dict.Contains("label"))
			{
				alertDialogButtonSettings.Label = System.Convert.ToString(dict["label"]);
				alertDialogButtonSettings.Enabled = true;
				// An in-app uri goes through GetUri and LoadUrl; otherApplication is opened with
				// Application.OpenURL as given.
				if(dict.Contains("uri"))
				{
					alertDialogButtonSettings.OnClick = delegate() {
						App.Controller.LoadUrl(Core.NetworkManager.GetUri(System.Convert.ToString(dict["uri"])));
					};
				}
				else if(dict.Contains("otherApplication"))
				{
					alertDialogButtonSettings.OnClick = delegate() {
						Application.OpenURL(System.Convert.ToString(dict["otherApplication"]));
					};
				}
				if(dict.Contains("se"))
				{
					alertDialogButtonSettings.SE = System.Convert.ToString(dict["se"]);
				}
			}
			return alertDialogButtonSettings;
		}
		
		private void OnDestroy()
		{
			// Both badge objects are unregistered even when getBadgeInformation registered nothing
			// for them.
			App.Badge.Unregister(badgedGameObjects.GameObjectInbox);
			App.Badge.Unregister(badgedGameObjects.GameObjectGoals);
			
			// All pending asset bundle requests are reset, including any that the leader card or
			// background coroutines were still polling.
			AssetBundleManager.ResetAllRequest();
		}
		#endregion
	}
}
