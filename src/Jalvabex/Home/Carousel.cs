/*
 * Shows a looping, swipeable banner carousel. A static dictionary filled by
 * SetCarouselBannerInfoList maps indexes to banner entries. Once that data exists, Update builds
 * the dots and fills the first content children with the previous, current and next banners, then
 * drives scrolling. A swipe or the idle timer sets moveMode and isScroll, and moveBanner then
 * slides content one slot width and moves nowIndex with wraparound. Update then refills the slots
 * around the new index and snaps content back to zero. Banner images are downloaded from the
 * server and cached in their entry dictionaries.
 */
namespace Jalvabex.Home
{
    using Jalvabex.Controllers;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using USnd;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using Jalvabex.Core;
    using Jalvabex.Network;
    using Jalvabex.Gacha;

    public class Carousel : MonoBehaviour, IEventSystemHandler, IDragHandler, IEndDragHandler,IBeginDragHandler
    {
        [SerializeField]
        RectTransform content;

        [SerializeField]
        float scrollSpeed = 2.0f;

        /// <summary>
        /// Seconds without a swipe or refill before the carousel moves to the next banner on its
        /// own.
        /// </summary>
        [SerializeField]
        int autoMoveTime = 10;

        [SerializeField]
        int dragMoveRange = 80;

        [SerializeField]
        GameObject dotContet;

        /// <summary>
        /// Static, so the data is shared by every Carousel, and destroying any one of them clears
        /// it.
        /// </summary>
        static IDictionary carouselBannerDict;

        /// <summary>
        /// Becomes true on the frame after the first fill. Drags are ignored until then.
        /// </summary>
        bool isExecute = false;
        bool isSetBanner = false;
        bool isResetBanner = false;

        bool isScroll = false;
        bool isDrag = false;
        bool isTimerScroll = false;

        /// <summary>
        /// Index into carouselBannerDict of the banner in the middle slot. It stays between 0 and
        /// listCount - 1.
        /// </summary>
        int nowIndex = 0;
        /// <summary>
        /// 0 is still, 1 slides right to the previous banner and 2 slides left to the next one.
        /// </summary>
        int moveMode = 0;
        /// <summary>
        /// Frames since the current slide began. The slide offset is this count times scrollSpeed.
        /// </summary>
        int scrollCount = 0;
        int debugCnt = 0;

        float moveResetRenge = 50.0f;
        float autoMoveTimer = 0.0f;

        Vector2 startAnchoredPos = new Vector2();
        Vector2 startPos = new Vector2();
        Vector2 beginPos = new Vector2();
        Vector2 beginAnchoredPos = new Vector2();
        Vector2 baseResetPos = new Vector2();

        Vector3 startLocalPosition;
        Color blackDot = new Color(0f, 0f, 0f, 1f);
        /// <summary>
        /// Number of banner entries, shared like the dictionary and set with it.
        /// </summary>
        static int listCount = 0;

        IDictionary beginBannerPosition;

        void Start()
        {
            startAnchoredPos = content.anchoredPosition;
        }

        void Update()
        {
            // Nothing runs, not even the timer, until banner data has been set.
            if (carouselBannerDict == null)
            {
                return;
            }

            debugCnt++;

            autoMoveTimer += Time.deltaTime;

			// The first frame with data builds the dots and fills the slots. isExecute is set only
			// from the next frame on.
			if (isSetBanner)
            {
                isExecute = true;
            }
            else
            {
                isSetBanner = true;
                setDotList();
                setCarouselBanner();
            }

			if (isScroll)
            {
                scrollCount++;
                moveBanner();
            }

            // A timed move works like a left swipe. isTimerScroll is true only after a fill has
            // run to its end, and the timer restarts only when a slide finishes.
            if (listCount > 1 && autoMoveTimer > autoMoveTime && isTimerScroll)
            {
                isScroll = true;
                isDrag = true;
                moveMode = 2;
            }

            // After a slide completes, the slots are refilled around the new nowIndex and content
            // snaps back to zero. The new current banner then sits in the middle at rest.
            if (isResetBanner)
            {
                isResetBanner = false;
                setCarouselBanner();
                content.anchoredPosition = Vector2.zero;
                autoMoveTimer = 0.0f;
                moveMode = 0;
                scrollCount = 0;
                isDrag = false;
                isScroll = false;
            }
        }

        void OnDestroy()
        {
            // A Carousel created later shows nothing until SetCarouselBannerInfoList is called
            // again.
            carouselBannerDict = null;
            listCount = 0;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
		
			// With one banner or none, swiping does nothing.
			if (listCount <= 1)
            {
                return;
            }

            // A drag that starts during a slide, or before the first fill, is ignored. The pointer
            // position saved here is what OnEndDrag measures the swipe against.
            if (!isDrag && isExecute)
            {
                beginAnchoredPos = content.anchoredPosition;
                isDrag = true;
                startPos = eventData.position;
                baseResetPos = content.position;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {

        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (isDrag)
            {
                var swipePosition = eventData.position;

                var offset = swipePosition - startPos;

                // A swipe must move more than dragMoveRange pixels horizontally, 80 by default. A
                // shorter swipe clears isDrag unless a scroll is already running.
                if (offset.x >= dragMoveRange && offset.x >= 0 || offset.x < 0 && offset.x < -dragMoveRange)
                {
                    autoMoveTimer = 0.0f;

                    // A rightward swipe (positive x) goes to the previous banner, and a leftward
                    // one to the next.
                    if (offset.x >= 0)
                    {
                        moveMode = 1;
                    }
                    else
                    {
                        moveMode = 2;
                    }

                    eventData.Reset();
                    isScroll = true;
                }
                else if (!isScroll)
                {
                    isDrag = false;
                }
            }
        }

        void moveBanner()
        {
            if (isScroll)
            {
                bool isChanged = false;

                var cotentMovePos = new Vector2();

                switch (moveMode)
                {
                    // An unknown mode is handled as mode 0 and resets to rest.
                    default:
                    case 0:
                        {
                            cotentMovePos.x = 0;
                            scrollCount = 0;
                            moveMode = 0;
                            break;
                        }
                    case 1:
                        {
                            // With the default speed 2 and content 300 wide holding 3 children, a
                            // slot is 100 wide. At scrollCount 51 the offset of 102 passes 100, so
                            // it is clamped to 100 and the slide ends.
                            cotentMovePos.x = scrollCount * scrollSpeed;

                            if (cotentMovePos.x > 0)
                            {
                                if (cotentMovePos.x > content.sizeDelta.x / content.childCount)
                                {
                                    cotentMovePos.x = content.sizeDelta.x / content.childCount;
                                    scrollCount = 0;
                                    moveMode = 0;

                                    // Wraps from index 0 to the last index.
                                    nowIndex = (nowIndex - 1) < 0 ? listCount - 1 : nowIndex - 1;

                                    isChanged = true;
                                }
                            }
                            break;
                        }
                    case 2:
                        {
                            cotentMovePos.x = -(scrollCount * scrollSpeed);

                            if (cotentMovePos.x < 0)
                            {
                                if (cotentMovePos.x < -(content.sizeDelta.x / content.childCount))
                                {
                                    cotentMovePos.x = -(content.sizeDelta.x / content.childCount);
                                    scrollCount = 0;
                                    moveMode = 0;

                                    // Wraps from the last index to 0. For example, with 4 banners,
                                    // index 3 becomes 0.
                                    nowIndex = (nowIndex + 1) >= listCount ? 0 : nowIndex + 1;

                                    isChanged = true;
                                }
                            }
                            break;
                        }
                }

                cotentMovePos.y = 0;
                content.anchoredPosition = cotentMovePos;

                if (isChanged)
                {
                    // Update handles the refill later in the same call, after moveBanner returns.
                    isResetBanner = true;
                }
            }
        }

        void setDotList()
        {
            // No dots are made for one banner or none.
            if (listCount <= 1)
            {
                return;
            }

			if (dotContet == null)
			{
				return;
			}

            Transform dotTransform = null;

            // The first child named CarouselDot with an Image is the template. Adding listCount -
            // 1 copies gives one dot per banner.
            foreach (Transform childTransform in dotContet.transform)
            {
                if (childTransform.name == "CarouselDot" && childTransform.GetComponent<Image>() != null)
                {
                    dotTransform = childTransform;
                    break;
                }
            }

            for (int i = 0; i < listCount - 1; i++)
            {
                Transform tempTransform = Instantiate(dotTransform);
                tempTransform.SetParent(dotContet.transform);
                tempTransform.localScale = Vector3.one;
                tempTransform.localPosition = Vector3.zero;
            }

            dotContet.SetActive(true);
        }

        void setCarouselBanner()
        {        
            // Auto scrolling is held off until this fill reaches its end.
            isTimerScroll = false;

            if (carouselBannerDict == null || listCount == 0)
            {
                return;
            }

            var dict = new Dictionary<int, IDictionary>();

            if (listCount > 1)
            {
                // Slot 0 takes the previous banner. At nowIndex 0 there is no key -1, so it wraps
                // to the last entry.
                if (carouselBannerDict.Contains(nowIndex - 1) && carouselBannerDict[nowIndex - 1] is IDictionary)
                {
                    dict.Add(0, carouselBannerDict[nowIndex - 1] as IDictionary);
                }
                else if (carouselBannerDict.Contains(listCount - 1) && carouselBannerDict[listCount - 1] is IDictionary)
                {
                    dict.Add(0, carouselBannerDict[listCount - 1] as IDictionary);
                }
            }

            if (carouselBannerDict.Contains(nowIndex) && carouselBannerDict[nowIndex] is IDictionary)
            {
                dict.Add(1, carouselBannerDict[nowIndex] as IDictionary);
            }

            if (listCount > 1)
            {
                // Slot 2 takes the next banner and wraps to entry 0 past the end. For example, 3
                // banners at nowIndex 2 fill the slots with 1, 2, 0.
                if (carouselBannerDict.Contains(nowIndex + 1) && carouselBannerDict[nowIndex + 1] is IDictionary)
                {
                    dict.Add(2, carouselBannerDict[nowIndex + 1] as IDictionary);
                }
                else if (carouselBannerDict.Contains(0) && carouselBannerDict[0] is IDictionary)
                {
                    dict.Add(2, carouselBannerDict[0] as IDictionary);
                }
            }

            int loopCount = 0;
            Dictionary<int, Image> banners = new Dictionary<int, Image>();

            // Content children match slots by their order. A child whose slot has no entry, such
            // as slots 0 and 2 with a single banner, keeps its previous contents.
            foreach (Transform childTransform in content.transform)
            {
                var bannerSetting = new BannerSettings();
                bannerSetting.GameObjectElement = childTransform.gameObject;

                if (dict.ContainsKey(loopCount))
                {
                    var banDict = dict[loopCount];

                    foreach (Transform bannerPartTransform in childTransform)
                    {
                        if (bannerPartTransform.name == "Banner" && bannerPartTransform.GetComponent<Image>() != null)
                        {
                            bannerSetting.ImageElement = bannerPartTransform.GetComponent<Image>();

                            setImage(bannerPartTransform.GetComponent<Image>(), banDict);
                        }

                        // Any part with a Text gets the entry's message, or an empty string, drawn
                        // in opaque white.
                        if(bannerPartTransform.GetComponent<Text>()!= null)
                        {
                            bannerSetting.TextElement = bannerPartTransform.GetComponent<Text>();
                            bannerPartTransform.GetComponent<Text>().text = banDict.Contains("message") ? Convert.ToString(banDict["message"]) : "";
                            bannerPartTransform.GetComponent<Text>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                        }
                    }

                    // Old listeners are removed first, so a refilled slot opens only its current
                    // banner's link, or none.
                    if (childTransform.GetComponent<Button>() != null)
                    {
                        childTransform.GetComponent<Button>().onClick.RemoveAllListeners();
                    }

                    // Only entries with a uri get a click handler. The handler plays a menu sound
                    // and opens the address built by NetworkManager.GetUri.
                    if (childTransform.GetComponent<Button>() != null && banDict.Contains("uri"))
                    {
                        bannerSetting.ButtonElement = childTransform.GetComponent<Button>();

                        bannerSetting.ButtonElement.onClick.AddListener(() =>
                        {
							AudioManager.Play("se_sys_menu_entr");
                            Controller.LoadUrl(NetworkManager.GetUri(Convert.ToString(banDict["uri"]), null));
                        });
                    }

                    HomeBannerManager.SetBannerDetail(banDict as Dictionary<string, object>, bannerSetting.TextElement);
                }

                loopCount++;
            }

            var startCnt = 0;

            // Dots match banners by order. The dot at nowIndex takes the color for the player's
            // force, and the others turn black.
            foreach (Transform childTransform in dotContet.transform)
            {
                if (startCnt == nowIndex)
                {
                    childTransform.GetComponent<Image>().color = Consts.Color.Color32s[SystemData.Force];
                }
                else
                {
                    childTransform.GetComponent<Image>().color = blackDot;
                }

                startCnt++;
            }

            isTimerScroll = true;
        }

        void setImage(Image ImageGameObj, IDictionary dict)
        {
            // An entry without a thumb leaves the image as it is.
            if (dict.Contains("thumb"))
            {
                // After a download succeeds, later fills reuse the cached sprite instead of
                // requesting it again.
                if (dict.Contains("getImage") && dict["getImage"] is Sprite)
                {
                    ImageGameObj.sprite = dict["getImage"] as Sprite;
                }
                else
                {
                    // The address joins the base server, a banner path, the current language and
                    // the thumb name.
                    NetworkManagerSecured.Instance.Request(
                    NetworkManager.GetBaseServer(false) + "img/unity/banner/" + SystemData.GetLanguage() + "/" + Convert.ToString(dict["thumb"]),
                    (int id, WWW www) =>
                    {
                        // On an error or a missing texture, the image keeps its old sprite.
                        if (www.error == null && www.texture != null)
                        {
                            var replacedSprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), Vector2.zero);
                            // The key check stops Add from throwing when an earlier download
                            // already cached a sprite for this entry.
                            if (!dict.Contains("getImage"))
                            {
                                dict.Add("getImage", replacedSprite);
                            }

                            ImageGameObj.sprite = replacedSprite;
                        }
                    });
                }

            }
        }

        /// <summary>
        /// Rebuilds the shared data from the list, skipping items that aren't dictionaries and
        /// numbering the rest from 0 without gaps. For example, [A, 5, B] gives 0 to A, 1 to B and
        /// a listCount of 2. A null list keeps the old data.
        /// </summary>
        public static void SetCarouselBannerInfoList(IList list)
        {
            if (list == null)
            {
                return;
            }

            var trueCount = 0;
            carouselBannerDict = new Dictionary<int, IDictionary>();

            foreach (var part in list)
            {
                if (!(part is IDictionary))
                {
                    continue;
                }

                carouselBannerDict.Add(trueCount, part as IDictionary);
                trueCount++;
            }

            listCount = trueCount;
        }
    }
}
