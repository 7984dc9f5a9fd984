/*
 * Requests the player's shop status from get_shop_info_all. On a 200 code it logs crystal and card
 * counts and their maximums as warnings. Any other code logs the code and message and shows error
 * dialog 20001, as does a failed request. A disposed request shows 20002.
 */
using UnityEngine;
using WWWKit;

public class ShopGetShopInfoAll {
    
    public static void Execute (MonoBehaviour monoBehaviour) {
        
        DebugEx.Log ("ShopGetShopInfoAll");
        
        string url = "shop/get_shop_info_all";
    	url = NetworkManager.GetUri(url);
        
        WWWClient wwwClient = new WWWClient (monoBehaviour, url, 60);
        
        wwwClient.Timeout = 10f;
        
        wwwClient.OnDone = delegate (WWW www) {
            var js = MiniJSON.Json.Deserialize(www.text) as System.Collections.Generic.Dictionary<string, object>;
            DebugEx.Log(www.text);
            // code must be a JSON integer for the long unbox. The crystal and card fields must be
            // JSON strings, or their string casts throw.
            long code = (long)js["code"];
            switch (code) {
            case 200: // Status OK
                DebugEx.LogWarning("crystal     : " + (string)js["crystal"]);
                DebugEx.LogWarning("crystal_max : " + (string)js["crystal_max"]);
                DebugEx.LogWarning("card_num    : " + (string)js["card_num"]);
                DebugEx.LogWarning("card_max    : " + (string)js["card_max"]);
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
