using System.Collections.Generic;
using System.Linq;
using GameStart;
using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.WarshipCombat;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The legion's warship combat screen and its battle replay, opened as a page opens them.</summary>
	public class WarshipTests : GameTest
	{
		readonly List<string> requests = new List<string>();

		void Start()
		{
			Boot();
			GameHost.Server.OnRequest += r => { lock (requests) requests.Add(r); };
			Assert.True(RunUntil(() => Controller.IsAvailable && Controller.ContentLoadingState == Controller.ContentLoadingStateType.Running));
		}

		void Open()
		{
			Start();
			Assert.Null(Commands.Link("dciapp://unity.open/?scene=WarshipCombat"));
			Assert.True(RunUntil(() => Text("WarshipCombat/TextTurn") == "3 / 10"));
		}

		void OpenReplay(string pageParams)
		{
			Assert.Null(Commands.Link("dciapp://unity.open/?scene=WarshipCombatBattle&params=" + pageParams));
		}

		static string Text(string path)
		{
			var go = Commands.FindActive(path);
			return go == null ? null : go.GetComponent<Text>().text;
		}

		static bool Shown(string path) { return Commands.FindActive(path) != null; }

		static void Press(string path)
		{
			Assert.Null(Commands.Press(path));
			RunUntil(() => false, 10);
		}

		bool Requested(string path)
		{
			lock (requests) return requests.Any(r => r.Contains("/app/" + path));
		}

		/// <summary>The common dialog's buttons are copies of one template: the n-th copy.</summary>
		static void PressCommonButton(int n)
		{
			var buttons = Object.FindObjectOfType<WarshipCombat>().DialogCommon.GameObjectLoopParent.GetComponentsInChildren<Button>();
			buttons[n].onClick.Invoke();
			RunUntil(() => false, 10);
		}

		[Fact]
		public void OpenLoadsTheEventAndReloads()
		{
			if (Isolated()) return;
			Open();
			Assert.True(Requested("api/guild/event/warship_combat/init"));
			Assert.Equal("Red Squadron", Text("MyGuildInfo/TextGuildName"));
			Assert.Equal("1", Text("TextTurnRestTime/TextMin"));
			Press("WarshipCombat/ButtonReload");
			Assert.True(RunUntil(() => Requested("api/guild/event/warship_combat/reload")));
		}

		[Fact]
		public void ChargeDialogShowsTheChargeAndSendsIt()
		{
			if (Isolated()) return;
			Open();
			Press("MyShipChargeInfo/MainCannonChargeInfo");
			Assert.Equal("CHARGE TURBOLASER", Text("DialogCharge/TextTitle"));
			Assert.Equal("120", Text("DialogCharge/ChargeNumInfo/TextNow"));
			Press("DialogCharge/ButtonChargePlusInfo");
			Assert.Equal("130", Text("DialogCharge/ChargeNumInfo/TextNow"));
			Assert.Equal("100", Text("DialogCharge/TextAfterPower"));
			Press("DialogCharge/ButtonChargeInfo");
			Assert.True(RunUntil(() => Text("MyShipChargeInfo/MainCannonChargeInfo/ChargeNumInfo/TextNow") == "130"));
			Assert.Equal("100", Text("PowerInfo/ChargeState/ChargeNumInfo/TextNow"));
			Assert.False(Shown("DialogCharge"));
		}

		[Fact]
		public void ChargeAmountStaysWithinWhatTheSystemTakes()
		{
			if (Isolated()) return;
			Open();
			Press("MyShipChargeInfo/HpChargeInfo");
			Press("DialogCharge/ButtonChargeMinusInfo");
			Assert.Equal("10", Text("DialogCharge/TextChargePowerL"));
			for (int i = 0; i < 8; i++) Press("DialogCharge/ButtonChargePlusInfo");
			// The hull takes 60 more this turn (charge_rest), less than the 120 power cells on hand.
			Assert.Equal("60", Text("DialogCharge/TextChargePowerL"));
			Assert.True(Shown("DialogCharge/ButtonChargePlusInfo/GameObjectDisable"));
		}

		[Fact]
		public void ChargeErrorTellsWhyASystemCannotCharge()
		{
			if (Isolated()) return;
			Open();
			Assert.True(Shown("MyShipChargeInfo/SubCannonChargeInfo/GameObjectSystemDown"));
			Press("MyShipChargeInfo/SubCannonChargeInfo");
			Assert.False(Shown("DialogCharge"));
			Assert.Equal("The laser cannons are down and cannot be charged.", Text("DialogCommon/TextDescription"));
		}

		[Fact]
		public void ShieldOverchargeIsConfirmedBeforeItIsTaken()
		{
			if (Isolated()) return;
			Open();
			Press("MyShipChargeInfo/ShieldChargeInfo");
			Assert.True(Shown("DialogCharge/GameObjectOverCharge"));
			Press("DialogCharge/ButtonChargeInfo");
			Assert.True(RunUntil(() => Text("DialogCommon/TextDescription") == "The shield charge goes over the maximum (105). Overcharges left: 2. Charge anyway?"));
			Assert.Equal("95", Text("MyShipChargeInfo/ShieldChargeInfo/ChargeNumInfo/TextNow"));
			PressCommonButton(1);
			Assert.True(RunUntil(() => Text("MyShipChargeInfo/ShieldChargeInfo/ChargeNumInfo/TextNow") == "105"));
		}

		[Fact]
		public void MainCannonFiresAndCanBeAborted()
		{
			if (Isolated()) return;
			Open();
			Press("WarshipCombat/MainCannonFireInfo");
			Assert.Equal("FIRE", Text("DialogMainCannonFire/DialogButton/TextButton"));
			Press("DialogMainCannonFire/DialogButton");
			Assert.True(RunUntil(() => Text("MainCannonFireInfo/TextState") == "ABORT DISCHARGE"));
			Press("WarshipCombat/MainCannonFireInfo");
			Press("DialogMainCannonFire/DialogButton");
			Assert.True(RunUntil(() => Text("MainCannonFireInfo/TextState") == "Fire Turbolaser"));
			Assert.Equal(2, requests.Count(r => r.Contains("/warship_combat/main_cannon")));
		}

		[Fact]
		public void PowerGainShowsTheResultDialog()
		{
			if (Isolated()) return;
			Open();
			Press("WarshipCombat/PowerInfo");
			Press("DialogPower/ButtonOnceInfo");
			Assert.True(RunUntil(() => Shown("DialogPowerResult")));
			Assert.Equal("+50", Text("DialogPowerResult/TextAddPowerNum"));
			Assert.Equal("-10", Text("DialogPowerResult/TextSubEpNum"));
			Assert.Equal("170", Text("PowerInfo/ChargeState/ChargeNumInfo/TextNow"));
		}

		[Fact]
		public void RefusedActionSendsBackToTheEventTop()
		{
			if (Isolated()) return;
			Open();
			// Gaining the most at once costs 30 EP; the player has 25 and 2 capsules.
			Press("WarshipCombat/PowerInfo");
			Press("DialogPower/ButtonMaxInfo");
			Assert.True(RunUntil(() => Text("DialogCommon/TextDescription") == "An error occurred."));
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
				Open();
				for (int i = 0; i < 2; i++)
				{
					Press("WarshipCombat/PowerInfo");
					Press("DialogPower/ButtonOnceInfo");
					Assert.True(RunUntil(() => Text("PowerInfo/EpNumInfo/TextNow") == (i == 0 ? "15" : "5")));
				}
				// 5 EP and 2 capsules do not pay for a gain (10 EP): the power button offers recovery.
				Press("WarshipCombat/PowerInfo");
				Assert.True(Shown("DialogRecovery"));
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
			Press("DialogVehicle/GameObjectLoopParent/GameObjectLoopChild(Clone)");
			Press("DialogVehicle/SallyButtonInfo");
			Assert.True(RunUntil(() => Text("VehicleInfo/VehicleSallyNumInfo/TextNow") == "1"));
			Assert.Equal("Launched", Text("VehicleInfo/TextState"));
			Press("WarshipCombat/VehicleInfo");
			Assert.Equal("RECALL", Text("DialogVehicle/SallyButtonInfo/TextButton"));
			Press("DialogVehicle/SallyButtonInfo");
			Assert.True(RunUntil(() => Text("VehicleInfo/VehicleSallyNumInfo/TextNow") == "0"));
			Assert.True(Requested("api/guild/event/warship_combat/sally_cancel"));
		}

		[Fact]
		public void CombatLogPagesBackThroughTurns()
		{
			if (Isolated()) return;
			Open();
			Press("WarshipCombat/ButtonLog");
			Press("DialogLog/DialogButton");
			Assert.Equal("2 / 10", Text("DialogCombatLog/TextTurn"));
			Assert.False(Shown("DialogCombatLog/GameObjectNextButton"));
			Press("DialogCombatLog/GameObjectPrevButton");
			Assert.True(RunUntil(() => Text("DialogCombatLog/TextTurn") == "1 / 10"));
			Assert.True(Shown("DialogCombatLog/GameObjectNextButton"));
			Assert.False(Shown("DialogCombatLog/GameObjectPrevButton"));
		}

		[Fact]
		public void ExecutivesSetTheChargeCommand()
		{
			if (Isolated()) return;
			Open();
			Assert.True(Shown("MyShipChargeInfo/MainCannonChargeInfo/GameObjectOrder"));
			Press("WarshipCombat/ButtonLog");
			Press("DialogLog/ChargeCommandShipChargeInfo/ShieldChargeInfo");
			Assert.True(RunUntil(() => Shown("MyShipChargeInfo/ShieldChargeInfo/GameObjectOrder")));
			Assert.False(Shown("MyShipChargeInfo/MainCannonChargeInfo/GameObjectOrder"));
		}

		[Fact]
		public void TurnEndPlaysTheBattleAndOpensTheNextTurn()
		{
			if (Isolated()) return;
			Open();
			GameHost.Server.EndWarshipTurn();
			Press("WarshipCombat/ButtonReload");
			Assert.True(RunUntil(() => Shown("DialogNextTurn")));
			RunUntil(() => false, 30);
			Press("DialogNextTurn/ButtonNextInfo");
			Assert.True(RunUntil(() => Object.FindObjectOfType<WarshipCombatBattleManager>() != null));
			Assert.True(Requested("api/guild/event/warship_combat/turn_end"));
			Assert.True(RunUntil(() => Text("WarshipCombat/TextTurn") == "4 / 10", 6000));
			Assert.Null(Object.FindObjectOfType<WarshipCombatBattleManager>());
		}

		[Fact]
		public void ReplayPlaysAndSkipGoesToTheJumpPage()
		{
			if (Isolated()) return;
			Start();
			OpenReplay("{}");
			Assert.True(RunUntil(() => Requested("api/guild/event/warship_combat/warship_combat_battle")));
			Assert.True(RunUntil(() => Object.FindObjectOfType<WarshipCombatBattleGameManager>()?.Turn == 1));
			Press("SkipButton");
			Assert.True(RunUntil(() => Requested("guild/event/warship_combat/top")));
		}

		[Fact]
		public void ReplayKeepsTheLayoutChoice()
		{
			if (Isolated()) return;
			Start();
			OpenReplay("{}");
			Assert.True(RunUntil(() => Object.FindObjectOfType<WarshipCombatBattleGameManager>()?.Turn == 1));
			Assert.False(Object.FindObjectOfType<WarshipCombatBattleUiManager>().isSwitchUnderPanel);
			Press("SwitchToggle");
			Assert.Equal(1, SystemData.GetWarshipCombatLayout());
			// The next replay, after the app starts again on this device, is in the chosen layout.
			Start();
			OpenReplay("{}");
			Assert.True(RunUntil(() => Object.FindObjectOfType<WarshipCombatBattleGameManager>()?.Turn == 1));
			Assert.True(Object.FindObjectOfType<WarshipCombatBattleUiManager>().isSwitchUnderPanel);
		}

		[Fact]
		public void ReplayErrorOkReopensWarshipCombat()
		{
			if (Isolated()) return;
			Start();
			OpenReplay("{\"variable\":{\"callback_api\":\"api/guild/event/warship_combat/missing\"}}");
			Assert.True(RunUntil(() => Shown("ButtonNegative")));
			Press("ButtonNegative");
			Assert.True(RunUntil(() => Text("WarshipCombat/TextTurn") == "3 / 10"));
		}
	}
}
