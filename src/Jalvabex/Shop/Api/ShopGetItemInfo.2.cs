/*
 * Requests shop/get_item_info with no form data and logs the response; only failure and disposal
 * reach PurchaseManager, with dialogs 20001 and 20002.
 */
using JALVABEX.App;
using JALVABEX.Core;
using JALVABEX.Util;
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

namespace JALVABEX.Shop.Api
{
	public class ShopGetItemInfo
	{
		public static void Execute(MonoBehaviour monoBehaviour)
		{
			Debug.Log("ShopGetItemInfo");

			string action = "shop/get_item_info";
			
			string uri = NetworkManager.GetUri(action);
			
			WWWClient client = new WWWClient(monoBehaviour, uri, 60.0f);
			client.Timeout = 10.0f;

			client.OnDone = delegate(WWW www) {
				var res = Json.Deserialize(www.text) as Dictionary<string, object>;

				Debug.Log(www.text);

				// Reading "code" throws if the response lacks it or holds a non-integer.
				var code    = (long) res["code"];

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
