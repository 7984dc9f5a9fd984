/*
 * Barricade enemy that waits for its guard units to initialize, takes hits through its body
 * collision, and on death plays a crash animation before removing itself. Start queues an
 * initialize task, and Update runs every task category each frame, so the initialize task and,
 * after death, the finish task are both driven from there. The collision handler acts only after
 * initialization has finished. When hit points reach zero, it queues the finish task, can kill the
 * guard units and adds score. Guard body collisions are switched off at setup and switched back on
 * at the end only when the guards were not killed.
 */
using UnityEngine;

using GameDataTable;
using LORBERIA;

namespace Contra
{
	/*================================================*/
	/*! @class      Barricade
	 *  @brief      バリケード
	 */
	/*================================================*/
	public class Barricade : Enemy
	{
		private enum TASK_TYPE
		{
			INITIALIZE,				    //!< 初期化
			FINISH_ANIMATION,			//!< 終了アニメ
			/// <summary>
			/// Count of categories; Update executes each category from 0 up to this bound.
			/// </summary>
			MAX_NUM,
		};
		
		[SerializeField] private GameUnit[]			m_guardUnitList;		//!< ガードユニットリスト
		/// <summary>
		/// When true, the guard units die with the barricade; when false, their body collisions are
		/// re-enabled after the crash animation instead.
		/// </summary>
		[SerializeField] private bool				m_guardUnitKill = true;	//!< 同時にガードユニットもキルするか
		private 			Animator				m_animator;				//!< アニメーター
		private 			TaskManager				m_taskManager = new TaskManager( 10, 50 );


		/*================================================*/
		/*! コンストラクタ
		 * */
		/*================================================*/
		public Barricade() : base()
		{
		}
		
		
		/*================================================*/
		/*! @brief      Start
		*
		*   これはStartアクション関数です。
		*   このオブジェクトが生成された直後の最初のフレーム実行フェーズで呼び出されます。
		*
		*/
		/*================================================*/
		protected override void Start()
		{
			base.Start();	
			
			// タスク初期化
			m_taskManager.Add( (int)TASK_TYPE.INITIALIZE, Task_Initialize, null );
		}

		/*================================================*/
		/*! @brief      Update
		*
		*   これはアップデートのアクション関数です。
		*   投稿実行フェーズでの、毎フレームごとの呼び出しプロセスの1つです。
		*
		*/
		/*================================================*/
		protected override void Update()
		{
			base.Update();
			
			for( int type = 0; type < (int)TASK_TYPE.MAX_NUM; type++ )
			{
				m_taskManager.Execute( type );
			}
		}
		
		/*================================================*/
		/*! @brief      衝突イベント
		 *  @param[in]  colData	衝突情報
		 */
		/*================================================*/
		public override void OnUnitCollisionEnter2D( UnitCollisionData colData )
		{	
			// Hits are ignored until Task_Initialize has called InitializeFinished, so the
			// animator lookup and the guard setup have already run.
			if( !IsInitialized() ){ return; }

			if( colData.myUnitCol is BodyCollision && colData.hitUnitCol is DamageCollision )
			{
				BodyCollision  bodyCol = (BodyCollision)colData.myUnitCol;
				DamageCollision  hitCol = (DamageCollision)colData.hitUnitCol;

				// ダメージ計算
				int damage = hitCol.GetDamage();

				// Turns off the hitting collision's damage once its value has been read, so this
				// hit is applied here once.
				hitCol.SetDamageEnable( false );
				
				bodyCol.Damage( damage );
				
				// 攻撃エフェクト
				SystemEffect.StartFlashEffect( gameObject, new Color( 1.0f, 0.25f, 0.0f ), 0.7f, 1, 0.05f );

				// Hit points are read after Damage, so this value decides the death branch below.
				int hp = bodyCol.GetHitPoint();

				// ダメージゲージ更新
				if( m_animator != null ){ m_animator.SetFloat( "HitPointPercent", bodyCol.GetHitPointPercent() * 100.0f ); }

				// 死亡
				if( hp <= 0 )
				{
					// アニメーション再生
					m_animator.Play( "stage1_barricade_crash" );
				
					// 死亡設定
					m_taskManager.AddNext( (int)TASK_TYPE.FINISH_ANIMATION, Task_Finish );
					
					// あたり判定消去
					bodyCol.SetCollisionEnable( false );
				
					// サウンド情報取得
					BodyCollision.Sound		bcSound = bodyCol.GetSoundInfo();

					// サウンドエンジン取得
					SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();

					// 破壊サウンド
					soundEngine.Play( bcSound.destroy, 0.0f );
					
					// 加算スコア清算
					int addScore = 0;
					
					// Each guard that is a Character is killed, and score is taken only from
					// guards that are also Enemy.
					if( m_guardUnitKill )
					{
						// ガードユニットを殺す
						foreach( GameUnit gameUnit in m_guardUnitList )
						{
							if( gameUnit is Character )
							{
								Character character = (Character)gameUnit;
								
								character.ControlKill( false );
								
								// 加点処理
								if( character is Enemy )
								{
									Enemy enemy = (Enemy)character;
									addScore = enemy.GetScore();
								}
							}
						}
					}
					
					// 止めをさした武器を保存
					if( hitCol is EnemyCriticalDamageCollision ){ m_commonStatus.criticalDmgHash = hitCol.GetHashCode(); }

					// Guard score is added to this barricade's own m_score before AddScore reports
					// it.
					m_score += addScore;
					AddScore( true );
				}
			}
		}
		

		#region Setup Function

		/*================================================*/
		/*! @brief      コンポーネント設定
		 *  @param[in]  なし
		 *  @retval     成功ならTRUE
		 */
		/*================================================*/
		protected override bool SetupComponent( ) 
		{
			// 処理返却
			base.SetupComponent();

			return true;
		}

		#endregion
		

		#region work function

		/*================================================*/
		/*! @brief      ガードユニットの当たり判定のオンオフ
		 *  @param[in]  enable	ON->TRUE / OFF->FALSE
		 */
		/*================================================*/
		private void SetGuardUnitBodyEnable( bool enable )
		{

			// With no list there is nothing to toggle, and null entries are skipped below.
			if( m_guardUnitList == null ){ return; }
			foreach( GameUnit gameUnit in m_guardUnitList )
			{
				if( gameUnit == null ){ continue; }
				
				GameObject obj = gameUnit.GetUnitCollisionObject( );
				
				// Every BodyCollision under each guard's collision object is toggled, including
				// nested children.
				BodyCollision[] bodyCols = obj.GetComponentsInChildren<BodyCollision>();
				
				foreach( BodyCollision bodyCol in bodyCols )
				{
					bodyCol.SetCollisionEnable( enable );
				}
			}
		}


		/*================================================*/
		/*! @brief      ガードユニットの初期化確認
		 *  @param[in]  なし
		 *  @retval     成功ならTRUE
		 */
		/*================================================*/
		private bool IsGuardUnitInitialized( )
		{	
			// A null list or null entries count as ready, so only a non-null guard that is not yet
			// initialized holds setup back.
			if( m_guardUnitList == null ){ return true; }
			
			foreach( GameUnit gameUnit in m_guardUnitList )
			{
				if( gameUnit == null ){ continue; }
				
				if( !gameUnit.IsInitialized() ){ return false; }
			}
			
			return true;
		}
		
		#endregion

		#region Task
		
		/// <summary>
		/// Returns false, so it stays queued, until the engine exists, at least one earlier run has
		/// passed and every guard is initialized. It then sets up components, turns the guard
		/// bodies off, starts the normal animation if an Animator is found, and finishes
		/// initialization.
		/// </summary>
		private bool Task_Initialize( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// エンジン
			if( ContraGameEngine.GetInstance() == null ){ return false; }

			// 初回は待つ
			if( nExecNum == 1 ){ return false; }

			// ガード確認
			if( !IsGuardUnitInitialized() ){ return false; }

			// コンポーネントセットアップ
			SetupComponent();
		
			// ガードユニットの当たり判定オフ
			SetGuardUnitBodyEnable( false );
		
			// アニメーター取得
			GameObject obj = GetUnitGraphics2DObject();
			
			if( obj != null )
			{
				m_animator = obj.GetComponent<Animator>();
				
				if( m_animator != null ){ m_animator.Play( "stage1_barricade_normal" ); }
			}

			// 初期化完了
			InitializeFinished();
			
			return true;
		}

		/// <summary>
		/// Polls layer 0 of the animator until normalizedTime reaches 1, the end of the crash clip.
		/// Only then does it restore guard bodies when the guards were not killed, and destroy the
		/// barricade.
		/// </summary>
		private bool Task_Finish( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// アニメーション終了確認
			if( m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f ){ return false; }

			// ガードユニットの当たり判定オン
			if( !m_guardUnitKill ){ SetGuardUnitBodyEnable( true ); }
			
			// 自分を消す
			Destroy(gameObject);
			return true;
		}

		#endregion
	}	
}
