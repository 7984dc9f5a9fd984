/*
 * Posts to shop/accept_receipt with no form data and logs the parsed response on success.
 */
using JALVABEX.App;
using JALVABEX.Core;
using JALVABEX.Util;
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

namespace JALVABEX.Shop.Api
{
	public class ShopAcceptReceipt
	{
		public static void Execute(MonoBehaviour monoBehaviour)
		{
			string action = "shop/accept_receipt";

			string uri = NetworkManager.GetUri(action);
			
			WWWClient client = new WWWClient(monoBehaviour, uri, 60.0f);
			client.Timeout = 10.0f;

			client.OnDone = delegate(WWW www) {
				var res = Json.Deserialize(www.text) as Dictionary<string, object>;

				Debug.Log(www.text);

			};
			// Only the fail and dispose paths end the controller's processing state; the done path
			// just logs.
			client.OnFail = delegate(WWW www) {

				Controller.EndProcessing();

			};
			client.OnDisposed = delegate() {
			
				Controller.EndProcessing();

			};
			client.Request();
		}
	}
}
