/*
 * Holds one slot's ability parameters in deck editing. Each Initialize compares the new level with
 * the level previously recorded for the same card serial to decide whether the slot plays the
 * level-max animation. DeckEditAbilityManager builds that serial-to-level map from its slots
 * before clearing them, then passes it to each slot. GetNotEnoughRace reads the stored parameters
 * to list the races whose summed value is below the threshold for the current level.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalvabex.DeckEdit
{
    /// <summary>
    /// アビリティ領域
    /// </summary>
    public class DeckEditAbility : MonoBehaviour
    {
        /// <summary>アビリティのパラメーターたち</summary>
        public DeckEditDeckManager.AbilityParams? AbilityParams;

        /// <summary>
        /// One shortfall entry: the race index, its current summed value, and the threshold needed
        /// at the current level.
        /// </summary>
        public  struct RaceSet
        {
            public int Race;
            public float Value;
            public float TargetValue;

            public RaceSet(int race, float value, float target)
            {
                Race = race;
                Value = value;
                TargetValue = target;
            }
        }

        /// <summary>
        /// 初期化動作
        /// </summary>
        /// <param name="abilityParams">Ability parameters.</param>
        public void Initialize(DeckEditDeckManager.AbilityParams abilityParams, Dictionary<string, int> oldAbilityList)
        {
            AbilityParams = abilityParams;

            // With no earlier levels, the parameters are stored but no animation flag is set.
            if (oldAbilityList == null)
            {
                return;
            }

            //Lvの比較
            if(!AbilityParams.HasValue)
            {
                return;
            }

            //targetを検索
            int oldLv = -1;

            // Linear search by card serial. oldLv stays -1 for a card that was not in any slot
            // before, so any non-negative new level counts as a rise.
            foreach (var target in oldAbilityList)
            {
                if (target.Key == abilityParams.Card.Serial)
                {
                    oldLv = target.Value;
                    break;
                }
            }

            Debug.Log("LV COMPARE abilityname : " + abilityParams.Card.AbilityName + ", old : " + oldLv + ", new : " + abilityParams.Lv);

            // Example: a support card now at Lv 1 that had Lv 0, or that is newly placed (oldLv
            // -1), gets the flag; any other case goes to the second test.
            if( abilityParams.Card.CheckBitFlag(DeckEditCard.BitFlag.SupportCard) &&
                abilityParams.Lv > oldLv )
            {
                // Lvが増えてる「and」支援カードだったら
                abilityParams.IsLvMaxAnimation = true;
                // AbilityParams is a nullable struct, so the flag set on the local copy must be
                // stored back or it is lost.
                AbilityParams = abilityParams;
                Debug.Log("LV MAX ANIMATION ! " + abilityParams.Card.AbilityName);
            }
            else if( abilityParams.Lv >= abilityParams.Card.AbilityThresholds.Length &&
                     oldLv < abilityParams.Card.AbilityThresholds.Length ) 
            {
                // （支援カードで）Lvの概念がなくなった時、Lv強調する
                abilityParams.IsLvMaxAnimation = true;
                // Example: with three thresholds, old Lv 2 and new Lv 3 sets the flag, while old
                // Lv 3 and new Lv 3 does not. The copy is stored back for the same reason as
                // above.
                AbilityParams = abilityParams;
                Debug.Log("LV MAX ANIMATION ! " + abilityParams.Card.AbilityName);
            }
        }


        /// <summary>
        /// しきい値に足りていない種族を取得する
        /// </summary>
        /// <returns>RaceSet</returns>
        public List<RaceSet> GetNotEnoughRace()
        {
            var notEnoughRace = new List<RaceSet>();

            if (!AbilityParams.HasValue)
            {
                return notEnoughRace;
            }

            // RaceSumValue is indexed by race, and races not named in the card's AbilityRaceData
            // are skipped.
            for (int i = 0; i < AbilityParams.Value.RaceSumValue.Length; i++)
            {
                if (!DeckEditUtil.IsContainRaceIndex(AbilityParams.Value.Card.AbilityRaceData, i))
                {
                    continue;
                }
                // A level at or past the end of AbilityThresholds has no threshold to reach, so no
                // race is reported.
                if (AbilityParams.Value.Card.AbilityThresholds.Length <= AbilityParams.Value.Lv) {
                    continue;
                }
                // Example: at Lv 1 with thresholds [10, 20, 30] the threshold is 20, so a race
                // summing to 15 yields RaceSet(i, 15, 20), while one at exactly 20 is not
                // reported.
                if (AbilityParams.Value.Card.AbilityThresholds [AbilityParams.Value.Lv] > AbilityParams.Value.RaceSumValue [i])
                {
                    var raceSet = new RaceSet(i, AbilityParams.Value.RaceSumValue[i], AbilityParams.Value.Card.AbilityThresholds[AbilityParams.Value.Lv]);
                    notEnoughRace.Add(raceSet);
                }
            }

            return notEnoughRace;
        }

        public void Clear()
        {
            // After Clear, GetNotEnoughRace returns an empty list, and the manager skips this slot
            // when it collects old levels.
            AbilityParams = null;
        }

    }
}
