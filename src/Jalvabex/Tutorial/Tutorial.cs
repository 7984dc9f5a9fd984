/*
 * Runs the prologue tutorial scene as a tap-driven state machine. The integer count picks the next
 * story step, and Click runs it, then advances count. Start first loads localized text, picks one
 * of two tutorial cards from the user id, and builds the custom-scheme strings used to launch
 * animations. It then either plays two opening movies or resumes at the step given in the scene's
 * "json" parameter. Update turns a screen tap into a Click call, but only once the dialog text is
 * fully shown. Steps that wait on a button, a network reply or another scene set lockFlag, so only
 * that event can call Click again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Jalvabex.Apps;
using Jalvabex.Controllers;
using Jalvabex.Localizations;
using Jalvabex.Battle;
using Jalvabex.Core;
using Jalvabex.Utils;
using Jalvabex.Network;
using Jalvabex.Shop;
using System.Collections.Generic;
using USnd;


namespace Jalvabex.Tutorial
{
	/// <summary>
	/// MonoBehaviour that owns every tutorial panel and the step counter. Only Start can launch it:
	/// Update does nothing until Start sets isAvailable.
	/// </summary>
	public class Tutorial : MonoBehaviour
	{
		public GameObject TopObj;
		public GameObject BottomObj;
		public Image BackGround;
		public Image Leia;
		public Image Leia02;
		public GameObject TroopersLeft;
		public GameObject TroopersCenter;
		public GameObject TroopersRight;
		public GameObject DialogObj;
		public GameObject InputDialogObj;
		public Text DialogText;
		public TextWriter DialogTextWriter;
		public GameObject DialogButtonObj;
		public GameObject LayerObj;
		public GameObject CardDetailObj;
		public GameObject PrepareBattlePanelObj;
		public GameObject WinBattleObj;
		public GameObject PrologueStartObj = null;
		public GameObject HeaderObj;
		/// <summary>
		/// Set by steps that must wait for a button, a callback or a network reply. While it is
		/// true, Click leaves canTapFlag false after it runs, so a screen tap cannot advance.
		/// </summary>
		private bool lockFlag = false;
		private AlertDialog confirmDialog;
		private AlertDialog.ButtonSettings confirmSetting;
		private AlertDialog.ButtonSettings cancelSetting;
		private SpinnerDialog spinnerDialog;
		/// <summary>
		/// Each of these four tables is replaced in Initialize with a section of the localized
		/// tutorial JSON: "keyValue", "story", "typeB" and "typeC".
		/// </summary>
		private IDictionary keyValueDic = new Dictionary<string, string>();
		private IDictionary storyDic = new Dictionary<string, string>();
		private IDictionary typeBDic = new Dictionary<string, string>();
		private IDictionary typeCDic = new Dictionary<string, string>();
		/// <summary>
		/// Number of the step that the next Click will run. Click increments it after each step.
		/// </summary>
		private int count = 1;
		private bool isAvailable = false;
		/// <summary>
		/// Gate checked at the top of Click. Click clears it while a step runs and sets it again
		/// afterwards unless lockFlag is set.
		/// </summary>
		private bool canTapFlag = true;
		/// <summary>
		/// movieFlag and movieEndFlag are both set together after the opening movies. Update then
		/// resets count to 0 and starts the first step.
		/// </summary>
		private bool movieFlag = false;
		private bool movieEndFlag = false;
		/// <summary>
		/// Call sign taken from the name input. It is stored through SystemData only after the
		/// server accepts it.
		/// </summary>
		private string callSign = string.Empty;
		/// <summary>
		/// Screen taps are ignored until this is true. EndProcess sets it after the start
		/// animation, and Start sets it when the scene resumes at a later step.
		/// </summary>
		private bool prologueStartEndFlag = false;
		private string cardName = string.Empty;
		private string cardImage = string.Empty;
		private string cardComment = string.Empty;
		/// <summary>
		/// Card-specific letter in the battle JSON resource name: "L" for rand 1 and "Y" for rand
		/// 2.
		/// </summary>
		private string battleJsonSignature = string.Empty;
		/// <summary>
		/// Either 1 or 2 for a non-negative numeric user id. It picks the typeB or typeC card data.
		/// </summary>
		private int rand = 1;
		/// <summary>
		/// Language code appended to battle resource names. Any unsupported language falls back to
		/// "en".
		/// </summary>
		private string battleSignatureBack = string.Empty;
		private const string RESOURCE_PATH = "2DImage/Tutorial/";
		/// <summary>
		/// TEXT_COLOR_01 is white and is used for normal dialog and for inactive phase labels.
		/// TEXT_COLOR_02 is used for the lines switched to it in some steps. TEXT_COLOR_03 marks
		/// the current phase label.
		/// </summary>
		private readonly Color TEXT_COLOR_01 = new Color(1, 1, 1);
		private readonly Color TEXT_COLOR_02 = new Color(0.992f, 0.9647f, 0.5176f);
		private readonly Color TEXT_COLOR_03 = new Color(0.682352f, 0.921568f, 1f);
		public Text[] ProgressTextArray;
		private readonly Vector2 LEIA_POS_01 = new Vector2(0f, 15f);
		private readonly Vector2 LEIA_POS_02 = new Vector2(0f, 110f);
		private readonly Vector2 LEIA_SIZE_01 = new Vector2(192f, 336f);
		private readonly Vector2 LEIA_SIZE_02 = new Vector2(320f, 130f);
		/// <summary>
		/// Step numbers matched by Click's case labels, either directly or with an offset. Some
		/// members share a value (Gacha and GachaResult are both 6, BattleDo and BattleWin are both
		/// 28), so the cast number decides the step, not the member name.
		/// </summary>
		public enum PrologueUnityProgress{
			None = 0,
			Gacha = 6,
			GachaResult = 6,
			QuestClear = 15,
			BattleDo = 28,
			BattleWin = 28,
			UpdateName = 30,
			Invite = 37,
			Finish = 40,
		}
		/// <summary>
		/// A second set of step numbers, used with offsets in Click's case labels. For example,
		/// GachaResult + 11 is step 21 and BattleWin + 14 is step 29. Names here do not line up
		/// with the same names in PrologueUnityProgress.
		/// </summary>
		public enum PrologueWebProgress{
			None = 0,
			Gacha = 8,
			GachaResult = 10,
			QuestClear = 13,
			BattleDo = 16,
			BattleWin = 15,
			UpdateName = 21,
			Invite = 23,
			Finish = 100,
		}
		/// <summary>
		/// Static flag, visible outside this class. It is true from Start until step 36 or step 41
		/// clears it.
		/// </summary>
		public static bool IsPrologue = false;

		public Animator TwinkleAnim;
		/// <summary>
		/// Twinkle position for each of the five phase labels, indexed the same way as
		/// ProgressTextArray.
		/// </summary>
		private readonly Vector2[] twinklePos = {
		                              						  new Vector2(-43.1f, -11), 
		                              						  new Vector2(-21.3f, -11),
		                              						  new Vector2(0.2f, -11),
		                              						  new Vector2(22.6f, -11),
		                              						  new Vector2(44.1f, -11),
		                              };

		/// <summary>
		/// Maximum depth of followed 307 redirects in RedirectProc. When it is reached,
		/// redirectLoop is set and requests are reset.
		/// </summary>
		private readonly int REDIRECT_LIMIT = 5;
		private bool redirectLoop = false;
		/// <summary>
		/// Once set, Update hides the spinner every frame, and synchronous AjaxSend calls stop
		/// showing it.
		/// </summary>
		private bool networkError = false;

		/// <summary>
		/// Maps "gacha1", "gacha2" and "clear1" to ready-to-invoke custom-scheme strings.
		/// InitializeJson fills it and PlayFlash reads it.
		/// </summary>
		private Dictionary<string,string> jsonDic = new Dictionary<string, string>();

		/// <summary>
		/// Coroutine that waits one frame, then loads the data and either plays the opening movies
		/// or resumes at a step. isAvailable is set only at the end, so Update stays idle until the
		/// movies have finished.
		/// </summary>
		private IEnumerator Start(){

			// While this scene is active, the back key asks whether to quit rather than leaving
			// the tutorial.
			Controller.OnBackPressed += () => {
				Controller.ConfirmToQuit();
			};
			Controller.SetContentArea(true);
			IsPrologue = true;
			// Defers setup by one frame before Initialize and InitializeJson run.
			yield return 0;
			Initialize();
			// Must run after Initialize, because it reads cardImage and the localized tables that
			// Initialize fills.
			InitializeJson();

			// A "json" value other than "0" is a step number to resume from. Animation callbacks
			// reopen the scene with one, for example "6" after the first gacha.
			if(Controller.SceneParams.Count != 0 && 
			    (string)Controller.SceneParams["json"] != "0")
			{
				string paramsjson = (string)Controller.SceneParams["json"];
				Debug.Log ("Tutorial params " + paramsjson);

				// The parameter is the step that just finished, so the next step is one higher.
				// For example, "6" gives count 7, the card detail step, and "21" gives 22, the
				// battle preparation step. A non-numeric value throws here.
				count = System.Convert.ToInt32(paramsjson) + 1;//for SuccessTutorial Back to Tutorial
				// The start animation is skipped on resume and taps are allowed at once. Only a
				// parameter of "-1" would leave count at 0.
				if(count != 0){
					prologueStartEndFlag = true;
					PrologueStartObj.SetActive(false);
				}
				StartCoroutine(Click());
			}
			else
			{
				Debug.Log ("PLAY OPENING");

				AudioManager.StopAll();

				// StartCoroutine with a method name passes the single video name as an object,
				// which is why waitForEndOfVideo takes an object. Each movie is awaited before the
				// next one starts.
				const string methodName = "waitForEndOfVideo";
				yield return StartCoroutine(methodName, "OP1");
				yield return StartCoroutine(methodName, "OP2");
				// Update sees both flags on its first active frame, resets count to 0 and runs the
				// opening step.
				movieEndFlag = true;
				movieFlag = true;
			}
			isAvailable = true;
			Controller.SetContentArea(true);

		}


		/// <summary>
		/// Loads the localized tutorial strings, fills the header and the name-entry dialog,
		/// chooses the card variant, and builds the call sign confirmation dialog. The result
		/// depends on SystemData's language and user id.
		/// </summary>
		public void Initialize()
		{
			// The single spinner shared by Click, LoadGraphic, AjaxSend and the nickname flow.
			spinnerDialog = SpinnerDialog.Create();
			// Holds the language code at first, then the JSON text of the matching resource.
			// Unknown codes use the English file.
			string json = Jalvabex.Core.SystemData.GetLanguage() ;
			if(json == "en"){
				json = ReadTextData ("Json/Tutorial/tutorial_string");
				battleSignatureBack = "en";
			}else if(json == "ja"){
				json = ReadTextData ("Json/Tutorial/tutorial_string_ja");
				battleSignatureBack = "ja";
			}else if(json == "de"){
				json = ReadTextData ("Json/Tutorial/tutorial_string_de");
				battleSignatureBack = "de";
			}else if(json == "fr"){
				json = ReadTextData ("Json/Tutorial/tutorial_string_fr");
				battleSignatureBack = "fr";
			}else{
				json = ReadTextData ("Json/Tutorial/tutorial_string");
				battleSignatureBack = "en";
			}
			// The JSON root must be an object with "keyValue", "story", "typeB" and "typeC"
			// objects, or the casts below fail.
			var response = MiniJSON.Json.Deserialize(json);
			keyValueDic = (IDictionary)((IDictionary)response)["keyValue"];
			storyDic = (IDictionary)((IDictionary)response)["story"];
			typeBDic = (IDictionary)((IDictionary)response)["typeB"];
			typeCDic = (IDictionary)((IDictionary)response)["typeC"];

			Leia.enabled = false;

			// The user id must parse as an Int32, or this throws. Parity picks the card: for
			// example, id 1234 gives 0 + 1 = 1 (typeB, "L"), and id 1235 gives 2 (typeC, "Y"). A
			// negative odd id gives -1 + 1 = 0, which matches no case below and leaves the card
			// fields empty.
			rand = System.Convert.ToInt32(SystemData.GetUserId()) % 2 + 1;
			Debug.Log("GETUSERID "+System.Convert.ToInt32(SystemData.GetUserId())+" "+SystemData.GetUserId());

			// Header title and area name both come from keyValue entries.
			HeaderObj.transform.FindChild("Title").GetComponent<Text>().text = keyValueDic["text_prologue"].ToString();
			HeaderObj.transform.FindChild("Prologue/Text").GetComponent<Text>().text = keyValueDic["area_name"].ToString();
			Transform progressObj = HeaderObj.transform.Find("Prologue/Phase/Text").transform;

			// Five phase labels named "1" to "5". ProgressEpisode indexes this array with 0 to 4.
			ProgressTextArray = new Text[5] { 
				progressObj.FindChild("1").GetComponent<Text> (),
				progressObj.FindChild("2").GetComponent<Text> (),
				progressObj.FindChild("3").GetComponent<Text> (),
				progressObj.FindChild("4").GetComponent<Text> (),
				progressObj.FindChild("5").GetComponent<Text> ()};

			// Copies the name, image id and comment of the chosen card. cardImage is later used
			// for resource paths and for the gacha image URL.
			switch(rand)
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

			//-------------------------------------------

			//入力ダイアログ
			InputDialogObj.transform.FindChild("Title").GetComponent<Text>().text = keyValueDic["TUTORIAL_CAPS_REGISTERCALLSIGN"].ToString();
			InputDialogObj.transform.FindChild("Text1").GetComponent<Text>().text = keyValueDic["TXT_UP_TO_CARACTERS"].ToString();
			InputDialogObj.transform.FindChild("Text2").GetComponent<Text>().text = keyValueDic["TUTORIAL_TXT_INFO_DEFAULTNAME"].ToString();
			InputDialogObj.transform.FindChild("RegisterButton/Text").GetComponent<Text>().text = keyValueDic["TUTORIAL_CAPS_REGISTER"].ToString();

			InputDialogObj.transform.FindChild("Text3").GetComponent<Text>().text = keyValueDic["NOTICE_PERSONAL_INFORMATION"].ToString();



			//確認確認ダイアログ

			confirmDialog = AlertDialog.Create();
			// PositiveButtonSettings and NegativeButtonSettings are assigned again below, so only
			// the last settings (cancel as positive, confirm as negative) take effect. The neutral
			// button is created disabled.
			confirmDialog.Title = keyValueDic["TUTORIAL_CAPS_REGISTERCALLSIGN"].ToString();
			confirmDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, keyValueDic["TXT_BTN_CANCEL"].ToString(), null, "se_sys_ng");
			confirmDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false, string.Empty, null, "se_sys_menu_entr");
			confirmDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(true, keyValueDic["CAPS_CONFIRM"].ToString(), null, "se_sys_menu_entr");
			confirmDialog.CloseButtonEnabled = false;

			// Reads the call sign at the time Confirm is pressed. If the placeholder is still
			// showing, the randomly generated name in it is used; otherwise the typed text is
			// used.
			Action confirmAction = () => {
				if(InputDialogObj.transform.FindChild("InputField/Placeholder").GetComponent<Text>().enabled){
					callSign = InputDialogObj.transform.FindChild("InputField/Placeholder").GetComponent<Text>().text;
					
				}else {
					callSign = InputDialogObj.transform.FindChild("InputField").GetComponent<InputField>().text;
				}
				StartCoroutine(UpdateNickname(callSign));
			};

			// Kept in a field so the nickname flow can set Enabled to false after a rejection and
			// back to true before the next attempt.
			confirmSetting = new AlertDialog.ButtonSettings(true, keyValueDic["CAPS_CONFIRM"].ToString(), confirmAction, "se_sys_menu_entr");
			confirmDialog.NegativeButtonSettings = confirmSetting;


			cancelSetting = new AlertDialog.ButtonSettings(true, keyValueDic["TXT_BTN_CANCEL"].ToString(), null, "se_sys_ng");
			confirmDialog.PositiveButtonSettings = cancelSetting;
		}

		/// <summary>
		/// Any value other than 0 shows the dialog.
		/// </summary>
		public void SetVisibilityConfirmDialog(int flag){
			if(flag==0){
				confirmDialog.Hide();//dismiss
			}else {
				confirmDialog.Show();
			}
		}


		/// <summary>
		/// Builds three launch strings for tween animations and stores them in jsonDic. Each is a
		/// JSON payload that is URI-escaped and then wrapped as the "params" of a "tweenc.open"
		/// custom scheme. Because Dictionary.Add throws on an existing key, this must run only once
		/// per instance.
		/// </summary>
		private void InitializeJson()
		{
			Debug.Log ("<color=lime>"+cardImage+"</color>");
			// The folder is the image id minus its last character. For example, cardImage "12340"
			// gives ".../img/card/chara/1234/12340_l.png". An empty cardImage makes Substring
			// throw.
			string image_url = NetworkManagerSecured.Instance.GetBaseServer () + "img/card/chara/" + cardImage.Substring(0,cardImage.Length-1) + "/" + cardImage + "_l.png";
			// Both the callback and the error URL reopen Tutorial with params "6", which Start
			// turns into step 7. Localized labels are inserted as they are, between JSON quotes.
			string gacha_start_json = "{\"sf_error_url\":\""+CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"6\"}")+"\",\"variable\":{\"maxFrameSkip\":\"3\",\"is_tutorial\":\"1\",\"txt_next\":\""+(string)keyValueDic["txt_next"]+"\",\"txt_skip\":\""+(string)keyValueDic["txt_skip"]+"\",\"is_new_1\":\"1\",\"card_rare_1\":\"2\",\"card_num\":\"1\",\"card_now\":\"1\",\"card_max\":\"150\",\"is_tutorial\":\"1\",\"music_file_tutorial\":\"bg_imperial_attack\",\"gacha_num\":\"1\",\"callback\":\""+CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"6\"}")+"\"},\"image\":{\"card_img_id[0]\":\""+image_url+"\"},\"rootPath\":\""+NetworkManager.GetBaseServer(false)+"swf/gacha/en/gacha/\",\"fullScreen\":false,\"isTweenBehaviour\":true,\"tweenBehaviourAssetBundlePath\":\"Tween/Gacha/Gacha/Main\",\"autoTouch\":false}";

			// The whole payload is escaped so it can sit inside the outer "params" string without
			// its quotes and braces breaking that JSON.
			gacha_start_json = Uri.EscapeDataString(gacha_start_json);
			gacha_start_json = CustomScheme.CreateCustomScheme("tweenc.open", "{\"params\":\""+gacha_start_json+"\"}");
			jsonDic.Add("gacha1",gacha_start_json);

			string dir = Application.streamingAssetsPath + "/Tutorial/";

			// The resource supplies the opening part of the ten-card payload. The suffix below
			// begins with the "image" member and closes the object, so the resource text must end
			// where a member can follow.
			string gacha10_json = ReadTextData("Json/Tutorial/GachaFree10");
			string server = NetworkManagerSecured.Instance.GetBaseServer ();
			// Ten fixed card thumbnails. The callback here reopens Tutorial with params "21",
			// which resumes at step 22.
			string gacha10_json2 = "\"image\":{\"card_img_id[0]\":\""+server+"img/card/chara/108173021/1081730210_ms.png\",\"card_img_id[1]\":\""+server+"img/card/chara/101331022/1013310220_ms.png\",\"card_img_id[2]\":\""+server+"img/card/chara/106001012/1060010120_ms.png\",\"card_img_id[3]\":\""+server+"img/card/chara/106001012/1060010120_ms.png\",\"card_img_id[4]\":\""+server+"img/card/chara/106001012/1060010120_ms.png\",\"card_img_id[5]\":\""+server+"img/card/chara/102911022/1029110220_ms.png\",\"card_img_id[6]\":\""+server+"img/card/chara/106393022/1063930220_ms.png\",\"card_img_id[7]\":\""+server+"img/card/chara/106703022/1067030220_ms.png\",\"card_img_id[8]\":\""+server+"img/card/chara/102731022/1027310220_ms.png\",\"card_img_id[9]\":\""+server+"img/card/chara/108173021/1081730210_ms.png\"},\"rootPath\":\""+server+"swf/gacha/en/gacha_free_ten/\",\"sf_error_url\":\""+CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"21\"}")+"\",\"width\":320,\"fullScreen\":false,\"isTweenBehaviour\":true,\"tweenBehaviourAssetBundlePath\":\"Tween/Gacha/Free10/Main\",\"autoTouch\":false}";
			gacha10_json = gacha10_json + gacha10_json2;

			gacha10_json = Uri.EscapeDataString(gacha10_json);
			gacha10_json = CustomScheme.CreateCustomScheme("tweenc.open", "{\"params\":\""+gacha10_json+"\"}");
			jsonDic.Add("gacha2",gacha10_json);


			// Clear animation. It uses story entries 23-1 to 23-4 as titles and body text, and it
			// reopens Tutorial with params "40", so the scene resumes at step 41.
			string clear_json = "{\"sf_error_url\":\""+CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"40\"}")+"\",\"variable\":{\"maxFrameSkip\":\"3\",\"title_text1\":\""+storyDic["23-1"]+"\",\"main_text1\":\""+storyDic["23-2"]+"\",\"title_text2\":\""+storyDic["23-3"]+"\",\"main_text2\":\""+storyDic["23-4"]+"\",\"txt_next\":\""+keyValueDic["txt_reward"]+"\",\"callback\":\""+CustomScheme.CreateCustomScheme("unity.open", "{\"scene\":\"Tutorial\", \"params\":\"40\"}")+"\"},\"isTweenBehaviour\":true,\"tweenBehaviourAssetBundlePath\":\"Tween/Tutorial/Clear/Main\"}";

			clear_json = Uri.EscapeDataString(clear_json);
			clear_json = CustomScheme.CreateCustomScheme("tweenc.open", "{\"params\":\""+clear_json+"\"}");
			jsonDic.Add("clear1",clear_json);
		}


		/// <summary>
		/// Per-frame driver. It runs the opening step once after the movies, and otherwise turns a
		/// press into a Click when allowed.
		/// </summary>
		private void Update()
		{
			// Stays idle until Start has finished loading and the movies are done.
			if(isAvailable == false) return;

			// Keeps the spinner hidden every frame after any network failure, even if another path
			// shows it again.
			if (networkError) {
				spinnerDialog.Hide();
			}


			if (movieFlag)
			{

				if (movieEndFlag)
				{
					// count 0 runs the None step, which plays the start animation.
					count = 0;
					movieFlag = false;
					Debug.Log ("MOVEI END");

					StartCoroutine(Click());
					canTapFlag = true;
				}

			} 
			else
			{
				// Mouse button 0 also covers the primary touch. Click still applies its own
				// canTapFlag and dialog checks.
				if (Input.GetMouseButtonDown(0))
				{
					// Taps advance only when the typewriter has shown all of its text and the
					// start animation is over. A tap in the middle of a line does not skip the
					// line.
					if (DialogTextWriter.ViewAllFlag && prologueStartEndFlag) 
					{
						StartCoroutine(Click());

					} 
				} 
			}
		}

		/// <summary>
		/// 1 shows Leia and 2 shows Leia02. Any other value changes nothing.
		/// </summary>
		private void SwitchLeia(int index)
		{
			switch(index)
			{
			case 1:
				Leia.enabled = true;
				Leia02.enabled = false;
				break;
			case 2:
				Leia.enabled = false;
				Leia02.enabled = true;
				break;

			}
		}

		/// <summary>
		/// Builds the battle JSON from a shared front part and a card- and language-specific back
		/// part, then loads the Battle scene with it.
		/// </summary>
		private void PlayBattle(int index)
		{
			Dictionary<string,object > param = new Dictionary<string, object>();

			string json = ReadTextData("Json/Tutorial/Battle0"+index+"Front");


			Debug.Log("Battle0"+index+battleJsonSignature+Jalvabex.Core.SystemData.GetLanguage());
				
			// For example, battle 2 with rand 1 in Japanese loads "Json/Tutorial/Battle02Lja". The
			// two texts are joined without a separator.
			string jsonBack = ReadTextData("Json/Tutorial/Battle0"+index+battleJsonSignature+battleSignatureBack);

			json = json + jsonBack;

			param.Add("json", json);		
			// The Battle scene replaces this one, so no Click follows in this scene.
			Controller.LoadScene("Battle", param, true);
		}

		/// <summary>
		/// Runs the step numbered by count, then increments count. The coroutine does not advance
		/// past a yield inside a step until the awaited work ends, so count++ waits for it.
		/// canTapFlag stays false during that time, which blocks double taps.
		/// </summary>
		private IEnumerator Click()
		{
			if (canTapFlag)
			{


				// Steps do not advance while a dialog other than the shared spinner is on top,
				// such as the confirm dialog or an error alert.
				if (Controller.GetTopDialog() == null || Controller.GetTopDialog() == spinnerDialog) 
				{
	
					// Cleared before the step runs. The end of this method sets it again unless
					// the step set lockFlag.
					canTapFlag = false;

					Button button_temp = null;

					Texture2D textureTemp = null;

					// Labels built from enum values resolve to these steps: None 0, Gacha 6,
					// GachaResult 10, QuestClear 13, QuestClear + 2 = 15, GachaResult + 11 = 21,
					// QuestClear + 7 = 22, BattleDo + 7/8/9 = 23/24/25, BattleWin 28, BattleWin +
					// 14 = 29, UpdateName 30, Invite + 13 = 36, Finish 40, and Finish + 1 = 41.
					switch (count)
					{
					// Opening step. It sets count to 1, and the increment below makes it 2, so
					// step 1 is skipped on this path. EndProcess shows the first dialog line once
					// the start animation ends.
					case (int)PrologueUnityProgress.None:

						ProgressEpisode(0,false);
						PrologueStartObj.transform.FindChild("Text").GetComponent<Text>().text = storyDic["2-2"] + "\n\n" + storyDic["2-3"];

						PrologueStartObj.GetComponent<Animator>().Play("Start");

						BattleUtil.PlaySound("bg_imperial_attack", BattleUtil.SOUND_TYPE.OTHER);
						Leia.enabled = true;
						textureTemp = Resources.Load(RESOURCE_PATH + "TutorialBg01") as Texture2D;

						BackGround.sprite = Sprite.Create (textureTemp, new Rect (0f, 0f, textureTemp.width, textureTemp.height), Vector2.zero);


						StartCoroutine(EndProcess(PrologueStartObj.GetComponent<Animator>()));

						// Set to 1 here so that, after the shared increment, the next tap runs
						// step 2.
						count = 1;
						break;
					case 1:
						ProgressEpisode(0,false);
						break;
					case 2:
						ProgressEpisode(0,false);
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
						Leia.enabled = false;
						Leia02.enabled = false;
						TroopersCenter.SetActive(true);
						DialogTextWriter.SetText((string)storyDic["2-5"]);

						textureTemp = Resources.Load(RESOURCE_PATH + "TutorialBg03") as Texture2D;

						BackGround.sprite = Sprite.Create (textureTemp, new Rect (0f, 0f, textureTemp.width, textureTemp.height), Vector2.zero);
						break;
					case 3:
						ProgressEpisode(0,false);
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
						SwitchLeia(2);
						DialogTextWriter.SetText((string)storyDic["2-6"]);
						break;
					case 4:
						ProgressEpisode(0,false);
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
						Leia.enabled = false;
						Leia02.enabled = false;
						DialogTextWriter.SetText((string)storyDic["2-7"]);
						DialogText.color = TEXT_COLOR_02;
						break;
					case 5:
						ProgressEpisode(0,false);
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
						// Waits for the draw button. Its listener clears the locks and calls
						// Click, which runs step 6.
						canTapFlag = false;
						lockFlag = true;
						DialogButtonObj.SetActive(true);
						DialogButtonObj.transform.FindChild("Text").GetComponent<Text>().text = (string)keyValueDic["txt_draw"];
						DialogButtonObj.GetComponent<RectTransform> ().anchoredPosition = new Vector2(0, 0);
						DialogText.text = string.Empty;	
						// No RemoveAllListeners here. This listener stays on the button until step
						// 10 clears the list.
						DialogButtonObj.GetComponent<Button>().onClick.AddListener(() =>
                        {
							BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
							canTapFlag = true;
							lockFlag = false;
							StartCoroutine(Click());
						} 
						);
						break;
					// The request is awaited synchronously, with the spinner shown and taps
					// blocked, before the first gacha animation is launched. Its callback returns
					// to the scene at step 7.
					case (int)PrologueUnityProgress.Gacha:


						ProgressEpisode(0,false);
						yield return StartCoroutine(AjaxSend("gacha/tutorial/gacha", string.Empty,false));
						PlayFlash("gacha1");
						break;
					// Shows the pulled card. AssignCardData adds next-button listeners but
					// disables the buttons, and they are enabled again below. A next button runs
					// step 8.
					case 7:
						ProgressEpisode(0,false);
						lockFlag = true;

						// LoadGraphic, started inside AssignCardData, hides this spinner once the
						// card image is set.
						spinnerDialog.Show();


						BattleUtil.PlaySound("bg_imperial_attack", BattleUtil.SOUND_TYPE.OTHER);

						AssignCardData(false);

						// Started without waiting. It runs asynchronously, so no spinner or tap
						// lock is added.
						StartCoroutine(AjaxSend( "tutorial/guide/gacha_result", string.Empty));

						CardDetailObj.transform.FindChild("Content/NextButtonTop").GetComponent<Button>().enabled = true;
						CardDetailObj.transform.FindChild("Content/Panel/NextButton").GetComponent<Button>().enabled = true;

						break;

					case 8:
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
						ProgressEpisode(0,false);

						BottomObj.SetActive(true);


						DialogButtonObj.SetActive(false);
						LayerObj.SetActive(true);
						DialogText.alignment = TextAnchor.UpperLeft;
						DialogText.color = TEXT_COLOR_02;
						DialogTextWriter.SetText((string)storyDic["100-1"]);

						break;
					case 9:

						ProgressEpisode(0,false);
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
						DialogTextWriter.SetText((string)storyDic["100-2"]);

						break;


					// Step 10 starts phase 2 with a twinkle and waits for the battle button, which
					// runs step 11.
					case (int)PrologueWebProgress.GachaResult:


						ProgressEpisode(1);
						lockFlag = true;
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);


						Leia.enabled = true;

						DialogText.color = TEXT_COLOR_01;
						DialogTextWriter.SetText((string)storyDic["10-2"]);

						DialogButtonObj.SetActive(true);
						DialogButtonObj.transform.FindChild("Text").GetComponent<Text>().text = (string)keyValueDic["txt_battle"];
						DialogButtonObj.GetComponent<RectTransform> ().anchoredPosition = new Vector2(0, -18);
						DialogButtonObj.GetComponent<RectTransform> ().sizeDelta = new Vector2(130,30);
						// Clears listeners left from step 5 so that one press advances only once.
						DialogButtonObj.GetComponent<Button>().onClick.RemoveAllListeners();
						DialogButtonObj.GetComponent<Button>().onClick.AddListener(() =>
                        {
							canTapFlag = true;
							lockFlag = false;
							BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
							StartCoroutine(Click());
						} 
						);
						// count is still the current step (10) here, because the increment happens
						// after the switch.
						StartCoroutine(AjaxSend( "tutorial/guide/get_count", "&count="+count));

						break;


					// Starts battle 1 and leaves the scene. lockFlag keeps taps off until the
					// scene is replaced.
					case 11:



						ProgressEpisode(1,false);

						lockFlag = true;
						PlayBattle(1);

						break;




					// Victory screen for battle 1, shown with the leader card image. Its next
					// button runs step 13.
					case 12:
						ProgressEpisode(1,false);
						lockFlag = true;

						WinBattleObj.transform.FindChild("Content/Panel/BattleResults/Text").GetComponent<Text>().text = (string)keyValueDic["text_result"];

						WinBattleObj.transform.FindChild("Content/Panel/YourFormation/Text").GetComponent<Text>().text = (string)keyValueDic["text_formation"];

						// The LeaderCard object is found with GameObject.Find inside LoadGraphic,
						// which waits one frame first, so WinBattleObj is already active when the
						// lookup runs.
						StartCoroutine(LoadGraphic("Tutorial/"+cardImage+"_ms", false, "WinBattle/Content/Panel/YourFormation/Formation/Grid/LeaderCard"));
						StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win", BattleDefine.WIN_SOUND_WAIT1));
						StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win_kiran", BattleDefine.WIN_SOUND_WAIT2));
						BattleUtil.PlaySound("bg_new_hope_2", BattleUtil.SOUND_TYPE.OTHER);
						PrologueStartObj.SetActive(false);
						TopObj.SetActive(false);
						LayerObj.SetActive(false);
						BottomObj.SetActive(false);
						CardDetailObj.SetActive(false);
						WinBattleObj.SetActive(true);



						button_temp = WinBattleObj.transform.FindChild("Content/Panel/NextAreaButton").GetComponent<Button>();
						button_temp.onClick.RemoveAllListeners();

						button_temp.onClick.AddListener(() =>
                        {
							BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
							canTapFlag = true;
							lockFlag = false;
							StartCoroutine(Click());
						} 
						);

						button_temp.transform.FindChild("Text").GetComponent<Text>().text = keyValueDic["txt_next"].ToString();
						StartCoroutine(AjaxSend( "tutorial/guide/get_count", "&count="+count));
						break;

					// Back to dialog mode. The win panel is hidden and the top and bottom bars are
					// shown again.
					case (int)PrologueWebProgress.QuestClear:
						ProgressEpisode(2);

						BattleUtil.PlaySound("bg_imperial_attack", BattleUtil.SOUND_TYPE.OTHER);
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);

						BottomObj.SetActive(true);
						TopObj.SetActive(true);
						WinBattleObj.SetActive(false);


						SwitchLeia(1);

						DialogTextWriter.SetText((string)storyDic["12-4"]);
						TroopersLeft.SetActive(false);
						TroopersCenter.SetActive(false);
						TroopersRight.SetActive(false);


						DialogButtonObj.SetActive(false);

						break;

					case 14:

						ProgressEpisode(2,false);
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
						DialogTextWriter.SetText((string)storyDic["12-5"]);
						break;
					// Waits for the quest_clear request to finish before the dialog changes.
					case (int)PrologueWebProgress.QuestClear+2   ://どろいど登場
						ProgressEpisode(2,false);


						BattleUtil.PlaySound("bg_grievous_and_the_droids", BattleUtil.SOUND_TYPE.OTHER);

						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);

						yield return StartCoroutine(AjaxSend( "tutorial/guide/quest_clear", string.Empty));

						Leia.enabled = false;
						Leia02.enabled = false;
						TroopersCenter.SetActive(true);
						TroopersLeft.SetActive(true);
						TroopersRight.SetActive(true);

						DialogTextWriter.SetText((string)storyDic["14-1"]);
	
						break;

					case 16:

						BattleUtil.PlaySound("bg_grievous_and_the_droids", BattleUtil.SOUND_TYPE.OTHER);
						ProgressEpisode(2,false);
						PrologueStartObj.SetActive(false);
						Leia.enabled = true;
						DialogTextWriter.SetText((string)storyDic["12-6"]);
						break;

					case 17:
						ProgressEpisode(2,false);
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
						DialogText.color = TEXT_COLOR_02;
						DialogTextWriter.SetText((string)storyDic["100-3"]);
						break;

					case 18:

						ProgressEpisode(2,false);
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
						DialogTextWriter.SetText((string)storyDic["100-4"]);
						break;

					case 19:
						ProgressEpisode(2,false);
						// For German and French only, the dialog text is moved to the anchor
						// origin.
						if(Core.SystemData.GetLanguage() == "de" || Core.SystemData.GetLanguage() == "fr"){
							DialogText.rectTransform.anchoredPosition = new Vector2(0,0);
						}

						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
						DialogTextWriter.SetText((string)storyDic["100-5"]);
						break;

					// Waits for the second draw button, which runs step 21.
					case 20:
						ProgressEpisode(2,false);
						lockFlag = true;
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);

						DialogButtonObj.SetActive(true);
						DialogButtonObj.GetComponent<RectTransform> ().anchoredPosition = new Vector2(0, -28);
						DialogButtonObj.transform.FindChild("Text").GetComponent<Text>().text = (string)keyValueDic["txt_draw"];
						DialogButtonObj.GetComponent<RectTransform> ().sizeDelta = new Vector2(130,30);
						DialogButtonObj.GetComponent<Button>().onClick.RemoveAllListeners();
						DialogButtonObj.GetComponent<Button>().onClick.AddListener(() =>
						{
							BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
							canTapFlag = true;
							lockFlag = false;
							StartCoroutine(Click());
						} 
						);
						break;

					// Step 21 launches the ten-card gacha animation. Its callback reopens the
					// scene at step 22.
					case (int)PrologueWebProgress.GachaResult + 11:

						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
						ProgressEpisode(2,false);

						PlayFlash("gacha2");
						break;
					// Step 22. Passing true to LoadGraphic leaves LayerObj active after the leader
					// image loads.
					case (int)PrologueUnityProgress.QuestClear + 7:
						ProgressEpisode(2,false);

						BattleUtil.PlaySound("bg_grievous_and_the_droids", BattleUtil.SOUND_TYPE.OTHER);
						StartCoroutine(LoadGraphic("Tutorial/"+cardImage+"_ms", true, "PrepareBattle/Content/Panel/FormationAlly/Grid/LeaderCard"));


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




						// Reports step 22 to the server without waiting.
						StartCoroutine(AjaxSend( "tutorial/guide/get_count", "&count="+count));
						break;
					case (int)PrologueWebProgress.BattleDo + 7:
						ProgressEpisode(2,false);
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);

						DialogTextWriter.SetText((string)storyDic["100-7"]);
						break;
					case (int)PrologueWebProgress.BattleDo + 8:
						ProgressEpisode(2,false);
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);

						DialogTextWriter.SetText((string)storyDic["100-8"]);
						break;			
					case (int)PrologueWebProgress.BattleDo + 9:
						ProgressEpisode(2,false);
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);

						DialogTextWriter.SetText((string)storyDic["100-9"]);
						break;

					// Step 26 switches the dialog back to the default colour and shows Leia02.
					case 26:
						ProgressEpisode(2,false);
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
						DialogText.color = TEXT_COLOR_01;

						SwitchLeia(2);
						DialogTextWriter.SetText((string)storyDic["14-2"]);
						break;

					// Hands control to the battle start button. Its listener starts battle 2
					// directly and does not call Click.
					case 27:
						ProgressEpisode(2,false);
						lockFlag = true;
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);

						BottomObj.SetActive(false);
						LayerObj.SetActive(false);
						button_temp = PrepareBattlePanelObj.transform.FindChild("Content/Panel/StartBattleButton").GetComponent<Button>();

						button_temp.onClick.RemoveAllListeners();
						button_temp.onClick.AddListener(() =>
                        {

							BattleUtil.PlaySound("se_sys_tap_start_btl", BattleUtil.SOUND_TYPE.OTHER);
							// Leaves for the Battle scene with battle 2's JSON.
							PlayBattle(2);
						} 
						);



						break;

					// Step 28 is the victory screen for battle 2. Unlike step 12, it shows the
					// FormationAlly grid instead of Formation.
					case (int)PrologueUnityProgress.BattleWin:
						ProgressEpisode(3);
						lockFlag = true;

						WinBattleObj.transform.FindChild("Content/Panel/BattleResults/Text").GetComponent<Text>().text = (string)keyValueDic["text_result"];

						WinBattleObj.transform.FindChild("Content/Panel/YourFormation/Text").GetComponent<Text>().text = (string)keyValueDic["text_formation"];

						WinBattleObj.transform.FindChild("Content/Panel/YourFormation/Formation").gameObject.SetActive(false);
						WinBattleObj.transform.FindChild("Content/Panel/YourFormation/FormationAlly").gameObject.SetActive(true);
						
						StartCoroutine(LoadGraphic("Tutorial/"+cardImage+"_ms", false, "WinBattle/Content/Panel/YourFormation/FormationAlly/Grid/LeaderCard"));
						StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win", BattleDefine.WIN_SOUND_WAIT1));
						StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win_kiran", BattleDefine.WIN_SOUND_WAIT2));
						BattleUtil.PlaySound("bg_new_hope_2", BattleUtil.SOUND_TYPE.OTHER);
						PrologueStartObj.SetActive(false);
						TopObj.SetActive(false);
						LayerObj.SetActive(false);
						BottomObj.SetActive(false);
						CardDetailObj.SetActive(false);
						WinBattleObj.SetActive(true);



						button_temp = WinBattleObj.transform.FindChild("Content/Panel/NextAreaButton").GetComponent<Button>();
						button_temp.onClick.RemoveAllListeners();

						button_temp.onClick.AddListener(() =>
                        {
							BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
							canTapFlag = true;
							lockFlag = false;
							StartCoroutine(Click());
						} 
						);

						button_temp.transform.FindChild("Text").GetComponent<Text>().text = keyValueDic["txt_next"].ToString();

						break;
					// Step 29 awaits both the battle_do POST and the battle_win request, each with
					// a spinner and taps blocked, before the dialog returns.
					case (int)PrologueWebProgress.BattleWin + 14:
						yield return StartCoroutine(BattleDo ());
						yield return StartCoroutine(AjaxSend( "tutorial/battle_win", string.Empty, false));


						BottomObj.SetActive(true);
						TopObj.SetActive(true);
						WinBattleObj.SetActive(false);
						BattleUtil.PlaySound("bg_throne_room", BattleUtil.SOUND_TYPE.OTHER);

						PrologueStartObj.SetActive(false);
						Leia.enabled = true;
						DialogText.color = TEXT_COLOR_01;
						DialogTextWriter.SetText((string)storyDic["18-1"]);



						break;

					// Step 30 shows name entry and waits. Only a successful nickname update calls
					// Click again, which runs step 31.
					case (int)PrologueUnityProgress.UpdateName:
						ProgressEpisode(3,false);
						lockFlag = true;

						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);

						Leia.enabled = false;
						Leia02.enabled = false;
						DialogObj.SetActive(false);
						InputDialogObj.SetActive(true);

						// Two localized default names joined by a space. Range(0, 202) on ints
						// returns 0 to 201, so keys run from DEFAULT_NAME_0 to DEFAULT_NAME_201,
						// and a missing key yields "Undefined".
						string random_call_sign = LocalizationManager.Instance.GetValue("DEFAULT_NAME_" + UnityEngine.Random.Range(0,202),false,"Undefined") 
							+ " " + LocalizationManager.Instance.GetValue("DEFAULT_NAME_" + UnityEngine.Random.Range(0,202),false,"Undefined");

						InputDialogObj.transform.FindChild("InputField/Placeholder").GetComponent<Text>().text = random_call_sign;

						button_temp = InputDialogObj.transform.FindChild("RegisterButton").GetComponent<Button>();

						button_temp.onClick.RemoveAllListeners();
						button_temp.onClick.AddListener(() =>
                        {
							BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
							// An enabled placeholder means the field is empty, so the random
							// suggestion becomes the call sign.
							if(InputDialogObj.transform.FindChild("InputField/Placeholder").GetComponent<Text>().enabled){
		
								callSign = InputDialogObj.transform.FindChild("InputField/Placeholder").GetComponent<Text>().text;

							}else {
								callSign = InputDialogObj.transform.FindChild("InputField").GetComponent<InputField>().text;
							}



							// Japanese puts the name before the first message part, and other
							// languages put it between two parts. Spaces are shown as underscores
							// in black colour markup so they can be seen in the dialog.
							if(Core.SystemData.GetLanguage() == "ja")
							{
								confirmDialog.Detail = callSign.Replace(" ", "<color=black>_</color>")+ keyValueDic["TUTORIAL_TXT_CONFIRM_REGISTER1"].ToString()+"<color=lime>"+ keyValueDic["TUTORIAL_TXT_INFO_CHANGECALLSIGN_ONCE"].ToString() +"</color>";
							}else
							{
								confirmDialog.Detail = keyValueDic["TUTORIAL_TXT_CONFIRM_REGISTER1"].ToString()+callSign.Replace(" ", "<color=black>_</color>")+keyValueDic["TUTORIAL_TXT_CONFIRM_REGISTER2"].ToString()+"<color=lime> "+ keyValueDic["TUTORIAL_TXT_INFO_CHANGECALLSIGN_ONCE"].ToString() +"</color>";
							}

							// A previous rejection may have disabled the confirm button, so it is
							// enabled again for each new attempt.
							confirmSetting.Enabled = true;

							confirmDialog.NegativeButtonSettings = confirmSetting;


							confirmDialog.Show();

						} 
						);

						break;
					// Step 31 is reached from WaitNickname after a successful update. The spinner
					// is hidden and the stored call sign starts the first line.
					case 31:
						ProgressEpisode(3,false);
						BattleUtil.PlaySound("bg_throne_room", BattleUtil.SOUND_TYPE.OTHER);
						lockFlag = false;
						spinnerDialog.Hide();
						TopObj.SetActive(true);

						PrepareBattlePanelObj.SetActive(false);
						SwitchLeia(1);

						BottomObj.SetActive(true);

						DialogObj.SetActive(true);
						InputDialogObj.SetActive(false);
						DialogText.color = TEXT_COLOR_01;
						DialogTextWriter.SetText(SystemData.GetPrologueCallSign() + storyDic["21-2"]);

						break;
					case 32:
						ProgressEpisode(3,false);
						SwitchLeia(1);
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
						DialogTextWriter.SetText((string)storyDic["21-3"]);
						break;
					case 33:
						ProgressEpisode(4);
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
						DialogTextWriter.SetText((string)storyDic["21-4"]);
						break;
					case 34:
						ProgressEpisode(4,false);
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
						DialogTextWriter.SetText((string)storyDic["21-5"]);
						break;

					case 35:
						ProgressEpisode(4,false);
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
						DialogTextWriter.SetText((string)storyDic["21-6"]);
						break;

					case (int)PrologueWebProgress.Invite + 13:

						ProgressEpisode(4,false);
						// The prologue flag is cleared here, before the final screens.
						IsPrologue = false;
						// The invite request is fire-and-forget, so the step advances without
						// waiting for it.
						StartCoroutine(AjaxSend ("ally/invite/autoinvite","&is_tutorial=1"));
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
						Leia.enabled = false;
						Leia02.enabled = false;
						DialogText.color = TEXT_COLOR_02;
						// Sets the text directly instead of through the typewriter.
						DialogText.text = storyDic["21-7"].ToString();

						break;

					case 37:
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
						ProgressEpisode(4,false);
						DialogTextWriter.SetText((string)storyDic["21-8"]);

						break;

					case 38:
						ProgressEpisode(4,false);
						BattleUtil.PlaySound("bg_throne_room", BattleUtil.SOUND_TYPE.OTHER);

						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
						Leia.enabled = true;
						DialogText.color = TEXT_COLOR_01;
						DialogTextWriter.SetText((string)storyDic["21-10"]);
						break;
					// Step 39 waits for the next button, which runs step 40.
					case 39:
						ProgressEpisode(4,false);
						lockFlag = true;
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);

						DialogButtonObj.SetActive(true);
						DialogButtonObj.transform.FindChild("Text").GetComponent<Text>().text =  (string)keyValueDic["txt_next"];

						button_temp = DialogButtonObj.GetComponent<Button>();

						button_temp.onClick.RemoveAllListeners();
						button_temp.onClick.AddListener(() =>
                        {
							BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
							canTapFlag = true;
							lockFlag = false;
							StartCoroutine(Click());
						} 
						);
						break;
					// Step 40 records completion through AdManager with the user id, then launches
					// the clear animation. Its callback reopens the scene at step 41.
					case (int)PrologueUnityProgress.Finish:
						BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER);
						ProgressEpisode(4,false);

						// Called with the same user id that chose the card in Initialize.
						AdManager.TrackComplete(Core.SystemData.GetUserId());

						PlayFlash("clear1");
						break;

					// Step 41 is the final step. It leaves the tutorial by loading the server's
					// finish_gacha_list page.
					case (int)PrologueUnityProgress.Finish + 1:
						ProgressEpisode(4,false);
						PrologueStartObj.SetActive(true);

						IsPrologue = false;

						Jalvabex.Controllers.Controller.LoadUrl(NetworkManager.GetUri("tutorial/finish_gacha_list"), null, true);
						break;
					}
					// Increment shared by every step. For a step that yields, this runs only after
					// the awaited coroutine completes.
					count++;
					// Steps waiting on a button or callback keep taps disabled. Their listener
					// sets canTapFlag itself.
					if (!lockFlag)
					{
						canTapFlag = true;
					}
					Debug.Log("Count "+count);
				}
			}

		}

		//Gachaの後に行う
		private void AssignCardData(bool layerflag)
		{

			// Switches to the card detail panel and fills it with the chosen card's image and the
			// stat lines from keyValue. Both next buttons get a listener that clears the locks and
			// calls Click, but both stay disabled until the caller enables them. Listeners are
			// added without removing any, so each call adds another pair.
			PrologueStartObj.SetActive(false);
			LayerObj.SetActive(true);
			TopObj.SetActive(false);
			BottomObj.SetActive(false);

			CardDetailObj.SetActive(true);

			Transform trans = CardDetailObj.transform;
			string contentStr = "Content/";
			// Loads the large image "_l" into the card slot. layerflag decides whether LayerObj
			// stays active afterwards.
			StartCoroutine(LoadGraphic("Tutorial/"+cardImage+"_l", layerflag, "Content/CardDetail/Content/Panel/Card"));
			trans.FindChild(contentStr + "NextButtonTop/Text").GetComponent<Text>().text = (string)keyValueDic["txt_next"];

			trans.FindChild(contentStr + "NextButtonTop").GetComponent<Button>().onClick.AddListener(() =>
			{
				canTapFlag = true;
				lockFlag = false;
				StartCoroutine(Click());
			} 
			);
			trans.FindChild(contentStr + "Panel/NextButton").GetComponent<Button>().onClick.AddListener(() =>
			{
				canTapFlag = true;
				lockFlag = false;
				StartCoroutine(Click());

			} 
			);
			// Disabled so the card cannot be dismissed before the caller is ready. Step 7 enables
			// both buttons after starting its request.
			trans.FindChild(contentStr + "NextButtonTop").GetComponent<Button>().enabled = false;
			trans.FindChild(contentStr + "Panel/NextButton").GetComponent<Button>().enabled = false;

			trans.FindChild(contentStr + "Panel/Title/Text").GetComponent<Text>().text = cardName;
			trans.FindChild(contentStr + "Panel/ParamLeft/Rarity/Text").GetComponent<Text>().text = 
				(string)keyValueDic["text_rarity"] + ":"+(string)keyValueDic["rarity"];
			trans.FindChild(contentStr + "Panel/ParamLeft/Cost/Text").GetComponent<Text>().text = 
				(string)keyValueDic["text_cost"] + ":" + (string)keyValueDic["cost"];
			trans.FindChild(contentStr + "Panel/ParamLeft/Atk/Text").GetComponent<Text>().text = 
			    (string)keyValueDic["text_atk"] + ":" + (string)keyValueDic["atk"];
			trans.FindChild(contentStr + "Panel/ParamLeft/Hp/Text").GetComponent<Text>().text = 
				(string)keyValueDic["text_hp"] + ":" + (string)keyValueDic["hp"];
			trans.FindChild(contentStr + "Panel/ParamLeft/Accuracy/Text").GetComponent<Text>().text = 
			(string)keyValueDic["text_acc"] + ":" + (string)keyValueDic["acc"];
			// Unlike the other stats, the level line has no ":" between label and value.
			trans.FindChild(contentStr + "Panel/ParamRight/Lvl/Text").GetComponent<Text>().text = 
				keyValueDic["text_lvl"] + (string)keyValueDic["lvl"];
			trans.FindChild(contentStr + "Panel/ParamRight/Range/Text").GetComponent<Text>().text = 
				(string)keyValueDic["text_range"] + ":" + (string)keyValueDic["range"];
			trans.FindChild(contentStr + "Panel/ParamRight/Def/Text").GetComponent<Text>().text = 
				(string)keyValueDic["text_def"] + ":" + (string)keyValueDic["def"];
			trans.FindChild(contentStr + "Panel/ParamRight/Action/Text").GetComponent<Text>().text = 
				(string)keyValueDic["text_num"] + ":" + (string)keyValueDic["num"];
			trans.FindChild(contentStr + "Panel/ParamRight/Eva/Text").GetComponent<Text>().text = 
				(string)keyValueDic["text_eva"] + ":" + (string)keyValueDic["eva"];
			trans.FindChild(contentStr + "Panel/ParamLeft2/Price/Text").GetComponent<Text>().text = 
				(string)keyValueDic["text_price"] + ":" + (string)keyValueDic["price"];
			trans.FindChild(contentStr + "Panel/AtkPtn/Text").GetComponent<Text>().text = 
				(string)keyValueDic["text_pattern"] + ":" + (string)keyValueDic["pattern"] + "\n" + (string)keyValueDic["pattern_sub"];
			trans.FindChild(contentStr + "Panel/CardMessage/Text").GetComponent<Text>().text = cardComment;
			trans.FindChild(contentStr + "Panel/NextButton/Text").GetComponent<Text>().text = (string)keyValueDic["txt_next"];


		}



		#region USER_REG




		/// <summary>
		/// Shows the spinner and sends the call sign as a POST to player/update_name under the
		/// request key "update_nickname", then polls for the reply. The spinner stays up until
		/// WaitNickname hides it or Click's step 31 does.
		/// </summary>
		private IEnumerator UpdateNickname(string nickname)
		{
			spinnerDialog.Show();
			Debug.Log("UPDATE NICKNAME");

			string url = NetworkManager.GetUri("player/update_name");
			// Clears any earlier request under the same key, so a retry after a rejection starts
			// fresh.
			NetworkManager.ResetRequest("update_nickname");


			var nickname_dic = new Dictionary<string, string>();
			nickname_dic.Add("nickname", nickname);
			nickname_dic.Add("is_tutorial", "1");

			// The POST carries "nickname" and "is_tutorial"=1.
			NetworkManager.RequestPostHttp("update_nickname", url, nickname_dic);
			yield return StartCoroutine(WaitNickname());

		}

		/// <summary>
		/// Polls the "update_nickname" request once per frame until it finishes, times out or
		/// fails. Every path except a still-running request ends the loop.
		/// </summary>
		private IEnumerator WaitNickname()
		{
			bool loop = true;
			while (loop)
			{
				// A finished reply is parsed as JSON. Its "error" field must be 0, and its
				// "ng_lng" field must also be 0, for the name to be accepted.
				if (NetworkManager.CheckWwwAccessMode("update_nickname") == NetworkManager.Status.Finished)
				{
					WWW www = NetworkManager.GetWwwData("update_nickname");

					Debug.Log("WAIT NICKNAME " +callSign+" "+ www.text);
					// The reply must contain "error", and, when "error" is 0, also "ng_lng", or
					// the lookups below fail.
					IDictionary nickname_dic = (IDictionary)MiniJSON.Json.Deserialize(www.text);
					int error = System.Convert.ToInt32(nickname_dic["error"]);

					if (error == 0)
					{
						int ng_lng = System.Convert.ToInt32(nickname_dic["ng_lng"]);
						// On acceptance the call sign is stored and Click runs step 31 directly,
						// because lockFlag from step 30 is still set.
						if (ng_lng == 0)//NGワードは無いので登録OK
						{
							SystemData.SetPrologueCallSign(callSign);
							canTapFlag = true;

							Debug.Log("OK CALLSIGN "+ callSign);
							StartCoroutine (Click ());
						}
						else
						{
							spinnerDialog.Hide();
							// The server's "name" field is quoted in the message. The confirm
							// button is disabled, so only cancel is left and the user must
							// register again.
							var ng_reason = (string)nickname_dic["name"];
							confirmDialog.Detail = "'"+ng_reason+"'\n"+ keyValueDic["TUTORIAL_TXT_ERRORCALLSIGN"].ToString();

							confirmSetting.Enabled = false;

							confirmDialog.NegativeButtonSettings = confirmSetting;
							SetVisibilityConfirmDialog(1);

							Debug.Log("NG Word " + ng_reason);
						}
					}
					else
					{
						// A non-zero error code shows a retry message with the confirm button
						// disabled.
						spinnerDialog.Hide();
						confirmDialog.Detail = keyValueDic["TXT_ERROR_ERRORRETRY"].ToString();
						confirmSetting.Enabled = false;
						confirmDialog.NegativeButtonSettings = confirmSetting;
						SetVisibilityConfirmDialog(1);
					}
					NetworkManager.ResetRequest("update_nickname");
					loop = false;




				}
				else if (NetworkManager.CheckWwwAccessMode("update_nickname") == NetworkManager.Status.TimeOut)
				{
					// A timeout shows the localized timeout text in the same dialog and leaves the
					// user on the name screen.
					spinnerDialog.Hide();
					
					confirmDialog.Detail = LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_TIMEOUT",false,"Undefined");
					confirmSetting.Enabled = false;
					confirmDialog.NegativeButtonSettings = confirmSetting;
					SetVisibilityConfirmDialog(1);

					NetworkManager.ResetRequest("update_nickname");
					loop = false;
				}
				else if(NetworkManager.CheckWwwAccessMode("update_nickname") == NetworkManager.Status.Error)//Error
				{
					// A transport error goes to the global error handler and resets every request,
					// not just this one.
					networkError = true;
					spinnerDialog.Hide();

					spinnerDialog.Dismiss();

					Debug.Log ("TUTORIALNET ERROR1");
					Controller.OnError(Controller.ErrorType.NetworkCommunication);
					NetworkManager.ResetAllRequest();
					loop = false;
				}
				else
				{
					// Still pending, so the loop checks again on the next frame.
					yield return 0;
				}
			}
		}

		#endregion

		/// <summary>
		/// Sends a GET, or a POST when post is given, to the URI for url with param appended, and
		/// waits for it. With async false, a spinner is shown and taps are blocked until the reply
		/// arrives. The request key is "Tutorial" plus url, so two calls for the same url would
		/// share one key.
		/// </summary>
		private IEnumerator AjaxSend(string url, string param, bool async = true, Dictionary<string,string> post = null)
		{
			

			// Synchronous mode only. The spinner is skipped after an earlier network error.
			if(!async){

				if(!networkError){
					spinnerDialog.Show();
				}
				canTapFlag = false;
			}
			// param is appended as it is, so it must start with "&". For example,
			// "tutorial/guide/get_count" with "&count=10".
			string jumpurl = NetworkManager.GetUri(url) + param;
			Debug.Log("AjaxSend Start " + jumpurl);

			if (post == null)
			{
				NetworkManager.RequestHttp("Tutorial"+url, jumpurl);
			}
			else
			{
				NetworkManager.RequestPostHttp("Tutorial"+url, jumpurl, post);
			}

			bool break_flag = false;
			// Polls once per frame. Any status other than Finished, TimeOut or Error means the
			// request is still in flight.
			while (true)
			{
				switch (NetworkManager.CheckWwwAccessMode("Tutorial"+url))
				{
				case NetworkManager.Status.Finished:
					WWW www = NetworkManager.GetWwwData("Tutorial"+url);
					// Redirects are followed before the spinner is hidden, so a 307 chain still
					// counts as part of this call.
					yield return StartCoroutine(Redirect(www.responseHeaders, url, async));
					if (!async)
					{
						canTapFlag = true;
						spinnerDialog.Hide();
					}
					// Resets every request, not just this one, when this call completes.
					NetworkManager.ResetAllRequest();
					break_flag = true;
					break;
				// A timeout ends the flow with an error screen only in synchronous mode. In async
				// mode, taps are simply enabled again.
				case NetworkManager.Status.TimeOut:
					Debug.Log("Tutorial "+ url + " is TimeOut!!");
					if (!async)
					{
						networkError = true;
						spinnerDialog.Hide();


						spinnerDialog.Dismiss();

						Debug.Log ("TUTORIALNET TIMEOUT");
						Controller.OnError(Controller.ErrorType.NetworkTimeOut);
					}else{
						canTapFlag = true;
					}
						
					NetworkManager.ResetAllRequest();
					break_flag = true;
					break;
				// A transport error always raises the global communication error, whichever mode
				// is used.
				case NetworkManager.Status.Error:
					networkError = true;
					spinnerDialog.Hide();

					spinnerDialog.Dismiss();

					Debug.Log ("TUTORIALNET ERROR2");
					Controller.OnError(Controller.ErrorType.NetworkCommunication);
					NetworkManager.ResetRequest("Tutorial"+url);
					break_flag = true;
					break;
				}
				if (break_flag) {
					Debug.Log ("AJAX BREAK");
					break;
				}
				// Without this yield the loop would spin within one frame and the request could
				// never progress.
				yield return 0;


			}
		}

		/// <summary>
		/// Looks for the HTTP status line under the "NULL" key or, if that is missing, the "STATUS"
		/// key, and follows redirects from it. A response with neither key is not checked. In every
		/// case the original request key is reset afterwards.
		/// </summary>
		private IEnumerator Redirect(Dictionary<string, string> response, string srcurl, bool async)
		{
			if (response.ContainsKey("NULL"))
			{
				yield return StartCoroutine(RedirectProc(response, "NULL", srcurl, async));
			}
			else if (response.ContainsKey("STATUS"))
			{
				yield return StartCoroutine(RedirectProc(response, "STATUS", srcurl, async));
			}
			NetworkManager.ResetRequest("Tutorial"+srcurl);
		}

		/// <summary>
		/// Reads the code from the status line and follows 307 redirects one level per call. Each
		/// follow-up request gets its own key, for example "Tutorialtutorial/battle_winredirect0".
		/// redirect_count grows by one per nested call, so levels 0 to 4 each follow one redirect.
		/// A sixth 307 (level 5) stops with a request reset and redirectLoop set.
		/// </summary>
		private IEnumerator RedirectProc(Dictionary<string, string> response, string key, string srcurl, bool async, int redirect_count = 0)
		{
			bool break_flag = false;
			// For a status line such as "HTTP/1.1 307 Temporary Redirect", index 1 is "307". A
			// line without a space makes the parse below throw.
			string[] status = response[key].Split(' ');
			// Status codes other than 200 and 307 are only logged.
			if (redirect_count < REDIRECT_LIMIT)
			{
				switch (System.Convert.ToInt32(status[1]))
				{
				case 200:
					Debug.Log("NORMAL200!!!");
					break;
				case 307:
					Debug.Log("REDIRECT 307 count "+redirect_count+" src url "+ srcurl + " dest url "+ response["LOCATION"]);

					string location = response["LOCATION"];

					// The redirect target comes from the LOCATION header, which must be present on
					// a 307.
					NetworkManager.RequestHttp("Tutorial"+srcurl+"redirect"+redirect_count, location);
					while (true)
					{
						switch (NetworkManager.CheckWwwAccessMode("Tutorial"+srcurl+"redirect"+redirect_count))
						{
						case NetworkManager.Status.Finished:
							WWW www = NetworkManager.GetWwwData("Tutorial"+srcurl+"redirect"+redirect_count);
							// The nested response is read with the same header key as the first
							// one. Another 307 recurses one level deeper.
							if(www.responseHeaders[key].Split(' ')[1] == "307"){
								yield return StartCoroutine(RedirectProc(www.responseHeaders, key, srcurl, async, redirect_count+1));
							}
							else
							{
								Debug.Log("END REDIRECT " + redirect_count +www.responseHeaders[key]+ " "+location);
								// A redirect chain ending at a URL containing "session_error" is
								// treated as a communication error.
								if(location.Contains("session_error"))
								{
									networkError = true;
									spinnerDialog.Hide();

									spinnerDialog.Dismiss();

									Controller.OnError(Controller.ErrorType.NetworkCommunication);
								}
							}
							break_flag = true;
							break;
						// Timeout handling mirrors AjaxSend: an error screen in synchronous mode,
						// or re-enabled taps in async mode.
						case NetworkManager.Status.TimeOut:
							Debug.Log("Tutorial "+ srcurl + " is TimeOut Redirect Count "+ redirect_count);
							if (!async)
							{
								networkError = true;
								spinnerDialog.Hide();

								spinnerDialog.Dismiss();

								Controller.OnError(Controller.ErrorType.NetworkTimeOut);
							}else{
								canTapFlag = true;
							}
							NetworkManager.ResetAllRequest();
							break_flag = true;
							break;
						// A transport error on a redirect always raises the global error and
						// resets all requests.
						case NetworkManager.Status.Error:
							networkError = true;
							spinnerDialog.Hide();

							spinnerDialog.Dismiss();

							Controller.OnError(Controller.ErrorType.NetworkCommunication);
							NetworkManager.ResetAllRequest();
							break_flag = true;
							break;
						}
						if (break_flag) break;
						yield return 0;
					}
					break;
				default:
					Debug.Log("no touch status code");
					break;
				}
			}
			else//リダイレクトループ
			{
				// Depth limit reached. Only the flag is recorded, and no error screen is shown
				// here.
				NetworkManager.ResetAllRequest();
				redirectLoop = true;
			}
		}





		/// <summary>
		/// Polls the start animation each frame until layer 0 has played past its end
		/// (normalizedTime above 1). It then enables taps, hides the start panel and shows the
		/// first dialog line with a twinkle on phase 1.
		/// </summary>
		private IEnumerator EndProcess(Animator anim){
			while (true)
			{
				AnimatorStateInfo animInfo = anim.GetCurrentAnimatorStateInfo(0);

				// normalizedTime counts completed loops, so a value above 1 means the first full
				// play has ended.
				if(animInfo.normalizedTime > 1f){




					prologueStartEndFlag = true;
					PrologueStartObj.SetActive(false);
					// Sets the typewriter delay to 0.1 before the first line is written.
					DialogTextWriter.SetInterval (0.1f);	

					DialogTextWriter.SetText((string)storyDic["2-4"]);
						ProgressEpisode(0);
						break;
				}

				yield return 0;
			}

		}

		/// <summary>
		/// Highlights phase label num (0 to 4) and resets the other four. When flag is true, it
		/// also moves the twinkle animation to that label and replays it from the start. Values
		/// outside 0 to 4 throw, because both arrays hold five entries.
		/// </summary>
		private void ProgressEpisode(int num, bool flag = true)
		{
			for (var i = 0; i < ProgressTextArray.Length; i ++) 
			{
				ProgressTextArray[i].color = TEXT_COLOR_01;
				ProgressTextArray[i].GetComponent<Shadow>().enabled = false;
			}
			// For example, ProgressEpisode(2) colours label "3" with TEXT_COLOR_03, enables its
			// shadow and plays the twinkle at twinklePos[2].
			ProgressTextArray[num].color = TEXT_COLOR_03;
			ProgressTextArray[num].GetComponent<Shadow>().enabled = true;
			if (flag)
			{
				TwinkleAnim.GetComponent<RectTransform>().anchoredPosition = twinklePos[num];
				// Rebind resets the animator so that "Twinkle" plays from the beginning even if it
				// was already playing.
				TwinkleAnim.Rebind();
				TwinkleAnim.Play("Twinkle");
			}
		}


		/// <summary>
		/// Locks taps and runs the stored launch string through the custom-scheme handler. The
		/// scene is then resumed through the callback embedded in that string.
		/// </summary>
		private void PlayFlash(string key)
		{
			canTapFlag = false;
			lockFlag = true;
			// key must be one of the three keys added in InitializeJson, or the lookup throws.
			CustomSchemeEventHandler.Invoke (jsonDic [key]);
		}


		/// <summary>
		/// Synchronous POST to battle/battle_do with the tutorial query parameters and a boss_id of
		/// 1000.
		/// </summary>
		private IEnumerator BattleDo()
		{
			string url = "battle/battle_do";
			string param = "&rival_id=-1&item_id=0&help_id=&is_tutorial=1";
			bool async = false;
			var post = new Dictionary<string, string>();

			post.Add("boss_id","1000");

			yield return StartCoroutine(AjaxSend(url, param, async, post));
		}

		#region MOVIE
		/// <summary>
		/// モービー再生
		/// </summary>
		/// <param name="rawVideoName">モービー名</param>
		private IEnumerator waitForEndOfVideo(object rawVideoName)
		{


			// Non-string or empty arguments end the coroutine at once, without playing anything.
			string videoName = rawVideoName as string;
			if (string.IsNullOrEmpty(videoName))
			{
				yield break;
			}
			// For example, "OP1" becomes "Movie/OP1.mp4", played from the path handed to Handheld.
			string moviePath = string.Format("Movie/{0}.mp4", videoName);
			// On handheld platforms this call pauses the player until the movie ends or, with
			// CancelOnInput, until the user touches the screen.
			Handheld.PlayFullScreenMovie(moviePath, Color.black, FullScreenMovieControlMode.CancelOnInput,FullScreenMovieScalingMode.AspectFit);

			// Waits for the end of a frame and then one more frame, so the next movie or the rest
			// of Start runs after playback has returned.
			yield return new WaitForEndOfFrame();
				yield return null;
		}


		#endregion


		/// <summary>
		/// Waits one frame, loads a texture from Resources under "2DImage/", wraps it in a
		/// full-size sprite, and sets it on the Image found by path. The spinner is hidden
		/// afterwards, and LayerObj is left active or inactive according to layerflag.
		/// </summary>
		private IEnumerator LoadGraphic(string filename, bool layerflag, string imagepath)
		{
			// The one-frame wait lets panels activated by the caller become active before
			// GameObject.Find, which finds only active objects.
			yield return 0;


			spinnerDialog.Show();
			Debug.Log ("2DImage/"+filename);
			// A missing resource, or one that is not a Texture2D, gives null, and the width access
			// below then throws.
			Texture2D tex = Resources.Load("2DImage/"+filename) as Texture2D;

			// A zero pivot puts the sprite origin at the bottom-left corner of the texture.
			Sprite sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);


			GameObject.Find(imagepath).GetComponent<Image>().sprite = sp;

			spinnerDialog.Hide();

			// Callers pass true to keep LayerObj visible, as in step 22, or false to hide it after
			// the image loads.
			LayerObj.SetActive(layerflag);

		}

		/// <summary>
		/// Logs whether a file exists at the given path. Nothing else depends on the result.
		/// </summary>
		private void CheckFileExists(string filepath)
		{
			if (System.IO.File.Exists(filepath))
			{
				Debug.Log (filepath + "\nFile Exists!!");
			}
			else
			{
				Debug.Log (filepath + "\nFile does not Exist...");
			}
		}

		/// <summary>
		/// Loads a text resource by path, without an extension, and returns its contents. A missing
		/// asset makes the cast yield null and the text access throw.
		/// </summary>
		private string ReadTextData(string filepath)
		{
			TextAsset csvFile = Resources.Load(filepath, typeof(TextAsset)) as TextAsset;

			return csvFile.text;
		}

	}
}
