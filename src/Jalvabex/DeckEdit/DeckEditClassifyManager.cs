/*
 * Applies the card type, filter, sort and race toggles to the card list built by
 * DeckEditCardManager. ExecuteProcess reads the first selected toggle of each group, saves the
 * sort choice, moves every card into a hidden container and takes the chosen type's list.
 * Character lists then pass through the side or skill filter and the race mask. The result is
 * sorted into a copy and reparented, in order, under the visible content. After that the UI
 * summary is updated and, one frame later, the card manager is told to load images. Initialize
 * restores the saved sort and any race mask given in the parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.DeckEdit
{
    public class DeckEditClassifyManager : MonoBehaviour
    {
        /// <summary>
        /// Filter types shown in support mode when the parameters supply no list of their own.
        /// </summary>
        public List<FilterType> DefaultSupportFilterTypeList;

        public GridLayoutGroup FilterOtherLayoutGroup;

        /// <summary>
        /// Each toggle array is read by the matching enum value as its index, so the array order
        /// must follow the enum order.
        /// </summary>
        [SerializeField]
        private Toggle[] cardTypeToggles;

        [SerializeField]
        private Toggle[] filterToggles;

        [SerializeField]
        private Toggle[] sortToggles;

        [SerializeField]
        private Toggle[] raceToggles;

        /// <summary>
        /// And requires a card to have every selected race, while Or requires any one of them. With
        /// neither on, FilterRace returns no cards.
        /// </summary>
        [SerializeField]
        private Toggle raceLogicToggleAnd;

        [SerializeField]
        private Toggle raceLogicToggleOr;

        [SerializeField]
        public RectTransform cardListContentRectTr;

        /// <summary>
        /// Holds the cards left out of the current result, so only matching cards stay under the
        /// visible content.
        /// </summary>
        [SerializeField]
        public RectTransform invisibleRectTr;





        /// <summary>
        /// Length is only a count and has no filter case, so Filter returns an empty list for it.
        /// </summary>
        public enum FilterType
        {
            All,
            Light,
            Dark,
            Neutral,
            Skill,
            S_Range,
            M_L_Range,
            Healer_Mechanic,
            EventPower,
            SupportAbility,
            Length
        };

        /// <summary>
        /// Each value is the index of its sort toggle and is the number SystemData stores; Length
        /// bounds that stored value.
        /// </summary>
        public enum SortType
        {
            Recent,
            Lv_Desc, Lv_Asc,
            Atk_Desc, Atk_Asc,
            Def_Desc, Def_Asc,
            Cost_Desc, Cost_Asc,
            Rarity_Desc, Rarity_Asc,
            SkillLv_Desc, SkillLv_Asc,
            CardName_Desc, CardName_Asc,
            SkillName_Desc, SkillName_Asc,
            Acc_Desc, Acc_Asc,
            Eva_Desc, Eva_Asc,
            Length
        };

        /// <summary>
        /// A valid_race parameter above zero pre-selects races with Or logic. Zero or less leaves
        /// the race toggles as they are.
        /// </summary>
        public void Initialize()
        {
            int toggleNum = Core.SystemData.GetDeckSortStatus();
            // A stored value of Length or more is not a sort type, so it falls back to Recent.
            if (toggleNum >= (int)SortType.Length)
                toggleNum = (int)SortType.Recent;
            sortToggles[toggleNum].isOn = true;

            IDictionary dic = DeckEditManager.Instance.Params.VariableDic;

            long validRace = 0;
            DeckEditUtil.SetLongParams(ref validRace, "valid_race");

            if (validRace > 0)
            {
                SetRaceTypeToggle(validRace, true);
            }
        }

        /// <summary>
        /// Runs as a coroutine so the image load can be requested a frame after the cards are
        /// moved.
        /// </summary>
        public void Execute()
        {
            StartCoroutine(ExecuteProcess());
        }

        /// <summary>
        /// Values past the end of the toggle array are ignored.
        /// </summary>
        public void SetCardTypeToggle(DeckEditCardManager.CardType cardType)
        {
            if ((int)cardType >= cardTypeToggles.Length)
                return;

            cardTypeToggles[(int)cardType].isOn = true;
        }

        public void SetFilterTypeToggle(FilterType filterType)
        {
            if ((int)filterType >= filterToggles.Length)
                return;

            filterToggles[(int)filterType].isOn = true;
        }

        /// <summary>
        /// Shows only the filter toggles listed for support mode: the parameter list if it has
        /// entries, otherwise the default list. Toggle i stands for FilterType i. Visible toggles
        /// whose parent's name contains "Other" are counted. The other-filter grid gets 130-wide
        /// cells for an even count and 280-wide cells for an odd one; for example, 3 visible gives
        /// 280, and 2 or 0 give 130.
        /// </summary>
        public void SetUiFilterSupport()
        {
            int cellSizeTemp = 280;
            int cellSizeTempOther = 130;
            int index = 0;
            int otherCount = 0;
            List<FilterType> tempList = DefaultSupportFilterTypeList;
            if (DeckEditManager.Instance.Params.SupportFilterTypeList.Count > 0)
            {
                tempList = DeckEditManager.Instance.Params.SupportFilterTypeList;
            }

            foreach (Toggle toggle in filterToggles)
            {
                if (tempList.Contains((FilterType)index))
                {
                    toggle.gameObject.SetActive(true);
                    if (toggle.transform.parent.name.Contains("Other"))
                    {
                        otherCount++;
                    }
                }
                else
                {
                    toggle.gameObject.SetActive(false);
                }
                index++;
            }
            Debug.Log("<color=lime>SetUiFilterSupport count : " + otherCount + "</color>");
            if (otherCount % 2 == 0)
            {
                FilterOtherLayoutGroup.cellSize = new Vector2(cellSizeTempOther, FilterOtherLayoutGroup.cellSize.y);
            }
            else
            {
                FilterOtherLayoutGroup.cellSize = new Vector2(cellSizeTemp, FilterOtherLayoutGroup.cellSize.y);
            }
        }

        /// <summary>
        /// Formation mode shows every filter toggle and always uses the 130-wide cells.
        /// </summary>
        public void SetUiFilterFormation()
        {
            int cellSizeTemp = 130;

            foreach (Toggle toggle in filterToggles)
            {
                toggle.gameObject.SetActive(true);
            }

            FilterOtherLayoutGroup.cellSize = new Vector2(cellSizeTemp, FilterOtherLayoutGroup.cellSize.y);

        }

        /// <summary>
        /// Shows every filter toggle again without changing the cell size.
        /// </summary>
        public void ResetUi()
        {
            foreach (Toggle toggle in filterToggles)
            {
                toggle.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Bit i of raceType sets toggle i, for at most 32 toggles. For example, raceType 5 (bits 0
        /// and 2) turns toggles 0 and 2 on and turns every other checked toggle off. With isOr
        /// false, the And/Or toggles keep their state. A raceType of zero or less changes nothing.
        /// </summary>
        public void SetRaceTypeToggle(long raceType, bool isOr = true)
        {
            if (raceType > 0)
            {
                for (int i = 0; i < 32 && i < raceToggles.Length; i++)
                {
                    int shift = 1 << i;

                    long temp = raceType & shift;

                    if (temp == 0)
                    {
                        raceToggles[i].isOn = false;
                    }
                    else
                    {
                        raceToggles[i].isOn = true;
                    }
                }

                if (isOr)
                {
                    raceLogicToggleOr.isOn = true;
                }
            }
        }

        /// <summary>
        /// Writes the index of the first toggle that is on into toggleNum[index]. If none is on,
        /// the slot keeps its previous value, which is 0 in ExecuteProcess.
        /// </summary>
        private void GetToggleNum(Toggle[] toggles, ref int[] toggleNum, int index)
        {
            for (int i = 0; i < toggles.Length; i++)
            {
                if (toggles[i].isOn)
                {
                    toggleNum[index] = i;
                    break;
                }
            }
        }

        private IEnumerator ExecuteProcess()
        {
            Debug.Log("SORT EXE ", this);
            // Slots 0 to 2 hold the card type, filter and sort indexes.
            int[] toggleNum = { 0, 0, 0, 0 };

            GetToggleNum(cardTypeToggles, ref toggleNum, 0);
            GetToggleNum(filterToggles, ref toggleNum, 1);
            GetToggleNum(sortToggles, ref toggleNum, 2);


            // The sort index saved here is what Initialize reads back later.
            Core.SystemData.SetDeckSortStatus(toggleNum[2]);
            Debug.Log("toggleNum : " + toggleNum[0] + " " + toggleNum[1] + " " + toggleNum[2]);

            // Every card is moved to the hidden container first, so cards of other types, and
            // cards filtered out, do not stay visible.
            foreach (KeyValuePair<DeckEditCardManager.CardType, List<DeckEditCard>> CardListElement in DeckEditManager.Instance.CardManager.CardDic)
            {
                foreach (DeckEditCard cardTemp in CardListElement.Value)
                {
                    cardTemp.transform.SetParent(invisibleRectTr);
                }
            }

            // Filter and race apply only to characters; stack and vehicle lists go straight to
            // sorting.
            List<DeckEditCard> listTemp = DeckEditManager.Instance.CardManager.CardDic[(DeckEditCardManager.CardType)toggleNum[0]];
            if (listTemp != null && toggleNum[0] == (int)DeckEditCardManager.CardType.Character)
            {
                // With the All filter the list is the CardDic list itself. FilterRace and Sort
                // both build new lists, so CardDic is never reordered.
                listTemp = Filter((FilterType)toggleNum[1], listTemp);
                listTemp = FilterRace(listTemp);
            }

            if (listTemp != null)
            {
                listTemp = Sort((SortType)toggleNum[2], listTemp);
            }

            if (listTemp != null)
            {
                foreach (DeckEditCard cardTemp in listTemp)
                {
                    // SetParent appends each card as the last child, so the children follow the
                    // list's order.
                    cardTemp.transform.SetParent(cardListContentRectTr);
                    cardTemp.gameObject.SetActive(true);
                    cardTemp.transform.SetSiblingIndex(listTemp.Count - 1);
                }
            }
            DeckEditManager.Instance.UiManager.UpdateSortInfo(listTemp, (DeckEditCardManager.CardType)toggleNum[0], (FilterType)toggleNum[1], (SortType)toggleNum[2]);
            // Waits one frame, then forces an image pass so CheckCardImage loads images for the
            // new child order.
            yield return 0;
            DeckEditManager.Instance.CardManager.SetCardImage();
        }

        /// <summary>
        /// Reacts only to a toggle turning on. In a Unity toggle group the toggle being switched
        /// off also raises the event, so without this check one change would sort twice.
        /// </summary>
        public void SortWithToggle(bool isOn)
        {
            if (!isOn) return;

            DeckEditManager.Instance.UiManager.SortWithToggle();

            Execute();
        }

        /// <summary>
        /// Sets every race toggle to the same state without changing the And/Or choice.
        /// </summary>
        public void SelectRaceAll(bool isSelect)
        {
            for (int i = 0; i < raceToggles.Length; i++)
            {
                raceToggles[i].isOn = isSelect;
            }
        }

        /// <summary>
        /// Keeps the cards that match one criterion and returns them in a new list, except for All,
        /// which returns the input list unchanged. Skill keeps any nonzero skill level, and
        /// M_L_Range keeps every range other than Short. Healer_Mechanic keeps cards whose
        /// ExAtkText contains HEA or REP, matched case-sensitively. A value with no case, such as
        /// Length, returns an empty list.
        /// </summary>
        private List<DeckEditCard> Filter(FilterType filter, List<DeckEditCard> cardList)
        {
            if (cardList == null)
                return null;

            List<DeckEditCard> resultList = new List<DeckEditCard>();
            switch (filter)
            {
                case FilterType.All:
                    resultList = cardList;
                    break;
                case FilterType.Light:
                    foreach (DeckEditCard cardTemp in cardList)
                    {
                        if (cardTemp.SideData == DeckEditCard.Side.Light)
                            resultList.Add(cardTemp);
                    }
                    break;
                case FilterType.Dark:
                    foreach (DeckEditCard cardTemp in cardList)
                    {
                        if (cardTemp.SideData == DeckEditCard.Side.Dark)
                            resultList.Add(cardTemp);
                    }
                    break;
                case FilterType.Neutral:
                    foreach (DeckEditCard cardTemp in cardList)
                    {
                        if (cardTemp.SideData == DeckEditCard.Side.Neutral)
                            resultList.Add(cardTemp);
                    }
                    break;
                case FilterType.Skill:
                    foreach (DeckEditCard cardTemp in cardList)
                    {
                        if (cardTemp.SkillLvl != 0)
                            resultList.Add(cardTemp);
                    }
                    break;
                case FilterType.S_Range:
                    foreach (DeckEditCard cardTemp in cardList)
                    {
                        if (cardTemp.Range == DeckEditCard.RangeType.Short)
                            resultList.Add(cardTemp);
                    }
                    break;
                case FilterType.M_L_Range:
                    foreach (DeckEditCard cardTemp in cardList)
                    {
                        if (cardTemp.Range != DeckEditCard.RangeType.Short)
                            resultList.Add(cardTemp);
                    }
                    break;
                case FilterType.Healer_Mechanic:
                    foreach (DeckEditCard cardTemp in cardList)
                    {
                        if (!string.IsNullOrEmpty(cardTemp.ExAtkText))
                        {
                            if (cardTemp.ExAtkText.Contains("HEA") || cardTemp.ExAtkText.Contains("REP"))
                                resultList.Add(cardTemp);
                        }
                    }
                    break;
                case FilterType.EventPower:
                    foreach (DeckEditCard cardTemp in cardList)
                    {
                        if (cardTemp.CheckBitFlag(DeckEditCard.BitFlag.Event))
                        {
                            resultList.Add(cardTemp);
                        }
                    }
                    break;
                case FilterType.SupportAbility:
                    foreach (DeckEditCard cardTemp in cardList)
                    {
                        if (cardTemp.CheckBitFlag(DeckEditCard.BitFlag.SupportAbility))
                        {
                            resultList.Add(cardTemp);
                        }
                    }
                    break;
            }

            return resultList;
        }

        /// <summary>
        /// Builds a bit mask with bit i set for each race toggle i that is on, then filters with
        /// And or Or logic.
        /// </summary>
        private List<DeckEditCard> FilterRace(List<DeckEditCard> cardList)
        {
            if (cardList == null)
                return null;

            long tempRace = 0;
            List<DeckEditCard> resultList = new List<DeckEditCard>();

            for (int i = 0; i < raceToggles.Length; i++)
            {
                if (!raceToggles[i].isOn)
                    continue;

                tempRace |= 1L << (i % 64);
            }

            // In support deck mode, when every race toggle is on, the bit just above the toggles
            // is also set. For example, with 8 toggles all on, the mask 255 becomes 511.
            if (DeckEditManager.Instance.Params.SupportDeckEditMode)
            {
                Debug.Log("race count " + DeckEditUtil.GetRaceCount(tempRace) + ", race " + tempRace);
                if (DeckEditUtil.GetRaceCount(tempRace) >= raceToggles.Length)
                {
                    Debug.Log("support22 race  " + tempRace);
                    tempRace |= 1L << (raceToggles.Length % 64);
                    Debug.Log("support race  " + tempRace);
                }
            }

            foreach (DeckEditCard cardTemp in cardList)
            {
                // Under And, race & mask can only contain mask bits, so while the mask is
                // non-negative it reaches the mask only when the card has every bit. With no races
                // selected the mask is 0, so And keeps every card and Or keeps none.
                if (raceLogicToggleAnd.isOn)
                {
                    if ((cardTemp.RaceData & tempRace) >= tempRace)
                    {
                        resultList.Add(cardTemp);
                    }
                }
                else if (raceLogicToggleOr.isOn)
                {
                    if ((cardTemp.RaceData & tempRace) > 0)
                    {
                        resultList.Add(cardTemp);
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// Sorts a copy, so Recent keeps the order of the incoming list, which for All is the
        /// creation order. Numeric cases compare by subtraction, a minus b for Asc. List.Sort is
        /// not stable, so cards with equal values may not keep their incoming order.
        /// </summary>
        private List<DeckEditCard> Sort(SortType sort, List<DeckEditCard> cardList)
        {
            if (cardList == null)
                return null;

            List<DeckEditCard> resultList = null;
            resultList = new List<DeckEditCard>(cardList);

            switch (sort)
            {
                case SortType.Recent:
                    break;
                case SortType.Lv_Asc:
                    resultList.Sort((DeckEditCard a, DeckEditCard b) =>
                    {
                        return (a.Lvl - b.Lvl);
                    });
                    break;
                case SortType.Lv_Desc:
                    resultList.Sort((DeckEditCard a, DeckEditCard b) =>
                    {
                        return (b.Lvl - a.Lvl);
                    });
                    break;
                case SortType.Atk_Asc:
                    resultList.Sort((DeckEditCard a, DeckEditCard b) =>
                    {
                        return (a.Atk - b.Atk);
                    });
                    break;
                case SortType.Atk_Desc:
                    resultList.Sort((DeckEditCard a, DeckEditCard b) =>
                    {
                        return (b.Atk - a.Atk);
                    });
                    break;
                case SortType.Acc_Asc:
                    resultList.Sort((DeckEditCard a, DeckEditCard b) =>
                    {
                        return (a.Acc - b.Acc);
                    });
                    break;
                case SortType.Acc_Desc:
                    resultList.Sort((DeckEditCard a, DeckEditCard b) =>
                    {
                        return (b.Acc - a.Acc);
                    });
                    break;
                case SortType.Eva_Asc:
                    resultList.Sort((DeckEditCard a, DeckEditCard b) =>
                    {
                        return (a.Eva - b.Eva);
                    });
                    break;
                case SortType.Eva_Desc:
                    resultList.Sort((DeckEditCard a, DeckEditCard b) =>
                    {
                        return (b.Eva - a.Eva);
                    });
                    break;
                case SortType.Def_Asc:
                    resultList.Sort((DeckEditCard a, DeckEditCard b) =>
                    {
                        return (a.Def - b.Def);
                    });
                    break;
                case SortType.Def_Desc:
                    Debug.LogError("DEF DESC");
                    resultList.Sort((DeckEditCard a, DeckEditCard b) =>
                    {
                        return (b.Def - a.Def);
                    });
                    break;
                case SortType.Cost_Asc:
                    resultList.Sort((DeckEditCard a, DeckEditCard b) =>
                    {
                        return (a.Cost - b.Cost);
                    });
                    break;
                case SortType.Cost_Desc:
                    resultList.Sort((DeckEditCard a, DeckEditCard b) =>
                    {
                        return (b.Cost - a.Cost);
                    });
                    break;
                case SortType.Rarity_Asc:
                    resultList.Sort((DeckEditCard a, DeckEditCard b) =>
                    {
                        return (a.Rarity - b.Rarity);
                    });
                    break;
                case SortType.Rarity_Desc:
                    resultList.Sort((DeckEditCard a, DeckEditCard b) =>
                    {
                        return (b.Rarity - a.Rarity);
                    });
                    break;
                case SortType.SkillLv_Asc:
                    resultList.Sort((DeckEditCard a, DeckEditCard b) =>
                    {
                        return (a.SkillLvl - b.SkillLvl);
                    });
                    break;
                case SortType.SkillLv_Desc:
                    resultList.Sort((DeckEditCard a, DeckEditCard b) =>
                    {
                        return (b.SkillLvl - a.SkillLvl);
                    });
                    break;
                // The name cases pass b before a for Asc. As a result, Asc yields the reverse of
                // string.Compare order and Desc yields the forward order.
                case SortType.SkillName_Asc:
                    resultList.Sort((DeckEditCard a, DeckEditCard b) =>
                    {
                        return CompareString(b.SkillName, a.SkillName);
                    });
                    break;
                case SortType.SkillName_Desc:
                    resultList.Sort((DeckEditCard a, DeckEditCard b) =>
                    {
                        return CompareString(a.SkillName, b.SkillName);
                    });
                    break;
                case SortType.CardName_Asc:
                    resultList.Sort((DeckEditCard a, DeckEditCard b) =>
                    {
                        return CompareString(b.Name, a.Name);
                    });
                    break;
                case SortType.CardName_Desc:
                    resultList.Sort((DeckEditCard a, DeckEditCard b) =>
                    {
                        return CompareString(a.Name, b.Name);
                    });
                    break;
                default:
                    break;
            }

            return resultList;
        }

        /// <summary>
        /// Uses the current culture's string comparison, and a null name sorts before any non-null
        /// one.
        /// </summary>
        private int CompareString(string a, string b)
        {
            int result = string.Compare(a, b);
            return result;
        }
    }
}
