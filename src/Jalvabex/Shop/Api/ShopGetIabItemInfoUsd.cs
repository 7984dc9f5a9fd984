/*
 * Requests "shop/get_iab_item_info_usd" and, on code 200, passes the "items" list from the reply
 * to PurchaseManager.SetIabUsdItemList. Unlike the sibling requests, a non-200 code shows no
 * dialog. Failures and errors still show dialogs 20001 and 20002.
 */
using MiniJSON;
using Jalvabex.Core;
using Jalvabex.Network;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalvabex.Controllers;

namespace Jalvabex.Shop.Api
{	public class ShopGetIabItemInfoUsd
	{	[System.Obsolete("An old API.", false)]
		public static void Execute(MonoBehaviour monoBehaviour)
		{	Execute();}	// Execute
		public static void Execute()
		{	Debug.Log("ShopGetIabItemInfoUsd");
		// 2020/4/8 ここに構築用のURLを渡す
			string url = "shop/get_iab_item_info_usd";
			url = NetworkManager.GetUri (url);
			NetworkManagerSecured.Instance.Request(url, false, null, (int id, WWW www) =>
			{ // NetworkManagerSecured.Instance.Request _onSuccess
				// The reply is read through the non-generic IDictionary and IList, so the items
				// are passed on as parsed JSON objects without conversion to typed entries.
				IDictionary dict = (IDictionary)Json.Deserialize (www.text);
				long code = (long)dict["code"];
				switch(code)
				{	case 200:
				IList items = (IList)dict ["items"];
				PurchaseManager.SetIabUsdItemList(items);
						break;
					default:
						string message = (string)dict ["message"];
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
