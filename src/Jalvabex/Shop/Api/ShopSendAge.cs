/*
 * Sends the given age type to "api/shop/set_age" while the controller shows its processing
 * indicator. The indicator starts before the request and is ended in the success handler, which
 * then invokes the optional callback. The failure and error handlers show dialogs 20001 and 20002.
 * The request id is released after the callback returns.
 */
using MiniJSON;
using Jalvabex.Core;
using Jalvabex.Network;
using System.Collections.Generic;
using UnityEngine;
using System;
using Jalvabex.Controllers;

namespace Jalvabex.Shop.Api
{	public class ShopSendAge // クラス宣言
	{	[System.Obsolete("An old API.", false)]
		// 静的メソッド宣言（モノビヘイビア）
		public static void Execute(MonoBehaviour monoBehaviour, string type, Action callback)
		{	// 静的メソッド引き渡し
			Execute(type, callback);}	// Execute
		// 静的メソッド宣言
		public static void Execute(string type, Action callback)
		{	Debug.Log("ShopSendAge");	// ログ出力
		Controller.StartProcessing();	// コントローラ(処理中表示開始)
			string url = "api/shop/set_age";	// URL文字列宣言
			url = NetworkManager.GetUri (url);	// URL構築
			NetworkManagerSecured.Instance.Request(url, false, new Dictionary<string, string>() {
				{ "type", type },
			}, (int id, WWW www) =>
			{ // NetworkManagerSecured.Instance.Request _onSuccess
				// コントローラ(処理中表示終了)
				Controller.EndProcessing();
				// (nullチェック)
				if (callback != null)
				{	// コールバック関数のInvoke
					// Because EndProcessing runs first, the indicator is already cleared when the
					// callback runs.
					callback();
				}	// if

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
	}	// class
} // namespace
