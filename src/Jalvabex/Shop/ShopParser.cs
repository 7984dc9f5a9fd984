/*
 * Builds the crystal shop screen from one server JSON response and runs the purchase dialogs.
 * Start flags the shop scene, prepares PurchaseManager and sends the "shop_top" request, which
 * Update polls until it finishes. jsonParse then fills labels, wires buttons, creates one prefab
 * per "charalist" entry and resizes the scroll content, and initDialog builds four alert dialogs.
 * Images for each entry are requested under the keys "chara{i}" and "crystal{i}" and a coroutine
 * assigns the sprites. A Buy tap runs DialogSequenceAD, which uses ageLimit to choose a direct
 * confirm, age verification or a limit-over notice; jsonData, charaPath and crystalPacks must be
 * filled by parsing before any of these steps run.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using MiniJSON;
using Jalvabex.Core;
using Jalvabex.Controllers;
using Jalvabex.Apps;

using System.Collections.Generic;
using Jalvabex.Shop.Api;
using Jalvabex.Battle;

using System;
using UnityEngine.Events;


namespace Jalvabex.Shop
{
    /// <summary>
    /// Lives on the shop scene object and keeps the parsed response, layout numbers and dialogs
    /// across frames, coroutines and button callbacks.
    /// </summary>
    public class ShopParser : MonoBehaviour
    {

        /// <summary>
        /// The age band chosen in the first verification dialog; each value pairs with one of the
        /// AGE_VAL_* strings that is sent to the server.
        /// </summary>
        public enum AGE_ID { Under_15 = 0, Under_18 = 1, Over_18 = 2 };

        //JSONを取得するURL
        private const string JSON_URL = "api/unity";

        /// <summary>
        /// Passed with JSON_URL to NetworkManager.GetUri in Start to build the address of the
        /// single "shop_top" request.
        /// </summary>
        private static readonly Dictionary<string, string> JSON_URL_PARAMS = new Dictionary<string, string>(){
            {"act1", "/item/shop/list"},
            {"act2", "/unity/shop"}
        };

        /// <summary>
        /// The deserialized response, written once in jsonParse and read again by the dialogs,
        /// confirm text and limit check, so none of those can run before parsing.
        /// </summary>
        private IDictionary jsonData = null;
        private bool isParseFinish = false;
        /// <summary>
        /// Object names ("chare" plus article_id) in charalist order; index i matches the request
        /// keys "chara{i}"/"crystal{i}" and crystalPacks[i].
        /// </summary>
        private ArrayList charaPath = null;
        /// <summary>
        /// The iab_product_id of each charalist entry, at the same index as charaPath; the confirm
        /// dialog's OK buys the product at the chosen index.
        /// </summary>
        private ArrayList crystalPacks = null;

        public float characterInterval = -149;
        /// <summary>
        /// initHeight, interval and PANEL_ADD set the blue panel height as count * interval +
        /// initHeight + PANEL_ADD; for 3 entries with PANEL_ADD 0 that is 3 * 148.9 + 315 = 761.7.
        /// </summary>
        public float initHeight = 315;
        public float interval = 148.9F;
        public float PANEL_ADD;
        /// <summary>
        /// Sent through ShopSendAge and then parsed into ageLimit; "10" and "20" match the two
        /// cases that run the monthly amount check in DialogSequenceAD, while "30" goes straight to
        /// the confirm dialog.
        /// </summary>
        public string AGE_VAL_U15 = "10";
        public string AGE_VAL_U18 = "20";
        public string AGE_VAL_O18 = "30";

        private const string BG_LIST_PATH = "bg_list_";

        /// <summary>
        /// Index of the entry last chosen, kept so a successful age send can rerun DialogSequenceAD
        /// for the same entry.
        /// </summary>
        private int buyId;
        private AGE_ID ageId;

        private bool isAvaillable = false;

        private GameObject characterElement = null;
         
        /// <summary>
        /// Scroll content heights for the two password layouts; for a currency that is not yen,
        /// SCROLL_HEIGHT_DIFF_EN is subtracted, so no password with another currency gives 1695 -
        /// 95 = 1600.
        /// </summary>
        private float SCROLL_HEIGHT_NO_PASSWORD = 1695f;
        private float SCROLL_HEIGHT_HAS_PASSWORD = 1515f;
        /// <summary>
        /// Position the FAQ button moves to when the yen-only payment buttons are hidden.
        /// </summary>
        private Vector2 FAQ_POS_EN = new Vector2(135f, -22f);
        private float SCROLL_HEIGHT_DIFF_EN = 95f;

        private AlertDialog av1Dialog;
        private AlertDialog av2Dialog;
        private AlertDialog confirmDialog;
        private AlertDialog limitOverDialog;
        /// <summary>
        /// The AGE_VAL_* string picked in the first age dialog, held until the second dialog's OK
        /// sends it.
        /// </summary>
        private string sendAge;
        private bool sendAgeFlg;
        /// <summary>
        /// Starts as the response's "Age_Limit" and is replaced by the sent age after verification:
        /// 0 opens the confirm dialog, 1 asks for an age, 10 or 20 checks the monthly amount, and
        /// any other value opens the confirm dialog.
        /// </summary>
        private int ageLimit;

        /// <summary>
        /// These three flags are reset in Start and set only from the response, so values set in
        /// the inspector do not survive into play.
        /// </summary>
        [SerializeField]
        private bool isValidFreeCrystalUpper = false;
        [SerializeField]
        private bool isValidFreeCrystalLower = false;
        [SerializeField]
        private bool isValidCrystalUpCp = false;

        /// <summary>
        /// Width of the strike line over the regular bonus text in campaign mode, chosen by the
        /// response's "Language"; languages not in the table use the default 130.
        /// </summary>
        private static readonly float STRIKE_LINE_WIDTH_DEFAULT = 130f;
        private static readonly Dictionary<string, float> STRIKE_LINE_WIDTH = new Dictionary<string, float>(){
            {"ja", 136f},
        {"en",121f},
        {"de",131f},
        {"fr",138f}};
        private float[] strikeLineWidthArray = { 136f, 121f, 131f, 138f};

        public GameObject ContentObj;
        public GameObject PanelBlueObj;
        public GameObject CrystalPackObj;
        public GameObject PasswordObj;
        public GameObject PaymentServicesObj;
        public GameObject SpecifiedCommercialObj;

        public GameObject FaqObj;
        public GameObject FreeCrystalUpperObj;
        public GameObject FreeCrystalLowerObj;

        public int BuyId { get { return buyId; } }
        public AGE_ID AgeId { get { return ageId; } }

        // Use this for initialization
        void Start()
        {
            // Clears the campaign flags so they end up true only when jsonParse reads "1" for
            // them.
            isValidFreeCrystalUpper = false;
            isValidFreeCrystalLower = false;
            isValidCrystalUpCp = false;

            // Cleared again in OnDestroy, so the flag is set only while this scene object exists.
            PurchaseManager.setShopSceneFlg(true);

            // The device back action goes to the home page, the same target as the on-screen Back
            // button.
            Controller.OnBackPressed += () => {
                Controller.LoadUrl(NetworkManager.GetUri("home/home", null, false), null, true);
            };
            // The matching EndProcessing call is made only in LoadImage, after every image request
            // has settled.
            Controller.StartProcessing();

            // The purchase system is initialized once per run, but its item list is rebuilt each
            // time the shop opens, before getPrice is called for each entry.
            if (!PurchaseManager.getInitializeFlg())
            {
                PurchaseManager.Initialize();
            }
            PurchaseManager.initializeItemList();

            //通信を開始
            string uri = NetworkManager.GetUri(JSON_URL, JSON_URL_PARAMS, false);
            // Keyed "shop_top" so Update can poll it; the last argument is the timeout given to
            // RequestHttp.
            NetworkManager.RequestHttp("shop_top", uri, null, 30);
            isAvaillable = true;
        }

        void OnDestroy()
        {
            PurchaseManager.setShopSceneFlg(false);
        }

        // Update is called once per frame
        void Update()
        {
            // Polls once per frame until the response is parsed; while the request is still in
            // progress no case matches and the next frame checks again.
            if (!isParseFinish)
            {
                switch (NetworkManager.CheckWwwAccessMode("shop_top"))
                {
                    case NetworkManager.Status.Finished:
                        string jsonCode = NetworkManager.GetWwwData("shop_top").text;
                        jsonParse(jsonCode);
                        Debug.Log(jsonCode);

                        // Dialog setup reads labels from jsonData, so it has to follow jsonParse.
                        initDialog();

                        // The request slot is released and isParseFinish stops further polling, so
                        // parsing happens once.
                        NetworkManager.ResetRequest("shop_top");
                        isParseFinish = true;
                        break;
                    case NetworkManager.Status.TimeOut:
                        Controller.OnError(Controller.ErrorType.NetworkTimeOut, null);
                        return;
                    case NetworkManager.Status.Error:
                        Controller.OnError(Controller.ErrorType.NetworkCommunication, null);
                        return;
                }
            }
        }

        /**
         * jsonをパースする
         **/
        private void jsonParse(string jsonCode)
        {
            // MiniJSON yields integers as long, which is why "code" is unboxed as long; any code
            // other than 200 reports a communication error and leaves the screen unfilled.
            jsonData = (IDictionary)Json.Deserialize(jsonCode);
            long result = (long)jsonData["code"];
            if (result != 200)
            {
                Controller.OnError(Controller.ErrorType.NetworkCommunication, null);
                return;
            }

            Debug.Log((string)jsonData["Age_Limit"]);
            // The limit arrives as a string, and int.Parse throws if it is not a plain integer.
            ageLimit = int.Parse((string)jsonData["Age_Limit"]);
            Debug.Log(ageLimit);

            // The currency counts as yen when it equals "￥" or "JPY" or its first character has
            // code 165; an empty currency leaves charCode at 0, so only the string comparisons can
            // match.
            var currency = SystemData.GetInitialCurrency();
            char[] currencyTest = currency.ToCharArray();

            int charCode = 0;
            if (currencyTest.Length > 0)
            {
                charCode = currencyTest[0];
            }

            bool isValidJpy = (currency == "￥" || currency == "JPY" || charCode == 165);

            // Each campaign flag turns on only when its key exists and its value is exactly "1";
            // otherwise it keeps the false set in Start.
            if (jsonData.Contains("is_valid_free_crystal_upper"))
            {
                isValidFreeCrystalUpper = (((string)jsonData["is_valid_free_crystal_upper"]) == "1") ? true : false;
            }
            if (jsonData.Contains("is_valid_free_crystal_lower"))
            {
                isValidFreeCrystalLower = (((string)jsonData["is_valid_free_crystal_lower"]) == "1") ? true : false;
            }
            if (jsonData.Contains("is_valid_crystal_up_cp"))
            {
                isValidCrystalUpCp = (((string)jsonData["is_valid_crystal_up_cp"]) == "1") ? true : false;
            }

            BattleUtil.PlaySound(jsonData["swc_bgm"].ToString(), BattleUtil.SOUND_TYPE.OTHER, false);

            // Runs after the campaign flags are read, because it picks the campaign prefab from
            // isValidCrystalUpCp, and before SetCrystalUpCp, which needs charaPath filled.
            characterInstantiate();

            GameObject.Find("Title/Label").GetComponent<Text>().text = (string)jsonData["Shop_Label"];
            GameObject.Find("TermsOfUse/Body/Text").GetComponent<Text>().text = (string)jsonData["Terms_Of_Use_Label"];
            GameObject.Find("PurchaseHistory/Body/Text").GetComponent<Text>().text = (string)jsonData["Purchase_History_Label"];
            // Joins the two values with ": " using their string form, so numeric values work as
            // well as strings.
            GameObject.Find("Text_Crystal_Num").GetComponent<Text>().text = jsonData["You_Have"] + ": " + jsonData["Crystal_Num"];
            CrystalPackObj.transform.FindChild("Label").GetComponent<Text>().text = (string)jsonData["Title_Sub_Crystal_Packs_Label"];
            GameObject.Find("Text_Earn_More_Crystals").GetComponent<Text>().text = (string)jsonData["Earn_More_Crystals_Label"] + "\n" + jsonData["Crystal_Prices_May_Change"].ToString();

            // The terms page gets the currency and locale as parameters; the lambda captures the
            // local currency read above.
            GameObject.Find("TermsOfUse").GetComponent<Button>().onClick.AddListener(() =>
            {
                string act = "help/termsof_use";
                Dictionary<string, string> urlParams = new Dictionary<string, string>();
                urlParams.Add("skip", "true");
                urlParams.Add("cur", currency);
                urlParams.Add("sub_ln", SystemData.GetLocale());

                Controller.LoadUrl(NetworkManager.GetUri(act, urlParams, false), null, true);
            });

            GameObject.Find("PurchaseHistory").GetComponent<Button>().onClick.AddListener(() =>
            {
                Controller.LoadUrl(NetworkManager.GetUri("item/shop/buy_history", null, false), null, true);
            });

            // Yen users get the payment-services and specified-commercial buttons, the second
            // opening an external URL from the response; for other currencies both are hidden and
            // the FAQ button moves up to FAQ_POS_EN.
            if (isValidJpy)
            {
                PaymentServicesObj.transform.FindChild("Text").GetComponent<Text>().text = (string)jsonData["PaymentServices"];
                SpecifiedCommercialObj.transform.FindChild("Text").GetComponent<Text>().text = (string)jsonData["SpecifiedCommercial"];

                PaymentServicesObj.GetComponent<Button>().onClick.AddListener(() =>
                {
                    Controller.LoadUrl(NetworkManager.GetUri("help/japan_rule", null, false), null, true);
                });
                SpecifiedCommercialObj.GetComponent<Button>().onClick.AddListener(() =>
                {
                    Application.OpenURL(jsonData["SpecifiedCommercialUrl"].ToString());
                });
            }
            else
            {
                PaymentServicesObj.SetActive(false);
                SpecifiedCommercialObj.SetActive(false);

                FaqObj.GetComponent<RectTransform>().anchoredPosition = FAQ_POS_EN;
            }

            FaqObj.GetComponent<Button>().onClick.AddListener(() =>
            {
                Controller.LoadUrl(NetworkManager.GetUri("help/detail?id=faq_sub", null, false), null, true);
            });

            // Only the exact string "0" means no password; any other value counts as having one.
            bool hasPassword = ((string)jsonData["Has_Password"] == "0") ? false : true;

            if (hasPassword)
            {
                RectTransform passwordArea = PasswordObj.GetComponent<RectTransform>();
                RectTransform bluepanel = PanelBlueObj.GetComponent<RectTransform>();

                // With a password the registration block is hidden, and the blue panel shrinks by
                // the block's anchored y before the scroll height is set.
                bluepanel.sizeDelta -= new Vector2(0, passwordArea.anchoredPosition.y);
                passwordArea.gameObject.SetActive(false);
                // Content width is fixed at 320, and the height comes from the password and
                // currency case.
                ContentObj.GetComponent<RectTransform>().sizeDelta = new Vector2(320, (isValidJpy) ? SCROLL_HEIGHT_HAS_PASSWORD : SCROLL_HEIGHT_HAS_PASSWORD - SCROLL_HEIGHT_DIFF_EN);
            }
            else
            {
                // Without a password the registration block stays visible, filled with its texts
                // and a button that opens the password form.
                PasswordObj.transform.FindChild("Text_Register_Password").GetComponent<Text>().text = (string)jsonData["Register_Password"];
                PasswordObj.transform.FindChild("Text_Info1").GetComponent<Text>().text = (string)jsonData["Info_Create_Password1"];
                PasswordObj.transform.FindChild("Text_Info2").GetComponent<Text>().text = (string)jsonData["Info_Create_Password2"];
                PasswordObj.transform.FindChild("Text_Create_Password").GetComponent<Text>().text = (string)jsonData["Password_Txt_Not_Created"];
                PasswordObj.transform.FindChild("PasswordRegister").GetComponent<Button>().onClick.AddListener(() =>
                {
                    Controller.LoadUrl(NetworkManager.GetUri("user/password_form", null, true), null, true);
                });
                GameObject.Find("PasswordRegister/Body/Text").GetComponent<Text>().text = (string)jsonData["Register_Button_Label"];
                ContentObj.GetComponent<RectTransform>().sizeDelta = new Vector2(320, (isValidJpy) ? SCROLL_HEIGHT_NO_PASSWORD : SCROLL_HEIGHT_NO_PASSWORD - SCROLL_HEIGHT_DIFF_EN);
            }

            GameObject.Find("Back/Text").GetComponent<Text>().text = (string)jsonData["Back_Button_Label"];
            GameObject.Find("Back").GetComponent<Button>().onClick.AddListener(() =>
            {
                Controller.LoadUrl(NetworkManager.GetUri("home/home", null, false), null, true);
            });

            FaqObj.transform.FindChild("Text").GetComponent<Text>().text = (string)jsonData["Faq"];

            // Both calls add to the sizes assigned above, so they must come after those
            // assignments or their extra height would be overwritten.
            SetFreeCrystal();
            SetCrystalUpCp();
        }

        /// <summary>
        /// Shows or hides the upper and lower free-crystal banners and adds each visible banner's
        /// height to the scroll content and blue panel.
        /// </summary>
        private void SetFreeCrystal()
        {
            // Heights added for each visible banner; the upper one also pushes the crystal pack
            // list down by the same 201.
            float upperYAdd = 201f;
            float lowerYAdd = 205f;

            if (isValidFreeCrystalUpper)
            {
                // A missing title shows as empty text; the explanation and button texts are always
                // read from the same keys.
                if (jsonData.Contains("free_crystal_title"))
                {
                    FreeCrystalUpperObj.transform.Find("Title/Label").GetComponent<Text>().text = (string)jsonData["free_crystal_title"];
                }
                else
                {
                    FreeCrystalUpperObj.transform.Find("Title/Label").GetComponent<Text>().text = String.Empty;
                }

                if (jsonData.Contains("free_crystal_explain_text"))
                {
                    FreeCrystalUpperObj.transform.Find("Text").GetComponent<Text>().text = (string)jsonData["free_crystal_explain_text"];
                }
                else
                {
                    FreeCrystalUpperObj.transform.Find("Text").GetComponent<Text>().text = (string)jsonData["free_crystal_explain_text"];
                }

                if (jsonData.Contains("free_crystal_button_text"))
                {
                    FreeCrystalUpperObj.transform.Find("Button/Body/Text").GetComponent<Text>().text = (string)jsonData["free_crystal_button_text"];
                }
                else
                {
                    FreeCrystalUpperObj.transform.Find("Button/Body/Text").GetComponent<Text>().text = (string)jsonData["free_crystal_button_text"];
                }

                // Both banner buttons only write a log entry.
                FreeCrystalUpperObj.transform.FindChild("Button").GetComponent<Button>().onClick.AddListener(() =>
                {
                    Debug.Log("Free Crystal Upper");
                });

                CrystalPackObj.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, -upperYAdd);
                ContentObj.GetComponent<RectTransform>().sizeDelta += new Vector2(0, upperYAdd);
                PanelBlueObj.GetComponent<RectTransform>().sizeDelta += new Vector2(0, upperYAdd);
            }
            else
            {
                FreeCrystalUpperObj.SetActive(false);
            }

            if (isValidFreeCrystalLower)
            {
                if (jsonData.Contains("free_crystal_title"))
                {
                    FreeCrystalLowerObj.transform.Find("Title/Label").GetComponent<Text>().text = (string)jsonData["free_crystal_title"];
                }
                else
                {
                    FreeCrystalLowerObj.transform.Find("Title/Label").GetComponent<Text>().text = String.Empty;
                }

                if (jsonData.Contains("free_crystal_explain_text"))
                {
                    FreeCrystalLowerObj.transform.Find("Text").GetComponent<Text>().text = (string)jsonData["free_crystal_explain_text"];
                }
                else
                {
                    FreeCrystalLowerObj.transform.Find("Text").GetComponent<Text>().text = (string)jsonData["free_crystal_explain_text"];
                }

                if (jsonData.Contains("free_crystal_button_text"))
                {
                    FreeCrystalLowerObj.transform.Find("Button/Body/Text").GetComponent<Text>().text = (string)jsonData["free_crystal_button_text"];
                }
                else
                {
                    FreeCrystalLowerObj.transform.Find("Button/Body/Text").GetComponent<Text>().text = (string)jsonData["free_crystal_button_text"];
                }

                FreeCrystalLowerObj.transform.FindChild("Button").GetComponent<Button>().onClick.AddListener(() =>
                {
                    Debug.Log("Free Crystal Lower");
                });

                ContentObj.GetComponent<RectTransform>().sizeDelta += new Vector2(0, lowerYAdd);
                PanelBlueObj.GetComponent<RectTransform>().sizeDelta += new Vector2(0, lowerYAdd);

                // PasswordObj is still active only when no password exists, so only the visible
                // registration block moves up by 205.
                if (PasswordObj != null && PasswordObj.activeInHierarchy)
                {
                    PasswordObj.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, lowerYAdd);
                }
            }
            else
            {
                FreeCrystalLowerObj.SetActive(false);
            }
        }

        /// <summary>
        /// In campaign mode nudges the character list down 10 and the password block down 4, and
        /// grows the layout because the campaign prefab is taller.
        /// </summary>
        private void SetCrystalUpCp()
        {
            if (isValidCrystalUpCp)
            {
                GameObject.Find("Panel/CrystalPack/Character").GetComponent<RectTransform>().anchoredPosition += new Vector2(0, -10f);
                PasswordObj.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, -4f);

                // Subtracting a negative value grows the sizes: with 4 entries the content gains
                // 19 * 4 + 10 = 86 and the blue panel 76. charaPath must already be filled by
                // characterInstantiate.
                ContentObj.GetComponent<RectTransform>().sizeDelta -= new Vector2(0, -19f * charaPath.Count - 10f);
                PanelBlueObj.GetComponent<RectTransform>().sizeDelta -= new Vector2(0, -19f * charaPath.Count);
            }
        }

        /**
         * キャラクター分PrefabをInstantiate
         */
        private void characterInstantiate()
        {
            int tempIndex = 0;
            String imgUri = null;
            // Each charalist element is a dictionary; its fields supply the texts, product id and
            // image paths of one entry.
            IList charalist = (IList)jsonData["charalist"];
            GameObject parentObj = CrystalPackObj.transform.FindChild("Character").gameObject;
            GameObject element = null;
            imgUri = NetworkManager.GetBaseServer(false) + "img/";
            // キャラクター毎のBG画像のパスを格納しておく
            charaPath = new ArrayList();
            // クリスタル毎のパスを格納しておく
            crystalPacks = new ArrayList();

            foreach (IDictionary item in charalist)
            {
                // Later GameObject.Find lookups use this name as a path prefix, so each entry
                // needs a distinct article_id to get its own texts and images.
                string charId = "chare" + item["article_id"];
                Debug.Log(charId);
                charaPath.Add(charId);
                // iab_product_idを取得
                crystalPacks.Add(item["iab_product_id"]);

                if (isValidCrystalUpCp)
                {
                    // Campaign mode uses a separate prefab that has the extra campaign text and
                    // strike line.
                    characterElement = Resources.Load("Prefab/Shop/ShopCharacterCp") as GameObject;
                }
                else
                {
                    characterElement = Resources.Load("Prefab/Shop/ShopCharacter") as GameObject;
                }

                element = Instantiate(characterElement) as GameObject;

                element.name = charId;
                RectTransform r = element.GetComponent<RectTransform>();
                // Assigning transform.parent keeps the world scale, so the local scale is reset to
                // 1 after reparenting.
                element.transform.parent = parentObj.transform;
                r.localScale = new Vector3(1, 1, 1);
                r.FindChild("Buy/Body/Text").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

                GameObject.Find(charId + "/Text_Title").GetComponent<Text>().text = (string)item["name"];
                // Rich text showing the amount in lime, then the regular free bonus on a second
                // line in parentheses.
                GameObject.Find(charId + "/Text_CrystalPack1").GetComponent<Text>().text = (string)jsonData["Set_Of_Label"] + " <color=lime>" + (string)item["amounts"] + "</color>\n (+" + (string)item["free_amounts"] + " " + (string)jsonData["Free_Crystals"] + ")";
                GameObject.Find(charId + "/Text_CrystalPack2").GetComponent<Text>().text = (string)item["description"];

                #region UPCP

                Debug.Log("lang " + jsonData["Language"].ToString());

                if (isValidCrystalUpCp)
                {
                    // When a campaign bonus exists it is shown in Text_CrystalPack3, and a strike
                    // line is sized over the regular bonus: language width plus 7 per extra digit
                    // of free_amounts, so "en" with "150" gives 121 + 7 * 2 = 135. Without one,
                    // both the line and the campaign text are hidden.
                    if (item.Contains("free_amounts_cp"))
                    {
                        GameObject.Find(charId + "/Text_CrystalPack3").GetComponent<Text>().text = " (+" + (string)item["free_amounts_cp"] + " " + (string)jsonData["Free_Crystals"] + ")";
                        float x = STRIKE_LINE_WIDTH_DEFAULT;
                        if (STRIKE_LINE_WIDTH.ContainsKey(jsonData["Language"].ToString()))
                        {
                            x = STRIKE_LINE_WIDTH[jsonData["Language"].ToString()];
                        }
                        RectTransform rect = GameObject.Find(charId + "/Text_CrystalPack1/StrikeLine").GetComponent<RectTransform>();
                        rect.sizeDelta = new Vector2(x + 7 * (item["free_amounts"].ToString().Length - 1), 1);
                    }
                    else
                    {
                        GameObject.Find(charId + "/Text_CrystalPack1/StrikeLine").SetActive(false);
                        GameObject.Find(charId + "/Text_CrystalPack3").SetActive(false);
                    }
                }

                #endregion

                GameObject.Find(charId + "/Buy/Body/Text").GetComponent<Text>().text = (string)jsonData["Buy_Crystals_Label"];

                // The price string comes from the purchase system, looked up by this entry's
                // product id.
                string price = PurchaseManager.getPrice((string)item["iab_product_id"]);

                GameObject.Find(charId + "/Text_Price").GetComponent<Text>().text = price;

                // A copy made inside the loop, so each Buy button keeps its own index; capturing
                // tempIndex would give every button its final value.
                int tempIndex2 = tempIndex;
                element.transform.FindChild("Buy").GetComponent<Button>().onClick.AddListener(() =>
                {
                    DialogSequenceAD(tempIndex2);
                });


                // The first 8 characters of bg_class are dropped to form the file name; a value
                // shorter than 8 characters makes Remove throw.
                string bgClass = (string)item["bg_class"];
                bgClass = bgClass.Remove(0, 8);
                // Both images use index keys that LoadImage polls; background from
                // img/shop/bg_list_<rest>.png and crystal from img/<image_url>_s.png.
                NetworkManager.RequestHttp("chara" + tempIndex, imgUri + "shop/" + BG_LIST_PATH + bgClass + ".png", null, 30);
                NetworkManager.RequestHttp("crystal" + tempIndex, imgUri + item["image_url"] + "_s.png", null, 30);

                tempIndex++;   //現在のkey取得
            }

            // Started after every request is queued; the coroutine reads the entry count from
            // charaPath.
            StartCoroutine(LoadImage());

            Vector2 size = PanelBlueObj.GetComponent<RectTransform>().sizeDelta;
            // Panel height follows the entry count; only the width is kept from the current size.
            PanelBlueObj.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, charalist.Count * interval + initHeight + PANEL_ADD);

        }

        /// <summary>
        /// Polls the two image requests of every entry each 0.1 s, sets a sprite for each one that
        /// finishes, and ends processing once all of them are done.
        /// </summary>
        private IEnumerator LoadImage()
        {
            // count grows by one for each request seen in Finished, TimeOut or Error, and each
            // request is reset right after it is handled.
            int count = 0;
            int size = charaPath.Count;
            while (true)
            {
                for (int i = 0; i < size; i++)
                {
                    // Access means still loading, so the key is skipped this pass; a timeout or
                    // error is counted without a sprite, so the prefab keeps its default image.
                    if (NetworkManager.CheckWwwAccessMode("chara" + i) != NetworkManager.Status.Access)
                    {

                        switch (NetworkManager.CheckWwwAccessMode("chara" + i))
                        {
                            case NetworkManager.Status.Finished:
                                WWW www = NetworkManager.GetWwwData("chara" + i);
                                // The sprite covers the whole texture with its pivot at the
                                // bottom-left corner.
                                GameObject.Find(charaPath[i] + "/Image_Character").GetComponent<Image>().sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
                                NetworkManager.ResetRequest("chara" + i);
                                count++;
                                break;
                            case NetworkManager.Status.TimeOut:
                                NetworkManager.ResetRequest("chara" + i);
                                count++;
                                break;
                            case NetworkManager.Status.Error:
                                NetworkManager.ResetRequest("chara" + i);
                                count++;
                                break;
                        }
                    }
                    if (NetworkManager.CheckWwwAccessMode("crystal" + i) != NetworkManager.Status.Access)
                    {

                        switch (NetworkManager.CheckWwwAccessMode("crystal" + i))
                        {
                            case NetworkManager.Status.Finished:
                                WWW www = NetworkManager.GetWwwData("crystal" + i);
                                GameObject.Find(charaPath[i] + "/Image_Crystal").GetComponent<Image>().sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
                                NetworkManager.ResetRequest("crystal" + i);
                                count++;
                                break;
                            case NetworkManager.Status.TimeOut:
                                NetworkManager.ResetRequest("crystal" + i);
                                count++;
                                break;
                            case NetworkManager.Status.Error:
                                NetworkManager.ResetRequest("crystal" + i);
                                count++;
                                break;
                        }
                    }
                }
                // Stops once two results per entry are counted; with no entries size is 0, so the
                // first pass ends processing immediately.
                if (count >= size * 2)
                {
                    Controller.EndProcessing();
                    break;
                }
                yield return new WaitForSeconds(0.1f);
            }
        }

        /**
         *  初期化処理
         **/
        private void initDialog()
        {
            // Builds the four dialogs once after parsing; their texts come from jsonData and they
            // are shown later by DialogSequenceAD and the button callbacks.
            Debug.Log("initDialog");
            av1Dialog = AlertDialog.Create();
            av2Dialog = AlertDialog.Create();
            confirmDialog = AlertDialog.Create();
            limitOverDialog = AlertDialog.Create();

            // Both age dialogs share one title: the first asks for the age band and the second
            // confirms it.
            av2Dialog.Title = av1Dialog.Title = (string)jsonData["Age_Verification_Label"];
            confirmDialog.Title = (string)jsonData["Confirm_Label"];
            limitOverDialog.Title = (string)jsonData["Age_Verification_Exceed_Limit_Label"];

            av1Dialog.Detail = (string)jsonData["Age_Verification_Details_Text"];
            av1Dialog.ButtonsOrientation = AlertDialog.ButtonsOrientationType.Vertical;
            av1Dialog.CloseButtonEnabled = true;
            // Each button of the first dialog records its AGE_VAL_* string and opens the second
            // dialog with the text for that band.
            System.Action onPositive = () =>
            {
                sendAge = AGE_VAL_U15;
                SendAgeVerification2DataAD(AGE_ID.Under_15);
            };
            System.Action onNeutral = () =>
            {
                sendAge = AGE_VAL_U18;
                SendAgeVerification2DataAD(AGE_ID.Under_18);
            };
            System.Action onNegative = () =>
            {
                sendAge = AGE_VAL_O18;
                SendAgeVerification2DataAD(AGE_ID.Over_18);
            };

            av1Dialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["Age_Verification_15_Under"], onPositive, "se_sys_menu_entr", new Color32(116, 255, 21, 255));
            av1Dialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["Age_Verification_18_Under"], onNeutral, "se_sys_menu_entr", new Color32(116, 255, 21, 255));
            av1Dialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["Age_Verification_18_Older"], onNegative, "se_sys_menu_entr", new Color32(116, 255, 21, 255));

            // Starting text with "<br>" removed; SendAgeVerification2DataAD replaces it before the
            // dialog is shown.
            av2Dialog.Detail = jsonData["Age_Verification_Details_Text"].ToString().Replace("<br>", string.Empty);

            // OK sends the stored age; on success ageLimit becomes that age, so the rerun of
            // DialogSequenceAD skips the age dialogs. For example the under-18 button sends "20",
            // ageLimit becomes 20 and the monthly amount check runs.
            System.Action onPositive2 = () =>
            {
                ShopSendAge.Execute(sendAge, () =>
                {
                    sendAgeFlg = true;
                    ageLimit = int.Parse(sendAge);
                    DialogSequenceAD(buyId);
                });
            };

            av2Dialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["OK_Button_Label"], onPositive2, "se_sys_menu_entr", new Color32(116, 255, 21, 255));
            av2Dialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false);
            av2Dialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["Cancel_Button_Label"]);
            av2Dialog.CloseButtonEnabled = true;

            // The OK action is empty here; DialogSequenceAD and SendConfirmDataAD set it for each
            // purchase.
            confirmDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["OK_Button_Label"], null, "se_sys_menu_entr", new Color32(116, 255, 21, 255));
            confirmDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false);
            confirmDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["Cancel_Button_Label"]);

            limitOverDialog.Detail = (string)jsonData["Age_Verification_Cannnot_Purchase_Label_Text"];

            // The limit-over notice only has an OK button, which closes it.
            System.Action onPositive4 = () =>
            {
                limitOverDialog.Hide();
            };
            limitOverDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, (string)jsonData["OK_Button_Label"], onPositive4, "se_sys_menu_entr", new Color32(116, 255, 21, 255));
            limitOverDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false);
            limitOverDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(false);
        }

        /// <summary>
        /// Stores the band, fills the second dialog with its text without "&lt;br&gt;", and swaps
        /// the first dialog for the second.
        /// </summary>
        public void SendAgeVerification2DataAD(AGE_ID id)
        {
            string strDetail = string.Empty;
            ageId = id;

            switch (id)
            {
                case AGE_ID.Under_15:
                    strDetail = (string)jsonData["Age_Verification_15_Under_Text"];
                    break;
                case AGE_ID.Under_18:
                    strDetail = (string)jsonData["Age_Verification_18_Under_Text"];
                    break;
                case AGE_ID.Over_18:
                    strDetail = (string)jsonData["Age_Verification_18_Older_Text"];
                    break;
                default:
                    Debug.Log("Invalid value is assigned!! at SendAgeVerification2Data(AGE_ID)");
                    break;
            }

            av2Dialog.Detail = strDetail.Replace("<br>", string.Empty);
            av1Dialog.Hide();
            av2Dialog.Show();
        }

        /// <summary>
        /// Sets the confirm text for entry id and points its OK button at that entry's product; for
        /// a Language other than "en" or "ja" the text is left unchanged.
        /// </summary>
        public void SendConfirmDataAD(int id)
        {

            Debug.Log(id);
            string lang = (string)jsonData["Language"];

            // English: the text between "to " and "?" is removed, everything after "?" is dropped,
            // and the name goes before "?". "Pay to shop?x" becomes "Pay to ?", then "Pay to
            // Knight?". The label must contain "to" before "?" or Remove throws.
            if (lang == "en")
            {
                string concatName = (string)jsonData["Confirm_Pay_Label"];

                //"to"と”?”の間を消す
                int inserttop = concatName.IndexOf("to") + 3;                                   //toの一文字後ろから
                int num = (concatName.IndexOf("?") - concatName.IndexOf("to") - 3);     //"?"から”to”の位置分と"to "の3を消す
                concatName = concatName.Remove(inserttop, num);                                        //消す
                //?より後ろを消す
                concatName = concatName.Remove(concatName.IndexOf("?") + 1);                    //?まで以外を消す

                IList charalist = (IList)jsonData["charalist"];
                IDictionary item = (IDictionary)charalist[id];
                concatName = concatName.Insert(concatName.IndexOf("?"), (string)item["name"]); //?の前にキャラ名を挿入
                confirmDialog.Detail = concatName;
            }
            else if (lang == "ja")
            {
                // Japanese: everything from "<div>" through the end of "</span>" (7 characters) is
                // removed, text after the full-width "？" is dropped, and the name is put first.
                // "<div>a</span>b？c" becomes "b？c", then "b？", then the name followed by "b？".
                string concatName = (string)jsonData["Confirm_Pay_Label"];

                int cutstart = concatName.IndexOf("<div>");
                int cutend = concatName.IndexOf("</span>") + 7 - concatName.IndexOf("<div>");
                concatName = concatName.Remove(cutstart, cutend);
                concatName = concatName.Remove(concatName.IndexOf("？") + 1);

                IList charalist = (IList)jsonData["charalist"];
                IDictionary item = (IDictionary)charalist[id];
                concatName = concatName.Insert(0, (string)item["name"]);

                confirmDialog.Detail = concatName;
            }

            // The action captures id, so OK buys the product stored at the same index as the
            // selected entry.
            System.Action onPositive = () =>
            {
                Debug.Log((string)crystalPacks[id]);
                PurchaseManager.Buy((string)crystalPacks[id]);
            };
            // Keeps the button's enabled state and label and swaps in the purchase action.
            confirmDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(confirmDialog.PositiveButtonSettings.Enabled, confirmDialog.PositiveButtonSettings.Label, onPositive);
        }


        /// <summary>
        /// Entry point of a Buy tap: records the index, prepares the confirm dialog for it and
        /// opens a dialog chosen by ageLimit.
        /// </summary>
        public void DialogSequenceAD(int id)
        {
            buyId = id;
            string carrier = (string)jsonData["Carrier"];
            // Clears any OK action left from an earlier entry before SendConfirmDataAD sets the
            // one for this entry.
            confirmDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(confirmDialog.PositiveButtonSettings.Enabled, confirmDialog.PositiveButtonSettings.Label);
            SendConfirmDataAD(id);

            if (ageLimit == 0)
            {
                confirmDialog.Show();

            }
            else if (ageLimit == 1)
            {
                av1Dialog.Show();
            }
            else
            {
                // Only the bands "10" and "20" have a cap; the response's Age_Limit_Amount is
                // keyed by the same strings.
                if (ageLimit == 10 || ageLimit == 20)
                {
                    IList charalist = (IList)jsonData["charalist"];
                    IDictionary item = (IDictionary)charalist[id];

                    int selectCrystalAmount = int.Parse((string)item["amounts"]);

                    IDictionary ageLimitAmount = (IDictionary)jsonData["Age_Limit_Amount"];
                    int amountLimit = 1000000000;

                    switch (ageLimit)
                    {
                        case 10:
                            amountLimit = int.Parse((string)ageLimitAmount["10"]);
                            Debug.Log("amounts, age limit amount : " + selectCrystalAmount + " " + ageLimitAmount["10"]);
                            break;
                        case 20:
                            amountLimit = int.Parse((string)ageLimitAmount["20"]);
                            Debug.Log("amounts, age limit amount : " + selectCrystalAmount + " " + ageLimitAmount["20"]);
                            break;
                    }

                    int monthAmount = int.Parse((string)jsonData["Monthly_Amount"]);

                    // The purchase is refused when this pack plus the month's total would go over
                    // the cap: with a cap of 5000 and 4200 spent, a 1000 pack gives 5200 and the
                    // notice, while an 800 pack gives exactly 5000 and is allowed.
                    if (selectCrystalAmount + monthAmount > amountLimit)
                    {
                        limitOverDialog.Show();
                        return;
                    }
                }

                confirmDialog.Show();
            }
        }
    }
}
