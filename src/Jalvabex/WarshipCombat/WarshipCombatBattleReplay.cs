/*
 * Builds the battle prefab on its own, prepares it without a WarshipCombat owner, and then checks
 * each frame until the manager is ready before starting the battle.
 */
using UnityEngine;
using Jalvabex;
using Jalvabex.Controllers;
using Jalvabex.Core;
using System.Collections;

namespace Jalvabex.WarshipCombat
{
	public class WarshipCombatBattleReplay : MonoBehaviour
	{
		// Use this for initialization
		void Start()
		{
			GameObject WarshipCombatBattle;
			WarshipCombatBattle = Instantiate(Resources.Load("Prefab/WarshipCombat/Battle/WarshipCombatBattle")) as GameObject;
			Controller.SetCanvasDirty(WarshipCombatBattle.GetComponent<WarshipCombatBattleUiManager>().Canvas);
			WarshipCombatBattle.GetComponent<WarshipCombatBattleManager>().ReadyBattle();
			StartCoroutine(startBattle(WarshipCombatBattle));
		}

		IEnumerator startBattle(GameObject obj)
		{
			Debug.Log("start Battle ready...");
			while (!obj.GetComponent<WarshipCombatBattleManager>().isReady())
			{
				Debug.Log("ready...");
				yield return null;
			}
			Debug.Log("battle ready!");
			obj.GetComponent<WarshipCombatBattleManager>().StartBattle();
		}
		
	}
}
