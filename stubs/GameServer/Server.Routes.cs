// Stand-in for the game's server: the route table, the answers in the client's shapes, and the login state.
using System;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>Marks a method of Server that answers a path under dir.</summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	internal sealed class RouteAttribute : Attribute
	{
		public readonly string Path;
		public RouteAttribute(string path) { Path = path; }
	}

	public partial class Server
	{
		private class User
		{
			public string Id;
			public string Token;
			public string Password;
			public string Cur;
			public bool PushEnable;
			public int PushStart;
			public int PushEnd;
		}

		/// <summary>
		/// Paths under these are JSON or files: an unknown one is a 404 with a JSON body, never a page.
		/// </summary>
		private static readonly string[] nonPagePrefixes = { "api/", "app_assets/", "img/", "swf/", "shop/", "unity/" };

		private Dictionary<string, Func<Request, Reply>> routes;

		private JsonObject init;
		private JsonObject news;
		private JsonObject playerUpdate;
		private JsonObject pushDefaults;

		// Login state, guarded by gate: account keys not yet signed up, users by id, sessions (sid -> user id).
		private readonly HashSet<string> keys = new HashSet<string>();
		private readonly Dictionary<string, User> users = new Dictionary<string, User>();
		private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();

		private void loadData()
		{
			routes = new Dictionary<string, Func<Request, Reply>> {
				{ "api/init/check_unity", checkUnity },
				{ "api/native/svninfo", svnInfo },
				{ "api/login/createKey", createKey },
				{ "api/news/getNewsJson", getNewsJson },
				{ "api/news/getPlayerUpdateJson", getPlayerUpdateJson },
				{ "api/setting/push_notification/info", pushNotificationInfo },
			};

			// Each part's answers sit in their own file as methods marked [Route("path")]; Server.Title.cs routes signup,
			// authorize, transitionData and settingUpdate through the maintenance switch and the accounts file.
			foreach (var m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)) {
				foreach (RouteAttribute a in m.GetCustomAttributes(typeof(RouteAttribute), false)) {
					routes[a.Path] = (Func<Request, Reply>)m.CreateDelegate(typeof(Func<Request, Reply>), this);
				}
			}

			init = readData("init.json");
			news = readData("news.json");
			playerUpdate = readData("player_update.json");
			pushDefaults = readData("push_notification.json");

			addUsers(readData("users.json"));
		}

		/// <summary>
		/// The accounts of a {users: [...]} file (users.json or the accounts file); a field it lacks keeps the new user's default.
		/// </summary>
		private void addUsers(JsonNode file)
		{
			foreach (var node in file["users"].AsArray()) {
				var user = newUser((string)node["id"], (string)node["token"]);
				user.Password = (string)node["password"] ?? string.Empty;
				user.Cur = (string)node["cur"] ?? string.Empty;
				user.PushEnable = (bool?)node["push_enable"] ?? user.PushEnable;
				user.PushStart = (int?)node["push_start"] ?? user.PushStart;
				user.PushEnd = (int?)node["push_end"] ?? user.PushEnd;
				users[user.Id] = user;
			}
		}

		private static string dataPath(string name)
		{
			return Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "Data", name);
		}

		private static JsonObject readData(string name)
		{
			var path = dataPath(name);
			var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
			return JsonNode.Parse(File.ReadAllText(path), null, options).AsObject();
		}

		private Reply route(Request request)
		{
			if (request.Path == null) {
				return notFound(request.RawPath);
			}
			Func<Request, Reply> handler;
			// api/unity serves several screens: its route is named by act1 too (api/unity/home/home).
			string act1;
			if (request.Path == "api/unity" && request.Query.TryGetValue("act1", out act1) && routes.TryGetValue("api/unity" + act1, out handler)) {
				lock (gate) {
					return handler(request);
				}
			}
			if (routes.TryGetValue(request.Path, out handler)) {
				lock (gate) {
					return handler(request);
				}
			}
			// Art is not shipped: a picture's bundle (app_assets/img/...) is served blank.
			if (request.Path.StartsWith("app_assets/", StringComparison.Ordinal)) {
				var folder = dataPath(request.Path);
				if (Directory.Exists(folder) || request.Path.StartsWith("app_assets/img/", StringComparison.Ordinal)) {
					return bundle(folder);
				}
			}
			foreach (var p in nonPagePrefixes) {
				if (request.Path.StartsWith(p, StringComparison.Ordinal)) {
					return notFound(request.Path);
				}
			}
			return page(request);
		}

		#region Answers

		private static readonly JsonSerializerOptions writeOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		private static Reply json(JsonObject body)
		{
			return new Reply { Body = body.ToJsonString(writeOptions) };
		}

		/// <summary>
		/// The client's error shape: {code, message}, sent with HTTP 200 so WWW hands the body to the caller.
		/// </summary>
		private static Reply error(int code, string message)
		{
			return json(new JsonObject { ["code"] = code, ["message"] = message });
		}

		private static Reply notFound(string path)
		{
			var reply = error(404, "Not found: " + path);
			reply.Status = 404;
			return reply;
		}

		/// <summary>
		/// An asset bundle: the folder of that name under Data, its files sent as a zip (an empty zip where there is none).
		/// </summary>
		private static Reply bundle(string folder)
		{
			var zip = new MemoryStream();
			if (Directory.Exists(folder)) {
				ZipFile.CreateFromDirectory(folder, zip);
			} else {
				new ZipArchive(zip, ZipArchiveMode.Create).Dispose();
			}
			return new Reply { ContentType = "application/octet-stream", Data = zip.ToArray() };
		}

		/// <summary>
		/// A page the web view shows: its path as title and heading, and the signed-in user when the
		/// request carries a live session.
		/// </summary>
		private Reply page(Request request)
		{
			var path = WebUtility.HtmlEncode(request.Path);
			User user;
			lock (gate) {
				user = sessionUser(request);
			}
			var body = "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>" + path + "</title></head>\n<body><h1>" + path + "</h1>\n"
				+ (user != null ? "<p id=\"user\">" + user.Id + "</p>\n" : string.Empty)
				+ "</body></html>\n";
			return new Reply { ContentType = "text/html; charset=utf-8", Body = body };
		}

		#endregion

		#region Boot

		private Reply checkUnity(Request request)
		{
			var body = new JsonObject {
				["fqdn"] = prefix,
				["ssl_base_url"] = prefix,
				["asset_base_url"] = BaseUrl + "app_assets/",
			};
			var apkInfo = init["apk_info"].DeepClone().AsObject();
			var other = apkInfo["other_games_url"];
			if (other != null) {
				apkInfo["other_games_url"] = absolute((string)other);
			}
			if (NeedVersionUp) {
				apkInfo["need_versionup"] = true;
			}
			body["apk_info"] = apkInfo;
			string list;
			if (request.Query.TryGetValue("l", out list) && list == "1") {
				body["asset_data"] = init["asset_data"].DeepClone();
			}
			return json(body);
		}

		/// <summary>
		/// The current asset version as plain text (the client parses it with Int32.TryParse).
		/// </summary>
		private Reply svnInfo(Request request)
		{
			return new Reply { ContentType = "text/plain; charset=utf-8", Body = init["apk_info"]["assetver"].ToString() };
		}

		#endregion

		#region Login

		private Reply createKey(Request request)
		{
			var key = newSecret();
			keys.Add(key);
			return json(new JsonObject { ["code"] = 200, ["key"] = key });
		}

		/// <summary>
		/// Spends an account key from createKey on a new user with a nine-digit id and a token.
		/// </summary>
		private Reply signup(Request request)
		{
			var key = field(request, "key");
			if (!keys.Remove(key)) {
				return error(400, "Invalid account key.");
			}
			var id = 100000000L;
			foreach (var u in users.Keys) {
				id = Math.Max(id, long.Parse(u));
			}
			var user = newUser((id + 1).ToString(), newSecret());
			user.Cur = field(request, "cur");
			users[user.Id] = user;
			return json(new JsonObject { ["code"] = 200, ["login_id"] = user.Id, ["token"] = user.Token });
		}

		/// <summary>
		/// The user is found by token (the id travels only inside the encrypted "pi", which is not read).
		/// Starts a session: its id is "session_key" in the body and the PHPSESSID cookie.
		/// </summary>
		private Reply authorize(Request request)
		{
			var user = userByToken(field(request, "token"));
			if (user == null) {
				return error(0, "This account was not found on this device. Use CONTINUE to transfer your data.");
			}
			var sid = newSecret();
			sessions[sid] = user.Id;
			var reply = json(new JsonObject { ["code"] = 200, ["session_key"] = sid, ["cur"] = user.Cur });
			reply.SetCookie = "PHPSESSID=" + sid + "; path=/";
			return reply;
		}

		/// <summary>
		/// Account transfer: a typed id and its transfer password give the device a new token (the old one
		/// stops working). A wrong pair answers code 0, which the client shows and then reopens the dialog.
		/// </summary>
		private Reply transitionData(Request request)
		{
			User user;
			var password = field(request, "password");
			if (!users.TryGetValue(field(request, "target_unique_cd"), out user) || string.IsNullOrEmpty(user.Password) || user.Password != password) {
				return error(0, "The ID or password is incorrect.");
			}
			user.Token = newSecret();
			return json(new JsonObject { ["code"] = 200, ["new_token"] = user.Token });
		}

		private User newUser(string id, string token)
		{
			return new User {
				Id = id,
				Token = token,
				Password = string.Empty,
				Cur = string.Empty,
				PushEnable = (bool)pushDefaults["enable"],
				PushStart = (int)pushDefaults["time_start"],
				PushEnd = (int)pushDefaults["time_end"],
			};
		}

		private User userByToken(string token)
		{
			if (string.IsNullOrEmpty(token)) {
				return null;
			}
			foreach (var user in users.Values) {
				if (user.Token == token) {
					return user;
				}
			}
			return null;
		}

		/// <summary>
		/// The session's user: PHPSESSID from the query (the client appends it to its URLs), else the form,
		/// else the cookie.
		/// </summary>
		private User sessionUser(Request request)
		{
			string sid = null;
			if (!request.Query.TryGetValue("PHPSESSID", out sid) && !request.Form.TryGetValue("PHPSESSID", out sid)) {
				request.Cookies.TryGetValue("PHPSESSID", out sid);
			}
			string id;
			User user;
			if (sid == null || !sessions.TryGetValue(sid, out id) || !users.TryGetValue(id, out user)) {
				return null;
			}
			return user;
		}

		#endregion

		#region News

		/// <summary>
		/// Without id: {code, result: [{id, title, update}]} (at most "limit"); with id: {code, result: {id, title, message, update}}.
		/// </summary>
		private Reply getNewsJson(Request request)
		{
			var items = news["news"].AsArray();
			string idText;
			if (request.Query.TryGetValue("id", out idText)) {
				foreach (var item in items) {
					if (item["id"].ToString() == idText) {
						return json(new JsonObject { ["code"] = 200, ["result"] = item.DeepClone() });
					}
				}
				return error(404, "News not found.");
			}
			int limit;
			if (!int.TryParse(query(request, "limit"), out limit) || limit < 0) {
				limit = items.Count;
			}
			var result = new JsonArray();
			for (var i = 0; i < items.Count && i < limit; i++) {
				result.Add(new JsonObject { ["id"] = items[i]["id"].DeepClone(), ["title"] = items[i]["title"].DeepClone(), ["update"] = items[i]["update"].DeepClone() });
			}
			return json(new JsonObject { ["code"] = 200, ["result"] = result });
		}

		/// <summary>
		/// {code, whats_new_list: {updates_text, "1": {detail, link}, ...}} with links made absolute.
		/// </summary>
		private Reply getPlayerUpdateJson(Request request)
		{
			var list = playerUpdate.DeepClone().AsObject();
			foreach (var entry in list) {
				var element = entry.Value as JsonObject;
				if (element != null && element["link"] != null) {
					element["link"] = absolute((string)element["link"]);
				}
			}
			return json(new JsonObject { ["code"] = 200, ["whats_new_list"] = list });
		}

		#endregion

		#region Settings

		/// <summary>
		/// {code, enablable, enable, is_DST, timestamp_h, timestamp_m, time_start, time_end} for the session's user.
		/// </summary>
		private Reply pushNotificationInfo(Request request)
		{
			var user = sessionUser(request);
			if (user == null) {
				return error(503, "Session expired.");
			}
			var now = DateTime.Now;
			return json(new JsonObject {
				["code"] = 200,
				["enablable"] = (bool)pushDefaults["enablable"],
				["enable"] = user.PushEnable,
				["is_DST"] = TimeZoneInfo.Local.IsDaylightSavingTime(now),
				["timestamp_h"] = now.Hour,
				["timestamp_m"] = now.Minute,
				["time_start"] = user.PushStart,
				["time_end"] = user.PushEnd,
			});
		}

		/// <summary>
		/// Stores enable (1/0), start_time and end_time (hours) for the session's user; answers {code, result: true}.
		/// </summary>
		private Reply settingUpdate(Request request)
		{
			var user = sessionUser(request);
			if (user == null) {
				return error(503, "Session expired.");
			}
			int start, end;
			if (!int.TryParse(field(request, "start_time"), out start) || !int.TryParse(field(request, "end_time"), out end)
				|| start < 0 || start > 23 || end < 0 || end > 23) {
				return json(new JsonObject { ["code"] = 400, ["result"] = false, ["message"] = "Invalid time range." });
			}
			user.PushEnable = field(request, "enable") == "1";
			user.PushStart = start;
			user.PushEnd = end;
			return json(new JsonObject { ["code"] = 200, ["result"] = true });
		}

		#endregion

		#region Helpers

		private static string query(Request request, string name)
		{
			string value;
			return request.Query.TryGetValue(name, out value) ? value : string.Empty;
		}

		/// <summary>
		/// A value from the form body, else from the query.
		/// </summary>
		private static string field(Request request, string name)
		{
			string value;
			return request.Form.TryGetValue(name, out value) ? value : query(request, name);
		}

		/// <summary>
		/// A page path on this server made into a full URL; a URL with a scheme stays as it is.
		/// </summary>
		private string absolute(string link)
		{
			return link.Contains("://") ? link : BaseUrl + link.TrimStart('/');
		}

		/// <summary>
		/// 32 hex characters: account keys, tokens and session ids (the client's cipher needs a key of 16+ chars).
		/// </summary>
		private static string newSecret()
		{
			return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
		}

		#endregion
	}
}
