/*
 * Base behaviour for scene units: in Awake it records the starting transform, registers itself in
 * the engine's shared unit container, parents itself under the engine's top object if it has no
 * parent, and resolves its main unit from marker objects named [Collision], [Graphics2D], [Pivot],
 * [Event], [Attribute] or [Ref]. Most methods depend on those markers: collision switching,
 * renderer toggling and bounds queries all search beneath them. World and relative bounds are
 * cached in CacheData and reused until refrash is passed, and world rects are shifted by how far
 * the unit has moved since caching. Ground helpers place the unit so the bottom of its foot
 * collider rests on a found ground point. Subclasses override Construct to set their unit type
 * before registration.
 */
using UnityEngine;
using System.Linq;

namespace Contra {
	/// <summary>
	/// ゲーム内で使用するオブジェクトスクリプトの基本クラス
	/// </summary>
	public partial class GameUnit : LORBERIA.LevelObjectBase {

	#region Fields

		/// <summary>ポーズ中か？</summary>
		[SerializeField] private bool							m_isPause				= false;
		/// <summary>3D空間の背景と同じ動きをすつための情報クラス</summary>
		private Info3D											m_info3D				= new Info3D();
		/// <summary>ユニットの種別</summary>
		private ContraType.UNIT_TYPE							m_unitType				= ContraType.UNIT_TYPE.UNKNOWN;
		/// <summary>初期化データ</summary>
		private InitData										m_initData				= new InitData();
		/// <summary>メインユニットのアタッチされているオブジェクト</summary>
		private GameUnit										m_mainUnit				= null;
		/// <summary>初期化済みかのフラグ</summary>
		private bool											m_isInitialized			= false;
		/// <summary>クラスキー</summary>
		private int												m_classKey				= 0;
		/// <summary>キャッシュしておくデータ</summary>
		private CacheData										m_cacheData				= new CacheData();
		/// <summary>キャッシュしておくデータ</summary>
		private class CacheData {
			/// <summary>
			/// World-space union of every sprite renderer under [Graphics2D]; stays null until
			/// GetUnitGraphics2DWorldBounds first runs.
			/// </summary>
			public BoundsCache					graphicsWorldBoundsCache				= null;
			/// <summary>
			/// World-space union of every collider under [Collision], built lazily by
			/// GetUnitCollisionWorldBounds.
			/// </summary>
			public BoundsCache					collisionWorldBoundsCache				= null;
			/// <summary>
			/// Sprite union relative to the [Graphics2D] object's position; it is never shifted
			/// afterward and is rebuilt only on refrash.
			/// </summary>
			public BoundsCache					graphicsBoundsCache						= null;
			/// <summary>
			/// Collider union relative to the [Collision] object's position; like the graphics
			/// version, it is rebuilt only on refrash.
			/// </summary>
			public BoundsCache					collisionBoundsCache					= null;
			public class BoundsCache {
				/// <summary>
				/// Union rect as computed at caching time.
				/// </summary>
				public Rect						rect									= new Rect();
				/// <summary>
				/// Unit position when the rect was built; the world getters add the change since
				/// then to the cached center, e.g. cached with center (2,3) at (0,0), unit now at
				/// (1,0), gives center (3,3).
				/// </summary>
				public Vector3					transPosition							= Vector3.zero;
			}
		}
		/// <summary>初期化データ</summary>
		private class InitData {
			/// <summary>
			/// World position captured in Awake and restored by ResetGameUnit.
			/// </summary>
			public Vector3							positon					= Vector3.zero;
			/// <summary>
			/// Local rotation, unlike positon, which is a world value.
			/// </summary>
			public Quaternion						rotate					= Quaternion.Euler( Vector3.zero );
			/// <summary>
			/// Local scale, restored as-is by ResetGameUnit.
			/// </summary>
			public Vector3							scale					= Vector3.one;
		}

	#endregion

	#region Initialize

		/// <summary>
		/// ユニットの種別から所属しているオブジェクトのTYPEを割り出す。
		/// 見つからない場合は ContraType.UNIT_TYPE.UNKNOWN を返す。
		/// </summary>
		public static ContraType.UNIT_TYPE GetGameObjectUnitType(GameObject obj) {
			// A null object or one without a GameUnit yields UNKNOWN instead of throwing.
			if(obj == null) {
				return ContraType.UNIT_TYPE.UNKNOWN;
			}
			var unit = obj.GetComponent<GameUnit>();
			if(unit == null) {
				return ContraType.UNIT_TYPE.UNKNOWN;
			}
			// Falls back to the unit's own type if no main unit is assigned.
			return unit.GetMainUnitType();
		}

		/// <summary>
		/// 空のゲームオブジェクトを作成する
		/// </summary>
		public static UnitClass CreateEmptyGameUnit<UnitClass>(string objName, Transform parent = null) where UnitClass : GameUnit {
			//ゲームオブジェクトを作成
			GameObject go = null;
			// Adding the component here runs Awake immediately, before the parent is set and
			// before the marker children exist, so Initialize finds no markers and makes this unit
			// its own main unit.
			go = new GameObject(
				objName
			,   typeof(UnitClass)
				);
			// Replaces any parent that Initialize assigned during Awake, including with null when
			// no parent is given.
			go.transform.parent = parent;
			//子オブジェクトを作成
			GameObject goChild = null;
			// GetUnitObject finds markers by these exact names; [Event], [Attribute] and [Ref] are
			// not created here.
			goChild = new GameObject("[Collision]");
			goChild.transform.parent = go.transform;
			goChild = new GameObject("[Graphics2D]");
			goChild.transform.parent = go.transform;
			goChild = new GameObject("[Pivot]");
			goChild.transform.parent = go.transform;
			//生成したゲームオブジェクトのコンポーネントを返す
			return (UnitClass)go.GetComponent<GameUnit>();
		}

		//--------------------------------------------------
		//	各メソッド
		//--------------------------------------------------
		/// <summary>
		/// Activeになった時に呼び出される
		/// </summary>
		protected virtual void Awake() {
			//初期化用データ保存
			m_initData.positon = this.transform.position;
			// Rotation and scale are stored as local values while position is world, so a reset
			// restores world placement but local orientation and size.
			m_initData.rotate  = this.transform.localRotation;
			m_initData.scale   = this.transform.localScale;
			//初期化
			Initialize();
		}
		/// <summary>
		/// Updateメソッド
		/// </summary>
		protected virtual void Update() {
		}
		/// <summary>
		/// 破棄される前に呼ばれる
		/// </summary>
		protected virtual void OnDestroy() {
			// Without common work there is no container, so deregistration is skipped.
			var commonWork = ContraGameEngine.GetCommonWork();
			if(commonWork != null) {
				commonWork.UnitContainer.Remove( this );
			}
		}
		/// <summary>
		/// データをリセットする
		/// </summary>
		public virtual void ResetGameUnit() {
			//初期化フラグを解除
			m_isInitialized = false;
			//初期化用データ保存
			this.transform.position = m_initData.positon;
			// Only the transform and the initialized flag are reset. Cached bounds, pause state,
			// main unit and type are kept, so callers needing fresh bounds must pass refrash.
			this.transform.localRotation  = m_initData.rotate;
			this.transform.localScale   = m_initData.scale;
		}
		/// <summary>
		/// 当たり判定関連関数
		/// </summary>
		public virtual void OnUnitCollisionEnter2D(UnitCollisionData colData) {}
		/// <summary>
		/// Empty defaults; subclasses override only the collision phases they handle.
		/// </summary>
		public virtual void OnUnitCollisionStay2D(UnitCollisionData colData) {}
		public virtual void OnUnitCollisionExit2D(UnitCollisionData colData) {}
		/// <summary>
		/// レベル表示待機中にレベルが表示開始されたら呼ばれる関数
		/// </summary>
		public override void OnLevelActive(bool                isActive) {
			// Keeps container membership in step with level visibility: added when shown, removed
			// when hidden. Without common work nothing changes.
			var commonWork = ContraGameEngine.GetCommonWork();
			if(commonWork != null) {
				if(isActive) {
					//表示開始時点でユニットコンテナに登録
					commonWork.UnitContainer.Add( this );
				} else {
					commonWork.UnitContainer.Remove( this );
				}
			}
		}
		/// <summary>
		/// このユニットクラスを破棄する
		/// </summary>
		public virtual void DestroyUnit() {
			// Destroys only this component and leaves the GameObject and its children in place;
			// OnDestroy still removes the unit from the container.
			Destroy(this);
		}
		/// <summary>
		/// このゲームオブジェクトを破棄する
		/// </summary>
		public virtual void DestroyUnitGameObject() {
			// Destroys the whole object, which also runs this component's OnDestroy.
			Destroy(gameObject);
		}

		//--------------------------------------------------
		//	子オブジェクトの構成関数
		//--------------------------------------------------
		/// <summary>
		/// ユニットの構成物を全て正しい構造で作成する
		/// </summary>
		protected virtual bool SetupComponent() {
			// The base version builds nothing and always reports success.
			return true;
		}
		/// <summary>
		/// FootCollisionを返す
		/// </summary>
		protected virtual FootCollision GetFootCollision() {
			// Returns the first FootCollision on this object or an active descendant, or null; the
			// ground helpers then use the raw ground point.
			return gameObject.GetComponentInChildren<FootCollision>();
		}
		/// <summary>
		/// 子オブジェクトとして生成
		/// </summary>
		public GameObject InstantiateChild2D(GameObject obj, Vector3 pos) {
			// Reparenting after pooling overrides the top-object parent that Instantiate2D may
			// have assigned.
			var goRes = Instantiate2D(obj, pos);
			goRes.transform.parent = this.transform;
			return goRes;
		}
		/// <summary>
		/// プーリングオブジェクトを生成/取得する
		/// </summary>
		public GameObject Instantiate2D(GameObject obj, Vector3 pos) {
			if(obj == null) {
				return null;
			}
			// x and y come from pos, but z is taken from the prefab's own position, e.g. pos
			// (3,4,9) with prefab z 2 spawns at (3,4,2).
			var goRes = PrefabPool.Instantiate(
				obj,
				new Vector3(
					pos.x
					,	pos.y
					,	obj.transform.position.z
					)
			);
			// Pooled objects without a parent are filed under the engine's top object; an existing
			// parent is kept.
			if(goRes.transform.parent == null) {
				goRes.transform.parent = ContraGameEngine.GetInstance().GetTopGameObject().transform;
			}
			return goRes;
		}

		/// <summary>
		/// 初期化完了
		/// </summary>
		public void InitializeFinished() {
			// Callers set this once their setup completes; ResetGameUnit clears it.
			m_isInitialized = true;
		}
		/// <summary>
		/// 初期化済みか？
		/// </summary>
		public bool IsInitialized() {
			return m_isInitialized;
		}
		/// <summary>
		/// 親が複数いる場合、親で一番上のゲームユニットクラスを返す。
		/// 無い場合は自分自身を返す。
		/// </summary>
		public GameUnit GetMainUnit() {
			// Set once in Awake by InitializeUnitMainObject. It can be null if the owner found
			// there has no GameUnit, despite the summary.
			return m_mainUnit;
		}

		/// <summary>
		/// クラスキー取得
		/// </summary>
		public int GetClassKey() {
			// Zero until Construct runs.
			return m_classKey;
		}

	#endregion

	#region Status and Operates

		/// <summary>
		/// メインユニットのゲームオブジェクト。
		/// メインのユニットクラスが無い場合は null
		/// </summary>
		public GameObject GetUnitMainObject() {
			if(m_mainUnit == null) {
				return null;
			}
			return m_mainUnit.gameObject;
		}
		/// <summary>
		/// 当たり判定用ゲームオブジェクト
		/// </summary>
		public GameObject GetUnitCollisionObject() {
			// A direct child named [Collision] is tried first, then the nearest ancestor whose
			// name starts with it.
			return GetUnitObject("[Collision]");
		}
		/// <summary>
		/// 描画用ゲームオブジェクト
		/// </summary>
		public GameObject GetUnitGraphics2DObject() {
			return GetUnitObject("[Graphics2D]");
		}
		/// <summary>
		/// ユニットの座標用ゲームオブジェクト
		/// </summary>
		public GameObject GetUnitPivotObject() {
			return GetUnitObject("[Pivot]");
		}
		/// <summary>
		/// ユニットのイベント用ゲームオブジェクト
		/// </summary>
		public GameObject GetUnitEventObject() {
			return GetUnitObject("[Event]");
		}
		/// <summary>
		/// ユニットのアトリビュート用ゲームオブジェクト
		/// </summary>
		public GameObject GetUnitAttributeObject() {
			return GetUnitObject("[Attribute]");
		}
		/// <summary>
		/// ユニットのリファレンス用ゲームオブジェクト
		/// </summary>
		public GameObject GetUnitRefObject() {
			return GetUnitObject("[Ref]");
		}

		/// <summary>
		/// ユニットの種類を返す
		/// </summary>
		public ContraType.UNIT_TYPE GetUnitType() {
			return this.m_unitType;
		}
		/// <summary>
		/// メインユニットの種類を返す。
		/// メインユニットが存在しない場合はGetUnitTypeと同じ結果
		/// </summary>
		public ContraType.UNIT_TYPE GetMainUnitType() {
			if(m_mainUnit == null) {
				return GetUnitType();
			}
			return m_mainUnit.GetUnitType();
		}

		/// <summary>
		/// ポーズ状態を扱う
		/// </summary>
		public void SetPause(bool enable) {
			// Pausing makes the Rigidbody2D kinematic, so forces and gravity stop moving it, and
			// disables every collider under [Collision]. Unpausing sets isKinematic to false
			// whatever its earlier value was.
			this.m_isPause = enable;
			//ポーズの設定
			if(GetComponent<Rigidbody2D>() != null) {
				GetComponent<Rigidbody2D>().isKinematic = enable;
			}
			SetAllCollisionEnable(!enable);
		}
		/// <summary>
		/// ポーズ状態になっているか返す
		/// </summary>
		public bool IsPause() {
			return this.m_isPause;
		}
		/// <summary>
		/// 画面内に居るかどうか
		/// </summary>
		public bool IsActive(Camera camera) {
			if(camera == null) {
				return false;
			}
			//画面内にある正規の座標を返す
			//v.x -1.0 - 0.0 - 1.0 ////// v.y 0.0 - 0.5 - 1.0
			var v = camera.WorldToViewportPoint(transform.position);
			var bRes = (-0.1f < v.x) && (v.x < 1.1f)
					&& (0.0f < v.y) && (v.y < 1.0f);
			if(bRes) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// 横向きに画面内に居るかどうか
		/// </summary>
		public bool IsActiveWidth(Camera camera) {
			if(camera == null) {
				return false;
			}
			//画面内にある正規の座標を返す
			//v.x -1.0 - 0.0 - 1.0 ////// v.y 0.0 - 0.5 - 1.0
			var v = camera.WorldToViewportPoint(transform.position);
			// Same horizontal slack as IsActive, with no vertical test.
			var bRes = (-0.1f < v.x) && (v.x < 1.1f);
			if(bRes) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// 縦向きに画面内に居るかどうか
		/// </summary>
		public bool IsActiveHeight(Camera camera) {
			if(camera == null) {
				return false;
			}
			//画面内にある正規の座標を返す
			//v.x -1.0 - 0.0 - 1.0 ////// v.y 0.0 - 0.5 - 1.0
			var v = camera.WorldToViewportPoint(transform.position);
			// Vertical range only, with no slack.
			var bRes =  (0.0f < v.y) && (v.y < 1.0f);
			if(bRes) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// スクリーン内に居るかどうか
		/// </summary>
		public bool IsInnerCamera(Camera camera) {
			if(camera == null) {
				return false;
			}
			//画面内にある正規の座標を返す
			//v.x -1.0 - 0.0 - 1.0 ////// v.y 0.0 - 0.5 - 1.0
			var v = camera.WorldToViewportPoint(transform.position);
			// Strict 0 to 1 on both axes; positions exactly on an edge count as outside.
			var bRes = (0.0f < v.x) && (v.x < 1.0f)
					&& (0.0f < v.y) && (v.y < 1.0f);
			if(bRes) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// 指定したゲームオブジェクトの衝撃判定と自身へのヒット判定をスイッチする
		/// </summary>
		public void SetSwitchCollisionEnable(Collider2D targetCol, bool enable, bool checkTrriger=false) {
			// Only colliders under this unit's [Collision] are paired, each with the single target
			// collider given.
			var goCol = GetUnitCollisionObject();
			var mcol = goCol.GetComponentsInChildren<Collider2D>();
			foreach(var myCol in mcol) {
				// With checkTrriger, trigger colliders are skipped and their contacts stay
				// unchanged. IgnoreCollision's third argument means ignore, hence !enable below.
				if(checkTrriger && myCol.isTrigger) {
					//トリガー込みの指定の時はトリガーを無視する
					continue;
				}
				Physics2D.IgnoreCollision(myCol, targetCol, !enable );
			}
		}
		/// <summary>
		/// 指定したゲームオブジェクトの衝撃判定と自身へのヒット判定をスイッチする
		/// </summary>
		public void SetSwitchCollisionEnable(GameObject targetObj, bool enable, bool checkTrriger=false) {
			var goCol = GetUnitCollisionObject();
			var mcol = goCol.GetComponentsInChildren<Collider2D>();
			// The target's colliders come from anywhere under targetObj, not only its [Collision].
			// Every non-skipped pair is switched, so the cost is the product of the two counts.
			var tcol = targetObj.GetComponentsInChildren<Collider2D>();
			foreach(var myCol in mcol) {
				if(checkTrriger && myCol.isTrigger) {
					//トリガー込みの指定の時はトリガーを無視する
					continue;
				}
				foreach(var targetCol in tcol) {
					if(checkTrriger && targetCol.isTrigger) {
						//トリガー込みの指定の時はトリガーを無視する
						continue;
					}
					Physics2D.IgnoreCollision(myCol, targetCol, !enable );
				}
			}
		}
		/// <summary>
		/// 指定したゲームオブジェクトの衝撃判定と自身へのヒット判定をスイッチする
		/// </summary>
		public void SetSwitchCollisionEnable<MyUnitColType, TargetUnitColType>(GameObject targetObj, bool enable) {
			// Pairs are filtered by UnitCollision subtype on both sides, and the Collider2D is
			// read from each UnitCollision's own object.
			var goCol = GetUnitCollisionObject();
			var mcol = goCol.GetComponentsInChildren<UnitCollision>();
			var tcol = targetObj.GetComponentsInChildren<UnitCollision>();
			foreach(var myCol in mcol) {
				if(myCol is MyUnitColType == false) {
					continue;
				}
				foreach(var targetCol in tcol) {
					if(targetCol is TargetUnitColType == false) {
						continue;
					}
					Physics2D.IgnoreCollision(myCol.GetComponent<Collider2D>(), targetCol.GetComponent<Collider2D>(), !enable );
				}
			}
		}

		/// <summary>
		/// 全てのコライダーアクティブスイッチ
		/// </summary>
		public void SetAllCollisionEnable(bool enable) {
			// Returns quietly when the unit has no [Collision] marker.
			var goCol = GetUnitCollisionObject();
			if(goCol == null) {
				return;
			}
			var mcol = goCol.GetComponentsInChildren<Collider2D>();
			if(mcol == null) {
				return;
			}
			foreach(var col in mcol) {
				col.enabled = enable;
			}
		}
		/// <summary>
		/// 全てのレンダラー表示スイッチ
		/// </summary>
		public void SetGraphicsEnable(bool enable) {
			// Only SpriteRenderers under [Graphics2D] are switched; other renderer kinds keep
			// their state.
			var go = GetUnitGraphics2DObject();
			if(go == null) {
				return;
			}
			var spritRenderer = go.GetComponentsInChildren<SpriteRenderer>();
			if(spritRenderer == null) {
				return;
			}
			foreach(var sr in spritRenderer) {
				sr.enabled = enable;
			}
		}

		/// <summary>
		/// 基本面となるエリアを指定して３D用データを初期化する
		/// </summary>
		public void InitializeInfo3D(Info3D.AREA baseArea) {
			m_info3D.Initialize(baseArea);
			m_info3D.GetBaseArea();
		}
		/// <summary>
		/// ３D用データを取得する
		/// </summary>
		public Info3D GetInfo3D() {
			return m_info3D;
		}
		/// <summary>
		/// 指定した割合での３D空間内の移動量を更新する
		/// （positionRatioX=0.0f、ratio=1.0f、の時はDistanceMoveX()分移動し、
		/// positionRatioX=1.0f、ratio=1.0f、の時は０移動する。）
		/// </summary>
		public void UpdatePositionRatioZ3D(float posRatioZ) {
			m_info3D.UpdatePositionZ(posRatioZ);
		}
		/// <summary>
		/// 現在のY座標とX座標から割合を３D用の割合で取得
		/// </summary>
		public Vector3 GetPositionRatio3D() {
			return m_info3D.GetPosition(transform.position);
		}

		/// <summary>
		/// グラフィックオブジェクトの２Dワールド座標四角形を取得する
		/// </summary>
		public Rect GetUnitGraphics2DWorldBounds(bool refrash=false) {
			// Rebuild path: the union of every sprite renderer's bounds in world space (zero
			// offset), stored with the current position so later calls can shift it.
			if(m_cacheData.graphicsWorldBoundsCache == null || refrash) {
				m_cacheData.graphicsWorldBoundsCache = new CacheData.BoundsCache();
				var go = GetUnitGraphics2DObject();
				var spriteRenderers = go.GetComponentsInChildren<SpriteRenderer>();
				var bounds =
				(	from i
					in spriteRenderers
					select
					Garvetra.SwfcContra.SwfcUtility.SpriteRendererUtility.GetBounds(i)
				).ToArray();
				m_cacheData.graphicsWorldBoundsCache.rect = GetMaxBounds(bounds, Vector3.zero);
				m_cacheData.graphicsWorldBoundsCache.transPosition = transform.position;
				return m_cacheData.graphicsWorldBoundsCache.rect;
			} else {
				// Cached path: only translation since caching is applied. A new sprite, scale or
				// rotation change is seen only when refrash is true.
				var bounds = m_cacheData.graphicsWorldBoundsCache.rect;
				var v = transform.position - m_cacheData.graphicsWorldBoundsCache.transPosition;
				bounds.center = new Vector2( bounds.center.x + v.x, bounds.center.y + v.y );
				return bounds;
			}
		}
		/// <summary>
		/// コリジョンオブジェクトの２Dワールド座標四角形を取得する
		/// </summary>
		public Rect GetUnitCollisionWorldBounds(bool refrash=false) {
			// Same lazy cache as the graphics version, built from Collider2D world bounds under
			// [Collision].
			if(m_cacheData.collisionWorldBoundsCache == null || refrash) {
				m_cacheData.collisionWorldBoundsCache = new CacheData.BoundsCache();
				var go = GetUnitCollisionObject();
				var collider2D = go.GetComponentsInChildren<Collider2D>();
				var bounds =
				(	from i
					in collider2D
					select
					i.bounds
				).ToArray();
				m_cacheData.collisionWorldBoundsCache.rect = GetMaxBounds(bounds, Vector3.zero);
				m_cacheData.collisionWorldBoundsCache.transPosition = transform.position;
				return m_cacheData.collisionWorldBoundsCache.rect;
			} else {
				var bounds = m_cacheData.collisionWorldBoundsCache.rect;
				var v = transform.position - m_cacheData.collisionWorldBoundsCache.transPosition;
				bounds.center = new Vector2( bounds.center.x + v.x, bounds.center.y + v.y );
				return bounds;
			}
		}
		/// <summary>
		/// グラフィックオブジェクトの２Dワールド座標四角形を取得する
		/// （ベースとなるオブジェクトのワールドポジションを基準とした移動値を返す）
		/// </summary>
		public Rect GetUnitGraphics2DBounds(bool refrash=false) {
			// Offsets are taken from the [Graphics2D] object's position at build time. Unlike the
			// world version, the cache is returned unchanged later, so it holds only while the
			// sprites keep their placement relative to that object.
			if(m_cacheData.graphicsBoundsCache == null || refrash) {
				m_cacheData.graphicsBoundsCache = new CacheData.BoundsCache();
				var go = GetUnitGraphics2DObject();
				var spriteRenderers = go.GetComponentsInChildren<SpriteRenderer>();
				var bounds =
				(	from i
					in spriteRenderers
					select
					Garvetra.SwfcContra.SwfcUtility.SpriteRendererUtility.GetBounds(i)
				).ToArray();
				m_cacheData.graphicsBoundsCache.rect = GetMaxBounds(bounds, go.transform.position);
			}
			return m_cacheData.graphicsBoundsCache.rect;
		}
		/// <summary>
		/// コリジョンオブジェクトの２Dワールド座標四角形を取得する
		/// （ベースとなるオブジェクトのワールドポジションを基準とした移動値を返す）
		/// </summary>
		public Rect GetUnitCollisionBounds(bool refrash=false) {
			// Relative to the [Collision] object's position at build time and returned unchanged
			// until refrash.
			if(m_cacheData.collisionBoundsCache == null || refrash) {
				m_cacheData.collisionBoundsCache = new CacheData.BoundsCache();
				var go = GetUnitCollisionObject();
				var collider2D = go.GetComponentsInChildren<Collider2D>();
				var bounds =
				(	from i
					in collider2D
					select
					i.bounds
				).ToArray();
				m_cacheData.collisionBoundsCache.rect = GetMaxBounds(bounds, go.transform.position);
			}
			return m_cacheData.collisionBoundsCache.rect;
		}

		/// <summary>
		/// 地面の座標を自分の場所として設定する
		/// </summary>
		public bool SetGroundPosition() {
			var resPos = Vector3.zero;
			var bRes = GetGroundPosition(ref resPos, 0.0f);
			if(!bRes) {
				return false;
			}
			//自分のコライダーを一時的にアクティブにして座標を調整（終了したら、無効化する）
			var footCol = GetFootCollision();
			// Without a foot collider, the pivot itself is put on the ground point and the current
			// z is kept.
			if(footCol == null) {
				gameObject.transform.position = new Vector3(resPos.x, resPos.y, gameObject.transform.position.z);
				return true;
			}
			// The foot collider is enabled only for the measurement and then restored to its
			// previous enabled state.
			var bActive = footCol.GetComponent<Collider2D>().enabled;
			footCol.GetComponent<Collider2D>().enabled = true;
			var baseP   = gameObject.transform.position;
			// Offset from pivot to foot bottom, e.g. pivot y 5 and foot bottom 4.5 give adjust
			// -0.5; for ground at y 2 the unit moves to y 2.5, so the foot rests on the ground.
			var adjust  = footCol.GetComponent<Collider2D>().bounds.min.y - baseP.y;
			gameObject.transform.position = new Vector3(resPos.x, resPos.y - adjust, baseP.z);
			footCol.GetComponent<Collider2D>().enabled = bActive;
			return true;
		}
		/// <summary>
		/// 地面の座標
		/// </summary>
		public bool GetGroundPositionOnFoot(ref Vector3 output, float adjustDistX=0.0f) {
			Vector3 getPos = Vector3.zero;
			var bRes = GetGroundPosition(ref getPos, adjustDistX);
			if(!bRes) {
				return false;
			}
			// Turns the ground point into the pivot position that puts the foot on it.
			output = GetPositionOnFoot(getPos);
			return true;
		}
		/// <summary>
		/// 地面の座標が見つからない時、ユニットを中心にして近い所から再検索を行う
		/// </summary>
		public bool SearchNearGroundPosition(ref Vector3 output, float searchTopPoint=0.0f, float searchLength=1000.0f) {
			var trans			= base.transform.position;
			var camera			= ContraGameEngine.GetInstance().GetGameCamera();
			// The search band is the middle 80% of the camera horizontally (viewport x 0.1 to
			// 0.9); the y values play no part in the x tests.
			var camWorldMin		= camera.ViewportToWorldPoint( new Vector3(0.1f, 0.0f, 0.0f ) );
			var camWorldMax		= camera.ViewportToWorldPoint( new Vector3(0.9f, 1.0f, 0.0f ) );
			// The direct lookup is tried only when the unit is already inside the band.
			if(camWorldMin.x < trans.x && trans.x < camWorldMax.x) {
				//本来の座標が取れるならそれを返す
				var bRes = GetGroundPosition(ref output, 0.0f);
				if(bRes) {
					// Accepted only if the ground lies less than searchLength below
					// searchTopPoint; otherwise output is zeroed and the scan below runs.
					if(searchTopPoint - output.y < searchLength) {
						return true;
					} else {
						output = Vector3.zero;
					}
				}
			}
			//レイを飛ばして検索
			var   baseY			= searchTopPoint;
			// checkCount counts the sides still inside the band. Starting at -1 lets the first
			// pass run, and the loop ends on a pass where neither side was inside. A distance of
			// -1 means no hit yet.
			int   checkCount	= -1;
			float distance		= -1.0f;
			var step			= 1.0f;
			// Probes widen by one unit per pass, e.g. band 0 to 8 with the unit at x 3: the left
			// side stops at i 3, the right at i 5, and the pass at i 5 ends the loop.
			for( int i = 0; checkCount != 0; i++ ) {
				var checkVector = Vector3.zero;
				var checkDist   = 0.0f;
				checkCount   = 0;
				var adjx     = step * i;
				// At i 0 both sides probe the same x.
				var checkX   = trans.x - adjx;
				if(camWorldMin.x < checkX) {
					checkCount++;
					// Rays start at searchTopPoint, not at the unit's height, and go down for up
					// to searchLength.
					var bRes     = GetUtility.GetGroundPosition(ref checkVector, new Vector3(checkX, baseY), -Vector3.up,   searchLength, 1.0f );
					if(bRes) {
						checkDist= LORBERIA.Math2D.Magnitude(base.transform.position, checkVector);
						// Only a strictly shorter distance replaces the best hit, so on a tie the
						// left probe, checked first, wins; hits outside the band are discarded.
						if(checkDist < distance || distance < 0) {
							if(camWorldMin.x < checkVector.x && checkVector.x < camWorldMax.x) {
								output   = checkVector;
								distance = checkDist;
							}
						}
					}
				}
				checkX  = trans.x + adjx;
				if(checkX < camWorldMax.x) {
					checkCount++;
					var bRes     = GetUtility.GetGroundPosition(ref checkVector, new Vector3(checkX, baseY), -Vector3.up,   searchLength, 1.0f );
					if(bRes) {
						checkDist= LORBERIA.Math2D.Magnitude(base.transform.position, checkVector);
						if(checkDist < distance || distance < 0) {
							if(camWorldMin.x < checkVector.x && checkVector.x < camWorldMax.x) {
								output   = checkVector;
								distance = checkDist;
							}
						}
					}
				}
			}
			// True only if some probe produced an accepted hit.
			return 0.0f <= distance;
		}
		/// <summary>
		/// 地面の座標が見つからない時、ユニットを中心にして近い所から再検索を行う
		/// </summary>
		public bool SearchNearGroundPositionOnFoot(ref Vector3 output, float searchTopPoint=0.0f, float searchLength=1000.0f) {
			Vector3 getPos = Vector3.zero;
			// Runs the widening search, then converts the ground point into the pivot position.
			var bRes = SearchNearGroundPosition(ref getPos, searchTopPoint, searchLength);
			if(!bRes) {
				return false;
			}
			output = GetPositionOnFoot(getPos);
			return true;
		}
		/// <summary>
		/// 指定した足場の座標から、自分の足にあたる場所の座標を計算して返す
		/// </summary>
		public Vector3 GetPositionOnFoot(Vector3 basePos) {
			var footCol = GetFootCollision();
			if(footCol == null) {
				return basePos;
			}
			var bActive = footCol.GetComponent<Collider2D>().enabled;
			footCol.GetComponent<Collider2D>().enabled = true;
			var baseP   = gameObject.transform.position;
			// Same measurement as SetGroundPosition, but the unit is not moved. z is the unit's
			// current z, not basePos.z.
			var adjust  = footCol.GetComponent<Collider2D>().bounds.min.y - baseP.y;
			var outP    = new Vector3(basePos.x, basePos.y - adjust, baseP.z);
			footCol.GetComponent<Collider2D>().enabled = bActive;
			return outP;
		}

		/// <summary>
		/// 種類をセットし、クラスキーを生成する
		/// </summary>
		protected virtual void Construct(ContraType.UNIT_TYPE type=ContraType.UNIT_TYPE.UNKNOWN)
		{
			m_unitType = type;
			// The key comes from the runtime type's name, so all instances of one subclass share
			// it.
			m_classKey = base.GetType().ToString().GetHashCode();
		}
		/// <summary>
		/// 初期化関数
		/// </summary>
		private void Initialize() {
			//共通クラスにオブジェクトを登録
			var commonWork = ContraGameEngine.GetCommonWork();
			if(commonWork != null) {
				// Construct is virtual, so subclass overrides run here from Awake and can replace
				// UNKNOWN. Type, class key and registration happen only when common work exists;
				// otherwise the type stays UNKNOWN and the key 0.
				Construct(ContraType.UNIT_TYPE.UNKNOWN);
				commonWork.UnitContainer.Add( this );
				//親がいないとき、設計者が配置してなくてエラーがあるため、GUなら自動で親を登録する
				var engine = commonWork.GameEngine;
				// Only an unparented unit is moved under the top object; an existing parent is
				// kept.
				if(transform.parent == null) {
					if(engine != null && engine.GetTopGameObject() != null) {
						transform.parent = engine.GetTopGameObject().transform;
					}
				}
			}
			//メインユニットの取得
			InitializeUnitMainObject();
		}
		/// <summary>
		/// 指定した名前のユニットオブジェクトを返す
		/// </summary>
		private GameObject GetUnitObject(string tag) {
			// FindChild matches a direct child by name only.
			var obj = this.gameObject.transform.FindChild(tag);
			if(obj != null) {
				return obj.gameObject;
			}
			if(gameObject.transform.parent == null) {
				return null;
			}
			// Walks up from the parent and returns the nearest ancestor whose name starts with
			// tag, e.g. a unit placed under another unit's [Collision]. The break on a null parent
			// ends the walk at the root.
			for(var unitTrans = gameObject.transform.parent.gameObject;
				unitTrans != null;
				unitTrans = unitTrans.transform.parent.gameObject ) {
				if(unitTrans.name.IndexOf(tag) == 0) {
					return unitTrans;
				}
				if(unitTrans.transform.parent == null) {
					break;
				}
			}
			return null;
		}
		/// <summary>
		/// 指定したBoundsの中で最大の大きさになるためのBoundsを返す
		/// </summary>
		private Rect GetMaxBounds(Bounds[] bounds, Vector3 centerPosition) {
			// Each min and max is offset by centerPosition's x and y, e.g. bounds (1,1)-(2,3) and
			// (0,2)-(4,4) with zero offset give x 0, y 1, width 4, height 3.
			var baseX  = centerPosition.x;
			var baseY  = centerPosition.y;
			var minX   = float.MaxValue;
			var minY   = float.MaxValue;
			var maxX   = float.MinValue;
			var maxY   = float.MinValue;
			// An empty array leaves the sentinels untouched, so the result is an inverted rect
			// rather than a zero-sized one.
			foreach(var bd in bounds) {
				minX   = (minX > bd.min.x - baseX) ? bd.min.x - baseX : minX;
				minY   = (minY > bd.min.y - baseY) ? bd.min.y - baseY : minY;
				maxX   = (maxX < bd.max.x - baseX) ? bd.max.x - baseX : maxX;
				maxY   = (maxY < bd.max.y - baseY) ? bd.max.y - baseY : maxY;
			}
			var res = new Rect(minX, minY, maxX - minX, maxY - minY);
			return res;
		}
		/// <summary>
		/// Tries the markers in a fixed order and stops at the first one found. A direct-child
		/// marker has this object as parent, so the main unit is this unit. A marker found among
		/// ancestors yields that marker's parent, so a unit nested under another unit's [Collision]
		/// reports that unit. With no marker, the unit is its own main unit.
		/// </summary>
		private void InitializeUnitMainObject() {
			var goChild = GetUnitObject("[Collision]");
			if(goChild == null) {
				goChild = GetUnitObject("[Graphics2D]");
			}
			if(goChild == null) {
				goChild = GetUnitObject("[Pivot]");
			}
			if(goChild == null) {
				goChild = GetUnitObject("[Event]");
			}
			if(goChild == null) {
				goChild = GetUnitObject("[Attribute]");
			}
			if(goChild == null) {
				goChild = GetUnitObject("[Ref]");
			}
			if(goChild == null || goChild.transform.parent == null ) {
				m_mainUnit = this;
			} else {
				var goParent= goChild.transform.parent.gameObject;
				// If the owner has no GameUnit this stays null, and GetMainUnitType then falls
				// back to this unit's own type.
				m_mainUnit = goParent.GetComponent<GameUnit>();
			}
		}

		//--------------------------------------------------
		//	各オブジェクト制御用関数
		// ↓このメソッドは使う際は各オブジェクトでやる事
		//	（ここに集約させると汎用性的に不利なんであえて隠蔽）
		//--------------------------------------------------
		/// <summary>
		/// 指定したTransformオブジェクト以下のオブジェクトをすべてActiveにする
		/// </summary>
		private void SetComponentEnableAll(Transform objTrans, bool enable) {
			// Only children are processed; objTrans's own components are left alone. Each child's
			// MonoBehaviours, Renderers and Collider2Ds anywhere below it are switched, then the
			// same is done for its children.
			for(int i = 0, childMax = objTrans.childCount; i < childMax; i++) {
				var goChild = objTrans.GetChild(i);
				Component[] meshFilters = goChild.GetComponentsInChildren<MonoBehaviour>();
				for(int j = 0; j < meshFilters.Length; j++) {
					var mesh = meshFilters[j] as MonoBehaviour;
					mesh.enabled = enable;
				}
				Component[] renderers = goChild.GetComponentsInChildren<Renderer>();
				for(int j = 0; j < renderers.Length; j++) {
					var renderer = renderers[j] as Renderer;
					renderer.enabled = enable;
				}
				Component[] colliders = goChild.GetComponentsInChildren<Collider2D>();
				for(int j = 0; j < colliders.Length; j++) {
					var col2d = colliders[j] as Collider2D;
					col2d.enabled = enable;
				}
				//子オブジェクトも行う
				SetComponentEnableAll(goChild, enable);
			}
		}

	#endregion

	}
}
