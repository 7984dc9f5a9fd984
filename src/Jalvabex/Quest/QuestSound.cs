/*
 * Holds the audio labels and delays used in quest battles and plays them through
 * USnd.AudioManager. The static EnablePlaySound flag gates PlaySound and, through it, the
 * countdown sounds; QuestResumePlay turns it off briefly while restoring modes. PlaySoundAsync is
 * a coroutine that waits before playing. PlaySoundTimerCountDown decides each frame whether the
 * remaining time has just crossed the alert time, or a whole second within the last ten.
 */
using System;
using System.Collections;

namespace Jalvabex.Quest {
  public class QuestSound {
    /// <summary>
    /// Some labels are shared: LABEL_SABER and LABEL_REFLECT use the same one, as do LABEL_FAST_ON
    /// and LABEL_AUTO.
    /// </summary>
    public const string LABEL_SABER              = "se_battle_lightsaber_swing" ;
    public const string LABEL_BLASTER            = "se_battle_gun_fire" ;
    public const string LABEL_REFLECT            = "se_battle_lightsaber_swing" ;
    public const string LABEL_DAMAGE             = "se_battle_boss_dengeki" ;
    public const string LABEL_HEAL               = "se_battle_heal_01" ;
    public const string LABEL_FAST_ON            = "se_sys_check" ;
    public const string LABEL_FAST_OFF           = "se_sys_tap" ;
    public const string LABEL_AUTO               = "se_sys_check" ;
    public const string LABEL_PAUSE              = "se_sys_menu_entr" ;
    public const string LABEL_PLAYER_CARD_SELECT = "se_sys_window_opn" ;
    public const string LABEL_PLAYER_CARD_SET    = "se_battle_trap_on" ;
    public const string LABEL_ENEMY_CARD_SET     = "se_evolve_eff1" ;
    public const string LABEL_CONTAINER_APPEAR   = "se_battle_vs" ;
    public const string LABEL_CONTAINER_COUNT    = "se_evolve_eff3" ;
    public const string LABEL_PLAYER_DAMAGE      = "se_battle_attack" ;
    public const string LABEL_ENEMY_DAMAGE       = "se_battle_boss_gun_critical" ;
    public const string LABEL_VEHICLE_SET        = "se_event_join_me_univ" ;
    public const string LABEL_VEHICLE_ATTACK     = "se_start_xwing" ;
    public const string LABEL_SKILL              = "se_battle_skill" ;
    public const string LABEL_FORCESIDE          = "se_nwquest_forcebonus" ;
    public const string LABEL_LEADER             = "se_nwquest_leaderbonus" ;
    public const string LABEL_WIN                = "bg_new_hope_2" ;
    public const string LABEL_LOSE               = "bg_carbon_freeze_2" ;
    public const string LABEL_PLAYER_CARD_DEAD   = "se_fusion_finish" ;
    public const string LABEL_ENEMY_CARD_DEAD    = "se_battle_boss_gun_fire_p" ;
    public const string LABEL_PLAYER_CARD_MOVE   = "se_forcebattle_switch" ;
    public const string LABEL_ENEMY_CARD_MOVE    = "se_cancel" ;
    public const string LABEL_PLAYER_CARD_INHAND = "se_forcebattle_apr_dark" ;
    public const string LABEL_TIME_ALERT         = "se_start_error" ;
    public const string LABEL_TIME_COUNT         = "se_battle_god_text" ;
    public const float WIN_SOUND_WAIT1           = 0.5f ;
    public const float WIN_SOUND_WAIT2           = 1.5f ;
    public const float LOSE_SOUND_WAIT           = 1.0f ;
    /// <summary>
    /// Below this many seconds the countdown ticks once per whole second.
    /// </summary>
    private const float COUNT_TIME               = 10.0f;
    
    /// <summary>
    /// Static, so a single flag is shared by every caller.
    /// </summary>
    private static bool enablePlaySound           = true;
    public static bool EnablePlaySound {
      get{
        return enablePlaySound;
      }
      set {
        enablePlaySound = value;
      }
    }
    public static void PlaySound(string label) {
      if (EnablePlaySound == false) {
        return;
      }

      USnd.AudioManager.Play(label,-1.0f);
    }

    /// <summary>
    /// Waits time seconds, or a random delay between 0 and time when randomize is true, then plays
    /// the label. It does not check EnablePlaySound.
    /// </summary>
    public static IEnumerator PlaySoundAsync(string label,float time, bool randomize = false) {
      float t = (randomize) ? UnityEngine.Random.Range(0f, time) : time;

      yield return new UnityEngine.WaitForSeconds(t);

      USnd.AudioManager.Play(label,-1.0f);
    }
    public static void PlaySoundTimerCountDown(float alerttime, float old_time, float delta_time) {
      // The remaining time after this frame; nothing plays when it is above alerttime or below
      // zero.
      var now_time = old_time - delta_time;
      if (now_time > alerttime || now_time < 0.0f) {
        return;
      }

      // Frames longer than 0.1 seconds, measured by Unity's own deltaTime rather than delta_time,
      // play nothing.
      if (UnityEngine.Time.deltaTime <= 0.1f) {
        if (now_time <= COUNT_TIME) {
          // 10->1 is Loud Alert
          if ((int)old_time > (int)now_time) {
            PlaySound(LABEL_TIME_COUNT);
          }
        } else if (now_time <= alerttime) {
          // Plays once as the time crosses alerttime from above, for example alerttime 30 with old
          // 30.01 and now 29.99. This branch only runs while the remaining time is above ten
          // seconds.
          if (now_time < alerttime && old_time > alerttime) {
            PlaySound(LABEL_TIME_ALERT);
          }
        }
      }
    }
  }
}
