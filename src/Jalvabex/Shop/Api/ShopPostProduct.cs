/*
 * Posts a product, locale and type id to "shop/post_product" and checks the "result" field of the
 * reply. Success here is judged by "result" being the string "true" rather than by a code, and
 * that result is logged. Any other value reads code and message and shows dialog 20001. Failure
 * and error show 20001 and 20002, and each handler releases the request id.
 */
using MiniJSON;
using Jalvabex.Core;
using Jalvabex.Network;
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalvabex.Controllers;

namespace Jalvabex.Shop.Api
{	public class ShopPostProduct
	{	[System.Obsolete("An old API.", false)]
		public static void Execute(MonoBehaviour monoBehaviour, string product, string locale, string typeID)
		{	Execute(product, locale, typeID);}	// Execute
		public static void Execute(string product, string locale, string typeID)
		{	Debug.Log("ShopPostProduct");
		// 2020/4/8 ここに構築用のURLを渡す
			string url = "shop/post_product";
			url = NetworkManager.GetUri (url);
			Dictionary<string, string> parameters = new Dictionary<string, string>() {
				{ "product", product},
				{ "locale", locale},
				{ "type_id", typeID},
			};
			NetworkManagerSecured.Instance.Request(url, false, parameters, (int id, WWW www) =>
			{ // NetworkManagerSecured.Instance.Request _onSuccess
				Dictionary<string, object> dict = Json.Deserialize (www.text) as Dictionary<string, object>;
				// The comparison is against the string "true". A JSON boolean true, which MiniJSON
				// parses as a bool, does not match and takes the error branch.
				if (dict ["result"].Equals ("true"))
				{	Debug.Log (("result : " + (string)dict ["result"]));}	// if
				else
				{	string code = (string)dict ["code"];
					string message = (string)dict ["message"];
					PurchaseManager.ErrorDialog(20001L);}	// else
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
