// Stand-in for the native web view plugin's C# side (WebView): fetches the asked URL over HTTP, keeps it, reports it loaded and passes page messages to the program.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class WebView : MonoBehaviour
{
	// One browser session for every web view: cookies are kept as a browser keeps them.
	static readonly HttpClient http = new HttpClient(new HttpClientHandler {
		CookieContainer = new CookieContainer(),
		UseCookies = true,
		AllowAutoRedirect = true,
	});

	/// <summary>Raised with the URL each time a page has finished loading.</summary>
	public static event Action<string> UrlLoaded;

	/// <summary>The native view object (set by subclasses; nothing runs behind it here).</summary>
	protected AndroidJavaObject webView;

	public string UserAgent { get; set; }
	public bool Visible { get; set; }
	public Vector2 Position { get; set; }
	public Vector2 Size { get; set; }

	/// <summary>The URL of the page shown (or being loaded).</summary>
	public string CurrentUrl { get; private set; }

	public Action<string> OnUrlChanged { get; set; }
	public Action<int> OnProgressChanged { get; set; }
	public Action OnReceivedError { get; set; }
	public Action OnKeyboardVisible { get; set; }
	public Action OnKeyboardInvisible { get; set; }

	Action<string> sendMessageToApp;
	CancellationTokenSource loading;
	Task<HttpResponseMessage> response;
	bool urlChangePending;

	/// <summary>
	/// Sets the view up. sendMessageToAppCallback receives each "dciapp://..." message a page sends.
	/// </summary>
	public void Init(Action<string> sendMessageToAppCallback = null, string userAgent = null, bool useHardwareAccelerated = false, bool tryUseWKWebView = false)
	{
		sendMessageToApp = sendMessageToAppCallback;
		UserAgent = userAgent;
		Visible = false;
		Position = Vector2.zero;
		Size = new Vector2(Screen.width, Screen.height);
	}

	/// <summary>
	/// Loads a page: a GET, or a form POST of <paramref name="post"/> when given. The page-start
	/// (OnUrlChanged) and the end (OnProgressChanged(100), UrlLoaded) are reported from Update, as the
	/// native view reports them on later frames. A "javascript:" URL runs in the page shown and loads nothing.
	/// </summary>
	public void LoadUrl(string url, Dictionary<string, string> post = null)
	{
		if (url == null || url.StartsWith("javascript:")) {
			return;
		}
		StopLoading();
		CurrentUrl = url;
		urlChangePending = true;

		loading = new CancellationTokenSource();
		try {
			HttpRequestMessage request = new HttpRequestMessage(post != null ? HttpMethod.Post : HttpMethod.Get, new Uri(url, UriKind.Absolute));
			if (!string.IsNullOrEmpty(UserAgent)) {
				request.Headers.TryAddWithoutValidation("User-Agent", UserAgent);
			}
			if (post != null) {
				request.Content = new FormUrlEncodedContent(post);
			}
			response = http.SendAsync(request, loading.Token);
		} catch (Exception e) {
			response = Task.FromException<HttpResponseMessage>(e);
		}
	}

	public void StopLoading()
	{
		if (loading != null) {
			loading.Cancel();
			loading = null;
		}
		response = null;
	}

	public void ClearCache()
	{
	}

	public void OnMenuShow()
	{
	}

	public void OnMenuClosed()
	{
	}

	/// <summary>
	/// Hands a message from the page (a "dciapp://..." URL) to the program, as the native view does
	/// when a page navigates to it.
	/// </summary>
	public void SendMessageFromPage(string message)
	{
		if (sendMessageToApp != null) {
			sendMessageToApp(message);
		} else {
			// A subclass that keeps its own callback receives it by name, as the native side sends it.
			SendMessage("SwfcSendMessageToApp", message, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Update()
	{
		if (urlChangePending) {
			urlChangePending = false;
			if (OnUrlChanged != null) {
				OnUrlChanged(CurrentUrl);
			}
		}
		if (response == null || !response.IsCompleted) {
			return;
		}
		Task<HttpResponseMessage> done = response;
		response = null;
		loading = null;

		if (done.IsCanceled || done.IsFaulted) {
			if (OnReceivedError != null) {
				OnReceivedError();
			}
			return;
		}
		using (HttpResponseMessage message = done.Result) {
			// Followed redirects change the URL shown.
			Uri shown = message.RequestMessage != null ? message.RequestMessage.RequestUri : null;
			if (shown != null && shown != new Uri(CurrentUrl)) {
				CurrentUrl = shown.ToString();
				if (OnUrlChanged != null) {
					OnUrlChanged(CurrentUrl);
				}
			}
		}
		if (OnProgressChanged != null) {
			OnProgressChanged(100);
		}
		if (UrlLoaded != null) {
			UrlLoaded(CurrentUrl);
		}
	}
}
