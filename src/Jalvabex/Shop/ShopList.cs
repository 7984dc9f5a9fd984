/*
 * Runs the in-game shop screen. Start requests the shop data under the key "shop_top", and Update
 * polls that request until it ends. jsonParse then fills the labels, builds one card per entry in
 * "charalist" and starts LoadImage, and initDialog builds the four alert dialogs. Most of the work
 * reads the shared jsonData dictionary. A Buy tap goes to DialogSequenceAD, which picks age
 * verification, a spending-limit warning or the purchase confirmation from ageLimit. After a
 * successful age check, ageLimit is updated and DialogSequenceAD runs again.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvabex.Battle;
using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.Apps;
using Jalvabex.Shop;
using Jalvabex.Shop.Api;

using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

namespace Jalvabex.Shop
{
	public class ShopList : MonoBehaviour
	{
		// APIに通信するパラメータ
		private const string JSON_URL = "api/unity";

		// バックグラウンドで使われるファイル
		private const string BG_LIST_PATH = "bg_list_";

		/// <summary>
		/// Passed with JSON_URL to NetworkManager.GetUri to build the shop data request.
		/// </summary>
		private static readonly Dictionary<string, string> JSON_URL_PARAMS = new Dictionary<string, string>()
		{
			{"act1", "/item/shop/list"},
			{"act2", "/unity/shop"}
		};

		// 【ゲーム内年齢確認】
		public string AGE_VAL_U15 = "10";
		/// <summary>
		/// These values are sent to ShopSendAge and then parsed with int.Parse into ageLimit, so
		/// they must stay numeric. DialogSequenceAD applies a monthly limit only for 10 and 20, so
		/// any other value skips the limit check.
		/// </summary>
		public string AGE_VAL_U18 = "20";
		public string AGE_VAL_O18 = "30";

		// 内部パラメータ
		private bool isParseFinish = false;
		/// <summary>
		/// Holds the whole deserialized response. It is read by the dialogs, the button handlers
		/// and the purchase flow long after parsing.
		/// </summary>
		private IDictionary jsonData; // JSONデータ（サーバー要求時間で検索処理）
		private ArrayList charaPath;
		private ArrayList crystalPacks;
		private GameObject characterElement;
		private bool isAvaillable;
		/// <summary>
		/// Index into "charalist" and crystalPacks of the card last tapped. The age-verification
		/// callback reuses it to resume the purchase.
		/// </summary>
		private int buyId;
		/// <summary>
		/// Records only which age button was pressed. The value sent to the server comes from
		/// sendAge.
		/// </summary>
		private AGE_ID ageId = AGE_ID.Under_15;

		// UnityインスペクタからAPI利用で取得したパラメータを挿入
		[Tooltip("スクロールビュー全体")]
		[SerializeField] public GameObject content;
		[Tooltip("利用規約オブジェクト")]
		[SerializeField] public GameObject termsObj;
		[Tooltip("購入履歴オブジェクト")]
		[SerializeField] public GameObject historyObj;
		[Tooltip("FAQオブジェクト")]
		[SerializeField] public GameObject faqObj;
		[Tooltip("資金決済法オブジェクト")]
		[SerializeField] public GameObject servicesObj;
		[Tooltip("特定法オブジェクト")]
		[SerializeField] public GameObject commercialObj;
		[Tooltip("パスワードオブジェクト")]
		[SerializeField] public GameObject passwordObj;
		[Tooltip("戻るオブジェクト")]
		[SerializeField] public GameObject backObj;

		[Tooltip("FAQボーダーオブジェクト")]
		[SerializeField] public GameObject faqBorderObj;
		[Tooltip("資金決済法ボーダーオブジェクト")]
		[SerializeField] public GameObject servicesBorderObj;
		[Tooltip("特定法ボーダーオブジェクト")]
		[SerializeField] public GameObject commercialBorderObj;

		[Tooltip("画面タイトル")]
		[SerializeField] public Text title;
		[Tooltip("利用規約タイトル")]
		[SerializeField] public Text termsTitle;
		[Tooltip("購入履歴タイトル")]
		[SerializeField] public Text historyTitle;
		[Tooltip("所持数")]
		[SerializeField] public Text crystalNum;
		[Tooltip("説明")]
		[SerializeField] public Text description;
		[Tooltip("クリスタルパックタイトル")]
		[SerializeField] public Text crystalPackLabel;

		[Tooltip("パスワードタイトル")]
		[SerializeField] public Text passwordTitle;
		[Tooltip("パスワード説明")]
		[SerializeField] public Text passwordDetail;
		[Tooltip("パスワード説明")]
		[SerializeField] public Text passwordDetailMore;
		[Tooltip("パスワード登録")]
		[SerializeField] public Text passwordCreate;
		[Tooltip("パスワード登録")]
		[SerializeField] public Text passwordRegister;
		[Tooltip("資金決済法")]
		[SerializeField] public Text services;
		[Tooltip("特定法")]
		[SerializeField] public Text commercial;
		[Tooltip("FAQ")]
		[SerializeField] public Text faq;
		[Tooltip("戻る")]
		[SerializeField] public Text back;

		public int BuyId { get { return buyId; } }
		public AGE_ID AgeId { get { return ageId; } }

		// アラートダイアログ
		private AlertDialog av1Dialog;
		private AlertDialog av2Dialog;
		private AlertDialog confirmDialog;
		private AlertDialog limitOverDialog;

		// 【ゲーム内年齢確認】の送信結果
		private string sendAge;
		private bool sendAgeFlg = false;
		/// <summary>
		/// Starts as the server's "Age_Limit" value and is replaced by the verified age value after
		/// a successful ShopSendAge call. 0 goes straight to confirmation, 1 asks for age first,
		/// and 10 or 20 applies the monthly limit.
		/// </summary>
		private int ageLimit;
		/// <summary>
		/// Order matters here: PurchaseManager must have its item list ready before
		/// characterInstantiate calls getPrice. The loading indicator started here stays up until
		/// the shop data or the card images finish.
		/// </summary>
		void Start()
		{
			// ショップ画面中の検証フラグ
			PurchaseManager.setShopSceneFlg (true);

			// 戻るボタンからのレスポンスの先を変更する
			Controller.OnBackPressed +=  () =>{
				Controller.LoadUrl (NetworkManager.GetUri ("home/home"), null, isFirst: true);
			};

			// 初期はダミー画面（非同期のくるくる）を表示する
			Controller.StartProcessing();
			// Initialize runs only once across visits. initializeItemList runs on every visit.
			if (!PurchaseManager.getInitializeFlg ()) {
				PurchaseManager.Initialize ();
			}
			PurchaseManager.initializeItemList ();

			// API：ディレクトリから認証情報を取得するURIを生成
			string uri = NetworkManager.GetUri(JSON_URL, JSON_URL_PARAMS);

			// HTTPリクエストを許可
			NetworkManager.RequestHttp("shop_top", uri, null, timeOut: 30);
			isAvaillable = true;

		}

		void OnDestroy()
		{
			// ショップ画面中の検証フラグをOFF
			PurchaseManager.setShopSceneFlg (false);
		}

		/// <summary>
		/// Polls the "shop_top" request each frame until isParseFinish is set. After that, the
		/// request is never checked again.
		/// </summary>
		void Update()
		{
			if (isParseFinish == false)
			{
				switch (NetworkManager.CheckWwwAccessMode("shop_top"))
				{
				case NetworkManager.Status.Finished:
					string text = NetworkManager.GetWwwData ("shop_top").text;
					jsonParse (text);
					Debug.Log (text);
					// jsonParse reports a non-200 code itself. This branch only stops the polling,
					// without building dialogs or ending the processing indicator.
					if ((long)jsonData ["code"] != 200) {
						NetworkManager.ResetRequest ("shop_top");
						isParseFinish = true;
						break;
					}
					// Dialogs are built after jsonParse, because their labels come from jsonData
					// and the Buy buttons made during parsing only open them later.
					initDialog ();
					NetworkManager.ResetRequest ("shop_top");
					isParseFinish = true;
					if (Controller.IsAvailable) {
						Controller.EndProcessing ();
					}
					break;
				case NetworkManager.Status.TimeOut:
					Controller.OnError (Controller.ErrorType.NetworkTimeOut);
					break;
				case NetworkManager.Status.Error:
					Controller.OnError (Controller.ErrorType.NetworkCommunication);
					break;
				}
			}
		}

		/// <summary>
		/// Creates the four dialogs once and sets their fixed labels. Per-purchase text and the Buy
		/// action are filled in later by SendAgeVerification2DataAD and SendConfirmDataAD.
		/// </summary>
		void initDialog ()
		{
			Debug.Log ("initDialog");
			av1Dialog = AlertDialog.Create ();
			av2Dialog = AlertDialog.Create ();
			confirmDialog = AlertDialog.Create ();
			limitOverDialog = AlertDialog.Create ();

			// av1 offers the three age choices. av2 shows the chosen age's text with OK and
			// Cancel.
			av1Dialog.Title = av2Dialog.Title = (string)jsonData ["Age_Verification_Label"];
			confirmDialog.Title = (string)jsonData ["Confirm_Label"];
			limitOverDialog.Title = (string)jsonData ["Age_Verification_Exceed_Limit_Label"];

			av1Dialog.Detail = (string)jsonData ["Age_Verification_Details_Text"];

			av1Dialog.ButtonsOrientation = AlertDialog.ButtonsOrientationType.Vertical;
			av1Dialog.CloseButtonEnabled = true;


			// Each age button stores the value to send, then swaps av1 for av2 through
			// SendAgeVerification2DataAD.
			System.Action av1u15Act = () => {
				sendAge = AGE_VAL_U15;
				SendAgeVerification2DataAD (AGE_ID.Under_15);
			};
			System.Action av1u18Act = () => {
				sendAge = AGE_VAL_U18;
				SendAgeVerification2DataAD (AGE_ID.Under_18);
			};
			System.Action av1o18Act = () => {
				sendAge = AGE_VAL_O18;
				SendAgeVerification2DataAD (AGE_ID.Over_18);
			};

			av1Dialog.PositiveButtonSettings = new AlertDialog.ButtonSettings (true, (string)jsonData ["Age_Verification_15_Under"], av1u15Act, cueID: "se_sys_menu_entr", color: new Color32 (116, 255, 21, 255));
			av1Dialog.NeutralButtonSettings = new AlertDialog.ButtonSettings (true, (string)jsonData ["Age_Verification_18_Under"], av1u18Act, cueID: "se_sys_menu_entr", color: new Color32 (116, 255, 21, 255));
			av1Dialog.NegativeButtonSettings = new AlertDialog.ButtonSettings (true, (string)jsonData ["Age_Verification_18_Older"], av1o18Act, cueID: "se_sys_menu_entr", color: new Color32 (116, 255, 21, 255));

			// This text is a placeholder. SendAgeVerification2DataAD overwrites it with the
			// age-specific text before av2 is shown.
			av2Dialog.Detail = jsonData ["Age_Verification_Details_Text"].ToString ().Replace("<br>", string.Empty);

			// ゲーム内年齢確認
			// 年齢確認画面
			System.Action send = () => {
				// On success, the stored age value becomes ageLimit, and DialogSequenceAD runs
				// again for the same buyId. For example, sendAge "20" sets ageLimit to 20, which
				// routes the purchase through the monthly-limit check.
				ShopSendAge.Execute (sendAge, () => {
					// レスポンス成功時
					// 年齢確認通過フラグをON
					sendAgeFlg = true;
					ageLimit = int.Parse (sendAge);
					DialogSequenceAD (buyId);
				});
			};

			av2Dialog.PositiveButtonSettings = new AlertDialog.ButtonSettings (true, (string)jsonData ["OK_Button_Label"], send, cueID: "se_sys_menu_entr", color: new Color32 (116, 255, 21, 255));
			// A false first argument hides the neutral button, leaving two choices.
			av2Dialog.NeutralButtonSettings = new AlertDialog.ButtonSettings (false, string.Empty, null, cueID: "se_sys_menu_entr");
			av2Dialog.NegativeButtonSettings = new AlertDialog.ButtonSettings (true, (string)jsonData ["Cancel_Button_Label"], cueID: "se_sys_menu_entr");
			av2Dialog.CloseButtonEnabled = true;

			// 購入確認画面
			confirmDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings (true, (string)jsonData ["OK_Button_Label"], cueID: "se_sys_menu_entr", color: new Color32 (116, 255, 21, 255));
			confirmDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings (false, string.Empty, null, cueID: "se_sys_menu_entr");
			confirmDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings (true, (string)jsonData ["Cancel_Button_Label"], cueID: "se_sys_menu_entr");

			// The only button just hides the dialog, so the purchase is abandoned.
			limitOverDialog.Detail = (string)jsonData ["Age_Verification_Cannnot_Purchase_Label_Text"];
			System.Action close = () => {
				limitOverDialog.Hide ();
			};
			limitOverDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings (true, (string)jsonData ["OK_Button_Label"], close, cueID: "se_sys_menu_entr", color: new Color32 (116, 255, 21, 255));
			limitOverDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings (false, string.Empty, null, cueID: "se_sys_menu_entr");
			limitOverDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings (false, string.Empty, null, cueID: "se_sys_menu_entr");
		}

		/// <summary>
		/// Sends the age verification2 data to the dialog
		/// </summary>
		/// <param name="id">Identifier.</param>
		public void SendAgeVerification2DataAD (AGE_ID id)
		{
			// For an AGE_ID outside the three cases, detail stays empty and av2 is shown with no
			// text.
			string detail = string.Empty;

			ageId = id;

			switch (id)
			{
			case AGE_ID.Under_15:
				detail = (string)jsonData ["Age_Verification_15_Under_Text"];
				break;
			case AGE_ID.Under_18:
				detail = (string)jsonData ["Age_Verification_18_Under_Text"];
				break;
			case AGE_ID.Over_18:
				detail = (string)jsonData ["Age_Verification_18_Older_Text"];
				break;
			default:
				Debug.Log ("Invalid value is assigned!! at SendAgeVerification2Data(AGE_ID)");
				break;
			}

			// The "<br>" tags are removed because the server text carries HTML line breaks.
			av2Dialog.Detail = detail.Replace("<br>", string.Empty);

			av1Dialog.Hide ();
			av2Dialog.Show ();
		}

		/// <summary>
		/// Sends the confirm data to the dialog
		/// </summary>
		public void SendConfirmDataAD (int id)
		{
			Debug.Log (id);
			// The confirmation text is rebuilt from "Confirm_Pay_Label" by cutting out the
			// server's placeholder and inserting the card's name. For any language other than "en"
			// or "ja", the dialog keeps its previous detail text.
			string lang = (string)jsonData ["Language"];

			if (lang == "en") {
				string detail = (string)jsonData ["Confirm_Pay_Label"];
				// This keeps "to " and cuts everything up to the first "?". Example: "Do you want
				// to buy this pack? x" has "to" at 12 and "?" at 28, so it removes 13 characters
				// from index 15. After the text past "?" is dropped and the name is inserted, the
				// result is "Do you want to Name?".
				int eraseIndex_b = detail.IndexOf ("to") + 3;
				int eraseIndex_e = detail.IndexOf ("?") - detail.IndexOf ("to") - 3;

				//消去と格納
				detail = detail.Remove (eraseIndex_b, eraseIndex_e);
				// Drops everything after the first "?" but keeps the "?" itself.
				detail = detail.Remove (detail.IndexOf ("?") + 1);

				IList charalist = (IList)jsonData ["charalist"];
				IDictionary dicChara = (IDictionary)charalist [id];

				detail = detail.Insert (detail.IndexOf ("?"), (string)dicChara ["name"]);

				confirmDialog.Detail = detail;
			}
			// 他の言語ではここで処理させる（もしくはEditor側にて別タグにして格納する）
			else if (lang == "ja") {
				string detail = (string)jsonData ["Confirm_Pay_Label"];

				// Removes the span from "<div>" through the end of "</span>" (the 7 characters of
				// that tag). The text is then cut after the full-width "？", and the card name is
				// placed at the front.
				int eraseIndex_b = detail.IndexOf ("<div>");
				int eraseIndex_e = detail.IndexOf ("</span>") + 7 - detail.IndexOf ("<div>");
				detail = detail.Remove (eraseIndex_b, eraseIndex_e);
				detail = detail.Remove (detail.IndexOf ("？") + 1);

				IList charalist = (IList)jsonData ["charalist"];
				IDictionary dicChara = (IDictionary)charalist [id];
				// 差し込み
				detail = detail.Insert (0, (string)dicChara ["name"]);

				confirmDialog.Detail = detail;
			}

			// 購入確認画面
			System.Action action = () => {
				// Looks up the product ID by the same index as the card, since crystalPacks and
				// "charalist" are filled in the same order.
				Debug.Log ((string)crystalPacks [id]);
				PurchaseManager.Buy ((string)crystalPacks [id]);	// 購入ボタンを押したときに購入検証プロセスへ
			};
			// Keeps the enabled state and label set in initDialog, attaching only the buy action.
			// DialogSequenceAD clears this action first, so each purchase gets exactly one.
			confirmDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings (confirmDialog.PositiveButtonSettings.Enabled, confirmDialog.PositiveButtonSettings.Label, action, cueID: "se_sys_menu_entr");
		}

		/// <summary>
		/// Builds one ShopCharacter card per "charalist" entry. The loop index i ties together the
		/// card name kept in charaPath, the product ID in crystalPacks, and the request keys
		/// "chara"+i and "crystal"+i that LoadImage polls.
		/// </summary>
		private void characterInstantiate()
		{
			int i = 0;
			IList Charalist = (IList)jsonData["charalist"];
			string uri = NetworkManager.GetBaseServer() + "img/";
			charaPath = new ArrayList ();
			crystalPacks = new ArrayList ();

			foreach (IDictionary Element in Charalist) {
				string name;
				name = "chare" + Element ["article_id"];
				Debug.Log (name);
				charaPath.Add (name);
				crystalPacks.Add(Element ["iab_product_id"]);

				characterElement = Resources.Load ("Prefab/Shop/ShopCharacter") as GameObject;
				GameObject character = Instantiate (characterElement) as GameObject;

				character.transform.SetParent (content.transform);
				// Cards are placed after the first seven children of content, in list order.
				character.transform.SetSiblingIndex (i + 7);
				character.name = name;

				// キャラ名
				character.transform.FindChild("Text_Title").GetComponent<Text>().text = (string)Element["name"];

				// パックえり1
				character.transform.FindChild("Text_CrystalPack1").GetComponent<Text>().text = (string)jsonData["Set_Of_Label"] + " <color=lime>" + (string)Element["amounts"] + "</color>\n (+" + (string)Element["free_amounts"] + " " + (string)jsonData["Free_Crystals"] + ")";;
				// パックえり2
				character.transform.FindChild("Text_CrystalPack2").GetComponent<Text>().text = (string)Element["description"];

				// 購入ボタン
				character.transform.FindChild("Buy/Frame/Text").GetComponent<Text>().text = (string)jsonData["Buy_Crystals_Label"];


				character.transform.localScale = new Vector3 (1f, 1f, 1f);

				// Relies on initializeItemList from Start, so the store price is known for this
				// product ID.
				string pl = PurchaseManager.getPrice ((string)Element["iab_product_id"]);
				character.transform.FindChild ("Text_Price").GetComponent<Text>().text = pl;

				// 購入ボタンにデリゲート登録
				int tempIndex = i;
				// tempIndex is a per-iteration copy. Capturing i directly would give every button
				// the final value of i.
				character.transform.FindChild ("Buy").GetComponent<Button> ().onClick.AddListener (() => {
					DialogSequenceAD (tempIndex);
				});

				// バックグラウンド
				string bgClass = (string)Element ["bg_class"];
				// Drops the first eight characters of "bg_class" to form the background file name
				// suffix.
				bgClass = bgClass.Remove (0, 8);
				NetworkManager.RequestHttp ("chara" + i, uri + "shop/" + BG_LIST_PATH + bgClass + ".png", null, timeOut: 30);

				// クリスタル
				NetworkManager.RequestHttp ("crystal" + i, uri + Element ["image_url"] + "_s.png", null, timeOut: 30);
				i += 1;
			}
			// Images load asynchronously. The loading indicator stays up until LoadImage has
			// counted every request.
			StartCoroutine (LoadImage ());
		}


		/// <summary>
		/// Polls every card's background and crystal requests every 0.1 seconds. Finished,
		/// timed-out and failed requests each add one to count, and only a finished one sets a
		/// sprite. With no cards, size is 0 and the first check ends the loop at once.
		/// </summary>
		private IEnumerator LoadImage()
		{
			int count = 0;
			int size = charaPath.Count;
			while (true) {
				for (int i = 0; i < size; i++) {
					/*背景画像*/
					if (NetworkManager.CheckWwwAccessMode ("chara" + i)
						!= NetworkManager.Status.Access) {

						switch (NetworkManager.CheckWwwAccessMode ("chara" + i)) {
						case NetworkManager.Status.Finished:
							WWW www = NetworkManager.GetWwwData ("chara" + i);
							// The sprite covers the whole texture, with its pivot at the
							// bottom-left corner.
							GameObject.Find (charaPath [i] + "/Image_Character").GetComponent<Image> ().sprite = Sprite.Create (www.texture, new Rect (0, 0, www.texture.width, www.texture.height), new Vector2 (0, 0));
							NetworkManager.ResetRequest ("chara" + i);
							count++;
							break;
						case NetworkManager.Status.TimeOut:
							NetworkManager.ResetRequest ("chara" + i);
							count++;
							break;
						case NetworkManager.Status.Error:
							NetworkManager.ResetRequest ("chara" + i);
							count++;
							break;
						}
					}


					/*クリスタル*/
					if (NetworkManager.CheckWwwAccessMode ("crystal" + i)
						!= NetworkManager.Status.Access) {

						switch (NetworkManager.CheckWwwAccessMode ("crystal" + i)) {
						case NetworkManager.Status.Finished:
							WWW www = NetworkManager.GetWwwData ("crystal" + i);
							GameObject.Find (charaPath [i] + "/Image_Crystal").GetComponent<Image> ().sprite = Sprite.Create (www.texture, new Rect (0, 0, www.texture.width, www.texture.height), new Vector2 (0, 0));
							NetworkManager.ResetRequest ("crystal" + i);
							count++;
							break;
						case NetworkManager.Status.TimeOut:
							NetworkManager.ResetRequest ("crystal" + i);
							count++;
							break;
						case NetworkManager.Status.Error:
							NetworkManager.ResetRequest ("crystal" + i);
							count++;
							break;
						}
					}
				}


				// Two requests per card, so 5 cards need count to reach 10.
				if (count >= size * 2) {
					Controller.EndProcessing();
					break;
				}
				yield return new WaitForSeconds (0.1f);
			}
		}

		/// <summary>
		/// 購入時のフローを実装
		/// </summary>
		/// <param name="id">購入プロダクトのID</param>
		public void DialogSequenceAD (int id){
			// Stored so the age-verification callback can resume the same product.
			buyId = id;

			// 利用キャリアの取得
			string carrier = (string)jsonData[ "Carrier" ];

			// Rebuilding the button without an action removes the previous product's buy action.
			// SendConfirmDataAD then attaches the current one.
			confirmDialog.PositiveButtonSettings
			= new AlertDialog.ButtonSettings
			(confirmDialog.PositiveButtonSettings.Enabled, confirmDialog.PositiveButtonSettings.Label, cueID: "se_sys_menu_entr");
			SendConfirmDataAD(id);



			// ゲーム内年齢確認
			if (ageLimit == 0) {
				// 購入確認ダイアログを表示して購入
				confirmDialog.Show();
			}
			// 【アプリ内年齢確認】
			else if (ageLimit == 1) {
				// av1の選択結果で値が変わる。よって通知まで処理を預ける
				av1Dialog.Show();
			}
			// 【ゲーム内年齢確認】
			else if(ageLimit == 10 || ageLimit == 20) {
				//通過定義
				IList charalist = (IList)jsonData ["charalist"];
				IDictionary dicChara = (IDictionary)charalist [id];
				int amounts = int.Parse((string)dicChara ["amounts"]);
					
				// デジタルアイテム購入限度額
				IDictionary dicLimit = (IDictionary)jsonData ["Age_Limit_Amount"];
				// This default is replaced in both reachable cases, because this branch runs only
				// for 10 or 20. Example: limit "5000", Monthly_Amount "4600" and amounts "500"
				// give 5100 > 5000, so the limit dialog appears instead of confirmation.
				int range = 1000000000;
				switch (ageLimit) {
				case 10:
					range = int.Parse ((string)dicLimit ["10"]);
					Debug.Log ("amounts, age limit amount : " + amounts + " " + dicLimit ["10"]);
					break;
				case 20:
					range = int.Parse ((string)dicLimit ["20"]);
					Debug.Log ("amounts, age limit amount : " + amounts + " " + dicLimit ["20"]);
					break;
				default:
					//30以上
					break;
				}
				// 商品の価格＋今月の利用分がデジタルアイテム購入限度額を超えていないかを確認
				if (amounts + int.Parse((string)jsonData ["Monthly_Amount"]) > range) {
					//超えているならば
					// ゲーム内【年齢超過】のアラートを出力
					limitOverDialog.Show();
				}
				// 超えていないならば
				else {
					// 購入確認ダイアログを表示して購入
					confirmDialog.Show();
				}
			}
			else {
				// 購入確認ダイアログを表示して購入
				confirmDialog.Show();
			}

		}

		/// <summary>
		/// Parses the response, then on code 200 sets ageLimit, plays the BGM, builds the cards and
		/// wires every label and button. On any other code, it reports a communication error and
		/// returns before touching the UI.
		/// </summary>
		private void jsonParse( string jsonCode )
		{
			jsonData = (IDictionary)Json.Deserialize( jsonCode );

			// HTTPが200の時のみ利用可能
			long code = (long)jsonData [ "code" ];

			if( code != 200 )
			{
				Controller.OnError( Controller.ErrorType.NetworkCommunication );
				return;
			}
			Debug.Log((string)jsonData ["Age_Limit"]);
			// "Age_Limit" must be a numeric string, or int.Parse throws here.
			ageLimit = int.Parse((string)jsonData ["Age_Limit"]);
			Debug.Log (ageLimit);

			string currency = SystemData.GetInitialCurrency();
			char[] currencyChars = currency.ToCharArray ();
			int initCurrencyChar = 0;
			// An empty currency leaves the first-character code at 0, so only the two string
			// comparisons can mark the device as Japanese.
			if (currencyChars.Length > 0) {
				initCurrencyChar = currencyChars [0];
			}
			// 日本圏ならtrue  端末の通貨が日本円であれば「サービスガイド」と「特商法」の表示を行う
			bool isJapan = (currency == "￥" || currency == "JPY" || initCurrencyChar == 165);

			// BGM再生
			BattleUtil.PlaySound(jsonData [ "swc_bgm" ].ToString(), BattleUtil.SOUND_TYPE.OTHER);

			/* キャラクター要素を生成 */
			characterInstantiate();


			/* UI要素 */
			// テキスト表示
			title.text = (string)jsonData [ "Shop_Label" ];
			termsTitle.text = (string)jsonData [ "Terms_Of_Use_Label" ];
			historyTitle.text = (string)jsonData [ "Purchase_History_Label" ];
			crystalNum.text = jsonData [ "You_Have" ] + ": " + jsonData [ "Crystal_Num" ];
			description.text = (string)jsonData [ "Earn_More_Crystals_Label" ] +"\n"+jsonData [ "Crystal_Prices_May_Change" ].ToString();
			crystalPackLabel.text = (string)jsonData [ "Title_Sub_Crystal_Packs_Label" ];

			// 利用規約
			termsObj.GetComponent<Button>().onClick.AddListener(
				() =>
				{
					// The current currency and locale are sent so the terms page can match the
					// device.
					string url = "help/termsof_use";
					Dictionary<string, string> param = new Dictionary<string, string>();

					param.Add("skip", "true");
					param.Add("cur", currency);
					param.Add( "sub_ln", SystemData.GetLocale() );

					Controller.LoadUrl(NetworkManager.GetUri(url, param), null, true);
				}
			);

			// 購入情報
			historyObj.GetComponent<Button>().onClick.AddListener(
				() =>
				{
					Controller.LoadUrl(NetworkManager.GetUri("item/shop/buy_history"), null, true);
				}
			);

			// 日本圏ならオブジェクト生成
			if (isJapan) {
				services.text = (string)jsonData [ "PaymentServices" ];
				commercial.text = (string)jsonData [ "SpecifiedCommercial" ];

				//資金決済法
				servicesObj.GetComponent<Button>().onClick.AddListener(
					() =>
					{
						Controller.LoadUrl(NetworkManager.GetUri("help/japan_rule"), null, true);
					}
				);

				//特定法
				commercialObj.GetComponent<Button>().onClick.AddListener(
					() =>
					{
						Application.OpenURL(jsonData[ "SpecifiedCommercialUrl" ].ToString());
					}
				);
			} else {
				// Outside the Japanese currency case, both legal links and their borders are
				// hidden, and their buttons get no handlers.
				servicesObj.SetActive (false);
				servicesBorderObj.SetActive (false);
				commercialObj.SetActive (false);
				commercialBorderObj.SetActive (false);
			}

			// FAQ
			faqObj.GetComponent<Button>().onClick.AddListener(
				() =>
				{
					string path = "help/detail?id=faq_sub";
					Controller.LoadUrl(NetworkManager.GetUri(path), null, isFirst: true);
				});

			// パスワード
			// 認証情報（メール・パスワード）の有無を判定
			bool credential = ((string)jsonData [ "Has_Password" ] == "0")? false : true;

			// Only "0" means no password is set. Any other value hides the whole password section.
			if (credential) {
				// パスワード入力欄のオブジェクトを非表示
				passwordTitle.gameObject.transform.parent.gameObject.SetActive (false); //タイトル
				// The empty spacing row is two levels above the register label, so its grandparent
				// is hidden.
				passwordRegister.gameObject.transform.parent.parent.gameObject.SetActive (false); //空きスペース
				passwordCreate.gameObject.transform.parent.gameObject.SetActive (false); //入力ボタンの枠
				passwordDetail.gameObject.transform.parent.gameObject.SetActive (false); //詳細1
				passwordDetailMore.gameObject.transform.parent.gameObject.SetActive (false); //詳細2
			}
			else {
				// パスワード入力欄のオブジェクトを生成
				passwordTitle.text = (string)jsonData [ "Register_Password" ];
				passwordDetail.text = (string)jsonData [ "Info_Create_Password1" ];
				passwordDetailMore.text = (string)jsonData [ "Info_Create_Password2" ];
				passwordCreate.text = (string)jsonData [ "Password_Txt_Not_Created" ];
				passwordRegister.text = (string)jsonData [ "Register_Button_Label" ];

				//認証情報（メール・パスワード）を登録していない
				passwordObj.GetComponent<Button>().onClick.AddListener(
					() =>
					{
						// Unlike the other links, the password form URI is built with a null
						// parameter set and true as the third argument.
						Controller.LoadUrl(NetworkManager.GetUri("user/password_form", null, true), null, true);
					}
				);
			}

			// This is the on-screen back button. The hardware back action is subscribed separately
			// in Start and also returns home.
			back.text = (string)jsonData [ "Back_Button_Label" ];
			// 戻るボタン
			backObj.GetComponent<Button>().onClick.AddListener(
				() =>
				{
					Controller.LoadUrl(NetworkManager.GetUri("home/home"), null, isFirst: true);
				}
			);

			faq.text = (string)jsonData [ "Faq" ];
		}

		/// <summary>
		/// These values differ from the AGE_VAL strings sent to the server. They only select the
		/// age-specific detail text and are exposed through AgeId.
		/// </summary>
		public enum AGE_ID
		{
			Under_15 = 0,
			Under_18 = 1,
			Over_18 = 2,
		}
	}
}
