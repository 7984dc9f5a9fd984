/*
 * Requests "shop/get_item_info" with no parameters and, on success, logs the raw response body and
 * releases the request id. The failure and error handlers show dialogs 20001 and 20002 before
 * releasing.
 */
using MiniJSON;
using Jalvabex.Core;
using Jalvabex.Network;
using System.Collections.Generic;
using UnityEngine;
using Jalvabex.Controllers;

namespace Jalvabex.Shop.Api
{	public class ShopGetItemInfo
	{	[System.Obsolete("An old API.", false)]
		public static void Execute(MonoBehaviour monoBehaviour)
		{	Execute();}	// Execute
		public static void Execute()
		{	Debug.Log("ShopGetItemInfo");
		// 2020/4/8 ここに構築用のURLを渡す
			string url = "shop/get_item_info";
			url = NetworkManager.GetUri (url);
			// Passing null sends no form parameters. The handlers that follow are, in order,
			// success, failure and error, and each one ends with Release.
			NetworkManagerSecured.Instance.Request(url, false, null, (int id, WWW www) =>
			{ // NetworkManagerSecured.Instance.Request _onSuccess
				Dictionary<string, object> dict = Json.Deserialize (www.text) as Dictionary<string, object>;
				Debug.Log(www.text);
				long code = (long)dict["code"];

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
