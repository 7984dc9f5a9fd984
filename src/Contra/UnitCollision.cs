/*
 * Collision relay components. Once started, each UnitCollision collects the GameUnit components on
 * its unit's main object. It forwards enter, stay and exit notifications to them as a
 * UnitCollisionData pairing the sending collider with the hit object's UnitCollision. A
 * notification is dropped when the hit object has no UnitCollision or fails the type-name filter.
 * Awake gives every child collider one shared frictionless, non-bouncy material, and helper
 * methods switch this object's own colliders or its collisions with COLLISION units of a given
 * type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LORBERIA;

namespace Contra
{
	// ユニットコリジョンに情報を渡す構造体
	public struct UnitCollisionData
	{
		// コリジョン情報設定コンストラクタ
		public UnitCollisionData( UnitCollision myCol, UnitCollision hitCol  )
		{
			// myUnitCol is the sender; hitUnitCol is the UnitCollision that GetComponent finds on
			// the hit object.
			myUnitCol	= myCol;
			hitUnitCol	= hitCol;
		}

		// 自分のユニットコリジョン
		public UnitCollision	myUnitCol;

		// 衝突相手のユニットコリジョン
		public UnitCollision	hitUnitCol;
	}

	// ユニットの衝突管理を行う基底クラス
	public class UnitCollision : GameUnit
	{
		// ターゲットリスト
		[SerializeField]
		protected GameUnit[]		m_targetList = null;

		// 衝突を通知するタイプ名の列挙
		[SerializeField]
		protected string[]			m_collisionTypeFilter = null;

		// 影を有効化するか
		[SerializeField]
		protected bool				m_shadowEnable = false;

		//---------------------------------------------------------------------
		// ユニットの生成時呼ばれるメソッド
		//---------------------------------------------------------------------
		private static PhysicsMaterial2D defaultPhysicsMaterial2D = null;
		/// <summary>
		/// defaultPhysicsMaterial2D is static. The first Awake creates it, and every UnitCollision
		/// shares it afterwards; any other material on a child collider is replaced.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			Collider2D[] cols = gameObject.GetComponentsInChildren<Collider2D>();
			foreach( Collider2D col in cols )
			{
				// Colliders already using the shared material are skipped.
				if( defaultPhysicsMaterial2D != null && col.sharedMaterial == defaultPhysicsMaterial2D )
				{
					continue;
				}

				if( defaultPhysicsMaterial2D == null )
				{
					defaultPhysicsMaterial2D = new PhysicsMaterial2D();
					{
						defaultPhysicsMaterial2D.name = "Default Physics Material 2D";
						defaultPhysicsMaterial2D.friction = 0.0f;
						defaultPhysicsMaterial2D.bounciness = 0.0f;
					}
				}

				col.sharedMaterial = defaultPhysicsMaterial2D;
			}
		}

		///////////////////////////////////////////////////////////////////////
		// 生成開始時に呼ばれるメソッド
		///////////////////////////////////////////////////////////////////////
		protected virtual void Start()
		{
			// Only colliders on this object are checked, not its children, so a setup with
			// colliders only on children still logs the error.
			if( gameObject.GetComponent<Collider2D>() == null )
			{
				Debug.LogError( "Collion Unit -> colider2D Not Found" );
			}

			GameObject mainObj = GetUnitMainObject();
			if( mainObj == null )
			{
				return;
			}
			// Any target list set in the Inspector is replaced with every GameUnit on the main
			// object. Without a main object, the serialized list is kept.
			m_targetList = mainObj.GetComponents<GameUnit>();
		}

		///////////////////////////////////////////////////////////////
		// 衝突が始まった時に呼ばれる
		///////////////////////////////////////////////////////////////
		protected void SendUnitCollisionEnter2D( GameObject hitObj )
		{
			// ターゲットリストがnullなら処理を返す
			if( m_targetList == null )
			{
				// With no targets, whether Start has not run yet or none were set, notifications
				// are dropped.
				return;
			}

			if( ! IsEnableType( hitObj ) )
			{
				return;
			}

			// ロック
			lock(this)
			{
				// Each target gets its own UnitCollisionData. The hit object's UnitCollision is
				// looked up again for each target, and if there is none, no target is notified.
				for( int i = 0; i < m_targetList.Length; i++ )
				{
					UnitCollision col = hitObj.GetComponent<UnitCollision>();
					if( col == null )
					{
						continue;
					}

					// ロック
					lock(col)
					{
						// Monitor locks are reentrant, so a target that sends another notification
						// on the same thread from inside this call does not block.
						m_targetList[i].OnUnitCollisionEnter2D( new UnitCollisionData( this, col ) );
					}
				}
			}
		}

		///////////////////////////////////////////////////////////////
		// 衝突中に毎フレーム呼ばれる
		///////////////////////////////////////////////////////////////
		protected void SendUnitCollisionStay2D( GameObject hitObj )
		{
			// ターゲットリストがnullなら処理を返す
			if( m_targetList == null )
			{
				// Same flow as SendUnitCollisionEnter2D, calling OnUnitCollisionStay2D on each
				// target.
				return;
			}

			if( ! IsEnableType( hitObj ) )
			{
				return;
			}

			// ロック
			lock(this)
			{
				for( int i = 0; i < m_targetList.Length; i++ )
				{
					UnitCollision col = hitObj.GetComponent<UnitCollision>();
					if( col == null )
					{
						continue;
					}

					// ロック
					lock(col)
					{
						m_targetList[i].OnUnitCollisionStay2D( new UnitCollisionData( this, col ) );
					}
				}
			}
		}

		///////////////////////////////////////////////////////////////
		// 衝突が終わったときに呼ばれる
		///////////////////////////////////////////////////////////////
		protected void SendUnitCollisionExit2D( GameObject hitObj )
		{
			// ターゲットリストがnullなら処理を返す
			if( m_targetList == null )
			{
				// Same flow as SendUnitCollisionEnter2D, calling OnUnitCollisionExit2D on each
				// target.
				return;
			}

			if( ! IsEnableType( hitObj ) )
			{
				return;
			}

			// ロック
			lock(this)
			{
				for( int i = 0; i < m_targetList.Length; i++ )
				{
					UnitCollision col = hitObj.GetComponent<UnitCollision>();
					if( col == null )
					{
						continue;
					}

					// ロック
					lock(col)
					{
						m_targetList[i].OnUnitCollisionExit2D( new UnitCollisionData( this, col ) );
					}
				}
			}
		}

		///////////////////////////////////////////////////////////////////////
		// コリジョンに影がつくか確認メソッド
		// return	true:影がつく false:つかない
		///////////////////////////////////////////////////////////////////////
		public bool IsShadowEnable()
		{
			return m_shadowEnable;
		}

		///////////////////////////////////////////////////////////////////////
		// コリジョンに影の有効制を設定
		// param1	enable	影の有効制(true:ON false:OFF)
		///////////////////////////////////////////////////////////////////////
		public void SetShadowEnable( bool enable )
		{
			m_shadowEnable	 = enable;
		}

		///////////////////////////////////////////////////////////////////////
		// コリジョンの有効制を設定
		// param	enable	有効制(true:ON false:OFF)
		///////////////////////////////////////////////////////////////////////
		public void SetCollisionEnable( bool enable )
		{
			// Affects only colliders on this GameObject; colliders on children keep their state.
			Collider2D[] colliders = GetComponents<Collider2D>();
			if( colliders == null )
				return;

			foreach( Collider2D col in colliders )
			{
				col.enabled = enable;
			}
		}

		///////////////////////////////////////////////////////////////////////
		// 指定ユニットタイプのコリジョンの有効制を設定
		// param	enable	有効制(true:ON false:OFF)
		///////////////////////////////////////////////////////////////////////
		public void SetAllCollisionTypeSwitch<ColType>(bool enable) where ColType : GameUnit
		{
			// 共通ワークの取得
			CommonWork commonWork = ContraGameEngine.GetCommonWork();
			
			// プレイヤーユニットリストの取得
			IList<GameUnit> playerList = commonWork.UnitContainer.GetTypeListFilter<ColType>(ContraType.UNIT_TYPE.COLLISION);
			// The list holds every COLLISION unit matching ColType. IgnoreCollision pairs this
			// object's first Collider2D with each unit's first one and ignores contact when enable
			// is false.
			foreach( GameUnit player in playerList )
			{
				if( player == null )
					continue;

				// プレイヤーとのコリジョン有効化を設定
				Physics2D.IgnoreCollision( gameObject.GetComponent<Collider2D>(), (player.gameObject).GetComponent<Collider2D>(),!enable);
			}
		}

		///////////////////////////////////////////////////////////////////////
		// 当たり判定を戻して判定処理を行うようにする
		// param1	col	相手のコリジョン
		///////////////////////////////////////////////////////////////////////
		public void HitCollision( Collider2D col )
		{
			// コリジョンイベント送信
			SendUnitCollisionEnter2D( col.gameObject );
		}

		///////////////////////////////////////////////////////////////////////
		// ターゲットリスト取得
		// return	ターゲットリスト
		///////////////////////////////////////////////////////////////////////
		protected GameUnit[] GetTargetList()
		{
			// Null until Start or the Inspector provides targets.
			return m_targetList;
		}

		///////////////////////////////////////////////////////////////////////
		// 衝突オブジェクトから指定クラスが有効か判断する
		// param1	hitObj	衝突オブジェクト
		// return	true:有効 false:無効
		///////////////////////////////////////////////////////////////////////
		protected bool IsEnableType( GameObject hitObj )
		{
			// フィルタリング対象クラスがnull用とすべて通知する
			if( m_collisionTypeFilter == null || m_collisionTypeFilter.Length == 0 )
			{
				// A missing or empty filter lets every hit through.
				return true;
			}
			
			// 衝突しているオブジェクトからすべてのユニットコリジョンを取得
			UnitCollision[] unitCols = hitObj.GetComponents<UnitCollision>();

			// Filter entries are bare class names, each prefixed with Contra. and compared to a
			// UnitCollision's full runtime type name. So Foo matches only Contra.Foo, not a
			// subclass of it and not a type in another namespace.
			foreach( string type in m_collisionTypeFilter )
			{
				// 比較用の型名を作成する
				string ns_type = "Contra." + type;

				foreach( UnitCollision unitCol in unitCols )
				{
					// 型を取得、比較
					if( ns_type.Equals( unitCol.GetType().ToString() ) )
					{
						return true;
					}
				}
			}

			return false;
		}

		///////////////////////////////////////////////////////////////////////
		// ユニット構成
		// param1	type	ユニットの種類
		///////////////////////////////////////////////////////////////////////
		protected override void Construct( ContraType.UNIT_TYPE type )
		{
			// A unit built without an explicit type is treated as COLLISION.
			if( type == ContraType.UNIT_TYPE.UNKNOWN )
			{
				type = ContraType.UNIT_TYPE.COLLISION;
			}
			base.Construct( type );
		}
	}
}
