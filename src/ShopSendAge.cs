/*
 * Sends an age type to shop/set_age under the api prefix and runs the caller's callback when the
 * request completes. BaseSystem.StartProcessing is called before the request, and EndProcessing is
 * called in the done handler. The response body is not examined before the callback runs.
 */
using UnityEngine;
using WWWKit;

public class ShopSendAge {
    public delegate void Callback();
    
    public static void Execute (MonoBehaviour monoBehaviour, string type, Callback callback) {
        
        DebugEx.Log ("ShopSendAge");
        BaseSystem.StartProcessing();
        
        string url = "api/" + "shop/set_age";
        url = NetworkManager.GetUri(url);
        
        WWWClient wwwClient = new WWWClient (monoBehaviour, url, 60);
        
        wwwClient.Timeout = 10f;
        
        wwwClient.AddData("type", type);
        
        wwwClient.OnDone = delegate (WWW www) {
            BaseSystem.EndProcessing();
            callback();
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
