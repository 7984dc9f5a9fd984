/*
 * Runs the turn sequence of a battle. Initialize makes the two players each other's opponent,
 * counts the turns from VariableDic and leaves IsTurnEnd true. GameStart starts the UI and both
 * players, runs the first turn and enables Update, which calls Execute every frame. Execute does
 * something only when IsTurnEnd is true, so the next turn starts once something sets IsTurnEnd
 * again. When the next turn has no entry, or Skip is pressed, Jump ends the battle.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Jalvabex.Controllers;

namespace Jalvabex.WarshipCombat
{
    public class WarshipCombatBattleGameManager : MonoBehaviour
    {
        public WarshipCombatPlayer player;
        public WarshipCombatPlayer enemy;

        /// <summary>
        /// 1-based number of the last turn started; it is 0 before the first.
        /// </summary>
        public int Turn;
        public int TurnAll;
        [SerializeField]
        public bool IsTurnEnd;
        [SerializeField]
        private bool isEnd;

        private Dictionary<int, WarshipCombatPlayer> playerDic;

        /// <summary>
        /// These values match the keys of playerDic and the numbers stored under turnN_player.
        /// </summary>
        public enum PlayerController
        {
            Player = 1,
            Enemy = 2,
        }

        [SerializeField]
        private bool isGameStart;

        public Button SkipButton;

        public void Initialize()
        {
            var dic = WarshipCombatBattleParams.VariableDic;

            Turn = 0;
            TurnAll = GetTurnAll();
            IsTurnEnd = false;
            isEnd = false;

            player.Initialize(1, enemy);
            enemy.Initialize(2, player);

            playerDic = new Dictionary<int, WarshipCombatPlayer>();
            playerDic.Add(1, player);
            playerDic.Add(2, enemy);

            IsTurnEnd = true;
        }

        /// <summary>
        /// Counts consecutive keys from turn1_player upward, stopping at the first gap. Keys for
        /// turns 1, 2 and 4 give 2, and no turn1_player key gives 0.
        /// </summary>
        private int GetTurnAll()
        {
            int index = 0;
            var dic = WarshipCombatBattleParams.VariableDic;

            while (true)
            {
                index++;
                if (!dic.Contains("turn" + index + "_player")) { index--; break; }
            }
            return index;
        }

        private void Update()
        {
            if (!isGameStart) return;
            Execute();
        }

        public void Execute()
        {
            if (!IsTurnEnd) return;
            if (isEnd) return;

            // Cleared before the turn is dispatched, so later frames do not start another turn
            // while this one runs.
            IsTurnEnd = false;
            Turn++;

            Debug.Log("execute turn" + Turn + "_player");

            WarshipCombatBattleSound.Play("se_sys_menu_opn");

            if (!WarshipCombatBattleParams.VariableDic.Contains("turn" + Turn + "_player"))
            {
                StartCoroutine(Jump());
                return;
            }

            // Converting through ToString accepts either a string or a number. The value must be 1
            // or 2, or the playerDic lookup throws.
            int playerType = System.Convert.ToInt32(WarshipCombatBattleParams.VariableDic["turn" + Turn + "_player"].ToString());
            playerDic[playerType].ExecuteTurn(Turn);
        }

        public void Skip()
        {
            SkipButton.interactable = false;
            StartCoroutine(Jump());
        }

        /// <summary>
        /// Sets isEnd so Execute starts no more turns, then waits for the UI end sequence. If wcUi
        /// exists, it shows and restarts that UI and destroys this object. Otherwise it loads
        /// JumpUrl and returns without destroying anything.
        /// </summary>
        IEnumerator Jump()
        {
            isEnd = true;

            WarshipCombatBattleManager.Instance.wcUiManager.Load();
            yield return StartCoroutine(WarshipCombatBattleManager.Instance.wcUiManager.GameEnd());

            if (WarshipCombatBattleManager.Instance.wcUi != null)
            {
                WarshipCombatBattleManager.Instance.wcUi.transform.parent.gameObject.SetActive(true);
                WarshipCombatBattleManager.Instance.wcUi.startUi();
            }
            else
            {

                Controller.LoadUrl(WarshipCombatBattleManager.Instance.wcParams.JumpUrl);
                yield break;

            }
            Destroy(transform.gameObject);

        }
        public void GameStart()
        {
            WarshipCombatBattleSound.Play("se_event_join_me_univ");
            WarshipCombatBattleManager.Instance.wcUiManager.GameStart();
            
            foreach(KeyValuePair<int, WarshipCombatPlayer> p in playerDic)
            {
                p.Value.GameStart();
            }

            // Runs before isGameStart is set, so the first turn starts here and not in Update.
            Execute();

            isGameStart = true;
        }
    }
}
