/*
 * Turns pointer input, lifecycle steps and calls such as SetText or Close on a Unity UI GameObject
 * into UIEventData records. Each record is queued on an attached UIEventManager, passed to the
 * OnDispatch hook of the object that raised it, and then handed to that object's listeners and up
 * the chain of ancestor UIObjects that carry a Canvas, a chain found once in Awake. Name and label
 * lookups search this object and its descendants and cache their hits, and most setters have an
 * overload that first finds a descendant by GameObject name. AttachCamera disables the Canvas and
 * the next Update restores it; Close schedules Finish, which destroys the topmost canvas object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using System.Linq;

/// <summary>
/// Unityと連携して動作するゲームオブジェクト
/// </summary>

namespace LORBERIA
{
	/// <summary>
	/// A UIObject that also carries a Canvas becomes the parent canvas of UIObjects below it, so
	/// its listeners hear their events too; a UIObject without a Canvas is never anyone's parent
	/// canvas and its listeners hear only its own events.
	/// </summary>
	public class UIObject : ObjectBase, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
	{
		/// ゲームオブジェクトの検索用ラベル
		public string m_label = string.Empty;

		/// ボタンクリック後、入力を受け付けるまでに必要な遅延時間
		public float m_actionDelay;

		/// UIを閉じるまでに必要な遅延時間
		public float m_closeDelay;

		/// 親のCanvas
		private UIObject m_parentCanvas;

		/// UIEvenのマネージャ
		private UIEventManager m_uiEventManager;

		/// イベントのリスナー
		private Action<UIEventData> m_eventListeners;

		/// 有効状態を復元するCanvas
		private Canvas m_initialCanvas;

		/// Canvasの有効状態の初期値
		private bool m_initialCanvasEnabled;

		/// 遅延して実行するアクション
		private Action m_action;

		/// ゲームオブジェクトの検索用（子の検索結果を保存）
		private Dictionary<string, UIObject> m_childNames = new Dictionary<string, UIObject>();

		/// ゲームオブジェクトの検索用（子の検索結果を保存）
		private Dictionary<string, UIObject> m_childLabels = new Dictionary<string, UIObject>();

		/// <summary>
		/// Cached once in Awake; every Animator-based method reads it through GetAnimatorComponent,
		/// so an Animator added after Awake is never used.
		/// </summary>
		private Animator m_animator;

		/// <summary>
		/// One-shot flags set by UpdateUIState when the pointer first enters or finally leaves;
		/// they stay true until UpdateUIState is given null.
		/// </summary>
		private bool m_isPressed;
		private bool m_isReleased;
		/// <summary>
		/// Count of enter events minus exit events, never below zero; IsPressing reports true while
		/// it is positive.
		/// </summary>
		private int m_pressing;


		// ボタンのステート値を更新する為のパラメータ
		public string m_onNormal = string.Empty;
		/// <summary>
		/// Name of an Animator trigger fired on the first pointer enter; an empty string skips it,
		/// as it does for the other state names.
		/// </summary>
		public string m_onHover = string.Empty;
		/// <summary>
		/// Name of an Animator bool set true on the first enter and false when the enter count
		/// returns to zero.
		/// </summary>
		public string m_onPress = string.Empty;
		/// <summary>
		/// Name of an Animator trigger fired by Close before the delayed Finish.
		/// </summary>
		public string m_onClose = string.Empty;



		#region interface
		/// <summary>
		/// Unity's EventSystem calls these handlers; each passes its PointerEventData through as
		/// baseEventData with a null message, so listeners can read the position or button from it.
		/// </summary>
		public void OnPointerDown(PointerEventData eventData)
		{
			Dispatch(UIEvent.OnPointerDown, this, null, eventData);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			Dispatch(UIEvent.OnPointerUp, this, null, eventData);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			Dispatch(UIEvent.OnPointerClick, this, null, eventData);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			Dispatch(UIEvent.OnPointerEnter, this, null, eventData);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			Dispatch(UIEvent.OnPointerExit, this, null, eventData);
		}
		#endregion

		void Awake()
		{
			// The parent canvas is looked up once here, so reparenting the object later does not
			// change where its events bubble.
			m_parentCanvas = GetParentCanvas();

			m_animator = GetComponent<Animator>();

			OnAwake();
		}

		void Start()
		{
			// The subclass hook runs after the OnStart event has already been queued and sent to
			// listeners.
			Invoke(UIEvent.OnStart);

			OnStart();
		}

		void Update()
		{
			// AttachCamera で無効にした Canvas の有効状態を復元
			if (m_initialCanvas != null)
			{
				// AttachCamera left the Canvas disabled; this restores its earlier state on the
				// first Update after that call. Update does not run while this component is
				// disabled, for example after SetButtonInteractive(false), so the restore waits
				// until it is enabled again.
				m_initialCanvas.enabled = m_initialCanvasEnabled;
				// Dropping the reference makes the restore happen once per AttachCamera call.
				m_initialCanvas = null;
			}

		}

		void OnDestroy()
		{
			// Listeners and the manager get OnDestroy first; then any delayed action still pending
			// from Action is cancelled so it never runs.
			Invoke(UIEvent.OnDestroy);

			StopAction();
		}

		#region  virtual function
		protected virtual void OnAwake()
		{
			// 継承先で使用

		}

		protected virtual void OnStart()
		{
			// 継承先で使用
		}


		/// <summary>
		/// Called only for events raised by this object; events bubbling up from descendant
		/// UIObjects reach this object's listeners but not this hook.
		/// </summary>
		protected virtual void OnDispatch(UIEventData data)
		{
			// 継承先で使用

		}
		#endregion

		/// <summary>
		/// This overload takes a UIEvent and dispatches at once; the calls in Action and Close that
		/// pass a method name and a delay go to MonoBehaviour.Invoke instead.
		/// </summary>
		public void Invoke(UIEvent ev)
		{
			this.Dispatch(ev, this, null, null);
		}

		public void Message(string message)
		{
			// The string travels in UIEventData.message, so a listener that checks for OnMessage
			// can read it.
			this.Dispatch(UIEvent.OnMessage, this, message, null);
		}

		#region private function

		private UIObject GetParentCanvas()
		{
			// Walks from the direct parent upwards and stops at the first ancestor with both a
			// Canvas and a UIObject; an ancestor with only a Canvas is passed over. Null means no
			// such ancestor, which makes this object the root of its event chain.
			UIObject parentCanvas = null;

			for (Transform parent = transform.parent; parent != null; parent = parent.parent)
			{
				Canvas compC = parent.gameObject.GetComponent<Canvas>();

				if (compC != null)
				{
					UIObject compUI = parent.gameObject.GetComponent<UIObject>();

					if (compUI != null)
					{
						parentCanvas = compUI;
						break;
					}

				}
			}
			return parentCanvas;
		}

		private void Dispatch(UIEvent ev, UIObject sender, string message, BaseEventData baseEventData)
		{
			// sender stays the raising object while the record bubbles, so a listener on an
			// ancestor canvas can tell which descendant the event came from.
			UIEventData eventData = new UIEventData() { ev = ev, sender = sender, message = message, baseEventData = baseEventData };

			// Manager が保持する UIEvent を登録
			if (m_uiEventManager != null)
			{
				// Only the raising object's manager queues the record; ancestors reached through
				// DispatchUpwards do not queue it again.
				m_uiEventManager.Enqueue(eventData);
			}

			OnDispatch(eventData);

			// The order is queue, then this object's own hook, then listeners from this object up
			// to the root canvas.
			DispatchUpwards(eventData);
		}

		private void DispatchUpwards(UIEventData data)
		{
			// リスナーに対してイベントを通知
			if (m_eventListeners != null)
			{
				// This object's listeners run before its parent's, so a click on a button reaches
				// the button's listeners before those on its canvas; an exception thrown by a
				// listener stops the rest of the chain, including the parents.
				m_eventListeners(data);
			}

			if (m_parentCanvas != null)
			{
				// 親オブジェクトに依頼
				m_parentCanvas.DispatchUpwards(data);
			}

		}
		#endregion

		#region create uiobject

		public static UIObject GetCanvas(GameObject gameObject)
		{
			// GetComponentInChildren checks the object itself first and skips inactive children by
			// default; the UIObject must sit on the same GameObject as that first Canvas,
			// otherwise null is returned even if another Canvas below has one.
			Canvas compC = gameObject.GetComponentInChildren<Canvas>();

			if (compC == null)
			{
				return null;
			}

			return compC.gameObject.GetComponent<UIObject>();
		}

		#endregion


		/// <summary>
		/// 名前で 子 GameObject の検索を行う
		/// </summary>
		/// <param name="name">オブジェクト名</param>
		/// <param name="isIncludeInactive">非アクティブなオブジェクトも対象とするか（Unity の挙動として非アクティブ状態だと、オブジェクトの検索で見つからない</param>
		/// <returns></returns>
		public UIObject GetUIObject(string name, bool isIncludeInactive = false)
		{
			// 旧名。同じ処理
			return this.GetUIObjectByName(name, isIncludeInactive);
		}

		/// <summary>
		/// 名前で 子 GameObject の検索を行う
		/// </summary>
		/// <param name="name">オブジェクト名</param>
		/// <param name="isIncludeInactive">非アクティブなオブジェクトも対象とするか（Unity の挙動として非アクティブ状態だと、オブジェクトの検索で見つからない</param>
		/// <returns></returns>
		public UIObject GetUIObjectByName(string name, bool isIncludeInactive = false)
		{
			// A cached hit is returned even if the object was renamed since, and
			// whatever isIncludeInactive is passed now. Misses are not cached, so a missing name
			// searches the hierarchy on every call.
			UIObject cached;
			// cached != null uses Unity's overloaded comparison, so an entry whose object has been
			// destroyed counts as a miss and the hierarchy is searched again.
			if (m_childNames.TryGetValue(name, out cached) && cached != null)
			{
				return cached;
			}

			UIObject child = null;

			// The object itself is checked first, by its own GameObject name.
			if (this.gameObject.name == name)
			{
				child = this;
			}
			else
			{
				// The array holds this object and its descendants; the first entry whose name
				// matches wins, so if two children share a name, later calls keep returning
				// whichever came first.
				UIObject[] compUIObjects = this.gameObject.GetComponentsInChildren<UIObject>(isIncludeInactive);

				foreach (UIObject compUI in compUIObjects)
				{
					if (compUI.gameObject.name == name)
					{
						child = compUI;
						break;
					}
				}
			}

			// キャッシーング
			if (child != null)
			{
				m_childNames[name] = child;
			}

			return child;
		}

		/// <summary>
		/// ラベルで 子 GameObject の検索を行う
		/// </summary>
		/// <param name="name">オブジェクト名</param>
		/// <param name="isIncludeInactive">非アクティブなオブジェクトも対象とするか（Unity の挙動として非アクティブ状態だと、オブジェクトの検索で見つからない</param>
		/// <returns></returns>
		public UIObject GetUIObjectByLabel(string label, bool isIncludeInactive = false)
		{
			UIObject cached;
			// Same cache rules as the name search, keyed by label; destroyed entries fall through
			// to a new search.
			if (m_childLabels.TryGetValue(label, out cached) && cached != null)
			{
				return cached;
			}

			UIObject child = null;

			// m_label defaults to an empty string, so searching for an empty label returns this
			// object unless its label was set.
			if (m_label == label)
			{
				child = this;
			}
			else
			{
				UIObject[] compUIObjects = this.gameObject.GetComponentsInChildren<UIObject>(isIncludeInactive);

				foreach (UIObject compUI in compUIObjects)
				{
					if (compUI.m_label == label)
					{
						child = compUI;
						break;
					}
				}
			}

			// キャッシーング
			if (child != null)
			{
				m_childLabels[label] = child;
			}

			return child;
		}


		// 親オブジェクト（Canvasを持つGameObject）を取得
		public UIObject GetRootCanvas()
		{
			// Follows the m_parentCanvas links set in Awake to the top. Example: a button under a
			// panel canvas under a root canvas gives the root canvas; a UIObject with no canvas
			// ancestor gives itself, even if it has no Canvas of its own.
			UIObject rootCanvas = m_parentCanvas;
			if (rootCanvas == null)
			{
				return this;
			}

			while (rootCanvas.m_parentCanvas != null)
			{
				rootCanvas = rootCanvas.m_parentCanvas;
			}

			return rootCanvas;
		}

		// カメラを優先度を考慮した上で設定
		public void AttachCamera(Camera camera)
		{
			// The Canvas must be on this same GameObject; children are not searched.
			Canvas compCanvas = GetComponent<Canvas>();
			if (compCanvas == null)
			{
				string message = "Canvas を持たない UIObject に対して AttachCamera を実行することは出来ません。";
				Debug.LogError(message);
				return;
			}

			compCanvas.worldCamera = camera;
			m_initialCanvas = compCanvas;
			// The current enabled state is stored before disabling and written back on the next
			// Update, so a Canvas that was already disabled stays disabled.
			m_initialCanvasEnabled = compCanvas.enabled;
			compCanvas.enabled = false;
		}

		// UIEventManager をアタッチ
		public void AttachUIEventManager(UIEventManager manager)
		{
			Canvas compCanvas = GetComponent<Canvas>();
			if (compCanvas == null)
			{
				String message = "Canvas を持たない UIObject に対して AttachUIEventManager を実行することは出来ません。";
				Debug.LogError(message);
				return;
			}

			// Uses the default search, so inactive descendants, and objects added after this call,
			// keep whatever manager they had before.
			UIObject[] rectangles = this.gameObject.GetComponentsInChildren<UIObject>();

			if (rectangles != null)
			{
				foreach (UIObject uiObject in rectangles)
				{
					// Dispatch reads this per-object field, so only objects set here queue their
					// events.
					uiObject.m_uiEventManager = manager;
				}
			}

		}

		/// <summary>
		/// CanvasScaler の scaler Factor を再計算して、変更する
		/// </summary>
		/// <param name="uiBaseWidth">画面解像度の幅</param>
		public void SetCanvasScale(int uiBaseWidth)
		{
			Canvas canvas = GetComponent<Canvas>();
			// Both components must be on this object and the Canvas must already have a camera,
			// for example from AttachCamera; otherwise nothing changes.
			CanvasScaler scaler = GetComponent<CanvasScaler>();
			if (canvas == null || scaler == null)
			{
				return;
			}

			Camera camera = canvas.worldCamera;

			if (camera == null)
			{
				return;
			}

			// Example: a camera 1920 pixels wide and uiBaseWidth 1280 give a scale factor of 1.5.
			// The division is done in float, so a uiBaseWidth of 0 yields infinity or NaN rather
			// than an exception.
			float scale = camera.pixelRect.width / uiBaseWidth;
			scaler.scaleFactor = scale;

		}

		/// <summary>
		/// Canvas を持っているか
		/// </summary>
		/// <returns>true / false</returns>
		public bool IsCanvas()
		{
			Canvas compCanvas = GetComponent<Canvas>();

			return compCanvas != null;
		}


		/// <summary>
		/// 入力のエミュレーションを行う
		/// </summary>
		/// <param name="keyName">コマンド名（定義ファイル）</param>
		public void SetInputEmulation(string keyName)
		{
			// Without a manager from AttachUIEventManager the key is logged and dropped; otherwise
			// the key name and this object are handed to the manager.
			if (m_uiEventManager == null)
			{
				String message = "UIObject '" + this.name + "' に UIEventManager がアタッチされていません。入力 '" + keyName + "' は無視されます。";
				Debug.LogError(message);
				return;
			}

			m_uiEventManager.SetInputEmulation(keyName, this);
		}

		/// <summary>
		/// UIObject に仕込まれたラベルを返す
		/// </summary>
		/// <returns>ラベル</returns>
		public string GetLabel()
		{
			return m_label;
		}

		/// <summary>
		/// UIObject にラベルを仕込む（文字列は何でも可能･設定の上書き）
		/// </summary>
		/// <param name="label">ラベル</param>
		public void SetLabel(string label)
		{
			m_label = label;
		}

		/// <summary>
		/// 文字列を取得する
		/// </summary>
		/// <returns>文字列</returns>
		public string GetText()
		{
			Text compText = this.gameObject.GetComponent<Text>();

			if (compText != null)
			{
				return compText.text;
			}

			// Null, rather than an empty string, tells callers that there is no Text component.
			return null;
		}

		/// <summary>
		/// 文字列を取得する
		/// </summary>
		/// <returns>文字列</returns>
		public string GetText(string name)
		{
			// The named overloads all follow this pattern: find a descendant by name through the
			// cached search, which by default skips inactive objects, then return null, false or
			// 0, or do nothing, when there is no match.
			UIObject child = GetUIObject(name);

			if (child != null)
			{
				return child.GetText();
			}

			return null;
		}


		/// <summary>
		/// 文字列を上書きする
		/// </summary>
		/// <param name="text">文字列</param>
		public void SetText(string text)
		{
			Text compText = this.gameObject.GetComponent<Text>();

			if (compText != null)
			{
				compText.text = text;
				// OnSetText is raised only when a Text component actually took the new string.
				Invoke(UIEvent.OnSetText);
			}
		}

		/// <summary>
		/// 文字列を上書きする
		/// </summary>
		/// <param name="text">文字列</param>
		public void SetText(string name, string text)
		{
			UIObject child = GetUIObject(name);

			if (child != null)
			{
				child.SetText(text);
			}
		}

		/// <summary>
		/// 画像を上書きする
		/// </summary>
		/// <param name="sprite">スプライト</param>
		public void SetImage(Sprite sprite)
		{
			Image compImage = gameObject.GetComponent<Image>();

			if (compImage != null)
			{
				compImage.sprite = sprite;
			}

		}

		/// <summary>
		/// 画像を上書きする
		/// </summary>
		/// <param name="name">オブジェクト名</param>
		/// <param name="sprite">スプライト</param>
		public void SetImage(string name, Sprite sprite)
		{
			UIObject child = GetUIObject(name);

			if (child != null)
			{
				child.SetImage(sprite);
			}
		}

		/// <summary>
		/// OFF / ON を取得する
		/// </summary>
		/// <returns>true / false</returns>
		public bool IsOn()
		{
			Toggle compToggle = gameObject.GetComponent<Toggle>();

			if (compToggle != null)
			{
				return compToggle.isOn;
			}
			return false;
		}

		/// <summary>
		/// OFF / ON を取得する
		/// </summary>
		/// <param name="name">オブジェクト名</param>
		/// <returns>true / false</returns>
		public bool IsOn(string name)
		{
			UIObject child = GetUIObject(name);

			if (child != null)
			{
				return child.IsOn();
			}

			return false;
		}

		/// <summary>
		/// OFF / ON を切り替える
		/// </summary>
		/// <param name="on">true / false</param>
		public void SetOn(bool on)
		{
			Toggle compToggle = gameObject.GetComponent<Toggle>();

			if (compToggle != null)
			{
				compToggle.isOn = on;
			}

		}

		/// <summary>
		/// OFF / ON を切り替える
		/// </summary>
		/// <param name="name">オブジェクト名</param>
		/// <param name="on">true / false</param>
		public void SetOn(string name, bool on)
		{
			UIObject child = GetUIObject(name);

			if (child != null)
			{
				child.SetOn(on);
			}
		}

		/// <summary>
		/// ボタンコンポーネントの状態を切り替える
		/// </summary>
		/// <param name="isInteractive">ボタンが有効であればtrue</param>
		public void SetButtonInteractive(bool isInteractive)
		{
			// Objects without a Button are left unchanged, including this component's enabled
			// state.
			Button compButton = gameObject.GetComponent<Button>();

			if (compButton != null)
			{
				compButton.interactable = isInteractive;

				// スクリプトのアップデートも停止する
				this.enabled = isInteractive;
			}

		}

		/// <summary>
		/// ボタンコンポーネントの状態を切り替える
		/// </summary>
		/// <param name="isInteractive">ボタンが有効であればtrue</param>
		public void SetButtonInteractive(string name, bool isInteractive)
		{
			UIObject child = GetUIObject(name);

			if (child != null)
			{
				child.SetButtonInteractive(isInteractive);
			}

		}

		/// <summary>
		/// オブジェクトの表示状態を取得する
		/// </summary>
		/// <returns>表示状態</returns>
		public bool GetVisibility()
		{
			// activeInHierarchy is false whenever any ancestor is inactive, so it can differ from
			// what SetVisibility set on this object.
			return this.gameObject.activeInHierarchy;
		}

		/// <summary>
		/// オブジェクトの表示状態を取得する
		/// </summary>
		/// <param name="name">対象の名前</param>
		/// <returns>表示状態</returns>
		public bool GetVisibility(string name)
		{
			UIObject child = GetUIObject(name);

			if (child != null)
			{
				return child.GetVisibility();
			}

			return false;
		}


		/// <summary>
		/// オブジェクトの表示・非表示を切り替える
		/// </summary>
		/// <param name="isVisible">true / false</param>
		public void SetVisibility(bool isVisible)
		{
			// Sets only this object's own active flag; once inactive, it is skipped by name
			// searches that exclude inactive objects unless a lookup cached it earlier.
			this.gameObject.SetActive(isVisible);

		}

		/// <summary>
		/// オブジェクトの表示・非表示を切り替える
		/// </summary>
		/// <param name="isVisible">true / false</param>
		public void SetVisibility(string name, bool isVisible)
		{
			// The lookup skips inactive objects, so hiding a visible child works, but showing a
			// hidden one works only if an earlier lookup cached it; the next overload can search
			// inactive objects.
			UIObject child = GetUIObject(name);

			if (child != null)
			{
				child.SetVisibility(isVisible);
			}
		}

		/// <summary>
		/// オブジェクトの表示・非表示を切り替える（非アクティブなオブジェクトも対象とする）
		/// </summary>
		/// <param name="isVisible">true / false</param>
		public void SetVisibility(string name, bool isVisible, bool isIncludeInactive)
		{
			// With isIncludeInactive true, a child that was hidden before any lookup can still be
			// found and shown again.
			UIObject child = GetUIObject(name, isIncludeInactive);

			if (child != null)
			{
				child.SetVisibility(isVisible);
			}
		}

		/// <summary>
		/// パラメータ年を設定する
		/// </summary>
		/// <param name="paramName">パラメータ名/param>
		/// <param name="paramName">値</param>
		public void SetInteger(string paramName, int value)
		{
			// Every Animator parameter setter goes through the Animator cached in Awake and does
			// nothing if there is none.
			Animator animator = GetAnimatorComponent();

			if (animator != null)
			{
				animator.SetInteger(paramName, value);
			}

		}

		/// <summary>
		/// パラメータ年を設定する
		/// </summary>
		/// <param name="paramName">パラメータ名/param>
		/// <param name="paramName">値</param>
		public void SetInteger(string name, string paramName, int value)
		{
			UIObject child = GetUIObject(name);

			if (child != null)
			{
				child.SetInteger(paramName, value);
			}
		}

		/// <summary>
		/// パラメータFloatを設定する
		/// </summary>
		/// <param name="paramName">パラメータ名/param>
		/// <param name="paramName">値</param>
		public void SetFloat(string paramName, float value)
		{
			Animator animator = GetAnimatorComponent();

			if (animator != null)
			{
				animator.SetFloat(paramName, value);
			}

		}

		/// <summary>
		/// パラメータ年を設定する
		/// </summary>
		/// <param name="paramName">パラメータ名/param>
		/// <param name="paramName">値</param>
		public void SetFloat(string name, string paramName, float value)
		{
			UIObject child = GetUIObject(name);

			if (child != null)
			{
				child.SetFloat(paramName, value);
			}
		}

		/// <summary>
		/// パラメータ年を設定する
		/// </summary>
		/// <param name="paramName">パラメータ名/param>
		/// <param name="paramName">値</param>
		public void SetBool(string paramName, bool value)
		{
			Animator animator = GetAnimatorComponent();

			if (animator != null)
			{
				animator.SetBool(paramName, value);
			}
		}

		/// <summary>
		/// パラメータ年を設定する
		/// </summary>
		/// <param name="paramName">パラメータ名/param>
		/// <param name="paramName">値</param>
		public void SetBool(string name, string paramName, bool value)
		{
			UIObject child = GetUIObject(name);

			if (child != null)
			{
				child.SetBool(paramName, value);
			}
		}

		/// <summary>
		/// パラメータ年を設定する
		/// </summary>
		/// <param name="paramName">パラメータ名/param>
		/// <param name="paramName">値</param>
		public void SetTrigger(string value)
		{
			Animator animator = GetAnimatorComponent();

			if (animator != null)
			{
				animator.SetTrigger(value);
			}
		}

		/// <summary>
		/// パラメータ年を設定する
		/// </summary>
		/// <param name="paramName">パラメータ名/param>
		/// <param name="paramName">値</param>
		public void SetTrigger(string name, string value)
		{
			UIObject child = GetUIObject(name);

			if (child != null)
			{
				child.SetTrigger(value);
			}

		}

		/// <summary>
		/// Animator で再生するアニメーションの位置を変更する
		/// </summary>
		/// <param name="normalizedTime"></param>
		public void SetAnimationState(float normalizedTime)
		{
			Animator animator = GetAnimatorComponent();

			if (animator != null)
			{
				// The layer argument -1 and the given time are handed to Animator.Play; the legacy
				// Animation branch is tried only when no Animator was cached.
				animator.Play(null, -1, normalizedTime); ;
				return;
			}
			else if (GetComponent<Animation>())
			{
				// Indexes the Animation by the name of its default clip and moves that state's
				// playback position.
				AnimationState state = GetComponent<Animation>()[GetComponent<Animation>().clip.name];

				if (state != null)
				{
					state.normalizedTime = normalizedTime;
				}

				return;
			}

		}

		/// <summary>
		/// Animator で再生するアニメーションの位置を変更する
		/// </summary>
		/// <param name="normalizedTime"></param>
		public void SetAnimationState(string name, float normalizedTime)
		{
			UIObject child = GetUIObject(name);

			if (child != null)
			{
				child.SetAnimationState(normalizedTime);
			}

		}

		/// <summary>
		/// 再生するアニメーションが指定したアニメーションか確認
		/// </summary>
		/// <param name="name">アニメーション名</param>
		/// <returns>指定したアニメーションの場合は true</returns>
		public bool IsPlaingAnimation(string name)
		{
			Animator animator = GetAnimatorComponent();

			if (animator == null)
			{
				return false;
			}

			// Only the current state of layer 0 is checked.
			return animator.GetCurrentAnimatorStateInfo(0).IsName(name);
		}

		/// <summary>
		/// Animator を使用するか
		/// </summary>
		/// <param name="enable">使用するなら true</param>
		public void SetAnimatorEnable(bool enable)
		{
			Animator animator = GetAnimatorComponent();

			if (animator == null)
			{
				return;
			}

			animator.enabled = enable;
		}

		/// <summary>
		/// Animator で再生しているアニメーションの位置を取得する
		/// </summary>
		/// <returns>再生位置（0.0 - 1.0）</returns>
		public float GetAnimationState()
		{
			Animator animator = GetAnimatorComponent();

			if (animator != null)
			{
				// Layer 0 only; for a looping state the whole-number part counts completed loops,
				// so the value can exceed 1.
				AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
				return info.normalizedTime;
			}
			else if (GetComponent<Animation>())
			{
				AnimationState state = GetComponent<Animation>()[GetComponent<Animation>().clip.name];

				if (state != null)
				{
					return state.normalizedTime;
				}
				
			}

			return 0.0f;
		}

		/// <summary>
		/// Animator で再生しているアニメーションの位置を取得する
		/// </summary>
		/// <returns>再生位置（0.0 - 1.0）</returns>
		public float GetAnimationState(string name)
		{
			UIObject child = GetUIObject(name);

			if (child != null)
			{
				return child.GetAnimationState();
			}

			return 0.0f;
		}

		/// <summary>
		/// Animator で再生しているアニメーションのタグ値を取得する
		/// </summary>
		/// <returns>タグ値</returns>
		public int GetAnimationTagHash()
		{
			Animator animator = GetAnimatorComponent();

			if (animator != null)
			{
				return animator.GetCurrentAnimatorStateInfo(0).tagHash;
			}

			return 0;
		}

		/// <summary>
		/// Animator で再生しているアニメーションのタグ値を取得する
		/// </summary>
		/// <returns>タグ値</returns>
		public int GetAnimationTagHash(string name)
		{
			UIObject child = GetUIObject(name);

			if (child != null)
			{
				return child.GetAnimationTagHash();
			}

			return 0;
		}

		/// <summary>
		/// ポインターDownイベントのリスナーを追加
		/// </summary>
		/// <param name="listener">関数</param>
		public void AddPointerDownEventListener(Action<UIEventData> listener)
		{
			// The listener is wrapped in a filtering lambda and the wrapper is what gets
			// registered, so RemoveEventListener with the original delegate removes nothing, while
			// RemoveAllEventListener clears it. On a canvas object the filter also passes matching
			// events that bubbled up from descendants.
			AddEventListener((data) =>
			{
				// 特定のイベントのみ通知する
				if (data.ev == UIEvent.OnPointerDown)
				{
					listener(data);
				}
			});
		}

		/// <summary>
		/// ポインターDownイベントのリスナーを追加
		/// </summary>
		/// <param name="name">オブジェクト名</param>
		/// <param name="listener">関数</param>
		public void AddPointerDownEventListener(string name, Action<UIEventData> listener)
		{
			UIObject child = GetUIObject(name);

			if (child != null)
			{
				child.AddPointerDownEventListener(listener);
			}
		}

		/// <summary>
		/// ポインターPointerUpイベントのリスナーを追加
		/// </summary>
		/// <param name="listener">関数</param>
		public void AddPointerUpEventListener(Action<UIEventData> listener)
		{
			AddEventListener((data) =>
			{
				// 特定のイベントのみ通知する
				if (data.ev == UIEvent.OnPointerUp)
				{
					listener(data);
				}
			});
		}

		/// <summary>
		/// ポインターPointerUpイベントのリスナーを追加
		/// </summary>
		/// <param name="name">オブジェクト名</param>
		/// <param name="listener">関数</param>
		public void AddPointerUpEventListener(string name, Action<UIEventData> listener)
		{
			UIObject child = GetUIObject(name);

			if (child != null)
			{
				child.AddPointerUpEventListener(listener);
			}
		}

		/// <summary>
		/// ポインターCLickイベントのリスナーを追加
		/// </summary>
		/// <param name="listener">関数</param>
		public void AddPointerClickEventListener(Action<UIEventData> listener)
		{
			AddEventListener((data) =>
			{
				// 特定のイベントのみ通知する
				if (data.ev == UIEvent.OnPointerClick)
				{
					listener(data);
				}
			});
		}

		/// <summary>
		/// ポインターCLickイベントのリスナーを追加
		/// </summary>
		/// <param name="name">オブジェクト名</param>
		/// <param name="listener">関数</param>
		public void AddPointerClickEventListener(string name, Action<UIEventData> listener)
		{
			UIObject child = GetUIObject(name);

			if (child != null)
			{
				child.AddPointerClickEventListener(listener);
			}
		}


		/// <summary>
		/// Finishイベントのリスナーを追加
		/// </summary>
		/// <param name="listener">関数</param>
		public void AddFinishEventListener(Action<UIEventData> listener)
		{
			// Finish raises OnFinish on the object it is called on and the event bubbles up, so a
			// listener on the root canvas hears a Finish from any UIObject below it.
			AddEventListener((data) =>
			{
				// 特定のイベントのみ通知する
				if (data.ev == UIEvent.OnFinish)
				{
					listener(data);
				}
			});
		}

		/// <summary>
		/// Finishイベントのリスナーを追加
		/// </summary>
		/// <param name="name">オブジェクト名</param>
		/// <param name="listener">関数</param>
		public void AddFinishEventListener(string name, Action<UIEventData> listener)
		{
			UIObject child = GetUIObject(name);

			if (child != null)
			{
				child.AddFinishEventListener(listener);
			}
		}

		/// <summary>
		/// ポインターイベントの情報を保存したか（次のUIEventが発行されるまで）
		/// </summary>
		/// <returns>true / false</returns>
		public bool IsPressed()
		{
			// Reports the one-shot flag set by UpdateUIState on the first enter.
			return m_isPressed;
		}

		/// <summary>
		/// ポインターイベントの情報を保存しているか
		/// </summary>
		/// <returns>true / false</returns>
		public bool IsPressing()
		{
			return m_pressing > 0;
		}

		/// <summary>
		/// ポインターイベントの情報を破棄したか（次のUIEventが発行されるまで）
		/// </summary>
		/// <returns>true / false</returns>
		public bool IsReleased()
		{
			return m_isReleased;
		}

		/// <summary>
		/// デリゲートを登録して遅延実行する
		/// </summary>
		/// <param name="action">アクション</param>
		public void Action(System.Action action)
		{
			// While an action is pending, further calls are ignored rather than queued; m_action
			// stays set while the action itself runs, so calling Action from inside it is ignored
			// too.
			if (m_action != null)
			{
				return;
			}

			m_action = action;

			// MonoBehaviour.Invoke by method name runs ExecuteAction after m_actionDelay seconds;
			// OnDestroy cancels it.
			Invoke("ExecuteAction", m_actionDelay);
		}

		/// <summary>
		/// リスナーを登録する
		/// </summary>
		/// <param name="listener">リスナー</param>
		public void AddEventListener(Action<UIEventData> listener)
		{
			// Delegates combine, so adding the same listener twice makes it run twice for each
			// event.
			m_eventListeners += listener;
		}

		/// <summary>
		/// リスナーを削除する
		/// </summary>
		/// <param name="listener">リスナー</param>
		public void RemoveEventListener(Action<UIEventData> listener)
		{
			m_eventListeners -= listener;
		}

		/// <summary>
		/// 全てのリスナーを削除する
		/// </summary>
		public void RemoveAllEventListener()
		{
			m_eventListeners = null;
		}

		/// <summary>
		/// オブジェクトを削除する（Cancel 相当）
		/// </summary>
		public void Close()
		{
			// The order is: OnClose goes out now, the close trigger starts, and after m_closeDelay
			// seconds ExecuteClose calls Finish. Each call to Close schedules its own Finish.
			Invoke(UIEvent.OnClose);

			// Close用アニメーションを実行
			if( !string.IsNullOrEmpty( m_onClose ) )
			{
				SetTrigger( m_onClose );
			}

			Invoke("ExecuteClose", m_closeDelay);
		}

		/// <summary>
		/// オブジェクトを削除する
		/// </summary>
		public void Finish()
		{
			// OnFinish goes out before the root canvas is destroyed.
			Invoke(UIEvent.OnFinish);

			Destroy();
		}

		/// <summary>
		/// オブジェクトを削除する
		/// </summary>
		public void Destroy()
		{
			// Destroys the whole topmost canvas GameObject, not just this object; with no parent
			// canvas it destroys this object's own GameObject. The one-argument call resolves to
			// UnityEngine.Object.Destroy, which defers removal until after the current Update
			// loop.
			UIObject compCanvas = GetRootCanvas();

			if (compCanvas != null)
			{
				Destroy(compCanvas.gameObject);
			}
		}

		/// <summary>
		/// UIObject のボタンのステートを更新する
		/// </summary>
		public bool OnUpdateFrameUIState(UIEventData data)
		{
			// Passing null clears the one-shot pressed and released flags; the result says whether
			// the event was one the state logic handles.
			return this.UpdateUIState( data );
		}


		/// <summary>
		/// UIObject のボタンのステートを更新する
		/// </summary>
		private bool UpdateUIState(UIEventData data)
		{
			// Null acts as a frame reset: both one-shot flags clear and true is returned.
			if (data == null)
			{
				m_isPressed = false;
				m_isReleased = false;

				return true;
			}

			switch (data.ev)
			{
			case UIEvent.OnPointerEnter:
				// Only the first of overlapping enters changes state: with two enters, m_pressing
				// goes from 0 to 1 to 2, and the hover trigger and press bool fire on the step
				// from 0 to 1 alone.
				m_pressing++;
				if (m_pressing == 1)
				{
					m_isPressed = true;

					// ボタンの状態を更新
					if( !string.IsNullOrEmpty( m_onHover ) )
					{
						SetTrigger( m_onHover );
					}

					if( !string.IsNullOrEmpty( m_onPress ) )
					{
						SetBool( m_onPress, true );
					}

				}
				return true;
			case UIEvent.OnPointerExit:
				// The count is clamped at zero, so an exit with no matching enter still reaches
				// the zero branch: from 0 it stays 0, sets m_isReleased and fires the normal state
				// again. With two enters, exits go from 2 to 1 with no change, then from 1 to 0
				// with the reset.
				m_pressing = Mathf.Max(m_pressing - 1, 0);
				if (m_pressing == 0)
				{
					m_isReleased = true;

					// ボタンの状態を更新
					if( !string.IsNullOrEmpty( m_onNormal ) )
					{
						SetTrigger( m_onNormal );
					}

					if( !string.IsNullOrEmpty( m_onPress ) )
					{
						SetBool( m_onPress, false );
					}
				}
				return true;
			}

			// Any other event, including clicks and pointer down or up, changes nothing and
			// returns false.
			return false;
		}


		private Animator GetAnimatorComponent()
		{
			return m_animator;
		}



		private void StopAction()
		{
			CancelInvoke("ExecuteAction");
		}

		/// <summary>
		/// Called by name through MonoBehaviour.Invoke and CancelInvoke, so renaming it breaks
		/// Action and StopAction without any compiler error.
		/// </summary>
		private void ExecuteAction()
		{
			// m_action is cleared only after the call returns, so the next Action call is accepted
			// once this one has finished.
			if (m_action != null)
			{
				m_action();
				m_action = null;
			}
		}

		private void ExecuteClose()
		{
			// Called by name through the Invoke scheduled in Close, so renaming it breaks the
			// delayed close without any compiler error.
			Finish();
		}
	}
}
