using System; using System.Collections; using System.Collections.Generic; using Jalvabex.Controllers; using Jalvabex.Localizations; using UnityEngine; using UnityEngine.Events; using UnityEngine.UI; using USnd;namespace Jalvabex.Apps {
	/// <summary>
	/// ダイアログ。
	/// <note>デフォルトで Frame が有ります。</note>
	/// </summary>
	public class Dialog : MonoBehaviour {
		#region 型
		/// <summary>
		/// ダイアログ初期化パラメータ。
		/// </summary>
		[Serializable]
		public class DialogInitParams {
			/// <summary>
			/// 枠の種類。
			/// </summary>
			public FrameType Frame;

			/// <summary>
			/// キャンセルのモードタイプ。
			/// </summary>
			public CancelModeType CancelMode;

			/// <summary>
			/// タイトルをローカライズするか。
			/// </summary>
			public bool ShouldUseLocalization;

			/// <summary>
			/// レイアウトタイプ。
			/// </summary>
			public LayoutMethodType LayoutMethod = LayoutMethodType.Center;

			/// <summary>
			/// キャンセルできるか。
			/// </summary>
			public bool Cancelable = true;

			/// <summary>
			/// 閉じるボタンが使用できるか。
			/// </summary>
			public bool CloseButtonEnabled = true;

			/// <summary>
			/// ダイアログ外の部分をタッチできるか。
			/// </summary>
			public bool OutsideTouchable = true;

			/// <summary>
			/// 調光するか。
			/// </summary>
			public bool Dimmable = true;

			/// <summary>
			/// タイトル。
			/// </summary>
			public string Title = string.Empty;
		}

		/// <summary>
		/// キャンセルのモードタイプ。
		/// </summary>
		public enum CancelModeType {
			Hide = 0,
			Dismiss = 1,
		}

		/// <summary>
		/// 枠の種類。
		/// </summary>
		public enum FrameType {
			Normal = 0,
			Frameless = 1,
		}

		/// <summary>
		/// レイアウトタイプ。
		/// </summary>
		public enum LayoutMethodType {
			StretchToScreen = 0,
			Center = 1,
			Top = 2,
			Bottom = 3,
		}

		/// <summary>
		/// 状態。
		/// </summary>
		public enum StateType {
			Showing = 0,
			Hiding = 1,
			Idle = 2,
			Busy = 3,
		}
		#endregion

		#region フィールド
		/// <summary>
		/// 枠の場所。
		/// </summary>
		protected const string LOCATION_FRAME = "Frame";

		/// <summary>
		/// タイトルの場所。
		/// </summary>
		protected const string LOCATION_TITLE = "Title";

		/// <summary>
		/// コンテントのルートの場所。
		/// </summary>
		protected const string LOCATION_CONTENT_ROOT = "ContentRoot";

		/// <summary>
		/// 閉じるボタンの場所。
		/// </summary>
		protected const string LOCATION_CLOSE_BUTTON = "CloseButton";

		/// <summary>
		/// ダイアログのリソースの場所。
		/// </summary>
		protected const string RESOURCE_LOCATION_DIALOG_GAME_OBJECT = "Prefab/Common/Dialog/Dialog";

		/// <summary>
		/// ダイアログ外側のアニメータ。
		/// </summary>
		protected Animator DialogOutsideAnimator;

		/// <summary>
		/// ダイアログ外側の GameObject。
		/// </summary>
		protected GameObject DialogOutsideGameObject;

		/// <summary>
		/// ダイアログ外側の RectTransform。
		/// </summary>
		protected RectTransform DialogOutsideRectTransform;

		/// <summary>
		/// ダイアログ外側の Image。
		/// </summary>
		protected Image DialogOutsideImage;

		/// <summary>
		/// ダイアログ外側の Button。
		/// </summary>
		protected Button DialogOutsideButton;

		/// <summary>
		/// ダイアログフレームの GameObject。
		/// </summary>
		protected GameObject DialogFrameGameObject;

		/// <summary>
		/// ダイアログフレームの Image。
		/// </summary>
		protected Image DialogFrameImage;

		/// <summary>
		/// ダイアログフレームの RectTransform。
		/// </summary>
		protected RectTransform DialogFrameRectTransform;

		/// <summary>
		/// ダイアログタイトルの GameObject。
		/// </summary>
		protected GameObject DialogTitleGameObject;

		/// <summary>
		/// ダイアログタイトルの Text。
		/// </summary>
		protected Text DialogTitleText;

		/// <summary>
		/// ダイアログコンテンツのルートの GameObject。
		/// </summary>
		protected GameObject DialogContentRootGameObject;

		/// <summary>
		/// ダイアログコンテンツのルートの RectTransform。
		/// </summary>
		protected RectTransform DialogContentRootRectTransform;

		/// <summary>
		/// ダイアログコンテンツのルートの RectTransform デフォルトの offsetMax。
		/// </summary>
		protected Vector2 DefaultDialogContentRootRectTransformOffsetMax;

		/// <summary>
		/// ダイアログコンテンツのルートの RectTransform デフォルトの offsetMin。
		/// </summary>
		protected Vector2 DefaultDialogContentRootRectTransformOffsetMin;

		/// <summary>
		/// ダイアログ閉じるの GameObject。
		/// </summary>
		protected GameObject DialogCloseGameObject;

		/// <summary>
		/// ダイアログ閉じるの Button。
		/// </summary>
		protected Button DialogCloseButton;

		/// <summary>
		/// ダイアログ閉じるの RectTransform。
		/// </summary>
		protected RectTransform DialogCloseRectTransform;

		/// <summary>
		/// ダイアログ閉じるの RectTransform デフォルトの anchoredPosition。
		/// </summary>
		protected Vector2 DefaultDialogCloseRectTransformAnchoredPosition;

		/// <summary>
		/// コンテンツの GameObject。
		/// </summary>
		protected GameObject ContentGameObject;

		/// <summary>
		/// コンテンツの RectTransform。
		/// </summary>
		protected RectTransform ContentRectTransform;

		/// <summary>
		/// コンテンツの RectTransform デフォルトの sizeDelta。
		/// </summary>
		protected Vector2 DefaultContentRectTransformSizeDelta;

		/// <summary>
		/// コンテンツの RectTransform デフォルトの親。
		/// </summary>
		protected RectTransform DefaultContentRectTransformParent;

		/// <summary>
		/// コンテンツ内に在ります ScrollRectGameObjects のリスト。
		/// </summary>
		protected List<ScrollRect> ScrollRectsInContent = new List<ScrollRect>();

		/// <summary>
		/// 状態。
		/// </summary>
		private StateType state = StateType.Idle; // 初期化は必要。

		/// <summary>
		/// 枠の種類。
		/// </summary>
		private FrameType frame;

		/// <summary>
		/// キャンセルのモードタイプ。
		/// </summary>
		/// <notice>
		/// CancelModeType.Hideは Hide をして、CancelModeType.Dismissは Dismiss 。
		/// </notice>
		private CancelModeType cancelMode;

		/// <summary>
		/// レイアウトタイプ。
		/// </summary>
		private LayoutMethodType layoutMethod = LayoutMethodType.Center;

		/// <summary>
		/// キャンセルできるか。
		/// </summary>
		/// <remarks>
		/// 閉じるボタンとダイアログ外ボタンは Cancelable を変更します。
		/// </remarks>
		private bool cancelable = true;

		/// <summary>
		/// 調光するか。
		/// </summary>
		private bool dimmable = true;

		/// <summary>
		/// ダイアログをキャンセルしたか。
		/// </summary>
		protected bool IsCalledFromCancel;

		/// <summary>
		/// ダイアログと GameObject のペア。
		/// </summary>
		protected KeyValuePair<Dialog, GameObject> DialogAndGameObjectPair;
		#endregion

		#region プロパティ
		/// <summary>
		/// 状態。
		/// </summary>
		public virtual StateType State { get { return state; } }

		/// <summary>
		/// 枠の種類。
		/// </summary>
		/// <notice>
		/// 本体から枠を分けて表示するとクリックで閉じるか否かが判断できないのでボタン以外をクリックしても閉じないようです。
		/// </notice>
		public virtual FrameType Frame { // NOTICE
			// Reading Frame returns only the stored value; the title, frame image and content
			// offsets are changed only by the setter.
			get { return frame; }
			set {
				frame = value;
				// Frameless hides the title and the frame image and makes the content root fill
				// the frame with zero offsets. A FrameType outside the two named values stores the
				// value and changes nothing else.
				if ( frame == FrameType.Frameless ) {
					DialogTitleGameObject.SetActive( false ); // 無し
					DialogFrameImage.enabled = false;
					DialogContentRootRectTransform.offsetMin = DialogContentRootRectTransform.offsetMax = Vector2.zero;
				}
				else if ( frame == FrameType.Normal ) {
					DialogTitleGameObject.SetActive( true ); // 有り
					DialogFrameImage.enabled = true;
					// Normal puts back the content root offsets captured in GetDialogComponents,
					// so this setter needs those components to be read first.
					DialogContentRootRectTransform.offsetMax = DefaultDialogContentRootRectTransformOffsetMax;
					DialogContentRootRectTransform.offsetMin = DefaultDialogContentRootRectTransformOffsetMin;
				}
			}
		}

		/// <summary>
		/// キャンセルのモードタイプ。
		/// </summary>
		/// <notice>
		/// CancelModeType.Hideは Hide をして、CancelModeType.Dismissは Dismiss 。
		/// </notice>
		public virtual CancelModeType CancelMode {
			get { return cancelMode; }
			set { cancelMode = value; }
		}

		/// <summary>
		/// レイアウトタイプ。
		/// </summary>
		public virtual LayoutMethodType LayoutMethod { // NOTICE
			set {
				layoutMethod = value;
				// StretchToScreen anchors the frame and the content to all four edges with zero
				// offsets, which ignores the content's default size.
				if ( layoutMethod == LayoutMethodType.StretchToScreen ) { // NOTICE 全体に引き伸ばします。
					DialogFrameRectTransform.anchorMin = Vector2.zero;
					DialogFrameRectTransform.anchorMax = Vector2.one;
					DialogFrameRectTransform.offsetMin = DialogFrameRectTransform.offsetMax = Vector2.zero;

					// The close button is moved to its anchor point here. The other layouts put
					// back its default position.
					DialogCloseRectTransform.anchoredPosition = Vector2.zero;

					ContentRectTransform.anchorMin = Vector2.zero;
					ContentRectTransform.anchorMax = Vector2.one;
					ContentRectTransform.offsetMin = ContentRectTransform.offsetMax = Vector2.zero;
				}
				else { // NOTICE それ以外では真ん中を基点に移動させます。
					DialogFrameRectTransform.anchorMin = DialogFrameRectTransform.anchorMax = new Vector2( 0.5f, 0.5f );
					DialogFrameRectTransform.anchoredPosition = Vector2.zero;

					DialogCloseRectTransform.anchoredPosition = DefaultDialogCloseRectTransformAnchoredPosition;

					// The offset is the content root's default inset, offsetMin minus offsetMax.
					// For example, min (10,10) and max (-10,-40) give (20,50), so content sized
					// 300x200 gives a frame of 320x250.
					var offset = DefaultDialogContentRootRectTransformOffsetMin - DefaultDialogContentRootRectTransformOffsetMax;
					ContentRectTransform.anchorMin = ContentRectTransform.anchorMax = Vector2.one * 0.5f;
					ContentRectTransform.anchoredPosition = Vector2.zero;
					ContentRectTransform.sizeDelta = DefaultContentRectTransformSizeDelta;
					DialogFrameRectTransform.sizeDelta = new Vector2( DefaultContentRectTransformSizeDelta.x + offset.x, DefaultContentRectTransformSizeDelta.y + offset.y );
				}
			}
			get { return layoutMethod; }
		}

		/// <summary>
		/// 閉じるボタンが使用できるか。
		/// </summary>
		/// <remarks>
		/// 閉じるボタンとダイアログ外ボタンは Cancelable を変更します。
		/// </remarks>
		public virtual bool CloseButtonEnabled { // NOTICE
			// Unity reports activeSelf even while a parent is inactive, so this reads the button's
			// own flag and not whether it is visible.
			get { return DialogCloseGameObject.activeSelf; }
			set {
				DialogCloseGameObject.SetActive( value );
				// Turning either route on sets cancelable to true. Turning one off clears
				// cancelable only when the other route is already off.
				if ( value ) {
					cancelable = true; // NOTICE キャンセルできます。
				}
				else if ( !OutsideTouchable ) {
					cancelable = false; // NOTICE ダイアログ外ボタンは使用できません。
				}
			}
		}

		/// <summary>
		/// ダイアログ外の部分をタッチできるか。
		/// </summary>
		/// <remarks>
		/// 閉じるボタンとダイアログ外ボタンは Cancelable を変更します。
		/// </remarks>
		public virtual bool OutsideTouchable { // NOTICE
			// The outside route counts as enabled through the interactable flag on the background
			// button. The button's GameObject stays active either way.
			get { return DialogOutsideButton.interactable; }
			set {
				DialogOutsideButton.interactable = value;
				if ( value ) {
					cancelable = true; // NOTICE キャンセルできます。
				}
				else if ( !CloseButtonEnabled ) {
					cancelable = false; // NOTICE 閉じるボタンは使用できません。
				}
			}
		}

		/// <summary>
		/// キャンセルできるか。
		/// </summary>
		/// <remarks>
		/// 閉じるボタンとダイアログ外ボタンは Cancelable を変更します。
		/// </remarks>
		public virtual bool Cancelable { // NOTICE
			get { return cancelable; }
			set {
				cancelable = value;
				// Setting this to false also turns off both routes. Setting it to true leaves both
				// routes as they are, so neither one comes back by itself.
				if ( !value ) { // NOTICE キャンセル出来ない場合はどちらも使用できません。
					CloseButtonEnabled = false;
					OutsideTouchable = false;
				}
			}
		}

		/// <summary>
		/// タイトル。
		/// </summary>
		public virtual string Title {
			get { return DialogTitleText.text; } set { DialogTitleText.text = value; }
		}

		/// <summary>
		/// キャンセル音。
		/// </summary>
		public virtual string CancelSound { get; set; }

		/// <summary>
		/// ダイアログ初期化。
		/// </summary>
		public DialogInitParams InitParams = new DialogInitParams();

		/// <summary>
		/// 調光するか。
		/// </summary>
		/// <value><c>true</c> if dimmable; otherwise, <c>false</c>.</value>
		public virtual bool Dimmable { // NOTICE
			get { return dimmable; }
			set {
				dimmable = value;
				// The controller is passed the whole dialog and GameObject pair, so it has to read
				// Dimmable back from the dialog.
				Controller.SetDialogDimmable( DialogAndGameObjectPair );
			}
		}
		#endregion

		#region イベント
		/// <summary>
		/// ダイアログが表示される前に呼び出されるデリゲート
		/// </summary>
		public virtual event Action OnShow = delegate {}; 

		/// <summary>
		/// ダイアログが表示された後に呼び出されるデリゲート。
		/// </summary>
		public virtual event Action OnShown = delegate {}; 

		/// <summary>
		/// ダイアログが閉じられる前に呼び出されるデリゲート。
		/// </summary>
		public virtual event Action OnClose = delegate {}; 

		/// <summary>
		/// ダイアログが閉じられた後に呼び出されるデリゲート。
		/// </summary>
		public virtual event Action OnClosed = delegate {}; 

		/// <summary>
		/// ダイアログがキャンセルされる前に呼び出されるデリゲート。
		/// <note>ダイアログが閉じられている時にキャンセルもされます。</note>
		/// </summary>
		public virtual event Action OnCancel = delegate {}; 

		/// <summary>
		/// ダイアログがキャンセルされた後に呼び出されるデリゲート。
		/// <note>ダイアログが閉じられている時にキャンセルもされます。</note>
		/// </summary>
		public virtual event Action OnCancelled = delegate {}; 
		#endregion

		#region 関数
		/// <summary>
		/// オブジェクトが生成されたか、シーンからオブジェクトがアクティブになった時に呼び出されます。
		/// <note>継承先でオーバーライドしたら base.Awake() で呼び出す必要があります。</note>
		/// </summary>
		protected void Awake() {
			// Dialog itself builds its base here. Subclasses provide the frame through CreateBase.
			CreateBase(); // NOTICE Dialog だけは使用者が定義する為にここで呼ばれます。 

			// This order is required. GetDialogComponents reads ContentGameObject, and
			// GetScrollRectsInContent reads both ContentGameObject and the components.
			SetContent();
			GetDialogComponents();
			GetScrollRectsInContent( ContentGameObject );
			DialogAndGameObjectPair = new KeyValuePair<Dialog, GameObject>( this, DialogOutsideGameObject );

			// Moving the content under the content root can change the scale it inherits, so its
			// local scale is reset to one here.
			ContentRectTransform.SetParent( DialogContentRootRectTransform );
			ContentRectTransform.localScale = Vector3.one;

			DialogOutsideRectTransform.localRotation = Quaternion.identity;
			DialogOutsideRectTransform.localPosition = Vector3.zero;
			DialogOutsideRectTransform.offsetMin = DialogOutsideRectTransform.offsetMax = Vector2.zero;

			// The pair has to be registered with the controller before any setter below calls into
			// Controller.
			Controller.RegisterDialog( DialogAndGameObjectPair );

			// Each route first cancels and then plays the cancel sound, so an OnCancel handler
			// runs before the sound starts.
			DialogCloseButton.onClick.AddListener( Cancel );
			DialogCloseButton.onClick.AddListener( PlayCancelSound );
			DialogOutsideButton.onClick.AddListener( Cancel );
			DialogOutsideButton.onClick.AddListener( PlayCancelSound );

			CancelSound = "se_sys_window_cls";

			// Frame is applied before LayoutMethod. Because the layout reads the default content
			// root offsets, it is not affected by the zero offsets that Frameless sets.
			Frame = InitParams.Frame;
			CancelMode = InitParams.CancelMode;
			LayoutMethod = InitParams.LayoutMethod;
			// Cancelable is applied before the two route flags. With the defaults, any route that
			// is enabled turns cancelable back to true.
			Cancelable = InitParams.Cancelable;
			CloseButtonEnabled = InitParams.CloseButtonEnabled;
			OutsideTouchable = InitParams.OutsideTouchable;
			Dimmable = InitParams.Dimmable;
			// NOTICE タイトルはローカライズをするかのフラグで分けられています。
			if ( InitParams.ShouldUseLocalization ) {
				// When the key has no value, the lookup falls back to the text "Undefined".
				Title = LocalizationManager.Instance.GetValue( InitParams.Title, false, "Undefined" );
			}
			else {
				Title = InitParams.Title;
			}
		}

		/// <summary>
		/// GameObject を生成
		/// <note>継承先で使用者が使用用途に合わせて定義して下さい。</note>
		/// </summary>
		protected virtual void CreateBase() {
			// The resource at this path has to be a GameObject. Otherwise the cast returns null
			// and Instantiate fails.
			DialogOutsideGameObject = Instantiate( Resources.Load( RESOURCE_LOCATION_DIALOG_GAME_OBJECT ) as GameObject );
		}

		/// <summary>
		/// ダイアログを表示する。
		/// </summary>
		public virtual void Show() {
			// In this code Busy means the show animation has finished and the dialog is fully
			// shown, so calling Show again does nothing.
			if ( ( State == StateType.Showing ) || State == StateType.Busy ) {
				return;
			}

			DialogOutsideRectTransform.localScale = Vector3.one;
			DialogOutsideRectTransform.localRotation = Quaternion.identity;
			DialogOutsideRectTransform.localPosition = Vector3.zero;

			// The offsets are set to zero after ShowDialog, presumably because ShowDialog may
			// reparent the dialog.
			Controller.ShowDialog( DialogAndGameObjectPair );

			DialogOutsideRectTransform.offsetMin = DialogOutsideRectTransform.offsetMax = Vector2.zero;

			if ( OnShow != null ) {
				OnShow();
			}
			state = StateType.Showing;

			// Any running show or hide coroutine is stopped, so only the callback of the latest
			// call ever runs.
			StopAllCoroutines();
			StartCoroutine( waitForAnimationDone(
				() => {
					foreach ( var scrollRect in ScrollRectsInContent ) {
						scrollRect.enabled = true;
					}
					state = StateType.Busy;

					if ( OnShown != null ) {
						OnShown();
					}
				},
				"Show"
			));
		}

		/// <summary>
		/// ダイアログを閉じる。
		/// </summary>
		public virtual void Hide() {
			// Hide works both from Showing and from Busy. If a show is interrupted, its OnShown is
			// never raised.
			if ( State == StateType.Hiding || State == StateType.Idle ) {
				return;
			}

			DialogOutsideRectTransform.localScale = Vector3.one;
			DialogOutsideRectTransform.localRotation = Quaternion.identity;
			DialogOutsideRectTransform.localPosition = Vector3.zero;

			if ( OnClose != null ) {
				OnClose();
			}
			state = StateType.Hiding;

			// Scroll views are disabled before the hide animation starts, so the content cannot be
			// dragged while the dialog closes.
			foreach ( var scrollRect in ScrollRectsInContent ) {
				scrollRect.enabled = false;
			}
			Controller.HideDialog( DialogAndGameObjectPair );

			StopAllCoroutines();
			StartCoroutine( waitForAnimationDone(
				() => {
					state = StateType.Idle;

					// OnCancelled runs only when the hide was started by Cancel, and it always
					// runs before OnClosed.
					if ( IsCalledFromCancel ) {
						if ( OnCancelled != null ) {
							OnCancelled();
						}
						IsCalledFromCancel = false;
					}

					if ( OnClosed != null ) {
						OnClosed();
					}
				},
				"Hide"
			));
		}

		/// <summary>
		/// ダイアログの GameObject を削除する。
		/// </summary>
		public virtual void Dismiss() {
			// When the dialog is not idle, the destroy waits until the hide animation finishes.
			// The handler added here stays attached to OnClosed.
			if ( State != StateType.Idle ) {
				OnClosed += () => {
					Destroy( DialogOutsideGameObject );
				};
				Hide();
			}
			else {
				Destroy( DialogOutsideGameObject );
			}
		}

		/// <summary>
		/// GameObject を破棄する時に呼び出す。
		/// </summary>
		protected void OnDestroy() {
			// The content is moved out of the dialog object before that object is destroyed.
			ContentRectTransform.SetParent( DialogOutsideRectTransform.parent );
			if ( DialogOutsideGameObject != null ) {
				Destroy( DialogOutsideGameObject );
			}
		}

		/// <summary>
		/// ダイアログをキャンセルする。
		/// </summary>
		public virtual void Cancel() {
			if ( OnCancel != null ) {
				OnCancel();
			}
			// This flag is set after OnCancel has run. If the dialog is already idle when
			// cancelled, the flag stays true until the next hide finishes.
			IsCalledFromCancel = true; // キャンセルからキャンセルしたことをしらせます。
			if ( CancelMode == CancelModeType.Hide ) {
				Hide();
			}
			else { // NOTICE CancelModeType.Dismiss
				Dismiss();
			}
		}

		/// <summary>
		/// キャンセル音を再生する。
		/// </summary>
		public virtual void PlayCancelSound() {
			if ( !string.IsNullOrEmpty( CancelSound ) ) {
				AudioManager.Play( CancelSound );
			}
		}

		/// <summary>
		/// ダイアログのコンポーネントを取得する。
		/// </summary>
		protected virtual void GetDialogComponents() { // NOTICE プロパティちゃんと書かないと要素が多くて大変です。
			DialogOutsideImage = DialogOutsideGameObject.GetComponent<Image>();
			DialogOutsideButton = DialogOutsideGameObject.GetComponent<Button>();
			DialogOutsideRectTransform = DialogOutsideGameObject.GetComponent<RectTransform>();
			DialogOutsideAnimator = DialogOutsideGameObject.GetComponent<Animator>();

			// The prefab has to contain Frame directly under its root, with Title, ContentRoot and
			// CloseButton under Frame. If any of these is missing, FindChild returns null and the
			// next access throws.
			DialogFrameGameObject = DialogOutsideRectTransform.FindChild( LOCATION_FRAME ).gameObject;
			DialogFrameRectTransform = DialogFrameGameObject.GetComponent<RectTransform>();
			DialogFrameImage = DialogFrameGameObject.GetComponent<Image>();

			DialogTitleGameObject = DialogFrameRectTransform.FindChild( LOCATION_TITLE ).gameObject;
			DialogTitleText = DialogTitleGameObject.GetComponent<Text>();

			DialogContentRootGameObject = DialogFrameRectTransform.FindChild( LOCATION_CONTENT_ROOT ).gameObject;
			DialogContentRootRectTransform = DialogContentRootGameObject.GetComponent<RectTransform>();
			// The default values are captured before any setter changes them. Frame and
			// LayoutMethod restore these values later.
			DefaultDialogContentRootRectTransformOffsetMax = DialogContentRootRectTransform.offsetMax;
			DefaultDialogContentRootRectTransformOffsetMin = DialogContentRootRectTransform.offsetMin;

			DialogCloseGameObject = DialogFrameRectTransform.FindChild( LOCATION_CLOSE_BUTTON ).gameObject;
			DialogCloseButton = DialogCloseGameObject.GetComponent<Button>();
			DialogCloseRectTransform = DialogCloseGameObject.GetComponent<RectTransform>();
			DefaultDialogCloseRectTransformAnchoredPosition = DialogCloseRectTransform.anchoredPosition;

			ContentRectTransform = ContentGameObject.GetComponent<RectTransform>();
			DefaultContentRectTransformSizeDelta = ContentRectTransform.sizeDelta;
			DefaultContentRectTransformParent = (RectTransform)ContentRectTransform.parent;
		}

		/// <summary>
		/// コンテント内の ScrollRect のコンポーネントを取得する。
		/// </summary>
		protected virtual void GetScrollRectsInContent(GameObject gameObject) { // NOTICE 入れ子になっているかも知れないので再帰的に調べます。
			// Because inactive children are skipped, a scroll view that is inactive at Awake is
			// never toggled. The Contains check stops the recursion from adding the same view
			// twice.
			foreach ( var scrollRect in gameObject.GetComponentsInChildren<ScrollRect>( false ) ) {
				if ( ScrollRectsInContent.Contains( scrollRect ) ) {
					continue;
				}
	
				// Scroll views stay disabled until the show animation ends.
				scrollRect.enabled = false;
				ScrollRectsInContent.Add( scrollRect );
				GetScrollRectsInContent( scrollRect.gameObject );
			}
		}

		/// <summary>
		/// コンテントをセットする。
		/// <note>継承先で使用者が使用用途に合わせて定義して下さい。</note>
		/// </summary>
		protected virtual void SetContent() {
			ContentGameObject = gameObject;
		}
		#endregion

		#region コルーチン
		/// <summary>
		/// アニメーションが終わるのを待つ。
		/// </summary>
		/// <param name="finishedAction">UnityAction。</param>
		/// <param name="animationName">アニメーション名。</param>
		private IEnumerator waitForAnimationDone( UnityAction finishedAction, string animationName ) {
			// If the animator has no layers, the callback runs at once with no wait.
			if ( DialogOutsideAnimator.layerCount >= 1 ) {
				var currentAnimatorStateInfo = DialogOutsideAnimator.GetCurrentAnimatorStateInfo( 0 );
				float startTime;
				if ( currentAnimatorStateInfo.IsName( animationName ) ) {
					// If this animation is already playing, it continues from where it is now.
					startTime = currentAnimatorStateInfo.normalizedTime;
				}
				else if ( !currentAnimatorStateInfo.IsName( "Idle" ) ) {
					// If the opposite animation is partway through, this one starts from the
					// mirrored point. For example, Hide stopped at 0.3 makes Show start at 0.7.
					startTime = 1f - ( currentAnimatorStateInfo.normalizedTime > 1f ? 1f : currentAnimatorStateInfo.normalizedTime );
				}
				else {
					startTime = 0f;
				}
				DialogOutsideAnimator.Play( animationName, 0, startTime );

				while ( true ) {
					currentAnimatorStateInfo = DialogOutsideAnimator.GetCurrentAnimatorStateInfo( 0 );
					// The loop ends only when this state reaches the end of its normalized time.
					// If the state name does not exist, the loop never ends.
					if ( currentAnimatorStateInfo.IsName( animationName ) && currentAnimatorStateInfo.normalizedTime >= 1f ) {
						break;
					}
					yield return 0;
				}
			}

			if ( finishedAction != null ) {
				finishedAction();
			}
		}
		#endregion

		#region static 関数
		/// <summary>
		/// Dialog のインスタンスを生成。
		/// </summary>
		/// <param name="gameObject">GameObject。</param>
		public static Dialog Create( GameObject gameObject ) {
			return gameObject.AddComponent<Dialog>();
		}

		/// <summary>
		/// Dialog のインスタンスを生成。
		/// </summary>
		/// <param name="path">パス。</param>
		public static Dialog Create( string path ) {
			// The prefab at this path gets a new Dialog component, and Awake runs as soon as
			// AddComponent is called.
			return Create( Instantiate( Resources.Load( path ) ) as GameObject );
		}
		#endregion
	}
}
