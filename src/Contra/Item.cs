/*
 * Spawns pickup items from a type-to-prefab table and drives each one through small per-frame
 * tasks held in a TaskManager. CreateItem instantiates the prefab at a position. Awake and
 * SetupComponent make the body kinematic and switch collisions against the player and other units
 * off. The INITIALIZE task must finish before Update runs the other categories, in enum order, on
 * each unpaused frame. Collisions come back when the item starts falling, touches ground or ends a
 * thrown arc, and a thrown landing starts a lifetime countdown that blinks and then destroys the
 * object; derived items can queue an equipment effect load through SetEquipEffect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LORBERIA;

namespace Contra
{
	///////////////////////////////////////////////////////////////////////////
	// アイテムクラス
	///////////////////////////////////////////////////////////////////////////
	public class Item : GameUnit
	{
		///////////////////////////////////////////////////////////////////////
		// 各タスクの種類
		///////////////////////////////////////////////////////////////////////
		private enum TASK_TYPE
		{
			/// <summary>
			/// Categories of m_taskManager. Update runs INITIALIZE alone until it is empty, then
			/// MOVE through CHECK_LIFE_TIME in this order each frame, so any new category must sit
			/// below MAX_NUM to be executed at all.
			/// </summary>
			INITIALIZE		= 0,	// 初期化タスク
			MOVE			,		// 移動タスク
			SET_EFFECT		,		// 設定エフェクトタスク
			CHECK_FALL_COLLISION,	// 落下衝突チェックタスク
			CHECK_LIFE_TIME	,		// 生存時間チェックタスク

			MAX_NUM					// マックス
		}

		/// <summary>
		/// Lifetime counted by Task_WaitLifeTime in the same units as a task's elapsed fExecSec. A
		/// value of zero or less ends the countdown at once, so the item stays; CancelLifeTime uses
		/// -1 for that.
		/// </summary>
		[SerializeField]
		private float m_itemLifeTime = 10.0f;			// アイテム生存時間

		/// <summary>
		/// When true, StateTask_Throw spins the item around z during the arc; the rotation is reset
		/// to zero on landing either way.
		/// </summary>
		[SerializeField]
		private bool m_rotateAnim = true;				// 回転アニメーション(true回転)

		// タスクマネージャー
		private TaskManager m_taskManager = new TaskManager( 10, 50 );

		///////////////////////////////////////////////////////////////////////
		// 生成テーブル
		///////////////////////////////////////////////////////////////////////
		private class PrefabData
		{
			/// <summary>
			/// name is the asset name under Prefab/Effect in the common bundle. prefab starts null,
			/// is filled by the first CreateItem call for that type, and is then reused by every
			/// later call.
			/// </summary>
			public string		name;		// プレファブ名
			public GameObject	prefab;		// プレファブ

			public PrefabData( string prefabName, GameObject obj )
			{
				name	= prefabName;
				prefab	= obj;
			}
		}

		/// <summary>
		/// Shared by all items. UNKNOWN and HEAL1 use the same asset name but have separate
		/// entries, so each caches its own prefab reference. A type missing from this table makes
		/// the indexer in CreateItem throw KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<ContraType.ITEM_TYPE, PrefabData> s_prefabList
							= new Dictionary< ContraType.ITEM_TYPE, PrefabData>()
		{
			{ ContraType.ITEM_TYPE.UNKNOWN			, new PrefabData( "enemy_item01"		, null )},
			{ ContraType.ITEM_TYPE.HEAL1			, new PrefabData( "enemy_item01"		, null )},
			{ ContraType.ITEM_TYPE.LASER_GUN		, new PrefabData( "enemy_item02"		, null )},
			{ ContraType.ITEM_TYPE.SPREAD_GUN		, new PrefabData( "enemy_item03"		, null )},
			{ ContraType.ITEM_TYPE.EVENT_HEAL1		, new PrefabData( "enemy_item01_event"	, null )},
		};

		///////////////////////////////////////////////////////////////////////
		// 装備エフェクトテーブル
		///////////////////////////////////////////////////////////////////////
		protected enum EFFECT
		{
			/// <summary>
			/// NON maps to a null name in s_effectList, so CacheResource skips it and
			/// Task_SetEffect finishes without loading anything.
			/// </summary>
			NON				= 0,	// エフェクトなし

			HEAL			,		// 回復
			MACHINE_GUN		,		// マシンガン
			SPREAD_GUN		,		// スプレッドガン
		}

		// エフェクト名テーブル
		private static readonly Dictionary<EFFECT, string> s_effectList
							= new Dictionary<EFFECT, string>()
		{
			{ EFFECT.NON		, null					},
			{ EFFECT.HEAL		, "player_heal"			},
			{ EFFECT.MACHINE_GUN, "player_machinegun"	},
			{ EFFECT.SPREAD_GUN, "player_spreadgun"		},
		};

		///////////////////////////////////////////////////////////////////////
		// 各アセットバンドルパス
		///////////////////////////////////////////////////////////////////////
		private static readonly PathFactory s_commonBundlePath = new PathFactory( "AssetBundle/Common" );
		/// <summary>
		/// Same path as s_commonBundlePath. The static copy serves the static methods, and this
		/// instance copy serves Task_SetEffect.
		/// </summary>
		protected PathFactory m_commonBundlePath = new PathFactory( "AssetBundle/Common" );

		///////////////////////////////////////////////////////////////////////
		//【 静的メソッド 】
		///////////////////////////////////////////////////////////////////////
		public static void CacheResource( )
		{
			// Starts a load for every item prefab and every named equipment effect so the assets
			// are requested ahead of use. It returns quietly if the engine or resource manager
			// does not exist yet. The callbacks ignore their results, so s_prefabList is not
			// filled here; CreateItem fills it later.
			ContraGameEngine gameEngine = ContraGameEngine.GetInstance();
			if( gameEngine == null )
			{
				return;
			}
			
			// リソースマネージャー取得
			ResourceManager rscManager = gameEngine.GetResourceManager();
			if( rscManager == null )
			{
				return;
			}

			// アイテム
			foreach( var itemData in s_prefabList.Values )
			{
				if( itemData.name == null )
				{
					continue;
				}

				// リソースマネージャにキャッシュさせる
				rscManager.Load( s_commonBundlePath.GetPath( "Prefab/Effect", itemData.name ),
									( bool success, Object result ) =>
									{
									});
			}

			// 装備エフェクト
			foreach( var effectName in s_effectList.Values )
			{
				if( effectName == null )
				{
					continue;
				}

				// リソースマネージャにキャッシュさせる
				rscManager.Load( s_commonBundlePath.GetPath( "Prefab/Effect",effectName ),
									( bool success, Object result ) =>
									{
									});
			}

		}

		///////////////////////////////////////////////////////////////////////
		//【 静的メソッド 】
		///////////////////////////////////////////////////////////////////////
		public static Item CreateItem( ContraType.ITEM_TYPE type, Vector3 position )
		{
			// UNKNOWN never spawns anything, even though it has a table entry.
			if( type == ContraType.ITEM_TYPE.UNKNOWN )
			{
				return null;
			}
			
			// プレファブデータ取得
			PrefabData prefabData = s_prefabList[type];
			if( prefabData == null )
			{
				return null;
			}

			// The first call for a type loads the prefab synchronously and stores it in the shared
			// table. If that load yields no GameObject, null is returned and the next call tries
			// again.
			if( prefabData.prefab == null )
			{
				// リソースマネージャー取得
				ResourceManager rscManager = ContraGameEngine.GetInstance().GetResourceManager();

				// プレファブを取得
				prefabData.prefab = rscManager.Load( s_commonBundlePath.GetPath( "Prefab/Effect", prefabData.name ) ) as GameObject;

				if( prefabData.prefab == null )
				{
					return null;
				}
			}

			// プレファブからインスタンスを作成する
			GameObject obj = PrefabPool.Instantiate( prefabData.prefab );

			// 座標設定
			obj.transform.position = new Vector3( position.x, position.y, obj.transform.position.z );

			// アイテム取得
			Item item = obj.GetComponent<Item>();

			// The object was placed at position.x and position.y but keeps the prefab's own z. A
			// prefab without an Item component is destroyed and reported as null, so callers only
			// receive a live Item.
			if( item == null )
			{
				UnityEngine.Object.Destroy( obj );
				return null;
			}
			
			return item;
		}

		///////////////////////////////////////////////////////////////////////
		// メンバ変数
		///////////////////////////////////////////////////////////////////////
		private Vector3 m_targetPos = Vector3.zero;

		/// <summary>
		/// Set on the first ground contact or when a throw completes. Task_Initialize reads it to
		/// restore player collision when the landing happened before initialization.
		/// </summary>
		protected bool m_isGround = false;	// 着地フラグ

		/// <summary>
		/// Equipment effect prefab loaded by Task_SetEffect. It stays null until that task has run
		/// with a name.
		/// </summary>
		protected GameObject m_prefabEquipEffect = null;

		/// <summary>
		/// Vertical amplitude of the thrown arc; Throw replaces zero or negative values with 2.
		/// </summary>
		private float		m_throwPow = 0.0f;		// 投げるパワー
		/// <summary>
		/// Duration of the arc. StateTask_Throw measures progress as fExecSec divided by this
		/// value.
		/// </summary>
		private float		m_throwTime = 0.0f;		// 投げる時間

		/// <summary>
		/// When true, the arc also scales the item up and back down along the height curve.
		/// </summary>
		private	bool		m_scaleAnim = false;

		///////////////////////////////////////////////////////////////////////
		// 生成時より呼ばれる
		///////////////////////////////////////////////////////////////////////
		protected override void Awake()
		{
			// SetupComponent runs before any collision switching, so the Rigidbody2D and collider
			// materials are in place first. The INITIALIZE task queued at the end repeats the
			// player switch once a player exists.
			base.Awake();

			// コンポーネント構成
			SetupComponent();

			// プレイヤー
			Player player = ContraGameEngine.GetCommonWork().Player;
			// The player can be absent at spawn; Task_Initialize keeps retrying until one exists.
			if( player != null )
			{
				// 自分以外のプレイヤー当たり判定をEnableにする
				SetSwitchCollisionEnable( player.gameObject, false, false );
			}

			m_taskManager.Add( (int)TASK_TYPE.INITIALIZE, new TaskManager.Task( Task_Initialize ) );
		}

		///////////////////////////////////////////////////////////////////////
		// 更新
		///////////////////////////////////////////////////////////////////////
		protected override void Update()
		{
			base.Update();

			// Until Task_Initialize succeeds nothing else runs. This happens even while paused,
			// because the pause check comes after it.
			if( ! m_taskManager.IsEmpty((int)TASK_TYPE.INITIALIZE) )
			{
				m_taskManager.Execute( (int)TASK_TYPE.INITIALIZE );
				return;
			}

			// ポーズチェック
			if( IsPause() )
			{
				return;
			}

			// 後処理
			for( int i = (int)TASK_TYPE.INITIALIZE+1; i < (int)TASK_TYPE.MAX_NUM; i++ )
			{
				m_taskManager.Execute( i );
			}
		}

		///////////////////////////////////////////////////////////////////////
		// ユニット衝突判定通知メソッド
		// param1	colData	衝突データ
		///////////////////////////////////////////////////////////////////////
		public override void OnUnitCollisionEnter2D( UnitCollisionData colData )
		{
			// 地面に落下しているか
			if( colData.hitUnitCol.GetMainUnitType() == ContraType.UNIT_TYPE.GROUND )
			{
				// Only the first ground contact switches trigger and unit collision with the
				// player back on; later contacts leave collision state unchanged.
				if( ! m_isGround ) // 未着地？
				{
					m_isGround = true;

					// プレイヤー
					Player player = ContraGameEngine.GetCommonWork().Player;
					SetSwitchCollisionEnable<TriggerCollision,UnitCollision>( player.gameObject, true );
				}
			}
		}

		///////////////////////////////////////////////////////////////////////
		// コンポーネント構成
		///////////////////////////////////////////////////////////////////////
		protected override bool SetupComponent()
		{
			// Makes the body kinematic with frozen rotation and no drag, and switches collision
			// off against the player and every enemy, item and dynamic bullet unit listed at this
			// moment. Units spawned afterwards are not covered by these loops.
			base.SetupComponent();
				
			// Rigidbody2Dがなければ追加する
			if( gameObject.GetComponent<Rigidbody2D>() == null )
				gameObject.AddComponent<Rigidbody2D>();
			
			GetComponent<Rigidbody2D>().isKinematic = true;
			
			Collider2D[] cols = gameObject.GetComponentsInChildren<Collider2D>();
			foreach( Collider2D col in cols )
			{
				// トリガーの場合は処理しない
				if( col.isTrigger )
				{
					continue;
				}
				// 物理マテリアルがなければ作成する
				if( col.sharedMaterial == null )
				{
					// A collider without a material gets a new one of its own. For a collider that
					// already has a material, the shared asset is edited in place, so every other
					// collider using it also gets bounciness 0.3 and friction 0.
					col.sharedMaterial = new PhysicsMaterial2D();
				}
				// プロパティ設定
				col.sharedMaterial.bounciness = 0.30f;
				col.sharedMaterial.friction	= 0.0f;

				// プレイヤー
				Player player = ContraGameEngine.GetCommonWork().Player;
				if( player != null )
				{
					// 自分以外のプレイヤー当たり判定をEnableにする
					player.SetSwitchCollisionEnable( gameObject, false, false );
				}
				
				// This item's collisions stay off until Task_CheckFallCollision, StateTask_Throw
				// or another caller turns them back on.
				SetAllCollisionEnable( false );
			}
			
			GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
			GetComponent<Rigidbody2D>().drag = 0.0f;

			CommonWork commonWork = ContraGameEngine.GetCommonWork();
			UnitContainer unitContainer = commonWork.UnitContainer;

			IList<GameUnit> units = unitContainer.GetTypeList( ContraType.UNIT_TYPE.ENEMY );
			foreach( GameUnit unit in units )
			{
				// 自分以外の敵キャラの当たり判定をEnableにする
				SetSwitchCollisionEnable( unit.gameObject, false, false );
			}

			IList<GameUnit> itemUnits = unitContainer.GetTypeList( ContraType.UNIT_TYPE.ITEM );
			foreach( GameUnit unit in itemUnits )
			{
				// 自分以外のアイテムの当たり判定をEnableにする
				SetSwitchCollisionEnable( unit.gameObject, false, false );
			}
			
			IList<GameUnit> bulletUnits = unitContainer.GetTypeList( ContraType.UNIT_TYPE.BULLET );
			foreach( GameUnit unit in bulletUnits )
			{
				// Only bullets with a non-kinematic Rigidbody2D are switched; kinematic or
				// body-less bullets are left as they are.
				if( unit.GetComponent<Rigidbody2D>() == null || unit.GetComponent<Rigidbody2D>().isKinematic )
					continue;
				
				// 自分以外の弾の当たり判定をEnableにする
				SetSwitchCollisionEnable( unit.gameObject, false, false );
			}
			
			return true;
		}
		
		///////////////////////////////////////////////////////////////////////
		// 生存時間をキャンセルする
		///////////////////////////////////////////////////////////////////////
		public void CancelLifeTime()
		{
			// 生存時間をキャンセルする
			m_itemLifeTime = -1.0f;

			// タスクを削除
			m_taskManager.RemoveCategory((int)TASK_TYPE.CHECK_LIFE_TIME);

			// キラキラにして消える
			SystemEffect.EndEffect( gameObject,  null );
		}

		///////////////////////////////////////////////////////////////////////
		// 投げる
		// pos					位置
		// throwPow				投げるパワー
		// time					時間
		// scaleAnim			スケールアニメーションフラグ( true:する / false:しない )
		///////////////////////////////////////////////////////////////////////
		public virtual void Throw( Vector3 pos, float throwPow, float time, bool scaleAnim = false )
		{
			// 前回の保存した座標から移動した座標からベクトル
			m_targetPos = new Vector3( pos.x, pos.y, transform.position.z );
			// パワーを設定
			m_throwPow = throwPow;
			// 時間を設定
			m_throwTime = time;
			// スケールアニメーションフラグを設定
			m_scaleAnim = scaleAnim;
			// みなしもなし
			if( m_throwPow <= 0.0f )
			{
				// Zero or negative power falls back to 2. The MOVE task added next gets the
				// current position as its start point. Removing CHECK_FALL_COLLISION keeps that
				// task from turning collisions on mid-arc; StateTask_Throw does that at landing
				// instead.
				m_throwPow = 2.0f;
			}

			// タスク追加
			m_taskManager.Add( (int)TASK_TYPE.MOVE, new TaskManager.Task( StateTask_Throw ), transform.position );

			// 落下中衝突チェックタスク削除
			m_taskManager.RemoveCategory((int)TASK_TYPE.CHECK_FALL_COLLISION);
		}

		///////////////////////////////////////////////////////////////////////
		// ユニット構成
		// param1	type	ユニットの種類
		///////////////////////////////////////////////////////////////////////
		protected override void Construct( ContraType.UNIT_TYPE type )
		{
			// An item built without an explicit type is treated as ITEM.
			if( type == ContraType.UNIT_TYPE.UNKNOWN )
			{
				type = ContraType.UNIT_TYPE.ITEM;
			}
			base.Construct( type );
		}

		///////////////////////////////////////////////////////////////////////
		// 装備エフェクトを設定
		// param1	effect	エフェクトの種類
		///////////////////////////////////////////////////////////////////////
		protected void SetEquipEffect( EFFECT effect )
		{
			// エフェクト取得
			string effectName = s_effectList[effect];
			
			// 設定用タスク追加
			m_taskManager.Add( (int)TASK_TYPE.SET_EFFECT, new TaskManager.Task( Task_SetEffect ), effectName );
		}

		///////////////////////////////////////////////////////////////////////
		// 装備エフェクトを設定する
		// return	エフェクトゲームオブジェクト( null:ロード中 )
		///////////////////////////////////////////////////////////////////////
		protected GameObject GetEquipEffect()
		{
			// Null until Task_SetEffect has loaded a named effect. It stays null for EFFECT.NON or
			// a failed load.
			return m_prefabEquipEffect;
		}

		///////////////////////////////////////////////////////////////////////
		// 初期化タスク
		///////////////////////////////////////////////////////////////////////
		private bool Task_Initialize( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// プレイヤー
			Player player = ContraGameEngine.GetCommonWork().Player;
			// Returning false keeps the task queued, so Update retries next frame and nothing else
			// runs until a player exists.
			if( player == null )
			{
				return false;
			}

			// 自分以外のプレイヤー当たり判定をEnableにする
			SetSwitchCollisionEnable( player.gameObject, false, false );
			
			// 着地済み？
			if( m_isGround )
			{
				// プレイヤー
				SetSwitchCollisionEnable<TriggerCollision,UnitCollision>( player.gameObject, true );
			}

			// タスク追加
			m_taskManager.Add( (int)TASK_TYPE.CHECK_FALL_COLLISION, new TaskManager.Task( Task_CheckFallCollision ) );

			// 初期化完了
			InitializeFinished();

			// Returning true empties the INITIALIZE category, letting Update move on to the other
			// tasks from the next frame.
			return true;
		}

		///////////////////////////////////////////////////////////////////////
		// 状態タスク（投げる）
		///////////////////////////////////////////////////////////////////////
		private bool StateTask_Throw( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// tParam is the start position that Throw captured.
			Vector3 pos = (Vector3)tParam;

			// The first execution stores the current scale so that landing can restore it after
			// any scale animation.
			if( nExecNum == 1 )
			{
				m_taskManager.SetLocalData( tThis, transform.localScale );
			}

			// ロ−カルデータ取得（ローカルスケール）
			Vector3 localSc = (Vector3)m_taskManager.GetLocalData( tThis );


			// 経過率
			float rate = fExecSec / m_throwTime;

			// Once rate reaches 1, the arc ends exactly on m_targetPos whatever the last frame's
			// step was. All collisions and player collision go on, the item counts as grounded,
			// rotation and scale are reset, and the lifetime countdown starts.
			if( 1.0f <= rate )
			{
				// 着地したので座標を戻す
				transform.position = m_targetPos;

				// 当たり判定オン
				SetAllCollisionEnable( true );

				// プレイヤー
				Player player = ContraGameEngine.GetCommonWork().Player;
				SetSwitchCollisionEnable<TriggerCollision,UnitCollision>( player.gameObject, true );

				// 着地
				m_isGround = true;

				transform.localRotation = Quaternion.Euler(0.0f,0.0f,0.0f);
				transform.localScale = localSc;

				// 生存カウントを開始する
				m_taskManager.Add( (int)TASK_TYPE.CHECK_LIFE_TIME, new TaskManager.Task( Task_WaitLifeTime ) );

				return true;
			}

			// x moves linearly from start to target: with start x 0, target x 4 and rate 0.25, x
			// is 1.
			float dx	= m_targetPos.x - pos.x;
			float dy	= 0.0f;

			float ddy	= 0.0f;
			float ay	= 0.0f;

			// The arc splits at half the duration into a rising half and a falling half.
			float bunkiten = 0.5f;

			// 上昇中
			if( rate < bunkiten )
			{
				// Rising: y is start.y + throwPow * sin(R_PI_H * rate / 0.5).
				ay		= rate / bunkiten;
				ay		= Mathf.Sin( Math2D.R_PI_H * ay );

				dy		= m_throwPow;

				if( m_scaleAnim )
				{
					float sc = ay + 1.0f;
					transform.localScale = localSc * sc;
				}
			}
			// 下降中
			else
			{
				// Falling: s runs from 1 to 2. y is start.y + throwPow + (target.y - start.y -
				// throwPow) * (1 - sin(R_PI_H * s)).
				ay		= (rate-bunkiten) / (1.0f-bunkiten) + 1.0f;
				ay		= 1.0f - Mathf.Sin( Math2D.R_PI_H * ay );

				// Example with start y 0, target y -2 and throwPow 2: dy is -4 and ddy is 2, so y
				// is 2 - 4 * (1 - sin(R_PI_H * s)).
				dy		= m_targetPos.y - pos.y - m_throwPow;
				ddy		= m_throwPow;

				if( m_scaleAnim )
				{
					// Both halves scale by 1 plus the same sine term that shapes the height, so
					// scale follows the height curve.
					float sc = (1.0f-ay) + 1.0f;
					transform.localScale = localSc * sc;
				}
			}

			// 位置更新
			float newMoveX = dx * rate;
			float newMoveY = dy * ay;

			transform.position = new Vector3(pos.x+newMoveX,pos.y+ddy+newMoveY,transform.position.z);

			// 回転
			if( m_rotateAnim )
			{
				// The angle shrinks to 0 as rate reaches 1. At rate 0.6 it is A_PI * 0.4 * 5, that
				// is 2 * A_PI.
				int ROT_COUNT = 5;
				float deg = Math2D.A_PI * (1.0f-rate) * ROT_COUNT;

				transform.localRotation = Quaternion.Euler(0.0f,0.0f,deg);
			}

			// false keeps the MOVE task running next frame.
			return false;
		}

		///////////////////////////////////////////////////////////////////////
		// 設定エフェクトタスク（エフェクトの設定）
		///////////////////////////////////////////////////////////////////////
		private bool Task_SetEffect( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// ゲームエンジンを取得
			if( ContraGameEngine.GetInstance() == null )
			{
				// A missing engine or resource manager keeps the task queued so it retries next
				// frame.
				return false;
			}
			
			// リソースマネージャー取得
			ResourceManager rscManager = ContraGameEngine.GetInstance().GetResourceManager();
			if( rscManager == null )
			{
				return false;
			}
			
			// パラメータ確認
			if( tParam == null || ! (tParam is string) )
			{
				// A null or non-string parameter, as EFFECT.NON gives, ends the task with nothing
				// loaded.
				return true;
			}

			// エフェクト名
			string effectName = (string)tParam;

			// プレファブを取得
			m_prefabEquipEffect = rscManager.Load( m_commonBundlePath.GetPath( "Prefab/Effect", effectName ) ) as GameObject;

			// The load is synchronous. A failed or non-GameObject result leaves
			// m_prefabEquipEffect null.
			return true;
		}

		///////////////////////////////////////////////////////////////////////
		// 落下中衝突チェックタスク（衝突を調べる）
		///////////////////////////////////////////////////////////////////////
		private bool Task_CheckFallCollision( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// Queued by Task_Initialize and removed by Throw. Without a Rigidbody2D the task just
			// ends and leaves collisions off.
			if( GetComponent<Rigidbody2D>() == null )
			{
				return true;
			}

			// 物理演算
			if( 0.0f <= GetComponent<Rigidbody2D>().velocity.y )
			{
				// While the body is not moving downward the task waits; the first frame with
				// negative y velocity turns collisions on.
				return false;
			}

			// 当たり判定オン
			SetAllCollisionEnable( true );

			return true;
		}

		///////////////////////////////////////////////////////////////////////
		// 生存時間を数える（保存時間▽残り時間オーバーで消える）
		///////////////////////////////////////////////////////////////////////
		private bool Task_WaitLifeTime( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// 生存時間なし？
			if( m_itemLifeTime <= 0.0f )
			{
				// A lifetime of zero or less ends the countdown without destroying the item.
				return true;
			}

			// 見えなくする残り時間
			float visibleOffTime = 0.6f;

			// 見えなくする経過時間
			float visibleOffExecTime = m_itemLifeTime * visibleOffTime;

			// まだ見えなくする必要なし？
			if( fExecSec < m_itemLifeTime - visibleOffExecTime )
			{
				// The first 40% of the lifetime passes quietly. With a lifetime of 10, the blink
				// starts once fExecSec reaches 4, and both the blink and the follow-up wait last
				// 6.
				return false;
			}

			// アニメータ取得
			GameObject graphicObj = GetUnitGraphics2DObject();
			Animator animator = graphicObj.GetComponent<Animator>();
			if( animator != null )
			{
				// 再生
				animator.Play( "default", -1, 1.0f );
				// Jumps the default animation state to its end and freezes it there while the item
				// blinks.
				animator.speed = 0.0f;
			}

			// 点滅
			SystemEffect.StartBlinkEffect( gameObject, visibleOffExecTime, 0.1f );

			// タスク追加
			m_taskManager.Add( (int)TASK_TYPE.CHECK_LIFE_TIME, new TaskManager.Task( Task_WaitLifeFinisheTime ), visibleOffExecTime );

			// Returning true hands the same category over to Task_WaitLifeFinisheTime, which
			// CancelLifeTime can still remove.
			return true;
		}

		///////////////////////////////////////////////////////////////////////
		// 生存時間の終了待つ（保存時間▽残り時間オーバーで消える）
		///////////////////////////////////////////////////////////////////////
		private bool Task_WaitLifeFinisheTime( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// tParam is the blink duration passed in by Task_WaitLifeTime. Once that much time has
			// passed, the whole GameObject is destroyed with Object.Destroy rather than returned
			// to PrefabPool.
			float waitTime = (float)tParam;

			if( fExecSec < waitTime )
			{
				return false;
			}
			
			Object.Destroy( gameObject );
			return true;
		}
	}
}
