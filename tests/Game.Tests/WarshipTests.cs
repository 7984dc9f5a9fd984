/*
 * Drives the warship combat screen and its battle replay through in-app links and simulated
 * presses, then checks shown texts, active objects and the requests the client has sent. Each test
 * returns at once when Isolated() is true. Otherwise it boots, opens the screen with Open or
 * OpenReplay, and waits with RunUntil for the UI or the request log to reach an expected state.
 * The expected numbers all follow from one starting state that the tests trace: turn 3 of 10, 120
 * power (170 after a +50 gain), 25 EP and 2 capsules.
 */
using System.Linq;
using GameStart;
using Jalvabex.Core;
using Jalvabex.WarshipCombat;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The legion's warship combat screen and its battle replay, opened as a page opens them.</summary>
	public class WarshipTests : GameTest
	{
		/// <summary>
		/// Boots the game, opens the combat scene by link and blocks until the turn counter reads
		/// "3 / 10". That text is the sign that the init data has arrived, so every test that calls
		/// this can read the screen right after.
		/// </summary>
		void Open()
		{
			BootUntilRunning();
			// The link command is expected to return null here; a non-null result fails the test
			// before any waiting.
			Assert.Null(Commands.Link("dciapp://unity.open/?scene=WarshipCombat"));
			Assert.True(RunUntil(() => TextAt("WarshipCombat/TextTurn") == "3 / 10"));
		}

		/// <summary>
		/// Opens the replay scene. pageParams is appended raw to the link, so callers pass JSON
		/// text such as "{}" or an object with a callback_api.
		/// </summary>
		void OpenReplay(string pageParams)
		{
			Assert.Null(Commands.Link("dciapp://unity.open/?scene=WarshipCombatBattle&params=" + pageParams));
		}

		/// <summary>
		/// Hides the base member of the same name. It matches by substring on "/app/" plus the
		/// path, so "guild/event/warship_combat/top" also matches any longer path that contains it.
		/// The lock guards the shared requests list while it is read.
		/// </summary>
		new bool Requested(string path)
		{
			lock (requests) return requests.Any(r => r.Contains("/app/" + path));
		}

		/// <summary>The common dialog's buttons are copies of one template: the n-th copy (from 0).</summary>
		static void PressCommonButton(int n)
		{
			// The clone suffix counts from 1, so PressCommonButton(1) presses
			// "ButtonSetting(Clone)#2".
			Press("DialogCommon/GameObjectLoopParent/ButtonSetting(Clone)#" + (n + 1));
		}

		[Fact]
		public void OpenLoadsTheEventAndReloads()
		{
			if (Isolated()) return;
			Open();
			// Opening alone must have sent the init request; the reload request is only expected
			// after the press.
			Assert.True(Requested("api/guild/event/warship_combat/init"));
			Assert.Equal("Red Squadron", TextAt("MyGuildInfo/TextGuildName"));
			Assert.Equal("1", TextAt("TextTurnRestTime/TextMin"));
			Press("WarshipCombat/ButtonReload");
			Assert.True(RunUntil(() => Requested("api/guild/event/warship_combat/reload")));
		}

		[Fact]
		public void ChargeDialogShowsTheChargeAndSendsIt()
		{
			if (Isolated()) return;
			Open();
			Press("MyShipChargeInfo/MainCannonChargeInfo");
			Assert.Equal("CHARGE TURBOLASER", TextAt("DialogCharge/TextTitle"));
			Assert.Equal("120", TextAt("DialogCharge/ChargeNumInfo/TextNow"));
			Press("DialogCharge/ButtonChargePlusInfo");
			// One plus press raises the shown target from 120 to 130. TextAfterPower predicts the
			// power left, and the assertions after sending check that it matches.
			Assert.Equal("130", TextAt("DialogCharge/ChargeNumInfo/TextNow"));
			Assert.Equal("100", TextAt("DialogCharge/TextAfterPower"));
			Press("DialogCharge/ButtonChargeInfo");
			// The dialog closes and the ship panel shows the new charge only after the server
			// answers, hence the wait.
			Assert.True(RunUntil(() => TextAt("MyShipChargeInfo/MainCannonChargeInfo/ChargeNumInfo/TextNow") == "130"));
			Assert.Equal("100", TextAt("PowerInfo/ChargeState/ChargeNumInfo/TextNow"));
			Assert.False(Active("DialogCharge"));
		}

		[Fact]
		public void ChargeAmountStaysWithinWhatTheSystemTakes()
		{
			if (Isolated()) return;
			Open();
			Press("MyShipChargeInfo/HpChargeInfo");
			Press("DialogCharge/ButtonChargeMinusInfo");
			Assert.Equal("10", TextAt("DialogCharge/TextChargePowerL"));
			// Eight presses are more than the hull can take this turn, so the amount stops at the
			// cap.
			for (int i = 0; i < 8; i++) Press("DialogCharge/ButtonChargePlusInfo");
			// The hull takes 60 more this turn (charge_rest), less than the 120 power cells on hand.
			Assert.Equal("60", TextAt("DialogCharge/TextChargePowerL"));
			// The disable overlay on the plus button is how the screen shows that the cap has been
			// reached.
			Assert.True(Active("DialogCharge/ButtonChargePlusInfo/GameObjectDisable"));
		}

		[Fact]
		public void ChargeErrorTellsWhyASystemCannotCharge()
		{
			if (Isolated()) return;
			Open();
			// A downed system is marked before it is pressed. Pressing it opens the common dialog
			// with the reason instead of the charge dialog.
			Assert.True(Active("MyShipChargeInfo/SubCannonChargeInfo/GameObjectSystemDown"));
			Press("MyShipChargeInfo/SubCannonChargeInfo");
			Assert.False(Active("DialogCharge"));
			Assert.Equal("The laser cannons are down and cannot be charged.", TextAt("DialogCommon/TextDescription"));
		}

		[Fact]
		public void ShieldOverchargeIsConfirmedBeforeItIsTaken()
		{
			if (Isolated()) return;
			Open();
			Press("MyShipChargeInfo/ShieldChargeInfo");
			Assert.True(Active("DialogCharge/GameObjectOverCharge"));
			Press("DialogCharge/ButtonChargeInfo");
			// Sending an over-maximum shield charge first asks for confirmation, so the shown
			// shield must still be 95 until the second common button is pressed.
			Assert.True(RunUntil(() => TextAt("DialogCommon/TextDescription") == "The shield charge goes over the maximum (105). Overcharges left: 2. Charge anyway?"));
			Assert.Equal("95", TextAt("MyShipChargeInfo/ShieldChargeInfo/ChargeNumInfo/TextNow"));
			PressCommonButton(1);
			Assert.True(RunUntil(() => TextAt("MyShipChargeInfo/ShieldChargeInfo/ChargeNumInfo/TextNow") == "105"));
		}

		[Fact]
		public void MainCannonFiresAndCanBeAborted()
		{
			if (Isolated()) return;
			Open();
			Press("WarshipCombat/MainCannonFireInfo");
			Assert.Equal("FIRE", TextAt("DialogMainCannonFire/DialogButton/TextButton"));
			Press("DialogMainCannonFire/DialogButton");
			// The same panel toggles between fire and abort. Two round trips must therefore leave
			// exactly two main_cannon requests.
			Assert.True(RunUntil(() => TextAt("MainCannonFireInfo/TextState") == "ABORT DISCHARGE"));
			Press("WarshipCombat/MainCannonFireInfo");
			Press("DialogMainCannonFire/DialogButton");
			Assert.True(RunUntil(() => TextAt("MainCannonFireInfo/TextState") == "Fire Turbolaser"));
			Assert.Equal(2, requests.Count(r => r.Contains("/warship_combat/main_cannon")));
		}

		[Fact]
		public void PowerGainShowsTheResultDialog()
		{
			if (Isolated()) return;
			Open();
			Press("WarshipCombat/PowerInfo");
			Press("DialogPower/ButtonOnceInfo");
			Assert.True(RunUntil(() => Active("DialogPowerResult")));
			Assert.Equal("+50", TextAt("DialogPowerResult/TextAddPowerNum"));
			Assert.Equal("-10", TextAt("DialogPowerResult/TextSubEpNum"));
			// 120 power plus 50 gives 170. The -10 is the EP cost that the later recovery test
			// relies on.
			Assert.Equal("170", TextAt("PowerInfo/ChargeState/ChargeNumInfo/TextNow"));
		}

		[Fact]
		public void RefusedActionSendsBackToTheEventTop()
		{
			if (Isolated()) return;
			Open();
			// Gaining the most at once costs 30 EP; the player has 25 and 2 capsules.
			Press("WarshipCombat/PowerInfo");
			Press("DialogPower/ButtonMaxInfo");
			// The server refuses the max gain, and the client shows only a generic message.
			Assert.True(RunUntil(() => TextAt("DialogCommon/TextDescription") == "An error occurred."));
			// The first common button (#1) acknowledges the error, which must lead to the event
			// top page.
			PressCommonButton(0);
			Assert.True(RunUntil(() => Requested("guild/event/warship_combat/top")));
		}

		[Fact]
		public void WithoutEpPowerOffersRecoveryPages()
		{
			if (Isolated()) return;
			foreach (var (button, page) in new[] {
				("DialogRecovery/RecoveryButtonInfo", "item/use/confirm?item_id=14&use_type=1&from=warship_combat"),
				("DialogRecovery/AddCrystalButtonInfo", "item/shop/list") })
			{
				// Open boots again for each button, so both cases start from 25 EP.
				Open();
				for (int i = 0; i < 2; i++)
				{
					Press("WarshipCombat/PowerInfo");
					Press("DialogPower/ButtonOnceInfo");
					// Each gain costs 10 EP: 25 becomes 15, then 5.
					Assert.True(RunUntil(() => TextAt("PowerInfo/EpNumInfo/TextNow") == (i == 0 ? "15" : "5")));
				}
				// 5 EP and 2 capsules do not pay for a gain (10 EP): the power button offers recovery.
				Press("WarshipCombat/PowerInfo");
				// With 5 EP the power button shows the recovery dialog instead of the gain dialog.
				Assert.True(Active("DialogRecovery"));
				Press(button);
				Assert.True(RunUntil(() => Requested(page)));
			}
		}

		[Fact]
		public void DialogsLeadToTheirPages()
		{
			if (Isolated()) return;
			foreach (var (page, buttons) in new[] {
				("guild/event/warship_combat/abordage_add/confirm", new[] { "WarshipCombat/AbordageInfo", "DialogAbordage/ButtonAbordageInfo" }),
				("guild/executive/role_list", new[] { "WarshipCombat/AbordageInfo", "DialogAbordage/RoleButtonInfo", "DialogRole/RoleListButtonInfo" }),
				("treasure/hanger/list?from=warship_battle", new[] { "WarshipCombat/VehicleInfo", "DialogVehicle/HangerButtonInfo" }) })
			{
				Open();
				// Each case presses its buttons in order through nested dialogs, then expects its
				// page to be requested.
				foreach (var button in buttons) Press(button);
				Assert.True(RunUntil(() => Requested(page)));
			}
		}

		[Fact]
		public void FighterLaunchesAndIsRecalled()
		{
			if (Isolated()) return;
			Open();
			Press("WarshipCombat/VehicleInfo");
			// A fighter must be selected from the list before the launch button launches it.
			Press("DialogVehicle/GameObjectLoopParent/GameObjectLoopChild(Clone)");
			Press("DialogVehicle/SallyButtonInfo");
			Assert.True(RunUntil(() => TextAt("VehicleInfo/VehicleSallyNumInfo/TextNow") == "1"));
			Assert.Equal("Launched", TextAt("VehicleInfo/TextState"));
			Press("WarshipCombat/VehicleInfo");
			// After a launch the same button reads RECALL and sends sally_cancel.
			Assert.Equal("RECALL", TextAt("DialogVehicle/SallyButtonInfo/TextButton"));
			Press("DialogVehicle/SallyButtonInfo");
			Assert.True(RunUntil(() => TextAt("VehicleInfo/VehicleSallyNumInfo/TextNow") == "0"));
			Assert.True(Requested("api/guild/event/warship_combat/sally_cancel"));
		}

		[Fact]
		public void LogRowsShowTheirTextsAndCombatLogPagesBack()
		{
			if (Isolated()) return;
			Open();
			Press("WarshipCombat/ButtonLog");
			Assert.Equal("Turn 3 began.", TextAt("GameObjectLoopChild(Clone)/TextLog"));
			Press("DialogLog/DialogButton");
			// The combat log opens on the last finished turn, 2, because turn 3 is still running.
			// That is why the next button is hidden there.
			Assert.Equal("2 / 10", TextAt("DialogCombatLog/TextTurn"));
			// Each row shows its legion and its lines.
			Assert.Equal("Red Squadron", TextAt("GameObjectLoopChildMy(Clone)/TextNameMy"));
			Assert.Equal("Starfighters struck: 300 damage.", TextAt("GameObjectLoopChildMy(Clone)/GameObjectLoopTextMy/GameObjectLoopChildTextMy(Clone)/TextLogMy"));
			Assert.Equal("Boarding party repelled.", TextAt("GameObjectLoopChildEnemy(Clone)/GameObjectLoopTextEnemy/GameObjectLoopChildTextEnemy(Clone)/TextLogEnemy"));
			Assert.False(Active("DialogCombatLog/GameObjectNextButton"));
			Press("DialogCombatLog/GameObjectPrevButton");
			// Paging back to turn 1 hides the previous button and shows the next one.
			Assert.True(RunUntil(() => TextAt("DialogCombatLog/TextTurn") == "1 / 10"));
			Assert.True(Active("DialogCombatLog/GameObjectNextButton"));
			Assert.False(Active("DialogCombatLog/GameObjectPrevButton"));
		}

		[Fact]
		public void ExecutivesSetTheChargeCommand()
		{
			if (Isolated()) return;
			Open();
			// The order marker starts on the main cannon. Setting a command on the shield must
			// move it there, so only one system carries it.
			Assert.True(Active("MyShipChargeInfo/MainCannonChargeInfo/GameObjectOrder"));
			Press("WarshipCombat/ButtonLog");
			Press("DialogLog/ChargeCommandShipChargeInfo/ShieldChargeInfo");
			Assert.True(RunUntil(() => Active("MyShipChargeInfo/ShieldChargeInfo/GameObjectOrder")));
			Assert.False(Active("MyShipChargeInfo/MainCannonChargeInfo/GameObjectOrder"));
		}

		[Fact]
		public void TurnEndPlaysTheBattleAndOpensTheNextTurn()
		{
			if (Isolated()) return;
			Open();
			// The test server ends the turn; the reload is what makes the client notice.
			GameHost.Server.EndWarshipTurn();
			Press("WarshipCombat/ButtonReload");
			Assert.True(RunUntil(() => Active("DialogNextTurn")));
			// The condition is never true, so this waits out the full 30 before the next-turn
			// button is pressed.
			RunUntil(() => false, 30);
			Press("DialogNextTurn/ButtonNextInfo");
			Assert.True(RunUntil(() => Object.FindObjectOfType<WarshipCombatBattleManager>() != null));
			Assert.True(Requested("api/guild/event/warship_combat/turn_end"));
			// The battle playback runs before the screen returns at turn 4, so the wait is much
			// longer.
			Assert.True(RunUntil(() => TextAt("WarshipCombat/TextTurn") == "4 / 10", 6000));
			// The battle scene's manager must be gone once combat is shown again.
			Assert.Null(Object.FindObjectOfType<WarshipCombatBattleManager>());
		}

		[Fact]
		public void ReplayPlaysAndSkipGoesToTheJumpPage()
		{
			if (Isolated()) return;
			BootUntilRunning();
			OpenReplay("{}");
			Assert.True(RunUntil(() => Requested("api/guild/event/warship_combat/warship_combat_battle")));
			// The null-conditional covers the time before the replay's game manager exists; turn 1
			// means playback has started.
			Assert.True(RunUntil(() => Object.FindObjectOfType<WarshipCombatBattleGameManager>()?.Turn == 1));
			Press("SkipButton");
			Assert.True(RunUntil(() => Requested("guild/event/warship_combat/top")));
		}

		[Fact]
		public void ReplayKeepsTheLayoutChoice()
		{
			if (Isolated()) return;
			BootUntilRunning();
			OpenReplay("{}");
			Assert.True(RunUntil(() => Object.FindObjectOfType<WarshipCombatBattleGameManager>()?.Turn == 1));
			Assert.False(Object.FindObjectOfType<WarshipCombatBattleUiManager>().isSwitchUnderPanel);
			Press("SwitchToggle");
			// The toggle stores layout 1 in SystemData, which is read again after the next boot.
			Assert.Equal(1, SystemData.GetWarshipCombatLayout());
			// The next replay, after the app starts again on this device, is in the chosen layout.
			BootUntilRunning();
			OpenReplay("{}");
			Assert.True(RunUntil(() => Object.FindObjectOfType<WarshipCombatBattleGameManager>()?.Turn == 1));
			Assert.True(Object.FindObjectOfType<WarshipCombatBattleUiManager>().isSwitchUnderPanel);
		}

		[Fact]
		public void ReplayErrorOkReopensWarshipCombat()
		{
			if (Isolated()) return;
			BootUntilRunning();
			// The callback_api names an endpoint the test server does not answer, so the replay
			// shows an error with a negative button.
			OpenReplay("{\"variable\":{\"callback_api\":\"api/guild/event/warship_combat/missing\"}}");
			Assert.True(RunUntil(() => Active("ButtonNegative")));
			Press("ButtonNegative");
			// Pressing the negative button leads back to combat, confirmed by the same turn text
			// that Open waits for.
			Assert.True(RunUntil(() => TextAt("WarshipCombat/TextTurn") == "3 / 10"));
		}
	}
}
