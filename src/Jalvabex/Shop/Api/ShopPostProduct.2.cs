/*
 * Posts a product, locale and type id to shop/post_product; success is signalled by result rather
 * than by a code, and anything else shows dialog 20001.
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
	public class ShopPostProduct
	{
		public static void Execute(MonoBehaviour monoBehaviour, string product, string locale, string type_id)
		{
			Debug.Log( "ShopPostProduct" );

			string action = "shop/post_product";
			
			string uri = NetworkManager.GetUri(action);
			
			WWWClient client = new WWWClient(monoBehaviour, uri, 60.0f);
			client.Timeout = 10.0f;
			client.AddData("product", product);
			client.AddData("locale", locale);
			client.AddData("type_id", type_id);

			client.OnDone = delegate(WWW www) {
				var res = Json.Deserialize(www.text) as Dictionary<string, object>;

				Debug.Log(www.text);

				// Equals compares by value with the string "true"; a JSON boolean true parses as
				// bool and takes the error branch.
				if ( res["result"].Equals( "true" ) )
				{
					Debug.Log("result : " + (string) res["result"]);
				}
				else
				{
					// In the error branch code is read as a string, unlike the numeric codes of
					// the other requests.
					var code    = (string) res["code"];
					var message = (string) res["message"];

					PurchaseManager.ErrorDialog(20001);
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
