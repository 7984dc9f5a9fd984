/*
 * Names the sound clips used in quests and plays them through DNSound, either at once, after a
 * fixed or random delay, or as timer warnings. Some labels share a clip: saber and reflect use the
 * same one, and so do fast-on and auto. The wait values are given for callers to time the win and
 * lose sounds.
 */
using UnityEngine;
using System.Collections;

namespace JALVABEX.Quest
{
	public class QuestSound {
		public static readonly string LABEL_SABER                = "se_battle_lightsaber_swing";
		public static readonly string LABEL_BLASTER              = "se_battle_gun_fire";
		public static readonly string LABEL_REFLECT              = "se_battle_lightsaber_swing";
		public static readonly string LABEL_DAMAGE               = "se_battle_boss_dengeki";
		public static readonly string LABEL_HEAL                 = "se_battle_heal_01";
		public static readonly string LABEL_FAST_ON              = "se_sys_check";
		public static readonly string LABEL_FAST_OFF             = "se_sys_tap";
		public static readonly string LABEL_AUTO                 = "se_sys_check";
		public static readonly string LABEL_PAUSE                = "se_sys_menu_entr";
		public static readonly string LABEL_PLAYER_CARD_SELECT   = "se_sys_window_opn";
		public static readonly string LABEL_PLAYER_CARD_SET      = "se_battle_trap_on";
		public static readonly string LABEL_ENEMY_CARD_SET       = "se_evolve_eff1";
		public static readonly string LABEL_CONTAINER_APPEAR     = "se_battle_vs";
		public static readonly string LABEL_CONTAINER_COUNT      = "se_evolve_eff3";
		public static readonly string LABEL_PLAYER_DAMAGE        = "se_battle_attack";
		public static readonly string LABEL_ENEMY_DAMAGE         = "se_battle_boss_gun_critical";
		public static readonly string LABEL_VEHICLE_SET          = "se_event_join_me_univ";
		public static readonly string LABEL_VEHICLE_ATTACK       = "se_start_xwing";
		public static readonly string LABEL_SKILL				 = "se_battle_skill";
		public static readonly string LABEL_FORCESIDE			 = "se_nwquest_forcebonus";
		public static readonly string LABEL_LEADER				 = "se_nwquest_leaderbonus";
		public static readonly string LABEL_WIN                  = "bg_new_hope_2";
		public static readonly string LABEL_LOSE                 = "bg_carbon_freeze_2";
		public static readonly string LABEL_PLAYER_CARD_DEAD     = "se_fusion_finish";
		public static readonly string LABEL_ENEMY_CARD_DEAD      = "se_battle_boss_gun_fire_p"; 
		public static readonly string LABEL_PLAYER_CARD_MOVE     = "se_forcebattle_switch";
		public static readonly string LABEL_ENEMY_CARD_MOVE      = "se_cancel";
		public static readonly string LABEL_PLAYER_CARD_INHAND   = "se_forcebattle_apr_dark";
		public static readonly string LABEL_TIME_ALERT           = "se_start_error";
		public static readonly string LABEL_TIME_COUNT           = "se_battle_god_text";
		public static readonly float  WIN_SOUND_WAIT1            = 0.5f;
		public static readonly float  WIN_SOUND_WAIT2            = 1.5f;
		public static readonly float  LOSE_SOUND_WAIT            = 1.0f;
		/// <summary>
		/// Seconds left at which the one-time alert sounds, and below which the per-second count
		/// starts.
		/// </summary>
		private static readonly float ALERT_TIME                 = 31.0f;
		private static readonly float COUNT_TIME                 = 11.0f;

		public static void PlaySound(string label){
			DNSound.PlayWithName(label, -1, 100, false, false);
		}
		
		/// <summary>
		/// With randomize set, the delay is drawn uniformly from 0 up to time; otherwise it is
		/// exactly time.
		/// </summary>
		public static IEnumerator PlaySoundAsync(string label, float time, bool randomize = false){
			float t = randomize ? Random.Range(0f, time) : time;
			yield return new WaitForSeconds(t);
			DNSound.PlayWithName(label, -1, 100, false, false);
		}

		/// <summary>
		/// Works on remaining time, where cur_time is what is left after this frame. Nothing plays
		/// above 31 seconds, below zero, or on frames longer than 0.1 seconds. Below 11 seconds,
		/// the count plays each time the whole-second part drops; for example, 10.02 going to 9.97
		/// plays it.
		/// </summary>
		public static void PlaySoundTimerCountDown( float old_time, float delta_time ){
			float cur_time = old_time - delta_time;
			if( (cur_time > ALERT_TIME) || (cur_time < 0.0f) ){
				return;
			}

			if( (Time.deltaTime <= 0.1f) ){
				if( cur_time < COUNT_TIME ){
					if( (((int)old_time) > ((int)cur_time)) ){
						PlaySound( LABEL_TIME_COUNT );
					}
				}
				else if( (cur_time < ALERT_TIME) && ((cur_time < ALERT_TIME) && (old_time > ALERT_TIME)) ){
					PlaySound( LABEL_TIME_ALERT );
				}
			}
		}
	}
}
