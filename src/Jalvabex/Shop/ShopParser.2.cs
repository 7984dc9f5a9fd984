/*
 * Drives the crystal shop screen: Start prepares the purchase manager, waits until the controller
 * can load content, and then requests the shop data under the "shop_top" key. Update polls that
 * request. When it finishes, jsonParse fills the labels and buttons, and characterInstantiate
 * builds one row per charalist entry. Each row queues two image requests, which the LoadImage
 * coroutine applies before it ends the loading screen. After a 200 reply, initDialog builds four
 * alert dialogs from the same jsonData. A buy button runs DialogSequenceAD, which picks the
 * confirm, age or limit dialog from ageLimit, and the confirm OK passes that row's product id to
 * PurchaseManager.Buy.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;
using System.Collections.Generic;
using UnityEngine.UI;
using JALVABEX.App;
using JALVABEX.Battle;
using JALVABEX.Core;
using JALVABEX.Events;
using JALVABEX.Shop.Api;

namespace JALVABEX.Shop
{

    /// <summary>
    ///  ショップシーン スクリプト
    /// </summary>
    public class ShopParser : MonoBehaviour
    {
        /// <summary>
        /// Passed with JSON_URL to NetworkManager.GetUri in Start to build the single shop data
        /// request.
        /// </summary>
        static readonly Dictionary<string, string> JSON_URL_PARAMS = new Dictionary<string, string>
        {
            {"act1","/item/shop/list"},
            {"act2","/unity/shop"}
        };

        const string JSON_URL = "api/unity";
        const string BG_LIST_PATH = "bg_list_";

        /// <summary>
        /// Parsed reply of the shop request, set by jsonParse. Every label, dialog and buy step
        /// reads it afterwards, so none of them may run before parsing.
        /// </summary>
        private IDictionary jsonData;
        /// <summary>
        /// Becomes true once the shop_top request has finished and been handled, which stops Update
        /// from polling. On timeout or error it stays false.
        /// </summary>
        private bool isParseFinish = false;
        /// <summary>
        /// Row object names ("chare" plus article_id), indexed by row. LoadImage uses them to find
        /// each row's image components.
        /// </summary>
        private ArrayList charaPath;
        /// <summary>
        /// Product ids, indexed by row. The confirm OK reads the entry whose index matches the one
        /// captured for that row's buy button.
        /// </summary>
        private ArrayList crystalPacks;

        /**購入ボタンのページ内番号*/
        private int buyId;

        /// <summary>
        /// Extra height added to Panel_Blue after the per-row and initial heights in
        /// characterInstantiate.
        /// </summary>
        public float PANEL_ADD;
        /// <summary>
        /// Vertical step between rows. It is negative, so each row sits lower: row i goes to y =
        /// characterInterval * i - 301, so row 2 lands at -149 * 2 - 301 = -599.
        /// </summary>
        public float characterInterval = -149f;
        /// <summary>
        /// Base of the Panel_Blue height formula count * interval + initHeight + PANEL_ADD. For 3
        /// rows that is 3 * 148.9 + 315 = 761.7 plus PANEL_ADD.
        /// </summary>
        public float initHeight = 315.0f;
        public float interval = 148.9f;

        /// <summary>
        /// Age band picked in the first age dialog. SendAgeVerification2DataAD stores it in ageId,
        /// and AgeId exposes it.
        /// </summary>
        public enum AGE_ID
        {
            Under_15,
            Under_18,
            Over_18
        }

        /// <summary>
        /// Row index of the last pressed buy button. It is kept so that a successful age send can
        /// restart the flow for that same row.
        /// </summary>
        public int BuyId
        {
            get
            {
                return buyId;
            }
        }

        public AGE_ID AgeId
        {
            get
            {
                return ageId;
            }
        }

        AGE_ID ageId;
        /// <summary>
        /// Set true in Start once the shop request has been sent.
        /// </summary>
        bool isAvaillable = false;

        /**年齢認証値付き画像 UI*/
        public GameObject characterElement;
        /**年齢確認ダイアログ 1*/
        private AlertDialog av1Dialog = null;
        /**年齢確認ダイアログ 2*/
        private AlertDialog av2Dialog = null;
        /**確認ダイアログ*/
        private AlertDialog confirmDialog = null;
        /**購入制限エラーダイアログ*/
        private AlertDialog limitOverDialog = null;
        private string sendAge = "";
        private bool sendAgeFlg = false;

        private ActionEvent actionEvent;

        /// <summary>
        /// Age values sent to the server and, after a successful send, parsed into ageLimit.
        /// DialogSequenceAD applies a monthly cap for 10 and 20, while 30 goes straight to
        /// confirmation.
        /// </summary>
        public string AGE_VAL_U15 = "10";
        public string AGE_VAL_U18 = "20";
        public string AGE_VAL_O18 = "30";

        /// <summary>
        /// Age state, first parsed from Age_Limit. 0 shows the confirm dialog directly, 1 asks for
        /// the age first, 10 or 20 add a cap check, and any other value confirms directly.
        /// </summary>
        int ageLimit;

        /// <summary>
        /// Coroutine that polls one frame at a time until the request can be sent.
        /// </summary>
        IEnumerator Start()
        {
            // Cleared again in OnDestroy, so the flag covers exactly this scene's lifetime.
            PurchaseManager.setShopSceneFlg(true);
            // The back button leaves the shop for the home content page.
            Controller.OnBackPressed += () =>
            {
                Controller.LoadUrl(NetworkManager.GetUri(NetworkManager.GetContentUrl("home::home")), null, true);
            };
            // The loading view stays up until LoadImage calls FinishLoadingScene, after every row
            // image request has settled.
            Controller.KeepLoadingScene();

            // 支払いするときにinitializeしてないとNGのため。
            if (!PurchaseManager.getInitializeFlg())
            {
                PurchaseManager.Initialize();
            }
            // The item list is initialized on every shop entry, even when the manager was already
            // initialized.
            PurchaseManager.initializeItemList();

            while (true)
            {
                // Proceeds when there is no controller, or when the controller reports content
                // Available. Otherwise it yields and tries again next frame.
                if (!Controller.IsAvailable ||
                    (Controller.IsAvailable && Controller.ContentLoadingState == Controller.ContentLoadingStateType.Available))
                {
                    string api = NetworkManager.GetUri(JSON_URL, JSON_URL_PARAMS);
                    // The timeout is set before the request under the same key, and Update polls
                    // that key.
                    NetworkManager.SetTimeOut("shop_top");
                    NetworkManager.RequestHttp("shop_top", api);
                    isAvaillable = true;
                    break;
                }
                yield return 0;
            }
        }

        void OnDestroy()
        {
            PurchaseManager.setShopSceneFlg(false);
        }

        void Update()
        {
            if (!isParseFinish) {

                // A status still in progress matches no case, so polling simply continues next
                // frame.
                switch (NetworkManager.CheckWwwAccessMode("shop_top")) {

                case NetworkConst.Status.Finished:
                    string dataText = NetworkManager.GetWwwData ("shop_top").text;
                    Debug.Log (dataText);
                    actionEvent = GetComponent<JALVABEX.Events.ActionEvent> ();
                    jsonParse (dataText);
                    // The dialogs read jsonData, so they are built only after parsing, and only
                    // from a 200 reply.
                    if ((long)jsonData["code"] == 200)
                        initDialog ();
                    // Resets the key so it can be requested again, then sets the flag that stops
                    // polling.
                    NetworkManager.ResetRequest ("shop_top");
                    isParseFinish = true;
                    break;

                case NetworkConst.Status.TimeOut:
                    // タイムアウトエラー
                    Controller.OnError(Controller.ErrorType.NetworkTimeOut);
                    break;
                case NetworkConst.Status.Error:
                    // NetworkCommunicationのエラー
                    Controller.OnError(Controller.ErrorType.NetworkCommunication);
                    break;
                }
            }
        }

        /// <summary>
        /// jsonのパース
        /// </summary>
        private void jsonParse(string jsonCode)
        {
            // MiniJSON yields long for JSON integers and string for JSON strings, which is what
            // the casts below assume.
            jsonData = (IDictionary)Json.Deserialize(jsonCode);

            // statusCodeのチェック
            long code = (long)jsonData["code"];
            // On a non-200 code it reports an error and skips all UI setup. Update then skips
            // initDialog as well.
            if (code != 200)
            {
                Controller.OnError(Controller.ErrorType.NetworkCommunication);
                return;
            }

            Debug.Log((string)jsonData["Age_Limit"]);
            // Age_Limit arrives as a string. A non-numeric value makes int.Parse throw here.
            ageLimit = int.Parse((string)jsonData["Age_Limit"]);
            Debug.Log(ageLimit);

            // Japan layout when the initial currency is the yen sign or "JPY", or when its first
            // character has code 165.
            string currency = SystemData.GetInitialCurrency();
            char[] arr = currency.ToCharArray();
            int ccd = 0;
            // An empty currency leaves ccd at 0, so only the two string comparisons decide.
            if (arr.Length > 0)
            {
               ccd = arr[0];
            }
            
            bool isJapan = currency == "￥" || currency == "JPY" || ccd == 165;

            // Plays the background music named by swc_bgm.
            BattleUtil.PlaySound (jsonData ["swc_bgm"].ToString(), BattleUtil.SOUND_TYPE.OTHER, false);
            //各キャラ毎の画像、説明文読み込み
            characterInstantiate();
            GameObject.Find("Title/Label").GetComponent<Text>().text = (string)jsonData["Shop_Label"];
            GameObject.Find("TermsOfUse/Body/Text").GetComponent<Text>().text = (string)jsonData["Terms_Of_Use_Label"];
            GameObject.Find("PurchaseHistory/Body/Text").GetComponent<Text>().text = (string)jsonData["Purchase_History_Label"];
            // Joins the You_Have label and the crystal count with ": ". These values are converted
            // implicitly, not cast to string.
            GameObject.Find("Text_Crystal_Num").GetComponent<Text>().text = jsonData["You_Have"] + ": " + jsonData["Crystal_Num"];
            GameObject.Find("Crystal_Packs/Label").GetComponent<Text>().text = (string)jsonData["Title_Sub_Crystal_Packs_Label"];
            GameObject.Find("Text_Earn_More_Crystals").GetComponent<Text>().text = (string)jsonData["Earn_More_Crystals_Label"] + "\n" + jsonData["Crystal_Prices_May_Change"].ToString();

            // 利用規約ボタン
            GameObject.Find("TermsOfUse").GetComponent<Button>().onClick.AddListener(() =>
            {
                // Opens the terms page with skip, currency and locale as query parameters. The
                // closure captures this call's currency.
                Controller.LoadUrl(NetworkManager.GetUri(NetworkManager.GetContentUrl("help::termsofUse"), new Dictionary<string, string>() {
                    {"skip","true"},
                    {"cur",currency},
                    {"sub_ln",SystemData.GetLocale()}
                }), null, true);
            });

            // Japan only: the payment services and commercial disclosure buttons are labelled and
            // wired. Elsewhere both buttons are hidden and Faq moves to FAQ_POS_EN.
            if (isJapan)
            {
                // FEATURE_0832_ENDING ショップストア表示切替
                GameObject.Find("PaymentServices/Text").GetComponent<Text>().text = (string)jsonData["PaymentServices"];
                GameObject.Find("SpecifiedCommercial/Text").GetComponent<Text>().text = (string)jsonData["SpecifiedCommercial"];
                // 支払い方法ボタン
                GameObject.Find("PaymentServices").GetComponent<Button>().onClick.AddListener(() =>
                                                                                              {
                    Controller.LoadUrl(NetworkManager.GetUri(NetworkManager.GetContentUrl("help::japan_rule")), null, true);
                });
                // 特定商取引取引法ボタン
                GameObject.Find("SpecifiedCommercial").GetComponent<Button>().onClick.AddListener(() =>
                                                                                                  {
                    // The URL is read from jsonData at click time, not when the listener is added.
                    Application.OpenURL(jsonData["SpecifiedCommercialUrl"].ToString());
                });
            }
            else
            {
                // 隠す
                GameObject.Find("PaymentServices").SetActive(false);
                GameObject.Find("SpecifiedCommercial").SetActive(false);
                //  Faqの位置を変更
                GameObject.Find("Faq").GetComponent<RectTransform>().anchoredPosition = FAQ_POS_EN;
            }
            // パスワードがあるかないか
            bool hasPass = (string)jsonData["Has_Password"] == "0" ? false : true;

            // Any Has_Password value other than "0" counts as having a password. In that case the
            // registration block is hidden and the layout shrinks.
            if (hasPass)
            {
                // パスワードがある場合はレイアウト変更
                RectTransform passwordTransform = GameObject.Find("Password").GetComponent<RectTransform>();
                RectTransform ScrollbackTransform = GameObject.Find("Panel/Panel_Blue").GetComponent<RectTransform>();
                // Subtracts the Password block's anchored y from the panel height. For example, a
                // height of 1000 with y = 180 becomes 820.
                ScrollbackTransform.sizeDelta -= new Vector2(0, passwordTransform.anchoredPosition.y);
                passwordTransform.gameObject.SetActive(false);
                // Scroll content height is 1515 for Japan and 1515 - 95 = 1420 otherwise.
                GameObject.Find("ScrollView/Content").GetComponent<RectTransform>().sizeDelta = new Vector2(320, isJapan ? SCROLL_HEIGHT_HAS_PASSWORD : SCROLL_HEIGHT_HAS_PASSWORD - SCROLL_HEIGHT_DIFF_EN);
            }
            else
            {
                GameObject.Find("Password/Text_Register_Password").GetComponent<Text>().text = (string)jsonData["Register_Password"];
                GameObject.Find("Password/Text_Info1").GetComponent<Text>().text = (string)jsonData["Info_Create_Password1"];
                GameObject.Find("Password/Text_Info2").GetComponent<Text>().text = (string)jsonData["Info_Create_Password2"];
                GameObject.Find("Password/Text_Create_Password").GetComponent<Text>().text = (string)jsonData["Password_Txt_Not_Created"];
                // パスワード登録ボタン
                GameObject.Find("Password/PasswordRegister").GetComponent<Button>().onClick.AddListener(() =>
                                                                                                        {
                    // The register button opens the password form page.
                    Controller.LoadUrl(NetworkManager.GetUri(NetworkManager.GetContentUrl("user::password_form"), null, true), null, true);
                });
                GameObject.Find("PasswordRegister/Body/Text").GetComponent<Text>().text = (string)jsonData["Register_Button_Label"];
                // Scroll content height is 1695 for Japan and 1695 - 95 = 1600 otherwise.
                GameObject.Find("ScrollView/Content").GetComponent<RectTransform>().sizeDelta = new Vector2(320, isJapan ? SCROLL_HEIGHT_NO_PASSWORD : SCROLL_HEIGHT_NO_PASSWORD - SCROLL_HEIGHT_DIFF_EN);
            }
            GameObject.Find("Back/Text").GetComponent<Text>().text = (string)jsonData["Back_Button_Label"];
            GameObject.Find("Faq/Text").GetComponent<Text>().text = (string)jsonData["Faq"];
        }
        /// <summary>
        /// Scroll heights used by jsonParse. Non-Japan layouts, where the two Japan-only buttons
        /// are hidden, subtract SCROLL_HEIGHT_DIFF_EN.
        /// </summary>
        private readonly float SCROLL_HEIGHT_NO_PASSWORD = 1695;
        private readonly float SCROLL_HEIGHT_HAS_PASSWORD = 1515;
        private readonly Vector2 FAQ_POS_EN = new Vector2(135,-22);
        private readonly float SCROLL_HEIGHT_DIFF_EN = 95;
        /// <summary>
        /// 画像文章の作成
        /// </summary>
        private void characterInstantiate() {
            // Row index. It is also the suffix of the chara{i} and crystal{i} request keys, which
            // LoadImage polls with the same index.
            int i = 0;
            IList charaList = (IList)jsonData["charalist"];
            GameObject instantiatedObject;
            GameObject panelCharacter = GameObject.Find("Panel/Character");
            string baseUlr = NetworkManager.GetBaseServer() + "img/";
            charaPath = new ArrayList();
            crystalPacks = new ArrayList();
            foreach (IDictionary charaData in charaList) {
                // Later GameObject.Find calls locate this row by this name. If two rows share an
                // article_id, Find may return the earlier row's children.
                string id = "chare" + charaData["article_id"];					//DOMを呼ぶ際のid
                Debug.Log(id);
                // オブジェクトの生成
                charaPath.Add(id);								// 画像のある場所
                // Keeps the product id at the same index as the row, for SendConfirmDataAD.
                crystalPacks.Add(charaData["iab_product_id"]);

                instantiatedObject = (GameObject)Instantiate(characterElement);
                instantiatedObject.name = id;
                RectTransform uig2dTransform = instantiatedObject.GetComponent<RectTransform>();
                // Reparented under Panel/Character before the position and scale are set relative
                // to it.
                instantiatedObject.transform.parent = panelCharacter.transform;
                uig2dTransform.anchoredPosition = new Vector2(0, characterInterval * i - 301);
                // Scale is reset to 1 after reparenting.
                uig2dTransform.localScale = new Vector3(1, 1, 1);
                //複数画像でも画像が重ならないように、Y座標を調整
                uig2dTransform.FindChild("Buy").FindChild("Body").FindChild("Text").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                GameObject.Find(id + "/Text_Title").GetComponent<Text>().text = (string)charaData["name"];
                GameObject.Find(id + "/Text_CrystalPack1").GetComponent<Text>().text = (string)jsonData["Set_Of_Label"] + " <color=lime>" + (string)charaData["amounts"] + "</color>\n (+" + (string)charaData["free_amounts"] + " " + (string)jsonData["Free_Crystals"] + ")";
                GameObject.Find(id + "/Text_CrystalPack2").GetComponent<Text>().text = (string)charaData["description"];
                GameObject.Find(id + "/Buy/Body/Text").GetComponent<Text>().text = (string)jsonData["Buy_Crystals_Label"];
                // The displayed price comes from PurchaseManager for the product id, not from
                // jsonData.
                string price = PurchaseManager.getPrice((string)charaData["iab_product_id"]);
                GameObject.Find(id + "/Text_Price").GetComponent<Text>().text = price;
                int tempIndex = i;                                  //i は参照渡しなので、コピーが必要(AddListenerで登録する場合unity5だと参照渡しになる)
                // Pressing buy starts DialogSequenceAD with this row's index.
                instantiatedObject.transform.FindChild("Buy").GetComponent<Button>().onClick.AddListener(() => DialogSequenceAD(tempIndex));

                // 背景切替処理
                string bgid = (string)charaData["bg_class"];
                // Drops the first eight characters of bg_class and uses the rest in
                // bg_list_{rest}.png. A value shorter than eight characters makes Remove throw.
                bgid = bgid.Remove(0, 8);
                string reqUrl = baseUlr + "shop/" + BG_LIST_PATH + bgid + ".png";
                // Each row queues two image requests, so LoadImage waits for twice the row count.
                NetworkManager.SetTimeOut("chara"+i);
                NetworkManager.RequestHttp("chara"+i, reqUrl);

                NetworkManager.SetTimeOut("crystal"+i);
                NetworkManager.RequestHttp("crystal"+i, baseUlr + charaData["image_url"] + "_s.png");

                i++;
            }
            // Started only after every request is queued, because LoadImage reads charaPath.Count
            // once.
            StartCoroutine(LoadImage());

            // 購入可能キャラ数に合わせて　Panel_Blueを調整
            GameObject panel = GameObject.Find("Panel/Panel_Blue");
            Vector2 size = panel.GetComponent<RectTransform>().sizeDelta;
            // The panel grows with the number of rows while its width is kept.
            panel.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x,
                                                                       charaList.Count * interval + initHeight + PANEL_ADD);
        }

        /// <summary>
        /// キャラ関連のリソース(画像)を読み込んでくるまで待機し、取得できたら付与する
        /// 後、LodengViewを破棄する。
        /// </summary>
        /// <returns></returns>
        IEnumerator LoadImage() {

            // Counts requests that have been handled as finished, timed out or errored. Each one
            // is reset after handling.
            int count = 0;
            int size = charaPath.Count;

            // Scans both request keys of every row, then waits 0.1 seconds before the next scan.
            while (true) {
                for (int i = 0; i < size; i++) {
                    // Access means the request is still loading. The status is read again for the
                    // switch.
                    if (NetworkManager.CheckWwwAccessMode ("chara" + i) != NetworkConst.Status.Access) {
                        switch (NetworkManager.CheckWwwAccessMode ("chara" + i)) {
                        case NetworkConst.Status.Finished:
                            WWW www = NetworkManager.GetWwwData ("chara" + i);
                            // Turns the downloaded texture into a full-size sprite with a
                            // bottom-left pivot on the row's Image_Character.
                            GameObject.Find (charaPath [i] + "/Image_Character").GetComponent<Image> ().sprite = Sprite.Create (www.texture, new Rect (0, 0, www.texture.width, www.texture.height), new Vector2 (0.0f, 0.0f));
                            NetworkManager.ResetRequest ("chara" + i);
                            count++;
                            break;
                        // On timeout or error the image is left as it was, but the request still
                        // counts as settled.
                        case NetworkConst.Status.TimeOut:
                            NetworkManager.ResetRequest ("chara" + i);
                            count++;
                            break;
                        case NetworkConst.Status.Error:
                            NetworkManager.ResetRequest ("chara" + i);
                            count++;
                            break;
                        }
                    }
                    if (NetworkManager.CheckWwwAccessMode ("crystal" + i) != NetworkConst.Status.Access) {
                        switch (NetworkManager.CheckWwwAccessMode ("crystal" + i)) {
                        case NetworkConst.Status.Finished:
                            WWW www = NetworkManager.GetWwwData ("crystal" + i);
                            GameObject.Find (charaPath [i] + "/Image_Crystal").GetComponent<Image> ().sprite = Sprite.Create (www.texture, new Rect (0, 0, www.texture.width, www.texture.height), new Vector2 (0.0f, 0.0f));
                            NetworkManager.ResetRequest ("crystal" + i);
                            count++;
                            break;
                        case NetworkConst.Status.TimeOut:
                            NetworkManager.ResetRequest ("crystal" + i);
                            count++;
                            break;
                        case NetworkConst.Status.Error:
                            NetworkManager.ResetRequest ("crystal" + i);
                            count++;
                            break;
                        }
                    }
                }

                // For example, 3 rows need a count of 6. With an empty charalist the loop ends on
                // the first pass.
                if (count >= (size * 2)) {										//全てのキャラの読み込みが完了した場合ループを離れる
                    Controller.FinishLoadingScene();							//LoadingViewを削除する。
                    break;
                }

				yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Creates the four dialogs with their fixed texts and buttons. Update calls it only after
        /// a 200 reply, and DialogSequenceAD needs it to have run.
        /// </summary>
        private void initDialog()
        {
            Debug.Log("initDialog");

            av1Dialog = AlertDialog.Create();
            av2Dialog = AlertDialog.Create();
            confirmDialog = AlertDialog.Create();
            limitOverDialog = AlertDialog.Create();

            // Both age dialogs share the same title.
            av1Dialog.Title = av2Dialog.Title = (string)jsonData["Age_Verification_Label"];
            confirmDialog.Title = (string)jsonData["Confirm_Label"];
            limitOverDialog.Title = (string)jsonData["Age_Verification_Exceed_Limit_Label"];

			av1Dialog.Detail = (string)jsonData["Age_Verification_Details_Text"];
			// The three age bands are shown as vertical buttons.
			av1Dialog.ButtonsOrientation = AlertDialog.ButtonsOrientationType.Vertical;
			av1Dialog.CloseButtonEnabled = true;

			// Each age button stores the value to send, then moves to the second dialog with its
			// band.
			System.Action actionAV15U = () =>
			{
				sendAge = AGE_VAL_U15;
				SendAgeVerification2DataAD(AGE_ID.Under_15);
			};
			System.Action actionAV18U = () =>
			{
				sendAge = AGE_VAL_U18;
				SendAgeVerification2DataAD(AGE_ID.Under_18);
			};
			System.Action actionAV18O = () =>
			{
				sendAge = AGE_VAL_O18;
				SendAgeVerification2DataAD(AGE_ID.Over_18);
			};
			av1Dialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["Age_Verification_15_Under"], actionAV15U, "se_sys_menu_entr", new Color32(116, 255, 21, 255));
			av1Dialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["Age_Verification_18_Under"], actionAV18U, "se_sys_menu_entr", new Color32(116, 255, 21, 255));
			av1Dialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["Age_Verification_18_Older"], actionAV18O, "se_sys_menu_entr", new Color32(116, 255, 21, 255));
			              
			// Placeholder text, which SendAgeVerification2DataAD overwrites with the chosen band's
			// text.
			av2Dialog.Detail = jsonData["Age_Verification_Details_Text"].ToString().Replace("<br>", string.Empty);
			System.Action actionAV2OK = () =>
			{
				// OK sends sendAge through ShopSendAge. In its callback it records the
				// verification, sets ageLimit to the sent value (10, 20 or 30 by default) and
				// restarts the flow for buyId.
				ShopSendAge.Execute(getMonoBehavior(), sendAge, () =>
					{
						sendAgeFlg = true;          //年齢認証が完了していることをここで記録。
						ageLimit = int.Parse(sendAge);
						DialogSequenceAD(buyId);
					});
			};
			av2Dialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["OK_Button_Label"], actionAV2OK, "se_sys_menu_entr", new Color32(116, 255, 21, 255));
			// The neutral button is disabled, leaving only OK and Cancel.
			av2Dialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false, string.Empty, null, "se_sys_menu_entr");
			av2Dialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["Cancel_Button_Label"], null, "se_sys_menu_entr");
			av2Dialog.CloseButtonEnabled = true;

			// OK has no action here. SendConfirmDataAD later swaps in an action that buys.
			confirmDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["OK_Button_Label"]       , null, "se_sys_menu_entr", new Color32(116, 255, 21, 255));
			confirmDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false,string.Empty, null, "se_sys_menu_entr");
			confirmDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["Cancel_Button_Label"], null, "se_sys_menu_entr");

			limitOverDialog.Detail = (string)jsonData["Age_Verification_Cannnot_Purchase_Label_Text"];
			// OK only closes the limit dialog, so no purchase follows.
			System.Action actionlimitOverOK = () => limitOverDialog.Hide();
			limitOverDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["OK_Button_Label"], actionlimitOverOK, "se_sys_menu_entr", new Color32(116, 255, 21, 255));
			limitOverDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false, string.Empty, null, "se_sys_menu_entr");
			limitOverDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(false, string.Empty, null, "se_sys_menu_entr");
        }

        /// <summary>
        /// Records the band in ageId and puts that band's text, with &lt;br&gt; removed, into the
        /// second dialog. It then hides the first dialog and shows the second.
        /// </summary>
        public void SendAgeVerification2DataAD(AGE_ID id)
        {
            string str = string.Empty;
            ageId = id;
            switch (id)
            {
            case AGE_ID.Under_15:
                str = (string)jsonData["Age_Verification_15_Under_Text"];
                break;
            case AGE_ID.Under_18:
                str = (string)jsonData["Age_Verification_18_Under_Text"];
                break;
            case AGE_ID.Over_18:
                str = (string)jsonData["Age_Verification_18_Older_Text"];
                break;
            // Unreachable for the three defined bands. It would leave the text empty.
            default:
                Debug.Log("Invalid value is assigned!! at SendAgeVerification2Data(AGE_ID)");
                break;
            }
            av2Dialog.Detail = str.Replace("<br>", string.Empty);

            av1Dialog.Hide();
            av2Dialog.Show();
        }

        /// <summary>
        /// Builds the confirm text for row id from Confirm_Pay_Label and binds OK to buying that
        /// row's product.
        /// </summary>
        public void SendConfirmDataAD(int id)
        {
            Debug.Log(id);
            string language = (string)jsonData["Language"];
            // For "en", the text between the first "to " and "?" is replaced by the row name. For
            // example, "Want to buy this?" becomes "Want to NAME?", and anything after "?" is
            // dropped.
            if (language == "en")
            {
                string confirmPayLabelStr = (string)jsonData["Confirm_Pay_Label"];
                int index = confirmPayLabelStr.IndexOf("to") + 3;
                int length = confirmPayLabelStr.IndexOf("?") - confirmPayLabelStr.IndexOf("to") - 3;
                confirmPayLabelStr = confirmPayLabelStr.Remove(index, length);
                confirmPayLabelStr = confirmPayLabelStr.Remove(confirmPayLabelStr.IndexOf("?")+1);
                IList charaList = (IList)jsonData["charalist"];
                IDictionary charaData = (IDictionary)charaList[id];
                confirmPayLabelStr = confirmPayLabelStr.Insert(confirmPayLabelStr.IndexOf("?"), (string)charaData["name"]);
                confirmDialog.Detail = confirmPayLabelStr;
            }else if(language == "ja"){
                string confirmPayLabelStr = (string)jsonData["Confirm_Pay_Label"];
                int index = confirmPayLabelStr.IndexOf("<div>");
                int length = confirmPayLabelStr.IndexOf("</span>") + 7 - confirmPayLabelStr.IndexOf("<div>");
                confirmPayLabelStr = confirmPayLabelStr.Remove(index, length);
                confirmPayLabelStr = confirmPayLabelStr.Remove(confirmPayLabelStr.IndexOf("？")+1);
                IList charaList = (IList)jsonData["charalist"];
                IDictionary charaData = (IDictionary)charaList[id];
                confirmPayLabelStr = confirmPayLabelStr.Insert(0, (string)charaData["name"]);
                confirmDialog.Detail = confirmPayLabelStr;
            }
            // The closure captures id, so OK buys the product at that row's index.
            System.Action actionConfirmOK = () =>
            {
                Debug.Log((string)crystalPacks[id]); 
                PurchaseManager.Buy((string)crystalPacks[id]);
            };
            // Keeps the current enabled state and label and replaces only the click action.
            confirmDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(confirmDialog.PositiveButtonSettings.Enabled, confirmDialog.PositiveButtonSettings.Label, actionConfirmOK, "se_sys_menu_entr");
        }

        /// <summary>
        /// Entry point both for a buy press and for resuming after the age send succeeds.
        /// </summary>
        public void DialogSequenceAD(int id) {
            buyId = id;
            string carrier = (string)jsonData ["Carrier"];
            confirmDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(confirmDialog.PositiveButtonSettings.Enabled, confirmDialog.PositiveButtonSettings.Label, null, "se_sys_menu_entr");         //OKクリック後のアクションを削る

            // The confirm text and buy action are prepared first, so every path that ends at
            // confirmDialog buys this row.
            SendConfirmDataAD(id);
            if (ageLimit == 0)
            {
                confirmDialog.Show();
            }
            else if (ageLimit == 1)
            {
                // The age dialogs call back into this method with buyId once the age has been
                // sent.
                av1Dialog.Show();
            }
            else
            {
                if (ageLimit == 10 || ageLimit == 20)
                {
                    IList charaList = (IList)jsonData["charalist"];
                    IDictionary charaData = (IDictionary)charaList[id];
                    int amounts = int.Parse((string)charaData["amounts"]);
                    IDictionary ageLimitAmount = (IDictionary)jsonData["Age_Limit_Amount"];
                    // This starting cap is always replaced below, because ageLimit is 10 or 20
                    // here.
                    int ageAmount = 1000000000;
                    switch (ageLimit)
                    {
                    case 10:
                        ageAmount = int.Parse((string)ageLimitAmount["10"]);
                        Debug.Log("amounts, age limit amount : " + amounts + " " + ageLimitAmount["10"]);
                        break;
                    case 20:
                        ageAmount = int.Parse((string)ageLimitAmount["20"]);
                        Debug.Log("amounts, age limit amount : " + amounts + " " + ageLimitAmount["20"]);
                        break;
                    }
                    // Blocks the purchase when the pack amount plus Monthly_Amount exceeds the
                    // cap. For example, amounts 500 with a monthly 4800 against a cap of 5000
                    // gives 5300 > 5000, so limitOverDialog is shown.
                    if ((amounts + (int.Parse((string)jsonData["Monthly_Amount"]))) > ageAmount)
                    {
                        limitOverDialog.Show();
                        return;
                    }
                }
                // Reached for values such as 30, and for 10 or 20 when the cap check passes.
                confirmDialog.Show();
            }
        }

        /// <summary>
        /// Chooses the MonoBehaviour that hosts the ShopSendAge request: the controller's when
        /// available, otherwise this component. A missing one is only logged and still returned.
        /// </summary>
        private MonoBehaviour getMonoBehavior()
        {
            MonoBehaviour monoBehavior;
            if (Controller.IsAvailable)
            {
                monoBehavior = Controller.MonoBehaviour;
            }
            else
            {
                monoBehavior = this;
            }
            if (!monoBehavior)
            {
                Debug.Log("getMonoBehavior is null");
            }
            return monoBehavior;
        }
    }
}
