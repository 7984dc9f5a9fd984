/*
 * Requests USD item prices. On a 200 code it passes the response's items list to
 * PurchaseManager.SetIabUsdItemList.
 */
using UnityEngine;
using WWWKit;

public class ShopGetIabItemInfoUsd {

	public static void Execute (MonoBehaviour monoBehaviour) {

		DebugEx.Log ("ShopGetIabItemInfoUsd");
    
		string url = "shop/get_iab_item_info_usd";
		url = NetworkManager.GetUri(url);
    
		DebugEx.Log(url);
    
		WWWClient wwwClient = new WWWClient (monoBehaviour, url, 60);
    
		wwwClient.Timeout = 10f;
    
		wwwClient.OnDone = delegate (WWW www) {
        	// code must be a JSON integer, which MiniJSON returns as a long. Any other type makes
        	// the unboxing cast below throw.
        	var js = MiniJSON.Json.Deserialize(www.text) as System.Collections.IDictionary;
        	DebugEx.Log(www.text);
        	long code = (long) (js["code"]);
        	switch (code) {
        	case 200: // Status OK
            	var items = (System.Collections.IList) js["items"];
            	PurchaseManager.SetIabUsdItemList(items);
            	break;
        	// A non-200 code reads the message but opens no dialog. Only the fail and dispose
        	// handlers show one.
        	default:
            	string messageDefault = (string)js["message"];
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
