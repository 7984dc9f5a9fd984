/*
 * Drives a card-by-card reveal through an Animator whose "card_now" integer holds the one-based
 * card position, while the manager supplies the card count, rarities and event flags. Start reads
 * the count and three event flags once. UpdateState pushes the card at card_now into the text,
 * card and bars, sets the animator's rarity and then advances card_now. Forward picks the next
 * animator state and switches to an event sequence once the last card has been passed. The
 * remaining methods show or hide the skip and next buttons from rarity, position and event flags.
 */
namespace Jalvabex.Gacha.Gacha
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Animator から Swfc から データ引っ張ってくる Like Component
    /// </summary>
    [RequireComponent(typeof(Animator), typeof(Jalvabex.Tween.TweenBehaviour))]
    public sealed class GachaGachaHelper : Jalvabex.Tween.TweenObject
    {
        /// <summary>
        /// キャッシュ
        /// </summary>
        private Animator animator;

        [SerializeField]
        [Header("UI")]
        private Text textCurrentCardIndex;
        [SerializeField]
        private Button buttonSkip;
        [SerializeField]
        private Button buttonNext;

        [SerializeField]
        [Header("3D Objects")]
        private GachaGachaCard card;
        [SerializeField]
        private GachaGachaBars bars;

        #region swfc

        /// <summary>
        /// Stays 1 until Start reads card_num.
        /// </summary>
        private int length = 1;
        private EventData redraw3 = new EventData();
        private EventData warship = new EventData();
        private EventData nineTile = new EventData();

        /// <summary>
        /// Holds one event's flag from the manager and a counter, which only redraw3 uses. A flag
        /// counts as on only when it is exactly 1.
        /// </summary>
        [System.Serializable]
        private struct EventData
        {
            private int flag;
            private int counter;

            public int Flag
            {
                get
                {
                    return flag;
                }
                set
                {
                    flag = value;
                }
            }

            public int Counter
            {
                get
                {
                    return counter;
                }
                set
                {
                    counter = value;
                }
            }

            public bool IsOn { get { return flag == 1; } }
        }

        #endregion

        protected override void OnEnable()
        {
            base.OnEnable();
            // RequireComponent makes sure an Animator exists, so this lookup finds one before any
            // public method runs after enabling.
            animator = GetComponent<Animator>();
        }

        // Use this for initialization
        void Start()
        {
            // These values are read once, so changes in the manager after Start are not seen here.
            length = manager.GetInt("card_num");

            redraw3.Flag = manager.GetInt("event_num");
            warship.Flag = manager.GetInt("legion_num");
            nineTile.Flag = manager.GetInt("tile_num");
        }

        public void Forward()
        {
            var cardNow = animator.GetInteger("card_now");
            // UpdateState has already advanced card_now, so subtracting one gives the card last
            // shown. For example, after the third of three cards card_now is 4, nextNow is 3 and
            // it equals length.
            var nextNow = cardNow - 1;

            string s = "Forward";

            // Only the first flag that is on is looked at, in the order redraw3, warship,
            // nineTile. If none is on, or the end is not reached, the plain Forward state plays.
            if (redraw3.IsOn)
            {
                if (nextNow == length)
                {
                    var colorType = manager.GetInt("hit_num");

                    // A hit_num of 0 is treated as 3, so the end state becomes Redraw3End03.
                    if (colorType == 0)
                    {
                        colorType = 3;
                    }

                    // The first time the end is reached plays Redraw3Start and the second plays
                    // the end state for the hit color. Any later time yields no state name, so
                    // nothing plays.
                    switch (redraw3.Counter)
                    {
                        case 1:
                            s = string.Format("Redraw3End0{0}", colorType.ToString());
                            break;
                        case 0:
                            s = "Redraw3Start";
                            break;

                        default:
                            s = null;
                            break;
                    }
                    // The counter rises on every call that reaches the end, so the choice above
                    // moves on each time.
                    redraw3.Counter++;
                }
            }
            else if (warship.IsOn)
            {
                if (nextNow == length)
                {
                    s = "LegionWar0";
                }
            }
            else if (nineTile.IsOn)
            {
                if (nextNow == length)
                {
                    s = "9TileStart";
                }
            }

            // A null name skips Play and leaves the animator in its current state.
            if (!string.IsNullOrEmpty(s))
            {
                animator.Play(s, 0);
            }
        }

        public void UpdateState()
        {
            var cardNow = animator.GetInteger("card_now");
            // The rarity and the card components use card_now before it is advanced, so the card
            // shown is the one at the current position.
            var cardRare = manager.GetInt(string.Format("card_rare_{0}", cardNow.ToString()));

            this.textCurrentCardIndex.text = cardNow.ToString();

            this.card.OnNext(cardNow);
            this.bars.OnNext(cardNow);

            this.animator.SetInteger("rarity", cardRare);
            // The advance prepares the next call. It also makes Forward's cardNow minus one point
            // at the card just shown.
            this.animator.SetInteger("card_now", cardNow + 1);
        }

        public void SetSkipAndNextDisabled()
        {
            this.buttonSkip.gameObject.SetActive(false);
            this.buttonNext.gameObject.SetActive(false);
        }

        public void SetSkipEnabledAndNextDisabled()
        {
            this.buttonSkip.gameObject.SetActive(true);
            this.buttonNext.gameObject.SetActive(false);
        }

        public void SetSkipDisabledAndNextEnabled()
        {
            this.buttonSkip.gameObject.SetActive(false);
            this.buttonNext.gameObject.SetActive(true);
        }

        public void SetSkipAndNextWhenBeforeStart()
        {
            var cardNow = animator.GetInteger("card_now");
            // Rarity is read at the same card_now index that UpdateState would use next.
            var cardRare = manager.GetInt(string.Format("card_rare_{0}", cardNow.ToString()));

            // A card of rarity 3 or more hides both buttons.
            if (cardRare >= 3)
            {
                this.SetSkipAndNextDisabled();
                return;
            }


            // When any event flag is on and rarity is below 3, both buttons are left as they were.
            // Otherwise skip shows before the last card, and next shows at it, for example at card
            // 5 of 5.
            if (!redraw3.IsOn && !warship.IsOn && !nineTile.IsOn)
            {
                if (cardNow < length)
                {
                    this.SetSkipEnabledAndNextDisabled();
                }
                else
                {
                    this.SetSkipDisabledAndNextEnabled();
                }
            }
        }

        public void SetSkipAndNextWhenMainEnd()
        {
            var cardNow = animator.GetInteger("card_now");
            var nextNow = cardNow - 1;

            // Skip stays until the last card has passed. With any event flag on, this method
            // always shows skip and hides next.
            if (nextNow < length || redraw3.IsOn || warship.IsOn || nineTile.IsOn)
            {
                this.SetSkipEnabledAndNextDisabled();
            }
            else
            {
                this.SetSkipDisabledAndNextEnabled();
            }
        }
    }
}
