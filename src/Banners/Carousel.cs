/*
 * Shows a looping banner carousel whose data is set through static methods and so is shared by
 * every instance. On the first frame after data arrives, Update fills three content children with
 * the previous, current and next banners. A long enough horizontal drag or the auto timer then
 * sets moveMode and isScroll, and moveBanner slides content by one child width over several
 * frames. When the slide completes, nowIndex moves with wraparound and isResetBanner makes Update
 * refill the slots and put content back at zero. Each banner's image is downloaded once and cached
 * in that banner's own dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using WWWKit;

using SWFCCommon;

namespace Banners
{
	public class Carousel : 
		MonoBehaviour,
		IBeginDragHandler,
		IEndDragHandler,
		IDragHandler
	{
		/// <summary>カルーセルのコンテンツ </summary>
		public RectTransform content;
		/// <summary>
		/// Parent of the dot indicators; it must hold a child named CarouselDot with an Image,
		/// which setDotList clones and setCarouselBanner recolors by child order.
		/// </summary>
		public GameObject dotContet;

		/// <summary>スクロール速度 </summary>
		public float scrollSpeed = 2.0f;
		/// <summary>UIの表示、要素のセット行うかのフラグ </summary>
		private bool isExecute = false;
		/// <summary>カルーセルの要素がセットされたかのフラグ </summary>
		private bool isSetBanner = false;
		/// <summary>バナーの再セットを行うかのフラグ </summary>
		private bool isResetBanner = false;
		/// <summary>スクロール中かのフラグ </summary>
		private bool isScroll = false;
		/// <summary>ドラッグ操作を行うかのフラグ </summary>
		private bool isDrag = false;
		/// <summary>自動スクロールするまでの時間 </summary>
		public int autoMoveTime = 10;
		/// <summary>自動スクロールを行うかのフラグ </summary>
		private bool isTimerScroll = false;
		/// <summary>ドラッグ移動で次の要素に移動する距離 </summary>
		public int dragMoveRange = 80;
		/// <summary>カルーセルのバナー情報リスト </summary>
		private static System.Collections.IDictionary carouselBannerDict = null;
		/// <summary>カルーセルのバナー情報リストの最大数 </summary>
		private static int listCount = 0;
		/// <summary>現在表示している要素のインデックス </summary>
		private int nowIndex = 0;
		/// <summary>スクロールの方向（0:停止 1:前へ 2:次へ） </summary>
		private int moveMode = 0;
		/// <summary>カルーセルのMove回数 </summary>
		private int scrollCount = 0;
		/// <summary>デバッグ用変数 </summary>
		private int debugCnt = 0;
		/// <summary>上記「自動スクロールするまで時間」のタイマー変数 </summary>
		private float autoMoveTimer = 0.0f;
		/// <summary>ドラッグ操作でのスクロール時の復元位置を保存 </summary>
		private System.Collections.IDictionary beginBannerPosition = null;
		/// <summary>開始時のコンテンツ位置 </summary>
		private Vector2 startAnchoredPos;
		/// <summary>ドラッグ開始時のポインタ位置 </summary>
		private Vector2 startPos;
		/// <summary>ドラッグ操作でのスクロール復元位置 </summary>
		private Vector2 beginPos;
		/// <summary>ドラッグ開始時のコンテンツ位置 </summary>
		private Vector2 beginAnchoredPos;
		/// <summary>ドラッグ操作でのスクロール復元位置 </summary>
		private Vector2 baseResetPos;
		/// <summary>ドラッグ操作でのスクロール復元位置 </summary>
		private Vector3 startLocalPosition;
		/// <summary>黒色のカルーセルドット表示 </summary>
		private Color blackDot = new Color(0, 0, 0, 1);



		/// <summary>
		/// Path segment inserted into banner image URLs by setImage; it is static, so setLangCode
		/// affects every carousel, and OnDestroy restores "en".
		/// </summary>
		private static string langCode = "en";

		/// <summary>ドラッグ操作で移動するスクロール復元範囲 </summary>
		private float moveResetRenge= 50.0f;

		// Use this for initialization
		void Start () 
		{
			startAnchoredPos = content.anchoredPosition;

		}
		
		// Eeach frame update
		void Update()
		{
			// Nothing runs until setCarouselBannerInfoList has stored data.
			if (carouselBannerDict != null)
			{
				debugCnt++;
				autoMoveTimer += Time.deltaTime;

				// The first frame with data builds the dots and fills the slots; isExecute only
				// turns true on the next frame, so OnBeginDrag ignores drags until then.
				if (isSetBanner == true)
				{
					isExecute = true;
				}
				else
				{
					isSetBanner = true;

					//ドットのバナー数分の生成
					setDotList();

					setCarouselBanner();
				}

				//ドラッグ操作でのスクロール（時間経過）
				if (isScroll == true)
				{
					scrollCount++;

					moveBanner();
				}

				// Auto scroll needs more than one banner. Once autoMoveTimer, summed in seconds
				// from Time.deltaTime, passes autoMoveTime (10 by default) and setCarouselBanner
				// has allowed it, a move to the next banner starts. isDrag is set so that a drag
				// begun during the move is ignored.
				if (listCount > 1)
				{
					//自動スクロール
					if (autoMoveTimer > autoMoveTime && isTimerScroll == true)
					{
						isScroll = true;
						isDrag = true;
						moveMode = 2;
					}
				}
				//1枚の表示を3枚分「Next or Before or Now Index」に対して切り替える
				if (isResetBanner == true)
				{
					// Runs in the same frame in which moveBanner reaches a full slot. The three
					// slots are refilled around the new nowIndex, content goes back to zero so the
					// middle slot shows the current banner, and the timer and all scroll state
					// reset.
					isResetBanner = false;
					setCarouselBanner();
					//1枚で復元
					content.anchoredPosition = Vector2.zero;

					autoMoveTimer = 0;
					moveMode = 0;
					scrollCount = 0;
					isDrag = false;
					isScroll = false;
				}
			}
		}


		/// <summary>
		/// ドラッグ操作の開始
		/// </summary>
		/// <param name="eventData"></param>
		public void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}

			if (listCount <= 1)
			{
				return;
			}

			// A drag is only taken when no move is running and the first setup has finished; the
			// pointer start is kept for OnEndDrag.
			if (isDrag == false && isExecute == true)
			{
				beginAnchoredPos = content.anchoredPosition;
				isDrag = true;
				startPos = eventData.position;
				baseResetPos = content.position;
			}		
		}

		/// <summary>
		/// ドラッグ操作の更新
		/// </summary>
		/// <param name="eventData"></param>
		public void OnDrag(PointerEventData eventData)
		{
		}

		/// <summary>
		/// ドラッグ操作の終了
		/// </summary>
		/// <param name="eventData"></param>
		public void OnEndDrag(PointerEventData eventData)
		{
			if (isDrag == true)
			{
				Vector2 endPos = eventData.position;
				Vector2 v = endPos - startPos;
				
				// Only a horizontal move of at least dragMoveRange pixels, 80 by default, starts a
				// scroll; a shorter drag clears isDrag unless a scroll is already running.
				if (v.x >= dragMoveRange && v.x >= 0 || v.x < 0 && v.x < -dragMoveRange)
				{
					autoMoveTimer = 0;

					// A rightward drag selects moveMode 1, the previous banner, and a leftward
					// drag selects 2, the next. For example, a drag from x 400 to x 300 gives v.x
					// -100, which is below -80, so the carousel moves to the next banner.
					if (v.x >= 0)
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
				else if (isScroll == false)
				{
					isDrag = false;
				}
			}
		}

		/// <summary>
		/// ドラッグ操作でのバナーの移動
		/// </summary>
		private void moveBanner()
		{
			if (isScroll == true)
			{
				bool isResetBannerPosition = false;

				Vector2 target;
				target = new Vector2();

				// The offset grows by scrollSpeed for each scrollCount step, up to one slot width,
				// content.sizeDelta.x divided by childCount. With width 900, three children and
				// speed 2, the offset passes 300 at scrollCount 151 and is clamped to 300.
				switch(moveMode)
				{
				case 0:
				default:
					target.x = 0;
					scrollCount = 0;
					moveMode = 0;
					break;
				case 1:
					target.x = scrollCount * scrollSpeed;
					if (target.x > 0)
					{
						if (target.x > (content.sizeDelta.x / content.childCount))
						{
							target.x = content.sizeDelta.x / content.childCount;
							scrollCount = 0;
							moveMode = 0;
							// A move to the previous banner wraps: with listCount 4, nowIndex 0
							// becomes 3.
							nowIndex = nowIndex - 1 < 0 ? listCount - 1 : nowIndex - 1;
							isResetBannerPosition = true;
						}
					}
					break;
				case 2:
					target.x = -(scrollCount * scrollSpeed);
					if (target.x < 0)
					{
						if (target.x < -(content.sizeDelta.x / content.childCount))
						{
							target.x = -(content.sizeDelta.x / content.childCount);
							scrollCount = 0;
							moveMode = 0;
							// A move to the next banner wraps the other way: with listCount 4,
							// nowIndex 3 becomes 0.
							nowIndex = nowIndex + 1 >= listCount ? 0 : nowIndex + 1;
							isResetBannerPosition = true;
						}
					}
					break;
				}

				

				target.y = 0;
				content.anchoredPosition = target;

				// Update checks this flag right after calling moveBanner, so the refill and reset
				// happen in the same frame.
				if (isResetBannerPosition == true)
				{
					isResetBanner = true;
				}
			}
		}

		private void moveReset()
		{
		}

		/// <summary>
		/// APIで取得する文言用の言語対応
		/// </summary>
		/// <param name="target">Target.</param>
		public static void setLangCode(string target)
		{
			langCode = target;
		}

		/// <summary>
		/// <param name="list">バナーのdetail</param>
		/// カルーセルのリストをセットする
		/// </summary>
		public static void setCarouselBannerInfoList(IList list)
		{
			// A null list keeps any earlier data. Entries that are not dictionaries are skipped,
			// so keys stay contiguous from 0 and listCount counts only the kept entries: for
			// example [a, 5, b] stores 0:a and 1:b with listCount 2.
			if (list == null)
			{
				return;
			}

			int cnt = 0;
			carouselBannerDict = new System.Collections.Generic.Dictionary<int, IDictionary>();

			foreach (var val in list)
			{
				if (val is System.Collections.IDictionary == false)
				{
					continue;
				}

				carouselBannerDict.Add(cnt, val as System.Collections.IDictionary);
				cnt++;
			}

			listCount = cnt;

			DebugEx.Log("========= set carouselBannerInfoList ===========");
		}

		/// <summary>
		/// カルーセルのドットをセットする
		/// </summary>
		private void setDotList()
		{
			// One banner gets no dots, and listCount 0 does nothing here. With more banners, the
			// CarouselDot template is cloned listCount - 1 times, which leaves one dot per banner.
			if (listCount == 1)
			{
				//1件のみの場合DOTを生成しない
				return;
			}
			else if (listCount > 1)
			{
				if(dotContet != null)
				{
					Transform dot = null;
					//dotの雛形を取ってくる
					foreach (Transform item in dotContet.transform)
					{
						if (item.name == "CarouselDot" && item.GetComponent<Image>() != null)
						{
							dot = item;

							break;								
						}
					}

					//ドットの個数を作ってる 1件の場合はここは通らない
					for (int i = 0; i < listCount - 1; i++)
					{
						var cloned = Instantiate(dot) as Transform;
						cloned.SetParent(dotContet.transform);
						cloned.localScale = Vector3.one;

					}
				}
					//ここで表示する
					dotContet.SetActive(true);
			}
		}

		/// <summary>
		/// リストの値を参照してカルーセルにバナーをセットする
		/// </summary>
		private void setCarouselBanner()
		{
			//タイマーによるスクロールを止める
			isTimerScroll = false;

			// isTimerScroll stays false on this early return, so no auto scroll starts without
			// data.
			if (carouselBannerDict == null || listCount == 0)
			{
				return;
			}

			//カルーセルのContentの子オブジェクトに順にDictの値をセットしていく。

			//カルーセルの要素ごとのバナー情報を3つ管理
			System.Collections.IDictionary list = new System.Collections.Generic.Dictionary<int, IDictionary>();

			//カルーセルのバナーを[前-現在-次]の順に保持   				n 	0 1 2
			if (carouselBannerDict.Contains(nowIndex - 1) && carouselBannerDict[nowIndex - 1] is IDictionary)
			{
				list.Add(0, carouselBannerDict[nowIndex - 1]);
			}
			else if (carouselBannerDict.Contains(listCount - 1) && carouselBannerDict[listCount - 1] is IDictionary)
			{
				// At nowIndex 0 there is no key -1, so the previous slot wraps to the last banner.
				list.Add(0, carouselBannerDict[listCount - 1]);
			}

			if (carouselBannerDict.Contains(nowIndex) && carouselBannerDict[nowIndex] is IDictionary)
			{
				list.Add(1, carouselBannerDict[nowIndex]);
			}
			
			if (carouselBannerDict.Contains(nowIndex + 1) && carouselBannerDict[nowIndex + 1] is IDictionary)
			{
				list.Add(2, carouselBannerDict[nowIndex + 1]);
			}
			else if(carouselBannerDict.Contains(0) && carouselBannerDict[0] is IDictionary)
			{
				// After the last banner, the next slot wraps to banner 0; with a single banner,
				// all three slots hold it.
				list.Add(2, carouselBannerDict[0]);
			}

			int cnt = 0;

			// Content children are matched to slot keys 0 to 2 by their order, so only the first
			// three receive banner data, in the previous-current-next order that moveBanner slides
			// by one child width.
			foreach (Transform child in content.transform)
			{
				//banner情報をある程度保持しておく。
				BannerSettings bannerElement = new BannerSettings();

				bannerElement.GameObjectElement = child.gameObject;


				//カルーセル用のバナー情報がある場合
				if (list.Contains(cnt))
				{
					System.Collections.IDictionary bannerDict = list[cnt] as System.Collections.IDictionary;

					#region 【Banner】要素分操作
					foreach (Transform item in child)
					{
						//【Banner】の【Banner】設定
						if (item.name == "Banner" && item.GetComponent<Image>() != null)
						{
							bannerElement.ImageElement = item.GetComponent<Image>();
							//【Banner】の【Banner】の画像
							setImage(item.GetComponent<Image>(), bannerDict);
						}

						//【Banner】の【Text】設定
						if (item.GetComponent<Text>() != null)
						{
							bannerElement.TextElement = item.GetComponent<Text>();
							item.GetComponent<Text>().text = bannerDict.Contains("message") ? System.Convert.ToString(bannerDict["message"]) : "";
							// The text is reset to white before setBannerDetail runs, so a color
							// from a banner previously shown in this slot does not carry over.
							item.GetComponent<Text>().color = new Color(1, 1, 1, 1);
						}
					}
					#endregion

					if (child.GetComponent<Button>() != null)
					{
						// Listeners are cleared even when the new banner has no uri, so a slot
						// does not keep the previous banner's link.
						child.GetComponent<Button>().onClick.RemoveAllListeners();
					}

					//取得したバナーの情報からUriの存在確認
					if (child.GetComponent<Button>() != null &&
							bannerDict.Contains("uri"))
					{
						bannerElement.ButtonElement = child.GetComponent<Button>();

						//複数回登録しないため
						bannerElement.ButtonElement.onClick.RemoveAllListeners();

						//今回はURI
						bannerElement.ButtonElement.onClick.AddListener(() =>
							{
								DNSound.PlayWithName("se_sys_menu_entr", -1, 100f);

								// bannerDict is captured, so a click uses the uri of the banner
								// placed in this slot during this refill.
								BaseSystem.LoadUrl(NetworkManager.GetUri(System.Convert.ToString(bannerDict["uri"])));
							}
						);
					}

					//バナーの「Detail」の文言取得
					Banner.setBannerDetail(bannerDict, bannerElement);
				}
				
				cnt++;
			}
		

			//カルーセルの下にあるドットを現在参照しているnowIndexでhitしているやつのみ色付け
			int cntDot = 0;
			foreach (Transform item in dotContet.transform)
			{
				// Dots are matched to nowIndex by child order. The current dot takes the side
				// color and the others turn black; a side that is neither Light nor Dark leaves
				// the default all-zero color, which is transparent.
				if (cntDot == nowIndex)
				{
					Color side;
					side = new Color();

					if (SideColor.Side == SideColor.SideType.Light)
					{
						side = SWFCCommon.Colors.LIGHT_SIDE;
					}
					else if (SideColor.Side == SideColor.SideType.Dark)
					{
						side = SWFCCommon.Colors.DARK_SIDE;
					}
					
					item.GetComponent<Image>().color = side;
				}
				else
				{
					item.GetComponent<Image>().color = blackDot;
				}
				
				cntDot++;
			}

			//スクロール許可
			isTimerScroll = true;
		}

		/// <summary>
		/// 【Banner】の【Banner】の画像
		/// バナーの配列を引っ張ってきたURLで更新
		/// </summary>
		/// <param name="ImageGameObj">Image game object.</param>
		/// <param name="dict">Dict.</param>
		private void setImage(Image ImageGameObj, System.Collections.IDictionary dict)
		{
			if (dict.Contains("thumb"))
			{
				// A sprite cached under getImage in the banner's shared dictionary is reused, so
				// only the first display of each banner downloads it.
				if (dict.Contains("getImage") && dict["getImage"] is UnityEngine.Sprite == true)
				{
					ImageGameObj.sprite = (UnityEngine.Sprite)dict["getImage"];
				}
				else
				{
					// The URL joins the base server, a fixed path, langCode and the thumb value.
					new WWWClient(this, NetworkManager.GetBaseServer() + "img/unity/banner/" + langCode + "/" + System.Convert.ToString(dict["thumb"]), 60.0f)
					{
						OnDone = (www) =>
						{
							if (www.error == null && www.texture != null)
							{
								// Vector2.zero puts the pivot at the bottom-left corner; the
								// sprite is cached only if no entry exists yet.
								UnityEngine.Sprite sprite = Sprite.Create(
									www.texture,
									new Rect(0, 0, www.texture.width, www.texture.height),
									Vector2.zero);

								if (dict.Contains("getImage") == false)
								{
									dict.Add("getImage", sprite);
								}

								ImageGameObj.sprite = sprite;
							}
						},
					}.Request();
				}
			}
		}
		
		/// <summary>
		/// 終了時の操作
		/// </summary>
		void OnDestroy()
		{
			// The static data is cleared, so a new carousel starts with no banners and the default
			// language until setCarouselBannerInfoList and setLangCode are called again.
			carouselBannerDict = null;
			listCount = 0;
			langCode = "en";

		}
	}
}
