/*
 * Posts a purchase's article id, price, result JSON and signature to "shop/accept_signature" and
 * acts on the "code" field of the reply. A 200 code consumes the product and sends ad data through
 * PurchaseManager, then either loads the returned redirect URL or finishes the purchase. Any other
 * code, a failure or an error shows an error dialog instead. The product id is not sent to the
 * server; the success handler captures it for the consume and ad-data calls.
 */
using MiniJSON;
using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.Network;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvabex.Shop.Api
{	public class ShopAcceptSignature
	{	[System.Obsolete("An old API.", false)]
		public static void Execute(MonoBehaviour monoBehaviour, string articleID, string price, string resultJson, string signature, string productID)
		{	Execute(articleID, price, resultJson, signature, productID);}	// Execute
		public static void Execute(string articleID, string price, string resultJson, string signature, string productID)
		{	Debug.Log("ShopAcceptSignature");
		// 2020/4/8 ここに構築用のURLを渡す
			string url = "shop/accept_signature";
			url = NetworkManager.GetUri (url);
			Dictionary<string, string> parameters = new Dictionary<string, string>() {
				{ "article_id", articleID },
				{ "price", price },
				{ "result_json", resultJson },
				{ "signature", signature },
			};
			NetworkManagerSecured.Instance.Request(url, false, parameters, (int id, WWW www) =>
			{ // NetworkManagerSecured.Instance.Request _onSuccess
				Dictionary<string, object> dict = Json.Deserialize (www.text) as Dictionary<string, object>;
				Debug.Log(www.text);
				Debug.Log(productID);
				// The cast expects the code as a long, which is how MiniJSON returns JSON
				// integers.
				long code = (long)dict ["code"];
				switch(code)
				{	case 200:
						PurchaseManager.Consume (productID);
						PurchaseManager.SendAdData (productID, string.Empty, string.Empty);
						string redirectUrl = (string)dict ["redirectUrl"];
						// A JSON null redirectUrl arrives as null and selects Finish instead of
						// loading a page.
						if (redirectUrl != null)
						{	Controller.LoadUrl (redirectUrl);}	// if
						else
						{	PurchaseManager.Finish ();}	// else
						break;
					default:
						string message = (string)dict ["message"];
						Debug.LogWarning (("code    : " + code));
						Debug.LogWarning (("message : " + message));
						PurchaseManager.ErrorDialog(20001L);
						break;
				}	// switch

				NetworkManagerSecured.Instance.Release (id);
			}, (int id) =>
			{ // NetworkManagerSecured.Instance.Request _onFailure
				PurchaseManager.ErrorDialog(20001L);
				NetworkManagerSecured.Instance.Release (id);
			}, (int id) =>
			{ // NetworkManagerSecured.Instance.Request _onError
				PurchaseManager.ErrorDialog(20002L);
				NetworkManagerSecured.Instance.Release (id);
			});	// NetworkManagerSecured.Instance.Request
		} // Execute
	} // class
} // namespace
