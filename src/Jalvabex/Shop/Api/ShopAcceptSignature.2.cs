/*
 * Sends a purchase's article id, price, result JSON and signature to shop/accept_signature. On
 * code 200 it consumes the product, sends ad data, then either follows the returned redirect or
 * finishes the purchase. Every other outcome shows an error dialog.
 */
using JALVABEX.App;
using JALVABEX.Core;
using JALVABEX.Util;
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

namespace JALVABEX.Shop.Api
{
	public class ShopAcceptSignature
	{
		/// <summary>
		/// product_id isn't posted; the done handler uses it for Consume and SendAdData.
		/// </summary>
		public static void Execute(MonoBehaviour monoBehaviour, string article_id, string price,string result_json,string signature, string product_id)
		{
			Debug.LogError( "ShopAcceptSignature" );

			string action = "shop/accept_signature";
			
			string uri = NetworkManager.GetUri(action);
			
			WWWClient client = new WWWClient(monoBehaviour, uri, 60.0f);
			client.Timeout = 10.0f;
			client.AddData( "article_id" , article_id );
			client.AddData( "price" , price );
			client.AddData( "result_json" , result_json );
			client.AddData( "signature" , signature );

			client.OnDone = delegate(WWW www) {
				var res = Json.Deserialize(www.text) as Dictionary<string, object>;

				Debug.Log(www.text);
				Debug.Log(product_id);

				// The direct cast needs "code" present and parsed as a whole number; a missing key
				// throws.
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
							PurchaseManager.Consume(product_id);

							PurchaseManager.SendAdData( product_id , string.Empty , string.Empty ); 

							var redirect = (string) res["redirectUrl"];
							// Only a JSON null skips the redirect; the key itself must be in the
							// response.
							if (redirect != null)
							{
								Controller.LoadUrl(redirect, null, true);
							}
							else
							{
								PurchaseManager.Finish();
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
