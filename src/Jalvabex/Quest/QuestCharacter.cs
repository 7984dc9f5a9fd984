/*
 * Holds a quest combatant's cards, deck, life, cost and tuning values, and chooses which stage row
 * to play into. Setting CardsArray instantiates one card per array slot with this character as
 * owner; the Start coroutine then waits for the game to reach Playing, copies Cards into Deck,
 * optionally shuffles it with a seeded Fisher–Yates pass, and calls the resumePlayLoadData hook.
 * Cards leave the deck through DrawCard or the serial-based resume draws and come back through
 * ReturnToDeck. Setting Intelligence picks one of three row-choosing routines, which read the
 * shared stage through QuestGameManager.Instance and are reached through DetermineRow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Jalvabex.Quest
{
    public class QuestCharacter : MonoBehaviour
    {
        //
        //Constant
        //
        protected const string RESOURCE_CARD = "Prefab/Quest/Card";

        //
        //Field
        //
        private float life;
        /// <summary>
        /// Stays -1 until Life is first assigned; the Life setter copies the value in while this is
        /// zero or below.
        /// </summary>
        private float defaultLife = -1f;
        /// <summary>
        /// Starts at -1 so that the first CostMax assignment also seeds the current cost.
        /// </summary>
        private float currentCost = -1f;
        private float costMax;
        private int intelligence;
        /// <summary>
        /// Row-choosing routine picked by the Intelligence setter; null until Intelligence is
        /// assigned, in which case DetermineRow returns -1.
        /// </summary>
        private System.Func<int> determineRow;

        /// <summary>
        /// Every card this character owns, built by the CardsArray setter; Deck is a separate list
        /// drawn from it.
        /// </summary>
        protected List<QuestCard> Cards;
        /// <summary>
        /// Cards still available to draw: Start fills it from Cards, draws remove entries and
        /// ReturnToDeck appends them, so after a shuffle the list order is the order DrawCard(0)
        /// yields.
        /// </summary>
        public List<QuestCard> Deck;
        protected float ElapsedTime;
        /// <summary>
        /// False from Awake until Start has finished building the deck.
        /// </summary>
        protected bool IsInitialized;

        //
        //Property
        //
        public virtual QuestCard[] CardsArray
        {
            get
            {
                // ToArray returns a new array on each call, so changing that array does not change
                // Cards.
                return (this.Cards != null) ? this.Cards.ToArray() : null;
            }
            set
            {
                // Only the length of value is read: each slot produces a fresh card from the
                // prefab, owned by this character. An empty array leaves Cards as it was, because
                // the list is only recreated at index 0.
                if (value == null)
                {
                    return;
                }
                for (int i = 0; i < value.Length; i++)
                {
                    if (i == 0)
                    {
                        this.Cards = new List<QuestCard>();
                    }

                    GameObject g = Instantiate(Resources.Load<GameObject>(RESOURCE_CARD), Vector3.zero, Quaternion.identity) as GameObject;
                    QuestCard card = g.GetComponent<QuestCard>();
                    card.Owner = this;
                    this.Cards.Add(card);
                }
            }
        }

        public virtual int CardsNum
        {
            get
            {
                return this.Cards.Count;
            }
        }

        public virtual int DeckLeft
        {
            get
            {
                // Deck is only built in Start once the game is playing; before that it is 0.
                return (this.Deck != null) ? this.Deck.Count : 0;
            }
        }

        public virtual int ForceSide { get; set; }
        public virtual float ForceSideEffect { get; set; }
        public List<string> ForceSideEffectParameter { get; set; }

        public virtual bool IsLightSide
        {
            get
            {
                // ForceSide holds the integer value of a Consts.Force.ForceType member; a value
                // matching neither Light nor Dark makes both side properties false.
                return (this.ForceSide == (int)Consts.Force.ForceType.Light);
            }
        }

        public virtual bool IsDarkSide
        {
            get
            {
                return (this.ForceSide == (int)Consts.Force.ForceType.Dark);
            }
        }

        public virtual bool ShouldShuffleDeck { get; set; }

        public virtual float DefaultLife
        {
            get
            {
                return this.defaultLife;
            }
            protected set
            {
                this.defaultLife = value;
            }
        }

        public virtual float Life
        {
            get
            {
                return this.life;
            }
            set
            {
                this.life = value;
                // DefaultLife follows Life until a positive value is assigned: Life = 0 then Life
                // = 100 gives DefaultLife 100, and a later Life = 40 leaves it at 100.
                if (this.DefaultLife <= 0f)
                {
                    this.DefaultLife = value;
                }
            }
        }

        public virtual float CurrentCost
        {
            get
            {
                return this.currentCost;
            }
            set
            {
                this.currentCost = value;
            }
        }

        public virtual float CostMax
        {
            get
            {
                return this.costMax;
            }
            set
            {
                this.costMax = value;
                // The first CostMax assignment fills a cost still at its initial -1: CostMax = 5
                // gives CurrentCost 5, and a later CostMax = 8 leaves CurrentCost unchanged.
                if (this.CurrentCost < 0f)
                {
                    this.CurrentCost = value;
                }
            }
        }

        public virtual float CostIncrement { get; set; }
        public virtual int CardMaxPerRow { get; set; }

        public float LeaderEffect { get; set; }
        public List<string> LeaderEffectParameter { get; set; }
        public float AccuracyRateMax { get; set; }
        public float AccuracyRateMin { get; set; }
        public Dictionary<int, float> AttackCoefficients { get; set; }
        public Dictionary<string, float> SpecialCoefficients { get; set; }
        public Dictionary<string, float> RecoveryCoefficients { get; set; }
        public List<int> LifeAttackCoefficients { get; set; }
        public float IntervalTime { get; set; }

        public int Intelligence
        {
            get
            {
                return intelligence;
            }
            set
            {
                intelligence = value;
                // Values other than 1 and 2, including negatives, fall back to the first routine.
                switch (intelligence)
                {
                    case (1):
                        this.determineRow = this.determineRowOnTheory1;
                        break;
                    case (2):
                        this.determineRow = this.determineRowOnTheory2;
                        break;
                    default:    // 知性0
                        this.determineRow = this.determineRowOnTheory0;
                        break;
                }
            }
        }

        /// <summary>
        /// 行を決める(ちゃんと考えて決める)
        /// </summary>
        /// <returns>The row.</returns>
        private int determineRowOnTheory0()
        {
            int targetRow = -1;
            int minRowChainBattle = QuestGameManager.Instance.Stage.Lines;

            for (int row = 0; row < QuestGameManager.Instance.Stage.Rows; row++)
            {
                //最前列の行にカードがあったらalready
                if (QuestGameManager.Instance.Stage.GetCard(QuestGameManager.Instance.Stage.Lines - 1, row) != null)
                {
                    continue;
                }

                // 対戦中のカードの数
                int rowChainBattle = 0;

                // 一番プレイヤーの近いマスから確認していく
                for (int chainLength = QuestGameManager.Instance.Stage.Lines - 1; chainLength >= 0; chainLength--)
                {
                    var card = QuestGameManager.Instance.Stage.GetCard(chainLength, row);
                    if (card != null && card.Owner == QuestGameManager.Instance.Enemy)
                    {
                        rowChainBattle++;   // cardが存在する回数+1
                    }
                }

                //最小よりチェインの回数が少ない行だった 
                if (rowChainBattle < minRowChainBattle)
                {
                    minRowChainBattle = rowChainBattle;
                    targetRow = row;
                }
            }

            return targetRow;
        }

        /// <summary>
        /// 行を決める(ちゃんと考えて決める、IntelligenceがConstants.IntelligenceType.NORMAL用)
        /// </summary>
        /// <returns>The row.</returns>
        private int determineRowOnTheory1()
        {
            // Same scan as the routine above, except that it counts cards owned by the player
            // rather than the enemy.
            int targetRow = -1;
            int minRowChainBattle = QuestGameManager.Instance.Stage.Lines;

            for (int row = 0; row < QuestGameManager.Instance.Stage.Rows; row++)
            {
                //最前列の行にカードがあったらalready
                if (QuestGameManager.Instance.Stage.GetCard(QuestGameManager.Instance.Stage.Lines - 1, row) != null)
                {
                    continue;
                }

                // 対戦中のカードの数
                int rowChainBattle = 0;

                // 一番プレイヤーの近いマスから確認していく
                for (int chainLength = QuestGameManager.Instance.Stage.Lines - 1; chainLength >= 0; chainLength--)
                {
                    var card = QuestGameManager.Instance.Stage.GetCard(chainLength, row);
                    if (card != null && card.Owner == QuestGameManager.Instance.Player)
                    {
                        rowChainBattle++;   // cardが存在する回数+1
                    }
                }
                //最小よりチェインの回数が少ない行だった 
                if (rowChainBattle < minRowChainBattle)
                {
                    minRowChainBattle = rowChainBattle;
                    targetRow = row;
                }
            }

            return targetRow;
        }

        /// <summary>
        /// 行を決める(ちゃんと考えて決める、IntelligenceがConstants.IntelligenceType.HIGH用)
        /// </summary>
        /// <returns>The row.</returns>
        private int determineRowOnTheory2()
        {
            int targetRow = -1;

            bool[] existedPlayerCardOnLinesZero = new bool[QuestGameManager.Instance.Stage.Rows]; //自身のカードが存在するか最前列に存在するか
            int[] defensiveCount = new int[QuestGameManager.Instance.Stage.Rows];       //防御が置かれている枚数
            int[] offensiveCount = new int[QuestGameManager.Instance.Stage.Rows];       //攻撃が置かれている枚数

            int minDefensiveCount = QuestGameManager.Instance.Stage.Lines;
            int minOffensiveCount = QuestGameManager.Instance.Stage.Lines;

            // Defense counts player cards and offense counts the remaining cards. targetRow ends
            // as the first row with the fewest non-player cards, skipping full rows.
            for (int row = 0; row < QuestGameManager.Instance.Stage.Rows; row++)
            {
                //最前列の行に相手カードがあったらalready
                QuestCard cardOnLinesZero = QuestGameManager.Instance.Stage.GetCard(QuestGameManager.Instance.Stage.Lines - 1, row);
                // Set when any card, whichever its owner, sits on the front line; such rows are
                // left out of the offensive choice and of the later candidates.
                existedPlayerCardOnLinesZero[row] = (cardOnLinesZero != null) ? true : false;

                for (int chainLength = QuestGameManager.Instance.Stage.Lines - 1; chainLength >= 0; chainLength--)
                {
                    var card = QuestGameManager.Instance.Stage.GetCard(chainLength, row);
                    if (card != null)
                    {
                        if (card.Owner == QuestGameManager.Instance.Player)
                        {
                            defensiveCount[row]++;   // cardが存在する回数
                        }
                        else
                        {
                            offensiveCount[row]++;   // cardが存在する回数
                        }
                    }
                }

                //防御が使用されている回数を保存
                if (defensiveCount[row] < minDefensiveCount)
                {
                    minDefensiveCount = defensiveCount[row];
                }

                if (!existedPlayerCardOnLinesZero[row] && offensiveCount[row] < minOffensiveCount)
                {
                    minOffensiveCount = offensiveCount[row];
                    targetRow = row;
                }
            }

            //自分が存在する行のうち防御カードが数が少ない方に配置
            if (minDefensiveCount == 0 && !existedPlayerCardOnLinesZero[getIndexOfMinValueOf(defensiveCount)])
            {
                // When some row has no player card, the first such row (getIndexOfMinValueOf keeps
                // the earliest minimum) is returned if its front square is empty; if that first
                // row is blocked, the later steps run even when another zero row is open.
                return getIndexOfMinValueOf(defensiveCount);
            }


            // Otherwise look at the line just behind the front (Lines - 2): rows where it holds a
            // player card and the front is open keep their player-card count, and every other row
            // gets -1.
            int[] defensiveCountOnAttackTarget = new int[QuestGameManager.Instance.Stage.Rows];

            //最前に置かれているのが自分のカードだったら検討対象とする
            int rowIndex = QuestGameManager.Instance.Stage.Lines - 2;
            for (int i = 0; i < QuestGameManager.Instance.Stage.Rows; i++)
            {
                QuestCard frontCard = QuestGameManager.Instance.Stage.GetCard(rowIndex, i);
                if (frontCard != null && frontCard.Owner == QuestGameManager.Instance.Player && !existedPlayerCardOnLinesZero[i])
                {
                    defensiveCountOnAttackTarget[i] = defensiveCount[i];
                }
                else
                {
                    defensiveCountOnAttackTarget[i] = -1;
                }
            }

            // Any candidate lifts the maximum above -1; the row with the most player cards wins,
            // earliest on ties. Example: candidates -1, 2, 3 give row 2.
            if (Mathf.Max(defensiveCountOnAttackTarget) != -1)
            {
                return getIndexOfMaxValueOf(defensiveCountOnAttackTarget);
            }
            else
            {
                // Fallback when nothing qualifies; full rows were skipped when choosing this value.
                return targetRow;
            }
        }

        private int getIndexOfMinValueOf(int[] array)
        {
            // Returns the first index holding the smallest value, so ties keep the lower index; an
            // empty array throws at array[0].
            int min = array[0];
            int minIndex = 0;

            for (int i = 1; i < array.Length; i++)
            {
                if (array[i] < min)
                {
                    min = array[i];
                    minIndex = i;
                }
            }

            return minIndex;
        }

        private int getIndexOfMaxValueOf(int[] array)
        {
            // Mirror of the minimum search: returns the first index holding the largest value.
            int max = array[0];
            int maxIndex = 0;

            for (int i = 1; i < array.Length; i++)
            {
                if (array[i] > max)
                {
                    max = array[i];
                    maxIndex = i;
                }
            }

            return maxIndex;
        }
        /// <summary>
        /// Shuffles the deck.
        /// </summary>
        /// <param name="seed">Seed.</param>
        protected virtual void ShuffleDeck(int seed = 0)
        {
            // Fisher–Yates shuffle: each position from the end swaps with a random position at or
            // before it. A given seed always gives the same order; Start passes GetHashCode. With
            // three cards, i = 2 picks from 0..2 and i = 1 from 0..1.
            System.Random rnd = new System.Random(seed);

            for (int i = this.Deck.Count - 1; i > 0; i--)
            {
                int index = rnd.Next(i + 1);
                QuestCard tmp = this.Deck[index];
                this.Deck[index] = this.Deck[i];
                this.Deck[i] = tmp;
            }
        }

        /// <summary>
        /// Draws the card from this.Deck[index]
        /// </summary>
        /// <returns>The card.</returns>
        /// <param name="index">Index.</param>
        public virtual QuestCard DrawCard(int index = 0)
        {
            // Returns null without touching the deck for a missing or empty deck, an out-of-range
            // index, or a card whose play animation has not finished; in the last case the same
            // draw can be tried again later.
            if (this.Deck == null || this.Deck.Count == 0)
            {
                return null;
            }
            if (index < 0 || index > this.Deck.Count - 1)
            {
                return null;
            }

            QuestCard card = this.Deck[index];
            if (!card.HasFinishedPlayingCardAnimation())
            {
                return null;
            }
            else
            {
                // カードが次に描画された時に備えてデフォルトの倍率をカードにセットしておく
                card.UseDefaultParameter();
                // 画面描画中の可能性
                card.gameObject.SetActive(true);
                this.Deck.RemoveAt(index);
            }

            return card;
        }

        /// <summary>
        /// Draws the serial card in resume play.
        /// </summary>
        /// <returns>The serial card in resume play.</returns>
        /// <param name="serial">Serial.</param>
        public virtual QuestCard DrawSerialCardInResumePlay(string serial)
        {
            // draw
            QuestCard card = this.GetDeckCardBySerial(serial);
            if (card == null)
            {
                // 無効なserialの場合はnull
                return null;
            }

            // カードが次に描画された時に備えてデフォルトの倍率をカードにセットしておく
            card.UseDefaultParameter();
            // 画面描画中の可能性
            card.gameObject.SetActive(true);
            // Unlike DrawCard, this path does not wait for the card's play animation to finish
            // before taking it out of the deck.
            this.Deck.Remove(card);

            return card;
        }

        /// <summary>
        /// Gets the deck card by serial.
        /// </summary>
        /// <returns>The deck card by serial.</returns>
        /// <param name="serial">Serial.</param>
        public QuestCard GetDeckCardBySerial(string serial)
        {
            // Linear search returning the first deck card whose CardSerial matches; null for a
            // missing or empty deck or when nothing matches.
            if (this.Deck == null || this.Deck.Count == 0)
            {
                return null;
            }
            foreach (QuestCard card in this.Deck)
            {
                if (card.CardSerial == serial)
                {
                    return card;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the card.
        /// </summary>
        /// <returns>The card.</returns>
        /// <param name="serial">Serial.</param>
        public QuestCard GetCardBySerial(string serial)
        {
            // Same search over all owned cards, including those currently out of the deck.
            if (this.Cards == null || this.Cards.Count == 0)
            {
                return null;
            }
            foreach (QuestCard card in this.Cards)
            {
                if (card.CardSerial == serial)
                {
                    return card;
                }
            }

            return null;
        }

        protected virtual int DetermineRow()
        {
            if (this.determineRow == null)
            {
                return -1;
            }

            return this.determineRow();
        }

        /// <summary>
        /// Hook called by Start after the deck is built and shuffled; empty here.
        /// </summary>
        protected virtual void resumePlayLoadData()
        {
        }

        /// <summary>
        /// Return the card to this.Deck.
        /// </summary>
        /// <returns><c>true</c> if this instance return to deck the specified card; otherwise, <c>false</c>.</returns>
        /// <param name="card">Card.</param>
        public virtual bool ReturnToDeck(QuestCard card)
        {
            // Accepts only a card owned by this character, listed in Cards and not already in
            // Deck, and appends it to the end of the deck; anything else returns false and changes
            // nothing. Deck must already exist, as it does after Start.
            if (this.Cards != null && card != null && card.Owner == this && this.Cards.Contains(card) && !this.Deck.Contains(card))
            {
                this.Deck.Add(card);
                return true;
            }
            return false;
        }

        public Dictionary<string, string> GetCheatCheckCardParamator(Dictionary<string, string> dic)
        {
            if (this.Cards != null)
            {
                // Writes three entries per card in Cards order, keyed by position: cid0, cac0,
                // cax0, then cid1 and so on. Dictionary.Add throws on an existing key, so the
                // dictionary passed in must not already hold these keys.
                int n = 0;
                foreach (QuestCard c in this.Cards)
                {
                    int num = n++;
                    dic.Add("cid" + num.ToString(), c.CardSerial);
                    dic.Add("cac" + num.ToString(), c.LogAttackCount.ToString());
                    dic.Add("cax" + num.ToString(), c.LogAttackMax.ToString());
                }
            }

            return dic;
        }

        /// <summary>
        /// 再開プレイ用のカードをスタジオ上へ直接配置する。
        /// </summary>
        /// <param name="serial"></param>
        /// <param name="line"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public QuestCard SetStageSerialCardInResumePlay(string serial, int line, int row)
        {
            // draw
            QuestCard card = this.DrawSerialCardInResumePlay(serial);

            // The idle pose with cost hidden is applied only when the stage accepts the card at
            // the given line and row; the drawn card is returned either way.
            if (card != null && QuestGameManager.Instance.Stage.PutInResumePlay(card, line, row))
            {
                // アニメーション
                card.CostVisible = false;
                card.PlayCardAnimation("Idle", 0f);
            }

            return card;
        }

        protected virtual void Awake()
        {
            this.IsInitialized = false;
        }

        protected virtual IEnumerator Start()
        {
            // Polls once per frame until the game is playing, so the deck is not built before
            // then.
            while (QuestGameManager.Instance.GameState != QuestGameManager.GameStateType.Playing)
            {
                yield return null;
            }

            if (this.Cards != null)
            {
                // A new list holding the same card objects, so drawing from Deck does not shrink
                // Cards.
                this.Deck = new List<QuestCard>(this.Cards);
                if (this.ShouldShuffleDeck)
                {
                    this.ShuffleDeck(this.GetHashCode());
                }

                this.resumePlayLoadData();
            }

            // Set even when Cards is null, in which case Deck is left as it was.
            this.IsInitialized = true;
        }

    }
}
