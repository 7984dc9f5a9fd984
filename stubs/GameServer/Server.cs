// Stand-in for the game's server: an HttpListener on 127.0.0.1 that answers the client's API paths and pages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace GameServer
{
	public partial class Server : IDisposable
	{
		/// <summary>
		/// One request as the routes see it: the path under dir, and the query, form and cookie values.
		/// </summary>
		private class Request
		{
			public string Method;
			public string Path;
			public string RawPath;
			public Dictionary<string, string> Query = new Dictionary<string, string>();
			public Dictionary<string, string> Form = new Dictionary<string, string>();
			public Dictionary<string, string> Cookies = new Dictionary<string, string>();
		}

		private class Reply
		{
			public int Status = 200;
			public string ContentType = "application/json; charset=utf-8";
			public string Body = string.Empty;
			public byte[] Data;
			public string SetCookie;
		}

		private readonly string prefix;
		private readonly string dir;
		private readonly object gate = new object();
		private HttpListener listener;
		private Thread thread;

		public event Action<string> OnRequest;

		public bool IsRunning {
			get {
				var l = listener;
				return l != null && l.IsListening;
			}
		}

		public Server(string prefix, string dir)
		{
			this.prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
			dir = (dir ?? string.Empty).Trim('/');
			this.dir = dir.Length == 0 ? string.Empty : dir + "/";
			loadData();
		}

		/// <summary>
		/// The client's base URL: prefix + dir.
		/// </summary>
		private string BaseUrl {
			get { return prefix + dir; }
		}

		public void Start()
		{
			lock (gate) {
				if (listener != null) {
					return;
				}
				listener = new HttpListener();
				listener.Prefixes.Add(prefix);
				listener.Start();
				thread = new Thread(loop) { IsBackground = true, Name = "GameServer" };
				thread.Start(listener);
			}
		}

		public void Stop()
		{
			HttpListener l;
			Thread t;
			lock (gate) {
				l = listener;
				t = thread;
				listener = null;
				thread = null;
			}
			if (l == null) {
				return;
			}
			l.Stop();
			l.Close();
			if (t != Thread.CurrentThread) {
				t.Join(2000);
			}
		}

		public void Dispose()
		{
			Stop();
		}

		private void loop(object state)
		{
			var l = (HttpListener)state;
			while (l.IsListening) {
				HttpListenerContext context;
				try {
					context = l.GetContext();
				} catch (Exception) {
					break;
				}
				try {
					handle(context);
				} catch (Exception e) {
					Console.Error.WriteLine("GameServer: " + e);
					try { context.Response.Abort(); } catch (Exception) { }
				}
			}
		}

		private void handle(HttpListenerContext context)
		{
			var req = context.Request;
			var onRequest = OnRequest;
			if (onRequest != null) {
				onRequest(req.HttpMethod + " " + req.RawUrl);
			}

			var request = new Request();
			request.Method = req.HttpMethod;
			var path = req.Url.AbsolutePath.TrimStart('/');
			request.RawPath = "/" + path;
			request.Path = path.StartsWith(dir, StringComparison.Ordinal) ? path.Substring(dir.Length) : null;
			parsePairs(req.Url.Query.TrimStart('?'), request.Query);
			foreach (Cookie c in req.Cookies) {
				request.Cookies[c.Name] = c.Value;
			}
			if (req.HasEntityBody) {
				byte[] body;
				using (var ms = new MemoryStream()) {
					req.InputStream.CopyTo(ms);
					body = ms.ToArray();
				}
				var type = req.ContentType ?? string.Empty;
				if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase)) {
					parseMultipart(body, type, request.Form);
				} else {
					parsePairs(Encoding.UTF8.GetString(body), request.Form);
				}
			}

			var reply = route(request);

			var res = context.Response;
			var bytes = reply.Data ?? Encoding.UTF8.GetBytes(reply.Body);
			res.StatusCode = reply.Status;
			res.ContentType = reply.ContentType;
			if (reply.SetCookie != null) {
				res.AppendHeader("Set-Cookie", reply.SetCookie);
			}
			res.ContentLength64 = bytes.Length;
			res.OutputStream.Write(bytes, 0, bytes.Length);
			res.OutputStream.Close();
		}

		/// <summary>
		/// "a=1&amp;b=x%20y" (query or form-urlencoded body) into the dictionary; a later key wins.
		/// </summary>
		private static void parsePairs(string text, Dictionary<string, string> into)
		{
			if (string.IsNullOrEmpty(text)) {
				return;
			}
			foreach (var pair in text.Split('&')) {
				if (pair.Length == 0) {
					continue;
				}
				var i = pair.IndexOf('=');
				var key = i < 0 ? pair : pair.Substring(0, i);
				var value = i < 0 ? string.Empty : pair.Substring(i + 1);
				into[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
			}
		}

		/// <summary>
		/// multipart/form-data (a WWWForm with binary data) into name/value pairs; values read as UTF-8.
		/// </summary>
		private static void parseMultipart(byte[] body, string contentType, Dictionary<string, string> into)
		{
			var b = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (b < 0) {
				return;
			}
			var boundary = "--" + contentType.Substring(b + 9).Split(';')[0].Trim().Trim('"');
			// Latin-1 keeps every byte as one char, so the parts can be cut as text and turned back into bytes.
			var latin1 = Encoding.Latin1;
			var text = latin1.GetString(body);
			foreach (var part in text.Split(boundary)) {
				var head = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
				if (head < 0) {
					continue;
				}
				var headers = part.Substring(0, head);
				var n = headers.IndexOf("name=\"", StringComparison.OrdinalIgnoreCase);
				if (n < 0) {
					continue;
				}
				var name = headers.Substring(n + 6, headers.IndexOf('"', n + 6) - (n + 6));
				var value = part.Substring(head + 4);
				if (value.EndsWith("\r\n", StringComparison.Ordinal)) {
					value = value.Substring(0, value.Length - 2);
				}
				into[name] = Encoding.UTF8.GetString(latin1.GetBytes(value));
			}
		}
	}
}
