// Stand-in for the game's server: the legion's warship combat event (api/guild/event/warship_combat/*).
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>
		/// The event as this server keeps it: Data/warship_combat.json, changed by the actions. One legion, one
		/// player: the answers need no session.
		/// </summary>
		private JsonObject warship;
		private DateTime warshipTurnEnd;

		private static readonly string[] warshipSystems = { null, "hp", "main_cannon", "sub_cannon", "shield" };

		private JsonObject warshipData()
		{
			if (warship == null) {
				warship = readData("warship_combat.json");
				warshipTurnEnd = DateTime.UtcNow.AddSeconds((int)warship["turn_seconds"]);
			}
			return warship;
		}

		private JsonObject warshipState {
			get { return warshipData()["state"].AsObject(); }
		}

		/// <summary>
		/// The current turn's time runs out now (a person waits turn_seconds; a test cannot).
		/// </summary>
		public void EndWarshipTurn()
		{
			lock (gate) {
				warshipData();
				warshipTurnEnd = DateTime.UtcNow;
			}
		}

		/// <summary>
		/// An update answer: the state with base_info (turn and the seconds left in it); with init, the event's
		/// fixed data and the last turn's combat log; with hangar, my_hanger.
		/// </summary>
		private JsonObject warshipAnswer(bool init, bool hangar)
		{
			var data = warshipData();
			var body = new JsonObject { ["code"] = 200 };
			if (init) {
				foreach (var entry in data["init"].AsObject()) {
					body[entry.Key] = entry.Value.DeepClone();
				}
			}
			foreach (var entry in warshipState) {
				body[entry.Key] = entry.Value.DeepClone();
			}
			var baseInfo = data["base_info"].DeepClone().AsObject();
			baseInfo["turn_resttime"] = Math.Max(0, Math.Floor((warshipTurnEnd - DateTime.UtcNow).TotalSeconds));
			body["base_info"] = baseInfo;
			if (hangar) {
				body["my_hanger"] = data["my_hanger"].DeepClone();
			}
			if (init) {
				foreach (var entry in warshipCombatLog((int)baseInfo["turn"] - 1)) {
					body[entry.Key] = entry.Value.DeepClone();
				}
			}
			return body;
		}

		/// <summary>
		/// A refused action: is_success false, which the client shows before it goes back to the event top.
		/// </summary>
		private Reply warshipRefused()
		{
			var body = warshipAnswer(false, false);
			body["is_success"] = false;
			return json(body);
		}

		/// <summary>
		/// One line in the action log (history), newest first.
		/// </summary>
		private void warshipHistory(string action)
		{
			var history = warshipState["history"].AsArray();
			history.Insert(0, new JsonObject { ["action"] = action, ["date"] = DateTime.Now.ToString("HH:mm"), ["role_img"] = "Role_2" });
			warshipState["is_newest_log"] = true;
		}

		[Route("api/guild/event/warship_combat/init")]
		private Reply warshipInit(Request request)
		{
			return json(warshipAnswer(true, true));
		}

		[Route("api/guild/event/warship_combat/reload")]
		private Reply warshipReload(Request request)
		{
			return json(warshipAnswer(false, false));
		}

		/// <summary>
		/// action_type (1 hp, 2 main cannon, 3 sub cannon, 4 shield, 10 fighters), charge_power_resource (whole
		/// shares, at most the power on hand and the system's charge_rest), over_charge_flag, vehicle_flag.
		/// A repair or shield charge over the maximum first asks for a confirmation (the client posts again with
		/// over_charge_flag 1); a shield overcharge spends one of shield_over_charge_rest_cnt.
		/// </summary>
		[Route("api/guild/event/warship_combat/charge")]
		private Reply warshipCharge(Request request)
		{
			var state = warshipState;
			var type = intField(request, "action_type");
			var amount = intField(request, "charge_power_resource");
			var overCharge = field(request, "over_charge_flag") == "1";
			var system = type == 10 ? "vehicle" : type >= 1 && type <= 4 ? warshipSystems[type] : null;
			var share = (int)warshipData()["init"]["charge_one_share"];
			var power = (int)state["power_resource"];
			if (system == null) {
				return warshipRefused();
			}
			var info = state["action_result_charge_info"][system].AsObject();
			if (!(bool)info["is_charge"] || amount < share || amount % share != 0 || amount > power || amount > (int)info["charge_rest"]) {
				return warshipRefused();
			}
			var charges = state["action_result_turn_info"].AsObject();
			var now = (int)charges[system + "_charge"];
			var max = (int)warshipData()["init"]["charge_max_info"][system + "_charge"];
			if (now + amount > max) {
				if (type != 1 && type != 4 || type == 4 && (int)state["shield_over_charge_rest_cnt"] <= 0) {
					return warshipRefused();
				}
				if (!overCharge) {
					var confirm = warshipAnswer(false, type == 10);
					confirm[type == 4 ? "is_check_shield_over_charge_confirm" : "is_check_hp_over_charge_confirm"] = true;
					confirm["over_charge_target_num"] = now + amount;
					confirm["shield_over_charge_rest_cnt_w"] = (int)state["shield_over_charge_rest_cnt"];
					return json(confirm);
				}
				if (type == 4) {
					state["shield_over_charge_rest_cnt"] = (int)state["shield_over_charge_rest_cnt"] - 1;
					state["shield_over_charge_cnt"] = (int)state["shield_over_charge_cnt"] + 1;
				}
			}
			state["power_resource"] = power - amount;
			charges[system + "_charge"] = now + amount;
			info["charge_rest"] = (int)info["charge_rest"] - amount;
			info["is_charge"] = (int)info["charge_rest"] >= share;
			if (type == 2) {
				state["is_main_cannon_fire"] = now + amount >= 100 && !(bool)state["is_main_cannon_fire_ready"] && !(bool)state["is_cool_down"];
			}
			warshipHistory("Charged " + system.Replace('_', ' ') + " with " + amount + " power cells.");
			return json(warshipAnswer(false, type == 10));
		}

		/// <summary>
		/// action_type: the system executives order the legion to charge (charge_command_type).
		/// </summary>
		[Route("api/guild/event/warship_combat/charge_command")]
		private Reply warshipChargeCommand(Request request)
		{
			var type = intField(request, "action_type");
			if (!(bool)warshipData()["init"]["is_title_user"] || !(type >= 1 && type <= 4 || type == 10)) {
				return warshipRefused();
			}
			warshipState["charge_command_type"] = type;
			warshipHistory("Charge command: " + (type == 10 ? "vehicle" : warshipSystems[type]).Replace('_', ' ') + ".");
			return json(warshipAnswer(false, false));
		}

		/// <summary>
		/// cancel 0: fire (the main cannon must be ready to fire and the user allowed to); it then waits to
		/// discharge at the turn's end. cancel 1: abort the waiting discharge.
		/// </summary>
		[Route("api/guild/event/warship_combat/main_cannon")]
		private Reply warshipMainCannon(Request request)
		{
			var state = warshipState;
			if (field(request, "cancel") == "1") {
				if (!(bool)state["is_main_cannon_fire_ready"] || !(bool)state["is_main_cannon_fire_cancel_user"]) {
					return warshipRefused();
				}
				state["is_main_cannon_fire_ready"] = false;
				state["is_main_cannon_fire"] = (int)state["action_result_turn_info"]["main_cannon_charge"] >= 100;
				warshipHistory("Turbolaser discharge aborted.");
			} else {
				if (!(bool)state["is_main_cannon_fire"] || !(bool)state["is_main_cannon_fire_user"]) {
					return warshipRefused();
				}
				state["is_main_cannon_fire"] = false;
				state["is_main_cannon_fire_ready"] = true;
				warshipHistory("Turbolaser fire ordered.");
			}
			return json(warshipAnswer(false, false));
		}

		/// <summary>
		/// cnt gains of power cells, each costing power_resource_get_cost EP (EP first, then EP capsules) and
		/// bringing the mean of the gain range, up to max_power_resource; answers the result dialog's data.
		/// </summary>
		[Route("api/guild/event/warship_combat/power_resource_get")]
		private Reply warshipPowerResourceGet(Request request)
		{
			var state = warshipState;
			var init = warshipData()["init"];
			var player = state["player"].AsObject();
			var count = intField(request, "cnt");
			var cost = (int)state["power_resource_get_cost"] * count;
			var ep = (int)player["hp"];
			var capsules = (int)state["ep_capsule_num"];
			if (count < 1 || count > (int)state["power_resource_rest_cnt"] || ep + capsules < cost) {
				return warshipRefused();
			}
			var power = (int)state["power_resource"];
			var gain = Math.Min(((int)init["power_resource_get_min"] + (int)init["power_resource_get_max"]) / 2 * count, (int)init["max_power_resource"] - power);
			var fromEp = Math.Min(ep, cost);
			var exp = 10 * count;
			var money = 100 * count;
			var levelUp = (int)player["now_exp"] + exp >= (int)player["nextexp"];
			state["power_resource"] = power + gain;
			state["power_resource_rest_cnt"] = (int)state["power_resource_rest_cnt"] - count;
			state["ep_capsule_num"] = capsules - (cost - fromEp);
			player["hp"] = ep - fromEp;
			player["now_exp"] = ((int)player["now_exp"] + exp) % (int)player["nextexp"];
			player["money"] = (int)player["money"] + money;
			warshipHistory("Gained " + gain + " power cells.");
			var body = warshipAnswer(false, false);
			body["is_resource_dialog"] = true;
			body["resource_info"] = new JsonObject {
				["is_level_up"] = levelUp,
				["add_resource"] = gain,
				["dec_hp"] = fromEp,
				["dec_ep_capsule"] = cost - fromEp,
				["add_exp"] = exp,
				["add_money"] = money,
			};
			return json(body);
		}

		private JsonObject warshipHangar(Request request)
		{
			var id = field(request, "hanger_id");
			foreach (var node in warshipData()["my_hanger"].AsArray()) {
				if ((string)node["hanger_id"] == id) {
					return node.AsObject();
				}
			}
			return null;
		}

		/// <summary>
		/// hanger_id: a fighter that can fly, while none is out, with one share of fighter charge and fewer
		/// launches this turn than vehicle_sally_num.
		/// </summary>
		[Route("api/guild/event/warship_combat/sally")]
		private Reply warshipSally(Request request)
		{
			var state = warshipState;
			var hangar = warshipHangar(request);
			if (hangar == null || !(bool)hangar["is_sally_able"] || (bool)hangar["is_destroy"] || (bool)state["is_sally"]
				|| (int)state["action_result_turn_info"]["vehicle_charge"] < (int)warshipData()["init"]["charge_one_share"]
				|| (int)state["turn_sally_vehicle_num"] >= (int)warshipData()["init"]["my_guild_ship_info"]["vehicle_sally_num"]) {
				return warshipRefused();
			}
			state["is_sally"] = true;
			state["sally_vehicle_serial"] = (string)hangar["card_serial"];
			state["turn_sally_vehicle_num"] = (int)state["turn_sally_vehicle_num"] + 1;
			warshipHistory((string)hangar["name"] + " launched.");
			return json(warshipAnswer(false, true));
		}

		/// <summary>
		/// hanger_id: the fighter that is out comes back.
		/// </summary>
		[Route("api/guild/event/warship_combat/sally_cancel")]
		private Reply warshipSallyCancel(Request request)
		{
			var state = warshipState;
			var hangar = warshipHangar(request);
			if (hangar == null || !(bool)state["is_sally"] || (string)hangar["card_serial"] != (string)state["sally_vehicle_serial"]) {
				return warshipRefused();
			}
			state["is_sally"] = false;
			state["sally_vehicle_serial"] = "0";
			state["turn_sally_vehicle_num"] = (int)state["turn_sally_vehicle_num"] - 1;
			warshipHistory((string)hangar["name"] + " recalled.");
			return json(warshipAnswer(false, true));
		}

		/// <summary>
		/// The combat log of one past turn, with the turns before and after it that have one (0: none).
		/// </summary>
		private JsonObject warshipCombatLog(int turn)
		{
			var logs = warshipData()["combat_logs"].AsObject();
			var current = (int)warshipData()["base_info"]["turn"];
			return new JsonObject {
				["target_combat_turn"] = turn,
				["next_combat_turn"] = turn + 1 < current ? turn + 1 : 0,
				["prev_combat_turn"] = turn > 1 ? turn - 1 : 0,
				["combat_log"] = logs[turn.ToString()]?.DeepClone() ?? new JsonArray(),
			};
		}

		[Route("api/guild/event/warship_combat/combat_log")]
		private Reply warshipCombatLogAnswer(Request request)
		{
			var turn = intField(request, "target_combat_turn");
			if (turn < 1 || turn >= (int)warshipData()["base_info"]["turn"]) {
				return warshipRefused();
			}
			var body = warshipCombatLog(turn);
			body["code"] = 200;
			return json(body);
		}

		/// <summary>
		/// Before the turn's time is up the answer is the state (the client's countdown starts again). After it,
		/// the next turn begins: the turn's battle is fought (is_turn_begin: the client plays its replay, then
		/// opens again), a waiting main cannon discharges, and the turn's counts start again. After the last
		/// turn the event is over: the client goes to the event top.
		/// </summary>
		[Route("api/guild/event/warship_combat/turn_end")]
		private Reply warshipTurnEndAnswer(Request request)
		{
			var data = warshipData();
			var state = warshipState;
			if (DateTime.UtcNow < warshipTurnEnd) {
				return json(warshipAnswer(false, false));
			}
			var baseInfo = data["base_info"].AsObject();
			var turn = (int)baseInfo["turn"];
			if (turn >= (int)data["init"]["turn_max"]) {
				return json(new JsonObject { ["code"] = 200, ["jump_other"] = "guild/event/warship_combat/top" });
			}
			baseInfo["turn"] = turn + 1;
			warshipTurnEnd = DateTime.UtcNow.AddSeconds((int)data["turn_seconds"]);
			var charges = state["action_result_turn_info"].AsObject();
			if ((bool)state["is_main_cannon_fire_ready"]) {
				charges["main_cannon_charge"] = (int)charges["main_cannon_charge"] - 100;
				state["is_main_cannon_fire_ready"] = false;
				state["is_cool_down"] = true;
				state["cool_down_turn_rest"] = 2;
			} else if ((int)state["cool_down_turn_rest"] > 0) {
				state["cool_down_turn_rest"] = (int)state["cool_down_turn_rest"] - 1;
				state["is_cool_down"] = (int)state["cool_down_turn_rest"] > 0;
			}
			state["is_main_cannon_fire"] = (int)charges["main_cannon_charge"] >= 100 && !(bool)state["is_cool_down"];
			state["power_resource_rest_cnt"] = state["power_resource_max_cnt"].DeepClone();
			state["turn_sally_vehicle_num"] = 0;
			state["action_result_charge_info"] = data["turn_charge_info"].DeepClone();
			warshipHistory("Turn " + (turn + 1) + " began.");
			return json(new JsonObject { ["code"] = 200, ["is_turn_begin"] = true });
		}

		/// <summary>
		/// The battle replay: {variable, image} for WarshipCombatBattleParams, with the page the replay's Skip
		/// goes to (callback_jump) on this server.
		/// </summary>
		[Route("api/guild/event/warship_combat/warship_combat_battle")]
		private Reply warshipBattle(Request request)
		{
			var battle = warshipData()["battle"].DeepClone().AsObject();
			battle["variable"]["callback_jump"] = absolute((string)battle["variable"]["callback_jump"]);
			return json(battle);
		}
	}
}
