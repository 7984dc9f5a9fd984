/*
 * Runs a scripted onboarding sequence as a numbered state machine. Start waits for the app
 * controller, loads the localized strings and the prebuilt flash launch URLs, then either plays
 * the opening movie or resumes at the step after the one passed in the scene parameters. Taps in
 * Update and the various button handlers call Click, which runs the case for the current count,
 * increments count and reopens tapping unless lockFlag is set. Steps hand control to flash scenes
 * through custom scheme URLs, to the Battle scene, or to server calls through AjaxSend, whose
 * redirect responses RedirectProc follows. The count, canTapFlag, lockFlag and networkError fields
 * are shared by every coroutine and callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using MiniJSON;
using System.IO;
using JALVABEX.Core;
using JALVABEX.App;

namespace JALVABEX.Tutorial
{
    /// <summary>
    /// チュートリアル
    /// </summary>
    public class Tutorial : MonoBehaviour
    {
        /// <summary>
        /// チュートリアルのプロローグ発火防止用.
        /// </summary>
        public static bool IsPrologue = false;

        /// <summary>
        /// UnityチュートリアルのセクションIdの列挙体
        /// </summary>
        public enum PrologueUnityProgress
        {
            /// <summary>
            /// 何もしていない
            /// </summary>
            None = 0,

            /// <summary>
            /// 「ガチャを引く」画面が開いている状態
            /// </summary>
            Gacha = 6,

            /// <summary>
            /// ガチャ結果画面が開いている状態
            /// </summary>
            GachaResult = 6,

            /// <summary>
            /// 「クエスト1-1」をクリアした際
            /// </summary>
            QuestClear = 15,

            /// <summary>
            /// 戦闘完了通信のタイミング
            /// </summary>
            BattleDo = 28,

            /// <summary>
            /// バトルで勝利したら
            /// </summary>
            BattleWin = 28,

            /// <summary>
            /// コールサイン登録を開くとき
            /// </summary>
            UpdateName = 30,

            /// <summary>
            /// フレンダーの指名
            /// </summary>
            Invite = 37,

            /// <summary>
            /// バトル準備から出たとき。
            /// </summary>
            Finish = 40
        }

        /// <summary>
        /// WEBチュートリアルのセクションIdの列挙体
        /// </summary>
        public enum PrologueWebProgress
        {
            /// <summary>
            /// 何もしていない
            /// </summary>
            None = 0,

            /// <summary>
            /// 「ガチャを引く」画面が開いている状態
            /// </summary>
            Gacha = 8,

            /// <summary>
            /// ガチャ画面の通信中
            /// </summary>
            GachaResult = 10,

            /// <summary>
            /// 「クエスト1-1」をクリアした際
            /// </summary>
            QuestClear = 13,

            /// <summary>
            /// 戦闘状態が再フェッチされるタイミング
            /// </summary>
            BattleDo = 16,

            /// <summary>
            /// バトルで勝利したら
            /// </summary>
            BattleWin = 15,

            /// <summary>
            /// コールサイン登録を開くとき
            /// </summary>
            UpdateName = 21,

            /// <summary>
            /// フレンダーの指名
            /// </summary>
            Invite = 23,

            /// <summary>
            /// バトル準備から出たとき。
            /// </summary>
            Finish = 100
        }

        /// <summary>
        /// 上画面
        /// </summary>
        public GameObject TopObj;

        /// <summary>
        /// 下画面
        /// </summary>
        public GameObject BottomObj;

        /// <summary>
        /// 背景
        /// </summary>
        public Image BackGround;

        /// <summary>
        /// レイア
        /// </summary>
        public Image Leia;
        /// <summary>
        /// Layouts applied by SwitchLeia: the _01 position and size are used for index 1, and the
        /// _02 pair for index 2.
        /// </summary>
        private readonly Vector2 LEIA_POS_01 = new Vector2(0, 15);
        private readonly Vector2 LEIA_POS_02 = new Vector2(0, 110);
        private readonly Vector2 LEIA_SIZE_01 = new Vector2(192, 336);
        private readonly Vector2 LEIA_SIZE_02 = new Vector2(320, 130);

        /// <summary>
        /// 兵士ステップ
        /// </summary>
        public GameObject Troopers;

        /// <summary>
        /// ダイアログ
        /// </summary>
        public GameObject DialogObj;

        /// <summary>
        /// 入力ダイアログ
        /// </summary>
        public GameObject InputDialogObj;

        /// <summary>
        /// ダイアログのテキスト
        /// </summary>
        public Text DialogText;

        /// <summary>
        /// ダイアログのポップ文字描きスクリプト
        /// </summary>
        public Util.TextWriter DialogTextWriter;

        /// <summary>
        /// ダイアログの選択ボタン
        /// </summary>
        public GameObject DialogButtonObj;

        /// <summary>
        /// 黒ベールレイア
        /// </summary>
        public GameObject LayerObj;

        /// <summary>
        /// 画像イメージ
        /// </summary>
        public GameObject CardDetailObj;

        /// <summary>
        /// 準備バトルパネル
        /// </summary>
        public GameObject PrepareBattlePanelObj;

        /// <summary>
        /// 勝利パネル
        /// </summary>
        public GameObject WinBattleObj;

        /// <summary>
        /// スタートロゴムービー
        /// </summary>
        public GameObject PrologueStartObj;

        /// <summary>
        /// Top画面ヘッダ
        /// </summary>
        public GameObject HeaderObj;
        /// <summary>
        /// When true at the end of a Click step, canTapFlag stays false. Only a button handler or
        /// network callback can then continue, and each handler clears this flag and sets
        /// canTapFlag before calling Click again.
        /// </summary>
        private bool lockFlag = false;
        /// <summary>
        /// Call sign confirmation dialog built in Initialize. The register button handler and
        /// WaitNickname both rewrite its Detail text before showing it.
        /// </summary>
        private JALVABEX.App.AlertDialog confirmDialog;
        /// <summary>
        /// Kept as fields so the register handler and WaitNickname can toggle Enabled on the
        /// confirm button and reassign the setting to the dialog.
        /// </summary>
        private JALVABEX.App.AlertDialog.ButtonSettings confirmSetting;
        private JALVABEX.App.AlertDialog.ButtonSettings cancelSetting;
        /// <summary>
        /// Created in Initialize. Click treats it as if no dialog were open, so a visible spinner
        /// does not block steps from running.
        /// </summary>
        private JALVABEX.App.SpinnerDialog spinnerDialog;
        /// <summary>
        /// Set at the end of Start. Until then Update returns at once, so taps before
        /// initialization are ignored.
        /// </summary>
        private bool isAvailable = false;
        /// <summary>
        /// Set when the opening movie path is taken. While it is set, Update only waits for
        /// movieEndFlag and never routes taps to Click.
        /// </summary>
        private bool movieFlag = false;
        private bool movieEndFlag = false;
        /// <summary>
        /// Gate for tap handling in Update. EndProcess sets it when the start animation finishes,
        /// and Start sets it directly when resuming at any step other than 0.
        /// </summary>
        private bool prologueStartEndFlag = false;

        /// <summary>
        /// プログレスバーの進捗テキスト
        /// </summary>
        public Text[] ProgressTextArray;

        /// <summary>
        /// 作業中
        /// </summary>
        public Animator TwinkleAnim;
        /// <summary>
        /// One anchored position per phase label. ProgressEpisode indexes it with the same num as
        /// ProgressTextArray, so num must be 0 to 4.
        /// </summary>
        private readonly Vector2[] twinklePos = new Vector2[] { new Vector2(-43.1f, -11), new Vector2(-21.3f, -11), new Vector2(0.2f, -11), new Vector2(22.6f, -11), new Vector2(44.1f, -11) };
        /// <summary>
        /// Set by RedirectProc when a redirect chain reaches REDIRECT_LIMIT hops.
        /// </summary>
        private bool redirectLoop = false;
        /// <summary>
        /// Once any failure path sets this, Update hides the spinner every frame and synchronous
        /// AjaxSend calls stop showing it.
        /// </summary>
        private bool networkError = false;
        /// <summary>
        /// Prefix for Resources.Load of the background and Leia textures. For example,
        /// SwitchLeia(2) loads 2DImage/Tutorial/Leia02.
        /// </summary>
        private readonly string RESOURCE_PATH = "2DImage/Tutorial/";
        private readonly Color TEXT_COLOR_01 = Color.white;
        /// <summary>
        /// TEXT_COLOR_01 is the default dialog and phase label color. Some steps switch DialogText
        /// to TEXT_COLOR_02, and TEXT_COLOR_03 marks the current phase label in ProgressEpisode.
        /// </summary>
        private readonly Color TEXT_COLOR_02 = new Color(0.992f, 0.9647f, 0.5176f);
        private readonly Color TEXT_COLOR_03 = new Color(0.682352f, 0.921568f, 1.0f);
        /// <summary>
        /// Initialize replaces all four tables with the keyValue, story, typeB and typeC sections
        /// of the localized tutorial JSON.
        /// </summary>
        private System.Collections.IDictionary keyValueDic = new Dictionary<string, string>();
        private System.Collections.IDictionary storyDic = new Dictionary<string, string>();
        private System.Collections.IDictionary typeBDic = new Dictionary<string, string>();
        private System.Collections.IDictionary typeCDic = new Dictionary<string, string>();
        /// <summary>
        /// The number of the next Click step. Click increments it after every step, and Start may
        /// set it from the scene parameter.
        /// </summary>
        private int count = 1;
        /// <summary>
        /// Cleared at the start of every Click step, so taps that arrive while a step is running or
        /// waiting on a network coroutine are dropped.
        /// </summary>
        private bool canTapFlag = true;
        private string callSign = string.Empty;
        private string cardName = string.Empty;
        private string cardImage = string.Empty;
        private string cardComment = string.Empty;
        /// <summary>
        /// Maximum redirect hops. RedirectProc follows a LOCATION at hop counts 0 to 4 and stops at
        /// 5.
        /// </summary>
        private readonly int REDIRECT_LIMIT = 5;
        /// <summary>
        /// Filled once by InitializeJson with five flash launch URLs, which PlayFlash reads by key.
        /// A second InitializeJson call would throw, because Dictionary.Add rejects a key that
        /// already exists.
        /// </summary>
        private Dictionary<string, string> jsonDic = new Dictionary<string, string>();
        /// <summary>
        /// Either L or Y, chosen from rand. It forms the middle part of the battle JSON resource
        /// name in PlayBattle.
        /// </summary>
        private string battleJsonSignature = string.Empty;
        /// <summary>
        /// Either 1 or 2, derived from the user id in Initialize. It picks the typeB or typeC card
        /// set for this player.
        /// </summary>
        private int rand = 1;
        /// <summary>
        /// Language suffix of the battle resource name. Languages that Initialize does not list
        /// fall back to en.
        /// </summary>
        private string battleSignatureBack = string.Empty;

        /// <summary>
        /// Polls once per frame and proceeds on the first frame where Controller is unavailable or
        /// its content loading is Running. In any other state it waits another frame, and it
        /// initializes only once before leaving the loop.
        /// </summary>
        private System.Collections.IEnumerator Start()
        {
            while (true)
            {
                if (!Controller.IsAvailable || Controller.IsAvailable && Controller.ContentLoadingState == Controller.ContentLoadingStateType.Running)
                {
                    Controller.SpreadContentArea(false);
                    // Marks the prologue as running. Steps 36 and 42 clear this again.
                    Tutorial.IsPrologue = true;

                    // Waits one frame before initialization.
                    yield return 0;

                    // Initialize must run before InitializeJson, because InitializeJson reads
                    // cardImage and the string tables that Initialize fills.
                    Initialize();
                    InitializeJson();

                    // A json scene parameter other than 0 means the scene is being re-entered, and
                    // the sequence resumes at param plus 1. For example, the gacha1 callback
                    // passes 6, so count becomes 7 and the gacha result step runs. The opening
                    // callback passes -1, which gives count 0 and the start animation.
                    if (Controller.SceneParams.Count != 0 && (string)Controller.SceneParams["json"] != "0")
                    {
                        string paramsjson = (string)Controller.SceneParams["json"];
                        Debug.Log("Tutorial params " + paramsjson);
                        count = System.Convert.ToInt32(paramsjson) + 1;

                        // Only count 0 (param -1) keeps the start animation object so that step 0
                        // can play it. Any other resume hides it and opens tap handling at once.
                        if (count != 0)
                        {
                            prologueStartEndFlag = true;
                            PrologueStartObj.SetActive(false);
                        }

                        // Runs the resumed step immediately, without waiting for a tap.
                        StartCoroutine(Click());
                    }
                    else
                    {
                        // With no resume parameter, or a parameter of 0, the opening movie plays
                        // first and Update launches the opening flash when it ends.
                        Debug.Log("PLAY OPENING");
                        DNSound.StopAll(-1);
                        StartCoroutine("waitForEndingVideo");
                        movieFlag = true;
                    }

                    // Enables Update's per-frame handling.
                    isAvailable = true;
                    Controller.SpreadContentArea(false);

                    break;
                }

                yield return 0;
            }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Initialize()
        {
            spinnerDialog = JALVABEX.App.SpinnerDialog.Create();
            // The language code selects both the localized string file and the battle resource
            // suffix. Codes other than en, ja, de and fr use the English file and en.
            string jsondata = Core.SystemData.GetLanguage();

            if (jsondata == "en")
            {
                jsondata = ReadTextData("Json/Tutorial/tutorial_string");
                battleSignatureBack = "en";
            }
            else if (jsondata == "ja")
            {
                jsondata = ReadTextData("Json/Tutorial/tutorial_string_ja");
                battleSignatureBack = "ja";
            }
            else if (jsondata == "de")
            {
                jsondata = ReadTextData("Json/Tutorial/tutorial_string_de");
                battleSignatureBack = "de";
            }
            else if (jsondata == "fr")
            {
                jsondata = ReadTextData("Json/Tutorial/tutorial_string_fr");
                battleSignatureBack = "fr";
            }
            else
            {
                jsondata = ReadTextData("Json/Tutorial/tutorial_string");
                battleSignatureBack = "en";
            }

            System.Collections.IDictionary tutorialstr = new Dictionary<string, string>();
            // The JSON root must contain keyValue, story, typeB and typeC objects. Each one is
            // kept as its own lookup table.
            tutorialstr = (System.Collections.IDictionary)MiniJSON.Json.Deserialize(jsondata);
            keyValueDic = (System.Collections.IDictionary)tutorialstr["keyValue"];
            storyDic = (System.Collections.IDictionary)tutorialstr["story"];
            typeBDic = (System.Collections.IDictionary)tutorialstr["typeB"];
            typeCDic = (System.Collections.IDictionary)tutorialstr["typeC"];
            Leia.enabled = false;

            // The parity of the numeric user id gives rand 1 or 2. For example, id 1234 gives 0 +
            // 1 = 1 (typeB, L) and id 1235 gives 1 + 1 = 2 (typeC, Y). The id string must parse as
            // an Int32, or Convert throws.
            rand = System.Convert.ToInt32(SystemData.GetUserId()) % 2 + 1;

            Debug.Log("GETUSERID " + System.Convert.ToInt32(SystemData.GetUserId()) + " " + SystemData.GetUserId());

            HeaderObj.transform.FindChild("Title").GetComponent<Text>().text = keyValueDic["text_prologue"].ToString();
            HeaderObj.transform.FindChild("Prologue/Text").GetComponent<Text>().text = keyValueDic["area_name"].ToString();
            Transform progressPhase = HeaderObj.transform.Find("Prologue/Phase/Text").transform;
            // The five phase labels, named 1 to 5 under the header. ProgressEpisode indexes them 0
            // to 4.
            ProgressTextArray = new Text[] { progressPhase.FindChild("1").GetComponent<Text>(), progressPhase.FindChild("2").GetComponent<Text>(), progressPhase.FindChild("3").GetComponent<Text>(), progressPhase.FindChild("4").GetComponent<Text>(), progressPhase.FindChild("5").GetComponent<Text>() };

            // Takes the card name, image and comment from the table chosen by rand, along with the
            // battle resource letter. These values appear later in the card panel, the win panels
            // and the formation screen.
            switch (rand)
            {
                case 1:
                    cardName = (string)typeBDic["card_name"];
                    cardImage = (string)typeBDic["card_image"];
                    cardComment = (string)typeBDic["card_comment"];
                    battleJsonSignature = "L";
                    break;
                case 2:
                    cardName = (string)typeCDic["card_name"];
                    cardImage = (string)typeCDic["card_image"];
                    cardComment = (string)typeCDic["card_comment"];
                    battleJsonSignature = "Y";
                    break;
            }

            InputDialogObj.transform.FindChild("Title").GetComponent<Text>().text = keyValueDic["TUTORIAL_CAPS_REGISTERCALLSIGN"].ToString();
            InputDialogObj.transform.FindChild("Text1").GetComponent<Text>().text = keyValueDic["TXT_UP_TO_CARACTERS"].ToString();
            InputDialogObj.transform.FindChild("Text2").GetComponent<Text>().text = keyValueDic["TUTORIAL_TXT_INFO_DEFAULTNAME"].ToString();
            InputDialogObj.transform.FindChild("RegisterButton/Text").GetComponent<Text>().text = keyValueDic["TUTORIAL_CAPS_REGISTER"].ToString();
            InputDialogObj.transform.FindChild("Text3").GetComponent<Text>().text = keyValueDic["NOTICE_PERSONAL_INFORMATION"].ToString();

            confirmDialog = JALVABEX.App.AlertDialog.Create();
            confirmDialog.Title = keyValueDic["TUTORIAL_CAPS_REGISTERCALLSIGN"].ToString();
            // These first button settings are replaced at the end of this method by confirmSetting
            // and cancelSetting. The neutral button is disabled.
            confirmDialog.PositiveButtonSettings = new JALVABEX.App.AlertDialog.ButtonSettings(true, keyValueDic["TXT_BTN_CANCEL"].ToString(), null, "se_sys_ng");
            confirmDialog.NeutralButtonSettings = new JALVABEX.App.AlertDialog.ButtonSettings(false, string.Empty, null, "se_sys_menu_entr");
            confirmDialog.NegativeButtonSettings = new JALVABEX.App.AlertDialog.ButtonSettings(true, keyValueDic["CAPS_CONFIRM"].ToString(), null, "se_sys_menu_entr");
            confirmDialog.CloseButtonEnabled = false;
            
            // Confirm action. Unity's InputField shows its placeholder only while the field is
            // empty, so an enabled placeholder means the random default name from step 30 becomes
            // the call sign. The chosen name is then sent through UpdateNickname.
            System.Action negative = () =>
            {
                if (InputDialogObj.transform.FindChild("InputField/Placeholder").GetComponent<Text>().enabled == true)
                {
                    callSign = InputDialogObj.transform.FindChild("InputField/Placeholder").GetComponent<Text>().text;
                }
                else
                {
                    callSign = InputDialogObj.transform.FindChild("InputField/Text").GetComponent<Text>().text;
                }
                        
                StartCoroutine(this.UpdateNickname(callSign)); };

            // Stored in fields so later handlers can flip Enabled. WaitNickname disables it after
            // a rejected name, and the register button enables it again.
            confirmSetting = new JALVABEX.App.AlertDialog.ButtonSettings(true, keyValueDic["CAPS_CONFIRM"].ToString(), negative, "se_sys_menu_entr");
            confirmDialog.NegativeButtonSettings = confirmSetting;

            cancelSetting = new JALVABEX.App.AlertDialog.ButtonSettings(true, keyValueDic["TXT_BTN_CANCEL"].ToString(), null, "se_sys_ng");
            confirmDialog.PositiveButtonSettings = cancelSetting;
        }

        /// <summary>
        /// ダイアログ設定
        /// </summary>
        public void SetVisibilityConfirmDialog(int flag)
        {
            // Any nonzero flag shows the dialog; zero hides it.
            if (flag != 0)
            {
                confirmDialog.Show();
            }
            else
            {
                confirmDialog.Hide();
            }
        }

        /// <summary>
        /// Builds each flash launch URL once. A JSON config holding variables, image paths and a
        /// rootPath on the base server is percent-encoded, wrapped as the params of a tweenc.open
        /// custom scheme and stored under a key for PlayFlash.
        /// </summary>
        private void InitializeJson()
        {
            Debug.Log("<color=lime>" + cardImage + "</color>");

            string path = string.Empty;
            // CheckFileExists only logs, so a missing image does not stop the URL from being
            // built.
            path = Application.streamingAssetsPath + "/Tutorial/" + cardImage + "_l.png";
            CheckFileExists(path);

            // Both the error URL and the callback reopen the Tutorial scene with params 6. Start
            // then resumes at step 7 whether the flash finishes or fails.
            string s = "{\"sf_error_url\":\"" + CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"6\"}") + "\",\"variable\":{\"maxFrameSkip\":\"3\",\"is_tutorial\":\"1\",\"txt_next\":\""
                + (string)keyValueDic["txt_next"] + "\",\"txt_skip\":\""
                + (string)keyValueDic["txt_skip"] + "\",\"is_new_1\":\"1\",\"card_rare_1\":\"2\",\"card_num\":\"1\",\"card_now\":\"1\",\"card_max\":\"150\",\"is_tutorial\":\"1\",\"music_file_tutorial\":\"bg_imperial_attack\",\"gacha_num\":\"1\",\"callback\":\""
                + CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"6\"}")
                + "\"},\"image\":{\"card_img_id[0]\":\""
                + path + "\"},\"rootPath\":\"" + NetworkManager.GetBaseServer(false) + "swf/gacha/en/gacha/\"}";
            // Escaping lets this JSON, including its quotes and nested scheme URLs, travel as a
            // single string value inside the outer params JSON.
            s = System.Uri.EscapeDataString(s);
            s = CustomScheme.CreateCustomScheme("tweenc.open", "{\"params\":\"" + s + "\"}");
            jsonDic.Add("gacha1", s);

            path = Application.streamingAssetsPath + "/Tutorial/";
            CheckFileExists(path);

            // The encount1 error URL and callback both pass params 15, so the scene resumes at
            // step 16.
            s = "{\"sf_error_url\":\"" + CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"15\"}") + "\",\"variable\":{\"maxFrameSkip\":\"3\",\"text_1\":\""
                + (string)storyDic["13-1"] + "\",\"txt_1\":\""
                + (string)storyDic["13-2"] + "\",\"txt_next\":\""
                + (string)keyValueDic["txt_next"] + "\",\"callback\":\""
                + CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"15\"}")
                + "\"},\"image\":{\"deck_boss_dark_id\":\""
                + path + "BossBattleTutorial.png\"},\"rootPath\":\"" + NetworkManager.GetBaseServer(false) + "swf/battle/en/battle_intoro_d2/\"}";
            s = System.Uri.EscapeDataString(s);
            s = CustomScheme.CreateCustomScheme("tweenc.open", "{\"params\":\"" + s + "\"}");
            jsonDic.Add("encount1", s);

            // The resource text must open the JSON object and end where another key can follow,
            // because the appended part starts with the image key and closes the object.
            s = ReadTextData("Json/Tutorial/GachaFree10");

            string tempJson = s;

            // Fills ten image slots, 0 to 9, from fixed file names in the Tutorial streaming
            // assets folder. Some file names repeat across slots.
            s = tempJson + "\"image\":{\"card_img_id[0]\":\""
                + path + "1081730210_ms.png\",\"card_img_id[1]\":\""
                + path + "1013310220_ms.png\",\"card_img_id[2]\":\""
                + path + "1060010120_ms.png\",\"card_img_id[3]\":\""
                + path + "1060010120_ms.png\",\"card_img_id[4]\":\""
                + path + "1060010120_ms.png\",\"card_img_id[5]\":\""
                + path + "1029110220_ms.png\",\"card_img_id[6]\":\""
                + path + "1063930220_ms.png\",\"card_img_id[7]\":\""
                + path + "1067030220_ms.png\",\"card_img_id[8]\":\""
                + path + "1027310220_ms.png\",\"card_img_id[9]\":\""
                + path + "1081730210_ms.png\""
                + "},\"rootPath\":\"" + NetworkManager.GetBaseServer(false) + "swf/gacha/en/gacha_free_ten/\",\"sf_error_url\":\""
                + CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"21\"}") + "\",\"width\":320,\"fullScreen\":false,\"autoTouch\":false}";
            // The gacha2 error URL set above passes params 21, which resumes at step 22.
            s = System.Uri.EscapeDataString(s);
            s = CustomScheme.CreateCustomScheme("tweenc.open", "{\"params\":\"" + s + "\"}");
            jsonDic.Add("gacha2", s);

            // The clear1 error URL and callback pass params 41, so the scene resumes at step 42,
            // which loads the finish URL.
            s = "{\"sf_error_url\":\"" + CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"41\"}") + "\",\"variable\":{\"maxFrameSkip\":\"3\",\"title_text1\":\""
                + storyDic["23-1"] + "\",\"main_text1\":\""
                + storyDic["23-2"] + "\",\"title_text2\":\""
                + storyDic["23-3"] + "\",\"main_text2\":\""
                + storyDic["23-4"] + "\",\"txt_next\":\""
                + keyValueDic["txt_reward"] + "\",\"callback\":\""
                + CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"41\"}")
                + "\"},\"rootPath\":\"" + NetworkManager.GetBaseServer(false) + "swf/tutorial/clear/\"}";
            s = System.Uri.EscapeDataString(s);
            s = CustomScheme.CreateCustomScheme("tweenc.open", "{\"params\":\"" + s + "\"}");
            jsonDic.Add("clear1", s);

            // The opening error URL and callback pass params -1. Start turns that into count 0,
            // the start animation step.
            s = "{\"sf_error_url\":\"" + CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"-1\"}") + "\",\"variable\":{\"maxFrameSkip\":\"3\",\"txt_next\":\"" + keyValueDic["txt_next"]
                + "\",\"callback\":\""
                + CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"-1\"}")
                + "\"},\"rootPath\":\"" + NetworkManager.GetBaseServer(false) + "swf/insertion/en/opening/\"}";
            s = System.Uri.EscapeDataString(s);
            s = CustomScheme.CreateCustomScheme("tweenc.open", "{\"params\":\"" + s + "\"}");
            jsonDic.Add("opening", s);
        }

        private void Update()
        {
            if (!isAvailable)
            {
                return;
            }

            // After any network failure, the spinner is hidden every frame so it cannot cover the
            // error.
            if (networkError)
            {
               spinnerDialog.Hide();
            }

            // On the movie path the opening flash launches once. movieEndFlag is cleared right
            // away so later frames do not launch it again.
            if (movieFlag)
            {
                if (movieEndFlag)
                {
                    movieEndFlag = false;
                    PlayFlash("opening");
                }
            }
            else
            {
                // A tap advances only when the text writer has shown the whole current line and
                // the start animation has ended. Click also checks canTapFlag and open dialogs
                // itself.
                if (Input.GetMouseButtonDown(0))
                {
                    if (DialogTextWriter.ViewAllFlag && prologueStartEndFlag)
                    {
                        StartCoroutine(Click());
                    }
                }
            }
        }

        /// <summary>
        /// レイアの立ち絵差し替え
        /// </summary>
        ///<param name="index">レイアのレジカ.</param>
        private void SwitchLeia(int index)
        {
            // Index 1 or 2 picks texture Leia01 or Leia02 and its matching layout. Any other index
            // loads the texture but keeps the previous layout. The texture must exist in Resources
            // for width and height to be read.
            Texture2D texture = Resources.Load(RESOURCE_PATH + "Leia0" + index) as Texture2D;
            Leia.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

            switch (index)
            {
                case 1:
                    Leia.rectTransform.anchoredPosition = LEIA_POS_01;
                    Leia.rectTransform.sizeDelta = LEIA_SIZE_01;
                    break;
                case 2:
                    Leia.rectTransform.anchoredPosition = LEIA_POS_02;
                    Leia.rectTransform.sizeDelta = LEIA_SIZE_02;
                    break;
            }

            Leia.enabled = true;
        }

        /// <summary>
        /// バトルの呼び出し
        /// </summary>
        /// <param name="index">バトルのレジカ</param>
        private void PlayBattle(int index)
        {
            // Concatenates two text resources and passes the result to the Battle scene as its
            // json parameter. For example, index 1 with rand 2 and language ja reads Battle01Front
            // followed by Battle01Yja.
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            string jsondata = ReadTextData("Json/Tutorial/Battle0" + index + "Front");
            Debug.Log("Battle0" + index + battleJsonSignature + SystemData.GetLanguage());
            jsondata = jsondata + ReadTextData("Json/Tutorial/Battle0" + index + battleJsonSignature + battleSignatureBack);
            parameters.Add("json", jsondata);
            // Control leaves this scene here. count has not yet been incremented for this step
            // when the load is requested.
            Controller.LoadScene("Battle", parameters, true);
        }
            
        /// <summary>
        /// テキスト送り
        /// </summary>
        private IEnumerator Click()
        {
            // Each call runs one step selected by count. Taps are ignored while canTapFlag is
            // false or while a dialog other than the spinner is on top.
            if (canTapFlag)
            {
                if (Controller.GetTopDialog() == null || Controller.GetTopDialog() == spinnerDialog)
                {
                    // Cleared before the step runs, so taps that arrive while the step yields on
                    // network coroutines are dropped.
                    canTapFlag = false;

                    Button button_temp = null;
                    Texture2D textureTemp = null;
                    
                   // The cases form the script in order. A step that ends with lockFlag set waits
                   // for a button or network callback, which clears lockFlag, sets canTapFlag and
                   // calls Click again.
                   switch (count)
                    {
                        /* ***プロローグ***  */

                        case 0:
                            // Reached only on resume with params -1. It sets count to 1, so the
                            // increment below makes it 2 and the next tap goes to step 2.
                            // EndProcess shows the first line once the start animation completes.
                            ProgressEpisode(0, false);
                            PrologueStartObj.transform.FindChild("Text").GetComponent<Text>().text = (string)storyDic["2-2"] + "\n\n" + (string)storyDic["2-3"];
                            PrologueStartObj.GetComponent<Animator>().Play("Start");
                            Battle.BattleUtil.PlaySound("bg_imperial_attack", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            Leia.enabled = true;
                            textureTemp = Resources.Load(RESOURCE_PATH + "TutorialBg01") as Texture2D;
                            BackGround.sprite = Sprite.Create(textureTemp, new Rect(0, 0, textureTemp.width, textureTemp.height), Vector2.zero);
                            StartCoroutine(EndProcess(PrologueStartObj.GetComponent<Animator>()));

                            count = 1;
                            break;
                        /* ***クリック演出なし(アニメーション)***  */

                        case 1:
                            ProgressEpisode(0, false);
                            break;
                        /* ***兵士切り替え***  */

                        case 2:
                            // Replaces the Leia image with the troopers group and changes the
                            // background before the next line.
                            ProgressEpisode(0, false);
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            Leia.enabled = false;
                            Troopers.SetActive(true);
                            DialogTextWriter.SetText((string)storyDic["2-5"]);
                            textureTemp = Resources.Load(RESOURCE_PATH + "TutorialBg03") as Texture2D;
                            BackGround.sprite = Sprite.Create(textureTemp, new Rect(0, 0, textureTemp.width, textureTemp.height), Vector2.zero);

                            break;
                        /* ***クレアの立ち絵2***  */

                        case 3:
                            ProgressEpisode(0, false);
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            SwitchLeia(2);
                            DialogTextWriter.SetText((string)storyDic["2-6"]);

                            break;
                        /* ***クレアの立ち絵1 & スタートダイアログ***  */

                        case 4:
                            ProgressEpisode(0, false);
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            Leia.enabled = false;
                            DialogTextWriter.SetText((string)storyDic["2-7"]);
                            DialogText.color = TEXT_COLOR_02;
                            break;
                        /* ***スタートアニメ再生&3枚ベール出現***  */

                        case 5:
                            // Locks taps and shows the draw button. Its handler clears the lock
                            // and calls Click for step 6. Later steps call RemoveAllListeners
                            // before adding their own handlers, which also drops this one.
                            ProgressEpisode(0, false);
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            canTapFlag = false;
                            lockFlag = true;
                            DialogButtonObj.SetActive(true);
                            DialogButtonObj.transform.FindChild("Text").GetComponent<Text>().text = (string)keyValueDic["txt_draw"];
                            DialogButtonObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                            DialogText.text = string.Empty;

                            DialogButtonObj.GetComponent<Button>().onClick.AddListener(() => {
                                Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                                canTapFlag = true;
                                lockFlag = false;
                                StartCoroutine(Click());
                            });
                            break;
                        /* ***ガチャを引く画面***  */

                        case 6:
                            ProgressEpisode(0, false);
                            // Waits for the synchronous gacha request, with the spinner shown and
                            // taps blocked, before launching the gacha1 flash. That flash resumes
                            // the scene at step 7.
                            yield return StartCoroutine(AjaxSend("gacha/tutorial/gacha", string.Empty, false));

                            PlayFlash("gacha1");
                            break;
                        /* ***ガチャ結果であるマキン出現***  */

                        case 7:
                            // Runs on resume after gacha1. The result request is asynchronous, so
                            // the card panel fills while it runs. LoadGraphic hides the spinner
                            // shown here once the card image arrives, and lockFlag keeps taps off
                            // until a card Next button is pressed.
                            ProgressEpisode(0, false);
                            lockFlag = true;
                            spinnerDialog.Show();
                            Battle.BattleUtil.PlaySound("bg_imperial_attack", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            AssignCardData(false);
                            StartCoroutine(AjaxSend("tutorial/guide/gacha_result", string.Empty, true));
                            // AssignCardData disables both Next buttons. They are enabled again
                            // here so their listeners can fire.
                            CardDetailObj.transform.FindChild("Content/NextButtonTop").GetComponent<Button>().enabled = true;
                            CardDetailObj.transform.FindChild("Content/Panel/NextButton").GetComponent<Button>().enabled = true;
                            break;
                        /* ***作戦室って呼ばれているところに移動**。***  */

                        case 8:
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            ProgressEpisode(0, false);
                            BottomObj.SetActive(true);
                            DialogButtonObj.SetActive(false);
                            LayerObj.SetActive(true);
                            DialogText.alignment = TextAnchor.UpperLeft;
                            DialogText.color = TEXT_COLOR_02;
                            DialogTextWriter.SetText((string)storyDic["100-1"]);
                            break;
                        /* ***指令室・ラの解説***  */

                        case 9:
                            ProgressEpisode(0, false);
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            DialogTextWriter.SetText((string)storyDic["100-2"]);
                            break;
                        /* ***クレアの立ち絵1***  */

                        case 10:
                            // Moves the highlight and the twinkle to the second phase label. The
                            // battle button's handler runs step 11.
                            ProgressEpisode(1, true);
                            lockFlag = true;
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            Leia.enabled = true;
                            DialogText.color = TEXT_COLOR_01;
                            DialogTextWriter.SetText((string)storyDic["10-2"]);
                            DialogButtonObj.SetActive(true);
                            DialogButtonObj.transform.FindChild("Text").GetComponent<Text>().text = (string)keyValueDic["txt_battle"];
                            DialogButtonObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -18);
                            DialogButtonObj.GetComponent<RectTransform>().sizeDelta = new Vector2(130, 30);

                            DialogButtonObj.GetComponent<Button>().onClick.RemoveAllListeners();
                            DialogButtonObj.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                canTapFlag = true;
                                lockFlag = false;
                                Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                                StartCoroutine(Click());
                            });
                            break;
                        /* ***第一戦呼び出し***  */

                        case 11:
                            // Starts the first battle from the Battle01 resources, which leaves
                            // this scene.
                            ProgressEpisode(1, false);
                            lockFlag = true;
                            PlayBattle(1);
                            break;
                        /* ***第一戦 → 戦闘完了通信 → 流れ変わったので遷移***  */

                        case 12:
                            // Shows the win panel with the main screens hidden. Both rand branches
                            // set the best attacker and best defender to the card chosen in
                            // Initialize, and the Next button runs step 13.
                            ProgressEpisode(1, false);
                            lockFlag = true;

                            WinBattleObj.transform.FindChild("Content/Panel/BattleResults/BestAttacker").GetComponent<Text>().text = (string)keyValueDic["text_best_atk"];
                            WinBattleObj.transform.FindChild("Content/Panel/BattleResults/BestDefender").GetComponent<Text>().text = (string)keyValueDic["text_best_def"];
                            WinBattleObj.transform.FindChild("Content/Panel/BattleResults/Text").GetComponent<Text>().text = (string)keyValueDic["text_result"];
                            WinBattleObj.transform.FindChild("Content/Panel/YourFormation/Text").GetComponent<Text>().text = (string)keyValueDic["text_formation"];

                            switch (rand)
                            {
                                case 1:                                
                                    WinBattleObj.transform.FindChild("Content/Panel/BattleResults/BestAttackerValue").GetComponent<Text>().text = cardName;
                                    WinBattleObj.transform.FindChild("Content/Panel/BattleResults/BestDefenderValue").GetComponent<Text>().text = cardName;
                                    break;
                                case 2:                               
                                    WinBattleObj.transform.FindChild("Content/Panel/BattleResults/BestAttackerValue").GetComponent<Text>().text = cardName;
                                    WinBattleObj.transform.FindChild("Content/Panel/BattleResults/BestDefenderValue").GetComponent<Text>().text = cardName;
                                    break;
                            }
                            // Loads the card image into the leader slot. LayerObj ends up inactive
                            // because layerflag is false.
                            StartCoroutine(LoadGraphic("Tutorial/" + cardImage + "_ms.png", false, "WinBattle/Content/Panel/YourFormation/Formation/Grid/LeaderCard"));
                            StartCoroutine(Battle.BattleUtil.PlaySoundAsync("se_battle_win", Battle.BattleDefine.WIN_SOUND_WAIT1));
                            StartCoroutine(Battle.BattleUtil.PlaySoundAsync("se_battle_win_kiran", Battle.BattleDefine.WIN_SOUND_WAIT2));
                            Battle.BattleUtil.PlaySound("bg_new_hope_2", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            PrologueStartObj.SetActive(false);
                            TopObj.SetActive(false);
                            LayerObj.SetActive(false);
                            BottomObj.SetActive(false);
                            CardDetailObj.SetActive(false);
                            WinBattleObj.SetActive(true);
                            button_temp = WinBattleObj.transform.FindChild("Content/Panel/NextAreaButton").GetComponent<Button>();
                            button_temp.onClick.RemoveAllListeners();
                            button_temp.onClick.AddListener
                            (
                                () =>
                                {
                                    Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                                    canTapFlag = true;
                                    lockFlag = false;
                                    StartCoroutine(Click());
                                }
                            );
                            button_temp.transform.FindChild("Text").GetComponent<Text>().text = keyValueDic["txt_next"].ToString();
                            break;
                        /* ***髭を思い出すシーン***  */

                        case 13:
                            // Returns from the win panel to the main screens, with the third phase
                            // label highlighted.
                            ProgressEpisode(2, true);
                            Battle.BattleUtil.PlaySound("bg_imperial_attack", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            BottomObj.SetActive(true);
                            TopObj.SetActive(true);
                            WinBattleObj.SetActive(false);
                            SwitchLeia(1);
                            DialogTextWriter.SetText((string)storyDic["12-4"]);
                            Troopers.SetActive(false);
                            DialogButtonObj.SetActive(false);
                            break;
                        /* ***髭を思い出すシーンクレア発言***  */

                        case 14:
                            ProgressEpisode(2, false);
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            DialogTextWriter.SetText((string)storyDic["12-5"]);
                            break;
                        /* ***クエスト1-1クリア送信***  */

                        case 15:
                            ProgressEpisode(2, false);
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            // Waits for the quest clear request, then stops all sound and launches
                            // encount1, which resumes at step 16.
                            yield return StartCoroutine(AjaxSend("tutorial/guide/quest_clear", string.Empty, false));
                            DNSound.StopAll(-1);
                            PlayFlash("encount1");
                            break;
                        /* ***地図完了してその次のシーン&安全な場所へ移動***  */

                        case 16:
                            Battle.BattleUtil.PlaySound("bg_grievous_and_the_droids", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            ProgressEpisode(2, false);
                            PrologueStartObj.SetActive(false);
                            Leia.enabled = true;
                            DialogTextWriter.SetText((string)storyDic["12-6"]);
                            break;
                        /* ***ジェダイ強奪を阻止するシーン***  */

                        case 17:
                            ProgressEpisode(2, false);
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            DialogText.color = TEXT_COLOR_02;
                            DialogTextWriter.SetText((string)storyDic["100-3"]);
                            break;
                        /* ***ジェダイ紹介***  */

                        case 18:
                            ProgressEpisode(2, false);
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            DialogTextWriter.SetText((string)storyDic["100-4"]);
                            break;
                        /* ***アナキンの説明***  */

                        case 19:
                            ProgressEpisode(2, false);
                            // For de and fr only, the dialog text is moved to anchored position
                            // 0,0 before the line is shown.
                            if (Core.SystemData.GetLanguage() == "de" || Core.SystemData.GetLanguage() == "fr")
                            {
                                DialogText.rectTransform.anchoredPosition = new Vector2(0, 0);
                            }
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            DialogTextWriter.SetText((string)storyDic["100-5"]);
                            break;
                        /* ***ガチャを引かせるシーン***  */

                        case 20:
                            ProgressEpisode(2, false);
                            // Locks taps until the draw button is pressed. Its handler runs step
                            // 21, which launches gacha2.
                            lockFlag = true;
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            DialogButtonObj.SetActive(true);
                            DialogButtonObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -28);
                            DialogButtonObj.transform.FindChild("Text").GetComponent<Text>().text = (string)keyValueDic["txt_draw"];
                            DialogButtonObj.GetComponent<RectTransform>().sizeDelta = new Vector2(130, 30);
                            DialogButtonObj.GetComponent<Button>().onClick.RemoveAllListeners();
                            DialogButtonObj.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                                canTapFlag = true;
                                lockFlag = false;
                                StartCoroutine(Click());
                            });
                            break;
                        /* ***ガチャを引く画面***  */

                        case 21:
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            ProgressEpisode(2, false);
                            PlayFlash("gacha2");
                            break;
                        /* ***ガチャ演出終了後ポップ***  */

                        case 22:
                            ProgressEpisode(2, false);
                            Battle.BattleUtil.PlaySound("bg_grievous_and_the_droids", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            // LoadGraphic looks up its target with GameObject.Find only after the
                            // download yields. Find locates only active objects, and this step
                            // activates the panel before that lookup runs.
                            StartCoroutine(LoadGraphic("Tutorial/" + cardImage + "_ms.png", true, "PrepareBattle/Content/Panel/FormationAlly/Grid/LeaderCard"));
                            PrologueStartObj.SetActive(false);
                            TopObj.SetActive(false);
                            PrepareBattlePanelObj.SetActive(true);
                            PrepareBattlePanelObj.transform.FindChild("Content/Panel/SubTitle/Text").GetComponent<Text>().text = keyValueDic["text_formation"].ToString();
                            PrepareBattlePanelObj.transform.FindChild("Content/Panel/StartBattleButton/Text").GetComponent<Text>().text = keyValueDic["txt_battle"].ToString();
                            PrepareBattlePanelObj.transform.FindChild("Content/Panel/TopImage/Text").GetComponent<Text>().text = storyDic["14-1"].ToString();
                            BottomObj.SetActive(true);
                            DialogButtonObj.SetActive(false);
                            DialogText.color = TEXT_COLOR_02;
                            DialogTextWriter.SetText((string)storyDic["100-6"]);
                            break;
                        /* ***作戦準備画面で説明***  */

                        case 23:
                            ProgressEpisode(2, false);
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            DialogTextWriter.SetText((string)storyDic["100-7"]);
                            break;
                        /* ***作戦準備画面で説明***  */

                        case 24:
                            ProgressEpisode(2, false);
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            DialogTextWriter.SetText((string)storyDic["100-8"]);
                            break;
                        /* ***作戦準備画面で説明***  */

                        case 25:
                            ProgressEpisode(2, false);
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            DialogTextWriter.SetText((string)storyDic["100-9"]);
                            break;
                        /* ***出撃レイアの立ち絵と言葉***  */

                        case 26:
                            ProgressEpisode(2, false);
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            DialogText.color = TEXT_COLOR_01;
                            SwitchLeia(2);
                            DialogTextWriter.SetText((string)storyDic["14-2"]);
                            break;
                        /* ***強制編成*初期化終了後バトル呼び出し  第２戦***  */

                        case 27:
                            // The start battle button starts the second battle directly and does
                            // not call Click. count stays at 28 after this step.
                            ProgressEpisode(2, false);
                            lockFlag = true;
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            BottomObj.SetActive(false);
                            LayerObj.SetActive(false);
                            button_temp = PrepareBattlePanelObj.transform.FindChild("Content/Panel/StartBattleButton").GetComponent<Button>();
                            button_temp.onClick.RemoveAllListeners();
                            button_temp.onClick.AddListener
                            (
                                () => {
                                    Battle.BattleUtil.PlaySound("se_sys_tap_start_btl", Battle.BattleUtil.SOUND_TYPE.OTHER);
                                    PlayBattle(2);
                                }
                            );
                            break;
                        /* ***第二戦 → 戦闘完了通信  → 流れ変わったので遷移*** */
                        /* ***3戦目***  */
                        case 28:
                            // Same win panel as step 12, except that it swaps the Formation grid
                            // for FormationAlly and loads the card into that grid.
                            ProgressEpisode(3, true);
                            lockFlag = true;
                            WinBattleObj.transform.FindChild("Content/Panel/BattleResults/BestAttacker").GetComponent<Text>().text = (string)keyValueDic["text_best_atk"];
                            WinBattleObj.transform.FindChild("Content/Panel/BattleResults/BestDefender").GetComponent<Text>().text = (string)keyValueDic["text_best_def"];
                            WinBattleObj.transform.FindChild("Content/Panel/BattleResults/Text").GetComponent<Text>().text = (string)keyValueDic["text_result"];
                            WinBattleObj.transform.FindChild("Content/Panel/YourFormation/Text").GetComponent<Text>().text = (string)keyValueDic["text_formation"];
                            switch (rand)
                            {
                                case 1:
                                    WinBattleObj.transform.FindChild("Content/Panel/BattleResults/BestAttackerValue").GetComponent<Text>().text = cardName;
                                    WinBattleObj.transform.FindChild("Content/Panel/BattleResults/BestDefenderValue").GetComponent<Text>().text = cardName;
                                    break;

                                case 2:
                                    WinBattleObj.transform.FindChild("Content/Panel/BattleResults/BestAttackerValue").GetComponent<Text>().text = cardName;
                                    WinBattleObj.transform.FindChild("Content/Panel/BattleResults/BestDefenderValue").GetComponent<Text>().text = cardName;
                                    break;
                            }
                            WinBattleObj.transform.FindChild("Content/Panel/YourFormation/Formation").gameObject.SetActive(false);
                            WinBattleObj.transform.FindChild("Content/Panel/YourFormation/FormationAlly").gameObject.SetActive(true);
                            StartCoroutine(LoadGraphic("Tutorial/" + cardImage + "_ms.png", false, "WinBattle/Content/Panel/YourFormation/FormationAlly/Grid/LeaderCard"));
                            StartCoroutine(Battle.BattleUtil.PlaySoundAsync("se_battle_win", Battle.BattleDefine.WIN_SOUND_WAIT1));
                            StartCoroutine(Battle.BattleUtil.PlaySoundAsync("se_battle_win_kiran", Battle.BattleDefine.WIN_SOUND_WAIT2));
                            Battle.BattleUtil.PlaySound("bg_new_hope_2", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            PrologueStartObj.SetActive(false);
                            TopObj.SetActive(false);
                            LayerObj.SetActive(false);
                            BottomObj.SetActive(false);
                            CardDetailObj.SetActive(false);
                            WinBattleObj.SetActive(true);
                            button_temp = WinBattleObj.transform.FindChild("Content/Panel/NextAreaButton").GetComponent<Button>();
                            button_temp.onClick.RemoveAllListeners();
                            button_temp.onClick.AddListener
                            (
                                () =>
                                {
                                    Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                                    canTapFlag = true;
                                    lockFlag = false;
                                    StartCoroutine(Click());
                                }
                            );
                            button_temp.transform.FindChild("Text").GetComponent<Text>().text = keyValueDic["txt_next"].ToString();
                            break;
                        /* ***3戦目終了直後の戦闘確定通信***  */
                        case 29:
                            // Runs two synchronous requests in order, the battle_do POST and then
                            // battle_win. The screens switch back only after both have finished.
                            yield return StartCoroutine(BattleDo());

                            yield return StartCoroutine(AjaxSend("tutorial/battle_win", string.Empty, false));

                            BottomObj.SetActive(true);
                            TopObj.SetActive(true);
                            WinBattleObj.SetActive(false);
                            Battle.BattleUtil.PlaySound("bg_throne_room", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            PrologueStartObj.SetActive(false);
                            Leia.enabled = true;
                            DialogText.color = TEXT_COLOR_01;
                            DialogTextWriter.SetText((string)storyDic["18-1"]);
                            break;
                        /* ***フレンダー***  */
                        case 30:
                            ProgressEpisode(3, false);
                            lockFlag = true;
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            Leia.enabled = false;
                            DialogObj.SetActive(false);
                            InputDialogObj.SetActive(true);
                            // Random.Range with int arguments excludes the upper bound, so each
                            // half of the default name comes from keys DEFAULT_NAME_0 to
                            // DEFAULT_NAME_201. The two halves are joined by a space.
                            string random_call_sign = Core.Localization.GetValue("DEFAULT_NAME_" + UnityEngine.Random.Range(0, 202), false, "Undefined") + " " + Core.Localization.GetValue("DEFAULT_NAME_" + UnityEngine.Random.Range(0, 202), false, "Undefined");
                            InputDialogObj.transform.FindChild("InputField/Placeholder").GetComponent<Text>().text = random_call_sign;

                            button_temp = InputDialogObj.transform.FindChild("RegisterButton").GetComponent<Button>();
                            button_temp.onClick.RemoveAllListeners();
                            button_temp.onClick.AddListener
                            (
                                () =>
                                {
                                    Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);


                                    // Same placeholder test as the confirm action in Initialize:
                                    // an empty field uses the generated name.
                                    if (InputDialogObj.transform.FindChild("InputField/Placeholder").GetComponent<Text>().enabled == true)
                                    {
                                        callSign = InputDialogObj.transform.FindChild("InputField/Placeholder").GetComponent<Text>().text;
                                    }
                                    else
                                    {
                                        callSign = InputDialogObj.transform.FindChild("InputField/Text").GetComponent<Text>().text;
                                    }

                                    // Japanese puts the name before the message text, while other
                                    // languages place it between two message parts. Spaces in the
                                    // name display as black underscores through rich text color
                                    // tags.
                                    if (Core.SystemData.GetLanguage() == "ja")
                                    {
                                        confirmDialog.Detail = callSign.Replace(" ","<color=black>_</color>") + keyValueDic["TUTORIAL_TXT_CONFIRM_REGISTER1"].ToString() + "<color=lime>" + keyValueDic["TUTORIAL_TXT_INFO_CHANGECALLSIGN_ONCE"].ToString() + "</color>";
                                    }
                                    else
                                    {
                                        confirmDialog.Detail = keyValueDic["TUTORIAL_TXT_CONFIRM_REGISTER1"].ToString() + callSign.Replace(" ", "<color=black>_</color>") + keyValueDic["TUTORIAL_TXT_CONFIRM_REGISTER2"].ToString() + "<color=lime> " + keyValueDic["TUTORIAL_TXT_INFO_CHANGECALLSIGN_ONCE"].ToString() + "</color>";
                                    }
                                    // Enables the confirm button again, since WaitNickname
                                    // disables it after a rejected or failed registration.
                                    confirmSetting.Enabled = true;
                                    confirmDialog.NegativeButtonSettings = confirmSetting;
                                    confirmDialog.Show();
                                }
                            );
                            break;
                        /* ***完了通信飛ばして、トップ入る***  */

                        case 31:
                            // Reached from WaitNickname after a successful registration. lockFlag
                            // is cleared so normal taps resume, and the first line starts with the
                            // stored call sign.
                            ProgressEpisode(3, false);
                            Battle.BattleUtil.PlaySound("bg_throne_room", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            lockFlag = false;
                            spinnerDialog.Hide();
                            TopObj.SetActive(true);
                            PrepareBattlePanelObj.SetActive(false);
                            SwitchLeia(1);
                            BottomObj.SetActive(true);
                            DialogObj.SetActive(true);
                            InputDialogObj.SetActive(false);
                            DialogText.color = TEXT_COLOR_01;
                            DialogTextWriter.SetText(Core.SystemData.GetPrologueCallSign() + (string)storyDic["21-2"]);
                            break;
                        case 32:
                            ProgressEpisode(3, false);
                            SwitchLeia(1);
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            DialogTextWriter.SetText((string)storyDic["21-3"]);
                            break;

                        case 33:
                            // The phase moves to the fifth label, with the twinkle.
                            ProgressEpisode(4, true);
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            DialogTextWriter.SetText((string)storyDic["21-4"]);
                            break;

                        case 34:
                            ProgressEpisode(4, false);
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            DialogTextWriter.SetText((string)storyDic["21-5"]);
                            break;
                        /* ***フレンダー紹介***  */

                        case 35:
                            ProgressEpisode(4, false);
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            DialogTextWriter.SetText((string)storyDic["21-6"]);
                            break;
                        /* ***フレンダー否定&フレンダー招待仕込み5人目***  */

                        case 36:
                            ProgressEpisode(4, false);
                            // The auto-invite request is asynchronous and is not awaited. This
                            // line is written straight to DialogText instead of going through the
                            // text writer.
                            IsPrologue = false;
                            StartCoroutine(AjaxSend("ally/invite/autoinvite", "&is_tutorial=1"));
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            Leia.enabled = false;
                            DialogText.color = TEXT_COLOR_02;
                            DialogText.text = (string)storyDic["21-7"];
                            break;
                        /* ***社交場説明の下地会話***  */
                        case 37:
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            ProgressEpisode(4, false);
                            DialogTextWriter.SetText((string)storyDic["21-8"]);
                            break;
                        /* ***戦闘完了通信後ストーリー***  */

                        case 38:
                            ProgressEpisode(4, false);
                            Battle.BattleUtil.PlaySound("bg_throne_room", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            Leia.enabled = true;
                            DialogText.color = TEXT_COLOR_01;
                            DialogTextWriter.SetText((string)storyDic["21-9"]);
                            break;
                        /* ***まとめ1***  */

                        case 39:
                            ProgressEpisode(4, false);
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            DialogTextWriter.SetText((string)storyDic["21-10"]);
                            break;
                        /* ***終了ダイアログ***  */

                        case 40:
                            ProgressEpisode(4, false);
                            // Locks taps until the Next button is pressed. Its handler runs step
                            // 41, which launches the clear1 flash.
                            lockFlag = true;
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            DialogButtonObj.SetActive(true);
                            DialogButtonObj.transform.FindChild("Text").GetComponent<Text>().text = (string)keyValueDic["txt_next"];
                            DialogButtonObj.GetComponent<Button>().onClick.RemoveAllListeners();
                            DialogButtonObj.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                                canTapFlag = true;
                                lockFlag = false;
                                StartCoroutine(Click());
                            });
                            break;
                        /* ***チュートリアルの終了（クリア報酬画面に移動&レイアの登場ストップ***/

                        case 41:
                            Battle.BattleUtil.PlaySound("se_sys_menu_entr", Battle.BattleUtil.SOUND_TYPE.OTHER);
                            ProgressEpisode(4, false);
                            AdPluginManager.Complete(SystemData.stopAd(), SystemData.GetUserId());
                            PlayFlash("clear1");
                            break;
                        /* ***開始CMを再生する***  */

                        case 42:
                            // Final step. It shows the start object again, clears IsPrologue and
                            // loads the finish gacha list URL through the controller.
                            ProgressEpisode(4, false);
                            PrologueStartObj.SetActive(true);
                            IsPrologue = false;
                            Controller.LoadUrl(JALVABEX.Core.NetworkManager.GetUri(JALVABEX.Core.NetworkManager.GetContentUrl("tutorial::finish_gacha_list"), null, false), null, true);
                            break;

                    }
                    
                    // Runs after every step, including steps that yielded on network requests.
                    // When a step returns, count therefore holds the next step number.
                    count++;

                    // Steps that are not locked reopen tapping; locked steps wait for their
                    // handler.
                    if (!lockFlag)
                    {
                        canTapFlag = true;
                    }
                    Debug.Log("Count " + count);
                }
            }
        }

        /// <summary>
        /// カード情報のクレア画面を表示する
        /// </summary>
        private void AssignCardData(bool layerflag)
        {
            // Shows the card detail panel by itself over the dark layer. It fills the labels from
            // keyValueDic and the card chosen by rand, then loads the large card image.
            PrologueStartObj.SetActive(false);
            LayerObj.SetActive(true);
            TopObj.SetActive(false);
            BottomObj.SetActive(false);
            CardDetailObj.SetActive(true);

            Transform cardTransform = CardDetailObj.transform;
            string path = "Content/";

            // layerflag is false when called from step 7, so the dark layer turns off once the
            // image is loaded.
            StartCoroutine(LoadGraphic("Tutorial/" + cardImage + "_l.png", layerflag, "Content/CardDetail/Content/Panel/Card"));
            cardTransform.FindChild(path + "NextButtonTop/Text").GetComponent<Text>().text = (string)keyValueDic["txt_next"];
            // Listeners are added on every call without being removed. Both buttons are disabled
            // below, and step 7 enables them after this method returns.
            cardTransform.FindChild(path + "NextButtonTop").GetComponent<Button>().onClick.AddListener(() => 
            { 
                canTapFlag = true;
                lockFlag = false;
                StartCoroutine(Click());
            });

            cardTransform.FindChild(path + "Panel/NextButton").GetComponent<Button>().onClick.AddListener(() => 
            {
                canTapFlag = true;
                lockFlag = false;
                StartCoroutine(Click());
            });

            cardTransform.FindChild(path + "NextButtonTop").GetComponent<Button>().enabled = false;
            cardTransform.FindChild(path + "Panel/NextButton").GetComponent<Button>().enabled = false;
            cardTransform.FindChild(path + "Panel/Title/Text").GetComponent<Text>().text = cardName;
            cardTransform.FindChild(path + "Panel/ParamLeft/Rarity/Text").GetComponent<Text>().text = (string)keyValueDic["text_rarity"] + ":" + (string)keyValueDic["rarity"];
            cardTransform.FindChild(path + "Panel/ParamLeft/Cost/Text").GetComponent<Text>().text = (string)keyValueDic["text_cost"] + ":" + (string)keyValueDic["cost"];
            cardTransform.FindChild(path + "Panel/ParamLeft/Atk/Text").GetComponent<Text>().text = (string)keyValueDic["text_atk"] + ":" + (string)keyValueDic["atk"];
            cardTransform.FindChild(path + "Panel/ParamLeft/Hp/Text").GetComponent<Text>().text = (string)keyValueDic["text_hp"] + ":" + (string)keyValueDic["hp"];
            cardTransform.FindChild(path + "Panel/ParamLeft/Accuracy/Text").GetComponent<Text>().text = (string)keyValueDic["text_acc"] + ":" + (string)keyValueDic["acc"];
            cardTransform.FindChild(path + "Panel/ParamRight/Lvl/Text").GetComponent<Text>().text = (string)keyValueDic["text_lvl"] + (string)keyValueDic["lvl"];
            cardTransform.FindChild(path + "Panel/ParamRight/Range/Text").GetComponent<Text>().text = (string)keyValueDic["text_range"] + ":" + (string)keyValueDic["range"];
            cardTransform.FindChild(path + "Panel/ParamRight/Def/Text").GetComponent<Text>().text = (string)keyValueDic["text_def"] + ":" + (string)keyValueDic["def"];
            cardTransform.FindChild(path + "Panel/ParamRight/Action/Text").GetComponent<Text>().text = (string)keyValueDic["text_num"] + ":" + (string)keyValueDic["num"];
            cardTransform.FindChild(path + "Panel/ParamRight/Eva/Text").GetComponent<Text>().text = (string)keyValueDic["text_eva"] + ":" + (string)keyValueDic["eva"];
            cardTransform.FindChild(path + "Panel/ParamLeft2/Price/Text").GetComponent<Text>().text = (string)keyValueDic["text_price"] + ":" + (string)keyValueDic["price"];
            cardTransform.FindChild(path + "Panel/AtkPtn/Text").GetComponent<Text>().text = (string)keyValueDic["text_pattern"] + ":" + (string)keyValueDic["pattern"] + "\n" + (string)keyValueDic["pattern_sub"];
            cardTransform.FindChild(path + "Panel/CardMessage/Text").GetComponent<Text>().text = cardComment;
            cardTransform.FindChild(path + "Panel/NextButton/Text").GetComponent<Text>().text = (string)keyValueDic["txt_next"];
        }

        private IEnumerator UpdateNickname(string nickname)
        {
            // The spinner stays up until WaitNickname reports an outcome, or until step 31 hides
            // it after success.
            spinnerDialog.Show();
            
            Debug.Log("UPDATE NICKNAME");
            // The session id and viewer id go in the query string. The nickname and the
            // is_tutorial flag are POSTed as form fields.
            string url = NetworkManager.GetBaseServer(false) + NetworkConst.ContentsUrls["player::update_name"] + "?PHPSESSID=" + NetworkManager.SessionID + "&opensocial_viewer_id=" + NetworkManager.UserID;

            // Clearing the key first lets a retry reuse the same request name.
            NetworkManager.ResetRequest("update_nickname");
            Dictionary<string, string> nickname_dic = new Dictionary<string, string>();
            nickname_dic.Add("nickname", nickname);
            nickname_dic.Add("is_tutorial", "1");
            NetworkManager.RequestPostHttp("update_nickname", url, nickname_dic, 60);

            yield return StartCoroutine(this.WaitNickname());
        }

        private IEnumerator WaitNickname()
        {
            // Polls the update_nickname request once per frame until it finishes, times out or
            // fails. Each outcome resets the request before the loop exits.
            while (true)
            {
                if (NetworkManager.CheckWwwAccessMode("update_nickname") == NetworkConst.Status.Finished)
                {
                    WWW www = NetworkManager.GetWwwData("update_nickname");
                    Debug.Log("WAIT NICKNAME " + callSign + " " +  www.text);
                    System.Collections.IDictionary nickname_dic = (System.Collections.IDictionary)MiniJSON.Json.Deserialize(www.text);
                    // error 0 means the request succeeded, and ng_lng 0 means the name was
                    // accepted. A rejected name shows the server's name value with an error text
                    // and disables the confirm button, leaving cancel to close the dialog.
                    int error = System.Convert.ToInt32(nickname_dic["error"]);

                    if (error == 0)
                    {
                        int ng_lng = System.Convert.ToInt32(nickname_dic["ng_lng"]);

                        if (ng_lng == 0)
                        {
                            // Stores the name for step 31, then calls Click. count is already 31
                            // here, because step 30 incremented it.
                            SystemData.SetPrologueCallSign(callSign);
                            canTapFlag = true;
                            Debug.Log("OK CALLSIGN " + callSign);
                            StartCoroutine(Click());
                            
                        }
                        else
                        {
                            spinnerDialog.Hide();
                            string ng_reason = (string)nickname_dic["name"];
                            confirmDialog.Detail = "'" + ng_reason + "'\n" + keyValueDic["TUTORIAL_TXT_ERRORCALLSIGN"].ToString();
                            confirmSetting.Enabled = false;
                            confirmDialog.NegativeButtonSettings = confirmSetting;
                            SetVisibilityConfirmDialog(1);
                            Debug.Log("NG Word " + ng_reason);
                        }
                    }
                    else
                    {
                        spinnerDialog.Hide();
                        // Any nonzero error shows the retry text with the confirm button disabled.
                        // Pressing register again rebuilds the text and re-enables the button.
                        confirmDialog.Detail = keyValueDic["TXT_ERROR_ERRORRETRY"].ToString();
                        confirmSetting.Enabled = false;
                        confirmDialog.NegativeButtonSettings = confirmSetting;
                        SetVisibilityConfirmDialog(1);
                    }

                    NetworkManager.ResetRequest("update_nickname");
                    break;
                }
                else if (NetworkManager.CheckWwwAccessMode("update_nickname") == NetworkConst.Status.TimeOut)
                {
                    // A timeout reopens the dialog with the timeout message instead of failing the
                    // tutorial.
                    spinnerDialog.Hide();
                    confirmDialog.Detail = Localization.GetValue("UNITY_CLIENT_ERROR_NETWORK_TIMEOUT");
                    confirmSetting.Enabled = false;
                    confirmDialog.NegativeButtonSettings = confirmSetting;
                    SetVisibilityConfirmDialog(1);
                    NetworkManager.ResetRequest("update_nickname");
                    break;
                }
                else if (NetworkManager.CheckWwwAccessMode("update_nickname") == NetworkConst.Status.Error)
                {
                    // A transport error hands over to the controller's global error handling and
                    // clears every pending request.
                    networkError = true;
                    spinnerDialog.Hide();
                    spinnerDialog.Dismiss();
                    Debug.Log("TUTORIALNET ERROR1");
                    Controller.OnError(Controller.ErrorType.NetworkCommunication);
                    NetworkManager.ResetAllRequest();
                    break;
                }

                yield return 0;
            }
        }

        /// <summary>
        /// Sends a GET to NetworkManager.GetUri(url) plus param, or a POST when post_str is given,
        /// under request key Tutorial plus url, and polls it each frame. With async false it shows
        /// the spinner and blocks taps until it ends; callers that need the result yield on it.
        /// </summary>
        private IEnumerator AjaxSend(string url, string param, bool async = true, string post_str = "")
        {
            if (!async)
            {
                if (!networkError)
                {
                    spinnerDialog.Show();
                }
                // Synchronous calls stop taps until the response is handled.
                canTapFlag = false;
            }

            // param is appended as is, so it must carry its own separator, for example
            // &is_tutorial=1.
            string jumpurl = NetworkManager.GetUri(url) + param;
            
            Debug.Log("AjaxSend Start " + jumpurl);

            if (post_str == string.Empty)
            {
                NetworkManager.RequestHttp("Tutorial" + url, jumpurl, null, 60); 
            }
            else
            {
                NetworkManager.RequestPostHttp("Tutorial" + url, jumpurl, post_str, 60); 
            }

            bool break_flag = false;

            while (true)
            {
                switch (NetworkManager.CheckWwwAccessMode("Tutorial" + url))
                {
                case NetworkConst.Status.Finished:
                    WWW www = NetworkManager.GetWwwData("Tutorial" + url);
                    // Redirect headers are handled before taps are restored, so a redirect chain
                    // keeps a synchronous call blocking.
                    yield return StartCoroutine(Redirect(www.responseHeaders, url, async));

                    if (!async)
                    {
                        canTapFlag = true;
                        spinnerDialog.Hide();
                    }

                    // Clears all pending requests, not only this one.
                    NetworkManager.ResetAllRequest();
                    break_flag = true;
                    break;
                case NetworkConst.Status.TimeOut:
                    Debug.Log("Tutorial " + url + " is TimeOut!!" + NetworkManager.GetTimeOut("Tutorial" + url));
                    // A timeout is fatal only for synchronous calls; asynchronous calls just
                    // reopen tapping.
                    if (!async)
                    {
                        networkError = true;
                        spinnerDialog.Hide();
                        spinnerDialog.Dismiss();
                        Debug.Log("TUTORIALNET TIMEOUT");
                        Controller.OnError(Controller.ErrorType.NetworkTimeOut);
                    }
                    else
                    {
                        canTapFlag = true;
                    }

                    NetworkManager.ResetAllRequest();
                    break_flag = true;
                    break;
                case NetworkConst.Status.Error:
                    // A transport error is treated as fatal in both modes.
                    networkError = true;
                    spinnerDialog.Hide();
                    spinnerDialog.Dismiss();
                    Debug.Log("TUTORIALNET ERROR2");
                    Controller.OnError(Controller.ErrorType.NetworkCommunication);
                    NetworkManager.ResetRequest("Tutorial" + url);
                    break_flag = true;
                    break;
                }

                if (break_flag)
                {
                    Debug.Log("AJAX BREAK");
                    break;
                }

                yield return 0;
            }
        }

        /// <summary>
        /// Takes the status line from the response headers, using the NULL key when present and
        /// otherwise STATUS, and passes it to RedirectProc. The original request is reset
        /// afterwards.
        /// </summary>
        private IEnumerator Redirect(System.Collections.Generic.Dictionary<string, string> response, string srcurl, bool async)
        {
            if (response.ContainsKey("NULL"))
            {
                yield return StartCoroutine(RedirectProc(response, "NULL", srcurl, async)); //NULL
            }
            else if (response.ContainsKey("STATUS"))       
            {
                yield return StartCoroutine(RedirectProc(response, "STATUS", srcurl, async)); //STATUS       
            }

            NetworkManager.ResetRequest("Tutorial" + srcurl);
        }

        /// <summary>
        /// Follows 307 redirects by requesting the LOCATION header, recursing for each further 307
        /// until the hop limit.
        /// </summary>
        private IEnumerator RedirectProc(System.Collections.Generic.Dictionary<string, string> response, string key, string srcurl, bool async, int redirect_count = 0)
        {
            bool break_flag = false;
            // The status line is split on spaces. For example, "HTTP/1.1 307 Temporary Redirect"
            // puts 307 in status[1].
            string[] status = response[key].Split(' ');

            // redirect_count counts hops. With a limit of 5, counts 0 to 4 follow a LOCATION, and
            // the call reached with count 5 only resets requests and sets redirectLoop.
            if (redirect_count < REDIRECT_LIMIT)
            {
                switch (System.Convert.ToInt32(status[1]))
                {
                case 200:
                        Debug.Log("NORMAL200!!!");
                    break;
                case 307:
                        Debug.Log("REDIRECT 307 count " + redirect_count + " src url " + srcurl + " dest url " + response["LOCATION"]);
                        
                        string location = response["LOCATION"];
                        // Each hop gets its own request key with the hop number appended, so
                        // nested hops do not collide with each other or with the original request.
                        NetworkManager.RequestHttp("Tutorial" + srcurl + "redirect" + redirect_count, location, null, 60);

                        while (true)
                        {
                        switch (NetworkManager.CheckWwwAccessMode("Tutorial" + srcurl + "redirect" + redirect_count))
                        {
                        case NetworkConst.Status.Finished:
                                WWW www = NetworkManager.GetWwwData("Tutorial" + srcurl + "redirect" + redirect_count);

                            // Another 307 recurses with the next count. When the chain ends, the
                            // location just followed is checked for session_error, which raises a
                            // network error.
                            if (www.responseHeaders[key].Split(' ')[1] == "307")
                            {
                                yield return StartCoroutine(RedirectProc(www.responseHeaders, key, srcurl, async, redirect_count + 1));
                            }
                            else
                            {
                                    Debug.Log("END REDIRECT " + redirect_count + www.responseHeaders[key] + " " + location);

                                if (location.Contains("session_error"))
                                {
                                    networkError = true;
                                    spinnerDialog.Hide();
                                    spinnerDialog.Dismiss();
                                    Controller.OnError(Controller.ErrorType.NetworkCommunication);
                                }
                            }

                            break_flag = true;
                            break;
                        case NetworkConst.Status.TimeOut:
                            Debug.Log("Tutorial " + srcurl + " is TimeOut Redirect Count " + redirect_count);
                            // As in AjaxSend, a hop timeout is fatal only for synchronous calls.
                            if (!async)
                            {
                                networkError = true;
                                spinnerDialog.Hide();
                                spinnerDialog.Dismiss();
                                Controller.OnError(Controller.ErrorType.NetworkTimeOut);
                            }
                            else
                            {
                                canTapFlag = true;
                            }

                            NetworkManager.ResetAllRequest();
                            break_flag = true;
                            break;
                        case NetworkConst.Status.Error:
                            networkError = true;
                            spinnerDialog.Hide();
                            spinnerDialog.Dismiss();
                            Controller.OnError(Controller.ErrorType.NetworkCommunication);
                            NetworkManager.ResetAllRequest();
                            break_flag = true;
                            break;
                        }

                            if (break_flag)
                            {
                                break;
                            }

                            yield return 0;
                        }
                        break;

                // Status codes other than 200 and 307 are only logged.
                default:
                        Debug.Log("no touch status code");
                    break;
                }
            }
            else
            {
                NetworkManager.ResetAllRequest();
                redirectLoop = true;
            }
        }

        private IEnumerator EndProcess(Animator anim)
        {
            while (true)
            {
                AnimatorStateInfo animInfo = anim.GetCurrentAnimatorStateInfo(0);

                if (animInfo.normalizedTime > 1.0f)
                {
                    prologueStartEndFlag = true;
                    PrologueStartObj.SetActive(false);
                    DialogTextWriter.SetInterval(0.1f);
                    DialogTextWriter.SetText((string)storyDic["2-4"]);
                    ProgressEpisode(0, true);
                    break;
                }

                yield return 0;
            }
        }

        /// <summary>
        /// Resets every phase label to white without a shadow, then highlights label num. With flag
        /// set, the twinkle animator moves over that label, and Rebind resets it so the animation
        /// plays from its start.
        /// </summary>
        private void ProgressEpisode(int num, bool flag = true)
        {
            for (int i = 0; i < ProgressTextArray.Length; i++)
            {
                ProgressTextArray[i].color = TEXT_COLOR_01;
                ProgressTextArray[i].GetComponent<Shadow>().enabled = false;
            }

            ProgressTextArray[num].color = TEXT_COLOR_03;
            ProgressTextArray[num].GetComponent<Shadow>().enabled = true;

            if (flag)
            {
                TwinkleAnim.GetComponent<RectTransform>().anchoredPosition = twinklePos[num];
                TwinkleAnim.Rebind();
                TwinkleAnim.Play("Twinkle");
            }
        }

        /// <summary>
        /// Clears the current flash and dispatches the prebuilt URL from jsonDic. key must be one
        /// of the five keys added by InitializeJson.
        /// </summary>
        private void PlayFlash(string key)
        {
            canTapFlag = false;
            JALVABEX.App.Controller.SwfCamera.ClearSwf();
            JALVABEX.App.CustomSchemeEventHandler.Invoke(jsonDic[key]);
        }

        /// <summary>
        /// Synchronous POST of boss_id=1000 with the rival, item and help query parameters. Step 29
        /// yields on it before the battle_win request.
        /// </summary>
        private IEnumerator BattleDo()
        {
            yield return StartCoroutine(AjaxSend("battle/battle_do", "&rival_id=-1&item_id=0&help_id=&is_tutorial=1", false, "boss_id=1000"));
        }

        /// <summary>
        /// Handheld.PlayFullScreenMovie pauses Unity while the movie plays on handheld platforms,
        /// so the end-of-frame wait resumes after playback or after a tap cancels it. The flag then
        /// lets Update start the opening flash.
        /// </summary>
        private IEnumerator waitForEndingVideo()
        {
            string MoviePath = "Movie/Opening.m4v";

            Handheld.PlayFullScreenMovie(MoviePath, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);

            yield return new WaitForEndOfFrame();

            movieEndFlag = true;
        }

        /// <summary>
        /// Loads an image from streaming assets through WWW and assigns it as a sprite to the Image
        /// found at imagepath. It then hides the spinner and sets LayerObj active to match
        /// layerflag.
        /// </summary>
        private IEnumerator LoadGraphic(string filename, bool layerflag, string imagepath)
        {
            spinnerDialog.Show();
            string filePath = Path.Combine(Application.streamingAssetsPath, filename);

                filePath = Path.Combine(Application.streamingAssetsPath,filename);
                Debug.Log("filepath 1" + filePath);
                Debug.Log("filepath 2" + Application.streamingAssetsPath + "/" + filename);
                Debug.Log("filepath " + filePath);
                using (var www = new WWW(filePath))
                {
                    yield return www;

                    var sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), Vector2.zero);
                    // GameObject.Find locates only active objects, so the target must be active by
                    // the time the download completes.
                    GameObject.Find(imagepath).GetComponent<Image>().sprite = sprite;
                    spinnerDialog.Hide();
                    LayerObj.SetActive(layerflag);
                }
        }

        /// <summary>
        /// Only logs whether the path exists; nothing acts on the result.
        /// </summary>
        private void CheckFileExists(string filepath)
        {
            if (File.Exists(filepath))
            {
                Debug.Log(filepath + "\nFile Exists!!");
            }
            else
            {
                Debug.Log(filepath + "\nFile does not Exist...");
            }
        }

        /// <summary>
        /// Loads a TextAsset from a Resources folder by a path without extension and returns its
        /// text.
        /// </summary>
        private string ReadTextData(string filepath)
        {
            TextAsset jsonText = (TextAsset)Resources.Load(filepath, typeof(TextAsset)) as TextAsset;
            return jsonText.text;
        }
    }
}
