/*
 * Drives in-app purchases through IabPlugin, using a persistent MonoBehaviour created by
 * Initialize, whose GameObject is passed to IabPlugin.IabInit. CallBack parses JSON result
 * messages: a successful GetCurrency result sets responseFlg, which Buy requires, and purchase
 * results store an article id and start ShopAcceptSignature. Finish later opens the result page
 * for that id. Result codes end in callbackExec, which maps them to localized error dialogs only
 * while the shop scene flag is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using AOT;
using System;

public class PurchaseManager:MonoBehaviour
{
	public delegate void Callback(string str);
	
	const string GET_CURRENCY_PRODCT_ID_FOR_IAP = "jp.example.app.item.crystal_100";
	const string GET_CURRENCY_PRODCT_ID_FOR_IAB = "crystal_pack_a";
	const string IAB_PUBLICK_KEY = "YOUR_IAB_PUBLIC_KEY";

	/// <summary>
	/// Created once by Initialize and kept across scene loads; getMonoBehavior also falls back to
	/// it.
	/// </summary>
	static PurchaseManager managerInstance;
	static string callBackUrl = "item/shop/result_crystal.php";
	static Dictionary<long,string> errorTable;
	static string purchaseItemId;
	/// <summary>
	/// Article id of the last accepted purchase, cleared by Finish, with the empty string meaning
	/// nothing is pending. It is null until Initialize runs, so calling Finish earlier throws.
	/// </summary>
	static string articleId;
	static AlertDialog errorDialog;
	/// <summary>
	/// Maps product id to price text; filled once by SetIabUsdItemList and read by SendAdData.
	/// </summary>
	static Dictionary<string, string> iabUsdItemList;
	static bool initializeFlg;
	static bool shopSceneFlg;
	/// <summary>
	/// Set only by a successful GetCurrency callback; until then Buy refuses with code 1011.
	/// </summary>
	static bool responseFlg;

	public static void setShopSceneFlg(bool flg)
	{
		shopSceneFlg = flg;
	}
	
	public static void Initialize() {
		DebugEx.Log ("PurchaseManager:function => Initialize");
		// Only object creation is guarded; plugin init, billing setup and the currency query run
		// again on every call.
		if (managerInstance == null) {
			managerInstance = new GameObject ("PurchaseManager").AddComponent<PurchaseManager> ();
			DontDestroyOnLoad (managerInstance.gameObject);
			iabUsdItemList = new Dictionary<string, string> ();
			articleId = String.Empty;
		}
		IabPlugin.Instance.Init ();
		IabPlugin.IabInit (IAB_PUBLICK_KEY, managerInstance.gameObject);
		IabPlugin.GetCurrency (GET_CURRENCY_PRODCT_ID_FOR_IAB);
	}
	
	public static bool getInitializeFlg()
	{
		return initializeFlg;
	}

	public static void Dealloc() {}

	public static void initializeItemList() {

		DebugEx.Log ("PurchaseManager:function => initializeItemList");
		ShopGetIabItemInfo.Execute (getMonoBehavior(), string.Empty);
	}
	
	public static void Buy(string itemId) {
		
		DebugEx.Log ("PurchaseManager:function => Buy");

		// Code 1011 shows the no-response message, only while the shop scene flag is set.
		// Otherwise StartProcessing below is balanced by EndProcessing in callbackExec or in a
		// failed BuyItem result.
		if (!responseFlg) {
			callbackExec(1011L);
			return;
		}

		BaseSystem.StartProcessing ();
		purchaseItemId = itemId;
		IabPlugin.Purchase(purchaseItemId);
		DebugEx.Log(purchaseItemId);
	}
	
	public static void Consume(string productId) {		
		IabPlugin.Consume(productId);
	}

	public static void SendAdData(string productId, string currency = "", string price = "")
	{
		string currencyType = "USD";
		// The price comes from iabUsdItemList, so an unlisted product throws KeyNotFoundException;
		// the currency sent is always USD.
		string itemPrice = iabUsdItemList[productId];
		
		AdPluginManager.Purchase (SystemData.stopAd (), currencyType, itemPrice, SystemData.GetUserId ());
	}
	
	public static void SetIabUsdItemList(IList src){
		int srcCount = ((ICollection)src).Count;
		int dstCount = iabUsdItemList.Count;

		// Fills only when the source has rows and the dictionary is still empty, so the first
		// non-empty list wins. Each row needs string iab_product_id and price values, and a
		// repeated product id throws ArgumentException.
		if (srcCount > 0 && dstCount == 0) {
			foreach (IDictionary obj in src) {
				iabUsdItemList.Add ((string)obj ["iab_product_id"], (string)obj ["price"]);
			}
		}
	}

	public static void Finish() {
		DebugEx.Log ("PurchaseManager:function => Finish");
		// Does nothing unless a purchase stored an article id. The id is appended unescaped before
		// GetUri adds the session parameters, and it is cleared once LoadUrl has been called.
		if(!articleId.Equals (String.Empty)) {
			string uri = callBackUrl + "?article_id=" + articleId;
			string url = NetworkManager.GetUri(uri);
			BaseSystem.LoadUrl(url);
			articleId = string.Empty;
		}
	}

	public static void ErrorDialog(long numReturn = 0) {
		// The default 0 is one of the codes callbackExec ignores, so a call without a code shows
		// nothing.
		callbackExec (numReturn);
	}

	//アイテム価格取得（UI表示用）
	public static string getPrice(string productId){
		DebugEx.Log ("PurchaseManager:function => getPrice");
		
		string price = string.Empty;
		price = IabPlugin.GetPrice (productId);
		return price;
	}
		
	//金額通貨取得（UI表示用）
	public static void GetCurrency() {
		
		DebugEx.Log ("PurchaseManager:function => GetCurrency");
		IabPlugin.GetCurrency (GET_CURRENCY_PRODCT_ID_FOR_IAB);
	}

	/*
	 * GooglePlay Proxy
	 */
	
	public void CallBack(string str) {
		
		// The payload must hold function, return and result, and a missing key throws; return is
		// cast to long. Branches are tested in turn, and every call that reaches the end goes
		// through callbackExec, so a success code such as 0 ends silently.
		Dictionary<string, object> kvps = Json.Deserialize (str) as Dictionary<string, object>;
		
		string strFunction = (string)kvps ["function"];
		long numReturn = (long)kvps ["return"];
		string strResult = (string)kvps ["result"];
		
		DebugEx.Log ("PurchaseManager:numReturn => " + numReturn);
		DebugEx.Log ("PurchaseManager:strFunction => " + strFunction);
		DebugEx.Log ("PurchaseManager:strResult => " + strResult);
		
		// Billing-setup and currency failures return early without any error dialog.
		if (strFunction.Equals ("SetupBilling")) {
			if(numReturn == (long)0) {
				initializeFlg = true;
			}else {
				return;
			}
		}		

		if (strFunction.Equals ("GetCurrency")) {
			if(numReturn == (long)0) {
				SysdataPlugin.Instance.SetCurrency(strResult);
				responseFlg = true;
			}else {
				return;
			}
		}

		// Handled only in the shop scene with code 0: the first item flagged purchase == 1 shows
		// the pause message with its name. This branch never reaches callbackExec.
		if(strFunction.Equals("GetList") && numReturn == (long)0 && shopSceneFlg) {
			
			Dictionary<string, object> itemList = Json.Deserialize (strResult) as Dictionary<string, object>;
			
			foreach (string key in itemList.Keys) {
				IDictionary tmp = (IDictionary)itemList [key];
				long bought = (long)tmp ["purchase"];
				if (bought == 1)
				{
					DebugEx.Log("PurchaseManager:name => " + (string)tmp["name"]);
					DebugEx.Log("PurchaseManager:conf => " + Localization.GetValue("UNITY_CLIENT_ERROR_IAB_ERROR_PAUSE", false, "Undefined" ));
					string strPauseError = string.Format(Localization.GetValue("UNITY_CLIENT_ERROR_IAB_ERROR_PAUSE", false, "Undefined" ), (string)tmp["name"]);
					showDialog(strPauseError);
					return;
				}
			}
			return;
		}

		if(strFunction.Equals("Purchase")) {

			// Code 2 refetches item info for the item being bought. Code 1701 carries signed
			// purchase data: its article id is stored for Finish and sent to ShopAcceptSignature,
			// and callbackExec then ignores 1701.
			if(numReturn == (long)2) {
				DebugEx.Log("PurchaseManager:RESULT_OK_NO_PURCHASE => " + numReturn);
				ShopGetIabItemInfo.Execute(getMonoBehavior(), purchaseItemId);
			}else if (numReturn == (long)1701){
				Dictionary<string, object> conf = Json.Deserialize (strResult) as Dictionary<string, object>;
				articleId = ((string)conf["article_id"]);
				ShopAcceptSignature.Execute(getMonoBehavior(), (string)conf["article_id"] ,(string)conf["price"],(string)conf["encode"], (string)conf["signature"], (string)conf["productId"]);
			}
		}
		
		if(strFunction.Equals("BuyItem")) {
			// A BuyItem success starts the same signature step as Purchase code 1701.
			if(numReturn == (long)0) {
				Dictionary<string, object> conf = Json.Deserialize (strResult) as Dictionary<string, object>;
				articleId = (string)conf["article_id"];
				ShopAcceptSignature.Execute(getMonoBehavior(), (string)conf["article_id"], (string)conf["price"], (string)conf["encode"], (string)conf["signature"], (string)conf["productId"]);
			}else if (numReturn == (long)1) {
				BaseSystem.EndProcessing();
			}
		}
		callbackExec(numReturn);
		
	}
	
	[MonoPInvokeCallback(typeof(Callback))]
	public static void CallbackIAP(string str) {}

	private static void callbackExec(long numReturn) {

		// Outside the shop scene no code is reported, network errors included.
		if (!shopSceneFlg) {
			return;
		}
		
		DebugEx.Log ("callbackExec");

		// Codes not listed below keep this generic server message. For example, 1103 gets the
		// not-recorded text with "(1103)" appended, while 0, 2, 3 and 1701 end silently.
		string errorMsg = Localization.GetValue("IDS_APP_ERROR_SERVER",false, "Undefined" );
		var enumValue = numReturn;
		switch(enumValue) {
		case 0L:
		case 2L:
		case 3L:
			return;
		case 1L:
			BaseSystem.EndProcessing();
			return;
		case 1001L:
		case 1002L:
			errorMsg = Localization.GetValue("UNITY_CLIENT_ERROR_IAB_ERROR", false, "Undefined" );
			break;
		case 1011L:
		case 1012L:
		case 1101L:
		case 1102L:
			errorMsg = Localization.GetValue("UNITY_CLIENT_ERROR_IAB_ERROR_NORESPONS", false, "Undefined" );
			break;
		case 1103L:
		case 1201L:
		case 1301L:
		case 1401L:
		case 1501L:
		case 1601L:
		case 1602L:
		case 1702L:
		case 1703L:
		case 1902L:
		case 9000L:
		case 9001L:
		case 9002L:
			errorMsg = Localization.GetValue("IDS_APP_ERROR_NOT_RECORD_ON_MS_ARTICLE", false, "Undefined") + "(" + numReturn + ")" ; 
			break;
		case 10001L:
			errorMsg = Localization.GetValue("IDS_APP_ERROR_OVER_LIMIT", false, "Undefined" ) ; 
			break;
		case 1901L:
			if (shopSceneFlg) {
				errorMsg = Localization.GetValue("IDS_APP_ERROR_NOT_RECORD_ON_MS_ARTICLE", false, "Undefined") + "(" + numReturn + ")" ; 
			} else {
				return;
			}
			break;
		case 1701L:
			return; // 何もしない。
		case 20001L:
			BaseSystem.OnError(BaseSystem.ErrorType.NetworkCommunication, null);
			return;
		case 20002L:
			BaseSystem.OnError(BaseSystem.ErrorType.NetworkTimeOut, null);
			return;
		}

		DebugEx.Log (errorMsg);
		showDialog(errorMsg);
		BaseSystem.EndProcessing();
	}

	private static void showDialog(string message) {
		// One dialog is created on first use and reused; only the neutral OK button is enabled,
		// reset on each call with an empty action.
		if (!errorDialog) {
			errorDialog = AlertDialog.Create ();
			errorDialog.Title = "Error";
			errorDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings (
				false, string.Empty, null, "se_sys_menu_entr");
			errorDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings (
				false, string.Empty, null, "se_sys_menu_entr");
		}
		Action callback = () => {};
		
		errorDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings (
			true, "OK", callback, "se_sys_menu_entr");
		
		errorDialog.Detail = message;

		errorDialog.Show ();
	}

	private static MonoBehaviour getMonoBehavior() {
		MonoBehaviour ret;

		// Prefers BaseSystem's behaviour for running shop requests and falls back to the
		// singleton; a null result is only logged and still returned.
		if (BaseSystem.IsAvailable) {
			ret = BaseSystem.MonoBehaviour;
		} else {
			ret = managerInstance;
		}
		if (!ret) {
			DebugEx.Log("getMonoBehavior is null");
		}

		return ret;
	}
}
