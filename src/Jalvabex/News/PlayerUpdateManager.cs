/*
 * Fetches player update information from a separate endpoint once the controller is Idle and
 * builds entries for a news dialog. Start calls getJson(-1), whose coroutine polls
 * Core.NetworkManager, checks "code" and "whats_new_list", then hands the whole response to
 * deserializeNews. That method clones the dialog's template entry for each nested object that has
 * a detail and a link, sets the header text from "updates_text", and destroys the template.
 * Failures stop the coroutine, hide the spinner and raise `onErrorWithLoading`. OnErrorDialog, a
 * public method, shows an alert whose only button returns to the Home scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using MiniJSON;
using USnd;
using Jalvabex.Localizations;
using Localization = Jalvabex.Localizations.Localization;
using Jalvabex.Apps;

namespace Jalvabex.News
{
	/// <summary>
	/// アップデート情報マネージャー
	/// </summary>
    public class PlayerUpdateManager : MonoBehaviour
	{
		/// <summary>
		/// Expected value of the response's "code" field.
		/// </summary>
		private const int succeededCode = 200;

        /// <summary>
        /// Serves both as the request key in Core.NetworkManager and as the path passed to GetUri.
        /// </summary>
        private const string urlMainApi = "api/news/getPlayerUpdateJson";

        [SerializeField]
        private Scrollbar scrollbarMainContent;

		[SerializeField]
		private GameObject gameObjectSpinner;     //通信中に表示するスピナー

        [Tooltip("ニュースダイアログ")]
        [Space(16)]
        [SerializeField]
        private Dialog DialogNews;

		/// <summary>
		/// 取得に失敗したときのイベント
		/// </summary>
		/// <value>The on error with loading.</value>
		public UnityEvent OnErrorWithLoading {
			get { return onErrorWithLoading; }
		}

		[Header("■ニュースダイアログに関する設定項目")]
		[SerializeField]
		private Jalvabex.Home.NewsDialogSettings NewsDialog = new Jalvabex.Home.NewsDialogSettings();

		[SerializeField]
		private UnityEvent onErrorWithLoading = new UnityEvent();

        private bool available; //取得可能かどうか
        /// <summary>
        /// Per-id cache of response bodies, filled only for id &gt;= 0; a list request clears it.
        /// </summary>
        private Dictionary<int, string> jsons = new Dictionary<int, string>();
        private Dictionary<string, string> queries = new Dictionary<string, string>();
        private IEnumerator getJsonWorker;
        private IEnumerator moveTextWorker;

        IEnumerator Start()
        {
            if (gameObjectSpinner != null) gameObjectSpinner.SetActive(false);

            scrollbarMainContent.value = 1.0f;

            // Waits until the controller is Idle before sending the request.
            while (Controllers.Controller.ProcessingState != Apps.Dialog.StateType.Idle)
            {
                yield return null;
            }

            if (gameObjectSpinner != null) gameObjectSpinner.SetActive(true);
            available = true;
            // The id -1 selects the request without an "id" parameter and skips the cache.
            getJson(-1, false);
        }

		void Awake()
		{
		}

        void Update()
        {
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

			getJsonWorker = getJsonCoroutine(id, useCache);
			StartCoroutine(getJsonWorker);
		}

		IEnumerator getJsonCoroutine(int id, bool useCache)
		{
			if (gameObjectSpinner != null) gameObjectSpinner.SetActive(true);

			string tmpJson = null;
			// Only requests with id >= 0 and useCache set can be served from the cache.
			if (id >= 0 && useCache && jsons.ContainsKey(id) && jsons[id] != null)
			{
				tmpJson = jsons[id];
			}
			else
			{
				if (id < 0)
				{
					jsons.Clear();
					Core.NetworkManager.RequestHttp(urlMainApi, Core.NetworkManager.GetUri(urlMainApi), queries);
				}
				else
				{
					// A copy is used so the shared `queries` never gets an "id" key.
					var tmpQueries = new Dictionary<string, string>(queries);
					tmpQueries.Add("id", id.ToString());
					Core.NetworkManager.RequestHttp(urlMainApi, Core.NetworkManager.GetUri(urlMainApi), tmpQueries);
				}
				while (true)
				{
					// Status.Access means the request is still running, so polling continues next
					// frame; any other status leaves `tmpJson` null, which leads to onError.
					var currentStatus = Core.NetworkManager.CheckWwwAccessMode(urlMainApi);
					if (currentStatus == Core.NetworkManager.Status.Finished)
					{
						tmpJson = Core.NetworkManager.GetWwwData(urlMainApi).text;
						if (id >= 0)
						{
							if (jsons.ContainsKey(id)) jsons[id] = tmpJson;
							else jsons.Add(id, tmpJson);
						}
						break;
					}
					else if (currentStatus == Core.NetworkManager.Status.Access) yield return null;
					else break;
				}
				// Frees the key after the result is read so a later request can use it.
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

			// Both keys are required; the payload is read from "whats_new_list" instead of
			// "result".
			if (!jsonDictionary.ContainsKey("code") || !jsonDictionary.ContainsKey("whats_new_list"))
			{
				Debug.Log("Error code or whats_new_list");
				onError(id);
				yield break;
			}

			int code = 0;
			// The value is turned into text before parsing, so a JSON number 200 and a string
			// "200" both pass.
			if (!int.TryParse(jsonDictionary["code"].ToString(), out code) || code != succeededCode)
			{
				Debug.Log("Error code is not 200");
				onError(id);
				yield break;
			}

            deserializeNews(jsonDictionary);

			if (gameObjectSpinner != null) gameObjectSpinner.SetActive(false);

			StopCoroutine(getJsonWorker);
			// Clearing the handle marks that no fetch is in progress.
			getJsonWorker = null;

			yield return null;
		}

		/// <summary>
		/// なんらかのエラーが起こったとき
		/// </summary>
		/// <param name="id">Identifier.</param>
		void onError(int id)
		{
			if (getJsonWorker != null)
			{
				StopCoroutine(getJsonWorker);
				getJsonWorker = null;
			}

			if (gameObjectSpinner != null) gameObjectSpinner.SetActive(false);

            // Raised for every failure, whatever the id, after the spinner is hidden.
            onErrorWithLoading.Invoke();
		}

        void deserializeNews(System.Collections.IDictionary dictionary)
        {
            if (!dictionary.Contains("whats_new_list"))
            {
                Debug.Log("No data whats_new_list");
                return;
            }

            // "whats_new_list" must be a JSON object; if it is anything else, the method returns
            // and builds nothing.
            var newsList = dictionary["whats_new_list"] as System.Collections.Generic.Dictionary<string, object>;
            if (newsList == null) return;

            // The template is activated so that every clone made from it starts active.
            NewsDialog.GameObjectNewsElement.SetActive(true);
            var parent = NewsDialog.GameObjectNewsElement.transform.parent;

            foreach (var element in newsList)
            {
                if (element.Value is System.Collections.Generic.Dictionary<string, object>)
                {
                    var newsElement = element.Value as System.Collections.Generic.Dictionary<string, object>;
                    if (!newsElement.ContainsKeyAndValueIsNotNull("detail") || !newsElement.ContainsKeyAndValueIsNotNull("link")) continue;


					string detail = newsElement["detail"].ToString();
					string link = newsElement["link"].ToString();

					// The detail is written into the template before cloning, so each clone
					// carries its own text.
					NewsDialog.TextNewsElement.text = detail;

					//ボタンのリスナーを初期化
					NewsDialog.ButtonNewsElement.onClick.RemoveAllListeners();


					var clone = Object.Instantiate(NewsDialog.GameObjectNewsElement).transform;

					// `link` is declared inside the loop, so each button opens its own entry's
					// link after closing the dialog and playing the sound.
					clone.gameObject.GetComponent<Button>().onClick.AddListener(
					    delegate {
					        DialogNews.Cancel();
					        AudioManager.Play("se_sys_menu_entr");
                            Controllers.Controller.LoadUrl(link);
					    }
					);

										
                    // Clones are placed under the template's parent, next to where the template
                    // sat.
                    clone.SetParent(parent);
                    clone.localScale = Vector3.one;
                }
                else if (element.Key == "updates_text")
                {
                    // A non-object value under "updates_text" sets the dialog's header text
                    // instead of making an entry.
                    NewsDialog.TextNews.text = element.Value.ToString();
                }
            }

            // The template is removed after all clones exist, leaving only the generated entries
            // under the parent.
            Destroy(NewsDialog.GameObjectNewsElement);
        }

        /// <summary>
        /// 取得に失敗した時のエラーダイアログの設定
        /// </summary>
        public void OnErrorDialog()
        {
            Debug.Log("OnErrorDialog");
            var errorDialog = AlertDialog.Create();
            errorDialog.Title = Localization.StringConsts.Error;
            errorDialog.Detail = LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_SIMPLE", false);
            errorDialog.Cancelable = false;
            // The positive button is the only way out, because Cancelable is false; it plays the
            // sound and loads the "Home" scene.
            errorDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(
                true, Localization.StringConsts.OK,
                delegate{ Controllers.Controller.LoadScene("Home"); },
                "se_sys_menu_entr"
            );
            errorDialog.NegativeButtonSettings = errorDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings();
            errorDialog.Show();
        }
	}
}
