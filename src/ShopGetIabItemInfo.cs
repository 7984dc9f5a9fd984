/*
 * Fetches the in-app item list and continues the purchase chain. On a 200 code it hands the raw
 * response to IabPlugin.SetItemList and calls GetList. With a non-empty product_id it goes on to
 * ShopCheckIabFlow, passing that item's price. With an empty product_id it requests USD prices
 * through ShopGetIabItemInfoUsd.
 */
using UnityEngine;
using WWWKit;

public class ShopGetIabItemInfo {

	public static void Execute (MonoBehaviour monoBehaviour, string product_id) {

		DebugEx.Log ("ShopGetIabItemInfo");

		DebugEx.Log(product_id);

		string url = "shop/get_iab_item_info";
		url = NetworkManager.GetUri(url);

		DebugEx.Log(url);

		WWWClient wwwClient = new WWWClient (monoBehaviour, url, 60);

		wwwClient.Timeout = 10f;

		wwwClient.OnDone = delegate (WWW www) {
			var js = MiniJSON.Json.Deserialize(www.text) as System.Collections.Generic.Dictionary<string, object>;
			DebugEx.Log(www.text);
			long code = (long)js["code"];
			switch (code) {
			case 200: // Status OK
				IabPlugin.SetItemList(www.text);
				IabPlugin.GetList();
				// product_id must not be null, because calling Equals on it would throw.
				if (!product_id.Equals(string.Empty)) {
					ShopCheckIabFlow.Execute (monoBehaviour, IabPlugin.GetPrice (product_id), product_id);
				} else {
					ShopGetIabItemInfoUsd.Execute (monoBehaviour);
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
