using Jalvabex.Battle;
using Jalvabex.Tutorial;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameStart
{
	/// <summary>
	/// The battle replay's scene (Battle, run by BattleManager with the card generator and the card image loader)
	/// and the prologue's (Tutorial, run by Tutorial): the objects the code finds by name, the fields it reads by
	/// the prefab's names, and what the prefab wires to the managers. Everything else is blank.
	/// </summary>
	public static partial class Scenes
	{
		[Scene("Battle")]
		static void BattleScene()
		{
			// The 3D field: the camera with the background, the camera's target, the card groups, the effect pool.
			Host.MakeSceneObject("Main Camera/Background");
			Host.MakeSceneObject("3D/Card").AddComponent<BattleBillboard>();
			// The target and the shadow groups end up beside the cards, which the replay tells apart by their BattleCard:
			// plain objects, so that no blank BattleCard is added to them when asked for.
			new GameObject("Target");
			new GameObject("Shadow").transform.SetParent(Host.MakeSceneObject("3D/Card/Card_Ally").transform, false);
			new GameObject("Shadow").transform.SetParent(Host.MakeSceneObject("3D/Card/Card_Enemy").transform, false);
			Host.MakeSceneObject("ObjectPool");
			Host.MakeSceneObject("Scaleform/Swf");

			// The HUD (BattleDefine names its paths from the content area) with the manager on it.
			var battle = Host.MakeSceneObject("Content/Battle", Canvas().transform);
			battle.AddComponent<BattleCardGenerator>();
			battle.AddComponent<BattleAssetBundleLoader>();
			var manager = battle.AddComponent<BattleManager>();
			// BattleManager adds its helpers at run time, with empty fields; a plain child of the name keeps the blank
			// filling of placeholders from giving the network manager's BMgr field a second battle manager.
			new GameObject("BMgr").transform.SetParent(battle.transform, false);
			manager.bindFlag = false;
			// The banners and the result page start hidden.
			foreach (var banner in new[] { manager.battleStartObj, manager.youWinObj, manager.youLoseObj, manager.drawObj, manager.newRecordObj, manager.timesUpObj, manager.resultPageObj })
				banner.SetActive(false);
			// The speed slider: -2 to -1 fast forward, 0 to 2 slower steps, 3 pause.
			manager.speedSlider.minValue = -2f;
			manager.speedSlider.maxValue = 3f;
			manager.speedSlider.wholeNumbers = true;
			manager.speedSlider.onValueChanged.AddListener(value => manager.SpeedControl());
			manager.replayButton.GetComponent<Button>().onClick.AddListener(manager.ReplayStart);
			Host.MakeSceneObject("NameAlly/Text", battle.transform);
			Host.MakeSceneObject("NameEnemy/Text", battle.transform);
		}

		[Scene("Tutorial")]
		static void TutorialScene()
		{
			// The story screen; the panels the code finds by name (card detail, win, formation) are the prefab's names.
			var content = Host.MakeSceneObject("Content", Canvas().transform);
			var tutorial = content.AddComponent<Tutorial>();
			tutorial.CardDetailObj = Host.MakeSceneObject("CardDetail", content.transform);
			tutorial.WinBattleObj = Host.MakeSceneObject("WinBattle", content.transform);
			tutorial.PrepareBattlePanelObj = Host.MakeSceneObject("PrepareBattle", content.transform);
			// The call sign entry's field.
			tutorial.InputDialogObj.transform.Find("InputField").gameObject.AddComponent<InputField>();
			// What starts hidden: the panels, the name entry, the story button and the troopers.
			foreach (var hidden in new[] { tutorial.CardDetailObj, tutorial.WinBattleObj, tutorial.PrepareBattlePanelObj, tutorial.InputDialogObj,
				tutorial.DialogButtonObj, tutorial.TroopersLeft, tutorial.TroopersCenter, tutorial.TroopersRight })
				hidden.SetActive(false);
		}
	}
}
