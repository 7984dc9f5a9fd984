/*
 * A sensor enemy that moves through the 3D background area and speeds up or switches animation as
 * other sensors in the area are destroyed. Initialization waits for the game engine, the entry
 * trigger and both 3D areas, then loads a shadow prefab, sets up forward 3D info and queues the
 * per-frame tasks. After that, unless paused, the categories from MOVE_MODE through HIT_CHECK run
 * in enum order each frame. The animation controller and the moving sprite transform found during
 * initialization are shared by most of those tasks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LORBERIA;

namespace Contra
{
	/// <summary>
	/// 動くセンサー.
	/// </summary>
	public class MoveSensor3D : Sensor3D
	{
		/// <summary>
		/// アニメーション変更情報.
		/// </summary>
		[System.Serializable]
		public class AnimationChangeInfo
		{
			public int layerIndex = 0;
			public string name = string.Empty;
			/// <summary>
			/// Fraction of remaining sensors (current count over area maximum) at or below which
			/// this entry's animation is faded in; a value of zero or less instead fires when
			/// exactly one sensor remains.
			/// </summary>
			public float changeRatio = 0.0f;		//!< モードが切り替わる比率.

			public float changeTime = 1.0f;			//!< アニメーションのブレンド時間.
		};

		// ===========================================================

		/// <summary>
		/// 使用プレハブ.
		/// </summary>
		private class PrefabData
		{
			public GameObject prefabShadow = null;
		};

		/// <summary>
		/// 使用シャドウ.
		/// </summary>
		private class ShadowData
		{
			public GameObject shadow = null;

			/// <summary>
			/// Ground height captured at initialization; the shadow is held at this Y while its
			/// parent sprite moves.
			/// </summary>
			public float startPosY = 0.0f;		// 初期Y座標.
		};

		/// <summary>
		/// タスクタイプ.
		/// </summary>
		private enum TASK_TYPE
		{
			INITIALIZE,		// 初期化.
			MOVE_MODE,		// 移動モード.
			UPDATE_SPEED,	// 速度更新.
			CHECK_MOVE_START,		// アニメーション開始チェック.
			MOVE,			// 移動.

			UPDATE_SHADOW_POS,	// シャドウ位置.

			UPDATE_COLLISION,


			HIT_CHECK,		// 当たり判定.

			MAX_NUM,		// タイプ数.
		};

		// ===========================================================

		/// <summary>
		/// 使用パス.
		/// </summary>
		private PathFactory m_commonBundlePath = new PathFactory("AssetBundle/Common" );

		// 動的なスピードの制御を行うかどうか.
		[SerializeField]
		protected bool m_dynamicSpeedMode = true;

		/// <summary>
		/// When positive, the move motion starts from Task_StartMoveAnimation after this many
		/// seconds; otherwise it plays right away at the end of initialization.
		/// </summary>
		[SerializeField]
		private float m_moveMotionStartWaitTime;	// 移動アニメーションを開始するまでの待機時間.

		/// <summary>
		/// Base playback speed; the dynamic and warning multipliers are applied on top of it.
		/// </summary>
		[SerializeField]
		private float m_moveSpeedRatio = 1.0f;

		/// <summary>
		/// Multiplier the speed approaches as the remaining sensor count falls.
		/// </summary>
		[SerializeField]
		private float m_dynamicSpeedRatio = 2.0f;

		/// <summary>
		/// Multiplier applied to m_moveSpeedRatio when warning mode starts.
		/// </summary>
		[SerializeField]
		private float m_warningModeSpeedRatio = 4.0f;

		/// <summary>
		/// Second argument to Play when the move motion starts immediately at initialization.
		/// </summary>
		[SerializeField]
		private float m_defaultAnimTimeRatio;

		[SerializeField]
		private string m_moveMotionName = string.Empty;

		/// <summary>
		/// Ordered list of animation changes, taken one at a time by Task_MoveModeCheck.
		/// </summary>
		[SerializeField]
		private AnimationChangeInfo[] m_composeAnim;

		// アニメーション制御.
		private MoveAnimationController m_moveAnimationController = null;

		/// <summary>
		/// The "sprite01" child of the graphics object. It sets the collision position, serves as
		/// the shadow's parent and is used as the bullet fire point.
		/// </summary>
		private Transform m_moveGraphicsTransform = null;

		// タスクマネージャ.
		private TaskManager m_taskManager = new TaskManager( 10, 50 );

		// アセット.
		private PrefabData m_prefabData = new PrefabData();

		private ShadowData m_shadowData = new ShadowData();

		// Use this for initialization.
		protected override void Awake ()
		{
			// 壁無し.
			m_setGroundPos = false;

			// m_setGroundPos is cleared before base.Awake() is called, so the base setup already
			// sees it disabled.
			base.Awake();
		}
		
		// Use this for initialization.
		protected override void Start ()
		{
			base.Start();

			m_taskManager.Add( (int)TASK_TYPE.INITIALIZE, Task_MoveSensorInitialize );
		}
		
		// Update is called once per frame.
		protected override void Update ()
		{
			base.Update();

			if( !m_taskManager.IsEmpty((int)TASK_TYPE.INITIALIZE) )
			{
				m_taskManager.Execute((int)TASK_TYPE.INITIALIZE);
				return;
			}

			if( true == IsPause() ){
				return;
			}

			for( int i = (int)TASK_TYPE.MOVE_MODE; i < (int)TASK_TYPE.MAX_NUM; i++ )
			{
				m_taskManager.Execute(i);
			}
		}

		// Called for cleanup to be performed.
		protected override void OnDestroy()
		{
			base.OnDestroy();

			if( m_shadowData.shadow != null ){
				// The shadow was created with Instantiate2D and is handed back through
				// PrefabPool.DestroyReuse.
				PrefabPool.DestroyReuse(m_shadowData.shadow);
			}
		}

		/// <summary>
		/// 警告モード開始.
		/// </summary>
		protected override void StartWarningMode()
		{
			base.StartWarningMode();

			// For example, a base ratio of 1 and a warning ratio of 4 give playback speed 4.
			m_moveAnimationController.SetAnimationSpeed(m_moveSpeedRatio * m_warningModeSpeedRatio);
		}

		protected override Vector3 GetBulletFirePoint()
		{
			if( m_moveGraphicsTransform == null ){
				// Falls back to the base fire point until initialization has found the moving
				// sprite.
				return base.GetBulletFirePoint();
			}
			return m_moveGraphicsTransform.position;
		}

		/// <summary>
		/// [Task]初期化.
		/// </summary>
		private bool Task_MoveSensorInitialize( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// 初期化は描画より前たのでここから出ます.
			if( ContraGameEngine.GetInstance() == null )
			{
				// Returning false leaves initialization pending; Update keeps executing the
				// INITIALIZE category every frame until it is empty.
				return false;
			}

			// キャッシュ取得.
			GameObject graphicsObject = GetUnitGraphics2DObject();

			// The lookup is cached, so retries while waiting for entry don't repeat it. The
			// controller is left disabled until entry, which keeps the animation still.
			if( m_moveAnimationController == null )
			{
				m_moveAnimationController = graphicsObject.GetComponentInChildren<MoveAnimationController>();
				if( m_moveAnimationController != null ){
					m_moveAnimationController.SetAnimationSpeed( m_moveSpeedRatio );
					m_moveAnimationController.SetEnable(false);
				}
			}

			// エントリーしていなければスタートしません.
			if( IsEntry() == false ){
				return false;
			}

			// アニメーションを動かし始める.
			m_moveAnimationController.SetEnable(true);

			// アリーナ到着確認.
			GameLevelFlow pGameLevelFlow = ContraGameEngine.GetInstance().GetGameLevelFlow();
			// Both the player area and the background wall area must be initialized before 3D
			// positions can be computed.
			if( pGameLevelFlow.GetNowPlayer3DArea().IsInitialized() == false ||
				pGameLevelFlow.GetNowBackgroundWall3DArea().IsInitialized() == false  ){
				return false;
			}

			// アニメーションのルートを取得.
			m_moveGraphicsTransform = graphicsObject.transform.FindChild("sprite01");

			// リソース制御.
			ResourceManager pResourceManager = ContraGameEngine.GetInstance().GetResourceManager();

			// 使用コードをアセットに変更
			// assetBundleから取得.
			m_prefabData.prefabShadow = pResourceManager.Load( m_commonBundlePath.GetPath( "Prefab/Effect", "enemy_attack_shadow_3" ), null ) as GameObject;
			// The shadow is optional: if the prefab doesn't load or can't be instantiated, the
			// shadow task is not queued.
			if( m_prefabData.prefabShadow != null ){

				// ボディの子にする
				Vector3 posShadow = Vector3.zero;
				GetShadowGroundPosition( ref posShadow, 0.0f);

				// The spawn height is stored so Task_UpdateShadowPos can keep the shadow there
				// after it becomes a child of the moving sprite.
				m_shadowData.startPosY = posShadow.y;
				m_shadowData.shadow = Instantiate2D( m_prefabData.prefabShadow, posShadow );

				if( m_shadowData.shadow != null ){
					if( m_moveGraphicsTransform != null ){
						m_shadowData.shadow.transform.parent = m_moveGraphicsTransform;
					}

					m_taskManager.Add((int)TASK_TYPE.UPDATE_SHADOW_POS, Task_UpdateShadowPos);	// Y座標を更新.
				}
			}

			InitializeInfo3D(Info3D.AREA.FORWARD);

			// タスク追加.
			m_taskManager.Add((int)TASK_TYPE.MOVE,			Task_Move);		// 移動.

			m_taskManager.Add((int)TASK_TYPE.MOVE_MODE,		Task_MoveModeCheck);		// 移動モードチェック.
			// Speed scaling by remaining sensors is queued only when dynamic mode is on.
			if( m_dynamicSpeedMode == true ){
				m_taskManager.Add((int)TASK_TYPE.UPDATE_SPEED,	Task_UpdateSpeed);		// 速度更新.
			}
			// With a positive wait the move motion starts later from its own task; otherwise it
			// starts now. In both cases it plays only when a motion name is set.
			if( 0.0f < m_moveMotionStartWaitTime ){
				m_taskManager.Add((int)TASK_TYPE.CHECK_MOVE_START,	Task_StartMoveAnimation);// アニメーション開始.
			}else{
				if( string.IsNullOrEmpty( m_moveMotionName ) == false ){
					m_moveAnimationController.Play(m_moveMotionName, m_defaultAnimTimeRatio);
				}
			}

			m_taskManager.Add((int)TASK_TYPE.UPDATE_COLLISION,	Task_UpdateCollision);

			m_taskManager.Add((int)TASK_TYPE.HIT_CHECK,	StateTask_CheckHit);			// 当たり判定.

			// 初期化処理終了を設定.
			InitializeFinished();

			return true;
		}

		/// <summary>
		/// [Task]判定位置更新.
		/// </summary>
		private bool Task_UpdateCollision( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			var collObject = GetUnitCollisionObject();
			// Each frame the collision object copies the sprite's local position, so hits follow
			// the animated sprite rather than the root transform.
			collObject.transform.localPosition = m_moveGraphicsTransform.localPosition;
			return false;
		}

		/// <summary>
		/// [Task]シャドウ位置更新.
		/// </summary>
		private bool Task_UpdateShadowPos( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// シャドウの位置を自信のポジションで更新します.
			m_shadowData.shadow.transform.position = new Vector3
			(
				m_shadowData.shadow.transform.position.x,
				m_shadowData.startPosY,
				m_shadowData.shadow.transform.position.z
			);
 			return false;
		}

		/// <summary>
		/// [Task]移動.
		/// </summary>
		private bool Task_Move( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// 進行方向に進めます.
			Info3D pInfo3D = GetInfo3D();

			// 親の座標を使用します.
			Vector3 pos = pInfo3D.GetPosition( this.transform.position );

			// サイズが異なるエリアの比率を事前に算出して、２Ｄに戻します.
			UpdatePositionRatioZ3D(0.9f);	// 0.9で固定.

			// Position is read through Info3D from the current world position, and the Z ratio is
			// updated with a fixed 0.9. The result is mapped back to 2D, and only X and Y are
			// written, so the transform keeps its Z.
			Vector2 move = pInfo3D.GetPosition2D(pos);
			this.transform.position = new Vector3(move.x, move.y, this.transform.position.z);
			
			return true;
		}

		// ===========================================================

		/// <summary>
		/// [Task]開始待ち.
		/// </summary>
		private bool Task_StartMoveAnimation( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// 開始待ちが終わるまで処理しません.
			if( fExecSec < m_moveMotionStartWaitTime )
			{
				// fExecSec is compared against the wait, so with a wait of 1.5 the motion starts
				// on the first frame at or past 1.5 seconds.
				return false;
			}

			// 指定あればアニメーションを開始します.
			if( string.IsNullOrEmpty( m_moveMotionName ) == false ){
				// Unlike the immediate start at initialization, this passes 0 instead of
				// m_defaultAnimTimeRatio.
				m_moveAnimationController.Play(m_moveMotionName, 0.0f);
			}

			return true;
		}

		/// <summary>
		/// [Task]スピード更新処理.
		/// </summary>
		private bool Task_UpdateSpeed( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// 残りの数から早さを算出します.
			int nNowSensorNum = GetNowSensorNum();

			// まだ何も減っていなければ処理しません.
			if( nNowSensorNum <= 1 ){
				// With one sensor or none left the task ends, and the last speed it set stays in
				// place.
				return true;
			}

			int nSensorNum = GetAreaSensorMaxNum();

			// 最大速度から推移させます.
			float ratio = 1.0f + (m_dynamicSpeedRatio-1.0f) * (1.0f-(float)nNowSensorNum / (float)nSensorNum);
			// Speed rises linearly toward m_dynamicSpeedRatio as sensors are removed. With 6
			// maximum, 3 remaining and a ratio of 2, the multiplier is 1 + 1 × (1 − 0.5) = 1.5.
			m_moveAnimationController.SetAnimationSpeed( m_moveSpeedRatio * ratio );

			return false;
		}

		/// <summary>
		/// [Task]移動モードチェック.
		/// </summary>
		private bool Task_MoveModeCheck( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// 流れを逐次行うので、移動モードがなければ即、終了.
			if( m_composeAnim.Length <= 0 )
			{
				// An empty change list ends the task at once.
				return true;
			}

			// 最初に局所変数を初期化.
			if( nExecNum == 1 ){
				// The local data holds the index of the next m_composeAnim entry, starting at 0 on
				// the first run.
				m_taskManager.SetLocalData(tThis, 0);
			}

			int nAnimIndex = (int)m_taskManager.GetLocalData(tThis);
			if( m_composeAnim.Length <= nAnimIndex )
			{
				// Once every entry has been played, the task ends.
				return true;
			}
			AnimationChangeInfo pAnmChangeInfo = m_composeAnim[ nAnimIndex ];

			// 残りの数からアニメーションを算出
			int nNowSensorNum = GetNowSensorNum();
			int nSensorNum = GetAreaSensorMaxNum();
			float ratio = (float)nNowSensorNum / (float)nSensorNum;
			// With 4 maximum and 2 remaining the ratio is 0.5, so an entry whose changeRatio is
			// 0.5 fades in now. An entry with changeRatio 0 waits until one sensor remains. At
			// most one entry advances per frame.
			if( ratio <= pAnmChangeInfo.changeRatio ||
				( pAnmChangeInfo.changeRatio <= 0.0f && nNowSensorNum == 1 ))
			{
				// アニメーションを変更.
				float changeTime = 1.0f;
				// The fade length is fixed at 1 second here.
				m_moveAnimationController.PlayFade( pAnmChangeInfo.name, pAnmChangeInfo.layerIndex, 0.0f, changeTime );

				// 次のデータに移行.
				m_taskManager.SetLocalData(tThis, nAnimIndex+1);
			}

			return false;
		}

		/// <summary>
		/// [Task]当たり判定をチェック.
		/// </summary>
		private bool StateTask_CheckHit( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// 全部の当たり判定を取りたいけど、体についてる判定と、行われている判定を可視判定するために、
			// 一旦、バレットから取得してきます.
			// 個別のあたりでコライダーにあたり判定を作成して、それを貪って調べます.
			List<DamageCollision> damages = new List<DamageCollision>();
			// Only bullets owned by the player are gathered, and each one's EnemyDamageCollision
			// child is collected for the test.
			IList<GameUnit> bullets = ContraGameEngine.GetCommonWork().UnitContainer.GetTypeList(ContraType.UNIT_TYPE.BULLET);
			foreach( Bullet bullet in bullets )
			{
				if( bullet.IsPlayerOwner() == false ){
					continue;
				}

				EnemyDamageCollision damage = bullet.GetComponentInChildren<EnemyDamageCollision>();
				damages.Add( damage );
			}

			// 当たり判定を行う.
			Info3D pInfo3D = GetInfo3D();
			// The main body is tested against those damage shapes within the background wall area
			// rectangle.
			pInfo3D.ExecuteCollision(m_charaStatus.mainBody, damages, pInfo3D.GetBackgroundWallAreaRect(), 0.1f );

			return false;
		}
	}
}
