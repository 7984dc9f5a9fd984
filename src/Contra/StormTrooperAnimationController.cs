/*
 * Maps an enemy trooper's gameplay state to Animator states. Setters store flags and floats in the
 * Animator and call SetDirty only when a stored value changes. ChangeAnimation later combines
 * posture, attack type, facing and a two-step aim into one state name and plays it if it differs
 * from the current one. The entrance Play methods use fixed state names with no facing suffix,
 * while hide, grab and throw add _l or _r. ClearState leaves the trooper airborne, idle, facing
 * right and marked dirty.
 */
using UnityEngine;

namespace Contra {
	/// <summary>
	/// 特使兵のAnimatorを管理するコントローラ.
	/// </summary>
	public class StormTrooperAnimationController : ContraAnimationController {
		/// <summary>
		/// 照準角度番号.
		/// </summary>
		private const int ATTACK_ANGLE_NUM       = 2;

		/// <summary>
		/// 設置しているかどうかのトリガー変数名.
		/// </summary>
		public  static readonly int IS_GROUND           = Animator.StringToHash( "isGround" );
		/// <summary>
		/// 走っているかどうかのトリガー変数名.
		/// </summary>
		public  static readonly int IS_RUN              = Animator.StringToHash( "isRun" );
		/// <summary>
		/// 攻撃中かどうかのトリガー変数名.
		/// </summary>
		public  static readonly int IS_ATTACK           = Animator.StringToHash( "isAttack" );
		/// <summary>
		/// 攻撃タイプ(撃つ)トリガー変数名.
		/// </summary>
		public  static readonly int ATTACK_TYPE_SHOT    = Animator.StringToHash( "AttackTypeShot" );
		/// <summary>
		/// 攻撃タイプ(殴る)トリガー変数名.
		/// </summary>
		public  static readonly int ATTACK_TYPE_PUNCH   = Animator.StringToHash( "AttackTypePunch" );
		/// <summary>
		/// 攻撃タイプ(投げる)トリガー変数名.
		/// </summary>
		public  static readonly int ATTACK_TYPE_BOMB    = Animator.StringToHash( "AttackTypeBomb" );

		/// <summary>
		/// 照準の角度変数名.
		/// </summary>
		public  static readonly int ATTACK_ANGLE        = Animator.StringToHash( "AttackAngle" );

		/// <summary>
		/// 移動方向水平軸変数名.
		/// </summary>
		public  static readonly int MOVE_X              = Animator.StringToHash( "MoveX" );

		/// <summary>
		/// 移動方向垂直軸変数名.
		/// </summary>
		public  static readonly int MOVE_Y              = Animator.StringToHash( "MoveY" );

		/// <summary>
		/// ジャンプしているかどうかのトリガー変数名.
		/// </summary>
		public  static readonly int IS_JUMP             = Animator.StringToHash( "isJump" );

		/// <summary>
		/// 被弾した際の部位.
		/// </summary>
		public  static readonly int HIT_POINT           = Animator.StringToHash( "HitPoint" );

		/// <summary>
		/// ダメージ状態かどうかのトリガー変数名名.
		/// </summary>
		public  static readonly int IS_DAMAGE           = Animator.StringToHash( "isDamage" );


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
			// Returning on the lock first leaves m_isDirty set, so the rebuild happens once the
			// lock is released.
			if( m_isLock  == true  )  return;
			if( m_isDirty == false )  return;

			bool isGround          = m_animator.GetBool ( IS_GROUND );
			bool isRun             = m_animator.GetBool ( IS_RUN );

			bool isAttack          = m_animator.GetBool ( IS_ATTACK );
			bool isAttackTypeShot  = m_animator.GetBool ( ATTACK_TYPE_SHOT );
			bool isAttackTypePunch = m_animator.GetBool ( ATTACK_TYPE_PUNCH );
			bool isAttackTypeBomb  = m_animator.GetBool ( ATTACK_TYPE_BOMB );

			float attackAngle      = m_animator.GetFloat( ATTACK_ANGLE );
			float moveX            = m_animator.GetFloat( MOVE_X );

			bool isDamage          = m_animator.GetBool ( IS_DAMAGE );

			string stand         = string.Empty;
			string action        = string.Empty;
			string dir           = string.Empty;
			string angle         = string.Empty;

			// Order gives damage top priority, then grounded, then everything else as fall. isJump
			// is not consulted, so a jumping trooper, whose isGround SetStateJump cleared, builds
			// fall.
			if( isDamage == true  ) {
				stand      = "damage";
			} else if( isGround == true  ) {
				if( isRun == true  ) {
					stand  = "run";
				}
				else {
					stand  = "stand";
				}

				if( isAttack == true  ) {
					action     = "_attack";

					// Only one type suffix is added, checked in the order shot, punch, bomb.
					// Example: running right with punch gives run_attack_punch_r_ followed by the
					// aim.
					if( isAttackTypeShot == true  ) {
						action += "_shot";
					} else if( isAttackTypePunch == true  ) {
						action += "_punch";
					} else if( isAttackTypeBomb == true  ) {
						action += "_bomb";
					}
					// The filtered angle is cast to int before joining, so the suffix holds only
					// the integer part of the result.
					angle           = "_" + (int)FilterAttackAngle( attackAngle, ATTACK_ANGLE_NUM );
				} else {
					// A grounded trooper that is not attacking always uses aim _0, whatever
					// ATTACK_ANGLE holds.
					angle           = "_0";
				}
			} else {
				stand          = "fall";
			}

			// MoveX of exactly 0 counts as right.
			if( moveX < 0.0F ) {
				dir            = "_l";
			}
			else {
				dir            = "_r";
			}

			// Cleared before the current-state check, so a result that needs no Play is still
			// marked handled.
			m_isDirty          = false;

			string name        = stand + action + dir + angle;

			// Calling Play on the state already running would restart it, so the call is skipped
			// when the name matches.
			AnimatorStateInfo stateInfo = m_animator.GetCurrentAnimatorStateInfo(0);
			if( stateInfo.IsName( name ) == true  )  return;
			m_animator.Play( name, 0 );
		}

		/// <summary>
		/// 右を向く.
		/// </summary>
		public void SetStateRight() {
			// Changes facing only; the run flag stays as it was.
			if( m_animator.GetFloat( MOVE_X ) == 1.0F )  return;

			m_animator.SetFloat( MOVE_X, 1.0F );

			SetDirty();
		}

		/// <summary>
		/// 左を向く.
		/// </summary>
		public void SetStateLeft() {
			if( m_animator.GetFloat( MOVE_X ) == -1.0F )  return;

			m_animator.SetFloat( MOVE_X, -1.0F );

			SetDirty();
		}

		/// <summary>
		/// 右移動モードのステートを設定する.
		/// </summary>
		public void SetStateMoveRight() {
			if( m_animator.GetFloat( MOVE_X ) == 1.0F  &&
				m_animator.GetBool ( IS_RUN ) == true  )  return;

			m_animator.SetFloat( MOVE_X, 1.0F );
			m_animator.SetBool ( IS_RUN, true );

			SetDirty();
		}

		/// <summary>
		/// 左移動モードのステートを設定する.
		/// </summary>
		public void SetStateMoveLeft() {
			if( m_animator.GetFloat( MOVE_X ) == -1.0F  &&
				m_animator.GetBool ( IS_RUN ) == true   )  return;

			m_animator.SetFloat( MOVE_X, -1.0F);
			m_animator.SetBool ( IS_RUN, true);

			SetDirty();
		}

		/// <summary>
		/// 停止モードのステートを設定する.
		/// </summary>
		public void SetStateStop() {
			if( m_animator.GetBool( IS_RUN ) == false )  return;

			m_animator.SetBool( IS_RUN, false );

			SetDirty();
		}

		/// <summary>
		/// 攻撃モードのステートを設定する.
		/// </summary>
		/// <param name="v">攻撃モードかどうか.</param>
		public void SetStateAttack( bool v ) {
			if( m_animator.GetBool( IS_ATTACK ) == v )  return;

			m_animator.SetBool( IS_ATTACK, v );

			SetDirty();
		}

		/// <summary>
		/// 射撃モードのステートを設定する.
		/// </summary>
		public void SetStateAttackTypeShot() {
			bool v = true;
			// Turning one attack type on clears the other two, so at most one suffix can apply;
			// the early return checks only the target flag.
			if( m_animator.GetBool( ATTACK_TYPE_SHOT ) == v )  return;

			m_animator.SetBool( ATTACK_TYPE_SHOT, v );
			m_animator.SetBool( ATTACK_TYPE_PUNCH, false );
			m_animator.SetBool( ATTACK_TYPE_BOMB, false );

			SetDirty();
		}

		/// <summary>
		/// 殴打モードのステートを設定する.
		/// </summary>
		public void SetStateAttackTypePunch() {
			bool v = true;
			if( m_animator.GetBool( ATTACK_TYPE_PUNCH ) == v )  return;

			m_animator.SetBool( ATTACK_TYPE_SHOT, false );
			m_animator.SetBool( ATTACK_TYPE_PUNCH, v );
			m_animator.SetBool( ATTACK_TYPE_BOMB, false );

			SetDirty();
		}

		/// <summary>
		/// 爆撃モードのステートを設定する.
		/// </summary>
		public void SetStateAttackTypeBomb() {
			bool v = true;
			if( m_animator.GetBool( ATTACK_TYPE_BOMB ) == v )  return;

			m_animator.SetBool( ATTACK_TYPE_SHOT, false );
			m_animator.SetBool( ATTACK_TYPE_PUNCH, false );
			m_animator.SetBool( ATTACK_TYPE_BOMB, v );

			SetDirty();
		}

		/// <summary>
		/// 地上モードのステートを設定する.
		/// </summary>
		public void SetStateGround() {
			// Landing requires isGround true and isJump false; either mismatch rewrites both and
			// marks dirty.
			if( m_animator.GetBool( IS_GROUND  ) == true  &&
				m_animator.GetBool( IS_JUMP    ) == false )  return;

			m_animator.SetBool( IS_GROUND, true );
			m_animator.SetBool( IS_JUMP, false );

			SetDirty();
		}

		/// <summary>
		/// ジャンプモードのステートを設定する.
		/// </summary>
		public void SetStateJump() {
			if( m_animator.GetBool( IS_GROUND ) == false  &&
				m_animator.GetBool( IS_JUMP   ) == true   )  return;

			m_animator.SetBool( IS_GROUND, false );
			m_animator.SetBool( IS_JUMP, true );

			SetDirty();
		}

		/// <summary>
		/// 空中モードのステートを設定する.
		/// </summary>
		public void SetStateAir() {
			// isJump is kept, so the build still gives fall until SetStateGround runs.
			if( m_animator.GetBool( IS_GROUND ) == false )  return;

			m_animator.SetBool( IS_GROUND, false );

			SetDirty();
		}

		/// <summary>
		/// 攻撃角度のステートを設定する.
		/// </summary>
		/// <param name="angle">攻撃角度.</param>
		public void SetStateAttackAngle( float angle ) {
			// Angles are compared after truncation without filtering: 44.8 and 44.1 count as
			// equal, but 44.9 to 45.0 marks dirty.
			if( (int)m_animator.GetFloat( ATTACK_ANGLE ) == (int)angle )  return;

			m_animator.SetFloat( ATTACK_ANGLE, angle );

			SetDirty();
		}

		/// <summary>
		/// ダメージモードのステートを設定する.
		/// </summary>
		/// <param name="hitPoint">ダメージ箇所.</param>
		public void SetStateDamage( int hitPoint ) {
			// The same hit part while already damaged is ignored; a new part marks dirty again.
			if( m_animator.GetBool(  IS_DAMAGE ) == true  &&
				m_animator.GetInteger( HIT_POINT ) == hitPoint  )  return;

			m_animator.SetBool   ( IS_DAMAGE, true );
			m_animator.SetInteger( HIT_POINT, hitPoint );

			SetDirty();
		}

		/// <summary>
		/// ダメージ回復モードのステートを設定する.
		/// </summary>
		public void SetStateDamageRecovery() {
			if( m_animator.GetBool( IS_DAMAGE ) == false )  return;

			m_animator.SetBool( IS_DAMAGE, false );

			SetDirty();
		}



		/// <summary>
		/// 画面奥に向かっていく敵の登場アニメーションを再生する.
		/// </summary>
		public void PlayBackgroundHide() {
			// Entrance states have no facing suffix, so they play the same whatever MoveX holds.
			// Direct Play skips the lock and dirty checks.
			m_animator.Play( "e02_18_appear_cabin" );
		}

		/// <summary>
		/// 画面奥に向かっていく敵の登場アニメーションを再生する.
		/// </summary>
		public void PlayBackgroundHideStand() {
			m_animator.Play( "e02_21_appear_door_01" );
		}

		/// <summary>
		/// 画面奥に向かっていく敵が画面内に入ってきた時の、銃で向かえる姿勢のアニメを再生する.
		/// </summary>
		public void PlayBackgroundEnter() {
			m_animator.Play( "e02_20_appear_cabin_02" );
		}
		/// <summary>
		/// 画面奥に向かっていく敵が画面内に入ってきた時のアニメを再生する.
		/// </summary>
		public void PlayBackgroundEnterStand() {
			m_animator.Play( "e02_22_appear_door_02" );
		}

		/// <summary>
		/// 隠れるモード.
		/// </summary>
		public void PlayHide() {
			// Unlike the entrance states, this one adds the facing suffix from MoveX.
			m_animator.Play( "e02_19_appear_barricade" + GetMoveDirAnimationCode() );
		}

		/// <summary>
		/// 掴まれアニメーションを再生する.
		/// </summary>
		public void PlayGrasb() {
			// Plays the same damage_l or damage_r name ChangeAnimation builds under isDamage, so a
			// rebuild while damaged leaves it running.
			m_animator.Play( "damage" + GetMoveDirAnimationCode() );
		}

		/// <summary>
		/// 投げられアニメーションを再生する.
		/// </summary>
		public void PlayThrow() {
			m_animator.Play( "damage_throw" + GetMoveDirAnimationCode() );
		}

		/// <summary>
		/// ステートを初期化する.
		/// </summary>
		public void ClearState() {
			// With isGround false and MoveX 1 the next build gives fall_r; m_isLock is not reset
			// here.
			m_animator.SetBool ( IS_GROUND,           false );
			m_animator.SetBool ( IS_RUN,              false );
			m_animator.SetBool ( IS_ATTACK,           false );
			m_animator.SetBool ( IS_JUMP,             false );
			m_animator.SetBool ( IS_DAMAGE,           false );

			m_animator.SetBool ( ATTACK_TYPE_BOMB,    false );
			m_animator.SetBool ( ATTACK_TYPE_PUNCH,   false );
			m_animator.SetBool ( ATTACK_TYPE_SHOT,    false );

			m_animator.SetFloat( ATTACK_ANGLE,        0.0F );
			m_animator.SetFloat( MOVE_X,              1.0F );
			m_animator.SetFloat( MOVE_Y,              0.0F );

			m_animator.SetInteger( HIT_POINT,         0 );

			SetDirty();
		}

		/// <summary>
		/// 移動方向文字列を取得する.
		/// </summary>
		/// <returns>移動方向文字列.</returns>
		public string GetMoveDirAnimationCode() {
			float moveX     = m_animator.GetFloat( MOVE_X );
			// Zero and positive MoveX both give _r.
			if( moveX < 0.0F )  return "_l";
			else                      return "_r";
		}

	}
}
