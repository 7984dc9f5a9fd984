/*
 * Slides a RectTransform between a closed anchoredPosition and an open one, using the same
 * four-state cycle as SlidableCurtain. Open and Close set the target and enter Opening or Closing.
 * Update eases toward the target with SmoothDamp on unscaled time. Once within epsilon, it calls
 * OpenImmediately or CloseImmediately, which snap the position, set the settled state, fire the
 * events and, when closing, deactivate the object.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Jalvabex.Controllers.Slidable
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class SlidableDrawer : MonoBehaviour, ISlidable
    {
        /* field */

        [SerializeField] protected Vector2 firstAnchoredPosition;
        [SerializeField] protected Vector2 lastAnchoredPosition;
        [SerializeField] protected float duration;
        [SerializeField] protected UnityEvent onOpen;
        [SerializeField] protected UnityEvent onOpened;
        [SerializeField] protected UnityEvent onClose;
        [SerializeField] protected UnityEvent onClosed;
        /// <summary>
        /// Tolerance in anchored-position units; it is squared to 4 for the comparison in Update.
        /// </summary>
        protected const float epsilon = 2f;
        protected float time;

        protected Vector2 currentAnchorPosition;
        protected Vector2 destAnchorPosition;
        /// <summary>
        /// SmoothDamp velocity kept between frames.
        /// </summary>
        protected Vector2 velocity;
        protected StateType state;
        protected RectTransform rectTransform;

        /* event */

        public event System.Action OnBeginChangeOfWindowHeight = () => { };

        public event System.Action OnEndChangeOfWindowHeight = () => { };

        /* abstraction interface implementation */

        public virtual StateType State
        {
            get { return state; }
        }

        public virtual Vector2 DestAnchorPosition { get { return destAnchorPosition; } }

        public virtual void Open()
        {
            // Activating first lets Update run the slide.
            gameObject.SetActive(true);
            state = StateType.Opening;
            destAnchorPosition = lastAnchoredPosition;
            onOpen.Invoke();
            OnBeginChangeOfWindowHeight();
        }

        public virtual void OpenImmediately()
        {
            gameObject.SetActive(true);
            state = StateType.Opened;
            {
                var vec = destAnchorPosition = lastAnchoredPosition;
                rectTransform.anchoredPosition = currentAnchorPosition = vec;
            }
            onOpened.Invoke();
            OnEndChangeOfWindowHeight();
        }

        public virtual void Close()
        {
            gameObject.SetActive(true);
            state = StateType.Closing;
            destAnchorPosition = firstAnchoredPosition;
            onClose.Invoke();
            OnBeginChangeOfWindowHeight();
        }

        public virtual void CloseImmediately()
        {
            // Deactivating ends the closed cycle; Open and OpenImmediately activate the object
            // again.
            gameObject.SetActive(false);
            state = StateType.Closed;
            {
                var vec = destAnchorPosition = firstAnchoredPosition;
                rectTransform.anchoredPosition = currentAnchorPosition = vec;
            }
            onClosed.Invoke();
            OnEndChangeOfWindowHeight();
        }

        /* Unity */

        protected virtual void Awake()
        {
            time = 0f;
            state = StateType.Closed;
            currentAnchorPosition = velocity = Vector2.zero;
            rectTransform = GetComponent<RectTransform>();
        }

        protected virtual void OnEnable()
        {
            {
                // Each enable puts the drawer back at the closed position. Unlike the curtain,
                // state is left as it was, so an Opened drawer stays Opened while drawn at the
                // closed position.
                var vec = firstAnchoredPosition;
                rectTransform.anchoredPosition = currentAnchorPosition = destAnchorPosition = vec;
            }
        }

        protected virtual void Update()
        {
            // Settled states do no work.
            if (state == StateType.Closed || state == StateType.Opened)
            {
                return;
            }

            const float len = epsilon * epsilon;
            // Snaps and finishes once within 2 units. For example, a gap of (1,1) has squared
            // length 2, which is below 4.
            if ((currentAnchorPosition - destAnchorPosition).sqrMagnitude <= len)
            {
                if (state == StateType.Closing)
                {
                    CloseImmediately();
                }
                else
                {
                    OpenImmediately();
                }
                return;
            }

            {
                // Unscaled delta time keeps the slide moving while Time.timeScale is 0.
                var sv = Vector2.SmoothDamp(
                    currentAnchorPosition,
                    destAnchorPosition,
                    ref velocity,
                    duration,
                    float.PositiveInfinity,
                    Time.unscaledDeltaTime);
                rectTransform.anchoredPosition = currentAnchorPosition = sv;
            }
        }
    }
}
