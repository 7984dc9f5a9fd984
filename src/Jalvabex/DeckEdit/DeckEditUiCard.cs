/*
 * Fills a deck-editor card detail panel from a DeckEditCard, and from a placed DeckEditBlock when
 * one is given, then wires the panel's remove and stack buttons. Initialize sets the fixed labels
 * from string keys, while AssignCommonParams copies card values into the value texts, turns the
 * race bit mask into icons and computes starting stock and stack counts. The stack buttons move
 * units between StockIntValue and StackIntValue, and UpdateStackButton rescales the shown stats
 * and button states after each move. CloseProcess writes the counts back to the selected card and
 * block when the edit pattern is FromDeck, recalculates deck totals and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Jalvabex.DeckEdit
{
    public class DeckEditUiCard : MonoBehaviour
    {
        public Animator InfoAnim;

        public RectTransform ScrollContent;

        [Header("Data")]

        [Space(20)]
        public Image CardImage;
        public Image RarityImage;
        public Text Rarity;
        public Text EvolveValue;
        public Text Race;
        /// <summary>
        /// Icon slots filled in order by SetRaceImage, one per set bit of the card's race mask;
        /// slots without a bit stay disabled.
        /// </summary>
        public Image[] RaceImages;
        public Text Name;
        public Text Lvl;
        public Text LvlValue;
        public Text Cost;
        public Text CostValue;
        public Text Range;
        public Text RangeValue;
        public Text Atk;
        public Text AtkValue;
        public Text Def;
        public Text DefValue;
        public Text Acc;
        public Text AccValue;
        public Text Eva;
        public Text EvaValue;
        public Text Hp;
        public Text HpValue;
        public Text Action;
        public Text ActionValue;
        public Text AtkPtn;
        public Text AtkPtnValue;
        public Text SkillName;
        public Text SkillNameValue;
        public Text SkillText;
        public Text SkillLvl;
        public Text SkillLvlValue;
        public Text AbilityName;
        public Text AbilityNameValue;
        public Text AbilityText;
        public Text Attribute;
        public GameObject LeaderObj;
        public GameObject EventPowerObj;
        public GameObject PilotObj;
        public GameObject SpinnerObj;

        public Text Durability;
        public Text DurabilityValue;
        public Text XSize;
        public Text XSizeValue;
        public Text YSize;
        public Text YSizeValue;

        [Space(20)]
        [Header("Stack")]
        public Text StockName;
        public Text StockValue;
        public Text StackValue;
        /// <summary>
        /// Units still free to add, starting from owned minus in-field units; changed by the stack
        /// buttons and read back by CloseProcess.
        /// </summary>
        public int StockIntValue;
        /// <summary>
        /// Units on the current block; UpdateStackButton multiplies HP, ATK and DEF by it and
        /// passes it to the accuracy and cost calculations.
        /// </summary>
        public int StackIntValue;
        public Button ButtonStackPlus;
        public Button ButtonStackMinus;
        public Button ButtonStackMax;
        public Button ButtonRemove;
        public Text ButtonRemoveLabel;
        public Button ButtonClose;

        /// <summary>
        /// Size of the race index buffer and number of icon slots cleared, so at most this many
        /// race bits are shown.
        /// </summary>
        private static readonly int AttributeMax = 10;

        /// <summary>
        /// Sets only the label texts through DeckEditUtil string keys; the matching value texts are
        /// filled per card by AssignCommonParams.
        /// </summary>
        public void Initialize()
        {

            var variableDic = DeckEditManager.Instance.Params.VariableDic;

            DeckEditUtil.SetStringParams(ref Range, "range_text");
            DeckEditUtil.SetStringParams(ref Lvl, "lvl_text");
            DeckEditUtil.SetStringParams(ref Rarity, "rare_text");
            DeckEditUtil.SetStringParams(ref Cost, "cost_text");
            DeckEditUtil.SetStringParams(ref Hp, "hp_text");
            DeckEditUtil.SetStringParams(ref Atk, "atk_text");
            DeckEditUtil.SetStringParams(ref Def, "def_text");
            DeckEditUtil.SetStringParams(ref Acc, "acc_text");
            DeckEditUtil.SetStringParams(ref Eva, "eva_text");
            DeckEditUtil.SetStringParams(ref Action, "action_text");
            DeckEditUtil.SetStringParams(ref AtkPtn, "atk_ptn_text");
            DeckEditUtil.SetStringParams(ref SkillName, "skill_text");
            DeckEditUtil.SetStringParams(ref SkillLvl, "skill_lvl_text");
            DeckEditUtil.SetStringParams(ref AbilityName, "ability_text");
            DeckEditUtil.SetStringParams(ref Attribute, "attribute_text");
            DeckEditUtil.SetStringParams(ref Durability, "vehicle_durability_text");
            DeckEditUtil.SetStringParams(ref XSize, "vehicle_x_size_text");
            DeckEditUtil.SetStringParams(ref YSize, "vehicle_y_size_text");

            DeckEditUtil.SetStringParams(ref StockName, "stack_stock_text");

            DeckEditUtil.SetStringParams(ref ButtonRemoveLabel, "ui_detail_button_deck");

        }

        public void AssignCommonParams(DeckEditCard card, DeckEditBlock block = null)
        {

            //まずはStatus data から

            SetText(ref Name, card.Name);
            SetText(ref LvlValue, card.Lvl.ToString());
            SetText(ref CostValue, card.Cost.ToString());
            SetText(ref HpValue, card.Hp.ToString());
            SetText(ref AtkValue, card.Atk.ToString());
            SetText(ref DefValue, card.Def.ToString());
            SetText(ref AccValue, card.Acc.ToString());
            SetText(ref EvaValue, card.Eva.ToString());
            SetText(ref RangeValue, card.RangeFull);
            SetText(ref ActionValue, card.Action);
            SetText(ref AtkPtnValue, card.AtkPtn);
            SetText(ref SkillNameValue, card.SkillName);
            SetText(ref SkillText, card.SkillText);
            SetText(ref AbilityNameValue, card.AbilityName);
            SetText(ref AbilityText, card.AbilityText);

            // A skill level of zero is shown as blank rather than "0".
            if (card.SkillLvl != 0)
            {
                SetText(ref SkillLvlValue, card.SkillLvl.ToString());
            }
            else
            {
                SetText(ref SkillLvlValue, string.Empty);//string.Empty でブランクをセット
            }

            // Hides the parent row of the skill label when the card has no skill name; the null
            // checks let layouts without these labels skip the step.
            if (SkillName != null)
            {
                SkillName.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(card.SkillName) ? true : false);
            }
            if (AbilityName != null)
            {
                AbilityName.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(card.AbilityName) ? true : false);
            }

            var xy = card.GetCardSizeXY();

            SetText(ref XSizeValue, xy.x.ToString());
            SetText(ref YSizeValue, xy.y.ToString());
            SetText(ref DurabilityValue, card.Durability.ToString());

            // Stock is owned units not yet on the field, e.g. 5 owned with 2 in field gives 3.
            StockIntValue = card.StackHaveNum - card.StackInFieldNum;

            // Without a block, one unit moves from stock into the stack as a starting amount, so
            // stock 3 becomes stock 2 and stack 1, while stock 0 leaves both at 0. With a block,
            // the block's own StackNum is shown and stock stays as computed.
            if (block == null)
            {
                if (StockIntValue == 0)
                {
                    StackIntValue = 0;
                    SetText(ref StockValue, StockIntValue.ToString());
                }
                else
                {
                    StackIntValue = 1;
                    StockIntValue -= 1;
                    SetText(ref StockValue, StockIntValue.ToString());
                }

            }
            else
            {
                StackIntValue = block.StackNum;
                SetText(ref StockValue, StockIntValue.ToString());
            }

            SetText(ref StackValue, StackIntValue.ToString());

            card.LoadImage(block, this);

            SetRaceImage(card.RaceData);
            SetCardImage(card);

            // Runs after SetCardImage, so the block receives the placeholder sprite if the card
            // image has not finished loading.
            if (block != null)
            {
                block.SetCardImage(CardImage.sprite);
            }

            if (RarityImage != null)
            {
                // The rarity value is used directly as the index into the manager's rarity sprite
                // table.
                RarityImage.sprite = DeckEditManager.Instance.UiManager.RarityTexture[card.Rarity];
            }

            if (EvolveValue != null)
            {
                EvolveValue.text = card.EvolveText;
            }

   
            // Each marker object is shown only when the card has the matching bit flag.
            if (LeaderObj != null)
            {
                LeaderObj.SetActive(card.CheckBitFlag(DeckEditCard.BitFlag.Leader));
            }

            if (EventPowerObj != null)
            {
                EventPowerObj.SetActive(card.CheckBitFlag(DeckEditCard.BitFlag.Event));
            }

            if (PilotObj != null)
            {
                PilotObj.SetActive(card.CheckBitFlag(DeckEditCard.BitFlag.Pilot));
            }

            // Must come after the stack counts are set above, because the stack display and button
            // states read them.
            SetInfoButton(card, block);

        }

        /// <summary>
        /// Collects the positions of set bits, lowest first, into arr with -1 marking unused
        /// entries; for race 10 (bits 1 and 3) arr starts {1, 3, -1}, so Attribute_1 and
        /// Attribute_3 go into the first two icons. All icons are disabled first, then only the
        /// found ones are re-enabled.
        /// </summary>
        private void SetRaceImage(long race)
        {
            long[] arr = new long[AttributeMax];
            for (int i = 0; i < AttributeMax; i++)
            {
                arr[i] = -1;
            }

            int index = 0;
            for (int i = 0; i < 32; i++)
            {
                long bit = 1 << i;
                long result = race & bit;
                if (result > 0)
                {
                    arr[index++] = i;
                }

                // Stops once AttributeMax bits are found so arr is not written past its end.
                if (index == AttributeMax)
                {
                    break;
                }
            }

            for (int i = 0; i < AttributeMax; i++)
            {
                RaceImages[i].enabled = false;
            }

            for (int i = 0; i < arr.Length; i++)
            {
                // Stops at the first unused entry, or when there are more found bits than icon
                // slots.
                if (arr[i] == -1 || i >= RaceImages.Length)
                {
                    break;
                }

                // The icon is loaded by bit index; a missing texture leaves that slot disabled
                // while later slots still fill, so a gap can appear.
                Texture2D tx2d = Resources.Load("2DImage/Formation/Icon/Attribute_" + arr[i]) as Texture2D;

                if (tx2d == null)
                {
                    RaceImages[i].enabled = false;
                    continue;
                }

                // The sprite covers the whole texture with its pivot at the bottom-left corner.
                RaceImages[i].sprite = Sprite.Create(tx2d, new Rect(0, 0, tx2d.width, tx2d.height), Vector2.zero);
                RaceImages[i].enabled = true;
            }

        }

        /// <summary>
        /// Returns false, hiding the remove button, when the card is on no block, or is a support
        /// card, a placement-restricted card, or a pilot whose card type is Character.
        /// </summary>
        private bool isRemoveCard(List<DeckEditBlock> placedBlockList, DeckEditCard card)
        {
            if (placedBlockList == null || placedBlockList.Count <= 0 ||
                card.CheckBitFlag(DeckEditCard.BitFlag.Support) ||
                card.CheckBitFlag(DeckEditCard.BitFlag.PlacementRestrict) ||
                (card.CheckBitFlag(DeckEditCard.BitFlag.Pilot) && card.CardTypeData == DeckEditCardManager.CardType.Character)
                )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stack cards first push the current stack count to the block and wire the stack buttons;
        /// the remove button is then shown or hidden for every card type.
        /// </summary>
        private void SetInfoButton(DeckEditCard card, DeckEditBlock block)
        {

            if (card.CardTypeData == DeckEditCardManager.CardType.Stack)
            {
                if (block != null)
                {
                    block.SetStackInfo(null, StackIntValue, true);
                }

                SetStackButton(card, block);
                UpdateStackButton(card, block);
            }

            if (ButtonRemove == null)
            {
                return;
            }

            // Clearing first stops each call from stacking another listener on top of those bound
            // to earlier cards.
            ButtonRemove.onClick.RemoveAllListeners();

            // The placed list is captured now, so a later click removes the card from the blocks
            // it occupied when the panel was filled.
            var placedBlockTemp = DeckEditManager.Instance.BlockManager.GetPlacedBlock(card);

            if (isRemoveCard(placedBlockTemp, card) == false)
            {
                ButtonRemove.gameObject.SetActive(false);
                return;
            }

            // Closes the panel, then removes the card from just this block for a stack card opened
            // from a block, otherwise from every captured block. It then re-enables all blocks,
            // resets the edit pattern and recalculates totals with the calculation that matches
            // the support-deck mode.
            ButtonRemove.onClick.AddListener(() =>
            {

                DeckEditUtil.Play("se_sys_menu_cls");
                DeckEditManager.Instance.UiManager.HideCardInfo(card);
                card.HideInfo();

                if (block != null && card.CardTypeData == DeckEditCardManager.CardType.Stack)
                {
                    block.RemoveCardProcess(true);
                }
                else
                {

                    foreach (var placedBlock in placedBlockTemp)
                    {
                        Debug.Log("placed Block " + placedBlock.transform.parent.name + "/" + placedBlock.name);
                        placedBlock.RemoveCardProcess(true);
                    }
                }

                DeckEditManager.Instance.BlockManager.SetBlockAll(true);

                DeckEditManager.Instance.Params.EditPatternData = DeckEditParams.EditPattern.None;

                if (DeckEditManager.Instance.Params.SupportDeckEditMode)
                {
                    DeckEditManager.Instance.DeckManager.CalcRaceStrength();
                }
                else
                {
                    DeckEditManager.Instance.DeckManager.Calc();
                }

            });

            ButtonRemove.gameObject.SetActive(true);

        }

        /// <summary>
        /// Each button changes the two counters, refreshes their texts and ends with
        /// UpdateStackButton, which also sets whether the buttons can be pressed.
        /// </summary>
        private void SetStackButton(DeckEditCard card, DeckEditBlock block)
        {

            Debug.Log("<color=lime>set Stack stock : " + StockIntValue + " stack : " + StackIntValue + "</color>");

            ButtonStackPlus.onClick.RemoveAllListeners();
            ButtonStackMinus.onClick.RemoveAllListeners();
            ButtonStackMax.onClick.RemoveAllListeners();

            ButtonStackPlus.onClick.AddListener(() =>
            {
                DeckEditUtil.Play("se_sys_tap");
                // Moves one unit from stock to the stack when any stock is left.
                if (StockIntValue > 0 && StackIntValue <= card.StackNumMax)
                {
                    StockIntValue--;
                    StackIntValue++;

                    SetText(ref StockValue, StockIntValue.ToString());
                    SetText(ref StackValue, StackIntValue.ToString());
                }

                // When editing from the deck, an empty stock marks the card as placed.
                if (DeckEditManager.Instance.Params.EditPatternData == DeckEditParams.EditPattern.FromDeck && StockIntValue <= 0)
                {
                    card.SetPlacedCard(true);
                }

                UpdateStackButton(card, block);
            });

            ButtonStackMinus.onClick.AddListener(() =>
            {
                DeckEditUtil.Play("se_sys_tap");
                if (StackIntValue >= 0)
                {
                    StockIntValue++;
                    StackIntValue--;
                    SetText(ref StockValue, StockIntValue.ToString());
                    SetText(ref StackValue, StackIntValue.ToString());
                }

                // Once at least one unit is back in stock, the card is no longer marked as placed.
                if (StockIntValue >= 1)
                {
                    card.SetPlacedCard(false);
                }

                UpdateStackButton(card, block);

            });

            ButtonStackMax.onClick.AddListener(() =>
            {
                DeckEditUtil.Play("se_sys_tap");
                if (StockIntValue > 0 && StackIntValue <= card.StackNumMax)
                {
                    // Fills the stack up to StackNumMax as far as stock allows, e.g. max 5 and
                    // stack 2 gives 3 wanted: with stock 10 the result is stack 5 and stock 7,
                    // with stock 1 it is stack 3 and stock 0.
                    var stackmax = card.StackNumMax - StackIntValue;

                    if (StockIntValue >= stackmax)
                    {
                        StockIntValue -= stackmax;
                        StackIntValue += stackmax;
                    }
                    else
                    {
                        StackIntValue += StockIntValue;
                        StockIntValue = 0;
                    }

                    SetText(ref StockValue, StockIntValue.ToString());
                    SetText(ref StackValue, StackIntValue.ToString());
                }

                if (DeckEditManager.Instance.Params.EditPatternData == DeckEditParams.EditPattern.FromDeck && StockIntValue <= 0)
                {
                    card.SetPlacedCard(true);
                }

                UpdateStackButton(card, block);

            });
        }

        /// <summary>
        /// Sends the stack count to the block and shows stats for the whole stack, e.g. HP 100 with
        /// stack 3 shows 300; accuracy and cost come from the deck manager's stack formulas.
        /// </summary>
        private void UpdateStackButton(DeckEditCard card, DeckEditBlock block)
        {
            var stackOffset = 0;

            if (block != null)
            {
                block.SetStackInfo(null, StackIntValue, false);
            }

            HpValue.text = ((card.Hp) * StackIntValue).ToString();
            AtkValue.text = ((card.Atk) * StackIntValue).ToString();
            DefValue.text = ((card.Def) * StackIntValue).ToString();
            AccValue.text = DeckEditManager.Instance.DeckManager.CalcStackAcc(card.Acc, StackIntValue).ToString();
            CostValue.text = DeckEditManager.Instance.DeckManager.CalcStackCost(StackIntValue).ToString();

            // Plus and Max are disabled once stock is empty or the stack has reached StackNumMax.
            if (StockIntValue <= 0 || StackIntValue >= card.StackNumMax)
            {
                ButtonStackPlus.interactable = false;
                ButtonStackMax.interactable = false;

            } else {
                ButtonStackPlus.interactable = true;
                ButtonStackMax.interactable = true;
            }

            // When editing from the deck, Minus stops at one unit so a placed block keeps at least
            // one; otherwise it stops at zero.
            if (DeckEditManager.Instance.Params.EditPatternData == DeckEditParams.EditPattern.FromDeck)
            {
                stackOffset = 1;
            }

            if (StackIntValue <= stackOffset)
            {
                ButtonStackMinus.interactable = false;
            } else
            {
                ButtonStackMinus.interactable = true;
            }

        }

        /// <summary>
        /// Works on the card manager's selected card and the block manager's selected block, not on
        /// the card passed to AssignCommonParams.
        /// </summary>
        public void CloseProcess()
        {

            Debug.Log("CLOSE PROCESS");

            var card = DeckEditManager.Instance.CardManager.SelectedCard;

            if (DeckEditManager.Instance.Params.EditPatternData == DeckEditParams.EditPattern.FromDeck)
            {

                Debug.Log("stackintvalue " + StackIntValue + " stackinfield " + card.StackInFieldNum + " stock " + StockIntValue + " havenum " + card.StackHaveNum);

                // In-field count is owned minus remaining stock, e.g. 5 owned with stock 2 gives 3
                // in field.
                card.StackInFieldNum = card.StackHaveNum - StockIntValue;

                if (DeckEditManager.Instance.BlockManager.SelectedBlock != null)
                {
                    DeckEditManager.Instance.BlockManager.SelectedBlock.StackNum = StackIntValue;
                }

                card.SetStackInfo();

                if (DeckEditManager.Instance.Params.SupportDeckEditMode)
                {
                    DeckEditManager.Instance.DeckManager.CalcRaceStrength();
                }
                else
                {
                    DeckEditManager.Instance.DeckManager.Calc();
                }
            }

            // A stack card opened from the card list that ended with none on the field is unmarked
            // as placed.
            if (DeckEditManager.Instance.Params.EditPatternData == DeckEditParams.EditPattern.FromCardList &&
                card.CardTypeData == DeckEditCardManager.CardType.Stack && card.StackInFieldNum == 0)
            {
                card.SetPlacedCard(false);
            }

            // The selection and focus are cleared before all blocks are re-enabled and the panel
            // is hidden.
            DeckEditManager.Instance.BlockManager.SelectedBlock = null;
            DeckEditManager.Instance.BlockManager.ClearFocusBlock();

            DeckEditManager.Instance.BlockManager.SetBlockAll(true);

            DeckEditManager.Instance.UiManager.HideCardInfo(DeckEditManager.Instance.CardManager.SelectedCard);
            DeckEditManager.Instance.CardManager.SelectedCard.HideInfo();

            DeckEditManager.Instance.UiManager.SetTemplateListButtonInteractable(true);



        }

        /// <summary>
        /// Plays the close sound, then runs the same steps as CloseProcess, which can also be
        /// called without the sound.
        /// </summary>
        public void UiClose()
        {
            DeckEditUtil.Play("se_sys_menu_cls");

            CloseProcess();
        }

        /// <summary>
        /// Skips null targets, so layouts without a given label leave it unset without error.
        /// </summary>
        public void SetText(ref Text textTemp, string str)
        {
            if (textTemp != null)
            {
                textTemp.text = str;
            }
        }

        /// <summary>
        /// カードイメージのセット
        /// </summary>
        public void SetCardImage(DeckEditCard card)
        {
            // Shows the placeholder sprite and the spinner until the card reports its image load
            // is complete.
            CardImage.sprite = card.isLoadImageComplete ? card.CardSprite : DeckEditManager.Instance.Params.EmptyCardSprite;
            SpinnerObj.SetActive (!card.isLoadImageComplete);
        }
            
    }    

}
