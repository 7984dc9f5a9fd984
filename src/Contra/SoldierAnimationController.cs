/*
 * Keeps an enemy foot soldier's Animator in step with its behaviour. SetState methods write
 * parameters and call SetDirty only when a value changes. ChangeAnimation then turns those
 * parameters into one state name made of posture, attack type, facing and aim, and plays it unless
 * it is already current. The parameter hashes are public statics, so other code can address the
 * same parameters. The Play methods jump straight to fixed entrance, hide, grab and throw states,
 * and ClearState resets every parameter to an airborne, idle, right-facing default.
 */
using UnityEngine;

namespace Contra {
	/// <summary>
	/// 敵歩兵のAnimatorを管理するコントローラ.
	/// </summary>
	public class SoldierAnimationController : ContraAnimationController {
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
			// Lock is checked before dirty, so changes made while locked stay pending until the
			// lock is lifted.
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

			// Priority is damage, then ground, then fall. isJump is never read here, so a jump
			// shows as fall because SetStateJump clears isGround.
			if( isDamage == true  ) {
				stand      = "damage";
			} else if( isGround == true  ) {
				if( isRun == true  ) {
					stand  = "run";
				}
				else {
					stand  = "stand";
				}

				// Only grounded attacks get an attack type and a two-step filtered aim. Grounded
				// non-attacks always end in _0, and damage and fall get no aim suffix.
				if( isAttack == true  ) {
					action     = "_attack";

					// If isAttack is true but no type flag is set, the action stays plain _attack.
					// Example: standing, shooting and facing left gives stand_attack_shot_l_
					// followed by the filtered angle.
					if( isAttackTypeShot == true  ) {
						action += "_shot";
					} else if( isAttackTypePunch == true  ) {
						action += "_punch";
					} else if( isAttackTypeBomb == true  ) {
						action += "_bomb";
					}
					angle           = "_" + FilterAttackAngle( attackAngle, ATTACK_ANGLE_NUM );
				} else {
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

			// Cleared before the check below, so an unchanged name is not rebuilt on later calls
			// until something marks the controller dirty again.
			m_isDirty          = false;

			string name        = stand + action + dir + angle;

			// Skips Play when the built state is already current, so a looping clip is not
			// restarted; no start time is passed to Play.
			AnimatorStateInfo stateInfo = m_animator.GetCurrentAnimatorStateInfo(0);
			if( stateInfo.IsName( name ) == true  )  return;
			m_animator.Play( name, 0 );
		}

		/// <summary>
		/// 右を向く
		/// </summary>
		public void SetStateRight() {
			// Turns without touching isRun, so a running soldier keeps running the other way.
			if( m_animator.GetFloat( MOVE_X ) == 1.0F )  return;

			m_animator.SetFloat( MOVE_X, 1.0F );

			SetDirty();
		}

		/// <summary>
		/// 左を向く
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
			// Only the target flag is checked here. Each of the three type setters clears the
			// other two, and ClearState clears all three, so within this class at most one type is
			// on at a time.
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
			// Landing also clears isJump; the early return needs both flags to match already.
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
			// Only isGround is cleared; isJump keeps its value, and ChangeAnimation builds fall
			// either way.
			if( m_animator.GetBool( IS_GROUND ) == false )  return;

			m_animator.SetBool( IS_GROUND, false );

			SetDirty();
		}

		/// <summary>
		/// 攻撃角度のステートを設定する.
		/// </summary>
		/// <param name="angle">攻撃角度.</param>
		public void SetStateAttackAngle( float angle ) {
			// Compares truncated raw angles, not filtered ones: 30.2 to 30.9 is ignored, while
			// 30.9 to 31.0 stores the angle and marks dirty even if both fall in the same filtered
			// step.
			if( (int)m_animator.GetFloat( ATTACK_ANGLE ) == (int)angle )  return;

			m_animator.SetFloat( ATTACK_ANGLE, angle );

			SetDirty();
		}

		/// <summary>
		/// ダメージモードのステートを設定する.
		/// </summary>
		/// <param name="hitPoint">ダメージ箇所.</param>
		public void SetStateDamage( int hitPoint ) {
			// A hit on a different part marks dirty again even while already damaged;
			// ChangeAnimation does not read HIT_POINT.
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
			// Direct Play calls skip the lock and dirty checks. A later ChangeAnimation with
			// pending changes can replace these clips unless the controller is locked. PlayHide
			// plays this same state.
			m_animator.Play( "e01_08_appear" + GetMoveDirAnimationCode() );
		}

		/// <summary>
		/// 画面奥に向かっていく敵の登場アニメーションを再生する.
		/// </summary>
		public void PlayBackgroundHideStand() {
			m_animator.Play( "e01_11_appear_b01" + GetMoveDirAnimationCode() );
		}

		/// <summary>
		/// 画面奥に向かっていく敵が画面内に入ってきた時の、銃で向かえる姿勢のアニメを再生する.
		/// </summary>
		public void PlayBackgroundEnter() {
			m_animator.Play( "e01_10_appear02" + GetMoveDirAnimationCode() );
		}
		/// <summary>
		/// 画面奥に向かっていく敵が画面内に入ってきた時のアニメを再生する.
		/// </summary>
		public void PlayBackgroundEnterStand() {
			m_animator.Play( "e01_12_appear_b02" + GetMoveDirAnimationCode() );
		}

		/// <summary>
		/// 隠れるモード.
		/// </summary>
		public void PlayHide() {
			m_animator.Play( "e01_08_appear" + GetMoveDirAnimationCode() );
		}

		/// <summary>
		/// 掴まれアニメーションを再生する.
		/// </summary>
		public void PlayGrasb() {
			// Builds the same damage_l or damage_r name ChangeAnimation uses when isDamage is set,
			// so a later rebuild finds it current and does not restart it.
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
			// isGround goes to false, so the next build gives fall_r. m_isLock is not touched, so
			// a locked controller stays locked.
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
			// Zero counts as right; only negative MoveX gives _l.
			if( moveX < 0.0F )  return "_l";
			else                      return "_r";
		}

	}
}
