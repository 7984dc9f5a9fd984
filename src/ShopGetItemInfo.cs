/*
 * Sends a request to get_item_info. The done handler parses the response, logs it and reads its
 * code without acting on it. A failed or disposed request opens an error dialog.
 */
using UnityEngine;
using WWWKit;

public class ShopGetItemInfo {

	public static void Execute (MonoBehaviour monoBehaviour) {

		DebugEx.Log ("ShopGetItemInfo");
    
		string url = "shop/get_item_info";
		url = NetworkManager.GetUri(url);
    
		WWWClient wwwClient = new WWWClient (monoBehaviour, url, 60);
    
		wwwClient.Timeout = 10f;
    
		wwwClient.OnDone = delegate (WWW www) {
			var js = MiniJSON.Json.Deserialize(www.text) as System.Collections.Generic.Dictionary<string, object>;
			DebugEx.Log(www.text);
			long code = (long)js["code"];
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
