using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace JALVABEX.App {
	/// <summary>
	/// Scheme機能を管理するクラス。
	/// </summary>
	public class CustomScheme {
		/// <summary>登録済みのSchemeイベント</summary>
		private Dictionary<string, Action<Arguments>> events;
		/// <summary>constructor</summary>
		public CustomScheme() {
			// Starts empty, so Execute finds nothing until AddEvent has registered hosts.
			events = new Dictionary<string, Action<Arguments>>();
		}
		/// <summary>クオーテーション判別用文字列</summary>
		private static readonly char[] QUOTATIONS = { '\'', '"' };
		/// <summary>
		/// Schemeを実行するメソッド。
		/// </summary>
		/// <param name="uri">実行するSchemeのURI</param>
		/// <returns>Scheme実行の成否を返す</returns>
		public bool Execute(Uri uri) {
			// The query is parsed before the host lookup, so a malformed query throws even when no
			// handler exists for the host.
			Arguments args = new Arguments(uri);
			Action<Arguments> execute;
			bool isExist = false;

			// isExist keeps the lookup result, so the return value tells whether a handler ran;
			// exceptions thrown by the handler are not caught here and reach the caller.
			if (isExist = events.TryGetValue(uri.Host, out execute)) {
				execute.Invoke(args);
			} else {
				Debug.Log(uri.Host + "が見つかりません");
			}
			
			return isExist;
		}
		/// <summary>
		/// Schemeイベントを追加するメソッド（命名規則が固定の場合はコチラ推奨）
		/// </summary>
		public void AddEvent(string host, object instance,
						     NamingConvention.Case namingConvention,
						     string prefix = "") {
			// Example: host "app.quit", Pascal, prefix "On" gives "OnAppQuit".
			string methodName = prefix + NamingConvention.ApplyNamingConvention(namingConvention, host);
			try {
				// CreateDelegate throws if the instance has no method of that name taking a single
				// Arguments; that, or a duplicate host from the inner AddEvent, is caught below
				// and only logged, so the host stays unregistered.
				var execute = (Action<Arguments>)
				              Delegate.CreateDelegate(typeof(Action<Arguments>), instance, methodName);
				AddEvent(host, new Action<Arguments>(execute.Invoke));
			} catch(Exception e) {
				Debug.LogError(e.ToString());
			}
		}
		/// <summary>
		/// Schemeイベントを追加するメソッド。
		/// </summary>
		/// <param name="eventName">追加するイベントにつける名前</param>
		/// <param name="eventDelegate">追加するイベント</param>
		public void AddEvent(string eventName, Action<Arguments> eventDelegate) {
			// Keys are lowercased, so "app.quitDialog" is stored as "app.quitdialog" and only a
			// lowercase Uri.Host matches it; Dictionary.Add throws on a key already present after
			// lowercasing.
			events.Add(eventName.ToLower(), eventDelegate);
		}
		/// <summary>
		/// Schemeのクリエイター
		/// </summary>
		/// <param name="message"></param>
		/// <returns>Schemeのクリエイター</returns>
		public static string CreateCustomScheme(string message) {
			// s1 becomes the host (the text between '(' and the first comma), s2 the parameter
			// text (from that comma up to the next ')').
			string s1, s2;
			using (StringReader sr = new StringReader(message)) {
				// States: 0 = before '(', 1 = first argument, 2 = remaining arguments, 3 = after
				// ')'.
				int state = 0;
				bool isRead = false;
				StringBuilder sb1 = new StringBuilder();
				StringBuilder sb2 = new StringBuilder();
				// Reading stops at end of input or one character after the closing ')'; nothing
				// after ')' is used.
				while (sr.Peek() > -1 && !isRead) {
					char ch = (char)sr.Read();

					switch (state) {
						/// オープン丸囲み前のフェーズ
						case 0:
							if (ch == '(') state = 1;
							break;
						/// オープン丸囲みあとのフェーズ
						case 1:
							// Only the first comma changes state; later commas stay in sb2, so the
							// parameter text may contain several pairs. A ')' inside the parameter
							// text ends it early.
							if (ch == ',') state = 2;
							else if (ch == ')') state = 3;
							else sb1.Append(ch);
							break;
						/// 最初のコンマ以降から、クローズ丸囲みまでのフェーズ
						case 2:
							if (ch == ')') state = 3;
							else sb2.Append(ch);
							break;
						/// クローズ丸囲み以降のフェーズ
						case 3:
							isRead = true;
							break;
					}
				}

				/// 最初のコンマを境に代入。基本的にhttp以下以下が入って、2つめはnull
				/// 2つめにパラメーターが含まれている場合は、それがシングルクォートで囲まれているので、Jsonに変換するかもしれない
				// パラメータ指定の場合は、ここがHost名となる。
				s1 = sb1.ToString().Trim().Trim(QUOTATIONS);

				// パラメータ指定の場合は、ここが改めてJson文字列になる。
				s2 = sb2.ToString().Trim();
			}

			return CreateCustomScheme(s1, s2);
		}
		/// <summary>
		/// Schemeのクリエイター
		/// </summary>
		/// <param name="host">Host</param>
		/// <param name="parameters">Json形式の引数</param>
		/// <returns>Schemeのクリエイター</returns>
		public static string CreateCustomScheme(string host, string parameters) {
			// Removes all leading '{' and trailing '}' characters, not just one pair.
			parameters = parameters.Trim().TrimStart('{').TrimEnd('}');
			
			// [,]を境にArrayへ
			string[] sa = parameters.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			string results = string.Empty;
			// The first pair is prefixed with '?', every later one with '&'.
			string sign = "?";

			// 配列が1つでも存在したら実行
			if (sa != null && sa.Length > 0) {
				
				foreach (string kvStr in sa) {
					// [:]を境に代入
					string[] kv = kvStr.Split(new char[] { ':' }, 2);

					string key = kv[0].Trim().Trim(QUOTATIONS);
					// A piece without ':' yields "key=" with an empty value.
					string value = kv.Length > 1 ? kv[1].Trim().Trim(QUOTATIONS) : string.Empty;

					Debug.Log(key + " = " + value);

					results += sign + key + "=" + value;
					sign = "&";
				}
			}

			Debug.Log("dciapp://" + host + "/" + results);

			// dciapp://host/key=value&key2=value&key3=value
			return "dciapp://"+host+"/" + results;
		}
		/// <summary>
		/// 引数を格納するクラス
		/// </summary>
		public class Arguments {
			/// <summary>引数のマップ</summary>
			private Dictionary<string, string> args;
			/// <summary>Constructor</summary>
			/// <param name="uri">受け取ったクエリのURI</param>
			public Arguments(Uri uri) {
				// クエリ文字列取得. (Uriクラス.GetComponentsメソッド)
				string queryString = uri.GetComponents (UriComponents.Query, UriFormat.UriEscaped);

				// クエリ解析.(クエリ文字列)
				if(queryString != null){
					// GetComponents returns the query without its leading '?'. An empty query
					// splits into one empty piece, stored as key "" with value "".
					string[] keyvals = queryString.Split (new char[]{ '&' }, StringSplitOptions.None);
					var query = new Dictionary<string, string> ();
					for (int keyvalIdx = 0; keyvalIdx < keyvals.Length; ++keyvalIdx) {
						// Splits at every '=', but only the first two pieces are kept, so "a=b=c"
						// yields key "a" with value "b".
						string[] keyval = keyvals [keyvalIdx].Split (new char[]{ '=' }, StringSplitOptions.None);
						if (1 <= keyval.Length) {
							// Dictionary.Add throws on a repeated key, so "a=1&a=2" makes the
							// constructor, and thus Execute, throw.
							query.Add (
								Uri.UnescapeDataString (keyval [0]),
								(1 < keyval.Length) ? Uri.UnescapeDataString (keyval [1]) : string.Empty
							);
						}
					}
					args = query;
				}
			}
			/// <summary>
			/// 指定したパラメータのValueを返すメソッド
			/// </summary>
			/// <param name="key">キー</param>
			/// <returns>指定したパラメータのValue</returns>
			public string Get(string key) {
				string value;
				// Returns null both for an absent key and when no query was parsed.
				if(args != null && args.TryGetValue(key, out value)) return value;
				else return (string)null;
			}
			/// <summary>
			/// 全ての引数を返すメソッド
			/// </summary>
			/// <returns>全ての引数</returns>
			public Dictionary<string, string> GetAll() {
				// Returns the internal dictionary itself, not a copy; edits by the caller change
				// later Get results.
				return args;
			}
		}
		/// <summary>
		/// 命名規則を指定するクラス
		/// </summary>
		public class NamingConvention {
			/// <summary>
			/// 命名規則を指定するためのenum
			/// </summary>
			public enum Case {
				/// <summary>
				/// アッパーキャメルケース
				/// </summary>
				Pascal,
				/// <summary>
				/// ロアキャメルケース
				/// </summary>
				Camel,
				/// <summary>
				/// スネークケース
				/// </summary>
				Snake
			}
			/// <summary>
			/// 指定した文字列に命名規則を適用して返すメソッド
			/// </summary>
			/// <param name="c">適用する命名規則</param>
			/// <param name="str">命名規則を適用する文字列</param>
			/// <returns>命名規則を適用した文字列</returns>
			public static string ApplyNamingConvention (Case c, string str) {
				// Results depend on CurrentCulture casing. ToTitleCase also lowercases the rest of
				// each mixed-case word, so "quitDialog" becomes "Quitdialog". An undefined Case
				// value returns the input unchanged.
				switch(c) {
					case Case.Pascal:
						// Pascal: "app.quit" becomes "app quit", then "App Quit", then "AppQuit".
						str = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(str.Replace(".", " "))
											.Replace(" ", string.Empty);
						break;
					case Case.Camel:
						// The leading "a" takes the title-case capital and is then cut off, so the
						// first word stays lowercase: "app.quit" becomes "Aapp Quit", then
						// "appQuit".
						str = CultureInfo.CurrentCulture.TextInfo.ToTitleCase("a" + str.Replace(".", " "))
											.Substring(1).Replace(" ", string.Empty);
						break;
					case Case.Snake:
						// Snake: "App.Quit" becomes "app_quit".
						str = CultureInfo.CurrentCulture.TextInfo.ToLower(str).Replace(".", "_");
						break;
				}
				return str;
			}
		}
	}
}
