/*
 * Posts a price to check_over_limit and only logs whether the amount is within the limit. On a 200
 * code it logs result and expence, and writes an error log when result is not "0". Other codes,
 * and failed or disposed requests, show an error dialog.
 */
using UnityEngine;
using WWWKit;

public class ShopCheckOverLimitt {

	public static void Execute (MonoBehaviour monoBehaviour, string price) {

		DebugEx.Log ("ShopCheckOverLimitt");

		string url = "shop/check_over_limit";
		url = NetworkManager.GetUri(url);

		WWWClient wwwClient = new WWWClient (monoBehaviour, url, 60);

		wwwClient.Timeout = 10f;

		wwwClient.AddData("price", price);

		wwwClient.OnDone = delegate (WWW www) {
			var js = MiniJSON.Json.Deserialize(www.text) as System.Collections.Generic.Dictionary<string, object>;
			DebugEx.Log(www.text);
			long code = (long)js["code"];
			switch (code) {
			case 200: // Status OK
				DebugEx.LogWarning("result  : " + (string)js["result"]);
				DebugEx.LogWarning("expence : " + (string)js["expence"]);
				// Equals compares the boxed value with the string "0". Only a JSON string result
				// can match; a numeric 0 would not.
				if (js["result"].Equals("0")) {
					//購入可能
				} else {
					DebugEx.LogError("上限金額に達しています");
				}
				break;
			default:
				string messageDefault = (string)js["message"];
				DebugEx.LogWarning("code    : " + code );
				DebugEx.LogWarning("message : " + messageDefault);
				PurchaseManager.ErrorDialog(20001);
				break;
			}
			return;
		};

		wwwClient.OnFail = delegate (WWW www) {
			PurchaseManager.ErrorDialog(20001);
			return;
		};

		wwwClient.OnDisposed = delegate () {
			PurchaseManager.ErrorDialog(20002);
			return;
		};

		wwwClient.Request();
	}
}
