/*
 * Represents one deck slot, which records the card placed on it and, through SetCard, marks the
 * size of every slot the card spans.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Jalvabex.DeckEdit
{
    public class DeckEditDeck : MonoBehaviour
    {
        public DeckEditCard EditCard;
        public int Index;
        public DeckEditCard.CardSize Size;

        public int SrcBlockIndex = -1;


        public void Initialize()
        {
            EditCard = null;
            SrcBlockIndex = -1;
        }

        /// <summary>
        /// Offsets come from VehicleBlockIncrementalDic for the card's size, and each slot at Index
        /// plus an offset takes that size. A null card only clears EditCard.
        /// </summary>
        public void SetCard(DeckEditCard card)
        {
            EditCard = card;

            if (card == null)
            {
                return;
            }

            int[] incrementalArr = DeckEditManager.Instance.BlockManager.VehicleBlockIncrementalDic[card.Size];
            for (int i = 0; i < incrementalArr.Length; i++)
            {
                DeckEditDeck deckBlock = DeckEditManager.Instance.DeckManager.GetDeckBlock(Index + incrementalArr[i]);
                deckBlock.Size = card.Size;
            }
        }
    }

}
