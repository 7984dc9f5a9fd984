/*
 * Runs a card deck-formation screen in Unity. Start waits for BaseSystem, parses the scene's JSON
 * parameters into variableDic, and creates a list card for each numbered card, vehicle and stack
 * entry. Once the images are ready, it places the saved deck onto grid blocks. The grid state
 * lives in static collections: blockDeckFormationBlockDic maps "Block1".."BlockN" to the deck
 * blocks that record which card owns each slot, and blockDic holds, per card size, the field
 * blocks and colliders of that size's grid. Placing or removing a card updates those blocks, and
 * CalcDeck then recomputes attack, defence and cost. Saving posts the deck and also stores it
 * locally as an "&"-joined key=value string, loading parses that same format back through
 * LoadDeckProc after ClearDeck, and PostProcess resets all static state once before the scene is
 * left.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using UnityEngine.EventSystems;
using MiniJSON;

/// <summary>
/// Receives pointer-down and drop events for the card list as well as running the screen's set-up.
/// Much of its state and many of its methods are static, so they are shared by whichever instance
/// last ran Start, and PostProcess resets them.
/// </summary>
public class FormationManager : MonoBehaviour, IDropHandler, IPointerDownHandler {

	//アクションイベント（Dialogを閉じないため）
	public Events.ActionEvent actionEvent;

	//カードリスト（フィールドにカードが設置されているかどうかで出すかしまうか判別するため、Dictionaryを使用
	//Prefabに記載してあるサイズの２次元配列になっている
	public static Dictionary<FormationDefine.CardSize,BlockList> blockDic;

	//フィールドのカードリスト一つ一つに設定しているスクリプトのDictionary
	public static Dictionary<string,FormationBlock> blockDeckFormationBlockDic;

	//JSONでとったカードをもっているリスト
	private static Dictionary<string,FormationCard> cardDic;

	//デッキのブロックの親Transform
	private static Transform blockDeck = null;

	//Jsonファイルからとってきたカードのデータが入ったリスト
	private static List<FormationCard> formationCardList;

	//カード種類ごとのリスト
	private List<FormationCard> characterList;
	/// <summary>
	/// Together with characterList, these hold the same card objects as formationCardList, split by
	/// card_type in SeparateCardList. DisplayCardType and SortDialogExec pick one of them as the
	/// source for the list view.
	/// </summary>
	private List<FormationCard> vehicleList;
	private List<FormationCard> stackList;

	//カードリストオブジェクト格納用 非表示に移動するため
	private Transform invisibleTransform;

	//カードが格納されているスクロールビューオブジェクト
	private RectTransform contentRTransform;

	//詳細画面カード情報、インフォやプレイヤー所有数等のデータ格納用
	public static FormationDefine.CardInfo cardInfo = null;

	//詳細画面が持つ各カードようレイアウト
	private static FormationDefine.CardInfo characterCardInfo = null;
	/// <summary>
	/// With characterCardInfo, these are the three panel layouts built once in
	/// InitializeInfoDialog. AssignCardInfo points cardInfo at one of them according to the card
	/// type, so cardInfo stays null until the first AssignCardInfo.
	/// </summary>
	private static FormationDefine.CardInfo vehicleCardInfo = null;
	private static FormationDefine.CardInfo stackCardInfo = null;

	//カードが選択されたとき、コライダーの位置を切り替えるフラグ
	//NONE is 押されてない 押して何も情報出てない
	//INFO is 詳細情報出ている
	//NORMAL is 雑魚タップ
	public static FormationDefine.DispCardInfo DispCardInfoFlag;

	//ドロップのレイキャスト用指オブジェクト（カードがマウスについて動くオブジェクト）
	public static RectTransform FingerFollowObject = null;

	//ドロップのレイキャスト用指オブジェクト画像
	public static Image FingerFollowImage = null;

	//カード情報オープンアニメ格納用
	public static Animator CardInfoAnim = null;
	/// <summary>
	/// The detail panels' Animators, one per card type. CardInfoAnim is set to CharacterInfoAnim in
	/// Start and switched by AssignCardInfo. The stack-only Plus, Minus and Max buttons are looked
	/// up under whatever CardInfoAnim points to at that moment.
	/// </summary>
	private static Animator CharacterInfoAnim = null;
	private static Animator VehicleInfoAnim = null;
	private static Animator StackInfoAnim = null;

	//カード一覧レイヤーアニメ格納用
	private static Animator LayerCardListAnim = null;

	//レイヤーアニメ格納用
	private Animator LayerAllAnim = null;
	/// <summary>
	/// LayerGridAnim plays Show when any sort, filter or type window opens, and plays Hide only
	/// once all three toggles are off. LayerAllAnim plays FadeIn at the end of FinishStartUp.
	/// </summary>
	private Animator LayerGridAnim = null;

	//フォーカスのスプライト格納用
	public static Sprite[] DeckFocus = null;

	//カーソル当てた時の当たり判定障害物格納用リスト
	public static List<GameObject> collisionList;

	//カード詳細情報ウィンドウに当てはめるために現在のカードの情報を常に格納しておく
	public static FormationCard SelectedCard = null;

	//コストオーバー時に赤くする用にテキストレイアウトを格納
	private static Text[] paramText = null;

	//コストを動かすアニメーションでコツオーバーしたか判定してアニメーションさせるため
	private static int costTemp = 0;

	//パラメータの値を格納
	private static Text[] paramOldText = null;

	//タッチしているカード
	private FormationCard touchCard = null;
	//タッチした時間
	private float touchTime = 0;

	//画像読み込みでコールバック時数をカウントしておく
	//ちゃんとコールバック返してくるかわからんので※Firstbootとかで落ちるっぽいので
	public int imageLoadCount = 0;

	/// <summary>
	/// Static handle to this component's GameObject, so static CalcDeck can stop and start iTween
	/// value tweens on it. It is set in Start before any CalcDeck call and nulled by PostProcess.
	/// </summary>
	public static GameObject thisGameObject = null;

	//ドロップ・カードリスト移動スタートのフラグ
	private bool isAvailable = false;

	//コストがオーバーしたか判定
	private static bool costOverFlag = false;

	//書くカード情報の表示レベル
	private FormationDefine.CardInfoDisplay cardInfoDisplay;

	//マグネットがウィンドウか判別用変数
	private Transform FilterWindow;
	/// <summary>
	/// Sort, filter and type pop-up windows. All three start hidden in Start, each is opened by its
	/// toggle's handler, and SortDialogExec reads their child toggles to build the list.
	/// </summary>
	private Transform SortWindow;
	private Transform TypeWindow;

	//マグネットメニューの情報レイアウト格納用
	private Toggle SortToggle;
	/// <summary>
	/// Header toggles that open the three windows. SortDialogExec switches all three off after
	/// applying, and shows the filter toggle only while characters are listed.
	/// </summary>
	private Toggle FilterToggle;
	private Toggle TypeToggle;
	
	//画像読み込みに失敗したとき用の画像
	private static Texture2D TimeOutTexture = null;

	//書くダイアログ
	private Dialog saveDialog;
	/// <summary>
	/// Dialog instances found by name in InitializeDialog; the spinner and time-out dialogs are
	/// created in Start instead. PostProcess dismisses each of them.
	/// </summary>
	private Dialog loadDialog;
	private Dialog cautionDialog;
	private Dialog errorDialog;
	private Dialog templateDialog;
	private AlertDialog timeOutDialog;
	private SpinnerDialog spinnerDialog;

	//注意ダイアログボタン格納用
	private Button cautionDialogYesButton;
	/// <summary>
	/// Yes/No buttons and message text of the caution dialog. SetVisibilityCautionDialog clears
	/// their listeners on each call, so only the actions of the latest call stay attached.
	/// </summary>
	private Button cautionDialogNoButton;
	private Text   cautionDialogText1;

	//該当するカードがないとき表示するオブジェクト
	private GameObject noCardObj;

	//POSTProcessしたかどうか一回だけするようにするためのフラグ
	private bool postProcessFlag = false;

	//カード一覧がスクロールしたかの判定
	public	   bool	     scrollFlag = false;
	/// <summary>
	/// scrollCardUpdateValue sums content movement since the last culling pass in LateUpdate, and
	/// scrollCardUpdateOldValue holds the previous frame's content y. SortDialogExec sets the sum
	/// to 1000 to request a pass.
	/// </summary>
	private float    scrollCardUpdateValue;
	private float    scrollCardUpdateOldValue;

	//各ビークルのサイズによってのブロック増減値
	public static Dictionary<FormationDefine.CardSize,int[]> vehicleBlockIncrementalDic;

	//左上のセーブボタン
	public	 Button     saveButton;

	/// <summary>
	/// When false, LateUpdate's culling pass still shows a visible card's image but no longer
	/// re-activates its Info overlay.
	/// </summary>
	public	bool		CardInfoTextDispFlag = true;

	
	//カードの種類が入ってる文字列列
	private	    string[]     cardTypeArray;

	/// <summary>
	/// Screen width divided by 320, set in Start and -1 until then. For example, a 640-pixel-wide
	/// screen gives 2.
	/// </summary>
	public static float dragRatio = -1;

	//ストックカードの総所持数が入ってるテキスト
	private static Text stackNumText; 
	/// <summary>
	/// Shown after a slash beside CalcStackNum's total in the stack count label that CalcDeck
	/// rewrites; it is kept as the raw variable text.
	/// </summary>
	private static string   stackNumMaxAll;

	//シーンパラメータのJSON
	private IDictionary allDic;
	/// <summary>
	/// allDic is the parsed scene JSON and variableDic its "variable" object, from which nearly
	/// every label, card field, deck slot and URL is read. An absent key reads as null through the
	/// non-generic indexer, which LoadCardData relies on to find where numbering ends.
	/// </summary>
	private IDictionary variableDic;

	//テンプレート名が入ってる配列
	private	 string[]     templateNameArray = new string[3];
	//カード詳細ダイアログを表示中か
	public  static  bool DispCardInfoDialog = false;

	//カードのコスト上限
	private static string   costMax = string.Empty;

	//カードの説明文
	public static string InfoBlock = string.Empty;

	//すでにセットされているときのテキスト
	private static string   installedString = string.Empty;

	//アニメーションが違うくなったとき切り替えるために前表示中のアニメーションアニメーション
	public	static FormationDefine.CardType     prevInfoDialog = FormationDefine.CardType.NONE;

	/// <summary>
	/// When true, the next CalcDeck writes the totals straight into the header and then clears this
	/// flag. That call skips the tween, the difference labels and the cost-over check.
	/// </summary>
	public	static	bool 	calcDeckFirst = true;

	//コストがオーバーした時のテキスト
	public static   string   costOverText = string.Empty;
	/// <summary>
	/// Texts read from variableDic in LoadCardData; caution dialog case 8 combines them to explain
	/// why saving is refused.
	/// </summary>
	public static   string   stackOverText = string.Empty;
	
	//JsonのURLたちをいれておく
	private string callBackUrl         = string.Empty;
	/// <summary>
	/// Server and navigation URLs read in LoadCardData. PostProcess(true) loads callBackUrl after a
	/// normal save, caution case 7 loads callBackCancelUrl, and the deck_field URLs are the save
	/// and load POST targets.
	/// </summary>
	private string callBackCancelUrl   = string.Empty;
	private string deckFieldSaveUrl    = string.Empty;
	private string deckFieldLoadUrl    = string.Empty; 
	
	//通信のタイムアウト時間
	private const int TRANSACTION_TIME       = 60;

	//カーソルの前の位置を格納
	//NGぞーんに入った時、タッチしたと認めない時の判別に使用
	private Vector3 mouseFirstPos = Vector3.zero;

	//カードリストの各要素をキャッシュしておく
	private	    List<Image>     cardImageCache       = new List<Image>();
	/// <summary>
	/// With cardImageCache, these four lists are filled in the same loop at the end of Start, one
	/// entry per child of the list content, so index i in each refers to the same card item.
	/// </summary>
	private	    List<GameObject> cardInfoCache        = new List<GameObject>();
	private	    List<Image>     cardInfoImageCache   = new List<Image>();
	private	    List<GameObject> cardSpinnerCache     = new List<GameObject>();


	/// <summary>
	/// Starts as variableDic key names. Start replaces each entry in place with the value stored
	/// under that key, so afterwards indexes 0 to 5 hold the level, cost, attack, defence, range
	/// and skill labels that DisplayCardInfoText prints.
	/// </summary>
	private string[] cardInfoText = new string[6] {"lvl_text","cost_text","atk_text","def_text","range_text","skill_text"};

	/// <summary>
	/// jsonPath names a TextAsset under Resources/Json/Formation, which ReadTextData loads into
	/// jsonCode.
	/// </summary>
	public string jsonPath = string.Empty;
	private string jsonCode = string.Empty;


	#region StartAwakeDestroy

	///GAMEアプリケーション終了時処理
	private void PostProcess(bool flag)
	{
		// Tears the screen down once. It dismisses the dialogs, clears the static collections,
		// nulls the static references that would otherwise outlive this scene, and resets
		// counters; with flag true it finally navigates to callBackUrl. The guard makes any
		// repeated call, such as an error arriving after a cancel, return without dismissing or
		// navigating again.
		if(postProcessFlag) return;

		postProcessFlag = true;
		InfoBlock = string.Empty;
		
		DebugEx.Log("POST Process");
		
		saveDialog.Dismiss();
		loadDialog.Dismiss();
		cautionDialog.Dismiss();

		errorDialog.Dismiss();
		templateDialog.Dismiss();
		
		//static変数削除
		blockDeckFormationBlockDic.Clear();
		// The shared collections are emptied in place, so any script still holding one of them
		// sees it empty; the next Start creates new ones.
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

		oldAtk = 0;
		oldDef = 0;
		oldCost = 0;

		if(flag)
		{
			// Only WaitSaving's successful normal save passes true. Error and cancel paths pass
			// false and then hand over to BaseSystem.OnError or load the cancel URL themselves.
			BaseSystem.LoadUrl(callBackUrl);
		}
	}

	void OnDestroy()
	{
	}

	void Awake()
	{
	}

	/// <summary>
	/// 初期化処理（BaseSystemが使用可能になるまで待つ）
	/// </summary>
	private IEnumerator Start()
	{
		// Polls every frame until BaseSystem is either not running or reports content loading as
		// Available, then performs all set-up in one pass and stops. isAvailable stays false until
		// the end, so LateUpdate does nothing meanwhile. KeepLoadingScene holds the loading screen
		// until FinishStartUp calls FinishLoadingScene, and the log entry added next is removed
		// there as well.
		BaseSystem.KeepLoadingScene();
		LogFile.AddLog(LogFile.LOG_TYPE.MISIIRU_FORMATION,"Formation");

		while(true)
		{
			if(!BaseSystem.IsAvailable || BaseSystem.ContentLoadingState == BaseSystem.ContentLoadingStateType.Available)
			{
				Application.targetFrameRate = 60;

				// The scene parameter "json" must be a string holding a JSON object with a
				// "variable" object inside; the casts throw otherwise.
				string paramsjson = (string)BaseSystem.SceneParams["json"];
				DebugEx.Log("params " + paramsjson);

				allDic = (IDictionary)Json.Deserialize(paramsjson);
				variableDic = (IDictionary)allDic["variable"];

				DebugEx.Log("INITIALIZE START!!!!!!");

				//ダイアログ作成
				spinnerDialog = SpinnerDialog.Create();
				timeOutDialog = AlertDialog.Create();
				timeOutDialog.Title = Localization.StringConsts.Error;
				timeOutDialog.Detail = Localization.GetValue("UNITY_CLIENT_ERROR_NETWORK_TIMEOUT",false,"Undefined");
				timeOutDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true,Localization.StringConsts.OK,null,"se_sys_menu_entr",null);
				timeOutDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false,string.Empty,null,"se_sys_menu_entr",null);
				timeOutDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(false,string.Empty,null,"se_sys_menu_entr",null);
				timeOutDialog.CloseButtonEnabled = false;

				// Fallback texture that LoadImage and LoadImageAfter give a card whose bundle
				// fails, times out, has no request or comes back null.
				TimeOutTexture = (Texture2D)Resources.Load(FormationDefine.TIME_OUT_TEXTURE);

				//ストックカードの総数表示
				GameObject.Find("CardListSelectBox/StackNum/Title").GetComponent<Text>().text = variableDic["stack_num_header_text"].ToString();
				stackNumText = GameObject.Find("CardListSelectBox/StackNum/Text").GetComponent<Text>();
				// The stack counter stays hidden until SortDialogExec lists stack cards.
				stackNumText.transform.parent.gameObject.SetActive(false);
				stackNumMaxAll = variableDic["stack_num_max"].ToString();

				noCardObj = GameObject.Find("Content/NoCard");
				noCardObj.SetActive(false);

				contentRTransform = GameObject.Find("CardList/Content").GetComponent<RectTransform>();
				invisibleTransform = GameObject.Find("Content/Invisible").transform;
				// Baseline for the per-frame scroll delta computed in LateUpdate.
				scrollCardUpdateOldValue = contentRTransform.anchoredPosition.y;

				//マグネットメニュー
				SortWindow = GameObject.Find("SortWindow").transform;
				FilterWindow = GameObject.Find("FilterWindow").transform;
				TypeWindow = GameObject.Find("TypeWindow").transform;

				SortWindow.gameObject.SetActive(false);
				FilterWindow.gameObject.SetActive(false);
				TypeWindow.gameObject.SetActive(false);

				TypeToggle = GameObject.Find("CardListSelectBox/SortFilterWrap/TypeWrap").GetComponent<Toggle>();
				SortToggle = GameObject.Find("CardListSelectBox/SortFilterWrap/SortWrap").GetComponent<Toggle>();
				FilterToggle = GameObject.Find("CardListSelectBox/SortFilterWrap/FilterWrap").GetComponent<Toggle>();

				for(int i=0;i<cardInfoText.Length;i++)
				{
					cardInfoText[i] = (string)variableDic[cardInfoText[i]];
				}

				installedString = (string)variableDic["caution_setup_text"];

				// Order matters from here. InitializeStaticObject creates the collections that
				// InitializeBlockDic, SetVehicleBlockIncremental and
				// InitializeDeckFormationBlockDic fill, and blockDeck must be found before the
				// deck blocks are registered.
				InitializeStaticObject();
				InitializeBlockDic();

				thisGameObject = gameObject;

				SetVehicleBlockIncremental();

				blockDeck = GameObject.Find("Grid/Deck").transform;
				InitializeDeckFormationBlockDic();

				dragRatio = Screen.width / 320f;

				FingerFollowObject = GameObject.Find("FingerFollowObject").GetComponent<RectTransform>();
				FingerFollowImage = FingerFollowObject.GetComponent<Image>();

				//アニメーション
				CharacterInfoAnim = GameObject.Find("CharacterInfo").GetComponent<Animator>();
				VehicleInfoAnim = GameObject.Find("VehicleInfo").GetComponent<Animator>();
				StackInfoAnim = GameObject.Find("StackInfo").GetComponent<Animator>();
				// The character panel is the default until AssignCardInfo picks another.
				CardInfoAnim = CharacterInfoAnim;

				LayerAllAnim = GameObject.Find("Content/LayerAll").GetComponent<Animator>();
				LayerGridAnim = GameObject.Find("Header/GridLayer").GetComponent<Animator>();
				LayerCardListAnim = GameObject.Find("Content/LayerCardList").GetComponent<Animator>();

				CharacterInfoAnim.speed = VehicleInfoAnim.speed = StackInfoAnim.speed = FormationDefine.AnimSpeed;
				LayerAllAnim.speed = LayerGridAnim.speed = LayerCardListAnim.speed = FormationDefine.AnimSpeed;

				//フォーカス画像
				for(int i=1;i<=3;i++)
				{
					// Loads DeckFocus1 to DeckFocus3 into DeckFocus[0] to [2]. SetFocusBlock uses
					// [1] for a free cell and [0] for a blocked one.
					Texture2D tex = Resources.Load("2DImage/Formation/DeckFocus" + i) as Texture2D;
					DeckFocus[i-1] = Sprite.Create(tex,new Rect(0,0,tex.width,tex.height),new Vector2(0,0));
				}

				//ヘッダーのパラメータ
				Transform param_tr = GameObject.Find("Header/Param").transform;
				// Header value texts in a fixed order: 0 attack, 1 defence, 2 cost. This order
				// matches CalcDeck and the UpdateDeck* tween callbacks.
				paramText[0] = param_tr.FindChild("AtkValue").GetComponent<Text>();
				paramText[1] = param_tr.FindChild("DefValue").GetComponent<Text>();
				paramText[2] = param_tr.FindChild("CostValue").GetComponent<Text>();

				param_tr = GameObject.Find("Header/ParamOld").transform;
				paramOldText[0] = param_tr.FindChild("AtkValue").GetComponent<Text>();
				paramOldText[1] = param_tr.FindChild("DefValue").GetComponent<Text>();
				paramOldText[2] = param_tr.FindChild("CostValue").GetComponent<Text>();

				// InitializeInfoDialog needs the three panel Animators found above, LoadCardData
				// creates the cards and may start image coroutines, and InitializeDialog and
				// AssignJsonData wire labels and buttons. Every image coroutine yields before
				// doing anything, so all of these finish before FinishStartUp can run.
				InitializeInfoDialog();
				LoadCardData();
				InitializeDialog();
				AssignJsonData();

				// costMax is only set inside LoadCardData, so this cap label has to come after it.
				GameObject.Find("Header/Param").transform.FindChild("CapValue").GetComponent<Text>().text = "/  " + costMax;

				//カードリストの各要素をキャッシュ
				for(int i=0;i<contentRTransform.childCount;i++)
				{
					// Runs after LoadCardData has parented every card under the content, so each
					// card item gets one cache entry. Later reparenting to the hidden holder does
					// not change these references.
					cardImageCache.Add(contentRTransform.GetChild(i).FindChild("CardImage").GetComponent<Image>());
					cardInfoCache.Add(contentRTransform.GetChild(i).FindChild("Info").gameObject);
					cardInfoImageCache.Add(contentRTransform.GetChild(i).FindChild("Info/Image").GetComponent<Image>());
					cardSpinnerCache.Add(contentRTransform.GetChild(i).FindChild("Spinner").gameObject);
				}

				isAvailable = true;
				break;
			}
			yield return 0;
		}
	}

	#endregion

	/// <summary>
	/// マグネットメニューを閉じてソートを実行
	/// </summary>
	public void SortWithToggle()
	{
		// Applies the current window selections. It hides the three windows and the grid layer,
		// then SortDialogExec reads the toggles, which keep their isOn state while hidden.
		SortWindow.gameObject.SetActive(false);
		TypeWindow.gameObject.SetActive(false);
		FilterWindow.gameObject.SetActive(false);
		LayerGridAnim.Play("Hide");
		StartCoroutine(SortDialogExec());
	}

	/// <summary>
	/// フィールドに配置されたカードを外す
	/// </summary>
	public static void RemoveCard(FormationBlock block_collision)
	{
		// Empties one placed card. block_collision is the field block in the card's size grid; its
		// name, such as "Block7", also keys the deck block of that slot, which holds the slot's
		// card and occupancy flags. Both blocks lose the card, the list card's installed overlay
		// is hidden, and CalcDeck refreshes the header.
		DebugEx.Log("remove card " + block_collision.transform.parent.name + "/" + block_collision.name);

		FormationBlock deckBlock = blockDeckFormationBlockDic[block_collision.name];

		SetCollisionBlockImage(ref block_collision,null);

		// A one-cell card only needs this slot freed; a stack also returns its copies.
		if(block_collision.formationCard.size == FormationDefine.CardSize._11)
		{
			deckBlock.deckIndex = -1;
			deckBlock.vehicleSetFlag = false;

			if(block_collision.formationCard.card_type == FormationDefine.CardType.STACK)
			{
				// Worked example: with 30 copies owned, 12 in the field and 5 on this slot,
				// in-field drops to 7 and the list badge shows 23.
				block_collision.formationCard.stack_in_field_num -= block_collision.formationCard.stackBlockDic[block_collision.name];
				block_collision.formationCard.stackBlockDic.Remove(block_collision.name);
				block_collision.StackText.transform.parent.gameObject.SetActive(false);
				block_collision.formationCard.StackObj.transform.FindChild("Text").GetComponent<Text>().text = (block_collision.formationCard.stack_have_num - block_collision.formationCard.stack_in_field_num).ToString();
			}
		}
		else
		{
			// A card larger than one cell clears the anchor and every cell it covered, using the
			// anchor's current deckIndex to locate them.
			SetVehicleFlag(deckBlock,deckBlock.formationCard,-1);
		}

		// A null block hides the list card's installed overlay and clears installedBlock, so the
		// card can be picked again.
		SetInstalledCard(block_collision.formationCard,null);

		if(block_collision.EventPObj != null)
			block_collision.EventPObj.SetActive(false);
		if(block_collision.PilotObj != null)
			block_collision.PilotObj.SetActive(false);

		// The card is read from block_collision throughout the method, so these references are
		// cleared last.
		block_collision.formationCard = null;
		deckBlock.formationCard = null;

		CalcDeck();
	}

	/// <summary>
	/// ビークルが占有するブロックにフラグとインデックスを設定する（-1で解除）
	/// </summary>
	public static void SetVehicleFlag(FormationBlock block_deck,FormationCard card,int index)
	{
		// Marks or clears the cells a multi-cell card covers. The covered cells are found from
		// block_deck.deckIndex plus each offset for the size, so when placing, the anchor's
		// deckIndex must already hold its own slot number; it is only overwritten after the loop.
		// Example: anchor Block3 with deckIndex 3 and size _21 (offset 1) gives Block3 and Block4
		// deckIndex 3 and vehicleSetFlag true, and calling with -1 afterwards clears both.
		bool flag = index != -1;
		// Throws for _11, which has no entry, so only multi-cell cards may be passed.
		int[] incrementalArray = vehicleBlockIncrementalDic[card.size];
		FormationBlock formationBlock = null;

		block_deck.vehicleSetFlag = flag;

		for(int i=0;i<incrementalArray.Length;i++)
		{
			formationBlock = blockDeckFormationBlockDic["Block" + (block_deck.deckIndex + incrementalArray[i])];
			formationBlock.vehicleSetFlag = flag;
			formationBlock.deckIndex = index;
		}

		block_deck.deckIndex = index;
	}

	/// <summary>
	/// フィールドブロックのカード画像を設定する（nullで非表示）
	/// </summary>
	public static void SetCollisionBlockImage(ref FormationBlock block_collision,Sprite sprite)
	{
		// A null sprite hides the card image and its range label, and a sprite shows both. The
		// focus highlight is switched off in either case, and the stack and marker objects are
		// left to the caller.
		bool flag = sprite != null;
		block_collision.cardImage.enabled = flag;
		block_collision.focusImage.enabled = false;
		block_collision.RangeText.transform.parent.gameObject.SetActive(flag);
		block_collision.cardImage.sprite = sprite;
	}

	#region SCENE_INITIALIZE

	/// <summary>
	/// static変数初期化
	/// </summary>
	private void InitializeStaticObject()
	{
		// Creates fresh shared collections on every Start, replacing whatever an earlier visit
		// left, before any method adds to them. The three per-type lists and the three-slot header
		// arrays are also created here.
		blockDic        = new Dictionary<FormationDefine.CardSize, BlockList>();
		blockDeckFormationBlockDic = new Dictionary<string, FormationBlock>();
		
		cardDic     = new Dictionary<string,FormationCard>();
		formationCardList = new List<FormationCard>();

		characterList    = new List<FormationCard>();
		vehicleList      = new List<FormationCard>();
		stackList        = new List<FormationCard>();

		DeckFocus   = new Sprite[3];
		collisionList  = new List<GameObject>();
		paramText      = new Text[3];
		paramOldText   = new Text[3];

		vehicleBlockIncrementalDic = new Dictionary<FormationDefine.CardSize, int[]>();	
		
	}

	/// <summary>
	/// Offsets from a multi-cell card's anchor slot to the other deck slots it covers, treating the
	/// deck as six slots per row, so an offset of 6 is one row down. For example, _22 anchored at
	/// Block8 covers 8, 9, 14 and 15, and _32 anchored at Block1 covers 1, 2, 3, 7, 8 and 9. _11
	/// has no entry.
	/// </summary>
	private void SetVehicleBlockIncremental()
	{
		vehicleBlockIncrementalDic.Add(FormationDefine.CardSize._12,new int[] {6});
		vehicleBlockIncrementalDic.Add(FormationDefine.CardSize._21,new int[] {1});
		vehicleBlockIncrementalDic.Add(FormationDefine.CardSize._22,new int[] {1,6,7});
		vehicleBlockIncrementalDic.Add(FormationDefine.CardSize._23,new int[] {1,6,7,12,13});
		vehicleBlockIncrementalDic.Add(FormationDefine.CardSize._32,new int[] {1,2,6,7,8});
	}
	
	/// <summary>
	/// 使用中のデッキ数だけのブロックを作る関数
	/// Prefab/Formation/FormationBlock ブロックにつけるスクリプト
	/// </summary>
	private void InitializeDeckFormationBlockDic()
	{

		// Initializes deck blocks Block1 to BlockDECK_MAX with this manager and registers each
		// under its name. The keys must stay "Block" plus the slot number, because every lookup
		// builds them that way.
		for(int i=1;i<=FormationDefine.DECK_MAX;i++)
		{
			blockDeck.FindChild("Block"+i).GetComponent<FormationBlock>().Initialize(this);
			blockDeckFormationBlockDic.Add("Block"+i,blockDeck.FindChild("Block"+i).GetComponent<FormationBlock>());
		}
	}

	/// <summary>
	/// カードのCardImageを空にする
	/// 使わんかも
	/// </summary>
	/// <param name="path">Path.</param>
	private void ClearBlock(string path)
	{
		// Resets every block under one grid, such as "Block1_1". It drops the card reference and
		// hides the image, focus, range label, and the stack, special and pilot markers; a marker
		// is skipped when a block has none.
		Transform tr = GameObject.Find("Grid/"+path).transform;
		for(int i=0;i<tr.childCount;i++)
		{
			FormationBlock formationBlock = tr.GetChild(i).GetComponent<FormationBlock>();

			formationBlock.formationCard = null;
			formationBlock.cardImage.enabled = false;
			formationBlock.cardImage.sprite = null;
			formationBlock.focusImage.enabled = false;
			formationBlock.RangeText.transform.parent.gameObject.SetActive(false);

			if(formationBlock.StackText != null)
				formationBlock.StackText.transform.parent.gameObject.SetActive(false);
			if(formationBlock.EventPObj != null)
				formationBlock.EventPObj.SetActive(false);
			if(formationBlock.PilotObj != null)
				formationBlock.PilotObj.SetActive(false);
		}
	}

	/// <summary>
	/// フィールドのマスの配列を作る
	/// blockDic[サイズ][マスの配列である6*6*FormationBlock]
	/// 各上の配列が[2][2]だったら[2][2]サイズにした時の配列になる
	/// </summary>
	private void InitializeBlockDic()
	{
		// Builds one BlockList per CardSize value from the children of that size's grid, for
		// example "Grid/Block2_2". Child order becomes list order, and the block and collider
		// lists are filled together so the same index names the same cell. Each field block is
		// also initialized with this manager.
		foreach(FormationDefine.CardSize i in Enum.GetValues(typeof(FormationDefine.CardSize)))
		{
			blockDic.Add(i,new BlockList());
			Transform parentTr = GameObject.Find("Grid/Block"+GetCollisionBlockParentPath(i)).transform;
			for(int n=0;n<parentTr.childCount;n++)
			{
				blockDic[i].FormationBlockList.Add(parentTr.GetChild(n).GetComponent<FormationBlock>());
				parentTr.GetChild(n).GetComponent<FormationBlock>().Initialize(this);
				blockDic[i].ColliderList.Add(parentTr.GetChild(n).GetComponent<BoxCollider2D>());
			}
		}
	}

	/// <summary>
	/// 各ブロックのコライダーを有効/無効にする
	/// </summary>
	public static void SetActiveColliderBlock(List<BoxCollider2D> list,bool flag)
	{
		foreach(BoxCollider2D collider in list)
		{
			collider.enabled = flag;
		}
	}
	
	/// <summary>
	/// フィールドブロックのスクリプトを有効/無効にする
	/// </summary>
	/// <param name="list">List.</param>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	public static void SetActiveFormationBlock(List<FormationBlock> list,bool flag)
	{

		// A disabled FormationBlock no longer receives Unity's per-frame callbacks. HideCardInfo
		// re-enables all of them.
		foreach(FormationBlock fb in list)
		{
			fb.enabled = flag;
		}
	}
	
	/// <summary>
	/// 全サイズのブロックのコライダーを有効/無効にする
	/// </summary>
	public static void SetActivateAllColliderBlock(bool flag)
	{
		// Applies to every size grid. FinishStartUp and HideCardInfo use it to switch all
		// colliders off.
		foreach(KeyValuePair<FormationDefine.CardSize,BlockList> pair in blockDic)
		{
			SetActiveColliderBlock(pair.Value.ColliderList,flag);
		}
	}
	
	/// <summary>
	/// 全サイズのフィールドブロックのスクリプトを有効/無効にする
	/// </summary>
	public static void SetActivateAllFormationBlock(bool flag)
	{
		foreach(KeyValuePair<FormationDefine.CardSize,BlockList> pair in blockDic)
		{
			SetActiveFormationBlock(pair.Value.FormationBlockList,flag);
		}
	}


	/// <summary>
	/// フィールドカードのカードイメージを空にする
	/// EventPObj
	/// PilotObj
	/// </summary>
	private void ClearAllBlock()
	{
		// Does what ClearBlock does, for every size grid. ClearDeck calls it after emptying the
		// deck slots, so the grids show nothing placed; any card still referenced is logged first.
		foreach(FormationDefine.CardSize i in Enum.GetValues(typeof(FormationDefine.CardSize)))
		{
			Transform parentTr = GameObject.Find("Grid/Block"+GetCollisionBlockParentPath(i)).transform;
			
			for(int n=0;n<parentTr.childCount;n++)
			{
				FormationBlock formationBlock = parentTr.GetChild(n).GetComponent<FormationBlock>();
				
				if(formationBlock.formationCard != null) DebugEx.Log("Clear All Block " + formationBlock.formationCard.name + " " + n);
				
				formationBlock.formationCard = null;
				formationBlock.cardImage.enabled = false;
				formationBlock.cardImage.sprite = null;
				formationBlock.focusImage.enabled = false;
				formationBlock.RangeText.transform.parent.gameObject.SetActive(false);

				if(formationBlock.StackText != null)
					formationBlock.StackText.transform.parent.gameObject.SetActive(false);
				if(formationBlock.EventPObj != null)
					formationBlock.EventPObj.SetActive(false);
				if(formationBlock.PilotObj != null)
					formationBlock.PilotObj.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Hides the focus image on every cell of every grid. The size argument is counted up from _11
	/// per dictionary entry rather than read from the key, but with flag false SetFocusBlock never
	/// reads it.
	/// </summary>
	public static void ResetFocusBlock()
	{
		FormationDefine.CardSize card_size_count = FormationDefine.CardSize._11;
		foreach(KeyValuePair<FormationDefine.CardSize,BlockList> pair in blockDic)
		{
			SetFocusBlock(pair.Value.ColliderList,false,card_size_count++);
		}
	}
	
	
	//----------------------------------------------------------------------
	
	/// 以下コントロール用アクセサ
	
	public static List<FormationBlock> GetFormationBlockList(FormationDefine.CardSize size)
	{
		return blockDic[size].FormationBlockList;
	}

	//フィールドのマスの配列	
	public static List<BoxCollider2D> GetBlockColliderList(FormationDefine.CardSize size)
	{
		return blockDic[size].ColliderList;
	}

	/// 以下コントロール用アクセサここまで
	
	//----------------------------------------------------------------------
	
	/// <summary>
	/// フォーカスブロック（スロットイン可能になったマスのカードの背景に移動した時のオブジェクトののブロックを作る
	/// </summary>
	public static void SetFocusBlock(List<BoxCollider2D> list,bool flag,FormationDefine.CardSize size)
	{
		// With flag true, lights every cell of one size grid: DeckFocus[1] where a card of that
		// size could go, DeckFocus[0] where it could not. With flag false it just hides the
		// images. A cell is blocked when its field block already shows a card, or, for multi-cell
		// sizes, when the anchor slot or any covered slot has a deckIndex or a card; one-cell
		// grids check the deck slot's vehicleSetFlag instead.
		bool isAlreadySet = false;

		int blockCount = 1;
		foreach(BoxCollider2D collider in list)
		{
			Image image = collider.GetComponent<Image>();
			if(flag)
			{
				image.enabled = true;
				image.sprite = DeckFocus[1];
				
				//フォーカスつくマスに設置されてるかどうか検索　あったらまたけだす
				Image checkImage = collider.transform.FindChild("CardImage").GetComponent<Image>();

				if(size != FormationDefine.CardSize._11)
				{
					//make index_plus list
					int blockIndex = int.Parse(collider.name.Substring(5));
					
					// The slot number comes from the collider name after the five letters of
					// "Block", so "Block14" gives 14. With size _22, the offsets then test slots
					// 15, 20 and 21 as well.
					int[] incrementalArray = vehicleBlockIncrementalDic[size];
					
					if(blockDeckFormationBlockDic["Block"+blockIndex].deckIndex != -1 || blockDeckFormationBlockDic["Block"+blockIndex].formationCard != null)
						isAlreadySet = true;
					
					for(int i=0;i<incrementalArray.Length;i++)
					{
						if(blockDeckFormationBlockDic["Block"+(blockIndex+incrementalArray[i])].deckIndex != -1 || blockDeckFormationBlockDic["Block"+(blockIndex+incrementalArray[i])].formationCard != null)
						{
							isAlreadySet = true;
							break;
						}
					}
				}
				else
				{
					// blockCount counts one-cell cells by position rather than by name, assuming
					// the children run Block1, Block2 and so on, matching the deck keys.
					FormationBlock formationBlock = blockDeckFormationBlockDic["Block"+blockCount];
					if(formationBlock.vehicleSetFlag)
					{
						image.sprite = DeckFocus[0];
					}
					blockCount++;
				}

				// isAlreadySet is reset after each blocked cell so the next cell starts clear. For
				// one-cell grids it is never set, so only an occupied image or vehicleSetFlag
				// gives the blocked sprite.
				if(checkImage.sprite != null || isAlreadySet)
				{
					image.sprite = DeckFocus[0];
					isAlreadySet = false;
				}
			}
			else
			{
				image.enabled = false;
			}
		}
	}

	/// <summary>
	/// パイロットカードに文言を表示する
	/// </summary>
	/// <param name="card"></param>
	public void SetPilotCard(FormationCard card)
	{
		// Shows the overlay with the pilot caution text; a null card does nothing. LoadCardData
		// looks up ForeGroundImage and ForeGroundText before calling this for non-vehicle pilots.
		if(card != null)
		{
			card.ForeGroundImage.gameObject.SetActive(true);
			card.ForeGroundText.text = (string)variableDic["caution_pilot_text"];
		}
	}

	/// <summary>
	/// すでにフィールドに配置済みのカードの読み込み
	/// </summary>
	public static void SetInstalledCard(FormationCard card,FormationBlock block_collision)
	{
		// Marks a list card as placed (block given) or free (null) by showing or hiding its
		// overlay and recording the block in installedBlock. The overlay text is set to
		// installedString in both cases, overwriting any text set earlier, such as the pilot
		// notice.
		if(card != null)
		{
			bool flag = block_collision == null ? false : true;
			card.ForeGroundImage.gameObject.SetActive(flag);
			card.ForeGroundText.text = installedString;
			card.installedBlock = block_collision;
		}
	}
	#endregion

	/// <summary>
	/// サイズからブロックの親パスを作る
	/// </summary>
	/// <returns>The collision block parent path.</returns>
	/// <param name="size">Size.</param>
	public static string GetCollisionBlockParentPath(FormationDefine.CardSize size)
	{
		// Maps a size to the suffix of its grid name, so _23 gives "2_3" for "Grid/Block2_3". A
		// value not listed gives an empty string.
		string ret = string.Empty;
		switch(size)
		{
			case FormationDefine.CardSize._11 : ret += "1_1"; break;
			case FormationDefine.CardSize._12 : ret += "1_2"; break;
			case FormationDefine.CardSize._21 : ret += "2_1"; break;
			case FormationDefine.CardSize._22 : ret += "2_2"; break;
			case FormationDefine.CardSize._23 : ret += "2_3"; break;
			case FormationDefine.CardSize._32 : ret += "3_2"; break;
		}
		return ret;
	}

	/// <summary>
	/// カードの大きさを取得するファンクス　カードリストから
	/// </summary>
	/// <returns>カードの大きさ</returns>
	/// <param name="card">調べたいカード構造体</param>
	private FormationDefine.CardSize GetCardSize(FormationCard card)
	{
		// A card with no x_size counts as one cell. Otherwise x and y are parsed, throwing if
		// y_size is absent or either is not a number, and matched against the five multi-cell
		// shapes. 1 by 1, or any other pair, falls back to _11; for example, x_size "3" and y_size
		// "2" give _32.
		if(card.x_size == null)
		{
			return FormationDefine.CardSize._11;
		}
		int x = int.Parse(card.x_size);
		int y = int.Parse(card.y_size);
		if(x == 1 && y == 2)
		{
			return FormationDefine.CardSize._12;
		}
		if(x == 2 && y == 1)
		{
			return FormationDefine.CardSize._21;
		}
		if(x == 2 && y == 2)
		{
			return FormationDefine.CardSize._22;
		}
		if(x == 2 && y == 3)
		{
			return FormationDefine.CardSize._23;
		}
		if(x == 3 && y == 2)
		{
			return FormationDefine.CardSize._32;
		}

		return FormationDefine.CardSize._11;
	}

	/// <summary>
	/// カードの陣営によって上の陣営マーク画像を変えます
	/// </summary>
	private static void SetAttributeImage(params string[] attrib)
	{
		// Writes into whichever layout cardInfo currently points at, so AssignCardInfo switches
		// cardInfo before calling it. Every icon slot is hidden first, then slot i shows the icon
		// loaded for attribute i; a name with no texture leaves its slot hidden. Each call creates
		// new Sprites from the loaded textures.
		for(int i=0;i<FormationDefine.ATTRIBUTE_MAX;i++)
		{
			cardInfo.attributeImage[i].enabled = false;
		}
		for(int i=0;i<attrib.Length;i++)
		{
			Texture2D tex = Resources.Load("2DImage/Formation/Icon/Attribute_" + attrib[i]) as Texture2D;
			if(tex != null)
			{
				cardInfo.attributeImage[i].enabled = true;
				cardInfo.attributeImage[i].sprite = UnityEngine.Sprite.Create(tex,new Rect(0,0,tex.width,tex.height),Vector2.zero);
			}
			else
			{
				cardInfo.attributeImage[i].enabled = false;
			}
		}
	}

	/// <summary>
	/// jsonから取得したファイルを舐め回らしてカードを作る
	/// generate from json
	/// </summary>
	private void LoadCardData()
	{
		// Builds the card list from variableDic. For each prefix "card", "vehicle" and "stack" it
		// finds the first absent "<prefix>N_serial", capped at 999. It then creates one Card
		// prefab per present entry, fills its fields from keys like "card3_atk", decides type and
		// size, queues some image loads, parents the card under the list content and registers it
		// by serial. Finally it reads URLs and limits, requests images for cards already in the
		// saved deck, and schedules FinishStartUp one frame later if no image is awaited.
		int card_num = 999;
		int vehicle_num = 999;
		int stack_num = 999;
		
		int loadcount = 0;


		//max card数を取得
		for(int i=1;i<card_num;i++)
		{
			// Example: with card1 to card4 present and card5 absent, card_num becomes 5, one past
			// the last. The creation loop below runs to 5 inclusive and skips the absent entry.
			if((string)variableDic["card" + i + "_serial"] == null)
			{
				card_num = i;
				DebugEx.Log("max card num " + card_num);
				break;
			}
		}
		
		//max vehicle数を取得
		for(int i=1;i<vehicle_num;i++)
		{
			if((string)variableDic["vehicle" + i + "_serial"] == null)
			{
				vehicle_num = i;
				DebugEx.Log("max vehicle num " + vehicle_num);
				break;
			}
		}
		
		//max stack数を取得
		for(int i=1;i<stack_num;i++)
		{
			if((string)variableDic["stack" + i + "_serial"] == null)
			{
				stack_num = i;
				DebugEx.Log("max stack num " + stack_num);
				break;
			}
		}
		
		//カードの親Transform
		Transform contentTransform = GameObject.Find("CardList/Content").transform;
		
		//カードの種類
		string[] cardnameArray = new string[3]{"card","vehicle","stack"};
		
		//カードの配列
		int[] cardnumArray = new int [3]{card_num,vehicle_num,stack_num};

		//レアリティの背景を作る
		Texture2D[] text_temp = new Texture2D[5];

		// Five rarity backgrounds, indexed by card.rare, so rare must lie between 0 and 4.
		for(int i=0;i<text_temp.Length;i++)
		{
			text_temp[i] = Resources.Load("2DImage/Formation/Rarity/font_rarity_s" + (i+1) + "_long") as Texture2D;
		}
		for(int i = 0;i < cardnameArray.Length;i++)
		{
			for(int j=1;j<=cardnumArray[i];j++)
			{		
				if((string)variableDic[cardnameArray[i] + j + "_serial"] != null)
				{
					GameObject obj = (GameObject)Instantiate(Resources.Load("Prefab/Formation/Card"));
					FormationCard card = obj.GetComponent<FormationCard>();
					
					//ローカルでインスタンスしたカードとjsonから取得したすベてのカードをaddしたリストをマージ
					formationCardList.Add(card);
					
					//map
					card.serial          = (string)variableDic[cardnameArray[i]+j+"_serial"];
					card.card_name       = (string)variableDic[cardnameArray[i]+j+"_name"];
					// Convert.ToInt32 on a null string gives 0, so an absent numeric key reads as
					// 0 rather than throwing; a non-numeric value throws.
					card.cost            = Convert.ToInt32((string)variableDic[cardnameArray[i]+j+"_cost"]);
					card.range           = (string)variableDic[cardnameArray[i]+j+"_range"];
					card.range_short     = (string)variableDic[cardnameArray[i]+j+"_range_short"];
					card.atk             = Convert.ToInt32((string)variableDic[cardnameArray[i]+j+"_atk"]);
					card.def             = Convert.ToInt32((string)variableDic[cardnameArray[i]+j+"_def"]);
					card.acc             = Convert.ToInt32((string)variableDic[cardnameArray[i]+j+"_acc"]);
					card.eva             = Convert.ToInt32((string)variableDic[cardnameArray[i]+j+"_eva"]);
					card.hp              = Convert.ToInt32((string)variableDic[cardnameArray[i]+j+"_hp"]);
					card.action          = (string)variableDic[cardnameArray[i]+j+"_action"];
					card.is_sp_rare      = (string)variableDic[cardnameArray[i]+j+"_is_sp_rare"];
					card.attribute_num   = Convert.ToInt32((string)variableDic[cardnameArray[i]+j+"_attribute_num"]);
					card.atk_ptn         = (string)variableDic[cardnameArray[i]+j+"_atk_ptn"];
					// Sized from attribute_num; the matching keys run "_attribute1" to
					// "_attributeN".
					card.attributeArray  = new string[card.attribute_num];

					for(int k=0;k<card.attribute_num;k++)
						card.attributeArray[k] = (string)variableDic[cardnameArray[i] + j + "_attribute"+(k+1)];

					card.lvl             = Convert.ToInt32((string)variableDic[cardnameArray[i]+j+"_lvl"]);
					card.side            = (FormationDefine.CardSide)Convert.ToInt32((string)variableDic[cardnameArray[i]+j+"_side"]);
					card.rare            = Convert.ToInt32((string)variableDic[cardnameArray[i]+j+"_rare"]);
					card.evo_text        = (string)variableDic[cardnameArray[i]+j+"_evo_text"];
					card.evo_is_perfect  = (string)variableDic[cardnameArray[i]+j+"_evo_is_perfect"];
					card.skill           = (string)variableDic[cardnameArray[i]+j+"_skill"];
					card.skill_text      = (string)variableDic[cardnameArray[i]+j+"_skill_text"];
					card.skill_lvl       = Convert.ToInt32((string)variableDic[cardnameArray[i]+j+"_skill_lvl"]);
					card.durability      = (string)variableDic[cardnameArray[i]+j+"_durability"];
					card.x_size          = (string)variableDic[cardnameArray[i]+j+"_x_size"];
					card.y_size          = (string)variableDic[cardnameArray[i]+j+"_y_size"];
					card.stack_have_num  = Convert.ToInt32((string)variableDic[cardnameArray[i]+j+"_have_num"]);
					card.stack_num_max   = Convert.ToInt32((string)variableDic[cardnameArray[i]+j+"_num_max"]);
					card.ex_atk_text     = (string)variableDic[cardnameArray[i]+j+"_ex_atk_text"];
					card.ex_atk_ptn_text = (string)variableDic[cardnameArray[i]+j+"_ex_atk_ptn_text"];

					card.size            = GetCardSize(card);
					// The type is decided by overriding: character by default, vehicle if a
					// durability value exists, stack if have_num is nonzero. An entry with both
					// therefore ends up a stack, and the prefix it was read under plays no part.
					card.card_type = FormationDefine.CardType.CHARACTER;
					
					if(card.durability != null)
						card.card_type = FormationDefine.CardType.VEHICLE;
					
					if(card.stack_have_num != 0)
						card.card_type = FormationDefine.CardType.STACK;

					if(!string.IsNullOrEmpty((string)variableDic[cardnameArray[i]+j+"_is_pilot"]))
					{
						card.is_pilot = true;
					}
					if(!string.IsNullOrEmpty((string)variableDic[cardnameArray[i]+j+"_is_special"]))
					{
						card.is_special = true;
					}
					
					card.Initialize();
					
					//ispilotフラグが立ってたら名前書く
					if(card.is_pilot && card.card_type != FormationDefine.CardType.VEHICLE)
					{
						// A vehicle that is a pilot gets only the pilot marker further down, not
						// the overlay text.
						string pilot_block = "Block" + GetCollisionBlockParentPath(card.size) + "/";


						DebugEx.Log("ispilot " + card.card_name + " Grid/" + pilot_block + "Block" + j);
						card.ForeGroundImage = card.transform.FindChild("ForeGround").GetComponent<Image>();
						card.ForeGroundText  = card.transform.FindChild("ForeGround/Text").GetComponent<Text>();
						
						SetPilotCard(card);
					}

					if(card.is_special)
					{
						card.EventPObj.SetActive(true);
						
						if(card.card_type == FormationDefine.CardType.STACK)
						{
							card.EventPObj.GetComponent<RectTransform>().anchoredPosition = FormationDefine.STACK_EVENT_POWER_POS;
						}
					}

					if(card.is_pilot)
					{
						card.PilotObj.SetActive(true);
					}

					if(card.card_type == FormationDefine.CardType.STACK)
					{
						card.StackObj.SetActive(true);
						card.StackObj.transform.FindChild("Text").GetComponent<Text>().text = (card.stack_have_num).ToString();
					}

					card.InfoText = card.transform.FindChild("Info").gameObject;

					// Each card gets its own Sprite of its rarity texture, which the detail panel
					// shows.
					card.rarity_sprite = Sprite.Create(text_temp[card.rare],new Rect(0,0,text_temp[card.rare].width,text_temp[card.rare].height),Vector2.zero);

					card.imagePath = CardAssetBundleManager.GetCardImgUrl("img/" + (string)variableDic[cardnameArray[i] + j + "_thumb"]);
					
					//初期状態から一定数までトークン作らずにもらう
					if(loadcount <= FormationDefine.PRE_LOAD_IMAGE_MAX_NUM && card.card_type == FormationDefine.CardType.CHARACTER)
					{
						// Characters are requested now while loadcount is at most
						// PRE_LOAD_IMAGE_MAX_NUM, so up to PRE_LOAD_IMAGE_MAX_NUM + 1 of them.
						// Each request is paired with a LoadImage that counts toward start-up.
						StartCoroutine(AssetBundleManager.Request("card" + card.serial,card.imagePath,30,0));
						StartCoroutine(LoadImage(card,Convert.ToInt64(card.serial)));

						loadcount ++;
					}
					
					obj.name = card.card_name;
					obj.transform.SetParent(contentTransform);
					obj.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
					
					// Add throws on a repeated serial, even across card, vehicle and stack
					// entries.
					cardDic.Add(card.serial,card);
				}
			}
		}

		// When LoadImage coroutines are started, this counter must reach exactly 0 for LoadImage
		// to finish scene start-up. Every LoadImage coroutine started adds one.
		imageLoadCount = loadcount;
		
		//カードを親指規定のカードリストに仕分けする
		SeparateCardList();

		//BGMを鳴らす
		StartCoroutine(PlayBGM());

		callBackUrl					= (string)variableDic["callback"];
		callBackCancelUrl			= (string)variableDic["callback_cancel"];
		deckFieldSaveUrl			= (string)variableDic["deck_field_save"];
		deckFieldLoadUrl			= (string)variableDic["deck_field_load"];

		costOverText				= (string)variableDic["caution_costover_text"];
		stackOverText				= (string)variableDic["stack_num_header_text"];

		// Kept as text. CalcDeck parses it on every call after the first, and Start shows it in
		// the header.
		costMax = (string)variableDic["cost_max"];


		for(int i=1;i<=FormationDefine.DECK_MAX;i++)
		{
			//ロードしたカードから舐めてカードのJSONURLをとってきて個別でDLする
			for(int j=0;j<cardnameArray.Length;j++)
			{
				// Cards already in the saved deck get an image request even outside the preload
				// set, so the field can show them. The NoAccess check skips a card already
				// requested above, and cardDic[str] throws if a deck slot names an unknown serial.
				if(variableDic.Contains("deck"+i+"_"+cardnameArray[j]))
				{
					DebugEx.Log("deck"+i+"_"+cardnameArray[j] + " " + variableDic["deck"+i+"_"+cardnameArray[j]].ToString());

					string str = (string)variableDic["deck"+i+"_"+cardnameArray[j]];
					
					//ダウンロードしてなかったら
					if(AssetBundleManager.CheckWwwAccessMode(("card" + str)) == AssetBundleConst.Status.NoAccess)
					{
						DebugEx.Log("REQ DECK " + cardDic[str].name);
						// Counted after the assignment above, so these loads also hold back
						// FinishStartUp.
						imageLoadCount ++;

						StartCoroutine(AssetBundleManager.Request("card" + str,cardDic[str].imagePath,30,0));
						StartCoroutine(LoadImage(cardDic[str],Convert.ToInt64(str)));
					}
				}
			}
		}

		DebugEx.Log("!!!!!!IMAGE_LOAD_COUNT " + imageLoadCount);

		// With nothing to wait for, FinishStartUp is scheduled here instead of being triggered by
		// the last LoadImage.
		if(imageLoadCount == 0)
		{
			StartCoroutine(FinishLoadingWithoutImages());
		}
	}

	/// <summary>
	/// With no image to wait for, scene start-up runs one frame later, after Start has finished.
	/// </summary>
	private IEnumerator FinishLoadingWithoutImages()
	{
		// LoadImage never runs on this path, since an imageLoadCount of 0 means none was started.
		yield return 0;

		FinishStartUp();
	}

	/// <summary>
	/// カードリスト内で詳細情報押した時の表示切り替え
	/// </summary>
	public void DisplayCardInfoText()
	{
		// Advances the list overlay to the next display level, wrapping from the last back to
		// NONE, and rewrites every card's overlay. Labels go in Text1 and values in Text2,
		// preceded by a yellow skill line when the card has a skill. The background is 8.4 high
		// per line: ALL with a skill has 6 lines and becomes 50.4, while NONE leaves 0.
		// FinishStartUp calls this once, advancing from the field's default value.
		cardInfoDisplay++;
		if(cardInfoDisplay >= FormationDefine.CardInfoDisplay.Max) cardInfoDisplay = FormationDefine.CardInfoDisplay.NONE; 
		DebugEx.Log("disp card " + cardInfoDisplay);

		int lineNum = 0; 

		foreach(FormationCard card in formationCardList)
		{
			Text tempText1 = card.transform.FindChild("Info/Text1").GetComponent<Text>();
			Text tempText2 = card.transform.FindChild("Info/Text2").GetComponent<Text>();

			tempText1.text = string.Empty;
			tempText2.text = string.Empty;

			switch(cardInfoDisplay)
			{
				case FormationDefine.CardInfoDisplay.NONE:
					break;

				case FormationDefine.CardInfoDisplay.COST_ATK_DEF:
					lineNum      = 3;
					card.InfoText.SetActive(true);
				
					// Any non-null skill counts, including an empty one.
					if(card.skill != null)
					{
						tempText2.text = "<color=\"yellow\">" + variableDic["card_skill_text"].ToString() + "</color>" + "\n";
						lineNum = 4;
					}

					tempText1.text = ((cardInfoText[1])+"\n"+(cardInfoText[2])+"\n"+(cardInfoText[3]));
					tempText2.text += ((card.cost).ToString()+"\n"+(card.atk).ToString()+"\n"+(card.def).ToString());
					
					break;

				case FormationDefine.CardInfoDisplay.ALL:
					lineNum      = 5;
					card.InfoText.SetActive(true);
				
					if(card.skill != null)
					{
						tempText2.text = "<color=\"yellow\">" + variableDic["card_skill_text"].ToString() + "</color>" + "\n";
						lineNum = 6;
					}

					tempText1.text = ((cardInfoText[0])+"\n"+(cardInfoText[1])+"\n"+(cardInfoText[2])+"\n"+(cardInfoText[3])+"\n"+(cardInfoText[4]));
					tempText2.text += ((card.lvl).ToString()+"\n"+(card.cost).ToString()+"\n"+(card.atk).ToString()+"\n"+(card.def).ToString()+"\n"+card.range_short);
		
					break;
			}
			
			card.InfoText.transform.FindChild("Image").GetComponent<RectTransform>().sizeDelta = new Vector2(47.07f,8.4f * lineNum);
			lineNum = 0;
		}

		// Only the cached background images are toggled; NONE leaves the Info objects active with
		// empty text.
		bool flag = cardInfoDisplay != FormationDefine.CardInfoDisplay.NONE ? true : false;

		foreach(Image image in cardInfoImageCache)
		{
			image.enabled = flag;
		}
	}
	
	/// <summary>
	/// バックグラウンドミュージック再生
	/// </summary>
	private IEnumerator PlayBGM()
	{
		// Waits frame by frame until DNSound reports status 2, then loads and plays the label
		// named by music_file.
		while(DNSound.GetSystemStatus() != 2)
		{
			yield return 0;
		}

		string bgm_str = (string)variableDic["music_file"];

		DNSound.LoadLabelWithName(bgm_str);
		DNSound.PlayWithName(bgm_str,-1,100,false,false);
	}

	/// <summary>
	///デッキ情報をフィールドに反映する
	/// </summary>
	/// <param name="dic">Dic.</param>
	/// <param name="checkLocalFlag">If set to <c>true</c> check local flag.</param>
	private void LoadDeckProc(IDictionary dic,bool checkLocalFlag = false)
	{
		// Places a deck described by dic. Its keys are "deck<i>_card", "deck<i>_vehicle" or
		// "deck<i>_stack" holding a serial, plus "deck<i>_stack_num" for stacks. It builds on the
		// current state, adding to stack counts, so FinishLoad runs ClearDeck first. With
		// checkLocalFlag, a stored unsent edit diverts to caution dialog 9, whose buttons call
		// this again without the flag.
		if(checkLocalFlag)
		{
			if(!string.IsNullOrEmpty(SystemData.GetDeckEdit()))
			{
				SetVisibilityCautionDialog(9);
				return;
			}
		}

		string[] cardnameArray = new string[3]{"card","vehicle","stack"};
		for(int i=1;i<=FormationDefine.DECK_MAX;i++)
		{
			for(int j=0;j<cardnameArray.Length;j++)
			{
				if(dic.Contains("deck"+i+"_"+cardnameArray[j]))
				{
					string cardnumber = (string)dic["deck"+i+"_"+cardnameArray[j]];

					string tmp = "Block";
					// The card's size picks the grid: a _22 vehicle in slot 8 goes to
					// "Grid/Block2_2/Block8", while the deck block of the same slot keeps the card
					// reference.
					tmp += GetCollisionBlockParentPath(cardDic[cardnumber].size) + "/";
					
					//Send Deckinfomation
					FormationBlock deckInfoFb = GameObject.Find("Grid/Deck/Block" + i).GetComponent<FormationBlock>();
					FormationBlock fb = GameObject.Find("Grid/" + tmp + "Block" + i).GetComponent<FormationBlock>();
					
					fb.cardImage.enabled = true;
					
					//ダウンロードしてなかったらリクエストする
					if(cardDic[cardnumber].cardImage.sprite.name == "ThumbCardEmpty" && AssetBundleManager.CheckWwwAccessMode(("card" + cardnumber)) == AssetBundleConst.Status.NoAccess)
					{
						// Requested only while the list card still shows the placeholder and no
						// request exists. LoadImageAfter then copies the sprite into fb when it
						// arrives.
						StartCoroutine(AssetBundleManager.Request("card" + cardnumber,cardDic[cardnumber].imagePath,30,0));
						StartCoroutine(LoadImageAfter(cardDic[cardnumber],Convert.ToInt64(cardnumber),false,fb));
					}

					// Copies whatever sprite the list card has now, possibly still the
					// placeholder; LoadImageAfter or UpdateDeckImage replace it later.
					fb.cardImage.sprite = cardDic[cardnumber].transform.FindChild("CardImage").GetComponent<Image>().sprite;
					fb.RangeText.transform.parent.gameObject.SetActive(true);
					fb.RangeText.text	= cardDic[cardnumber].range_short;

					if(cardDic[cardnumber].card_type == FormationDefine.CardType.STACK)
					{
						fb.StackText.transform.parent.gameObject.SetActive(true);
						fb.StackText.text	= (string)dic["deck"+i+"_stack_num"];
						// Stack copies are tracked twice: as the card's running total across
						// slots, and as a per-slot entry keyed by deck block name. CalcDeck,
						// CalcStackNum, RemoveCard and saving read the per-slot entry.
						cardDic[cardnumber].stack_in_field_num += Convert.ToInt32((string)dic["deck"+i+"_stack_num"]);
						cardDic[cardnumber].stackBlockDic.Add("Block"+i,Convert.ToInt32((string)dic["deck"+i+"_stack_num"]));
					}
					
					// Only the anchor slot's deck block receives the card; covered slots just get
					// the flags below, so totals count each card once.
					deckInfoFb.formationCard = fb.formationCard = cardDic[cardnumber];
					
					//最初から設置済みだったらすて
					if(fb.formationCard.card_type != FormationDefine.CardType.STACK)
						SetInstalledCard(cardDic[cardnumber],fb);
					else
					{
						// The badge shows copies still free. The list card is marked placed only
						// when none remain (for example, 20 owned and 20 placed), so a partly
						// placed stack can still be picked.
						cardDic[cardnumber].StackObj.transform.FindChild("Text").GetComponent<Text>().text = (cardDic[cardnumber].stack_have_num - cardDic[cardnumber].stack_in_field_num).ToString();

						if(cardDic[cardnumber].stack_in_field_num >= cardDic[cardnumber].stack_have_num)
						{
							DebugEx.Log("OVER STACK");
							SetInstalledCard(cardDic[cardnumber],fb);
						}
					}

					if(fb.formationCard.is_special && fb.EventPObj != null)
						fb.EventPObj.SetActive(true);
					if(fb.formationCard.is_pilot  && fb.PilotObj != null)
						fb.PilotObj.SetActive(true);

					//ビークルの場合、占有するブロックにフラグを立てる
					if(cardDic[cardnumber].size != FormationDefine.CardSize._11)
					{
						// The same marking SetVehicleFlag does, written out here: the anchor and
						// covered slots get vehicleSetFlag and deckIndex i.
						deckInfoFb.vehicleSetFlag = true;
						deckInfoFb.deckIndex      = i;

						int[] blockIndexPlus = vehicleBlockIncrementalDic[cardDic[cardnumber].size];

						for(int j2=0;j2<blockIndexPlus.Length;j2++)
						{
							FormationBlock formationBlock = blockDeckFormationBlockDic["Block"+(i+blockIndexPlus[j2])];
							formationBlock.vehicleSetFlag = true;
							formationBlock.deckIndex      = i;
						}
					}
				}
			}
		}

		// On the first start, calcDeckFirst makes the first call write the totals directly, and
		// the second call then runs the cost check and sets costOverFlag. Because the old totals
		// already equal the new ones, the second call also leaves every difference label at 0.
		CalcDeck();
		CalcDeck();

		//ビークルのカードはターンごとにカードを読み込む
		//一回でやるとパフォーマンス極度に下がるので、
		StartCoroutine(UpdateDeckImage(FormationDefine.UPDATE_DECK_IMAGE_INTERVAL_TIME,FormationDefine.UPDATE_DECK_IMAGE_INTERVAL_TIME));
		//NGデッキでldしたときカウントがおかしくなるのを補正
		for(int i=0;i<stackList.Count;i++)
		{
			// Refreshes every stack's free-copy badge, including stacks not in this deck.
			stackList[i].StackObj.transform.FindChild("Text").GetComponent<Text>().text = (stackList[i].stack_have_num - stackList[i].stack_in_field_num).ToString();
		}
	}
	#region LOAD IMAGE
	/// <summary>
	/// カードイメージをロードor終わるまで待ち状態
	/// </summary>
	/// <returns>The image.</returns>
	/// <param name="card">Card.</param>
	private IEnumerator LoadImage(FormationCard card,long id)
	{
		// Start-up image loader. After two frames it polls the request each frame. Finished uses
		// the bundle's main texture, or TimeOutTexture when the bundle is null; TimeOut, Error and
		// NoAccess all end with TimeOutTexture. It then sets the image, hides the spinner,
		// decrements imageLoadCount and resets the request; any other status keeps it waiting.
		bool flag = false;
		Texture2D tex = null;
		
		yield return 0;
		// A request still reporting NoAccess after these two frames is treated as ended and gets
		// TimeOutTexture.
		yield return 0;

		while(true)
		{
			if(AssetBundleManager.CheckWwwAccessMode("card" + id) == AssetBundleConst.Status.Finished)
			{
				AssetBundle ab = AssetBundleManager.GetAssetBundle(("card" + id));

				if(ab == null)
				{
					DebugEx.LogWarning("AssetBundle is null. card" + id);	
				}

				tex = ab == null ? TimeOutTexture : ab.mainAsset as Texture2D;

				flag = true;
			}
			else if(AssetBundleManager.CheckWwwAccessMode("card" + id) == AssetBundleConst.Status.TimeOut)
			{
				tex = TimeOutTexture;
				flag = true;
			}
			else if(AssetBundleManager.CheckWwwAccessMode("card" + id) == AssetBundleConst.Status.Error)
			{
				tex = TimeOutTexture;
				flag = true;
			}
			else if(AssetBundleManager.CheckWwwAccessMode("card" + id) == AssetBundleConst.Status.NoAccess)
			{
				tex = TimeOutTexture;
				flag = true;
			}

			if(flag)
			{
				DebugEx.Log("<color=lime>card LOAD " + card.name + " " + card.serial + " " + imageLoadCount + "</color>");
				card.SetImage(tex);
				
				card.transform.FindChild("Spinner").gameObject.SetActive(false);

				imageLoadCount--;
				
				AssetBundleManager.ResetRequest("card" + id);
				break;
			}
			yield return 0;
		}
		
		// Only the coroutine that brings the count to 0 finishes start-up.
		if(imageLoadCount == 0)
		{
			FinishStartUp();
		}
	}

	/// <summary>
	/// The one-time scene start-up, once every preloaded image has arrived (or none was needed).
	/// </summary>
	private void FinishStartUp()
	{
		// Runs the remaining start-up in order: list characters, place the deck or ask about a
		// stored local edit, apply the window selections, advance the list overlay, turn every
		// grid collider off, release the loading screen held by Start, and fade in. It is reached
		// either from the last LoadImage or from FinishLoadingWithoutImages.
		LogFile.RemoveLog(LogFile.LOG_TYPE.MISIIRU_FORMATION,"Formation");

		//最初はみんなを映す
		DisplayCardType((int)FormationDefine.CardType.CHARACTER);
		LoadDeckProc(variableDic,true);

		//ソートをかける
		StartCoroutine(SortDialogExec());

		//上のバーにあるCost/atk/defを表示メニューを開く
		DisplayCardInfoText();

		//flickして進んでしまわないようにCollider消す
		SetActivateAllColliderBlock(false);

		BaseSystem.FinishLoadingScene();

		//カード初期動作が終わったらフェードインからみれるように
		LayerAllAnim.Play("FadeIn");
	}

	/// <summary>
	/// 後付けの読み込みfunks数秒待たないと読み込みが終わってない可能性があるので、
	/// wwwアクセスモードが終わってる時代入しているだけ
	/// </summary>
	/// <returns>The image after.</returns>
	/// <param name="card">Card.</param>
	/// <param name="assign_info">If set to <c>true</c> assign info.</param>
	/// <param name="fb">Fb.</param>
	public static IEnumerator LoadImageAfter(FormationCard card,long id,bool assign_info = false,FormationBlock fb = null)
	{
		// Later image loader, limited to GET_IMAGE_TIME seconds of real time unaffected by
		// timeScale. Only Finished ends it early; other statuses keep it polling until the time
		// runs out, and then the card keeps its current sprite. Either way the request is reset,
		// the spinner on the panel or list card is hidden, and fb, when given, gets the card's
		// current sprite.
		DebugEx.Log("<color=lime>LoadImageAfter Enter " + card.name + " " + card.serial + "</color>");

		bool flag = false;
		Texture2D tex = null;
		
		float time = Time.realtimeSinceStartup;

		while(Time.realtimeSinceStartup - time < FormationDefine.GET_IMAGE_TIME)
		{
			if(AssetBundleManager.CheckWwwAccessMode("card" + id) == AssetBundleConst.Status.Finished)
			{
				AssetBundle ab = AssetBundleManager.GetAssetBundle(("card" + id));
				
				if(ab == null)
				{
					DebugEx.LogWarning("AssetBundle is null. card" + id);	
				}

				tex = ab == null ? TimeOutTexture : ab.mainAsset as Texture2D;

				flag = true;
			}

			if(flag)
			{

				card.SetImage(tex);
				
				DebugEx.Log("<color=lime>LoadImageAfter Success" + card.name + " " + card.serial + "</color>");
				
				// assign_info also shows the new sprite in the open detail panel through cardInfo.
				if(assign_info)
				{
					cardInfo.card.sprite = card.cardImage.sprite;
					cardInfo.card.transform.FindChild("Spinner").gameObject.SetActive(false);
				}

				break;
			}
			yield return 0;
		}
		
		AssetBundleManager.ResetRequest("card" + id);

		//AbortしたりTimerOutできなくなった時ののImage置きやつ
		if(assign_info)
		{
			cardInfo.card.transform.FindChild("Spinner").gameObject.SetActive(false);
		}
		else
		{
			card.transform.FindChild("Spinner").gameObject.SetActive(false);
		}

		// After a time-out, this copies the placeholder.
		if(fb != null) fb.cardImage.sprite = card.cardImage.sprite;
	}

	/// <summary>
	/// After time seconds, sweeps the deck slots one slot per frame, copying each placed card's
	/// current sprite into its field block while that block still shows the placeholder. Each sweep
	/// counts the blocks still on the placeholder after copying. It waits interval seconds and
	/// repeats until a sweep counts none, so it keeps going as long as any placed image has not
	/// arrived.
	/// </summary>
	public IEnumerator UpdateDeckImage(float time,float interval)
	{
		yield return new WaitForSeconds(time);

		int loadCount = 1;
		
		while(loadCount != 0)
		{
			loadCount = 0;

			for(int i = 1;i <= FormationDefine.DECK_MAX;i++)
			{
				FormationBlock blockDeckTemp = blockDeckFormationBlockDic["Block" + i];

				if(blockDeckTemp.formationCard != null)
				{
					FormationBlock blockTemp = GameObject.Find("Grid/Block"+GetCollisionBlockParentPath(blockDeckTemp.formationCard.size) + "/Block" + i).GetComponent<FormationBlock>();
	
					// A placeholder is recognised by the sprite name ThumbCardEmpty, the same test
					// LoadDeckProc and LateUpdate use.
					if(blockTemp.cardImage.sprite.name == "ThumbCardEmpty")
					{
						blockTemp.cardImage.sprite = blockDeckTemp.formationCard.cardImage.sprite;
						
						if(blockTemp.cardImage.sprite.name == "ThumbCardEmpty")
							loadCount++;
					}
				}
				yield return 0;
			}

			yield return new WaitForSeconds(interval);
		}
	}

	#endregion
	#region DECK_PARAM_CALC
	/// <summary>
	/// デッキパラメータ計算時（コストアニメ）
	/// </summary>
	/// <param name="newscore">Newscore.</param>
	private void UpdateDeckAtk(int newscore)
	{
		// Called by name as the onUpdate of the attack tween in CalcDeck, with each intermediate
		// value, so its name and int parameter must stay in step with that string.
		paramText[0].text = newscore.ToString();
	}

	/// <summary>
	/// デッキパラメータ計算時（コストアニメ）
	/// </summary>
	/// <param name="newscore">Newscore.</param>
	private void UpdateDeckDef(int newscore)
	{
		// Defence counterpart for the "UpdateDeckDef" tween, writing paramText[1].
		paramText[1].text = newscore.ToString();
	}

	/// <summary>
	/// デッキパラメータ計算時（コストアニメ）
	/// </summary>
	/// <param name="newscore">Newscore.</param>
	private void UpdateDeckCost(int newscore)
	{
		// Cost counterpart for the "UpdateDeckCost" tween, writing paramText[2].
		paramText[2].text = newscore.ToString();
	}
	#endregion

	/// <summary>
	/// Totals from the previous CalcDeck, used for the signed difference labels; PostProcess zeroes
	/// them.
	/// </summary>
	private static int oldAtk = 0;
	private static int oldDef	= 0;
	private static int oldCost = 0;

	/// <summary>
	/// Example: 5 gives "+5", -3 gives "-3", and 0 gives "0".
	/// </summary>
	private static string PlusMinus(int num)
	{
		if(num > 0)
			return "+" + num;
		else
			return num.ToString();
	}

	/// <summary>
	/// Picks the up, down or unchanged colour for a difference label by comparing the new total
	/// with the old one.
	/// </summary>
	private static Color GetColorParam(int new_num,int old_num)
	{
		if(new_num > old_num)
		{
			return FormationDefine.PARAM_UP_COLOR;
		}
		else if(new_num < old_num)
		{
			return FormationDefine.PARAM_DOWN_COLOR;
		}
		else
		{
			return FormationDefine.PARAM_COLOR;
		}
	}

	/// <summary>
	/// Cost of one slot holding stack_num copies. Up to 10 copies cost 1; from the 11th copy on,
	/// each copy adds plus, which starts at 1 and rises by one after every copy number divisible by
	/// 5. Trace: 11 copies cost 2, 15 cost 6 (plus becomes 2), 16 cost 8, 20 cost 16 (plus becomes
	/// 3), and 21 cost 19. Zero or negative counts also cost 1.
	/// </summary>
	public static int CalcStackCost(int stack_num)
	{
		int cost = 1;
		int plus = 1;
		if(stack_num <= 10)
		{
			cost = 1;
		}
		else
		{
			for(int i = 11;i <= stack_num;i++)
			{
				cost += plus;
				if(i % 5 == 0) plus++;
			}
		}
		return cost;
	}

	/// <summary>
	/// デッキにセットされたときのパラメータ計算
	/// </summary>
	public static void CalcDeck()
	{
		// Recomputes deck totals from the deck blocks and shows them, treating child i of
		// blockDeck as slot i+1, the key its stack count is stored under. A non-stack card adds
		// its cost and one copy of hp, atk and def. A stack adds CalcStackCost of its slot count
		// and its stats times that count: 12 copies of atk 3 add 36 attack and cost 3. Only anchor
		// slots hold cards, so a vehicle counts once.
		DebugEx.Log("CALC DECK");

		int tmpHp      = 0;
		int atk = 0;
		int def   = 0;
		int cost  = 0;

		// The stack total is refreshed here too, since placing and removing stacks both end in
		// CalcDeck.
		stackNumText.text = CalcStackNum() + " / " + stackNumMaxAll;

		FormationCard card = null;
		for(int i=0;i<blockDeck.childCount;i++)
		{
			card = blockDeck.GetChild(i).GetComponent<FormationBlock>().formationCard;


			// num stays 1 except for stacks, where it is the number of copies on this slot.
			int num = 1; //stackのタイじゃない時ののカウント
			if(card != null)
			{
				if(card.card_type == FormationDefine.CardType.STACK)
				{
					num = card.stackBlockDic["Block"+(i+1)];
					cost += CalcStackCost(num);
				}
				else
				{
					cost += card.cost;
				}
				//status
				tmpHp += card.hp * num;
				atk += card.atk * num;
				def += card.def * num;
			}
		}

		//初回の計算ならパネルにそのまま表示
		if(calcDeckFirst)
		{
			paramText[0].text = atk.ToString();
			paramText[1].text = def.ToString();
			paramText[2].text = cost.ToString();

			calcDeckFirst = false;
		}
		else
		{
			// Difference labels show the change since the previous call; attack rising from 100 to
			// 120 shows "+20" in the up colour.
			paramOldText[0].text = PlusMinus(atk-oldAtk);
			paramOldText[1].text = PlusMinus(def-oldDef);
			paramOldText[2].text = PlusMinus(cost-oldCost);
			paramOldText[0].color = GetColorParam(atk,oldAtk);
			paramOldText[1].color = GetColorParam(def,oldDef);
			paramOldText[2].color = GetColorParam(cost,oldCost);

			// Tweens start from the numbers currently shown, so a call during a running tween
			// continues from mid-way; iTween.Stop first drops the earlier tweens on this object.
			int oldScoreAtk		= int.Parse(paramText[0].text);
			int oldScoreDef		= int.Parse(paramText[1].text);
			int oldScoreCost		= int.Parse(paramText[2].text);

			iTween.Stop(thisGameObject);
			iTween.ValueTo(thisGameObject, iTween.Hash("from", oldScoreAtk, "to", atk, "time", 0.5f, "onUpdate", "UpdateDeckAtk"));
			iTween.ValueTo(thisGameObject, iTween.Hash("from", oldScoreDef, "to", def, "time", 0.5f, "onUpdate", "UpdateDeckDef"));
			iTween.ValueTo(thisGameObject, iTween.Hash("from", oldScoreCost, "to", cost, "time", 0.5f, "onUpdate", "UpdateDeckCost"));
			costTemp = oldScoreCost;
			
			// Over only when strictly above the cap: cost 50 with cost_max "50" is still allowed.
			// costOverFlag blocks SaveDeck and the save dialog. The cost label's Animator is
			// rebound so Show or Hide starts from its beginning.
			if(cost > int.Parse(costMax))
			{
				costOverFlag = true;
				paramText[2].GetComponent<Animator>().Rebind();
				paramText[2].GetComponent<Animator>().Play("Show");
			}
			else
			{
				costOverFlag = false;
				paramText[2].GetComponent<Animator>().Rebind();
				paramText[2].GetComponent<Animator>().Play("Hide");
			}
		}

		oldAtk = atk;
		oldDef = def;
		oldCost	= cost;
		
	}
	#region MOVE_CARD
	/// <summary>
	/// 選択中カードのassign
	/// </summary>
	/// <param name="card">Card.</param>
	public static void AssignSelectedCard(FormationCard card)
	{
		SelectedCard = card;
	}
	#endregion

	#region EVENT_SYSTEM
	/// <summary>
	/// タッチ開始
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerDown(PointerEventData eventData)
	{
		// Records where and when the press began and finds the FormationCard above the pressed
		// object, if any. A drag begins only when no info panel state is active, but the card is
		// still remembered for tap detection in OnDrop.
		mouseFirstPos = Input.mousePosition;
		touchTime = Time.realtimeSinceStartup;

		if((touchCard = eventData.pointerPressRaycast.gameObject.GetComponentInParent<FormationCard>()) != null)
		{
			if(DispCardInfoFlag == FormationDefine.DispCardInfo.None)
				touchCard.BeginDrag();
		}
	}

	/// <summary>
	/// Treats the release as a tap on the pressed card, calling EndTouch, when the press did not
	/// become a scroll and lasted under LimitTouchTime seconds of real time. Every release then
	/// clears the touch state and scrollFlag.
	/// </summary>
	public void OnDrop(PointerEventData eventData)
	{
		//Reset variable
		float elapsedTime = Time.realtimeSinceStartup - touchTime;
		if(!scrollFlag && touchCard != null && elapsedTime < FormationDefine.LimitTouchTime)
		{
			touchCard.EndTouch();
			touchCard = null;
		}

		touchCard = null;
		touchTime = 0;
		scrollFlag = false;
	}
	#endregion
	
	/// <summary>
	/// 毎フレーム処理（カードロードがやってる間はなにもしない）
	/// </summary>
	void LateUpdate()
	{
		// Each frame after set-up, keeps a running sum of list scroll movement. Once the sum
		// passes UPDATE_CARD_LIST_LENGTH, only list items near the view stay shown, and loads
		// start for visible placeholders. It then turns the current press into a scroll when the
		// pointer has moved more than LimitMove on either axis.
		if(Input.GetKey(KeyCode.Space))
		{
			// Holding Space reloads the current scene on every frame it is held, even before
			// set-up ends.
			Application.LoadLevel(Application.loadedLevel);
		}

		if(!isAvailable) return;
		
		//一回少し動かしたらカードリストなるべく減らすミルミル
		float tempUpCalcY = scrollCardUpdateOldValue - contentRTransform.anchoredPosition.y;
		// Movement accumulates in either direction; the check below uses its absolute value.
		scrollCardUpdateValue += tempUpCalcY;
		
		scrollCardUpdateOldValue = contentRTransform.anchoredPosition.y;
		
		if(Mathf.Abs(scrollCardUpdateValue) > FormationDefine.UPDATE_CARD_LIST_LENGTH)
		{
			for(int i=0;i<cardImageCache.Count;i++)
			{
				// Window test on absolute y. With the content at 400 and limits of 300 and 900,
				// items whose |y| lies from 100 to 1300 stay visible, and the rest hide their
				// image, overlay and spinner.
				if(Mathf.Abs(contentRTransform.anchoredPosition.y) - FormationDefine.CARD_LIST_UPPER_LIMIT > Mathf.Abs(cardImageCache[i].rectTransform.parent.GetComponent<RectTransform>().anchoredPosition.y) ||
				   Mathf.Abs(contentRTransform.anchoredPosition.y) + FormationDefine.CARD_LIST_LOWER_LIMIT < Mathf.Abs(cardImageCache[i].rectTransform.parent.GetComponent<RectTransform>().anchoredPosition.y))
				{
					//hid
					cardImageCache[i].enabled = false;
					cardInfoCache[i].SetActive(false);

					cardSpinnerCache[i].SetActive(false);
				}
				else
				{
					cardImageCache[i].enabled = true;

					if(CardInfoTextDispFlag)
					{
						cardInfoCache[i].SetActive(true);
					}

					if(cardImageCache[i].sprite.name == "ThumbCardEmpty")
					{
						FormationCard fc = cardImageCache[i].transform.parent.GetComponent<FormationCard>();

						// Only cards with no request yet get one, so repeated passes over the same
						// placeholder do not start duplicate loads while one is in progress.
						if(AssetBundleManager.CheckWwwAccessMode(("card" + fc.serial)) == AssetBundleConst.Status.NoAccess)
						{
							cardSpinnerCache[i].SetActive(true);
							StartCoroutine(AssetBundleManager.Request("card" + fc.serial,fc.imagePath,30,0));
							StartCoroutine(LoadImageAfter(fc,Convert.ToInt64(fc.serial)));
						}
					}
				}
			}

			scrollCardUpdateValue = 0;
		}

		//ロストしてもDoponドロポンしないようにマウス25以下移動したらいけるようにする 
		if(touchCard != null && !scrollFlag && Input.GetMouseButton(0))
		{
			// Measured from the press position, not from the previous frame.
			Vector3 mouseMoveNum = Input.mousePosition - mouseFirstPos;

			//一定以上動いたらスクロールとみなす
			if(Mathf.Abs(mouseMoveNum.x) > FormationDefine.LimitMove || Mathf.Abs(mouseMoveNum.y) > FormationDefine.LimitMove)
				scrollFlag = true;
		}
	}
	
	/// <summary>
	/// デッキ送信前にコストオーバーチェック
	/// </summary>
	public void SaveDeck(int flag)
	{
		// flag 0 saves the deck itself; 1 to 3 also save it under that template slot. An over-cost
		// deck, or a stack total above DECK_MAX_STACK_NUM, stops here with only a log entry.
		if(costOverFlag == false && CalcStackNum() <= FormationDefine.DECK_MAX_STACK_NUM)
		{
			spinnerDialog.Show();
			StartCoroutine(SaveDeckCouroutine(flag));
		}
		else
		{
			DebugEx.Log("Cost Over!!!!!!!");
		}
	}

	/// <summary>
	/// サーバーにパラメータ送信時の処理
	/// </summary>
	/// <returns>The deck couroutine.</returns>
	/// <param name="number">Number.</param>
	private IEnumerator SaveDeckCouroutine(int number)
	{
		// Builds the save from the deck blocks in two forms. deckdic holds the POST fields;
		// local_json is an "&"-joined key=value string ending in reload_flag=1, such as
		// "deck1_card=100&deck3_stack=200&deck3_stack_num=12&reload_flag=1". The string is stored
		// with SetDeckEdit before sending, so an unfinished save can be offered back through
		// caution dialog 9 at the next start; WaitSaving clears it on success.
		string local_json = string.Empty;
		Dictionary<string,string> deckdic = new Dictionary<string, string>();
		deckdic.Add("save_deck_template",number.ToString());

		//SaveFlag
		DebugEx.Log("SAVE " + number);

		//カードの種類がバラバラの時ののインスタンス
		FormationBlock fb = null;
		//デッキ枠の数だけ回す
		for(int i=1;i<=FormationDefine.DECK_MAX;i++)
		{
			fb = blockDeckFormationBlockDic["Block"+i];
			
			if(fb.formationCard != null)
			{
				switch(fb.formationCard.card_type)
				{
				case FormationDefine.CardType.CHARACTER:
					deckdic.Add("deck" + i + "_card",fb.formationCard.serial);
					local_json += "deck"+i+"_card=" + fb.formationCard.serial+"&";
					
					DebugEx.Log("deck"+i+"_card : " + fb.formationCard.serial);
					break;
					
				case FormationDefine.CardType.VEHICLE:
					deckdic.Add("deck" + i + "_vehicle",fb.formationCard.serial);
					local_json += "deck"+i+"_vehicle=" + fb.formationCard.serial+"&";
					
					DebugEx.Log("deck"+i+"_vehicle : " + fb.formationCard.serial);
					break;
					
				case FormationDefine.CardType.STACK:
					deckdic.Add("deck" + i + "_stack",fb.formationCard.serial);
					local_json += "deck"+i+"_stack=" + fb.formationCard.serial+"&";
					// A stack also carries its per-slot count, in both forms.
					local_json += "deck"+i+"_stack_num=" + fb.formationCard.stackBlockDic["Block"+i]+"&";

					DebugEx.Log("deck"+i+"_stack : " + fb.formationCard.serial);
						
					deckdic.Add("deck" + i + "_stack_num",fb.formationCard.stackBlockDic["Block"+i].ToString());
					break;
				}
			}
		}
		
		//ゲームスタートの時近いフラグ
		local_json += "reload_flag=1";
		string template_name = string.Empty;

		//０以外の時はテンプレート保存
		if(number != 0)
		{
			// A template save sends a second request, keyed "SaveTemplate", alongside the deck
			// save.
			string url = NetworkManager.GetUri("card/deck/save_template_name_do");

			Dictionary<string,string> templatedic = new Dictionary<string, string>();
			templatedic.Add("deck_no",number.ToString());

			//入力がなければプレースホルダーの名前を使う
			if(templateDialog.transform.FindChild("InputField/Placeholder").GetComponent<Text>().enabled)
			{
				// InputField enables its placeholder while the text is empty, so an empty entry
				// saves the slot's current name shown there.
				template_name = templateDialog.transform.FindChild("InputField/Placeholder").GetComponent<Text>().text;
			}
			else
			{
				template_name = templateDialog.transform.FindChild("InputField/Text").GetComponent<Text>().text;
			}

			templatedic.Add("name",template_name);

			NetworkManager.RequestPostHttp("SaveTemplate",url,templatedic,TRANSACTION_TIME);
		}

		SystemData.SetDeckEdit(local_json);
		NetworkManager.RequestPostHttp("Save",deckFieldSaveUrl,deckdic,TRANSACTION_TIME);
		
		yield return StartCoroutine(WaitSaving(number,local_json,template_name));
	}

	/// <summary>
	/// フレームごとにサーバーへのパラメータ送信に失敗したか判断
	/// 失敗時の時ダイアログ出す
	/// </summary>
	/// <returns>The saving.</returns>
	/// <param name="number">Number.</param>
	/// <param name="json">Json.</param>
	/// <param name="template_name">Template name.</param>
	private IEnumerator WaitSaving(int number,string json,string template_name)
	{
		// endflag[0] tracks the "Save" request and endflag[1] the "SaveTemplate" request, which
		// starts done for a normal save. Each is handled once, on the first frame its status
		// leaves Access. A time-out on either marks the other done too and ends in the time-out
		// dialog; an Error hands over to PostProcess(false) and BaseSystem.OnError.
		bool[] endflag = new bool[2]{false,number == 0 ? true : false};
		bool AlartFlag = false;
		bool saveErrorFlag = false;

		while(true)
		{
			if(!endflag[0] && NetworkManager.CheckWwwAccessMode("Save") != NetworkConst.Status.Access)
			{
				switch(NetworkManager.CheckWwwAccessMode("Save"))
				{
				case NetworkConst.Status.Finished:
					WWW retData = NetworkManager.GetWwwData("Save");

					if(string.IsNullOrEmpty(retData.error))
					{
						DebugEx.Log("SUCCESS SAVING " + retData.text + " " + retData.error);
						// A reply body containing "code":503 keeps the stored local edit; any
						// other successful reply clears it.
						if(!retData.text.Contains("\"code\":503"))
						{
							SystemData.SetDeckEdit(string.Empty);
						}
					}
					else
					{
						DebugEx.Log("FINISH ERROR SAVING " + retData.text + " " + retData.error);
						saveErrorFlag = true;
						// An error string shows the error dialog, and for a normal save the scene
						// stays open.
						SetVisibilityErrorDialog(1);
					}
					break;
					
				case NetworkConst.Status.TimeOut:
					AlartFlag = true;
					endflag[1] = true;
					break;
					
				case NetworkConst.Status.Error:
					endflag[1] = true;
					PostProcess(false);
					BaseSystem.OnError(BaseSystem.ErrorType.NetworkCommunication);
					break;
				}
				DebugEx.Log("Access Mode " + NetworkManager.CheckWwwAccessMode("Save"));
				endflag[0] = true;
			}
			
			if(!endflag[1] && NetworkManager.CheckWwwAccessMode("SaveTemplate") != NetworkConst.Status.Access)
			{
				switch(NetworkManager.CheckWwwAccessMode("SaveTemplate"))
				{
				case NetworkConst.Status.Finished:
					WWW retData = NetworkManager.GetWwwData("SaveTemplate");

					if(string.IsNullOrEmpty(retData.error))
					{
						DebugEx.Log("SUCCESS SAVING TEMPLATE " + retData.text + " " + retData.error);
						SystemData.SetDeckEdit(string.Empty);
					}
					else
					{
						DebugEx.Log("ERROR SAVING TEMPLATE " + retData.text + " " + retData.error);
						SetVisibilityErrorDialog(1);
					}
					break;
					
				case NetworkConst.Status.TimeOut:
					AlartFlag = true;
					endflag[0] = true;
					break;
					
				case NetworkConst.Status.Error:
					endflag[0] = true;
					PostProcess(false);
					BaseSystem.OnError(BaseSystem.ErrorType.NetworkCommunication);
					break;
				}

				DebugEx.Log("SAVE TEMP NAME " + NetworkManager.CheckWwwAccessMode("SaveTemplate"));
				endflag[1] = true;
			}

			if(endflag[0] && endflag[1])
			{
				break;
			}

			yield return 0;
		}
		
		NetworkManager.ResetRequest("SaveTemplate");
		NetworkManager.ResetRequest("Save");
		
		// Both dialogs are cancelled whether or not the save worked.
		actionEvent.CancelDialog(saveDialog);
		actionEvent.CancelDialog(templateDialog);

		if(!AlartFlag)
		{
			//通常保存ならシーン終了、テンプレート保存なら名前を更新
			if(number == 0)
			{
				if(!saveErrorFlag)
				{
					// A successful normal save ends the scene and loads callBackUrl.
					PostProcess(true);
				}
				else
				{
					spinnerDialog.Hide();
				}
			}
			else
			{
				DebugEx.Log("TEMPLATE SAVED " + template_name);

				// Template slots 1 to 3 map to indexes 0 to 2. The new name appears the next time
				// the save or load dialog opens.
				templateNameArray[number-1] = template_name;
				spinnerDialog.Hide();
			}
		}
		else
		{
			spinnerDialog.Hide();
			timeOutDialog.Show();
			DebugEx.Log("SAVE FAILED TIMEOUT");
		}

	}

	public void LoadDeck(int number)
	{
		spinnerDialog.Show();
		StartCoroutine(LoadDeckCoroutine(number));
	}

	/// <summary>
	/// サーバーからデッキをとってくるとき用
	/// </summary>
	/// <returns>The deck coroutine.</returns>
	/// <param name="number">Number.</param>
	public IEnumerator LoadDeckCoroutine(int number)
	{
		// Maps the menu choice to the server's template type: 0 auto_all, 1 to 3 temp1 to temp3, 4
		// copy. Any other number sends an empty type. WaitLoading then applies the reply.
		string type = string.Empty;
		
		Dictionary<string,string> loaddic = new Dictionary<string, string>();

		switch(number)
		{
			case 0: type = "auto_all";break;
			case 1: type = "temp1";break;
			case 2: type = "temp2";break;
			case 3: type = "temp3";break;
			case 4: type = "copy";break;
		}

		loaddic.Add("load_deck_template",type);

		NetworkManager.RequestPostHttp("Load",deckFieldLoadUrl,loaddic,TRANSACTION_TIME);
		
		yield return StartCoroutine(WaitLoading(type));
	}
	

	/// <summary>
	/// デッキ初期化
	/// </summary>
	public void ClearDeck()
	{
		// Empties every deck slot. Placed cards lose their installed overlay, stacks return the
		// copies shown on their one-cell field block, and all slot flags reset. CalcDeck then
		// refreshes the header and ClearAllBlock blanks the grids.
		for(int i=1;i<=FormationDefine.DECK_MAX;i++)
		{
			FormationBlock fb = blockDeckFormationBlockDic["Block"+i];

			//デッキでも置いてあるのだけ初期化
			if(fb.formationCard != null)
			{
				SetInstalledCard(fb.formationCard,null);
				DebugEx.Log("deck clear " + fb.formationCard.name);

				//Remove these cards from deck && field
				if(fb.formationCard.card_type == FormationDefine.CardType.STACK)
				{
					// The count comes from the field block's label rather than stackBlockDic, so
					// clearing the dictionary at a card's first slot does not affect its later
					// slots. A stack with 5 on Block2 and 8 on Block7 loses 5, then 8.
					FormationBlock fb2 = GameObject.Find("Grid/Block1_1/Block"+i).GetComponent<FormationBlock>();
					fb.formationCard.stack_in_field_num -= int.Parse(fb2.StackText.text);
					fb.formationCard.stackBlockDic.Clear();
				}
				
			}

			fb.formationCard = null;
			fb.vehicleSetFlag = false;
			fb.deckIndex = -1;
		}
		
		CalcDeck();
		// The second call shows zero differences, since the previous totals already equal the new
		// ones.
		CalcDeck();
		ClearAllBlock();
	}

	/// <summary>
	/// デッキ読み込みの通信結果を待つcoroutine
	/// </summary>
	/// <returns>The loading.</returns>
	/// <param name="type">Type.</param>
	private IEnumerator WaitLoading(string type)
	{
		// Waits for the "Load" request to leave Access, then handles it once. Finished applies the
		// reply through FinishLoad, TimeOut shows the time-out dialog without changing the deck,
		// and Error ends the scene. In every case the request is reset and the spinner hidden
		// afterwards.
		bool endflag = false;
		while(true)
		{
			if(NetworkManager.CheckWwwAccessMode("Load") != NetworkConst.Status.Access)
			{
				switch(NetworkManager.CheckWwwAccessMode("Load"))
				{
				case NetworkConst.Status.Finished:

					FinishLoad();
					
					break;
					
				case NetworkConst.Status.TimeOut:
					//ON TIMEOUT
					timeOutDialog.Show();
					
					break;
					
				case NetworkConst.Status.Error:
					PostProcess(false);
					BaseSystem.OnError(BaseSystem.ErrorType.NetworkCommunication);
					break;
				}
				endflag = true;
			}
			if(endflag) break;
			
			yield return 0;
		}
		NetworkManager.ResetRequest("Load");
		spinnerDialog.Hide();
	}

	/// <summary>
	/// フィールにDECKがならんでる状態からリスト入れ直して一回やり直す
	/// </summary>
	private void FinishLoad()
	{
		// Applies a load reply in the same "key=value&...&reload_flag=1" form the save builds. An
		// error or empty body shows the error dialog and leaves the deck as it was. Otherwise the
		// deck is cleared first, pieces are read up to the one containing "reload", and the
		// collected entries go to LoadDeckProc. A piece containing "code":503 stops parsing and
		// ends the scene, with the deck already cleared.
		bool whicherrflag = false;
		WWW retData = NetworkManager.GetWwwData("Load");
		
		DebugEx.Log("LoAD " + retData.text);

		if(!string.IsNullOrEmpty(retData.error) || string.IsNullOrEmpty(retData.text))
		{
			SetVisibilityErrorDialog(1);
			return;
		}
		
		string[] split = new string[1]{"&"};
		string[] jsonSplit = retData.text.Split(split,StringSplitOptions.None);
		
		Dictionary<string,string> newDictionary = new Dictionary<string, string>();
		
		ClearDeck();

		//Loading deck informatins
		foreach(string str in jsonSplit)
		{
			if(str.Contains("reload")) break;
			if(str.Contains("\"code\":503")) //No Auth
			{
				whicherrflag = true;
				break;
			}

			// key is narrowed to the text between the first four characters and the first
			// underscore, so "deck12_card" gives "12"; the stored entry uses the full name. A
			// piece without "=" throws here.
			string key = str.Substring(0,str.IndexOf('='));
			key = key.Substring(4,key.IndexOf('_') - 4);
			newDictionary.Add(str.Substring(0,str.IndexOf('=')),str.Substring(str.IndexOf('=') + 1));
		}

		if(whicherrflag == false)
		{
			LoadDeckProc(newDictionary);
		}
		else
		{
			spinnerDialog.Hide();
			PostProcess(false);
			BaseSystem.OnError(BaseSystem.ErrorType.NetworkCommunication);
		}
	}
	#region CARD_SPECIAL

	/// <summary>
	/// ストックカードの配置数から再計算
	/// </summary>
	public static void SetStackParam(FormationCard card,int num)
	{
		// Shows a stack's stats for num copies in the panel. Cost uses num as given, so 0 copies
		// cost 1, while the other stats treat 0 as 1 copy. atk, hp, def and eva scale with the
		// count, and acc gains 2 per copy above 10: acc 5 with 14 copies shows 13.
		cardInfo.cost.text = CalcStackCost(num).ToString();

		if(num == 0)
		{
			num = 1;
		}

		cardInfo.atk.text = (card.atk * num).ToString();
		if(num > 10)
		{
			cardInfo.acc.text = (card.acc + 2 * (num - 10)).ToString();
		}
		else
		{
			cardInfo.acc.text = card.acc.ToString();
		}
		cardInfo.hp.text = (card.hp * num).ToString();
		cardInfo.def.text = (card.def * num).ToString();
		cardInfo.eva.text = (card.eva * num).ToString();


	}
	
	/// <summary>
	/// ストックカードを配置
	/// </summary>
	public static void SetStackNum(int flag)
	{
		//ストックの所持数を読んで
		int stock_num = System.Convert.ToInt32(cardInfo.stock.text);
		// Moves copies between the panel's stock and placement labels, which serve as the state. 0
		// moves one copy back to stock; 1 places one more, at most 40 per slot and only while
		// stock remains; 2 places as many as allowed. Plus and Minus interactivity follows the new
		// counts, then SetStackParam redraws the stats.
		int stack_num = System.Convert.ToInt32(cardInfo.stack_num.text);
		
		DebugEx.Log("stock " + stock_num + " stack_num " + stack_num);
		DebugEx.Log("select stack_have_num " + SelectedCard.stack_have_num + " in_field " + SelectedCard.stack_in_field_num);

		switch(flag)
		{
		case 0 :
			// A copy can only return to stock while stock is below the owned total and the slot
			// holds at least one.
			if(stock_num < SelectedCard.stack_have_num  && stack_num > 0)
			{
				//ストックの所持を増やして
				cardInfo.stock.text = (stock_num+1).ToString();
				//配置枚数を減らして
				cardInfo.stack_num.text = (stack_num-1).ToString();

				CardInfoAnim.transform.FindChild("Plus").GetComponent<Button>().interactable = true;

				if((stack_num - 1) == 0)
				{
					CardInfoAnim.transform.FindChild("Minus").GetComponent<Button>().interactable = false;
				}
			}
			break;
		
		case 1 :
			if(stock_num > 0 && stack_num < 40)
			{
				//ストックの所持を減らして
				cardInfo.stock.text = (stock_num-1).ToString();
				//配置枚数を増やして
				cardInfo.stack_num.text = (stack_num+1).ToString();
				if(stock_num - 1 <= 0 || stack_num+1 >= 40)
				{
					CardInfoAnim.transform.FindChild("Plus").GetComponent<Button>().interactable = false;
				}
				CardInfoAnim.transform.FindChild("Minus").GetComponent<Button>().interactable = true;
			}
			else
			{
				CardInfoAnim.transform.FindChild("Plus").GetComponent<Button>().interactable = false;
			}
			break;
		
		case 2 :
			//マックスにして
			if(SelectedCard.stack_have_num - SelectedCard.stack_in_field_num >= SelectedCard.stack_num_max)
			{
				// Max example: 30 owned, 5 already in the field and stack_num_max 20 give 20
				// placed and 5 in stock. With 12 owned and 5 in the field, it gives 7 placed and 0
				// in stock.
				cardInfo.stock.text = (SelectedCard.stack_have_num - SelectedCard.stack_in_field_num - SelectedCard.stack_num_max).ToString();
				cardInfo.stack_num.text = SelectedCard.stack_num_max.ToString();
			}
			else
			{
				cardInfo.stock.text = 0.ToString();
				cardInfo.stack_num.text = (SelectedCard.stack_have_num - SelectedCard.stack_in_field_num).ToString();
			}
			if(System.Convert.ToInt32(cardInfo.stack_num.text) == 0)
			{
				CardInfoAnim.transform.FindChild("Minus").GetComponent<Button>().interactable = false;
			}
			else
			{
				CardInfoAnim.transform.FindChild("Minus").GetComponent<Button>().interactable = true;
			}
			CardInfoAnim.transform.FindChild("Plus").GetComponent<Button>().interactable = false;
			break;
		}

		SetStackParam(SelectedCard,System.Convert.ToInt32(cardInfo.stack_num.text));
	}

	/// <summary>
	/// Total stack copies in the deck. Each stack card's stackBlockDic already holds all of its
	/// slots, so each card is summed once by serial. Card A with 5 on Block2 and 8 on Block7, plus
	/// card B with 3, gives 16, not 29.
	/// </summary>
	private static int CalcStackNum()
	{
		int deckindex_sum_num=0;
		FormationBlock fb = null;
		List<string> calcList = new List<string>();
		for(int i=1;i<=FormationDefine.DECK_MAX;i++)
		{
			fb = blockDeckFormationBlockDic["Block" + i];

			if(fb.formationCard != null)
			{
				if(fb.formationCard.card_type != FormationDefine.CardType.STACK) continue;

				if(!calcList.Contains(fb.formationCard.serial))
				{
					calcList.Add(fb.formationCard.serial);

					foreach(KeyValuePair<string,int> pair in fb.formationCard.stackBlockDic)
					{
						deckindex_sum_num += pair.Value;
					}
				}
			}
		}
		
		return deckindex_sum_num;
	}

	#endregion
	
	/// <summary>
	/// 詳細情報オープンのときにインフォに詰める
	/// </summary>
	/// <param name="card">Card.</param>
	public static void AssignCardInfo(FormationCard card)
	{
		// Fills the detail panel for card. If the type differs from the panel shown last, that
		// panel is hidden first; CardInfoAnim and cardInfo are then pointed at this type's panel
		// and layout before anything is written. Type-specific fields come first and shared fields
		// after. For a stack, the shared block writes single-copy stats, which SetStackParam
		// replaces once the count is changed.
		if(prevInfoDialog != card.card_type && prevInfoDialog != FormationDefine.CardType.NONE)
		{
			HideCardInfo();
		}

		prevInfoDialog = card.card_type;
		
		//各カードタイプによってのアニメーションオブジェクト
		switch(card.card_type)
		{
		case FormationDefine.CardType.CHARACTER:
			CardInfoAnim = CharacterInfoAnim;
			cardInfo = characterCardInfo;

			cardInfo.skill.text      = card.skill;
			cardInfo.skill_text.text = card.skill_text;

			if(card.skill_lvl != 0)
			{
				cardInfo.skill_lvl.text  = card.skill_lvl.ToString();
			}
			else
			{
				cardInfo.skill_lvl.text  = string.Empty;
			}
			
			cardInfo.evolve.text     = card.evo_text;
			
			//evoの表示位置
			cardInfo.evolve.GetComponent<RectTransform>().anchoredPosition = new Vector2(FormationDefine.EVOLVE_TEXT_POS[card.rare],0.0f);

			SetAttributeImage(card.attributeArray);

			//スキルがあってるか
			cardInfo.skill.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(card.skill));
			break;
		
		case FormationDefine.CardType.VEHICLE:
			CardInfoAnim = VehicleInfoAnim;
			cardInfo = vehicleCardInfo;
			
			cardInfo.skill.text      = card.skill;
			cardInfo.skill_text.text = card.skill_text;

			if(card.skill_lvl != 0)
			{
				cardInfo.skill_lvl.text  = card.skill_lvl.ToString();
			}
			else
			{
				cardInfo.skill_lvl.text  = string.Empty;
			}

			cardInfo.x_size.text		 = card.x_size;
			cardInfo.y_size.text		 = card.y_size;
			
			SetAttributeImage(card.attributeArray);

			//スキルがあってるか
			cardInfo.skill.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(card.skill));
			break;
		
		case FormationDefine.CardType.STACK:

			CardInfoAnim = StackInfoAnim;
			cardInfo = stackCardInfo;
			
			SetAttributeImage(card.attributeArray);
			//ストックのカードあってるならストック表示
			if(card.stack_have_num - card.stack_in_field_num != 0)
			{
				// Proposes one copy when any is free: 10 owned and 4 placed shows 5 in stock and 1
				// to place. With none free, it shows 0 and 0.
				cardInfo.stock.text		  = (card.stack_have_num - card.stack_in_field_num - 1).ToString();
				cardInfo.stack_num.text	  = 1.ToString();
			}
			else
			{
				cardInfo.stock.text		  = (card.stack_have_num - card.stack_in_field_num).ToString();
				cardInfo.stack_num.text   = 0.ToString();
			}
			
			Transform tr = CardInfoAnim.transform;
			// Listeners are cleared before adding, so repeated openings leave one of each. The
			// lambdas use the static _PlaySound because this method is static.
			tr.FindChild("Minus").GetComponent<Button>().onClick.RemoveAllListeners();
			tr.FindChild("Plus").GetComponent<Button>().onClick.RemoveAllListeners();
			tr.FindChild("Max").GetComponent<Button>().onClick.RemoveAllListeners();
			
			tr.FindChild("Minus").GetComponent<Button>().onClick.AddListener(	() => {_PlaySound("se_sys_tap");SetStackNum(0);});
			tr.FindChild("Plus").GetComponent<Button>().onClick.AddListener(		() => {_PlaySound("se_sys_tap");SetStackNum(1);});
			tr.FindChild("Max").GetComponent<Button>().onClick.AddListener(		() => {_PlaySound("se_sys_tap");SetStackNum(2);});
			
			tr.FindChild("Minus").gameObject.SetActive(true);
			tr.FindChild("Plus").gameObject.SetActive(true);
			tr.FindChild("Max").gameObject.SetActive(true);
			tr.FindChild("Stock").gameObject.SetActive(true);
			tr.FindChild("StockValue").gameObject.SetActive(true);
			
			break;
		}

		cardInfo.card.sprite	 = card.cardImage.sprite;
		cardInfo.rarity.sprite 	 = card.rarity_sprite;
		// The rarity image is shown at 65% of its sprite's texture size.
		cardInfo.rarity.GetComponent<RectTransform>().sizeDelta = new Vector2(card.rarity_sprite.textureRect.width * 0.65f,card.rarity_sprite.textureRect.height * 0.65f);

		cardInfo.card_name.text	 = card.card_name;
		cardInfo.lvl.text		 = card.lvl.ToString();
		cardInfo.range.text		 = card.range;
		
		cardInfo.atk.text		 = card.atk.ToString();
		cardInfo.acc.text		 = card.acc.ToString();
		cardInfo.hp.text		 = card.hp.ToString();
		
		cardInfo.cost.text		 = card.cost.ToString();
		cardInfo.def.text		 = card.def.ToString();
		cardInfo.eva.text		 = card.eva.ToString();
		
		cardInfo.action.text	 = card.action;
		cardInfo.atk_ptn.text	 = card.atk_ptn;

		// Any non-empty evo_is_perfect turns the stat texts the max-evolution colour.
		SetInfoColor(card.evo_is_perfect);

		CardInfoAnim.transform.FindChild("Epc").gameObject.SetActive(card.is_special);
		CardInfoAnim.transform.FindChild("Pilot").gameObject.SetActive(card.is_pilot);
	}

	/// <summary>
	/// Colours the name and stat values of the current cardInfo; white is used when the value is
	/// empty. The skill and size texts keep their colour.
	/// </summary>
	private static void SetInfoColor(string is_evomax)
	{
		Color color = (!string.IsNullOrEmpty(is_evomax)) ? FormationDefine.EVO_MAX_COLOR : Color.white;
		cardInfo.card_name.color = color;
		cardInfo.atk_ptn.color = color;
		cardInfo.action.color = color;
		cardInfo.eva.color = color;
		cardInfo.def.color = color;
		cardInfo.cost.color = color;
		cardInfo.hp.color = color;
		cardInfo.acc.color = color;
		cardInfo.atk.color = color;
		cardInfo.range.color = color;
		cardInfo.range.color = color;
		cardInfo.lvl.color = color;
	}

	#region CARDLIST_FUNCS
	/// <summary>
	/// Appends each card to the list for its type without clearing the lists first, so every call
	/// adds all cards again. LoadCardData calls it once.
	/// </summary>
	public void SeparateCardList()
	{
		foreach(FormationCard card in formationCardList)
		{
			switch(card.card_type)
			{
				case FormationDefine.CardType.CHARACTER : characterList.Add(card); break;
				case FormationDefine.CardType.VEHICLE   : vehicleList.Add(card);   break;
				case FormationDefine.CardType.STACK     : stackList.Add(card);     break;
			}
		}
	}

	/// <summary>
	/// フィルターとか押したときののリスト状態に戻す
	/// </summary>
	/// <param name="cardtype">Cardtype.</param>
	public void DisplayCardType(int cardtype)
	{
		// Shows only one type in the list. Every card is moved under the hidden holder, then that
		// type's cards are moved back under the content in list order, which becomes their display
		// order.
		foreach(FormationCard card in formationCardList)
		{
			card.transform.SetParent(invisibleTransform);
		}
		
		List<FormationCard> list = null;
		switch((FormationDefine.CardType)cardtype)
		{
			case FormationDefine.CardType.CHARACTER : list = characterList; break;
			case FormationDefine.CardType.VEHICLE   : list = vehicleList;   break;
			case FormationDefine.CardType.STACK     : list = stackList;     break;
		}
		
		foreach(FormationCard card in list)
		{
			card.transform.SetParent(contentRTransform);
		}
	}
	#endregion

	#region CARDINFO_INITIALIZE_SAMAKASU

	/// <summary>
	/// カード情報の初期化
	/// </summary>
	private void InitializeInfoDialog()
	{
		// Builds the three panel layouts from the panels' children. Every type gets shared labels
		// and value references; then index 0 (character) adds skill and evolve fields, 1 (vehicle)
		// adds skill, durability and size, and 2 (stack) adds stock and count. Close buttons get
		// their listeners here, and all three panels are then hidden until ShowCardInfo activates
		// one.
		characterCardInfo = new FormationDefine.CardInfo();
		vehicleCardInfo = new FormationDefine.CardInfo();
		stackCardInfo = new FormationDefine.CardInfo();


		Button tempButton = null;

		Dictionary<string,string> variableInfoTextDic = new Dictionary<string, string>();
		variableInfoTextDic.Add("atk",(string)variableDic["atk_text"]);
		variableInfoTextDic.Add("def",(string)variableDic["def_text"]);
		variableInfoTextDic.Add("acc",(string)variableDic["acc_text"]);
		variableInfoTextDic.Add("eva",(string)variableDic["eva_text"]);
		variableInfoTextDic.Add("hp",(string)variableDic["hp_text"]);
		variableInfoTextDic.Add("cost",(string)variableDic["cost_text"]);
		variableInfoTextDic.Add("lvl",(string)variableDic["lvl_text"]);
		variableInfoTextDic.Add("range",(string)variableDic["range_text"]);
		variableInfoTextDic.Add("action",(string)variableDic["action_text"]);
		variableInfoTextDic.Add("atk_ptn",(string)variableDic["atk_ptn_text"]);
		variableInfoTextDic.Add("attribute",(string)variableDic["attribute_text"]);

		// The order of these arrays fixes the meaning of i in the switch below.
		FormationDefine.CardInfo[] cardInfoArray = new FormationDefine.CardInfo[3] {characterCardInfo,vehicleCardInfo,stackCardInfo};
		
		Transform[] animTrArray = new Transform[3] {CharacterInfoAnim.transform,VehicleInfoAnim.transform,StackInfoAnim.transform};

		for(int i=0;i<cardInfoArray.Length;i++)
		{
			//text
			animTrArray[i].FindChild("Rare").GetComponent<Text>().text = (string)variableDic["rare_text"];

			animTrArray[i].FindChild("DetailLeft/Range").GetComponent<Text>().text = variableInfoTextDic["range"];
			animTrArray[i].FindChild("DetailLeft/Lv").GetComponent<Text>().text 	= variableInfoTextDic["lvl"];
			animTrArray[i].FindChild("DetailLeft/Atk").GetComponent<Text>().text = variableInfoTextDic["atk"];
			animTrArray[i].FindChild("DetailLeft/Acc").GetComponent<Text>().text = variableInfoTextDic["acc"];
			animTrArray[i].FindChild("DetailLeft/Hp").GetComponent<Text>().text 	= variableInfoTextDic["hp"];

			animTrArray[i].FindChild("DetailRight/Cost").GetComponent<Text>().text = variableInfoTextDic["cost"];
			animTrArray[i].FindChild("DetailRight/Def").GetComponent<Text>().text 	= variableInfoTextDic["def"];
			animTrArray[i].FindChild("DetailRight/Eva").GetComponent<Text>().text 	= variableInfoTextDic["eva"];

			animTrArray[i].FindChild("DetailBottom1/Action").GetComponent<Text>().text = variableInfoTextDic["action"];
			animTrArray[i].FindChild("DetailBottom1/AtkPtn").GetComponent<Text>().text 	= variableInfoTextDic["atk_ptn"];
			animTrArray[i].FindChild("DetailBottom1/Attribute").GetComponent<Text>().text 	= variableInfoTextDic["attribute"];

			//parameter
			cardInfoArray[i].card 		= animTrArray[i].FindChild("Card").GetComponent<Image>();
			cardInfoArray[i].rarity 	= animTrArray[i].FindChild("Rare/RareValue").GetComponent<Image>();
			cardInfoArray[i].card_name 	= animTrArray[i].FindChild("Name").GetComponent<Text>(); 

			cardInfoArray[i].lvl 		= animTrArray[i].FindChild("DetailLeft/LvValue").GetComponent<Text>();
			cardInfoArray[i].range 		= animTrArray[i].FindChild("DetailLeft/RangeValue").GetComponent<Text>();
			cardInfoArray[i].atk 		= animTrArray[i].FindChild("DetailLeft/AtkValue").GetComponent<Text>();
			cardInfoArray[i].acc 		= animTrArray[i].FindChild("DetailLeft/AccValue").GetComponent<Text>();
			cardInfoArray[i].hp 		= animTrArray[i].FindChild("DetailLeft/HpValue").GetComponent<Text>();
			
			cardInfoArray[i].cost 		= animTrArray[i].FindChild("DetailRight/CostValue").GetComponent<Text>();
			cardInfoArray[i].def 		= animTrArray[i].FindChild("DetailRight/DefValue").GetComponent<Text>();
			cardInfoArray[i].eva 		= animTrArray[i].FindChild("DetailRight/EvaValue").GetComponent<Text>();
			
			cardInfoArray[i].action 	= animTrArray[i].FindChild("DetailBottom1/ActionValue").GetComponent<Text>();
			cardInfoArray[i].atk_ptn 	= animTrArray[i].FindChild("DetailBottom1/AtkPtnValue").GetComponent<Text>();

			cardInfoArray[i].attributeImage = new Image[FormationDefine.ATTRIBUTE_MAX];
			// ATTRIBUTE_MAX icon slots, found as Image1 upward.
			for(int j=0;j<cardInfoArray[i].attributeImage.Length;j++)
			{
				cardInfoArray[i].attributeImage[j] = animTrArray[i].FindChild("DetailBottom1/AttributeImageValue/Image" + (j+1)).GetComponent<Image>();
			}
			
			switch(i)
			{
			case 0: //card
				animTrArray[i].FindChild("DetailBottom2/Skill").GetComponent<Text>().text 	= (string)variableDic["skill_text"];
				animTrArray[i].FindChild("DetailBottom2/SkillLv").GetComponent<Text>().text = (string)variableDic["skill_lvl_text"];

				cardInfoArray[i].evolve			= animTrArray[i].FindChild("Rare/EvolveValue").GetComponent<Text>();
				cardInfoArray[i].skill 			= animTrArray[i].FindChild("DetailBottom2/SkillValue").GetComponent<Text>();
				cardInfoArray[i].skill_text 	= animTrArray[i].FindChild("DetailBottom2/SkillTextValue/Wrap/Content/Value").GetComponent<Text>(); //ScrollRect//
				cardInfoArray[i].skill_lvl		= animTrArray[i].FindChild("DetailBottom2/SkillLvValue").GetComponent<Text>();
				break;
				
			case 1: //vehicle
				animTrArray[i].FindChild("DetailBottom2/Skill").GetComponent<Text>().text 	= (string)variableDic["skill_text"];
				animTrArray[i].FindChild("DetailBottom2/SkillLv").GetComponent<Text>().text = (string)variableDic["skill_lvl_text"];

				animTrArray[i].FindChild("DetailBottom2/Durability").GetComponent<Text>().text 	= (string)variableDic["vehicle_durability_text"];
				animTrArray[i].FindChild("DetailBottom2/SizeX").GetComponent<Text>().text 		= (string)variableDic["vehicle_x_size_text"];
				animTrArray[i].FindChild("DetailBottom2/SizeY").GetComponent<Text>().text 		= (string)variableDic["vehicle_y_size_text"];

				cardInfoArray[i].skill			= animTrArray[i].FindChild("DetailBottom2/SkillValue").GetComponent<Text>();
				cardInfoArray[i].skill_text 	= animTrArray[i].FindChild("DetailBottom2/SkillTextValue/Wrap/Content/Value").GetComponent<Text>(); //ScrollRect//
				cardInfoArray[i].skill_lvl		= animTrArray[i].FindChild("DetailBottom2/SkillLvValue").GetComponent<Text>();
				cardInfoArray[i].durability		= animTrArray[i].FindChild("DetailBottom2/DurabilityValue").GetComponent<Text>();
				cardInfoArray[i].x_size			= animTrArray[i].FindChild("DetailBottom2/SizeXValue").GetComponent<Text>();
				cardInfoArray[i].y_size			= animTrArray[i].FindChild("DetailBottom2/SizeYValue").GetComponent<Text>();
				break;
				
			case 2: //stack

				animTrArray[i].FindChild("Stock").GetComponent<Text>().text = (string)variableDic["stack_stock_text"];

				cardInfoArray[i].stock			= animTrArray[i].FindChild("StockValue").GetComponent<Text>();
				cardInfoArray[i].stack_num		= animTrArray[i].FindChild("Stack/Text").GetComponent<Text>();
				break;
			}

			//ボタンのテキスト割り当て
			animTrArray[i].transform.FindChild("Remove/Text").GetComponent<Text>().text = (string)variableDic["ui_detail_button_deck"];
			animTrArray[i].transform.FindChild("Close/Text").GetComponent<Text>().text = (string)variableDic["ui_detail_button_undeck"];

			//ボタンの割り当て
			tempButton = animTrArray[i].transform.FindChild("Close").GetComponent<Button>();
			// Close resets the focus, hides the panel and clears the display state, so the next
			// pointer-down may start a drag again.
			tempButton.onClick.RemoveAllListeners();
			tempButton.onClick.AddListener(() => {
				PlaySound("se_sys_menu_cls");

				ResetFocusBlock();
				HideCardInfo();
				
				DispCardInfoFlag = FormationDefine.DispCardInfo.None;
				prevInfoDialog = FormationDefine.CardType.NONE;
			});

			//only stack
			if(i == 2)
			{
				// The stack panel's Close also re-enables Plus and Minus, found through
				// CardInfoAnim at click time. They are therefore active again at the next opening
				// until ShowCardInfo disables them as needed.
				tempButton.onClick.AddListener(() => 
				                               {
					CardInfoAnim.transform.FindChild("Plus").GetComponent<Button>().interactable = true;
					CardInfoAnim.transform.FindChild("Minus").GetComponent<Button>().interactable = true;
				});
			}
		}


		CharacterInfoAnim.gameObject.SetActive(false);
		VehicleInfoAnim.gameObject.SetActive(false);
		StackInfoAnim.gameObject.SetActive(false);
	}

	/// <summary>
	/// Adds a listener that plays the check sound only when the toggle turns on, so switching
	/// within a group sounds once rather than also for the toggle turning off.
	/// </summary>
	private void PlaySoundToggle(Toggle toggle)
	{
		toggle.onValueChanged.AddListener((isOn) => {
			if(toggle.isOn) PlaySound("se_sys_check");
		});
	}

	/// <summary>
	/// jsonから拾った情報を各テキストに割り当て・色割り当て
	/// </summary>
	private void AssignJsonData()
	{
		// Fills header, window, footer and template texts from variableDic and hooks up toggle
		// sounds. The window toggles are labelled in the order SortDialogExec later reads them:
		// type toggles 0 to 2 use cardTypeArray, the filter toggles run FilterAll, then three
		// attribute toggles, then five others, labelled sort1_select0 to sort1_select8, and sort
		// toggles 0 to 16 use sort2_select0 to sort2_select16.
		Transform headerTransform = GameObject.Find("Header").transform;

		//header
		//ヘッダー情報格納
		//Left
		headerTransform.FindChild("TitleText").GetComponent<Text>().text 	= (string)variableDic["title_text"] + "        " + (string)variableDic["front_text"];

		//Right
		headerTransform.FindChild("Param/AtkText").GetComponent<Text>().text  = (string)variableDic["atk_text"];
		headerTransform.FindChild("Param/DefText").GetComponent<Text>().text  = (string)variableDic["def_text"];
		headerTransform.FindChild("Param/CostText").GetComponent<Text>().text = (string)variableDic["cost_text"];
		
		
		
		//sortlist section
		//スロールリストの左下の種類切替の文字
		cardTypeArray = new string[3]{(string)variableDic["tab_card_text"],(string)variableDic["tab_stack_text"],(string)variableDic["tab_vehicle_text"]};
		GameObject.Find("CardListSelectBox/Info/Background/Label").GetComponent<Text>().text = (string)variableDic["info"];
		
		//種類切替ののテキスト
		Text temp_text = GameObject.Find("CardListSelectBox/SortFilterWrap/TypeWrap/Title").GetComponent<Text>();
		
		string tmp = (string)variableDic["category"];
		TypeWindow.FindChild("ButtonWrap/ButtonContent/CardType/Label").GetComponent<Text>().text = tmp;
		
		temp_text.text = tmp;
		
		//小さいウィンドウを開けたときのテキスト
		temp_text = GameObject.Find("CardListSelectBox/SortFilterWrap/FilterWrap/Title").GetComponent<Text>();
		tmp = (string)variableDic["filter"];
		FilterWindow.FindChild("ButtonWrap/ButtonContent/Filter/Label").GetComponent<Text>().text = tmp;
		temp_text.text = tmp;
		
		for(int i=0;i<cardTypeArray.Length;i++)
		{
			Toggle tempToggle = TypeWindow.FindChild("ButtonWrap/ButtonContent/CardTypeToggle/Toggle"+i).GetComponent<Toggle>();
			tempToggle.transform.FindChild("Label").GetComponent<Text>().text = cardTypeArray[i];

			PlaySoundToggle(tempToggle);
		}
		
		FilterWindow.FindChild("ButtonWrap/ButtonContent/FilterAll/Toggle/Label").GetComponent<Text>().text = (string)variableDic["sort1_select0"];
		PlaySoundToggle(FilterWindow.FindChild("ButtonWrap/ButtonContent/FilterAll/Toggle").GetComponent<Toggle>());
		

		for(int i=0;i<3;i++)
		{
			Toggle tempToggle = FilterWindow.FindChild("ButtonWrap/ButtonContent/FilterAttribute/Toggle"+i).GetComponent<Toggle>();
			tempToggle.transform.FindChild("Label").GetComponent<Text>().text = (string)variableDic["sort1_select"+(i+1)];
			PlaySoundToggle(tempToggle);

		}
		
		for(int i=0;i<5;i++)
		{
			Toggle tempToggle = FilterWindow.FindChild("ButtonWrap/ButtonContent/FilterOther/Toggle" + i).GetComponent<Toggle>();
			FilterWindow.FindChild("ButtonWrap/ButtonContent/FilterOther/Toggle" + i + "/Label").GetComponent<Text>().text = (string)variableDic["sort1_select"+(i+4)];
			PlaySoundToggle(tempToggle);
		}
		
		GameObject.Find("CardListSelectBox/SortFilterWrap/SortWrap/Title").GetComponent<Text>().text = (string)variableDic["sort"];
		
		for(int i=0;i<17;i++)
		{
			Toggle tempToggle = SortWindow.FindChild("ButtonWrap/ButtonContent/Toggle" + i).GetComponent<Toggle>();
			SortWindow.FindChild("ButtonWrap/ButtonContent/Toggle" + i + "/Label").GetComponent<Text>().text = (string)variableDic["sort2_select"+i];
			PlaySoundToggle(tempToggle);
		}

		GameObject.Find("Footer/Save/Label").GetComponent<Text>().text			= (string)variableDic["save_menu_button"];
		GameObject.Find("Footer/Load/Label").GetComponent<Text>().text			= (string)variableDic["ui_right_button_text"];
		GameObject.Find("Footer/Cancel/Label").GetComponent<Text>().text		= (string)variableDic["ui_left_button_text"];

		// Names of template slots 1 to 3, at indexes 0 to 2; names saved during this visit later
		// replace them.
		for(int i=0;i<templateNameArray.Length;i++)
		{
			templateNameArray[i] = variableDic["template_name" + (i+1)].ToString();
		}
	}

	/// <summary>
	/// テンプレートダイアログの初期化
	/// </summary>
	/// <param name="num">Number.</param>
	private void InitializeTemplateName(int num)
	{
		// Prepares the template dialog for slot num (1 to 3). The input is emptied so the
		// placeholder shows the slot's current name, and the save button is rewired to
		// SaveDeck(num).
		templateDialog.transform.FindChild("InputField").GetComponent<InputField>().text = string.Empty;
		templateDialog.transform.FindChild("InputField/Placeholder").GetComponent<Text>().text = templateNameArray[num - 1];
		
		templateDialog.transform.FindChild("ButtonGroup1/Button2").GetComponent<Button>().onClick.RemoveAllListeners();
		templateDialog.transform.FindChild("ButtonGroup1/Button2").GetComponent<Button>().onClick.AddListener(() => {SaveDeck(num);});
	}

	/// <summary>
	/// ダイアログの初期化
	/// </summary>
	private void InitializeDialog()
	{
		// Finds the five Dialog objects and sets their texts and buttons. In the save dialog, the
		// main button saves directly and the three slot buttons open the template dialog for their
		// slot. In the load dialog, each choice opens the caution dialog case that performs it: 1
		// to 3 templates, 4 auto, 5 copy, 6 clear. Listeners are added without clearing, so this
		// runs once per scene, from Start.
		saveDialog = GameObject.Find("SaveDialog").GetComponent<Dialog>();
		loadDialog = GameObject.Find("LoadDialog").GetComponent<Dialog>();
		templateDialog = GameObject.Find("TemplateDialog").GetComponent<Dialog>();
		cautionDialog = GameObject.Find("CautionDialog").GetComponent<Dialog>();
		errorDialog = GameObject.Find("ErrorDialog").GetComponent<Dialog>();
		
		Transform trTmp = saveDialog.transform;
		
		saveDialog.Title = (string)variableDic["ui_center_button_text"];
		trTmp.FindChild("SubTitle1/Text").GetComponent<Text>().text = (string)variableDic["save_menu_header_text"];
		trTmp.FindChild("SaveButton/Body/Text").GetComponent<Text>().text = (string)variableDic["save_menu_button"];
		trTmp.FindChild("SaveButton").GetComponent<Button>().onClick.AddListener(() => {PlaySound("se_sys_tap");SaveDeck(0);});
		trTmp.FindChild("Text1").GetComponent<Text>().text = (string)variableDic["save_menu_text"];
		trTmp.FindChild("SubTitle2/Text").GetComponent<Text>().text = (string)variableDic["menu_template_header_text"];
		trTmp.FindChild("Text2").GetComponent<Text>().text = (string)variableDic["save_template_text"];
		
		for(int i=0;i<3;i++)
		{
			DebugEx.Log("temp temp temp ButtonGroup1/Button"+(i+1)+"/Name");
			
			Text saveDialogText = (saveDialog.transform.FindChild("ButtonGroup1/Button"+(i+1)+"/Body/Name").GetComponent<Text>());
			
			string tmp = variableDic["template_name" + (i+1)].ToString();
			loadDialog.transform.FindChild("ButtonGroup1/Button" + (i+1) + "/Body/Name").GetComponent<Text>().text = tmp;
			saveDialogText.text = tmp;
		}
		
		trTmp.FindChild("ButtonGroup1/Button1").GetComponent<Button>().onClick.AddListener(() => {PlaySound("se_sys_tap");InitializeTemplateName(1);templateDialog.Show();});
		trTmp.FindChild("ButtonGroup1/Button2").GetComponent<Button>().onClick.AddListener(() => {PlaySound("se_sys_tap");InitializeTemplateName(2);templateDialog.Show();});
		trTmp.FindChild("ButtonGroup1/Button3").GetComponent<Button>().onClick.AddListener(() => {PlaySound("se_sys_tap");InitializeTemplateName(3);templateDialog.Show();});

		trTmp.FindChild("CloseButton/Body/Text").GetComponent<Text>().text = (string)variableDic["ui_detail_button_undeck"];
		trTmp.FindChild("CloseButton").GetComponent<Button>().onClick.AddListener(() => {PlaySound("se_sys_menu_cls");});

		//load
		trTmp = loadDialog.transform;
		
		loadDialog.Title = (string)variableDic["ui_right_button_text"];
		trTmp.FindChild("SubTitle1/Text").GetComponent<Text>().text = (string)variableDic["menu_auto_self_button"];
		trTmp.FindChild("Text1").GetComponent<Text>().text = (string)variableDic["menu_auto_all_text"];
		trTmp.FindChild("AutoButton/Body/Text").GetComponent<Text>().text = (string)variableDic["menu_auto_all_button"];
		trTmp.FindChild("AutoButton").GetComponent<Button>().onClick.AddListener(() => {PlaySound("se_sys_tap");PlaySound("se_sys_ok");SetVisibilityCautionDialog(4);});
		trTmp.FindChild("SubTitle2/Text").GetComponent<Text>().text = (string)variableDic["menu_template_header_text"];
		trTmp.FindChild("Text2").GetComponent<Text>().text = (string)variableDic["menu_template_text"];
		
		trTmp.FindChild("SubTitle3/Text").GetComponent<Text>().text = (string)variableDic["menu_copy_header_text"];
		trTmp.FindChild("Text3").GetComponent<Text>().text = (string)variableDic["menu_copy_text"];
		trTmp.FindChild("CopyButton/Body/Text").GetComponent<Text>().text = (string)variableDic["menu_copy_header_text"];
		trTmp.FindChild("CopyButton").GetComponent<Button>().onClick.AddListener(() => {PlaySound("se_sys_tap");PlaySound("se_sys_ok");SetVisibilityCautionDialog(5);});
		
		trTmp.FindChild("ButtonGroup1/Button1").GetComponent<Button>().onClick.AddListener(() => {PlaySound("se_sys_tap");PlaySound("se_sys_ok");SetVisibilityCautionDialog(1);});
		trTmp.FindChild("ButtonGroup1/Button2").GetComponent<Button>().onClick.AddListener(() => {PlaySound("se_sys_tap");PlaySound("se_sys_ok");SetVisibilityCautionDialog(2);});
		trTmp.FindChild("ButtonGroup1/Button3").GetComponent<Button>().onClick.AddListener(() => {PlaySound("se_sys_tap");PlaySound("se_sys_ok");SetVisibilityCautionDialog(3);});
		
		trTmp.FindChild("ButtonGroup2/Button1/Body/Text").GetComponent<Text>().text = (string)variableDic["menu_deck_delete_text"];
		trTmp.FindChild("ButtonGroup2/Button1").GetComponent<Button>().onClick.AddListener(() => {PlaySound("se_sys_tap");PlaySound("se_sys_ok");SetVisibilityCautionDialog(6);});
		
		trTmp.FindChild("ButtonGroup2/Button2/Body/Text").GetComponent<Text>().text = (string)variableDic["ui_detail_button_undeck"];
		trTmp.FindChild("ButtonGroup2/Button2").GetComponent<Button>().onClick.AddListener(() => {PlaySound("se_sys_menu_cls");});
		
		//caution
		trTmp = cautionDialog.transform;
		
		cautionDialog.Title = (string)variableDic["menu_caution_header_text"];
		trTmp.FindChild("SubTitle1/Text").GetComponent<Text>().text = (string)variableDic["menu_caution_header_text"];
		trTmp.FindChild("ButtonGroup1/NoButton/Body/Text").GetComponent<Text>().text = (string)variableDic["menu_caution_button_no"];
		trTmp.FindChild("ButtonGroup1/YesButton/Body/Text").GetComponent<Text>().text = (string)variableDic["menu_caution_button_yes"];
		trTmp.FindChild("ButtonGroup1/NoButton").GetComponent<Button>().onClick.AddListener(() => {PlaySound("se_sys_ng");});
		
		cautionDialogText1 = trTmp.FindChild("Text1").GetComponent<Text>();
		cautionDialogYesButton = trTmp.FindChild("ButtonGroup1/YesButton").GetComponent<Button>();
		cautionDialogNoButton = trTmp.FindChild("ButtonGroup1/NoButton").GetComponent<Button>();
	
		//error
		trTmp = errorDialog.transform;
		errorDialog.Title = (string)variableDic["retry_header"];
		trTmp.FindChild("SubTitle1/Text").GetComponent<Text>().text = (string)variableDic["error_message"];
		trTmp.FindChild("OkButton/Body/Text").GetComponent<Text>().text = variableDic["menu_caution_button_yes"].ToString();

		trTmp = templateDialog.transform;
		templateDialog.Title = (string)variableDic["template_title"];
		trTmp.FindChild("Text1").GetComponent<Text>().text = variableDic["template_enter_name"].ToString();
		// Removes every backslash from the text.
		trTmp.FindChild("Text2").GetComponent<Text>().text = variableDic["template_lost_cards"].ToString().Replace("\\","");
		trTmp.FindChild("ButtonGroup1/Button1/Body/Text").GetComponent<Text>().text = variableDic["ui_detail_button_undeck"].ToString(); 
		trTmp.FindChild("ButtonGroup1/Button2/Body/Text").GetComponent<Text>().text = variableDic["save_menu_button"].ToString(); 

		trTmp.FindChild("ButtonGroup1/Button1").GetComponent<Button>().onClick.AddListener(() => {actionEvent.CancelDialog(templateDialog);PlaySound("se_sys_menu_cls");});
	}

	/// <summary>
	/// マグネットの選択状態からカードリストを絞り込み・並び替えして反映する
	/// </summary>
	private IEnumerator SortDialogExec()
	{
		// Rebuilds the list from the windows' toggles. The type is the first toggle on, the filter
		// is the last of the nine toggles on, and the sort is the first of the seventeen on, each
		// 0 when none is on. The type index is cast to CardType, and only characters are filtered.
		// Sort returns a new list, so the per-type lists keep their order. After one frame the
		// view scrolls to the top and a culling pass is requested.
		int[] toggle_num = new int[4];

		//カード種類
		for(int i=0;i<3;i++)
		{
			bool flag = TypeWindow.FindChild("ButtonWrap/ButtonContent/CardTypeToggle/Toggle" + i).GetComponent<Toggle>().isOn;

			if(flag)
			{
				toggle_num[0] = i;
				break;
			}
		}

		//フィルター
		List<Toggle> scope_toggle_list = new List<Toggle>();
		scope_toggle_list.Add(FilterWindow.FindChild("ButtonWrap/ButtonContent/FilterAll/Toggle").GetComponent<Toggle>());

		for(int i=0;i<3;i++)
		{
			scope_toggle_list.Add(FilterWindow.FindChild("ButtonWrap/ButtonContent/FilterAttribute/Toggle" + i).GetComponent<Toggle>());
		}

		for(int i=0;i<5;i++)
		{
			scope_toggle_list.Add(FilterWindow.FindChild("ButtonWrap/ButtonContent/FilterOther/Toggle" + i).GetComponent<Toggle>());
		}

		int count = 0;
		foreach(Toggle scope_toggle in scope_toggle_list)
		{
			if(scope_toggle.isOn)
			{
				toggle_num[1] = count;
			}

			count++;
		}
		
		//ソート
		for(int i=0;i<17;i++)
		{
			bool flag = SortWindow.FindChild("ButtonWrap/ButtonContent/Toggle" + i).GetComponent<Toggle>().isOn;

			if(flag)
			{
				toggle_num[2] = i;
				break;
			}
		}

		//フィルターやソート触る前に一回カードリストの状態を戻す
		foreach(FormationCard fc in formationCardList)
		{
			fc.transform.SetParent(invisibleTransform);
		}

		List<FormationCard> sortlist = null;
		List<FormationCard> scopelist = null;
		List<FormationCard> list_temp = null;

		TypeToggle.isOn = FilterToggle.isOn = SortToggle.isOn = false;
		
		switch((FormationDefine.CardType)toggle_num[0])
		{
		case FormationDefine.CardType.CHARACTER:
			list_temp = characterList;
			FilterToggle.gameObject.SetActive(true);
			stackNumText.transform.parent.gameObject.SetActive(false);
			
			// The filter label key follows AssignJsonData's numbering, so index 0 reads
			// sort1_select0.
			GameObject.Find("CardListSelectBox/SortFilterWrap/FilterWrap/Text").GetComponent<Text>().text = variableDic["sort1_select"+toggle_num[1]].ToString();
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
		
		if(toggle_num[0] == (int)FormationDefine.CardType.CHARACTER)
		{
			scopelist = Filter((FormationDefine.FilterCategory)toggle_num[1],list_temp);
		}
		else
		{
			scopelist = list_temp;
		}
		
		sortlist = Sort((FormationDefine.SortCategory)toggle_num[2],scopelist);
		
		foreach(FormationCard fc in sortlist)
		{
			fc.transform.SetParent(contentRTransform);
		}
		
		//カードの該当がなかったら表示するオブジェクト
		noCardObj.SetActive(sortlist.Count == 0);
		
		//ここらへんでリストの見た目作り変えてる
		GameObject.Find("CardListSelectBox/SortFilterWrap/TypeWrap/Text").GetComponent<Text>().text = cardTypeArray[toggle_num[0]];
		GameObject.Find("CardListSelectBox/SortFilterWrap/SortWrap/Text").GetComponent<Text>().text = variableDic["sort2_select"+toggle_num[2]].ToString();
		
		yield return 0;

		//sacnrectの値を初期化　次描画しても２重表示にならないように
		contentRTransform.anchoredPosition = Vector2.zero;
		// 1000 triggers LateUpdate's culling pass as long as UPDATE_CARD_LIST_LENGTH is below it.
		scrollCardUpdateValue = 1000;
	}
	#endregion
	#region CARDINFO
	/// <summary>
	/// Opens the panel AssignCardInfo prepared, so that call must come first. For stacks, Plus is
	/// disabled when stock shows 0 and Minus when the placement shows 0; this method never
	/// re-enables them.
	/// </summary>
	public static void ShowCardInfo(FormationCard card)
	{
		CardInfoAnim.gameObject.SetActive(true);
		LayerCardListAnim.Play("Show");
		
		CardInfoAnim.Play("Show");
		
		if(card.card_type == FormationDefine.CardType.STACK)
		{
			if(System.Convert.ToInt32(cardInfo.stock.text) == 0)
			{
				CardInfoAnim.transform.FindChild("Plus").GetComponent<Button>().interactable = false;
			}
			if(System.Convert.ToInt32(cardInfo.stack_num.text) == 0)
			{
				CardInfoAnim.transform.FindChild("Minus").GetComponent<Button>().interactable = false;
			}
		}
		
		DispCardInfoDialog = true;
	}
	
	/// <summary>
	/// Removes the selected card's focus highlights, re-enables every block script and disables
	/// every collider. Hide is played on the list layer and the current panel after Rebind, so the
	/// animation starts over. Selection and panel state are cleared, so the next AssignCardInfo
	/// does not hide a panel again.
	/// </summary>
	public static void HideCardInfo()
	{
		if(SelectedCard != null)
		{
			SetFocusBlock(GetBlockColliderList(SelectedCard.size),false,SelectedCard.size);
		}
		SetActivateAllFormationBlock(true);
		SetActivateAllColliderBlock(false);
		
		LayerCardListAnim.Rebind();
		LayerCardListAnim.Play("Hide");

		CardInfoAnim.Rebind();
		CardInfoAnim.Play("Hide");
		
		SelectedCard = null;
		
		DispCardInfoDialog = false;


		prevInfoDialog = FormationDefine.CardType.NONE;
	}
	#endregion


	/// <summary>
	/// Shows the shared caution dialog for one case. Both buttons are reset to sound-only
	/// listeners, then the case's Yes action is added: 1 to 3 load a template, 4 the auto deck, 5 a
	/// copy, 6 clear the deck, 7 leave to callBackCancelUrl, 8 explain why saving is refused (Yes
	/// only), 9 recover a stored local edit, 10 nothing. Case 0 hides the dialog; every other case
	/// shows it with the text.
	/// </summary>
	public void SetVisibilityCautionDialog(int flag)
	{
		cautionDialog.OutsideTouchable = true;
		
		string infotExt = string.Empty;
		cautionDialogNoButton.gameObject.SetActive(true);
		
		cautionDialogNoButton.onClick.RemoveAllListeners();
		cautionDialogNoButton.onClick.AddListener(() => {PlaySound("se_sys_ok");PlaySound("se_sys_tap");});
		cautionDialogYesButton.onClick.RemoveAllListeners();
		cautionDialogYesButton.onClick.AddListener(() => {PlaySound("se_sys_ok");PlaySound("se_sys_tap");});

		switch(flag)
		{
		case 0:
			cautionDialog.Hide();
			break;
			
		case 1: 
			// Replaces each literal backslash-n pair in the text with a space.
			infotExt = variableDic["menu_caution_text_temp1"].ToString().Replace("\\n"," ");
			cautionDialogYesButton.onClick.AddListener(() => {actionEvent.CancelDialog(loadDialog);LoadDeck(1);});
			break;
		case 2: 
			infotExt = variableDic["menu_caution_text_temp2"].ToString().Replace("\\n"," ");
			cautionDialogYesButton.onClick.AddListener(() => {actionEvent.CancelDialog(loadDialog);LoadDeck(2);});
			break;
		case 3: 
			infotExt = variableDic["menu_caution_text_temp3"].ToString().Replace("\\n"," ");
			cautionDialogYesButton.onClick.AddListener(() => {actionEvent.CancelDialog(loadDialog);LoadDeck(3);});
			break;
		case 4: 
			infotExt = variableDic["menu_caution_text_auto_all"].ToString().Replace("\\n"," ");
			cautionDialogYesButton.onClick.AddListener(() => {actionEvent.CancelDialog(loadDialog);LoadDeck(0);});
			break;
		case 5: 
			infotExt = variableDic["menu_caution_text_copy"].ToString().Replace("\\n"," ");
			cautionDialogYesButton.onClick.AddListener(() => {actionEvent.CancelDialog(loadDialog);LoadDeck(4);});
			break;
		case 6: 
			infotExt = variableDic["menu_caution_text_all_delete"].ToString().Replace("\\n"," ");
			cautionDialogYesButton.onClick.AddListener(() => {actionEvent.CancelDialog(loadDialog);ClearDeck();});
			break;
		case 7: 
			infotExt = variableDic["menu_caution_text_cancel"].ToString().Replace("\\n"," ");
			cautionDialogYesButton.onClick.AddListener(() => {PostProcess(false);BaseSystem.LoadUrl(callBackCancelUrl);});
			break;

		case 8:
			infotExt = string.Empty;

			if(CalcStackNum() > FormationDefine.DECK_MAX_STACK_NUM)
			{
				infotExt = stackOverText + "\n";
			}
			if(costOverFlag)
			{
				infotExt += costOverText;
			}

			cautionDialogNoButton.gameObject.SetActive(false);
			break;
		case 9://GetLocalData
			// Case 9 cannot be closed by touching outside, so one of the two choices must be made.
			cautionDialog.OutsideTouchable = false;
			infotExt = variableDic["error_lost_formation_recovery"].ToString();

			// Yes places the stored edit, parsed like FinishLoad; No places the deck from the
			// scene parameters. Both then clear the stored edit, and both call LoadDeckProc
			// without its check, so this dialog is not shown again.
			cautionDialogYesButton.onClick.AddListener(() => {

				string deckEditText = SystemData.GetDeckEdit();
				Dictionary<string,string> newDictionary = new Dictionary<string, string>();
				
				string[] split = new string[1]{"&"};
				string[] jsonSplit = deckEditText.Split(split,StringSplitOptions.None);

				for(int i=0;i<jsonSplit.Length;i++)
				{
					DebugEx.Log("deck " + jsonSplit[i]);
				}

				foreach(string str in jsonSplit)
				{
					if(str.Contains("reload")) break;

					string key = str.Substring(0,str.IndexOf('='));
					key = key.Substring(4,key.IndexOf('_') - 4);
					
					newDictionary.Add(str.Substring(0,str.IndexOf('=')),str.Substring(str.IndexOf('=') + 1));
				}
				
				LoadDeckProc(newDictionary);
				SystemData.SetDeckEdit(string.Empty);
			});

			cautionDialogNoButton.onClick.AddListener(() => {
				LoadDeckProc(variableDic);
				SystemData.SetDeckEdit(string.Empty);
			});

			break;
			
		case 10:
			infotExt = string.Empty;
			cautionDialogYesButton.onClick.AddListener(() => {});

			break;
		}

		if(flag != 0)
		{
			cautionDialog.Show();
			cautionDialogText1.text = infotExt;
		}
	}
	
	/// <summary>
	/// 0 hides the error dialog and 1 shows it; 2 only resets the OK button to a sound-only
	/// listener, which happens in every case.
	/// </summary>
	public void SetVisibilityErrorDialog(int flag)
	{
		errorDialog.transform.FindChild("OkButton").GetComponent<Button>().onClick.RemoveAllListeners();
		errorDialog.transform.FindChild("OkButton").GetComponent<Button>().onClick.AddListener(() => {PlaySound("se_sys_ok");PlaySound("se_sys_tap");});
		
		switch(flag)
		{
		case 0: 
			errorDialog.Hide();
			break;
			
		case 1: 
			errorDialog.Show();
			break;
			
		case 2: 
			break;
		}
	}
	#region DIALOG_PROCESS
	/// <summary>
	/// Nonzero opens saving and replaces the save button's listeners. Within the cost and stack
	/// limits, the slot names are refreshed in both dialogs, the save dialog is shown, and later
	/// presses of the button save directly. Outside the limits, caution case 8 is shown now and on
	/// later presses. 0 hides the save dialog.
	/// </summary>
	public void SetVisibilitySaveDialog(int flag)
	{
		if(flag != 0)
		{
			saveButton.onClick.RemoveAllListeners();
			saveButton.onClick.AddListener(() => {PlaySound("se_sys_tap");});
			
			if(costOverFlag == false && CalcStackNum() <= FormationDefine.DECK_MAX_STACK_NUM)
			{
				for(int i=0;i<3;i++)
				{
					Text saveDialogText = (saveDialog.transform.FindChild("ButtonGroup1/Button"+(i+1)+"/Body/Name").GetComponent<Text>());
					
					string tmp = templateNameArray[i];
					loadDialog.transform.FindChild("ButtonGroup1/Button" + (i+1) + "/Body/Name").GetComponent<Text>().text = tmp;
					saveDialogText.text = tmp;
				}
				
				saveButton.onClick.AddListener(() => {SaveDeck(0);});
				saveDialog.Show();
			}
			else
			{
				saveButton.onClick.AddListener(() => {SetVisibilityCautionDialog(8);});
				SetVisibilityCautionDialog(8);
			}
		}
		else
		{
			saveDialog.Hide();
		}
	}
	
	/// <summary>
	/// Refreshes both dialogs' slot names from templateNameArray before showing the load dialog; 0
	/// hides it.
	/// </summary>
	public void SetVisibilityLoadDialog(int flag)
	{
		if(flag != 0)
		{
			for(int i=0;i<3;i++)
			{
				Text saveDialogText = (saveDialog.transform.FindChild("ButtonGroup1/Button"+(i+1)+"/Body/Name").GetComponent<Text>());

				string tmp = templateNameArray[i];
				loadDialog.transform.FindChild("ButtonGroup1/Button" + (i+1) + "/Body/Name").GetComponent<Text>().text = tmp;
				saveDialogText.text = tmp;
			}

			loadDialog.Show();
		}
		else
		{
			loadDialog.Hide();
		}
	}
	#endregion
	
	/// <summary>
	/// フィルター機能
	/// </summary>
	/// <param name="scopecategory">Scopecategory.</param>
	/// <param name="cardlist">Cardlist.</param>
	private List<FormationCard> Filter(FormationDefine.FilterCategory scopecategory,List<FormationCard> cardlist = null)
	{
		// Returns the cards of cardlist (all cards when null) that match the category. ALL returns
		// the given list itself rather than a copy; other categories build a new list. S_RANGE
		// keeps range_short "S", and M_L_RANGE keeps everything else, including a null range.
		// HEALER_MECHANIC keeps ex_atk_text containing "HEA" or "REP". A category not listed gives
		// an empty list.
		List<FormationCard> tmpCardList =null;
		List<FormationCard> sortList = new List<FormationCard>();
		//cardlist がnullだったら全部のカード
		if(cardlist == null)
		{
			tmpCardList = new List<FormationCard>(formationCardList);
		}
		else
		{
			tmpCardList = new List<FormationCard>(cardlist);
		}
		
		switch(scopecategory)
		{
		case FormationDefine.FilterCategory.ALL:
			
			if(cardlist == null)
			{
				sortList = formationCardList;
			}
			else
			{
				sortList = cardlist;
			}
			break;
		case FormationDefine.FilterCategory.LIGHT:
			foreach(FormationCard card in tmpCardList)
			{
				if(card.side == FormationDefine.CardSide.LIGHT)
					sortList.Add(card);
			}
			break;
		case FormationDefine.FilterCategory.DARK:
			foreach(FormationCard card in tmpCardList)
			{
				if(card.side == FormationDefine.CardSide.DARK)
					sortList.Add(card);
			}
			break;
		case FormationDefine.FilterCategory.NEUTRAL:
			foreach(FormationCard card in tmpCardList)
			{
				if(card.side == FormationDefine.CardSide.NEUTRAL)
					sortList.Add(card);
			}
			break;
		case FormationDefine.FilterCategory.SKILL:
			foreach(FormationCard card in tmpCardList)
			{
				if(card.skill != null)
					sortList.Add(card);
			}
			break;
		case FormationDefine.FilterCategory.S_RANGE:
			foreach(FormationCard card in tmpCardList)
			{
				if(card.range_short == "S")
					sortList.Add(card);
			}
			break;
		case FormationDefine.FilterCategory.M_L_RANGE:
			foreach(FormationCard card in tmpCardList)
			{
				if(card.range_short != "S")
					sortList.Add(card);
			}
			break;
		case FormationDefine.FilterCategory.HEALER_MECHANIC:
			foreach(FormationCard card in tmpCardList)
			{
				if(!String.IsNullOrEmpty(card.ex_atk_text))
				{
					if(card.ex_atk_text.Contains("HEA") || card.ex_atk_text.Contains("REP"))
					{
						sortList.Add(card);
					}
				}
			}
			break;
		case FormationDefine.FilterCategory.EVENT_POWER:
			foreach(FormationCard card in tmpCardList)
			{
				if(card.is_special)
				{
					sortList.Add(card);
				}
			}
			break;
		}

		return sortList;
	}

	/// <summary>
	/// ソート機能
	/// </summary>
	/// <param name="sortcategory">Sortcategory.</param>
	/// <param name="cardlist">Cardlist.</param>
	private List<FormationCard> Sort(FormationDefine.SortCategory sortcategory,List<FormationCard> cardlist = null)
	{
		// Sorts a copy of cardlist (all cards when null) by the chosen key. RECENT keeps the
		// incoming order, which for the per-type lists is load order. Numeric keys compare by
		// subtraction, so ASC puts smaller values first. List.Sort is not stable, so cards with
		// equal keys may change places between sorts.
		List<FormationCard> tmpCardList = null;
		
		//cardlist がnullだったら全部のカード
		if(cardlist == null)
		{
			tmpCardList = new List<FormationCard>(formationCardList);
		}
		else
		{
			tmpCardList = new List<FormationCard>(cardlist);
		}
		
		switch (sortcategory)
		{
			case FormationDefine.SortCategory.RECENT:
			break;
			
			case FormationDefine.SortCategory.LV_ASC:		tmpCardList.Sort((a,b) => (a.lvl - b.lvl));break;
			case FormationDefine.SortCategory.LV_DESC:		tmpCardList.Sort((a,b) => (b.lvl - a.lvl));break;

			case FormationDefine.SortCategory.ATK_ASC:		tmpCardList.Sort((a,b) => (a.atk - b.atk));break;
			case FormationDefine.SortCategory.ATK_DESC:		tmpCardList.Sort((a,b) => (b.atk - a.atk));break;

			case FormationDefine.SortCategory.DEF_ASC:		tmpCardList.Sort((a,b) => (a.def - b.def));break;
			case FormationDefine.SortCategory.DEF_DESC:		tmpCardList.Sort((a,b) => (b.def - a.def));break;

			case FormationDefine.SortCategory.COST_ASC:		tmpCardList.Sort((a,b) => (a.cost - b.cost));break;
			case FormationDefine.SortCategory.COST_DESC:	tmpCardList.Sort((a,b) => (b.cost - a.cost));break;

			case FormationDefine.SortCategory.RARITY_ASC:	tmpCardList.Sort((a,b) => (a.rare - b.rare));break;
			case FormationDefine.SortCategory.RARITY_DESC:	tmpCardList.Sort((a,b) => (b.rare - a.rare));break;

			case FormationDefine.SortCategory.SKILLLV_ASC:		tmpCardList.Sort((a,b) => (a.skill_lvl - b.skill_lvl));break;
			case FormationDefine.SortCategory.SKILLLV_DESC:		tmpCardList.Sort((a,b) => (b.skill_lvl - a.skill_lvl));break;

			case FormationDefine.SortCategory.SKILL_NAME_ASC:		tmpCardList.Sort((a,b) => CompareString(b.skill,a.skill));break;
			case FormationDefine.SortCategory.SKILL_NAME_DESC:		tmpCardList.Sort((a,b) => CompareString(a.skill,b.skill));break;

			case FormationDefine.SortCategory.CARD_NAME_ASC:		tmpCardList.Sort((a,b) => CompareString(b.card_name,a.card_name));break;
			case FormationDefine.SortCategory.CARD_NAME_DESC:		tmpCardList.Sort((a,b) => CompareString(a.card_name,b.card_name));break;
		}
		
		return tmpCardList;
	}

	/// <summary>
	/// 文字列比較の関数
	/// </summary>
	/// <returns>The string.</returns>
	/// <param name="a">First string.</param>
	/// <param name="b">Second string.</param>
	private int CompareString(string a,string b)
	{
		// Culture-sensitive comparison in which null sorts before any string, so cards without a
		// skill group together.
		return String.Compare(a,b);
	}

	/// <summary>
	/// マグネット有効ボタンが押されたとき全プログラム
	/// </summary>
	public void SetToggleSortList()
	{
		// Opens the sort window with the grid layer and a sound. Closing it hides the layer only
		// when the filter and type windows are also closed; the two handlers below follow the same
		// rule for their windows.
		if(SortToggle.isOn)
		{
			SortWindow.gameObject.SetActive(true);
			
			LayerGridAnim.Play("Show");

			PlaySound("se_sys_menu_entr");
		}
		else
		{
			SortWindow.gameObject.SetActive(false);
			
			if(!FilterToggle.isOn && !TypeToggle.isOn)
			{
				LayerGridAnim.Play("Hide");
			}
		}
	}

	/// <summary>
	/// マグネット削減ボタンが押されたとき全プログラム
	/// </summary>
	public void SetToggleFilterList()
	{
		if(FilterToggle.isOn)
		{
			FilterWindow.gameObject.SetActive(true);
			LayerGridAnim.Play("Show");
			PlaySound("se_sys_menu_entr");
		}
		else
		{
			FilterWindow.gameObject.SetActive(false);
			
			if(!SortToggle.isOn && !TypeToggle.isOn)
			{
				LayerGridAnim.Play("Hide");
			}
		}
	}

	/// <summary>
	/// マグネット種類ボタンが押されたとき全プログラム
	/// </summary>
	public void SetToggleTypeList()
	{
		if(TypeToggle.isOn)
		{
			TypeWindow.gameObject.SetActive(true);
			LayerGridAnim.Play("Show");
			PlaySound("se_sys_menu_entr");
		}
		else
		{
			TypeWindow.gameObject.SetActive(false);
			
			if(!FilterToggle.isOn && !SortToggle.isOn)
			{
				LayerGridAnim.Play("Hide");
			}
		}
	}

	/// <summary>
	/// SE generate
	/// </summary>
	/// <param name="str">String.</param>
	public void PlaySound(string str)
	{
		// Loads the label each time before playing it.
		DNSound.LoadLabelWithName(str);
		DNSound.PlayWithName(str,-1,100,false,false);
	}

	/// <summary>
	/// Plays without the LoadLabelWithName call that PlaySound makes first; static code such as
	/// AssignCardInfo's button lambdas uses it because it cannot call the instance PlaySound.
	/// </summary>
	public static void _PlaySound(string label)
	{
		DNSound.PlayWithName(label,-1,100,false,false);
	}

	/// <summary>
	/// 従来のプロジェクトで使用していたJsonUrl&Idのデータを貼り付けるためのテキストファイルを読む
	/// </summary>
	private void ReadTextData()
	{
		// Loads the TextAsset at Resources/Json/Formation/<jsonPath> and keeps its text in
		// jsonCode.
		TextAsset jsonTemp = Resources.Load("Json/Formation/" + jsonPath, typeof(TextAsset)) as TextAsset;
		jsonCode = jsonTemp.text;
	}

	/// <summary>
	/// アニメーションが最後まで再生されたらオブジェクトを非表示にする
	/// </summary>
	/// <returns>The stop animation.</returns>
	/// <param name="anim">Animator.</param>
	public static IEnumerator AutoStopAnimation(Animator anim)
	{
		// Deactivates anim's GameObject on the first frame in which layer 0's current state has
		// played past its end, that is, normalizedTime above 1.
		while(true)
		{
			AnimatorStateInfo animInfo = anim.GetCurrentAnimatorStateInfo(0);

			if(animInfo.normalizedTime > 1.0f)
			{
				anim.gameObject.SetActive(false);
				break;
			}
			yield return 0;
		}
	}


	/// <summary>
	/// フィールドのブロックと各ブロック用のインスタンスをまとめておくリスト&関数
	/// </summary>
	public class BlockList
	{
		/// <summary>
		/// Filled in step by InitializeBlockDic, so index i of both lists is the same grid cell.
		/// </summary>
		public List<BoxCollider2D> ColliderList;
		public List<FormationBlock> FormationBlockList;
		
		public BlockList()
		{
			ColliderList = new List<BoxCollider2D>();
			FormationBlockList = new List<FormationBlock>();
		}
	}
}
