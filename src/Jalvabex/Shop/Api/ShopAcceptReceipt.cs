/*
 * Sends a parameterless request to "shop/accept_receipt" through the secured network manager, with
 * success, failure and error handlers that each end by releasing the request id. On success it
 * parses the response body as JSON. On failure or error it ends the controller's processing
 * indicator.
 */
using MiniJSON;
using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.Network;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvabex.Shop.Api
{	public class ShopAcceptReceipt
	{	[System.Obsolete("An old API.", false)]
		public static void Execute(MonoBehaviour monoBehaviour)
		{	Execute();}	// Execute
		public static void Execute()
		{	string url = "shop/accept_receipt";
	// 2020/4/8 ここに構築用のURLを渡す
			url = NetworkManager.GetUri (url);
			// Passing null sends no form fields. The three lambdas are, in order, the success,
			// failure and error handlers.
			NetworkManagerSecured.Instance.Request(url, false, null, (int id, WWW www) =>
			{ // NetworkManagerSecured.Instance.Request _onSuccess
				Dictionary<string, object> dict = Json.Deserialize (www.text) as Dictionary<string, object>;

				NetworkManagerSecured.Instance.Release (id);
			}, (int id) =>
			{ // NetworkManagerSecured.Instance.Request _onFailure
				Controller.EndProcessing ();	// コントローラ(処理中表示終了)
				NetworkManagerSecured.Instance.Release (id);
			}, (int id) =>
			{ // NetworkManagerSecured.Instance.Request _onError
				Controller.EndProcessing ();	// コントローラ(処理中表示終了)
				NetworkManagerSecured.Instance.Release (id);
			});	// NetworkManagerSecured.Instance.Request
		} // Execute
	} // class
} // namespace
