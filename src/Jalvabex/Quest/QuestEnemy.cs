/* Enemy.cs
 * 
 * Revision History:
 *  2014/12/15 Ver.1.0.0
 */

using System.Collections;
using System.Collections.Generic;
using Jalvabex.Quest.Weapon;
using UnityEngine;

namespace Jalvabex.Quest
{
    /// <summary>
    /// Enemy side of the battle. Once initialised, and while the game is Playing, it places cards
    /// each frame, either from the enemy scenario when that is enabled or by drawing the top card
    /// on a fixed interval.
    /// </summary>
    public class QuestEnemy : QuestCharacter
    {
        [SerializeField]
        private Transform transformAnchorVehicle;

        #region For Quest EnemyScenario

        /// <summary>
        /// Finishes a card that was just put on the stage: vehicle cards play PutVehicle and jump
        /// to the vehicle anchor, and other cards play Show at once.
        /// </summary>
        private void putCardPostProcess(QuestCard card)
        {
            if (card == null) return;

            if (card.IsVehicleCard)
            {
                card.PlayCardAnimation("PutVehicle", 0.0f);
                card.SetTargetPositionImmediately(transformAnchorVehicle.position);
            }
            else
            {
                // 敵カードを出したらすぐアクティブする
                card.PlayCardAnimation("Show", 0.0f);
            }
        }
        #endregion

        protected override void resumePlayLoadData()
        {
            if (QuestGameManager.Instance.ResumePlay.ReflectEnemyResumeData(null))
            {

            }
        }

        #region Life

        public override float Life
        {
            get
            {
                return base.Life;
            }
            set
            {
                // While DefaultLife is not positive, each value set also becomes the UI maximum.
                if (DefaultLife <= 0)
                {
                    QuestGameUIManager.LifeEnemyMax = value;
                }

                float life = value;

                QuestGameUIManager.LifeEnemy = life;

                base.Life = life;

                // Every change is logged with the life rounded to one decimal; for example, 12.34
                // is sent as "12.3".
                QuestGameManager.Instance.PlayLog.Pool(QuestPlayLog.LogLevel.Life, new Dictionary<string, string>() {
                    { "i", "le" },
                    { "l", base.Life.ToString("f1") }
                });
            }
        }

        #endregion

        #region IntervalTime

        public float InitialIntervalTime
        {
            get;
            set;
        }

        #endregion

        private IEnumerator Start()
        {
            yield return StartCoroutine(base.Start());
            // Starts the interval clock part-way, so the first card comes after
            // InitialIntervalTime. IntervalTime 5 and InitialIntervalTime 2 give ElapsedTime 3,
            // which reaches 5 two seconds later.
            ElapsedTime = IntervalTime - InitialIntervalTime;
        }

        void Update()
        {
            if (!IsInitialized) return;

            if (QuestGameManager.Instance.GameState != QuestGameManager.GameStateType.Playing) return;

            if (QuestGameManager.Instance.EnemyScenario.Enable)
            {
                var putCardsList = new List<QuestCard>();
                // Progress clears the list and fills it with the cards placed this frame.
                QuestGameManager.Instance.EnemyScenario.Progress(Time.deltaTime, putCardsList);

                foreach (var card in putCardsList)
                {
                    putCardPostProcess(card);
                }
            }
            else
            {
                if (ElapsedTime >= IntervalTime)
                {
                    int row = DetermineRow();
                    if (row >= 0)
                    {
                        var card = DrawCard(0);
                        if (card != null && QuestGameManager.Instance.Stage.Put(card, row))
                        {
                            putCardPostProcess(card);
                        }
                    }

                    // Reset even when no row is chosen or the put fails, so there is one attempt
                    // per interval.
                    ElapsedTime = 0;
                }
            }

            ElapsedTime += Time.deltaTime;
        }
    }
}
