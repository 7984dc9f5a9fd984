/*
 * Provides grid movement for map objects. Initialize stores the object's grid point, finds its
 * Locator and Object children and builds the shared tween settings. MoveByRouteArray then starts a
 * coroutine that walks a route one neighbouring piece at a time. Each step goes through InputMove,
 * which picks a tween offset and an animation from the step's direction and reports whether the
 * walk must stop. The coroutine then waits while moveSequence is Moving. Derived classes supply
 * Move, CompleteMove and CursorUpdate, and LateUpdate turns billboarded objects to the map
 * camera's rotation.
 */
using UnityEngine;
using System.Collections;

namespace Jalvabex.MapBase
{
	public abstract class MapObj<T> : MapBase<T> where T : MapManager<T>
	{
		public enum MoveSequence : int
		{
			None = 0,
			Moving,
			MoveToNext,
		}
		public enum MapObjectParams
		{
			Player,
			Boss,
			Enemy,
			Ally,
			Trader,
			Item,
			Warp,
			Popup,
			Cutin,
			None,
		}
		public enum MapObjectStatus
		{
			Deleted,
			None
		}
		
		public enum Side
		{
			Light = 1,
			Dark,
			Neutral,
		}

		protected struct CompleteMoveParams
		{
			public CompleteMoveParams (MapUtil.Point point, bool moveStopFlag)
			{
				this.point = point;
				isMoveStop = moveStopFlag;
			}
			public MapUtil.Point point;
			public bool isMoveStop;
		}

		[SerializeField]
		public MoveSequence moveSequence { get; protected set; } 
		[SerializeField]
		public MapUtil.Point point { get; protected set; }

		public bool IsLoadImage { get; protected set; }
		public bool IsLoadDummyImage { get; protected set; }
		[SerializeField]
		public Texture2D imageTexture { get; protected set; }
		[SerializeField]
		public Texture2D dummyImageTexture { get; protected set; }

		public MapObjectParams MapObjectParamsData;
		public MapObjectStatus MapObjectStatusData;

		public bool IsInvisible;
		
		/// <summary>
		/// Duration in seconds of each one-piece tween, stored in moveTable under "time".
		/// </summary>
		protected readonly float MOVE_TIME = 0.13f;
		protected readonly float MOVE_CROSSFADE_TIME = 0.2f;
		/// <summary>
		/// Base tween settings shared by every step; InputMove copies this table before adding its
		/// per-step keys, so those keys never accumulate here.
		/// </summary>
		protected Hashtable moveTable;

		protected GameObject locator;

		public Animator animator;
		public GameObject obj;


		[SerializeField]
		protected bool isBillBoard;

		// 初期化
		public virtual void Initialize (T mapManager, int x, int y, MapObjectParams mapObjectParams)
		{
			// ベース初期化
			base.Initialize (mapManager);

			IsInvisible = false;
			// The grid position lives in point, while the transform is reset to the parent's
			// origin; the two are kept separately.
			point = new MapUtil.Point (x, y);
			// 座標を更新
			transform.localPosition = Vector3.zero;

			MapObjectParamsData = mapObjectParams;
			
			// The prefab must contain these child paths, because a missing child leaves nothing to
			// read gameObject from.
			locator = transform.FindChild ("Locator").gameObject;
			obj = transform.FindChild ("Locator/AnimationObject/Object").gameObject;

			// ステート初期化
			moveSequence = MoveSequence.None;
			// Moveのステータテーブルを作成
			moveTable = new Hashtable ();
			moveTable.Add ("time", MOVE_TIME);
			moveTable.Add ("easetype", iTween.EaseType.easeOutSine);
		}

		// ミニマップオブジェクト生成
		public void CreateMiniMap (Color color)
		{
			GameObject miniMapObject = Instantiate (Resources.Load ("Prefab/QuestMap/ObjMini")) as GameObject;
			// The marker is parented to the piece at the object's current point, and its y offset
			// is -PIECE_SIZE plus MINIMAP_OBJ_OFFSET below that piece's origin.
			miniMapObject.transform.SetParent (mapManager.Map.GetMapPiece (point).transform);
			miniMapObject.transform.localPosition = new Vector3 (0f, -Map<T>.PIECE_SIZE + Map<T>.MINIMAP_OBJ_OFFSET, 0f);
			MapUtil.SetColor (miniMapObject.GetComponent<Renderer> (), color);
			mapManager.Map.GetMapPiece (point).miniMapObj = miniMapObject;
		}

		// ルート通りに移動処理開始
		public void MoveByRouteArray (MapPiece<T>[] routePieceArray)
		{
			StartCoroutine (MoveByRouteArrayExecute (routePieceArray));
		}

		// ルート通りに移動
		protected virtual IEnumerator MoveByRouteArrayExecute (MapPiece<T>[] routePieceArray)
		{
			// Entry i is the piece being left and i + 1 the piece being entered, so an empty or
			// single-piece route starts no tween.
			for (int i = 0; i < routePieceArray.Length; i++) {
				// 最後の場合には処理抜け
				if (i + 1 >= routePieceArray.Length) {
					// On the last piece the walk ends; CursorUpdate runs only if the object's
					// point is not that piece and the piece has no A* parent.
					moveSequence = MoveSequence.None;
					// 最後の場所ではすでに移動している場合
					if (point == routePieceArray [i].Point) {
						moveSequence = MoveSequence.None;
					} else if (routePieceArray [i].AstarData.Parent == null) {
						CursorUpdate ();
					}
					break;
				}
				// The difference of neighbouring points picks the key. For example, (3,4) to (4,4)
				// gives x = 1, so A, +x and "Right"; y = -1 gives W, +z and "Up". Any other
				// difference keeps the default A.
				MapUtil.Point tempPoint = routePieceArray [i + 1].Point - routePieceArray [i].Point;
				KeyCode tempKeyCode = KeyCode.A;
				if (tempPoint.x == 1) {
					tempKeyCode = KeyCode.A;
				} else if (tempPoint.x == -1) {
					tempKeyCode = KeyCode.D;
				} else if (tempPoint.y == 1) {
					tempKeyCode = KeyCode.S;
				} else if (tempPoint.y == -1) {
					tempKeyCode = KeyCode.W;
				}
				// InputMove has already started the tween when it returns true, so the object
				// still moves onto this piece before the walk stops.
				if (InputMove (tempKeyCode, routePieceArray [i + 1].Point)) {
					Debug.Log ("isMoveStop true");
					break;
				}
				// 移動し終わるまで待機
				while (moveSequence == MoveSequence.Moving) {
					yield return 0;
				}
			}
		}

		public virtual IEnumerator Move (MapUtil.Point oldPoint, MapUtil.Point newPoint)
		{
			yield return 0;
		}

		// 移動処理実行
		protected virtual bool InputMove (KeyCode keyCode, MapUtil.Point point)
		{
			// 移動SE
			MapSoundManager.Play ("se_forcebattle_switch");
			moveSequence = MoveSequence.Moving;
			bool isMoveStop = false;
			string debugText = point.x + "_" + point.y;
			// A step stops the walk when another map object occupies the target, or when ExecCount
			// is a multiple of ExecCountLimit (for example 22 with a limit of 11). The limit must
			// be nonzero.
			isMoveStop = mapManager.Map.isExistMapObject (point);
			if (mapManager.MapParams.ExecCount % mapManager.MapParams.ExecCountLimit == 0) {
				isMoveStop = true;
			}
			CompleteMoveParams completeMoveParams = new CompleteMoveParams (point, isMoveStop);
			// Copy so the per-step keys below go only into this step's table.
			Hashtable param = new Hashtable (moveTable);
			param.Add ("oncompleteparams", completeMoveParams);
			string animationName = string.Empty;
			switch (keyCode) {
			case KeyCode.A:
				param.Add ("x", Map<T>.PIECE_SIZE);
				animationName = "Right";
				break;
			case KeyCode.W:
				param.Add ("z", Map<T>.PIECE_SIZE);
				animationName = "Up";
				break;
			case KeyCode.S:
				param.Add ("z", -Map<T>.PIECE_SIZE);
				animationName = "Down";
				break;
			case KeyCode.D:
				param.Add ("x", -Map<T>.PIECE_SIZE);
				animationName = "Left";
				break;
			default:
				break;
			}
			iTween.MoveBy (gameObject, param);
			// Rebind resets the animator so the direction clip starts from its beginning, even
			// when the same clip was already playing.
			animator.Rebind ();
			animator.Play (animationName);
			return isMoveStop;
		}

		// 移動完了
		protected virtual void CompleteMove (CompleteMoveParams param)
		{
		}

		// カーソルの位置を更新
		protected virtual void CursorUpdate ()
		{
		}

		// ビルボード
		protected void LateUpdate ()
		{
			// Skips frames before base initialization, when mapManager may not be set yet.
			if (!isInitialized)
				return;
			if (isBillBoard) {
				transform.rotation = mapManager.MapCamera.transform.rotation;
			}
		}

		public virtual void Show ()
		{
			animator.Play ("Show");
		}
	}
}
