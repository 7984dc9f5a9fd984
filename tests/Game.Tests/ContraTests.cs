/*
 * Drives the platformer mini-game through its public entry points and checks the rules underneath
 * it. Fresh resets the mini-game's static singletons and its prefs-backed save data, and StartGame
 * launches the game with a launcher-style parameter bundle. ToTitle and ToStage then walk the
 * sequences to the title or to a chosen stage, and the key-hold and button-press helpers act as
 * the player. The tests assert on the current Sequence, the saved data and the player, while the
 * rules section drives TaskManager directly and checks how SaveData is stored. Dispose ends any
 * game still running and fails the test if the host logged errors.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Contra;
using GameStart;
using LORBERIA;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The platformer mini-game: its jobs from the start, and the rules they rest on.</summary>
	public class ContraTests : GameTest, IDisposable
	{
		/// <summary>
		/// Filled by the finished and error callbacks that StartGame registers;
		/// BackOnTheTitleHandsTheGameBackToTheHost waits for the "finished" entry.
		/// </summary>
		readonly List<string> callbacks = new List<string>();

		/// <summary>
		/// The error list is copied first, so only errors logged while the test ran are asserted. A
		/// game still running is ended before the base Dispose, and the assert comes last so that
		/// teardown still runs when errors were logged.
		/// </summary>
		void IDisposable.Dispose()
		{
			var errors = new List<string>(Host.Errors);
			if (ContraGameEngine.GetInstance() != null) ContraGame.EndGame();
			Dispose();
			Assert.Empty(errors);
		}

		// ------------------------------------------------------------------ helpers

		static Sequence Now { get { return ContraGameEngine.GetInstance()?.GetSequenceManager().GetNowSequence(); } }
		/// <summary>
		/// Polls until the engine's current sequence is of type T, giving up after the frame budget
		/// (3000 frames unless given); Now is null while no engine exists, which never matches.
		/// </summary>
		static bool Until<T>(int frames = 3000) where T : Sequence { return RunUntil(() => Now is T, frames); }
		static SaveData Save { get { return ContraGameEngine.GetCommonWork().SaveData; } }
		static Player ThePlayer { get { return ContraGameEngine.GetCommonWork().Player; } }

		/// <summary>
		/// One frame is run after the press so the game sees the key before the test's next step.
		/// </summary>
		static void Key(KeyCode key) { Input.Press(key); Host.RunFrames(1); }

		/// <summary>A new device: the mini-game's save data is read afresh from this test's prefs.</summary>
		void Fresh(Action<SaveData> saved = null)
		{
			// Prepare runs before the singletons are cleared, so the instances read afterwards
			// start from this test's prefs.
			Prepare();
			// These static instances outlive a game in the same process; nulling them makes the
			// next access read the data again instead of reusing an earlier test's copy.
			SaveData.instance = null;
			StatData.instance = null;
			PlayData.instance = null;
			// m_fadeAction is a private static on ContraSequenceBase, so a fade left by an earlier
			// test would otherwise carry into this one; reflection sets it to null.
			typeof(ContraSequenceBase).GetField("m_fadeAction", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			// The callback edits the save data and saves it to prefs before StartGame, so the game
			// starts from that state (for example deadCount 2, or a game key already set).
			if (saved != null) { saved(SaveData.Instance); SaveData.Instance.Save(); }
		}

		/// <summary>
		/// Starts the mini-game with the parameters the V3 launcher builds from the page's contra_game_params
		/// (an empty bundle URL: the game's own Resources fallback). The host has booted its sound module.
		/// </summary>
		void StartGame()
		{
			// The sound module is initialized before the game starts, as the host does before
			// launching it.
			USnd.AudioManager.Initialize();
			// The volumes are floats between 0 and 1; OpeningPlaysToTheTitleAndIsRemembered
			// expects the 0.5 BGM volume to be saved as 50.
			var param = new ContraGameParam { gameTitle = "ContraGame" };
			param.externalParam["EXTERNAL_APP_USER_ID"] = "1001";
			param.externalParam["EXTERNAL_APP_USER_NAME"] = "Tester";
			param.externalParam["EXTERNAL_ASSETBUNDLE_URL"] = "";
			param.externalParam["EXTERNAL_ASSETBUNDLE_VERSION"] = 1;
			param.externalParam["EXTERNAL_SOUND_VOLUME_BGM"] = 0.5f;
			param.externalParam["EXTERNAL_SOUND_VOLUME_SE"] = 0.25f;
			// The callbacks only append to the callbacks list, so the tests can check afterwards
			// what the game reported.
			param.gameCallback.callbackFinished = () => callbacks.Add("finished");
			param.gameCallback.callbackError = e => callbacks.Add("error " + e);
			ContraGame.StartGame(param);
		}

		void ToTitle(Action<SaveData> saved = null)
		{
			Fresh(saved);
			StartGame();
			// The opening sequence comes first, and its "btn" moves on to the title.
			Assert.True(Until<OpSequence>());
			Press("btn");
			Assert.True(Until<TitleSequence>());
			// The title sequence can be current before its start button is active, so the helper
			// waits for the button too.
			Assert.True(RunUntil(() => Active("btn_start")));
		}

		void ToStage(int stageNumber, Action<SaveData> saved = null)
		{
			ToTitle(saved);
			// btn_start opens the stage select, and btn_stage plus the number picks the stage, for
			// example btn_stage4.
			Press("btn_start");
			Press("btn_stage" + stageNumber);
			Assert.True(Until<GameSequence>());
			// The player is created after the game sequence begins, so the helper waits until it
			// exists and reports itself initialized.
			Assert.True(RunUntil(() => ThePlayer != null && ThePlayer.IsInitialized()));
			Host.RunFrames(40);	// the stage fades in (a fade asked for during another is dropped)
		}

		/// <summary>A person holds the right arrow: the player runs on into the pit, and again after each new life.</summary>
		static void RunIntoThePit() { Input.Hold(KeyCode.RightArrow, 1500); }

		/// <summary>A person holds the right arrow, jumps the pit and runs to the stage's end.</summary>
		static void RunToTheEnd()
		{
			// The hold lasts 1500 frames, long enough to keep running past the pit once it is
			// jumped.
			Input.Hold(KeyCode.RightArrow, 1500);
			// At x above 10.5 the player stands at the pit's edge, where X jumps it, as
			// PlayerRunsJumpsThePitShootsAnEnemyAndClearsTheStage shows.
			Assert.True(RunUntil(() => ThePlayer.transform.position.x > 10.5f));
			Key(KeyCode.X);
			// The result has 600 frames to appear after the jump.
			Assert.True(Until<ResultSequence>(600));
		}

		static void EnterCode(string code)
		{
			// Each letter names a button of the code screen. "UUDDLRLRBA" presses up, up, down,
			// down, left, right, left, right, then B and A. A letter not in the map throws
			// KeyNotFoundException.
			var names = new Dictionary<char, string> { { 'U', "btn_arrow_up" }, { 'D', "btn_arrow_down" }, { 'L', "btn_arrow_left" }, { 'R', "btn_arrow_right" }, { 'B', "btn_b" }, { 'A', "btn_a" } };
			foreach (var c in code) Press(names[c]);
		}

		// ------------------------------------------------------------------ jobs

		[Fact]
		public void OpeningPlaysToTheTitleAndIsRemembered()
		{
			if (Isolated()) return;
			Fresh();
			StartGame();
			Assert.True(Until<OpSequence>());
			Assert.NotNull(Commands.FindActive("OpMovie(Clone)/skip"));
			// The opening plays through on its own, within 600 frames, without its skip button
			// being pressed.
			Assert.True(Until<TitleSequence>(600));
			// isOpSkip is set once the opening has been seen, and it is kept in the save data.
			Assert.True(Save.isOpSkip);
			Assert.Equal(50, Save.bgmVolume);
			// The user id comes from EXTERNAL_APP_USER_ID in the start parameters.
			Assert.Equal("1001", Save.userId);
		}

		[Fact]
		public void StageSelectOffersUnlockedStagesOnly()
		{
			if (Isolated()) return;
			ToTitle(s => s.SetGameKey("STAGE2_NORMAL_UNLOCK", false));
			Press("btn_start");
			// The save data unlocks stage 2 only, so stages 1 and 2 can be pressed, and stage 3 is
			// not interactable and shows a lock icon.
			Assert.True(Commands.FindActive("btn_stage1").GetComponent<UnityEngine.UI.Button>().interactable);
			Assert.True(Commands.FindActive("btn_stage2").GetComponent<UnityEngine.UI.Button>().interactable);
			Assert.False(Commands.FindActive("btn_stage3").GetComponent<UnityEngine.UI.Button>().interactable);
			Assert.NotNull(Commands.FindActive("btn_stage3/icon_lock"));
		}

		[Fact]
		public void DifficultyIsChosenOnTheTitleOnceHardIsUnlocked()
		{
			if (Isolated()) return;
			ToTitle(s => s.SetGameKey(ContraType.GAME_KEY.HARD_UNLOCK, false));
			Assert.NotNull(Commands.FindActive("btn_difficultyHard"));
			Press("btn_difficultyHard");
			Assert.NotNull(Commands.FindActive("btn_difficultyHard_selected"));
			// The choice is read back with SaveData.Load right after the press, so it is already
			// stored, not just held in memory.
			Assert.Equal(ContraType.STAGE_DIFFICULT.HARD, SaveData.Load().selectedDifficult);
			Press("btn_start");
			Press("btn_stage1");
			Assert.True(Until<GameSequence>());
			Assert.True(RunUntil(() => ThePlayer != null && ThePlayer.IsInitialized()));
			// The chosen difficulty reaches the stage's level flow as the string "HARD".
			Assert.Equal("HARD", ContraGameEngine.GetInstance().GetGameLevelFlow().GetDifficulty());
		}

		[Fact]
		public void HelpOpensAndGoesBack()
		{
			if (Isolated()) return;
			ToTitle();
			Press("btn_help");
			// Help becomes the current sequence at once, without waiting frames.
			Assert.IsType<HelpSequence>(Now);
			Press("btn_back");
			Assert.True(Until<TitleSequence>());
			Assert.NotNull(Commands.FindActive("UI.Title(Clone)/btn_start"));
		}

		[Fact]
		public void PlayerRunsJumpsThePitShootsAnEnemyAndClearsTheStage()
		{
			if (Isolated()) return;
			ToStage(1);
			var player = ThePlayer;
			float x = player.transform.position.x;
			Input.Hold(KeyCode.RightArrow, 1500);
			Assert.True(RunUntil(() => player.transform.position.x > 10.5f));
			// Once the player has run, the progress text no longer reads "0".
			Assert.NotEqual("0", Commands.FindActive("text_progress").GetComponent<UnityEngine.UI.Text>().text);
			Assert.True(player.IsGround());
			// X jumps: the player leaves the ground, lands again, and is past x 14, beyond the
			// pit.
			Key(KeyCode.X);
			Assert.True(RunUntil(() => !player.IsGround()));
			Assert.True(RunUntil(() => player.IsGround()));
			Assert.True(player.transform.position.x > 14f);
			// Standing before the enemy, the player's fire shoots it down, then the player runs on to the end.
			Input.Hold(KeyCode.RightArrow, 1);
			// The score rising above zero within 900 frames marks the enemy as shot down.
			Assert.True(RunUntil(() => ContraGameEngine.GetCommonWork().UserData.Score > 0, 900));
			Input.Hold(KeyCode.RightArrow, 1500);
			Assert.True(Until<ResultSequence>(600));
			// Clearing stage 1 stores the unlock for stage 2 in the saved data.
			Assert.True(SaveData.Load().HasGameKey("STAGE2_NORMAL_UNLOCK"));
		}

		[Fact]
		public void PauseResumeAndQuit()
		{
			if (Isolated()) return;
			ToStage(1);
			Press("btn_pause");
			Assert.True(RunUntil(() => ContraGameEngine.GetInstance().IsPause()));
			// Pausing sets the time scale to 0; quitting from the pause menu sets it back to 1 on
			// the title.
			Assert.Equal(0f, Time.timeScale);
			Press("btn_resume");
			// Resume takes effect within the press, so no frames run before the check.
			Assert.False(ContraGameEngine.GetInstance().IsPause());
			Assert.Null(Commands.FindActive("UI.Pause(Clone)"));

			Press("btn_pause");
			Assert.True(RunUntil(() => ContraGameEngine.GetInstance().IsPause()));
			Press("btn_quit");
			Assert.True(Until<TitleSequence>());
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void FallsCostLivesThenTheContinueAndItsCodeThenGameOverAndTheTotalResult()
		{
			if (Isolated()) return;
			// The seeded deadCount 2 makes the coming fall the third death, which offers the
			// continue: deadCount goes from 2 to 3.
			ToStage(1, s => s.deadCount = 2);
			RunIntoThePit();
			// Hit point 2 on the ground means one life was lost in the pit and the player was put
			// back.
			Assert.True(RunUntil(() => ThePlayer.GetMainBody().GetHitPoint() == 2 && ThePlayer.IsGround()));
			Assert.True(Until<ContinueSequence>());
			Assert.Equal(3, Save.deadCount);
			Host.RunFrames(30);
			// The code entered on the continue screen resumes the stage with one hit point, and
			// the still-held right arrow runs the player into the pit again, leading to game over.
			EnterCode("UUDDLRLRBA");
			Assert.True(Until<GameSequence>());
			Assert.Equal(1, ThePlayer.GetMainBody().GetHitPoint());
			Assert.True(Until<GameOverSequence>());
			Assert.True(Until<ResultSequence>());
			Host.RunFrames(60);
			Press("btn");
			Assert.True(Until<TotalResultSequence>());
			Host.RunFrames(30);
			Press("btn_retry");
			Assert.True(Until<GameSequence>());
			Assert.True(RunUntil(() => ThePlayer != null && ThePlayer.IsInitialized()));
			// Retry on the total result restarts stage 1.
			Assert.Equal(1, ContraGameEngine.GetInstance().GetGameLevelFlow().GetStageNumber());
		}

		[Fact]
		public void AnEnemyHitsAPlayerWhoStandsBeforeItAndItsLastHitLeadsToTheContinue()
		{
			if (Isolated()) return;
			ToStage(1, s => s.deadCount = 2);
			RunIntoThePit();
			// With one hit point left, the player stops at the pit's edge instead of falling a
			// third time.
			Assert.True(RunUntil(() => ThePlayer.GetMainBody().GetHitPoint() == 1 && ThePlayer.IsGround()));
			// Two lives gone in the pit: the player lets go at its edge, then runs, jumps it and stands before the enemy.
			Input.Hold(KeyCode.RightArrow, 1);
			Host.RunFrames(30);
			Input.Hold(KeyCode.RightArrow, 1500);
			Key(KeyCode.X);
			Assert.True(RunUntil(() => ThePlayer.transform.position.x > 14f && ThePlayer.IsGround()));
			Input.Hold(KeyCode.RightArrow, 1);
			Assert.True(RunUntil(() => ThePlayer.GetMainBody().GetHitPoint() == 0, 600));
			// The last hit point is lost at a y above 0.9, on the ground past the pit, so the
			// enemy took it and not a fall.
			Assert.True(ThePlayer.transform.position.y > 0.9f);
			Assert.True(Until<ContinueSequence>());
			// The enemy's kill counts as a death like a fall: deadCount goes from 2 to 3 and the
			// continue follows.
			Assert.Equal(3, Save.deadCount);
		}

		[Fact]
		public void TheCodeUnlocksHardMode()
		{
			if (Isolated()) return;
			// HARD_READY is what lets btn_unlock open the code screen.
			ToTitle(s => s.SetGameKey(ContraType.GAME_KEY.HARD_READY, false));
			Press("btn_unlock");
			Assert.IsType<GarvetraCodeSequence>(Now);
			EnterCode("UUDDLRLRBA");
			Assert.True(Until<TitleSequence>());
			var saved = SaveData.Load();
			Assert.True(saved.HasGameKey(ContraType.GAME_KEY.HARD_UNLOCK));
			// Entering the code both unlocks hard mode and selects it.
			Assert.Equal(ContraType.STAGE_DIFFICULT.HARD, saved.selectedDifficult);
		}

		[Fact]
		public void APressAfterTheWholeCodeIsIgnored()
		{
			if (Isolated()) return;
			ToTitle(s => s.SetGameKey(ContraType.GAME_KEY.HARD_READY, false));
			Press("btn_unlock");
			EnterCode("UUDDLRLRBA");
			// The extra A press comes after the whole code; the game still returns to the title
			// with hard unlocked, and Dispose checks that no error was logged.
			Press("btn_a");
			Assert.True(Until<TitleSequence>());
			Assert.True(SaveData.Load().HasGameKey(ContraType.GAME_KEY.HARD_UNLOCK));
		}

		[Fact]
		public void StageClearSavesTheUnlockAndGoesToTheNextStage()
		{
			if (Isolated()) return;
			ToStage(1);
			RunToTheEnd();
			Assert.True(SaveData.Load().HasGameKey("STAGE2_NORMAL_UNLOCK"));
			// The result screen counts up during these frames before its button is pressed.
			Host.RunFrames(60);
			Press("btn");
			Assert.True(Until<GameSequence>());
			Assert.True(RunUntil(() => ThePlayer != null && ThePlayer.IsInitialized()));
			Assert.Equal(2, ContraGameEngine.GetInstance().GetGameLevelFlow().GetStageNumber());
		}

		[Fact]
		public void StageResultCountsUpOnADeviceWithACommaDecimalLocale()
		{
			if (Isolated()) return;
			var culture = System.Globalization.CultureInfo.CurrentCulture;
			// Under fr-FR the decimal separator is a comma; the culture is restored in finally so
			// later tests run under the original culture even if an assert fails here.
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
			try
			{
				ToStage(1);
				RunToTheEnd();
				Host.RunFrames(60);
				Press("btn");
				Assert.True(Until<GameSequence>());
			}
			finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
		}

		[Fact]
		public void LastStageEndsWithTheEndingAndTheTotalResult()
		{
			if (Isolated()) return;
			// STAGE4_NORMAL_UNLOCK is seeded so that stage 4, the last, can be picked.
			ToStage(4, s => s.SetGameKey("STAGE4_NORMAL_UNLOCK", false));
			RunToTheEnd();
			Host.RunFrames(60);
			Press("btn");
			Assert.True(Until<EdSequence>());
			Assert.True(Until<TotalResultSequence>(600));
			Host.RunFrames(30);
			// Clearing the last stage stores HARD_READY, and its total result offers no retry.
			Assert.True(SaveData.Load().HasGameKey(ContraType.GAME_KEY.HARD_READY));
			Assert.Null(Commands.FindActive("btn_retry"));
			Press("btn_next");
			Assert.True(Until<TitleSequence>());
		}

		[Fact]
		public void TotalResultSharesAndGoesBackToTitle()
		{
			if (Isolated()) return;
			ToStage(1);
			RunIntoThePit();
			// With no deadCount seeded this death is not a third one, so no continue is offered
			// and the result follows.
			Assert.True(Until<ResultSequence>());
			Host.RunFrames(60);
			Press("btn");
			Assert.True(Until<TotalResultSequence>());
			Host.RunFrames(30);
			bool shared = false;
			ContraShare.Instance.OnFinish += () => shared = true;
			Press("btn_share_android");
			// The share finishes within the press, so shared is true without running frames.
			Assert.True(shared);
			Press("btn_next");
			Assert.True(Until<TitleSequence>());
		}

		[Fact]
		public void BackOnTheTitleHandsTheGameBackToTheHost()
		{
			if (Isolated()) return;
			ToTitle();
			Press("btn_back");
			Press("btn_yes");
			Assert.True(RunUntil(() => callbacks.Contains("finished")));
		}

		// ------------------------------------------------------------------ rules

		[Fact]
		public void TaskQueueRunsInOrderAndWaitsOnAnUnfinishedTask()
		{
			if (Isolated()) return;
			var tm = new TaskManager(2, 10);
			var log = new List<string>();
			// Step builds a task that logs its name with its run count n, starting at 1, and
			// reports itself finished once n reaches runs. In the first Execute, a1 finishes and
			// b1 does not, so the queue stops at b and c waits; the second Execute runs b2 and
			// then c1, which empties the queue.
			TaskManager.Task Step(string name, int runs) => (id, n, s, p) => { log.Add(name + n); return n >= runs; };
			tm.Add(0, Step("a", 1));
			tm.Add(0, Step("b", 2));
			tm.Add(0, Step("c", 1));
			tm.Execute(0);
			Assert.Equal(new[] { "a1", "b1" }, log);
			tm.Execute(0);
			Assert.Equal(new[] { "a1", "b1", "b2", "c1" }, log);
			Assert.True(tm.IsEmpty(0));
		}

		[Fact]
		public void TaskAddedWithAddNextWaitsForTheNextExecute()
		{
			if (Isolated()) return;
			var tm = new TaskManager(1, 10);
			var log = new List<string>();
			// Tasks added by a running task, whether through AddNext or Add, do not run in that
			// Execute. Both run on the next one, in the order they were added.
			tm.Add(0, (id, n, s, p) => { tm.AddNext(0, (i2, n2, s2, p2) => { log.Add("next"); return true; }); tm.Add(0, (i3, n3, s3, p3) => { log.Add("added"); return true; }); return true; });
			tm.Execute(0);
			Assert.Empty(log);
			tm.Execute(0);
			Assert.Equal(new[] { "next", "added" }, log);
		}

		[Fact]
		public void TaskKeptWithoutClearRunsEveryExecuteAndCountsItsRuns()
		{
			if (Isolated()) return;
			var tm = new TaskManager(5, 10);
			int runs = 0;
			float seconds = -1f;
			TaskManager.Task persistent = (id, n, s, p) => { runs = n; seconds = s; return true; };
			tm.Add(3, persistent);
			// With false as the second argument, the task stays queued even though it returns
			// true, so it runs on every Execute.
			tm.Execute(3, false);
			// On its first run the task is given 0 seconds; after one frame it is given
			// Time.deltaTime, compared to 3 decimals, and its run count is 2.
			Assert.Equal(0f, seconds);
			Host.RunFrames(1);
			tm.Execute(3, false);
			Assert.Equal(2, runs);
			Assert.Equal(Time.deltaTime, seconds, 3);
			Assert.True(tm.IsTaskType(3, persistent));

			// While the global pause is on, Execute does not run the task, so runs stays at 2. The
			// pause is turned off before the assert so that a failure cannot leave it on.
			TaskManager.GlobalPause(true);
			tm.Execute(3, false);
			TaskManager.GlobalPause(false);
			Assert.Equal(2, runs);
		}

		[Fact]
		public void TaskRemovingItselfOrInsertedBehindTheHeadKeepsTheQueue()
		{
			if (Isolated()) return;
			var tm = new TaskManager(1, 10);
			var log = new List<string>();
			TaskManager.ID first = default(TaskManager.ID);
			// The head task stores and reads its local data, inserts a task at position 1 right
			// behind itself, removes itself, and then returns. The inserted task still runs in the
			// same Execute, before "last", and the removed task's local data reads back as null.
			first = tm.Add(0, (id, n, s, p) => { tm.SetLocalData(id, "mine"); log.Add((string)tm.GetLocalData(id)); tm.Insert(0, 1, (i2, n2, s2, p2) => { log.Add("inserted"); return true; }); tm.Remove(id); return true; });
			// This task returns false and so stays queued; RemoveCategory then empties category 0.
			tm.Add(0, (id, n, s, p) => { log.Add("last"); return false; });
			tm.Execute(0, false);
			Assert.Equal(new[] { "mine", "inserted", "last" }, log);
			Assert.Null(tm.GetLocalData(first));
			tm.RemoveCategory(0);
			Assert.True(tm.IsEmpty(0));
		}

		[Fact]
		public void ContinueIsOfferedOnEveryThirdDeathOnceAndNeverOnHard()
		{
			if (Isolated()) return;
			// deadCount 5 makes this fall the sixth death, another third one, so the continue is
			// offered and PlayData records that it was used.
			ToStage(1, s => s.deadCount = 5);
			RunIntoThePit();
			Assert.True(Until<ContinueSequence>());
			Assert.True(ContraGameEngine.GetCommonWork().PlayData.isContinued);
			ContraGame.EndGame();

			// On hard, the third death, deadCount going from 2 to 3, goes straight to the result
			// without a continue.
			ToStage(1, s => { s.deadCount = 2; s.SetGameKey(ContraType.GAME_KEY.HARD_UNLOCK, false); s.selectedDifficult = ContraType.STAGE_DIFFICULT.HARD; });
			RunIntoThePit();
			Assert.True(Until<ResultSequence>());
			Assert.Equal(3, Save.deadCount);
		}

		[Fact]
		public void SaveDataIsStoredEncodedAndReadBack()
		{
			if (Isolated()) return;
			Fresh(s => { s.playCount = 7; s.SetGameKey(ContraType.GAME_KEY.HARD_READY, false); });
			string stored = PlayerPrefs.GetString("ContraSaveData", "");
			// The prefs string does not contain the field name, so it is not stored as plain XML;
			// SaveProfile.dec turns it back into XML that holds the value.
			Assert.DoesNotContain("playCount", stored);
			Assert.Contains("<playCount>7</playCount>", new SaveData.SaveProfile().dec(stored));
			var loaded = SaveData.Load();
			Assert.Equal(7, loaded.playCount);
			Assert.True(loaded.HasGameKey(ContraType.GAME_KEY.HARD_READY));
		}
	}
}
