/*
 * Defines the sound ids the engine works with: master and category groups, an empty stage list,
 * and the full set of playable labels, each enum closing with a _Max member equal to its count of
 * real entries. LabelString turns every label except Label_Max into its member-name string once,
 * during type initialization. SoundEngine's Play and Stop take label strings and compare them to
 * LabelString.NON to reject the no-sound label, while its category calls map Category members to
 * names.
 */
using UnityEngine;

namespace Contra
{
	public class SoundDefine
	{
		#region MasterNum

		/// <summary>
		/// Master groups numbered from 0, so Master_Max is 2, the count of real groups;
		/// SoundEngine.SetVolume does not read this enum but walks AudioManager's own master name
		/// list.
		/// </summary>
		public enum Master
		{
			BGM = 0,
			SE,
			Master_Max
		}
		#endregion

		#region CategoryNum

		/// <summary>
		/// Category values run from BGM 0 to SE_DUCK 3, so Category_Max is 4;
		/// SoundEngine.StopCategory and SetCategoryVolume turn each member, Category_Max included,
		/// into a string of the same name before calling AudioManager.
		/// </summary>
		public enum Category
		{
			BGM = 0,
			SE_UI,
			SE_ACT,
			SE_DUCK,
			Category_Max
		}
		#endregion

		#region StageNum

		/// <summary>
		/// Holds only Stage_Max, set to 0, so the enum names no stages and a loop from 0 up to
		/// Stage_Max runs no times.
		/// </summary>
		public enum Stage
		{
			Stage_Max = 0
		}
		#endregion

		#region MusicLabel

		/// <summary>
		/// Numbering starts at -1 for NON so that CT_BG_TITLE is 0 and the last label,
		/// CT_SE_DUCKING_02, is 62, which makes Label_Max 63, the count of real labels; NON stays
		/// outside that 0-based range.
		/// </summary>
		public enum Label
		{
			/// <summary>
			/// Its string "NON" is what SoundEngine.PlaySound and Stop refuse before touching
			/// AudioManager.
			/// </summary>
			NON = -1,
			CT_BG_TITLE,
			CT_BG_STAGE_01,
			CT_BG_STAGE_02,
			CT_BG_STAGE_03,
			CT_BG_BOSS,
			CT_BG_RESULT,
			CT_BG_CLEAR,
			CT_BG_GAMEOVER,
			CT_SE_TAP_01,
			CT_SE_TAP_02,
			CT_SE_TAP_03,
			CT_SE_CANCEL_01,
			CT_SE_SELECT_01,
			CT_SE_ERROR,
			CT_SE_OPEN,
			CT_SE_COUNT_01,
			CT_SE_COUNT_02,
			CT_SE_HISCORE,
			CT_SE_CONGRA,
			CT_SE_SUCCESS,
			CT_SE_FAILED,
			CT_SE_TIMEUP_01,
			CT_SE_TIMEUP_02,
			CT_SE_PLY_SHOT_01,
			CT_SE_PLY_SHOT_02,
			CT_SE_PLY_THROW,
			CT_SE_PLY_DAMAGE,
			CT_SE_PLY_DEAD_01,
			CT_SE_ENE_SHOT_01,
			CT_SE_ENE_THROW,
			CT_SE_BOMB_LANDING,
			CT_SE_ENE_DAMAGE_01,
			CT_SE_ENE_DEAD_01,
			CT_SE_POWERUP,
			CT_SE_RECOVER,
			CT_SE_BOMB_01,
			CT_SE_BOMB_02,
			CT_SE_BOMB_03,
			CT_SE_SBIKE_MOVE_L,
			CT_SE_SBIKE_MOVE_R,
			CT_SE_SBIKE_ALERT_L,
			CT_SE_SBIKE_ALERT_R,
			CT_SE_SBIKE_ATTACK_L,
			CT_SE_SBIKE_ATTACK_R,
			CT_SE_AT_READY_02,
			CT_SE_AT_WALK,
			CT_SE_AT_HATCH,
			CT_SE_AT_READY,
			CT_SE_AT_LOCKON,
			CT_SE_AT_READY_03,
			CT_SE_AT_ATTACK,
			CT_SE_CANNON_READY,
			CT_SE_CANNON_SHOT,
			CT_SE_R2_01,
			CT_SE_R2_02,
			CT_SE_3PO,
			CT_SE_3PO_02,
			CT_SE_GIM_WOOD,
			CT_SE_GIM_STONE,
			CT_SE_GIM_FLOOR,
			CT_SE_SHUTTER,
			CT_SE_DUCKING_01,
			CT_SE_DUCKING_02,
			/// <summary>
			/// Count marker only; LabelString has no string for it.
			/// </summary>
			Label_Max
		}

		/// <summary>
		/// One field per Label member except Label_Max, each built with Enum.ToString so the text
		/// equals the member name, e.g. CT_BG_TITLE gives "CT_BG_TITLE". Being static readonly,
		/// every conversion runs once at type initialization and later reads reuse the same string.
		/// A new Label member needs a matching field added here by hand, or callers using
		/// LabelString have no string for it.
		/// </summary>
		public class LabelString
		{
			/// <summary>
			/// SoundEngine compares incoming labels to this value with string.Equals, a
			/// case-sensitive ordinal check, so only the exact text "NON" is rejected.
			/// </summary>
			public static readonly string NON		= SoundDefine.Label.NON.ToString();
			public static readonly string CT_BG_TITLE		= SoundDefine.Label.CT_BG_TITLE.ToString();
			public static readonly string CT_BG_STAGE_01	= SoundDefine.Label.CT_BG_STAGE_01.ToString();
			public static readonly string CT_BG_STAGE_02	= SoundDefine.Label.CT_BG_STAGE_02.ToString();
			public static readonly string CT_BG_STAGE_03	= SoundDefine.Label.CT_BG_STAGE_03.ToString();
			public static readonly string CT_BG_BOSS		= SoundDefine.Label.CT_BG_BOSS.ToString();
			public static readonly string CT_BG_RESULT		= SoundDefine.Label.CT_BG_RESULT.ToString();
			public static readonly string CT_BG_CLEAR		= SoundDefine.Label.CT_BG_CLEAR.ToString();
			public static readonly string CT_BG_GAMEOVER	= SoundDefine.Label.CT_BG_GAMEOVER.ToString();
			public static readonly string CT_SE_TAP_01		= SoundDefine.Label.CT_SE_TAP_01.ToString();
			public static readonly string CT_SE_TAP_02		= SoundDefine.Label.CT_SE_TAP_02.ToString();
			public static readonly string CT_SE_TAP_03		= SoundDefine.Label.CT_SE_TAP_03.ToString();
			public static readonly string CT_SE_CANCEL_01	= SoundDefine.Label.CT_SE_CANCEL_01.ToString();
			public static readonly string CT_SE_SELECT_01	= SoundDefine.Label.CT_SE_SELECT_01.ToString();
			public static readonly string CT_SE_ERROR		= SoundDefine.Label.CT_SE_ERROR.ToString();
			public static readonly string CT_SE_OPEN		= SoundDefine.Label.CT_SE_OPEN.ToString();
			public static readonly string CT_SE_COUNT_01	= SoundDefine.Label.CT_SE_COUNT_01.ToString();
			public static readonly string CT_SE_COUNT_02	= SoundDefine.Label.CT_SE_COUNT_02.ToString();
			public static readonly string CT_SE_HISCORE		= SoundDefine.Label.CT_SE_HISCORE.ToString();
			public static readonly string CT_SE_CONGRA		= SoundDefine.Label.CT_SE_CONGRA.ToString();
			public static readonly string CT_SE_SUCCESS		= SoundDefine.Label.CT_SE_SUCCESS.ToString();
			public static readonly string CT_SE_FAILED		= SoundDefine.Label.CT_SE_FAILED.ToString();
			public static readonly string CT_SE_TIMEUP_01	= SoundDefine.Label.CT_SE_TIMEUP_01.ToString();
			public static readonly string CT_SE_TIMEUP_02	= SoundDefine.Label.CT_SE_TIMEUP_02.ToString();
			public static readonly string CT_SE_PLY_SHOT_01	= SoundDefine.Label.CT_SE_PLY_SHOT_01.ToString();
			public static readonly string CT_SE_PLY_SHOT_02	= SoundDefine.Label.CT_SE_PLY_SHOT_02.ToString();
			public static readonly string CT_SE_PLY_THROW	= SoundDefine.Label.CT_SE_PLY_THROW.ToString();
			public static readonly string CT_SE_PLY_DAMAGE	= SoundDefine.Label.CT_SE_PLY_DAMAGE.ToString();
			public static readonly string CT_SE_PLY_DEAD_01	= SoundDefine.Label.CT_SE_PLY_DEAD_01.ToString();
			public static readonly string CT_SE_ENE_SHOT_01	= SoundDefine.Label.CT_SE_ENE_SHOT_01.ToString();
			public static readonly string CT_SE_ENE_THROW	= SoundDefine.Label.CT_SE_ENE_THROW.ToString();
			public static readonly string CT_SE_BOMB_LANDING	= SoundDefine.Label.CT_SE_BOMB_LANDING.ToString();
			public static readonly string CT_SE_ENE_DAMAGE_01	= SoundDefine.Label.CT_SE_ENE_DAMAGE_01.ToString();
			public static readonly string CT_SE_ENE_DEAD_01 = SoundDefine.Label.CT_SE_ENE_DEAD_01.ToString();
			public static readonly string CT_SE_POWERUP		= SoundDefine.Label.CT_SE_POWERUP.ToString();
			public static readonly string CT_SE_RECOVER		= SoundDefine.Label.CT_SE_RECOVER.ToString();
			public static readonly string CT_SE_BOMB_01		= SoundDefine.Label.CT_SE_BOMB_01.ToString();
			public static readonly string CT_SE_BOMB_02		= SoundDefine.Label.CT_SE_BOMB_02.ToString();
			public static readonly string CT_SE_BOMB_03		= SoundDefine.Label.CT_SE_BOMB_03.ToString();
			public static readonly string CT_SE_SBIKE_MOVE_L	= SoundDefine.Label.CT_SE_SBIKE_MOVE_L.ToString();
			public static readonly string CT_SE_SBIKE_MOVE_R	= SoundDefine.Label.CT_SE_SBIKE_MOVE_R.ToString();
			public static readonly string CT_SE_SBIKE_ALERT_L	= SoundDefine.Label.CT_SE_SBIKE_ALERT_L.ToString();
			public static readonly string CT_SE_SBIKE_ALERT_R	= SoundDefine.Label.CT_SE_SBIKE_ALERT_R.ToString();
			public static readonly string CT_SE_SBIKE_ATTACK_L= SoundDefine.Label.CT_SE_SBIKE_ATTACK_L.ToString();
			public static readonly string CT_SE_SBIKE_ATTACK_R= SoundDefine.Label.CT_SE_SBIKE_ATTACK_R.ToString();
			public static readonly string CT_SE_AT_READY_02	= SoundDefine.Label.CT_SE_AT_READY_02.ToString();
			public static readonly string CT_SE_AT_WALK		= SoundDefine.Label.CT_SE_AT_WALK.ToString();
			public static readonly string CT_SE_AT_HATCH		= SoundDefine.Label.CT_SE_AT_HATCH.ToString();
			public static readonly string CT_SE_AT_READY		= SoundDefine.Label.CT_SE_AT_READY.ToString();
			public static readonly string CT_SE_AT_LOCKON	= SoundDefine.Label.CT_SE_AT_LOCKON.ToString();
			public static readonly string CT_SE_AT_READY_03	= SoundDefine.Label.CT_SE_AT_READY_03.ToString();
			public static readonly string CT_SE_AT_ATTACK	= SoundDefine.Label.CT_SE_AT_ATTACK.ToString();
			public static readonly string CT_SE_CANNON_READY	= SoundDefine.Label.CT_SE_CANNON_READY.ToString();
			public static readonly string CT_SE_CANNON_SHOT	= SoundDefine.Label.CT_SE_CANNON_SHOT.ToString();
			public static readonly string CT_SE_R2_01		= SoundDefine.Label.CT_SE_R2_01.ToString();
			public static readonly string CT_SE_R2_02		= SoundDefine.Label.CT_SE_R2_02.ToString();
			public static readonly string CT_SE_3PO		= SoundDefine.Label.CT_SE_3PO.ToString();
			public static readonly string CT_SE_3PO_02	= SoundDefine.Label.CT_SE_3PO_02.ToString();
			public static readonly string CT_SE_GIM_WOOD	= SoundDefine.Label.CT_SE_GIM_WOOD.ToString();
			public static readonly string CT_SE_GIM_STONE	= SoundDefine.Label.CT_SE_GIM_STONE.ToString();
			public static readonly string CT_SE_GIM_FLOOR	= SoundDefine.Label.CT_SE_GIM_FLOOR.ToString();
			public static readonly string CT_SE_SHUTTER	= SoundDefine.Label.CT_SE_SHUTTER.ToString();
			public static readonly string CT_SE_DUCKING_01	= SoundDefine.Label.CT_SE_DUCKING_01.ToString();
			/// <summary>
			/// Field order mirrors Label but does not matter, since each field is read by name.
			/// </summary>
			public static readonly string CT_SE_DUCKING_02	= SoundDefine.Label.CT_SE_DUCKING_02.ToString();
		}
		#endregion
	}
}
