/*
 * Runs the title screen: it locks portrait orientation, then decides from the stored user ID and
 * token whether the player is logged out, hides every button behind a spinner and starts the sound
 * coroutine. Start only prepares state and sets isWaitInitCheck; Update then polls InitCheck every
 * frame until it fails, asks for an update, sends the app to the Loader scene, or finishes once
 * sound setup is done, and only then shows the buttons. The START, NEW and continue handlers first
 * refuse with a quit-only dialog when the stored serial is nonzero, and otherwise hand control to
 * the login or transfer routines. While the continue dialog is Busy, OnGUI lays IMGUI input fields
 * over that dialog, and ContinueGame sends what the player typed there.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Login;

namespace Title
{
    public class Title : MonoBehaviour
    {
        [Tooltip("STARTボタン")]
        public GameObject ButtonStart;
        [Tooltip("NEWボタン")]
        public GameObject ButtonNew;
        [Tooltip("CONTINUEボタン")]
        public GameObject ButtonContinue;
        [Tooltip("ClearCacheボタン")]
        public GameObject ButtonClearCache;

        [Tooltip("Languageボタン")]
        public GameObject ButtonLanguage;
        [Tooltip("読み込みクルクル")]
        public GameObject GameObjectSpinner;
        [Tooltip("コピーライト画像")]
        public Image ImageCopyright;
        [Tooltip("差し替え用コピーライト画像一覧")]
        public System.Collections.Generic.List<StringSpritePair> SpritesCopyright;

        [Tooltip("背景画像")]
        public Image ImageBackground;
        [Tooltip("差し替え用背景画像一覧")]
        public Sprite[] SpritesBackground;

        [Tooltip("引継ぎダイアログ")]
        public Dialog ContinueDialog;
        [Tooltip("言語リストダイアログ")]
        public Dialog DialogLanguageList;
        [System.Serializable]
        public class StringSpritePair
        {
            public string Key;
            public Sprite Value;
        }
        [System.Serializable]
        public class ContinueDialogSettings
        {
            public RectTransform RectTransformUserID;
            public RectTransform RectTransformPassword;
            public Text TextUserID;
            public Text TextPassword;
            /// <summary>
            /// Filled from the stored ID in Start only when that ID has exactly 9 characters; OnGUI
            /// then keeps it to digits only and at most 9 characters.
            /// </summary>
            internal string UserID = string.Empty;
            internal string Password = string.Empty;
            /// <summary>
            /// Built from GUIStyle.none, and Start sets its fontSize to 1, so the IMGUI fields draw
            /// no background and almost no text; the typed values are shown instead through
            /// TextUserID and TextPassword.
            /// </summary>
            internal GUIStyle GUIStyle = new GUIStyle(GUIStyle.none);
        }
        [Tooltip("引継ぎダイアログ設定")]
        public ContinueDialogSettings TheContinueDialogSettings = new ContinueDialogSettings();
        public Text TextAppInfo;
        public Dialog WaitingTextDialog;
        /// <summary>
        /// Set true in Start and set back to false just before StartGame, NewGame or ContinueGame
        /// hands control elsewhere.
        /// </summary>
        public static bool IsTitle { get; private set; }

        private AlertDialog currencyNotFoundErrorDialog;
        private AlertDialog billingCautionDialog;
        private AlertDialog checkErrorDialog;
        private AlertDialog multiLoginErrorDialog;
        private AlertDialog updateDialog;
        private AlertDialog clearCacheDialog;

        private string userID = string.Empty;
        private string userToken = string.Empty;
        /// <summary>
        /// Starts true and is recomputed in Start; it decides the buttons, the background, the
        /// sound defaults and whether the ID appears in the app info.
        /// </summary>
        private bool isLoggedOut = true;

        private bool shouldOpenContinueDialog;
        /// <summary>
        /// Set by setSound on success and also on sound failure, so Update is never left waiting
        /// for it.
        /// </summary>
        private bool isSetSoundFinished;
        private bool isCacheClear;
        /// <summary>
        /// Gates Update. It is set at the end of Start and again by the retry handler of the
        /// check-error dialog, and cleared whenever Update reaches an outcome, so each outcome
        /// fires once per wait.
        /// </summary>
        private bool isWaitInitCheck;
        void Awake()
        {
            // The orientation is fixed to portrait and every autorotate flag is turned off, so the
            // device cannot rotate away from it.
            Screen.orientation = ScreenOrientation.Portrait;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortraitUpsideDown = false;
        }
        private IEnumerator Start()
        {
            // Unity runs an IEnumerator Start as a coroutine, so the yields below can wait for
            // local data deletion without blocking the frame.
            LogFile.RemoveLog(LogFile.LOG_TYPE.STARTUP_TIME, "Splash");
            DebugEx.Log("TITLE1 " + LogFile.GetLogFileString(LogFile.LOG_TYPE.STARTUP_TIME));
            IsTitle = true;
            Tutorial.IsPrologue = false;
            // These settings only affect the invisible IMGUI fields drawn in OnGUI.
            TheContinueDialogSettings.GUIStyle.fontSize = 1;
            TheContinueDialogSettings.GUIStyle.richText = false;
            TheContinueDialogSettings.GUIStyle.alignment = TextAnchor.MiddleCenter;
            TheContinueDialogSettings.GUIStyle.clipping = TextClipping.Clip;

            // login チェック
            userID = SystemData.GetUserId();
            userToken = SystemData.GetUserToken();
            // An ID or token that is empty, null or the literal "__NULL_STRING__" counts as logged
            // out; both values must be usable for a logged-in state.
            isLoggedOut = (string.IsNullOrEmpty(userID) || string.IsNullOrEmpty(userToken) ||
                userID == "__NULL_STRING__" || userToken == "__NULL_STRING__");

            // 表示を初期化
            ButtonStart.SetActive(false);
            // The buttons stay hidden until Update calls activateButtons, and the spinner shows
            // until then.
            ButtonNew.SetActive(false);
            ButtonContinue.SetActive(false);
            ButtonClearCache.SetActive(false);
            ButtonLanguage.SetActive(false);
            GameObjectSpinner.SetActive(true);

            // グローバルアラート消去
            Alert.Clear();
            Badge.Clear();

            // 全端末ロック状態を消去
            Lock.Clear();

            showDebugInfo();
            showAppInfo();

            // Both dialogs are activated here so OnGUI and SetDefaultLanguage can reach their
            // state before they are first shown.
            ContinueDialog.gameObject.SetActive(true);
            WaitingTextDialog.gameObject.SetActive(true);

            // 通貨単位の記録
            string currency = SystemData.GetCurrency();
            DebugEx.Log("CURRENCY Title " + SystemData.GetCurrency());
            // The initial currency is written only when none has been stored, so it keeps the
            // value seen on the first run; JumpToUserPolicy depends on it.
            if (string.IsNullOrEmpty(SystemData.GetInitialCurrency()))
            {
                SystemData.SetInitialCurrency(currency);
                DebugEx.Log("INITIAL CURRENCY " + SystemData.GetInitialCurrency());
            }

            setCopyright();
            // The language toggle is looked up by a child named exactly as the language code, the
            // same name SetDefaultLanguage later reads back from toggle.name.
            DialogLanguageList.transform.FindChild("Content/" + SystemData.GetLanguage()).GetComponent<Toggle>().isOn = true;

            // キャッシュクリア
            if (BaseSystem.SceneParams != null &&
                BaseSystem.SceneParams.ContainsKey("isCacheDelete") &&
                BaseSystem.SceneParams["isCacheDelete"] is bool)
            {
                // The flag is taken only when the previous scene passed a real bool under this
                // key; any other value leaves it false.
                isCacheClear = (bool)BaseSystem.SceneParams["isCacheDelete"];
            }
            if (isCacheClear)
            {
                // アセットバンドルの削除が完了するのを待つ
                StartCoroutine(InitCheck.DeleteLocalData(true));
                // Polls one frame at a time until InitCheck reports that the deletion has ended,
                // so nothing below runs while local data is still being removed.
                while (InitCheck.IsDeleteLocalData)
                {
                    yield return null;
                }
            }

            // SetSound
            StartCoroutine(setSound());

            // 背景画像
            if (isLoggedOut)
            {
                // 初回
                if (SpritesBackground != null && SpritesBackground.Length > 0)
                {
                    ImageBackground.sprite = SpritesBackground[0];
                }
            }
            else
            {
                // 引き継ぎ後
                if (SpritesBackground != null && SpritesBackground.Length > 0)
                {
                    ImageBackground.sprite = SpritesBackground[Random.Range(0, SpritesBackground.Length)];
                }
            }

            // The same rule is applied again: sprite 0 when logged out, a random sprite otherwise;
            // Random.Range with int bounds excludes the upper bound, so the index stays valid.
            if (SpritesBackground != null && SpritesBackground.Length > 0)
            {
                // 初回
                if (isLoggedOut)
                {
                    ImageBackground.sprite = SpritesBackground[0];
                }
                // 引き継ぎ後
                else
                {
                    ImageBackground.sprite = SpritesBackground[Random.Range(0, SpritesBackground.Length)];
                }
            }

            // login引き継ぎ
            bool isValidUserID = !string.IsNullOrEmpty(userID) &&
                userID != "__NULL_STRING__" &&
                userID.Length == 9;
            // Only a 9-character ID, such as "123456789", prefills the continue dialog, and only
            // then may a shouldOpenContinueDialog flag from the previous scene open it.
            if (isValidUserID)
            {
                TheContinueDialogSettings.UserID = userID;

                // 引継ぎダイアログ
                if (BaseSystem.SceneParams != null &&
                    BaseSystem.SceneParams.ContainsKey("shouldOpenContinueDialog") &&
                    BaseSystem.SceneParams["shouldOpenContinueDialog"] is bool)
                {
                    shouldOpenContinueDialog = (bool)BaseSystem.SceneParams["shouldOpenContinueDialog"];
                }
            }

            // 集金システム情報表記
            if (!SystemData.GetInfoDialog())
            {
                // The info-dialog flag is set true only by the button handlers, so this caution
                // dialog appears on every title visit until the player presses one of them.
                showBillingCoutionDialog();
            }

            // ボタン表示
            DebugEx.Log("wait for InitCheck.InitState == InitCheck.InitCheckState.FINISHED.");
            isWaitInitCheck = true;
        }

        private void Update()
        {
            if (!isWaitInitCheck)
            {
                return;
            }

            // Any state ordered at or below FailedInitCheckPlatformConnect counts as a failure;
            // the wait is cleared before the dialog opens, so the dialog is not reopened every
            // frame.
            if (InitCheck.InitState <= InitCheck.InitCheckState.FailedInitCheckPlatformConnect)
            {
                isWaitInitCheck = false;
                DebugEx.LogWarning("showCheckErrorDialog(). InitCheck.InitState:" + InitCheck.InitState);
                showCheckErrorDialog();
                return;
            }
            // Any other unfinished state just waits for the next frame with the flag still set.
            if (InitCheck.InitState != InitCheck.InitCheckState.FINISHED)
            {
                return;
            }

            // アップデートチェック.
            if (SystemData.GetNeedUpdate())
            {
                // A required update ends the wait with no buttons shown; the dialog it opens
                // offers only the store and then quit.
                isWaitInitCheck = false;
                DebugEx.Log("Need update.");
                showUpdateDialog();
                GameObjectSpinner.SetActive(false);
                return;
            }
            
            // アセットバンドルチェック
            if (InitCheck.AssetVer == 0)
            {
                // アセットバンドルが作成されていない場合, ローダーに遷移
                var sceneParams = new System.Collections.Generic.Dictionary<string, object>();
                // When no asset bundle version exists, the app goes to the Loader scene with
                // "scene" set to "Title"; the transition happens only once ContentLoadingState is
                // Running, and until then the method returns and checks again next frame.
                Debug.Log(BaseSystem.ContentLoadingState);
                sceneParams.Add("scene", "Title");
                DebugEx.Log("wait for BaseSystem.ContentLoadingState != BaseSystem.ContentLoadingStateType.Running.");
                if (BaseSystem.ContentLoadingState == BaseSystem.ContentLoadingStateType.Running)
                {
                    isWaitInitCheck = false;
                    BaseSystem.LoadScene("Loader", sceneParams, false);
                }
                return;
            }
            else if (!isSetSoundFinished)
            {
                // With assets present, the buttons still wait for setSound to finish or fail.
                return;
            }

            // This is the success path: the wait flag is cleared, the buttons appear, the spinner
            // hides, and a requested continue dialog opens on top.
            isWaitInitCheck = false;
            activateButtons();
            GameObjectSpinner.SetActive(false);

            // 引継ぎダイアログ表示
            if (shouldOpenContinueDialog)
            {
                ShowContinueDialog();
            }
        }

        // コピーライト設定
        private void setCopyright()
        {
            string lang = SystemData.GetLanguage();

            foreach (StringSpritePair stringSpritePair in SpritesCopyright)
            {
                if (lang != stringSpritePair.Key)
                {
                    continue;
                }
                ImageCopyright.sprite = stringSpritePair.Value;
                break;
            }
        }

        // デバッグ情報
        private void showDebugInfo()
        {
            // GameObject.Find only finds active objects, so an inactive debug panel is skipped; in
            // non-debug builds the panel is hidden instead.
            GameObject objectDebugInfo = GameObject.Find("PanelDebugInfo");
            if (objectDebugInfo == null)
            {
                return;
            }
            if (!Debug.isDebugBuild)
            {
                objectDebugInfo.SetActive(false);
                return;
            }
            Transform objectText = objectDebugInfo.transform.FindChild("Text");
            if (objectText == null)
            {
                return;
            }

            string text = string.Empty;

            string environment = string.Empty;
            string baseServer = NetworkManager.GetBaseServer(true);
            // The environment label comes from the first substring that matches the base server
            // URL; if none matches, the label stays empty.
            if (baseServer.Contains("p59"))
            {
                environment = "本番環境";
            }
            else if (baseServer.Contains("7c296210"))
            {
                environment = "DEV環境";
            }
            else if (baseServer.Contains("chk"))
            {
                environment = "MG環境";
            }
            else if (baseServer.Contains("stg"))
            {
                environment = "STG環境";
            }

            text += string.Format("リビジョン:{0}, デバイス:{1}, OS:{2}, 環境:<color=yellow>{3}</color>\n",
                SystemData.GetSvnVersionName(),
                SystemData.GetDeviceName(),
                SystemData.GetOsVersion(),
                environment);
            text += string.Format("ビルド日:{0}, システム言語:<color=yellow>{1}</color>, アプリ内言語:<color=yellow>{2}</color>",
                SystemData.GetSvnBuildDate(),
                SystemData.GetNativeLanguage(),
                SystemData.GetLanguage());
            text += string.Format("システムロケール:<color=yellow>{0}</color>, アプリ内ロケール:<color=yellow>{1}</color>\n",
                SystemData.GetNativeLocale(),
                SystemData.GetLocale());
            text += string.Format("通貨単位:<color=yellow>{0}</color>, 初期通貨単位:<color=yellow>{1}</color>\n",
                SystemData.GetCurrency(),
                SystemData.GetInitialCurrency());
            text += string.Format("Webバージョン:{0}, URL:{1}",
                SystemData.GetSvnWebVersion(),
                baseServer);
            objectDebugInfo.SetActive(true);
            // The Text is found again by path here; the earlier FindChild only confirms that it
            // exists.
            GameObject.Find("PanelDebugInfo/Text").GetComponent<Text>().text = text;
        }

        private void showAppInfo()
        {
            string text = string.Format("Version {0}\n", SystemData.GetVersionName());
            // A 9-character ID is shown in three groups, for example "123456789" becomes
            // "ID:123-456-789"; a logged-out player sees only the version.
            if (!isLoggedOut && userID.Length == 9)
            {
                text += string.Format("ID:{0}-{1}-{2}", userID.Substring(0, 3), userID.Substring(3, 3), userID.Substring(6, 3));
            }
            TextAppInfo.text = text;
        }

        // Contra
        public void StartContra()
        {
            BaseSystem.LoadScene("Contra", null, false);
        }

        // 0からスタート
        public void StartGame()
        {
            // データコントロール無しの時は初日起動状態
            if (SystemData.GetSerial() != 0)
            {
                showMultiLoginErrorDialog();
                return;
            }
            // 情報ダイアログ：起動初回に表示
            if (!SystemData.GetInfoDialog())
            {
                SystemData.SetInfoDialog(true);
            }
            DNSound.StopLabelWithName("se_vader_breath", -1);
            // The login coroutine runs on BaseSystem's MonoBehaviour when BaseSystem is available,
            // otherwise on this component.
            MonoBehaviour coroutineObject = BaseSystem.IsAvailable ? BaseSystem.MonoBehaviour : this;
            IsTitle = false;
            LoginAuthorize.Execute(coroutineObject, false, true);
        }

        // NEW
        public void NewGame()
        {
            // データコントロール無しの時は初日起動状態
            if (SystemData.GetSerial() != 0)
            {
                showMultiLoginErrorDialog();
                return;
            }
            // 情報ダイアログ：起動初回に表示
            if (!SystemData.GetInfoDialog())
            {
                SystemData.SetInfoDialog(true);
            }
            // NEW stops all sounds, resets the prologue to 0 and starts the processing state
            // before LoginCreateKey takes over.
            DNSound.StopAll(-1);
            SystemData.SetPrologue(0);
            BaseSystem.StartProcessing();
            IsTitle = false;
            LoginCreateKey.Execute(this);
        }

        // 引継ぎダイアログ
        public void ShowContinueDialog()
        {
            // データコントロール無しの時は初日起動状態
            if (SystemData.GetSerial() != 0)
            {
                showMultiLoginErrorDialog();
                return;
            }
            // 情報ダイアログ：起動初回に表示
            if (!SystemData.GetInfoDialog())
            {
                SystemData.SetInfoDialog(true);
            }
            // The title is set again on each show, so it follows a language change made after the
            // dialog was built.
            ContinueDialog.Title = Localization.GetValue("UNITY_CLIENT_DIALOG_TRANSFER_DATA_TITLE");
            ContinueDialog.Show();
        }

        // CONTINUE
        public void ContinueGame()
        {
            DNSound.StopLabelWithName("se_vader_breath", -1);
            // These locals shadow the userID field; the values come from what OnGUI collected in
            // the dialog.
            string userID = TheContinueDialogSettings.UserID;
            string password = TheContinueDialogSettings.Password;
            MonoBehaviour coroutineObject = BaseSystem.IsAvailable ? BaseSystem.MonoBehaviour : this;
            IsTitle = false;
            TransTransitionData.Execute(coroutineObject, userID, password);
            // Only the password is cleared after the transfer starts; the user ID stays in the
            // dialog for a later retry.
            TheContinueDialogSettings.Password = string.Empty;
        }
        
        // 利用規約
        public void JumpToUserPolicy()
        {
            // The policy URL needs the initial currency; without it an error is shown and
            // PurchaseManager.GetCurrency is called so a later tap can succeed.
            string currency = SystemData.GetInitialCurrency();
            if (!string.IsNullOrEmpty(currency))
            {
                DNSound.StopLabelWithName("se_vader_breath", -1);
                string url = NetworkManager.GetContentUrl("help::user_policy");
                Dictionary<string, string> parameters = new Dictionary<string, string>()
                {
                    {"link_back_url", string.Empty},
                    {"is_title", "true"},
                    {"skip", "true"},
                    {"cur", currency},
                    {"sub_ln", SystemData.GetLocale()}
                };
                BaseSystem.LoadUrl(NetworkManager.GetUri(url, parameters, false), null);
            }
            else
            {
                showCurrencyNotFoundErrorDialog();

                // リトライタイミング(キャンセルの性質上ここが適切)
                PurchaseManager.GetCurrency();
            }
        }
        
        // 問い合せ
        public void JumpToForm()
        {
            DNSound.StopLabelWithName("se_vader_breath", -1);
            // The contact form gets the device hash, OS name, app version and locale as query
            // parameters, with "back" set to "title" so the form can return here.
            Dictionary<string, string> parameters = new Dictionary<string, string>()
            {
                {"back", "title"},
                {"menu_hide", "true"},
                {"h", SystemData.GetDeviceHash()},
                {"on", SystemData.GetOsName()},
                {"a", SystemData.GetVersionName()},
                {"ln", SystemData.GetLocale()}
            };
            BaseSystem.LoadUrl(NetworkManager.GetUri(NetworkManager.GetContentUrl("contact::form"), parameters, true), null);
        }
        
        public void ShowClearCacheDialog()
        {
            if (clearCacheDialog == null)
            {
                // The dialog is built on first use and reused afterwards, the same lazy pattern as
                // the other dialogs below.
                clearCacheDialog = AlertDialog.Create();
                clearCacheDialog.Title = Localization.GetValue("UNITY_CLIENT_CLEAR_CACHE");
                clearCacheDialog.Detail = Localization.GetValue("UNITY_CLIENT_DIALOG_CONFIRMATION_DETAIL");
                // Here the positive button is Cancel and the negative button is OK, and only OK
                // clears the cache; the neutral button is hidden.
                clearCacheDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, Localization.StringConsts.Cancel);
                clearCacheDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false);
                clearCacheDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(true, Localization.StringConsts.OK, () => 
                {
                    BaseSystem.ClearCache();
                });
                clearCacheDialog.CancelMode = Dialog.CancelModeType.Dismiss;
                clearCacheDialog.CloseButtonEnabled = false;
            }

            clearCacheDialog.Show();
        }

        // ボタン表示
        private void activateButtons()
        {
            // ログイン
            if (isLoggedOut)
            {
                // A logged-out player gets NEW at once and the continue button 0.5 s later through
                // Invoke; Invoke looks the method up by its name string, so renaming
                // activateContinueButton would break it. A logged-in player gets only START.
                ButtonStart.SetActive(false);
                ButtonNew.SetActive(true);

                // 予期しないタイミングで自分自身に飛んできてしまうため遅らせます
                Invoke("activateContinueButton", 0.5f);
            }
            else
            {
                ButtonStart.SetActive(true);
                ButtonNew.SetActive(false);
                ButtonContinue.SetActive(false);
            }
            // Clear-cache and language buttons appear in both states.
            ButtonClearCache.SetActive(true);
            ButtonLanguage.SetActive(true);
        }

        private void activateContinueButton()
        {
            ButtonContinue.SetActive(true);
        }

        private void showCurrencyNotFoundErrorDialog()
        {
            if (currencyNotFoundErrorDialog == null)
            {
                currencyNotFoundErrorDialog = AlertDialog.Create();
                currencyNotFoundErrorDialog.Title = Localization.StringConsts.Error;
                currencyNotFoundErrorDialog.Detail = Localization.GetValue("UNITY_CLIENT_ERROR_NETWORK_UNKNOWN");
                currencyNotFoundErrorDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, Localization.StringConsts.OK);
                // The chained assignment gives the negative and neutral slots one shared hidden
                // ButtonSettings instance.
                currencyNotFoundErrorDialog.NegativeButtonSettings = currencyNotFoundErrorDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false);
                currencyNotFoundErrorDialog.CancelMode = Dialog.CancelModeType.Dismiss;
                currencyNotFoundErrorDialog.CloseButtonEnabled = false;
            }
            currencyNotFoundErrorDialog.Show();
        }
        private void showBillingCoutionDialog()
        {
            if (billingCautionDialog == null)
            {
                billingCautionDialog = AlertDialog.Create();
                billingCautionDialog.Detail = Localization.GetValue("UNITY_CLIENT_DESCRIPTION_DETAIL");
                billingCautionDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, Localization.StringConsts.OK);
                billingCautionDialog.NegativeButtonSettings = billingCautionDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false);
                billingCautionDialog.CancelMode = Dialog.CancelModeType.Dismiss;
                billingCautionDialog.CloseButtonEnabled = false;
            }
            billingCautionDialog.Show();
        }
        private void showCheckErrorDialog()
        {
            if (checkErrorDialog == null)
            {
                checkErrorDialog = AlertDialog.Create();
                checkErrorDialog.Title = Localization.GetValue("UNITY_CLIENT_ERROR");
                checkErrorDialog.Detail = Localization.GetValue("UNITY_CLIENT_ERROR_NETWORK_COMMUNICATION");
                checkErrorDialog.CloseButtonEnabled = false;
                // Because the dialog is created once, this handler is added once; closing it by
                // Retry or by an outside touch sets the wait flag again and restarts
                // InitCheck.Init, so Update resumes polling.
                checkErrorDialog.OutsideTouchable = true;
                checkErrorDialog.OnClosed += () =>
                {
                    // InitCheck をリトライ.
                    isWaitInitCheck = true;
                    StartCoroutine(InitCheck.Init());
                };
                checkErrorDialog.NegativeButtonSettings = checkErrorDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false);
                checkErrorDialog.CancelMode = Dialog.CancelModeType.Dismiss;
                checkErrorDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, Localization.StringConsts.Retry);
            }
            checkErrorDialog.Show();
        }
        private void showUpdateDialog()
        {
            if (updateDialog == null)
            {
                updateDialog = AlertDialog.Create();
                updateDialog.Detail = Localization.GetValue("UNITY_CLIENT_DIALOG_UPDATE_DETAIL");
                updateDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, Localization.StringConsts.OK, () =>
                {
                    // 強制アップデート
                    SystemData.ShowStore();
                    // The store is opened first and the app then quits, so the player cannot
                    // continue on the old version.
                    Application.Quit();
                });
                updateDialog.NegativeButtonSettings = updateDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false);
                // The dialog cannot be cancelled, which leaves the OK path as the only way out.
                updateDialog.Cancelable = false;
                updateDialog.CancelMode = Dialog.CancelModeType.Dismiss;
            }
            updateDialog.Show();
        }
        private void showMultiLoginErrorDialog()
        {
            if (multiLoginErrorDialog == null)
            {
                multiLoginErrorDialog = AlertDialog.Create();
                multiLoginErrorDialog.Title = Localization.StringConsts.Error;
                multiLoginErrorDialog.Detail = Localization.GetValue("UNITY_CLIENT_DIALOG_MULTI_LOGIN_DETAIL");
                multiLoginErrorDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, Localization.StringConsts.Quit, () =>
                {
                    // Quitting is the only choice the multi-login dialog offers.
                    Application.Quit();
                });
                multiLoginErrorDialog.NegativeButtonSettings = multiLoginErrorDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false);
                multiLoginErrorDialog.Cancelable = false;
                multiLoginErrorDialog.CancelMode = Dialog.CancelModeType.Dismiss;
            }
            multiLoginErrorDialog.Show();
        }

        //  ---言語選択 ------------------

        // 初期設定言語
        public void SetDefaultLanguage(Toggle toggle)
        {
            // The toggle's GameObject name is the language code; toggles that turn off, unknown
            // codes and the current language are all ignored.
            string language = toggle.name;
            // 言語変更なし
            if (!toggle.isOn)
            {
                return;
            }
            // 有効な言語でない
            if (!Localization.Language.List.Contains(language))
            {
                return;
            }
            // 言語変更なし
            if (SystemData.GetLanguage() == language)
            {
                return;
            }

            // ロケール作成
            // 地域が設定されていない場合や, 地域が異なる場合の判定はサーバ側で行う。
            string locale = SystemData.GetLocale();
            // A 5-character locale keeps its region and takes the new language, for example
            // language "fr" with locale "en_US" gives "fr_US"; any other locale is replaced by the
            // bare language code.
            if (!string.IsNullOrEmpty(locale) && locale.Length == 5)
            {
                locale = language + locale.Remove(0, 2);
            }
            else
            {
                locale = language;
            }
            DebugEx.Log("<color=lime>SET DEFAULT LANG language: " + language + ", locale: " + locale + "</color>");
            SystemData.SetDefaultLanguage(language);
            SystemData.SetDefaultLocale(locale);

            // ウェイト表示
            WaitingTextDialog.OnShown += () =>
            {
                // 翻訳更新
                Localization.Refresh();
                if (ContinueDialog != null)
                {
                    ContinueDialog.Title = Localization.GetValue("UNITY_CLIENT_DIALOG_TRANSFER_DATA_TITLE");
                }
                if (DialogLanguageList != null)
                {
                    DialogLanguageList.Title = Localization.GetValue("UNITY_CLIENT_LANGUAGE");
                }
                // 更新されたものを設定
                showDebugInfo();
                setCopyright();

                WaitingTextDialog.Hide();
            };
            // After the waiting dialog closes, the billing caution appears if it has not been
            // acknowledged and the language list is hidden.
            WaitingTextDialog.OnClosed += () =>
            {
                if (!SystemData.GetInfoDialog())
                {
                    showBillingCoutionDialog();
                }
                DialogLanguageList.Hide();
            };
            WaitingTextDialog.Show();
        }

        //  ---サウンドの再生 ------------------

        private IEnumerator setSound()
        {
            // Polls the sound manager once per frame; any state at or below FAILED ends the
            // coroutine early but still marks sound as finished so the title can continue.
            DebugEx.Log("setSound()");

            // サウンド系
            // サウンドタイトル未設定であれば再生
            while (SoundAssetBundleManager.currentInitState != SoundAssetBundleManager.initState.FINISHED)
            {
                if (SoundAssetBundleManager.currentInitState <= SoundAssetBundleManager.initState.FAILED)
                {
                    DebugEx.LogWarning("Failed to initialize DNSound. " + SoundAssetBundleManager.currentInitState);
                    isSetSoundFinished = true;
                    yield break;
                }
                DebugEx.Log("SoundAssetBundleManager.currentInitState:" + SoundAssetBundleManager.currentInitState);
                yield return null;
            }
            if (isLoggedOut)
            {
                // Before the settings are applied, a logged-out player's sound is reset to on and
                // both volumes to full.
                SystemData.SetSoundOff(false);
                SystemData.SetBgmVolume(1f);
                SystemData.SetSeVolume(1f);
            }
            // Applying the settings after the defaults is what lets a logged-out player hear the
            // sounds at full volume.
            SoundAssetBundleManager.SetSoundSetting();

            if (isLoggedOut)
            {
                DNSound.StopAll(-1);
                // A logged-out player hears "se_vader_breath", which the start, continue and
                // policy handlers stop by name; a logged-in player hears the title BGM.
                DNSound.PlayWithName("se_vader_breath", -1, 100, false, false);
            }
            else
            {
                DNSound.PlayWithName("bg_main_title_rebel_bolockade_runner", -1, 100, false, false);
            }

            isSetSoundFinished = true;
            DebugEx.Log("setSound() END");
        }

        // -------------------------------

        // 引継ぎダイアログ表示中にテキスト入力を可能にする
        private void OnGUI()
        {
            // The input fields exist only while the continue dialog is Busy, so no IMGUI field
            // catches input at any other time.
            if (ContinueDialog == null || ContinueDialog.State != Dialog.StateType.Busy)
            {
                return;
            }

            // ユーザーID
            if (TheContinueDialogSettings.RectTransformUserID != null)
            {
                // GetWorldCorners fills four corners clockwise from the bottom-left, so rect[0] is
                // the bottom-left and rect[2] the top-right.
                Vector3[] rect = new Vector3[4];
                TheContinueDialogSettings.RectTransformUserID.GetWorldCorners(rect);

                float x = rect[0].x;
                // World corners are used as screen pixels with a bottom-left origin, while IMGUI
                // has a top-left origin; for example, with Screen.height 1920, a top at 1200 and a
                // bottom at 1100 give y 720 and height 100.
                float y = Screen.height - rect[2].y;
                float width = rect[2].x - rect[0].x;
                float height = rect[2].y - rect[0].y;
                Rect r = new Rect(x, y, width, height);
                // The field accepts at most 9 characters, and the regex below then removes every
                // non-digit, for example "12a3" becomes "123".
                TheContinueDialogSettings.UserID =
                    GUI.TextField(r, TheContinueDialogSettings.UserID, 9, TheContinueDialogSettings.GUIStyle);
                TheContinueDialogSettings.UserID = Regex.Replace(TheContinueDialogSettings.UserID, @"[\D]", "");
                TheContinueDialogSettings.TextUserID.text = TheContinueDialogSettings.UserID;
            }

            // パスワード
            if (TheContinueDialogSettings.RectTransformPassword != null)
            {
                Vector3[] rect = new Vector3[4];
                TheContinueDialogSettings.RectTransformPassword.GetWorldCorners(rect);

                float x = rect[0].x;
                float y = Screen.height - rect[2].y;
                float width = rect[2].x - rect[0].x;
                float height = rect[2].y - rect[0].y;
                Rect r = new Rect(x, y, width, height);
                TheContinueDialogSettings.Password =
                    GUI.PasswordField(r, TheContinueDialogSettings.Password, '*', TheContinueDialogSettings.GUIStyle);
                // Only word characters, ASCII punctuation in the ranges !-/, :-@, [-` and {-~, and
                // "≠" are kept; spaces and other characters are dropped.
                TheContinueDialogSettings.Password = Regex.Replace(TheContinueDialogSettings.Password, @"[^\w!-/:-@≠\[-`{-~]", "");
                // The on-screen label shows one "*" per kept password character.
                TheContinueDialogSettings.TextPassword.text = Regex.Replace(TheContinueDialogSettings.Password, ".", "*");
            }
        }
    }
}
