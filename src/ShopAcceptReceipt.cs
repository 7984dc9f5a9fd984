/*
 * Calls shop/accept_receipt with a 10-second timeout and sends no data. A reply is only logged and
 * does not change any state. Failure and disposal both call BaseSystem.EndProcessing, so a
 * processing state started elsewhere does not stay open.
 */
using UnityEngine;
using System.Collections.Generic;

using MiniJSON;
using WWWKit;

using UI;
using ModalKit;

using FooterNaviApi;

using DialogSetting = ModalManager.DialogSetting;

public class ShopAcceptReceipt
{
	public static void Execute (MonoBehaviour monoBehaviour)
	{
		string path = "shop/accept_receipt";
		string url  = NetworkManager.GetUri (path);
		
		WWWClient client = new WWWClient (monoBehaviour, url);
		
		// Disposal, and therefore EndProcessing, follows after 10 seconds without a reply.
		client.Timeout 		= 10f;
		
		client.OnDone     = (WWW www) => {
            // just accept for recover problem
			Dictionary<string, object> body = Json.Deserialize(www.text) as Dictionary<string, object>;
			DebugEx.Log (www.text);
		};
		client.OnFail     = (WWW www) => {
			// just accept for recover problem
			BaseSystem.EndProcessing ();
		};
		client.OnDisposed = () => {
			// just accept for recover problem
			BaseSystem.EndProcessing ();
		};
		
		client.Request ();
	}
}
