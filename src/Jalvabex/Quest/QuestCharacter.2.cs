/*
 * Holds one side's cards, deck and battle parameters, and picks the row that an automatic side
 * plays into. Setting CardsArray instantiates the card objects. Start waits until the quest is
 * Playing, copies the cards into Deck, shuffles them if ShouldShuffleDeck is set, and then sets
 * IsInitialized, which subclasses check before acting. DrawCard takes cards from the front of
 * Deck, and ReturnToDeck appends cards to its end. Setting Intelligence chooses which row tactic
 * DetermineRow calls; until Intelligence is set, DetermineRow returns -1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace JALVABEX.Quest
{
    public class QuestCharacter : QuestObject
    {
        /// <summary>
        /// Resources path of the prefab that is instantiated once per entry when CardsArray is
        /// assigned.
        /// </summary>
        protected const string RESOURCE_CARD = "Prefab/Quest/Card";

        /// <summary>
        /// Every card this character owns, in creation order. It stays null until CardsArray is
        /// given a non-empty array.
        /// </summary>
        protected List<QuestCard> Cards = null;
        public virtual QuestCard[] CardsArray
        {
            get
            {
                // ToArray returns a new array, so changing the result does not alter Cards.
                return (Cards != null) ? Cards.ToArray() : null;
            }
            set
            {
                // A null array is ignored, and any existing cards stay in place.
                if (value == null)
                {
                    return;
                }

                // Only the array's length is read. Each element causes a fresh card to be
                // instantiated from the prefab and owned by this character.
                for (int i = 0; i < value.Length; i++)
                {
                    if (i == 0)
                    {
                        // The list is replaced on the first element, so assigning a new non-empty
                        // array drops the earlier entries from Cards.
                        Cards = new List<QuestCard>();
                    }
                    GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(RESOURCE_CARD), Vector3.zero, Quaternion.identity) as GameObject;
                    QuestCard card = go.GetComponent<QuestCard>();
                    card.Owner = this;
                    Cards.Add(card);
                } //for
            } //set
        }

        /// <summary>
        /// Cards still to be drawn, front first. Deck is null until Start has got past its wait for
        /// Playing.
        /// </summary>
        protected List<QuestCard> Deck;
        public virtual int DeckLeft
        {
            get
            {
                // Reports 0 before Deck exists.
                return (Deck != null) ? Deck.Count : 0;
            }
        }

        public virtual int ForceSide
        {
            get;
            set;
        }

        public virtual float ForceSideEffect
        {
            get;
            set;
        }

        public List<string> ForceSideEffectParameter
        {
            get;
            set;
        }

        public virtual bool IsLightSide
        {
            get
            {
                return ForceSide == (int)QuestConst.CardSide.Light;
            }
        }

        public virtual bool IsDarkSide
        {
            get
            {
                return ForceSide == (int)QuestConst.CardSide.Dark;
            }
        }

        public virtual bool ShouldShuffleDeck
        {
            get;
            set;
        }

        /// <summary>
        /// -1 means "not set yet"; the first assignment to Life copies its value here.
        /// </summary>
        private float defaultLife = -1;
        public virtual float DefaultLife
        {
            get
            {
                return defaultLife;
            }
            protected set
            {
                defaultLife = value;
            }
        }

        private float life;
        public virtual float Life
        {
            get
            {
                return life;
            }
            set
            {
                life = value;

                // While DefaultLife is 0 or below, each value assigned to Life also becomes
                // DefaultLife. For example, setting Life to 500 and then to 320 leaves DefaultLife
                // at 500. If the first value is 0 or negative, the next assignment sets
                // DefaultLife again.
                if (DefaultLife <= 0)
                {
                    DefaultLife = value;
                }
            }
        }

        /// <summary>
        /// -1 means "not set"; the CostMax setter fills it in the first time.
        /// </summary>
        private float currentCost = -1;
        public virtual float CurrentCost
        {
            get
            {
                return currentCost;
            }
            protected set
            {
                currentCost = value;
            }
        }

        private float costMax = 0;
        public virtual float CostMax
        {
            get
            {
                return costMax;
            }
            set
            {
                costMax = value;
                // Only a CostMax assignment made while CurrentCost is still negative seeds
                // CurrentCost. Later assignments change only the cap.
                if (CurrentCost < 0)
                {
                    CurrentCost = value;
                }
            }
        }

        public virtual float CostIncrement
        {
            get;
            set;
        }

        public virtual int CardMaxPerRow
        {
            get;
            set;
        }

        public float LeaderEffect
        {
            get;
            set;
        }

        public List<string> LeaderEffectParameter
        {
            get;
            set;
        }

        public float AccuracyRateMax
        {
            get;
            set;
        }

        public float AccuracyRateMin
        {
            get;
            set;
        }

        public Dictionary<int, float> AttackCoefficients
        {
            get;
            set;
        }

        public Dictionary<string, float> SpecialCoefficients
        {
            get;
            set;
        }

        public Dictionary<string, float> RecoveryCoefficients
        {
            get;
            set;
        }

        public float IntervalTime
        {
            get;
            set;
        }

        private int intelligence;
        public int Intelligence
        {
            get
            {
                return intelligence;
            }
            set
            {
                intelligence = value;
                // Each assignment rebinds the tactic. None and any unknown value use tactic 0,
                // Offense uses tactic 1, and Defense uses tactic 2.
                switch (intelligence)
                {
                    case (int)QuestConst.Intelligence.None: determineRow = determineRowOnTheory0;
                        break;
                    case (int)QuestConst.Intelligence.Offense: determineRow = determineRowOnTheory1;
                        break;
                    case (int)QuestConst.Intelligence.Defense: determineRow = determineRowOnTheory2;
                        break;
                    default: determineRow = determineRowOnTheory0;
                        break;
                } //switch
            }
        }

        private int determineRowOnTheory0()
        {
            int index = -1;
            // Starting at Lines lets any open row qualify, because its empty last line caps its
            // count at Lines - 1.
            int minFilledNumber = Stage.Lines;
            for (int r = 0; r < Stage.Rows; r++)
            {
                // 第1列にカードがあったら除去する
                if (Stage.GetCard(Stage.Lines - 1, r) != null)
                {
                    continue;
                }

                int filledNumber = 0; // 敵カードで埋まってる数
                for (int l = Stage.Lines - 1; l >= 0; l--)
                {
                    QuestCard card = Stage.GetCard(l, r);
                    if (card != null && card.Owner == Enemy)
                    {
                        filledNumber++;
                    }
                }
                if (filledNumber < minFilledNumber)
                {
                    minFilledNumber = filledNumber;
                    index = r;
                } //if
            } //for
            return index;
        }

        /// <summary>
        /// Tactic 1 runs the same search as tactic 0 but counts Player-owned cards, so it favours
        /// the open row with the fewest Player cards.
        /// </summary>
        private int determineRowOnTheory1()
        {
            int index = -1;
            int minFilledNumber = Stage.Lines;
            for (int r = 0; r < Stage.Rows; r++)
            {
                // 第1列にカードがあったら除去する
                if (Stage.GetCard(Stage.Lines - 1, r) != null)
                {
                    continue;
                }

                int filledNumber = 0; // 味方カードで埋まってる数
                for (int l = Stage.Lines - 1; l >= 0; l--)
                {
                    QuestCard card = Stage.GetCard(l, r);
                    if (card != null && card.Owner == Player)
                    {
                        filledNumber++;
                    }
                }
                if (filledNumber < minFilledNumber)
                {
                    minFilledNumber = filledNumber;
                    index = r;
                } //if
            } //for
            return index;
        }

        /// <summary>
        /// Prefers an open row with no Player cards; failing that, the open row whose
        /// second-to-last line holds a Player card and has the most Player cards; otherwise the open row
        /// with the fewest non-Player cards.
        /// </summary>
        private int determineRowOnTheory2()
        {
            int index = -1;

            // For each row, records whether the last line is occupied, plus the counts of Player
            // and non-Player cards across all lines.
            bool[] attackedFirstColArray = new bool[Stage.Rows];
            int[] playerNumberArray = new int[Stage.Rows];
            int[] enemyNumberArray = new int[Stage.Rows];
            int minPlayerNumber = Stage.Lines;
            int minEnemyNumber = Stage.Lines;

            for (int r = 0; r < Stage.Rows; r++)
            {
                attackedFirstColArray[r] = Stage.GetCard(Stage.Lines - 1, r) != null ? true : false;
                for (int l = Stage.Lines - 1; l >= 0; l--)
                {
                    QuestCard card = Stage.GetCard(l, r);
                    if (card != null)
                    {
                        if (card.Owner == Player)
                        {
                            playerNumberArray[r]++;
                        }
                        else
                        {
                            enemyNumberArray[r]++;
                        }
                    } //if
                } //for l

                // minPlayerNumber covers every row, blocked or not. The non-Player fallback kept
                // in index considers only open rows.
                if (playerNumberArray[r] < minPlayerNumber)
                {
                    minPlayerNumber = playerNumberArray[r];
                }
                // As in tactics 0 and 1, rows whose last line is occupied are skipped.
                if (!attackedFirstColArray[r] && enemyNumberArray[r] < minEnemyNumber)
                {
                    minEnemyNumber = enemyNumberArray[r];
                    index = r;
                }
            } // for r
            
            // getIndexOfMinValueOf returns the first row with the lowest Player count. This step
            // is taken only if that count is 0 and that particular row is open; otherwise the
            // search moves on.
            if (minPlayerNumber == 0 && !attackedFirstColArray[getIndexOfMinValueOf(playerNumberArray)])
            {
                return getIndexOfMinValueOf(playerNumberArray);
            }

            // An open row with a Player card on line Lines - 2 gets its total Player count. Every
            // other row gets -1.
            int[] secondColumnPlayerNumberArray = new int[Stage.Rows];
            int secondColumnIndex = Stage.Lines - 2;
            for (int r = 0; r < Stage.Rows; r++)
            {
                QuestCard card = Stage.GetCard(secondColumnIndex, r);
                if (card != null && card.Owner == Player && !attackedFirstColArray[r] )
                {
                    secondColumnPlayerNumberArray[r] = playerNumberArray[r];
                }
                else
                {
                    secondColumnPlayerNumberArray[r] = -1;
                } //if
            } //for

            // A maximum of -1 means no row qualified. Example: counts {-1, 2, 3} give row 2, and
            // ties go to the lower index.
            if (Mathf.Max(secondColumnPlayerNumberArray) != -1)
            {
                return getIndexOfMaxValueOf(secondColumnPlayerNumberArray);
            }

            // Fallback: the open row with the fewest non-Player cards, or -1 if every row is
            // blocked.
            return index;
        }

        /// <summary>
        /// Returns the index of the first smallest element. It reads array[0], so the array must
        /// not be empty.
        /// </summary>
        private int getIndexOfMinValueOf(int[] array)
        {
            int minValue = array[0];
            int index = 0;
            for (int i = 1; i < array.Length; i++)
            {
                if (array[i] < minValue)
                {
                    minValue = array[i];
                    index = i;
                } //if
            } //for

            return index;
        }

        /// <summary>
        /// Returns the index of the first largest element, with the same non-empty requirement.
        /// </summary>
        private int getIndexOfMaxValueOf(int[] array)
        {
            int maxValue = array[0];
            int index = 0;
            for (int i = 1; i < array.Length; i++)
            {
                if (array[i] > maxValue)
                {
                    maxValue = array[i];
                    index = i;
                } //if
            } //for

            return index;
        }

        /// <summary>
        /// Fisher–Yates shuffle of Deck in place, which must already exist. With System.Random, a
        /// given seed reproduces the same order. The default seed is 0.
        /// </summary>
        protected virtual void ShuffleDeck(int seed = 0)
        {
            System.Random random = new System.Random(seed);
            for (int i = Deck.Count - 1; i > 0; i--)
            {
                // j falls in 0..i inclusive, so a card can also stay where it is.
                int j = random.Next(i + 1);
                QuestCard temp = Deck[j];
                Deck[j] = Deck[i];
                Deck[i] = temp;
            }
        }

        protected virtual QuestCard DrawCard()
        {
            if ((Deck == null) || (Deck.Count == 0))
            {
                return null;
            }

            // The front card is taken only once its play animation and all its effect animations
            // have finished. Otherwise null is returned and the card stays at the front for a
            // later try.
            QuestCard card = Deck[0];
            if( !card.HasFinishedPlayingCardAnimation() || !card.HasFinishedPlayingAllEffectCardAnimations() )
            {
                return null;
            }

            // The card is reset to its default parameters and reactivated before it leaves the
            // deck.
            card.UseDefaultParameter();
            card.gameObject.SetActive(true);
            Deck.RemoveAt(0);
            return card;
        }

        /// <summary>
        /// Bound by the Intelligence setter, and null until Intelligence is first assigned.
        /// </summary>
        private System.Func<int> determineRow;
        protected virtual int DetermineRow()
        {
            if (determineRow == null)
            {
                return -1;
            }
            return determineRow();
        }

        public virtual bool ReturnToDeck(QuestCard card)
        {
            // Accepts only a non-null card owned by this character that is listed in Cards and not
            // already in Deck. An accepted card goes to the end, so it is drawn after every card
            // already queued. Deck must already exist, meaning Start has run.
            if ((Cards != null) && (card != null) && (card.Owner == this) && (Cards.Contains(card)) && (!Deck.Contains(card)))
            {
                Deck.Add(card);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Time accumulator shared with subclasses; QuestEnemy uses it to pace its card deals.
        /// </summary>
        protected float ElapsedTime;

        /// <summary>
        /// Writes three entries per card into dic: uid, attack count and attack max, each keyed by
        /// a prefix plus the card's index in Cards. Dictionary.Add throws on an existing key, so
        /// dic must not already hold these keys. With no cards, dic comes back unchanged.
        /// </summary>
        public Dictionary<string, string> GetCheatCheckCardParamator(Dictionary<string, string> dic)
        {
            if (Cards != null)
            {
                int i = 0;
                foreach ( QuestCard card in Cards )
                {
                    int count = i++;
                    dic.Add("cid" + count.ToString(), card.Uid.ToString());
                    dic.Add("cac" + count.ToString(), card.LogAttackCount.ToString());
                    dic.Add("cax" + count.ToString(), card.LogAttackMax.ToString());
                }
            }

            return dic;
        }

        /// <summary>
        /// False until Start has built Deck; a subclass's per-frame logic should do nothing before
        /// then.
        /// </summary>
        protected bool IsInitialized;
        protected virtual void Awake()
        {
            IsInitialized = false;
        }

        protected virtual IEnumerator Start()
        {
            // Polls once per frame until the state is Playing. As a result, the CardsArray and
            // ShouldShuffleDeck values assigned before play begins are the ones used.
            while (QuestManager.GameState != QuestManager.GameStateType.Playing)
            {
                yield return null;
            }

            if (Cards != null)
            {
                // Deck is a separate list over the same card objects, so drawing from it leaves
                // Cards intact.
                Deck = new List<QuestCard>(Cards);
                if (ShouldShuffleDeck)
                {
                    // Seeding with GetHashCode ties the shuffle order to this object instance.
                    ShuffleDeck(GetHashCode());
                }
            }

            IsInitialized = true;
        }
    }
}
