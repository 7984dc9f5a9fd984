/*
 * Connects an in-app billing plugin with the game server and the error dialog, using only static
 * state. Initialize creates one persistent GameObject and passes it to IabPlugin.IabInit; its
 * CallBack method then receives JSON messages from the plugin. CallBack branches on the "function"
 * field and sets initializeFlg and responseFlg. After a successful purchase it sends the returned
 * article data to ShopAcceptSignature and keeps article_id for Finish, which reports it to the
 * server. Paths in CallBack that do not return early end in callbackExec. That method turns return
 * codes into localized dialogs, but only while shopSceneFlg is set. Buy does nothing until the
 * currency response has arrived.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using AOT;
using Jalvabex.Apps;

using Jalvabex.Shop.Api;
using Jalvabex.Controllers;
using Jalvabex.Localizations;

namespace Jalvabex.Core {
	
	/// <summary>
	/// パーチェスマネージャー
	/// </summary>
	public class PurchaseManager : MonoBehaviour {
		
		/// <summary>
		/// Product id given to IabPlugin.GetCurrency by both Initialize and GetCurrency.
		/// </summary>
		private const string GET_CURRENCY_PRODCT_ID_FOR_IAB = "crystal_pack_a";	// 通貨取得用の商品ID
		/// <summary>
		/// Passed to IabPlugin.IabInit on every Initialize.
		/// </summary>
		private const string IAB_PUBLICK_KEY = "YOUR_IAB_PUBLIC_KEY";			// 課金用公開鍵
		
		/// <summary>
		/// Created once by Initialize; it receives the plugin's CallBack messages.
		/// </summary>
		private static PurchaseManager	managerInstance;		// マネージャー本体
		
		/// <summary>
		/// Becomes true only when a SetupBilling callback returns 0.
		/// </summary>
		private static bool initializeFlg;
		private static bool shopSceneFlg;						// ショップ画面表示中か
		/// <summary>
		/// Set by a successful GetCurrency callback; until then Buy stops at once with code 1011.
		/// </summary>
		private static bool responseFlg;						// 通貨取得済みか

		// コールバック先
		private static string purchaseItemId;					// 購入するアイテムのID記憶用
		/// <summary>
		/// Filled from article_id by a Purchase result of 1701 or a BuyItem result of 0. Finish
		/// sends it and resets it, and an empty value means nothing is waiting to be reported.
		/// </summary>
		private static string articleId;						// 購入した際にサーバから帰ってきた商品ID記憶用

		/// <summary>
		/// Created on first use by showDialog and reused for every later message.
		/// </summary>
		private static AlertDialog errorDialog;					// エラー時のダイアログ

		public delegate void Callback(string str);				// コールバック定義
		
		/// <summary>
		/// Maps iab_product_id to its price string; SetIabUsdItemList fills it and SendAdData reads
		/// it.
		/// </summary>
		private static Dictionary<string, string> iabUsdItemList;	// 商品リスト
		
		//------------------------------------------
		// URL
		//------------------------------------------
		//購入完了通知先
		private static string callBackUrl = "item/shop/result_crystal.php";
		
		//------------------------------------------
		// パブリック処理

		/// <summary>
		/// 外部からの通信に応じて送られてくるshopSceneFlgを受信
		/// </summary>
		/// <param name="flg">If set to <c>true</c> flg.</param>
		public static void setShopSceneFlg(bool flg)
		{
			// Controls whether callbackExec shows anything and whether GetList results are
			// inspected.
			shopSceneFlg = flg;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public static void Initialize() {
			Debug.Log("PurchaseManager:function => " + "Initialize");

		
			// The guard stops repeated calls from making duplicate objects or clearing the item
			// list. The plugin calls below still run on every call.
			if (managerInstance == null) {
				managerInstance = new GameObject("PurchaseManager").AddComponent<PurchaseManager>();
				DontDestroyOnLoad(managerInstance.gameObject); // シーンが変わっても破棄しない
				
				// 商品リスト配列初期化
				iabUsdItemList = new Dictionary<string, string>();
				
				// 購入完了通知用
				articleId = string.Empty;
			}
			
			// The result of GetCurrency arrives later through CallBack and sets responseFlg.
			IabPlugin.Instance.Init();

			// 購入処理の初期化
			IabPlugin.IabInit(IAB_PUBLICK_KEY, managerInstance.gameObject);

			// 通貨の初期化
			IabPlugin.GetCurrency(GET_CURRENCY_PRODCT_ID_FOR_IAB);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <returns></returns>
		public static bool getInitializeFlg() {
			return initializeFlg;
		}

		/// <summary>
		/// 解放
		/// </summary>
		public static void Dealloc() {
		}
		
		
		/// <summary>
		/// 商品リスト配列セット
		/// </summary>
		public static void initializeItemList() {
			Debug.Log("PurchaseManager:function => " + "initializeItemList");

			// Passes an empty id; the "already owned" path in CallBack passes purchaseItemId
			// instead.
			ShopGetIabItemInfo.Execute(string.Empty);
		}
		
		/// <summary>
		/// 通貨購入
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		public static void Buy(string itemId) {
			Debug.Log("PurchaseManager:function => " + "Buy");

			// 通貨が未取得
			if(!responseFlg) {
				// Code 1011 maps to the no-response message in callbackExec, which is shown only
				// while the shop is open.
				callbackExec(1011);
				return;
			}
			
			// Matched by EndProcessing in callbackExec, or in CallBack when BuyItem returns 1.
			Jalvabex.Controllers.Controller.StartProcessing();

			// Kept so that an "already owned" result can look up this same item again.
			purchaseItemId = itemId;
			IabPlugin.Purchase(purchaseItemId);
			
			Debug.Log(purchaseItemId);
		}

		/// <summary>
		/// 消費
		/// </summary>
		/// <param name="productId">Product identifier.</param>
		public static void Consume(string productId) {
			
			IabPlugin.Consume(productId);
		}
		
		/// <summary>
		/// 瀬利結果送信処理
		/// </summary>
		/// <param name="productId">Product identifier.</param>
		/// <param name="currency">Currency.</param>
		/// <param name="price">Price.</param>
		public static void SendAdData(string productId, string currency = "", string price = "") {

			string currencyCode 	= "USD";
			// The indexer throws KeyNotFoundException for a product that is not in the list, for
			// example before SetIabUsdItemList has run. The currency code is always USD.
			string itemPrice		= iabUsdItemList[productId];
			
			AdManager.TrackPurchase( currencyCode, itemPrice, SystemData.GetUserId() );
		}

		/// <summary>
		/// 商品リスト追加
		/// </summary>
		/// <param name="src">Source.</param>
		public static void SetIabUsdItemList(IList src) {
			
			int	src_cnt		= src.Count;
			int dict_cnt	= iabUsdItemList.Count;
			
			// Fills the list only when the source has entries and the list is still empty, so the
			// first non-empty list is kept and later calls are ignored.
			if( src_cnt <= 0  || dict_cnt != 0) {
				return;
			}

			foreach(IDictionary srcObj in src) {
				// Each element must be a dictionary with string iab_product_id and price values; a
				// duplicate product id makes Add throw.
				iabUsdItemList.Add((string)srcObj[ "iab_product_id" ], (string)srcObj[ "price" ] );
			}
		}
		
		//------------------------------------------
		// プライベート処理
		
		
		/// <summary>
		/// サーバへ返却
		/// </summary>
		public static void Finish() {
			Debug.Log("PurchaseManager:function => " + "Finish");

			// Needs Initialize to have run first, because articleId is null until Initialize sets
			// it.
			if(!articleId.Equals(string.Empty)) {
				// Example: article_id "A1" gives "item/shop/result_crystal.php?article_id=A1", and
				// GetUri then adds the base server and the session parameters.
				var url	= callBackUrl+"?article_id="+articleId;
				var uri = NetworkManager.GetUri(url);

    			Controller.LoadUrl(uri, null, true);
				
				// サーバへ返却時に記事IDをクリアする
				articleId = string.Empty;
			}
		}
		
		/// <summary>
		/// エラー時、ダイアログ表示
		/// </summary>
		/// <param name="numReturn">レスポンスリクエスト</param>
		public static void ErrorDialog(long numReturn = 0) {

			// The default code 0 makes callbackExec return without showing a dialog.
			callbackExec(numReturn); // エラーチェック
		}
		
		/// <summary>
		/// 価格取得
		/// </summary>
		/// <param name="productId">Product identifier.</param>
		public static string getPrice(string productId) {
			Debug.Log("PurchaseManager:function => " + "getPrice");

			string str = string.Empty;

			// 価格
			str = IabPlugin.GetPrice(productId);
			
			return str;
		}

		/// <summary>
		/// 通貨コード
		/// </summary>
		public static void GetCurrency() {
			Debug.Log("PurchaseManager:function => " + "GetCurrency");

			IabPlugin.GetCurrency(GET_CURRENCY_PRODCT_ID_FOR_IAB);
		}
		
		//---------------------------------------------
		// コールバック処理
		/// <summary>
		/// コールバック
		/// </summary>
		/// <param name="str">JSON形式の受信データ</param>
		public void CallBack(string str) {
		
			
			// 受信結果のJSON解析
			var objects 	= (Dictionary<string,object>)Json.Deserialize(str);
			// All three keys must be present with these exact types. MiniJSON reads integers as
			// long, so "return" is cast to long.
			var strFunction = (string)objects["function"];	// 呼び出し先メソッド名
			var numReturn	= (long)objects["return"];		// 戻り値
			var strResult	= (string)objects["result"];	// データ部
			
			Debug.Log("PurchaseManager:numReturn => " + numReturn);
			Debug.Log("PurchaseManager:strFunction => " + strFunction);
			Debug.Log("PurchaseManager:strResult => " + strResult);
			
			// 初期化時
			if(strFunction.Equals("SetupBilling")) {
				// 取得完了
				if(numReturn == 0) {
					// A failed setup returns before callbackExec, so no dialog is shown.
					initializeFlg = true;
				}else {
					// 失敗
					return;
				}
			}

			// 通貨
			if(strFunction.Equals("GetCurrency")) {
				// 取得完了
				if(numReturn == 0) {
					// On failure the method returns silently, and responseFlg stays false, so Buy
					// keeps refusing.
					SysdataPlugin.Instance.SetCurrency(strResult);
					responseFlg = true;
				}else {
					// 失敗
					return;
				}
			}

			// アイテム一覧
			if(strFunction.Equals("GetList")) {
				// The list is inspected only for a 0 result while the shop is open; otherwise the
				// call goes on to callbackExec with its code.
				if(numReturn == 0 && shopSceneFlg) {
					var objects2 = (Dictionary<string,object>)Json.Deserialize(strResult);
					foreach(string key in objects2.Keys) {
						var item	= (IDictionary)objects2[key];
						// The first owned item, where purchase is 1, shows the pause message with
						// that item's name. This branch returns in both cases and never reaches
						// callbackExec.
						var purchase= (long)item[ "purchase" ];

						// 所有フラグ
						if(purchase == 1) {
							// 所有商品検出
							Debug.Log("PurchaseManager:name => " + (string)item[ "name" ]);
							Debug.Log("PurchaseManager:conf => " + LocalizationManager.Instance.GetValue( "UNITY_CLIENT_ERROR_IAB_ERROR_PAUSE" ));
							var mes	= LocalizationManager.Instance.GetValue( "UNITY_CLIENT_ERROR_IAB_ERROR_PAUSE" );
							var outmes				= string.Format( mes, (string)item[ "name" ] );
							showDialog(outmes);
							return;
						}
					}
					return;
				}
			}
			
			// 通貨購入完了時(所有状態含む)
			if(strFunction.Equals("Purchase")) {
				// すでに所持している場合
				if(numReturn == 2) {
					Debug.Log("PurchaseManager:RESULT_OK_NO_PURCHASE => " + numReturn);
					// Result 2 looks up the remembered item again; callbackExec(2) then returns
					// silently.
					ShopGetIabItemInfo.Execute(purchaseItemId);
					
				}else if(numReturn == 1701) {
					// 購入処理が正常終了し、サーバーから帰ってくる情報に応じて分岐
					
					var objects2 = (Dictionary<string,object>)Json.Deserialize(strResult);
					// Kept for Finish; the five fields go to ShopAcceptSignature in this order.
					articleId = (string)objects2[ "article_id" ];
					ShopAcceptSignature.Execute(
						(string)objects2[ "article_id" ],
						(string)objects2[ "price" ],
						(string)objects2[ "encode" ],
						(string)objects2[ "signature" ],
						(string)objects2[ "productId" ]
					);
				}
			}
			
			// 購入完了
			if(strFunction.Equals("BuyItem")) {
				if(numReturn == 0) {
					// 購入処理が正常終了し、サーバーから帰ってくる情報に応じて分岐
					var objects2 = (Dictionary<string,object>)Json.Deserialize(strResult);
					articleId = (string)objects2[ "article_id" ];
					ShopAcceptSignature.Execute(
						(string)objects2[ "article_id" ],
						(string)objects2[ "price" ],
						(string)objects2[ "encode" ],
						(string)objects2[ "signature" ],
						(string)objects2[ "productId" ]
					);
				}else if(numReturn == 1) {
					// Result 1 ends the processing state started by Buy.
					Jalvabex.Controllers.Controller.EndProcessing();
				}
			}
			
			// The same code reaches callbackExec from every branch that has not already returned.
			callbackExec(numReturn);
		}
		
		//---------------------------------------------
		// IAP
		[MonoPInvokeCallback(typeof(Callback))]
		public static void CallbackIAP (string str) {
		}

		//---------------------------------------------
		// コールバック共通処理

		/// <summary>
		/// 購入後のエラー処理
		/// </summary>
		/// <param name="numReturn">戻り値</param>
		private static void callbackExec(long numReturn) {

			// Outside the shop no dialog is shown and EndProcessing is not called, for any code.
			if(!shopSceneFlg) {
				return;
			}

			// エラー処理
			Debug.Log("callbackExec");

			// The message kept for codes the switch does not list.
			string str = LocalizationManager.Instance.GetValue( "IDS_APP_ERROR_SERVER" );

			switch(numReturn) {
				// Codes 0, 2 and 3 are silent; code 1 only ends processing.
				case 0:
					return;
				case 1:
					Jalvabex.Controllers.Controller.EndProcessing();
					return;
				case 2:
					return;
				case 3:
					return;
				case 1001:
				case 1002:
					str = LocalizationManager.Instance.GetValue( "UNITY_CLIENT_ERROR_IAB_ERROR" );
					break;
				case 1011:
				case 1012:
				case 1101:
				case 1102:
					str = LocalizationManager.Instance.GetValue( "UNITY_CLIENT_ERROR_IAB_ERROR_NORESPONS" );
					break;
				case 1103:
				case 1201:
				case 1301:
				case 1401:
				case 1501:
				case 1601:
				case 1602:
				case 1702:
				case 1703:
				case 1801:
					// These codes add the number to the message; for example 1702 shows the
					// localized text followed by "(1702)".
					str = LocalizationManager.Instance.GetValue( "IDS_APP_ERROR_NOT_RECORD_ON_MS_ARTICLE" )+"("+numReturn+")";
					break;
				// CallBack has already sent the signature for this code, so nothing is shown.
				case 1701:
					return;
				case 1901:
					if(shopSceneFlg) {
						str = LocalizationManager.Instance.GetValue( "IDS_APP_ERROR_NOT_RECORD_ON_MS_ARTICLE" )+"("+numReturn+")";
					}else {
						return;
					}
					break;
				case 1902:
					str = LocalizationManager.Instance.GetValue( "IDS_APP_ERROR_NOT_RECORD_ON_MS_ARTICLE" )+"("+numReturn+")";
					break;
				case 9000:
				case 9001:
				case 9002:
					str = LocalizationManager.Instance.GetValue( "IDS_APP_ERROR_NOT_RECORD_ON_MS_ARTICLE" )+"("+numReturn+")";
					break;
				case 10001:
					// Code 10001 shows the over-limit message.
					str = LocalizationManager.Instance.GetValue( "IDS_APP_ERROR_OVER_LIMIT" );
					break;
				case 20001:
					// Codes 20001 and 20002 go to Controller.OnError and skip both the dialog and
					// EndProcessing.
					Jalvabex.Controllers.Controller.OnError(Jalvabex.Controllers.Controller.ErrorType.NetworkCommunication);
					return;
				case 20002:
					Jalvabex.Controllers.Controller.OnError(Jalvabex.Controllers.Controller.ErrorType.NetworkTimeOut);
					return;
				default:
					break;
			}

			Debug.Log(str);

			// Popup表示
			showDialog(str);

			// Ends the processing state that Buy started, after the dialog is shown.
			Jalvabex.Controllers.Controller.EndProcessing();
		}
		
		/// <summary>
		/// ダイアログ表示
		/// </summary>
		/// <param name="message">表示内容</param>
		private static void showDialog(string message) {

			// The title and the positive and negative button settings are set only when the dialog
			// is first created.
			if (!errorDialog) {
				errorDialog = AlertDialog.Create();
				errorDialog.Title = "Error";
				errorDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(false, string.Empty, null);
				errorDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(false, string.Empty, null);
			}

			// The OK button and the detail text are set again on every call, so each message
			// replaces the last one.
			errorDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(true, "OK", ()=>{
			});
			errorDialog.Detail = message;
			errorDialog.Show();
		}
	}
}
