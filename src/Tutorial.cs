/*
 * Runs the prologue scene as a tap-driven script. Start waits for BaseSystem, loads the localized
 * strings, and builds the SWF launch schemes. It then either plays the opening movie or resumes at
 * a step number passed in the scene parameters. Update passes each tap to the Click coroutine,
 * which switches on the shared count field to change text, art and music, open SWF scenes, load
 * battles or call the server, and then increments count. canTapFlag and lockFlag gate tapping, so
 * a step that waits for a button, SWF, battle or request stays blocked until a listener or
 * callback reopens it. Server calls go through AjaxSend and its redirect helpers, and the
 * call-sign step advances only through UpdateNickname and WaitNickname.
 */
using System;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// プロローグ
/// </summary>
public class Tutorial : MonoBehaviour
{
	public GameObject    TopObj;                      // TOP画面のオブジェクト
	public GameObject    BottomObj;                   // ボトム画面のオブジェクト
	public Image         BackGround;                  // 背景
	public Image         Leia;                        // レイア
	public GameObject    Troopers;                    // トルーパー
	public GameObject    DialogObj;                   // 会話画面
	public GameObject    InputDialogObj;              // 入力画面
	public Text          DialogText;                  // 会話文章テキスト
	/// <summary>
	/// Its ViewAllFlag gates taps in Update: a tap does nothing until the current line has been
	/// fully written out.
	/// </summary>
	public TextWriter    DialogTextWriter;            // 会話用テキストライター
	public GameObject    DialogButtonObj;             // 会話ボタン
	public GameObject    LayerObj;                    // レイヤーオブジェクト
	public GameObject    CardDetailObj;               // カード詳細オブジェクト
	public GameObject    PrepareBattlePanelObj;       // 戦闘準備オブジェクト
	public GameObject    WinBattleObj;                // 勝利オブジェクト
	public GameObject    PrologueStartObj;            // プロローグインスタンス
	public GameObject    HeaderObj;                   // ヘッダー

	// 章立て
	public enum PrologueUnityProgress
	{
		None = 0,
		/// <summary>
		/// GachaResult shares the value 6 with Gacha, and BattleWin shares 28 with BattleDo, so
		/// each pair compares equal as enum values.
		/// </summary>
		Gacha = 6,
		GachaResult = 6,
		QuestClear = 15,
		BattleDo = 28,
		BattleWin = 28,
		UpdateName = 30,
		Invite = 37,
		Finish = 40
	}

	// Tutorial Native章立て
	public enum PrologueWebProgress
	{
		/// <summary>
		/// The same names carry different values here than in PrologueUnityProgress; for example,
		/// Gacha is 8 here and 6 there, so the two enums cannot be converted into each other by
		/// value.
		/// </summary>
		None = 0,
		Gacha = 8,
		GachaResult = 10,
		QuestClear = 13,
		BattleDo = 16,
		BattleWin = 15,
		UpdateName = 21,
		Invite = 23,
		Finish = 100
	}

	// チュートリアル中フラグ静的変数
	static public bool IsPrologue = false;

	/// <summary>
	/// Set by steps that must not advance on a plain tap; at the end of Click, canTapFlag is
	/// restored only while this is false, and every button listener clears it before calling Click
	/// again.
	/// </summary>
	private bool lockFlag;                                          // クリックロック用
	private AlertDialog confirmDialog;                              // 確認ダイアログ

	/* コンフィルムダイアログ用ボタン設定 */
	private AlertDialog.ButtonSettings confirmSetting;
	/// <summary>
	/// The OK setting is kept as a field so its Enabled flag can be toggled: case 30 turns it on
	/// before asking for confirmation, and WaitNickname turns it off when the same dialog is reused
	/// to show an error.
	/// </summary>
	private AlertDialog.ButtonSettings cancelSetting;

	private SpinnerDialog spinnerDialog;	// スピナーダイアログ

	private bool isAvailable;				// 使用可能かどうか
	private bool movieFlag;					// オープニングムービーフラグ
	private bool movieEndFlag;				// オープニングムービー終了フラグ
	private bool prologueStartEndFlag;		// プロローグ読み込みが終わる前に画面をクリックできないように

	private int instanceBGM;				// 再生中のBGM

	/// <summary>
	/// All four tables are replaced in Initialize by the keyValue, story, typeB and typeC sections
	/// of the language JSON; the empty dictionaries created here only serve until then.
	/// </summary>
	private IDictionary KeyValueDic = new Dictionary<string, string>();
	private IDictionary StoryDic = new Dictionary<string, string>();
	private IDictionary TypeBDic = new Dictionary<string, string>();
	private IDictionary TypeCDic = new Dictionary<string, string>();

	/// <summary>
	/// Maps the keys gacha1, encount1, gacha2, clear1 and opening to complete tweenc.open scheme
	/// strings that PlayFlash invokes as they are; InitializeJson adds each key with Add, which
	/// throws if the same key is added twice.
	/// </summary>
	private Dictionary<string, string> jsonDic = new Dictionary<string, string>();  // カスタムスキーマ用JSON

	/// <summary>
	/// Number of the next script step handled by Click. It starts at 1, is set from the scene
	/// parameter on a resume, and is incremented after every step Click runs.
	/// </summary>
	private int count = 1;
	/// <summary>
	/// Click returns at once while this is false; it is cleared at the start of each step, by
	/// PlayFlash and by blocking AjaxSend calls, and set again by listeners, request results and
	/// the end of Click.
	/// </summary>
	private bool canTapFlag = true;
	/// <summary>
	/// Filled from the input field in case 30, sent by UpdateNickname, and stored through
	/// SystemData by WaitNickname once the server accepts it.
	/// </summary>
	private string callSign = string.Empty;
	
	private string cardName = string.Empty;         // カード名格納
	private string cardImage = string.Empty;        // カードのファイル名
	private string cardComment = string.Empty;      // カードのコメント
	/// <summary>
	/// Set to L for rand 1 or Y for rand 2; PlayBattle inserts it between the battle index and the
	/// language code when it builds the battle resource name.
	/// </summary>
	private string battleJsonSignature = string.Empty;

	public Text[] ProgressTextArray;                // プロローグの現在の進捗を示す配列
	public Animator TwinkleAnim;                    // 現在の進捗に指す光アニメーション

	/// <summary>
	/// One anchored position per label in ProgressTextArray, indexed by the chapter number that
	/// ProgressEpisode receives, so both arrays must keep five entries in the same order.
	/// </summary>
	private readonly Vector2[] twinklePos           // 現在の進捗に指す光の位置
		= new Vector2[]{ new Vector2(-43.1f, -11.0f), new Vector2(-21.3f, -11.0f), new Vector2(0.2f, -11.0f), new Vector2(22.6f, -11.0f), new Vector2(44.1f, -11.0f) };

	/// <summary>
	/// After Initialize this holds 1 for an even user id and 2 for an odd one; it selects the TypeB
	/// or TypeC card, the battle JSON variant, and the values shown on the victory panels.
	/// </summary>
	private int rand = 1;                           // 乱数格納用

	/// <summary>
	/// SwitchLeia applies position 1 together with size 1, or position 2 together with size 2.
	/// </summary>
	private readonly Vector2 LEIA_POS_01 = new Vector2(0.0f, 15.0f);	// レイアのポジション1
	private readonly Vector2 LEIA_POS_02 = new Vector2(0.0f, 110.0f);	// レイアのポジション2

	private readonly Vector2 LEIA_SIZE_01 = new Vector2(192.0f, 336.0f);	// レイアのサイズ1
	private readonly Vector2 LEIA_SIZE_02 = new Vector2(320.0f, 130.0f);	// レイアのサイズ2

	/// <summary>
	/// Prefix for Resources.Load of the background and portrait textures, for example
	/// 2DImage/Tutorial/TutorialBg01 or 2DImage/Tutorial/Leia02.
	/// </summary>
	private readonly string RESOURCE_PATH = "2DImage/Tutorial/";		// リソースパス

	private readonly Color TEXT_COLOR_01 = Color.white;					// 白色
	private readonly Color TEXT_COLOR_02 = new Color(0.992f, 0.9647f, 0.5176f);		// 黄色
	/// <summary>
	/// ProgressEpisode uses this colour for the current chapter label; all the other labels are
	/// reset to TEXT_COLOR_01.
	/// </summary>
	private readonly Color TEXT_COLOR_03 = new Color(0.682352f, 0.921568f, 1.000000f);	// 水色

	/// <summary>
	/// RedirectProc follows nested 307 responses only while its redirect_count is below this value,
	/// so counts 0 to 4 are followed and the next one sets redirectLoop.
	/// </summary>
	private readonly int REDIRECT_LIMIT = 5;							// リダイレクト回数

	// 実行時
	private System.Collections.IEnumerator Start()
	{
		// Setup runs on the first frame where BaseSystem.IsAvailable is false or
		// ContentLoadingState is Running; on any other frame the coroutine waits one frame and
		// checks again, and the loop exits after setup.
		while (true)
		{
			if (BaseSystem.IsAvailable == false || (BaseSystem.IsAvailable == true && BaseSystem.ContentLoadingState == BaseSystem.ContentLoadingStateType.Running))
			{
				BaseSystem.SpreadContentArea(false);
				Tutorial.IsPrologue = true;
				// Waits one frame after setting IsPrologue and before building the UI.
				yield return 0;
				// Initialize must come before InitializeJson, because the JSON builder reads
				// cardImage and the string tables that Initialize fills.
				Initialize();
		            
				// JSON初期化
				InitializeJson();
		            
				// dicにキー値をセットする。
				if (BaseSystem.SceneParams.Count != 0 && (string)BaseSystem.SceneParams["json"] != "0")
				{
					// The resume value is parsed and increased by one. For example, "6" gives
					// count 7, the gacha result step, "15" gives 16, and "-1" gives 0, the
					// prologue start step; "0" never gets here because it plays the opening
					// instead.
					string paramsjson = (string)BaseSystem.SceneParams["json"];
					DebugEx.Log("Tutorial params " + paramsjson);
					count = Convert.ToInt32(paramsjson) + 1;
		                
					// カウントが0ならプロローグテキストをタップすることで再開
					if(count != 0)
					{
						// Any count other than 0 skips the start animation: the start panel hides
						// and taps are allowed at once. With count 0 the panel stays, and
						// EndProcess, started from case 0, allows taps later.
						prologueStartEndFlag = true;
						PrologueStartObj.SetActive(false);
					}
		                
					// Runs the resumed step immediately instead of waiting for a tap.
					StartCoroutine(Click());
				}
				else
				{
					// オープニング再生
					DebugEx.Log("PLAY OPENING");
					// Started by name, which StartCoroutine supports for methods of this
					// component; when the coroutine sets movieEndFlag, Update launches the opening
					// SWF.
					StartCoroutine("waitForEndingVideo");
					// While this is set, Update ignores taps and only watches for the end of the
					// movie.
					movieFlag = true;
				}

				// Update returns early until this is set, so no taps are handled before setup is
				// done.
				isAvailable = true;
				BaseSystem.SpreadContentArea(false);
				break;
			}
			else
			{
				yield return 0;
			}
		}
	}

	// 初期化
	public void Initialize()
	{
		// Created first because LoadGraphic, AjaxSend and the nickname flow all show and hide this
		// spinner.
		spinnerDialog = SpinnerDialog.Create();

		// 言語ファイルの取得
		string language = SystemData.GetLanguage();
		string jsonString = string.Empty;
		// Each branch picks the localized string file and the language suffix used for battle JSON
		// names; any language other than ja, de and fr falls back to the English file and the en
		// suffix.
		if (language == "en")
		{
			// 英語
			jsonString = ReadTextData("Json/Tutorial/tutorial_string");
			battleSignatureBack = "en";
		}
		else if (language == "ja")
		{
			// 日本語
			jsonString = ReadTextData("Json/Tutorial/tutorial_string_ja");
			battleSignatureBack = "ja";
		}
		else if (language == "de")
		{
			// ドイツ語
			jsonString = ReadTextData("Json/Tutorial/tutorial_string_de");
			battleSignatureBack = "de";
		}
		else if (language == "fr")
		{
			// フランス語
			jsonString = ReadTextData("Json/Tutorial/tutorial_string_fr");
			battleSignatureBack = "fr";
		}
		else
		{
			// 英語(初期値)
			jsonString = ReadTextData("Json/Tutorial/tutorial_string");
			battleSignatureBack = "en";
		}

		IDictionary dic = new Dictionary<string, string>();
		// The parsed root must contain keyValue, story, typeB and typeC objects; each one is cast
		// to IDictionary and kept for later lookups by string key.
		dic = (IDictionary)Json.Deserialize(jsonString);

		// バリエーションキーの取得
		KeyValueDic = (IDictionary)dic["keyValue"];
		StoryDic = (IDictionary)dic["story"];
		TypeBDic = (IDictionary)dic["typeB"];
		TypeCDic = (IDictionary)dic["typeC"];

		// The portrait stays hidden until case 0 or SwitchLeia shows it.
		Leia.enabled = false;

		// 配布カードのランダム振り分け
		rand = Convert.ToInt32(SystemData.GetUserId()) % 2 + 1;
		DebugEx.Log("GETUSERID " + Convert.ToInt32(SystemData.GetUserId()) + " " + SystemData.GetUserId());

		// ヘッダーの初期化
		HeaderObj.transform.FindChild("Title").GetComponent<Text>().text
			= KeyValueDic["text_prologue"].ToString();
		HeaderObj.transform.FindChild("Prologue/Text").GetComponent<Text>().text
			= KeyValueDic["area_name"].ToString();

		// The five children named 1 to 5 under the phase node become ProgressTextArray in that
		// order, replacing any value set in the inspector; index 0 is therefore the first chapter
		// label.
		Transform tf = HeaderObj.transform.Find("Prologue/Phase/Text").transform;
		ProgressTextArray = new Text[] { tf.FindChild("1").GetComponent<Text>(), tf.FindChild("2").GetComponent<Text>(),
		                                 tf.FindChild("3").GetComponent<Text>(), tf.FindChild("4").GetComponent<Text>(), 
		                                 tf.FindChild("5").GetComponent<Text>() };

		// どちらかのランダム結果をjsonに書き込み
		switch (rand)
		{
		// An even user id gives rand 1, the TypeB card and signature L, while an odd id gives 2,
		// TypeC and Y; for id 12345, 12345 % 2 is 1, so rand is 2. Any other rand value leaves the
		// card strings and signature empty.
		case 1:
			cardName = (string)TypeBDic["card_name"];
			cardImage = (string)TypeBDic["card_image"];
			cardComment = (string)TypeBDic["card_comment"];
			battleJsonSignature = "L";
			break;
		case 2:
			cardName = (string)TypeCDic["card_name"];
			cardImage = (string)TypeCDic["card_image"];
			cardComment = (string)TypeCDic["card_comment"];
			battleJsonSignature = "Y";
			break;
		}

		// callsign名入力画面を設定する
		InputDialogObj.transform.FindChild("Title").GetComponent<Text>().text = KeyValueDic["TUTORIAL_CAPS_REGISTERCALLSIGN"].ToString();
		InputDialogObj.transform.FindChild("Text1").GetComponent<Text>().text = KeyValueDic["TXT_UP_TO_CARACTERS"].ToString();
		InputDialogObj.transform.FindChild("Text2").GetComponent<Text>().text = KeyValueDic["TUTORIAL_TXT_INFO_DEFAULTNAME"].ToString();
		InputDialogObj.transform.FindChild("RegisterButton/Text").GetComponent<Text>().text = KeyValueDic["TUTORIAL_CAPS_REGISTER"].ToString();
		InputDialogObj.transform.FindChild("Text3").GetComponent<Text>().text = KeyValueDic["NOTICE_PERSONAL_INFORMATION"].ToString();

		// 変更確認ダイアログ用変数
		confirmDialog = AlertDialog.Create();
		// The positive slot carries Cancel and the negative slot carries the confirm label. The
		// neutral slot is turned off and the close button is disabled, so the user must pick one
		// of the two.
		confirmDialog.Title = KeyValueDic["TUTORIAL_CAPS_REGISTERCALLSIGN"].ToString();
		confirmDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings
			(true, KeyValueDic["TXT_BTN_CANCEL"].ToString(), null, "se_sys_ng");	// キャンセル
		confirmDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false, string.Empty, null, "se_sys_menu_entr");
		// This first OK setting has no action; it is replaced below by confirmSetting, which
		// carries the rename callback.
		confirmDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings
			(true, KeyValueDic["CAPS_CONFIRM"].ToString(), null, "se_sys_menu_entr");				// OK
		confirmDialog.CloseButtonEnabled = false;

		// Callsign変更確定ボタン
		Action action_rename_ok = () => {
			// A Unity InputField enables its placeholder while the field is empty, so an untouched
			// field submits the random name shown as placeholder; otherwise the typed text is
			// used.
			if (InputDialogObj.transform.FindChild("InputField/Placeholder").GetComponent<Text>().enabled) {
				callSign = InputDialogObj.transform.FindChild("InputField/Placeholder").GetComponent<Text>().text;
			} else {
				callSign = InputDialogObj.transform.FindChild("InputField/Text").GetComponent<Text>().text;
			}
			// UpdateNickname posts the name, and WaitNickname then either runs the next step or
			// reopens this dialog with an error message.
			StartCoroutine(UpdateNickname(callSign));
		};
				
		// コールサインの名前ボタン選択時のイベント
		confirmSetting = new AlertDialog.ButtonSettings(true, KeyValueDic["CAPS_CONFIRM"].ToString(), action_rename_ok, "se_sys_menu_entr");	// OK
		confirmDialog.NegativeButtonSettings = confirmSetting;

		cancelSetting = new AlertDialog.ButtonSettings(true, KeyValueDic["TXT_BTN_CANCEL"].ToString(), null, "se_sys_ng");	// キャンセル
		confirmDialog.PositiveButtonSettings = cancelSetting;
	}

	// 確認ダイアログ表示・非表示
	public void SetVisibilityConfirmDialog(int flag)
	{
		// Any non-zero flag shows the dialog; zero hides it.
		if (flag != 0)
		{
			confirmDialog.Show();
		}
		else
		{
			confirmDialog.Hide();
		}
	}

	// Jsonの初期化
	private void InitializeJson()
	{
		DebugEx.Log("<color=lime>" + cardImage + "</color>");
		
		// ガチャ開封1
		
		string filepath = Application.streamingAssetsPath + "/Tutorial/" + cardImage + "_l.png";
		// Only logs whether the large card image exists; the path is embedded in the gacha JSON
		// either way.
		CheckFileExists(filepath);


		// Payload for the first gacha SWF. Both sf_error_url and callback reopen this scene with
		// params 6, which Start turns into count 7, the gacha result step. The card image path
		// depends on the TypeB or TypeC choice, so this must run after Initialize.
		string json = "{" 
			+ "\"sf_error_url\":\"" 
			+ CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"6\"}")
			+ "\",\"variable\":{"
			+ "\"maxFrameSkip\":\"3\"," 
			+ "\"is_tutorial\":\"1\","
			+ "\"txt_next\":\"" + (string)KeyValueDic["txt_next"] + "\"," 
			+ "\"txt_skip\":\"" + (string)KeyValueDic["txt_skip"] + "\","  
			+ "\"is_new_1\":\"1\","      
			+ "\"card_rare_1\":\"2\"," 
			+ "\"card_num\":\"1\"," 
			+ "\"card_now\":\"1\"," 
			+ "\"card_max\":\"150\","
			+ "\"is_tutorial\":\"1\","
			+ "\"music_file_tutorial\":\"bg_imperial_attack\","
			+ "\"gacha_num\":\"1\",\"callback\":\"" 
			+ CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"6\"}")
			+ "\"},\"image\":{" 
			+ "\"card_img_id[0]\":\"" + filepath 
			+ "\"},\"rootPath\":\"" + NetworkManager.GetBaseServer() + "swf/gacha/en/gacha/\"}";
		// The whole JSON is percent-escaped and then wrapped as the params value of a tweenc.open
		// scheme, so each jsonDic entry is a complete scheme string.
		json = System.Uri.EscapeDataString(json);
		json = CustomScheme.CreateCustomScheme("tweenc.open", "{\"params\":\"" + json + "\"}");
		jsonDic.Add("gacha1", json);
		
		// エンカウント1
		
		filepath = Application.streamingAssetsPath + "/Tutorial/";
		// The folder path kept in filepath is reused below for the boss image and all ten gacha
		// card images.
		CheckFileExists(filepath);

		// Payload for the encounter SWF: both of its URLs reopen the scene with params 15, giving
		// count 16, the step after the quest-clear request. Its two lines of text come from story
		// keys 13-1 and 13-2.
		json = "{" 
			+ "\"sf_error_url\":\"" + CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"15\"}")
			+ "\",\"variable\":{"
			+ "\"maxFrameSkip\":\"3\"," 
			+ "\"text_1\":\"" + (string)StoryDic["13-1"] + "\"," 
			+ "\"txt_1\":\"" + (string)StoryDic["13-2"] + "\"," 
			+ "\"txt_next\":\"" + (string)KeyValueDic["txt_next"] + "\"," 
			+ "\"callback\":\"" 
			+ CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"15\"}") 
			+ "\"}"
			+ ",\"image\":{\"deck_boss_dark_id\":\""
			+ filepath + "BossBattleTutorial.png" 
			+ "\"},\"rootPath\":\"" + NetworkManager.GetBaseServer()
			+ "swf/battle/en/battle_intoro_d2/\"}";
		json = System.Uri.EscapeDataString(json);
		json = CustomScheme.CreateCustomScheme("tweenc.open", "{\"params\":\"" + json + "\"}");
		jsonDic.Add("encount1", json);

		// 10連ガチャ

		json = ReadTextData("Json/Tutorial/GachaFree10");
		
		//カードのファイル名を引き渡して代入
		string str = json;
		// GachaFree10 supplies the start of the JSON object, so its text must end in a way that
		// lets the appended "image" key continue the object, for example with a trailing comma.
		// Ten card slots are filled from the shared folder, and the error URL reopens the scene
		// with params 21, giving count 22, the battle preparation step.
		json = str += "\"image\":{" 
			+ "\"card_img_id[0]\":\"" + filepath + "1081730210_ms.png" 
			+ "\",\"card_img_id[1]\":\"" + filepath + "1013310220_ms.png" 
			+ "\",\"card_img_id[2]\":\"" + filepath + "1060010120_ms.png" 
			+ "\",\"card_img_id[3]\":\"" + filepath + "1060010120_ms.png" 
			+ "\",\"card_img_id[4]\":\"" + filepath + "1060010120_ms.png" 
			+ "\",\"card_img_id[5]\":\"" + filepath + "1029110220_ms.png" 
			+ "\",\"card_img_id[6]\":\"" + filepath + "1063930220_ms.png" 
			+ "\",\"card_img_id[7]\":\"" + filepath + "1067030220_ms.png" 
			+ "\",\"card_img_id[8]\":\"" + filepath + "1027310220_ms.png" 
			+ "\",\"card_img_id[9]\":\"" + filepath + "1081730210_ms.png" 
			+ "\"},\"rootPath\":\"" 
			+ NetworkManager.GetBaseServer() + "swf/gacha/en/gacha_free_ten/\"," 
			+ "\"sf_error_url\":\"" 
			+ CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"21\"}") 
			+ "\",\"width\":320,\"fullScreen\":false,\"autoTouch\":false}";
		 
		json = System.Uri.EscapeDataString(json);
		json = CustomScheme.CreateCustomScheme("tweenc.open", "{\"params\":\"" + json + "\"}");
		jsonDic.Add("gacha2", json);
		
		// クリア重ねる
		
		json = "{" + "\"sf_error_url\":\"" 
			+ CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"41\"}") 
			+ "\",\"variable\":{"
			+ "\"maxFrameSkip\":\"3\"," 
			+ "\"title_text1\":\"" + StoryDic["23-1"] + "\"," 
			+ "\"main_text1\":\"" + StoryDic["23-2"] + "\"," 
			+ "\"title_text2\":\"" + StoryDic["23-3"] + "\"," 
			+ "\"main_text2\":\"" + StoryDic["23-4"] + "\"," 
			+ "\"txt_next\":\"" + KeyValueDic["txt_reward"] + "\"," 
			+ "\"callback\":\"" 
			+ CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"41\"}") 
			+ "\"},"
			+ "\"rootPath\":\"" + NetworkManager.GetBaseServer() + "swf/tutorial/clear/\"}";
		 
		// The clear payload above reopens the scene with params 41 from both of its URLs, giving
		// count 42, the step that ends the prologue.
		json = System.Uri.EscapeDataString(json);
		json = CustomScheme.CreateCustomScheme("tweenc.open", "{\"params\":\"" + json + "\"}");
		jsonDic.Add("clear1", json);
		
		// 挿入

		json = "{"
			+ "\"sf_error_url\":\""
			+ CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"-1\"}")
			+ "\",\"variable\":{"
			+ "\"maxFrameSkip\":\"3\","
			+ "\"txt_next\":\"" + KeyValueDic["txt_next"] + "\","
			+ "\"callback\":\""
			+ CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"-1\"}")
			+ "\"},"
			+ "\"rootPath\":\"" + NetworkManager.GetBaseServer() + "swf/insertion/en/opening/\"}";
		 
		// The opening payload returns with params -1, which gives count 0, so the scene resumes at
		// the prologue start animation.
		json = System.Uri.EscapeDataString(json);
		json = CustomScheme.CreateCustomScheme("tweenc.open", "{\"params\":\"" + json + "\"}");
		jsonDic.Add("opening", json);
	}

	/// <summary>
	/// Language suffix chosen in Initialize (en, ja, de or fr) and appended by PlayBattle after
	/// battleJsonSignature; for example, rand 1 in German loads Battle01Lde.
	/// </summary>
	private string battleSignatureBack = string.Empty;

	// フレームごとの処理
	private void Update()
	{
		if (isAvailable == false)
		{
			return;
		}
		
		// ネットワークエラー
		if (networkError == true)
		{
			// While a network error is flagged, the spinner is hidden again on every frame, so a
			// later Show from LoadGraphic or UpdateNickname does not stay visible.
			spinnerDialog.Hide();
		}
		
		// オープニング
		if (movieFlag == true)
		{
			// In opening mode taps are ignored; once waitForEndingVideo sets movieEndFlag, the
			// opening SWF is launched from here on each frame where both flags are set.
			if (movieEndFlag == true)
			{
				PlayFlash("opening");
			}
		}
		else
		{
			// A tap goes to Click only when the text writer has finished the current line and the
			// start panel is done; Click itself then checks canTapFlag and any open dialogs.
			if (Input.GetMouseButtonDown(0))
			{
				// 表示完了チェック
				if (DialogTextWriter.ViewAllFlag == true)
				{
					// プロローグボタンを押した後で次に進むのを修正。
					if (prologueStartEndFlag == true)
					{
						StartCoroutine(Click());
					}
				}
			}
		}
	}

	// レイヤーの切り替え
	private void SwitchLeia(int index)
	{
		// Loads the Leia01 or Leia02 texture and applies the matching position and size. An index
		// other than 1 or 2 still loads Leia0 plus that index but keeps the previous layout, and
		// the image is shown in every case; the sprite pivot is the bottom-left corner.
		Texture2D tex = Resources.Load(RESOURCE_PATH + "Leia0" + index) as Texture2D;
		Leia.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.zero);
		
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

	// 戦闘画面のロード
	private void PlayBattle(int index)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();

		// The battle JSON is two resource texts joined together: Battle0 plus the index plus
		// Front, then a variant chosen by card and language. For index 2, rand 2 and Japanese, it
		// reads Battle02Front and then Battle02Yja.
		string dataText = ReadTextData("Json/Tutorial/Battle0" + index + "Front");
		DebugEx.Log("Battle0" + index + battleJsonSignature + SystemData.GetLanguage());
		dataText += ReadTextData("Json/Tutorial/Battle0" + index + battleJsonSignature + battleSignatureBack);
		
		param.Add("json", dataText);
		// The joined text is handed to the Battle scene under the json key.
		BaseSystem.LoadScene("Battle", param);
	}

	//***コルー：クリック時の処理
	private IEnumerator Click()
	{
		// While a step is running or waiting for a button, the coroutine ends here without
		// changing count.
		if (canTapFlag == false)
		{
			yield break;
		}
		
		/* ボタンプレスしている間にダイアログが挟まらないかチェック（挟まってた場合引数に取った処理を再試行） */
		if (BaseSystem.GetTopDialog() == null || BaseSystem.GetTopDialog() == spinnerDialog)
		{
			// A step runs only when no dialog is on top or the top dialog is the spinner;
			// otherwise nothing changes, and a later tap tries again. Tapping stays locked while
			// the step runs.
			canTapFlag = false;
			Button button_temp = null;
			Texture2D textureTemp = null;

			// count selects the step; it is incremented after the switch, so each handled tap
			// normally runs one step. Steps that set lockFlag keep taps off until a button
			// listener, a SWF return or a request callback re-enables them.
			switch (count)
			{
			// プロローグスタート時の処理
			case 0:
				// レイヤー
				ProgressEpisode(0,false);

				PrologueStartObj.transform.FindChild("Text").GetComponent<Text>().text = (string)StoryDic["2-2"] + "\n\n" + (string)StoryDic["2-3"];

				PrologueStartObj.GetComponent<Animator>().Play("Start");

				BattleUtil.PlaySound("bg_imperial_attack");
				Leia.enabled = true;

				// 背景
				textureTemp = Resources.Load(RESOURCE_PATH + "TutorialBg01") as Texture2D;
				BackGround.sprite = Sprite.Create(textureTemp, new Rect(0f, 0f, textureTemp.width, textureTemp.height), Vector2.zero);

				StartCoroutine(EndProcess(PrologueStartObj.GetComponent<Animator>()));

				// Setting count to 1 here, plus the increment below, makes the next step 2, so
				// case 1 is skipped after a start from 0.
				count = 1;
				break;

			case 1:
				// Only updates the chapter marker; count then becomes 2.
				ProgressEpisode(0,false);

				break;
		
			/*トルーパーが来るまでのナレーション挿入*/
			case 2:
				ProgressEpisode(0,false);

				BattleUtil.PlaySound("se_sys_menu_entr");
				Leia.enabled = false;
			
				Troopers.SetActive(true);
				
				//********会話内容********//
				
				DialogTextWriter.SetText((string)StoryDic["2-5"]);
				
				// 背景
				textureTemp = Resources.Load(RESOURCE_PATH + "TutorialBg03") as Texture2D;
				BackGround.sprite = Sprite.Create(textureTemp, new Rect(0f, 0f, textureTemp.width, textureTemp.height), Vector2.zero);

				break;
			
			case 3:
				ProgressEpisode(0,false);

				BattleUtil.PlaySound("se_sys_menu_entr");
				SwitchLeia(2);
				
				DialogTextWriter.SetText((string)StoryDic["2-6"]);

				break;
			
			// エンカウント
			case 4:
				ProgressEpisode(0,false);

				BattleUtil.PlaySound("se_sys_menu_entr");
				Leia.enabled = false;
				DialogTextWriter.SetText((string)StoryDic["2-7"]);

				DialogText.color = TEXT_COLOR_02;
				break;
			
			case 5:
				ProgressEpisode(0,false);

				BattleUtil.PlaySound("se_sys_menu_entr");
				
				// This step waits for the draw button. lockFlag keeps taps off after the
				// increment, and the button's listener clears both flags and calls Click to run
				// step 6.
				canTapFlag = false;
				lockFlag = true;
				
				DialogButtonObj.SetActive(true);
				DialogButtonObj.transform.FindChild("Text").GetComponent<Text>().text = (string)KeyValueDic["txt_draw"];
				
				//position調整
				DialogButtonObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 0.0f);
			  
				// Clears the dialogue text so that only the draw button is shown.
				DialogText.text = string.Empty;
				
				/* ボタンを押したときの挙動を関数で引数に渡す */
				 DialogButtonObj.GetComponent<Button>().onClick.AddListener(delegate () { 
					BattleUtil.PlaySound("se_sys_menu_entr");
					canTapFlag = true;
					lockFlag = false;
					StartCoroutine(Click());
				});

				break;
			
			// ガチャ代わり
			case 6:
				ProgressEpisode(0,false);

				/* ガチャSWFのダウンロード開始 */
				yield return StartCoroutine(AjaxSend("gacha/tutorial/gacha", "", false));
				
				// The request above was blocking (async false), so the spinner showed and taps
				// stayed off until it finished. PlayFlash then launches the gacha SWF, whose
				// callback resumes the scene at step 7.
				PlayFlash("gacha1");

				break;

			// ガチャ結果
			case 7:
				ProgressEpisode(0,false);

				// Step 7 locks taps and shows the card detail; the gacha_result request runs
				// without blocking, so the step continues at once.
				lockFlag = true;
				spinnerDialog.Show();
				
				BattleUtil.PlaySound("bg_imperial_attack");
				AssignCardData(false);
				StartCoroutine(AjaxSend("tutorial/guide/gacha_result", "", true));
				
				// AssignCardData adds listeners to these two buttons and disables them, so they
				// are enabled here after that call; either one then clears the lock and runs step
				// 8.
				CardDetailObj.transform.FindChild("Content/NextButtonTop").GetComponent<Button>().enabled = true;
				CardDetailObj.transform.FindChild("Content/Panel/NextButton").GetComponent<Button>().enabled = true;

				break;
			
			case 8:
				// レイヤー
				ProgressEpisode(0,false);

				BattleUtil.PlaySound("se_sys_menu_entr");

				// ボトム画面表示
				BottomObj.SetActive(true);
				// ネクストボタン非表示
				DialogButtonObj.SetActive(false);
				
				/* 各画面用の不透明処理レイヤーをセット */
				LayerObj.SetActive(true);
				
				// From here the explanation lines are aligned to the upper left.
				DialogText.alignment = TextAnchor.UpperLeft;

				DialogText.color = TEXT_COLOR_02;

				DialogTextWriter.SetText((string)StoryDic["100-1"]);

				break;
			
			case 9:
				ProgressEpisode(0,false);

				BattleUtil.PlaySound("se_sys_menu_entr");
				
				DialogTextWriter.SetText((string)StoryDic["100-2"]);
				
				break;

			// クエスト選択
			case 10:
				// レイヤー
				ProgressEpisode(1,true);

				// Marks the second chapter label with the twinkle; the battle button then waits
				// for input, and its listener runs step 11.
				lockFlag = true;

				BattleUtil.PlaySound("se_sys_menu_entr");
				Leia.enabled = true;
				DialogText.color = TEXT_COLOR_01;
				
				DialogTextWriter.SetText((string)StoryDic["10-2"]);
				
				DialogButtonObj.SetActive(true);
				DialogButtonObj.transform.FindChild("Text").GetComponent<Text>().text = (string)KeyValueDic["txt_battle"];
				
				//position調整
				DialogButtonObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, -18.0f);
				DialogButtonObj.GetComponent<RectTransform>().sizeDelta = new Vector2(130.0f, 30.0f);

				/* ボタンを押したときの挙動を関数で引数に渡す */
				DialogButtonObj.GetComponent<Button>().onClick.RemoveAllListeners();
				DialogButtonObj.GetComponent<Button>().onClick.AddListener(delegate () { 
					canTapFlag = true;
					lockFlag = false;
					BattleUtil.PlaySound("se_sys_menu_entr");
					StartCoroutine(Click());
				});

				break;

			// 戦闘準備
			case 11:
				ProgressEpisode(1,false);

				lockFlag = true;

				// PlayBattle switches to the Battle scene, and lockFlag keeps this scene from
				// advancing on taps in the meantime.
				PlayBattle(1);

				break;

			// 勝利表示
			case 12:
				ProgressEpisode(1,false);

				lockFlag = true;

				WinBattleObj.transform.FindChild("Content/Panel/BattleResults/BestAttacker").GetComponent<Text>().text = (string)KeyValueDic["text_best_atk"];
				WinBattleObj.transform.FindChild("Content/Panel/BattleResults/BestDefender").GetComponent<Text>().text = (string)KeyValueDic["text_best_def"];
				WinBattleObj.transform.FindChild("Content/Panel/BattleResults/Text").GetComponent<Text>().text = (string)KeyValueDic["text_result"];
				WinBattleObj.transform.FindChild("Content/Panel/YourFormation/Text").GetComponent<Text>().text = (string)KeyValueDic["text_formation"];
				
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
				
				// カード画像
				
				StartCoroutine(LoadGraphic("Tutorial/" + cardImage + "_ms.png", false, "WinBattle/Content/Panel/YourFormation/Formation/Grid/LeaderCard"));


				// *リザルト時の音楽と効果音を追加* // 
				// リザルト時音楽追加
				StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win", BattleDefine.WIN_SOUND_WAIT1));			//的破壊
				StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win_kiran", BattleDefine.WIN_SOUND_WAIT2));		//クラッカー
				// The track instance is kept in instanceBGM; step 13 replaces it with the next
				// track, and step 15 stops whichever instance is stored at that point.
				instanceBGM = BattleUtil.PlaySound("bg_new_hope_2");


				PrologueStartObj.SetActive(false);
				TopObj.SetActive(false);
				LayerObj.SetActive(false);
				BottomObj.SetActive(false);
				CardDetailObj.SetActive(false);
				WinBattleObj.SetActive(true);

				// Listeners added at run time by an earlier use of the victory panel are removed
				// first; the new listener clears the lock and calls Click to run the next step.
				button_temp = WinBattleObj.transform.FindChild("Content/Panel/NextAreaButton").GetComponent<Button>();
				button_temp.onClick.RemoveAllListeners();
				button_temp.onClick.AddListener(delegate () { 
					BattleUtil.PlaySound("se_sys_menu_entr");
					canTapFlag = true;
					lockFlag = false;
					StartCoroutine(Click());
				});
				button_temp.transform.FindChild("Text").GetComponent<Text>().text = KeyValueDic["txt_next"].ToString();
				
				break;

			// 小惑星アクラガ
			case 13:
				// レイヤー
				ProgressEpisode(2,true);

				// リザルト時音楽追加終了
				instanceBGM = BattleUtil.PlaySound("bg_imperial_attack");

				BattleUtil.PlaySound("se_sys_menu_entr");

				// Restores the top and bottom layout that the victory step hid.
				BottomObj.SetActive(true);
				TopObj.SetActive(true);
				WinBattleObj.SetActive(false);

				// レイア
				SwitchLeia(1);
				
				// 解説
				DialogTextWriter.SetText((string)StoryDic["12-4"]);

				// トルーパー非表示
				Troopers.SetActive(false);
				
				// ネクストボタン
				DialogButtonObj.SetActive(false);

				break;
			
			case 14:
				ProgressEpisode(2,false);

				BattleUtil.PlaySound("se_sys_menu_entr");
				DialogTextWriter.SetText((string)StoryDic["12-5"]);
				
				break;
			
			/* クエスト終了のテキストが終わるとエンカウント（OPEN）が立ち上がる */
			case 15:

				// Step 15 waits for the blocking quest_clear request, then stops the current track
				// and launches the encounter SWF, whose return resumes at step 16.
				ProgressEpisode(2, false);
				BattleUtil.PlaySound("se_sys_menu_entr");

				yield return StartCoroutine(AjaxSend("tutorial/guide/quest_clear", "", false));

				DNSound.Stop(instanceBGM, -1);

				PlayFlash("encount1");
				
				break;

			case 16:
				// レイヤー
				BattleUtil.PlaySound("bg_grievous_and_the_droids");
				ProgressEpisode(2, false);
				
				PrologueStartObj.SetActive(false);
				Leia.enabled = true;
				DialogTextWriter.SetText((string)StoryDic["12-6"]);

				break;
			case 17:
				ProgressEpisode(2, false);

				BattleUtil.PlaySound("se_sys_menu_entr");

				DialogText.color = TEXT_COLOR_02;
				DialogTextWriter.SetText((string)StoryDic["100-3"]);
				
				break;
			
			case 18:
				// レイヤー
				ProgressEpisode(2,false);

				BattleUtil.PlaySound("se_sys_menu_entr");
				
				DialogTextWriter.SetText((string)StoryDic["100-4"]);

				break;

			case 19:
				// レイヤー
				ProgressEpisode(2,false);

				if(SystemData.GetLanguage() == "de" || SystemData.GetLanguage() == "fr")
				{
						DialogText.rectTransform.anchoredPosition = new Vector2(0.0f, 0.0f);
				}			

				BattleUtil.PlaySound("se_sys_menu_entr");
				
				DialogTextWriter.SetText((string)StoryDic["100-5"]);

				break;
			
			// ガチャ
			case 20:
				// レイヤー
				ProgressEpisode(2,false);

				// Waits for the draw button; its listener runs step 21, which plays the ten-card
				// gacha SWF.
				lockFlag = true;

				BattleUtil.PlaySound("se_sys_menu_entr");

				DialogButtonObj.SetActive(true);
				
				// position調整
				DialogButtonObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, -28.0f);
				DialogButtonObj.transform.FindChild("Text").GetComponent<Text>().text = (string)KeyValueDic["txt_draw"];

				// callsign入力の背景枠サイズ補正
				DialogButtonObj.GetComponent<RectTransform>().sizeDelta = new Vector2(130.0f, 30.0f);

				/* ボタンを押したときの挙動を関数で引数に渡す */
				DialogButtonObj.GetComponent<Button>().onClick.RemoveAllListeners();
				DialogButtonObj.GetComponent<Button>().onClick.AddListener(delegate () { 
					BattleUtil.PlaySound("se_sys_menu_entr");
					canTapFlag = true;
					lockFlag = false;
					StartCoroutine(Click());
				});

				break;
			
			// ガチャ10連動画処理
			case 21:
				// レイヤー
				BattleUtil.PlaySound("se_sys_menu_entr");
				ProgressEpisode(2,false);

				// Launches the ten-card gacha; its error URL reopens the scene at step 22.
				PlayFlash("gacha2");
			
				break;

			// 戦闘準備開始
			case 22:
				// レイヤー
				ProgressEpisode(2,false);

				// 音楽切り替え
				BattleUtil.PlaySound("bg_grievous_and_the_droids");

				// バトル画面用カード画像
				StartCoroutine(LoadGraphic("Tutorial/" + cardImage + "_ms.png", true, "PrepareBattle/Content/Panel/FormationAlly/Grid/LeaderCard"));

				// Step 22 switches to the battle preparation panel and loads the card's small
				// image into its leader slot, passing true so the layer is turned back on; its
				// labels are filled from the string tables.
				PrologueStartObj.SetActive(false);
				TopObj.SetActive(false);

				PrepareBattlePanelObj.SetActive(true); 
				PrepareBattlePanelObj.transform.FindChild("Content/Panel/SubTitle/Text").GetComponent<Text>().text = KeyValueDic["text_formation"].ToString();
				PrepareBattlePanelObj.transform.FindChild("Content/Panel/StartBattleButton/Text").GetComponent<Text>().text = KeyValueDic["txt_battle"].ToString();
				PrepareBattlePanelObj.transform.FindChild("Content/Panel/TopImage/Text").GetComponent<Text>().text = StoryDic["14-1"].ToString();
				
				BottomObj.SetActive(true);
				DialogButtonObj.SetActive(false);

				DialogText.color = TEXT_COLOR_02;
				DialogTextWriter.SetText((string)StoryDic["100-6"]);
				
				break;

			// 戦闘準備説明
			case 23:
				ProgressEpisode(2,false);

				BattleUtil.PlaySound("se_sys_menu_entr");
				DialogTextWriter.SetText((string)StoryDic["100-7"]);


				break;
			
			case 24:
				ProgressEpisode(2,false);

				BattleUtil.PlaySound("se_sys_menu_entr");
				DialogTextWriter.SetText((string)StoryDic["100-8"]);

				break;
			
			case 25:
				ProgressEpisode(2,false);

				BattleUtil.PlaySound("se_sys_menu_entr");
				DialogTextWriter.SetText((string)StoryDic["100-9"]);

				break;
			
			case 26:
				ProgressEpisode(2,false);

				BattleUtil.PlaySound("se_sys_menu_entr");
				DialogText.color = TEXT_COLOR_01;
				
				// レイヤー
				SwitchLeia(2);
			
				DialogTextWriter.SetText((string)StoryDic["14-2"]);
				
				break;
			
			// 戦闘開始
			case 27:
				// レイヤー
				ProgressEpisode(2,false);

				// From here the start-battle button advances, not a tap: its listener plays the
				// start sound and loads the second battle, while lockFlag keeps taps off.
				lockFlag = true;
				BattleUtil.PlaySound("se_sys_menu_entr");
				
				BottomObj.SetActive(false);
				LayerObj.SetActive(false);
				
				// VS画面の困惑対策としてテキストが閉じたら戦闘へ進ませる
				button_temp = PrepareBattlePanelObj.transform.FindChild("Content/Panel/StartBattleButton").GetComponent<Button>();
				button_temp.onClick.RemoveAllListeners();
				button_temp.onClick.AddListener(delegate () { 
					BattleUtil.PlaySound("se_sys_tap_start_btl");
					PlayBattle(2);
				});
				
				break;

			// 勝利表示
			case 28:
				// レイヤー
				ProgressEpisode(3,true);

				// Victory screen for the second battle. It works like step 12, except that the
				// ally formation node is shown instead of the plain one and receives the card
				// image.
				lockFlag = true;

				WinBattleObj.transform.FindChild("Content/Panel/BattleResults/BestAttacker").GetComponent<Text>().text = (string)KeyValueDic["text_best_atk"];
				WinBattleObj.transform.FindChild("Content/Panel/BattleResults/BestDefender").GetComponent<Text>().text = (string)KeyValueDic["text_best_def"];
				WinBattleObj.transform.FindChild("Content/Panel/BattleResults/Text").GetComponent<Text>().text = (string)KeyValueDic["text_result"];
				WinBattleObj.transform.FindChild("Content/Panel/YourFormation/Text").GetComponent<Text>().text = (string)KeyValueDic["text_formation"];
				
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

				// 勝敗時の表示（フォーメーション表示）
				WinBattleObj.transform.FindChild("Content/Panel/YourFormation/Formation").gameObject.SetActive(false);
				WinBattleObj.transform.FindChild("Content/Panel/YourFormation/FormationAlly").gameObject.SetActive(true);

				// カード画像
				StartCoroutine(LoadGraphic("Tutorial/" + cardImage + "_ms.png", false, "WinBattle/Content/Panel/YourFormation/FormationAlly/Grid/LeaderCard"));

				// リザルト時音楽追加
				StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win", BattleDefine.WIN_SOUND_WAIT1));			//的破壊
				StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win_kiran", BattleDefine.WIN_SOUND_WAIT2));		//クラッカー
				instanceBGM = BattleUtil.PlaySound("bg_new_hope_2");

				PrologueStartObj.SetActive(false);
				TopObj.SetActive(false);
				LayerObj.SetActive(false);
				BottomObj.SetActive(false);
				CardDetailObj.SetActive(false);
				WinBattleObj.SetActive(true);

				button_temp = WinBattleObj.transform.FindChild("Content/Panel/NextAreaButton").GetComponent<Button>();
				button_temp.onClick.RemoveAllListeners();
				button_temp.onClick.AddListener(delegate () { 
					BattleUtil.PlaySound("se_sys_menu_entr");
					canTapFlag = true;
					lockFlag = false;
					StartCoroutine(Click());
				});
				button_temp.transform.FindChild("Text").GetComponent<Text>().text = KeyValueDic["txt_next"].ToString();
				
				break;
			
			case 29:
				yield return StartCoroutine(BattleDo());

				/* リザルトSwfのダウンロードと遷移を行う */
				yield return StartCoroutine(AjaxSend("tutorial/battle_win", "", false));

				BottomObj.SetActive(true);
				TopObj.SetActive(true);
				WinBattleObj.SetActive(false);

				// リザルト音楽終了
				instanceBGM = BattleUtil.PlaySound("bg_throne_room");

				PrologueStartObj.SetActive(false);
				Leia.enabled = true;
				DialogText.color = TEXT_COLOR_01;
				
				DialogTextWriter.SetText((string)StoryDic["18-1"]);
				
				break;

			// コールサイン入力
			case 30:
				// レイヤー
				ProgressEpisode(3,false);

				// Call-sign step: hides the dialogue, shows the input panel with a random
				// placeholder name, and locks taps; the rename confirm flow leads to step 31
				// instead of a tap.
				lockFlag = true;
				BattleUtil.PlaySound("se_sys_menu_entr");

				Leia.enabled = false;
				DialogObj.SetActive(false);
				InputDialogObj.SetActive(true);

				// ランダムネーム生成
				var random_call_sign = Localization.GetValue("DEFAULT_NAME_" + UnityEngine.Random.Range(0, 202))
					+ " " + Localization.GetValue("DEFAULT_NAME_" + UnityEngine.Random.Range(0, 202));
				// The placeholder joins two localized DEFAULT_NAME_ entries. The int form of
				// Random.Range(0, 202) excludes 202, so the keys range from DEFAULT_NAME_0 to
				// DEFAULT_NAME_201.
				InputDialogObj.transform.FindChild("InputField/Placeholder").GetComponent<Text>().text = random_call_sign;

				button_temp = InputDialogObj.transform.FindChild("RegisterButton").GetComponent<Button>();
				button_temp.onClick.RemoveAllListeners();
				button_temp.onClick.AddListener(delegate () { 
					BattleUtil.PlaySound("se_sys_menu_entr");
					// Same rule as the rename action: an enabled placeholder means the field is
					// empty, so the suggested name is used.
					if (InputDialogObj.transform.FindChild("InputField/Placeholder").GetComponent<Text>().enabled) {
						callSign = InputDialogObj.transform.FindChild("InputField/Placeholder").GetComponent<Text>().text;
					} else {
						callSign = InputDialogObj.transform.FindChild("InputField/Text").GetComponent<Text>().text;
					}
					// 言語判定格納用
					if (SystemData.GetLanguage() == "ja")
						confirmDialog.Detail 
							= callSign.Replace(" ", "<color=black>_</color>") + KeyValueDic["TUTORIAL_TXT_CONFIRM_REGISTER1"].ToString()
							+ "<color=lime>" + KeyValueDic["TUTORIAL_TXT_INFO_CHANGECALLSIGN_ONCE"].ToString() + "</color>";
					else
						confirmDialog.Detail = KeyValueDic["TUTORIAL_TXT_CONFIRM_REGISTER1"].ToString()
							+ callSign.Replace(" ", "<color=black>_</color>") + KeyValueDic["TUTORIAL_TXT_CONFIRM_REGISTER2"].ToString()
							+ "<color=lime> " + KeyValueDic["TUTORIAL_TXT_INFO_CHANGECALLSIGN_ONCE"].ToString() + "</color>";
					
					// In the message, spaces show as black underscores. Japanese puts the name
					// before the confirm text, while other languages place it between two confirm
					// texts. OK is enabled again here because WaitNickname disables it when it
					// shows an error.
					confirmSetting.Enabled = true;
					confirmDialog.NegativeButtonSettings = confirmSetting;
					confirmDialog.Show();
				});

				break;
			
			// 編成説明・サウンド変更
			case 31:
				// レイヤー
				ProgressEpisode(3,false);

				// 音楽切替
				instanceBGM = BattleUtil.PlaySound("bg_throne_room");

				lockFlag = false;
				spinnerDialog.Hide();
				TopObj.SetActive(true);
				PrepareBattlePanelObj.SetActive(false);
				SwitchLeia(1);
				BottomObj.SetActive(true);
				DialogObj.SetActive(true);
				InputDialogObj.SetActive(false);
				DialogText.color = TEXT_COLOR_01;
				
				DialogTextWriter.SetText(SystemData.GetPrologueCallSign() + (string)StoryDic["21-2"]);
				
				break;
		
			case 32:
				ProgressEpisode(3,false);

				SwitchLeia(1);

				BattleUtil.PlaySound("se_sys_menu_entr");
				DialogTextWriter.SetText((string)StoryDic["21-3"]);
				
				break;

			// キャラ編成
			case 33:
				// レイヤー
				ProgressEpisode(4,true);

				BattleUtil.PlaySound("se_sys_menu_entr");
				DialogTextWriter.SetText((string)StoryDic["21-4"]);
				
				break;
			
			case 34:
				ProgressEpisode(4,false);

				BattleUtil.PlaySound("se_sys_menu_entr");
				DialogTextWriter.SetText((string)StoryDic["21-5"]);
				
				break;
			
			case 35:
				ProgressEpisode(4,false);

				BattleUtil.PlaySound("se_sys_menu_entr");
				DialogTextWriter.SetText((string)StoryDic["21-6"]);
				
				break;
			
			case 36:
				ProgressEpisode(4,false);

				// IsPrologue is cleared at this step, before the end; the autoinvite request runs
				// without blocking and has is_tutorial=1 appended to its URL.
				IsPrologue = false;

				StartCoroutine(AjaxSend("ally/invite/autoinvite",
					"&is_tutorial=1", true));

				BattleUtil.PlaySound("se_sys_menu_entr");
				Leia.enabled = false;
				DialogText.color = TEXT_COLOR_02;
				// This line is set directly on DialogText rather than through the text writer.
				DialogText.text = (string)StoryDic["21-7"];
				
				break;
			
			case 37:
				BattleUtil.PlaySound("se_sys_menu_entr");
				ProgressEpisode(4,false);

				DialogTextWriter.SetText((string)StoryDic["21-8"]);
				
				break;

			/* サウンドを常設音楽に変更 */
			case 38:
				// レイヤー
				ProgressEpisode(4,false);

				instanceBGM = BattleUtil.PlaySound("bg_throne_room");

				BattleUtil.PlaySound("se_sys_menu_entr");
				Leia.enabled = true;
				DialogText.color = TEXT_COLOR_01;
				
				DialogTextWriter.SetText((string)StoryDic["21-9"]);
				
				break;
			
			case 39:
				ProgressEpisode(4,false);

				BattleUtil.PlaySound("se_sys_menu_entr");
				DialogTextWriter.SetText((string)StoryDic["21-10"]);
				
				break;

			// レイヤー
			case 40:
				ProgressEpisode(4,false);

				// Waits for the Next button, whose listener runs step 41.
				lockFlag = true;

				BattleUtil.PlaySound("se_sys_menu_entr");
				DialogButtonObj.SetActive(true);
				DialogButtonObj.transform.FindChild("Text").GetComponent<Text>().text = (string)KeyValueDic["txt_next"];
				
				DialogButtonObj.GetComponent<Button>().onClick.RemoveAllListeners();
				DialogButtonObj.GetComponent<Button>().onClick.AddListener(delegate () { 
					BattleUtil.PlaySound("se_sys_menu_entr");
					canTapFlag = true;
					lockFlag = false;
					StartCoroutine(Click());
				});

				break;
			
			// 再び戦うには
			case 41:
				ProgressEpisode(4,false);

				BattleUtil.PlaySound("se_sys_menu_entr");

				// Reports completion through AdPluginManager with the values from SystemData
				// before playing the clear SWF, whose return resumes at step 42.
				AdPluginManager.Complete(SystemData.stopAd(), SystemData.GetUserId());

				PlayFlash("clear1");

				break;
			
			// プロローグ終了処理
			case 42:
				ProgressEpisode(4,false);

				// Final step: shows the start panel, clears IsPrologue and opens the
				// tutorial::finish_gacha_list content URL through BaseSystem.
				PrologueStartObj.SetActive(true);
				IsPrologue = false;

				/* チュートリアルベースの処理開始 */
				BaseSystem.LoadUrl(NetworkManager.GetUri(NetworkManager.GetContentUrl("tutorial::finish_gacha_list"), null));

				break;
			}
			
			// count is incremented after every step that ran, and taps come back only when the
			// step did not set lockFlag.
			count++;
			if (!lockFlag)
			{
				canTapFlag = true;
			}
			
			DebugEx.Log("Count " + count);
		}
	}

	// カード情報発送・TOP非表示及びレイヤー設定
	private void AssignCardData(bool layerflag)
	{
		// Hides the start, top and bottom panels and shows the layer and card detail. layerflag
		// goes to LoadGraphic, which sets LayerObj from it once the image loads, so the false
		// passed from step 7 hides the layer again.
		PrologueStartObj.SetActive(false);

		LayerObj.SetActive(true);
		TopObj.SetActive(false);
		BottomObj.SetActive(false);

		CardDetailObj.SetActive(true);

		Transform tf = CardDetailObj.transform;
		string str = "Content/";
		
		StartCoroutine(LoadGraphic("Tutorial/" + cardImage + "_l.png", layerflag, "Content/CardDetail/Content/Panel/Card"));
		tf.FindChild(str + "NextButtonTop/Text").GetComponent<Text>().text = (string)KeyValueDic["txt_next"];

		// Both Next buttons clear the lock and call Click; they are disabled below and stay off
		// until step 7 enables them after this method returns.
		tf.FindChild(str + "NextButtonTop").GetComponent<Button>().onClick.AddListener(delegate () { 
			canTapFlag = true;
			lockFlag = false;
			StartCoroutine(Click());
		});

		tf.FindChild(str + "Panel/NextButton").GetComponent<Button>().onClick.AddListener(delegate () { 
			canTapFlag = true;
			lockFlag = false;
			StartCoroutine(Click());
		});

		tf.FindChild(str + "NextButtonTop").GetComponent<Button>().enabled = false;
		tf.FindChild(str + "Panel/NextButton").GetComponent<Button>().enabled = false;
		tf.FindChild(str + "Panel/Title/Text").GetComponent<Text>().text = cardName;

		// Each stat label is built from label text, a colon and the value, all taken from
		// keyValue; the level line has no colon, and the pattern line adds pattern_sub on a new
		// line.
		tf.FindChild(str + "Panel/ParamLeft/Rarity/Text").GetComponent<Text>().text = (string)KeyValueDic["text_rarity"] + ":" + (string)KeyValueDic["rarity"];
		tf.FindChild(str + "Panel/ParamLeft/Cost/Text").GetComponent<Text>().text = (string)KeyValueDic["text_cost"] + ":" + (string)KeyValueDic["cost"];
		tf.FindChild(str + "Panel/ParamLeft/Atk/Text").GetComponent<Text>().text = (string)KeyValueDic["text_atk"] + ":" + (string)KeyValueDic["atk"];
		tf.FindChild(str + "Panel/ParamLeft/Hp/Text").GetComponent<Text>().text = (string)KeyValueDic["text_hp"] + ":" + (string)KeyValueDic["hp"];
		tf.FindChild(str + "Panel/ParamLeft/Accuracy/Text").GetComponent<Text>().text = (string)KeyValueDic["text_acc"] + ":" + (string)KeyValueDic["acc"];
		tf.FindChild(str + "Panel/ParamRight/Lvl/Text").GetComponent<Text>().text = (string)KeyValueDic["text_lvl"] + (string)KeyValueDic["lvl"];
		tf.FindChild(str + "Panel/ParamRight/Range/Text").GetComponent<Text>().text = (string)KeyValueDic["text_range"] + ":" + (string)KeyValueDic["range"];
		tf.FindChild(str + "Panel/ParamRight/Def/Text").GetComponent<Text>().text = (string)KeyValueDic["text_def"] + ":" + (string)KeyValueDic["def"];
		tf.FindChild(str + "Panel/ParamRight/Action/Text").GetComponent<Text>().text = (string)KeyValueDic["text_num"] + ":" + (string)KeyValueDic["num"];
		tf.FindChild(str + "Panel/ParamRight/Eva/Text").GetComponent<Text>().text = (string)KeyValueDic["text_eva"] + ":" + (string)KeyValueDic["eva"];
		tf.FindChild(str + "Panel/ParamLeft2/Price/Text").GetComponent<Text>().text = (string)KeyValueDic["text_price"] + ":" + (string)KeyValueDic["price"];
		tf.FindChild(str + "Panel/AtkPtn/Text").GetComponent<Text>().text = (string)KeyValueDic["text_pattern"] + ":" + (string)KeyValueDic["pattern"] + "\n" + (string)KeyValueDic["pattern_sub"];
		tf.FindChild(str + "Panel/CardMessage/Text").GetComponent<Text>().text = cardComment;
		tf.FindChild(str + "Panel/NextButton/Text").GetComponent<Text>().text = (string)KeyValueDic["txt_next"];
	}

	// ニックネーム保管
	private IEnumerator UpdateNickname(string nickname)
	{
		// Shows the spinner and builds the update_name URL with the session and user ids as query
		// values. It posts nickname and is_tutorial=1 and then waits in WaitNickname.
		spinnerDialog.Show();
		DebugEx.Log("UPDATE NICKNAME");
		string url = NetworkManager.GetBaseServer() + NetworkConst.ContentsUrls["player::update_name"]
			+ "?PHPSESSID=" + SWFCCommon.setting.PHP_SESSION_ID + "&opensocial_viewer_id=" + SWFCCommon.setting.PHP_USER_ID;
		// Resets the update_nickname request slot before it is reused for this post.
		NetworkManager.ResetRequest("update_nickname");

		Dictionary<string, string> nickname_dic = new Dictionary<string, string>();
		nickname_dic.Add("nickname", nickname);
		nickname_dic.Add("is_tutorial", "1");

		NetworkManager.RequestPostHttp("update_nickname", url, nickname_dic);

		yield return StartCoroutine(WaitNickname());
	}

	// ニックネーム使用チェック
	private IEnumerator WaitNickname()
	{
		// Checks the request status once per frame until the request finishes, times out or fails.
		while (true)
		{
			if (NetworkManager.CheckWwwAccessMode("update_nickname") == NetworkConst.Status.Finished)
			{
				WWW www = NetworkManager.GetWwwData("update_nickname");
				DebugEx.Log("WAIT NICKNAME " + callSign + " " + www.text);

				IDictionary nickname_dic = (IDictionary)Json.Deserialize(www.text);
				// An error of 0 with ng_lng 0 accepts the name. A non-zero ng_lng shows the
				// rejected value from the name field with the call-sign error text, and any other
				// error shows a retry message. In both failure cases OK is turned off before the
				// dialog is shown, leaving cancel as the only choice.
				int error = Convert.ToInt32(nickname_dic["error"]);

				// OK
				if (error == 0)
				{
					int ng_lng = Convert.ToInt32(nickname_dic["ng_lng"]);
					// 呼称OK
					if (ng_lng == 0)
					{
						// Stores the accepted name, allows taps again, and calls Click directly to
						// run step 31.
						SystemData.SetPrologueCallSign(callSign);
						canTapFlag = true;
						DebugEx.Log("OK CALLSIGN " + callSign);
						StartCoroutine(Click());
					}
					// 呼称NG
					else
					{
						spinnerDialog.Hide();

						string ng_reason = (string)nickname_dic["name"];
						confirmDialog.Detail = "'" + ng_reason + "'\n" + KeyValueDic["TUTORIAL_TXT_ERRORCALLSIGN"].ToString();
						confirmSetting.Enabled = false;
						confirmDialog.NegativeButtonSettings = confirmSetting;

						SetVisibilityConfirmDialog(1);
						DebugEx.Log("NG Word " + ng_reason);
					}
				}
				// NG
				else
				{
					spinnerDialog.Hide();

					confirmDialog.Detail = KeyValueDic["TXT_ERROR_ERRORRETRY"].ToString();
					confirmSetting.Enabled = false;
					confirmDialog.NegativeButtonSettings = confirmSetting;

					SetVisibilityConfirmDialog(1);
				}

				// Frees the request slot for the next attempt after any finished response.
				NetworkManager.ResetRequest("update_nickname");
				break;
			}
			else if (NetworkManager.CheckWwwAccessMode("update_nickname") == NetworkConst.Status.TimeOut)
			{
				spinnerDialog.Hide();

				// On a timeout the dialog shows the localized timeout message, OK is turned off,
				// and the slot is reset so that a later registration can post again.
				confirmDialog.Detail = Localization.GetValue("UNITY_CLIENT_ERROR_NETWORK_TIMEOUT");
				confirmSetting.Enabled = false;
				confirmDialog.NegativeButtonSettings = confirmSetting;

				SetVisibilityConfirmDialog(1);
				NetworkManager.ResetRequest("update_nickname");
				break;
			}
			else if (NetworkManager.CheckWwwAccessMode("update_nickname") == NetworkConst.Status.Error)
			{
				// A failed request sets networkError, which makes Update keep hiding the spinner.
				// It also dismisses the spinner, reports a communication error to BaseSystem and
				// resets every pending request.
				networkError = true;
				spinnerDialog.Hide();
				spinnerDialog.Dismiss();
				DebugEx.Log("TUTORIALNET ERROR1");
				BaseSystem.OnError(BaseSystem.ErrorType.NetworkCommunication);
				NetworkManager.ResetAllRequest();
				break;
			}
			else
			{
				yield return 0;
			}
		}
	}

	/* Jump waiting */
	private bool networkError = false; // ネットワークに障害
	/// <summary>
	/// Set when RedirectProc reaches REDIRECT_LIMIT.
	/// </summary>
	private bool redirectLoop = false; // リダイレクトループ

	private IEnumerator AjaxSend(string url, string param, bool async = true, string post_str = "")
	{
		// A blocking call (async false) shows the spinner unless a network error is already
		// flagged, and keeps taps off until the call ends; a non-blocking call leaves tapping as
		// it is.
		if (async == false)
		{
			if (networkError == false)
			{
				spinnerDialog.Show();
			}

			canTapFlag = false;
		}

		// param is appended to the resolved URL as given, so it must bring its own separator, as
		// "&is_tutorial=1" does.
		string jumpurl = NetworkManager.GetUri(url) + param;

		DebugEx.Log("AjaxSend Start " + jumpurl);
		// An empty post_str sends a GET; otherwise that text is posted, as BattleDo does with
		// boss_id=1000. The request key is Tutorial plus url, so different calls use separate
		// slots.
		if (post_str == string.Empty)
		{
			NetworkManager.RequestHttp("Tutorial" + url, jumpurl);
		}
		else
		{
			NetworkManager.RequestPostHttp("Tutorial" + url, jumpurl, post_str);
		}

		bool break_flag = false;
		while (true)
		{
			switch (NetworkManager.CheckWwwAccessMode("Tutorial" + url))
			{
			case NetworkConst.Status.Finished:
				WWW www = NetworkManager.GetWwwData("Tutorial" + url);
				// On success the response headers go through Redirect, which may follow 307 hops
				// before it returns; only after that are taps and the spinner restored for a
				// blocking call.
				yield return StartCoroutine(Redirect(www.responseHeaders, url, async));
				if (async == false)
				{
					canTapFlag = true;
					spinnerDialog.Hide();
				}
				NetworkManager.ResetAllRequest();
				break_flag = true;
				break;
			// For a blocking call a timeout is fatal and is reported to BaseSystem; for a
			// non-blocking call it only allows taps again.
			case NetworkConst.Status.TimeOut:
				DebugEx.Log("Tutorial " + url + " is TimeOut!!" + NetworkManager.GetTimeOut("Tutorial" + url));
				if (async == false)
				{
					networkError = true;
					spinnerDialog.Hide();
					spinnerDialog.Dismiss();
					DebugEx.Log("TUTORIALNET TIMEOUT");
					BaseSystem.OnError(BaseSystem.ErrorType.NetworkTimeOut);
				}
				else
				{
					canTapFlag = true;
				}
				NetworkManager.ResetAllRequest();
				break_flag = true;
				break;
			// Errors are reported whether or not the call is blocking, and only this request's
			// slot is reset.
			case NetworkConst.Status.Error:
				networkError = true;
				spinnerDialog.Hide();
				spinnerDialog.Dismiss();
				DebugEx.Log("TUTORIALNET ERROR2");
				BaseSystem.OnError(BaseSystem.ErrorType.NetworkCommunication);
				NetworkManager.ResetRequest("Tutorial" + url);
				break_flag = true;
				break;
			}
			
			if (break_flag)
			{
				DebugEx.Log("AJAX BREAK");
				break;
			}
			yield return 0;
		}
	}

	/* 応答をチェックしリダイレクトしているかどうかを判定する */
	private IEnumerator Redirect(Dictionary<string, string> response, string srcurl, bool async)
	{
		// The status line is read from the NULL header key if present, otherwise from STATUS; with
		// neither key nothing is followed. The source request slot is reset afterwards in every
		// case.
		if (response.ContainsKey("NULL"))
		{
			yield return StartCoroutine(RedirectProc(response, "NULL", srcurl, async));
		}
		else if (response.ContainsKey("STATUS"))
		{
			yield return StartCoroutine(RedirectProc(response, "STATUS", srcurl, async));
		}
		NetworkManager.ResetRequest("Tutorial" + srcurl);
	}

	/* 応答をチェックしリダイレクトしているかどうかを判定する */
	private IEnumerator RedirectProc(Dictionary<string, string> response, string key, string srcurl, bool async, int redirect_count = 0)
	{
		bool break_flag = false;
		// The status line is split on spaces, so for "HTTP/1.1 307 Temporary Redirect" element 1
		// is "307". Only 200 and 307 are acted on; other codes are logged and ignored.
		string[] status = response[key].Split(' ');
		// redirect_count starts at 0 and grows by one for each nested 307, so a chain stops after
		// five nested calls.
		if (redirect_count < REDIRECT_LIMIT)
		{
			switch (Convert.ToInt32(status[1]))
			{
			case 200: // 正常
				DebugEx.Log("NORMAL200!!!");
				break;
			case 307: // リダイレクト
				DebugEx.Log("REDIRECT 307 count " + redirect_count + " src url " + srcurl + " dest url " + response["LOCATION"]);
				string location = response["LOCATION"];
				// Each hop gets its own request key; for example, the first hop of
				// gacha/tutorial/gacha uses Tutorialgacha/tutorial/gacharedirect0.
				NetworkManager.RequestHttp("Tutorial" + srcurl + "redirect" + redirect_count, location);

				while (true)
				{
					switch (NetworkManager.CheckWwwAccessMode("Tutorial" + srcurl + "redirect" + redirect_count))
					{
					case NetworkConst.Status.Finished:
						WWW www = NetworkManager.GetWwwData("Tutorial" + srcurl + "redirect" + redirect_count);
						// A further 307 recurses with this hop's headers and the same header key;
						// any other status ends the chain.
						if (www.responseHeaders[key].Split(' ')[1] == "307")
						{
							yield return StartCoroutine(RedirectProc(www.responseHeaders, key, srcurl, async, redirect_count + 1));
						}
						else
						{
							DebugEx.Log("END REDIRECT " + redirect_count + www.responseHeaders[key] + " " + location);

							/* 再ログインが必要な場合 */
							if (location.Contains("session_error"))
							{
								// When the Location of the last hop contains session_error, it is
								// handled as a communication error, just as a failed request is.
								networkError = true;
								spinnerDialog.Hide();

								spinnerDialog.Dismiss();
								BaseSystem.OnError(BaseSystem.ErrorType.NetworkCommunication);
							}
						}

						break_flag = true;
						break;
					case NetworkConst.Status.TimeOut:
						DebugEx.Log("Tutorial " + srcurl + " is TimeOut Redirect Count " + redirect_count);
						// A timeout during a hop follows the same rule as AjaxSend: fatal for a
						// blocking call, and only re-enabling taps for a non-blocking one.
						if (async == false)
						{
							networkError = true;
							spinnerDialog.Hide();
							
							spinnerDialog.Dismiss();
							BaseSystem.OnError(BaseSystem.ErrorType.NetworkTimeOut);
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
						BaseSystem.OnError(BaseSystem.ErrorType.NetworkCommunication);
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
			default:     
				DebugEx.Log("no touch status code");
				break;
			}
		}
		else
		{
			// Past the limit, all pending requests are reset and redirectLoop is set instead of
			// following any more hops.
			NetworkManager.ResetAllRequest();
			redirectLoop = true;
		}
	}

	// プロローグメッセージの位置
	private IEnumerator EndProcess(Animator anim)
	{
		while(true)
		{
			var animInfo = anim.GetCurrentAnimatorStateInfo(0);
			
			if (animInfo.normalizedTime > 1.0f)
			{
				prologueStartEndFlag = true;
				
				PrologueStartObj.SetActive(false);
				
				DialogTextWriter.SetInterval(0.1f);
				DialogTextWriter.SetText((string)StoryDic["2-4"]);
				ProgressEpisode(0, true);
				break;
			}
			else
			{
				yield return 0;
			}
		}
		
	}

	// 章の進行状況
	private void ProgressEpisode(int num, bool flag = true)
	{
		// Every label is reset to white with its shadow off, and then label num gets TEXT_COLOR_03
		// and its shadow. num must be between 0 and 4 for both the labels and twinklePos.
		for (int i = 0; i < ProgressTextArray.Length; i++)
		{
			ProgressTextArray[i].color = TEXT_COLOR_01;
			ProgressTextArray[i].GetComponent<Shadow>().enabled = false;
		}
		ProgressTextArray[num].color = TEXT_COLOR_03;

		ProgressTextArray[num].GetComponent<Shadow>().enabled = true;
		
		// With flag true, the twinkle moves to that label and restarts, because Rebind resets the
		// animator before Play. true is passed at steps 10, 13, 28 and 33 and from EndProcess,
		// where the chapter first changes.
		if (flag)
		{
			TwinkleAnim.GetComponent<RectTransform>().anchoredPosition = twinklePos[num];
			TwinkleAnim.Rebind();
			TwinkleAnim.Play("Twinkle");
		}
	}

	// Swfの再生
	private void PlayFlash(string key)
	{
		// Locks taps, clears any SWF already on the camera and invokes the prebuilt scheme; a key
		// that is not in jsonDic throws KeyNotFoundException.
		canTapFlag = false;
		
		// 再生中のswfを止める
		BaseSystem.SwfCamera.ClearSwf();
		// カスタムスキーム起動
		CustomSchemeEventHandler.Invoke(jsonDic[key]);
	}

	// 戦闘実行
	private IEnumerator BattleDo()
	{
		// A blocking call to battle/battle_do with the tutorial query values; because boss_id=1000
		// is given as the body, it goes through RequestPostHttp.
		yield return StartCoroutine(AjaxSend("battle/battle_do", "&rival_id=-1&item_id=0&help_id=&is_tutorial=1", false, "boss_id=1000"));
	}

	// オープニングのコルーチン
	private IEnumerator waitForEndingVideo()
	{
		string MoviePath = "Movie/Opening.m4v";

		// Unity pauses during PlayFullScreenMovie on handheld platforms, so the flag is set after
		// playback plus one end-of-frame wait; CancelOnInput lets a tap end the movie early.
		Handheld.PlayFullScreenMovie(MoviePath, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
		yield return new WaitForEndOfFrame();
		movieEndFlag = true;
	}

	// 画像読み込み  
	private IEnumerator LoadGraphic(string filename, bool layerflag, string imagepath)
	{
		// Shows the spinner, loads the file from StreamingAssets through WWW, and builds a sprite
		// with a bottom-left pivot for the Image found at imagepath. It then hides the spinner and
		// sets LayerObj to layerflag.
		spinnerDialog.Show();
		
		string filePath = Path.Combine(Application.streamingAssetsPath, filename);
		filePath = Path.Combine(Application.streamingAssetsPath, filename);
		DebugEx.Log("filepath 1" + filePath);
		DebugEx.Log("filepath 2" + Application.streamingAssetsPath + "/" + filename);
		DebugEx.Log("filepath " + filePath);
		
		using (WWW www = new WWW(filePath))
		{
			yield return www;
			
			Sprite sprite = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), Vector2.zero);

			// GameObject.Find takes a hierarchy path and finds only active objects, so the target
			// panel must be active when the load completes.
			GameObject.Find(imagepath).GetComponent<Image>().sprite = sprite;

			spinnerDialog.Hide();
			LayerObj.SetActive(layerflag);
		}
	}

	// ファイルの存在チェック
	private void CheckFileExists(string filepath)
	{
		// Only logs the result; nothing else depends on it.
		if (File.Exists(filepath))
		{
			DebugEx.Log(filepath + "\nFile Exists!!");
		}
		else
		{
			DebugEx.Log(filepath + "\nFile does not Exist...");
		}
	}

	// テキスト取得
	private string ReadTextData(string filepath)
	{
		// Loads a TextAsset from a Resources folder by a path without extension and returns its
		// text.
		TextAsset textAsset = Resources.Load(filepath, typeof(TextAsset)) as TextAsset;
		return textAsset.text;
	}
}
