/*
 * Posts a price to "shop/check_over_limit" and logs whether the server reports the spending limit
 * as reached. On code 200 it logs the "result" and "expence" fields, and logs an error when result
 * is anything other than "0". It does not start or stop a purchase itself. Other codes and
 * failures show dialog 20001, errors show 20002, and every handler releases the request id.
 */
using MiniJSON;
using Jalvabex.Core;
using Jalvabex.Network;
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalvabex.Controllers;

namespace Jalvabex.Shop.Api
{	public class ShopCheckOverLimitt
	{	[System.Obsolete("An old API.", false)]
		public static void Execute(MonoBehaviour monoBehaviour, string price)
		{	Execute(price);}	// Execute
		public static void Execute(string price)
		{	Debug.Log("ShopCheckOverLimitt");
		// 2020/4/8 ここに構築用のURLを渡す
			string url = "shop/check_over_limit";
			url = NetworkManager.GetUri (url);
			Dictionary<string, string> parameters = new Dictionary<string, string>() {
				{ "price", price},
			};
			NetworkManagerSecured.Instance.Request(url, false, parameters, (int id, WWW www) =>
			{ // NetworkManagerSecured.Instance.Request _onSuccess
				Dictionary<string, object> dict = Json.Deserialize (www.text) as Dictionary<string, object>;
				Debug.Log(www.text);
				long code = (long)dict["code"];
				switch(code)
				{	case 200:
						Debug.LogWarning (("result  : " + (string)dict ["result"]));
						Debug.LogWarning (("expence : " + (string)dict ["expence"]));
						// Only the exact string "0" counts as within the limit. For example, "1"
						// or an empty string reaches the error log.
						if (dict ["result"].Equals ("0"))
						{}	// if
						else
						{	Debug.LogError("上限金額に達しています");
						}	// else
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
