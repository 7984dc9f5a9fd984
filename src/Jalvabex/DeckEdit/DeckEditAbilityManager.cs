/*
 * Owns a fixed list of ability slots and refills them from new parameters, keeping each card
 * serial's previous level so that a slot can tell whether its level rose. Initialize must run
 * before UpdateList, which clears and refills OldAbilityDic.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalvabex.DeckEdit
{


    /// <summary>
    /// アビリティ本体。
    /// </summary>
    public class DeckEditAbilityManager : MonoBehaviour{
        /// <summary>アビリティのリスト</summary>
        public List<DeckEditAbility> AbilityList;

        /// <summary>
        /// Dictionary<Serial, Lv>
        /// </summary>
        public Dictionary<string, int> OldAbilityDic;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            OldAbilityDic = new Dictionary<string, int>();
        }

        /// <summary>
        /// Updates the list.
        /// </summary>
        /// <param name="abilityParamsDic">リストデータ</param>
        public void UpdateList(Dictionary<int, DeckEditDeckManager.AbilityParams> abilityParamsDic)
        {
            OldAbilityDic.Clear();

            //OldAbility用のデータを保持
            foreach (var old in AbilityList)
            {
                // Empty slots are skipped. Card serials must be unique across slots, because
                // Dictionary.Add throws on a repeated key.
                if (! old.AbilityParams.HasValue)
                {
                    continue;
                }
                OldAbilityDic.Add(old.AbilityParams.Value.Card.Serial, old.AbilityParams.Value.Lv);
            }
            

            // Slots are cleared only after their old levels are copied, since Clear drops the
            // parameters read above.
            foreach (var item in AbilityList)
            {
                item.Clear();
            }

            int index = 0;
            // Entries go to slots in the dictionary's enumeration order, not sorted by the int
            // key. Entries beyond the slot count are dropped, and slots beyond the entry count
            // stay cleared.
            foreach (var abp in abilityParamsDic ){
                if (AbilityList.Count <= index)
                {
                    break;
                }

                AbilityList[index].Initialize(abp.Value, OldAbilityDic);
                index++;
            }

        }

        /// <summary>
        /// Gets the ability parameters.
        /// </summary>
        /// <returns>アビリティパラメータ.</returns>
        /// <param name="index">Index.</param>
        public DeckEditDeckManager.AbilityParams? GetAbilityParams(int index)
        {
            // An index at or above the slot count returns null, and so does a cleared slot.
            if (index >= AbilityList.Count)
            {
                return null;
            }
            return AbilityList[index].AbilityParams;
        }
    }
}
