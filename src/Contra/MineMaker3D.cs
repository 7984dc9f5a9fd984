/*
 * Spawns up to six mine objects in a row along the bottom edge of the current background wall
 * area, then waits until all of them are gone and kills itself. Update runs the initialization
 * task alone every frame until its category is empty, then, unless paused, runs the STATE and
 * CHECK_DIE categories in enum order. The spawned mines are kept in m_mines. ControlKill uses that
 * list to take the mines down together with this object, and the idle state uses it to see when
 * none are left.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using LORBERIA;

namespace Contra
{
	public class MineMaker3D : Enemy
	{
		/// <summary>
		/// タスクタイプ.
		/// </summary>
		private enum TASK_TYPE
		{
			INITIALIZE,		// 初期化.
			STATE,			// ステート処理.
			CHECK_DIE,		// 死亡チェック.
			MAX_NUM,		// タイプ数.
		};
		/// <summary>
		/// 使用プレハブ.
		/// </summary>
		[System.Serializable]
		public class PrefabData
		{
			public GameObject minePrefab = null;
		};

		public PrefabData m_prefabData = new PrefabData();

		// 設置するかどうか.
		public bool mine1 = true;
		public bool mine2 = true;
		public bool mine3 = true;
		public bool mine4 = true;
		public bool mine5 = true;
		public bool mine6 = true;

		// タスクマネージャ.
		private TaskManager m_taskManager = new TaskManager(10, 50);

		// マイン一覧.
		private List<GameObject> m_mines = new List<GameObject>();	

		// Use this for initialization.
		protected override void Start ()
		{
			base.Start();

			m_taskManager.Add((int)TASK_TYPE.INITIALIZE, Task_Initialize);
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

			for( int i = (int)TASK_TYPE.STATE; i < (int)TASK_TYPE.MAX_NUM; i++ )
			{
				m_taskManager.Execute(i);
			}
		}

		// 配置したマインも一緒に破壊.
		public override void ControlKill(bool getScore = true)
		{
			// Each mine still alive is killed through its Enemy component with the same score
			// flag, and only then is this object killed itself.
			foreach (var mine in m_mines){
				if( mine != null ){
					var enemy = mine.GetComponent<Enemy>();
					if( enemy != null ){
						enemy.ControlKill(getScore);
					}
				}
			}
			base.ControlKill(getScore);
		}

		/// <summary>
		/// [Task]初期化.
		/// </summary>
		private bool Task_Initialize( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// 初期化は描画より前たのでここから出ます.
			if( ContraGameEngine.GetInstance() == null ){
				return false;
			}

			GameLevelFlow pGameLevelFlow = ContraGameEngine.GetInstance().GetGameLevelFlow();
			BackgroundWall3DArea wallArea = pGameLevelFlow.GetNowBackgroundWall3DArea();

			// エリア取得.
			var pRect = wallArea.GetAreaRect();
			
			// 設置型フラグ生成.
			bool[] bombFlgs = new bool[] {
				mine1, mine2, mine3, mine4, mine5, mine6,
			};

			// マインを配置.
			// マインを横に並べるので、幅を取る.
			float boxSizeX = pRect.width / bombFlgs.Length;
			// The area width is split into one slot per flag, and each mine sits at its slot's
			// center on the area's bottom edge. With a width of 12 and six flags, slots are 2
			// wide, so mine i goes to min.x + 1 + 2i.
			float startX = pRect.min.x + boxSizeX/2.0f;
			float posY = pRect.min.y;

			for( int i = 0; i < bombFlgs.Length; i++ )
			{
				// 無ければ建設しない.
				if( bombFlgs[ i ] == false )
				{
					continue;
				}

				// 建設情報メイン構築.
				Vector3 pos = new Vector3(startX + boxSizeX * i, posY, 0.0f);
				// Only enabled slots are instantiated and recorded. Positions still use the slot
				// index i, so a disabled slot leaves a gap instead of shifting the later mines
				// left.
				GameObject mineObject = InstantiateChild2D(m_prefabData.minePrefab, pos);

				m_mines.Add(mineObject);
			}

			// タスク追加.
			m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Idle);
			// If every flag is false the mine list stays empty, and the idle state then kills this
			// object on its first run.
			m_taskManager.Add((int)TASK_TYPE.CHECK_DIE, Task_DieCheck);

			// 初期化処理終了を設定.
			InitializeFinished();

			return true;
		}
		 
		/// <summary>
		/// [State/Task]待機.
		/// </summary>
		private bool StateTask_Idle( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// マインを破壊し終えたら自分も消します.
			foreach (var mine in m_mines){
				// Destroyed Unity objects compare equal to null, so the loop only falls through
				// once every placed mine has been destroyed; the kill that follows awards score.
				if( mine != null ){		// まだ１つでも生きてたら終了しない.
					return false;
				}
			}
			// 自分も破壊.
			ControlKill(true);
			return true;
		}

		/// <summary>
		/// [Task] 死亡チェック.
		/// </summary>
		private bool Task_DieCheck( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// Waits until the base Enemy reports death, then destroys this whole GameObject.
			if( IsDead() == false )
			{
				return false;
			}

			// あとはお掃除オン.
			GameObject.Destroy(gameObject);

			return true;
		}
	}
}
