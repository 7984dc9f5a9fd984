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

		/// <summary>Boots, then the page's link; true once the battle's manager runs.</summary>
		bool Open(string link)
		{
			if (view == null)
			{
				Boot();
				Assert.True(RunUntil(() => (view = UnityEngine.Object.FindObjectOfType<WebView>()) != null));
			}
			view.SendMessageFromPage(link);
			return RunUntil(() => Manager != null, 300);
		}

		/// <summary>True once the web view shows a page whose address starts so.</summary>
		bool ShowsPage(string start)
		{
			return RunUntil(() => (view.CurrentUrl ?? "").StartsWith(start), 600);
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
			var manager = Manager;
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
		public void ReplayPlaysTheFightAgainFromItsStart()
		{
			if (Isolated()) return;
			Assert.True(Open(FightLink()));
			var manager = Manager;
			// The strength display hides when the first turn starts; the replay is asked for during the turns.
			var strength = GameObject.Find(BattleDefine.IMAGE_BATTLE_STRENGTH);
			Assert.True(RunUntil(() => strength.activeSelf));
			Assert.True(RunUntil(() => !strength.activeSelf));
			Assert.Null(Commands.Press(Host.PathOf(manager.replayButton)));
			// The replay waits for the next turn, rebuilds the field and plays the opening again.
			Assert.True(RunUntil(() => manager.battleStartObj.activeSelf));
			Assert.False(manager.youWinObj.activeSelf);
			Assert.True(RunUntil(() => manager.youWinObj.activeSelf));
		}

		[Fact]
		public void SpeedSliderSetsTheBattleSpeedAndTheNextBattleKeepsItButNotAPause()
		{
			if (Isolated()) return;
			Assert.True(Open(FightLink()));
			Manager.speedSlider.value = 2f;
			Assert.Equal(2, PlayerPrefs.GetInt("SYSDATA_BATTLE_SPEED"));
			Assert.True(Open(FightLink(f => f["variable"]["callback"] = Callback + "?again=1")));
			RunUntil(() => Manager.battleStartObj.activeSelf);
			Assert.Equal(2f, Manager.speedSlider.value);
			// A pause (3) is stored while it lasts, and as normal speed once the battle is left.
			Manager.speedSlider.value = 3f;
			Assert.Equal(3, PlayerPrefs.GetInt("SYSDATA_BATTLE_SPEED"));
			Assert.Null(Commands.Press(Host.PathOf(Manager.skipButton.gameObject)));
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
			Boot();
			Assert.True(RunUntil(() => (view = UnityEngine.Object.FindObjectOfType<WebView>()) != null));
			SystemData.SetUserId("1001");
			view.SendMessageFromPage("dciapp://local.open/?path=" + Uri.EscapeDataString("tutorial/index.html?p=" + page + "&name=prologue"));
			Jalvabex.Tutorial.Tutorial tutorial = null;
			Assert.True(RunUntil(() => (tutorial = UnityEngine.Object.FindObjectOfType<Jalvabex.Tutorial.Tutorial>()) != null));
			return tutorial;
		}

		[Fact]
		public void TutorialRunsFromItsPageThroughTheBattleAndBack()
		{
			if (Isolated()) return;
			// Page 9 maps to step 6, so the prologue resumes after the card pack: the new card's detail.
			var tutorial = OpenTutorial(9);
			Assert.True(RunUntil(() => tutorial.CardDetailObj.activeSelf));
			Assert.Equal("Heavy Trooper", tutorial.CardDetailObj.transform.FindChild("Content/Panel/Title/Text").GetComponent<Text>().text);
			Assert.Null(Commands.Press(Host.PathOf(tutorial.CardDetailObj) + "/Content/NextButtonTop"));
			// Story taps up to the battle button, and the tutorial battle.
			Assert.True(RunUntil(() => { Tap(); return tutorial.DialogButtonObj.activeSelf; }, 300));
			Assert.Null(Commands.Press(Host.PathOf(tutorial.DialogButtonObj)));
			Assert.True(RunUntil(() => Manager != null && Manager.youWinObj.activeSelf));
			Assert.True(RunUntil(() => Manager.skipScreenButton.gameObject.activeSelf));
			Assert.Null(Commands.Press(Host.PathOf(Manager.skipScreenButton.gameObject)));
			// Back in the prologue at the step after the battle: the win screen.
			Assert.True(RunUntil(() => (tutorial = UnityEngine.Object.FindObjectOfType<Jalvabex.Tutorial.Tutorial>()) != null && tutorial.WinBattleObj.activeSelf));
			Assert.Equal("Battle result", tutorial.WinBattleObj.transform.FindChild("Content/Panel/BattleResults/Text").GetComponent<Text>().text);
		}

		[Fact]
		public void TutorialFromItsFirstPageTellsTheStoryUpToTheCardPack()
		{
			if (Isolated()) return;
			// Page 0 starts the prologue from the beginning: its movies, then the story taps up to the pack's button.
			var tutorial = OpenTutorial(0);
			Assert.True(RunUntil(() => { Tap(); return tutorial.DialogButtonObj.activeSelf; }, 300));
			var requests = new System.Collections.Generic.List<string>();
			GameHost.Server.OnRequest += r => { lock (requests) requests.Add(r); };
			Assert.Null(Commands.Press(Host.PathOf(tutorial.DialogButtonObj)));
			// The pack is drawn on the server, then its animation (a tween) takes the content area.
			Assert.True(RunUntil(() => { lock (requests) return requests.Exists(r => r.Contains("gacha/tutorial/gacha")); }));
			Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<Jalvabex.Tutorial.Tutorial>() == null));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<Jalvabex.Tween.TweenManager>());
		}
	}
}
