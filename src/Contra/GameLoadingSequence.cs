/*
 * Drives the loading screen between choosing a level and starting play. OnInitialize queues seven
 * tasks under the single SYSTEM list of a TaskManager, and OnUpdate executes that list on each
 * update. The tasks show the loading UI, cache item and bullet resources, load the next level pack
 * asynchronously, reserve pooled prefabs for the current stage, preload a UI prefab, force a
 * garbage collection and then fade out into GameSequence. The waiting tasks start their work when
 * nExecNum is 1 and return false. On later calls they return true only once their load has
 * finished. m_isFinished links the last task to the loading-UI callback.
 */
using System;
using UnityEngine;
using LORBERIA;
using Contra;


namespace Contra
{
	/// <summary>
	/// A ContraSequenceBase whose work is all done by queued tasks; apart from OnInitialize and
	/// OnUpdate, its lifecycle overrides are empty.
	/// </summary>
	public class GameLoadingSequence
		: ContraSequenceBase
	{
		/// <summary>
		/// One row of the prefab pool table built in Task_PrefabPoolLoad.
		/// </summary>
		public class PoolInfo
		{
			/// <summary>
			/// Stage the row belongs to; 0 means the row is reserved on every stage, and any other
			/// value means it is reserved only when it equals the current stage number.
			/// </summary>
			public int stageNumber;
			/// <summary>
			/// Resource path handed to ResourceManager.Load; the loaded object is used only if it
			/// is a GameObject.
			/// </summary>
			public string path;
			/// <summary>
			/// Instance count passed to PrefabPool.ReserveAsync for this prefab.
			/// </summary>
			public int num;
		};

#region Member-variables


		/// <summary>
		/// Indices of the task lists in m_taskManager; every task goes into SYSTEM (index 0), and
		/// MAX_NUM is the number of lists that OnUpdate walks.
		/// </summary>
		private enum TASK_TYPE
		{
			SYSTEM,

			MAX_NUM,
		};


		/// <summary>
		/// Stays false until Task_NextSequence runs. The loading-UI callback registered in
		/// Task_StartLoading returns this value, so that callback reports true only once the final
		/// task has been reached.
		/// </summary>
		private bool				m_isFinished;

		/// <summary>
		/// Holds the queued loading tasks and the per-task local data that Task_LevelLoad uses as
		/// its completion flag.
		/// </summary>
		private TaskManager			m_taskManager = new TaskManager(10, 50);
#endregion Member-variables



#region Constructor/Destructor
		/// <summary>
		/// Builds the sequence with a null parameter for the base class.
		/// </summary>
		public GameLoadingSequence()
			: base( null )
		{
		}

		/// <summary>
		/// Passes tParam straight to ContraSequenceBase; this class never reads it.
		/// </summary>
		public GameLoadingSequence(object tParam)
			: base( tParam )
		{
		}
#endregion Constructor/Destructor



#region Public-methods
		/// <summary>
		/// All seven tasks go into the SYSTEM list in the order shown. Task_NextSequence is added
		/// last because it ends the loading by setting m_isFinished and starting the fade-out.
		/// </summary>
		public override void OnInitialize(Sequence tPreSeq)
		{
			this.m_taskManager.Add((int)TASK_TYPE.SYSTEM, this.Task_StartLoading, null);
			this.m_taskManager.Add((int)TASK_TYPE.SYSTEM, this.Task_ResourceLoad, null);
			this.m_taskManager.Add((int)TASK_TYPE.SYSTEM, this.Task_LevelLoad, null);
			this.m_taskManager.Add((int)TASK_TYPE.SYSTEM, this.Task_PrefabPoolLoad, null);
			this.m_taskManager.Add((int)TASK_TYPE.SYSTEM, this.Task_UIPrefabPreload, null);
			this.m_taskManager.Add((int)TASK_TYPE.SYSTEM, this.Task_GC, null);
			this.m_taskManager.Add((int)TASK_TYPE.SYSTEM, this.Task_NextSequence, null);
		}


		public override void OnUpdate()
		{

			// MAX_NUM is 1, so the loop makes one Execute call, for list 0 (SYSTEM), on each
			// update; a new TASK_TYPE value placed before MAX_NUM would be executed here too.
			int taskListNum = (int)TASK_TYPE.MAX_NUM;

			for( int i = 0; i < taskListNum; i++ ){
				this.m_taskManager.Execute( i, true );
			}

		}


		/// <summary>
		/// This override and the ones below it are empty; the sequence does no work beyond
		/// OnUpdate, and OnTerminate releases nothing.
		/// </summary>
		public override void OnParallelUpdate()
		{
		}


		public override void OnGUI()
		{
		}


		public override void OnParallelOnGUI()
		{
		}


		public override void OnTerminate()
		{
		}


		public override void OnSleep(Sequence tChildSeq)
		{
		}


		public override void OnReturn(Sequence tChildSeq)
		{
		}


		public override void OnMessage(System.Object tMes)
		{
		}
#endregion Public-methods




#region Private-methods
		/// <summary>
		/// Replaces the current sequence with a new GameSequence through the engine's sequence
		/// manager; it is called only from the fade-out callback in Task_NextSequence.
		/// </summary>
		void GotoGameSequence()
		{
			ContraGameEngine ge = ContraGameEngine.GetCommonWork().GameEngine;
			ge.GetSequenceManager().Change(new GameSequence());
		}





		/// <summary>
		/// Starts the loading UI and finishes on its first call by returning true. Each time the
		/// callback given to StartLoadingAction runs, it sets the UI's Canvas to a plane distance
		/// of 0.9 and sorting order 21, then returns m_isFinished, which becomes true only in
		/// Task_NextSequence.
		/// </summary>
		private bool Task_StartLoading(TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam)
		{
			ContraGameEngine ge = ContraGameEngine.GetInstance();
			ge.GetUIController().StartLoadingAction((ui)=>{
				Canvas canvas = ui.GetComponent<Canvas>();
				canvas.planeDistance = 0.9f;
				canvas.sortingOrder = 21;
				return m_isFinished;
			});

			return true;
		}

		/// <summary>
		/// On the first call it caches item and bullet resources and returns false. Later calls
		/// return false while the resource manager's IsLoaded(null) is false, and return true once
		/// it is true.
		/// </summary>
		private bool Task_ResourceLoad(TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam)
		{
			ResourceManager resourceManager = ContraGameEngine.GetInstance().GetResourceManager();

			// The code treats an nExecNum above 1 as a later call, after the caching step has
			// already been started.
			if( nExecNum > 1 ) {
				
				// ロード完了待機
				if( !resourceManager.IsLoaded(null) ){
					// ロード中
					return false;
				}

				return true;
			}

			// アイテムのキャッシュ
			Item.CacheResource();
			Bullet.CacheResource();

			// Returning false right after starting the caching leaves completion to be reported
			// only from the nExecNum > 1 branch.
			return false;
		}

		/// <summary>
		/// Loads the next level pack asynchronously. The first call starts LoadLevelPackAsync for
		/// the file name from GameLevelFlow.GetNextLevelFileName and returns false. Later calls
		/// return true only after the success callback has stored true as this task's local data.
		/// </summary>
		private bool Task_LevelLoad(TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam)
		{

			// The task's local data stays null until the success callback sets it, so null means
			// the load is still running or has failed.
			if( nExecNum > 1 ) {

				// 処理完了待機
				if( this.m_taskManager.GetLocalData(tThis) == null ){
					// ロード中
					return false;
				}

				return true;
			}


			ContraGameEngine ge = ContraGameEngine.GetCommonWork().GameEngine;
			ResourceManager resourceManager = ge.GetResourceManager();
			GameLevelFlow gameLevelFlow = ge.GetGameLevelFlow();
			string levelFilePath = gameLevelFlow.GetNextLevelFileName();
			

			// ステージファイル先読み
			LevelPlayer player = new LevelPlayer();
			// The LevelPlayer created above is passed only to the loader; this method does not
			// store it.
			LevelPlayer.LoadLevelPackAsync(
				player,
				levelFilePath,
				resourceManager, 
				null,
				(isError)=>{
					// On error the local data is never set, so this task keeps returning false. An
					// error is reported with the STAGE_LOAD_FAILED code, and the sequence changes
					// to TitleSequence only when the engine reports itself enabled.
					if( isError ){
						
						ContraGameEngine eng = ContraGameEngine.GetInstance();

						// エラーダイアログ出力
						eng.CallbackError( ContraError.GAME.STAGE_LOAD_FAILED.ToString() );

						// タイトルに戻る
						if( eng.GetEnable() ){
							eng.GetSequenceManager().Change(new TitleSequence());
						}

						return;
					}

					// Marks the task as done; the next call with nExecNum > 1 sees non-null data
					// and returns true.
					this.m_taskManager.SetLocalData(tThis,true);
				}, 
				false);

			return false;
		}

		/// <summary>
		/// Reserves pooled prefab instances for the stage about to be played. The first call walks
		/// the table, loads each matching prefab through ResourceManager, asks PrefabPool to
		/// reserve num instances asynchronously, and returns false. Later calls return true once
		/// PrefabPool.IsReserveEmpty reports that no reservations are pending.
		/// </summary>
		private bool Task_PrefabPoolLoad(TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam)
		{
			
			if( nExecNum > 1 ) {
				
				// ロード完了待機
				if( !PrefabPool.IsReserveEmpty() ){
					// ロード中
					return false;
				}
				
				return true;
			}
			
			ContraGameEngine ge = ContraGameEngine.GetCommonWork().GameEngine;
			GameLevelFlow gameLevelFlow = ge.GetGameLevelFlow();
			ResourceManager resourceManager = ge.GetResourceManager();
			// The stage number comes from the level player's "StageNumber" integer, with the level
			// flow's own stage number as the fallback value.
			int curStageNumber = gameLevelFlow.GetLevelPlayer().GetInteger("StageNumber",gameLevelFlow.GetStageNumber());

			// Rows are grouped by stage in comments, but only the stageNumber field decides
			// whether a row is used. The cannon_focus row sits among the common rows yet carries
			// stage 2, and several paths appear under stages 1, 2 and 4 with their own counts. Row
			// order sets only the order of the Load and ReserveAsync calls.
			GameLoadingSequence.PoolInfo[] poolInfoList = new GameLoadingSequence.PoolInfo[]{

				// プレハブ追加


				
				// Common
				new GameLoadingSequence.PoolInfo(){
					// Stage 0 rows are reserved whatever stage is loaded.
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/effect_hit01",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/effect_hit02",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/effect_hit03",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/effect_hit04",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/effect_blust01",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/effect_blust02",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/effect_blust03",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/enemy_bullet",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/enemy_bullet_middle",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/enemy_bullet_large",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/enemy_grenade",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/enemy_item01",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/enemy_item02",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/enemy_item03",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/player_heal",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/player_machinegun",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/player_spreadgun",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=2,
					path="AssetBundle/Common/Prefab/Effect/cannon_focus",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/R2D2",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/damage_smoke01",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/wound_a",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/wound_b",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/wound_c",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/wound_d",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/wound_e",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/wound_f",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/player_bullet_1",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/player_bullet_laser_1",
					num=20,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/player_bullet_laser_2",
					num=20,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/player_bullet_spread_1",
					num=20,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=0,
					path="AssetBundle/Common/Prefab/Effect/player_bullet_spread_2",
					num=20,
				},

				// Endor
				new GameLoadingSequence.PoolInfo(){
					stageNumber=1,
					path="AssetBundle/Endor/Prefab/StormTrooper",
					num=10,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=1,
					path="AssetBundle/Endor/Prefab/StormTrooperBaseNoFall",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=1,
					path="AssetBundle/Endor/Prefab/StormTrooperFalldown",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=1,
					path="AssetBundle/Endor/Prefab/StormTrooperItemH",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=1,
					path="AssetBundle/Endor/Prefab/StormTrooperItemM",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=1,
					path="AssetBundle/Endor/Prefab/StormTrooperItemS",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=1,
					path="AssetBundle/Endor/Prefab/StormTrooperNoFall",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=1,
					path="AssetBundle/Endor/Prefab/StormTrooperNoMove",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=1,
					path="AssetBundle/Endor/Prefab/StormTrooperNoShot",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=1,
					path="AssetBundle/BaseTower/Prefab/Soldier_NoFall_ItemMS",
					num=5,
				},

				// Endor
				new GameLoadingSequence.PoolInfo(){
					stageNumber=2,
					path="AssetBundle/Endor/Prefab/StormTrooper",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=2,
					path="AssetBundle/Endor/Prefab/StormTrooperBaseNoFall",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=2,
					path="AssetBundle/Endor/Prefab/StormTrooperFalldown",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=2,
					path="AssetBundle/Endor/Prefab/StormTrooperGrenade",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=2,
					path="AssetBundle/Endor/Prefab/StormTrooperHouseItemNoFall",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=2,
					path="AssetBundle/Endor/Prefab/StormTrooperHouseNoFall",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=2,
					path="AssetBundle/Endor/Prefab/StormTrooperHouseNoMove",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=2,
					path="AssetBundle/Endor/Prefab/StormTrooperHouseNoShot",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=2,
					path="AssetBundle/Endor/Prefab/StormTrooperItemH",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=2,
					path="AssetBundle/Endor/Prefab/StormTrooperItemM",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=2,
					path="AssetBundle/Endor/Prefab/StormTrooperItemS",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=2,
					path="AssetBundle/Endor/Prefab/StormTrooperNoFall",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=2,
					path="AssetBundle/Endor/Prefab/StormTrooperNoMove",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=2,
					path="AssetBundle/Endor/Prefab/StormTrooperNoShot",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=2,
					path="AssetBundle/Endor/Prefab/ATST_2boss",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=2,
					path="AssetBundle/Endor/Prefab/ATST_2boss_HARD",
					num=1,
				},



				// Base3D
				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Base3D/Prefab/StormTrooper3D",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Base3D/Prefab/StormTrooper3D_Fall",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Base3D/Prefab/StormTrooper3D_Fall_NoMove",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Base3D/Prefab/StormTrooper3D_ItemMS",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Base3D/Prefab/soldier3D",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Base3D/Prefab/Soldier3D_ItemH",
					num=1,
				},


				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Base3D/Prefab/Base3D_mine01",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Base3D/Prefab/Base3D_sensor01",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Base3D/Prefab/Base3D_sensor03",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Base3D/Prefab/Base3D_cannon01",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Base3D/Prefab/Base3D_cannon01_hard",
					num=1,
				},


				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Common/Prefab/Effect/player_bullet_3D_1",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Common/Prefab/Effect/player_bullet_laser_3D_1",
					num=20,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Common/Prefab/Effect/player_bullet_laser_3D_2",
					num=20,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Common/Prefab/Effect/player_bullet_spread_3D_1",
					num=20,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Common/Prefab/Effect/player_bullet_spread_3D_2",
					num=20,
				},

				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Common/Prefab/Effect/enemy_bullet_3D",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Common/Prefab/Effect/enemy_bullet_large_3D",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Common/Prefab/Effect/enemy_grenade_3D",
					num=5,
				},

				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Common/Prefab/Effect/effect_shadow01",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Common/Prefab/Effect/enemy_attack_shadow_1",
					num=20,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Common/Prefab/Effect/enemy_attack_shadow_2",
					num=10,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=3,
					path="AssetBundle/Common/Prefab/Effect/enemy_attack_shadow_3",
					num=10,
				},


				// BaseTower
				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/Endor/Prefab/StormTrooper",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/Endor/Prefab/StormTrooperBaseNoFall",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/Endor/Prefab/StormTrooperFalldown",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/Endor/Prefab/StormTrooperGrenade",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/Endor/Prefab/StormTrooperHouseItemNoFall",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/Endor/Prefab/StormTrooperHouseNoFall",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/Endor/Prefab/StormTrooperHouseNoMove",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/Endor/Prefab/StormTrooperHouseNoShot",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/Endor/Prefab/StormTrooperItemH",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/Endor/Prefab/StormTrooperItemM",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/Endor/Prefab/StormTrooperItemS",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/Endor/Prefab/StormTrooperNoFall",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/Endor/Prefab/StormTrooperNoMove",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/Endor/Prefab/StormTrooperNoShot",
					num=5,
				},

				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/BaseTower/Prefab/Soldier",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/BaseTower/Prefab/Soldier_BaseNoFall",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/BaseTower/Prefab/Soldier_Falldown_NoFall",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/BaseTower/Prefab/Soldier_NoFall",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/BaseTower/Prefab/Soldier_NoFall_ItemMS",
					num=1,
				},


				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/Endor/Prefab/ATST_4boss",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/Endor/Prefab/ATST_4boss_HARD",
					num=1,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/Common/Prefab/Effect/background_cannon_bullet2",
					num=5,
				},
				new GameLoadingSequence.PoolInfo(){
					stageNumber=4,
					path="AssetBundle/Common/Prefab/Effect/background_cannon_bullet",
					num=5,
				},

				// プレハブ追加
			};
			
			foreach(GameLoadingSequence.PoolInfo poolInfo in poolInfoList) {
				// Example: with curStageNumber 3, rows for stages 0 and 3 pass, and rows for 1, 2
				// or 4 are skipped. With curStageNumber 0, only stage 0 rows pass. A path listed
				// under several stages is therefore reserved once, with the count from the
				// matching row.
				if( poolInfo.stageNumber != 0 && poolInfo.stageNumber != curStageNumber ){
					continue;
				}
				
				// The as cast yields null when the loaded object is not a GameObject.
				GameObject prefab = resourceManager.Load( poolInfo.path,typeof(GameObject),null) as GameObject;
				
				PrefabPool.ReserveAsync( prefab, poolInfo.num );
			}

			// Returns false after queuing the reservations, so the wait in the nExecNum > 1 branch
			// decides completion.
			return false;
		}

		/// <summary>
		/// Asks the UI controller to preload the prefab built from the "AssetBundle/UI" base, the
		/// "Prefab" folder and the name "UI.Continue". It finishes on its first call without
		/// waiting for that preload.
		/// </summary>
		private bool Task_UIPrefabPreload(TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam)
		{
			ContraGameEngine ge = ContraGameEngine.GetInstance();
			ContraUIController ui = ge.GetUIController();
			PathFactory factory = new PathFactory("AssetBundle/UI");

			ui.Preload(factory.GetPath("Prefab", "UI.Continue"));
			return true;
		}

		/// <summary>
		/// Forces a full garbage collection after the loading steps and returns true on the first
		/// call; it is queued just before Task_NextSequence.
		/// </summary>
		private bool Task_GC(TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam)
		{
			System.GC.Collect();
			return true;
		}

		/// <summary>
		/// Ends the loading. Setting m_isFinished lets the loading-UI callback from
		/// Task_StartLoading return true, and StartFadeOut with 0.2f calls GotoGameSequence from
		/// its completion callback. Returns true on the first call.
		/// </summary>
		private bool Task_NextSequence(TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam)
		{
			this.m_isFinished = true;

			StartFadeOut(0.2f,()=>{
				this.GotoGameSequence();
			});

			return true;
		}
#endregion Private-methods
	}

}
