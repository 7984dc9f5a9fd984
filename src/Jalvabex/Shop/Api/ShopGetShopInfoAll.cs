/*
 * Requests "shop/get_shop_info_all" and, on code 200, logs the crystal count and maximum and the
 * card count and maximum returned by the server. Other codes log the code and message and show
 * dialog 20001. Transport failures show 20001 and errors show 20002, and the request id is
 * released at the end of every handler.
 */
using MiniJSON;
using Jalvabex.Core;
using Jalvabex.Network;
using System.Collections.Generic;
using UnityEngine;
using Jalvabex.Controllers;

namespace Jalvabex.Shop.Api
{	public class ShopGetShopInfoAll
	{	[System.Obsolete("An old API.", false)]
		public static void Execute(MonoBehaviour monoBehaviour)
		{	Execute();}	// Execute
		public static void Execute()
		{	Debug.Log("ShopGetShopInfoAll");
		// 2020/4/8 ここに構築用のURLを渡す
			string url = "shop/get_shop_info_all";
			url = NetworkManager.GetUri (url);
			NetworkManagerSecured.Instance.Request(url, false, null, (int id, WWW www) =>
			{ // NetworkManagerSecured.Instance.Request _onSuccess
				Dictionary<string, object> dict = Json.Deserialize (www.text) as Dictionary<string, object>;
				Debug.Log(www.text);
				long code = (long)dict["code"];
				switch(code)
				{	case 200:
						Debug.LogWarning (("crystal     : " + (string)dict ["crystal"]));
						Debug.LogWarning (("crystal_max : " + (string)dict ["crystal_max"]));
						Debug.LogWarning (("card_num    : " + (string)dict ["card_num"]));
						Debug.LogWarning (("card_max    : " + (string)dict ["card_max"]));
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
