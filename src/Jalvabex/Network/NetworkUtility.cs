/*
 * Builds, parses and edits the query part of URLs with percent-escaping, and writes session and
 * user identifiers from NetworkManager into a URL. UpdateQuery composes the others: it parses the
 * existing parameters with GetQuery, strips them with RemoveQuery, merges the new values and
 * rebuilds with AddQuery. Each public method throws NullReferenceException for a null URL.
 */
using Jalvabex.Core;
using System.Collections.Generic;
using System.Text;
using System;



namespace Jalvabex.Network {
	public static class NetworkUtility {
		public static string AddQuery(string url, Dictionary<string, string> query) {
			if (url == null) {
				throw new NullReferenceException();
			}

			var sb = new StringBuilder(url);

			if (query != null && query.Count > 0) {
				var start = true;

				// Appends with & when the URL already has a query, e.g. "a?x=1" plus {y: "b c"}
				// gives a?x=1&y=b%20c; a null or empty dictionary returns the URL unchanged.
				sb.Append(url.Contains("?") ? "&" : "?");

				foreach (var e in query) {
					sb.Append(start ? string.Empty : "&");
					sb.Append(Uri.EscapeDataString(e.Key));
					sb.Append("=");
					sb.Append(string.IsNullOrEmpty(e.Value) ? string.Empty : Uri.EscapeDataString(e.Value));

					start = false;
				}
			}

			return sb.ToString();
		}

		public static Dictionary<string, string> GetQuery(string url) {
			if (url == null) {
				throw new NullReferenceException();
			}

			var index = url.IndexOf('?');

			// No question mark, or one at the very end, means no parameters.
			if (index < 0 || url.Length <= index + 1) {
				return new Dictionary<string, string>();
			}

			var query = url.Substring(index + 1);
			var list = query.Split('&');
			var listFix = new Dictionary<string, string>();

			if (list != null) {
				var len = list.Length;
				for (int i = 0; i < len; i++) {
					var item = list[i];
					// Splits only at the first equals sign, so a=b=c gives key a and value b=c; a
					// part with no equals sign gets an empty value.
					var itemFix = item.Split(new char[]{'='}, 2);
					if (itemFix == null) {
						continue;
					}

					var key   = string.IsNullOrEmpty(itemFix[0]) ? string.Empty : Uri.UnescapeDataString(itemFix[0]);
					var value = itemFix.Length < 2 || string.IsNullOrEmpty(itemFix[1]) ? string.Empty : Uri.UnescapeDataString(itemFix[1]);

					// On repeated keys the last one wins, e.g. a=1&a=2 gives a = 2.
					if (!listFix.ContainsKey(key)) {
						listFix.Add(key, value);
					} else {
						listFix[key] = value;
					}
				}

				return listFix;
			}

			return new Dictionary<string, string>();
		}

		public static string RemoveQuery(string url) {
			if (url == null) {
				throw new NullReferenceException();
			}

			var index = url.IndexOf('?');

			if (index >= 0) {
				// Drops everything from the first question mark onward.
				url = url.Remove(index);
			}

			return url;
		}

		public static string UpdateQuery(string url, Dictionary<string, string> query, bool add = true) {
			if (url == null) {
				throw new NullReferenceException();
			}

			var query0 = GetQuery(url);
			var url0 = RemoveQuery(url);
			
			if (query != null) {
				foreach (var e in query) {
					// Existing keys are overwritten; new keys are added only when add is true.
					if (query0.ContainsKey(e.Key)) {
						query0[e.Key] = e.Value;
					} else if (add) {
						query0.Add(e.Key, e.Value);
					}
				}

				// Rebuilding re-escapes every parameter, so the result can differ in form from the
				// input even when no value changed.
				return AddQuery(url0, query0);
			}

			// A null dictionary returns the URL exactly as given.
			return url;
		}

		public static string AddOrUpdateSessionID(string url) {
			if (url == null) {
				throw new NullReferenceException();
			}

			return UpdateQuery(url, new Dictionary<string, string>() {{"PHPSESSID", NetworkManager.SessionID}});
		}

		public static string AddOrUpdateUserID(string url) {
			if (url == null) {
				throw new NullReferenceException();
			}

			return UpdateQuery(url, new Dictionary<string, string>() {{"opensocial_viewer_id", NetworkManager.UserID}});
		}

		public static string AddOrUpdateSessionIDAndUserID(string url) {
			if (url == null) {
				throw new NullReferenceException();
			}

			var param = new Dictionary<string, string>() {{"PHPSESSID", NetworkManager.SessionID}, {"opensocial_viewer_id", NetworkManager.UserID}};

			return UpdateQuery(url, param);
		}
	}
}
