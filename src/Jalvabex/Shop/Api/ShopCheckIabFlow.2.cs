/*
 * Asks shop/check_iab_flow whether a product may be bought at the given price. On code 200 with
 * result 0 it starts the in-app purchase through IabPlugin. Other results show dialog 10001; other
 * codes and failure show 20001, and disposal shows 20002.
 */
using JALVABEX.App;
using JALVABEX.Core;
using JALVABEX.Util;
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

namespace JALVABEX.Shop.Api
{
	public class ShopCheckIabFlow
	{
		public static void Execute(MonoBehaviour monoBehaviour, string price, string product_id)
		{
			Debug.Log( "ShopCheckIabFlow" );

			string action = "shop/check_iab_flow";
			
			string uri = NetworkManager.GetUri(action);
			
			WWWClient client = new WWWClient(monoBehaviour, uri, 60.0f);
			client.Timeout = 10.0f;
			client.AddData( "price" , price );
			client.AddData( "product_id" , product_id );

			client.OnDone = delegate(WWW www) {
				var res = Json.Deserialize(www.text) as Dictionary<string, object>;

				Debug.Log(www.text);

				var code    = (long) res["code"];
				var result  = (long) res["result"];

				// The nonce is stored as the purchase payload before the code is checked, so it is
				// set even when the request is rejected; "code", "result" and "nonce" must all be
				// present.
				IabPlugin.SetPayload((string) res["nonce"]);

				switch (code)
				{
					default :
						{
							Debug.LogWarning("code    : " + code);
							Debug.LogWarning("message : " + (string) res["message"]);

							PurchaseManager.ErrorDialog(20001);
							break;
						}
					case 200 :
						{
							// 0 正常
							if (result == 0) {
								
								IabPlugin.BuyItem(product_id);

							} else {
								//1 購入不可商品
								//2 購入制限不正
								//3 利用限度額越え

								var message = "It cannot purchase.";

								Debug.LogError(message);
								PurchaseManager.ErrorDialog(10001);
							}

							break;
						}
				}

			};
			client.OnFail = delegate(WWW www) {

				PurchaseManager.ErrorDialog(20001);

			};
			client.OnDisposed = delegate() {
			
				PurchaseManager.ErrorDialog(20002);

			};
			client.Request();
		}
	}
}
