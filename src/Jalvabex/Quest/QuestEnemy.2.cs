/*
 * Drives the enemy side automatically. Once play starts, it deals one card every IntervalTime
 * seconds into the row its tactic picks, and it mirrors its life to the quest UI.
 */
using UnityEngine;
using System.Collections;

namespace JALVABEX.Quest
{
    public class QuestEnemy : QuestCharacter
    {
        [SerializeField] private Transform transformAnchorVehicle;

        public override float Life
        {
            set
            {
                // The first assignment, made while DefaultLife is still unset, also sets the UI's
                // maximum.
                if (DefaultLife <= 0)
                {
                    QuestUIManager.LifeEnemyMax = value;
                }

                base.Life = QuestUIManager.LifeEnemy = value;
            }
            get
            {
                return base.Life;
            }
        }

        public float InitialIntervalTime
        {
            get;
            set;
        }


        // Use this for initialization
        IEnumerator Start()
        {
            yield return StartCoroutine(base.Start());

            // Pre-loading ElapsedTime makes the first deal happen InitialIntervalTime seconds
            // after setup; for example, an interval of 3 and an initial interval of 1 start the
            // timer at 2.
            ElapsedTime = IntervalTime - InitialIntervalTime;
        }

        // Update is called once per frame
        void Update()
        {
            if (!IsInitialized)
            {
                return;
            }

            if (QuestManager.GameState != QuestManager.GameStateType.Playing)
            {
                return;
            }

            if (ElapsedTime >= IntervalTime) // カードを配る
            {
                int row = DetermineRow();
                // -1 means no open row, so nothing is dealt.
                if (row >= 0)
                {
                    QuestCard card = DrawCard();
                    if ((card != null) && Stage.Put(card, row))
                    {
                        if (card.IsVehicleCard)
                        {
                            card.PlayCardAnimation("PutVehicle", 0);
                            // A vehicle card is moved straight to the vehicle anchor's position.
                            card.SetTargetPositionImmediately(transformAnchorVehicle.position);
                        }
                        else
                        {
                            card.PlayCardAnimation("Show", 0);
                        }
                    }
                }

                // The timer resets even when no card was placed, so a blocked board or an
                // unfinished card animation waits a full interval.
                ElapsedTime = 0;
            }

            ElapsedTime += Time.deltaTime;
        }
    }
}
