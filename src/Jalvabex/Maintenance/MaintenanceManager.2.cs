#region Namespaces

using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using JALVABEX.App;
using JALVABEX.Core;
using UnityEngine;
using UnityEngine.UI;

#endregion


namespace JALVABEX.Maintenance
{
    /// <summary>
    /// Maintenance news manager.<br />
    /// メンテナンスのお知らせマネージャです。
    /// </summary>
    public class MaintenanceManager : MonoBehaviour
    {
        #region Constant

        /// <summary>
        /// API url for getting the news.<br />
        /// お知らせを取得するAPIのURLです。
        /// </summary>
        private const string URL_MAIN_API = "api/news/getNewsJson";

        /// <summary>
        /// Success code.<br />
        /// 成功を示すコードです。
        /// </summary>
        private const int SUCCEEDED_CODE = 200;

        /// <summary>
        /// Maintenance manager Prefab path.<br />
        /// メンテナンスマネージャープレハブのパスです。
        /// </summary>
        public const string RESOURCE_MAINTENANCE_MANAGER =
            "Prefab/Maintenance/MaintenanceManager";

        #endregion


        #region Static Field

        /// <summary>
        /// Language used in previous instantiaion.<br />
        /// 前回インスタンス化した時に使用した言語です。
        /// </summary>
        private static string lastLanguage = null;

        /// <summary>
        /// JSON text.<br />
        /// JSONテキストです。
        /// </summary>
        private static string json = null;

        /// <summary>
        /// JSON text dictionary.<br />
        /// JSONテキスト辞書です。
        /// </summary>
        private static Dictionary<int, string> jsons = null;

        /// <summary>
        /// Instance.<br />
        /// インスタンスです。
        /// </summary>
        private static MaintenanceManager instance = null;

        #endregion


        #region Serialize Field

        /// <summary>
        /// Scrollbar of the content.<br />
        /// コンテントのスクロールバーです。
        /// </summary>
        [SerializeField]
        private Scrollbar scrollbarContent;

        /// <summary>
        /// Transform of the sub title.<br />
        /// サブタイトルのトランスフォームです。
        /// </summary>
        [SerializeField]
        private Transform transformSubTitle;

        /// <summary>
        /// Parent of elements.<br />
        /// エレメントの親です。
        /// </summary>
        [SerializeField]
        private RectTransform elementParent;

        /// <summary>
        /// Button to refresh.<br />
        /// リフレッシュするためのボタンです。
        /// </summary>
        [SerializeField]
        private Button buttonReflesh;

        /// <summary>
        /// Button to see other game.<br />
        /// 他のゲームを見るためのボタンです。
        /// </summary>
        [SerializeField]
        private Button buttonOtherGames;

        /// <summary>
        /// News element.<br />
        /// ニュースエレメントです。
        /// </summary>
        [SerializeField]
        private MaintenanceNewsElement newsElement;

        /// <summary>
        /// GameObject of spinner.<br />
        /// スピナーのゲームオブジェクトです。<br />
        /// 
        /// スピナー = くるくる。
        /// </summary>
        [SerializeField]
        private GameObject gameObjectSpinner;

        /// <summary>
        /// Dialog of the detail.<br />
        /// 詳細のダイアログです。
        /// </summary>
        [SerializeField]
        private Dialog dialogDetail;

        /// <summary>
        /// Speed of the title.<br />
        /// タイトルのスピードです。
        /// </summary>
        [SerializeField]
        private float dialogSpeedTitle;

        /// <summary>
        /// Time waiting of the title.<br />
        /// タイトルの待機時間です。
        /// </summary>
        [SerializeField]
        private float dialogTimeWaitTitle;

        /// <summary>
        /// Scrollbar of the dialog's content.<br />
        /// ダイアログのコンテントのスクロールバーです。
        /// </summary>
        [SerializeField]
        private Scrollbar dialogScrollbarContent;

        /// <summary>
        /// RectTransform of the title mask in the dialog.<br />
        /// ダイアログのタイトルのマスクのRectTransformです。
        /// </summary>
        [SerializeField]
        private RectTransform dialogRectTransformMaskTitle;

        /// <summary>
        /// Text of the title in the dialog.<br />
        /// ダイアログのタイトルのテキストです。
        /// </summary>
        [SerializeField]
        private Text dialogTextTitle;

        /// <summary>
        /// Text of the detail in the dialog.<br />
        /// ダイアログの詳細のテキストです。
        /// </summary>
        [SerializeField]
        private Text dialogTextDetail;

        /// <summary>
        /// Text of the update date in the dialog.<br />
        /// ダイアログの更新日付のテキストです。
        /// </summary>
        [SerializeField]
        private Text dialogTextUpdate;
    
        #endregion


        #region Field

        /// <summary>
        /// Judged if it's ready to be used.<br />
        /// 使用準備が出来たのかを判断します。
        /// </summary>
        private bool available = false;

        /// <summary>
        /// Error occurred or not.<br />
        /// エラーが発生したのかを判断します。
        /// </summary>
        private bool isErrorOccured = false;

        /// <summary>
        /// Getting json.<br />
        /// JSONの取得中です。
        /// </summary>
        private bool gettingJson = false;

        /// <summary>
        /// Moving the text.<br />
        /// テキストの移動中です。
        /// </summary>
        private bool isMovingText = false;

        /// <summary>
        /// Width of the dialog.<br />
        /// ダイアログの幅です。
        /// </summary>
        private float widthDialog;

        /// <summary>
        /// The name of the coroutine which gets a JSON.<br />
        /// JSONを取得するコルーチンの名前です。
        /// </summary>
        private string getJsonCoroutineName;

        /// <summary>
        /// The name of the coroutine which moves the text.<br />
        /// テキストを移動させるコルーチンの名前です。
        /// </summary>
        private string moveTextCoroutineName;

        /// <summary>
        /// The dictionary of queries.<br />
        /// クエリ辞書です。
        /// </summary>
        private Dictionary<string, string> queries;

        /// <summary>
        /// The maximum number of acquisitions set by SceneParams. <br />
        /// SceneParamsで設定された取得件数の最大数です。
        /// </summary>
        private int limit=10;

        #endregion


        #region Static Method

        /// <summary>
        /// Clears a cache.<br />
        /// キャッシュを消去します。
        /// </summary>
        public static void ClearCache()
        {
            // The next manager's Start compares the current language with lastLanguage, so nulling
            // it forces the first list fetch to skip the cache.
            lastLanguage = null;

            json = null;

            // jsons may still be null if no manager has run Awake since the last clear, and Awake
            // recreates it only when it is null.
            if (jsons != null)
            {
                jsons.Clear();
            }
            jsons = null;
        }

        #endregion


        #region Method

        /// <summary>
        /// Gets json.<br />
        /// JSONを取得します。
        /// </summary>
        /// <param name="id">
        /// ID.<br />
        /// 負の場合、全てのコンテンツを表します。
        /// </param>
        /// <param name="useCache">
        /// Use the cache or not.<br />
        /// キャッシュを使用するのかを指定します。
        /// </param>
        private void getJson(int id, bool useCache)
        {
            // Only one fetch runs at a time because both the coroutine and the network slot are
            // keyed by the single name URL_MAIN_API; while one is in flight, a refresh or a list
            // tap is dropped, not queued.
            if (!available || gettingJson)
            {
                return;
            }

            // The coroutine is started by name so that Update can stop it by name on a list error;
            // StopCoroutine(string) only stops coroutines that were started with a string.
            StartCoroutine(
                this.getJsonCoroutineName,
                new object[]
                {
                    id,
                    useCache
                }
            );
        }

        /// <summary>
        /// The coroutine which gets a JSON.<br />
        /// JSONを取得するコルーチンです。
        /// </summary>
        /// <param name="param">
        /// Arguments.<br />
        /// 引数です。
        /// </param>
        /// <returns>
        /// Returns enumerator.<br />
        /// 列挙子を返します。
        /// </returns>
        private IEnumerator getJsonCoroutine(params object[] param)
        {
            // gettingJson and the spinner are cleared again on every exit path, either at the end
            // or through onError.
            gettingJson = true;
            gameObjectSpinner.SetActive(true);

            // Receives arguments.
            int id = (int)param[0];
            bool useCache = (bool)param[1];

            // Local.
            string tmpJson = null;

            // Whether it uses the cache or not.
            if (id < 0 && useCache && json != null)
            {
                // A negative id means the whole list; a cached list is reused only when the caller
                // allows it.
                tmpJson = json;
            }
            else if (id >= 0 && useCache && jsons.ContainsKey(id) && jsons[id] != null)
            {
                tmpJson = jsons[id];
            }
            else
            {
                // API request.
                if (id < 0)
                {
                    // A fresh list fetch drops every cached detail, so details are never shown
                    // from a list older than the one on screen.
                    jsons.Clear();

                    NetworkManager.RequestHttp(
                        URL_MAIN_API,
                        NetworkManager.GetUri(
                            URL_MAIN_API,
                            relative: false
                        ),
                        queries,
                        timeout: 60
                    );
                }
                else
                {
                    // The detail request is a copy of the shared queries plus "id"; adding to
                    // queries itself would throw on the second detail, since Add rejects a
                    // duplicate key.
                    Dictionary<string, string> tmpQueries = new Dictionary<string, string>(queries);
                    tmpQueries.Add("id", id.ToString());

                    NetworkManager.RequestHttp(
                        URL_MAIN_API,
                        NetworkManager.GetUri(
                            URL_MAIN_API,
                            relative: false
                        ),
                        tmpQueries,
                        timeout: 60
                    );
                }
                // The request is polled once per frame; any status other than Finished or Access
                // ends the wait and leaves tmpJson null, which the empty check below turns into an
                // error.
                while (true)
                {
                    NetworkConst.Status currentStatus = NetworkManager.CheckWwwAccessMode(URL_MAIN_API);
                    if (currentStatus == NetworkConst.Status.Finished)
                    {
                        tmpJson = NetworkManager.GetWwwData(URL_MAIN_API).text;
                        if (id < 0)
                        {
                            // The raw text is cached before it is parsed; a reply that later
                            // fails the checks below is dropped from the cache again by onError.
                            json = tmpJson;
                        }
                        else
                        {
                            if (jsons.ContainsKey(id))
                            {
                                jsons[id] = tmpJson;
                            }
                            else
                            {
                                jsons.Add(id, tmpJson);
                            }
                        }
                        break;
                    }
                    else if (currentStatus == NetworkConst.Status.Access)
                    {
                        yield return null;
                    }
                    else
                    {
                        break;
                    }
                }
                // The request is reset on both success and failure, so the next call with the same
                // URL key can start.
                NetworkManager.ResetRequest(URL_MAIN_API);
            }

            // Is it empty?
            if (string.IsNullOrEmpty(tmpJson))
            {
                // An empty reply, a failed request, or one with no body all end here.
                this.onError(id);

                yield break;
            }

            // JSON処理
            // --------------------
            Dictionary<string, object> dictionary = Json.Deserialize(tmpJson) as Dictionary<string, object>;
            if (dictionary == null)
            {
                this.onError(id);

                yield break;
            }

            // "code", "result", "url" Ok?
            if (!dictionary.ContainsKey("code") ||
                !dictionary.ContainsKey("result") ||
                !dictionary.ContainsKey("url"))
            {
                // Error.
                this.onError(id);

                yield break;
            }

            // Is it an error?
            int code = 0;
            // The code is read with ToString because the parser may give a number type rather than
            // a string; a code that does not parse counts as a failure.
            if (!int.TryParse(dictionary["code"].ToString(), out code) || code != SUCCEEDED_CODE)
            {
                // Error.
                this.onError(id);

                yield break;
            }

            // Sets result.
            if (id < 0 && dictionary["result"] is List<object>)
            {
                // The shape of result must match the request: a list for id < 0 and an object for
                // a detail id; a mismatch is treated as an error.
                this.setElements(dictionary["result"] as List<object>);
            }
            else if (id >= 0 && dictionary["result"] is Dictionary<string, object>)
            {
                this.setDialogContent(dictionary["result"] as Dictionary<string, object>);
            }
            else
            {
                this.onError(id);

                yield break;
            }

            // URL
            string url = dictionary["url"] as string;
            // The other-games link comes from every successful reply, so it is rebound each time;
            // a missing url fails the whole reply even after the list or dialog was already
            // filled.
            if (!string.IsNullOrEmpty(url))
            {
                // Clearing first keeps only one handler, so a tap opens a single page.
                buttonOtherGames.onClick.RemoveAllListeners();
                buttonOtherGames.onClick.AddListener(
                    () =>
                    {
                        // url is captured by the lambda, so each rebind opens the url from the
                        // latest reply.
                        Application.OpenURL(url);
                    }
                );
            }
            else
            {
                this.onError(id);

                yield break;
            }

            gettingJson = false;
            gameObjectSpinner.SetActive(false);

            yield return null;
        }

        /// <summary>
        /// What happens when an error occurred.<br />
        /// エラーが発生した時の状況です。
        /// </summary>
        /// <param name="id">
        /// ID.<br />
        /// 負の場合、全てのコンテンツを表します。
        /// </param>
        private void onError(int id)
        {
            // A failed detail fetch only resets state; only a failed list sets the flag that makes
            // Update report a network error.
            gettingJson = false;
            gameObjectSpinner.SetActive(false);

            if (id < 0)
            {
                json = null;
                isErrorOccured = true;
            }
            else
            {
                jsons.Remove(id);
            }
        }

        /// <summary>
        /// Sets elements.<br />
        /// エレメントを設定します。
        /// </summary>
        /// <param name="list">
        /// List.<br />
        /// リストです。
        /// </param>
        private void setElements(List<object> list)
        {
            // Destroys child.
            foreach (Transform child in elementParent)
            {
                // The template element and the subtitle share this parent and must survive; every
                // other child is from an earlier fill.
                if (child == newsElement.transform ||
                    child == transformSubTitle)
                {
                    continue;
                }

                // Destroy is deferred until the end of the frame, so the old rows are removed only
                // after the new ones are added.
                Destroy(child.gameObject);
            }

            // Sets.
            foreach (object obj in list)
            {
                // Entries that are not objects, or that lack id, title or update, or have a
                // negative id, are skipped without reporting an error.
                if (!(obj is Dictionary<string, object>))
                {
                    continue;
                }

                // Local.
                int id = -1;

                // Cast.
                Dictionary<string, object> data = obj as Dictionary<string, object>;

                // Format check.
                if (!data.ContainsKey("id") ||
                    !data.ContainsKey("title") ||
                    !(data["title"] is string) ||
                    !data.ContainsKey("update") ||
                    !(data["update"] is string) ||
                    !int.TryParse(data["id"].ToString(), out id) ||
                    id < 0)
                {
                    continue;
                }

                // Instantiate.
                GameObject obj_element = Instantiate(newsElement.gameObject) as GameObject;

                // Display.
                obj_element.SetActive(true);

                // Sets.
                obj_element.transform.SetParent(elementParent);
                // After SetParent the element keeps its world transform, so scale and position are
                // reset to match the layout.
                obj_element.transform.localScale = Vector3.one;
                obj_element.transform.localPosition = Vector3.zero;

                // Script.
                MaintenanceNewsElement script_element = obj_element.GetComponent<MaintenanceNewsElement>();
                script_element.Main = data["title"].ToString();
                script_element.Date = data["update"].ToString();
                script_element.OnClick =
                    () =>
                    {
                        DNSound.PlayWithName("se_sys_menu_entr");

                        // id is a fresh local on each pass, so each row's callback keeps its own
                        // id; a tap reuses any cached detail for that id.
                        this.getJson(id, useCache: true);
                    };
            }

            // Hides original.
            newsElement.gameObject.SetActive(false);

            // Scrolls up.
            scrollbarContent.value = 1f;
        }

        /// <summary>
        /// Sets the dialog's content.<br />
        /// ダイアログのコンテントを設定します。
        /// </summary>
        /// <param name="dictionary">
        /// Dictionary.<br />
        /// コンテントが格納された辞書です。
        /// </param>
        private void setDialogContent(Dictionary<string, object> dictionary)
        {
            // Format check.
            if (!dictionary.ContainsKey("title") || !(dictionary["title"] is string) ||
                !dictionary.ContainsKey("message") || !(dictionary["message"] is string) ||
                !dictionary.ContainsKey("update") || !(dictionary["update"] is string))
            {
                // A malformed detail returns without showing the dialog or reporting an error.
                return;
            }

            // Scrolls up.
            dialogScrollbarContent.value = 1f;

            // Sets.
            dialogTextTitle.text = dictionary["title"].ToString();
            dialogTextDetail.text = dictionary["message"].ToString();
            dialogTextUpdate.text = dictionary["update"].ToString();

            // Show.
            dialogDetail.Show();
        }

        /// <summary>
        /// Moves the text.<br />
        /// テキストを移動させます。
        /// </summary>
        private void moveText()
        {
            // Update calls this every frame while the title is too wide, so this guard keeps it at
            // one running scroll.
            if (isMovingText)
            {
                return;
            }

            // Left.
            dialogTextTitle.alignment = TextAnchor.MiddleLeft;

            // Starts coroutine.
            StartCoroutine(this.moveTextCoroutineName);
        }

        /// <summary>
        /// Moves the text.<br />
        /// テキストを移動させます。
        /// </summary>
        private IEnumerator moveTextCoroutine()
        {
            // Scroll cycle: wait, move left until the text's right edge passes the mask, jump to x
            // = widthDialog, move left again until x reaches 0, then stop; Update starts the next
            // cycle on the following frame.
            isMovingText = true;

            dialogTextTitle.rectTransform.anchoredPosition = Vector2.zero;

            // Flag of direction in order of left and right.
            bool checkLeft = true;

            // Wait.
            yield return new WaitForSeconds(dialogTimeWaitTitle);

            while (true)
            {
                // The step is per second and uses scaled delta time, so a time scale of zero stops
                // the scroll.
                dialogTextTitle.rectTransform.anchoredPosition -= new Vector2(Time.deltaTime * dialogSpeedTitle, 0f);

                if (checkLeft)
                {
                    // Left.
                    if (dialogTextTitle.rectTransform.anchoredPosition.x < -dialogTextTitle.preferredWidth)
                    {
                        dialogTextTitle.rectTransform.anchoredPosition = new Vector2(widthDialog, 0f);
                        checkLeft = false;
                    }
                }
                else
                {
                    // Right.
                    if (dialogTextTitle.rectTransform.anchoredPosition.x < 0)
                    {
                        dialogTextTitle.rectTransform.anchoredPosition = Vector2.zero;
                        break;
                    }
                }

                yield return null;
            }

            isMovingText = false;
        }

        /// <summary>
        /// Stops the text moving.<br />
        /// テキストの移動を止めます。
        /// </summary>
        private void stopText()
        {
            // Centring is set only when a scroll was running, so a short title that never scrolled
            // keeps the alignment it already has.
            if (!isMovingText)
            {
                return;
            }

            // Center.
            dialogTextTitle.alignment = TextAnchor.MiddleCenter;

            StopCoroutine(moveTextCoroutineName);
            dialogTextTitle.rectTransform.anchoredPosition = Vector2.zero;

            isMovingText = false;
        }

        /// <summary>
        /// Awake(). Called when the script instance is being loaded.<br />
        /// Awake()。スクリプトインスタンスがロードされた時に呼び出されます。
        /// </summary>
        private void Awake()
        {
            //  Exists?
            if (instance != null)
            {
                // Only the first manager survives; a duplicate destroys itself and leaves the
                // static cache and the instance as they are.
                Destroy(this.gameObject);

                return;
            }
            instance = this;

            // Dictionary of JSON texts.
            if (jsons == null)
            {
                // The detail cache is static, so it lives on across scene loads until ClearCache.
                jsons = new Dictionary<int, string>();
            }
        }

        /// <summary>
        /// Start(). Called in the update run before the first frame.<br />
        /// Start()。最初のフレームの前の更新で呼び出されます。
        /// </summary>
        private IEnumerator Start()
        {
            // The names are taken from the method delegates so that renaming a method keeps the
            // string-based Start and Stop calls in step.
            getJsonCoroutineName = new Func<object[], IEnumerator>(getJsonCoroutine).Method.Name;
            moveTextCoroutineName = new Func<IEnumerator>(moveTextCoroutine).Method.Name;

            // Sets.
            buttonReflesh.onClick.AddListener(
                () =>
                    {
                        this.getJson(-1, useCache: false);
                    }
            );
            newsElement.gameObject.SetActive(false);
            gameObjectSpinner.SetActive(false);
            // The visible title width is the dialog width minus the mask's horizontal insets. For
            // example, 600 - (20 - (-20)) = 560.
            this.widthDialog = dialogDetail.GetComponent<RectTransform>().sizeDelta.x -
                        (dialogRectTransformMaskTitle.offsetMin.x - dialogRectTransformMaskTitle.offsetMax.x);
            dialogScrollbarContent.value = 1f;

            // Sets a screen for the back button.
            Controller.OnBackPressed += () =>
            {
                // The handler is added with += and never removed here.
                Controller.LoadScene(
                    "Opening",
                    null,
                    true,
                    false
                );
            };


            // Waits to loading.
            while (
                Controller.ContentLoadingState != Controller.ContentLoadingStateType.Running ||
                Controller.ProcessingState != Dialog.StateType.Idle
            )
            {
                // The fetch waits until content loading is running and the controller is idle.
                yield return null;
            }
            gameObjectSpinner.SetActive(true);

            // Gets SceneParams.
            int tmpLimit;
            // The limit is taken only when it is a string that parses to a positive integer;
            // otherwise it stays at the default of 10.
            if (Controller.SceneParams != null &&
                Controller.SceneParams.ContainsKey("limit") &&
                Controller.SceneParams["limit"] is string &&
                int.TryParse(Controller.SceneParams["limit"].ToString(), out tmpLimit) &&
                tmpLimit > 0
                )
            {
                this.limit = tmpLimit;
            }

            // For API.
            string language = SystemData.GetLanguage();
            // These queries are the base for every request, and each detail request copies them.
            this.queries = new Dictionary<string, string>()
            {
                { "isApp", "true" },
                { "limit", this.limit.ToString() },
                { "ln", language }
            };

            // Available.
            available = true;

            // Gets content.
            getJson(
                -1,
                useCache: lastLanguage == language
            );
        }

        /// <summary>
        /// Update(). Called every frame, if the MonoBehaviour is enabled.<br />
        /// Update()。MonoBehaviourが有効な場合、フレーム毎に呼び出されます。
        /// </summary>
        private void Update()
        {
            // available turns on only at the end of Start, and turns off for good after an error.
            if (!available)
            {
                return;
            }

            // Checked every frame, so a title change in the dialog starts or stops the scroll
            // without any other call.
            if (dialogTextTitle.preferredWidth >= widthDialog)
            {
                this.moveText();
            }
            else
            {
                this.stopText();
            }

            // List errors are handled here rather than inside the coroutine; available is cleared
            // so the error is reported only once.
            if (isErrorOccured)
            {
                available = false;
                gettingJson = false;
                gameObjectSpinner.SetActive(false);

                StopCoroutine(getJsonCoroutineName);

                Controller.OnError(
                    Controller.ErrorType.NetworkCommunication
                );
            }
        }

        /// <summary>
        /// This function is called when the MonoBehaviour will be destroyed.<br />
        /// このMonoBehaviourが破棄される際に呼び出されます。
        /// </summary>
        private void OnDestroy()
        {
            if (this == instance)
            {
                // The language in use now is saved so the next manager reuses the cached list only
                // if the language has not changed.
                lastLanguage = SystemData.GetLanguage();

                instance = null;
            }
        }

        #endregion
    }
}
