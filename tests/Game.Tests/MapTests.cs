using System;
using System.Collections.Generic;
using System.Linq;
using GameStart;
using Jalvabex.Controllers;
using Jalvabex.GalacticOperations;
using Jalvabex.Map;
using MiniJSON;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The quest map and Galactic Operations, opened as a page opens them: unity.open?scene=MapController.</summary>
	public class MapTests : GameTest
	{
		/// <summary>
		/// Runs before each test body; requests are recorded from here on, so the counts in the
		/// tests include everything since boot.
		/// </summary>
		public MapTests()
		{
			Boot();
			// Every test sends its link only after this, so the link reaches a Controller that is
			// up and a scene that already has a WebView.
			Assert.True(RunUntil(() => Controller.IsAvailable && UnityEngine.Object.FindObjectOfType<WebView>() != null));
		}

		static string Base { get { return Jalvabex.Core.NetworkManager.GetBaseServer(); } }

		void Link(string json)
		{
			// The JSON is escaped so that it travels whole as the value of params; a non-null
			// result from Commands.Link fails the test, as with the base class's Press.
			Assert.Null(Commands.Link("dciapp://unity.open/?scene=MapController&params=" + Uri.EscapeDataString(json)));
		}

		/// <summary>Opens a map from its "variable" part (with the floor and player images) and waits for its first status post.</summary>
		void Open(Dictionary<string, object> variable, string statusPath)
		{
			// The floor image and the player image go by these keys; the tests never look at them
			// again.
			var image = new Dictionary<string, object> { { "load_img_id[0]", "img/map/floor" }, { "player_img_m", "img/map/player" } };
			Link(Json.Serialize(new Dictionary<string, object> { { "variable", variable }, { "image", image } }));
			// The map posts its status once when it opens; the test waits until exactly one such
			// post is seen before giving any input.
			Assert.True(RunUntil(() => Count(statusPath) == 1));
			Host.RunFrames(30);
		}

		/// <summary>
		/// Matches on the path alone: for a record "X /api/quest/map/write_do?points=3", Split('
		/// ')[1] gives the path with its query, Split('?')[0] drops "?points=3", and
		/// EndsWith("api/quest/map/write_do") holds, so a query added to callback_status never
		/// changes a count.
		/// </summary>
		int Count(string path) { lock (requests) return requests.Count(r => r.Split(' ')[1].Split('?')[0].EndsWith(path)); }

		/// <summary>
		/// True once any request ends with that path; it gives up after 600 frames rather than the
		/// base's 3000.
		/// </summary>
		bool Reached(string path) { return RunUntil(() => Count(path) > 0, 600); }

		/// <summary>
		/// Hides the base class's Press, so every press in this class is followed by 60 frames
		/// rather than 10.
		/// </summary>
		new void Press(string path)
		{
			Assert.Null(Commands.Press(path));
			Host.RunFrames(60);
		}

		/// <summary>
		/// The first object of that type the engine finds, or null if there is none.
		/// </summary>
		static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

		// ---------------------------------------------------------------- quest map

		/// <summary>
		/// One row: start (1,1), roads (2,1) and (3,1), goal (4,1); EP for 10 steps; each callback a page of its own.
		/// </summary>
		static Dictionary<string, object> Quest(params object[] more)
		{
			// Codes 100, 4 and 101 are the start, road and goal cells of the summary; EP_play_num
			// 1 makes each step cost 1 EP, and the status goes to an api path while the other
			// callbacks are page paths.
			var v = new Dictionary<string, object> {
				{ "event_type", 0 }, { "map_scale_x", 5 }, { "map_scale_y", 2 },
				{ "map1_1", 100 }, { "map2_1", 4 }, { "map3_1", 4 }, { "map4_1", 101 },
				{ "player_position_x", 1 }, { "player_position_y", 1 },
				{ "EP_now", 10 }, { "EP_max", 10 }, { "EP_play_num", 1 }, { "EXP_now", 0 }, { "EXP_max", 100 }, { "EXP_play_num", 1 },
				{ "money_now", 0 }, { "add_money_min", 1 }, { "add_money_max", 1 },
				{ "callback_status", Base + "api/quest/map/write_do" },
			};
			// Each key k becomes callback_k with the URL Base + "quest/map/k", so
			// Reached("quest/map/map_event") means that callback's page was loaded.
			foreach (var key in new[] { "ui_left", "ui_right", "ep_end", "map_goal", "map_event", "map_event_skip", "map_event_max_skip",
				"map_event_avoid", "popup_positive", "popup_negative", "atk_dialog", "atk_dialog_max_skip" })
				v["callback_" + key] = Base + "quest/map/" + key;
			// The extra arguments are read in pairs, key then value, and add or override entries:
			// Quest("event_type", 2) turns 0 into 2.
			for (int i = 0; i < more.Length; i += 2) v[(string)more[i]] = more[i + 1];
			return v;
		}

		/// <summary>Presses the pad's Right (a step to x+1) and waits for the step to end.</summary>
		void Step()
		{
			var player = Find<QuestMapPlayer>();
			// The target column is read before the press, since the player's point changes while
			// it walks.
			var to = player.point.x + 1;
			Press("Pad/Right");
			Assert.True(RunUntil(() => player.point.x == to));
			// Extra frames so that whatever the new cell sets off (a panel, a dialog, a status
			// post) has started before the test goes on.
			Host.RunFrames(60);
		}

		[Fact]
		public void MapControllerMakesTheMapOfTheEventType()
		{
			// With event_type 2 a QuestMapManager is made and no GOManager; Operations uses 1 and
			// gets the board instead.
			Open(Quest("event_type", 2), "api/quest/map/write_do");
			Assert.NotNull(Find<QuestMapManager>());
			Assert.Null(Find<GOManager>());
		}

		[Theory]
		[InlineData("not json")]
		[InlineData("{\"image\":{}}")]
		public void MapControllerSendsBadJsonHome(string json)
		{
			// Both text that is not JSON and JSON with no "variable" part end on the home page,
			// with no quest map made.
			Link(json);
			Assert.True(Reached("home/home"));
			Assert.Null(Find<QuestMapManager>());
		}

		[Theory]
		[InlineData("UiLeftButton", "quest/map/ui_left")]
		[InlineData("UiRightButton", "quest/map/ui_right")]
		public void HeaderButtonsPostTheStatusThenOpenTheirPage(string button, string page)
		{
			Open(Quest(), "api/quest/map/write_do");
			Press(button);
			Assert.True(Reached(page));
			// The status is posted a second time before the page opens, so the count goes from 1
			// to 2.
			Assert.Equal(2, Count("api/quest/map/write_do"));
		}

		[Fact]
		public void MapDetailOpensAndCloses()
		{
			Open(Quest(), "api/quest/map/write_do");
			var ui = Find<QuestMapUiManager>();
			Press("UiMapButton");
			Assert.True(ui.MiniMapCameraAnim.gameObject.activeSelf);
			Assert.True(ui.MapDetailButton.interactable);
			Press("MapDetailButton");
			Assert.False(ui.MiniMapCameraAnim.gameObject.activeSelf);
		}

		[Fact]
		public void RivalBattleGoesToTheMapEvent()
		{
			// map_enemy2_1 puts the rival on (2,1), the first road cell, so a single Step meets
			// it.
			Open(Quest("map_enemy2_1", 1, "ene_name1", "Rival"), "api/quest/map/write_do");
			Step();
			Assert.Equal("Rival", Find<QuestMapUiManager>().enemyInfo.Name.text);
			Press("enemyInfo/ButtonBattle");
			Assert.True(Reached("quest/map/map_event"));
		}

		/// <summary>
		/// The rival panel's buttons: with max attack, Jump is a plain battle and (with skip on) Normal and Max the
		/// skipped ones; an avoidable rival's Jump avoids it; a dialog the server switches on asks first.
		/// </summary>
		[Theory]
		[InlineData("", "", "enemyInfo/ButtonContainer/ButtonJumpGroup/ButtonJump", "quest/map/map_event", "ene_max_attack_flag1")]
		[InlineData("", "", "enemyInfo/ButtonMaxGroup/ButtonMax", "quest/map/map_event_max_skip", "ene_max_attack_flag1", "battle_skip_flag")]
		[InlineData("", "", "enemyInfo/ButtonNormalGroup/ButtonNormal", "quest/map/map_event_skip", "ene_max_attack_flag1", "battle_skip_flag")]
		[InlineData("", "", "enemyInfo/ButtonBattle", "quest/map/map_event_skip", "battle_skip_flag")]
		[InlineData("", "", "enemyInfo/ButtonJumpGroup/ButtonJump", "quest/map/map_event_avoid", "ene_avoid1")]
		[InlineData("?dialog=atk_max_skip", "ExaustPositiveButton", "enemyInfo/ButtonMaxGroup/ButtonMax", "quest/map/atk_dialog_max_skip", "ene_max_attack_flag1", "battle_skip_flag")]
		public void RivalButtonsReachTheirCallbacks(string statusQuery, string confirm, string button, string page, params string[] flags)
		{
			var v = Quest("map_enemy2_1", 1);
			v["callback_status"] += statusQuery;
			// Each named flag is set to 1 on top of the one-rival map.
			foreach (var flag in flags) v[flag] = 1;
			Open(v, "api/quest/map/write_do");
			Step();
			Press(button);
			// The confirming press runs only in the dialog case.
			if (confirm != "") Press(confirm);
			Assert.True(Reached(page));
		}

		/// <summary>The rival panel's own skip toggle, switched on by the player, makes Normal a skipped battle.</summary>
		[Fact]
		public void RivalPanelSkipToggleSkipsTheBattle()
		{
			Open(Quest("map_enemy2_1", 1, "ene_max_attack_flag1", 1), "api/quest/map/write_do");
			Step();
			Press("enemyInfo/ToggleSkip");
			Press("enemyInfo/ButtonNormalGroup/ButtonNormal");
			Assert.True(Reached("quest/map/map_event_skip"));
		}

		[Theory]
		[InlineData("allyInfo/ButtonAssist")]
		[InlineData("allyInfo/ButtonMapDetail")]
		public void AllyAssistsOrTellsWhereTheBossIs(string button)
		{
			// The ally stands on (2,1), so the first Step meets it.
			Open(Quest("map_ally2_1", 1, "ally_name1", "Friend", "boss_hiding_text", "Boss"), "api/quest/map/write_do");
			Step();
			var map = Find<QuestMapManager>();
			Assert.Equal("Friend", map.QuestMapUiManager.allyInfo.Name.text);
			Press(button);
			// Either button leads to a second status post; the checks that follow read the params
			// once it has been seen.
			Assert.True(RunUntil(() => Count("api/quest/map/write_do") == 2));
			Host.RunFrames(60);
			if (button.EndsWith("Assist"))
			{
				Assert.Equal(1, map.QuestMapParams.AssistAllyIndex);
				Assert.Equal(new Jalvabex.MapBase.MapUtil.Point(2, 1), map.QuestMapParams.TogetherAllyPosition);
			}
			else
			{
				Assert.Equal(new Jalvabex.MapBase.MapUtil.Point(2, 1), map.QuestMapParams.TellAllyBossPosition);
				Assert.True(map.QuestMapUiManager.MiniMapCameraAnim.gameObject.activeSelf);
			}
		}

		[Fact]
		public void BountyBossAndBountyAlly()
		{
			// Boss on (2,1), a bounty ally of type 6 on (3,1); bounty points start at 2 and each
			// bounty gives 5.
			Open(Quest("map_boss2_1", 1, "boss_bounty_boss1", 1, "map_ally3_1", 1, "ally_ui_type1", 6,
				"bounty_point", 2, "add_bounty_point", 5, "bounty_point_max", 10), "api/quest/map/write_do");
			var map = Find<QuestMapManager>();
			Step();
			Assert.True(map.QuestMapUiManager.BossInfoAnim.gameObject.activeSelf);
			Step();
			// The step onto the bounty ally adds 5 to the starting 2, giving 7.
			Assert.Equal(7, map.QuestMapParams.BountyPoint);
			Press("bountyAllyInfo/Button");
			// The ally's button leads to a third status post; the position it records is the
			// ally's cell, (3,1).
			Assert.True(RunUntil(() => Count("api/quest/map/write_do") == 3));
			Assert.Equal(new Jalvabex.MapBase.MapUtil.Point(3, 1), map.QuestMapParams.GetBountyPointPosition);
			Press("bossInfo/ButtonBattle");
			Assert.True(Reached("quest/map/map_event"));
		}

		[Fact]
		public void LevelUpSpendsPointsOnEpAndCost()
		{
			var v = Quest("EXP_now", 99, "upgrade_flag", 1, "ep_base", 50, "cost_base", 40, "callback_uppoint", Base + "api/quest/map/uppoint");
			v["callback_status"] += "?points=3";
			Open(v, "api/quest/map/write_do");
			Step();
			var ui = Find<QuestMapUiManager>();
			Assert.True(RunUntil(() => ui.upgradeInfo.Anim.gameObject.activeSelf));
			Press("upgradeInfo/EpAddButton");
			Press("upgradeInfo/CostAddButton");
			Press("upgradeInfo/EpDecButton");
			Assert.Equal("50", ui.upgradeInfo.EpCurrentValue.text);
			// Ep +1 (51, 2 points left), Cost +1 (41, 1 left), Ep -1 (back to 50, 2 left): EP 50,
			// cost 41.
			Assert.Equal("41", ui.upgradeInfo.CostCurrentValue.text);
			Press("upgradeInfo/EpAllButton");
			// Ep All puts the 2 points left into EP: 50 + 2 = 52.
			Assert.Equal("52", ui.upgradeInfo.EpCurrentValue.text);
			Press("upgradeInfo/AutoButton");
			// With no points left, Auto changes neither value.
			Assert.Equal("52", ui.upgradeInfo.EpCurrentValue.text);
			Assert.Equal("41", ui.upgradeInfo.CostCurrentValue.text);
			Press("upgradeInfo/OkButton");
			Assert.True(RunUntil(() => Count("api/quest/map/uppoint") == 1));
		}

		[Fact]
		public void LevelUpCarriesTheExcessExperienceOver()
		{
			// 99 + 5 for the step is 104, over the maximum of 100, so the level rises and 104 -
			// 100 = 4 is carried over.
			Open(Quest("EXP_now", 99, "EXP_play_num", 5), "api/quest/map/write_do");
			Step();
			Assert.True(RunUntil(() => Count("api/quest/map/write_do") == 2));
			Assert.Equal(4, Find<QuestMapParams>().ExpNow);
		}

		[Theory]
		[InlineData("dialogInfo/PositiveButton", "quest/map/popup_positive")]
		[InlineData("dialogInfo/NegativeButton", "quest/map/popup_negative")]
		public void PopupEventButtonsJumpToTheirCallbacks(string button, string page)
		{
			// A popup event on (2,1), with both a positive and a negative button switched on.
			Open(Quest("map_popup2_1", 1, "map_popup_ui_type1", 1, "popup_dialog_text1[0]", "A message",
				"popup_dialog_positive_button_type1", 1, "popup_dialog_negative_button_active1", 1, "popup_dialog_negative_button_type1", 1),
				"api/quest/map/write_do");
			Step();
			Press(button);
			Assert.True(Reached(page));
		}

		[Fact]
		public void GoalPostsTheStatusAndOpensTheResult()
		{
			Open(Quest(), "api/quest/map/write_do");
			// Three steps take the player from (1,1) over (2,1) and (3,1) to the goal at (4,1).
			Step();
			Step();
			Step();
			Press("GoalButtonPositive");
			Assert.True(Reached("quest/map/map_goal"));
			// Only the goal's post comes after the opening one: no step posts a status of its own
			// here.
			Assert.Equal(2, Count("api/quest/map/write_do"));
		}

		[Fact]
		public void RunningOutOfEpAsksToEnd()
		{
			// One EP pays for one step, so the exhaust dialog shows right after the first.
			Open(Quest("EP_now", 1), "api/quest/map/write_do");
			Step();
			Assert.True(Find<QuestMapUiManager>().ExaustAnim.gameObject.activeSelf);
			Press("ExaustPositiveButton");
			Assert.True(Reached("quest/map/ep_end"));
		}

		[Fact]
		public void SpeedBattleSkipAndCameraToggles()
		{
			Open(Quest("highspeed_ratio", 3), "api/quest/map/write_do");
			var map = Find<QuestMapManager>();
			Press("UiHighSpeedToggle");
			// highspeed_ratio 3 becomes the engine's time scale once the toggle is on.
			Assert.Equal(3f, Time.timeScale);
			Press("enemyInfo/ToggleSkip");
			Assert.True(map.QuestMapParams.IsBattleSkip);
			Press("enemyInfo/ToggleSkip");
			Assert.False(map.QuestMapParams.IsBattleSkip);
			Press("bossInfo/ToggleSkip");
			Assert.True(map.QuestMapParams.IsBattleSkip);
			Press("CameraControlToggle");
			Assert.True(map.QuestMapCamera.CanControl);
			Press("CameraControlToggle");
			Assert.False(map.QuestMapCamera.CanControl);
		}

		// ---------------------------------------------------------------- Galactic Operations

		/// <summary>
		/// A 4x2 board: start (1,1), roads (2,1), (3,1), (1,2), (2,2), (3,2), goal (4,1); HP 100 paying 1 a step;
		/// 3 steps a turn; each callback a page of its own.
		/// </summary>
		static Dictionary<string, object> Operations(params object[] more)
		{
			// Three rows tall; hp_play_num 1 charges 1 HP a step, pc_move_range 3 allows three
			// steps a turn, and the status goes to the tower api path.
			var v = new Dictionary<string, object> {
				{ "event_type", 1 }, { "map_scale_x", 5 }, { "map_scale_y", 3 },
				{ "map1_1", 100 }, { "map2_1", 4 }, { "map3_1", 4 }, { "map4_1", 101 }, { "map1_2", 4 }, { "map2_2", 4 }, { "map3_2", 4 },
				{ "player_position_x", 1 }, { "player_position_y", 1 },
				{ "hp_now", 100 }, { "hp_max", 100 }, { "hp_play_num", 1 }, { "ep_now", 10 }, { "ep_max", 10 }, { "exp_now", 0 }, { "exp_max", 100 },
				{ "recover_ep_play_num", 5 }, { "recover_exp_get_num", 1 }, { "recover_hp_num", 50 }, { "pc_move_range", 3 },
				{ "ui_recover_text", "Recover" }, { "ui_standby_text", "Standby" }, { "item2_num", 0 }, { "item3_num", 0 }, { "item4_num", 0 }, { "item5_num", 0 },
				{ "map_ally1_1", 1 }, { "lose_text", "Lost" }, { "ui_next_text", "Next" }, { "ui_cancel_text", "Cancel" }, { "ui_escape_text", "Leave" },
				{ "ui_continue_text", "Go on" }, { "caution_text", "Checkpoint" }, { "caution_text2", "Saved" }, { "hp_name", "HP" },
				{ "callback_status", Base + "api/tower/map/write_do" },
			};
			// The board's callbacks go to Base + "tower/map/" + key, in the same way as the quest
			// map's.
			foreach (var key in new[] { "ui_left", "ui_right", "battle", "escape", "event", "event_cancel", "next", "hp_end", "ep_end", "bp_end" })
				v["callback_" + key] = Base + "tower/map/" + key;
			for (int i = 0; i < more.Length; i += 2) v[(string)more[i]] = more[i + 1];
			return v;
		}

		/// <summary>Opens the board and waits for the player's first turn.</summary>
		GOManager OpenOperations(string statusQuery = "", params object[] more)
		{
			var v = Operations(more);
			v["callback_status"] += statusQuery;
			Open(v, "api/tower/map/write_do");
			var map = Find<GOManager>();
			// Waits until the player's input is unblocked, or until the lose animation shows in
			// the case of an ending run.
			Assert.True(RunUntil(() => !map.GOParams.isInputBlock || map.GOUiManager.LoseAnim.gameObject.activeSelf));
			Host.RunFrames(30);
			return map;
		}

		/// <summary>Presses the pad (Up y-1, Left x-1, Right x+1, Down y+1) and waits for the step.</summary>
		void Pad(string direction)
		{
			Press("Pad/" + direction);
			Host.RunFrames(60);
		}

		static Jalvabex.MapBase.MapUtil.Point At(int x, int y) { return new Jalvabex.MapBase.MapUtil.Point(x, y); }

		[Fact]
		public void OperationsBoardMovesAndEndsTheTurn()
		{
			var map = OpenOperations();
			Assert.Equal(At(1, 1), map.GOPlayer.point);
			// Operations sets no map_enemy key, so this enemy on (3,2) does not come from the
			// page's variables.
			Assert.True(map.GOEnemyManager.ObjDic.ContainsKey(At(3, 2)));
			Assert.False(map.GOParams.isInputBlock);
			Pad("Right");
			Assert.Equal(At(2, 1), map.GOPlayer.point);
			// One step costs hp_play_num, 1 of the 100 HP.
			Assert.Equal(99, map.GOParams.HpNow);
			Press("UtilityButton");
			// The Utility button ends the turn: a second status post, the move count back to 0 and
			// input free again, with the player still on (2,1).
			Assert.True(RunUntil(() => Count("api/tower/map/write_do") == 2 && map.GOPlayer.TurnMoveCount == 0 && !map.GOParams.isInputBlock));
			Assert.Equal(At(2, 1), map.GOPlayer.point);
		}

		/// <summary>An enemy that only the page lists (the status answer names no p7_*) keeps its page values, and the turn begins.</summary>
		[Fact]
		public void OperationsEnemyThatOnlyThePageNamesLetsTheTurnBegin()
		{
			// map_enemy1_2 with value 7 ties the enemy on (1,2) to the p7_* entries given here.
			var map = OpenOperations("", "map_enemy1_2", 7, "p7_name", "Scout", "p7_life", 3, "p7_life_max", 3);
			Assert.Equal("Scout", map.GOEnemyManager.ObjDic[At(1, 2)].MapObject.Name);
			Pad("Right");
			Assert.Equal(At(2, 1), map.GOPlayer.point);
		}

		/// <summary>Meeting an enemy: Battle opens the battle page, or with battle skip on the turn replays the win.</summary>
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void OperationsBattle(bool skip)
		{
			var map = OpenOperations("", "battle_skip_flag", skip ? 1 : 0);
			Pad("Right");
			Pad("Right");
			// Right, Right, then Down toward the enemy on (3,2): the third and last move of the
			// turn, after which the player stays on (3,1).
			Pad("Down");
			Assert.Equal("Raider", map.GOUiManager.enemyInfo.Name.text);
			Press("enemyInfo/ButtonBattle");
			if (!skip)
			{
				Assert.True(Reached("tower/map/battle"));
				return;
			}
			Assert.True(RunUntil(() => Count("api/tower/map/write_do") == 2 && map.GOPlayer.TurnMoveCount == 0 && !map.GOParams.isInputBlock));
			// With skip on, the win is played out on the board: no enemy is left, and the turn
			// ends with a second status post.
			Assert.Empty(map.GOEnemyManager.ObjDic);
			Assert.Equal(At(3, 1), map.GOPlayer.point);
		}

		[Theory]
		[InlineData("traderInfo/ButtonPositive", "", "tower/map/event")]
		[InlineData("traderInfo/ButtonNegative", "AlertDialogContent(Clone)/Buttons/ButtonNegative", "tower/map/event_cancel")]
		public void OperationsTrader(string button, string confirm, string page)
		{
			OpenOperations();
			Pad("Right");
			// Right to (2,1), then Down toward (2,2), where the trader's panel opens.
			Pad("Down");
			Press(button);
			if (confirm != "") Press(confirm);
			Assert.True(Reached(page));
		}

		/// <summary>The goal's clear screen goes on (callback_next); a checkpoint's can leave instead (callback_escape).</summary>
		[Theory]
		[InlineData("", "SectorClearAnim/Detail/DetailContainer/ButtonNext", "", "tower/map/next")]
		[InlineData("save", "ButtonReturn", "AlertDialogContent(Clone)/Buttons/ButtonNegative", "tower/map/escape")]
		public void OperationsGoal(string goalPoint, string button, string confirm, string page)
		{
			// goal_point "save" makes the goal a checkpoint, whose clear screen offers Return, and
			// leaving needs a confirmation.
			var map = OpenOperations("", "goal_point", goalPoint);
			Pad("Right");
			Pad("Right");
			// Three rights, the whole turn's range, reach the goal on (4,1).
			Pad("Right");
			Assert.Equal(At(4, 1), map.GOPlayer.point);
			Press(button);
			if (confirm != "") Press(confirm);
			Assert.True(Reached(page));
		}

		[Fact]
		public void OperationsMapDetailBattleSkipAndCameraToggles()
		{
			var map = OpenOperations("", "minimap_flag", 1);
			var ui = map.GOUiManager;
			Press("mapDetailToggle");
			Assert.True(ui.MapDetailAnim.gameObject.activeSelf);
			Press("mapDetailToggle");
			Assert.False(ui.MapDetailAnim.gameObject.activeSelf);
			Press("enemyInfo/ToggleSkip");
			Assert.True(map.GOParams.IsBattleSkip);
			Press("CameraControlToggle");
			Assert.True(map.GOCamera.CanControl);
			Press("CameraControlToggle");
			Assert.False(map.GOCamera.CanControl);
		}

		/// <summary>
		/// The end callbacks: a lost ending's Next (callback_hp_end), recovering without the EP for it
		/// (callback_ep_end), a max attack without the BP for it (callback_bp_end).
		/// </summary>
		[Theory]
		[InlineData("?ending=1", "", "Detail/DetailContainer/ButtonNext", "tower/map/hp_end")]
		[InlineData("", "", "UtilityButton", "tower/map/ep_end", "hp_now", 50, "ep_now", 1)]
		[InlineData("", "Right,Right,Down", "enemyInfo/ButtonMaxGroup/ButtonMax", "tower/map/bp_end", "max_attack_enemy_flag", 1, "battle_skip_flag", 1)]
		public void OperationsEndCallbacks(string statusQuery, string moves, string button, string page, params object[] more)
		{
			OpenOperations(statusQuery, more);
			// The moves are comma-separated; an empty string gives no moves.
			foreach (var move in moves.Split(',', StringSplitOptions.RemoveEmptyEntries)) Pad(move);
			Press(button);
			// Apart from the lost ending, each case first shows a dialog that is confirmed with
			// ExaustPositiveButton; with 1 EP, recovering, which costs recover_ep_play_num 5,
			// leads to callback_ep_end.
			if (!page.EndsWith("hp_end")) Press("ExaustPositiveButton");
			Assert.True(Reached(page));
		}

		[Theory]
		[InlineData("UiLeftButton", "tower/map/ui_left")]
		[InlineData("UiRightButton", "tower/map/ui_right")]
		public void OperationsHeaderButtonsOpenTheirPage(string button, string page)
		{
			OpenOperations();
			Press(button);
			Assert.True(Reached(page));
		}
	}
}
