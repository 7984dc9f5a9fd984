/*
 * Animates a RectTransform's anchors between a closed pair (firstAnchorMin/Max) and an open pair
 * (lastAnchorMin/Max) through four states. Open and Close activate the GameObject, set the
 * destination, and enter Opening or Closing. Update then eases both anchors toward the destination
 * with SmoothDamp each frame. Once both anchors are close enough, it calls OpenImmediately or
 * CloseImmediately, which snap the anchors, set Opened or Closed, fire the Unity events and, when
 * closing, deactivate the object. SlidableChatWindow overrides several of these virtual members
 * and calls the base versions.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Jalvabex.Controllers.Slidable
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class SlidableCurtain : MonoBehaviour, ISlidable
    {
        /* field */

        [SerializeField] protected Vector2 firstAnchorMin;
        [SerializeField] protected Vector2 firstAnchorMax;
        /// <summary>
        /// Anchors of the open state; Open and OpenImmediately target them.
        /// </summary>
        [SerializeField] protected Vector2 lastAnchorMin;
        [SerializeField] protected Vector2 lastAnchorMax;
        /// <summary>
        /// Smooth time for SmoothDamp, roughly the time needed to reach the target rather than an
        /// exact length.
        /// </summary>
        [SerializeField] protected float duration;
        [SerializeField] protected UnityEvent onOpen;
        [SerializeField] protected UnityEvent onOpened;
        [SerializeField] protected UnityEvent onClose;
        [SerializeField] protected UnityEvent onClosed;
        /// <summary>
        /// Tolerance in anchor units. Update compares squared distances against its square,
        /// 0.0000390625, so no square root is needed.
        /// </summary>
        protected const float epsilon = .00625f;
        protected float time;

        protected Vector2 currentAnchorMin;
        protected Vector2 currentAnchorMax;
        protected Vector2 destAnchorMin;
        protected Vector2 destAnchorMax;
        /// <summary>
        /// SmoothDamp velocities carried between frames, one for each anchor.
        /// </summary>
        protected Vector2 velocityAnchorMin;
        protected Vector2 velocityAnchorMax;
        protected StateType state;
        protected RectTransform rectTransform;

        /* event */

        public event System.Action OnBeginChangeOfWindowHeight = () => { };

        /// <summary>
        /// The begin event fires from Open and Close, the end event from the Immediately methods.
        /// Both start with empty handlers so they can be raised without null checks.
        /// </summary>
        public event System.Action OnEndChangeOfWindowHeight = () => { };

        /* abstraction interface implementation */

        public virtual StateType State
        {
            get { return state; }
        }

        public virtual Vector2 CurrentAnchorMin
        {
            get { return currentAnchorMin; }
        }

        public virtual Vector2 CurrentAnchorMax
        {
            get { return currentAnchorMax; }
        }

        public virtual Vector2 DestAnchorMin { get { return destAnchorMin; } }
        public virtual Vector2 DestAnchorMax { get { return destAnchorMax; } }

        public virtual void Open()
        {
            // Activating first lets Update run, since Unity does not call Update on inactive
            // objects.
            gameObject.SetActive(true);
            state = StateType.Opening;
            destAnchorMin = lastAnchorMin;
            destAnchorMax = lastAnchorMax;
            onOpen.Invoke();
            OnBeginChangeOfWindowHeight();
        }

        public virtual void OpenImmediately()
        {
            gameObject.SetActive(true);
            state = StateType.Opened;
            {
                var vec = destAnchorMin = lastAnchorMin;
                rectTransform.anchorMin = currentAnchorMin = vec;
            }
            {
                var vec = destAnchorMax = lastAnchorMax;
                rectTransform.anchorMax = currentAnchorMax = vec;
            }
            onOpened.Invoke();
            OnEndChangeOfWindowHeight();
        }

        public virtual void Close()
        {
            gameObject.SetActive(true);
            state = StateType.Closing;
            destAnchorMin = firstAnchorMin;
            destAnchorMax = firstAnchorMax;
            onClose.Invoke();
            OnBeginChangeOfWindowHeight();
        }

        public virtual void CloseImmediately()
        {
            gameObject.SetActive(false);
            // Fetched here as well because CloseImmediately can be called before Awake, which
            // Unity runs only once the object is active.
            if (rectTransform == null) rectTransform = GetComponent<RectTransform>();
            state = StateType.Closed;
            {
                var vec = destAnchorMin = firstAnchorMin;
                rectTransform.anchorMin = currentAnchorMin = vec;
            }
            {
                var vec = destAnchorMax = firstAnchorMax;
                rectTransform.anchorMax = currentAnchorMax = vec;
            }
            onClosed.Invoke();
            OnEndChangeOfWindowHeight();
        }

        /* Unity */

        protected virtual void Awake()
        {
            time = 0f;
            state = StateType.Closed;
            velocityAnchorMin = velocityAnchorMax = Vector2.zero;
            rectTransform = GetComponent<RectTransform>();
        }

        protected virtual void OnEnable()
        {
            // Each enable restarts from the closed anchors, so an Opened state is turned back to
            // Closed; Opening and Closing continue animating from there.
            if (state == StateType.Opened) state = StateType.Closed;
            {
                var vec = firstAnchorMin;
                rectTransform.anchorMin = currentAnchorMin = destAnchorMin = vec;
            }
            {
                var vec = firstAnchorMax;
                rectTransform.anchorMax = currentAnchorMax = destAnchorMax = vec;
            }
        }

        protected virtual void Update()
        {
            if (state == StateType.Closed || state == StateType.Opened)
            {
                return;
            }

            const float len = epsilon * epsilon;
            // Finishes only when both anchors are within epsilon, then snaps and returns.
            if ((currentAnchorMin - destAnchorMin).sqrMagnitude <= len &&
                (currentAnchorMax - destAnchorMax).sqrMagnitude <= len)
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
                // Unscaled delta time keeps the animation running while Time.timeScale is 0, and
                // the infinite maximum speed leaves the speed unlimited.
                var sv = Vector2.SmoothDamp(
                    currentAnchorMin,
                    destAnchorMin,
                    ref velocityAnchorMin,
                    duration,
                    float.PositiveInfinity,
                    Time.unscaledDeltaTime);
                rectTransform.anchorMin = currentAnchorMin = sv;
            }

            {
                var sv = Vector2.SmoothDamp(
                    currentAnchorMax,
                    destAnchorMax,
                    ref velocityAnchorMax,
                    duration,
                    float.PositiveInfinity,
                    Time.unscaledDeltaTime);
                rectTransform.anchorMax = currentAnchorMax = sv;
            }
        }
    }
}
