/*
 * Requests shop/get_shop_info_all and, on code 200, logs the crystal count and cap and the card
 * count and cap; other codes, failure and disposal show error dialogs.
 */
using JALVABEX.App;
using JALVABEX.Core;
using JALVABEX.Util;
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

namespace JALVABEX.Shop.Api
{
	public class ShopGetShopInfoAll
	{
		public static void Execute(MonoBehaviour monoBehaviour)
		{
			Debug.Log( "ShopGetShopInfoAll" );

			string action = "shop/get_shop_info_all";
			
			string uri = NetworkManager.GetUri(action);
			
			WWWClient client = new WWWClient(monoBehaviour, uri, 60.0f);
			client.Timeout = 10.0f;

			client.OnDone = delegate(WWW www) {
				var res = Json.Deserialize(www.text) as Dictionary<string, object>;

				Debug.Log(www.text);

				// The cast requires code to be a whole number; on 200 each logged field must be a
				// string, or its cast throws.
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
							//クリスタル所持数(value)
							Debug.LogWarning("crystal     : " + (string) res["crystal"]);
							//クリスタル所持上限(value)
							Debug.LogWarning("crystal_max : " + (string) res["crystal_max"]);
							//カード所持数(value)
							Debug.LogWarning("card_num    : " + (string) res["card_num"]);
							//カード所持上限(value)
							Debug.LogWarning("card_max    : " + (string) res["card_max"]);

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
