using System.Collections.Generic;
using System.Linq;
using GameStart;
using Jalvabex.Core;
using Jalvabex.Quest;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	public class QuestTests : GameTest
	{
		const string OpenLink = "dciapp://unity.open/?scene=Quest&params=%7B%7D";

		static QuestGameManager Quest { get { return QuestGameManager.Instance; } }

		static string PageShown { get { return Object.FindObjectOfType<WebView>().CurrentUrl; } }

		List<string> Requests() { lock (requests) return requests.ToList(); }

		/// <summary>Boots, signs up from the title (NEW) and waits for the first page, as a person would.</summary>
		void SignUp()
		{
			ToTitle();
			Commands.Press("Title/gameObjectButtonNew");
			Assert.True(RunUntil(() => Object.FindObjectOfType<WebView>() != null && PageShown != null && PageShown.Contains("content_viewer/initialize")));
			Host.RunFrames(30);
		}

		/// <summary>The start's drag command: the drag, then half a second.</summary>
		static void Drag(string from, string to)
		{
			Assert.Null(Commands.Drag(from, to));
			Host.RunFrames(30);
		}

		new bool Requested(string start) { return Requests().Any(r => r.StartsWith(start)); }

		/// <summary>Boots to the title, once its load has settled (a scene cannot be loaded while another loads).</summary>
		void ToTitle()
		{
			BootToTitle("gameObjectButtonNew");
			Host.RunFrames(45);
		}

		/// <summary>The page opens the quest; the deck is loaded and the hand dealt (the cards come to rest in their slots).</summary>
		void OpenQuest()
		{
			Assert.Null(Commands.Link(OpenLink));
			Assert.True(RunUntil(() => Quest != null && QuestGameManager.Util.IsPlayingGame && Quest.Player.HandsLeft == 5));
			Host.RunFrames(45);
		}

		[Fact]
		public void PlayDraggedCardsFightTheScenarioWinContainersAndTheResultPageShows()
		{
			if (Isolated()) return;
			SignUp();
			OpenQuest();
			Assert.Contains(Requests(), r => r.StartsWith("GET /app/api/quest/line/load_deck"));
			// Lane 0 meets the enemy scenario's first card; lane 1 is open to the enemy's side.
			Drag("transformAnchorHandMin", "transformAnchorCellParent/1/0");
			Drag("transformAnchorHandMin", "transformAnchorCellParent/1/1");
			Assert.Equal(new[] { "0", "1" }, Quest.Stage.PutCount.Keys);
			Assert.True(RunUntil(() => QuestGameManager.Util.HasFinishedBattle));
			Assert.True(QuestGameManager.Util.IsWin);
			Assert.True(Quest.Container.PoolBronze > 0);
			Assert.True(Quest.Player.DestroyCardNum > 0);
			Assert.True(RunUntil(() => Requested("POST /app/quest/line/result")));
			Assert.EndsWith("/quest/line/result", PageShown);
			var order = Requests();
			Assert.True(order.FindLastIndex(r => r.StartsWith("POST /app/api/quest/line/log")) < order.FindIndex(r => r.StartsWith("POST /app/quest/line/result")));
		}

		[Fact]
		public void AutoPutsCardsAndFastSpeedsPlayUpUntilPaused()
		{
			if (Isolated()) return;
			SignUp();
			OpenQuest();
			Commands.Press("toggleAuto");
			Assert.True(Quest.Player.UseAutoMode);
			Assert.True(RunUntil(() => Quest.Stage.GetCardsList().Keys.Any(c => c.IsPlayer), 120));
			Commands.Press("toggleFast");
			Assert.Equal(Quest.ScaleFastForwarding, Time.timeScale);
			// The pause stops time; its Cancel signs in again and gives fast play back.
			Commands.Press("buttonPause");
			Assert.Equal(0f, Time.timeScale);
			Commands.Press("Buttons/ButtonPositive");
			Assert.True(RunUntil(() => !Quest.Pause));
			Assert.Equal(Quest.ScaleFastForwarding, Time.timeScale);
			Assert.Contains(Requests(), r => r == "POST /app/api/login/authorize");
			Commands.Press("toggleFast");
			Assert.Equal(Quest.ScaleNormal, Time.timeScale);
		}

		[Fact]
		public void RetreatSignsInAgainThenSendsTheLossAndTheLogToTheResultPage()
		{
			if (Isolated()) return;
			SignUp();
			OpenQuest();
			var hash = Quest.Hash;
			int before = Requests().Count;
			Commands.Press("buttonPause");
			Commands.Press("Buttons/ButtonNegative");
			Assert.Equal("If you retreat, this battle is lost. Retreat anyway?", TextAt("AlertDialogContent(Clone)/Detail"));
			Commands.Press("Buttons/ButtonNegative");
			Assert.True(QuestGameManager.Util.IsLose);
			Assert.True(RunUntil(() => Requested("POST /app/quest/line/result")));
			var after = Requests().Skip(before).ToList();
			int login = after.IndexOf("POST /app/api/login/authorize");
			int result = after.FindIndex(r => r.StartsWith("POST /app/quest/line/result"));
			Assert.InRange(login, 0, result - 1);
			Assert.Contains(after, r => r.StartsWith("POST /app/api/quest/line/log"));
			// The stored result carries the quest's hash in the clear; the outcome is encrypted by the client.
			Assert.Contains("\"h\":\"" + hash + "\"", SystemData.GetQuestResult());
		}

		[Fact]
		public void ResumeSaveWritesNothingWhileGoosefishCannotEncrypt()
		{
			if (Isolated()) return;
			SignUp();
			OpenQuest();
			// Saves come at whole multiples of 5 s of play. Every saved value goes through Goosefish, whose
			// token asset is not shipped, so each save is abandoned.
			Assert.True(RunUntil(() => Quest.Stage.StageElapsedTime > 11f));
			Assert.True(string.IsNullOrEmpty(SystemData.GetQuestResume()));
			var elapsed = Quest.Stage.StageElapsedTime;
			Commands.Press("buttonPause");
			Commands.Press("Buttons/ButtonNegative");
			Commands.Press("Buttons/ButtonNegative");
			Assert.True(RunUntil(() => Requested("POST /app/quest/line/result")));
			// A finished quest clears the resume data; the next quest starts at its full time.
			Assert.Equal("{}", SystemData.GetQuestResume());
			OpenQuest();
			Assert.True(Quest.Stage.StageElapsedTime < elapsed);
		}

		[Fact]
		public void ADeckAnswerWithACodeEndsInTheNetworkErrorDialog()
		{
			if (Isolated()) return;
			ToTitle();
			// No one has signed in, so the server answers the deck with {code, message}.
			Assert.Null(Commands.Link(OpenLink));
			Assert.True(RunUntil(() => Active("Buttons/ButtonPositive")));
			Assert.False(Quest != null && QuestGameManager.Util.IsPlayingGame);
		}

		[Fact]
		public void ACardDroppedShortOfTheBoardGoesBackToItsSlot()
		{
			if (Isolated()) return;
			SignUp();
			OpenQuest();
			var card = Quest.Player.HandsList[0];
			var slot = card.transform.position;
			Drag("transformAnchorHandMin", "transformAnchorHandMax");
			Assert.DoesNotContain(Quest.Stage.GetCardsList().Keys, c => c.IsPlayer);
			Assert.Same(card, Quest.Player.HandsList[0]);
			Host.RunFrames(30);
			Assert.True(Vector3.Distance(slot, card.transform.position) < 0.5f);
		}

		[Fact]
		public void ABattleStartSkillRaisesItsTargetsAttackAndShowsItsMessage()
		{
			if (Isolated()) return;
			SignUp();
			OpenQuest();
			// Hand slot 3 (of 5, HandMin to HandMax) holds the Knight: Atk 80, its force side's +10 %, then
			// its skill's +20 % on the cards it names (itself among them).
			var knight = Quest.Player.HandsList[3];
			Assert.Equal("Knight", knight.CardName);
			Drag("488,384", "transformAnchorCellParent/1/2");
			Assert.True(knight.ExistsOnStage);
			Assert.Equal(80f * 1.1f * 1.2f, knight.Atk, 3);
			Assert.True(RunUntil(() => Active("prefabPanel(Clone)/textInfo"), 60));
			Assert.Equal("[Knight] Attack up", TextAt("prefabPanel(Clone)/textInfo"));
		}
	}
}
