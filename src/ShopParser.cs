/*
 * Drives the crystal shop screen. Start waits until the loading system is ready, then requests the
 * shop data under the key "shop_top", and Update polls that key each frame until a response
 * arrives. jsonParse fills the labels from the shared jsonData and builds one row per charalist
 * entry through characterInstantiate; LoadImage then fills each row's two images and ends the
 * loading screen. When the response code is 200, initDialog builds four dialogs that the Buy
 * buttons drive through DialogSequenceAD. The server's Age_Limit decides whether a purchase goes
 * straight to confirmation, asks the player's age first, or is checked against a crystal cap.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System;
using System.Collections.Generic;
using MiniJSON;

/**
 *クリスタル入手画面の処理 
 */

public class ShopParser : MonoBehaviour
{
	/// <summary>
	/// Vertical step between rows; it is negative so each row sits lower. Row i is placed at
	/// characterInterval*i - 301, so row 2 lands at -149*2 - 301 = -599.
	/// </summary>
	public float characterInterval = -149f;
	/// <summary>
	/// Base height of the blue panel. With three rows and PANEL_ADD 0 the panel becomes 3*148.9 +
	/// 315 = 761.7.
	/// </summary>
	public float initHeight = 315f;
	public float interval = 148.9f;

	/// <summary>
	/// These strings are sent to the server as the chosen age band and are then parsed into
	/// ageLimit. DialogSequenceAD caps only 10 and 20, so 30 goes straight to confirmation.
	/// </summary>
	public string	AGE_VAL_U15	= "10";
	public string	AGE_VAL_U18	= "20";
	public string	AGE_VAL_O18	= "30";

	const string JSON_URL = "api/unity";
	const string BG_LIST_PATH = "bg_list_";
	/// <summary>
	/// Query parameters added to JSON_URL when the shop data is requested.
	/// </summary>
	static readonly Dictionary<string, string> JSON_URL_PARAMS = new Dictionary<string, string>(){ {"act1", "/item/shop/list"}, {"act2", "/unity/shop"} };
	/// <summary>
	/// Filled once by jsonParse and read by every later method, including the button lambdas.
	/// </summary>
	IDictionary jsonData;
	/// <summary>
	/// Stays false until the first finished response has been handled, so Update parses only once.
	/// </summary>
	bool isParseFinish = false;
	/// <summary>
	/// Parallel lists filled in row order. The index of the tapped row selects its object name here
	/// and its store product id in crystalPacks.
	/// </summary>
	ArrayList charaPath;
	ArrayList crystalPacks;
	/// <summary>
	/// Scroll content heights for the two password layouts. SCROLL_HEIGHT_DIFF_EN is subtracted
	/// from them when the currency is not yen.
	/// </summary>
	private float SCROLL_HEIGHT_NO_PASSWORD = 1695f;
	private float SCROLL_HEIGHT_HAS_PASSWORD = 1515f;

	private Vector2 FAQ_POS_EN = new Vector2(135f, -22f);

	private float SCROLL_HEIGHT_DIFF_EN = 95f;
	public float	PANEL_ADD;	// ショップ下部分調整用
	
	/// <summary>
	/// Index of the most recently tapped row, so the purchase can resume after the age has been
	/// sent.
	/// </summary>
	int buyId;
	public int BuyId {
		get {
			return buyId;
		}
	}
	
	public enum AGE_ID {
		Under_15,
		Under_18,
		Over_18,
	}
	AGE_ID ageId;
	public AGE_ID AgeId {
		get {
			return ageId;
		}
	}

	bool isAvaillable;
	
	public GameObject characterElement;

	AlertDialog av1Dialog;	// 年齢確認ダイアログ1
	AlertDialog av2Dialog;	// 年齢確認ダイアログ2
	AlertDialog confirmDialog;	// 購入確認ダイアログ
	AlertDialog limitOverDialog;	// 金額超過ダイアログ

	string sendAge;			// 送信する年齢層
	bool sendAgeFlg;		// 年齢層送信ができていればtrue

	Events.ActionEvent actionEvent;

	/// <summary>
	/// Decides the purchase path: 0 confirms directly, 1 asks for the age first, 10 or 20 check the
	/// cap, and any other value confirms directly.
	/// </summary>
	int ageLimit;
	
	/// <summary>
	/// Marks the shop scene as active, keeps the loading screen up and initialises PurchaseManager
	/// only if it is not already initialised, then polls once per frame until the request can be
	/// sent.
	/// </summary>
	IEnumerator Start()
	{
		PurchaseManager.setShopSceneFlg(true);
		BaseSystem.KeepLoadingScene();
		if (!PurchaseManager.getInitializeFlg()) {
			PurchaseManager.Initialize();
		}
		PurchaseManager.initializeItemList();
		while(true){
			// The request goes out when BaseSystem is not available at all, or when it is
			// available and its content loading state has reached Available.
			if( BaseSystem.IsAvailable == false || 
			    ( BaseSystem.IsAvailable == true && BaseSystem.ContentLoadingState == BaseSystem.ContentLoadingStateType.Available ) )
			{
				string api = NetworkManager.GetUri(JSON_URL, JSON_URL_PARAMS);
				
				// タイムアウト設定 30秒に指定.
				NetworkManager.SetTimeOut("shop_top",30);
				// The key "shop_top" ties this request to the polling in Update.
				NetworkManager.RequestHttp("shop_top", api, null, 60);
				
				isAvaillable = true;
				break;
			}
			else
			{
				// Yielding 0 waits a single frame before the condition is checked again.
				yield return 0;
			}
		}
	}
	
	void OnDestroy() {
		//ショップ画面を抜ける際はfalseに
		PurchaseManager.setShopSceneFlg(false);
	}

	void Update () {
		if(isParseFinish == false)
		{
			switch(NetworkManager.CheckWwwAccessMode("shop_top")){
			case NetworkConst.Status.Finished:
				string jsonCode = NetworkManager.GetWwwData("shop_top").text;
				DebugEx.Log(jsonCode);
				actionEvent = GetComponent<Events.ActionEvent>();
				jsonParse(jsonCode);
				// jsonParse has already reported a non-200 code, so the dialogs are built only for
				// a good response.
				if((long)jsonData["code"] == 200)
					initDialog ();
				// The request slot is released whether or not the code was 200.
				NetworkManager.ResetRequest("shop_top");
				isParseFinish = true;
				break;
			case NetworkConst.Status.TimeOut:					// タイムアウト発生
				BaseSystem.OnError( BaseSystem.ErrorType.NetworkTimeOut , null );
				break;
			case NetworkConst.Status.Error:						// 通信エラー発生
				BaseSystem.OnError( BaseSystem.ErrorType.NetworkCommunication , null );
				break;
			default:
				break;
			}
		}
	}
	
	private void jsonParse(string jsonCode)
	{
		jsonData = (IDictionary)Json.Deserialize(jsonCode);
		// MiniJSON deserialises whole numbers as long, which is why code is cast to long.
		long ret = (long)jsonData["code"];
		if(ret != 200){
			BaseSystem.OnError( BaseSystem.ErrorType.NetworkCommunication , null );
			return;
		}



		DebugEx.Log((string)jsonData["Age_Limit"]);
		// Age_Limit arrives as a string and is parsed into an int.
		ageLimit = int.Parse((string)jsonData["Age_Limit"]);
		DebugEx.Log(ageLimit);


		// yenFlag is true when the currency string is exactly "￥" or "JPY", or when its first
		// character is the half-width yen sign; an empty currency leaves uchar at 0.
		string currency = SystemData.GetInitialCurrency();
		char[] firstChar = currency.ToCharArray();
		int uchar = 0;	// unicode
		if(firstChar.Length > 0)
			uchar = firstChar[0];
			
		// 日本の表記規則が必要かどうか
		bool yenFlag = ( currency == "￥" 
		                || currency == "JPY"
		                || uchar == 165	// 165=￥
		                );
		
		// The shop BGM named by the server starts before the rows are built.
		BattleUtil.PlaySound(jsonData["swc_bgm"].ToString());
		characterInstantiate();
		
		GameObject.Find("Title/Label").GetComponent<Text>().text = (string)jsonData["Shop_Label"];
		GameObject.Find("TermsOfUse/Body/Text").GetComponent<Text>().text = (string)jsonData["Terms_Of_Use_Label"];
		GameObject.Find("PurchaseHistory/Body/Text").GetComponent<Text>().text = (string)jsonData["Purchase_History_Label"];
		// No cast is needed here, because concatenation calls ToString on both values.
		GameObject.Find ("Text_Crystal_Num").GetComponent<Text> ().text = jsonData["You_Have"] + ": " + jsonData["Crystal_Num"];
		GameObject.Find("Crystal_Packs/Label").GetComponent<Text>().text = (string)jsonData["Title_Sub_Crystal_Packs_Label"];
		GameObject.Find ("Text_Earn_More_Crystals").GetComponent<Text>().text = (string)jsonData["Earn_More_Crystals_Label"] + "\n" +jsonData["Crystal_Prices_May_Change"].ToString();

		// The lambda captures currency, so the terms page is opened with the same currency and the
		// current locale.
		GameObject.Find ("TermsOfUse").GetComponent<Button>().onClick.AddListener( () => {
			BaseSystem.LoadUrl( NetworkManager.GetUri( NetworkManager.GetContentUrl("help::termsofUse" ) , new Dictionary<string , string>(){ {"skip","true"},{"cur",currency},{"sub_ln", SystemData.GetLocale() } } ) );
		} );
		
		// 日本のみ表示
		if(yenFlag == true)
		{
			GameObject.Find ("PaymentServices/Text").GetComponent<Text>().text = (string)jsonData["PaymentServices"];
			GameObject.Find ("SpecifiedCommercial/Text").GetComponent<Text>().text = (string)jsonData["SpecifiedCommercial"];
			
			GameObject.Find ("PaymentServices").GetComponent<Button>().onClick.AddListener( () => {
				BaseSystem.LoadUrl( NetworkManager.GetUri( NetworkManager.GetContentUrl("help::japan_rule" ) ) );
			} );
			
			GameObject.Find ("SpecifiedCommercial").GetComponent<Button>().onClick.AddListener( () => {
				Application.OpenURL(jsonData["SpecifiedCommercialUrl"].ToString());
			} );
		}
		else
		{
			// Outside yen currencies the two Japan-only buttons are hidden and Faq is moved to
			// FAQ_POS_EN to close the gap.
			GameObject.Find("PaymentServices").SetActive(false);
			GameObject.Find("SpecifiedCommercial").SetActive(false);
			GameObject.Find("Faq").GetComponent<RectTransform>().anchoredPosition = FAQ_POS_EN;
		}
		
		// すでにパスワード作成済み = non_pass
		bool isHasPassword = (string)jsonData["Has_Password"] == "0" ? false : true;
		
		// When a password exists, the blue panel is reduced by the Password block's anchored y,
		// the block is hidden, and the content height becomes 1515, or 1515 - 95 = 1420 outside
		// yen currencies.
		if(isHasPassword == true)
		{
			// パスワード作成済み
			RectTransform pass = GameObject.Find ("Password").GetComponent<RectTransform>() as RectTransform;
			RectTransform panel = GameObject.Find ("Panel/Panel_Blue").GetComponent<RectTransform>() as RectTransform;
			
			// 小数の値で計算してる・・・汗
			panel.sizeDelta -= new Vector2(0f, pass.anchoredPosition.y);
			
			pass.gameObject.SetActive(false);
			GameObject.Find("ScrollView/Content").GetComponent<RectTransform>().sizeDelta = new Vector2(320, yenFlag ? SCROLL_HEIGHT_HAS_PASSWORD : SCROLL_HEIGHT_HAS_PASSWORD - SCROLL_HEIGHT_DIFF_EN);
		}
		else
		{
			// パスワード未作成
			GameObject.Find ("Password/Text_Register_Password").GetComponent<Text> ().text = (string)jsonData ["Register_Password"];
			GameObject.Find ("Password/Text_Info1").GetComponent<Text> ().text = (string)jsonData ["Info_Create_Password1"];
			GameObject.Find ("Password/Text_Info2").GetComponent<Text> ().text = (string)jsonData ["Info_Create_Password2"];
			GameObject.Find ("Password/Text_Create_Password").GetComponent<Text> ().text = (string)jsonData ["Password_Txt_Not_Created"];

			GameObject.Find ("Password/PasswordRegister").GetComponent<Button>().onClick.AddListener( () => {
				BaseSystem.LoadUrl( NetworkManager.GetUri( NetworkManager.GetContentUrl("user::password_form" ) , null , true ) );
			} );

			GameObject.Find ("PasswordRegister/Body/Text").GetComponent<Text> ().text = (string)jsonData ["Register_Button_Label"];
			// Without a password, the content height is 1695 with yen and 1600 otherwise.
			GameObject.Find("ScrollView/Content").GetComponent<RectTransform>().sizeDelta = new Vector2(320, yenFlag ? SCROLL_HEIGHT_NO_PASSWORD : SCROLL_HEIGHT_NO_PASSWORD - SCROLL_HEIGHT_DIFF_EN);
		}
		
		GameObject.Find ("Back/Text").GetComponent<Text> ().text = (string)jsonData ["Back_Button_Label"];
		GameObject.Find ("Faq/Text").GetComponent<Text> ().text = (string)jsonData ["Faq"];
	}
	
	/// <summary>
	/// Creates one row from the prefab for each charalist entry, fills its texts and price, wires
	/// its Buy button, starts two image downloads per row and resizes the background to fit.
	/// </summary>
	private void characterInstantiate()
	{
		int i = 0;
		IList elements = (IList)jsonData["charalist"];
		GameObject ContentPanel = GameObject.Find("Panel/Character");
		GameObject character;
		string path = NetworkManager.GetBaseServer(false) + "img/";
		charaPath = new ArrayList();
		crystalPacks = new ArrayList();

		foreach(IDictionary element in elements){
			
			// Every later GameObject.Find for this row is a path built on this name.
			string charaName = "chare" + element["article_id"];
			
			DebugEx.Log(charaName);
			charaPath.Add(charaName);
			crystalPacks.Add(element["iab_product_id"]);
			
			//プレハブからキャラクタをインスタンス化
			character = Instantiate(characterElement) as GameObject;
			character.name = charaName;
			
			//キャラクタのローカル座標（pos）・拡大率（scale）をセットする
			RectTransform rectTransform = character.GetComponent<RectTransform>();
			
			// Setting parent keeps the world transform, so localScale is reset to 1 below after
			// the row is reparented under the Character panel.
			character.transform.parent = ContentPanel.transform;
			
			rectTransform.anchoredPosition = new Vector2(0, characterInterval*i - 301);
			
			rectTransform.localScale = new Vector3(1, 1, 1);
			
			RectTransform BuyText = rectTransform.FindChild("Buy/Body/Text").GetComponent<RectTransform>();
			BuyText.anchoredPosition = new Vector2(0f, 0f);
			
			GameObject.Find(charaName + "/Text_Title").GetComponent<Text> ().text = (string)element ["name"];
			GameObject.Find(charaName + "/Text_CrystalPack1").GetComponent<Text> ().text = (string)jsonData ["Set_Of_Label"] + " <color=lime>" + (string)element ["amounts"] + "</color>\n (+" + (string)element ["free_amounts"] + " " + (string)jsonData ["Free_Crystals"] + ")";
			GameObject.Find(charaName + "/Text_CrystalPack2").GetComponent<Text> ().text = (string)element ["description"];
			GameObject.Find(charaName + "/Buy/Body/Text").GetComponent<Text> ().text = (string)jsonData ["Buy_Crystals_Label"];

			//金額表示をiab_product_idから任意の配列を取得し表示する
			string productprice = PurchaseManager.getPrice((string)element ["iab_product_id"]);
			GameObject.Find(charaName + "/Text_Price").GetComponent<Text> ().text = productprice;
			
			// The copy gives each lambda its own index; capturing i, which lives outside the loop,
			// would give every button the final count.
			int tempIndex = i;

			((Transform)character.transform.FindChild("Buy")).GetComponent<Button>().onClick.AddListener(() => {
				DialogSequenceAD(tempIndex);
			});

			// 背景画像を非同期で上書きする
			string imgname = (string)element["bg_class"];
			// The first eight characters of bg_class are dropped, and the rest becomes the
			// bg_list_ file name.
			imgname = imgname.Remove(0,8);
			// Each row issues two requests, keyed "chara" plus i and "crystal" plus i, which
			// LoadImage polls by the same keys.
			NetworkManager.SetTimeOut("chara" + i,30);
			NetworkManager.RequestHttp("chara" + i, path + "shop/" + BG_LIST_PATH + imgname + ".png", null, 60);
			NetworkManager.SetTimeOut("crystal" + i,30);
			NetworkManager.RequestHttp("crystal" + i, path + element["image_url"] + "_s.png", null, 60); 
		
			i = i + 1;
		}


		// The polling starts only after all the requests have been issued.
		StartCoroutine(LoadImage());

		//背景の拡張
		GameObject bgPanel =  GameObject.Find("Panel/Panel_Blue");
		Vector2 bgsize = bgPanel.GetComponent<RectTransform>().sizeDelta;
		bgPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(bgsize.x, (elements as ICollection).Count*interval + initHeight + PANEL_ADD);
	}
	/// <summary>
	/// Every 0.1 seconds, checks both keys for each row. A finished download becomes that row's
	/// sprite with a bottom-left pivot; a finished download, a timeout or an error each reset the
	/// key and add one to count. Once count reaches twice the row count, the loading screen ends.
	/// With no rows, size is 0 and the first pass ends the loading screen at once.
	/// </summary>
	IEnumerator LoadImage(){
		int count = 0;
		int size = charaPath.Count;

		while(true){
			for(int i=0; i < size; i++){
				switch(NetworkManager.CheckWwwAccessMode("chara" + i))
				{
				case NetworkConst.Status.Access:		// 通信中


					break;
				case NetworkConst.Status.Finished:	// 取得完了

					// 読み込みが完了したら
					WWW data = NetworkManager.GetWwwData("chara" + i);

					// ダウンロードしたデータをSpriteで返して、
					GameObject.Find(charaPath[i] + "/Image_Character").GetComponent<Image> ().sprite = Sprite.Create(data.texture,new Rect(0,0,data.texture.width,data.texture.height),new Vector2(0,0));	
					NetworkManager.ResetRequest("chara" + i);
					count++;
					break;
				case NetworkConst.Status.TimeOut:		// タイムアウト発生

					
					NetworkManager.ResetRequest("chara" + i);
					count++;
					break;
				case NetworkConst.Status.Error:		// その他エラー発生
					NetworkManager.ResetRequest("chara" + i);
					count++;
					break;
				default:
					break;
				}
				
				
				switch(NetworkManager.CheckWwwAccessMode("crystal" + i))
				{
				case NetworkConst.Status.Access:		// 通信中

					break;
				case NetworkConst.Status.Finished:	// 取得完了
					
					// 読み込みが完了したら
					WWW data = NetworkManager.GetWwwData("crystal" + i);
					
					// ダウンロードしたデータをSpriteで返して、
					GameObject.Find(charaPath[i] + "/Image_Crystal").GetComponent<Image> ().sprite = Sprite.Create(data.texture,new Rect(0,0,data.texture.width,data.texture.height),new Vector2(0,0));	
					NetworkManager.ResetRequest("crystal" + i);
					count++;
					
					break;
				case NetworkConst.Status.TimeOut:		// タイムアウト発生
					NetworkManager.ResetRequest("crystal" + i);
					count++;
					break;
				case NetworkConst.Status.Error:		// その他エラー発生
					NetworkManager.ResetRequest("crystal" + i);
					count++;
					break;
				default:
					break;
				}

			}
			if(count >= size*2){
				BaseSystem.FinishLoadingScene();
				break;
			}
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	/// <summary>
	/// Each of the three age buttons on av1 stores its band in sendAge and opens av2. The OK button
	/// on av2 sends that band through ShopSendAge; on success it sets ageLimit to the band and
	/// reruns DialogSequenceAD on buyId. For example, choosing under 15 makes ageLimit 10, so the
	/// cap check applies.
	/// </summary>
	private void initDialog()
	{
		DebugEx.Log("initDialog");
		
		// 年齢確認ダイアログ1を初期化
		av1Dialog = AlertDialog.Create();
		av2Dialog = AlertDialog.Create();
		confirmDialog = AlertDialog.Create();
		limitOverDialog = AlertDialog.Create();
		
		av1Dialog.Title = (string)jsonData["Age_Verification_Label"];
		av2Dialog.Title = (string)jsonData["Age_Verification_Label"];
		confirmDialog.Title = (string)jsonData["Confirm_Label"];
		limitOverDialog.Title = (string)jsonData["Age_Verification_Exceed_Limit_Label"];
		
		av1Dialog.Detail = (string)jsonData["Age_Verification_Details_Text"];
		av1Dialog.ButtonsOrientation = AlertDialog.ButtonsOrientationType.Vertical;
		av1Dialog.CloseButtonEnabled = true;
		
		System.Action e1 = () => {
			sendAge = AGE_VAL_U15;
			
			SendAgeVerification2DataAD(AGE_ID.Under_15);
		};
		System.Action e2 = () => {
			sendAge = AGE_VAL_U18;
			
			SendAgeVerification2DataAD(AGE_ID.Under_18);
		};
		System.Action e3 = () => {
			sendAge = AGE_VAL_O18;

			SendAgeVerification2DataAD(AGE_ID.Over_18);
		};

		av1Dialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["Age_Verification_15_Under"], e1, "se_sys_menu_entr", new Color32(116, 255, 21, 255));
		av1Dialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["Age_Verification_18_Under"], e2, "se_sys_menu_entr", new Color32(116, 255, 21, 255));
		av1Dialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["Age_Verification_18_Older"], e3, "se_sys_menu_entr", new Color32(116, 255, 21, 255));
		
		// This text is replaced by the chosen band's text in SendAgeVerification2DataAD.
		av2Dialog.Detail = jsonData["Age_Verification_Details_Text"].ToString().Replace("<br>", string.Empty);
		
		System.Action e4 = () => {
			ShopSendAge.Execute(getMonoBehavior(), sendAge, () => {
				sendAgeFlg = true;
				ageLimit = int.Parse(sendAge);
				DialogSequenceAD(buyId);
				});
		};
		av2Dialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["OK_Button_Label"], e4, "se_sys_menu_entr", new Color32(116, 255, 21, 255));
		av2Dialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false, string.Empty, null, "se_sys_menu_entr");
		av2Dialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["Cancel_Button_Label"], null, "se_sys_menu_entr");
		av2Dialog.CloseButtonEnabled = true;


		// The OK action starts out null and is replaced for each purchase in SendConfirmDataAD.
		confirmDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["OK_Button_Label"], null, "se_sys_menu_entr", new Color32(116, 255, 21, 255));
		confirmDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false, string.Empty, null, "se_sys_menu_entr");
		confirmDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["Cancel_Button_Label"], null, "se_sys_menu_entr");

		limitOverDialog.Detail = (string)jsonData["Age_Verification_Cannnot_Purchase_Label_Text"];
		System.Action e5 = () => { limitOverDialog.Hide();};
		limitOverDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["OK_Button_Label"], e5, "se_sys_menu_entr", new Color32(116, 255, 21, 255));
		limitOverDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false, string.Empty, null, "se_sys_menu_entr");
		limitOverDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(false, string.Empty, null, "se_sys_menu_entr");
	}

	/// <summary>
	/// Records the chosen band, puts that band's text into av2 with "&lt;br&gt;" removed, then
	/// hides av1 and shows av2.
	/// </summary>
	public void SendAgeVerification2DataAD(AGE_ID id)
	{
		string ageVerification = string.Empty;
		
		// このIDはのちのち使う
		ageId = id;
		
		switch (id)
		{
		case AGE_ID.Under_15:
			ageVerification = (string)jsonData["Age_Verification_15_Under_Text"];
			break;
		case AGE_ID.Under_18:
			ageVerification = (string)jsonData["Age_Verification_18_Under_Text"];
			break;
		case AGE_ID.Over_18:
			ageVerification = (string)jsonData["Age_Verification_18_Older_Text"];
			break;
		default:
			DebugEx.Log ("Invalid value is assigned!! at SendAgeVerification2Data(AGE_ID)");
			break;
		}
		av2Dialog.Detail = ageVerification.Replace("<br>", string.Empty);
		av1Dialog.Hide();
		av2Dialog.Show();
	}
	
	/// <summary>
	/// Builds the confirmation text from Confirm_Pay_Label for the tapped row and sets OK to buy
	/// that row's product. For any language other than en or ja, the previous Detail is kept.
	/// </summary>
	public void SendConfirmDataAD(int id)
	{
		// ここで文言を差し替える
		DebugEx.Log(id);

		string ln = (string)jsonData ["Language"];
		if (ln == "en") {
			string replaceString = (string)jsonData["Confirm_Pay_Label"];
			// With "Buy it to get this?", "to" is at 7, so repStart is 10 and repCount is 18 - 7 -
			// 3 = 8. That removes "get this", and the row name is inserted before "?", giving "Buy
			// it to NAME?".
			int repStart = replaceString.IndexOf("to") + 3;
			int repCount = replaceString.IndexOf("?") - replaceString.IndexOf("to") - 3;
			replaceString = replaceString.Remove(repStart,repCount);
			replaceString = replaceString.Remove(replaceString.IndexOf("?")+1);
			IList elements = (IList)jsonData ["charalist"];
			IDictionary element = (IDictionary)elements[id];
			replaceString = replaceString.Insert(replaceString.IndexOf("?"),(string)element ["name"]);
			confirmDialog.Detail = replaceString;
		} else if (ln == "ja") {
			string replaceString = (string)jsonData["Confirm_Pay_Label"];
			// Removes everything from "<div>" through the end of "</span>", which is 7 characters
			// long, cuts after the full-width "？", and puts the row name at the front.
			int repStart = replaceString.IndexOf("<div>");
			int repCount = replaceString.IndexOf("</span>") + 7 - replaceString.IndexOf("<div>");
			replaceString = replaceString.Remove(repStart,repCount);
			replaceString = replaceString.Remove(replaceString.IndexOf("？")+1);
			IList elements = (IList)jsonData ["charalist"];
			IDictionary element = (IDictionary)elements[id];
			replaceString = replaceString.Insert(0,(string)element ["name"]);
			confirmDialog.Detail = replaceString;
		}
		
		// OKボタンの動作
		System.Action e4 = () => {
			DebugEx.Log((string)crystalPacks[id]);
			PurchaseManager.Buy((string)crystalPacks[id]);
		};
		// The current enabled flag and label are kept; only the action changes.
		confirmDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(confirmDialog.PositiveButtonSettings.Enabled, confirmDialog.PositiveButtonSettings.Label, e4, "se_sys_menu_entr");
	}
	
	/// <summary>
	/// Stores the row, clears the old OK action and lets SendConfirmDataAD install a new one, then
	/// picks the dialog to show from ageLimit.
	/// </summary>
	public void DialogSequenceAD(int id)
	{

		buyId = id;

		string Carrier = (string)jsonData ["Carrier"];
		confirmDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(confirmDialog.PositiveButtonSettings.Enabled, confirmDialog.PositiveButtonSettings.Label, null, "se_sys_menu_entr");
		SendConfirmDataAD(id);
		if(ageLimit == 0)
		{
			confirmDialog.Show();
		}
		else if(ageLimit == 1)
		{
			av1Dialog.Show();
		}
		else
		{
			if(ageLimit == 10 || ageLimit == 20)
			{
				IList charalist = (IList)jsonData ["charalist"];
				IDictionary chara = (IDictionary)charalist[id];
				int amounts = int.Parse((string)chara["amounts"]);
				IDictionary crystalAmounts = (IDictionary)jsonData ["Age_Limit_Amount"];
				int dialogAmounts = 1000000000;
				
				switch(ageLimit)
				{
				case 10:
					dialogAmounts = int.Parse((string)crystalAmounts["10"]);
					DebugEx.Log("amounts, age limit amount : " + amounts + " " + crystalAmounts["10"]);
					break;
				case 20:
					dialogAmounts = int.Parse((string)crystalAmounts["20"]);
					DebugEx.Log("amounts, age limit amount : " + amounts + " " + crystalAmounts["20"]);
					break;
				}
				// With amounts "500", Monthly_Amount "4600" and a cap of "5000", 5100 > 5000, so
				// the limit dialog is shown and confirmation is skipped.
				if(amounts + int.Parse((string)jsonData["Monthly_Amount"]) > dialogAmounts)
				{
					limitOverDialog.Show();
					return;
				}
			}

			confirmDialog.Show();
		}
	}

	/// <summary>
	/// Returns the host passed to ShopSendAge.Execute: BaseSystem's MonoBehaviour when BaseSystem
	/// is available, otherwise this component.
	/// </summary>
	MonoBehaviour getMonoBehavior() {
		var mono  = BaseSystem.IsAvailable ? BaseSystem.MonoBehaviour : this;
		if( !mono ) {
			DebugEx.Log("getMonoBehavior is null");
		}
		return mono;
	}

}
