/*
 * Android WebView subclass that creates its own Java plugin object and sends messages from the
 * page to a C# callback. Init hides the base Init with new, so a call through a WebView reference
 * runs the base version instead. Both message methods forward to the callback that Init stores.
 */
using UnityEngine;

namespace Jalvabex.Core {
	public class SwfcWebView : WebView {
		new public void Init(System.Action<string> sendMessageToAppCallback = null, string userAgent = null, bool useHardwareAccelerated = false, bool tryUseWKWebView = false) {
			webView = new AndroidJavaObject("jp.garvetra.swfcwebview.SWFCWebViewPlugin");
			webView.Call("_WebViewPlugin_Init", name, userAgent, useHardwareAccelerated, UnityEngine.Debug.isDebugBuild);
			UserAgent = userAgent;
			sendMessageToApp = sendMessageToAppCallback;
			Visible = false;
			Position = Vector2.zero;
			// Starts hidden at the origin, sized to the screen as it is when Init runs.
			Size = new Vector2(Screen.width, Screen.height);
		}

		//-----------------------------------

		private System.Action<string> sendMessageToApp;
	
		//----------------------------------------------
		// Callback
		
		public void SwfcSendMessageToApp(string message) {
			// Init must run first; otherwise sendMessageToApp is null and this call throws.
			this.sendMessageToApp(message);
		}
		
		//-----------------------------------
		// Obsolete method for internal use.

		[System.Obsolete("An old API. Use SwfcSendMessageToApp instead.", false)]
		public void SWFCSendMessageToApp(string message) {
			this.SwfcSendMessageToApp(message);
		}
	}
}
