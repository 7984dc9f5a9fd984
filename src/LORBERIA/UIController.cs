namespace LORBERIA
{
	using System;
	using System.Linq;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// UI管理システム.
	/// </summary>
	public class UIController : SystemBase
	{
		/// <summary>
		/// Pairs a popup with its priority. m_popupList is kept in ascending priority order, and
		/// only its head is reactivated once the popup in front of it is gone.
		/// </summary>
		public class PopupInfo
		{
			public UIObject uiObject;
			public int priority;
		}

		// ----------------------------------------

		private UIEventManager m_uiEventManager;
		private ResourceManager m_resourceManager;
		/// <summary>
		/// If the base path is left empty, "~/Title" becomes "/Title".
		/// </summary>
		private string m_uiInstantiateBasePath = string.Empty;
		private GameObject m_parentGameObject;
		private List<UILoadingObject> m_loadingObjects = new List<UILoadingObject>();
		private string m_loadingIconPath;
		private UIObject m_loadingIconObject;
		private List<PopupInfo> m_popupList = new List<PopupInfo>();
		/// <summary>
		/// Maps a button label, or the button's GameObject name when it has no label, to the index
		/// passed to popup callbacks. The params-Action overloads treat index 1 as the first
		/// callback.
		/// </summary>
		private Dictionary<string, int> m_popupButtonLabels = new Dictionary<string, int>();
		private string m_maskPath = string.Empty;
		private bool m_isMasking;
		private UIObject m_maskObject;

		/// <summary>
		/// Always returns true. A null parent leaves screens, masks and loading objects without an
		/// explicit parent.
		/// </summary>
		public bool Initialize(UIEventManager uiEventManager, ResourceManager resourceManager, GameObject parent = null)
		{
			m_uiEventManager = uiEventManager;
			m_resourceManager = resourceManager;
			m_parentGameObject = parent;
			return true;
		}

		/// <summary>
		/// Finished loading objects are pruned before the popup queue advances, once per call.
		/// </summary>
		public bool UpdateSystem()
		{
			UpdateLoadingObjects();
			UpdatePopupList();
			return true;
		}

		public UIEventManager GetUIEventManager()
		{
			return m_uiEventManager;
		}

		public ResourceManager GetResourceManager()
		{
			return m_resourceManager;
		}

		public bool HasInput()
		{
			return m_uiEventManager.HasInput();
		}

		public void SetUIInstantiateBasePath(string basePath)
		{
			// Trailing slashes are trimmed so the "~/" join yields exactly one slash. For example,
			// "UI/" and "~/Title" give "UI/Title".
			m_uiInstantiateBasePath = basePath.TrimEnd('/');
		}

		/// <summary>
		/// 指定された Resources パスで UI レイアウトオブジェクトを生成する.
		/// </summary>
		/// <param name="resourcesPath">リソースファイルパス.</param>
		/// <returns>生成したオブジェクト (UIObject).</returns>
		public virtual UIObject Instantiate(string resourcesPath, GameObject parent = null)
		{
			// パスを変換.
			var path = this.ToUIInstantiatePath(resourcesPath);

			// プレハブを複製する.
			var gameObject = m_resourceManager.Instantiate(path, parent);
			// A null result from the resource manager is logged and returned as null rather than
			// thrown.
			if (gameObject == null)
			{
				Debug.LogWarning("プレハブ '" + resourcesPath + "' の生成に失敗しました。");
				return null;
			}

			// GUI バインディングに必要な情報を取得する.
			var uiObject = UIObject.GetCanvas(gameObject);
			// The prefab's root must carry a Canvas, or the caller gets null even though the
			// GameObject was already instantiated.
			if (uiObject == null)
			{
				Debug.LogWarning("プレハブ '" + resourcesPath + "' は Canvas コンポーネントを含んでいません。");
				return null;
			}

			// 生成したオブジェクトに UIController と UIEventManager の情報を設定させる.
			uiObject.AttachCamera(m_uiEventManager.GetCamera());
			uiObject.AttachUIEventManager(m_uiEventManager);
			return uiObject;
		}

		/// <summary>
		/// 指定された Resources パスで UI レイアウトオブジェクトを非同期生成する.
		/// </summary>
		/// <param name="resourcesPath">リソースファイルパス.</param>
		/// <param name="callback">戻り値取得コールバック (UIObject).</param>
		public virtual void Instantiate(string resourcesPath, Action<UIObject> callback, GameObject parent = null)
		{
			// パスを変換.
			var path = this.ToUIInstantiatePath(resourcesPath);

			// プレハブを複製する.
			m_resourceManager.Instantiate(path, (gameObject) =>
			{
				if (gameObject == null)
				{
					Debug.LogWarning("プレハブ '" + resourcesPath + "' の生成に失敗しました。");
					if (callback != null)
					{
						callback(null);
					}
					return;
				}

				// GUI バインディングに必要な情報を取得する.
				var uiObject = UIObject.GetCanvas(gameObject);
				if (uiObject == null)
				{
					Debug.LogWarning("プレハブ '" + resourcesPath + "' は Canvas コンポーネントを含んでいません。");
					if (callback != null)
					{
						callback(null);
					}
					return;
				}

				// 生成したオブジェクトに UIController と UIEventManager の情報を設定させる.
				uiObject.AttachCamera(m_uiEventManager.GetCamera());
				uiObject.AttachUIEventManager(m_uiEventManager);

				// 初回起動時にはcanvas.enabled が反映されていない事があるのOFFにしてONに
				uiObject.gameObject.SetActive(false);
				// Toggling active off and on forces canvas.enabled to take effect, which can
				// otherwise be missed on first launch.
				uiObject.gameObject.SetActive(true);

				if (callback != null)
				{
					callback(uiObject);
				}
			}, parent);
		}

		/// <summary>
		/// 指定された Resources パスで UI レイアウトオブジェクトを事前生成して破棄する.
		/// </summary>
		/// <param name="resourcesPath">リソースファイルパス.</param>
		public virtual void Preload(string resourcesPath)
		{
			// パスを変換.
			var path = this.ToUIInstantiatePath(resourcesPath);

			// プレハブを事前生成する.
			var gameObject = m_resourceManager.Instantiate(path, null);
			// Preload instantiates and immediately destroys, so nothing stays in the scene.
			if (gameObject != null)
			{
				GameObject.Destroy(gameObject.gameObject);
			}
		}

		/// <summary>
		/// インスタンス化するパスを UI 用のパスに整形します.
		/// </summary>
		private string ToUIInstantiatePath(string resourcesPath)
		{
			// Only a leading "~/" is rewritten; any other path is passed through unchanged.
			if (resourcesPath.StartsWith("~/"))
			{
				return m_uiInstantiateBasePath + resourcesPath.Substring(1);
			}
			return resourcesPath;
		}

		/// <summary>
		/// ローディングアイコンを表示するパスを設定する.
		/// </summary>
		public void SetLoadingIconPath(string path)
		{
			m_loadingIconPath = path;
		}

		/// <summary>
		/// ローディング処理を行っている処理リストに処理を追加する.
		/// </summary>
		/// <param name="loadingObject">ローディングスレッド.</param>
		public void StartLoading(UILoadingObject loadingObject, UIObject specialLoadingIconObject = null)
		{
			// ローディングアイコンが表示されていなければ生成する.
			if (m_loadingIconObject == null)
			{
				if (specialLoadingIconObject != null) {
					// A supplied icon is used only when no icon is already showing; otherwise it
					// is ignored.
					m_loadingIconObject = specialLoadingIconObject;
				} else {
					m_loadingIconObject = this.Instantiate(m_loadingIconPath, m_parentGameObject);
				}
				if (m_loadingIconObject != null)
				{
					// ローディングアイコンがシーンを跨がっても残るように設定する.
					GameObject.DontDestroyOnLoad(m_loadingIconObject.gameObject);
				}
			}

			// リストに管理対象を加える.
			m_loadingObjects.Add(loadingObject);
		}

		/// <summary>
		/// ローディング中に Update; を実行する.
		/// </summary>
		/// <param name="action"><c>true</c>で Update; の実行完了.</param>
		public void StartLoadingAction(Func<UIObject, bool> action)
		{
			// ローディングオブジェクトを生成.
			var gameObject = new GameObject("UILoadingAction");
			if (m_parentGameObject != null)
			{
				gameObject.transform.parent = m_parentGameObject.transform;
			}
			var loadingAction = gameObject.AddComponent<UILoadingAction>();
			// StartLoading must run before Execute so that m_loadingIconObject already exists when
			// it is handed to the action.
			StartLoading(loadingAction);
			loadingAction.Execute(m_loadingIconObject, action);
		}

		/// <summary>
		/// ローディング中に コルーチン を実行する.
		/// </summary>
		/// <param name="coroutine">コルーチン関数.</param>
		public void StartLoadingCoroutine(Func<UIObject, IEnumerator> coroutine)
		{
			// ローディングオブジェクトを生成.
			var gameObject = new GameObject("UILoadingCoroutine");
			if (m_parentGameObject != null)
			{
				gameObject.transform.parent = m_parentGameObject.transform;
			}
			var loadingCoroutine = gameObject.AddComponent<UILoadingCoroutine>();
			// Same order as StartLoadingAction: the icon is created before the coroutine receives
			// it.
			StartLoading(loadingCoroutine);
			loadingCoroutine.Execute(m_loadingIconObject, coroutine);
		}

		/// <summary>
		/// ローディングオブジェクトを監視する.
		/// </summary>
		private void UpdateLoadingObjects()
		{
			// 配列をループする.
			for (int i = 0; i < m_loadingObjects.Count;)
			{
				// ローディングオブジェクトを取得.
				var loadingObject = m_loadingObjects [i];

				// オブジェクトを持っていなかったら配列から削除する.
				if (loadingObject == null)
				{
					// Destroyed Unity objects compare equal to null, so finished loaders are
					// dropped here. i is not advanced after a removal because the next item shifts
					// into slot i.
					m_loadingObjects.RemoveAt (i);
				}
				else
				{
					i++;
				}
			}

			// ローディングオブジェクトの数が 0 ならローディングアイコンを消去する.
			if (m_loadingIconObject != null && m_loadingObjects.Count <= 0)
			{
				// The icon is removed only when no loading object remains, so overlapping loads
				// share one icon.
				UnityEngine.Object.Destroy(m_loadingIconObject.gameObject);
			}
		}

		/// <summary>
		/// 「ボタンのラベル名,index値」を設定
		/// </summary>
		/// <param name="popupButtonLabels">Popup button labels.</param>
		public void SetPopupButtonLabels(Dictionary<string, int> popupButtonLabels){
			m_popupButtonLabels = popupButtonLabels;
		}

		/// <summary>
		/// ポップアップを表示する.
		/// </summary>
		/// <param name="resourcesPath">リソースパス.</param>
		public UIObject Popup(string resourcesPath, int priority = 0, GameObject parent = null)
		{
			// Returns null when the prefab could not be instantiated.
			var info = AddPopupInfo(resourcesPath, priority, parent);
			if (info != null)
			{
				return info.uiObject;
			}
			return null;
		}

		/// <summary>
		/// ポップアップを表示する.
		/// </summary>
		/// <param name="resourcesPath">リソースパス.</param>
		/// <param name="callback">コールバック関数.</param>
		public UIObject Popup(string resourcesPath, Action<int, UIObject, UIObject> callback, int priority = 0, GameObject parent = null)
		{
			var info = AddPopupInfo(resourcesPath, priority, parent);
			if (info == null) {
				return null;
			}

			if (m_popupButtonLabels != null)
			{
				// A listener is added only when a label table is set. Clicks on buttons whose
				// label or name is not in the table are ignored.
				info.uiObject.AddEventListener( data =>
				{
					if (data.ev == UIEvent.OnPointerClick)
					{
						var label = data.sender.GetLabel();
						var btnLabel = string.IsNullOrEmpty(label) ? data.sender.name : label;

						if(m_popupButtonLabels.ContainsKey(btnLabel)){
							var index = m_popupButtonLabels[btnLabel];
							callback(index, data.sender, info.uiObject);
						}
					}
				} );
			}
			return info.uiObject;
		}

		/// <summary>
		/// ポップアップを表示する. (指定インデックスのオブジェクトにテキストを設定)
		/// </summary>
		/// <param name="resourcesPath">リソースパス.</param>
		/// <param name="text">テキスト.</param>
		/// <param name="callback">コールバック関数.</param>
		public UIObject Popup(string resourcesPath, string text, Action<int, UIObject, UIObject> callback, int priority = 0, GameObject parent = null)
		{
			// The text goes to the child labelled "TEXT" if there is one (inactive children too, as a
			// queued popup waits hidden); otherwise the popup is shown without it.
			var obj = Popup(resourcesPath, callback, priority, parent);
			if (obj != null) {
				var textObj = obj.GetUIObjectByLabel("TEXT", true);
				if (textObj != null) {
					textObj.SetText(text);
				}
			}
			return obj;
		}

		/// <summary>
		/// ポップアップを表示する.
		/// </summary>
		/// <param name="resourcesPath">リソースパス.</param>
		/// <param name="callbacks">コールバック関数群.</param>
		public UIObject Popup(string resourcesPath, params Action[] callbacks)
		{
			return Popup(resourcesPath, null, 0, null, callbacks);
		}

		/// <summary>
		/// ポップアップを表示する.
		/// </summary>
		/// <param name="resourcesPath">リソースパス.</param>
		/// <param name="callbacks">コールバック関数群.</param>
		public UIObject Popup(string resourcesPath, int priority, params Action[] callbacks)
		{
			return Popup(resourcesPath, null, priority, null, callbacks);
		}

		/// <summary>
		/// ポップアップを表示する.
		/// </summary>
		/// <param name="resourcesPath">リソースパス.</param>
		/// <param name="text">テキスト.</param>
		/// <param name="callbacks">コールバック関数群.</param>
		public UIObject Popup(string resourcesPath, string text, params Action[] callbacks)
		{
			return Popup(resourcesPath, text, 0, null, callbacks);
		}

		/// <summary>
		/// ポップアップを表示する.
		/// </summary>
		/// <param name="resourcesPath">リソースパス.</param>
		/// <param name="text">テキスト.</param>
		/// <param name="callbacks">コールバック関数群.</param>
		public UIObject Popup(string resourcesPath, string text, int priority, params Action[] callbacks)
		{
			return Popup(resourcesPath, text, priority, null, callbacks);
		}

		/// <summary>
		/// ポップアップを表示する.
		/// </summary>
		/// <param name="resourcesPath">リソースパス.</param>
		/// <param name="text">テキスト.</param>
		/// <param name="callbacks">コールバック関数群.</param>
		public UIObject Popup(string resourcesPath, string text, int priority, GameObject parent, params Action[] callbacks)
		{
			return Popup(resourcesPath, text, (index, sender, popup) =>
			{
				// Index 1 runs callbacks[0]. Index 0 or an index past the array runs nothing, but
				// the popup still closes.
				var callbackIndex = index - 1;
				if (callbackIndex >= 0 && callbackIndex < callbacks.Length)
				{
					// ここで sender の 破棄等が前提の popup close が走ると
					// null reference で死亡する可能性がある
					sender.Action(()=>{
						callbacks[callbackIndex]();
					});
				}
				// Any click that maps to an index in the label table closes the popup.
				popup.Close();
			}, priority, parent);
		}

		/// <summary>
		/// ポップアップリストを更新する.
		/// </summary>
		private void UpdatePopupList()
		{
			// Only the head is checked. Destroyed entries behind it are removed when they reach
			// the front, and the first live one is then activated.
			if (0 < m_popupList.Count && m_popupList[0].uiObject == null)
			{
				while (0 < m_popupList.Count && m_popupList[0].uiObject == null)
				{
					m_popupList.RemoveAt(0);
				}
				if (0 < m_popupList.Count)
				{
					m_popupList[0].uiObject.gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// ポップアップ情報を追加する.
		/// </summary>
		/// <param name="resourcesPath">リソースパス.</param>
		/// <returns>ポップアップ情報(<c>PopupInfo</c>).</returns>
		private PopupInfo AddPopupInfo(string resourcesPath, int priority, GameObject parent)
		{
			// An explicit parent wins; otherwise the controller's parent is used.
			var uiObject = Instantiate(resourcesPath, parent != null ? parent : m_parentGameObject);
			if (uiObject == null)
			{
				return null;
			}
			return AddPopupInfo(uiObject, priority, parent);
		}

		/// <summary>
		/// ポップアップ情報を追加する.
		/// </summary>
		/// <param name="uiObject">既に生成済みのUIObject.</param>
		/// <returns>ポップアップ情報 (<c>PopupInfo</c>).</returns>
		private PopupInfo AddPopupInfo(UIObject uiObject, int priority, GameObject parent)
		{
			// ポップアップリストに返却する情報を登録しソートする.
			var data = new PopupInfo
			{
				uiObject = uiObject,
				priority = priority,
			};
			m_popupList.Add(data);
			// OrderBy is stable, so popups with equal priority keep their insertion order, and
			// lower values come first.
			m_popupList = m_popupList.OrderBy(i => i.priority).ToList();
			// A popup that is not at the head waits hidden until the ones in front of it are gone.
			if (m_popupList[0] != data)
			{
				uiObject.gameObject.SetActive(false);
			}
			return data;
		}

		/// <summary>
		/// マスク用のパスを登録する.
		/// </summary>
		/// <param name="path">パス.</param>
		public void SetMaskPath(string path)
		{
			m_maskPath = path;
		}

		/// <summary>
		/// マスク処理を開始する.
		/// </summary>
		public void Mask()
		{
			// 既に画面のロックがかかっており、更にロックがかけられないケースを防ぐ.
			if (m_isMasking)
			{
				// Masking does not nest: a second Mask is ignored, and a single Unmask clears it.
				return;
			}
			m_isMasking = true;
			if (m_maskObject == null)
			{
				// The mask is instantiated once and then reused by toggling it active.
				m_maskObject = Instantiate(m_maskPath, m_parentGameObject);
			}
			if (m_maskObject != null)
			{
				m_maskObject.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// マスク処理を終了する.
		/// </summary>
		public void Unmask()
		{
			if (!m_isMasking)
			{
				return;
			}
			m_isMasking = false;
			if (m_maskObject != null)
			{
				m_maskObject.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// ローディングオブジェクト.
	/// </summary>
	public class UILoadingObject : ObjectBase
	{

	}

	/// <summary>
	/// ローディング中に自動で実行するオブジェクト.
	/// </summary>
	public class UILoadingAction : UILoadingObject
	{
		private UIObject m_uiObject;
		private Func<UIObject, bool> m_action;

		private void Update()
		{
			if (m_action.Invoke(m_uiObject) == true)
			{
				GameObject.Destroy(this.gameObject);
			}
		}

		public void Execute(UIObject uiObject, Func<UIObject, bool> action)
		{
			m_uiObject = uiObject;
			m_action = action;
		}
	}

	/// <summary>
	/// ローディング中に自動で実行するコルーチン.
	/// </summary>
	public class UILoadingCoroutine : UILoadingObject
	{
		private UIObject m_uiObject;
		private Func<UIObject, IEnumerator> m_coroutine;

		/// <summary>
		/// コルーチンを開始する.
		/// </summary>
		/// <param name="uiObject">UIObject.</param>
		/// <param name="coroutine">コルーチン関数.</param>
		public void Execute(UIObject uiObject, Func<UIObject, IEnumerator> coroutine)
		{
			m_uiObject = uiObject;
			m_coroutine = coroutine;
			StartCoroutine("Coroutine");
		}

		/// <summary>
		/// コルーチン本体.
		/// </summary>
		private IEnumerator Coroutine()
		{
			yield return StartCoroutine(m_coroutine(m_uiObject));
			GameObject.Destroy(this.gameObject);
		}
	}
}
