/*
 * Fetches the in-app item list from "shop/get_iab_item_info", stores it in IabPlugin and continues
 * the purchase chain. With a non-empty product id it looks up that product's price in the stored
 * list and calls ShopCheckIabFlow. With an empty id it requests the USD item list through
 * ShopGetIabItemInfoUsd instead. Non-200 codes and failures show dialog 20001, and errors show
 * 20002.
 */
using MiniJSON;
using Jalvabex.Core;
using Jalvabex.Network;
using System.Collections.Generic;
using UnityEngine;
using Jalvabex.Shop.Api;
using Jalvabex.Controllers;

namespace Jalvabex.Shop.Api
{	public class ShopGetIabItemInfo
	{	[System.Obsolete("An old API.", false)]
		public static void Execute(MonoBehaviour monoBehaviour, string productID)
		{	Execute(productID);}	// Execute
		public static void Execute(string productID)
		{	Debug.Log("ShopGetIabItemInfo");
			Debug.Log(productID);
		// 2020/4/8 ここに構築用のURLを渡す
			string url = "shop/get_iab_item_info";
			url = NetworkManager.GetUri (url);
			NetworkManagerSecured.Instance.Request(url, false, null, (int id, WWW www) =>
			{ // NetworkManagerSecured.Instance.Request _onSuccess
				Dictionary<string, object> dict = Json.Deserialize (www.text) as Dictionary<string, object>;
				long code = (long)dict["code"];
				switch(code)
				{	case 200:
				IabPlugin.SetItemList(www.text);
				IabPlugin.GetList();
				// productID must not be null, since Equals is called on it. An empty string is
				// what skips the purchase check.
				if (! productID.Equals(string.Empty))
				{	ShopCheckIabFlow.Execute(IabPlugin.GetPrice(productID), productID);}	// if
				else
				{
			ShopGetIabItemInfoUsd.Execute ();}	//else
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
