using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace JALVABEX.App {
	/// <summary>
	/// UI インストラクション制御クラス。
	/// </summary>
	public class Lock : MonoBehaviour {
		/// <summary>
		/// リソースの場所。
		/// </summary>
		private const string RESOURCE_LOCATION = "Prefab/Controller/Lock";

		/// <summary>
		/// キーの場所。
		/// </summary>
		private const string LOCATION_KEY = "Key";

		/// <summary>
		/// テキストの場所。
		/// </summary>
		private const string LOCATION_TEXT = "Key/Text";

		/// <summary>
		/// オーバレイの色。
		/// </summary>
		private static readonly Color OVERLAY_COLOR = new Color( 0f, 0f, 0f, 0.75f );

		/// <summary>
		/// アイコン。
		/// </summary>
		private Image image;

		/// <summary>
		/// アイコンの座標。
		/// </summary>
		private RectTransform rectTransform;

		/// <summary>
		/// キーの座標。
		/// </summary>
		private RectTransform rectTransformKey;

		/// <summary>
		/// テキストコンポーネント。
		/// </summary>
		private Text textComponent;

		/// <summary>
		/// ターゲットのボタン。
		/// </summary>
		private Button targetButton;

		/// <summary>
		/// ターゲットマップ。
		/// </summary>
		private static Dictionary<GameObject, Lock> lockList = new Dictionary<GameObject, Lock>();


		/// <summary>
		/// オブジェクトが生成されたか、シーンからオブジェクトがアクティブになった時に呼び出されます。
		/// </summary>
		private void Awake() {
			rectTransform = GetComponent<RectTransform>();
			image = GetComponent<Image>();

			Transform transform = base.transform.FindChild( LOCATION_KEY );
			rectTransformKey = transform.GetComponent<RectTransform>();
			// In portrait the key icon is scaled to 70 percent.
			rectTransformKey.localScale = Controller.Header == Controller.Orientation.Landscape ? Vector3.one : Vector3.one * 0.7f;

			transform = base.transform.FindChild( LOCATION_TEXT );
			textComponent = transform.GetComponent<Text>();
		}

		/// <summary>
		/// テキスト。
		/// </summary>
		private string text {
			get
			{
				return textComponent.text;
			}
			set
			{
				textComponent.text = value;
			}
		}

		/// <summary>
		/// 座標。
		/// </summary>
		private Vector2 position {
			get
			{
				return rectTransformKey.anchoredPosition;
			}
			set
			{
				rectTransformKey.anchoredPosition = value;
			}
		}

		/// <summary>
		/// ターゲットのボタン。
		/// </summary>
		private Button target {
			get
			{
				return targetButton;
			}
			set
			{
				targetButton = value;

				if ( targetButton != null ) {
					// The overlay becomes a child of the button and fills it, so it follows the
					// button's layout and scale.
					rectTransform.SetParent( targetButton.transform );
					rectTransform.offsetMax = rectTransform.offsetMin = Vector2.zero;
					rectTransform.localScale = Vector3.one;
					
					// Using the button's own sprite and image type makes the overlay take the
					// button's shape.
					image.sprite = targetButton.image.sprite;
					image.type = targetButton.image.type;
					image.fillCenter = true;
				}
			}
		}

		/// <summary>
		/// オーバレイか。
		/// </summary>
		private bool isOverlay {
			get
			{
				// This compares against the exact overlay colour, so any other tint reads as
				// false.
				return image.color == OVERLAY_COLOR;
			}
			set
			{
				if ( value ) {
					image.enabled = true;
					image.color = OVERLAY_COLOR;
				}
				else {
					// Turning the overlay off makes it clear but leaves the image enabled. The
					// image still blocks raycasts unless the prefab says otherwise.
					image.color = Color.clear;
				}
			}
		}

		/// <summary>
		/// Lock を生成する。
		/// </summary>
		/// <returns>Lock。</returns>
		private static Lock create() {
			GameObject lockGameObject = Instantiate( Resources.Load( RESOURCE_LOCATION ) ) as GameObject;
			Lock lockComponent = lockGameObject.GetComponent<Lock>();
			return lockComponent;
		}

		/// <summary>
		/// Lock に登録する。
		/// </summary>
		/// <param name="target">対象。</param>
		public static bool Register( GameObject target ) {
			return Register( target, string.Empty );
		}

		/// <summary>
		/// Lock に登録する。
		/// </summary>
		/// <param name="target">対象。</param>
		/// <param name="text">テキスト。</param>
		public static bool Register( GameObject target, string text ) {
			return Register( target, text, Vector2.zero );
		}

		/// <summary>
		/// Lock に登録する。
		/// </summary>
		/// <param name="target">対象。</param>
		/// <param name="text">テキスト。</param>
		/// <param name="position">座標。</param>
		public static bool Register( GameObject target, string text, Vector2 position ) {
			return Register( target, text, position, true );
		}

		/// <summary>
		/// Lock に登録する。
		/// </summary>
		/// <param name="target">対象。</param>
		/// <param name="text">テキスト。</param>
		/// <param name="position">座標。</param>
		/// <param name="isOverlay">オーバレイか。</param>
		public static bool Register( GameObject target, string text, Vector2 position, bool isOverlay ) {
			// A null target, a target already registered, or a target with no Button returns false
			// and creates nothing.
			if ( target != null && !lockList.ContainsKey( target ) ) {
				Button button = target.GetComponent<Button>();

				if ( button != null ) {
					// The target has to be set first, because it gives the overlay its parent and
					// sprite before the text and position are applied.
					Lock lockComponent = create();
					lockComponent.target = button;
					lockComponent.text = text;
					lockComponent.position = position;
					lockComponent.isOverlay = isOverlay;
					lockList.Add( target, lockComponent );
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Lock から削除する。
		/// </summary>
		/// <param name="target">対象。</param>
		public static bool Unregister( GameObject target ) {
			// Destroy takes effect at the end of the frame, but the entry is removed right away,
			// so the same target can be registered again at once.
			if ( target != null && lockList.ContainsKey( target ) ) {
				Destroy( lockList[target].gameObject );
				lockList[target] = null;
				lockList.Remove( target );
				return true;
			}
			return false;
		}

		/// <summary>
		/// テキストを設定する。
		/// </summary>
		/// <param name="target">対象。</param>
		public static bool SetText( GameObject target, string text ) {
			if ( target != null && lockList.ContainsKey( target ) ) {
				lockList[target].text = text;
				return true;
			}
			return false;
		}

		/// <summary>
		/// テキストを取得する。
		/// </summary>
		/// <param name="target">対象。</param>
		public static string GetText( GameObject target ) {
			if ( target != null && lockList.ContainsKey( target ) ) {
				return lockList[target].text;
			}
			// Null means the target is not registered. An empty caption is returned as an empty
			// string.
			return null;
		}

		/// <summary>
		/// テキストコンポーネントを取得する。
		/// </summary>
		/// <param name="target">対象。</param>
		public static Text GetTextComponent( GameObject target ) {
			if ( target != null && lockList.ContainsKey( target ) ) {
				Text text = lockList[target].textComponent;
				return text;
			}
			return null;
		}

		/// <summary>
		/// 座標を設定する。
		/// </summary>
		/// <param name="target">対象。</param>
		/// <param name="position">テキスト。</param>
		public static bool SetPosition( GameObject target, Vector2 position ) {
			if ( target != null && lockList.ContainsKey( target ) ) {
				lockList[target].position = position;
				return true;
			}
			return false;
		}

		/// <summary>
		/// 座標を取得する。
		/// </summary>
		/// <param name="target">対象。</param>
		public static Vector2 GetPosition( GameObject target ) {
			if ( target != null && lockList.ContainsKey( target ) ) {
				return lockList[target].position;
			}
			// An unregistered target returns zero, the same value as a lock placed at the origin.
			return Vector2.zero;
		}

		/// <summary>
		/// オーバレイを設定する。
		/// </summary>
		/// <param name="target">対象。</param>
		/// <param name="isOverlay">オーバレイか。</param>
		public static bool SetOverlay( GameObject target, bool isOverlay ) {
			if ( target != null && lockList.ContainsKey( target ) ) {
				lockList[target].isOverlay = isOverlay;
				return true;
			}
			return false;
		}

		/// <summary>
		/// オーバレイを取得する。
		/// </summary>
		/// <param name="target">対象。</param>
		public static bool GetOverlay( GameObject target ) {
			if ( target != null && lockList.ContainsKey( target ) ) {
				return lockList[target].isOverlay;
			}
			return false;
		}

		/// <summary>
		/// クリアする。
		/// </summary>
		public static void Clear() {
			// The keys are copied first, because Unregister removes entries from the dictionary
			// while the loop runs.
			List<GameObject> list = new List<GameObject>( lockList.Keys );
			foreach ( GameObject target in list ) {
				Unregister( target );
			}
			lockList.Clear();
		}
	}
}
