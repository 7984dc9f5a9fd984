/*
 * Short-lived effect unit. It plays its configured sound when it first starts, and again on a
 * later re-enable only if its initialized state has been cleared. It returns itself to PrefabPool
 * once the graphics Animator's current layer-0 state reaches the end of its playback.
 */
using UnityEngine;
using LORBERIA;

namespace Contra
{
	// エフェクトユニット
	public class UnitEffect : GameUnit
	{
		///////////////////////////////////////////////////////////////////////
		// サウンド設定
		///////////////////////////////////////////////////////////////////////
		[System.Serializable]
		public class Sound
		{
			[SoundSelector.Label]
			public string main	= SoundDefine.LabelString.NON;	// メインサウンド
		}

		[SerializeField]
		private Sound	m_soundData					= new Sound();	// サウンドパラメータ

		/// <summary>
		/// Taken from the graphics object in Awake. When it is missing, Update never removes the
		/// effect and GetEffectTime cannot be used.
		/// </summary>
		private	Animator		m_animator;			// アニメータ

		///////////////////////////////////////////////////////////////////////
		// 生成時より呼ばれる
		///////////////////////////////////////////////////////////////////////
		protected override void Awake()
		{
			base.Awake();

			// グラフィックオブジェクト取得
			GameObject graphic = GetUnitGraphics2DObject();
			if(graphic != null )
			{
				// アニメーター取得
				m_animator = graphic.GetComponent<Animator>();
			}
		}

		///////////////////////////////////////////////////////////////////////
		// 開始時より呼ばれる
		///////////////////////////////////////////////////////////////////////
		private bool m_started = false;
		/// <summary>
		/// Start plays the first sound. OnEnable runs before Start on first activation, so
		/// m_started keeps the sound from playing twice.
		/// </summary>
		private void Start()
		{
			PlaySound();
			m_started = true;
		}

		///////////////////////////////////////////////////////////////////////
		// 有効化時より呼ばれる
		///////////////////////////////////////////////////////////////////////
		private void OnEnable()
		{
			// 開始後？
			if(!m_started)
				return;

			// On a later re-enable PlaySound still returns early while IsInitialized() is true.
			PlaySound();
		}
		
		///////////////////////////////////////////////////////////////////////
		// 更新
		///////////////////////////////////////////////////////////////////////
		protected override void Update()
		{
			base.Update();

			// アニメータ指定がないな？
			if(m_animator == null)
				return;

			// エフェクトのアニメーションが終了したら消す
			if( m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f )
			{
				// normalizedTime counts completed loops, so a looping state is also removed once
				// its first pass ends.
				return;
			}
			
			PrefabPool.DestroyReuse( gameObject );
		}

		///////////////////////////////////////////////////////////////////////
		// リセット
		///////////////////////////////////////////////////////////////////////
		public override void ResetGameUnit()
		{
			base.ResetGameUnit();
		}

		///////////////////////////////////////////////////////////////////////
		// エフェクト時間を取得
		// return	エフェクト時間
		///////////////////////////////////////////////////////////////////////
		public float GetEffectTime()
		{
			// Length in seconds of the state currently playing on layer 0, not of any queued
			// state.
			return m_animator.GetCurrentAnimatorStateInfo(0).length;
		}

		///////////////////////////////////////////////////////////////////////
		// ユニット構成
		// param1	type	ユニットの種類
		///////////////////////////////////////////////////////////////////////
		protected override void Construct( ContraType.UNIT_TYPE type )
		{
			if( type == ContraType.UNIT_TYPE.UNKNOWN )
			{
				type = ContraType.UNIT_TYPE.EFFECT;
			}
			base.Construct( type );
		}

		///////////////////////////////////////////////////////////////////////
		// 効果音を再生
		///////////////////////////////////////////////////////////////////////
		private void PlaySound()
		{
			// 初期化済み
			if( IsInitialized() )
			{
				// InitializeFinished below is reached even without an engine, so a missing engine
				// skips the sound until the initialized state is cleared.
				return;
			}

			// ゲームエンジンのインスタンスが取得できている
			if( ContraGameEngine.GetInstance() != null )
			{
				// 効果音を再生
				SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
				soundEngine.Play( m_soundData.main, 0.0f );
			}

			InitializeFinished();
		}
	}
}
