/*
 * Base for scripted level events whose life runs through Start, a gated start, gated updates,
 * finish and destroy. Start collects the active UnitEventAttribute components under the attribute
 * object, then calls OnEventStart on the event and on each attribute. Each Update waits until
 * every attribute's CheckStart passes and calls StartEvent once. After that, it runs OnEventUpdate
 * on the event and its attributes in frames where every CheckActive passes. FinishEvent notifies
 * the event, its attributes and registered controllers and destroys the main object, and OnDestroy
 * gives all of them a last callback before the base GameUnit cleanup.
 */
using UnityEngine;
using System.Collections.Generic;
using LORBERIA;

namespace Contra
{
	///////////////////////////////////////////////////////////////////////////
	// ユニットイベントクラス
	///////////////////////////////////////////////////////////////////////////
	public class UnitEvent : GameUnit
	{
		/// <summary>
		/// StartEvent can set this from outside before the attribute gate passes, which skips the
		/// CheckStart wait.
		/// </summary>
		private bool				m_isStarted = false;	// 開始したか
		/// <summary>
		/// Set by FinishEvent; once true, Update does nothing more.
		/// </summary>
		private bool				m_isFinished = false;	// 終了したか
		/// <summary>
		/// Null when no attribute object exists. Then every gate passes and the event starts on its
		/// first Update.
		/// </summary>
		private UnitEventAttribute[] m_attributes = null;	// アトリビュート

		///////////////////////////////////////////////////////////////////////
		// 開始時より呼ばれる
		///////////////////////////////////////////////////////////////////////
		private void Start()
		{
			// ゲームユニット生存アトリビュートのオブジェクトを参照できるか
			GameObject gameObj = GetUnitAttributeObject();
			// Only active attributes are collected, and only once, so attributes added or
			// activated later are ignored.
			if( gameObj != null )
			{
				// ユニットイベントアトリビュートをユニットの配下からすべて取得
				m_attributes = gameObj.GetComponentsInChildren<UnitEventAttribute>(false);
			}

			// 自分のイベント開始コールバックメソッド
			OnEventStart();

			// アトリビュートのイベントコールバック
			if( m_attributes != null && m_attributes.Length > 0 )
				foreach( UnitEventAttribute attribute in m_attributes )
					if( attribute != null )
						attribute.OnEventStart();
		}

		///////////////////////////////////////////////////////////////////////
		// 更新
		// 必ずイベントスタートイベントを呼び出したあとに処理
		///////////////////////////////////////////////////////////////////////
		protected override void Update()
		{
			base.Update();

			// 終了済み
			if( m_isFinished )
			{
				return;
			}

			// 開始していない
			if( ! m_isStarted )
			{
				// Any attribute whose CheckStart fails holds the start back for this frame; null
				// entries are skipped.
				if( m_attributes != null && m_attributes.Length > 0 )
					foreach( UnitEventAttribute attribute in m_attributes )
						if( attribute != null && ! attribute.CheckStart() )
							return;

				StartEvent();
				m_isStarted = true;
			}

			// Once started, a frame with any failing CheckActive skips all update callbacks, but
			// the event stays started.
			if( m_attributes != null && m_attributes.Length > 0 )
				foreach( UnitEventAttribute attribute in m_attributes )
					if( attribute != null && ! attribute.CheckActive() )
						return;

			OnEventUpdate();
			
			// アトリビュートのイベントコールバック
			if( m_attributes != null && m_attributes.Length > 0 )
				foreach( UnitEventAttribute attribute in m_attributes )
					if( attribute != null )
						attribute.OnEventUpdate();
		}

		///////////////////////////////////////////////////////////////////////
		// 削除で呼ばれる
		// （注）子クラスではオーバーライド不可
		///////////////////////////////////////////////////////////////////////
		void OnDestroy()
		{
			// イベント破棄
			OnEventDestroy();

			// アトリビュートのイベント破棄コールバック
			if( m_attributes != null && m_attributes.Length > 0 )
				foreach( UnitEventAttribute attribute in m_attributes )
					if( attribute != null )
						attribute.OnEventDestroy();

			// ユニット破棄
			base.OnDestroy();
		}

		///////////////////////////////////////////////////////////////////////
		// イベント開始イベント（派生用）
		// （注）必ずスーパーを呼び出すこと
		///////////////////////////////////////////////////////////////////////
		protected virtual void OnEventStart()
		{
		}
		
		///////////////////////////////////////////////////////////////////////
		// イベント開始イベント（派生用）
		///////////////////////////////////////////////////////////////////////
		protected virtual void OnEventStarted()
		{
		}
		
		///////////////////////////////////////////////////////////////////////
		// 更新
		///////////////////////////////////////////////////////////////////////
		protected virtual void OnEventUpdate()
		{
		}

		///////////////////////////////////////////////////////////////////////
		// イベント終了イベント（派生用）
		///////////////////////////////////////////////////////////////////////
		protected virtual void OnEventFinish()
		{
		}

		///////////////////////////////////////////////////////////////////////
		// イベント破棄イベント（派生用）
		///////////////////////////////////////////////////////////////////////
		protected virtual void OnEventDestroy()
		{
		}

		///////////////////////////////////////////////////////////////////////
		// イベント開始
		///////////////////////////////////////////////////////////////////////
		public void StartEvent()
		{
			// 開始済み？
			if( m_isStarted )
			{
				// Repeat calls do nothing, so OnEventStarted and the started message happen once
				// per start.
				return;
			}
			
			m_isStarted = true;
			
			// 開始イベント呼び出し
			OnEventStarted();

			// アトリビュートのイベントコールバック
			if( m_attributes != null && m_attributes.Length > 0 )
				foreach( UnitEventAttribute attribute in m_attributes )
					if( attribute != null )
						attribute.OnEventStarted();

			// メッセージ送信
			this.SendMessage<UnitEvent>( "started" );
		}

		///////////////////////////////////////////////////////////////////////
		// イベント終了
		// NOTE	アトリビュート付きのイベントは使用禁止
		///////////////////////////////////////////////////////////////////////
		public void FinishEvent()
		{
			// 未開始？
			if( ! m_isStarted )
			{
				// An event that never started cannot finish.
				return;
			}

			// The main object is destroyed at the end, not just this component.
			m_isStarted = false;
			m_isFinished = true;

			// 終了イベント
			OnEventFinish();

			// アトリビュートのイベントコールバック
			if( m_attributes != null && m_attributes.Length > 0 )
				foreach( UnitEventAttribute attribute in m_attributes )
					if( attribute != null )
						attribute.OnEventFinish();

			// メッセージ送信
			this.SendMessage<UnitEvent>( "finish" );

			// 消える
			GameObject mainObj = GetUnitMainObject();
			if( mainObj != null )
			{
				Object.Destroy( mainObj );
			}
		}

		/// <summary>
		/// Delivers the message to the attributes only; the event itself and the controllers are
		/// not called.
		/// </summary>
		public void SendEventMessage( string message, object obj )
		{
			// アトリビュートのメッセージコールバック
			if( m_attributes != null && m_attributes.Length > 0 )
				foreach( UnitEventAttribute attribute in m_attributes )
					if( attribute != null )
						attribute.OnEventMessage( message, obj );
		}

		///////////////////////////////////////////////////////////////////////
		// ユニット構成
		///////////////////////////////////////////////////////////////////////
		protected override void Construct( ContraType.UNIT_TYPE type)
		{
			if( type == ContraType.UNIT_TYPE.UNKNOWN )
			{
				// An event built without an explicit type is treated as EVENT.
				type = ContraType.UNIT_TYPE.EVENT;
			}
			base.Construct(type);
		}
		
		///////////////////////////////////////////////////////////////////////
		// メッセージ送信
		///////////////////////////////////////////////////////////////////////
		protected void SendMessage<TEvent>( string mesg ) where TEvent : UnitEvent
		{
			// 共通ワーク取得
			CommonWork commonWork = ContraGameEngine.GetCommonWork();
			// This is separate from Unity's Component.SendMessage and does nothing without a
			// CommonWork. It calls HandleMessage, passing this event, on every UnitEventController
			// registered for TEvent; StartEvent and FinishEvent use TEvent UnitEvent.
			if( commonWork != null )
			{
				List<UnitEventController> controllers = commonWork.UnitEventContainer.GetControllers<TEvent>();
				if( controllers == null )
				{
					return;
				}
				foreach( UnitEventController controller in controllers )
				{
					// コントローラーのメッセージコールバック
					UnitEventController<TEvent> ctrl = controller as UnitEventController<TEvent>;
					ctrl.HandleMessage( mesg, this );
				}
			}
		}
		
		///////////////////////////////////////////////////////////////////////
		// レベルプレイヤーを取得
		///////////////////////////////////////////////////////////////////////
		protected LevelPlayer GetLevelPlayer()
		{
			// Reads the level player through the engine's level flow on every call; nothing is
			// cached.
			return ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelPlayer();
		}

		///////////////////////////////////////////////////////////////////////
		// 現在のブロックを取得
		///////////////////////////////////////////////////////////////////////
		protected SceneBlock GetCurrentSceneBlock()
		{
			LevelPlayer lvp = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelPlayer();
			return lvp.GetCurrentSceneBlock();
		}

		///////////////////////////////////////////////////////////////////////
		// 親のシーンブロックを取得
		///////////////////////////////////////////////////////////////////////
		protected SceneBlock GetParentSceneBlock()
		{
			// The search starts at the parent, so a SceneBlock on this object itself is never
			// returned. The nearest ancestor wins, and null means there is none.
			for(Transform parent = transform.parent; parent != null; parent = parent.parent)
			{
				// 親からシーンブロック親参照
				SceneBlock block = parent.gameObject.GetComponent<SceneBlock>();
				if(block != null)
					return block;
			}
			return null;
		}
	}
}
