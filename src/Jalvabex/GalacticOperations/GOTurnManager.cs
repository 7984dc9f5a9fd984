/*
 * Plays back a downloaded battle log held in a string dictionary, where entries such as
 * "turnN_action", "turnN_card" and "turnN_position_x" describe one step each. Execute first lets
 * the enemy, item and trader managers create their objects. It then walks N upward from 1 and
 * hands each action to a coroutine that moves the camera, plays sounds and drives cards or UI. The
 * isTurnEnd flag gates the steps: the loop reads the next turn only after EndTurn has set it, and
 * it clears the flag before each step. Playback stops at the first missing action key, and then
 * the utility button is reset.
 */
using UnityEngine;
using Jalvabex.GalacticOperations;
using System;
using System.Collections;
using System.Collections.Generic;
using Jalvabex.MapBase;

namespace Jalvabex.GalacticOperations
{
	/*
	 * GALCTIC OPERATION TURN管理
	 * 
	 */
	public class GOTurnManager : Jalvabex.MapBase.MapBase<GOManager>
	{
		/// <summary>
		/// Set by EndTurn and cleared by Execute before each step; while it is false, the Execute
		/// loop idles one frame at a time.
		/// </summary>
		[SerializeField] private bool isTurnEnd;

		private Dictionary<string, IEnumerator> turnActionDic;

		private readonly float MOVE_WAIT = 0.6f;

		private static Dictionary<string, int> anp;

		public override void Initialize (GOManager mapManager)
		{
			base.Initialize (mapManager);
			turnActionDic = new Dictionary<string, IEnumerator> ();
		}

		public void EndTurn ()
		{
			isTurnEnd = true;
		}

		public IEnumerator Execute (Dictionary<string, string> wwwDic)
		{
			//敵生成
			Debug.Log ("<color=lime>GOTURNMANAGER EXECUTE</color>");
			mapManager.GOEnemyManager.Create (wwwDic);
			mapManager.GOItemManager.Create (wwwDic);
			mapManager.GOTraderManager.Create (wwwDic);

			yield return 0;

			int turnNum = 1;
			// Starting at true lets turn 1 run on the first pass of the loop.
			isTurnEnd = true;

			while (true) {
				yield return 0;
				if (!isTurnEnd) {
					continue;
				}

				isTurnEnd = false;

				// The first N with no "turnN_action" entry ends playback. For example, with
				// actions for turns 1 to 4, turn 5 breaks the loop.
				if (!wwwDic.ContainsKey ("turn" + turnNum + "_action")) {
					break;
				}

				string turnStr = "turn" + turnNum + "_";

				Debug.Log ("<color=lime>" + turnStr + "action : " + wwwDic [turnStr + "action"] + "</color>");

				// Actions not listed here do nothing except advance turnNum. "move", "appear" and
				// "item_appear" call EndTurn at the end of their coroutine. "damage", "attack",
				// "recover" and "ending" do not, so after them the loop waits until EndTurn is
				// called.
				switch (wwwDic [turnStr + "action"]) {
				case "pcaction":
					// Setting 99999 makes the next lookup "turn100000_action", so unless that key
					// exists the loop breaks on its next pass. PcAction runs on its own in the
					// meantime and starts the player turn after TurnWait. EndTurn is called at
					// once so that the break is not held up.
					turnNum = 99999;
					StartCoroutine (PcAction (wwwDic, turnStr));
					EndTurn ();
					break;
				case "damage":
					yield return StartCoroutine (Damage (wwwDic, turnStr));
					break;
				case "appear":
					yield return StartCoroutine (Appear (wwwDic, turnStr, false));
					break;
				case "boss_appear":
					yield return StartCoroutine (Appear (wwwDic, turnStr, true));
					break;
				case "move":
					yield return StartCoroutine (Move (wwwDic, turnStr, turnNum));
					break;
				case "attack":
					yield return StartCoroutine (Attack (wwwDic, turnStr));
					break;
				case "ending":
					yield return StartCoroutine (Ending (wwwDic, turnStr));
					break;
				case "recover":
					yield return StartCoroutine (Recover (wwwDic, turnStr));
					break;
				case "item_appear":
					yield return StartCoroutine (ItemAppear (wwwDic, turnStr));
					break;
				case "disappear":
					EndTurn ();
					break;
				}

				turnNum++;
			}

			mapManager.GOUiManager.SetUtilityButton (GOUiManager.UtilityStatus.None);
		}

		private void enemyTurn (MapCard<GOManager> card)
		{
			// The enemy-turn UI is shown only for cards that GOCardManager does not count as the
			// player.
			if (!mapManager.GOCardManager.isPlayer (card.Index)) {
				mapManager.GOUiManager.EnemyTurn ();
			}
		}

		private IEnumerator PcAction (Dictionary<string, string> wwwDic, string turnStr)
		{
			yield return new WaitForSeconds (mapManager.GOParams.TurnWait);
			mapManager.GOPlayer.TurnStart ();
		}

		private IEnumerator Move (Dictionary<string, string> wwwDic, string turnStr, int turnNum)
		{
			int index = Convert.ToInt32 (wwwDic [turnStr + "card"]);
			MapUtil.Point pointTemp = GetPoint (wwwDic, turnStr);
			MapUtil.Point pointBeforeTemp = GetBeforePoint (wwwDic, turnStr);
			Debug.Log ("index " + index);
			Debug.Log ("position  x: " + pointTemp.x + "  y: " + pointTemp.y);
			Debug.Log ("position before x: " + pointBeforeTemp.x + "  y: " + pointBeforeTemp.y);
			MapCard<GOManager> cardTemp = mapManager.GOCardManager.GetCard (index);

			Debug.Log (index);
			Debug.Log (cardTemp);
			Debug.Log ("card " + cardTemp.transform.parent.name + "/" + cardTemp.name);

			enemyTurn (cardTemp);
			mapManager.GOCamera.SetTarget (cardTemp.CameraTarget);
			// The card's own Move coroutine finishes first. The loop below then polls every frame
			// until the card's moveSequence returns to None.
			yield return StartCoroutine (cardTemp.Move (pointBeforeTemp, pointTemp));

			while (cardTemp.moveSequence != MapObj<GOManager>.MoveSequence.None) {
				yield return 0;
			}

			string nextTurnStr = "turn" + (turnNum + 1) + "_";
			int nextTurnIndex = -1;

			// Looks one turn ahead. nextTurnIndex stays -1 when the key is absent, and
			// int.TryParse leaves it at 0 when parsing fails.
			if (wwwDic.ContainsKey (nextTurnStr + "card")) {
				int.TryParse (wwwDic [nextTurnStr + "card"], out nextTurnIndex);
			}

			// A run of moves by the same card uses MoveRunningWait between steps. For example, if
			// turns 3 and 4 are both "move" with card 7, turn 3 waits MoveRunningWait; a different
			// card or action in turn 4 gives MoveWait.
			if (index == nextTurnIndex &&
			    wwwDic.ContainsKey (nextTurnStr + "action") &&
			    wwwDic [nextTurnStr + "action"].Equals ("move")) {
				yield return new WaitForSeconds (mapManager.GOParams.MoveRunningWait);
			} else {
				yield return new WaitForSeconds (mapManager.GOParams.MoveWait);
			}

			EndTurn ();
		}

		private IEnumerator Attack (Dictionary<string, string> wwwDic, string turnStr)
		{
			Debug.Log ("Attack TURN " + turnStr);
			MapUtil.Point pointTemp = GetPoint (wwwDic, turnStr);
			int index = Convert.ToInt32 (wwwDic [turnStr + "card"]);
			int enemyIndex = Convert.ToInt32 (wwwDic [turnStr + "enemy"]);
			MapCard<GOManager> sourceCard = mapManager.GOCardManager.GetCard (index);

			Debug.Log (index);
			Debug.Log (sourceCard);
			Debug.Log ("card " + sourceCard.transform.parent.name + "/" + sourceCard.name);

			MapCard<GOManager> targetCard = mapManager.GOCardManager.GetCard (enemyIndex);

			Debug.Log (index);
			Debug.Log (targetCard);
			Debug.Log ("card " + targetCard.transform.parent.name + "/" + targetCard.name);

			MapSoundManager.Play ("se_mc_letter_a");
			enemyTurn (sourceCard);
			// The attack UI is drawn from the source card to the target card, and the camera
			// follows the target.
			mapManager.GOUiManager.Attack (sourceCard.gameObject, targetCard.gameObject);
			mapManager.GOCamera.SetTarget (targetCard.CameraTarget);
			yield return new WaitForSeconds (mapManager.GOParams.AttackWait);
		}

		private IEnumerator Damage (Dictionary<string, string> wwwDic, string turnStr)
		{
			Debug.Log ("DAMAGE TURN " + turnStr);
			MapUtil.Point pointTemp = GetPoint (wwwDic, turnStr);
			int index = Convert.ToInt32 (wwwDic [turnStr + "card"]);
			int hp = Convert.ToInt32 (wwwDic [turnStr + "card_life"]);
			MapCard<GOManager> cardTemp = mapManager.GOCardManager.GetCard (index);
			
			Debug.Log (index);
			Debug.Log (cardTemp + " " + cardTemp.gameObject.activeInHierarchy);
			Debug.Log ("card " + cardTemp.transform.parent.name + "/" + cardTemp.name);

			// The sound played depends on whether the damaged card belongs to the player.
			if (mapManager.GOCardManager.isPlayer (cardTemp.Index)) {
				MapSoundManager.Play ("se_battle_boss_saber_swing_b");
			} else {
				MapSoundManager.Play ("se_forcebattle_title");
			}

			mapManager.GOCamera.SetTarget (cardTemp.CameraTarget);
			mapManager.GOUiManager.ResetAttackTarget ();
			cardTemp.Damage (hp);
			yield return new WaitForSeconds (mapManager.GOParams.DamageWait);
		}

		private IEnumerator Appear (Dictionary<string, string> wwwDic, string turnStr, bool isBoss = false)
		{
			Debug.Log ("Appear TURN " + turnStr);

			// Boss music plays only for "boss_appear", and only when MapUtil.CheckKey finds
			// "boss_music_file"; the file name is then read from VariableDic.
			if (isBoss && MapUtil.CheckKey ("boss_music_file")) {
				MapSoundManager.Play (mapManager.GOParams.VariableDic ["boss_music_file"].ToString ());
			}
			
			MapUtil.Point pointTemp = GetPoint (wwwDic, turnStr);
			int index = Convert.ToInt32 (wwwDic [turnStr + "card"]);
			// Unlike the other steps, the card is created by GOEnemyManager.Appear at the given
			// point rather than looked up in GOCardManager.
			MapCard<GOManager> cardTemp = mapManager.GOEnemyManager.Appear (wwwDic, index, pointTemp);
			
			Debug.Log (index);
			Debug.Log ("card index : " + cardTemp.Index);
			Debug.Log ("card " + cardTemp.transform.parent.name + "/" + cardTemp.name);
			
			MapSoundManager.Play ("se_evolve_eff1");
			enemyTurn (cardTemp);
			mapManager.GOCamera.SetTarget (cardTemp.CameraTarget);
			yield return new WaitForSeconds (mapManager.GOParams.AppearWait);

			EndTurn ();
		}

		private IEnumerator ItemAppear (Dictionary<string, string> wwwDic, string turnStr)
		{
			Debug.Log ("ItemAppear TURN " + turnStr);

			MapUtil.Point pointTemp = GetPoint (wwwDic, turnStr);
			// For item steps, the "card" entry holds an item type number that is cast straight to
			// GOItem.ItemType.
			GOItem.ItemType itemType = (GOItem.ItemType)Convert.ToInt32 (wwwDic [turnStr + "card"]);
			GOItem itemTemp = mapManager.GOItemManager.Appear (wwwDic, pointTemp, itemType);
			MapSoundManager.Play ("se_evolve_eff1");
			mapManager.GOCamera.SetTarget (itemTemp.CameraTarget);
			yield return new WaitForSeconds (mapManager.GOParams.ItemAppearWait);

			EndTurn ();
		}

		private IEnumerator Disappear (Dictionary<string, string> wwwDic, string turnStr)
		{
			Debug.Log ("Disappear TURN " + turnStr);
			MapUtil.Point pointTemp = GetPoint (wwwDic, turnStr);
			int index = Convert.ToInt32 (wwwDic [turnStr + "card"]);
			MapCard<GOManager> cardTemp = mapManager.GOCardManager.GetCard (index);

			Debug.Log (index);
			Debug.Log (cardTemp + " " + cardTemp.gameObject.activeInHierarchy);
			Debug.Log ("card " + cardTemp.transform.parent.name + "/" + cardTemp.name);

			// Follows Damage: it picks the sound by player or not, calls the card's Disappear,
			// then waits DamageWait without calling EndTurn.
			if (mapManager.GOCardManager.isPlayer (cardTemp.Index)) {
				MapSoundManager.Play ("se_battle_boss_saber_swing_b");
			} else {
				MapSoundManager.Play ("se_forcebattle_title");
			}

			mapManager.GOCamera.SetTarget (cardTemp.CameraTarget);
			cardTemp.Disappear ();
			yield return new WaitForSeconds (mapManager.GOParams.DamageWait);
		}

		private IEnumerator Recover (Dictionary<string, string> wwwDic, string turnStr)
		{
			Debug.Log ("RECOVER TURN " + turnStr);
			MapUtil.Point pointTemp = GetPoint (wwwDic, turnStr);
			int index = Convert.ToInt32 (wwwDic [turnStr + "card"]);
			int hp = Convert.ToInt32 (wwwDic [turnStr + "card_life"]);
			MapCard<GOManager> cardTemp = mapManager.GOCardManager.GetCard (index);

			Debug.Log (index);
			Debug.Log (cardTemp + " " + cardTemp.gameObject.activeInHierarchy);
			Debug.Log ("card " + cardTemp.transform.parent.name + "/" + cardTemp.name);

			MapSoundManager.Play ("se_battle_heal_01");
			mapManager.GOCamera.SetTarget (cardTemp.CameraTarget);
			cardTemp.Recover (hp);
			yield return new WaitForSeconds (mapManager.GOParams.RecoverWait);
		}

		private IEnumerator Ending (Dictionary<string, string> wwwDic, string turnStr)
		{
			// Waits ResultWait, then shows the lose UI, clears the attack target and hides the
			// player object.
			yield return new WaitForSeconds (
				mapManager.GOParams.ResultWait);
			mapManager.GOUiManager.Lose ();
			mapManager.GOUiManager.ResetAttackTarget ();
			mapManager.GOPlayer.gameObject.SetActive (false);
			yield return 0;
		}

		private MapUtil.Point GetPoint (Dictionary<string, string> wwwDic, string turnStr)
		{
			// Convert.ToInt32 throws on a non-numeric value, and a missing key throws
			// KeyNotFoundException. "position_x" becomes the Point's first field and "position_y"
			// the second.
			return new MapUtil.Point (Convert.ToInt32 (wwwDic [turnStr + "position_x"]), Convert.ToInt32 (wwwDic [turnStr + "position_y"]));
		}

		private MapUtil.Point GetBeforePoint (Dictionary<string, string> wwwDic, string turnStr)
		{
			// Works like GetPoint but reads the "_before" keys, giving Move its starting square.
			return new MapUtil.Point (Convert.ToInt32 (wwwDic [turnStr + "position_x_before"]), Convert.ToInt32 (wwwDic [turnStr + "position_y_before"]));
		}
	}
}
