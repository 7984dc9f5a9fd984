using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		// The legion chat: its messages (first from Data/shell_chat.json), guarded by gate.
		private JsonArray chats;

		private JsonArray chatList()
		{
			return chats ?? (chats = readData("shell_chat.json")["chats"].AsArray());
		}

		/// <summary>{reloadflg (true while the chat is closed for maintenance), nid (newest message id)}.</summary>
		[Route("api/guild/check_chat_update")]
		private Reply checkChatUpdate(Request request)
		{
			var list = chatList();
			long nid = list.Count == 0 ? 0 : (long)list[list.Count - 1]["guild_chat_id"];
			return json(new JsonObject { ["reloadflg"] = false, ["nid"] = nid });
		}

		/// <summary>{is_guild_user, chat_list: the newest disp_num messages [{guild_chat_id, message, entry_date, self_flag, name, chat_type, state}], load_more, link}.</summary>
		[Route("unity/chat/reload_do")]
		private Reply chatReload(Request request)
		{
			var list = chatList();
			int count;
			if (!int.TryParse(field(request, "disp_num"), out count) || count < 0) {
				count = list.Count;
			}
			var result = new JsonArray();
			for (var i = System.Math.Max(0, list.Count - count); i < list.Count; i++) {
				var chat = list[i].DeepClone().AsObject();
				chat["self_flag"] = chat["name"].ToString() == "You";
				result.Add(chat);
			}
			return json(new JsonObject { ["is_guild_user"] = true, ["chat_list"] = result, ["load_more"] = list.Count > count, ["link"] = absolute("guild/guild/top") });
		}

		/// <summary>Adds the message {chat_type, state, message}; answers {success, err_info: {err_message}, is_member}.</summary>
		[Route("api/guild/chat/write_do")]
		private Reply chatWrite(Request request)
		{
			var message = field(request, "message");
			if (message.Length == 0) {
				return json(new JsonObject { ["success"] = false, ["err_info"] = new JsonObject { ["err_message"] = "Empty message." }, ["is_member"] = true });
			}
			var list = chatList();
			long id = list.Count == 0 ? 1 : (long)list[list.Count - 1]["guild_chat_id"] + 1;
			int chatType, state;
			int.TryParse(field(request, "chat_type"), out chatType);
			int.TryParse(field(request, "state"), out state);
			list.Add(new JsonObject {
				["guild_chat_id"] = id, ["name"] = "You", ["message"] = message,
				["entry_date"] = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm"), ["chat_type"] = chatType, ["state"] = state,
			});
			return json(new JsonObject { ["success"] = true, ["err_info"] = new JsonObject(), ["is_member"] = true });
		}
	}
}
