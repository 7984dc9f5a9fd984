/*
 * Drives the player's Animator in two stages. The SetState methods write bools and floats into
 * Animator parameters and set m_isDirty only when a value really changes. ChangeAnimation then
 * reads those parameters back, builds one state name from posture, attack, facing and aim, and
 * plays it. The Animator parameters are the only state the two stages share, so many setters can
 * run before a single Play. The Play methods jump straight to named states, and ClearState resets
 * every parameter and unlocks the controller.
 */
using UnityEngine;

namespace Contra {
	/// <summary>
	/// プレーヤーのAnimatorを管理するコントローラ.
	/// </summary>
	public class PlayerAnimationController : ContraAnimationController {
		/// <summary>
		/// 照準角度番号.
		/// </summary>
		private const int ATTACK_ANGLE_NUM = 4;

		/// <summary>
		/// 照準角度番号前フレームコンテニューで使用される番号.
		/// </summary>
		protected readonly float ATTACK_ANGLE_EMPTY  = -10000.0f;

		/// <summary>
		/// 設置しているかどうかのトリガー変数名.
		/// </summary>
		protected readonly int IS_GROUND = Animator.StringToHash( "isGround" );
		/// <summary>
		/// 走っているかどうかのトリガー変数名.
		/// </summary>
		protected readonly int IS_RUN = Animator.StringToHash( "isRun" );
		/// <summary>
		/// 攻撃中かどうかのトリガー変数名.
		/// </summary>
		protected readonly int IS_ATTACK = Animator.StringToHash( "isAttack" );
		/// <summary>
		/// 照準の角度変数名.
		/// </summary>
		protected readonly int ATTACK_ANGLE = Animator.StringToHash( "AttackAngle" );

		/// <summary>
		/// 移動方向水平軸変数名.
		/// </summary>
		protected readonly int MOVE_X = Animator.StringToHash( "MoveX" );

		/// <summary>
		/// 移動方向垂直軸変数名.
		/// </summary>
		protected readonly int MOVE_Y = Animator.StringToHash( "MoveY" );

		/// <summary>
		/// ジャンプしているかどうかのトリガー変数名.
		/// </summary>
		protected readonly int IS_JUMP = Animator.StringToHash( "isJump" );

		/// <summary>
		/// 被弾した際の部位.
		/// </summary>
		protected readonly int HIT_POINT = Animator.StringToHash( "HitPoint" );

		/// <summary>
		/// ダメージ状態かどうかのトリガー変数名名.
		/// </summary>
		protected readonly int IS_DAMAGE = Animator.StringToHash( "isDamage" );

		/// <summary>
		/// 伏せているかどうかのトリガー変数名.
		/// </summary>
		protected readonly int IS_LIEDOWN = Animator.StringToHash( "isLieDown" );

		/// <summary>
		/// フレームコンテニューフラグ.
		/// </summary>
		protected bool m_frameContinue = true;

		/// <summary>
		/// 更新イベント.
		/// </summary>
		protected override void Update() {
			base.Update();
		}

		/// <summary>
		/// アニメーションを切り替える.
		/// </summary>
		public override void ChangeAnimation() {
			// A locked controller returns before m_isDirty is cleared, so pending changes stay
			// queued and are applied on the first call after the lock is lifted, for example after
			// ClearState.
			if( m_isLock  == true  )  return;
			if( m_isDirty == false )  return;

			bool isGround    = m_animator.GetBool (           IS_GROUND );
			bool isRun       = m_animator.GetBool (              IS_RUN );
			bool isAttack    = m_animator.GetBool (           IS_ATTACK );
			float attackAngle= m_animator.GetFloat(         ATTACK_ANGLE );
			bool isJump      = m_animator.GetBool (             IS_JUMP );
			bool isDamage    = m_animator.GetBool (           IS_DAMAGE );
			bool isLieDown   = m_animator.GetBool (          IS_LIEDOWN );

			AnimatorStateInfo stateInfo = m_animator.GetCurrentAnimatorStateInfo( 0 );
			float  normalizedTime   = 0.0f;
			// m_frameContinue still holds the value the previous call left, so carrying the
			// playback position depends on the branch that ran last time. Going from jump (which
			// left it false) to ground starts the new state at 0, while switching between run and
			// stand keeps the current normalized time.
			if( m_frameContinue == true  ) {
				normalizedTime      = stateInfo.normalizedTime;
			}

			string stand            = string.Empty;
			string action           = string.Empty;
			string dir              = string.Empty;
			string angle            = string.Empty;

			// Branch order sets priority: damage beats lying down, which beats jump, then ground;
			// anything else counts as falling. Only the ground and fall branches add an aim
			// suffix.
			if( isDamage == true  ) {
				stand               = "damage";

				// Damage, jump and non-attacking lie-down always start from time 0 and also stop
				// the next call from carrying time over.
				m_frameContinue     = false;
				normalizedTime      = 0.0f;
			} else if( isLieDown == true  ) {
				stand               = "liedown";

				if( isAttack == true  ) {
					action          = "_attack";
					m_frameContinue = true;
				}
				else {
					m_frameContinue = false;
					normalizedTime  = 0.0f;
				}
			} else if( isJump == true  ) {
				stand               = "jump";

				m_frameContinue     = false;
				normalizedTime      = 0.0f;
			} else if( isGround == true  ) {
				if( isRun == true  ) {
					stand           = "run";
				}
				else {
					stand           = "stand";
				}

				if( isAttack == true  ) {
					action          = "_attack";
				}
				// Example: isRun true, isAttack true and MoveX -1 give run_attack_l_ followed by
				// FilterAttackAngle's result for the stored angle with four steps.
				angle               = "_" + FilterAttackAngle( attackAngle, ATTACK_ANGLE_NUM );

				m_frameContinue     = true;
			} else {
				stand               = "fall";
				if( isAttack == true  ) {
					action          = "_attack";
				}
				angle               = "_" + FilterAttackAngle( attackAngle, ATTACK_ANGLE_NUM );

				m_frameContinue     = true;
			}

			dir                     = GetMoveDirAnimationCode();

			// Cleared even when the check below skips Play, so the same name is not rebuilt on
			// later calls until a setter changes something.
			m_isDirty               = false;

			string name             = stand + action + dir + angle;
			// Playing the current state again would restart it, so a running loop is left alone
			// when the built name has not changed.
			if( stateInfo.IsName( name ) == true  )  return;
			m_animator.Play( name, 0, normalizedTime );
		}

		/// <summary>
		/// 右移動モードのステートを設定する.
		/// </summary>
		public void SetStateMoveRight() {
			// Each setter compares the Animator's current values first and returns without marking
			// dirty when they already match, so repeated calls trigger no rebuild.
			if( m_animator.GetFloat( MOVE_X ) == 1.0f  && m_animator.GetBool( IS_RUN ) == true  )  return;

			m_animator.SetFloat( MOVE_X, 1.0f );
			m_animator.SetBool ( IS_RUN, true );

			m_isDirty = true;
		}

		/// <summary>
		/// 左移動モードのステートを設定する.
		/// </summary>
		public void SetStateMoveLeft() {
			if( m_animator.GetFloat( MOVE_X ) == -1.0f && m_animator.GetBool( IS_RUN ) == true  ) {
				return;
			}

			m_animator.SetFloat( MOVE_X, -1.0f );
			m_animator.SetBool ( IS_RUN, true );

			m_isDirty = true;
		}

		/// <summary>
		/// 右移動モードのステートを設定する.
		/// </summary>
		public void SetStateRight() {
			// Same facing as SetStateMoveRight but with isRun false, so the next build picks stand
			// instead of run.
			if( m_animator.GetFloat( MOVE_X ) ==  1.0f && m_animator.GetBool( IS_RUN ) == false  )  return;

			m_animator.SetFloat( MOVE_X,  1.0f );
			m_animator.SetBool ( IS_RUN, false );

			m_isDirty = true;
		}

		/// <summary>
		/// 左移動モードのステートを設定する.
		/// </summary>
		public void SetStateLeft() {
			if( m_animator.GetFloat( MOVE_X ) == -1.0f && m_animator.GetBool( IS_RUN ) == false  )  return;

			m_animator.SetFloat( MOVE_X, -1.0f );
			m_animator.SetBool ( IS_RUN, false );

			m_isDirty = true;
		}

		/// <summary>
		/// 停止モードのステートを設定する.
		/// </summary>
		public void SetStateStop() {
			if( m_animator.GetBool( IS_RUN ) == false  )  return;

			m_animator.SetBool( IS_RUN, false );

			m_isDirty = true;
		}

		/// <summary>
		/// 攻撃モードのステートを設定する.
		/// </summary>
		/// <param name="v">攻撃モードかどうか.</param>
		public void SetStateAttack( bool v ) {
			if( m_animator.GetBool( IS_ATTACK ) == v )  return;

			m_animator.SetBool( IS_ATTACK, v );

			m_isDirty = true;
		}

		/// <summary>
		/// 地上モードのステートを設定する.
		/// </summary>
		public void SetStateGround() {
			// Landing clears jump and lie-down so the ground branch is reached; the early return
			// needs all three flags to match already.
			if( m_animator.GetBool( IS_GROUND  ) == true   &&
				m_animator.GetBool( IS_JUMP    ) == false  &&
				m_animator.GetBool( IS_LIEDOWN ) == false  )  return;

			m_animator.SetBool( IS_GROUND, true );
			m_animator.SetBool( IS_JUMP, false );
			m_animator.SetBool( IS_LIEDOWN, false );

			m_isDirty = true;
		}

		/// <summary>
		/// ジャンプモードのステートを設定する.
		/// </summary>
		public void SetStateJump() {
			if( m_animator.GetBool( IS_GROUND ) == false  &&
				m_animator.GetBool( IS_JUMP     ) == true   )  return;

			m_animator.SetBool( IS_GROUND, false );
			m_animator.SetBool( IS_JUMP, true );
			m_animator.SetBool( IS_LIEDOWN, false );

			m_isDirty = true;
		}

		/// <summary>
		/// 空中モードのステートを設定する.
		/// </summary>
		public void SetStateAir() {
			// isJump is left as it is: after a jump the jump state is still built, while leaving a
			// ledge with isJump false gives fall.
			if( m_animator.GetBool( IS_GROUND ) == false )  return;

			m_animator.SetBool( IS_GROUND, false );
			m_animator.SetBool( IS_LIEDOWN, false );

			m_isDirty = true;
		}

		/// <summary>
		/// 伏せてるモードのステートを設定する.
		/// </summary>
		public void SetStateLieDown() {
			if( m_animator.GetBool( IS_GROUND  ) == true  &&
				m_animator.GetBool( IS_JUMP    ) == false &&
				m_animator.GetBool( IS_LIEDOWN ) == true  )  return;

			m_animator.SetBool( IS_GROUND, true );
			m_animator.SetBool( IS_JUMP, false );
			m_animator.SetBool( IS_LIEDOWN, true );

			m_isDirty = true;
		}

		/// <summary>
		/// 攻撃角度のステートを設定する.
		/// </summary>
		/// <param name="angle">攻撃角度.</param>
		public void SetStateAttackAngle( float angle ) {
			// Both the stored and the new angle go through the same four-step filter, so moving
			// the aim within one step stores nothing and marks nothing dirty.
			if( (int)FilterAttackAngle( m_animator.GetFloat( ATTACK_ANGLE ), ATTACK_ANGLE_NUM ) == (int)FilterAttackAngle( angle, ATTACK_ANGLE_NUM ) )  return;

			m_animator.SetFloat( ATTACK_ANGLE, angle );

			m_isDirty = true;
		}

		/// <summary>
		/// ダメージモードのステートを設定する.
		/// </summary>
		/// <param name="hitPoint">ダメージ箇所.</param>
		public void SetStateDamage( int hitPoint ) {
			// A hit on a different part marks dirty again even while already damaged.
			if( m_animator.GetBool( IS_DAMAGE ) == true  &&
				m_animator.GetInteger( HIT_POINT ) == hitPoint  )  return;

			m_animator.SetBool   ( IS_DAMAGE, true );
			m_animator.SetInteger( HIT_POINT, hitPoint );

			m_isDirty = true;
		}

		/// <summary>
		/// ダメージ回復モードのステートを設定する.
		/// </summary>
		public void SetStateDamageRecovery() {
			if( m_animator.GetBool( IS_DAMAGE ) == false )  return;

			m_animator.SetBool( IS_DAMAGE, false );

			m_isDirty = true;
		}

		/// <summary>
		/// ステートを初期化する.
		/// </summary>
		public void ClearState() {
			// Grounded, idle, facing right with aim 0; with the lock cleared and m_isDirty set,
			// the next build gives stand_r_ followed by the filtered zero angle.
			m_animator.SetBool ( IS_GROUND,     true );
			m_animator.SetBool ( IS_RUN,        false );
			m_animator.SetBool ( IS_ATTACK,     false );
			m_animator.SetFloat( ATTACK_ANGLE,  0.0f );
			m_animator.SetFloat( MOVE_X,        1.0f );
			m_animator.SetFloat( MOVE_Y,        0.0f );
			m_animator.SetBool ( IS_JUMP,       false );
			m_animator.SetBool ( IS_DAMAGE,     false );
			m_animator.SetBool ( IS_LIEDOWN,    false );

			m_isLock  = false;
			m_isDirty = true;
		}


		/// <summary>
		/// 煽りを再生する.
		/// </summary>
		public void PlayUrge() {
			// Direct Play skips the lock and dirty checks and leaves m_isDirty as it is, so a
			// later ChangeAnimation with pending changes can replace this clip unless the
			// controller is locked.
			m_animator.Play( "urge" + GetMoveDirAnimationCode() );
		}

		/// <summary>
		/// 万歳アニメーションを再生する.
		/// </summary>
		public void PlayHurrah() {
			m_animator.Play( "hurrah" + GetMoveDirAnimationCode() );
		}

		/// <summary>
		/// 残念アニメーションを再生する.
		/// </summary>
		public void PlayRegret() {
			m_animator.Play( "regret" + GetMoveDirAnimationCode() );
		}

		/// <summary>
		/// 掴みアニメーションを再生する.
		/// </summary>
		public void PlayGrasb() {
			m_animator.Play( "throw" + GetMoveDirAnimationCode() );
		}

		/// <summary>
		/// 投げるアニメーションを再生する.
		/// </summary>
		public void PlayThrow() {
			m_animator.Play( "throw02" + GetMoveDirAnimationCode() );
		}

		/// <summary>
		/// 移動方向文字列を取得する.
		/// </summary>
		/// <returns>移動方向文字列.</returns>
		public string GetMoveDirAnimationCode() {
			float moveX     = m_animator.GetFloat( MOVE_X );
			// A MoveX of exactly 0 counts as right; only negative values give _l.
			if( moveX < 0.0f  )  return "_l";
			else                 return "_r";
		}
	}
}
