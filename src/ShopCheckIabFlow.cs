/*
 * Asks the server whether an in-app purchase may proceed and, if allowed, starts it. Execute posts
 * price and product_id to check_iab_flow. A 200 code with result 0 calls IabPlugin.BuyItem. A 200
 * code with any other result opens error dialog 10001. Other codes and failed requests show 20001,
 * and a disposed request shows 20002.
 */
using UnityEngine;
using WWWKit;

public class ShopCheckIabFlow {

	public static void Execute(MonoBehaviour monoBehaviour, string price, string product_id) {

		DebugEx.Log("ShopCheckIabFlow");

		string url = "shop/check_iab_flow";
		url = NetworkManager.GetUri(url);

		WWWClient wwwClient = new WWWClient(monoBehaviour, url, 60);

		wwwClient.Timeout = 10f;

		wwwClient.AddData("price", price);
		wwwClient.AddData("product_id", product_id);

		wwwClient.OnDone = delegate(WWW www) {
			var js = MiniJSON.Json.Deserialize(www.text) as System.Collections.Generic.Dictionary<string, object>;
			DebugEx.Log(www.text);
			long code = (long)js["code"];
			long result = (long)js["result"];
			// The nonce is passed to IabPlugin.SetPayload for every parsed response, before the
			// code is checked, so it is in place when BuyItem runs.
			IabPlugin.SetPayload((string)js["nonce"]);
			switch (code) {
			case 200: // Status OK

				// if result == 0 : can purchase , otherwise : can not purchase
				if (result == 0) {
						IabPlugin.BuyItem (product_id);
					} else {
						string message = "It cannot purchase.";
						DebugEx.LogError (message);
						PurchaseManager.ErrorDialog (10001);
					}

				break;
			default:
				string messageDefault = (string)js["message"];
				DebugEx.LogWarning("code    : " + code);
				DebugEx.LogWarning("message : " + messageDefault);
				PurchaseManager.ErrorDialog(20001);
				break;
			}

			return;
		};

		wwwClient.OnFail = delegate(WWW www) {
			PurchaseManager.ErrorDialog(20001);
			return;
		};

		wwwClient.OnDisposed = delegate() {
			PurchaseManager.ErrorDialog(20002);
			return;
		};

		wwwClient.Request();
	}
}
