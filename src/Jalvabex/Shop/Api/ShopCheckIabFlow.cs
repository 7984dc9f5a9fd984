/*
 * Asks "shop/check_iab_flow" whether an in-app purchase of the given product at the given price
 * may start, and starts it when allowed. The nonce from the reply is handed to IabPlugin as the
 * payload before the code is examined, so it is set even when the purchase is refused. A 200 code
 * with result 0 calls IabPlugin.BuyItem, and a nonzero result shows dialog 10001. Other codes and
 * transport failures show 20001, and errors show 20002.
 */
using MiniJSON;
using Jalvabex.Core;
using Jalvabex.Network;
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalvabex.Controllers;

namespace Jalvabex.Shop.Api
{	public class ShopCheckIabFlow
	{	[System.Obsolete("An old API.", false)]
		public static void Execute(MonoBehaviour monoBehaviour, string price, string productID)
		{	Execute(price, productID);}	// Execute
		public static void Execute(string price, string productID)
		{	Debug.Log("ShopCheckIabFlow");
		// 2020/4/8 ここに構築用のURLを渡す
			string url = "shop/check_iab_flow";
			url = NetworkManager.GetUri (url);
			Dictionary<string, string> parameters = new Dictionary<string, string>() {
				{ "price", price },
				{ "product_id", productID },
			};
			NetworkManagerSecured.Instance.Request(url, false, parameters, (int id, WWW www) =>
			{ // NetworkManagerSecured.Instance.Request _onSuccess
				Dictionary<string, object> dict = Json.Deserialize (www.text) as Dictionary<string, object>;
				Debug.Log(www.text);
				long code = (long)dict["code"];
				long result = (long)dict["result"];
				// This runs ahead of BuyItem in the same handler, so the purchase launched below
				// already has this nonce as its payload.
				IabPlugin.SetPayload((string)dict["nonce"]);
				switch(code)
				{	case 200:
						if (result == 0)
						{	IabPlugin.BuyItem (productID);}	// if
						else
						{	string message = "It cannot purchase.";
						Debug.LogError(message);
							PurchaseManager.ErrorDialog(10001L);}	// else
						break;
					default:
						string messageTmp = (string)dict ["message"];
						Debug.LogWarning (("code    : " + code));
						Debug.LogWarning (("message : " + messageTmp));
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
				PurchaseManager.ErrorDialog(

					20002L);
				NetworkManagerSecured.Instance.Release (id);
			});	// NetworkManagerSecured.Instance.Request
		} // Execute
	} // class
} // namespace
