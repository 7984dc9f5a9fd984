/*
 * Runs the title screen. Awake reads the stored user ID and token to decide between a logged-in
 * and a logged-out screen. Start then loads a background, waits for the audio module, plays the
 * title sound, runs the optional cache wipe and finally raises isWaitInitCheck. Update polls
 * InitCheck each frame and, depending on the result, shows a retry dialog or an update dialog,
 * loads the Loader scene, or reveals the buttons. Most button handlers stop at a multi-login
 * dialog while SystemData.GetSerial() is nonzero. OnGUI draws hidden IMGUI fields over the
 * continue dialog to collect the ID and password that ContinueGame hands on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using USnd;
using Jalvabex.AssetBundles;
using Jalvabex.Apps;
using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.Login;
using Jalvabex.Utils;
using Jalvabex.Localizations;
using Jalvabex.Setting;
using Jalvabex.Chats;

namespace Jalvabex.Opening
{
	public class TitleManager : MonoBehaviour
	{
		// start画面のバージョン、IDを表示するテキスト変数
		[SerializeField, Tooltip("アプリインフォメーション")]
		private	Text	textAppInfo;

		// start画面の背景画像
		[Tooltip("背景画像")]
		[SerializeField]
		private	Image	imageBackground;

		// start ボタン
		[Tooltip("STARTボタン")]
		[SerializeField]
		private GameObject	gameObjectButtonStart;

		// new ボタン
		[Tooltip("NEWボタン")]
		[SerializeField]
		private GameObject	gameObjectButtonNew;

		// continue ボタン
		[Tooltip("CONTINUEボタン")]
		[SerializeField]
		private GameObject	gameObjectButtonContinue;

		// setting ボタン
		[Tooltip("Settingボタン")]
		[SerializeField]
		private GameObject	gameObjectButtonSetting;

		/// <summary>
		/// Shown from Awake until Update either reveals the buttons or opens the update dialog.
		/// </summary>
		[Tooltip("読み込みクルクル")]
		[SerializeField]
		private GameObject gameObjectSpinner;
		
		// 背景画像リストのデータファイルへのパス
		[SerializeField]
		private string		backgroundAssetBundlePath = string.Empty;
		/// <summary>
		/// Awake sets its Range to 0 before anything else runs.
		/// </summary>
		[SerializeField]
		private TitleBackground titleBackground;
		/// <summary>
		/// Disabled in Awake and enabled only at the end of setBackgroundImage, after the sprite
		/// has been chosen.
		/// </summary>
		[SerializeField]
		private Animator backgroundAnimator;

		/// <summary>
		/// While this dialog's State is Busy, OnGUI draws the ID and password input fields over its
		/// Text components.
		/// </summary>
		[Tooltip("引継ぎダイアログ")]
		[SerializeField]
		private Dialog		dialogContinue			= null;
		/// <summary>
		/// Its rect places the IMGUI ID field, and it receives the digits-only ID typed there.
		/// </summary>
		[SerializeField]
		private Text		textUserID				= null;
		/// <summary>
		/// Its rect places the IMGUI password field, and it shows one '*' per accepted character.
		/// </summary>
		[SerializeField]
		private Text		textPassword			= null;


        /// <summary>
        /// Each alert dialog is built on its first show and reused after that, so its settings are
        /// fixed the first time.
        /// </summary>
        private AlertDialog	dialogCurrencyNotFoundError		= null;
		private AlertDialog dialogBillingCaution			= null;
		private AlertDialog	dialogCheckError				= null;
		private AlertDialog dialogMultiLoginError			= null;
		private AlertDialog dialogUpdate					= null;
		private AlertDialog dialogClearCache				= null;

		/// <summary>
		/// Read from the scene parameters only when a stored user ID exists; honoured once Update
		/// has activated the buttons.
		/// </summary>
		private bool		shouldOpenContinueDialog		= false;

		/// <summary>
		/// True when the stored ID or token is empty or equals "__NULL_STRING__"; this picks the
		/// buttons, the background and the sound.
		/// </summary>
		private bool		isLoggedOut						= true;
		/// <summary>
		/// Update will not reveal the buttons until setSound has run.
		/// </summary>
		private bool		isSetSoundFinished				= false;
		private bool		isCacheClear					= false;
		/// <summary>
		/// Update polls InitCheck only while this is true; every branch that acts clears it, and
		/// the retry dialog sets it again.
		/// </summary>
		private bool		isWaitInitCheck					= false;
		
		/// <summary>
		/// Holds the stored ID first, then whatever is typed in the continue dialog; OnGUI keeps it
		/// to at most 9 digits.
		/// </summary>
		private String		userID							= string.Empty;
		private String		userToken						= string.Empty;
		/// <summary>
		/// Cleared right after ContinueGame passes it on, so the field starts empty the next time
		/// the dialog opens.
		/// </summary>
		private String		password						= string.Empty;

		/// <summary>
		/// Awake gives it font size 1 on a style with no background, so the IMGUI fields are barely
		/// visible and the mirrored uGUI text is what the user sees.
		/// </summary>
		private GUIStyle	guiStyle						= new GUIStyle(GUIStyle.none);

        /// <summary>
        /// Set to true in Awake and to false as soon as a start, new or continue path begins.
        /// </summary>
        public static bool IsTitle { get; private set; }

        /// <summary>
        /// STARTボタンタップによる始まり
        /// </summary>
        public void StartGame()
		{
			// A nonzero serial counts as a multi-login, and its dialog's only button quits the
			// app.
			if (SystemData.GetSerial() != 0)
			{
				showMultiLoginErrorDialog();
				return;
			}
			
			// 音を止める
			AudioManager.StopLabel("se_vader_breath");

			IsTitle	= false;
			LoginAuthorize.GetInstance<LoginAuthorize>().Execute(LoginAuthorize.DoDefaultDoneAction);
		}

		/// <summary>
		/// NEWボタンタップによる始まり
		/// </summary>
		public void NewGame()
		{
			
			if (SystemData.GetSerial() != 0)
			{
				showMultiLoginErrorDialog();
				return;
			}

			AudioManager.StopAll();
			// Resets the prologue flag to 0 before key creation starts a fresh account.
			SystemData.SetPrologue(0);
            Controller.StartProcessing();
			IsTitle	= false;
            LoginCreateKey.GetInstance<LoginCreateKey>().Execute();
		}

		/// <summary>
		/// CONTINUEボタンタップによるシリアルコード入力欄表示
		/// </summary>
		public void ShowContinueDialog()
		{
			if (SystemData.GetSerial() != 0)
			{
				showMultiLoginErrorDialog();
				return;
			}

			// The title is reassigned from localization on every open.
			dialogContinue.Title	= LocalizationManager.Instance.GetValue("UNITY_CLIENT_DIALOG_TRANSFER_DATA_TITLE", false, "Undefined");
			dialogContinue.Show();
		}

		/// <summary>
		/// 引継ぎダイアログ「OK」タップによる続きすぎ開始
		/// </summary>
		public void ContinueGame()
		{
			// 音を止める
			AudioManager.StopLabel("se_vader_breath");

			IsTitle			= false;
			// Passes the ID and password typed through OnGUI.
			TransTransitionData.GetInstance<TransTransitionData>().Execute(userID, password);
			password		= string.Empty;
		}

		/// <summary>
		/// ユーザー規約へジャンプ
		/// </summary>
		public void JumpToUserPolicy()
		{
			if (SystemData.GetSerial() != 0)
			{
				showMultiLoginErrorDialog();
				return;
			}

			// 課金無したらエラー出して切る
			var		initCurrency		= SystemData.GetInitialCurrency();

			// The user policy page needs the initial currency as the "cur" query value.
			if (!string.IsNullOrEmpty(initCurrency))
			{
				// 音を止める
				AudioManager.StopLabel("se_vader_breath");

				var paramDict = new Dictionary<string, string>()
				{
					{ "link_back_url",	string.Empty },
					{ "is_title",		"true" },
					{ "skip", "true"},
					{ "cur",			initCurrency },
					{ "sub_ln",			SystemData.GetLocale() }
				};

				// The query sets is_title and skip to "true" and adds the locale as sub_ln.
				Controller.LoadUrl(NetworkManager.GetUri("help/user_policy", paramDict), null, true);
			}
			else
			{
				// With no currency recorded, this shows an error and calls
				// PurchaseManager.GetCurrency, so a later tap can try again.
				showCurrencyNotFoundErrorDialog();
				PurchaseManager.GetCurrency();
			}

		}

		/// <summary>
		/// FORMにジャンプ
		/// </summary>
		public void JumpToForm()
		{
			// 音を止める
			AudioManager.StopLabel("se_vader_breath");

			// The contact form gets the legacy and current device hashes, the OS name, app
			// version, locale and notification token, with "back" set to "title".
			var			contentOpenParam = new Dictionary<string, string>()
				{
					{ "back",		"title" },
					{ "menu_hide",	"true" },
					{ "h",			SystemData.GetLegacyDeviceHash() },
					{ "h2",			SystemData.GetDeviceHash() },
					{ "on",			SystemData.GetOsName() },
					{ "a",			SystemData.GetVersionName() }, 
                    {"ln",          SystemData.GetLocale()},
					{ "dt",			NotificationsPlugin.GetInstance<JalvabexNotificationsPlugin>().GetTokenID() }
				};

			Controller.LoadUrl(NetworkManager.GetUri("contact/form", contentOpenParam, true), null, true);
		}

		/// <summary>
		/// Unlike the other handlers, this one has no serial check. The positive button is labelled
		/// Cancel and has no action, while the negative button labelled OK calls
		/// Controller.ClearCache(false).
		/// </summary>
		public void ShowClearCacheDialog()
		{
			if (dialogClearCache == null)
			{
				dialogClearCache					= AlertDialog.Create();
				dialogClearCache.Title              = LocalizationManager.Instance.GetValue("UNITY_CLIENT_CLEAR_CACHE", false, "Undefined");
				dialogClearCache.Detail			    = LocalizationManager.Instance.GetValue("UNITY_CLIENT_DIALOG_CONFIRMATION_DETAIL", false, "Undefined");
				dialogClearCache.PositiveButtonSettings  = new AlertDialog.ButtonSettings(true, Localization.StringConsts.Cancel, null);
				dialogClearCache.NeutralButtonSettings   = new AlertDialog.ButtonSettings(false, string.Empty);
				dialogClearCache.NegativeButtonSettings  = new AlertDialog.ButtonSettings(true, Localization.StringConsts.OK, () =>
				{
					Controller.ClearCache(false);
				});
				dialogClearCache.CancelMode		    = Dialog.CancelModeType.Dismiss;
				dialogClearCache.CloseButtonEnabled = false;
			}
			dialogClearCache.Show();
		}
        /// <summary>
        /// 設定ダイアログを表示
        /// </summary>
        public void ShowSettingDialog()
		{
			if (SystemData.GetSerial() != 0)
			{
				showMultiLoginErrorDialog();
				return;
			}

			SettingManager.Open();
		}
		#region -Private

		/// <summary>
		/// ボタン表示
		/// </summary>
		private void activateButtons()
		{
			// ログアウト状態ならnew表示 continueは0.5秒後に表示
			if (isLoggedOut)
			{
				gameObjectButtonStart.SetActive(false);
				gameObjectButtonNew.SetActive(true);
				// Invoke finds the method by its name string, so renaming activateContinueButton
				// would silently stop the Continue button from appearing.
				Invoke("activateContinueButton", 0.5f);
			}
			else
			{
				gameObjectButtonStart.SetActive(true);
				gameObjectButtonNew.SetActive(false);
				gameObjectButtonContinue.SetActive(false);
			}

			gameObjectButtonSetting.SetActive(true);
		}

		/// <summary>
		/// 背景画像を設定
		/// </summary>
		private IEnumerator setBackgroundImage()
		{
			Sprite			background			= null;
			// Only a logged-in user gets a bundle background; a logged-out user gets a null
			// overrideSprite, so the Image keeps its own sprite.
			if (!isLoggedOut)
			{
				// 背景候補が記載されているassetを取り出して画像設定
				TitleBackgroundData	backgrounds		= null;
				String			imageUrl			= AssetBundleManager.GetUrlByFilename(backgroundAssetBundlePath);
				AssetBundleManager.Request(imageUrl, 300, string.Empty);
				// Waits one frame at a time while the status is Access. Finished reads the data,
				// and any other status gives up with no background.
				while(true)
				{
					AssetBundleManager.Status	status	= AssetBundleManager.GetStatus(imageUrl);
					if(status == AssetBundleManager.Status.Finished)
					{
						AssetBundle	ab	= AssetBundleManager.GetAssetBundle(imageUrl);
						if(ab != null && ab.LoadMainAsset<TitleBackgroundData>() != null)
						{
							backgrounds	= ab.LoadMainAsset<TitleBackgroundData>();
						}
						break;
					}
					else if (status == AssetBundleManager.Status.Access)
					{
						yield return null;
					}
					else
					{
						break;
					}
				}
				// The bundle is released on every exit from the loop, including failure.
				AssetBundleManager.Release(imageUrl);

				if (backgrounds != null)
				{
					var sprites = backgrounds.Sprites;
					if (sprites != null && sprites.Length > 0)
					{
						// Random.Range with ints excludes the upper bound, so with 3 sprites the
						// index is 0, 1 or 2.
						background = sprites[UnityEngine.Random.Range(0, sprites.Length)];
					}
				}
			}

			imageBackground.overrideSprite = background;
			backgroundAnimator.enabled = true;
		}

		/// <summary>
		/// バージョン、IDを表示
		/// </summary>
		private void showAppInfo()
		{
			String		appInfo			= string.Format("Version {0}\n", SystemData.GetVersionName());
			
			// The ID is shown only when it is exactly 9 characters, split 3-3-3; for example
			// "123456789" becomes "ID:123-456-789".
			if (!isLoggedOut && userID.Length == 9)
			{
				appInfo				+= string.Format("ID:{0}-{1}-{2}", userID.Substring(0, 3), userID.Substring(3, 3), userID.Substring(6, 3));
			}
			
			textAppInfo.text	= appInfo;
		}

		/// <summary>
		/// CONTINUEボタン表示の遅延実行
		/// </summary>
		private void activateContinueButton()
		{
			gameObjectButtonContinue.SetActive(true);
		}

        private void showCurrencyNotFoundErrorDialog()
        {
            if (dialogCurrencyNotFoundError == null)
            {
                dialogCurrencyNotFoundError                              = AlertDialog.Create();
                dialogCurrencyNotFoundError.Title                        = Localization.StringConsts.Error;
                dialogCurrencyNotFoundError.Detail                       = LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_UNKNOWN", false, "Undefined");
                dialogCurrencyNotFoundError.PositiveButtonSettings       = new AlertDialog.ButtonSettings(true, Localization.StringConsts.OK);
                // The chained assignment hides both the Negative and Neutral buttons, leaving only
                // OK.
                dialogCurrencyNotFoundError.NegativeButtonSettings       =
                dialogCurrencyNotFoundError.NeutralButtonSettings        = new AlertDialog.ButtonSettings(false, string.Empty);
                dialogCurrencyNotFoundError.CancelMode                   = Dialog.CancelModeType.Dismiss;
                dialogCurrencyNotFoundError.CloseButtonEnabled           = false;
            }
            dialogCurrencyNotFoundError.Show();
        }

		private void showBillingCoutionDialog()
		{
			if (dialogBillingCaution == null)
			{
				dialogBillingCaution                              = AlertDialog.Create();
				dialogBillingCaution.Detail                       = LocalizationManager.Instance.GetValue("UNITY_CLIENT_DESCRIPTION_DETAIL", false, "Undefined");
				dialogBillingCaution.PositiveButtonSettings       = new AlertDialog.ButtonSettings(true, Localization.StringConsts.OK);
				dialogBillingCaution.NegativeButtonSettings       =
				dialogBillingCaution.NeutralButtonSettings        = new AlertDialog.ButtonSettings(false, string.Empty);
				dialogBillingCaution.CancelMode                   = Dialog.CancelModeType.Dismiss;
				dialogBillingCaution.CloseButtonEnabled           = false;
				// Closing records the flag that Start checks through GetInfoDialog, so this
				// caution is skipped on later launches.
				dialogBillingCaution.OnClose                      += () =>
				{ 
                    SystemData.SetInfoDialog(true);
				};
			}
			dialogBillingCaution.Show();
		}

		private void showCheckErrorDialog()
		{
			if (dialogCheckError == null)
			{
				dialogCheckError                              = AlertDialog.Create();
				dialogCheckError.Title                        = LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR", false, "Undefined");
				dialogCheckError.Detail                       = LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_COMMUNICATION", false, "Undefined");
				dialogCheckError.CloseButtonEnabled           = false;
				dialogCheckError.OutsideTouchable             = true;
				// The retry is hooked to OnClosed rather than to the button. It restarts the
				// InitCheck.Init coroutine and resumes polling in Update.
				dialogCheckError.OnClosed                     += () =>
				{
					isWaitInitCheck	= true;
					StartCoroutine(InitCheck.Init());
				};
				dialogCheckError.NeutralButtonSettings        = 
				dialogCheckError.NegativeButtonSettings       = new AlertDialog.ButtonSettings(false, string.Empty);
				dialogCheckError.CancelMode                   = Dialog.CancelModeType.Dismiss;
				dialogCheckError.PositiveButtonSettings       = new AlertDialog.ButtonSettings(true, Localization.StringConsts.Retry);
			}
			dialogCheckError.Show();
		}

		private void showUpdateDialog()
		{
			if (dialogUpdate == null)
			{
				dialogUpdate                              = AlertDialog.Create();
				dialogUpdate.Detail                       = LocalizationManager.Instance.GetValue("UNITY_CLIENT_DIALOG_UPDATE_DETAIL", false, "Undefined");
				// OK opens the store page and then quits; the dialog cannot be cancelled.
				dialogUpdate.PositiveButtonSettings       = new AlertDialog.ButtonSettings(true, Localization.StringConsts.OK, () =>
				{
					Application.OpenURL(SystemData.StoreUrl);
					Application.Quit();
				});
				dialogUpdate.NeutralButtonSettings        =
				dialogUpdate.NegativeButtonSettings       = new AlertDialog.ButtonSettings(false, string.Empty);
				dialogUpdate.Cancelable                   = false;
				dialogUpdate.CancelMode                   = Dialog.CancelModeType.Dismiss;
			}
			dialogUpdate.Show();
		}

		private void showMultiLoginErrorDialog()
		{
			if (dialogMultiLoginError == null)
			{
				dialogMultiLoginError                              = AlertDialog.Create();
				dialogMultiLoginError.Title                        = Localization.StringConsts.Error;
				dialogMultiLoginError.Detail                       = LocalizationManager.Instance.GetValue("UNITY_CLIENT_DIALOG_MULTI_LOGIN_DETAIL", false, "Undefined");
				// The only button quits the app, and Cancelable is false.
				dialogMultiLoginError.PositiveButtonSettings       = new AlertDialog.ButtonSettings(true, Localization.StringConsts.Quit, () =>
				{
					Application.Quit();
				});
				dialogMultiLoginError.NeutralButtonSettings        =
				dialogMultiLoginError.NegativeButtonSettings       = new AlertDialog.ButtonSettings(false, string.Empty);
				dialogMultiLoginError.Cancelable                   = false;
				dialogMultiLoginError.CancelMode                   = Dialog.CancelModeType.Dismiss;
			}
			dialogMultiLoginError.Show();
		}

		/// <summary>
		/// 音再生
		/// </summary>
		private void setSound()
		{
			// The master volume is applied before anything plays.
			AudioHelper.ApplyMasterVolumeFromSystemData();
			if (isLoggedOut)
			{
				// Logged out stops every sound before playing the breathing label; logged in plays
				// the title music.
				AudioManager.StopAll();
				AudioManager.Play("se_vader_breath");
			}
			else
			{
				AudioManager.Play("bg_main_title_rebel_bolockade_runner");
			}
			// This gates activateButtons in Update.
			isSetSoundFinished	= true;
		}

		#endregion
		#region -MonoBehavior

		private void Awake()
		{
			titleBackground.Range = 0;
			backgroundAnimator.enabled = false;
			
			// スプラッシュ画面を消す
			LogManager.RemoveLog(LogManager.LogType.TEXTURE, "Splash");

			IsTitle		= true;

			guiStyle.fontSize	= 1;
			guiStyle.richText	= false;
			guiStyle.alignment	= TextAnchor.MiddleCenter;
			guiStyle.clipping	= TextClipping.Clip;

			// ユーザー情報取得
			userID				= SystemData.GetUserId();
			userToken			= SystemData.GetUserToken();
			// userID and isLoggedOut must be set before showAppInfo and every later decision that
			// reads them.
			isLoggedOut			= string.IsNullOrEmpty(userID) || string.IsNullOrEmpty(userToken) || userID == "__NULL_STRING__" || userToken == "__NULL_STRING__";
			
			// 各ボタン等の状態初期化
			gameObjectButtonStart.SetActive(false);
			gameObjectButtonNew.SetActive(false);
			gameObjectButtonContinue.SetActive(false);
			gameObjectButtonSetting.SetActive(false);
			gameObjectSpinner.SetActive(true);
			showAppInfo();

			dialogContinue.gameObject.SetActive(true);

			// Currency初期値
			if (string.IsNullOrEmpty(SystemData.GetInitialCurrency()))
			{
				// The initial currency is seeded from the current one only when it is still empty,
				// so it keeps its first value.
				SystemData.SetInitialCurrency(SystemData.GetCurrency());
			}

			// キャッシュ削除フラグ
			if (Controller.SceneParams != null && Controller.SceneParams.ContainsKey("isCacheDelete") && Controller.SceneParams["isCacheDelete"] is bool)
			{
				isCacheClear	= (bool)Controller.SceneParams["isCacheDelete"];
			}

			// CONTINUE遷移フラグ
			bool		hasUserID				= !string.IsNullOrEmpty(userID) && userID != "__NULL_STRING__";
			// Without a stored ID, the continue dialog is never opened automatically.
			if (hasUserID && Controller.SceneParams != null && Controller.SceneParams.ContainsKey("shouldOpenContinueDialog") && Controller.SceneParams["shouldOpenContinueDialog"] is bool)
			{
				shouldOpenContinueDialog	= (bool)Controller.SceneParams["shouldOpenContinueDialog"];
			}
		}

		private IEnumerator Start()
		{
			Controller.SetContentArea();
			
			Controller.OnBackPressed	+= () =>
			{
				Controller.ConfirmToQuit();
			};

			ChatManager.ForceUpdate();
			StartCoroutine(setBackgroundImage());

			if (!SystemData.GetInfoDialog())
			{
				showBillingCoutionDialog();
			}

            // Waits for the audio module without limit; after 30 s it logs a warning on every
            // further frame but keeps waiting.
            float startTime = Time.realtimeSinceStartup;
            while (!AudioHelper.CanUseAudioModule)
            {
                float totalTime = Time.realtimeSinceStartup - startTime;
                if (totalTime >= 30)
                {
                    Debug.LogWarning(string.Format("Booting audio module takes too much time. Time: {0}.", totalTime.ToString()));
                }
                yield return null;
            }
			setSound();
			
			// A requested cache wipe reboots audio, deletes local data and clears the asset
			// bundles, bracketed by Start/EndProcessing.
			if (isCacheClear)
			{
				Controller.StartProcessing();
                
                yield return StartCoroutine(AudioHelper.BootOrRebootAudioModule());

				InitCheck.DeleteLocalData();
				yield return StartCoroutine(AssetBundleManager.Clear());

				Controller.EndProcessing();
			}

			// Polling starts only after sound setup and any cache wipe have finished.
			isWaitInitCheck	= true;
		}

		private void Update()
		{
			if (isWaitInitCheck)
			{
				// Any state at or below NONE counts as a failed check and opens the retry dialog.
				if (InitCheck.InitState <= InitCheck.InitCheckState.NONE)
				{
					isWaitInitCheck	= false;
					showCheckErrorDialog();
				}
				else if (InitCheck.InitState == InitCheck.InitCheckState.FINISHED)
				{
					// The order matters: a required update comes first, then a missing asset set,
					// then the normal title.
					if (SystemData.NeedUpdate)
					{
						isWaitInitCheck	= false;
						showUpdateDialog();
						gameObjectSpinner.SetActive(false);
					}
					else if (InitCheck.AssetVer == 0)
					{
						// アセットが保存されていないので、一括DL画面へ
						var	option	= new Dictionary<string, object> { { "scene", "Opening" } };
						isWaitInitCheck	= false;
						Controller.LoadScene("Loader", option, true, false);
					}
					else if (isSetSoundFinished)
					{
						isWaitInitCheck	= false;
						activateButtons();
						gameObjectSpinner.SetActive(false);

						// 引継ぎダイアログを開くフラグがあるなら開く
						if (shouldOpenContinueDialog)
						{
							ShowContinueDialog();
						}
					}
				}
			}
		}

		/// <summary>
		/// 入力フォームの表示
		/// </summary>
		private void OnGUI()
		{
			float	scaleFactor	= CanvasUtil.DefaultScaleFactor;

			// Input is drawn only while the continue dialog is Busy.
			if (dialogContinue == null || dialogContinue.State != Dialog.StateType.Busy)
			{
				return;
			}

			if (textUserID != null)
			{
				Vector3[] corners	= new Vector3[4];
				textUserID.rectTransform.GetWorldCorners(corners);

				// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right. World
				// positions are used as screen pixels, and y is flipped because IMGUI measures
				// from the top.
				float		x	= corners[0].x;
				float		y	= Screen.height - corners[2].y;
				float		w	= corners[2].x - corners[0].x;
				float		h	= corners[2].y - corners[0].y;

				Rect		rect	= new Rect(x, y, w, h);

				// TextArea caps input at 9 characters, then every non-digit is stripped; for
				// example "12a34" becomes "1234".
				userID				= GUI.TextArea(rect, userID, 9, guiStyle);
				userID				= System.Text.RegularExpressions.Regex.Replace(userID, @"[\D]", string.Empty);
				textUserID.text		= userID;
			}

			if (textPassword != null)
			{
				Vector3[] corners	= new Vector3[4];
				textPassword.rectTransform.GetWorldCorners(corners);

				float x	= corners[0].x;
				float y	= Screen.height - corners[2].y;
				float w	= corners[2].x - corners[0].x;
				float h	= corners[2].y - corners[0].y;

				Rect rect	= new Rect(x, y, w, h);

				password			= GUI.PasswordField(rect, password, '*', guiStyle);
				// Keeps word characters, the printable ASCII punctuation in the listed ranges and
				// '≠'; everything else is removed.
				password			= System.Text.RegularExpressions.Regex.Replace(password, @"[^\w!-/:-@≠\[-`{-~]", string.Empty);
				// The visible text has one '*' per kept character.
				textPassword.text	= System.Text.RegularExpressions.Regex.Replace(password, ".", "*");
			}
		}

		#endregion
	}
}
