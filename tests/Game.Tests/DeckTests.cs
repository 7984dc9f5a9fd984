/*
 * Opens the deck editor and the formation screen the way a page's link does. The variable JSON is
 * built from Cards plus keys for the screen, serialized into an app link with the scene name and
 * escaped params, and followed once the loader is ready; the test then waits until the scene is
 * current and its ready check holds. Helpers read slot contents through the DeckEditManager
 * singleton or FormationManager's block dictionary, and run a few frames after each tap or drag.
 * Tests cover placement and totals, saving, templates, sort and filter kept through SystemData,
 * cost limits, server refusals and the return to the opening scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameStart;
using Jalvabex.Apps;
using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.DeckEdit;
using Jalvabex.Formation;
using MiniJSON;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The deck editor (DeckEdit) and the formation screen (Formation), opened as a page opens them.</summary>
	public class DeckTests : GameTest
	{
		/// <summary>
		/// The editor singleton is null until the scene has loaded, which is why the ready check
		/// tests it first.
		/// </summary>
		static DeckEditManager Editor { get { return DeckEditManager.Instance; } }
		/// <summary>
		/// Prefixes a path with NetworkManager's base server, so callbacks and template requests go
		/// to the server the tests run against.
		/// </summary>
		static string Url(string path) { return NetworkManager.GetBaseServer() + path; }

		// ---------------------------------------------------------------- the page's JSON (Data/deck.json's cards)

		/// <summary>Cards 1001..1006 (all but 1006 of race bit 6; 1005 has a support ability on it), stack 2001 (5 owned), vehicle 3001 (2x2).</summary>
		static Dictionary<string, object> Cards()
		{
			var v = new Dictionary<string, object>();
			// Columns in the order Card reads them: serial, name, cost, atk, def, side, range.
			string[][] chars =
			{
				new[] { "1001", "Pilot Ace", "12", "1200", "900", "1", "Short" }, new[] { "1002", "Trooper", "8", "800", "700", "2", "Medium" },
				new[] { "1003", "Scout", "6", "600", "500", "1", "Long" }, new[] { "1004", "Medic", "5", "300", "400", "3", "Short" },
				new[] { "1005", "Strategist", "9", "500", "800", "1", "Medium" }, new[] { "1006", "Recruit", "3", "200", "200", "2", "Short" },
			};
			// 65 is 64 + 1 and 68 is 64 + 4, so every card but 1006 carries 64, the race value
			// that card5_ability_race names.
			string[] races = { "65", "65", "65", "68", "65", "1" };
			for (int i = 0; i < chars.Length; i++)
				Card(v, "card" + (i + 1) + "_", chars[i], races[i]);
			v["card5_ability_name"] = "Tactics";
			v["card5_ability_comment"] = "Raises attack";
			v["card5_ability_comment_default"] = "Raises attack by {0}%";
			// Thresholds 1 and 3 give levels 1 and 2. In support mode, 1004 and 1005 both carry
			// race 64 with a kindvalue of 1.5, so their sum of 3 reaches level 2, and effect 10
			// fills the {0} in "Raises attack by 10%".
			v["card5_ability_thresholds_num"] = "2";
			v["card5_ability_thresholds1"] = "1";
			v["card5_ability_thresholds2"] = "3";
			v["card5_ability_effects1"] = "5";
			v["card5_ability_effects2"] = "10";
			v["card5_ability_race"] = "64";
			// The stack card has 5 copies owned, 5 at most.
			Card(v, "stack1_", new[] { "2001", "Fighter Squadron", "1", "50", "40", "1", "Short" }, "1");
			v["stack1_have_num"] = "5";
			v["stack1_num_max"] = "5";
			Card(v, "vehicle1_", new[] { "3001", "Star Cruiser", "20", "3000", "2500", "1", "Long" }, "2");
			v["vehicle1_durability"] = "5000";
			v["vehicle1_x_size"] = "2";
			v["vehicle1_y_size"] = "2";
			// The template names fill the %s of ui_save_complete_text, so a save of deck 1 shows
			// "Deck 1 saved.".
			for (int i = 1; i <= 6; i++) v["template_name" + i] = "Deck " + i;
			for (int i = 0; i < 10; i++) v["sort1_select" + i] = "Filter " + i;
			for (int i = 0; i < 21; i++) v["sort2_select" + i] = "Sort " + i;
			// The deck editor's cancel adds deck_no to the cancel callback
			// (from=cancel&deck_no=100), while the formation screen's cancel goes to it unchanged.
			v["callback"] = Url("card/deck/top?from=edit");
			v["callback_cancel"] = Url("card/deck/top?from=cancel");
			// The starting deck is 1001 in block 1, 1002 in block 2 and two copies of stack 2001
			// in block 3; the two copies give the "2 / 180" stack count.
			v["deck1_card"] = "1001";
			v["deck2_card"] = "1002";
			v["deck3_stack"] = "2001";
			v["deck3_stack_num"] = "2";
			return v;
		}

		static void Card(Dictionary<string, object> v, string prefix, string[] values, string race)
		{
			// The keys are filled by position from values, so the column order of the rows in
			// Cards must match them.
			string[] keys = { "serial", "name", "cost", "atk", "def", "side", "range" };
			for (int i = 0; i < keys.Length; i++) v[prefix + keys[i]] = values[i];
			// range_short is the first letter of the range, for example "S" for "Short".
			v[prefix + "range_short"] = values[6].Substring(0, 1);
			// A chained assignment: acc and eva are both "10".
			v[prefix + "acc"] = v[prefix + "eva"] = "10";
			v[prefix + "hp"] = "1000";
			v[prefix + "lvl"] = "10";
			v[prefix + "rare"] = "2";
			v[prefix + "thumb"] = "card/" + values[0];
			v[prefix + "race"] = race;
			v[prefix + "kindvalue"] = "1.5";
			v[prefix + "attribute_num"] = "0";
		}

		static Dictionary<string, object> DeckEditJson()
		{
			// The editor's keys are written over the shared card data, so a key given twice takes
			// the later value.
			var v = Cards();
			foreach (var pair in new Dictionary<string, object>
			{
				{ "deck_no", "100" }, { "assign_offence", "100" }, { "assign_defense", "100" }, { "assign_training", "200" },
				{ "chara_num", "6" }, { "stack_num", "1" }, { "vehicle_num", "1" }, { "cost_max", "100" }, { "stack_num_max", "180" },
				{ "support_deck_slot_num", "7" }, { "support_ability_list_title_chara_num", "12" }, { "lvl_text", "Lv" },
				{ "in_deck_text", "In deck" }, { "in_support_deck_text", "In support deck" }, { "placement_restrict_text", "Cannot be placed" },
				{ "deck_field_save_template", Url("card/deck/deck_field_save_template") }, { "deck_field_load_template", Url("card/deck/deck_field_load_template") },
				{ "deck_field_save_support_template", Url("card/deck/deck_field_save_support_template") },
				{ "deck_field_load_support_template", Url("card/deck/deck_field_load_support_template") },
				{ "ui_save_complete_text", "%s saved." }, { "menu_caution_header_text", "Confirm" }, { "menu_caution_text_cancel", "Leave?" },
				{ "caution_costover_text", "Cost over." }, { "caution_race_filter_text", "Show this race?" },
				{ "support1", "1004" }, { "support2", "1005" }, { "restrict1", "1006" },
			})
				v[pair.Key] = pair.Value;
			return v;
		}

		/// <summary>Every text the formation screen reads (it reads them all as strings and needs each).</summary>
		static Dictionary<string, object> FormationJson(bool reformed = false)
		{
			var v = Cards();
			foreach (var key in new[] { "ability_text", "acc_text", "action_text", "atk_ptn_text", "atk_text", "attribute_text", "card_skill_text",
				"caution_costover_story", "caution_costover_text", "caution_setup_text", "cost_text", "def_text", "error_lost_formation_recovery",
				"error_message", "eva_text", "front_text", "hp_text", "in_support_deck_text", "info", "leader_text", "lvl_text", "menu_auto_all_button",
				"menu_auto_all_text", "menu_auto_self_button", "menu_caution_button_no", "menu_caution_button_yes", "menu_caution_header_text",
				"menu_caution_text_all_delete", "menu_caution_text_auto_all", "menu_caution_text_cancel", "menu_caution_text_copy", "menu_copy_header_text",
				"menu_copy_text", "menu_deck_delete_text", "menu_template_header_text", "menu_template_text", "range_text", "rare_text", "retry_header",
				"save_menu_button", "save_menu_header_text", "save_menu_text", "save_template_text", "skill_lvl_text", "skill_text", "sort",
				"stack_num_header_text", "stack_stock_text", "tab_card_text", "tab_stack_text", "tab_vehicle_text", "template_enter_name",
				"template_lost_cards", "template_title", "title_text", "ui_center_button_text", "ui_detail_button_deck", "ui_detail_button_undeck",
				"ui_left_button_text", "ui_right_button_text", "vehicle_durability_text", "vehicle_x_size_text", "vehicle_y_size_text" })
				v[key] = key;
			for (int i = 1; i <= 6; i++) v["menu_caution_text_temp" + i] = "Load template " + i + "?";
			v["cost_max"] = "100";
			v["stack_num_max"] = "180";
			v["music_file"] = "bgm_formation";
			v["deck_field_save"] = Url("card/deck/deck_field_save");
			v["deck_field_load"] = Url("card/deck/deck_field_load");
			// is_reformed is sent only when asked for; with it, the load dialog offers the
			// template list (LoadDialog2).
			if (reformed) v["is_reformed"] = "1";
			return v;
		}

		// ---------------------------------------------------------------- opening a screen, and taps as the event system delivers them

		/// <summary>Boots to the loader (unless booted) and opens the scene as a page's link does; ready says when the screen has loaded.</summary>
		void Open(string scene, Func<Dictionary<string, object>> variables, Action<Dictionary<string, object>> change, Func<bool> ready, bool booted)
		{
			if (!booted) Boot();
			// The link is followed only once the loader's Next is shown and the content loading
			// state is Running.
			Assert.True(RunUntil(() => Active("Loader/buttonNext") && Controller.ContentLoadingState == Controller.ContentLoadingStateType.Running));
			var variable = variables();
			// change edits the JSON before it is serialized, so a test can override a key such as
			// cost_max or deck_no.
			change?.Invoke(variable);
			// The Commands calls are asserted null throughout, so any value they return fails the
			// test and is shown in the failure.
			Assert.Null(Commands.Link(Link(scene, variable)));
			Assert.True(RunUntil(() => Host.CurrentScene == scene && ready()));
		}

		static string Link(string scene, Dictionary<string, object> variable)
		{
			// The variables go under "variable" next to an empty "image" map; EscapeDataString
			// keeps the callback URLs inside the JSON from breaking up the link's query.
			var json = Json.Serialize(new Dictionary<string, object> { { "variable", variable }, { "image", new Dictionary<string, object>() } });
			return "dciapp://unity.open/?scene=" + scene + "&params=" + Uri.EscapeDataString(json);
		}

		void OpenDeckEdit(Action<Dictionary<string, object>> change = null, bool booted = false)
		{
			// The editor is ready once its deck manager has put a card into block 1; five more
			// frames let the screen settle.
			Open("DeckEdit", DeckEditJson, change, () => Editor != null && Editor.DeckManager != null && Editor.DeckManager.GetDeckBlock(1).EditCard != null, booted);
			Host.RunFrames(5);
		}

		static void Tap(GameObject hit)
		{
			Commands.Press(hit);
			// Two frames let the event system deliver the tap before the test checks its result.
			Host.RunFrames(2);
		}

		/// <summary>A finger drag from a block to another block or off the grid (to a point of the screen).</summary>
		static void Drag(int cell, string to)
		{
			// to is either another block's path or a screen point such as "10,10", off the grid.
			Assert.Null(Commands.Drag(BlockPath(cell), to));
			Host.RunFrames(2);
		}

		static string BlockPath(int cell) { return "DeckEdit/Deck/Grid/Block1_1/Block" + cell; }
		static DeckEditBlock Block(int cell) { return Commands.FindActive(BlockPath(cell)).GetComponent<DeckEditBlock>(); }
		/// <summary>
		/// Null for an empty block, otherwise the serial of the card in it.
		/// </summary>
		static string InSlot(int cell) { var card = Editor.DeckManager.GetDeckBlock(cell).EditCard; return card == null ? null : card.Serial; }
		static void Yes() { Assert.Null(Commands.Press("CautionDialog/CautionDialogPositiveButton")); }
		/// <summary>Save, and the save dialog's Save.</summary>
		static void Save()
		{
			Assert.Null(Commands.Press("DeckEdit/ButtonSave"));
			Assert.Null(Commands.Press("SaveDialog/SaveDialogSaveButton"));
		}
		/// <summary>A button of the template list (Copy2, Switch1...), the list opened by its button.</summary>
		static void Template(string button)
		{
			Assert.Null(Commands.Press("DeckEdit/TemplateListButton"));
			Assert.Null(Commands.Press("TemplateListWindowAnim/" + button));
		}
		/// <summary>The editor's request has ended and the condition holds.</summary>
		static bool Loaded(Func<bool> condition) { return RunUntil(() => !Editor.Params.IsCommunication && condition()); }
		/// <summary>
		/// Compares the caution dialog's whole text, exactly.
		/// </summary>
		static bool Shown(string caution) { return Editor.UiManager.CautionDialogSentence.text == caution; }
		static string[] Listed(Transform list = null)
		{
			list = list ?? Editor.UiManager.CardListContentRectTr;
			// Names of the list's children in display order; each entry is named after its card.
			return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).name).ToArray();
		}

		// ---------------------------------------------------------------- deck edit: the jobs

		[Fact]
		public void DeckEditPlacesCardsByTapAndDragAndTakesThemBack()
		{
			if (Isolated()) return;
			OpenDeckEdit();
			Assert.Equal(new[] { "1001", "1002", "2001" }, new[] { InSlot(1), InSlot(2), InSlot(3) });
			// Two copies of stack 2001 out of stack_num_max 180.
			Assert.Equal("2 / 180", Editor.UiManager.StackLimitValueText.text);

			// A tap on a card in the list, then on a free block, places it; the deck's totals follow.
			Tap(Editor.CardManager.CardSerialDic["1003"].CardImage.gameObject);
			Tap(Block(4).gameObject);
			Assert.Equal("1003", InSlot(4));
			// The attack total is 1001's 1200, 1002's 800, two stacks of 50 and 1003's 600, which
			// is 2700.
			Assert.Equal((1200 + 800 + 2 * 50 + 600).ToString(), Editor.UiManager.NewAtkValueText.text);

			// Dragged to another block it moves; dragged off the grid it leaves the deck.
			Drag(4, BlockPath(5));
			Assert.Null(InSlot(4));
			Assert.Equal("1003", InSlot(5));
			Drag(5, "10,10");
			Assert.Null(InSlot(5));
			// Once 1003 leaves the deck, its cover in the list is hidden again.
			Assert.False(Editor.CardManager.CardSerialDic["1003"].CoverObject.activeSelf);

			// The card info's Remove takes a placed card back.
			Tap(Block(2).gameObject);
			// A tap on a placed block opens its card info, whose first card view shows the card's
			// name.
			Assert.Equal("Trooper", Editor.UiManager.EditUiCard[0].Name.text);
			Assert.Null(Commands.Press("CharacterInfo/ButtonRemove"));
			Assert.Null(InSlot(2));
		}

		[Fact]
		public void DeckEditShowsABlocksCardAfterATapOnAnEmptyBlock()
		{
			if (Isolated()) return;
			OpenDeckEdit();
			Tap(Block(4).gameObject);
			Tap(Block(1).gameObject);
			// After a tap on empty block 4, a tap on block 1 still shows block 1's card.
			Assert.Equal("Pilot Ace", Editor.UiManager.EditUiCard[0].Name.text);
		}

		[Fact]
		public void DeckEditSavesTheDeckAndTemplatesLoadAndSwitch()
		{
			if (Isolated()) return;
			OpenDeckEdit();
			// 1002 is dragged off before the save, so the deck saved on the server has block 2
			// empty.
			Drag(2, "10,10");
			Save();
			Assert.True(RunUntil(() => Shown("Deck 1 saved.")));
			Yes();

			// Template 2 copied into this deck, then switched to template 1 again: the server's saved deck comes back.
			Template("Copy2");
			Yes();
			// Copy2 fills this deck with template 2's cards but keeps the deck number 100; Switch2
			// changes the number to 200.
			Assert.True(Loaded(() => InSlot(1) == "1003" && InSlot(7) == "3001"));
			Assert.Equal(100, Editor.Params.DeckNo);
			Template("Switch2");
			Yes();
			Assert.True(Loaded(() => Editor.Params.DeckNo == 200 && InSlot(1) == "1003"));
			Template("Switch1");
			Yes();
			Assert.True(Loaded(() => Editor.Params.DeckNo == 100 && InSlot(1) == "1001"));
			// Switching back to template 1 brings back the deck saved above, with block 2 still
			// empty and the stack in block 3.
			Assert.Null(InSlot(2));
			Assert.Equal("2001", InSlot(3));
		}

		[Fact]
		public void DeckEditSupportModeShowsAbilitiesSelectsARaceAndSaves()
		{
			if (Isolated()) return;
			OpenDeckEdit();
			Assert.Null(Commands.Press("DeckEdit/DeckSwitchButton"));
			Yes();
			// The support deck shows support1 and support2, 1004 and 1005, in blocks 1 and 2.
			Assert.True(Loaded(() => Editor.Params.SupportDeckEditMode && Active("SupportDeck/Grid/Block1") && InSlot(2) == "1005"));
			Assert.Equal("1004", InSlot(1));

			// The ability of 1005 (race bit 6, thresholds 1 and 3) is at level 2 with two race-6 cards of 1.5.
			Assert.Equal("Tactics", Editor.UiManager.AbilityListObj[0].AbilityText.text);
			Assert.Null(Commands.Press("Abilities/Ability1"));
			Assert.Equal("Tactics (Lv: 2)", Editor.UiManager.AbilityDetailDialogName.text);
			Assert.Equal("Raises attack by 10%", Editor.UiManager.AbilityDetailDialogText.text);

			// Its race icon asks, then filters the list to that race.
			Assert.Null(Commands.Press("AbilityDetailDialog/Races/Race6"));
			Assert.True(Shown("Show this race?"));
			Yes();
			Host.RunFrames(3);
			// The race filter leaves the five cards carrying 64; Recruit, with race 1, is left
			// out.
			Assert.Equal(new[] { "Pilot Ace", "Trooper", "Scout", "Medic", "Strategist" }, Listed());

			// A card placed in the support deck is saved with it.
			Tap(Editor.CardManager.CardSerialDic["1003"].CardImage.gameObject);
			Tap(Commands.FindActive("SupportDeck/Grid/Block3"));
			Assert.Equal("1003", InSlot(3));
			Assert.Null(Commands.Press("DeckEdit/ButtonSave"));
			// The support deck has its own save dialog, with its own save button.
			Assert.Null(Commands.Press("SaveSupportDialog/SaveSupportDialogSaveButton"));
			Assert.True(RunUntil(() => Shown("Deck 1 saved.")));
		}

		[Fact]
		public void DeckEditSortIsKeptAndCancelReturnsToTheCallbackPage()
		{
			if (Isolated()) return;
			OpenDeckEdit();
			Assert.Null(Commands.Press("SortButton"));
			Assert.Null(Commands.Press("SortDialog/Sort/Toggle5"));
			Host.RunFrames(3);
			// Toggle5 orders the list by attack, lowest first: 200, 300, 500, 600, 800, 1200. The
			// choice is stored as sort status 4.
			Assert.Equal(new[] { "Recruit", "Medic", "Strategist", "Scout", "Trooper", "Pilot Ace" }, Listed());
			Assert.Equal(4, SystemData.GetDeckSortStatus());

			// A filter narrows the characters to a side.
			Assert.Null(Commands.Press("DeckEdit/FilterButton"));
			Assert.Null(Commands.Press("FilterDialog/Filter/Side/Toggle3"));
			Host.RunFrames(3);
			// Side Toggle3 leaves the two cards whose side is "2".
			Assert.Equal(new[] { "Recruit", "Trooper" }, Listed());

			Assert.Null(Commands.Press("DeckEdit/ButtonCancel"));
			Assert.True(Shown("Leave?"));
			Yes();
			// Cancel goes to callback_cancel with the deck number appended.
			Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<WebView>().CurrentUrl == Url("card/deck/top?from=cancel") + "&deck_no=100"));
		}

		[Fact]
		public void DeckEditOpensWithTheSortLastChosen()
		{
			if (Isolated()) return;
			Prepare();
			// The sort status is stored before the game starts, so the editor opens already sorted
			// that way.
			SystemData.SetDeckSortStatus(4);
			GameHost.Start();
			OpenDeckEdit(booted: true);
			Assert.Equal(new[] { "Recruit", "Medic", "Strategist", "Scout", "Trooper", "Pilot Ace" }, Listed());
		}

		// ---------------------------------------------------------------- deck edit: the rules and error paths

		[Fact]
		public void DeckEditRefusesToSaveADeckOverItsLimits()
		{
			if (Isolated()) return;
			OpenDeckEdit(json => json["cost_max"] = "20");
			// Requests are cleared first, so only requests sent after the save press are checked.
			lock (requests) requests.Clear();
			Assert.Null(Commands.Press("DeckEdit/ButtonSave"));
			Assert.True(Shown("Cost over."));
			// Over the cost limit, the save dialog never opens and no save request is sent.
			Assert.Equal(Dialog.StateType.Idle, Editor.UiManager.SaveDialog.State);
			Host.RunFrames(30);
			lock (requests) Assert.DoesNotContain(requests, r => r.Contains("deck_field_save"));

			// The support deck's limit is a third of the cost, rounded down: 6 here, and 1004 and 1005 cost 14.
			Yes();
			Assert.Null(Commands.Press("DeckEdit/DeckSwitchButton"));
			Yes();
			Assert.True(Loaded(() => InSlot(2) == "1005"));
			Assert.Null(Commands.Press("DeckEdit/ButtonSave"));
			Assert.True(Shown("Cost over."));
		}

		[Fact]
		public void DeckEditShowsTheServersRefusals()
		{
			if (Isolated()) return;
			// Deck number 700 gets the server's refusal text, shown in a caution.
			OpenDeckEdit(json => json["deck_no"] = "700");
			Save();
			Assert.True(RunUntil(() => Shown("This deck cannot be saved.")));

			// A card the server does not know ends the edit: the error's button goes back to the title.
			Yes();
			Editor.Params.DeckNo = 100;
			// 1001's serial is changed to one the server does not know, and DeckManager.Save is
			// called directly instead of going through the save dialog.
			Editor.CardManager.CardSerialDic["1001"].Serial = "9999";
			Editor.DeckManager.Save();
			Assert.True(RunUntil(() => Editor.UiManager.ErrorDialogSentence.text == "Your cards have changed. Please start again."));
			Assert.Null(Commands.Press("ErrorDialog/ErrorDialogButton"));
			// The error dialog's button leaves the editor for the Opening scene.
			Assert.True(RunUntil(() => Host.CurrentScene == "Opening"));
		}

		[Fact]
		public void DeckEditGoesBackToTheTitleWhenTheServerIsDown()
		{
			if (Isolated()) return;
			OpenDeckEdit();
			// The server is stopped after the editor has opened, so only the save request fails.
			GameHost.Server.Stop();
			Save();
			Assert.True(RunUntil(() => Editor.UiManager.ErrorDialog.State != Dialog.StateType.Idle));
			Assert.Null(Commands.Press("ErrorDialog/ErrorDialogButton"));
			Assert.True(RunUntil(() => Host.CurrentScene == "Opening"));
		}

		[Fact]
		public void StackCostAndAccuracyGrowPastTenCopies()
		{
			if (Isolated()) return;
			OpenDeckEdit();
			// The stack cost is 1 up to ten copies and then grows, for example 2 at 11, 6 at 15
			// and 19 at 21. The deck editor and the formation screen give the same values.
			Assert.Equal(new[] { 1, 1, 2, 6, 8, 16, 19 }, new[] { 1, 10, 11, 15, 16, 20, 21 }.Select(Editor.DeckManager.CalcStackCost));
			Assert.Equal(new[] { 1, 1, 2, 6, 8, 16, 19 }, new[] { 1, 10, 11, 15, 16, 20, 21 }.Select(FormationManager.CalcStackCost));
			Assert.Equal(9, Editor.DeckManager.CalcStackAcc(5, 12));
		}

		// ---------------------------------------------------------------- formation

		void OpenFormation(bool reformed = false)
		{
			// The formation screen is ready once its 18 blocks are listed and block 1 holds a
			// card.
			Open("Formation", () => FormationJson(reformed), null, () => FormationManager.blockDeckFormationBlockDic != null && FormationManager.blockDeckFormationBlockDic.Count == 18
				&& FormationManager.blockDeckFormationBlockDic["Block1"].formationCard != null, false);
			Host.RunFrames(5);
		}

		static string FormationSlot(int cell)
		{
			// Blocks are looked up by name in FormationManager's static dictionary, for example
			// "Block4"; an empty block gives null.
			var card = FormationManager.blockDeckFormationBlockDic["Block" + cell].formationCard;
			return card == null ? null : card.serial;
		}

		/// <summary>A template loaded through the load dialog and its caution.</summary>
		static void LoadTemplate(int template)
		{
			Assert.Null(Commands.Press("Footer/Load"));
			Assert.Null(Commands.Press("LoadDialog/ButtonGroup1/Button" + template));
			// The caution shows the text from FormationJson's menu_caution_text_temp for that
			// template.
			Assert.Equal("Load template " + template + "?", TextAt("CautionDialog/Text1"));
			Assert.Null(Commands.Press("CautionDialog/ButtonGroup1/YesButton"));
		}

		[Fact]
		public void FormationLoadsAndSavesTheDeckAndLeavesToTheCallback()
		{
			if (Isolated()) return;
			OpenFormation();
			Assert.Equal(new[] { "1001", "1002", "2001" }, new[] { FormationSlot(1), FormationSlot(2), FormationSlot(3) });
			LoadTemplate(2);
			// Template 2's cards come from the server: 1003 in block 1 and vehicle 3001 in block
			// 7.
			Assert.True(RunUntil(() => FormationSlot(1) == "1003" && FormationSlot(7) == "3001"));

			// Saved, the screen goes to the callback page.
			Assert.Null(Commands.Press("Footer/Save"));
			Assert.Null(Commands.Press("SaveDialog/SaveButton"));
			Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<WebView>().CurrentUrl == Url("card/deck/top?from=edit")));
			// After the save the screen goes to callback, without deck_no, and the stored deck
			// edit value is empty.
			Assert.Equal(string.Empty, SystemData.GetDeckEdit());
		}

		[Fact]
		public void FormationPlacesAListCardByTouch()
		{
			if (Isolated()) return;
			OpenFormation();
			// A finger rested on a card of the list chooses it (its release drops on the screen); a tap on a free block places it.
			Assert.Null(Commands.Drag("CardList/Content/Scout", "CardList/Content/Scout"));
			Assert.Null(Commands.Press("Grid/Block1_1/Block4"));
			// The attack total is 1200 + 800 + 2 × 50 + 600, which is 2700, the same sum as in the
			// deck editor.
			Assert.True(RunUntil(() => FormationSlot(4) == "1003" && TextAt("Header/Param/AtkValue") == "2700"));
		}

		[Fact]
		public void FormationLoadsAnEmptyTemplateAndThenAnother()
		{
			if (Isolated()) return;
			OpenFormation();
			LoadTemplate(3);
			// Template 3 is empty: block 1 is cleared and the attack total is 0, and template 2
			// still loads afterwards.
			Assert.True(RunUntil(() => FormationSlot(1) == null && TextAt("Header/Param/AtkValue") == "0"));
			LoadTemplate(2);
			Assert.True(RunUntil(() => FormationSlot(1) == "1003"));
		}

		[Fact]
		public void FormationOpensASecondTimeWithItsTotals()
		{
			if (Isolated()) return;
			OpenFormation();
			Assert.Null(Commands.Press("Footer/Cancel"));
			Assert.Null(Commands.Press("CautionDialog/ButtonGroup1/YesButton"));
			Assert.True(RunUntil(() => Host.CurrentScene == "EmptyContent"));
			Assert.Null(Commands.Link(Link("Formation", FormationJson())));
			// Opened again from EmptyContent, the screen recomputes its totals: 1200 + 800 + 2 ×
			// 50 is 2100.
			Assert.True(RunUntil(() => Host.CurrentScene == "Formation" && TextAt("Header/Param/AtkValue") == "2100"));
		}

		[Fact]
		public void FormationNamesATemplateAndSortsAndCancels()
		{
			if (Isolated()) return;
			OpenFormation();
			lock (requests) requests.Clear();

			// Template 1 saved under a typed name; the dialogs then show it.
			Assert.Null(Commands.Press("Footer/Save"));
			Assert.Null(Commands.Press("SaveDialog/ButtonGroup1/Button1"));
			Assert.Null(Commands.Type("TemplateDialog/InputField", "Alpha"));
			Assert.Null(Commands.Press("TemplateDialog/ButtonGroup1/Button2"));
			// The typed name is sent with its own request, and the deck is saved too; the test
			// waits for both.
			Assert.True(RunUntil(() => { lock (requests) return requests.Any(r => r.Contains("card/deck/save_template_name_do")) && requests.Any(r => r.Contains("deck_field_save")); }));
			Host.RunFrames(30);
			Assert.Null(Commands.Press("Footer/Save"));
			// The save dialog's first template button now shows the typed name.
			Assert.Equal("Alpha", TextAt("SaveDialog/ButtonGroup1/Button1/Body/Name"));

			// Sort by attack, then the vehicles; the sort is kept.
			Assert.Null(Commands.Press("SortFilterWrap/SortWrap"));
			Assert.True(Active("SortWindow/ButtonWrap/ButtonContent/Other/Toggle3"));
			Assert.Null(Commands.Press("SortWindow/ButtonWrap/ButtonContent/Other/Toggle4"));
			Host.RunFrames(3);
			Assert.Equal("Recruit", Commands.FindActive("Formation/CardList/Content").transform.GetChild(0).name);
			// Toggle4 here stores the same sort status 4 as the deck editor's attack sort, and the
			// list then starts with Recruit.
			Assert.Equal(4, SystemData.GetDeckSortStatus());
			Assert.Null(Commands.Press("SortFilterWrap/TypeWrap"));
			Assert.Null(Commands.Press("CardTypeToggle/Toggle2"));
			Host.RunFrames(3);
			// Card type Toggle2 lists the vehicles, only Star Cruiser here.
			Assert.Equal(new[] { "Star Cruiser" }, Listed(Commands.FindActive("Formation/CardList/Content").transform));

			Assert.Null(Commands.Press("Footer/Cancel"));
			Assert.Null(Commands.Press("CautionDialog/ButtonGroup1/YesButton"));
			// The formation screen's cancel goes to callback_cancel unchanged.
			Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<WebView>().CurrentUrl == Url("card/deck/top?from=cancel")));
		}

		[Fact]
		public void FormationTemplateListLoadsATemplate()
		{
			if (Isolated()) return;
			OpenFormation(reformed: true);
			Assert.Null(Commands.Press("Footer/Load"));
			// Opened with is_reformed, the load dialog offers a template list whose entries load a
			// template after the caution's Yes.
			Assert.Null(Commands.Press("LoadDialog2/ButtonTemplateList"));
			Assert.Null(Commands.Press("TemplateList/Content/Template2"));
			Assert.Null(Commands.Press("CautionDialog/ButtonGroup1/YesButton"));
			Assert.True(RunUntil(() => FormationSlot(1) == "1003"));
		}
	}
}
