/*
 * Singleton MonoBehaviour linking an in-app billing plugin to the shop server API. Initialize
 * creates a persistent GameObject as the plugin's target, sets the plugin up and asks for the
 * currency. CallBack then parses the plugin's JSON message, sets the ready flags and forwards
 * purchase receipts to ShopAcceptSignature. Result codes are routed through callbackExec, which
 * shows localized error dialogs and ends the processing block, but only while the shop-scene flag
 * is set. Buy needs the currency answer first, and Finish calls the result page for the article id
 * recorded from the receipt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JALVABEX.Core;
using JALVABEX.App;
using JALVABEX.Shop.Api;

namespace JALVABEX.Core
{
	/// <summary>
	/// アプリ内課金マネージャー
	/// </summary>
	public class PurchaseManager : MonoBehaviour
	{
		/// <summary>
		/// Delegate signature named by the MonoPInvokeCallback attribute on CallbackIAP.
		/// </summary>
		public delegate void Callback (string str);

		private const	string	GET_CURRENCY_PRODCT_ID_FOR_IAP	= "com.example.app.item.crystal_100";
		private const	string	GET_CURRENCY_PRODCT_ID_FOR_IAB	= "crystal_pack_a";

		/// IAB用署名鍵
		private const	string	IAB_PUBLICK_KEY					= "YOUR_IAB_PUBLIC_KEY";

		/// <summary>
		/// Static state shared by every call; managerInstance is the GameObject component handed to
		/// the plugin and the fallback host for shop API calls.
		/// </summary>
		private	static	PurchaseManager								managerInstance;
		private static	Dictionary<long, string>					errorTable;
		private	static	string										purchaseItemId;
		/// <summary>
		/// Relative path; Finish appends article_id, and NetworkManager.GetUri adds the base server
		/// and session parameters.
		/// </summary>
		private	static	string										callBackUrl = "item/shop/result_crystal.php";
		private	static	string										articleId;
		private	static	AlertDialog 								errorDialog;

		/// <summary>
		/// Maps billing product ids to the USD price strings used by SendAdData.
		/// </summary>
		private	static	Dictionary<string, string>					iabUsdItemList;

		/// <summary>
		/// initializeFlg is set when SetupBilling succeeds and responseFlg when GetCurrency
		/// succeeds; shopSceneFlg gates GetList handling and every error dialog.
		/// </summary>
		private static	bool										initializeFlg;
		private	static	bool										shopSceneFlg;
		private	static	bool										responseFlg;
		
		/// <summary>
		/// ショップ初期化処理を通過かのフラグ設定。
		/// </summary>
		public static void setShopSceneFlg(bool flg)
		{
			shopSceneFlg =flg;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public static void Initialize()
		{
	Debug.Log ( "PurchaseManager:function => Initialize" );

			//オブジェクトが無ければ作成
			if ( managerInstance == null )
			{
				//オブジェクト作成
				managerInstance	= new GameObject( "PurchaseManager" ).AddComponent<PurchaseManager>();
				// Keeps the receiver alive across scene loads so plugin results still arrive.
				DontDestroyOnLoad( managerInstance.gameObject );

				iabUsdItemList	= new Dictionary<string, string>();

				articleId	= string.Empty;
			}
			
			// These three calls run on every Initialize, even when the instance already exists,
			// and no flag is reset.
			IabPlugin.Instance.Init();      // プラグイン初期化
			IabPlugin.IabInit(IAB_PUBLICK_KEY, managerInstance.gameObject);	// 初期化
			// A successful answer sets responseFlg in CallBack, which Buy requires.
			IabPlugin.GetCurrency(GET_CURRENCY_PRODCT_ID_FOR_IAB);
		}

		/// <summary>
		/// 初期化完了しているかチェックをする。
		/// </summary>
		public static bool getInitializeFlg()
		{
			return initializeFlg;
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public static void Dealloc()
		{
			
		}

		public static void initializeItemList()
		{
	Debug.Log ( "PurchaseManager:function => initializeItemList" );

			ShopGetIabItemInfo.Execute( getMonoBehavior(), string.Empty );
		}

		/// <summary>
		/// 購入処理
		/// </summary>
		public static void Buy(string itemId)
		{
	Debug.Log ( "PurchaseManager:function => Buy" );
		
			if(!responseFlg)
			{
				// Before the currency answer, Buy reports 1011 and returns without blocking input;
				// the dialog appears only in the shop scene.
				callbackExec (1011L);	//　レスポンスがなかったらエラー。
				return;
			}

			// Starts the processing block; the error paths in CallBack and callbackExec end it.
			Controller.StartProcessing();

			// 購入
			purchaseItemId	= itemId;

			IabPlugin.Purchase(purchaseItemId);// 購入

	Debug.Log ( purchaseItemId );
		}

		/// <summary>
		/// 消費する
		/// </summary>
		public static void Consume( string productId )
		{
			IabPlugin.Consume( productId );
		}

		/// <summary>
		/// アドネットワークトラッキング処理。
		/// </summary>
		public static void SendAdData( string productId, string currency="", string price="")
		{
			string strCurrency	= "USD";
			// Throws KeyNotFoundException when productId was not loaded by SetIabUsdItemList; the
			// currency sent is always "USD".
			string strPrice		= iabUsdItemList[productId];

			AdPluginManager.Purchase( SystemData.stopAd(), strCurrency, strPrice, SystemData.GetUserId () );
		}

		/// <summary>
		/// IABのUSD固定のデータを取得。
		/// </summary>
		/// <param name="src">Source.</param>
		public static void SetIabUsdItemList(IList src)
		{
			int	nCount			= ( src as System.Collections.IList ).Count;

			int	nByteCount		= iabUsdItemList.Count;
			
			// Fills the list only when it is empty and src has entries, so later calls keep the
			// first prices; a duplicate iab_product_id makes Add throw.
			if(0 < nCount && nByteCount == 0)
			{
				foreach(System.Collections.IDictionary container in src )
				{
					iabUsdItemList.Add( (string)container["iab_product_id"], (string)container["price"] );
				}
			}
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		public static void Finish()
		{
	Debug.Log ( "PurchaseManager:function => Finish" );

			// 項目IDが無かったらURLコールを行わない
			if(!articleId.Equals(string.Empty))
			{
				// For articleId "123" this gives "item/shop/result_crystal.php?article_id=123"
				// before GetUri builds the full address; clearing articleId afterwards makes a
				// second Finish do nothing.
				string url = callBackUrl + "?article_id=" + articleId;
				string requestUri = NetworkManager.GetUri( url );
				Controller.LoadUrl( requestUri ,null, true );

				articleId	= string.Empty;
			}
		}

		/// <summary>
		/// エラーダイアログを表示
		/// </summary>
		/// <param name="numReturn">エラーコード</param>
		public static void ErrorDialog( long numReturn=0 )
		{
			callbackExec (numReturn);
		}

		/// <summary>
		/// 商品価格を取得
		/// </summary>
		/// <returns>商品価格(e.g. "$7.99"/"SEK 57.00"/"0","null","")</returns>
		public static string getPrice( string productId )
		{
	Debug.Log ( "PurchaseManager:function => getPrice" );

			string strPrice = string.Empty;
			
			strPrice = IabPlugin.GetPrice(productId);

			return strPrice;
		}

		/// <summary>
		/// 通貨を取得。
		/// </summary>
		public static void GetCurrency()
		{
	Debug.Log ( "PurchaseManager:function => GetCurrency" );

			IabPlugin.GetCurrency(GET_CURRENCY_PRODCT_ID_FOR_IAB);
		}

		/// <summary>
		/// コールバック
		/// </summary>
		public void CallBack (string str)
		{
			// Expects the keys function, return and result; return is cast to long because
			// MiniJSON parses whole numbers as long, and a missing key or wrong type throws.
			Dictionary<string, object> dictionary = MiniJSON.Json.Deserialize ( str ) as Dictionary<string, object>;

			string	strFunction	= (string)dictionary["function"];
			long		numReturn	= (long)dictionary["return"];
			string	strResult	= (string)dictionary["result"];

	Debug.Log ( "PurchaseManager:numReturn => " + numReturn );
	Debug.Log ( "PurchaseManager:strFunction => " + strFunction );
	Debug.Log ( "PurchaseManager:strResult => " + strResult );

			// A failed SetupBilling or GetCurrency returns here without any dialog.
			if ( strFunction.Equals( "SetupBilling" ))
			{
				if(numReturn == 0){
					initializeFlg = true;
				}else{
					return;
				}
			}

			if ( strFunction.Equals( "GetCurrency" ))
			{
				if(numReturn == 0){
					SysdataPlugin.Instance.SetCurrency(strResult);
					responseFlg = true;
				}else{
					return;
				}
			}

			// Handled only in the shop scene: the first item with purchase == 1 shows the pause
			// message with its name and stops. Otherwise the method returns without calling
			// callbackExec.
			if ( strFunction.Equals( "GetList" ) &&
				numReturn == 0 && shopSceneFlg )
			{
				Dictionary<string, object> IabItemInfo = MiniJSON.Json.Deserialize ( strResult ) as Dictionary<string, object>;

				// 全アイテムの購入履歴を取得する
				foreach(string key in IabItemInfo.Keys)
				{
					IDictionary ItemInfo = (IDictionary)IabItemInfo[key];
					
					long numPurchase = (long)ItemInfo["purchase"];

					// 課金制限がかかっている
					if(numPurchase == 1)
					{
	Debug.Log ( "PurchaseManager:name => " + (string)ItemInfo["name"]);
	Debug.Log ( "PurchaseManager:conf => " + Localization.GetValue ("UNITY_CLIENT_ERROR_IAB_ERROR_PAUSE"));

						string Message = string.Format (Localization.GetValue ("UNITY_CLIENT_ERROR_IAB_ERROR_PAUSE"), (string)ItemInfo["name"]);

						showDialog ( Message );
						return;
					}
				}

				// PurchaseManager上では何もしない
				return;
			}

			if ( strFunction.Equals( "Purchase" ))
			{
				if(numReturn == 2)	//　レシート確認済み
				{
	Debug.Log ( "PurchaseManager:RESULT_OK_NO_PURCHASE => " + numReturn );
					
					// Code 2 reloads item info for the item being bought, then falls through to
					// callbackExec(2), which returns silently.
					ShopGetIabItemInfo.Execute( getMonoBehavior(), purchaseItemId );
				}
				else if (numReturn == 1701)	//　未記録
				{
					Dictionary<string, object> dictionaryResult = MiniJSON.Json.Deserialize ( strResult ) as Dictionary<string, object>;

					// The receipt fields go to the server, and articleId is kept for Finish.
					articleId	= (string)dictionaryResult["article_id"];

					ShopAcceptSignature.Execute
					  ( getMonoBehavior()
					  , (string)dictionaryResult["article_id"]
					  , (string)dictionaryResult["price"]
					  , (string)dictionaryResult["encode"]
					  , (string)dictionaryResult["signature"]
					  , (string)dictionaryResult["productId"]
					  );
				}
			}

			if ( strFunction.Equals( "BuyItem" ))
			{
				if ( numReturn == 0 )
				{		//成功
					Dictionary<string, object> dictionaryResult = MiniJSON.Json.Deserialize ( strResult ) as Dictionary<string, object>;

					articleId	= (string)dictionaryResult["article_id"];

					ShopAcceptSignature.Execute
					  ( getMonoBehavior()
					  , (string)dictionaryResult["article_id"]
					  , (string)dictionaryResult["price"]
					  , (string)dictionaryResult["encode"]
					  , (string)dictionaryResult["signature"]
					  , (string)dictionaryResult["productId"]
					  );
				}
				else if ( numReturn == 1 )
				{
					// Code 1 ends processing here, and callbackExec(1) below ends it again when
					// the shop flag is set.
					Controller.EndProcessing();
				}
			}
			
			// Every branch that does not return early ends here, including successes, where code 0
			// returns at once.
			callbackExec( numReturn );
		}

		/// <summary>
		/// IAP専用コールバック関数
		/// </summary>
		[AOT.MonoPInvokeCallback( typeof ( Callback ))]
		public static void CallbackIAP (string str)
		{
			
		}

		/// <summary>
		/// エラー発生時処理
		/// </summary>
		/// <param name="numReturn">エラーコード</param>
		private static void callbackExec( long numReturn )
		{
			// Outside the shop scene no code has any effect, including network errors and ending
			// the processing block.
			if ( !shopSceneFlg )
			{
				return;
			}

Debug.Log ( "callbackExec" );

			// 表示するメッセージ
			string		language	= Localization.GetValue ("IDS_APP_ERROR_SERVER");

			switch ( numReturn )
			{
			case 0 :				// 処理を正常終了してる
				return;

			case 1 :				// 課金フローを異常終了してる
				Controller.EndProcessing();				// エラーなので、ブロッキング解除。
				return;

			case 2 :				// レシート確認済みの商品がある
				return;
				
			case 3 :				// 未消費の商品がある
				return;

			case 1001 :				// 予期せぬエラー(プラグイン側で実装する時間がなかった時など)
				language = Localization.GetValue ("UNITY_CLIENT_ERROR_IAB_ERROR");
				break;

			case 1002 :				// 購入できる商品がない
				language = Localization.GetValue ("UNITY_CLIENT_ERROR_IAB_ERROR");
				break;

			case 1011 :				// 通貨情報がない
			case 1012 :				// 商品リストにレスポンスがない
			case 1101 :				// 未消費の商品がある
			case 1102 :				// 購入エラー
				language = Localization.GetValue ("UNITY_CLIENT_ERROR_IAB_ERROR_NORESPONS");
				break;
				
			case 1103 :				// 商品が存在しない
			case 1201 :
			case 1301 :				// レシート生成失敗
			case 1401 :
			case 1501 :				// 課金サーバロック中
			case 1601 :				// プラグイン未初期化
			case 1602 :				// コールバック定義が無い
			case 1702 :
			case 1703 :
			case 1801 :
			case 1902 :				// 一度消費済み
			case 9000 :
			case 9001 :
			case 9002 :

				// Shows the generic message with the code appended, for example "...(1501)".
				language = Localization.GetValue ("IDS_APP_ERROR_NOT_RECORD_ON_MS_ARTICLE") + "(" + numReturn + ")";
				
				break;

			case 10001 :			// 上限超過
				language = Localization.GetValue ("IDS_APP_ERROR_OVER_LIMIT");
				break;

			case 1901 :				// 存在しない商品

				if(shopSceneFlg)
				{
					language = Localization.GetValue ("IDS_APP_ERROR_NOT_RECORD_ON_MS_ARTICLE") + "(" + numReturn + ")";
				}
				else
				{
					return;
				}
				break;
				
			case 1701 :				// 項目登録中
				return;

			case 20001 :			// ネットワークエラー
				// Network and timeout codes go to the Controller's error handling instead of this
				// dialog.
				Controller.OnError(Controller.ErrorType.NetworkCommunication, null);
				return;

			case 20002 :			// タイムアウトエラー
				Controller.OnError(Controller.ErrorType.NetworkTimeOut, null);
				return;
			}
			
			// Reached by the break cases and by any code not listed above, which keeps the default
			// server-error text, such as code 4.
			Debug.Log (language);
			// エラーダイアログを表示。
			showDialog (language);
			
			//内容
			Controller.EndProcessing();
		}


		private static void showDialog (string message)
		{
			// The dialog is built once and reused; Unity's bool conversion treats a destroyed
			// dialog as missing, so it is rebuilt.
			if ( !errorDialog )
			{
				errorDialog	= AlertDialog.Create ();
				
				errorDialog.Title = "Error";
				
				errorDialog.PositiveButtonSettings	= new AlertDialog.ButtonSettings (false, string.Empty, null, "se_sys_menu_entr", null );
				errorDialog.NegativeButtonSettings	= new AlertDialog.ButtonSettings (false, string.Empty, null, "se_sys_menu_entr", null );
			}
				
			System.Action actionSystem0 = () => {
				
			};
			
			// The OK button and message are reset on every call; its action does nothing beyond
			// closing.
			errorDialog.NeutralButtonSettings	= new AlertDialog.ButtonSettings (true, "OK", actionSystem0, "se_sys_menu_entr", null);
			
			errorDialog.Detail				= message;
			errorDialog.Show();
		}

		/// <summary>
		/// モノビヘイビアを取得
		/// </summary>
		/// <returns></returns>
		private static MonoBehaviour getMonoBehavior()
		{
			MonoBehaviour monoBehavior;

			// Prefers the Controller's MonoBehaviour as host for the shop API calls and falls back
			// to the manager instance.
			if ( Controller.IsAvailable )
			{
				monoBehavior = Controller.MonoBehaviour;
			}
			else
			{
				monoBehavior = managerInstance;
			}
			
			if( !monoBehavior )
			{
				Debug.Log( "getMonoBehavior is null" );
			}

			return monoBehavior;
		}
	}
}
