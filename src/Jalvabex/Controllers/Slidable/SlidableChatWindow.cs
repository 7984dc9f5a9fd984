/*
 * Shows the legion chat as a resizable curtain panel. It subscribes to ChatManager's new-message
 * event and rebuilds its ControllerChatElement rows from a sorted list of chats, reusing rows
 * parked in a hidden pool. Messages newer than the last seen ID are counted as unread, and the
 * list glides to the newest entry. A drag handle resizes the panel by setting the base class's
 * open anchor and saving the height in SystemData. Each frame, Update reads membership and
 * connection state from ChatManager, creates or destroys the announce, spinner and unconnectable
 * overlays to match, and culls rows outside the window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Jalvabex.Chats;
using Jalvabex.Utils;
using Jalvabex.Localizations;
using Jalvabex.Core;

namespace Jalvabex.Controllers.Slidable
{
    /// <summary>
    /// Awake keeps one live instance in the static field instance. Any later copy destroys its own
    /// GameObject before subscribing to anything.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class SlidableChatWindow : SlidableCurtain, IPointerDownHandler
    {
        /* Singleton */

        static SlidableChatWindow instance;

        /* field */

        [SerializeField] float drawSensivity = .2f;
        /// <summary>
        /// Smooth time in seconds that toBottomCoroutine passes to SmoothDamp, so it sets how fast
        /// the list glides to the bottom rather than an exact duration.
        /// </summary>
        [SerializeField] float timeScrollToBottomWhenNewMessagesWereReceived = .5f;
        /// <summary>
        /// Smallest open height, as a fraction of screen height, that a legion member can drag the
        /// window to; non-members are held at 0.5 instead.
        /// </summary>
        [SerializeField] float minY = .1f;
        /// <summary>
        /// When true, only chats whose SubmitType equals filter are built into the list.
        /// </summary>
        [SerializeField] bool useFilter;
        [SerializeField] SubmitType filter = SubmitType.Important;
        /// <summary>
        /// Panel that holds the list and the overlays; BottomMargin reads and writes its bottom
        /// offset.
        /// </summary>
        [SerializeField] RectTransform rectTransformBody;
        /// <summary>
        /// Inactive parent where rows wait for reuse; Awake deactivates it so parked rows are not
        /// drawn.
        /// </summary>
        [SerializeField] RectTransform rectTransformElementPool;
        [SerializeField] EventTrigger eventTriggerSize;
        [SerializeField] ScrollRect scrollRect;
        [SerializeField] Text textTitle;
        [SerializeField] GameObject gameObjectDropdownFilter;
        [SerializeField] ControllerChatElement prefabElement;
        [SerializeField] RectTransform prefabAnnounce;
        [SerializeField] RectTransform prefabSpinner;
        [SerializeField] RectTransform prefabUnconnectable;
        /// <summary>
        /// Holds ChatManager.ShouldStopCheck from the previous frame, so Update reacts only when
        /// that flag changes. Starting at true means a first frame with the flag already true does
        /// not raise the unconnectable overlay.
        /// </summary>
        bool prevChatState = true;
        bool isLegionMember;
        /// <summary>
        /// Stays true until the first batch of messages arrives or is found cached, so members see
        /// a spinner while waiting.
        /// </summary>
        bool enableSpinner = true;
        bool enableUnconnectable;
        int readMax;
        /// <summary>
        /// Messages with a key above this ID count as unread in updateMessages. It is reloaded from
        /// SystemData after each rebuild and reset to 0 by ClearMessages.
        /// </summary>
        ulong lastChatID;
        /// <summary>
        /// Unscaled time of the last culling pass in Update.
        /// </summary>
        float prevDrawTime;
        /// <summary>
        /// Rows currently placed in the list, in build order; Update's culling pass walks over
        /// them.
        /// </summary>
        List<ControllerChatElement> elements = new List<ControllerChatElement>();
        RectTransform announce;
        RectTransform spinner;
        RectTransform unconnectable;

        /* event */

        public event System.Action OnBeginDrag = () => { };

        /// <summary>
        /// Both drag events start with an empty handler, so they can be raised without a null
        /// check. They fire at the start and the end of a resize drag.
        /// </summary>
        public event System.Action OnEndDrag = () => { };

        /* property */

        public float BottomMargin
        {
            // Raising offsetMin.y lifts the body's bottom edge, leaving that much space under the
            // list.
            set
            {
                rectTransformBody.offsetMin = new Vector2(rectTransformBody.offsetMin.x, value);
            }

            get
            {
                return rectTransformBody.offsetMin.y;
            }
        }

        public bool UseFilter
        {
            // Rebuilds the list from the cached messages so the new filter state applies at once,
            // then updates the title. When the filter is on, filterName must hold an entry for the
            // current filter; Awake and OnEnable provide one only for Important.
            set
            {
                useFilter = value;

                if (ChatManager.HasCachedMessages)
                {
                    updateMessages(ChatManager.CachedMessages);
                }

                textTitle.text = value ? filterName[filter] : LocalizationManager.Instance.GetValue("UNITY_CLIENT_LEGION_CHAT");
            }

            get
            {
                return useFilter;
            }
        }

        public SubmitType Filter
        {
            // Same rebuild and title refresh as UseFilter; a new value changes the shown rows only
            // while useFilter is true.
            set
            {
                filter = value;

                if (ChatManager.HasCachedMessages)
                {
                    updateMessages(ChatManager.CachedMessages);
                }

                textTitle.text = useFilter ? filterName[filter] : LocalizationManager.Instance.GetValue("UNITY_CLIENT_LEGION_CHAT");
            }

            get
            {
                return filter;
            }
        }

        /* Coroutine */

        IEnumerator toBottomCoroutine()
        {
            // Started by name so that StopCoroutine with the same string can cancel it. A
            // normalized position of 0 is the bottom of the ScrollRect. Starting at 0.4, for
            // example, each frame eases the value toward 0 until it is 0.01 or less, then the
            // position is snapped to exactly 0.
            float pos = scrollRect.verticalNormalizedPosition;
            // Carries SmoothDamp's velocity between frames; it must persist across loop iterations
            // for the easing to work.
            float scrollVelocity = 0f;

            while (Mathf.Abs(pos) > .01f)
            {
                scrollRect.verticalNormalizedPosition = 
                    Mathf.SmoothDamp(
                        scrollRect.verticalNormalizedPosition,
                        0f,
                        ref scrollVelocity,
                        timeScrollToBottomWhenNewMessagesWereReceived);
                pos = scrollRect.verticalNormalizedPosition;
                yield return null;
            }

            scrollRect.verticalNormalizedPosition = 0f;
        }

        /* method */

        static Dictionary<SubmitType, string> filterName = new Dictionary<SubmitType, string>();

        /// <summary>
        /// Moves every row out of the content into the hidden pool and deactivates it. The loop
        /// runs backwards because reparenting removes children from the content.
        /// </summary>
        void flushMessages()
        {
            for (int i = scrollRect.content.childCount - 1; i >= 0; --i)
            {
                var child = scrollRect.content.GetChild(i);
                child.SetParent(rectTransformElementPool);
                child.gameObject.SetActive(false);
            }
            scrollRect.content.DetachChildren();
            elements.Clear();
        }

        /// <summary>
        /// Rebuilds the list from the received chats. While the window is visible, the auto-scroll
        /// restarts so the newest message glides into view. While hidden, the list jumps to the
        /// bottom, and the footer button at index 3 gets its notification flag if any unread
        /// message arrived.
        /// </summary>
        void onReceivedMessages(SortedList<ulong, Chat> chatList)
        {
            int updateVal = updateMessages(chatList);
            if (isActiveAndEnabled)
            {
                StopCoroutine("toBottomCoroutine");
                StartCoroutine("toBottomCoroutine");
            }
            else
            {
                if (updateVal > 0)
                {
                    Controller.Footer.ButtonSettings[3].Notification = true;
                }
                scrollRect.verticalNormalizedPosition = 0;
            }

            // The first delivery ends the waiting spinner; validateSpinner removes it on the next
            // Update.
            enableSpinner = false;
        }

        /**
         * @brief メッセージを更新する
         * @param chatList メッセージリスト
         * @return 既読ではないメッセージの数
         */
        int updateMessages(SortedList<ulong, Chat> chatList)
        {
            // Every call rebuilds from scratch: all rows go back to the pool first, then one row
            // is taken for each shown chat in ascending key order.
            flushMessages();

            int unreadMessages = 0;
            foreach (var item in chatList)
            {
                // Filtered-out chats are neither built nor counted as unread.
                if (useFilter && filter != item.Value.SubmitType)
                { 
                    continue;
                }

                ControllerChatElement element;

                // Reuses the first pooled row if there is one; a new row is instantiated only when
                // the pool is empty.
                if (rectTransformElementPool.childCount > 0)
                {
                    var child = rectTransformElementPool.GetChild(0);
                    element = child.GetComponent<ControllerChatElement>();
                }
                else
                {
                    element = Instantiate(prefabElement);
                }

                // Reparenting takes the row out of the pool, so the next GetChild(0) returns a
                // different row.
                element.RectTransform.SetParent(scrollRect.content);
                // SetParent keeps world scale by default, which can change localScale, so the
                // scale is reset to 1.
                element.RectTransform.localScale = Vector3.one;
                element.gameObject.SetActive(true);
                element.Show();

                element.Chat = item.Value;
                element.name = item.Key.ToString();

                // Keys above lastChatID are new. With lastChatID 10 and keys 8, 11 and 12 shown,
                // for example, 11 and 12 count and the method returns 2. Speak is called on new
                // rows only while the window is active.
                if (item.Key > lastChatID)
                {
                    if (isActiveAndEnabled)
                    {
                        element.Speak();
                    }
                    ++unreadMessages;
                }

                elements.Add(element);
                // Places the row at its key's index in the full sorted list, so rows appear in key
                // order.
                element.RectTransform.SetSiblingIndex(chatList.IndexOfKey(item.Key));
            }
            // lastChatID is taken from SystemData rather than from the keys seen here, so that
            // stored value decides which messages count as new next time.
            lastChatID = SystemData.LastLegionChatID;
            return unreadMessages;
        }

        void onEventTriggerSizeBeginDrag(BaseEventData e)
        {
            OnBeginDrag();
        }

        void onEventTriggerSizeDrag(BaseEventData e)
        {
            PointerEventData pointer = e as PointerEventData;
            // The height fraction is pointer y divided by screen height, then clamped. For
            // example, y 540 on a 1080-pixel screen gives 0.5; a member dragging to y 50 (about
            // 0.046) is clamped up to minY, 0.1 by default, and a non-member is clamped to 0.5.
            float w = Mathf.Clamp(pointer.position.y/ Screen.height, isLegionMember ? minY : .5f, 1);
            // Setting lastAnchorMax as well as destAnchorMax keeps the new height for later opens.
            // Open puts the curtain back into Opening so the base Update animates toward it.
            destAnchorMax = lastAnchorMax = new Vector2(1, w);
            
            Open();
        }

        void onEventTriggerSizeEndDrag(BaseEventData e)
        {
            // Stores the final height so OnEnable can restore it next time.
            SystemData.SetChatWindowHeight(destAnchorMax.y);
            OnEndDrag();
        }

        /// <summary>
        /// The announce overlay exists only for non-members; it is stretched over the whole body
        /// and kept on top. This runs every frame but creates or destroys the overlay only when the
        /// state changes.
        /// </summary>
        void validateAnnounce()
        {
            if (isLegionMember)
            {
                if (announce != null && announce.gameObject != null)
                {
                    Destroy(announce.gameObject);
                    announce = null;
                }
            }
            else
            {
                if (announce == null)
                {
                    announce = Instantiate(prefabAnnounce);
                    announce.SetParent(rectTransformBody);
                    announce.offsetMax = announce.offsetMin = Vector2.zero;
                    announce.localScale = Vector3.one;
                    announce.SetAsLastSibling();
                }
            }
        }

        /// <summary>
        /// The spinner exists only for members while enableSpinner is set; it is a 64-unit square
        /// centered in the body and drawn on top.
        /// </summary>
        void validateSpinner()
        {
            if (isLegionMember && enableSpinner)
            {
                if (spinner == null)
                {
                    spinner = Instantiate(prefabSpinner);
                    spinner.SetParent(rectTransformBody);
                    spinner.anchoredPosition3D = Vector2.zero;
                    spinner.sizeDelta = Vector2.one * 64;
                    spinner.localScale = Vector3.one;
                    spinner.SetAsLastSibling();
                }
            }
            else
            {
                if (spinner != null && spinner.gameObject != null)
                {
                    Destroy(spinner.gameObject);
                    spinner = null;
                }
            }
        }

        /// <summary>
        /// The unconnectable overlay exists only for members after Update sees ShouldStopCheck turn
        /// on. It spans the body's full width and keeps the prefab's vertical offsets.
        /// </summary>
        void validateUnconnectable()
        {
            if (isLegionMember && enableUnconnectable)
            {
                if (unconnectable == null)
                {
                    unconnectable = Instantiate(prefabUnconnectable);
                    unconnectable.SetParent(rectTransformBody);
                    unconnectable.anchoredPosition3D = Vector2.zero;
                    unconnectable.offsetMin = new Vector2(0, unconnectable.offsetMin.y);
                    unconnectable.offsetMax = new Vector2(0, unconnectable.offsetMax.y);
                    unconnectable.localScale = Vector3.one;
                    unconnectable.SetAsLastSibling();
                }
            }
            else
            {
                if (unconnectable != null && unconnectable.gameObject != null)
                {
                    Destroy(unconnectable.gameObject);
                    unconnectable = null;
                }
            }
        }

        /// <summary>
        /// Plays the open sound only when coming from Closing or Closed. When the base Update
        /// finishes an opening animation the state is Opening, so the sound does not repeat.
        /// </summary>
        public override void OpenImmediately()
        {
            if (State == StateType.Closing || State == StateType.Closed)
            {
                USnd.AudioManager.Play("se_sys_menu_opn");
            }
            base.OpenImmediately();
        }

        /// <summary>
        /// Plays the close sound only from Opening or Opened, so finishing a closing animation,
        /// where the state is Closing, stays silent.
        /// </summary>
        public override void CloseImmediately()
        {
            if (State == StateType.Opening || State == StateType.Opened)
            {
                USnd.AudioManager.Play("se_sys_menu_cls");
            }
            base.CloseImmediately();
        }

        /* method */

        public void ClearMessages()
        {
            // With lastChatID at 0, every message in the next rebuild counts as unread.
            lastChatID = 0;
            flushMessages();
        }

        /* Unity */

        protected override void Awake()
        {
            // A second instance removes itself before base.Awake runs and before subscribing, so
            // the instance check in OnDestroy leaves the surviving window untouched.
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            base.Awake();
            instance = this;
            {
                // Registers the begin, drag and end handlers on the resize handle's EventTrigger,
                // once per surviving instance.
                EventTrigger.Entry entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.BeginDrag;
                entry.callback.AddListener(onEventTriggerSizeBeginDrag);
                eventTriggerSize.triggers.Add(entry);
            }
            {
                EventTrigger.Entry entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.Drag;
                entry.callback.AddListener(onEventTriggerSizeDrag);
                eventTriggerSize.triggers.Add(entry);
            }
            {
                EventTrigger.Entry entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.EndDrag;
                entry.callback.AddListener(onEventTriggerSizeEndDrag);
                eventTriggerSize.triggers.Add(entry);
            }
            // filterName is static, so the indexer is used to overwrite any entry left from an
            // earlier instance; OnEnable uses the indexer to refresh the text.
            filterName[SubmitType.Important] = LocalizationManager.Instance.GetValue("UNITY_CLIENT_COMMENT_AS_NOTICE");
            rectTransformElementPool.gameObject.SetActive(false);
            // OnDestroy removes this subscription again.
            ChatManager.OnReceivedNewMessages += onReceivedMessages;
            readMax = ChatManager.ReadMax;
            lastChatID = SystemData.LastLegionChatID;
        }

        protected virtual void Start()
        {
            // Fills the list from any cache already present and jumps to the bottom without
            // animation. The title starts out unfiltered.
            isLegionMember = ChatManager.IsLegionMember;
            validateAnnounce();
            validateSpinner();
            gameObjectDropdownFilter.SetActive(isLegionMember);
            if (ChatManager.HasCachedMessages)
            {
                updateMessages(ChatManager.CachedMessages);
                scrollRect.verticalNormalizedPosition = 0;
                enableSpinner = false;
            }
            textTitle.text = LocalizationManager.Instance.GetValue("UNITY_CLIENT_LEGION_CHAT");
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // A visible window switches ChatManager to the open polling interval; OnDisable
            // switches it back.
            ChatManager.IntervalTime = SystemData.ChatIntervalTimeWhenOpen;
            filterName[SubmitType.Important] = LocalizationManager.Instance.GetValue("UNITY_CLIENT_COMMENT_AS_NOTICE");
            textTitle.text = useFilter ? filterName[filter] : LocalizationManager.Instance.GetValue("UNITY_CLIENT_LEGION_CHAT");

            // Restores the saved height only when it lies in 0..1; otherwise the serialized
            // lastAnchorMax stays. This runs after base.OnEnable, so destAnchorMax ends up as the
            // saved height while the current anchors sit at the closed values.
            float h = SystemData.GetChatWindowHeight();
            if (h <= 1 && h >= 0)
            {
                destAnchorMax = lastAnchorMax = new Vector2(1, h);
            }
        }

        protected override void Update()
        {
            base.Update();

            // Membership is read again every frame; the overlays, the dropdown and the list's
            // visibility below all follow it.
            isLegionMember = ChatManager.IsLegionMember;
            if (isLegionMember)
            {
                // Edge detection against prevChatState. When ShouldStopCheck turns on, the spinner
                // gives way to the unconnectable overlay; when it turns off, that overlay is
                // removed.
                if (ChatManager.ShouldStopCheck)
                {
                    if (!prevChatState)
                    {
                        enableSpinner = false;
                        enableUnconnectable = true;
                    }
                }
                else
                {
                    if (prevChatState)
                    {
                        enableUnconnectable = false;
                    }
                }
            }
            
            validateAnnounce();
            validateSpinner();
            validateUnconnectable();
            gameObjectDropdownFilter.SetActive(isLegionMember);

            //所属していない際に0.5未満の大きさにしている場合は0.5に戻す
            if (!isLegionMember && state == StateType.Opened)
            {
                // Open restarts the animation toward the raised height and leaves the Opened
                // state, so this correction runs once per occurrence.
                if (lastAnchorMax.y < 0.5f)
                {
                    lastAnchorMax = new Vector2(1, 0.5f);
                    Open();
                }
            }

            // Touches the objects only when either one differs from membership, which avoids
            // calling SetActive every frame.
            if (scrollRect.gameObject.activeSelf != isLegionMember
                || scrollRect.verticalScrollbar.gameObject.activeSelf != isLegionMember)
            {
                scrollRect.gameObject.SetActive(isLegionMember);
                scrollRect.verticalScrollbar.gameObject.SetActive(isLegionMember);
            }

            // Culling runs at most once per drawSensivity seconds of unscaled time.
            if (Time.unscaledTime - prevDrawTime >= drawSensivity)
            {
                foreach (var element in elements)
                {
                    // Half height in screen units. For example, sizeDelta.y 100 with scale factor
                    // 2 gives 100, so a row at y -150 has its top at -50 and is hidden as below
                    // the window.
                    float h = element.RectTransform.sizeDelta.y * CanvasUtil.DefaultScaleFactor / 2;
                    float up = element.RectTransform.position.y + h;
                    float down = element.RectTransform.position.y - h;
                    //ウインドウから上と下にはみ出るチャットは描画しない
                    if (down > rectTransform.rect.height * CanvasUtil.DefaultScaleFactor || up < 0)
                    {
                        element.HideImmediately();
                    }
                    else
                    {
                        element.Show();
                    }
                }
                prevDrawTime = Time.unscaledTime;
            }
            // Saved last, so the next frame's edge check compares against this frame's value.
            prevChatState = ChatManager.ShouldStopCheck;
        }

        protected virtual void OnDisable()
        {
            ChatManager.IntervalTime = SystemData.ChatIntervalTimeWhenClose;
        }

        protected virtual void OnDestroy()
        {
            // Only the registered instance unsubscribes and clears the static field; duplicates
            // destroyed in Awake never subscribed.
            if (instance == this)
            {
                ChatManager.OnReceivedNewMessages -= onReceivedMessages;
                instance = null;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Touching the window cancels the auto-scroll so it does not pull the list away from
            // where the user is scrolling.
            if (isActiveAndEnabled)
            {
                StopCoroutine("toBottomCoroutine");
            }
        }
    }
}
