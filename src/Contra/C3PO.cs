using UnityEngine;
using System;

using GameDataTable;
using LORBERIA;

namespace Contra
{
	/*================================================*/
	/*! @class      C3PO
	 *  @brief      C3POクラス
	 */
	/*================================================*/
	public class C3PO : Enemy
	{
		private enum TASK_TYPE
		{
			INITIALIZE		,	//!< 初期化タスク
			STATE			,	//!< 状態タスク
			
			MAX_NUM			,
		};

		/// <summary>
		/// Holds prefab references that are never assigned here, so CreateTractor returns early
		/// unless prefabTractor is set.
		/// </summary>
		private class PrefabData
		{
			public GameObject		prefabTractor;		//!< けん玉
		};
		
		
		//!< ステータスデータ
		public class StatusData
		{
			public Vector3			characterDir = Vector3.right;
			public Vector3			endPosition  = Vector3.zero;
		};

		
		private Animator m_animationController;			//!< アニメーションコントロール

		private PrefabData			m_prefabData		= new PrefabData();	//!< プレファブデータ
		private TaskManager			m_taskManager		= new TaskManager( 10, 50 );


		/*================================================*/
		/*! @brief      コンストラクタ
		 *  @param[in]  なし
		 */
		/*================================================*/
		public C3PO() : base()
		{}
		
		
		/*================================================*/
		/*! @brief      Start in [public]
		 *  @param[in]  なし
		 */
		/*================================================*/
		protected override void Start()
		{
			// 初期化タスク設定
			m_taskManager.Add( (int)TASK_TYPE.INITIALIZE, Task_Initialize, null );
		}

		/*================================================*/
		/*! @brief      Update in [public]
		 *  @param[in]  なし
		 */
		/*================================================*/
		protected override void Update()
		{
			base.Update();

			// 初期化処理終了まで回る
			if( !m_taskManager.IsEmpty( (int)TASK_TYPE.INITIALIZE ) )
			{	
				m_taskManager.Execute( (int)TASK_TYPE.INITIALIZE ); 
				// Nothing else runs, not even the pause check, until initialization has finished.
				return;
			}
			
			if( IsPause() ){ return; }

			// タスク実行
			for( int type = (int)TASK_TYPE.INITIALIZE + 1; type < (int)TASK_TYPE.MAX_NUM; type++ )
			{
				m_taskManager.Execute( type );
			}
		}


		/*================================================*/
		/*! @brief      コンポーネントのセットアップ
		 *  @param[in]  なし
		 *  @retval     成功ならTRUE
		 */
		/*================================================*/
		protected override bool SetupComponent()
		{
			//' rigidbody追加
			if( gameObject.GetComponent<Rigidbody2D>() == null ){ gameObject.AddComponent<Rigidbody2D>();	}

			Rigidbody2D rigidbody = gameObject.GetComponent<Rigidbody2D>();
			if ( rigidbody != null ){ rigidbody.isKinematic = true;	}
			
			return true;
		}

		/*================================================*/
		/*! @brief      衝突イベント
		 *  @param[in]  colData	衝突情報
		 */
		/*================================================*/
		public override void OnUnitCollisionEnter2D( UnitCollisionData colData )
		{	
			// Only a player touching the trigger while the unit is still waiting starts the
			// appearance; later touches find no wait task and do nothing.
			if( colData.myUnitCol is TriggerCollision && 
				colData.hitUnitCol.GetMainUnitType() == ContraType.UNIT_TYPE.PLAYER  && 
				m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, StateTask_Wait ) )
			{
				// Category 1 is STATE; clearing it removes the endless wait task before the
				// appearance sequence is queued.
				m_taskManager.RemoveCategory( (int)TASK_TYPE.STATE );
				// 出現しタスク
				m_taskManager.Add( (int)TASK_TYPE.STATE, StateTask_Active, null );	
				// The tasks run one after another: appear, wait 0.5 seconds, then fade out over 1
				// second.
				m_taskManager.Add( (int)TASK_TYPE.STATE, Task_Wait, 0.5f );	
				m_taskManager.Add( (int)TASK_TYPE.STATE, StateTask_FadeOut, 1.0f );	
			}
		}
		
		/*================================================*/
		/*! @brief      構築
		 *  @param[in]  type		ユニットタイプ
		 */
		/*================================================*/
		protected override void Construct( ContraType.UNIT_TYPE type )
		{ 
			// When no unit type is given this unit counts as SUPPORT rather than as a default
			// enemy.
			if( type == ContraType.UNIT_TYPE.DEFAULT ){ type = ContraType.UNIT_TYPE.SUPPORT; }
			
			base.Construct( type );
		}
		
		#region Task

		/*================================================*/
		/*! @brief      初期化タスク
		 *  @param[in]  tThis		タスクの識別ID
		 *  @param[in]  nExecNum	実行回数、初回が1
		 *  @param[in]  fExecSec	実行開始秒
		 *  @param[in]  tParam		特別なパラメータ
		 *  @retval     成功ならTRUE
		 */
		/*================================================*/
		private bool Task_Initialize( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// プレイヤー
			Player player = ContraGameEngine.GetCommonWork().Player;
			// Initialization waits until the player exists and has finished initializing, since
			// the appearance reads the player.
			if( player == null || !player.IsInitialized() ){ return false; }
					
			// コンポーネント設定
			SetupComponent();
			
			if( m_setGroundPos ){ SetGroundPosition(); }
			
			GameObject obj = GetUnitGraphics2DObject();
			m_animationController = obj.GetComponent<Animator>();
				 
			GameObject col = GetUnitCollisionObject();
			// 当たり判定書き換え
			FootCollision footCol	= col.GetComponentInChildren<FootCollision>();
			if( footCol != null )
			{
				// The foot collider becomes a trigger so it no longer blocks other bodies
				// physically.
				footCol.GetComponent<Collider2D>().isTrigger = true;
			}
			
			// 待機タスク
			m_taskManager.Add( (int)TASK_TYPE.STATE, StateTask_Wait, null );
			
			// 初期化完了
			InitializeFinished();
			return true;
		}
		
		/*================================================*/
		/*! @brief      けん玉生成
		 */
		/*================================================*/
		private void CreateTractor()
		{
			if( m_prefabData.prefabTractor == null ){ return; }


			// 生成位置を取得。
			Camera gameCamera			= ContraGameEngine.GetInstance().GetGameCamera();
			float randomXScal			= UnityEngine.Random.Range( 0.0f, 1.0f );
			float beyondOffsetHeight	= 1.5f;
			// A viewport y of 1.5 is half a screen height above the top edge, so the object spawns
			// out of view at a random x across the screen.
			Vector3 beyondPos        	= gameCamera.ViewportToWorldPoint( new Vector3( randomXScal, beyondOffsetHeight, 0.0f ) );
			Vector3 tractorCreatePos 	= beyondPos;	
			
			// けん玉
			GameObject obj = Instantiate2D( m_prefabData.prefabTractor, tractorCreatePos );
			Tractor tractor = obj.GetComponent<Tractor>();
			// A spawned object without a Tractor component is destroyed instead of being left in
			// the scene.
			if( tractor == null )
			{
				Destroy( obj );
				return;
			}
			
			tractor.SetTargetObject( this );
		}

		/*================================================*/
		/*! @brief      待機
		 *  @param[in]  tThis		タスクの識別ID
		 *  @param[in]  nExecNum	実行回数、初回が1
		 *  @param[in]  fExecSec	実行開始秒
		 *  @param[in]  tParam		特別なパラメータ
		 *  @retval     成功ならTRUE
		 */
		/*================================================*/
		private bool StateTask_Wait( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// It never completes, so it holds the state slot until a player touch removes it.
			return false;
		}
		
		/*================================================*/
		/*! @brief      出現
		 *  @param[in]  tThis		タスクの識別ID
		 *  @param[in]  nExecNum	実行回数、初回が1
		 *  @param[in]  fExecSec	実行開始秒
		 *  @param[in]  tParam		特別なパラメータ
		 *  @retval     成功ならTRUE
		 */
		/*================================================*/
		private bool StateTask_Active( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// プレイヤー取得
			Player player = ContraGameEngine.GetCommonWork().Player;
			
			// プレイヤースコア加算
			player.SetScore( m_score, 0, true, true );
			
			// アイテムドロップ
			Item item = DropItem( true );
            if( item != null )
			{
				float throwSpeedY = 300.0f;
				item.GetComponent<Rigidbody2D>().AddForce( Vector2.up * throwSpeedY );
			}
			
			// サウンドエンジン取得
			SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
			
			soundEngine.Play( SoundDefine.LabelString.CT_SE_3PO, 0 );

			if( m_animationController != null ){ m_animationController.Play( "c3_02_reaction" ); }

			return true;
		}
		
		/*================================================*/
		/*! @brief      フェードアウト
		 *  @param[in]  tThis		タスクの識別ID
		 *  @param[in]  nExecNum	実行回数、初回が1
		 *  @param[in]  fExecSec	実行開始秒
		 *  @param[in]  tParam		特別なパラメータ
		 *  @retval     成功ならTRUE
		 */
		/*================================================*/
		private bool StateTask_FadeOut( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// フェードエフェクト開始
			if( nExecNum == 1 )
			{
				SystemEffect.StartFadeEffect( gameObject, FadeEffect.FADE_TYPE.FADE_OUT, 1.0f );
				// The fade starts on the first run; later runs poll until the fade effect has
				// finished.
				return false;
			}

			// フェードエフェクト終了
			if( SystemEffect.IsEffect<FadeEffect>( gameObject ) ){ return false; }
			
			// デストロイ
			m_taskManager.Add( (int)TASK_TYPE.STATE, StateTask_Remove, null );
			return true;
		}
		
		/*================================================*/
		/*! @brief      待つ
		 *  @param[in]  tThis		タスクの識別ID
		 *  @param[in]  nExecNum	実行回数、初回が1
		 *  @param[in]  fExecSec	実行開始秒
		 *  @param[in]  tParam		特別なパラメータ
		 *  @retval     成功ならTRUE
		 */
		/*================================================*/
		private bool Task_Wait( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			float		waitTime		= (float)tParam;
			
			// tParam must be a boxed float; fExecSec counts from when this task started, so 0.5
			// waits half a second.
			if( fExecSec < waitTime ){ return false; }

			return true;
		}

		/*================================================*/
		/*! @brief      退場
		 *  @param[in]  tThis		タスクの識別ID
		 *  @param[in]  nExecNum	実行回数、初回が1
		 *  @param[in]  fExecSec	実行開始秒
		 *  @param[in]  tParam		特別なパラメータ
		 *  @retval     成功ならTRUE
		 */
		/*================================================*/
		private bool StateTask_Remove( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			Destroy(gameObject);
			return true;
		}
		
		#endregion

	};
}
