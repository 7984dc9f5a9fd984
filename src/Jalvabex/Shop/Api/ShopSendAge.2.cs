/*
 * Sends the given age type to api/shop/set_age while the controller shows its processing state,
 * and runs the callback once the request completes.
 */
using JALVABEX.App;
using JALVABEX.Core;
using JALVABEX.Util;
using MiniJSON;
using UnityEngine;

namespace JALVABEX.Shop.Api
{
	public class ShopSendAge
	{
		//コールバック
		public delegate void Callback();
		public static void Execute(MonoBehaviour monoBehaviour, string type, ShopSendAge.Callback callback)
		{
			Debug.Log( "ShopSendAge" );

			JALVABEX.App.Controller.StartProcessing();

			string action = "api/shop/set_age";
			
			string uri = NetworkManager.GetUri(action);
			
			WWWClient client = new WWWClient(monoBehaviour, uri, 60.0f);
			client.Timeout = 10.0f;
			client.AddData("type", type);

			client.OnDone = delegate(WWW www) {

				// Only this path ends processing; failure and disposal show dialogs instead.
				// callback must not be null.
				JALVABEX.App.Controller.EndProcessing();
				callback();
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
