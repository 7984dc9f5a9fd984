// Stand-in answers for the quest map and Galactic Operations status posts (their callback pages are plain pages).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		// Galactic Operations: the board, where the player stands ("x_y") and the enemies beaten.
		private JsonObject operations;
		private string operationsAt;
		private readonly HashSet<string> operationsBeaten = new HashSet<string>();

		/// <summary>
		/// The quest map's status posts (callback_status, and callback_uppoint with the points spent). The map
		/// reads the answer as form pairs: the values it posted (EP, EXP, credits) come back as the current ones.
		/// What the map's own URL asks for is added: points=N gives N points to spend (add_status_params), and
		/// dialog=atk,atk_max_skip,... switches on the confirmation dialogs of those attacks (is_disp_dialog_*).
		/// </summary>
		[Route("api/quest/map/write_do")]
		[Route("api/quest/map/uppoint")]
		private Reply questMapWriteDo(Request request)
		{
			var pairs = new List<KeyValuePair<string, string>>();
			add(pairs, "EP_now", field(request, "d_ep"));
			add(pairs, "EXP_now", field(request, "d_exp"));
			add(pairs, "money_now", field(request, "money_now"));
			add(pairs, "add_status_params", query(request, "points"));
			foreach (var dialog in query(request, "dialog").Split(',', StringSplitOptions.RemoveEmptyEntries)) {
				add(pairs, "is_disp_dialog_" + dialog, "1");
			}
			return pairsReply(pairs);
		}

		/// <summary>
		/// The Galactic Operations status post (callback_status), answered as form pairs: the board's pieces from
		/// Data/map_operations.json (less the enemies beaten), the player where it last moved to (the board's
		/// start at first), and the turns to replay. An attack (battle_map_enemy) replays the player's attack and
		/// the enemy's defeat; a recovery (recover_button_flag) fills HP. The answer ends in the player's turn
		/// (pcaction), or, when the map's own URL asks ending=1, in the lost ending.
		/// </summary>
		[Route("api/tower/map/write_do")]
		private Reply towerMapWriteDo(Request request)
		{
			if (operations == null) {
				operations = readData("map_operations.json");
				operationsAt = (string)operations["start"];
			}
			for (var i = 1; request.Form.ContainsKey("moved" + i); i++) {
				operationsAt = field(request, "moved" + i);
			}
			var pairs = new List<KeyValuePair<string, string>>();
			foreach (var entry in operations["board"].AsObject()) {
				if (!entry.Key.StartsWith("map_enemy", StringComparison.Ordinal) || !operationsBeaten.Contains(entry.Key.Substring(9))) {
					add(pairs, entry.Key, entry.Value.ToString());
				}
			}
			var at = operationsAt.Split('_');
			add(pairs, "player_position_x", at[0]);
			add(pairs, "player_position_y", at[1]);
			if (field(request, "recover_button_flag") == "true") {
				add(pairs, "hp_now", operations["hp_max"].ToString());
			}
			var turn = 1;
			var target = field(request, "battle_map_enemy");
			var enemy = operations["board"]["map_enemy" + target];
			if (enemy != null && operationsBeaten.Add(target)) {
				var xy = target.Split('_');
				addTurn(pairs, turn++, "attack", operations["player_card"].ToString(), xy, enemy.ToString());
				add(pairs, "turn" + turn + "_card_life", "0");
				addTurn(pairs, turn++, "damage", enemy.ToString(), xy, null);
			}
			add(pairs, "turn" + turn + "_action", query(request, "ending") == "1" ? "ending" : "pcaction");
			return pairsReply(pairs);
		}

		private static void addTurn(List<KeyValuePair<string, string>> pairs, int turn, string action, string card, string[] xy, string enemy)
		{
			var prefix = "turn" + turn + "_";
			add(pairs, prefix + "action", action);
			add(pairs, prefix + "card", card);
			add(pairs, prefix + "position_x", xy[0]);
			add(pairs, prefix + "position_y", xy[1]);
			if (enemy != null) {
				add(pairs, prefix + "enemy", enemy);
			}
		}

		private static void add(List<KeyValuePair<string, string>> pairs, string key, string value)
		{
			if (!string.IsNullOrEmpty(value)) {
				pairs.Add(new KeyValuePair<string, string>(key, value));
			}
		}

		/// <summary>The maps' and the deck editor's answers: form-encoded pairs, key=value (both escaped) joined by &amp;.</summary>
		private static Reply pairsReply(IEnumerable<KeyValuePair<string, string>> pairs)
		{
			var body = new List<string>();
			foreach (var pair in pairs) {
				body.Add(Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value));
			}
			return new Reply { ContentType = "text/plain; charset=utf-8", Body = string.Join("&", body) };
		}
	}
}
