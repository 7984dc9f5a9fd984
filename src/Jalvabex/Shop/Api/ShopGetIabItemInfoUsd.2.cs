/*
 * Requests the USD-priced item list from shop/get_iab_item_info_usd and, on code 200, hands the
 * "items" array to PurchaseManager.
 */
using JALVABEX.App;
using JALVABEX.Core;
using JALVABEX.Util;
using MiniJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JALVABEX.Shop.Api
{
	public class ShopGetIabItemInfoUsd
	{
		public static void Execute(MonoBehaviour monoBehaviour)
		{
			Debug.Log("ShopGetIabItemInfoUsd");

			string action = "shop/get_iab_item_info_usd";
			
			string uri = NetworkManager.GetUri(action);

			Debug.Log(uri);
			
			WWWClient client = new WWWClient(monoBehaviour, uri, 60.0f);
			client.Timeout = 10.0f;

			client.OnDone = delegate(WWW www) {
				// Unlike the other requests this casts directly, so a response that isn't a JSON
				// object throws instead of giving null.
				IDictionary res = (IDictionary) Json.Deserialize(www.text);

				Debug.Log(www.text);

				var code    = (long) res["code"];

				switch (code)
				{
					default :
						{
							// Codes other than 200 only read the message; no dialog is shown.
							var message = (string) res["message"];
							break;
						}
					case 200 :
						{
							IList items;
							items = (IList)res["items"];
							PurchaseManager.SetIabUsdItemList(items);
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
