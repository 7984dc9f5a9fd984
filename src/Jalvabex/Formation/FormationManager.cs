/*
 * Runs the card formation screen. Start reads a JSON parameter block into variableDic, builds card
 * objects and grid blocks from it, and loads thumbnails through AssetBundleManager; once every
 * counted image is in, CompleteLoadImage places the saved deck and starts the list refresher. Deck
 * state lives in static fields, chiefly the numbered Grid/Deck blocks in
 * blockDeckFormationBlockDic, which RemoveCard, LoadDeckProc, ClearDeck and CalcDeck read and
 * write, while the per-size grid blocks only mirror it on screen. Saving and loading send
 * NetworkManager requests that coroutines poll frame by frame, and a local copy of the deck stays
 * in SystemData until the server confirms a save. PostProcess resets the statics and, after a
 * successful save, leaves through the callback URL.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Jalvabex;
using Jalvabex.AssetBundles;
using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.Localizations;
using Jalvabex.Apps;

namespace Jalvabex.Formation {
/// <summary>
/// MonoBehaviour on the screen root. The pointer handlers decide whether a press on a card ends as
/// a tap or turned into a scroll, and most other public members are driven by UI callbacks wired up
/// during Start.
/// </summary>
public class FormationManager : MonoBehaviour, IPointerDownHandler, IDropHandler {
	//レイアウト
	public static Dictionary<FormationDefine.CardSize, BlockList> blockDic = null;
	/// <summary>
	/// Holds the blocks of one card size's grid layer and their colliders, both in the same child
	/// order, so index k of the two lists refers to the same block.
	/// </summary>
	public class BlockList {
		public List<BoxCollider2D> ColliderList = null; //配置できるコライダーリスト
		public List<FormationBlock> FormationBlockList = null; //配置できるFormationBlockリスト
		public BlockList ()
		{
			ColliderList = new List<BoxCollider2D>();
			FormationBlockList = new List<FormationBlock>();
		}
	}
	// 決めた場所のブロック（協力機は８左上、ユニットは12左上に設定)
	private static Transform blockDeck = null;
	/// <summary>
	/// Deck blocks keyed "Block1" to "BlockN", where N is DECK_MAX. They hold the deck itself:
	/// formationCard sits on a card's anchor block, and vehicleSetFlag and deckIndex are set on
	/// every block a multi-block card covers.
	/// </summary>
	public static Dictionary<string, FormationBlock> blockDeckFormationBlockDic;
	// カード情報
	private static Dictionary<string, FormationCard> cardDic;
	// 生成されるカード情報
	private static List<FormationCard> formationCardList;
	/// <summary>
	/// Partitions of formationCardList by card type, filled once by SeparateCardList. Sorting and
	/// filtering read these lists and reparent their cards into the visible list.
	/// </summary>
	private List<FormationCard> characterList,vehicleList,stackList;
	// カード一覧したにあるカード保管場所
	private Transform invisibleTransform;
	// カード一覧部分
	private RectTransform contentRTransform;
	// カード情報生成
	public static FormationDefine.CardInfo cardInfo;
	/// <summary>
	/// One display holder per info dialog, bound by InitializeInfoDialog. AssignCardInfo points
	/// cardInfo at the holder for the card's type, so static helpers such as SetStackParam write to
	/// whichever dialog is current.
	/// </summary>
	private static FormationDefine.CardInfo characterCardInfo,vehicleCardInfo,stackCardInfo;
	//カード情報ダイアログ表示情報
	public static FormationDefine.DispCardInfo DispCardInfoFlag;
	//指先追従画像
	public static RectTransform FingerFollowObject;
	public static Image FingerFollowImage;
	//カード情報表示アニメーション
	public static Animator CardInfoAnim;
	/// <summary>
	/// AssignCardInfo switches CardInfoAnim among the first three. LayerCardListAnim dims the card
	/// list while a dialog is open.
	/// </summary>
	private static Animator CharacterInfoAnim,VehicleInfoAnim,StackInfoAnim,LayerCardListAnim;
	//下段グリッド背景レイヤー
	private static Image LayerParamImage;
	private Animator LayerAllAnim,LayerGridAnim,LayerFooterAnim;
	//デッキフォーカス画像
	public static Sprite[] DeckFocus;
	public static List<GameObject> collisionList;
	//選択中のカード
	public static FormationCard SelectedCard;
	//デッキ合計値
	private static Text[] paramText,paramOldText;
	//判定レイヤー
	private FormationCard touchCard;
	/// <summary>
	/// Number of thumbnail loads still outstanding at start-up. LoadImage decrements it, and the
	/// call that brings it to zero runs CompleteLoadImage.
	/// </summary>
	public int imageLoadCount;
	//デッキコスト合計
	private static int costTemp;
	/// <summary>
	/// Target of the value tweens in CalcDeck, which call UpdateDeckAtk, UpdateDeckDef and
	/// UpdateDeckCost on it by name on each update.
	/// </summary>
	public static GameObject thisGameObject;
	/// <summary>
	/// Set at the end of Start. Until then LateUpdate returns at once, because contentRTransform is
	/// not yet assigned.
	/// </summary>
	private bool isAvailable = false;
	//コストオーバフラグ
	private static bool costOverFlag = false;
	/// <summary>
	/// Current mode of the per-card info text. DisplayCardInfoText advances it one step per call
	/// and wraps it to NONE when it reaches LENGTH.
	/// </summary>
	private FormationDefine.CardInfoDisplay cardInfoDisplay;
	//ソートと検索ウィンドウ
	private Transform FilterWindow,SortWindow,TypeWindow;
	//ソートと検索ウィンドウトグル
	private Toggle SortToggle,FilterToggle,TypeToggle;
	//タイムアウト画像
	private static Texture2D TimeOutTexture;
	private GameObject noCardObj;
	//ウィンドウ描画フラグ
	private bool postProcessFlag = false;
	//カード一覧スクロール非描画判定用
	private List<ScrollCard> scrollCardCacheList = new List<ScrollCard>();
	/// <summary>
	/// Runs parallel to scrollCardCacheList: the title image of each card's info overlay, enabled
	/// only while the info mode is not NONE.
	/// </summary>
	private List<Image> cardInfoImageCache = new List<Image>();
	/// <summary>
	/// Vertical scroll distance that LateUpdate has accumulated since DisplayProc last refreshed
	/// visibility. DisplayProc refreshes once its magnitude passes UPDATE_CARD_LIST_LENGTH and then
	/// sets it back to zero.
	/// </summary>
	private float scrollCardUpdateValue = 0;
	/// <summary>
	/// Content y position seen on the previous LateUpdate, used to work out each frame's scroll
	/// delta.
	/// </summary>
	private float scrollCardUpdateOldValue = 0;
	//カード情報テキスト
	private string[] cardInfoText = new string[]{"lvl_text","cost_text","atk_text","def_text","range_text","skill_text"};
	/// <summary>
	/// Content of the character dialog. AssignCardInfo resets its anchoredPosition to (0,20) each
	/// time a character is shown.
	/// </summary>
	private static RectTransform characterInfoContent;

	// 新編成画面ダイアログ
	private Dialog saveDialog,loadDialog,cautionDialog,errorDialog,templateDialog,templateListDialog;
	private AlertDialog timeOutDialog = null;
	private SpinnerDialog spinnerDialog = null;
	private Button cautionDialogYesButton,cautionDialogNoButton;
	private Text cautionDialogText1;

	/// <summary>
	/// LateUpdate sets this once the pointer has moved more than FormationDefine.LimitMove on
	/// either axis after pressing a card. OnDrop then skips EndTouch and clears the flag.
	/// </summary>
	public bool scrollFlag;

	/// <summary>
	/// Both URLs are overwritten from the variable block in LoadCardData. PostProcess(true) loads
	/// callBackUrl, and the back-button caution dialog loads callBackCancelUrl.
	/// </summary>
	[SerializeField] private string callBackUrl = string.Empty;
	[SerializeField] private string callBackCancelUrl = string.Empty;
	//プレイヤーデッキー取得・保存URL
	private string deckFieldSaveUrl = string.Empty;
	private string deckFieldLoadUrl = string.Empty;
	//ユニット出撃数
	public static Dictionary<FormationDefine.CardSize,int[]> vehicleBlockIncrementalDic;
	//テンプレート名
	private string[] templateNameArray = new string[3];
	//保存ボタンＵＩ
	public Button saveButton;
	/// <summary>
	/// True while a card info dialog is shown. ShowCardInfo sets it and HideCardInfo clears it.
	/// </summary>
	public static bool DispCardInfoDialog = false;
	/// <summary>
	/// Tab labels in the order card, stack, vehicle. SortDialogExec indexes this array with the
	/// number of the selected type toggle.
	/// </summary>
	private string[] cardTypeArray;
	//スタックカード編成数
	private static Text stackNumText;
	/// <summary>
	/// Maximum shown after the stack count, for example "12 / 30" when stack_num_max is 30.
	/// </summary>
	private static string stackNumMaxAll;

	/// <summary>
	/// Whole deserialized parameter object; variableDic is its "variable" entry. Nearly every
	/// label, card field and URL is read from variableDic by key. An absent key reads as null
	/// through the non-generic indexer, and LoadCardData relies on that to find the last card.
	/// </summary>
	private IDictionary allDic;
	private IDictionary variableDic;
	/// <summary>
	/// Decides whether DisplayProc shows the info overlay again on a card that comes back into
	/// view.
	/// </summary>
	public bool CardInfoTextDispFlag = true;

	//前回のデッキ合計値
	private static int oldAtk;
	/// <summary>
	/// Totals from the previous CalcDeck call. The header's delta texts show the new totals minus
	/// these values.
	/// </summary>
	private static int oldDef;
	private static int oldCost;

	/// <summary>
	/// realtimeSinceStartup when Start began. It is logged with the elapsed time once loading
	/// completes.
	/// </summary>
	public float processTime;
	/// <summary>
	/// Optional labels read from tap_text and drag_text. They stay null when the variable block
	/// lacks those keys.
	/// </summary>
	public static string TapString;
	public static string DragString;



	//JSONファイルパス
	public string jsonPath = string.Empty;
	/// <summary>
	/// Filled by ReadTextData from a text asset under Resources/Json/Formation/.
	/// </summary>
	private string jsonCode = string.Empty;





	/// <summary>
	/// Pointer position at the last OnPointerDown. LateUpdate measures the scroll-versus-tap
	/// distance from this point.
	/// </summary>
	private Vector3 mouseFirstPos = Vector3.zero;



	/// <summary>
	/// Screen width divided by 320, set in Start; a 640-pixel-wide screen gives 2. It is -1 until
	/// then.
	/// </summary>
	public static float dragRatio = -1;



	// ヘッダーデッキプレイヤーパワー値
	private static string costMax = string.Empty;

	//カード情報デバッグテキスト
	public static string InfoBlock = string.Empty;

	/// <summary>
	/// Localized text shown over a list card's ForeGround once the card is placed in the deck, read
	/// from caution_setup_text in Start.
	/// </summary>
	private static string installedString = string.Empty;
	/// <summary>
	/// Card type of the open info dialog, or NONE. When the next card's type differs,
	/// AssignCardInfo hides the open dialog first.
	/// </summary>
	public static FormationDefine.CardType prevInfoDialog = FormationDefine.CardType.NONE;
	/// <summary>
	/// While true, the next CalcDeck writes plain totals, with no deltas, tweens or cost-over
	/// check, and then clears the flag.
	/// </summary>
	public static bool calcDeckFirst = true;
	/// <summary>
	/// Caution case 8 combines these texts when a save is refused. costOverText joins two variable
	/// entries with a line break.
	/// </summary>
	public static string costOverText = string.Empty;
	public static string stackOverText = string.Empty;

	/// <summary>
	/// Tears the screen down at most once. It dismisses every dialog, empties and nulls the static
	/// state, stops all coroutines, and with flag true loads callBackUrl. Static fields outlive
	/// this component and would otherwise keep references to this scene's objects. Callers that
	/// pass false then load another URL or report an error themselves.
	/// </summary>
	private void PostProcess(bool flag) {
		// postProcessFlag turns any later call into a no-op, so a second call from another path
		// does nothing.
		if (postProcessFlag) return;
		postProcessFlag = true;
		InfoBlock = string.Empty;

		Debug.Log("POST Process");

		//ダイアログ破棄
		saveDialog.Dismiss();
		loadDialog.Dismiss();
		cautionDialog.Dismiss();
		errorDialog.Dismiss();
		templateDialog.Dismiss();

		// These collections are cleared rather than nulled; InitializeStaticObject creates new
		// ones on the next Start.
		blockDeckFormationBlockDic.Clear();
		vehicleBlockIncrementalDic.Clear();
		blockDic.Clear();
		cardDic.Clear();
		formationCardList.Clear();
		collisionList.Clear();
		DispCardInfoFlag = FormationDefine.DispCardInfo.None;

		blockDeck = null;

		stackCardInfo = null;
		vehicleCardInfo = null;
		characterCardInfo = null;
		cardInfo = null;

		LayerParamImage = null;
		LayerCardListAnim = null;
		StackInfoAnim = null;
		VehicleInfoAnim = null;
		CharacterInfoAnim = null;
		CardInfoAnim = null;

		FingerFollowObject = null;
		FingerFollowImage = null;

		DeckFocus = null;
		SelectedCard = null;

		paramOldText = null;
		paramText = null;
		thisGameObject = null;

		costTemp = 0;
		costMax = string.Empty;
		costOverFlag = false;
		prevInfoDialog = FormationDefine.CardType.NONE;

		DispCardInfoDialog = false;

		timeOutDialog.Dismiss();
		spinnerDialog.Dismiss();

		oldAtk = oldDef = oldCost = 0;

		// Stops the polling coroutines started on this component, such as image loads, DisplayProc
		// and the save and load waits, before the screen is left.
		StopAllCoroutines();


		//編成終了後
		if (flag) Controller.LoadUrl(callBackUrl,null,true);
	}

	private void Awake() {
	}

	/// <summary>
	/// Builds the whole screen in one frame, and the order matters. InitializeStaticObject must run
	/// before anything fills the static collections. blockDeck must be found before the deck
	/// dictionary is built. paramText and costMax must exist before the first CalcDeck.
	/// LoadCardData must run before the scroll cache is built from the content's children.
	/// </summary>
	IEnumerator Start() {
		// Marks the app as busy. CompleteLoadImage ends this with Controller.EndProcessing.
		Controller.StartProcessing();

		LogManager.AddLog(LogManager.LogType.AllClientProcessing,"Formation");
		processTime = Time.realtimeSinceStartup;
		Application.targetFrameRate = 60;


		string paramsjson = (string)Controller.SceneParams["json"];
		Debug.Log("params " + paramsjson);
		allDic = (IDictionary)MiniJSON.Json.Deserialize(paramsjson);
		variableDic = (IDictionary)allDic["variable"];
		
		Debug.Log("INITIALIZE START!!!!!!");

		//エラーウィンドウ
		spinnerDialog = SpinnerDialog.Create();
		// Time-out alert with only the positive button enabled and no close button. The save and
		// load waits show it.
		timeOutDialog = AlertDialog.Create();
		timeOutDialog.Title = Localization.StringConsts.Error;
		timeOutDialog.Detail = LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_TIMEOUT",false,"Undefined");
		timeOutDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true,Localization.StringConsts.OK,null,"se_sys_menu_entr");
		timeOutDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false,string.Empty,null,"se_sys_menu_entr");
		timeOutDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(false,string.Empty,null,"se_sys_menu_entr");
		timeOutDialog.CloseButtonEnabled = false;
		// Fallback thumbnail for cards whose bundle timed out, failed or was never requested.
		TimeOutTexture = (Texture2D)Resources.Load(FormationDefine.TIME_OUT_TEXTURE);

		//スタックカード
		GameObject.Find("CardListSelectBox/StackNum/Title").GetComponent<Text>().text = variableDic["stack_num_header_text"].ToString();
		stackNumText = GameObject.Find("CardListSelectBox/StackNum/Text").GetComponent<Text>();
		stackNumText.transform.parent.gameObject.SetActive(false);
		stackNumMaxAll = variableDic["stack_num_max"].ToString();
		
		noCardObj = GameObject.Find("Content/NoCard");
		noCardObj.SetActive(false);

		//コンテンツ部分
		contentRTransform = GameObject.Find("CardList/Content").GetComponent<RectTransform>();
		invisibleTransform = GameObject.Find("Content/Invisible").transform;
		// Seeded so that the first LateUpdate delta is zero.
		scrollCardUpdateOldValue = contentRTransform.anchoredPosition.y;

		SortWindow = GameObject.Find("SortWindow").transform;
		FilterWindow = GameObject.Find("FilterWindow").transform;
		TypeWindow = GameObject.Find("TypeWindow").transform;
		SortWindow.gameObject.SetActive(false);
		FilterWindow.gameObject.SetActive(false);
		TypeWindow.gameObject.SetActive(false);

		TypeToggle = GameObject.Find("CardListSelectBox/SortFilterWrap/TypeWrap").GetComponent<Toggle>();
		SortToggle = GameObject.Find("CardListSelectBox/SortFilterWrap/SortWrap").GetComponent<Toggle>();
		FilterToggle = GameObject.Find("CardListSelectBox/SortFilterWrap/FilterWrap").GetComponent<Toggle>();

		// Replaces each key in cardInfoText with its localized value in place. Afterwards the
		// entries are the LV, COST, ATK, DEF, RANGE and SKILL labels, in that order.
		for (int i = 0;i < cardInfoText.Length;i++) {
			cardInfoText[i] = (string)variableDic[cardInfoText[i]];
		}
		installedString = (string)variableDic["caution_setup_text"];
		if (variableDic.Contains("tap_text")) {
			TapString = (string)variableDic["tap_text"];
		}
		if (variableDic.Contains("drag_text")) {
			DragString = (string)variableDic["drag_text"];
		}


		//各種初期化
		InitializeStaticObject();

		InitializeBlockDic();

		thisGameObject = gameObject;

		// Must run after InitializeStaticObject has created the dictionary, and before anything
		// looks up covered blocks.
		SetVehicleBlockIncremental();

		blockDeck = GameObject.Find("Grid/Deck").transform;

		//デッキンブロック
		InitializeDeckFormationBlockDic();

		dragRatio = (Screen.width) / 320f;

		//指先画像取得
		FingerFollowObject = GameObject.Find("FingerFollowObject").GetComponent<RectTransform>();
		FingerFollowImage = FingerFollowObject.GetComponent<Image>();
		//カード情報取得
		CharacterInfoAnim = GameObject.Find("CharacterInfo").GetComponent<Animator>();
		VehicleInfoAnim = GameObject.Find("VehicleInfo").GetComponent<Animator>();
		StackInfoAnim = GameObject.Find("StackInfo").GetComponent<Animator>();
		CardInfoAnim = CharacterInfoAnim;
		characterInfoContent = CharacterInfoAnim.transform.FindChild("Mask/Content").GetComponent<RectTransform>();
		//レイヤー取得
		LayerAllAnim = GameObject.Find("Content/LayerAll").GetComponent<Animator>();
		LayerGridAnim = GameObject.Find("Header/GridLayer").GetComponent<Animator>();
		LayerFooterAnim = GameObject.Find("Footer/LayerFooter").GetComponent<Animator>();
		LayerCardListAnim = GameObject.Find("Content/LayerCardList").GetComponent<Animator>();
		LayerParamImage = GameObject.Find("Content/LayerParam").GetComponent<Image>();
		//カード情報アニメーション速度適用
		CharacterInfoAnim.speed = StackInfoAnim.speed = VehicleInfoAnim.speed = FormationDefine.AnimSpeed;
		LayerAllAnim.speed = LayerFooterAnim.speed = LayerCardListAnim.speed = LayerGridAnim.speed = FormationDefine.AnimSpeed;

		// Loads DeckFocus1 to DeckFocus3 into indexes 0 to 2. A missing texture leaves tex null,
		// and tex.width then throws.
		for (int i = 1;i <= 3;i++) {
			Texture2D tex = (Texture2D)Resources.Load("2DImage/Formation/DeckFocus" + i);
			DeckFocus[i - 1] = Sprite.Create(tex,new Rect(0,0,tex.width,tex.height),new Vector2(0,0));
		}

		//デッキパラメーターの初期化
		Transform param_tr = GameObject.Find("Header/Param").transform;
		// Index 0 is ATK, 1 is DEF and 2 is COST in both rows. CalcDeck and the UpdateDeck
		// callbacks depend on this order.
		paramText[0] = param_tr.FindChild("AtkValue").GetComponent<Text>();
		paramText[1] = param_tr.FindChild("DefValue").GetComponent<Text>();
		paramText[2] = param_tr.FindChild("CostValue").GetComponent<Text>();
		param_tr = GameObject.Find("Header/ParamOld").transform;
		paramOldText[0] = param_tr.FindChild("AtkValue").GetComponent<Text>();
		paramOldText[1] = param_tr.FindChild("DefValue").GetComponent<Text>();
		paramOldText[2] = param_tr.FindChild("CostValue").GetComponent<Text>();

		// AssignJsonData also restores the saved sort toggle and reads the three template names
		// that the save dialogs use.
		AssignJsonData();
		//カード情報ダイアログ初期化
		InitializeInfoDialog();

		//カードデータ読み込み表示
		LoadCardData();

		//デッキダイアログ初期化
		InitializeDialog();

		// Shows the cost cap next to the current cost, for example "/  50". costMax was set inside
		// LoadCardData.
		GameObject.Find("Header/Param").transform.FindChild("CapValue").GetComponent<Text>().text = "/  " + costMax;

		//スクロールオブジェクト格納
		for (int i = 0;i < contentRTransform.childCount;i++) {
			// Caches one ScrollCard per child of the list content, so DisplayProc can toggle
			// visibility without repeated lookups. Each child needs CardImage, Info, Spinner and
			// Info/Image children; otherwise FindChild returns null and this throws.
			scrollCardCacheList.Add(new ScrollCard(
				contentRTransform.GetChild(i).FindChild("CardImage").GetComponent<Image>(),
				contentRTransform.GetChild(i).FindChild("Info").gameObject,
				contentRTransform.GetChild(i).FindChild("Spinner").gameObject
			));
			cardInfoImageCache.Add(contentRTransform.GetChild(i).FindChild("Info/Image").GetComponent<Image>());
		}

		// The device back button always opens the cancel confirmation rather than leaving the
		// screen directly.
		Controller.OnBackPressed += () => {
			SetVisibilityCautionDialog(7);
		};

		// From here on, LateUpdate tracks scroll and drag distance.
		isAvailable = true;

		yield return null;
	}

	//トグルPanelの表示
	private void PanelToggle(Toggle toggle, int number) {
		// Each change resizes the skill or ability text wrap under DetailBottom<number> in
		// whichever dialog CardInfoAnim points to at that moment: the height offset is -51 when on
		// and 0 when off.
		toggle.onValueChanged.AddListener((value) => {
			RectTransform rtr = CardInfoAnim.transform.FindChild("Mask/Content/SkillAbility/DetailBottom" + number + "/TextValue/Wrap").GetComponent<RectTransform>();
			if (value) {
				rtr.sizeDelta = new Vector2(2,-51);
			}
			else {
				rtr.sizeDelta = new Vector2(2,0);
			}
		});
	}


	//ソートと絞り込みウィンドウイベント
	public void SortWithToggle() {
		// Closes all three option windows and their overlay before re-sorting. SortDialogExec also
		// switches the three toggles off.
		SortWindow.gameObject.SetActive(false);
		TypeWindow.gameObject.SetActive(false);
		FilterWindow.gameObject.SetActive(false);
		LayerGridAnim.Play("Hide");
		LayerFooterAnim.Play("Hide");
		StartCoroutine(SortDialogExec());
	}


	//カードブロック周り
	public static void RemoveCard(FormationBlock block_collision) {
		// Clears one placed card. block_collision is the grid-layer block that shows the card, and
		// the deck block with the same name carries the deck state. block_collision.formationCard
		// must still be set on entry, because every branch below reads it. Both blocks lose the
		// card only at the end, followed by CalcDeck.
		Debug.Log("remove card " + block_collision.transform.parent.name + "/" + block_collision.name);
		FormationBlock block_deck = blockDeckFormationBlockDic[block_collision.name];

		// Hides the card image, focus highlight and range label first.
		SetCollisionBlockImage(ref block_collision,null);
		//デッキとユニットか協力機の削除処理別々に行う
		//協力機
		if (block_collision.formationCard.size == FormationDefine.CardSize._11) {
			block_deck.deckIndex = -1;
			block_deck.vehicleSetFlag = false;

			if (block_collision.formationCard.is_leader) {
				if (block_collision.leaderObj != null) block_collision.leaderObj.SetActive(false);
			}

			if (block_collision.formationCard.card_type == FormationDefine.CardType.STACK) {
				// Returns this block's copies to stock. For example, with 12 copies here and 8 on
				// another block, in_field drops from 20 to 8.
				block_collision.formationCard.stack_in_field_num -= block_collision.formationCard.stackBlockDic[block_collision.name];
				block_collision.formationCard.stackBlockDic.Remove(block_collision.name);
				//デッキブロックのテキスト無効化
				block_collision.StackText.transform.parent.gameObject.SetActive(false);
			}
		}
		//ユニット
		else {
			// block_deck.deckIndex must still hold the anchor number here, because SetVehicleFlag
			// adds the offsets to it before resetting it to -1.
			SetVehicleFlag(block_deck,block_deck.formationCard,-1);
		}

		// Resets the list card's overlay, and for a stack its count label to the owned total. The
		// next statement corrects that label for copies still placed elsewhere.
		SetInstalledCard(block_collision.formationCard,null);

		if (block_collision.formationCard != null && block_collision.formationCard.card_type == FormationDefine.CardType.STACK) {
			// Shows the copies left: owned minus those still placed, for example 30 - 8 = 22.
			block_collision.formationCard.StackObj.transform.FindChild("Text").GetComponent<Text>().text =
				(block_collision.formationCard.stack_have_num - block_collision.formationCard.stack_in_field_num).ToString();
		}

		if (block_collision.EventPObj != null) block_collision.EventPObj.SetActive(false);
		if (block_collision.PilotObj != null) block_collision.PilotObj.SetActive(false);
		if (block_collision.leaderObj != null) block_collision.leaderObj.SetActive(false);

		block_collision.formationCard = null;
		block_deck.formationCard = null;

		CalcDeck();
	}

	/// <summary>
	/// Marks (index not -1) or frees (index -1) the deck blocks that a multi-block card covers. The
	/// covered blocks are found from block_deck.deckIndex plus the size's offsets, so deckIndex
	/// must already hold the anchor number on entry; it is overwritten only after the loop. For
	/// example, a _22 card anchored at Block3 with deckIndex 3 and index 3 marks Block3, 4, 9 and
	/// 10.
	/// </summary>
	public static void SetVehicleFlag(FormationBlock block_deck, FormationCard card, int index) {
		bool flag = (index != -1) ? true : false;
		int[] block_tmp = vehicleBlockIncrementalDic[card.size];

		FormationBlock block_vehicle_sub = null;
		block_deck.vehicleSetFlag = flag;
		for (int i = 0;i < block_tmp.Length;i++) {
			block_vehicle_sub = blockDeckFormationBlockDic[("Block" + (block_deck.deckIndex + block_tmp[i]))];
			block_vehicle_sub.vehicleSetFlag = flag;
			block_vehicle_sub.deckIndex = index;
		}
		block_deck.deckIndex = index;
	}

	//画像を設定後非表示
	public static void SetCollisionBlockImage(ref FormationBlock block_collision,Sprite sprite) {
		// A null sprite hides the card image and range label, and any sprite shows both. The focus
		// highlight is always switched off. The ref parameter is only read.
		bool flag = (sprite != null) ? true : false;
		block_collision.cardImage.enabled = flag;
		block_collision.focusImage.enabled = false;
		block_collision.RangeText.transform.parent.gameObject.SetActive(flag);
		block_collision.cardImage.sprite = sprite;
	}

	/// <summary>
	/// Allocates every static collection. Start calls this first on each screen load, so the later
	/// steps begin with empty lookups.
	/// </summary>
	void InitializeStaticObject() {
		blockDic = new Dictionary<FormationDefine.CardSize,BlockList>();
		blockDeckFormationBlockDic = new Dictionary<string,FormationBlock>();
		cardDic = new Dictionary<string,FormationCard>();
		formationCardList = new List<FormationCard>();
		characterList = new List<FormationCard>();
		vehicleList = new List<FormationCard>();
		stackList = new List<FormationCard>();
		DeckFocus = new Sprite[3];
		collisionList = new List<GameObject>();
		paramText = new Text[3];
		paramOldText = new Text[3];
		vehicleBlockIncrementalDic = new Dictionary<FormationDefine.CardSize,int[]>();
	}

	/// <summary>
	/// Offsets, in block numbers, from a card's anchor deck block to the other blocks it covers;
	/// 1x1 cards have no entry. For example, a _23 card anchored at Block2 also covers Block3, 8,
	/// 9, 14 and 15.
	/// </summary>
	void SetVehicleBlockIncremental() {
		//ブロックを生成するblockのインデックス数
		vehicleBlockIncrementalDic.Add(FormationDefine.CardSize._12,new int[]{ 6 });
		vehicleBlockIncrementalDic.Add(FormationDefine.CardSize._21,new int[]{ 1 });
		vehicleBlockIncrementalDic.Add(FormationDefine.CardSize._22,new int[]{ 1,6,7 });
		vehicleBlockIncrementalDic.Add(FormationDefine.CardSize._23,new int[]{ 1,6,7,12,13 });
		vehicleBlockIncrementalDic.Add(FormationDefine.CardSize._32,new int[]{ 1,2,6,7,8 });
	}

	/// <summary>
	/// Initializes Block1 to Block&lt;DECK_MAX&gt; under Grid/Deck and registers each one by name.
	/// A missing child makes FindChild return null and GetComponent throw.
	/// </summary>
	void InitializeDeckFormationBlockDic() {
		for (int i = 1;i <= FormationDefine.DECK_MAX;i++) {
			blockDeck.FindChild("Block" + i).GetComponent<FormationBlock>().Initialize(this);
			blockDeckFormationBlockDic.Add("Block" + i,blockDeck.FindChild("Block" + i).GetComponent<FormationBlock>());
		}
	}

	/// <summary>
	/// Resets the card link, images and markers of every block under Grid/&lt;path&gt;.
	/// </summary>
	void ClearBlock(string path) {
		Transform tr = GameObject.Find("Grid/" + path).transform;

		for (int i = 0;i < tr.childCount;i++) {
			FormationBlock fb = tr.GetChild(i).GetComponent<FormationBlock>();
			fb.formationCard = null;
			fb.cardImage.enabled = false;
			fb.cardImage.sprite = null;
			fb.focusImage.enabled = false;
			fb.RangeText.transform.parent.gameObject.SetActive(false);
			if (fb.StackText != null) fb.StackText.transform.parent.gameObject.SetActive(false);
			if (fb.EventPObj != null) fb.EventPObj.SetActive(false);
			if (fb.PilotObj != null) fb.PilotObj.SetActive(false);
			if (fb.leaderObj != null) fb.leaderObj.SetActive(false);
		}
	}

	//カードブロックを取得し格納する
	void InitializeBlockDic() {
		// For each size value from 0 to LENGTH-1, reads Grid/Block<size path> (for example
		// Grid/Block2_2) and records each child's FormationBlock and BoxCollider2D in child order,
		// initializing each block with this manager. A size that has no case in
		// GetCollisionBlockParentPath gives the path Grid/Block.
		for (int i = 0;i < (int)FormationDefine.CardSize.LENGTH;i++) {
			blockDic.Add((FormationDefine.CardSize)i,new BlockList());
			Transform blockPanel_t = GameObject.Find("Grid/Block" + GetCollisionBlockParentPath((FormationDefine.CardSize)i)).transform;
			for (int j = 0;j < blockPanel_t.childCount;j++) {
				blockDic[(FormationDefine.CardSize)i].FormationBlockList.Add(blockPanel_t.GetChild(j).GetComponent<FormationBlock>());
				blockPanel_t.GetChild(j).GetComponent<FormationBlock>().Initialize(this);
				blockDic[(FormationDefine.CardSize)i].ColliderList.Add(blockPanel_t.GetChild(j).GetComponent<BoxCollider2D>());
			}
		}
	}

	//各ブロックコライダー有効
	public static void SetActiveColliderBlock(List<BoxCollider2D> list,bool flag) {
		// Enabled colliders let the blocks receive pointer hits. HideCardInfo and
		// CompleteLoadImage disable all of them.
		foreach (BoxCollider2D collision in list) {
			collision.enabled = flag;
		}
	}

	//各ブロック有効
	public static void SetActiveFormationBlock(List<FormationBlock> list,bool flag) {
		foreach (FormationBlock fb in list) {
			fb.enabled = flag;
		}
	}

	/// <summary>
	/// Applies SetActiveColliderBlock to every size layer.
	/// </summary>
	public static void SetActivateAllColliderBlock(bool flag) {
		foreach (KeyValuePair<FormationDefine.CardSize,BlockList> kv in blockDic) {
			SetActiveColliderBlock(kv.Value.ColliderList,flag);
		}
	}
	/// <summary>
	/// Applies SetActiveFormationBlock to every size layer. Enabling the components here leaves the
	/// colliders as they are.
	/// </summary>
	public static void SetActivateAllFormationBlock(bool flag) {
		foreach (KeyValuePair<FormationDefine.CardSize,BlockList> kv in blockDic) {
			SetActiveFormationBlock(kv.Value.FormationBlockList,flag);
		}
	}

	//すべてのブロックを消去
	void ClearAllBlock() {
		// Logs any block that still held a card, then empties every block on every size layer.
		// ClearDeck calls this after resetting the deck blocks.
		for (int i = 0;i < (int)FormationDefine.CardSize.LENGTH;i++) {
			Transform blockPanel_t = GameObject.Find("Grid/Block" + GetCollisionBlockParentPath((FormationDefine.CardSize)i)).transform;
			for (int j = 0;j < blockPanel_t.childCount;j++) {
				FormationBlock fb = blockPanel_t.GetChild(j).GetComponent<FormationBlock>();
				if (fb.formationCard != null) {
					Debug.Log("Clear All Block " + fb.formationCard.name + " " + j);
				}
				fb.formationCard = null;
				fb.cardImage.enabled = false;
				fb.cardImage.sprite = null;
				fb.focusImage.enabled = false;
				fb.RangeText.transform.parent.gameObject.SetActive(false);
				if (fb.StackText != null) fb.StackText.transform.parent.gameObject.SetActive(false);
				if (fb.EventPObj != null) fb.EventPObj.SetActive(false);
				if (fb.PilotObj != null) fb.PilotObj.SetActive(false);
				if (fb.leaderObj != null) fb.leaderObj.SetActive(false);
			}
		}
	}

	//フォーカスしてるブロックを戻す
	public static void ResetFocusBlock() {
		// The size passed advances one enum step per entry, starting at _11. It names the right
		// layer only while blockDic enumerates its keys in the order InitializeBlockDic added
		// them.
		FormationDefine.CardSize size = FormationDefine.CardSize._11;
		foreach (KeyValuePair<FormationDefine.CardSize,BlockList> kv in blockDic) {
			//cardのサイズを渡す
			SetFocusBlock(kv.Value.ColliderList,false,size++,string.Empty);
		}
	}

	public static List<FormationBlock> GetFormationBlockList(FormationDefine.CardSize size) {
		return blockDic[size].FormationBlockList;
	}

	//PARENTのCOLLIDERを返す
	public static List<BoxCollider2D> GetBlockColliderList(FormationDefine.CardSize size) {
		return blockDic[size].ColliderList;
	}


	//指定したコライダーブロック上に緑を出す
	public static void SetFocusBlock(List<BoxCollider2D> list,bool flag,FormationDefine.CardSize size,string text) {
		// Shows or hides the placement highlight on each collider of one size layer. count is the
		// 1-based position in the list and indexes FormationBlockList in parallel. With flag true,
		// each block first gets DeckFocus[1] and the tap text, then drops to DeckFocus[0] with no
		// text if it cannot take the card. checkFlag is reset after each drop, so it never carries
		// over to the next block.
		bool checkFlag = false;

		if (flag && size == FormationDefine.CardSize._11) {
			for (int j = 1;j <= FormationDefine.DECK_MAX;j++) {
				FormationBlock _block_tmp = blockDeckFormationBlockDic["Block" + j];
				if (_block_tmp.vehicleSetFlag) continue;
			}
		}

		int count = 1;
		foreach (BoxCollider2D collision in list) {
			Image image_tmp = collision.GetComponent<Image>();
			if (flag) {
				image_tmp.enabled = true;
				image_tmp.sprite = DeckFocus[1];
				blockDic[size].FormationBlockList[count - 1].tapText.gameObject.SetActive(true);
				blockDic[size].FormationBlockList[count - 1].tapText.text = text;
				//フォーカス対象ブロックにカードが設置していないか確認
				Image image_card_tmp = collision.transform.FindChild("CardImage").GetComponent<Image>();
				//デッキブロックの場合
				if (size != FormationDefine.CardSize._11) {
					// Layer block names are "Block" plus a number, so Substring(5) gives the
					// anchor; "Block14" gives 14. The anchor and each offset block are checked on
					// the deck, and a block taken by any card (deckIndex not -1) or holding one
					// makes the spot unavailable. For example, a _21 card at 14 is refused if
					// Block14 or Block15 is taken. An offset past DECK_MAX would be a missing key.
					int index = int.Parse(collision.name.Substring(5));
					int[] inc_temp = vehicleBlockIncrementalDic[size];
					if (blockDeckFormationBlockDic["Block" + index].deckIndex != -1 || blockDeckFormationBlockDic["Block" + index].formationCard != null) checkFlag = true;
					for (int j = 0;j < inc_temp.Length && !checkFlag;j++) {
						if (blockDeckFormationBlockDic["Block" + (index + inc_temp[j])].deckIndex != -1 || blockDeckFormationBlockDic["Block" + (index + inc_temp[j])].formationCard != null) {
							checkFlag = true;
							break;
						}
					}
				}
				else {
					//協力機の場合ブロック判定
					FormationBlock block_deck = blockDeckFormationBlockDic["Block" + count];
					// For 1x1 cards the list position is the deck block number, so a block already
					// covered by a larger card is shown as unavailable.
					if (block_deck.vehicleSetFlag) {
						image_tmp.sprite = DeckFocus[0];
						blockDic[size].FormationBlockList[count - 1].tapText.gameObject.SetActive(false);
					}
				}

				if (image_card_tmp.sprite != null || checkFlag) {
					image_tmp.sprite = DeckFocus[0];
					blockDic[size].FormationBlockList[count - 1].tapText.gameObject.SetActive(false);
					checkFlag = false;
				}
			}
			else {
				// Hiding clears only the highlight and tap text; any placed card image stays as it
				// is.
				image_tmp.enabled = false;
				blockDic[size].FormationBlockList[count - 1].tapText.gameObject.SetActive(false);
			}

			count++;
		}
	}


	//カードのサポート登録
	public void SetSupportCard(FormationCard card) {
		// Covers the list card with its ForeGround overlay and the in_support_deck_text label,
		// with literal "\n" sequences removed. ForeGroundImage and ForeGroundText must be assigned
		// first, as LoadCardData does.
		if (card != null) {
			card.ForeGroundImage.gameObject.SetActive(true);
			card.ForeGroundText.text = variableDic["in_support_deck_text"].ToString().Replace("\\n",string.Empty);
		}
	}

	//ユニットカードのパイロット
	public void SetPilotCard(FormationCard card) {
		// Same overlay, with the caution_pilot_text label.
		if (card != null) {
			card.ForeGroundImage.gameObject.SetActive(true);
			card.ForeGroundText.text = (string)variableDic["caution_pilot_text"];
		}
	}

	//カードの設定済み登録
	public static void SetInstalledCard(FormationCard card,FormationBlock block_collision) {
		// Links a list card to the grid block that holds it, or unlinks it when the block is null,
		// and shows the installed overlay only while linked. Unlinking a stack card also resets
		// its count label to the owned total. Callers that still have copies placed must correct
		// that label afterwards, as RemoveCard does.
		if (card != null) {
			bool flag = (block_collision != null) ? true : false;
			card.ForeGroundImage.gameObject.SetActive(flag);
			card.ForeGroundText.text = installedString;
			//エラー対応としてインスタンスフィールドで利用
			card.installedBlock = block_collision;
			if (!flag && card.card_type == FormationDefine.CardType.STACK) {
				if (card.StackObj != null) card.StackObj.transform.FindChild("Text").GetComponent<Text>().text = card.stack_have_num.ToString();
			}
		}
	}

	//ブロック親のパスを取得
	public static string GetCollisionBlockParentPath(FormationDefine.CardSize size) {
		// Maps a size to its layer suffix; _23 gives "2_3". A size with no case gives an empty
		// string.
		string path = string.Empty;
		switch (size) {

		case FormationDefine.CardSize._11:
			path += "1_1";
			break;
		case FormationDefine.CardSize._12:
			path += "1_2";
			break;
		case FormationDefine.CardSize._21:
			path += "2_1";
			break;
		case FormationDefine.CardSize._22:
			path += "2_2";
			break;
		case FormationDefine.CardSize._23:
			path += "2_3";
			break;
		case FormationDefine.CardSize._32:
			path += "3_2";
			break;
		}

		return path;
	}

	//カードサイズを数値から変換
	FormationDefine.CardSize GetCardSize(FormationCard card) {
		// A missing x_size means 1x1. Otherwise both sizes are parsed; a missing or non-numeric
		// y_size makes int.Parse throw. Any pair outside the five listed falls back to _11, so 3x3
		// gives _11.
		if (card.x_size == null) {
			return FormationDefine.CardSize._11;
		}

		int x_size = int.Parse(card.x_size);
		int y_size = int.Parse(card.y_size);
		if (x_size == 1 && y_size == 2) {
			return FormationDefine.CardSize._12;
		}
		else if (x_size == 2 && y_size == 1) {
			return FormationDefine.CardSize._21;
		}
		else if (x_size == 2 && y_size == 2) {
			return FormationDefine.CardSize._22;
		}
		else if (x_size == 2 && y_size == 3) {
			return FormationDefine.CardSize._23;
		}
		else if (x_size == 3 && y_size == 2) {
			return FormationDefine.CardSize._32;
		}

		return FormationDefine.CardSize._11;
	}

	/// <summary>
	/// Hides all ATTRIBUTE_MAX icon slots, then fills slot i from
	/// Resources/2DImage/Formation/Icon/Attribute_&lt;name&gt; for each name given. A name with no
	/// texture leaves its slot hidden. This writes to cardInfo, so AssignCardInfo must select the
	/// dialog first.
	/// </summary>
	private static void SetAttributeImage(params string[] attrib) {
		for (int i = 0;i < FormationDefine.ATTRIBUTE_MAX;i++) {
			cardInfo.attributeImage[i].enabled = false;
		}

		for (int i = 0;i < attrib.Length;i++) {
			Texture2D tex = (Texture2D)Resources.Load("2DImage/Formation/Icon/Attribute_" + attrib[i]);
			if (tex != null) {
				cardInfo.attributeImage[i].enabled = true;
				cardInfo.attributeImage[i].sprite = Sprite.Create(tex,new Rect(0,0,tex.width,tex.height),Vector2.zero);
			}
			else {
				cardInfo.attributeImage[i].enabled = false;
			}
		}
	}


	//カードデータ読み込み
	void LoadCardData() {
		// AfterMax counts the character thumbnails requested up front, and it seeds
		// imageLoadCount.
		int AfterMax = 0;

		// 999 is only a search ceiling. Each loop below lowers its limit to the first index whose
		// serial is absent; with card1 to card40 present and card41 missing, cardMaxNum becomes
		// 41.
		int cardMaxNum = 999,vehicleMaxNum = 999,stackMaxNum = 999,MaxCount = 0;

		for (int i = 1;i < cardMaxNum;i++) {
			if ((string)variableDic["card" + i + "_serial"] == null) {
				cardMaxNum = i;
				Debug.Log("max card num " + cardMaxNum);
				break;
			}
		}
		for (int i = 1;i < vehicleMaxNum;i++) {
			if ((string)variableDic["vehicle" + i + "_serial"] == null) {
				vehicleMaxNum = i;
				Debug.Log("max vehicle num " + vehicleMaxNum);
				break;
			}
		}
		for (int i = 1;i < stackMaxNum;i++) {
			if ((string)variableDic["stack" + i + "_serial"] == null) {
				stackMaxNum = i;
				Debug.Log("max stack num " + stackMaxNum);
				break;
			}
		}


		// All card objects are first parented to the list content. DisplayCardType and
		// SortDialogExec later move them between the content and the hidden holder.
		Transform trans_tmp = GameObject.Find("CardList/Content").transform;
		string[] tempArray = new string[]{ "card","vehicle","stack" };
		int[] tempMaxNum = new int[]{ cardMaxNum,vehicleMaxNum,stackMaxNum };


		//共通レアリティ素材
		Texture2D[] rarity_tex = new Texture2D[5];
		// Five shared rarity strips indexed by fc.rare, so rare must be 0 to 4. Sprite.Create
		// reads from them for each card.
		for (int i = 0;i < rarity_tex.Length;i++) {
			rarity_tex[i] = (Texture2D)Resources.Load("2DImage/Formation/Rarity/font_rarity_s" + (i + 1) + "_long");
		}
		for (int i = 0;i < tempArray.Length;i++) {
			// j runs up to and including the found limit. The serial at that index is absent, so
			// the null check skips it.
			for (int j = 1;j <= tempMaxNum[i];j++) {
				if ((string)variableDic[tempArray[i] + j + "_serial"] != null) {
					// One prefab instance per entry. formationCardList keeps this load order, and
					// the RECENT sort shows it unchanged.
					GameObject card_tmp = Instantiate(Resources.Load("Prefab/Formation/Card")) as GameObject;
					FormationCard fc = card_tmp.GetComponent<FormationCard>();
					formationCardList.Add(fc);
					//必ず格納する基本データ
					fc.serial = (string)variableDic[tempArray[i] + j + "_serial"];
					fc.card_name = (string)variableDic[tempArray[i] + j + "_name"];
					// Convert.ToInt32 turns a missing (null) string into 0, so absent numeric
					// fields read as 0 instead of throwing. Non-numeric text still throws.
					fc.cost = Convert.ToInt32((string)variableDic[tempArray[i] + j + "_cost"]);
					fc.range = (string)variableDic[tempArray[i] + j + "_range"];
					fc.range_short = (string)variableDic[tempArray[i] + j + "_range_short"];
					fc.atk = Convert.ToInt32((string)variableDic[tempArray[i] + j + "_atk"]);
					fc.def = Convert.ToInt32((string)variableDic[tempArray[i] + j + "_def"]);
					fc.acc = Convert.ToInt32((string)variableDic[tempArray[i] + j + "_acc"]);
					fc.eva = Convert.ToInt32((string)variableDic[tempArray[i] + j + "_eva"]);
					fc.hp = Convert.ToInt32((string)variableDic[tempArray[i] + j + "_hp"]);
					fc.action = (string)variableDic[tempArray[i] + j + "_action"];
					fc.is_sp_rare = (string)variableDic[tempArray[i] + j + "_is_sp_rare"];
					fc.attribute_num = Convert.ToInt32((string)variableDic[tempArray[i] + j + "_attribute_num"]);
					fc.atk_ptn = (string)variableDic[tempArray[i] + j + "_atk_ptn"];
					// attribute_num sizes the array and names the keys _attribute1 to _attributeN.
					fc.attributeArray = new string[fc.attribute_num];
					for (int k = 0;k < fc.attribute_num;k++) {
						fc.attributeArray[k] = (string)variableDic[tempArray[i] + j + "_attribute" + (k + 1)];
					}
					fc.lvl = Convert.ToInt32((string)variableDic[tempArray[i] + j + "_lvl"]);
					fc.side = (FormationDefine.CardSide)Convert.ToInt32((string)variableDic[tempArray[i] + j + "_side"]);
					fc.rare = Convert.ToInt32((string)variableDic[tempArray[i] + j + "_rare"]);
					fc.evo_text = (string)variableDic[tempArray[i] + j + "_evo_text"];
					fc.evo_is_perfect = (string)variableDic[tempArray[i] + j + "_evo_is_perfect"];
					fc.skill = (string)variableDic[tempArray[i] + j + "_skill"];
					fc.skill_text = (string)variableDic[tempArray[i] + j + "_skill_text"];
					if (fc.skill_text != null && !fc.skill_text.Equals(string.Empty)) {
						// Rewrites the server's emphasis markup in skill texts into Unity
						// rich-text lime colour tags.
						fc.skill_text = fc.skill_text.Replace("</flashnodisp><span class='colorEmphasis'></flashnodisp>","<color=lime>").Replace("</flashnodisp></span></flashnodisp>","</color>");
					}

					fc.skill_lvl = Convert.ToInt32((string)variableDic[tempArray[i] + j + "_skill_lvl"]);
					//必ず格納していないデータ
					fc.durability = (string)variableDic[tempArray[i] + j + "_durability"];
					fc.x_size = (string)variableDic[tempArray[i] + j + "_x_size"];
					fc.y_size = (string)variableDic[tempArray[i] + j + "_y_size"];
					// An absent _have_num reads as 0, which keeps the entry from being typed STACK
					// below.
					fc.stack_have_num = Convert.ToInt32((string)variableDic[tempArray[i] + j + "_have_num"]);
					//1ブロック分最大編成可能数
					fc.stack_num_max = Convert.ToInt32((string)variableDic[tempArray[i] + j + "_num_max"]);
					fc.ex_atk_text = (string)variableDic[tempArray[i] + j + "_ex_atk_text"];
					fc.ex_atk_ptn_text = (string)variableDic[tempArray[i] + j + "_ex_atk_ptn_text"];
					// The size is decided here from x_size and y_size. The ability comment is read
					// only when an ability name exists; if the comment is then absent, ToString
					// throws.
					fc.size = GetCardSize(fc); if (variableDic.Contains(tempArray[i] + j + "_ability_name")) {
						fc.ability_name = variableDic[tempArray[i] + j + "_ability_name"].ToString();
						fc.ability_text = variableDic[tempArray[i] + j + "_ability_comment"].ToString();
					}

					// Type precedence: CHARACTER by default, VEHICLE when durability exists, and
					// STACK whenever have_num is non-zero, which overrides the other two. The
					// support-deck, pilot and special flags that follow are set by any non-empty
					// value.
					fc.card_type = FormationDefine.CardType.CHARACTER;
					if (fc.durability != null) {
						fc.card_type = FormationDefine.CardType.VEHICLE;
					}
					if (fc.stack_have_num != 0) {
						fc.card_type = FormationDefine.CardType.STACK;
					}
					//サポートデッキ登録フラグ
					if (!string.IsNullOrEmpty((string)variableDic[tempArray[i] + j + "_is_in_support_deck"])) {
						fc.is_in_support_deck = true;
					}
					//パイロット登録フラグ
					if (!string.IsNullOrEmpty((string)variableDic[tempArray[i] + j + "_is_pilot"])) {
						fc.is_pilot = true;
					}
					//★スペシャルかどうか
					if (!string.IsNullOrEmpty((string)variableDic[tempArray[i] + j + "_is_special"])) {
						fc.is_special = true;
					}
					//★リーダーかどうか
					if (!string.IsNullOrEmpty((string)variableDic[tempArray[i] + j + "_is_leader"])) {
						// The leader flag needs the exact text "1"; any other non-empty value
						// leaves it false.
						if (variableDic[tempArray[i] + j + "_is_leader"].ToString().Equals("1")) {
							fc.is_leader = true;
							Debug.Log("LEADER!! " + fc.name + " " + fc.serial);
						}
					}

					// Initialize is called once all data fields are filled, before the overlays
					// and badges below are set.
					fc.Initialize();




					//サポートデッキ時の表示
					if (fc.is_in_support_deck) {
						string path = "Block" + GetCollisionBlockParentPath(fc.size) + "/";
						Debug.Log("is_in_support_deck " + fc.card_name + " Grid/" + path + "Block" + j);
						// Binds the ForeGround references that SetSupportCard writes to.
						fc.ForeGroundImage = fc.transform.FindChild("ForeGround").GetComponent<Image>();
						fc.ForeGroundText = fc.transform.FindChild("ForeGround/Text").GetComponent<Text>();
						SetSupportCard(fc);
					}

					// The pilot overlay is added only for non-vehicle cards, while the pilot badge
					// below is shown for every pilot card.
					if (fc.is_pilot && fc.card_type != FormationDefine.CardType.VEHICLE) {
						string path = "Block" + GetCollisionBlockParentPath(fc.size) + "/";
						Debug.Log("ispilot " + fc.card_name + " Grid/" + path + "Block" + j);
						fc.ForeGroundImage = fc.transform.FindChild("ForeGround").GetComponent<Image>();
						fc.ForeGroundText = fc.transform.FindChild("ForeGround/Text").GetComponent<Text>();
						SetPilotCard(fc);
					}

					//スペシャル
					if (fc.is_special) {
						fc.EventPObj.SetActive(true);
						// Stack cards move the event badge to STACK_EVENT_POWER_POS.
						if (fc.card_type == FormationDefine.CardType.STACK) {
							fc.EventPObj.GetComponent<RectTransform>().anchoredPosition = FormationDefine.STACK_EVENT_POWER_POS;
						}
					}
					if (fc.is_pilot) {
						fc.PilotObj.SetActive(true);
					}
					if (fc.is_leader) {
						// The leader marker prefab becomes the card's first child, so it draws
						// beneath the card's other children.
						GameObject prefabLeader = Instantiate(Resources.Load(FormationDefine.LEADER_OBJECT_PATH)) as GameObject;
						prefabLeader.transform.SetParent(fc.transform);
						prefabLeader.GetComponent<RectTransform>().SetAsFirstSibling();
					}
					if (fc.card_type == FormationDefine.CardType.STACK) {
						fc.StackObj.SetActive(true);
						fc.StackObj.transform.FindChild("Text").GetComponent<Text>().text = fc.stack_have_num.ToString();
					}

					#region テクスチャデータを設定



					fc.InfoText = fc.transform.FindChild("Info").gameObject;
					fc.rarity_sprite = Sprite.Create(rarity_tex[fc.rare],new Rect(0,0,rarity_tex[fc.rare].width,rarity_tex[fc.rare].height),Vector2.zero);

					// Builds the thumbnail URL from the _thumb file name under img/, through
					// AssetBundleManager's name mapping.
					fc.imagePath = AssetBundleManager.GetUrlByFilename(AssetBundleManager.GetFilenameByUrl("img/" + (string)variableDic[tempArray[i] + j + "_thumb"]));
					// Only characters are preloaded, and because the test uses <=, up to
					// PRE_LOAD_IMAGE_MAX_NUM + 1 requests start here. Other cards load when they
					// scroll into view or when the deck needs them. Each request here is paired
					// with one LoadImage that later decrements imageLoadCount.
					if (AfterMax <= FormationDefine.PRE_LOAD_IMAGE_MAX_NUM && fc.card_type == FormationDefine.CardType.CHARACTER) {
						StartCoroutine(AssetBundleManager.Request("card" + fc.serial,fc.imagePath,30));
						StartCoroutine(LoadImage(fc,Convert.ToInt64(fc.serial)));
						AfterMax++;
					}

					#endregion テクスチャデータを設定

					//親オブジェクトの設定
					fc.gameObject.name = fc.card_name;
					//ペアレントの設定
					fc.transform.SetParent(trans_tmp);
					fc.transform.localScale = new Vector3(1,1,1);
					// Keyed by serial, so a duplicate serial makes Add throw. Deck entries are
					// later resolved through this dictionary.
					cardDic.Add(fc.serial,fc);
				}
			}
		}

		Debug.Log("COUNTER1 " + AfterMax + " AFTER " + MaxCount + " ALL " + cardMaxNum);

		// Counts the preloads; the loop below adds deck thumbnails that have not been requested
		// yet.
		imageLoadCount = AfterMax;




		// Must follow the creation loop and run only once, because it appends to the type lists.
		SeparateCardList();

		playBgm();

		callBackUrl = (string)variableDic["callback"];
		callBackCancelUrl = (string)variableDic["callback_cancel"];

		deckFieldSaveUrl = (string)variableDic["deck_field_save"];
		deckFieldLoadUrl = (string)variableDic["deck_field_load"];

		costOverText = (string)variableDic["caution_costover_text"] + "\n" + (string)variableDic["caution_costover_story"];
		stackOverText = (string)variableDic["stack_num_header_text"];

		//コストがＭＡＸになった
		costMax = (string)variableDic["cost_max"];

		//プレイヤーデッキデータ読み込み
		for (int i = 1;i <= FormationDefine.DECK_MAX;i++) {
			for (int j = 0;j < tempArray.Length;j++) {
				// Deck thumbnails not yet requested (status None) are requested now and added to
				// the count, so start-up also waits for the deck images. A deck serial missing
				// from cardDic makes the lookup throw.
				if (variableDic.Contains("deck" + i + "_" + tempArray[j])) {
					Debug.Log("deck" + i + "_" + tempArray[j] + " " + variableDic["deck" + i + "_" + tempArray[j]].ToString());
					string cardNum = (string)variableDic["deck" + i + "_" + tempArray[j]];
					if (AssetBundleManager.GetStatus("card" + cardNum) == AssetBundleManager.Status.None) {
						imageLoadCount++;
						StartCoroutine(AssetBundleManager.Request("card" + cardNum,cardDic[cardNum].imagePath,30));
						StartCoroutine(LoadImage(cardDic[cardNum],Convert.ToInt64(cardNum)));
					}
				}
			}
		}


		Debug.Log("<color=lime>!!!!!!IMAGE_LOAD_COUNT " + imageLoadCount + "</color>");

		// With nothing to wait for, completion runs at once, still inside Start.
		if (imageLoadCount == 0) CompleteLoadImage();
	}

	//カード情報パラメータ表示テキスト編集
	public void DisplayCardInfoText() {
		// Each call advances the info mode one step and wraps to NONE at LENGTH, so repeated calls
		// cycle through the modes. CompleteLoadImage calls it once at start-up.
		cardInfoDisplay++;
		if (cardInfoDisplay >= FormationDefine.CardInfoDisplay.LENGTH) {
			cardInfoDisplay = FormationDefine.CardInfoDisplay.NONE;
		}
		Debug.Log("disp card " + cardInfoDisplay);
		// cnt is the number of text lines, used to size the info background at 8.4 units per line.
		// COST_ATK_DEF has 3 lines, ALL has 5, and a leader line and a skill line add one each.
		// For example, ALL for a leader with a skill gives 7 lines and a height of 58.8.
		int cnt = 0;
		foreach (FormationCard fc in formationCardList) {
			Text t_tmp1 = fc.transform.FindChild("Info/Text1").GetComponent<Text>();
			Text t_tmp2 = fc.transform.FindChild("Info/Text2").GetComponent<Text>();
			t_tmp1.text = string.Empty;
			t_tmp2.text = string.Empty;
			switch (cardInfoDisplay) {
			case FormationDefine.CardInfoDisplay.NONE:
			break;
			case FormationDefine.CardInfoDisplay.COST_ATK_DEF:
				cnt = 3;
				fc.InfoText.SetActive(true);
				t_tmp2.text = string.Empty;
				if (fc.is_leader) {
					t_tmp2.text += "<color=\"yellow\">" + variableDic["leader_text"].ToString() + "</color>\n";
					cnt++;
				}
				if (fc.skill != null) {
					t_tmp2.text += "<color=\"yellow\">" + variableDic["card_skill_text"].ToString() + "</color>\n";
					cnt++;
				}

				t_tmp1.text = cardInfoText[1] + "\n" + //COST
				cardInfoText[2] + "\n" + //ATK
				cardInfoText[3];
				t_tmp2.text += fc.cost.ToString() + "\n" +
					fc.atk.ToString() + "\n" +
					fc.def.ToString();
			break;
			case FormationDefine.CardInfoDisplay.ALL:
				cnt = 5;
				fc.InfoText.SetActive(true);
				t_tmp2.text = string.Empty;
				if (fc.is_leader) {
					t_tmp2.text += "<color=\"yellow\">" + variableDic["leader_text"].ToString() + "</color>\n";
					cnt++;
				}
				if (fc.skill != null) {
					t_tmp2.text += "<color=\"yellow\">" + variableDic["card_skill_text"].ToString() + "</color>\n";
					cnt++;
				}

				t_tmp1.text = cardInfoText[0] + "\n" + //LV
				cardInfoText[1] + "\n" + //COST
				cardInfoText[2] + "\n" + //ATK
				cardInfoText[3] + "\n" + //DEF
				cardInfoText[4]; //RANGE
				t_tmp2.text += fc.lvl.ToString() + "\n" +
					fc.cost.ToString() + "\n" +
					fc.atk.ToString() + "\n" +
					fc.def.ToString() + "\n" +
					fc.range_short;
			break;
			default:
			break;
			}
			// In NONE the count stays 0, so the background collapses to zero height.
			fc.InfoText.transform.FindChild("Image").GetComponent<RectTransform>().sizeDelta = new Vector2(47.07f,8.4f * cnt);
			cnt = 0;

		}
		//カード情報タイトル編集
		bool flag = (cardInfoDisplay != FormationDefine.CardInfoDisplay.NONE) ? true : false;
		foreach (Image image_cache in cardInfoImageCache) {
			image_cache.enabled = flag;
		}
	}



	//BGM再生
	private void playBgm() {
		// Starts the background track named by music_file in the variable block.
		string bgmID = (string)variableDic["music_file"];
		USnd.AudioManager.Play(bgmID,-1.0f);
	}

	//デッキ情報格納
	void LoadDeckProc(IDictionary dic,bool checkLocalFlag = false) {
		// Only the start-up call checks for a locally kept edit. When SystemData holds one,
		// caution dialog 9 offers to restore it and this call places nothing; that dialog's
		// buttons then call back in without the flag.
		if (checkLocalFlag) {
			//ローカルに保存してあればローカルを読み込む
			if (!string.IsNullOrEmpty(SystemData.GetDeckEdit())) {
				SetVisibilityCautionDialog(9);
				return;
			}
		}

		string[] tempArray = new string[]{ "card","vehicle","stack" };

		// dic maps keys such as deck3_card, deck3_vehicle or deck3_stack to a serial, plus
		// deck3_stack_num for stack slots. The values must be serials in cardDic. Each entry found
		// is drawn on the size layer's block with the same number and recorded on the deck block.
		// Stack entries use stackBlockDic.Add, which throws if that block name is already
		// recorded.
		for (int i = 1;i <= FormationDefine.DECK_MAX;i++) {
			for (int j = 0;j < tempArray.Length;j++) {
				if (dic.Contains("deck" + i + "_" + tempArray[j])) {
					string number = (string)dic["deck" + i + "_" + tempArray[j]];
					string path = "Block";
					path += GetCollisionBlockParentPath(cardDic[number].size) + "/";
					FormationBlock block_deck = blockDeck.FindChild("Block" + i).GetComponent<FormationBlock>();
					FormationBlock block_collision = GameObject.Find("Grid/" + path + "Block" + i).GetComponent<FormationBlock>();

					block_collision.cardImage.enabled = true;

					//カード画像が反映されていないカードだったらブロック内を検索して反映・デッキ画像が反映されていなかったらカードを検索
					if (cardDic[number].cardImage.sprite.name == "ThumbCardEmpty" && AssetBundleManager.GetStatus("card" + number) == AssetBundleManager.Status.None) {
						// A card that still shows the empty thumbnail and has no request yet gets
						// one, and LoadImageAfter copies its image into this block when it
						// arrives.
						StartCoroutine(AssetBundleManager.Request("card" + number,cardDic[number].imagePath,30));
						StartCoroutine(LoadImageAfter(cardDic[number],Convert.ToInt64(number),false,block_collision));
					}
					// Copies whatever the list card shows now, possibly the empty thumbnail, which
					// UpdateDeckImage replaces later.
					block_collision.cardImage.sprite = cardDic[number].transform.FindChild("CardImage").GetComponent<Image>().sprite;
					block_collision.RangeText.transform.parent.gameObject.SetActive(true);
					block_collision.RangeText.text = cardDic[number].range_short;
					if (cardDic[number].card_type == FormationDefine.CardType.STACK) {
						block_collision.StackText.transform.parent.gameObject.SetActive(true);
						block_collision.StackText.text = (string)dic["deck" + i + "_stack_num"];
						// Each slot adds its count. For example, two slots of 10 and 15 from 30
						// owned give in_field 25 and leave 5 in stock.
						cardDic[number].stack_in_field_num += Convert.ToInt32((string)dic["deck" + i + "_stack_num"]);
						cardDic[number].stackBlockDic.Add("Block" + i,Convert.ToInt32((string)dic["deck" + i + "_stack_num"]));
					}

					// The deck block and the layer block both point at the same list card.
					block_deck.formationCard = block_collision.formationCard = cardDic[number];

					//設定されたカードの表示
					if (cardDic[number].card_type != FormationDefine.CardType.STACK) {
						// Non-stack cards get the installed overlay at once. A stack card gets it
						// only when all owned copies are placed, so it carries no installed
						// overlay while copies remain.
						SetInstalledCard(cardDic[number],block_collision);
					}
					else {
						cardDic[number].StackObj.transform.FindChild("Text").GetComponent<Text>().text =
							(cardDic[number].stack_have_num - cardDic[number].stack_in_field_num).ToString();
						if (cardDic[number].stack_in_field_num >= cardDic[number].stack_have_num) {
							Debug.Log("OVER STACK");
							SetInstalledCard(cardDic[number],block_collision);
						}
					}

					//★イベントパワー、パイロット、リーダーオン
					if (block_collision.formationCard.is_special && block_collision.EventPObj != null) {
						block_collision.EventPObj.SetActive(true);
					}
					if (block_collision.formationCard.is_pilot && block_collision.PilotObj != null) {
						block_collision.PilotObj.SetActive(true);
					}
					if (block_collision.formationCard.is_leader && block_collision.leaderObj != null) {
						block_collision.leaderObj.SetActive(true);
					}

					//ユニットだった場合ブロックも塞がる プレイヤーデッキの場合だけ
					if (cardDic[number].size != FormationDefine.CardSize._11) {
						// Marks the anchor and each covered block (the anchor plus the size's
						// offsets) as taken by slot i, so SetFocusBlock refuses them.
						block_deck.vehicleSetFlag = true;
						block_deck.deckIndex = i;
						//ブロックインクリメントで
						int[] block_tmp = vehicleBlockIncrementalDic[cardDic[number].size];
						for (int j2 = 0;j2 < block_tmp.Length;j2++) {
							FormationBlock block_vehicle_sub = blockDeckFormationBlockDic["Block" + (i + block_tmp[j2])];
							block_vehicle_sub.vehicleSetFlag = true;
							block_vehicle_sub.deckIndex = i;
						}
					}
				}
			}
		}
		// The second call always finds the totals unchanged, so the delta texts end at 0. It also
		// makes sure the cost-over check runs when the first call took the calcDeckFirst branch.
		CalcDeck();
		CalcDeck();
		// Polls until every placed card's block shows a real thumbnail.
		StartCoroutine(UpdateDeckImage(FormationDefine.UPDATE_DECK_IMAGE_INTERVAL_TIME,FormationDefine.UPDATE_DECK_IMAGE_INTERVAL_TIME));
		//スタックが優先的に取得できない場合があるので
		for (int i3 = 0;i3 < stackList.Count;i3++) {
			// Refreshes every stack card's remaining count after all slots are processed, because
			// each slot above updated only the card it placed.
			stackList[i3].StackObj.transform.FindChild("Text").GetComponent<Text>().text =
						(stackList[i3].stack_have_num - stackList[i3].stack_in_field_num).ToString();
		}
	}

	//カードの画像を貼る
	IEnumerator LoadImage(FormationCard card,long id) {
		// Waits for one card's bundle, then applies its texture, hides the spinner, releases the
		// bundle and decrements imageLoadCount. The fallback texture is used on time-out, error, a
		// null bundle or a status of None. There is no time limit; the loop keeps waiting while
		// the status is in any other state.
		bool flag = false;
		Texture2D tex = null;
		// These two yields delay the first status check, and so the decrement, until after
		// LoadCardData has assigned imageLoadCount.
		yield return 0;
		yield return 0;
		//通信完了するまで待つ
		while (true) {
			if (AssetBundleManager.GetStatus("card" + id) == AssetBundleManager.Status.Finished) {
				AssetBundle ab = AssetBundleManager.GetAssetBundle("card" + id);
				if (ab == null) {
					Debug.LogWarning("AssetBundle is null. card" + id);
				}
				tex = ((ab == null) ? TimeOutTexture : ab.LoadMainAsset<Texture2D>());
				flag = true;
			}
			else if (AssetBundleManager.GetStatus("card" + id) == AssetBundleManager.Status.TimeOut) {
				tex = TimeOutTexture;
				flag = true;
			}
			else if (AssetBundleManager.GetStatus("card" + id) == AssetBundleManager.Status.Error) {
				tex = TimeOutTexture;

				flag = true;
			}
			else if (AssetBundleManager.GetStatus("card" + id) == AssetBundleManager.Status.None) {
				tex = TimeOutTexture;
				flag = true;
			}

			if (flag) {
				card.SetImage(tex);
				//スピナー削除
				card.transform.FindChild("Spinner").gameObject.SetActive(false);

				imageLoadCount--;
				AssetBundleManager.Release("card" + id);
				break;
			}
			yield return 0;
		}
		// Checked after the decrement; the coroutine that brings the count to zero triggers
		// completion.
		if (imageLoadCount == 0) CompleteLoadImage();
	}

	//読み込み完了してからする処理
	void CompleteLoadImage() {
		// Runs once all start-up images are in. It shows the character list, places the deck or
		// asks whether to restore a local edit, applies the saved sort and sets the first info
		// mode. It then disables block colliders until a card is picked, ends the busy state and
		// starts the scroll refresher.
		LogManager.RemoveLog(LogManager.LogType.AllClientProcessing,"Formation");
		//プレイヤーデッキ版
		DisplayCardType((int)FormationDefine.CardType.CHARACTER);
		LoadDeckProc(variableDic,true);

		Debug.Log("GETDECKSORT " + SystemData.GetDeckSortStatus());

		//ソート開始
		StartCoroutine(SortDialogExec());
		//カードパラメータ情報のレドー
		DisplayCardInfoText();

		//すべてのブロック非アクティブ化
		SetActivateAllColliderBlock(false);

		//ローディング完了
		Debug.Log("<color=lime>FINISH LOADING " + (Time.realtimeSinceStartup - processTime) + "</color>");
		Controller.EndProcessing();
		LayerAllAnim.Play("FadeIn");
		//ローディング終了後の処理
		StartCoroutine(DisplayProc());
	}

	//タッチしたとき押されてるカードのテクスチャを貼る
	public static IEnumerator LoadImageAfter(FormationCard card,long id,bool assign_info = false,FormationBlock fb = null,float maxTime = 5.0f) {

		// Unlike LoadImage, this gives up after maxTime seconds (5 by default) and accepts only a
		// Finished status; on time-out the card keeps its current image. Either way the bundle is
		// released and the spinner hidden, on the info dialog when assign_info is set and on the
		// card otherwise. fb, when given, gets the card's current sprite.
		bool flag = false;
		Texture2D tex = null;
		float time = Time.realtimeSinceStartup;
		//最大読み込み時間
		while (Time.realtimeSinceStartup - time < maxTime) {
			//通信完了するまで待つ
			if (AssetBundleManager.GetStatus("card" + id) == AssetBundleManager.Status.Finished) {
				AssetBundle ab = AssetBundleManager.GetAssetBundle("card" + id);
				if (ab == null) {
					Debug.LogWarning("AssetBundle is null. card" + id);
				}
				tex = ((ab == null) ? TimeOutTexture : ab.LoadMainAsset<Texture2D>());
				flag = true;
				Debug.Log("LOAD IMAGE AFTER " + card.name + " " + card.serial);
			}
			if (flag) {
				card.SetImage(tex);
				//カード情報ならスピナー削除状態で
				if (assign_info) {
					// Mirrors the new image into the open info dialog.
					cardInfo.card.sprite = card.cardImage.sprite;
					cardInfo.card.transform.FindChild("Spinner").gameObject.SetActive(false);
				}
				break;
			}
			yield return 0;
		}
		if (tex == null) {
			Debug.Log("LOAD IMAGE AFTER TIMEOUT " + card.name + " " + card.serial);
		}
		AssetBundleManager.Release("card" + id);
		//スピナー削除
		if (assign_info) {
			cardInfo.card.transform.FindChild("Spinner").gameObject.SetActive(false);
		}
		else {
			card.transform.FindChild("Spinner").gameObject.SetActive(false);
		}
		//デッキ画像
		if (fb != null) {
			fb.cardImage.sprite = card.cardImage.sprite;
		}
	}

	//１秒ごとにデッキ画像内でカード画像が書かれていないカードがあるか確認し更新
	public IEnumerator UpdateDeckImage(float time,float interval) {
		// After an initial wait of time seconds, scans the deck every interval seconds. Each
		// placed card whose layer block still shows the empty thumbnail copies the list card's
		// sprite, and scans repeat while any block stays empty. It yields one frame per deck
		// block, so one pass spans DECK_MAX frames.
		yield return new WaitForSeconds(time);

		// Starts at 1 so that the first pass always runs.
		int loadCount = 1;
		while (loadCount != 0) {
			loadCount = 0;
			for (int i = 1;i <= FormationDefine.DECK_MAX;i++) {
				FormationBlock blockDeckTemp = blockDeckFormationBlockDic["Block" + i];
				if (blockDeckTemp.formationCard != null) {
					FormationBlock blockTemp = GameObject.Find("Grid/Block" + GetCollisionBlockParentPath(blockDeckTemp.formationCard.size) + "/Block" + i).GetComponent<FormationBlock>();
					if (blockTemp.cardImage.sprite.name == "ThumbCardEmpty") {
						blockTemp.cardImage.sprite = blockDeckTemp.formationCard.cardImage.sprite;
						if (blockTemp.cardImage.sprite.name == "ThumbCardEmpty") {
							 loadCount++;
						}
					}
				}
				yield return 0;
			}
			yield return new WaitForSeconds(interval);
		}
	}

	/// <summary>
	/// These three methods receive the tweened values from CalcDeck through the tween's onUpdate,
	/// which calls them by name on thisGameObject.
	/// </summary>
	private void UpdateDeckAtk(int newscore) {
		paramText[0].text = newscore.ToString();
	}
	private void UpdateDeckDef(int newscore) {
		paramText[1].text = newscore.ToString();
	}
	private void UpdateDeckCost(int newscore) {
		paramText[2].text = newscore.ToString();
	}

	/// <summary>
	/// Signed text for the delta row: 5 gives "+5", -3 gives "-3" and 0 gives "0".
	/// </summary>
	private static string PlusMinus(int num) {
		if (num > 0) {
			return "+" + num;
		}
		else {
			return num.ToString();
		}
	}

	/// <summary>
	/// Picks the up, down or neutral colour for the delta row.
	/// </summary>
	private static Color GetColorParam(int new_num,int old_num) {
		//Up
		if (new_num > old_num) {
			return FormationDefine.PARAM_UP_COLOR;
		}
		//Down
		else if (new_num < old_num) {
			return FormationDefine.PARAM_DOWN_COLOR;
		}
		return FormationDefine.PARAM_COLOR;
	}


	//スタックコスト算出
	public static int CalcStackCost(int stack_num) {
		// Cost of stacking n copies on one block. Up to 10 copies cost 1. Each copy past 10 adds
		// calCount, which grows by one after every copy whose number is a multiple of 5. So 11
		// copies cost 2, 15 cost 6, 16 cost 8 and 20 cost 16; zero or negative input also gives 1.
		int result = 1;
		int calCount = 1;

		if (stack_num > 10) {
			for (int i = 11;i <= stack_num;i++) {
				result += calCount;
				if (i % 5 == 0) {
					calCount++;
				}
			}
		}
		else {
			result = 1;
		}
		return result;
	}

	//スタックのACC算出
	public static int CalcStackAcc(int baseAcc,int stackNum) {
		// Adds 2 accuracy per copy past 10; base 30 with 14 copies gives 38. Callers use it only
		// above 10 copies.
		return baseAcc + (2 * (stackNum - 10));
	}

	//デッキ情報を計算
	public static void CalcDeck() {
		// Recomputes the deck totals from the deck blocks and updates the header. A stack adds its
		// per-block count times hp, atk and def, plus CalcStackCost of that count; any other card
		// adds its own stats and cost once. Only anchor blocks carry formationCard, so a
		// multi-block card counts once. For example, a 12-copy stack with atk 5 adds 60 atk and
		// cost 3.
		Debug.Log("CALC DECK");
		int _hp = 0,_atk = 0,_def = 0,_cost = 0;
		FormationCard _fc = null;

		//スタックの数を再計算
		stackNumText.text = CalcStackNum().ToString() + " / " + stackNumMaxAll;

		// Stack counts are looked up under Block(i+1), so Grid/Deck's children must be ordered
		// Block1 to BlockN for those lookups to match.
		for (int i = 0;i < blockDeck.childCount;i++) {
			_fc = blockDeck.GetChild(i).GetComponent<FormationBlock>().formationCard;
			int num = 1;
			if (_fc != null) {
				if (_fc.card_type == FormationDefine.CardType.STACK) {
					num = _fc.stackBlockDic["Block" + (i + 1)];
					_cost += CalcStackCost(num);
				}
				else {
					_cost += _fc.cost;
				}

				_hp += _fc.hp * num;
				_atk += _fc.atk * num;
				_def += _fc.def * num;
			}
		}

		if (calcDeckFirst) {
			paramText[0].text = _atk.ToString();
			paramText[1].text = _def.ToString();
			paramText[2].text = _cost.ToString();
			calcDeckFirst = false;
		} else {
			
			paramOldText[0].text = PlusMinus(_atk - oldAtk);
			paramOldText[1].text = PlusMinus(_def - oldDef);
			paramOldText[2].text = PlusMinus(_cost - oldCost);

			paramOldText[0].color = GetColorParam(_atk, oldAtk);
			paramOldText[1].color = GetColorParam(_def, oldDef);
			paramOldText[2].color = GetColorParam(_cost, oldCost);

			// The tweens start from the numbers currently displayed, so a tween cut short by
			// iTween.Stop continues from where it stopped.
			int scoreAtk = int.Parse(paramText[0].text);
			int scoreDef = int.Parse(paramText[1].text);
			int scoreCost = int.Parse(paramText[2].text);

			iTween.Stop(thisGameObject);
			iTween.ValueTo(thisGameObject,iTween.Hash("from",scoreAtk,"to",_atk,"time",0.5,"onUpdate","UpdateDeckAtk"));
			iTween.ValueTo(thisGameObject,iTween.Hash("from",scoreDef,"to",_def,"time",0.5,"onUpdate","UpdateDeckDef"));
			iTween.ValueTo(thisGameObject,iTween.Hash("from",scoreCost,"to",_cost,"time",0.5,"onUpdate","UpdateDeckCost"));

			// costTemp keeps the cost displayed at the moment of the change, not the new total.
			costTemp = scoreCost;

			//合計コストがMAXだったら値を赤色アニメーション
			if (_cost > int.Parse(costMax)) {
				// Only a total above the cap counts as over; 51 against "50" is over, and a total
				// equal to the cap is allowed. costMax must parse as an integer.
				costOverFlag = true;
				paramText[2].GetComponent<Animator>().Rebind();
				paramText[2].GetComponent<Animator>().Play("Show");
			}
			else {
				costOverFlag = false;
				paramText[2].GetComponent<Animator>().Rebind();
				paramText[2].GetComponent<Animator>().Play("Hide");
			}
		}

		// Stored on both branches, so the next call's deltas are relative to this one.
		oldAtk = _atk;
		oldDef = _def;
		oldCost = _cost;
	}

	//入力した後に一瞬表示されるEventSystemの停止
	public static void AssignSelectedCard(FormationCard card) {
		SelectedCard = card;
	}
	
	/// <summary>
	/// Starts a possible tap: records where the pointer went down and, if it hit a card while no
	/// info dialog is open, begins that card's drag. LateUpdate then decides whether the gesture
	/// became a scroll.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData) {
		mouseFirstPos = Input.mousePosition;
		//カードを押したときタップ判定
		if ((touchCard = eventData.pointerPressRaycast.gameObject.GetComponentInParent<FormationCard>()) != null && DispCardInfoFlag == FormationDefine.DispCardInfo.None) {
			touchCard.BeginDrag();
		}
	}

	/// <summary>
	/// Ends the gesture. A card pressed without scrolling gets EndTouch, and the touch and scroll
	/// state are cleared either way.
	/// </summary>
	public void OnDrop(PointerEventData eventData) {
		if (!scrollFlag && touchCard != null) {
			touchCard.EndTouch();
			touchCard = null;
		}
		touchCard = null;
		scrollFlag = false;
	}

	//カード一覧スクロール表示
	IEnumerator DisplayProc() {
		// Loops until PostProcess stops coroutines. Every 0.2 s, once accumulated scroll passes
		// UPDATE_CARD_LIST_LENGTH, it shows only cards whose y lies within CARD_LIST_UPPER_LIMIT
		// above and CARD_LIST_LOWER_LIMIT below the scroll offset, and hides the rest. Visible
		// cards still on the empty thumbnail with no request are requested and loaded through
		// LoadImageAfter.
		while (true) {
			//更新
			if (Mathf.Abs(scrollCardUpdateValue) > FormationDefine.UPDATE_CARD_LIST_LENGTH) {
				for (int i = 0;i < scrollCardCacheList.Count;i++) {
					float parentPositionY = Mathf.Abs(scrollCardCacheList[i].parentRectTransform.anchoredPosition.y);
					if (Mathf.Abs(contentRTransform.anchoredPosition.y) - FormationDefine.CARD_LIST_UPPER_LIMIT > parentPositionY ||
						Mathf.Abs(contentRTransform.anchoredPosition.y) + FormationDefine.CARD_LIST_LOWER_LIMIT < parentPositionY)
					{
						scrollCardCacheList[i].image.enabled = false;
						scrollCardCacheList[i].info.SetActive(false);
						scrollCardCacheList[i].loadingIcon.SetActive(false);
					}
					else {
						scrollCardCacheList[i].image.enabled = true;
						if (CardInfoTextDispFlag) {
							scrollCardCacheList[i].info.SetActive(true);
						}

						if (scrollCardCacheList[i].image.sprite.name == "ThumbCardEmpty") {
							FormationCard fc = scrollCardCacheList[i].formationCard;
							if (AssetBundleManager.GetStatus("card" + fc.serial) == AssetBundleManager.Status.None) {
								scrollCardCacheList[i].loadingIcon.SetActive(true);
								StartCoroutine(AssetBundleManager.Request("card" + fc.serial,fc.imagePath,30));
								StartCoroutine(LoadImageAfter(fc,Convert.ToInt64(fc.serial),false));
							}
						}
					}
				}
				scrollCardUpdateValue = 0;
			}

			yield return new WaitForSeconds(0.2f);
		}
	}

	/// <summary>
	/// Adds the content's vertical movement to the total that DisplayProc reads. It flags a scroll
	/// once a pressed card's pointer moves more than LimitMove on either axis, and the flag stays
	/// set until OnDrop.
	/// </summary>
	private void LateUpdate() {
		if (!isAvailable) return;
		scrollCardUpdateValue += scrollCardUpdateOldValue - contentRTransform.anchoredPosition.y;
		scrollCardUpdateOldValue = contentRTransform.anchoredPosition.y;

		if (touchCard != null && !scrollFlag && Input.GetMouseButton(0)) {
			Vector3 distance = Input.mousePosition - mouseFirstPos;
			if (Mathf.Abs(distance.x) > FormationDefine.LimitMove || Mathf.Abs(distance.y) > FormationDefine.LimitMove) {
				scrollFlag = true;
			}
		}
	}



	//デッキデータ送信
	public void SaveDeck(int flag) {
		// Refuses to save when the total cost is over the cap or the deck's stack copies exceed
		// DECK_MAX_STACK_NUM. flag is the template slot, 0 for a plain save.
		if (!costOverFlag && CalcStackNum() <= FormationDefine.DECK_MAX_STACK_NUM) {
			spinnerDialog.Show();
			StartCoroutine(SaveDeckCouroutine(flag));
		}
		else {
			Debug.Log("Cost Over!!!!!!!");
		}
	}

	/// <summary>
	/// Builds two forms of the deck. dic goes to the server, holding deckN_card, deckN_vehicle, or
	/// deckN_stack with deckN_stack_num. local_json holds the same pairs as "key=value&amp;", ends
	/// with reload_flag=1, and is stored in SystemData before sending. A character 123 on Block1
	/// and 12 copies of stack 456 on Block2 give
	/// "deck1_card=123&amp;deck2_stack=456&amp;deck2_stack_num=12&amp;reload_flag=1".
	/// </summary>
	IEnumerator SaveDeckCouroutine(int number) {
		string local_json = string.Empty;
		Dictionary<string,string> dic = new Dictionary<string,string>();
		// The original dialogs also send the slot number as save_deck_template; the reformed ones
		// do not.
		if (variableDic.Contains("is_reformed") && variableDic["is_reformed"].ToString() == "1") {
			Debug.Log("is_reformed trueeeeee");
		}
		else {
			Debug.Log("is_reformed falsseeeeee");
			dic.Add("save_deck_template",number.ToString());
		}
		Debug.Log("SAVE " + number);


		//送信用文字列
		for (int i = 1;i <= FormationDefine.DECK_MAX;i++) {
			FormationBlock fb = blockDeckFormationBlockDic["Block" + i];
			if (fb.formationCard != null) {
				switch (fb.formationCard.card_type) {
				case FormationDefine.CardType.CHARACTER:
					dic.Add("deck" + i + "_card",fb.formationCard.serial);
					local_json += "deck" + i + "_card=" + fb.formationCard.serial + "&";
					Debug.Log("deck" + i + "_card : " + fb.formationCard.serial);
					break;
				case FormationDefine.CardType.VEHICLE:
					dic.Add("deck" + i + "_vehicle",fb.formationCard.serial);
					local_json += "deck" + i + "_vehicle=" + fb.formationCard.serial + "&";
					Debug.Log("deck" + i + "_vehicle : " + fb.formationCard.serial);
					break;
				case FormationDefine.CardType.STACK:
					dic.Add("deck" + i + "_stack",fb.formationCard.serial);
					local_json += "deck" + i + "_stack=" + fb.formationCard.serial + "&";
					local_json += "deck" + i + "_stack_num=" + fb.formationCard.stackBlockDic["Block" + i] + "&";
					Debug.Log("deck" + i + "_stack : " + fb.formationCard.serial);
					dic.Add("deck" + i + "_stack_num",fb.formationCard.stackBlockDic["Block" + i].ToString());
					break;
				}
			}
		}

		local_json += "reload_flag=1";
		string template_name = string.Empty;
		//テンプレ保存処理
		if (number != 0) {
			// Template slots also send a rename request. The name is the placeholder text, which
			// holds the current name, while the input is empty; otherwise it is the typed text.
			string url = NetworkManager.GetUri("card/deck/save_template_name_do");
			Dictionary<string,string> dicTemplate = new Dictionary<string,string>();
			dicTemplate.Add("deck_no",number.ToString());
			if (templateDialog.transform.FindChild("InputField/Placeholder").GetComponent<Text>().enabled) {
				template_name = templateDialog.transform.FindChild("InputField/Placeholder").GetComponent<Text>().text;
			}
			else {
				template_name = templateDialog.transform.FindChild("InputField/Text").GetComponent<Text>().text;
			}
			dicTemplate.Add("name",template_name);
			NetworkManager.RequestPostHttp("SaveTemplate",url,dicTemplate);

		}

		// The copy stays until a save succeeds. If the screen is left before that, the next start
		// offers to restore it through caution dialog 9.
		SystemData.SetDeckEdit(local_json);
		NetworkManager.RequestPostHttp("Save",deckFieldSaveUrl,dic);

		yield return StartCoroutine(WaitSaving(number,local_json,template_name));
	}

	/// <summary>
	/// Polls the "Save" and "SaveTemplate" requests each frame until both are marked done.
	/// endflag[1] starts as done for plain saves, which send no template request. Any status other
	/// than Access marks that request done, including NoAccess. A time-out on either request also
	/// marks the other done, and an Error leaves the screen through PostProcess(false) and
	/// Controller.OnError.
	/// </summary>
	IEnumerator WaitSaving(int number,string json,string template_name) {
		bool[] endflag = new bool[] { false,((number == 0) ? true : false) };
		bool timeoutflag = false;
		bool saveErrorFlag = false;
		while (true) {
			if (!endflag[0] && NetworkManager.CheckWwwAccessMode("Save") != NetworkManager.Status.Access) {
				//通信終了で
				switch (NetworkManager.CheckWwwAccessMode("Save")) {
				case NetworkManager.Status.TimeOut:
					//タイムアウト
					timeoutflag = true;
					endflag[1] = true;
					break;
				case NetworkManager.Status.NoAccess:
				case NetworkManager.Status.Access:
				break;
				case NetworkManager.Status.Finished:
					//通信完了。
					WWW www_temp = NetworkManager.GetWwwData("Save");
					if (string.IsNullOrEmpty(www_temp.error)) {
						//code成功
						Debug.Log("SUCCESS SAVING " + www_temp.text + " " + www_temp.error);
						//プレイヤーデッキ版で短縮コード: 503 エラーじゃなかったら
						if (!www_temp.text.Contains("\"code\":503")) {
							// A successful reply without "code":503 in its text clears the local
							// copy. With it, the copy stays for recovery.
							SystemData.SetDeckEdit(string.Empty);
						}
					}
					else {
						//code失敗
						Debug.Log("FINISH ERROR SAVING " + www_temp.text + " " + www_temp.error);
						saveErrorFlag = true;
						SetVisibilityErrorDialog(1);
					}
				break;
				case NetworkManager.Status.Error:
					endflag[1] = true;
					PostProcess(false);
					Controller.OnError(Controller.ErrorType.NetworkCommunication);

				break;
				}
				//保存処理完了
				Debug.Log("Access Mode " + NetworkManager.CheckWwwAccessMode("Save"));
				endflag[0] = true;
			}

			if (!endflag[1] && NetworkManager.CheckWwwAccessMode("SaveTemplate") != NetworkManager.Status.Access) {
				//通信終了で
				switch (NetworkManager.CheckWwwAccessMode("SaveTemplate")) {
				case NetworkManager.Status.TimeOut:
					//タイムアウト
					timeoutflag = true;
					endflag[0] = true;
					break;
				case NetworkManager.Status.NoAccess:
				case NetworkManager.Status.Access:
				break;
				case NetworkManager.Status.Finished:
					//通信完了。
					WWW www_temp = NetworkManager.GetWwwData("SaveTemplate");
					if (string.IsNullOrEmpty(www_temp.error)) {
						//code成功
						Debug.Log("SUCCESS SAVING TEMPLATE " + www_temp.text + " " + www_temp.error);
						// A successful rename also clears the local copy.
						SystemData.SetDeckEdit(string.Empty);
					}
					else {
						//code失敗
						Debug.Log("ERROR SAVING TEMPLATE " + www_temp.text + " " + www_temp.error);
						SetVisibilityErrorDialog(1);
					}
				break;
				case NetworkManager.Status.Error:
					endflag[0] = true;
					PostProcess(false);
					Controller.OnError(Controller.ErrorType.NetworkCommunication);

				break;
				}
				//テンプレデータ処理完了
				Debug.Log("SAVE TEMP NAME " + NetworkManager.CheckWwwAccessMode("SaveTemplate"));
				endflag[1] = true;
			}

			if (endflag[0] && endflag[1]) break;


			yield return 0;
		}
		// Both requests are reset after the loop, so the next save starts fresh.
		NetworkManager.ResetRequest("SaveTemplate");
		NetworkManager.ResetRequest("Save");
		saveDialog.Cancel();
		templateDialog.Cancel();

		if (!timeoutflag) {
			if (number == 0) {
				// Only a plain save with no time-out or error leaves the screen; a template save
				// stays on it.
				if (!saveErrorFlag) PostProcess(true);
				else spinnerDialog.Hide();
			}
			else {
				// number is a slot from 1 to 3 here, matching templateNameArray.
				Debug.Log("TEMPLATE SAVED " + template_name);
				//テンプレートを保存する処理
				templateNameArray[number - 1] = template_name;
				spinnerDialog.Hide();
			}
		}
		else {
			spinnerDialog.Hide();
			timeOutDialog.Show();
			Debug.Log("SAVE FAILED TIMEOUT");

		}
	}


	//デッキデータ受信
	public void LoadDeck(int number) {
		// Shows the spinner and requests a deck: 0 loads auto_all, 1 to 6 load temp1 to temp6, and
		// 7 loads copy. Any other number sends an empty load_deck_template.
		spinnerDialog.Show();
		StartCoroutine(LoadDeckCoroutine(number));
	}
	public IEnumerator LoadDeckCoroutine(int number) {
		string type = string.Empty;
		Dictionary<string,string> dic = new Dictionary<string,string>();
		switch (number) {
		case 0: type = "auto_all";
		break;
		case 1: type = "temp1";
		break;
		case 2: type = "temp2";
		break;
		case 3: type = "temp3";
		break;
		case 4: type = "temp4";
		break;
		case 5: type = "temp5";
		break;
		case 6: type = "temp6";
		break;
		case 7: type = "copy";
		break;
		}

		Debug.Log("LOAD DECK " + type);
		dic.Add("load_deck_template",type);
		NetworkManager.RequestPostHttp("Load",deckFieldLoadUrl,dic);

		yield return StartCoroutine(WaitLoading(type));


	}

	//デッキ情報を空にする
	public void ClearDeck() {
		// Empties every deck block. Each placed list card is unlinked, and stack copies go back to
		// stock by subtracting the count shown on the 1x1 layer block with the same number, after
		// which the card's block map is cleared. All taken flags are dropped, then the totals are
		// recomputed and every layer block is wiped.
		for (int i = 1;i <= FormationDefine.DECK_MAX;i++) {
			FormationBlock fb = blockDeckFormationBlockDic["Block" + i];
			if (fb.formationCard != null) {
				SetInstalledCard(fb.formationCard,null);
				Debug.Log("deck clear " + fb.formationCard.name);
				if (fb.formationCard.card_type == FormationDefine.CardType.STACK) {
					FormationBlock fb_tmp = GameObject.Find("Grid/Block1_1/Block" + i).GetComponent<FormationBlock>();
					fb.formationCard.stack_in_field_num -= Int32.Parse(fb_tmp.StackText.text);
					fb.formationCard.stackBlockDic.Clear();
				}
			}
			fb.formationCard = null;
			fb.vehicleSetFlag = false;
			fb.deckIndex = -1;

		}
		// As in LoadDeckProc, the second call sees no change, so it leaves zero deltas and
		// refreshes the cost-over state.
		CalcDeck();CalcDeck();
		ClearAllBlock();
	}
	/// <summary>
	/// Waits for the "Load" request. Any status other than Access ends the wait after one action:
	/// Finished applies the reply, TimeOut shows the time-out alert and Error leaves the screen.
	/// Afterwards the request is reset and the spinner hidden.
	/// </summary>
	IEnumerator WaitLoading(string type) {
		bool endflag = false;
		while (true) {
			//通信終了で
			if (NetworkManager.CheckWwwAccessMode("Load") != NetworkManager.Status.Access) {
				switch (NetworkManager.CheckWwwAccessMode("Load")) {
				case NetworkManager.Status.TimeOut:
					//タイムアウト
					timeOutDialog.Show();
					break;
				case NetworkManager.Status.NoAccess:
				case NetworkManager.Status.Access:
				break;
				case NetworkManager.Status.Finished:
					//データ受信完了。
					FinishLoad();
				break;
				case NetworkManager.Status.Error:
					PostProcess(false);
					Controller.OnError(Controller.ErrorType.NetworkCommunication);
				break;
				}
				endflag = true;
			}

			if (endflag) {
				NetworkManager.ResetRequest("Load");
				spinnerDialog.Hide();
				break;
			}
			yield return 0;
		}
	}
	/// <summary>
	/// An empty reply shows the error dialog and leaves the deck as it is. Otherwise the deck is
	/// cleared first, then the reply is split on '&amp;' into key=value pairs until a fragment
	/// containing "reload". A fragment containing "code":503 stops parsing and leaves the screen
	/// with a network error, after the deck has already been cleared.
	/// </summary>
	void FinishLoad() {//load完了後の処理
		bool codeFlag = false;
		WWW www_temp = NetworkManager.GetWwwData("Load");
		Debug.Log("LoAD " + www_temp.text);
		if (string.IsNullOrEmpty(www_temp.text)) {
			SetVisibilityErrorDialog(1);
			return;
		}
		string[] cut = { "&" };
		string[] deckDataArray = www_temp.text.Split(cut,StringSplitOptions.None);
		Dictionary<string,string> deckdic = new Dictionary<string,string>();
		//一旦空にして引数で入れる
		ClearDeck();
		foreach (string v in deckDataArray) {
			//ローカルなら引数で入っているリロードフラグが出る
			if (v.Contains("reload")) break;


			//プレイヤーデッキ版で503エラー発生したとき本文にcode:503が含まれてる
			if (v.Contains("\"code\":503")) {
				codeFlag = true;
				break;
			}


			string str = v.Substring(0,v.IndexOf('='));
			str = str.Substring(4,(str.IndexOf('_') - 4));
			// The key is the text before the first '=' and the value is the rest. A fragment
			// without '=' makes IndexOf return -1 and Substring throw, and a repeated key makes
			// Add throw.
			deckdic.Add(v.Substring(0,v.IndexOf('=')),v.Substring(v.IndexOf('=') + 1));
		}


		if (!codeFlag) {
			// Places the parsed deck without the local-edit check.
			LoadDeckProc(deckdic);
		}
		else {
			spinnerDialog.Hide();

			PostProcess(false);
			Controller.OnError(Controller.ErrorType.NetworkCommunication);
		}
	}

	//カードの攻撃力装甲値をスタック数に合わせて算出する
	public static void SetStackParam(FormationCard card,int num) {
		//編成数０以下はＵＩ表示処理のみとする
		//INPUTが選択できる場合編成数は１を最低値とする
		cardInfo.cost.text = CalcStackCost(num).ToString();
		// The cost was already taken from the raw count, and a count of 0 also costs 1. The stats
		// below treat 0 as one copy, so the dialog never shows zero stats. For example, atk 5 with
		// 14 copies shows 70, and acc 30 becomes 38.
		if (num == 0) num = 1;
		cardInfo.atk.text = (card.atk * num).ToString();
		if (num > 10) {
			cardInfo.acc.text = CalcStackAcc(card.acc,num).ToString();
		}
		else {
			cardInfo.acc.text = (card.acc).ToString();
		}

		cardInfo.hp.text = (card.hp * num).ToString();
		cardInfo.def.text = (card.def * num).ToString();
		cardInfo.eva.text = (card.eva * num).ToString();
	}

	//スタックカードの編成数を変更
	public static void SetStackNum(int flag) {
		// Moves copies between the dialog's stock and the count to place, reading both from their
		// texts. Case 0, wired to Minus, moves one back to stock while the count is above 0 and
		// stock is below the owned total. Case 1, wired to Plus, moves one out of stock while the
		// count is below 40. Case 2, wired to Max, places the smaller of available and
		// stack_num_max, where available is owned minus in field; 30 owned, 10 in field and max 15
		// give count 15 and stock 5.
		int stockTmp = Convert.ToInt32(cardInfo.stock.text),stackNumTmp = Convert.ToInt32(cardInfo.stack_num.text);
		Debug.Log("stock " + stockTmp + " stack_num " + stackNumTmp);
		Debug.Log("select stack_have_num " + SelectedCard.stack_have_num + " in_field " + SelectedCard.stack_in_field_num);


		//flagプラス０、マイナス１、最大２
		switch (flag) {
		case 0: //プラス
			if (stockTmp < SelectedCard.stack_have_num && stackNumTmp > 0) {
				cardInfo.stock.text = (stockTmp + 1).ToString();
				cardInfo.stack_num.text = (stackNumTmp - 1).ToString();
				CardInfoAnim.transform.FindChild("Mask/Content/Plus").GetComponent<Button>().interactable = true;

				if ((stackNumTmp - 1) == 0) {
					CardInfoAnim.transform.FindChild("Mask/Content/Minus").GetComponent<Button>().interactable = false;
				}
			}

			break;
		case 1: //マイナス
			if (stockTmp > 0 && stackNumTmp < 40) {
				cardInfo.stock.text = (stockTmp - 1).ToString();
				cardInfo.stack_num.text = (stackNumTmp + 1).ToString();
				if ((stockTmp - 1) <= 0 || (stackNumTmp + 1) >= 40) {
					CardInfoAnim.transform.FindChild("Mask/Content/Plus").GetComponent<Button>().interactable = false;
				}
				CardInfoAnim.transform.FindChild("Mask/Content/Minus").GetComponent<Button>().interactable = true;
			}
			else {
				CardInfoAnim.transform.FindChild("Mask/Content/Plus").GetComponent<Button>().interactable = false;
			}
			break;
		case 2: //MAX
			if ((SelectedCard.stack_have_num - SelectedCard.stack_in_field_num) >= SelectedCard.stack_num_max) {
				cardInfo.stock.text = ((SelectedCard.stack_have_num - SelectedCard.stack_in_field_num) - SelectedCard.stack_num_max).ToString();
				cardInfo.stack_num.text = SelectedCard.stack_num_max.ToString();
			}
			else {
				cardInfo.stock.text = "0";
				cardInfo.stack_num.text = (SelectedCard.stack_have_num - SelectedCard.stack_in_field_num).ToString();
			}
			if (Convert.ToInt32(cardInfo.stack_num.text) == 0) {
				CardInfoAnim.transform.FindChild("Mask/Content/Minus").GetComponent<Button>().interactable = false;
			}
			else {
				CardInfoAnim.transform.FindChild("Mask/Content/Minus").GetComponent<Button>().interactable = true;
			}
			CardInfoAnim.transform.FindChild("Mask/Content/Plus").GetComponent<Button>().interactable = false;
			break;
		}


		SetStackParam(SelectedCard,Convert.ToInt32(cardInfo.stack_num.text));
	}

	//スタックの編成数を計算
	private static int CalcStackNum() {
		// Totals the stack copies in the deck, summing each stack card's per-block counts once no
		// matter how many blocks it sits on. A card with 12 on Block2 and 8 on Block5 counts 20,
		// not 40.
		FormationBlock fb = null;
		int result = 0;
		List<string> calcList = new List<string>();

		for (int i = 1;i <= FormationDefine.DECK_MAX;i++) {

			fb = blockDeckFormationBlockDic["Block" + i];
			if (fb.formationCard != null) {
				//スタックかつ一回計算済みでない場合ならばスタック数を合計する
				switch (fb.formationCard.card_type) {
				case FormationDefine.CardType.STACK:
					if (!calcList.Contains(fb.formationCard.serial)) {
						calcList.Add(fb.formationCard.serial);
						foreach (KeyValuePair<string,int> kv in fb.formationCard.stackBlockDic) {
							result += kv.Value;
						}
					}
				break;
				}
			}
		}
		return result;
	}



	//カード情報をダイアログ表示
	//値を表示
	public static void AssignCardInfo(FormationCard card) {
		// Fills the dialog that matches the card type. Switching type closes the open dialog
		// first. The animator and cardInfo are then pointed at that type's holders, the
		// type-specific fields and buttons are filled, and the shared fields follow.
		if (prevInfoDialog != card.card_type && prevInfoDialog != FormationDefine.CardType.NONE) {
			HideCardInfo();
		}
		//前まで開いていたのダイアログのタイプ
		prevInfoDialog = card.card_type;
		//アタッチ
		switch (card.card_type) {
		case FormationDefine.CardType.CHARACTER:
			CardInfoAnim = CharacterInfoAnim;
			cardInfo = characterCardInfo;
			//キャラクターだけ位置を調整
			Vector2 characterContentPos = new Vector2(0,20);

			cardInfo.skill.text = card.skill;
			cardInfo.skill_text.text = card.skill_text;
			cardInfo.ability_name.text = card.ability_name;
			cardInfo.ability_text.text = card.ability_text;
			// A skill level of 0 shows as blank.
			if (card.skill_lvl != 0) {
				cardInfo.skill_lvl.text = card.skill_lvl.ToString();
			}
			else {
				cardInfo.skill_lvl.text = string.Empty;
			}
			cardInfo.evolve.text = card.evo_text;
			// The evolve text's x position comes from EVOLVE_TEXT_POS[rare].
			cardInfo.evolve.GetComponent<RectTransform>().anchoredPosition = new UnityEngine.Vector2(FormationDefine.EVOLVE_TEXT_POS[card.rare],0);
			SetAttributeImage(card.attributeArray);
			cardInfo.skill.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(card.skill));
			cardInfo.ability_name.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(card.ability_name));
			cardInfo.leaderObj.SetActive(card.is_leader);

			characterInfoContent.anchoredPosition = characterContentPos;
			break;
		case FormationDefine.CardType.VEHICLE:
			CardInfoAnim = VehicleInfoAnim;
			cardInfo = vehicleCardInfo;

			cardInfo.skill.text = card.skill;
			cardInfo.skill_text.text = card.skill_text;
			if (card.skill_lvl != 0) {
				cardInfo.skill_lvl.text = card.skill_lvl.ToString();
			}
			else {
				cardInfo.skill_lvl.text = string.Empty;
			}
			cardInfo.durability.text = card.durability;
			cardInfo.x_size.text = card.x_size;
			cardInfo.y_size.text = card.y_size;

			SetAttributeImage(card.attributeArray);
			cardInfo.skill.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(card.skill));
			break;
		case FormationDefine.CardType.STACK:
			CardInfoAnim = StackInfoAnim;
			cardInfo = stackCardInfo;
			SetAttributeImage(card.attributeArray);
			//初期値として残りの枚数は編成数を引いた数を表示する
			//編成可能が１以上場合はそれを表示しそれ以外はマイナスボタンを押せない状態
			if ((card.stack_have_num - card.stack_in_field_num) != 0) {
				// Opens with one copy ready to place when any are available, so 20 available shows
				// stock 19 and count 1. With none available the count is 0 and the stock shows the
				// plain difference.
				cardInfo.stock.text = ((card.stack_have_num - card.stack_in_field_num) - 1).ToString();
				cardInfo.stack_num.text = "1";
			}
			else {
				cardInfo.stock.text = (card.stack_have_num - card.stack_in_field_num).ToString();
				cardInfo.stack_num.text = "0";
			}


			//ボタンを追加
			Transform content1 = CardInfoAnim.transform;
			// Listeners are cleared before adding, so repeated opens do not register duplicates.
			content1.FindChild("Mask/Content/Minus").GetComponent<Button>().onClick.RemoveAllListeners();
			content1.FindChild("Mask/Content/Plus").GetComponent<Button>().onClick.RemoveAllListeners();
			content1.FindChild("Mask/Content/Max").GetComponent<Button>().onClick.RemoveAllListeners();
			content1.FindChild("Mask/Content/Minus").GetComponent<Button>().onClick.AddListener(() => {
				_PlaySound("se_sys_tap");
				SetStackNum(0);
			});
			content1.FindChild("Mask/Content/Plus").GetComponent<Button>().onClick.AddListener(() => {
				_PlaySound("se_sys_tap");
				SetStackNum(1);
			});
			content1.FindChild("Mask/Content/Max").GetComponent<Button>().onClick.AddListener(() => {
				_PlaySound("se_sys_tap");
				SetStackNum(2);
			});
			//表示
			content1.FindChild("Mask/Content/Minus").gameObject.SetActive(true);
			content1.FindChild("Mask/Content/Plus").gameObject.SetActive(true);
			content1.FindChild("Mask/Content/Max").gameObject.SetActive(true);
			content1.FindChild("Mask/Content/Stock").gameObject.SetActive(true);
			content1.FindChild("Mask/Content/StockValue").gameObject.SetActive(true);


		break;
		}

		cardInfo.card.sprite = card.cardImage.sprite;
		// The rarity image is then sized to 65% of its texture, so a 200x40 strip becomes 130x26.
		cardInfo.rarity.sprite = card.rarity_sprite;
		// カード画像のサイズを取得して表示
		cardInfo.rarity.GetComponent<RectTransform>().sizeDelta = new Vector2(card.rarity_sprite.textureRect.width * 0.65f,card.rarity_sprite.textureRect.height * 0.65f);
		cardInfo.card_name.text = card.card_name;
		cardInfo.lvl.text = card.lvl.ToString();
		cardInfo.range.text = card.range;
		cardInfo.atk.text = card.atk.ToString();
		cardInfo.acc.text = card.acc.ToString();
		cardInfo.hp.text = card.hp.ToString();
		cardInfo.cost.text = card.cost.ToString();
		cardInfo.def.text = card.def.ToString();
		cardInfo.eva.text = card.eva.ToString();
		cardInfo.action.text = card.action;
		cardInfo.atk_ptn.text = card.atk_ptn;

		SetInfoColor(card.evo_is_perfect);


		CardInfoAnim.transform.FindChild("Mask/Content/Epc").gameObject.SetActive(card.is_special);
		CardInfoAnim.transform.FindChild("Mask/Content/Pilot").gameObject.SetActive(card.is_pilot);

	}

	//各種新編成パーツの色の設定
	private static void SetInfoColor(string is_evomax) {
		// Any non-empty evo_is_perfect colours all value texts with EVO_MAX_COLOR; otherwise they
		// are white.
		Color temp = !string.IsNullOrEmpty(is_evomax) ? FormationDefine.EVO_MAX_COLOR : Color.white;
		cardInfo.card_name.color =
			cardInfo.atk_ptn.color =
			cardInfo.action.color =
			cardInfo.eva.color =
			cardInfo.def.color =
			cardInfo.cost.color =
			cardInfo.hp.color =
			cardInfo.acc.color =
			cardInfo.atk.color =
			cardInfo.range.color =
			cardInfo.range.color =
			cardInfo.lvl.color = temp;
	}

	//リストを種類別に分ける
	public void SeparateCardList() {
		// Appends each card to its type list, so this runs once, after the cards exist.
		foreach (FormationCard fc in formationCardList) {
			switch (fc.card_type) {
			case FormationDefine.CardType.CHARACTER:
				characterList.Add(fc);
				break;
			case FormationDefine.CardType.VEHICLE:
				vehicleList.Add(fc);
				break;
			case FormationDefine.CardType.STACK:
				stackList.Add(fc);
				break;
			}
		}
	}

	//表示するカードの切り替え
	public void DisplayCardType(int cardtype) {
		// Parks every card under the hidden holder, then reparents the chosen type's list into the
		// visible content in list order. cardtype must be one of the three types; otherwise the
		// list stays null and the loop throws.
		foreach (FormationCard fc in formationCardList) {
			fc.transform.SetParent(invisibleTransform);
		}
		List<FormationCard> TmpList = null;
		switch ((FormationDefine.CardType)cardtype) {
		case FormationDefine.CardType.CHARACTER:
			TmpList = characterList;
		break;
		case FormationDefine.CardType.VEHICLE:
			TmpList = vehicleList;
		break;
		case FormationDefine.CardType.STACK:
			TmpList = stackList;
		break;
		}
		foreach (FormationCard fc in TmpList) {
			fc.transform.SetParent(contentRTransform);
		}
	}

	//カード情報ダイアログのアタッチを記述
	void InitializeInfoDialog() {
		// Binds the three card info dialogs once. It writes their labels from the variable block
		// and stores each value Text or Image in a CardInfo holder. Type-specific bindings follow:
		// skills and ability for characters, skill, durability and size for vehicles, and stock
		// and count for stacks. It then wires each Close button, and all three dialogs start
		// hidden.
		characterCardInfo = new FormationDefine.CardInfo();
		vehicleCardInfo = new FormationDefine.CardInfo();
		stackCardInfo = new FormationDefine.CardInfo();
		Button button;
		Dictionary<string,string> cardInfoLabelDic = new Dictionary<string,string>();
		cardInfoLabelDic.Add("atk",(string)variableDic["atk_text"]);
		cardInfoLabelDic.Add("def",(string)variableDic["def_text"]);
		cardInfoLabelDic.Add("acc",(string)variableDic["acc_text"]);
		cardInfoLabelDic.Add("eva",(string)variableDic["eva_text"]);
		cardInfoLabelDic.Add("hp",(string)variableDic["hp_text"]);
		cardInfoLabelDic.Add("cost",(string)variableDic["cost_text"]);
		cardInfoLabelDic.Add("lvl",(string)variableDic["lvl_text"]);
		cardInfoLabelDic.Add("range",(string)variableDic["range_text"]);
		cardInfoLabelDic.Add("action",(string)variableDic["action_text"]);
		cardInfoLabelDic.Add("atk_ptn",(string)variableDic["atk_ptn_text"]);
		cardInfoLabelDic.Add("attribute",(string)variableDic["attribute_text"]);

		FormationDefine.CardInfo[] cardInfoArray = { characterCardInfo,vehicleCardInfo,stackCardInfo };
		Transform[] contentTransform = { CharacterInfoAnim.transform,VehicleInfoAnim.transform,StackInfoAnim.transform };
		for (int i = 0;i < cardInfoArray.Length;i++) {
			contentTransform[i].FindChild("Mask/Content/Rare").GetComponent<Text>().text = (string)variableDic["rare_text"];
			contentTransform[i].FindChild("Mask/Content/DetailLeft/Range").GetComponent<Text>().text = cardInfoLabelDic["range"];
			contentTransform[i].FindChild("Mask/Content/DetailLeft/Lv").GetComponent<Text>().text = cardInfoLabelDic["lvl"];
			contentTransform[i].FindChild("Mask/Content/DetailLeft/Atk").GetComponent<Text>().text = cardInfoLabelDic["atk"];
			contentTransform[i].FindChild("Mask/Content/DetailLeft/Acc").GetComponent<Text>().text = cardInfoLabelDic["acc"];
			contentTransform[i].FindChild("Mask/Content/DetailLeft/Hp").GetComponent<Text>().text = cardInfoLabelDic["hp"];

			contentTransform[i].FindChild("Mask/Content/DetailRight/Cost").GetComponent<Text>().text = cardInfoLabelDic["cost"];
			contentTransform[i].FindChild("Mask/Content/DetailRight/Def").GetComponent<Text>().text = cardInfoLabelDic["def"];
			contentTransform[i].FindChild("Mask/Content/DetailRight/Eva").GetComponent<Text>().text = cardInfoLabelDic["eva"];
			Debug.Log("fff " + contentTransform[i].name);
			contentTransform[i].FindChild("Mask/Content/DetailBottom1/Action").GetComponent<Text>().text = cardInfoLabelDic["action"];
			contentTransform[i].FindChild("Mask/Content/DetailBottom1/AtkPtn").GetComponent<Text>().text = cardInfoLabelDic["atk_ptn"];
			contentTransform[i].FindChild("Mask/Content/DetailBottom1/Attribute").GetComponent<Text>().text = cardInfoLabelDic["attribute"];

			//attribute
			cardInfoArray[i].card = contentTransform[i].FindChild("Mask/Content/Card").GetComponent<Image>();
			cardInfoArray[i].rarity = contentTransform[i].FindChild("Mask/Content/Rare/RareValue").GetComponent<Image>();
			cardInfoArray[i].card_name = contentTransform[i].FindChild("Name").GetComponent<Text>();
			cardInfoArray[i].lvl = contentTransform[i].FindChild("Mask/Content/DetailLeft/LvValue").GetComponent<Text>();
			cardInfoArray[i].range = contentTransform[i].FindChild("Mask/Content/DetailLeft/RangeValue").GetComponent<Text>();
			cardInfoArray[i].atk = contentTransform[i].FindChild("Mask/Content/DetailLeft/AtkValue").GetComponent<Text>();
			cardInfoArray[i].acc = contentTransform[i].FindChild("Mask/Content/DetailLeft/AccValue").GetComponent<Text>();
			cardInfoArray[i].hp = contentTransform[i].FindChild("Mask/Content/DetailLeft/HpValue").GetComponent<Text>();

			cardInfoArray[i].cost = contentTransform[i].FindChild("Mask/Content/DetailRight/CostValue").GetComponent<Text>();
			cardInfoArray[i].def = contentTransform[i].FindChild("Mask/Content/DetailRight/DefValue").GetComponent<Text>();
			cardInfoArray[i].eva = contentTransform[i].FindChild("Mask/Content/DetailRight/EvaValue").GetComponent<Text>();

			cardInfoArray[i].action = contentTransform[i].FindChild("Mask/Content/DetailBottom1/ActionValue").GetComponent<Text>();
			cardInfoArray[i].atk_ptn = contentTransform[i].FindChild("Mask/Content/DetailBottom1/AtkPtnValue").GetComponent<Text>();
			cardInfoArray[i].attributeImage = new Image[FormationDefine.ATTRIBUTE_MAX];
			for (int j = 0;j < cardInfoArray[i].attributeImage.Length;j++) {
				cardInfoArray[i].attributeImage[j] = contentTransform[i].FindChild("Mask/Content/DetailBottom1/AttributeImageValue/Image" + (j + 1)).GetComponent<Image>();
			}

			switch (i) {
			case 0:
				contentTransform[i].FindChild("Mask/Content/SkillAbility/DetailBottom2/Skill").GetComponent<Text>().text = (string)variableDic["skill_text"];
				contentTransform[i].FindChild("Mask/Content/SkillAbility/DetailBottom2/SkillLv").GetComponent<Text>().text = (string)variableDic["skill_lvl_text"];
				contentTransform[i].FindChild("Mask/Content/SkillAbility/DetailBottom3/Ability").GetComponent<Text>().text = (string)variableDic["ability_text"];
				cardInfoArray[i].evolve = contentTransform[i].FindChild("Mask/Content/Rare/EvolveValue").GetComponent<Text>();
				cardInfoArray[i].skill = contentTransform[i].FindChild("Mask/Content/SkillAbility/DetailBottom2/SkillValue").GetComponent<Text>();
				cardInfoArray[i].skill_text = contentTransform[i].FindChild("Mask/Content/SkillAbility/DetailBottom2/TextValue/Wrap/Content/Value").GetComponent<Text>();
				cardInfoArray[i].skill_lvl = contentTransform[i].FindChild("Mask/Content/SkillAbility/DetailBottom2/SkillLvValue").GetComponent<Text>();

				cardInfoArray[i].ability_name = contentTransform[i].FindChild("Mask/Content/SkillAbility/DetailBottom3/AbilityValue").GetComponent<Text>();
				cardInfoArray[i].ability_text = contentTransform[i].FindChild("Mask/Content/SkillAbility/DetailBottom3/TextValue/Wrap/Content/Value").GetComponent<Text>();


				cardInfoArray[i].leaderObj = contentTransform[i].FindChild("Mask/Content/Leader").gameObject;
			break;
			case 1:
				contentTransform[i].FindChild("Mask/Content/DetailBottom2/Skill").GetComponent<Text>().text = (string)variableDic["skill_text"];
				contentTransform[i].FindChild("Mask/Content/DetailBottom2/SkillLv").GetComponent<Text>().text = (string)variableDic["skill_lvl_text"];
				contentTransform[i].FindChild("Mask/Content/DetailBottom1/Durability").GetComponent<Text>().text = (string)variableDic["vehicle_durability_text"];
				contentTransform[i].FindChild("Mask/Content/DetailBottom1/SizeX").GetComponent<Text>().text = (string)variableDic["vehicle_x_size_text"];
				contentTransform[i].FindChild("Mask/Content/DetailBottom1/SizeY").GetComponent<Text>().text = (string)variableDic["vehicle_y_size_text"];
				cardInfoArray[i].skill = contentTransform[i].FindChild("Mask/Content/DetailBottom2/SkillValue").GetComponent<Text>();
				cardInfoArray[i].skill_text = contentTransform[i].FindChild("Mask/Content/DetailBottom2/SkillTextValue/Wrap/Content/Value").GetComponent<Text>();
				cardInfoArray[i].skill_lvl = contentTransform[i].FindChild("Mask/Content/DetailBottom2/SkillLvValue").GetComponent<Text>();
				cardInfoArray[i].durability = contentTransform[i].FindChild("Mask/Content/DetailBottom1/DurabilityValue").GetComponent<Text>();
				cardInfoArray[i].x_size = contentTransform[i].FindChild("Mask/Content/DetailBottom1/SizeXValue").GetComponent<Text>();
				cardInfoArray[i].y_size = contentTransform[i].FindChild("Mask/Content/DetailBottom1/SizeYValue").GetComponent<Text>();


			break;
			case 2:
				contentTransform[i].FindChild("Mask/Content/Stock").GetComponent<Text>().text = (string)variableDic["stack_stock_text"];
				cardInfoArray[i].stock = contentTransform[i].FindChild("Mask/Content/StockValue").GetComponent<Text>();
				cardInfoArray[i].stack_num = contentTransform[i].FindChild("Mask/Content/Stack/Text").GetComponent<Text>();
			break;
			}


			//削除ボタン
			contentTransform[i].transform.FindChild("Remove/Text").GetComponent<Text>().text = (string)variableDic["ui_detail_button_deck"];
			//閉じる
			contentTransform[i].transform.FindChild("Close/Text").GetComponent<Text>().text = (string)variableDic["ui_detail_button_undeck"];
			button = contentTransform[i].transform.FindChild("Close").GetComponent<Button>();
			button.onClick.RemoveAllListeners();
			// Close does the same as CloseInfoDialog.
			button.onClick.AddListener(() => {
				PlaySound("se_sys_menu_cls");
				ResetFocusBlock();
				HideCardInfo();
				DispCardInfoFlag = FormationDefine.DispCardInfo.None;
				prevInfoDialog = FormationDefine.CardType.NONE;
			});

			//スタックのプラス・マイナスボタンを開閉ごとに有効化
			if (i == 2) {
				// The stack dialog's Close also re-enables Plus and Minus, which SetStackNum and
				// ShowCardInfo may have disabled.
				button.onClick.AddListener(() => {
					CardInfoAnim.transform.FindChild("Mask/Content/Plus").GetComponent<Button>().interactable = true;
					CardInfoAnim.transform.FindChild("Mask/Content/Minus").GetComponent<Button>().interactable = true;
				});
			}
		}


		CharacterInfoAnim.gameObject.SetActive(false);
		VehicleInfoAnim.gameObject.SetActive(false);
		StackInfoAnim.gameObject.SetActive(false);
	}

	public void CloseInfoDialog() {
		PlaySound("se_sys_menu_cls");
		ResetFocusBlock();
		HideCardInfo();
		DispCardInfoFlag = FormationDefine.DispCardInfo.None;
		prevInfoDialog = FormationDefine.CardType.NONE;
	}

	/// <summary>
	/// Plays the check sound only when the toggle turns on.
	/// </summary>
	private void PlaySoundToggle(Toggle toggle) {
		toggle.onValueChanged.AddListener((a) => {
			Toggle t_tmp = toggle;
			if (t_tmp.isOn) PlaySound("se_sys_check");
		});
	}

	/// <summary>
	/// Writes the header, tab, filter, sort and footer labels from the variable block and hooks up
	/// the toggle sounds. Filter labels come from sort1_select0 to 8, in the order All, three
	/// attributes, five others; sort labels come from sort2_select0 to 16.
	/// </summary>
	void AssignJsonData() {
		//ヘッダー
		Transform header_tmp = GameObject.Find("Header").transform;
		header_tmp.FindChild("TitleText").GetComponent<Text>().text = (string)variableDic["title_text"] + "        " + (string)variableDic["front_text"];
		header_tmp.FindChild("Param/AtkText").GetComponent<Text>().text = (string)variableDic["atk_text"];
		header_tmp.FindChild("Param/DefText").GetComponent<Text>().text = (string)variableDic["def_text"];
		header_tmp.FindChild("Param/CostText").GetComponent<Text>().text = (string)variableDic["cost_text"];
		cardTypeArray = new string[] { (string)variableDic["tab_card_text"],(string)variableDic["tab_stack_text"],(string)variableDic["tab_vehicle_text"] };
		//ソート・絞込み
		//other
		GameObject.Find("CardListSelectBox/Info/Background/Label").GetComponent<Text>().text = (string)variableDic["info"];
		if (variableDic.Contains("category")) GameObject.Find("CardListSelectBox/SortFilterWrap/TypeWrap/Title").GetComponent<Text>().text = (string)variableDic["category"];
		if (variableDic.Contains("filter")) GameObject.Find("CardListSelectBox/SortFilterWrap/FilterWrap/Title").GetComponent<Text>().text = (string)variableDic["filter"];

		//タブ
		for (int i = 0;i < cardTypeArray.Length;i++) {
			Toggle tmpToggle = TypeWindow.FindChild("ButtonWrap/ButtonContent/CardTypeToggle/Toggle" + i).GetComponent<Toggle>();
			tmpToggle.transform.FindChild("Label").GetComponent<Text>().text = cardTypeArray[i];
			PlaySoundToggle(tmpToggle);
		}
		//フィルター
		FilterWindow.FindChild("ButtonWrap/ButtonContent/FilterAll/Toggle/Label").GetComponent<Text>().text = (string)variableDic["sort1_select0"];
		PlaySoundToggle(FilterWindow.FindChild("ButtonWrap/ButtonContent/FilterAll/Toggle").GetComponent<Toggle>());
		for (int i = 0;i < 3;i++) {
			Toggle tmpToggle = FilterWindow.FindChild("ButtonWrap/ButtonContent/FilterAttribute/Toggle" + i).GetComponent<Toggle>();
			tmpToggle.transform.FindChild("Label").GetComponent<Text>().text = (string)variableDic["sort1_select" + (i + 1)];
			PlaySoundToggle(tmpToggle);


		}
		for (int i = 0;i < 5;i++) {
			Toggle tmpToggle = FilterWindow.FindChild("ButtonWrap/ButtonContent/FilterOther/Toggle" + i).GetComponent<Toggle>();
			FilterWindow.FindChild("ButtonWrap/ButtonContent/FilterOther/Toggle" + i + "/Label").GetComponent<Text>().text = (string)variableDic["sort1_select" + (i + 4)];
			PlaySoundToggle(tmpToggle);

		}
		//ソート
		GameObject.Find("CardListSelectBox/SortFilterWrap/SortWrap/Title").GetComponent<Text>().text = (string)variableDic["sort"];
		int num = SystemData.GetDeckSortStatus();
		// A saved sort outside 0 to 16 falls back to 0, the only toggle under Recent; 1 to 16 live
		// under Other.
		if (num < 0 || num > 16) {
			num = 0;
		}
		string path = "ButtonWrap/ButtonContent/Other/Toggle" + num;
		if (num == 0) {
			path = "ButtonWrap/ButtonContent/Recent/Toggle" + num;
		}
		Toggle defaultSelect = SortWindow.FindChild(path).GetComponent<Toggle>();
		// Set before the sort listeners below are attached, so restoring the saved choice does not
		// trigger SortWithToggle.
		defaultSelect.isOn = true;



		Toggle recentSortToggle = SortWindow.FindChild("ButtonWrap/ButtonContent/Recent/Toggle0").GetComponent<Toggle>();
		SortWindow.FindChild("ButtonWrap/ButtonContent/Recent/Toggle0/Label").GetComponent<Text>().text = (string)variableDic["sort2_select0"];
		PlaySoundToggle(recentSortToggle);
		recentSortToggle.onValueChanged.AddListener((flag) => {
			if (flag) {
				SortWithToggle();
			}
		});

		for (int i = 1;i < 17;i++) {
			Toggle tmpToggle = SortWindow.FindChild("ButtonWrap/ButtonContent/Other/Toggle" + i).GetComponent<Toggle>();
			SortWindow.FindChild("ButtonWrap/ButtonContent/Other/Toggle" + i + "/Label").GetComponent<Text>().text = (string)variableDic["sort2_select" + i];
			PlaySoundToggle(tmpToggle);
			tmpToggle.onValueChanged.AddListener((flag) => {
				if (flag) {
					SortWithToggle();
				}
			});
		}

		//フッター
		GameObject.Find("Footer/Save/Label").GetComponent<Text>().text = (string)variableDic["save_menu_button"];
		GameObject.Find("Footer/Load/Label").GetComponent<Text>().text = (string)variableDic["ui_right_button_text"];
		GameObject.Find("Footer/Cancel/Label").GetComponent<Text>().text = (string)variableDic["ui_left_button_text"];

		//テンプレ名
		for (int i = 0;i < templateNameArray.Length;i++) {
			// Reads template_name1 to template_name3; a missing one makes ToString throw.
			templateNameArray[i] = variableDic["template_name" + (i + 1)].ToString();
		}
	}

	//保存後のシンプルさをポプアップに対応
	private void InitializeTemplateName(int num) {
		// Prepares the name dialog for slot num (1 to 3): an empty input with the current name as
		// placeholder, and a save button rebound to SaveDeck(num).
		templateDialog.transform.FindChild("InputField").GetComponent<InputField>().text = string.Empty;
		templateDialog.transform.FindChild("InputField/Placeholder").GetComponent<Text>().text = templateNameArray[num - 1];
		templateDialog.transform.FindChild("ButtonGroup1/Button2").GetComponent<Button>().onClick.RemoveAllListeners();
		templateDialog.transform.FindChild("ButtonGroup1/Button2").GetComponent<Button>().onClick.AddListener(() => {
			SaveDeck(num);
		});
	}


	//新編成ダイアログ初期化
	void InitializeSaveDialog2() {
		// Reformed save dialog: one plain save button and a close button.
		saveDialog = GameObject.Find("SaveDialog2").GetComponent<Dialog>();
		Transform tr = saveDialog.transform;
		saveDialog.Title = (string)variableDic["ui_center_button_text"];
		tr.FindChild("SubTitle1/Text").GetComponent<Text>().text = (string)variableDic["save_menu_header_text"];
		tr.FindChild("SaveButton/Body/Text").GetComponent<Text>().text = (string)variableDic["save_menu_button"];
		tr.FindChild("SaveButton").GetComponent<Button>().onClick.AddListener(() => {
			PlaySound("se_sys_tap");
			SaveDeck(0);
		});
		tr.FindChild("CloseButton/Body/Text").GetComponent<Text>().text = (string)variableDic["ui_detail_button_undeck"];
		tr.FindChild("CloseButton").GetComponent<Button>().onClick.AddListener(() => {
			PlaySound("se_sys_menu_cls");
		});
	}
	void InitializeLoadDialog2() {
		// Reformed load dialog. The auto-fill and clear-deck buttons go through caution dialogs 4
		// and 6, and template loads go through the separate template list.
		loadDialog = GameObject.Find("LoadDialog2").GetComponent<Dialog>();
		Transform tr = loadDialog.transform;
		loadDialog.Title = (string)variableDic["ui_right_button_text"];
		tr.FindChild("SubTitle1/Text").GetComponent<Text>().text = (string)variableDic["menu_auto_self_button"];
		tr.FindChild("Text1").GetComponent<Text>().text = (string)variableDic["menu_auto_all_text"];
		tr.FindChild("AutoButton/Body/Text").GetComponent<Text>().text = (string)variableDic["menu_auto_all_button"];
		tr.FindChild("AutoButton").GetComponent<Button>().onClick.AddListener(() => {
			PlaySound("se_sys_tap");
			PlaySound("se_sys_ok");
			SetVisibilityCautionDialog(4);
		});

		tr.FindChild("SubTitle2/Text").GetComponent<Text>().text = (string)variableDic["menu_template_header_text"];
		tr.FindChild("Text2").GetComponent<Text>().text = (string)variableDic["menu_template_text"];
		tr.FindChild("ButtonGroup2/Button1/Body/Text").GetComponent<Text>().text = (string)variableDic["menu_deck_delete_text"];

		tr.FindChild("ButtonGroup2/Button1").GetComponent<Button>().onClick.AddListener(() => {
			PlaySound("se_sys_tap");
			PlaySound("se_sys_ok");
			SetVisibilityCautionDialog(6);
		});

		tr.FindChild("ButtonGroup2/Button2/Body/Text").GetComponent<Text>().text = (string)variableDic["ui_detail_button_undeck"];
		tr.FindChild("ButtonGroup2/Button2").GetComponent<Button>().onClick.AddListener(() => {
			PlaySound("se_sys_menu_cls");
		});
		if (variableDic.Contains("menu_template_list_button")) {
			tr.FindChild("ButtonTemplateList/Label").GetComponent<Text>().text = variableDic["menu_template_list_button"].ToString();
		}
		tr.FindChild("ButtonTemplateList").GetComponent<Button>().onClick.AddListener(() => {
			PlaySound("se_sys_tap");
			PlaySound("se_sys_ok");
		});
	}

	public void ShowTemplateList() {
		// Only the reformed layout creates the template list; otherwise this does nothing.
		if (templateListDialog == null) return;
		templateListDialog.Show();
	}

	private void InitializeTemplateList() {
		// Wires each template toggle to a caution dialog. Children 0 to 2 open cases 1 to 3 and
		// children 3 to 5 open cases 11 to 13, which load templates 1 to 6. cautionFlag is
		// declared inside the loop, so each listener keeps its own value.
		templateListDialog = GameObject.Find("TemplateListDialog").GetComponent<Dialog>();
		Transform tr_temp = templateListDialog.transform.FindChild("TemplateList/Content");
		for (int i = 0;i < tr_temp.childCount;i++) {
			var cautionFlag = 0;
			switch (i) {
				case 3 :
					cautionFlag = 11;
					break;
				case 4:
					cautionFlag = 12;
					break;
				case 5:
					cautionFlag = 13;
					break;
				default:
					cautionFlag = i + 1;
					break;
			}
			tr_temp.GetChild(i).GetComponent<Toggle>().onValueChanged.AddListener((flag) => {
				PlaySound("se_sys_tap");
				Debug.Log("template_name" + i + " flag : " + flag);
				SetVisibilityCautionDialog(cautionFlag);
			});
			if (variableDic.Contains("template_name" + (i + 1))) {
				tr_temp.GetChild(i).FindChild("Label").GetComponent<Text>().text = variableDic["template_name" + (i + 1)].ToString();
			}
			templateListDialog.transform.FindChild("ButtonClose/Body/Text").GetComponent<Text>().text = (string)variableDic["ui_detail_button_undeck"];
			templateListDialog.transform.FindChild("ButtonClose").GetComponent<Button>().onClick.AddListener(() => {
				PlaySound("se_sys_menu_cls");
			});
		}
	}

	//ダイアログ初期化
	void InitializeSaveDialog() {
		// Original save dialog: a plain save, three template slots that open the name dialog, and
		// close. It also writes the template names into loadDialog, so InitializeLoadDialog must
		// run first, as InitializeDialog does.
		saveDialog = GameObject.Find("SaveDialog").GetComponent<Dialog>();
		Transform tr = saveDialog.transform;

		saveDialog.Title = (string)variableDic["ui_center_button_text"];
		tr.FindChild("SubTitle1/Text").GetComponent<Text>().text = (string)variableDic["save_menu_header_text"];
		tr.FindChild("SaveButton/Body/Text").GetComponent<Text>().text = (string)variableDic["save_menu_button"];
		tr.FindChild("SaveButton").GetComponent<Button>().onClick.AddListener(() => {
			PlaySound("se_sys_tap");
			SaveDeck(0);
		});
		tr.FindChild("Text1").GetComponent<Text>().text = (string)variableDic["save_menu_text"];
		tr.FindChild("SubTitle2/Text").GetComponent<Text>().text = (string)variableDic["menu_template_header_text"];
		tr.FindChild("Text2").GetComponent<Text>().text = (string)variableDic["save_template_text"];
		for (int i = 0;i < 3;i++) {
			Debug.Log("temp temp temp ButtonGroup1/Button" + (i + 1) + "/Name");
			Text tr_tmp = saveDialog.transform.FindChild("ButtonGroup1/Button" + (i + 1) + "/Body/Name").GetComponent<Text>();
			string str = variableDic["template_name" + (i + 1)].ToString();
			loadDialog.transform.FindChild("ButtonGroup1/Button" + (i + 1) + "/Body/Name").GetComponent<Text>().text = str;
			tr_tmp.text = str;
		}
		tr.FindChild("ButtonGroup1/Button1").GetComponent<Button>().onClick.AddListener(() => {
			PlaySound("se_sys_tap");
			InitializeTemplateName(1);
			templateDialog.Show();
		});
		tr.FindChild("ButtonGroup1/Button2").GetComponent<Button>().onClick.AddListener(() => {
			PlaySound("se_sys_tap");
			InitializeTemplateName(2);
			templateDialog.Show();
		});
		tr.FindChild("ButtonGroup1/Button3").GetComponent<Button>().onClick.AddListener(() => {
			PlaySound("se_sys_tap");
			InitializeTemplateName(3);
			templateDialog.Show();
		});




		tr.FindChild("CloseButton/Body/Text").GetComponent<Text>().text = (string)variableDic["ui_detail_button_undeck"];
		tr.FindChild("CloseButton").GetComponent<Button>().onClick.AddListener(() => {
			PlaySound("se_sys_menu_cls");
		});
	}

	/// <summary>
	/// Original load dialog. Every button asks for confirmation first: auto-fill opens case 4, copy
	/// case 5, templates cases 1 to 3 and clear case 6.
	/// </summary>
	void InitializeLoadDialog() {
		loadDialog = GameObject.Find("LoadDialog").GetComponent<Dialog>();
		Transform tr = loadDialog.transform;
		loadDialog.Title = (string)variableDic["ui_right_button_text"];
		tr.FindChild("SubTitle1/Text").GetComponent<Text>().text = (string)variableDic["menu_auto_self_button"];
		tr.FindChild("Text1").GetComponent<Text>().text = (string)variableDic["menu_auto_all_text"];
		tr.FindChild("AutoButton/Body/Text").GetComponent<Text>().text = (string)variableDic["menu_auto_all_button"];
		tr.FindChild("AutoButton").GetComponent<Button>().onClick.AddListener(() => {
			PlaySound("se_sys_tap");
			PlaySound("se_sys_ok");
			SetVisibilityCautionDialog(4);
		});

		tr.FindChild("SubTitle2/Text").GetComponent<Text>().text = (string)variableDic["menu_template_header_text"];
		tr.FindChild("Text2").GetComponent<Text>().text = (string)variableDic["menu_template_text"];
		tr.FindChild("SubTitle3/Text").GetComponent<Text>().text = (string)variableDic["menu_copy_header_text"];
		tr.FindChild("Text3").GetComponent<Text>().text = (string)variableDic["menu_copy_text"];
		tr.FindChild("CopyButton/Body/Text").GetComponent<Text>().text = (string)variableDic["menu_copy_header_text"];

		tr.FindChild("CopyButton").GetComponent<Button>().onClick.AddListener(() => {
			PlaySound("se_sys_tap");
			PlaySound("se_sys_ok");
			SetVisibilityCautionDialog(5);
		});

		tr.FindChild("ButtonGroup1/Button1").GetComponent<Button>().onClick.AddListener(() => {
			PlaySound("se_sys_tap");
			PlaySound("se_sys_ok");
			SetVisibilityCautionDialog(1);
		});
		tr.FindChild("ButtonGroup1/Button2").GetComponent<Button>().onClick.AddListener(() => {
			PlaySound("se_sys_tap");
			PlaySound("se_sys_ok");
			SetVisibilityCautionDialog(2);
		});
		tr.FindChild("ButtonGroup1/Button3").GetComponent<Button>().onClick.AddListener(() => {
			PlaySound("se_sys_tap");
			PlaySound("se_sys_ok");
			SetVisibilityCautionDialog(3);
		});
		tr.FindChild("ButtonGroup2/Button1/Body/Text").GetComponent<Text>().text = (string)variableDic["menu_deck_delete_text"];
		tr.FindChild("ButtonGroup2/Button1").GetComponent<Button>().onClick.AddListener(() => {
			PlaySound("se_sys_tap");
			PlaySound("se_sys_ok");
			SetVisibilityCautionDialog(6);
		});
		tr.FindChild("ButtonGroup2/Button2/Body/Text").GetComponent<Text>().text = (string)variableDic["ui_detail_button_undeck"];
		tr.FindChild("ButtonGroup2/Button2").GetComponent<Button>().onClick.AddListener(() => {
			PlaySound("se_sys_menu_cls");
		});
	}



	/// <summary>
	/// is_reformed equal to "1" selects the reformed save and load dialogs plus the template list;
	/// any other value selects the original pair. The caution, error and name dialogs are shared.
	/// In both branches the load dialog is set up before the save dialog.
	/// </summary>
	void InitializeDialog() {
		templateDialog = GameObject.Find("TemplateDialog").GetComponent<Dialog>();
		cautionDialog = GameObject.Find("CautionDialog").GetComponent<Dialog>();
		errorDialog = GameObject.Find("ErrorDialog").GetComponent<Dialog>();

		if (variableDic.Contains("is_reformed") && variableDic["is_reformed"].ToString() == "1") {
			InitializeLoadDialog2();
			InitializeSaveDialog2();
			InitializeTemplateList();
		}
		else {
			InitializeLoadDialog();
			InitializeSaveDialog();
		}

		//cauton
		Transform tr_t = cautionDialog.transform;
		cautionDialog.Title = (string)variableDic["menu_caution_header_text"];
		tr_t.FindChild("SubTitle1/Text").GetComponent<Text>().text = (string)variableDic["menu_caution_header_text"];
		tr_t.FindChild("ButtonGroup1/NoButton/Body/Text").GetComponent<Text>().text = (string)variableDic["menu_caution_button_no"];
		tr_t.FindChild("ButtonGroup1/YesButton/Body/Text").GetComponent<Text>().text = (string)variableDic["menu_caution_button_yes"];
		tr_t.FindChild("ButtonGroup1/NoButton").GetComponent<Button>().onClick.AddListener(() => {
			PlaySound("se_sys_ng");
		});
		cautionDialogText1 = tr_t.FindChild("Text1").GetComponent<Text>();
		cautionDialogYesButton = tr_t.FindChild("ButtonGroup1/YesButton").GetComponent<Button>();
		cautionDialogNoButton = tr_t.FindChild("ButtonGroup1/NoButton").GetComponent<Button>();

		//error
		tr_t = errorDialog.transform;
		errorDialog.Title = (string)variableDic["retry_header"];
		tr_t.FindChild("SubTitle1/Text").GetComponent<Text>().text = (string)variableDic["error_message"];
		tr_t.FindChild("OkButton/Body/Text").GetComponent<Text>().text = variableDic["menu_caution_button_yes"].ToString();
		//template
		tr_t = templateDialog.transform;
		templateDialog.Title = (string)variableDic["template_title"];
		tr_t.FindChild("Text1").GetComponent<Text>().text = variableDic["template_enter_name"].ToString();
		// Strips backslashes from the lost-cards notice.
		tr_t.FindChild("Text2").GetComponent<Text>().text = variableDic["template_lost_cards"].ToString().Replace("\\",string.Empty);
		tr_t.FindChild("ButtonGroup1/Button1/Body/Text").GetComponent<Text>().text = variableDic["ui_detail_button_undeck"].ToString();
		tr_t.FindChild("ButtonGroup1/Button2/Body/Text").GetComponent<Text>().text = variableDic["save_menu_button"].ToString();
		tr_t.FindChild("ButtonGroup1/Button1").GetComponent<Button>().onClick.AddListener(() => {
			templateDialog.Cancel();
			PlaySound("se_sys_menu_cls");
		});
	}

	/// <summary>
	/// Rebuilds the visible list from the option windows' toggles. toggle_num[0] is the first type
	/// toggle that is on (0 when none), toggle_num[1] the last filter toggle that is on, and
	/// toggle_num[2] the first sort toggle that is on, which is also saved to SystemData. The cards
	/// are parked and the windows closed, characters are filtered (other types are not), and the
	/// result is sorted and reparented in order. After one frame the list scrolls to the top.
	/// </summary>
	IEnumerator SortDialogExec() {
		int[] toggle_num = new int[4];
		//どちらかのチェックがいれられていたら0から３。されていなかったら-1
		for (int i = 0;i < 3;i++) {
			bool flag = TypeWindow.FindChild("ButtonWrap/ButtonContent/CardTypeToggle/Toggle" + i).GetComponent<Toggle>().isOn;
			if (flag) {
				toggle_num[0] = i;
				break;
			}
		}
		List<Toggle> scope_toggle_list = new List<Toggle>();
		scope_toggle_list.Add(FilterWindow.FindChild("ButtonWrap/ButtonContent/FilterAll/Toggle").GetComponent<Toggle>());
		for (int i = 0;i < 3;i++) {
			scope_toggle_list.Add(FilterWindow.FindChild("ButtonWrap/ButtonContent/FilterAttribute/Toggle" + i).GetComponent<Toggle>());
		}
		for (int i = 0;i < 5;i++) {
			scope_toggle_list.Add(FilterWindow.FindChild("ButtonWrap/ButtonContent/FilterOther/Toggle" + i).GetComponent<Toggle>());
		}


		int count = 0;
		foreach (Toggle t_tmp in scope_toggle_list) {
			if (t_tmp.isOn) {
				toggle_num[1] = count;
			}
			count++;
		}

		for (int i = 0;i < 17;i++) {
			bool flag = false;
			string path = "ButtonWrap/ButtonContent/Other/Toggle" + i;
			if (i == 0) {
				path = "ButtonWrap/ButtonContent/Recent/Toggle" + i;
			}
			flag = SortWindow.FindChild(path).GetComponent<Toggle>().isOn;
			if (flag) {
				toggle_num[2] = i;
				Debug.Log("<color=lime>SORT IS" + i + "</color>");
				SystemData.SetDeckSortStatus(i);
				break;
			}
		}

		//カードを一旦外へ出す
		foreach (FormationCard fc in formationCardList) {
			fc.transform.SetParent(invisibleTransform);
		}

		FilterToggle.isOn = TypeToggle.isOn = SortToggle.isOn = false;

		List<FormationCard> sortlist = null;
		List<FormationCard> scopelist = null;
		List<FormationCard> list_temp = null;
		// The same index serves as a CardType value here and as a cardTypeArray index below, so
		// the type toggles must be ordered to match both.
		switch ((FormationDefine.CardType)toggle_num[0]) {
		case FormationDefine.CardType.CHARACTER:
			list_temp = characterList;
			FilterToggle.gameObject.SetActive(true);
			stackNumText.transform.parent.gameObject.SetActive(false);
			GameObject.Find("CardListSelectBox/SortFilterWrap/FilterWrap/Text").GetComponent<Text>().text = variableDic["sort1_select" + toggle_num[1]].ToString();
			break;
		case FormationDefine.CardType.STACK:
			list_temp = stackList;
			FilterToggle.gameObject.SetActive(false);
			stackNumText.transform.parent.gameObject.SetActive(true);
			break;
		case FormationDefine.CardType.VEHICLE:
			list_temp = vehicleList;
			FilterToggle.gameObject.SetActive(false);
			stackNumText.transform.parent.gameObject.SetActive(false);
			break;
		}
		if (toggle_num[0] == (int)FormationDefine.CardType.CHARACTER) {
			scopelist = Filter((FormationDefine.FilterCategory)toggle_num[1],list_temp);
		}
		else {
			scopelist = list_temp;
		}


		sortlist = Sort((FormationDefine.SortCategory)toggle_num[2],scopelist);

		foreach (FormationCard fc in sortlist) {
			fc.transform.SetParent(contentRTransform);
		}

		//カードがゼロならダイアログ表示
		if (sortlist.Count == 0) {
			// An empty result shows the no-card notice instead of a blank list.
			noCardObj.SetActive(true);
		}
		else {
			noCardObj.SetActive(false);
		}

		GameObject.Find("CardListSelectBox/SortFilterWrap/TypeWrap/Text").GetComponent<Text>().text = cardTypeArray[toggle_num[0]];
		GameObject.Find("CardListSelectBox/SortFilterWrap/SortWrap/Text").GetComponent<Text>().text = variableDic["sort2_select" + toggle_num[2]].ToString();
		// Waits a frame, then resets the scroll position. It also sets the accumulator to 1000, so
		// DisplayProc refreshes on its next pass whenever 1000 exceeds UPDATE_CARD_LIST_LENGTH.
		yield return 0;
		contentRTransform.anchoredPosition = Vector2.zero;
		scrollCardUpdateValue = 1000;
	}

	//カード情報ダイアログの表示情報を記述
	public static void ShowCardInfo(FormationCard card) {
		// Shows the dialog that AssignCardInfo selected, so AssignCardInfo must be called first.
		// For stacks it disables Plus when stock is 0 and Minus when the count is 0.
		CardInfoAnim.gameObject.SetActive(true);
		LayerCardListAnim.Play("Show");
		LayerParamImage.enabled = true;
		CardInfoAnim.Play("Show");
		if (card.card_type == FormationDefine.CardType.STACK) {

			//プラスボタンの有効設定
			if (Convert.ToInt32(cardInfo.stock.text) == 0) {
				CardInfoAnim.transform.FindChild("Mask/Content/Plus").GetComponent<Button>().interactable = false;
			}
			//マイナスボタンの有効設定
			if (Convert.ToInt32(cardInfo.stack_num.text) == 0) {
				CardInfoAnim.transform.FindChild("Mask/Content/Minus").GetComponent<Button>().interactable = false;
			}
		}
		DispCardInfoDialog = true;
	}

	//カード情報ダイアログの非表示情報を記述
	public static void HideCardInfo() {
		// Clears the selected card's placement highlight, re-enables all blocks while turning
		// their colliders off, hides the dialog and overlay, and clears the selection and the open
		// type.
		if (SelectedCard != null) {
			SetFocusBlock(GetBlockColliderList(SelectedCard.size),false,SelectedCard.size,string.Empty);
		}
		SetActivateAllFormationBlock(true);
		SetActivateAllColliderBlock(false);
		LayerCardListAnim.Rebind();
		LayerCardListAnim.Play("Hide");
		LayerParamImage.enabled = false;
		CardInfoAnim.Rebind();
		CardInfoAnim.Play("Hide");
		SelectedCard = null;
		DispCardInfoDialog = false;
		//ダイアログ非表示時のタイプを切り替える
		prevInfoDialog = FormationDefine.CardType.NONE;
	}

	//警告ダイアログを設定
	public void SetVisibilityCautionDialog(int flag) {
		// Sets up the shared caution dialog for one case and shows it unless the case is 0. Both
		// buttons are rebuilt on each call, so only this case's actions run. Yes gets the case's
		// action, and cases 8 and 9 also change the No button.
		cautionDialog.OutsideTouchable = true;

		string str = string.Empty;
		cautionDialogNoButton.gameObject.SetActive(true);
		cautionDialogNoButton.onClick.RemoveAllListeners();
		cautionDialogNoButton.onClick.AddListener(() => {
			PlaySound("se_sys_ok");
			PlaySound("se_sys_tap");
		});
		cautionDialogYesButton.onClick.RemoveAllListeners();
		cautionDialogYesButton.onClick.AddListener(() => {
			PlaySound("se_sys_ok");
			PlaySound("se_sys_tap");
		});
		switch (flag) {
		case 0: //非表示
			cautionDialog.Hide();
			break;
		case 1: //インベントリテンプレ１
			str = variableDic["menu_caution_text_temp1"].ToString().Replace("\\n"," ");
			cautionDialogYesButton.onClick.AddListener(() => {
				if (templateListDialog != null) templateListDialog.Cancel();
				loadDialog.Cancel();
				LoadDeck(1);
			});

			break;
		case 2: //インベントリテンプレ２
			str = variableDic["menu_caution_text_temp2"].ToString().Replace("\\n"," ");
			cautionDialogYesButton.onClick.AddListener(() => {
				if (templateListDialog != null) templateListDialog.Cancel();
				loadDialog.Cancel();
				LoadDeck(2);
			});
			break;
		case 3: //インベントリテンプレ３
			str = variableDic["menu_caution_text_temp3"].ToString().Replace("\\n"," ");
			cautionDialogYesButton.onClick.AddListener(() => {
				if (templateListDialog != null) templateListDialog.Cancel();
				loadDialog.Cancel();
				LoadDeck(3);
			});
			break;
		case 4: //インベントリAUTO
			str = variableDic["menu_caution_text_auto_all"].ToString().Replace("\\n"," ");
			cautionDialogYesButton.onClick.AddListener(() => {
				loadDialog.Cancel();
				LoadDeck(0);
			});
			break;
		case 5: //インベントリコピー
			str = variableDic["menu_caution_text_copy"].ToString().Replace("\\n"," ");
			cautionDialogYesButton.onClick.AddListener(() => {
				loadDialog.Cancel();
				LoadDeck(7);
			});
			break;
		case 6: //デッキ削除
			str = variableDic["menu_caution_text_all_delete"].ToString().Replace("\\n"," ");
			cautionDialogYesButton.onClick.AddListener(() => {
				loadDialog.Cancel();
				ClearDeck();
			});
			break;
		case 7: //戻る
			str = variableDic["menu_caution_text_cancel"].ToString().Replace("\\n"," ");
			cautionDialogYesButton.onClick.AddListener(() => {
				//母艦に戻る
				PostProcess(false);
				Controller.LoadUrl(callBackCancelUrl,null,true);
			});
			break;
		case 8: //スタック数が超えていて左右のボタン非表示
			str = string.Empty;
			// Case 8 explains a refused save: the stack notice, the cost notice, or both joined by
			// " / ". The No button is hidden.
			if (CalcStackNum() > FormationDefine.DECK_MAX_STACK_NUM) {
				str = stackOverText;
			}
			if (costOverFlag) {
				if (str != string.Empty) {
					str += " / ";
				}
				str += costOverText;
			}
			cautionDialogNoButton.gameObject.SetActive(false);
			break;
		case 9: //ロスト時にタップでキャンセルできなくする
			// Case 9 cannot be dismissed by touching outside. Yes parses the local copy the same
			// way FinishLoad parses a reply and places it; No places the deck from the start-up
			// data. Both then discard the local copy.
			cautionDialog.OutsideTouchable = false;
			str = variableDic["error_lost_formation_recovery"].ToString();
			cautionDialogYesButton.onClick.AddListener(() => {
				string local_json = SystemData.GetDeckEdit();
				Dictionary<string,string> deckdic = new Dictionary<string,string>();
				string[] cut = { "&" };
				string[] deckDataArray = local_json.Split(cut,StringSplitOptions.None);
				for (int i = 0;i < deckDataArray.Length;i++) {
					Debug.Log("deck " + deckDataArray[i]);
				}

				foreach (string v in deckDataArray) {
					//ローカルなら引数で入っているリロードフラグが出る
					if (v.Contains("reload")) break;

					string deckKey = v.Substring(0,v.IndexOf('='));
					deckKey = deckKey.Substring(4,(deckKey.IndexOf('_') - 4));

					deckdic.Add(v.Substring(0,v.IndexOf('=')),v.Substring(v.IndexOf('=') + 1));
				}
				LoadDeckProc(deckdic);
				SystemData.SetDeckEdit(string.Empty);

			});
			cautionDialogNoButton.onClick.AddListener(() => {
				LoadDeckProc(variableDic);
				SystemData.SetDeckEdit(string.Empty);
			});
			break;
		case 10:
			str = string.Empty;
			cautionDialogYesButton.onClick.AddListener(() => {
			});
			break;
		case 11: //インベントリテンプレ４
			if (variableDic.Contains("menu_caution_text_temp4"))
				str = variableDic["menu_caution_text_temp4"].ToString().Replace("\\n"," ");
			cautionDialogYesButton.onClick.AddListener(() => {
				if (templateListDialog != null) templateListDialog.Cancel();
				loadDialog.Cancel();
				LoadDeck(4);
			});
			break;
		case 12: //インベントリテンプレ５
			if (variableDic.Contains("menu_caution_text_temp5"))
				str = variableDic["menu_caution_text_temp5"].ToString().Replace("\\n"," ");
			cautionDialogYesButton.onClick.AddListener(() => {
				if (templateListDialog != null) templateListDialog.Cancel();
				loadDialog.Cancel();
				LoadDeck(5);
			});
			break;
		case 13: //インベントリテンプレ６
			if (variableDic.Contains("menu_caution_text_temp6"))
				str = variableDic["menu_caution_text_temp6"].ToString().Replace("\\n"," ");
			cautionDialogYesButton.onClick.AddListener(() => {
				if (templateListDialog != null) templateListDialog.Cancel();
				loadDialog.Cancel();
				LoadDeck(6);
			});
			break;
		}

		// The text is set after Show.
		if (flag != 0) {
			cautionDialog.Show();
			cautionDialogText1.text = str;
		}

	}

	//エラーダイアログを設定
	public void SetVisibilityErrorDialog(int flag) {
		// OK is bound only to sounds. Case 1 shows the dialog, case 0 hides it and case 2 changes
		// nothing.
		errorDialog.transform.FindChild("OkButton").GetComponent<Button>().onClick.RemoveAllListeners();
		errorDialog.transform.FindChild("OkButton").GetComponent<Button>().onClick.AddListener(() => {
			PlaySound("se_sys_ok");
			PlaySound("se_sys_tap");
		});
		switch (flag) {
		case 0:
			errorDialog.Hide();
			break;
		case 1:
			errorDialog.Show();
			break;
		case 2: //無期限
			break;
		}
	}

	//各SAVEダイアログデータ切り替え
	public void SetVisibilitySaveDialog(int flag) {
		// Opening rebinds the footer save button. If the deck is within limits, it refreshes the
		// template names on both dialogs, binds SaveDeck(0) and shows the save dialog. Otherwise
		// it shows caution 8 now and binds it for later presses. The name loop stops at the first
		// slot with no Name child.
		if (flag != 0) {
			saveButton.onClick.RemoveAllListeners();
			saveButton.onClick.AddListener(() => {
				PlaySound("se_sys_tap");
			});
			if (!costOverFlag && CalcStackNum() <= FormationDefine.DECK_MAX_STACK_NUM) {
				for (int i = 0;i < 3;i++) {
					if (saveDialog.transform.FindChild("ButtonGroup1/Button" + (i + 1) + "/Body/Name") == null) break;
					if (loadDialog.transform.FindChild("ButtonGroup1/Button" + (i + 1) + "/Body/Name") == null) break;
					Text tr_tmp = saveDialog.transform.FindChild("ButtonGroup1/Button" + (i + 1) + "/Body/Name").GetComponent<Text>();
					string str = templateNameArray[i];
					loadDialog.transform.FindChild("ButtonGroup1/Button" + (i + 1) + "/Body/Name").GetComponent<Text>().text = str;
					tr_tmp.text = str;
				}
				saveButton.onClick.AddListener(() => {
					SaveDeck(0);
				});
				saveDialog.Show();
			}
			else {
				saveButton.onClick.AddListener(() => {
					SetVisibilityCautionDialog(8);
				});
				SetVisibilityCautionDialog(8);
			}

		}
		else {
			saveDialog.Hide();
		}
	}
	public void SetVisibilityLoadDialog(int flag) {
		// Refreshes the template names the same way before showing the load dialog.
		if (flag != 0) {
			for (int i = 0;i < 3;i++) {
				if (saveDialog.transform.FindChild("ButtonGroup1/Button" + (i + 1) + "/Body/Name") == null) break;
				if (loadDialog.transform.FindChild("ButtonGroup1/Button" + (i + 1) + "/Body/Name") == null) break;
				Text tr_tmp = saveDialog.transform.FindChild("ButtonGroup1/Button" + (i + 1) + "/Body/Name").GetComponent<Text>();
				string str = templateNameArray[i];
				loadDialog.transform.FindChild("ButtonGroup1/Button" + (i + 1) + "/Body/Name").GetComponent<Text>().text = str;
				tr_tmp.text = str;
			}
			loadDialog.Show();
		}
		else {
			loadDialog.Hide();
		}
	}

	/// <summary>
	/// Copies the list (formationCardList when null) and keeps the cards that match. ALL returns
	/// the given list itself rather than a copy, and Sort copies it before reordering.
	/// </summary>
	private List<FormationCard> Filter(FormationDefine.FilterCategory scopecategory,List<FormationCard> cardlist = null) {
		List<FormationCard> list_temp = null;

		//カードリストが入っていない場合はデフォルトで入っているリストを使う
		if (cardlist == null) {
			list_temp = new List<FormationCard>(formationCardList);
		}
		else {
			list_temp = new List<FormationCard>(cardlist);
		}
		//表示するリストを格納
		List<FormationCard> result = new List<FormationCard>();
		switch (scopecategory) {

		case FormationDefine.FilterCategory.ALL:
			if (cardlist == null) {
				result = formationCardList;
			}
			else {
				result = cardlist;
			}
			break;

		case FormationDefine.FilterCategory.LIGHT: //光属性
			foreach (FormationCard fc in list_temp) {
				if (fc.side == FormationDefine.CardSide.LIGHT) {
					result.Add(fc);
				}
			}
			break;

		case FormationDefine.FilterCategory.DARK: //闇属性
			foreach (FormationCard fc in list_temp) {
				if (fc.side == FormationDefine.CardSide.DARK) {
					result.Add(fc);
				}
			}
			break;

		case FormationDefine.FilterCategory.NEUTRAL: //中立属性
			foreach (FormationCard fc in list_temp) {
				if (fc.side == FormationDefine.CardSide.NEUTRAL) {
					result.Add(fc);
				}
			}
			break;

		case FormationDefine.FilterCategory.SKILL:
			foreach (FormationCard fc in list_temp) {
				if (fc.skill != null) {
					result.Add(fc);
				}
			}
			break;

		case FormationDefine.FilterCategory.S_RANGE:
			foreach (FormationCard fc in list_temp) {
				// S_RANGE keeps cards whose range_short is exactly "S". M_L_RANGE keeps every
				// other card, including those with null.
				if (fc.range_short == "S") {
					result.Add(fc);
				}
			}
			break;

		case FormationDefine.FilterCategory.M_L_RANGE:
			foreach (FormationCard fc in list_temp) {
				if (fc.range_short != "S") {
					result.Add(fc);
				}
			}
			break;

		case FormationDefine.FilterCategory.HEALER_MECHANIC:
			foreach (FormationCard fc in list_temp) {
				// Matches HEA or REP anywhere in ex_atk_text.
				if (!string.IsNullOrEmpty(fc.ex_atk_text)) {
					if (fc.ex_atk_text.Contains("HEA") || fc.ex_atk_text.Contains("REP")) {
						result.Add(fc);
					}
				}
			}
			break;
		case FormationDefine.FilterCategory.EVENT_POWER:
			foreach (FormationCard fc in list_temp) {
				if (fc.is_special) {
					result.Add(fc);
				}
			}
			break;
		}

		return result;
	}

	/// <summary>
	/// Always sorts a copy, so the shared type lists keep their load order, and RECENT returns that
	/// order unchanged. List.Sort is not stable, so cards with equal keys may swap places.
	/// </summary>
	private List<FormationCard> Sort(FormationDefine.SortCategory sortcategory,List<FormationCard> cardlist = null) {
		//カードリストが入っていない場合はデフォルトで入っているリストを使う
		List<FormationCard> result = null;
		if (cardlist == null) {
			result = new List<FormationCard>(formationCardList);
		}
		else {
			result = new List<FormationCard>(cardlist);
		}

		switch (sortcategory) {

		case FormationDefine.SortCategory.RECENT:
			break;

		case FormationDefine.SortCategory.LV_ASC: //Lvの昇順
			result.Sort((a,b) => {
				return a.lvl - b.lvl;
			});
			break;

		case FormationDefine.SortCategory.LV_DESC: //Lvの降順
			result.Sort((a,b) => {
				return b.lvl - a.lvl;
			});
			break;



		case FormationDefine.SortCategory.ATK_ASC: //攻撃力の昇順
			result.Sort((a,b) => {
				return a.atk - b.atk;
			});
			break;

		case FormationDefine.SortCategory.ATK_DESC: //攻撃力の降順
			result.Sort((a,b) => {
				return b.atk - a.atk;
			});
			break;



		case FormationDefine.SortCategory.DEF_ASC: //防御力の昇順
			result.Sort((a,b) => {
				return a.def - b.def;
			});
			break;

		case FormationDefine.SortCategory.DEF_DESC: //防御力の降順
			result.Sort((a,b) => {
				return b.def - a.def;
			});
			break;



		case FormationDefine.SortCategory.COST_ASC: //コストの昇順
			result.Sort((a,b) => {
				return a.cost - b.cost;
			});
			break;

		case FormationDefine.SortCategory.COST_DESC: //コストの降順
			result.Sort((a,b) => {
				return b.cost - a.cost;
			});
			break;



		case FormationDefine.SortCategory.RARITY_ASC: //レアリティの昇順
			result.Sort((a,b) => {
				return a.rare - b.rare;
			});
			break;

		case FormationDefine.SortCategory.RARITY_DESC: //レアリティの降順
			result.Sort((a,b) => {
				return b.rare - a.rare;
			});
			break;



		case FormationDefine.SortCategory.SKILLLV_ASC: //スキルLvの昇順
			result.Sort((a,b) => {
				return a.skill_lvl - b.skill_lvl;
			});
			break;

		case FormationDefine.SortCategory.SKILLLV_DESC: //スキルLvの降順
			result.Sort((a,b) => {
				return b.skill_lvl - a.skill_lvl;
			});
			break;



		case FormationDefine.SortCategory.SKILL_NAME_ASC: //スキル名のあ昇順
			result.Sort((a,b) => {
				// The arguments are passed as (b, a), so this case orders by descending
				// string.Compare result, while SKILL_NAME_DESC below orders ascending.
				// string.Compare places null before any text.
				return CompareString(b.skill,a.skill);
			});
			break;

		case FormationDefine.SortCategory.SKILL_NAME_DESC: //スキル名のん降順
			result.Sort((a,b) => {
				return CompareString(a.skill,b.skill);
			});
			break;



		case FormationDefine.SortCategory.CARD_NAME_ASC: //カード名のあ昇順
			result.Sort((a,b) => {
				// Card names use the same reversed argument order.
				return CompareString(b.card_name,a.card_name);
			});
			break;

		case FormationDefine.SortCategory.CARD_NAME_DESC: //カード名のん降順
			result.Sort((a,b) => {
				return CompareString(a.card_name,b.card_name);
			});
			break;
		}

		return result;
	}

	private int CompareString(string a,string b) {
		return string.Compare(a,b);
	}

	/// <summary>
	/// Opening a window shows it along with the overlay and plays a sound. Closing hides the
	/// overlay only when the other two windows are also closed. The filter and type toggles below
	/// follow the same pattern.
	/// </summary>
	public void SetToggleSortList() {
		if (SortToggle.isOn) {
			SortWindow.gameObject.SetActive(true);
			LayerGridAnim.Play("Show");
			LayerFooterAnim.Play("Show");
			PlaySound("se_sys_menu_entr");
		}
		else {
			SortWindow.gameObject.SetActive(false);
			if (!FilterToggle.isOn && !TypeToggle.isOn) {
				LayerFooterAnim.Play("Hide");
				LayerGridAnim.Play("Hide");
			}
		}
	}
	public void SetToggleFilterList() {
		if (FilterToggle.isOn) {
			FilterWindow.gameObject.SetActive(true);
			LayerGridAnim.Play("Show");
			LayerFooterAnim.Play("Show");
			PlaySound("se_sys_menu_entr");
		}
		else {
			FilterWindow.gameObject.SetActive(false);
			if (!SortToggle.isOn && !TypeToggle.isOn) {
				LayerGridAnim.Play("Hide");
				LayerFooterAnim.Play("Hide");
			}
		}
	}
	public void SetToggleTypeList() {
		if (TypeToggle.isOn) {
			TypeWindow.gameObject.SetActive(true);
			LayerGridAnim.Play("Show");
			LayerFooterAnim.Play("Show");
			PlaySound("se_sys_menu_entr");
		}
		else {
			TypeWindow.gameObject.SetActive(false);
			if (!FilterToggle.isOn && !SortToggle.isOn) {
				LayerGridAnim.Play("Hide");
				LayerFooterAnim.Play("Hide");
			}
		}
	}

	/// <summary>
	/// Instance form for UI callbacks; _PlaySound is the static form used from static methods and
	/// their lambdas.
	/// </summary>
	public void PlaySound(string str) {
		USnd.AudioManager.Play(str,-1.0f);
	}

	public static void _PlaySound(string label) {
		USnd.AudioManager.Play(label,-1.0f);
	}

	//ロケーションファイル読み込み
	private void ReadTextData() {
		// Loads Resources/Json/Formation/<jsonPath> as text. A missing asset leaves srcText null,
		// and the next line throws.
		TextAsset srcText = Resources.Load("Json/Formation/" + jsonPath,typeof(TextAsset)) as TextAsset;
		jsonCode = srcText.text;
	}

	//アニメーションが終了したら自身を非表示にする
	public static IEnumerator AutoStopAnimation(Animator anim) {
		// Checks each frame and deactivates the animator's object once layer 0's current state
		// passes normalizedTime 1, the end of its first full play.
		while (true) {
			AnimatorStateInfo animInfo = anim.GetCurrentAnimatorStateInfo(0);
			if (animInfo.normalizedTime > 1) {
				anim.gameObject.SetActive(false);
				break;
			}
			yield return 0;
		}
	}

	/// <summary>
	/// Per-card cache for DisplayProc: the card image, info overlay and spinner, plus the image's
	/// parent RectTransform for the position test and its FormationCard for loading.
	/// </summary>
	struct ScrollCard {
		public Image image;
		public GameObject info;
		public GameObject loadingIcon;
		public RectTransform parentRectTransform;
		public FormationCard formationCard;
		public ScrollCard(Image image,GameObject info,GameObject loadingIcon) {
			this.image = image;
			this.info = info;
			this.loadingIcon = loadingIcon;
			parentRectTransform = image.rectTransform.transform.parent.GetComponent<RectTransform>();
			formationCard = image.transform.parent.GetComponent<FormationCard>();
		}
	}
}
}
