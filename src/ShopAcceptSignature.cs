/*
 * Sends a purchase's article ID, price, result JSON and signature to shop/accept_signature for
 * confirmation. On code 200 it consumes the product, sends ad data, and then follows the server's
 * redirectUrl, or finishes the purchase when that URL is null. Other codes log the code and
 * message and show a purchase error dialog. Failure and disposal each show a purchase error
 * dialog, with different codes.
 */
using UnityEngine;
using System.Collections.Generic;

using MiniJSON;
using WWWKit;

using UI;
using ModalKit;

using DialogSetting = ModalManager.DialogSetting;

public class ShopAcceptSignature
{
	/// <summary>
	/// product_id is not sent to the server; it is used only on success for Consume and SendAdData.
	/// </summary>
	public static void Execute (MonoBehaviour monoBehaviour, string article_id, string price, string result_json, string signature, string product_id)
	{

		DebugEx.LogError ("ShopAcceptSignature");
		string path = "shop/accept_signature";
		path = NetworkManager.GetUri (path);
		
		WWWClient client = new WWWClient (monoBehaviour, path, 60f);

		client.Timeout 		= 10f;
		client.AddData ("article_id", article_id);
		client.AddData ("price", price);
		client.AddData ("result_json", result_json);
		client.AddData ("signature", signature);

		client.OnDone     = (WWW www) => {
			Dictionary<string, object> body = Json.Deserialize(www.text) as Dictionary<string, object>;
			DebugEx.Log (www.text);
			DebugEx.Log (product_id);
			
			long code = (long)body["code"];
			switch (code)
			{
				case 200:
				// Success
				// finish and redirect
                PurchaseManager.Consume(product_id);
                PurchaseManager.SendAdData(product_id, "", "");

                string redirectUrl = (string)body["redirectUrl"];
				if(redirectUrl != null){
					BaseSystem.LoadUrl (redirectUrl);
				}else{
                	PurchaseManager.Finish();
				}

				break;
				default:
				string message = (string)body["message"];

				DebugEx.LogWarning ("code    : " + code);
				DebugEx.LogWarning ("message : " + message);
				// Failure, disposal and non-200 replies each show a purchase error dialog; only
				// disposal uses a different code.
				PurchaseManager.ErrorDialog(20001);			
				break;
			}
		};
		client.OnFail     = (WWW www) => {
			PurchaseManager.ErrorDialog(20001);	
		};
		client.OnDisposed = () => {
			PurchaseManager.ErrorDialog(20002);	
		};
		
		client.Request ();
	}
}
