/*
 * Fetches a news list from the server and shows it as a scrollable list of entries cloned from a
 * template. Clicking an entry fetches that entry's detail and fills the main title, body and
 * update texts. Start waits for `startable` (set from `processOnStart` in Awake, or later by
 * Process) and for the controller to be Idle, then builds the shared query parameters, sets
 * `available` and requests the list. Every request goes through getJson, which starts
 * getJsonCoroutine and keeps its handle in `getJsonWorker`; the coroutine polls
 * Core.NetworkManager under one API key, checks the JSON envelope, and passes a list to
 * setElements or a dictionary to setMainContent, with onError taking every failure. Update scrolls
 * the title sideways while it is wider than `widthMainTitle`.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using MiniJSON;
using USnd;
using Localization = Jalvabex.Localizations.Localization;

namespace Jalvabex.News
{
	/// <summary>
	/// お知らせマネージャー。スマホ/パソコン用
	/// </summary>
	public class NewsManager : MonoBehaviour
	{
		/// <summary>
		/// Expected value of the response's "code" field; any other value is handled as an error.
		/// </summary>
		private const int succeededCode = 200;

        /// <summary>
        /// Used both as the request key in Core.NetworkManager and as the path passed to GetUri, so
        /// only one request for this endpoint can be tracked at a time.
        /// </summary>
        private const string urlMainApi = "api/news/getNewsJson";

        [SerializeField]
		private bool processOnStart = true;		//処理開始

		[Range(1, 100)]
		[SerializeField]
		private int limit = 10;			//取得最大数

		[Range(0.0f, 320.0f)]
		[SerializeField]
		private float speedMainTitle = 40.0f;   //左にスライドする速度

		[Range(0, 60)]
		[SerializeField]
		private float timeWaitTitle = 5.0f; //スライドを開始するまでの待ち時間

		[Range(0, float.MaxValue)]
		[SerializeField]
		private float widthMainTitle = 200.0f;  //テキストの横幅

		[SerializeField]
		private RectTransform rectTransformMaskMainTitle;

		[SerializeField]
		private Text textMainTitle;
		[SerializeField]
		private Text textMainDetail;
		[SerializeField]
		private Text textMainUpdate;
		[SerializeField]
        private Scrollbar scrollbarMainContent;

		[SerializeField]
		private RectTransform elementParent;
		[SerializeField]
		private NewsElement newsElement;
		[SerializeField]
        private GameObject gameObjectSpinner;     //通信中に表示するスピナー
		[SerializeField]
        private Scrollbar scrollbarNewsElementsContent;

		/// <summary>
		/// 取得最大数
		/// </summary>
		/// <value>The limit.</value>
		public int Limit {
			get { return limit; }
            // `limit` is copied into `queries` only once, in Start, so setting this afterwards
            // does not change any later request.
            set { limit = value; }
		}

		/// <summary>
		/// テキストの横幅
		/// </summary>
		/// <value>The width main title.</value>
		public float WidthMainTitle {
			get { return widthMainTitle; }
            // Also used by Update as the width threshold for scrolling and as the x the title
            // jumps to in the second phase of the scroll.
            set { widthMainTitle = value; }
		}

		/// <summary>
		/// お知らせの詳細を読み込んだときのイベント
		/// </summary>
		/// <value>The on element was loaded.</value>
		public UnityEvent OnElementWasLoaded {
			get { return onElementWasLoaded; }
		}
		/// <summary>
		/// お知らせの一覧の取得に失敗したときのイベント
		/// </summary>
		/// <value>The on error with loading all.</value>
		public UnityEvent OnErrorWithLoadingAll {
			get { return onErrorWithLoadingAll; }
		}
		/// <summary>
		/// お知らせの詳細の取得に失敗したときのイベント
		/// </summary>
		/// <value>The on error with loading element.</value>
		public UnityEvent OnErrorWithLoadingElement {
			get { return onErrorWithLoadingElement; }
		}

		[SerializeField]
		private UnityEvent onElementWasLoaded = new UnityEvent();
		[SerializeField]
		private UnityEvent onErrorWithLoadingAll = new UnityEvent();
        [SerializeField]
        private UnityEvent onErrorWithLoadingElement = new UnityEvent();

		private bool startable;             //処理開始可能かどうか
		private bool available; //取得可能かどうか
		/// <summary>
		/// Detail JSON cached per entry id, filled only for id &gt;= 0; a list request clears it.
		/// </summary>
		private Dictionary<int, string> jsons = new Dictionary<int, string>();
        private Dictionary<string, string> queries = new Dictionary<string, string>();
        /// <summary>
        /// Handle of the running fetch coroutine, or null when none is in progress;
        /// getJsonCoroutine compares against it to learn whether it has been replaced.
        /// </summary>
        private IEnumerator getJsonWorker;
        /// <summary>
        /// Handle of the title scroll coroutine; null means Update may start a new one.
        /// </summary>
        private IEnumerator moveTextWorker;

        /// <summary>
        /// 処理を開始する
        /// </summary>
        public void Process()
        {
            // Releases the wait loop in Start; if Start has already finished its setup, the list
            // is fetched again at once.
            startable = true;

            if (available)
                Reflesh();
        }

		/// <summary>
		/// JSONを再取得する
		/// </summary>
		public void Reflesh()
		{
			// An id of -1 selects the list request, and the cache is never used for lists.
			getJson(-1, false);
		}

		/// <summary>
		/// JSONを取得する
		/// </summary>
		/// <param name="id">識別ID</param>
		/// <param name="useCache">キャッシュを使用してよいかどうか</param>
		void getJson(int id, bool useCache)
		{
            if (!available) 
                return;

            // Only the latest worker is kept; a first one still running cancels itself at its
            // next poll, and its request is cancelled before the new one is sent.
            getJsonWorker = getJsonCoroutine(id, useCache);
            StartCoroutine(getJsonWorker);
        }

        IEnumerator getJsonCoroutine(int id, bool useCache)
        {
            // getJson stores the handle before StartCoroutine runs the first step, so this
            // captures this coroutine's own handle for the replacement check in the poll loop.
            IEnumerator self = getJsonWorker;
            if (gameObjectSpinner != null) gameObjectSpinner.SetActive(true);

            string tmpJson = null;
            // Only detail requests (id >= 0) with useCache set can skip the network; clicking an
            // entry takes this path for an id that is already cached.
            if (id >= 0 && useCache && jsons.ContainsKey(id) && jsons[id] != null) {
                tmpJson = jsons[id];
            } else {
				// An older worker's request still holds the key and would hide this one.
				Core.NetworkManager.ResetRequest(urlMainApi);
				if (id < 0) {
					// Emptying the cache on every list load makes each detail fetch fresh after
					// the list is refreshed.
					jsons.Clear();
					Core.NetworkManager.RequestHttp(urlMainApi, Core.NetworkManager.GetUri(urlMainApi), queries);
                } else {
                    // A copy is used so the shared `queries` never gets an "id" key; adding it
                    // there would throw on the second click.
                    var tmpQueries = new Dictionary<string, string>(queries);
					tmpQueries.Add("id", id.ToString());
                    Core.NetworkManager.RequestHttp(urlMainApi, Core.NetworkManager.GetUri(urlMainApi), tmpQueries);
				}
                while (true)
                {
                    // The handle differs when a newer getJson has replaced it or when it has been
                    // cleared.
                    if (getJsonWorker != self)
                    {
                        // A null handle means no newer worker took over the key, so this worker's
                        // own request is released here.
                        if (getJsonWorker == null) Core.NetworkManager.ResetRequest(urlMainApi);
                        yield break;
                    }
                    // Status.Access means the request is still in progress and polling resumes
                    // next frame; any other status ends the loop with `tmpJson` still null, which
                    // goes to onError.
                    var currentStatus = Core.NetworkManager.CheckWwwAccessMode(urlMainApi);
                    if (currentStatus == Core.NetworkManager.Status.Finished)
                    {
                        tmpJson = Core.NetworkManager.GetWwwData(urlMainApi).text;
                        if (id >= 0)
                        {
                            // An empty body is cached as well; onError removes it again so the
                            // next click refetches.
                            if (jsons.ContainsKey(id)) jsons[id] = tmpJson;
                            else jsons.Add(id, tmpJson);
                        }
                        break;
                    }
                    else if (currentStatus == Core.NetworkManager.Status.Access) yield return null;
                    else break;
                }
                // Frees the key once the result is read, so the next request starts from a clean
                // state.
                Core.NetworkManager.ResetRequest(urlMainApi);
            }

			//正常に取得できなかった場合
			if (string.IsNullOrEmpty(tmpJson))
			{
				onError(id);
				yield break;
			}

			var jsonDictionary = Json.Deserialize(tmpJson) as Dictionary<string, object>;
			//正常にパースできなかった場合
			if (jsonDictionary == null)
			{
				onError(id);
				yield break;
			}

			// The response must be an object holding both "code" and "result"; the payload sits
			// under "result".
			if (!jsonDictionary.ContainsKey("code") || !jsonDictionary.ContainsKey("result"))
			{
				onError(id);
				yield break;
			}

			int code = 0;
			// The value is turned into text before parsing, so a JSON number 200 and a string
			// "200" both pass.
			if (!int.TryParse(jsonDictionary["code"].ToString(), out code) || code != succeededCode)
            {
                onError(id);
				yield break;
			}

			// The shape of "result" must match the request: a list for id < 0, an object for id >=
			// 0; a mismatch counts as an error.
			if (id < 0 && jsonDictionary["result"] is List<object>)
			{
				setElements(jsonDictionary["result"] as List<object>);
			}
			else if (id >= 0 && jsonDictionary["result"] is Dictionary<string, object>) {
				// Raised before setMainContent, so listeners are notified even when setMainContent
				// leaves the texts unchanged because a field is missing.
				OnElementWasLoaded.Invoke();
				setMainContent(jsonDictionary["result"] as Dictionary<string, object>);
			}
            else
            {
                onError(id);
                yield break;
            }

            if (gameObjectSpinner != null) gameObjectSpinner.SetActive(false);

            StopCoroutine(getJsonWorker);
            // Clearing the handle marks that no fetch is in progress, so OnEnable has nothing to
            // resume.
            getJsonWorker = null;

            yield return null;
        }

        /// <summary>
        /// なんらかのエラーが起こったとき
        /// </summary>
        /// <param name="id">Identifier.</param>
        void onError(int id)
        {
            // When called from getJsonCoroutine, this handle is that coroutine, so the failing
            // fetch stops itself here.
            if (getJsonWorker != null)
            {
                StopCoroutine(getJsonWorker);
                getJsonWorker = null;
            }

            if (gameObjectSpinner != null) gameObjectSpinner.SetActive(false);

            if (id < 0)
            {
                OnErrorWithLoadingAll.Invoke();
                // Clearing `available` makes Update skip the title scroll and makes getJson return
                // early; in this class, only Start sets it back to true.
                available = false;

				//再取得
				if (moveTextWorker != null)
				{
					StopCoroutine(moveTextWorker);
					moveTextWorker = null;
				}
            
                getJson(-1, false);
            }
            else
            {
				// Drops the cached body for this id, including an empty one, so the next click
				// goes to the network.
				jsons.Remove(id);
				OnErrorWithLoadingElement.Invoke();
            }
		}

		/// <summary>
		/// お知らせの一覧の設定
		/// </summary>
		/// <param name="list">List.</param>
		void setElements(List<object> list)
		{
			// Removes every entry from an earlier load but keeps the template; Unity destroys
			// objects at the end of the frame, so changing children during this loop is allowed.
			foreach (Transform child in elementParent)
            {
				if (child == newsElement.transform) continue;
				Destroy(child.gameObject);
			}

			for (int i = 0; i < list.Count; i++)
			{
				var obj = list[i];
				if (!(obj is Dictionary<string, object>)) continue;

				int id = -1;

				var dic = obj as Dictionary<string, object>;
                // An item is skipped unless it has an "id" that parses to a non-negative int and
                // string "title" and "update" values; for example, an id of "-3" or "abc" is
                // skipped.
                if (!dic.ContainsKey("id") || !dic.ContainsKey("title") || !(dic["title"] is string) || !dic.ContainsKey("update") || !(dic["update"] is string) || !int.TryParse(dic["id"].ToString(), out id) || id < 0) continue;

				// The clone is activated because the template itself is kept inactive.
				var go = Instantiate(newsElement.gameObject) as GameObject;
				go.SetActive(true);
				go.transform.SetParent(elementParent);
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = Vector3.zero;

				var comp = go.GetComponent<NewsElement>();
				comp.Title = dic["title"].ToString();
				comp.Date = dic["update"].ToString();

				// `id` is declared inside the loop, so each listener keeps the id of its own
				// entry.
				comp.ClickedEvent.AddListener(
					delegate
				    {
						// The old detail is cleared before the fetch so it is not shown while the
						// new one loads.
						textMainTitle.text = string.Empty;
						textMainDetail.text = string.Empty;
						textMainUpdate.text = string.Empty;
						getJson(id, true);
					}
				);
			}

			newsElement.gameObject.SetActive(false);
			// Resets the list's scrollbar to value 1 after the entries are rebuilt.
			scrollbarNewsElementsContent.value = 1.0f;
		}

		/// <summary>
		/// メイン・コンテンツの設定
		/// </summary>
		/// <param name="dictionary">Dictionary.</param>
		void setMainContent(Dictionary<string, object> dictionary)
		{
			// All three fields must be strings; otherwise nothing is written and the texts keep
			// their previous values, which are empty after a click.
			if (!dictionary.ContainsKey("title") || !(dictionary["title"] is string) || !dictionary.ContainsKey("message") || !(dictionary["message"] is string) || !dictionary.ContainsKey("update") || !(dictionary["update"] is string)) return;

			scrollbarMainContent.value = 1.0f;

			textMainTitle.text = dictionary["title"].ToString();
			textMainDetail.text = dictionary["message"].ToString();
			textMainUpdate.text = dictionary["update"].ToString();
		}

		void moveText()
        {
            // Only one scroll coroutine runs at a time; Update calls this every frame while the
            // title is too wide.
            if (moveTextWorker != null) return;

            // Left alignment makes anchoredPosition.x measure the shift of the text's left edge.
            textMainTitle.alignment = TextAnchor.MiddleLeft;
            moveTextWorker = moveTextCoroutine();
            StartCoroutine(moveTextWorker);
        }

        /// <summary>
        /// Waits `timeWaitTitle`, slides the title left until it has moved past its full width,
        /// jumps to `widthMainTitle`, then slides back to 0. For example, with speed 40, preferred
        /// width 300 and a width of 200, the first phase takes 7.5 s after the 5 s wait and the
        /// second takes 5 s.
        /// </summary>
        IEnumerator moveTextCoroutine()
        {
            textMainTitle.rectTransform.anchoredPosition = Vector2.zero;
            var checkLeft = true;

            yield return new WaitForSeconds(timeWaitTitle);

            while (true)
            {
                textMainTitle.rectTransform.anchoredPosition -= new Vector2(Time.deltaTime * speedMainTitle, 0);
                // The first test checks the exit on the left; the second checks arrival back at
                // the start position after the jump to the right.
                if (
                    (checkLeft && textMainTitle.rectTransform.anchoredPosition.x < -textMainTitle.preferredWidth)
                    || (!checkLeft && textMainTitle.rectTransform.anchoredPosition.x < 0)
                   )
                {
                    if (checkLeft)
                    {
                        textMainTitle.rectTransform.anchoredPosition = new Vector2(widthMainTitle, 0);
                        checkLeft = false;
                    }
                    else
                    {
                        textMainTitle.rectTransform.anchoredPosition = Vector2.zero;
                        // Clearing the worker lets Update start the next scroll, whose first wait
                        // repeats.
                        moveTextWorker = null;
                        break;
                    }
                }

                yield return null;
            }
        }

		void stopText()
        {
            // Does nothing unless a scroll is running, so Update can call it every frame for a
            // narrow title.
            if (moveTextWorker == null) return;

            // Centering, stopping and resetting to x = 0 put a short title back at rest.
            textMainTitle.alignment = TextAnchor.MiddleCenter;
            StopCoroutine(moveTextWorker);
            moveTextWorker = null;
            textMainTitle.rectTransform.anchoredPosition = Vector2.zero;
		}

		void Awake()
        {
            // Taken from the inspector; when false, Start waits until Process is called.
            startable = processOnStart;
        }

        void OnEnable()
		{
            // Unity stops a component's coroutines when it is disabled, so the scroll's handle is
            // cleared on re-enable to let Update restart it, and a fetch cut off mid-way resumes.
            if (moveTextWorker != null)
            {
                StopCoroutine(moveTextWorker);
                moveTextWorker = null;
            }

            if (getJsonWorker != null)
            {
                // Stopping and starting the same enumerator resumes the fetch from its last yield
                // instead of starting it over.
                StopCoroutine(getJsonWorker);
                StartCoroutine(getJsonWorker);
            }
		}

        IEnumerator Start()
        {
            // Waits here until Awake or Process has set `startable`.
            while (!startable)
            {
                yield return null;
            }

            // Added only once, because Start runs once per component; a second Add of the same key
            // would throw.
            queries.Add("isApp", "true");
            queries.Add("limit", limit.ToString());
            queries.Add("ln", Core.SystemData.GetLanguage());

            newsElement.gameObject.SetActive(false);
            if (gameObjectSpinner != null) gameObjectSpinner.SetActive(false);
            scrollbarMainContent.value = 1.0f;

            // Waits until the controller reports Idle before showing the spinner and sending the
            // first request.
            while (Controllers.Controller.ProcessingState != Apps.Dialog.StateType.Idle)
            {
                yield return null;
            }

            if (gameObjectSpinner != null) gameObjectSpinner.SetActive(true);
            available = true;
            getJson(-1, false);
        }

        void Update()
		{
            if (!available) return;

            if (textMainTitle != null)
            {
                // A title as wide as the box or wider starts the scroll; a narrower one stops it
                // and resets its position.
                if (textMainTitle.preferredWidth >= widthMainTitle) moveText();
                else stopText();
            }
        }
    }
}
