/*
 * Runs the title scene: it decides from the stored user ID and token whether the player is logged
 * out, shows a spinner, and holds every button back until start-up checks end. Awake reads saved
 * data and scene parameters. Start optionally waits for local data deletion, starts the sound
 * setup coroutine and arms polling. Update then polls InitCheck each frame until one outcome is
 * acted on: a retry dialog, a forced update, a jump to the Loader scene, or showing the buttons.
 * The button handlers start login flows, and OnGUI lays IMGUI input fields over the continue
 * dialog's Text components.
 */
using UnityEngine;
using UnityEngine.UI;
using JALVABEX.AssetBundle;
using JALVABEX.App;
using JALVABEX.Core;
using JALVABEX.Login;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// 起動シーンの依存オブジェクトの設定を行い、表示を制御する。
/// 各ボタン割当て関数を保持。
/// </summary>
namespace JALVABEX.Opening
{
	public class Title : MonoBehaviour
	{
		/// <summary>
		/// Awake sets this to true. StartGame, NewGame and ContinueGame set it to false just before
		/// they hand control to a login flow.
		/// </summary>
		public static bool IsTitle { get; private set; }

		// UnityEngineから操作
		/// <summary>アプリインフォメーション</summary>
		[Tooltip("アプリインフォメーション")]
		[SerializeField]
		private Text textAppInfo;
		/// <summary>背景画像</summary>
		[Tooltip("背景画像")]
		[SerializeField]
		private Image imageBackground;
		/// <summary>STARTボタン</summary>
		[Tooltip("STARTボタン")]
		[SerializeField]
		private GameObject gameObjectButtonStart;
		/// <summary>NEWボタン</summary>
		[Tooltip("NEWボタン")]
		[SerializeField]
		private GameObject gameObjectButtonNew;
		/// <summary>CONTINUEボタン</summary>
		[Tooltip("CONTINUEボタン")]
		[SerializeField]
		private GameObject gameObjectButtonContinue;
		/// <summary>ClearCacheボタン</summary>
		[Tooltip("ClearCacheボタン")]
		[SerializeField]
		private GameObject gameObjectButtonClearCache;
		/// <summary>Languageボタン</summary>
		[Tooltip("Languageボタン")]
		[SerializeField]
		private GameObject gameObjectButtonLanguage;
		/// <summary>読み込みクルクル</summary>
		[Tooltip("読み込みクルクル")]
		[SerializeField]
		private GameObject gameObjectSpinner;
		/// <summary>コピーライト画像</summary>
		[Tooltip("コピーライト画像")]
		[SerializeField]
		private Image imageCopyright;
		/// <summary>差し替え用コピーライト画像一覧</summary>
		[Tooltip("差し替え用コピーライト画像一覧")]
		[SerializeField]
		private List<StringSpritePair> spritesCopyright;
		/// <summary>差し替え用背景画像一覧</summary>
		[Tooltip("差し替え用背景画像一覧")]
		[SerializeField]
		private Sprite[] spritesBackground;
		/// <summary>引継ぎダイアログ</summary>
		[Tooltip("引継ぎダイアログ")]
		[SerializeField]
		private Dialog dialogContinue;
        /// <summary>
        /// OnGUI places the user ID input field over this Text's rectangle and copies the filtered
        /// digits into it.
        /// </summary>
        [SerializeField]
        private Text textUserID;
        /// <summary>
        /// OnGUI places the password field over this Text's rectangle and fills it with one
        /// asterisk per accepted character.
        /// </summary>
        [SerializeField]
        private Text textPassword;

        /// <summary>
        /// Awake sets the font size to 1, so the IMGUI fields draw their own text tiny and the uGUI
        /// Text components carry the visible value.
        /// </summary>
        private GUIStyle guiStyle = new GUIStyle(GUIStyle.none);

        /// <summary>
        /// Awake loads this from SystemData and OnGUI edits it. ContinueGame passes it to
        /// TransTransitionData, and showAppInfo prints it when it is exactly nine characters.
        /// </summary>
        private string userID = string.Empty;
        /// <summary>
        /// Only read in Awake, to help decide isLoggedOut.
        /// </summary>
        private string userToken = string.Empty;
        /// <summary>
        /// Only OnGUI fills this. ContinueGame empties it right after passing it on.
        /// </summary>
        private string password = string.Empty;

        /// <summary>言語リストダイアログ</summary>
        [Tooltip("言語リストダイアログ")]
		[SerializeField]
		private Dialog dialogLanguageList;
		/// <summary>アップデートダイアログ</summary>
		[Tooltip("アップデートダイアログ")]
		[SerializeField]
		private Dialog dialogWaitingText;

		/// <summary>
		/// This and the AlertDialog fields below start null. Each is built on its first show and
		/// then reused, so its button callbacks and handlers are attached once.
		/// </summary>
		private AlertDialog dialogCurrencyNotFoundError;

		private AlertDialog dialogBillingCaution;

		private AlertDialog dialogCheckError;

		private AlertDialog dialogMultiLoginError;

		private AlertDialog dialogUpdate;

		private AlertDialog dialogClearCache;

		private float timeAwake;

		/// <summary>
		/// Starts true and is recomputed in Awake. It chooses which buttons activateButtons shows,
		/// whether setSound resets volumes, and whether showAppInfo prints the ID.
		/// </summary>
		private bool isLoggedOut = true;

		/// <summary>
		/// Read from scene parameters in Awake, and only when a user ID exists. Update opens the
		/// continue dialog once the buttons appear.
		/// </summary>
		private bool shouldOpenContinueDialog;

		/// <summary>
		/// setSound sets this on success and on failure alike. Update only reveals the buttons
		/// after it is true.
		/// </summary>
		private bool isSetSoundFinished;

		/// <summary>
		/// Comes from the "isCacheDelete" scene parameter. Start deletes local data before anything
		/// else when it is true.
		/// </summary>
		private bool isCacheClear;

		/// <summary>
		/// Gates the polling in Update. Start sets it, and so does a retry from the check error
		/// dialog. Every branch that acts on a result clears it, so each outcome fires once.
		/// </summary>
		private bool isWaitInitCheck;

		/// <summary>
		/// はじめからボタン.
		/// </summary>
		public void StartGame()
		{
			// A nonzero serial routes to the multi-login dialog, whose only button quits the app.
			// NewGame and ShowContinueDialog use the same gate.
			if ( SystemData.GetSerial() != 0 )
			{
				showMultiLoginErrorDialog();
				return;
			}

			// Marks the info dialog as seen. Start and the language change check this flag before
			// showing the billing caution dialog.
			if ( !SystemData.GetInfoDialog() )
			{
				SystemData.SetInfoDialog( true );
			}

			DNSound.StopLabelWithName( "se_vader_breath", -1 );

			// The login coroutine runs on the Controller's MonoBehaviour when Controller is
			// available, and on this component otherwise.
			MonoBehaviour caller = ( Controller.IsAvailable ) ? Controller.MonoBehaviour : this;

			IsTitle = false;

			LoginAuthorize.Execute( caller, false );
		}

		/// <summary>
		/// 始めからボタン.
		/// </summary>
		public void NewGame()
		{
			if ( SystemData.GetSerial() != 0 )
			{
				showMultiLoginErrorDialog();
				return;
			}

			if ( !SystemData.GetInfoDialog() )
			{
				SystemData.SetInfoDialog( true );
			}

			// Unlike StartGame, this stops all sounds, resets the prologue to 0 and calls
			// Controller.StartProcessing before creating the key.
			DNSound.StopAll( -1 );

			SystemData.SetPrologue( 0 );

			Controller.StartProcessing();

			IsTitle = false;

			LoginCreateKey.Execute( this );
		}

		/// <summary>
		/// ContinueGame窓を表示する.
		/// </summary>
		public void ShowContinueDialog()
		{
			if ( SystemData.GetSerial() != 0 )
			{
				showMultiLoginErrorDialog();
				return;
			}

			if ( !SystemData.GetInfoDialog() )
			{
				SystemData.SetInfoDialog( true );
			}

			// The title is re-read on every open, so it follows a language change made since the
			// last open.
			dialogContinue.Title = Localization.GetValue( "UNITY_CLIENT_DIALOG_TRANSFER_DATA_TITLE", false, "Undefined" );

			dialogContinue.Show();
		}

		/// <summary>
		/// ContinueGame.
		/// </summary>
		public void ContinueGame()
		{
			DNSound.StopLabelWithName( "se_vader_breath", -1 );

			MonoBehaviour caller = ( Controller.IsAvailable ) ? Controller.MonoBehaviour : this;

			IsTitle = false;

			TransTransitionData.Execute( caller, userID, password );

            // Only the password is cleared; userID keeps the typed value.
            password = string.Empty;
		}

		/// <summary>
		/// 利用言語設定.
		/// </summary>
		public void SetDefaultLanguage( Toggle toggle )
		{
			// The toggle's GameObject name is the language code. The method returns early when the
			// toggle was switched off, when the code is not in the language list, or when it
			// matches the current language.
			string language = toggle.name;

			if ( !toggle.isOn )
			{
				return;
			}

			if ( !Localization.Language.List.Contains( language ) )
			{
				return;
			}

			if ( SystemData.GetLanguage() == language )
			{
				return;
			}

			string locale = SystemData.GetLocale();

			// A five-character locale keeps its last three characters behind the new code. For
			// example, language "en" with locale "ja-JP" becomes "en-JP". Any other locale,
			// including an empty one, becomes just the language code.
			if ( !string.IsNullOrEmpty( locale ) && locale.Length == 5 )
			{
				locale = language + locale.Remove( 0, 2 );
			}
			else
			{
				locale = language;
			}

			Debug.Log( "<color=lime>SET DEFAULT LANG language: " + language + ", locale: " + locale + "</color>" );

			SystemData.SetDefaultLanguage( language );
			SystemData.SetDefaultLocale( locale );

			dialogWaitingText.OnShown += () =>
			{
				Localization.Refresh();

				if( dialogContinue != null )
				{
					dialogContinue.Title = Localization.GetValue( "UNITY_CLIENT_DIALOG_TRANSFER_DATA_TITLE", false, "Undefined" );
				}

				if( dialogLanguageList != null )
				{
					dialogLanguageList.Title = Localization.GetValue( "UNITY_CLIENT_LANGUAGE", false, "Undefined" );
				}

				setCopyright();

				dialogWaitingText.Hide();
			};

			dialogWaitingText.OnClosed += () =>
			{
				// After the waiting dialog closes, the billing caution appears if it has not been
				// acknowledged, and the language list closes.
				if( SystemData.GetInfoDialog() == false )
				{
					showBillingCoutionDialog();
				}

				dialogLanguageList.Hide();
			};

			dialogWaitingText.Show();
		}

		/// <summary>
		/// ユーザーポリシー開く.
		/// </summary>
		public void JumpToUserPolicy()
		{
			// The user policy page needs the currency captured in Awake. Without it, the error
			// dialog shows and PurchaseManager is asked for the currency again.
			string initialCurrency = SystemData.GetInitialCurrency();

			if ( !string.IsNullOrEmpty( initialCurrency ) )
			{
				DNSound.StopLabelWithName( "se_vader_breath", -1 );

				var url = NetworkManager.GetContentUrl( "help::user_policy" );
				// Query parameters for the page: an empty back link, title mode, skip, the initial
				// currency and the current locale.
				var param = new Dictionary<string, string>
				{
					{ "link_back_url", string.Empty },
					{ "is_title" , "true" },
					{ "skip" , "true" },
					{ "cur" , initialCurrency },
					{ "sub_ln" , SystemData.GetLocale() }
				};

				Controller.LoadUrl( NetworkManager.GetUri( url, param, false ), null, true );
			}
			else
			{
				showCurrencyNotFoundErrorDialog();

				PurchaseManager.GetCurrency();
			}
		}

		/// <summary>
		/// お問い合わせ開く.
		/// </summary>
		public void JumpToForm()
		{
			DNSound.StopLabelWithName( "se_vader_breath", -1 );

			var url = NetworkManager.GetContentUrl( "contact::form" );
			// The contact form receives the device hash, OS name, app version, locale and the
			// GcmPlugin registration ID as query parameters.
			var param = new Dictionary<string, string>
			{
				{ "back", "title" },
				{ "menu_hide", "true" },
				{ "h", SystemData.GetDeviceHash() },
				{ "on", SystemData.GetOsName() },
				{ "a", SystemData.GetVersionName() },
				{ "ln", SystemData.GetLocale() },
				{ "dt" , GcmPlugin.Instance.GetRegistrationId() }
			};
			
			Controller.LoadUrl( NetworkManager.GetUri( url, param, true ), null, true );
		}

		/// <summary>
		/// クリアキャッシュダイアログ.
		/// </summary>
		public void ShowClearCacheDialog()
		{
			if( dialogClearCache == null )
			{
				dialogClearCache = AlertDialog.Create();

				dialogClearCache.Title = Localization.GetValue( "UNITY_CLIENT_CLEAR_CACHE", false, "Undefined" );
				dialogClearCache.Detail = Localization.GetValue( "UNITY_CLIENT_DIALOG_CONFIRMATION_DETAIL", false, "Undefined" );
				// The button roles are swapped here: the positive slot is labelled Cancel and does
				// nothing, while the negative slot labelled OK runs Controller.ClearCache. The
				// neutral slot is disabled.
				dialogClearCache.PositiveButtonSettings = new AlertDialog.ButtonSettings( true, Localization.StringConsts.Cancel, null, "se_sys_menu_entr", null );
				dialogClearCache.NeutralButtonSettings = new AlertDialog.ButtonSettings( false, string.Empty, null, "se_sys_menu_entr", null );
				dialogClearCache.NegativeButtonSettings = new AlertDialog.ButtonSettings( true, Localization.StringConsts.OK, () =>
				{
					Controller.ClearCache();
				}, "se_sys_menu_entr", null );

				dialogClearCache.CancelMode = Dialog.CancelModeType.Dismiss;
				dialogClearCache.CloseButtonEnabled = false;
			}

			dialogClearCache.Show();
		}

        /// <summary>
        /// Logged-out players see New at once and Continue half a second later. Logged-in players
        /// see only Start. Both see Clear Cache and Language.
        /// </summary>
        private void activateButtons()
        {
            if (isLoggedOut)
            {
                gameObjectButtonStart.SetActive(false);
                gameObjectButtonNew.SetActive(true);
                // Invoke looks the method up by its string name, so renaming
                // activateContinueButton stops this call without a compile error.
                Invoke("activateContinueButton", 0.5f);
            } else
            {
                gameObjectButtonStart.SetActive(true);
                gameObjectButtonNew.SetActive(false);
                gameObjectButtonContinue.SetActive(false);
            }
            gameObjectButtonClearCache.SetActive(true);
            gameObjectButtonLanguage.SetActive(true);
        }

		/// <summary>
		/// コピーライトの差し替え.
		/// </summary>
		private void setCopyright()
		{
			// The first pair whose Key equals the current language sets the sprite. With no match,
			// the current sprite stays.
			var language = SystemData.GetLanguage();

			foreach( StringSpritePair pair in spritesCopyright )
			{
				if( language != pair.Key )
				{
					continue;
				}

				imageCopyright.sprite = pair.Value;

				break;
			}
		}

		/// <summary>
		/// アプリケーションインフォメーションを表示.
		/// </summary>
		private void showAppInfo()
		{
			string text = string.Format( "Version {0}\n", SystemData.GetVersionName() );
            // The ID is shown in groups of three, only when logged in and exactly nine characters
            // long. For example, "123456789" prints as "ID:123-456-789"; anything else shows only
            // the version line.
            if (! isLoggedOut && userID.Length == 9)
            {
                text += string.Format("ID:{0}-{1}-{2}", userID.Substring(0, 3), userID.Substring(3, 3), userID.Substring(6, 3));
            }

			textAppInfo.text = text;
		}

        /// <summary>
        /// Target of the delayed Invoke in activateButtons.
        /// </summary>
        private void activateContinueButton()
        {
            gameObjectButtonContinue.SetActive(true);
        }

		/// <summary>
		/// 課金国が取得できていない場合のエラー.
		/// </summary>
		private void showCurrencyNotFoundErrorDialog()
		{
			if( dialogCurrencyNotFoundError == null )
			{
				dialogCurrencyNotFoundError = AlertDialog.Create();

				dialogCurrencyNotFoundError.Title = Localization.StringConsts.Error;
				dialogCurrencyNotFoundError.Detail = Localization.GetValue( "UNITY_CLIENT_ERROR_NETWORK_UNKNOWN", false, "Undefined" );
				dialogCurrencyNotFoundError.PositiveButtonSettings = new AlertDialog.ButtonSettings( true, Localization.StringConsts.OK, null, "se_sys_menu_entr", null );
				// One settings object disables both the neutral and the negative button, leaving a
				// single OK.
				dialogCurrencyNotFoundError.NeutralButtonSettings = dialogCurrencyNotFoundError.NegativeButtonSettings = new AlertDialog.ButtonSettings( false, string.Empty, null, "se_sys_menu_entr", null );

				dialogCurrencyNotFoundError.CancelMode = Dialog.CancelModeType.Dismiss;
                dialogCurrencyNotFoundError.CloseButtonEnabled = false;
			}

			dialogCurrencyNotFoundError.Show();
		}

		/// <summary>
		/// 課金の説明を表示する.
		/// </summary>
		private void showBillingCoutionDialog()
		{
			if( dialogBillingCaution == null )
			{
				dialogBillingCaution = AlertDialog.Create();
				
				dialogBillingCaution.Detail = Localization.GetValue( "UNITY_CLIENT_DESCRIPTION_DETAIL", false, "Undefined" );
				dialogBillingCaution.PositiveButtonSettings = new AlertDialog.ButtonSettings( true, Localization.StringConsts.OK, null, "se_sys_menu_entr", null );
				dialogBillingCaution.NeutralButtonSettings = dialogBillingCaution.NegativeButtonSettings = new AlertDialog.ButtonSettings( false, string.Empty, null, "se_sys_menu_entr", null );

				dialogBillingCaution.CancelMode = Dialog.CancelModeType.Dismiss;
                dialogBillingCaution.CloseButtonEnabled = false;
			}

			dialogBillingCaution.Show();
		}

		/// <summary>
		/// 接続チェックエラーダイアログを表示する.
		/// </summary>
		private void showCheckErrorDialog()
		{
			if( dialogCheckError == null )
			{
				dialogCheckError = AlertDialog.Create();

				dialogCheckError.Title = Localization.GetValue( "UNITY_CLIENT_ERROR", false, "Undefined" );
				dialogCheckError.Detail = Localization.GetValue( "UNITY_CLIENT_ERROR_NETWORK_COMMUNICATION", false, "Undefined" );

				dialogCheckError.CloseButtonEnabled = false;
				dialogCheckError.OutsideTouchable = true;

				// Closing this dialog by Retry or by an outside touch re-arms the Update polling
				// and restarts InitCheck.Init. The handler is attached only once because the
				// dialog is built only once.
				dialogCheckError.OnClosed += () =>
				{
					isWaitInitCheck = true;

					StartCoroutine( InitCheck.Init() );
				};

				dialogCheckError.NegativeButtonSettings = dialogCheckError.NeutralButtonSettings = new AlertDialog.ButtonSettings( false, string.Empty, null, "se_sys_menu_entr", null );
				dialogCheckError.CancelMode = Dialog.CancelModeType.Dismiss;
				dialogCheckError.PositiveButtonSettings = new AlertDialog.ButtonSettings( true, Localization.StringConsts.Retry, null, "se_sys_menu_entr", null );
			}

			dialogCheckError.Show();
		}

		/// <summary>
		/// アップデートダイアログを表示する.
		/// </summary>
		private void showUpdateDialog()
		{
			if( dialogUpdate == null )
			{
				dialogUpdate = AlertDialog.Create();

				dialogUpdate.Detail = Localization.GetValue( "UNITY_CLIENT_DIALOG_UPDATE_DETAIL", false, "Undefined" );
				// OK opens the store and quits. Cancelable is false, so the dialog offers no other
				// way out.
				dialogUpdate.PositiveButtonSettings = new AlertDialog.ButtonSettings( true, Localization.StringConsts.OK, () =>
				{
					SystemData.ShowStore();

					Application.Quit();
				}, "se_sys_menu_entr", null );
				dialogUpdate.NeutralButtonSettings = dialogUpdate.NegativeButtonSettings = new AlertDialog.ButtonSettings( false, string.Empty, null, "se_sys_menu_entr", null );

				dialogUpdate.Cancelable = false;
				dialogUpdate.CancelMode = Dialog.CancelModeType.Dismiss;
			}

			dialogUpdate.Show();
		}

		/// <summary>
		/// マルチログイン禁止ダイアログを表示する
		/// </summary>
		private void showMultiLoginErrorDialog()
		{
			if( dialogMultiLoginError == null )
			{
				dialogMultiLoginError = AlertDialog.Create();

				dialogMultiLoginError.Title = Localization.StringConsts.Error;
				dialogMultiLoginError.Detail = Localization.GetValue( "UNITY_CLIENT_DIALOG_MULTI_LOGIN_DETAIL", false, "Undefined" );
				dialogMultiLoginError.PositiveButtonSettings = new AlertDialog.ButtonSettings( true, Localization.StringConsts.Quit, () =>
				{
					Application.Quit();
				}, "se_sys_menu_entr", null );
				dialogMultiLoginError.NeutralButtonSettings = dialogMultiLoginError.NegativeButtonSettings = new AlertDialog.ButtonSettings( false, string.Empty, null, "se_sys_menu_entr", null );

				dialogMultiLoginError.Cancelable = false;
				dialogMultiLoginError.CancelMode = Dialog.CancelModeType.Dismiss;
			}

			dialogMultiLoginError.Show();
		}

		/// <summary>
		/// サウンド設定を行う.
		/// </summary>
		private IEnumerator setSound()
		{
            Debug.Log("setSound()");
            Debug.Log("SoundAssetBundleManager.currentInitState:" + SoundAssetBundleManager.currentInitState.ToString());

            // Polls once per frame until the sound manager reports FINISHED. Any state at or below
            // NONE counts as failure: the flag is still set so Update is not blocked, and the
            // sound settings below are skipped.
            while ( SoundAssetBundleManager.currentInitState != SoundAssetBundleManager.initState.FINISHED )
            {
				if( SoundAssetBundleManager.currentInitState <= SoundAssetBundleManager.initState.NONE )
                {
                    Debug.LogWarning("Failed to initialize DNSound. " + SoundAssetBundleManager.currentInitState.ToString());
                    isSetSoundFinished = true;
                    yield break;
				}

				yield return null;
            }

            Debug.Log("SoundAssetBundleManager.currentInitState:" + SoundAssetBundleManager.currentInitState.ToString());

			// Only a logged-out player has sound switched on and both volumes reset to 1 before
			// the settings are applied.
			if ( isLoggedOut )
            {
                SystemData.SetSoundOff( false );
				SystemData.SetBgmVolume( 1f );
				SystemData.SetSeVolume( 1f );
			}

			// SE・BGMの初期設定全削除
			SoundAssetBundleManager.SetSoundSetting();

			// タイトルのBGM
            if ( isLoggedOut )
            {
                DNSound.StopAll(-1);
                DNSound.PlayWithName("se_vader_breath", -1, 100, false, false);
            } else
            {
                DNSound.PlayWithName("bg_main_title_rebel_bolockade_runner", -1, 100, false, false);
            }

            isSetSoundFinished = true;
			Debug.Log("setSound() END");
		}

		private void Awake()
		{
			// Recorded at Awake, before any of the checks below.
			timeAwake = Time.realtimeSinceStartup;

			// スプラッシュ画面のログの除去
			LogManager.RemoveLog( LogManager.LogType.File, "Splash" );

			IsTitle = true;
            guiStyle.fontSize = 1;
            guiStyle.richText = false;
            guiStyle.alignment = TextAnchor.MiddleCenter;
            guiStyle.clipping = TextClipping.Clip;

            userID = SystemData.GetUserId();
            userToken = SystemData.GetUserToken();
            // Logged out means the user ID or the token is empty or holds the "__NULL_STRING__"
            // sentinel. Either one failing is enough.
            isLoggedOut = string.IsNullOrEmpty(userID) || string.IsNullOrEmpty(userToken) || userID == "__NULL_STRING__" || userToken == "__NULL_STRING__";

            // All buttons stay hidden with the spinner showing until Update reaches a result.
            gameObjectButtonStart.SetActive( false );
            gameObjectButtonNew.SetActive(false);
			gameObjectButtonContinue.SetActive( false );
			gameObjectButtonClearCache.SetActive( false );
            gameObjectButtonLanguage.SetActive(false);

			gameObjectSpinner.SetActive( true );

			Alert.Clear();
			Badge.Clear();
			Lock.Clear();

			// Must run after the isLoggedOut and userID assignments above, since it reads both.
			showAppInfo();

			// 一瞬Dialogがとび出して見えるのを防ぐ
			dialogContinue.gameObject.SetActive( true );
			dialogWaitingText.gameObject.SetActive( true );

			// The initial currency is captured from the current currency only when none is stored
			// yet; JumpToUserPolicy relies on it.
			if( string.IsNullOrEmpty( SystemData.GetInitialCurrency() ) )
			{
				SystemData.SetInitialCurrency( SystemData.GetCurrency() );
			}

			setCopyright();

			// Expects the language list to have a child at "Content/<language>" with a Toggle, and
			// turns that toggle on to mark the current language.
			dialogLanguageList.transform.FindChild( string.Format( "Content/{0}", SystemData.GetLanguage() ) ).GetComponent<Toggle>().isOn = true;

			if( Controller.SceneParams != null )
			{
				// The parameter is used only when its value is a bool; any other type leaves the
				// field false.
				if( Controller.SceneParams.ContainsKey( "isCacheDelete" ) && Controller.SceneParams[ "isCacheDelete" ] is bool )
				{
					isCacheClear = (bool)Controller.SceneParams[ "isCacheDelete" ];
				}
			}
			
			// Only the user ID is checked here, not the token, so a logged-out player with a
			// stored ID can still have the continue dialog opened.
			var hasUserData = !string.IsNullOrEmpty( userID ) && userID != "__NULL_STRING__";

			if( hasUserData && Controller.SceneParams != null )
			{
				if( Controller.SceneParams.ContainsKey( "shouldOpenContinueDialog" ) && Controller.SceneParams[ "shouldOpenContinueDialog" ] is bool )
				{
					shouldOpenContinueDialog = ( bool )Controller.SceneParams["shouldOpenContinueDialog"];
				}
			}
		}

		private IEnumerator Start()
		{
			// Waits for local data deletion to finish before sound setup and the connection check
			// start.
			if( isCacheClear )
			{
				StartCoroutine( InitCheck.DeleteLocalData( true ) );

				while( InitCheck.IsDeleteLocalData )
				{
					yield return null;
				}
			}

			// Sound setup runs alongside and is not awaited here; Update waits on
			// isSetSoundFinished instead.
			StartCoroutine( setSound() );

			if( SystemData.GetInfoDialog() == false )
			{
				showBillingCoutionDialog();
			}

            Debug.Log("wait for InitCheck.InitState == InitCheck.InitCheckState.FINISHED.");
			isWaitInitCheck = true;
		}

		private void Update()
		{
			// 接続チェック
			if( !isWaitInitCheck )
			{
				return;
			}

            // Outcomes are checked in priority order: check failure, forced update, no assets,
            // then ready. With no assets while content loading is not Running, polling continues
            // each frame without acting.
            if (InitCheck.InitState <= InitCheck.InitCheckState.NONE)
            {
                isWaitInitCheck = false;
                Debug.LogWarning("showCheckErrorDialog(). InitCheck.InitState:" + InitCheck.InitState.ToString());
                showCheckErrorDialog();

            } else if( InitCheck.InitState == InitCheck.InitCheckState.FINISHED )
			{
				if( SystemData.NeedUpdate )
				{
                    isWaitInitCheck = false;
                    Debug.Log("Need update.");
                    showUpdateDialog();
					gameObjectSpinner.SetActive( false );
                    
                } else if( InitCheck.AssetVer == 0 )
				{
					// アセットが無い場合はDL処理中の可能性があるため、ローディング画面へ遷移させる
                    Debug.Log(Controller.ContentLoadingState);
                    Debug.Log("wait for Controller.ContentLoadingState != Controller.ContentLoadingStateType.Running.");

                    if ( Controller.ContentLoadingState == Controller.ContentLoadingStateType.Running )
                    {
						Dictionary<string, object> sceneParam = new Dictionary<string, object>();
						sceneParam.Add( "scene", "Opening" );

						isWaitInitCheck = false;

						// The polling stops before the Loader scene loads, with "Opening" passed
						// as the "scene" parameter.
						Controller.LoadScene( "Loader", sceneParam, true, false );
					}

				} else if( isSetSoundFinished )
				{
					isWaitInitCheck = false;

					activateButtons();
					gameObjectSpinner.SetActive( false );

					// The continue dialog opens automatically only after the buttons are shown,
					// which keeps the serial check in ShowContinueDialog.
					if( shouldOpenContinueDialog )
					{
						ShowContinueDialog();
					}
                }
			}
		}

        private void OnGUI()
        {
            // The input fields are drawn only while the continue dialog exists and reports the
            // Busy state.
            if (dialogContinue == null || dialogContinue.State != Dialog.StateType.Busy)
            {
                return;
            }

            if ( textUserID != null )
            {
                Vector3[] worldCorners = new Vector3[4];
                textUserID.rectTransform.GetWorldCorners(worldCorners);
                // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, and the
                // code treats world coordinates as screen pixels. IMGUI's y axis runs downward, so
                // the top is flipped. For example, corners at y 100 and 140 on a 1080-pixel screen
                // give areaY 940 and height 40.
                float areaX = worldCorners[0].x;
                float areaY = Screen.height - worldCorners[2].y;
                float areaWidth = worldCorners[2].x - worldCorners[0].x;
                float areaHeight = worldCorners[2].y - worldCorners[0].y;
                Rect area = new Rect(areaX, areaY, areaWidth, areaHeight);

                // Textを設定する(9桁数値入力)
                userID = GUI.TextArea(area, userID, 9, guiStyle);
                // The field caps input at nine characters, then every non-digit is removed. Pasted
                // text such as "12a34" becomes "1234".
                userID = Regex.Replace(userID, @"[\D]", string.Empty);    // 数字以外の削除
                textUserID.text = userID;
            }

            if (textPassword != null)
            {
                Vector3[] worldCorners = new Vector3[4];
                textPassword.rectTransform.GetWorldCorners(worldCorners);
                float areaX = worldCorners[0].x;
                float areaY = Screen.height - worldCorners[2].y;
                float areaWidth = worldCorners[2].x - worldCorners[0].x;
                float areaHeight = worldCorners[2].y - worldCorners[0].y;
                Rect area = new Rect(areaX, areaY, areaWidth, areaHeight);

                password = GUI.PasswordField(area, password, '*', guiStyle);
                // Removes any character outside word characters and the listed ASCII symbol
                // ranges. The Text then shows one asterisk for each character left.
                password = Regex.Replace(password, @"[^\w!-/:-@≠\[-`{-~]", string.Empty);
                textPassword.text = Regex.Replace(password, ".", "*");
            }
        }

        /// <summary>
        /// Inspector-editable pair: Key is matched against SystemData.GetLanguage() in
        /// setCopyright.
        /// </summary>
        [Serializable]
		public class StringSpritePair
		{
			[SerializeField]
			internal string Key;

			[SerializeField]
			internal Sprite Value;
		}
	}
}
