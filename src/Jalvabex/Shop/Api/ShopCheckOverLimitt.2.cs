/*
 * Posts a price to shop/check_over_limit and, on code 200, logs the returned result and expense,
 * logging an error when result isn't "0"; no purchase step follows here. Other codes, failure and
 * disposal show error dialogs.
 */
using JALVABEX.App;
using JALVABEX.Core;
using JALVABEX.Util;
using MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALVABEX.Shop.Api
{
	public class ShopCheckOverLimitt
	{
		public static void Execute(MonoBehaviour monoBehaviour, string price)
		{
			Debug.Log( "ShopCheckOverLimitt" );

			string action = "shop/check_over_limit";
			
			string uri = NetworkManager.GetUri(action);
			
			WWWClient client = new WWWClient(monoBehaviour, uri, 60.0f);
			client.Timeout = 10.0f;
			client.AddData( "price" , price );

			client.OnDone = delegate(WWW www) {
				var res = Json.Deserialize(www.text) as Dictionary<string, object>;

				Debug.Log(www.text);

				var code    = (long) res["code"];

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
						
							// These casts need string values; a numeric result or expence would
							// throw InvalidCastException.
							Debug.LogWarning("result  : " + (string) res["result"]);
							Debug.LogWarning("expence : " + (string) res["expence"]);

							// Equals compares by string value, so only the string "0" takes the
							// empty branch.
							if ( res["result"].Equals( "0" ) )
							{
							}
							else
							{
								Debug.LogError("上限金額に達しています");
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
