/*
 * Fetches the in-app item list from shop/get_iab_item_info and passes the raw response to
 * IabPlugin. It then starts the purchase check for product_id, or requests the USD item list when
 * product_id is empty.
 */
using JALVABEX.App;
using JALVABEX.Core;
using JALVABEX.Util;
using MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALVABEX.Shop.Api
{
	public class ShopGetIabItemInfo
	{
		public static void Execute(MonoBehaviour monoBehaviour, string product_id)
		{
			Debug.Log("ShopGetIabItemInfo");
			Debug.Log(product_id);

			string action = "shop/get_iab_item_info";
			
			string uri = NetworkManager.GetUri(action);

			Debug.Log(uri);
			
			WWWClient client = new WWWClient(monoBehaviour, uri, 60.0f);
			client.Timeout = 10.0f;

			client.OnDone = delegate(WWW www) {
				var res = Json.Deserialize(www.text) as Dictionary<string, object>;

				Debug.Log(www.text);

				var code    = (long) res["code"];

				switch (code)
				{
					default :
						{
							Debug.LogWarning("code    : " + code);
							Debug.LogWarning("message : " + (string) res["message"]);

							PurchaseManager.ErrorDialog(20001);
							break;
						}
					case 200 :
						{

							// The whole response text goes to the plugin, so the list is loaded
							// before GetPrice is read below.
							IabPlugin.SetItemList( www.text );

							IabPlugin.GetList();

							// product_id must not be null here; an empty string means listing
							// only.
							if( !product_id.Equals( string.Empty ) )
							{
								// 商品購入セキュア処理
								ShopCheckIabFlow.Execute(monoBehaviour, IabPlugin.GetPrice(product_id), product_id);
							}
							else
							{
								ShopGetIabItemInfoUsd.Execute(monoBehaviour);
							}

							break;
						}
				}

			};
			client.OnFail = delegate(WWW www) {

				PurchaseManager.ErrorDialog(20001);

			};
			client.OnDisposed = delegate() {
			
				PurchaseManager.ErrorDialog(20002);

			};
			client.Request();
		}
	}
}
