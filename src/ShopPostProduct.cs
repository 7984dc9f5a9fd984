/*
 * Posts product, locale and type_id to post_product. Success is judged from the result field, not
 * from code. Only the string "true" counts as success and is logged. Anything else, including a
 * JSON boolean true, opens error dialog 20001.
 */
using UnityEngine;
using WWWKit;

public class ShopPostProduct {
    
    public static void Execute (MonoBehaviour monoBehaviour, string product, string locale, string type_id) {
        
        DebugEx.Log ("ShopPostProduct");
        
        string url = "shop/post_product";
    	url = NetworkManager.GetUri(url);
        
        WWWClient wwwClient = new WWWClient (monoBehaviour, url, 60);
        
        wwwClient.Timeout = 10f;
        
        wwwClient.AddData("product", product);
        wwwClient.AddData("locale", locale);
        wwwClient.AddData("type_id", type_id);
        
        wwwClient.OnDone = delegate (WWW www) {
            var js = MiniJSON.Json.Deserialize(www.text) as System.Collections.Generic.Dictionary<string, object>;
            DebugEx.Log(www.text);
            if (js["result"].Equals("true")) {
                DebugEx.Log("result : " + (string)js["result"]);
            } else {
                // code is cast to string here, unlike the other shop requests, which unbox it as a
                // long. A numeric code would throw InvalidCastException.
                string code = (string)js["code"];
                string message = (string)js["message"];
                PurchaseManager.ErrorDialog(20001);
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
