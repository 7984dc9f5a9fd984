using System;
using System.IO;
using System.Text.Json.Nodes;
using GameStart;
using Jalvabex.Battle;
using Jalvabex.Core;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The battle replay a page opens (Battle) and the prologue (Tutorial) with its own battles, through the start's
	/// links, presses and taps. The fight is the server's sample (Data/battle_fight.json).
	/// </summary>
	public class BattleTests : GameTest
	{
		const string Callback = "http://127.0.0.1:18480/app/battle/result";

		static string FightLink(Action<JsonObject> edit = null)
		{
			var fight = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "battle_fight.json"))).AsObject();
			edit?.Invoke(fight);
			return "dciapp://unity.open/?scene=Battle&params=" + Uri.EscapeDataString(fight.ToJsonString());
		}

		static BattleManager Manager { get { return UnityEngine.Object.FindObjectOfType<BattleManager>(); } }

		WebView view;
		BattleManager opened;

		/// <summary>Boots a fresh device to the title (through the first download), as a person starts.</summary>
		void BootToTitle()
		{
			Boot();
			PassLoader();
			Assert.True(RunUntil(() => Active("Title/gameObjectButtonNew")
				&& Jalvabex.Controllers.Controller.ContentLoadingState == Jalvabex.Controllers.Controller.ContentLoadingStateType.Running));
			view = UnityEngine.Object.FindObjectOfType<WebView>();
		}

		/// <summary>The page's link (after booting, the first time); true once the battle's manager runs.</summary>
		bool Open(string link)
		{
			if (view == null)
			{
				BootToTitle();
			}
			// The previous battle's content may linger (hidden) for a frame while the new scene loads.
			var before = opened;
			view.SendMessageFromPage(link);
			return RunUntil(() => (opened = Manager) != null && opened != before, 300);
		}

		/// <summary>True once the battle has left for the web view's page whose address starts so.</summary>
		bool ShowsPage(string start)
		{
			return RunUntil(() => (view.CurrentUrl ?? "").StartsWith(start) && Manager == null
				&& Jalvabex.Controllers.Controller.ContentLoadingState == Jalvabex.Controllers.Controller.ContentLoadingStateType.Running, 600);
		}

		/// <summary>A dialog's button pressed once the dialog has opened (a person waits for it to show).</summary>
		static void PressOnceShown(string path)
		{
			Assert.True(RunUntil(() => Active(path)));
			Host.RunFrames(15);
			Assert.Null(Commands.Press(path));
		}

		static void Tap()
		{
			Input.Press(KeyCode.Mouse0);
			Host.RunFrames(3);
		}

		[Fact]
		public void BattlePlaysToTheResultAndNextGoesToTheCallbackPage()
		{
			if (Isolated()) return;
			Assert.True(Open(FightLink()));
			var manager = opened;
			var strength = GameObject.Find(BattleDefine.IMAGE_BATTLE_STRENGTH);
			Assert.True(RunUntil(() => manager.battleStartObj.activeSelf));
			Assert.True(strength.activeInHierarchy);
			Assert.Equal("1200", strength.transform.FindChild("Text").GetComponent<Text>().text);
			Assert.True(RunUntil(() => manager.youWinObj.activeSelf));
			Assert.True(RunUntil(() => manager.skipScreenButton.gameObject.activeSelf));
			Assert.Equal("Next", manager.skipButton.transform.parent.FindChild("Frame/Fill/Label").GetComponent<Text>().text);
			Assert.Null(Commands.Press(Host.PathOf(manager.skipScreenButton.gameObject)));
			Assert.True(ShowsPage(Callback));
		}

		[Fact]
		public void BattleReadsItsExtraDataFromTheServersBundles()
		{
			if (Isolated()) return;
			Assert.True(Open(FightLink()));
			Assert.True(RunUntil(() => opened.battleStartObj.activeSelf));
			Assert.NotNull(opened.AddSupportSkillList);
			Assert.DoesNotContain(Host.Errors, e => e.Contains("InitializeAdd"));
		}

		[Fact]
		public void ReplayAfterATurnPlaysTheFightAgainToItsResult()
		{
			if (Isolated()) return;
			// Both sides fire blasters.
			Assert.True(Open(FightLink(f => { foreach (var card in f["variable"]["data"]["card"].AsArray()) card["weapon_type"] = (int)BattleDefine.WEAPON_TYPE.BLASTER_BLUE; })));
			var manager = opened;
			// The first turn's shot takes half the enemy's health; replay is pressed before the next turn.
			BattleCard enemy = null;
			Assert.True(RunUntil(() => (enemy = Array.Find(UnityEngine.Object.FindObjectsOfType<BattleCard>(), c => Host.PathOf(c.gameObject).StartsWith("3D/Card/Card_Enemy/"))) != null && enemy.hp_bar.localScale.x < 1f));
			Assert.Null(Commands.Press(Host.PathOf(manager.replayButton)));
			// At the next turn the field is rebuilt (full health) and the opening plays again, then the turns to the result.
			Assert.True(RunUntil(() => manager.battleStartObj.activeSelf));
			Assert.Equal(1f, enemy.hp_bar.localScale.x);
			Assert.True(RunUntil(() => enemy.hp_bar.localScale.x < 1f));
			Assert.False(manager.youWinObj.activeSelf);
			Assert.True(RunUntil(() => manager.youWinObj.activeSelf));
			Assert.DoesNotContain(Host.Errors, e => e.Contains("BattleWeaponEffectManager") || e.Contains("ReplaySetting"));
		}

		[Fact]
		public void AMembersCutinAtOrBelowTheThresholdStillLetsTheBattleStart()
		{
			if (Isolated()) return;
			Assert.True(Open(FightLink(f =>
			{
				var cutin = f["variable"]["data"]["base"]["cutin_info"];
				cutin["cutin_id"] = BattleDefine.CUTIN_ID_THRESHOLD;
				cutin["owner_member_id_1"] = "7";
			})));
			Assert.True(RunUntil(() => opened.battleStartObj.activeSelf));
		}

		[Fact]
		public void AVehicleOverTwoRowsIsBuiltOnce()
		{
			if (Isolated()) return;
			// The ally's card is a 1x2 vehicle filling column 2 of the first two rows.
			Assert.True(Open(FightLink(f =>
			{
				var card = f["variable"]["data"]["card"][0];
				card["type"] = (int)BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE;
				card["size_y"] = 2;
				f["variable"]["data"]["deck"][0][1][2] = 0;
			})));
			var manager = opened;
			Assert.True(RunUntil(() => manager.battleStartObj.activeSelf));
			var vehicle = manager.Deck[0, 0, 2];
			Assert.Same(vehicle, manager.Deck[0, 1, 2]);
			// One cell effect for each of its two cells.
			int effects = 0;
			foreach (Transform child in vehicle.obj_card.transform)
			{
				if (child.name.StartsWith("EffectCard(Clone)")) effects++;
			}
			Assert.Equal(2, effects);
		}

		[Fact]
		public void SpeedSliderSetsTheBattleSpeedAndTheNextBattleKeepsItButNotAPause()
		{
			if (Isolated()) return;
			Assert.True(Open(FightLink()));
			Assert.True(RunUntil(() => opened.battleStartObj.activeSelf));
			Assert.Null(Commands.Slide(Host.PathOf(opened.speedSlider.gameObject), 2f));
			Assert.Equal(2, PlayerPrefs.GetInt("SYSDATA_BATTLE_SPEED"));
			Assert.Null(Commands.Press(Host.PathOf(opened.skipButton.gameObject)));
			Assert.True(ShowsPage(Callback));
			Assert.True(Open(FightLink(f => f["variable"]["callback"] = Callback + "?again=1")));
			Assert.True(RunUntil(() => opened.battleStartObj.activeSelf));
			Assert.Equal(2f, opened.speedSlider.value);
			// A pause (3) is stored while it lasts, and as normal speed once the battle is left.
			Assert.Null(Commands.Slide(Host.PathOf(opened.speedSlider.gameObject), 3f));
			Assert.Equal(3, PlayerPrefs.GetInt("SYSDATA_BATTLE_SPEED"));
			Assert.Null(Commands.Press(Host.PathOf(opened.skipButton.gameObject)));
			Assert.True(ShowsPage(Callback + "?again=1"));
			Assert.Equal(0, PlayerPrefs.GetInt("SYSDATA_BATTLE_SPEED"));
		}

		[Fact]
		public void FightWithoutItsVariablePartStopsInReadingIt()
		{
			if (Isolated()) return;
			Assert.True(Open(FightLink(f => f.Remove("variable"))));
			Assert.False(RunUntil(() => Manager.battleStartObj.activeSelf, 300));
			Assert.Contains(Host.Errors, e => e.Contains("NullReferenceException") && e.Contains("InitializeJson"));
			Assert.Null(Manager.Deck);
		}

		Jalvabex.Tutorial.Tutorial OpenTutorial(int page)
		{
			BootToTitle();
			SystemData.SetUserId("1001");
			view.SendMessageFromPage("dciapp://local.open/?path=" + Uri.EscapeDataString("tutorial/index.html?p=" + page + "&name=prologue"));
			Jalvabex.Tutorial.Tutorial tutorial = null;
			Assert.True(RunUntil(() => (tutorial = UnityEngine.Object.FindObjectOfType<Jalvabex.Tutorial.Tutorial>()) != null));
			return tutorial;
		}

		/// <summary>Story taps (the first shows a line at once, the next goes on) until the condition holds.</summary>
		static void TapUntil(Func<bool> condition)
		{
			Assert.True(RunUntil(() => { Tap(); return condition(); }, 600));
		}

		[Fact]
		public void TutorialRunsFromItsFirstPageThroughBothBattlesAndPacksToItsFinishPage()
		{
			if (Isolated()) return;
			// A new player signs up; the page opens the prologue at its first page: its movies, then the story.
			BootToTitle();
			Assert.Null(Commands.Press("Title/gameObjectButtonNew"));
			Assert.True(RunUntil(() => (view.CurrentUrl ?? "").Contains("content_viewer")));
			Assert.Null(Commands.Link("dciapp://local.open/?path=" + Uri.EscapeDataString("tutorial/index.html?p=0&name=prologue")));
			// The single pack: drawn on the server, its animation skipped to Next, back at the new card's detail.
			TapUntil(() => Active("DialogButtonObj"));
			PressOnceShown("DialogButtonObj");
			PressOnceShown("buttonSkip");
			PressOnceShown("buttonNext");
			PressOnceShown("CardDetail/Content/NextButtonTop");
			// The first battle, to its win screen.
			TapUntil(() => Active("DialogButtonObj"));
			PressOnceShown("DialogButtonObj");
			Assert.True(RunUntil(() => Active("Battle/youWinObj")));
			PressOnceShown("Battle/skipScreenButton");
			PressOnceShown("WinBattle/Content/Panel/NextAreaButton");
			// The free ten-card pack: Skip, then Next back to the formation before the second battle.
			TapUntil(() => Active("DialogButtonObj"));
			PressOnceShown("DialogButtonObj");
			PressOnceShown("buttonSkip");
			PressOnceShown("buttonNext");
			Assert.True(RunUntil(() => Active("PrepareBattle/Content/Panel/StartBattleButton")));
			TapUntil(() => !Active("BottomObj"));
			PressOnceShown("PrepareBattle/Content/Panel/StartBattleButton");
			Assert.True(RunUntil(() => Active("Battle/youWinObj")));
			PressOnceShown("Battle/skipScreenButton");
			PressOnceShown("WinBattle/Content/Panel/NextAreaButton");
			// The suggested call sign, then the story to its last button and the closing animation, whose Next opens the finish page.
			TapUntil(() => Active("InputDialogObj/RegisterButton"));
			PressOnceShown("InputDialogObj/RegisterButton");
			PressOnceShown("Buttons/ButtonNegative");
			TapUntil(() => Active("DialogButtonObj"));
			Assert.DoesNotContain("Undefined", SystemData.GetPrologueCallSign());
			PressOnceShown("DialogButtonObj");
			PressOnceShown("tween@tutorial@clear@main(Clone)/buttonNext");
			Assert.True(ShowsPage("http://127.0.0.1:18480/app/tutorial/finish_gacha_list"));
		}

		[Fact]
		public void CallSignTheServerRefusesComesBackWithItsReasonAndATakenOneGoesOn()
		{
			if (Isolated()) return;
			// Page 16 maps to step 28: the second battle is recorded (two requests), then a tap opens the call sign entry.
			var tutorial = OpenTutorial(16);
			Assert.True(RunUntil(() => Requested("battle/battle_do") && Requested("tutorial/battle_win")));
			Host.RunFrames(30);
			Assert.True(RunUntil(() => { Tap(); return tutorial.InputDialogObj.activeSelf; }, 300));
			var entry = Host.PathOf(tutorial.InputDialogObj);
			Assert.Null(Commands.Type(entry + "/InputField", "A name far too long"));
			Assert.Null(Commands.Press(entry + "/RegisterButton"));
			PressOnceShown("Buttons/ButtonNegative");
			// Refused: the confirmation comes back with the server's reason, its confirm button off.
			Assert.True(RunUntil(() => (TextAt("AlertDialogContent(Clone)/Detail") ?? "").Contains("This call sign cannot be used.")));
			Assert.False(Active("Buttons/ButtonNegative"));
			Assert.StartsWith("'A name far too long'", TextAt("AlertDialogContent(Clone)/Detail"));
			PressOnceShown("Buttons/ButtonPositive");
			Assert.True(RunUntil(() => Jalvabex.Controllers.Controller.GetTopDialog() == null));
			Assert.Null(Commands.Type(entry + "/InputField", "Rook"));
			Assert.Null(Commands.Press(entry + "/RegisterButton"));
			PressOnceShown("Buttons/ButtonNegative");
			// Taken: the call sign is kept and the story goes on with it.
			Assert.True(RunUntil(() => SystemData.GetPrologueCallSign() == "Rook" && tutorial.DialogObj.activeSelf));
			Assert.False(tutorial.InputDialogObj.activeSelf);
		}
	}
}
