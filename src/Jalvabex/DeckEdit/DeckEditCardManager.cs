/*
 * Builds the card list for deck editing, tells a tap from a scroll, and loads card images only
 * around the current scroll position. Initialize starts a coroutine that creates one card per
 * non-empty serial parameter, registers each card by type and by serial, and picks phone or tablet
 * grid sizes. Each LateUpdate adds the frame's scroll movement to an accumulator that gates image
 * loading, then checks whether a pending press has moved far enough to count as a scroll. A press
 * records the touched card. The click or drop that ends the press selects that card only when no
 * scroll was detected, and then updates which blocks the card may be placed in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalvabex.DeckEdit
{
    public class DeckEditCardManager : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IDropHandler
    {
        [SerializeField]
        private GameObject prefabCard;

        [SerializeField]
        private RectTransform cardListRectTr;

        /// <summary>
        /// Accumulated vertical scroll distance since the last image pass. CheckCardImage runs only
        /// once its magnitude reaches CheckImageScrollLimit, and SetCardImage sets it very large to
        /// force a pass.
        /// </summary>
        [SerializeField]
        private float scrollCardUpdateValue;

        /// <summary>
        /// Content anchored y from the previous LateUpdate, used to work out each frame's scroll
        /// delta.
        /// </summary>
        [SerializeField]
        private float scrollCardUpdateOldValue;

        /// <summary>
        /// Base number of cards to load per image pass; CheckCardImage scales it by the screen's
        /// height-to-width ratio.
        /// </summary>
        [SerializeField]
        private int CardListLoadCountBase;

        /// <summary>
        /// Cards per grid row, used to turn a row number into a child index.
        /// </summary>
        [SerializeField]
        private int CardCellNum;

        /// <summary>
        /// Pointer position when the press began; CheckCardListScroll measures drag distance from
        /// it.
        /// </summary>
        [SerializeField]
        private Vector3 mousePositionPointerDown = Vector3.zero;

        /// <summary>
        /// Drag distance in pixels, on either axis, past which a press becomes a scroll and no
        /// longer selects a card.
        /// </summary>
        public static readonly float ScrollLimit = 10f;
        public static readonly float CheckImageScrollLimit = 50f;
        public static readonly float CardCellWidth = 58f;
        public static readonly float CardCellHeight = 74f;
        public static readonly int CardCellNumBasePhone = 5;
        public static readonly int CardCellNumBaseTablet = 6;
        public static readonly int CardListLoadCountBasePhone = 15;
        public static readonly int CardListLoadCountBaseTablet = 18;



        /// <summary>
        /// SelectedCard is the card whose info is shown. TouchedCard is the card under a press that
        /// has not ended yet, and while it is set, further presses are ignored.
        /// </summary>
        public DeckEditCard SelectedCard;
        public DeckEditCard TouchedCard;

        /// <summary>
        /// Set once the pending press has moved past ScrollLimit, and cleared in EndTouch.
        /// </summary>
        public bool IsScroll;
        /// <summary>
        /// Becomes true only after the Create coroutine has walked every key without an exception.
        /// </summary>
        public bool IsCreateCard;

        public Dictionary<CardType, List<DeckEditCard>> CardDic { get; private set; }
        public Dictionary<string, DeckEditCard> CardSerialDic { get; private set; }

        /// <summary>
        /// Values 0, 1 and 2 match the order of the key prefixes in Create, which casts its loop
        /// index to this enum.
        /// </summary>
        public enum CardType
        {
            Character,
            Stack,
            Vehicle
        }

        #region PointerEventHandler

        /// <summary>
        /// Only the first press of a touch is taken, because the call returns early while
        /// TouchedCard is set. The component is looked up on the hit object's parent, so the
        /// raycast must hit a child of a DeckEditCard; a hit on anything else leaves TouchedCard
        /// null.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (TouchedCard != null)
            {
                return;
            }

            mousePositionPointerDown = Input.mousePosition;
            if (eventData.pointerPressRaycast.gameObject == null)
            {
                Debug.Log("none");
            }
            else
            {
                DeckEditCard clickCard = eventData.pointerPressRaycast.gameObject.transform.parent.GetComponent<DeckEditCard>();
                if (clickCard == null)
                {
                    return;
                }
                else
                {
                    TouchedCard = clickCard;
                }
            }
        }

        /// <summary>
        /// Click and drop both end the touch through EndTouch.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            Debug.Log("OnPointerClick", this);
            EndTouch();
        }

        public void OnDrop(PointerEventData eventData)
        {
            Debug.Log("OnDrop", this);
            EndTouch();
        }

        #endregion PointerEventHandler

        /// <summary>
        /// The per-type lists and the serial map are created before the coroutine starts because
        /// CreateCard adds to both. Card creation continues over later frames, so the lists are
        /// still filling when this method returns; IsCreateCard marks completion.
        /// </summary>
        public void Initialize()
        {
            IDictionary dic = DeckEditManager.Instance.Params.VariableDic;

            CardDic = new Dictionary<CardType, List<DeckEditCard>>();
            CardDic.Add(CardType.Character, new List<DeckEditCard>());
            CardDic.Add(CardType.Vehicle, new List<DeckEditCard>());
            CardDic.Add(CardType.Stack, new List<DeckEditCard>());

            CardSerialDic = new Dictionary<string, DeckEditCard>();

            string[] cardTypeKey = { "card", "stack", "vehicle" };
            int[] cardTypeMaxNum = { DeckEditManager.Instance.Params.CharacterNum, DeckEditManager.Instance.Params.StackNum, DeckEditManager.Instance.Params.VehicleNum };

            StartCoroutine(Create());

            // Tablets get 6 cells per row and a base load count of 18, while phones get 5 and 15.
            // The row-to-index math in CheckCardImage assumes this many cards per row.
            if (DeckEditManager.Instance.Params.IsTablet())
            {
                CardListLoadCountBase = CardListLoadCountBaseTablet;
                CardCellNum = CardCellNumBaseTablet;
            }
            else
            {
                CardListLoadCountBase = CardListLoadCountBasePhone;
                CardCellNum = CardCellNumBasePhone;
            }

            // Forces an image pass on the next LateUpdate.
            SetCardImage();
        }

        /// <summary>
        /// Walks keys made of a prefix, a number and "_serial", for numbers 1 through each type's
        /// maximum, and creates a card only where the key has a value. It yields one frame after
        /// every 30th number within a type to spread instantiation across frames; for example, a
        /// maximum of 75 yields after 30 and after 60.
        /// </summary>
        private IEnumerator Create()
        {
            string[] cardTypeKey = { "card", "stack", "vehicle" };
            int[] cardTypeMaxNum = { DeckEditManager.Instance.Params.CharacterNum, DeckEditManager.Instance.Params.StackNum, DeckEditManager.Instance.Params.VehicleNum };

            for (int i = 0; i < Enum.GetNames(typeof(CardType)).Length; i++)
            {
                for (int j = 1; j <= cardTypeMaxNum[i]; j++)
                {
                    if (DeckEditUtil.CheckKeyNotEmpty(cardTypeKey[i] + j + "_serial"))
                    {
                        CreateCard((CardType)i, j);
                    }

                    if (j % 30 == 0)
                        yield return 0;
                }
            }

            IsCreateCard = true;
        }

        public void SetCardImage()
        {
            scrollCardUpdateValue = 99999f;
        }

        /// <summary>
        /// Loads images for cards starting from the first visible row. For example, on a phone an
        /// anchored y of 160 gives row floor(160/74)=2 and start index 2*5=10. On a 1080x1920
        /// screen the count is (int)(15*1920/1080)=26, so children 10 through 35 load if they
        /// exist. A negative y gives a negative start index, which stops the loop at once.
        /// Already-loaded cards are skipped, and the accumulator is reset so the next pass waits
        /// for another 50 units of scroll.
        /// </summary>
        public void CheckCardImage()
        {
            if (Mathf.Abs(scrollCardUpdateValue) < CheckImageScrollLimit)
            {
                return;
            }

            float y = cardListRectTr.anchoredPosition.y;
            int row = Mathf.FloorToInt(y / CardCellHeight);
            int renderIndex = row * CardCellNum;
            int renderCount = (int)(CardListLoadCountBase * ((float)Screen.height / Screen.width));

            for (int i = 0; i < renderCount; i++)
            {
                int realIndex = renderIndex + i;
                if (realIndex < 0 || realIndex >= cardListRectTr.childCount)
                {
                    break;
                }

                // Every child of the list is expected to carry a DeckEditCard, since the result is
                // used without a null check.
                DeckEditCard card = cardListRectTr.GetChild(realIndex).GetComponent<DeckEditCard>();

                if (!card.isLoadImageComplete)
                {
                    card.LoadImage();
                }
            }

            scrollCardUpdateValue = 0;
        }

        /// <summary>
        /// The delta is previous y minus current y, so the magnitude only grows while scrolling
        /// keeps one direction; back-and-forth movement can cancel out.
        /// </summary>
        private void LateUpdate()
        {
            scrollCardUpdateValue += (scrollCardUpdateOldValue - cardListRectTr.anchoredPosition.y);
            scrollCardUpdateOldValue = cardListRectTr.anchoredPosition.y;

            CheckCardImage();
            CheckCardListScroll();
        }

        /// <summary>
        /// A card is selected only if its press never became a scroll. Both scroll values are reset
        /// to 0, so the next LateUpdate adds the full current y to the accumulator. With the list
        /// at y 300, for example, the value becomes -300 and an image pass follows the release.
        /// </summary>
        private void EndTouch()
        {
            Debug.Log("Drop", this);
            if (!IsScroll)
            {
                if (TouchedCard != null)
                {
                    SelectedCard = TouchedCard;
                    SelectedCard.ShowInfo();
                    SetCardCanEdit(SelectedCard);
                    Debug.Log(SelectedCard.Name);
                    TouchedCard = null;
                }
            }

            TouchedCard = null;
            IsScroll = false;
            scrollCardUpdateValue = scrollCardUpdateOldValue = 0;
        }

        /// <summary>
        /// Highlights the blocks the selected card may go into, or turns all blocks off when
        /// isEditCard rejects the card. In support deck mode every card uses the support block size
        /// and block parent 6. Otherwise the card's own size picks both, so CardSize values double
        /// as indexes into BlockParents. SetAsLastSibling draws the chosen parent above its
        /// siblings.
        /// </summary>
        private void SetCardCanEdit(DeckEditCard card)
        {
            if (DeckEditManager.Instance.Params.SupportDeckEditMode)
            {

            }

            if (isEditCard(card))
            {
                if (DeckEditManager.Instance.Params.SupportDeckEditMode)
                {
                    DeckEditManager.Instance.BlockManager.SetBlockBySize(DeckEditCard.CardSize._Support, true);
                    DeckEditManager.Instance.UiManager.BlockParents[6].SetAsLastSibling();
                    DeckEditManager.Instance.BlockManager.UpdateFocusBlock(DeckEditCard.CardSize._Support, true, DeckEditManager.Instance.Params.TapText);
                }
                else
                {
                    DeckEditManager.Instance.BlockManager.SetBlockBySize(card.Size, true);
                    DeckEditManager.Instance.UiManager.BlockParents[(int)card.Size].SetAsLastSibling();
                    DeckEditManager.Instance.BlockManager.UpdateFocusBlock(card.Size, true, DeckEditManager.Instance.Params.TapText);
                }
            }
            else
            {
                DeckEditManager.Instance.BlockManager.SetBlockAll(false);
            }

        }

        /// <summary>
        /// Rejects cards in this order: a non-stack card already placed in a block (stack cards
        /// pass this check even when placed), a character flagged Pilot, and any card flagged
        /// Support, PlacementRestrict or InDeck.
        /// </summary>
        private bool isEditCard(DeckEditCard card)
        {
            List<DeckEditBlock> placeBlock = DeckEditManager.Instance.BlockManager.GetPlacedBlock(card);

            if (card.CardTypeData != CardType.Stack)
                if (placeBlock.Count > 0) return false;

            if (card.CardTypeData == CardType.Character)
                if (card.CheckBitFlag(DeckEditCard.BitFlag.Pilot)) return false;

            if (card.CheckBitFlag(DeckEditCard.BitFlag.Support)) return false;

            if (card.CheckBitFlag(DeckEditCard.BitFlag.PlacementRestrict)) return false;

            if (card.CheckBitFlag(DeckEditCard.BitFlag.InDeck)) return false;

            return true;
        }


        /// <summary>
        /// Index is the 1-based number from the parameter key. Scale is reset to 1 after
        /// reparenting because SetParent keeps the world transform by default. Dictionary.Add
        /// throws on a repeated serial, which ends the Create coroutine at that card.
        /// </summary>
        private void CreateCard(CardType cardType, int index)
        {
            GameObject inst = Instantiate(prefabCard);
            DeckEditCard newCard = inst.GetComponent<DeckEditCard>();
            newCard.Initialize(cardType, index);
            newCard.transform.SetParent(cardListRectTr);
            newCard.transform.localScale = new Vector3(1f, 1f, 1f);
            CardDic[cardType].Add(newCard);
            CardSerialDic.Add(newCard.Serial, newCard);
        }

        /// <summary>
        /// Runs only while a press is pending and is not yet a scroll. Once IsScroll is set, it
        /// stays true until EndTouch.
        /// </summary>
        private void CheckCardListScroll()
        {
            if (IsScroll)
            {
                return;
            }

            if (TouchedCard == null)
            {
                return;
            }

            Vector3 dis = Input.mousePosition - mousePositionPointerDown;
            if (Mathf.Abs(dis.x) > ScrollLimit || Mathf.Abs(dis.y) > ScrollLimit)
            {
                IsScroll = true;
            }
        }

        /// <summary>
        /// Shows or hides every created card, whatever its current parent.
        /// </summary>
        public void SetCardActive(bool isActive)
        {
            foreach (KeyValuePair<CardType, List<DeckEditCard>> CardListElement in CardDic)
            {
                foreach (DeckEditCard cardTemp in CardListElement.Value)
                {
                    cardTemp.gameObject.SetActive(isActive);
                }
            }
        }

        /// <summary>
        /// Returns true only if every registered card reports Success, and also returns true when
        /// there are no cards. It must run after Initialize, because CardSerialDic is null before
        /// then.
        /// </summary>
        public bool IsLoadImageComplete()
        {
            foreach (KeyValuePair<string, DeckEditCard> cardElement in CardSerialDic)
            {
                if (cardElement.Value.LoadStatus != Network.NetworkManagerSecured.StatusType.Success)
                {
                    return false;
                }
            }

            return true;
        }
    }

}
