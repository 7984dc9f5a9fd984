/*
 * Collects battle-scene settings into one static class: resource and scene-object paths, shader
 * names, timing and frame counts, layout tables, display strings, and enums for attributes, action
 * results, skill effects, weapons, card types and outcomes. It also has two small holder types,
 * two integer conversion helpers and a no-argument delegate type. Apart from BLASTER_SPEED, the
 * fields are public static and not readonly, so any code can reassign them at runtime and every
 * later reader sees the new value. Array fields have fixed lengths, so an index at or past that
 * length throws IndexOutOfRangeException.
 */
using UnityEngine;
using System;

/// <summary>
/// Has no instance fields or instance methods, so callers use the static members and nested types
/// directly.
/// </summary>
public class BattleDefine
{
	/// <summary>エントリー演出：表示モード</summary>
	public enum ENTRY_DISP_MODE
	{
		/// <summary>ALLY</summary>
		DISP_MODE_ALLY				= 0,
		/// <summary>通常参加</summary>
		DISP_MODE_INTRUDE			= 1,
		/// <summary>演出のみ：NPC</summary>
		DISP_MODE_NPC_REINFORCEMENT	= 2,
		/// <summary>演出のみ：プレイヤー</summary>
		DISP_MODE_PLAYER_REINFORCEMENT = 3
	}

	/// <summary>アイコン演出：表示モード</summary>
	public enum ICON_DISP_MODE
	{
		/// <summary>演出無し</summary>
		DISP_MARK_NONE						= 0,
		/// <summary>EP-C（白枠金アイコン）あり</summary>
		DISP_MARK_EVENT_P					= 1,
		/// <summary>改造（白枠緑アイコン）あり</summary>
		DISP_MARK_VEHICLE_CUSTOMIZED		= 2,
		/// <summary>EP-Cと改造（共に）あり</summary>
		DISP_MARK_EVENT_P_AND_VEHICLE_CUSTOMIZED	= 3,
		/// <summary>ALLYアイコン</summary>
		DISP_MARK_ALLY	= 4
	}
	//-----------------------------------------
	// SkillInfo
	//-----------------------------------------
	public class SkillInfo
	{
		/// <summary>
		/// Both fields are public and mutable, so any holder of a SkillInfo can change the text
		/// after construction.
		/// </summary>
		public string name;
		public string comment;

		/// <summary>
		/// Stores both strings exactly as passed, with no null or empty check, so a null name or
		/// comment stays null.
		/// </summary>
		public SkillInfo(string name, string comment)
		{
			this.name		= name;
			this.comment	= comment;
		}
	}
    //-----------------------------------------
    // RendererBlock
    //-----------------------------------------
	public struct RendererBlock
	{
		/// <summary>
		/// RendererBlock is a struct, so assigning it copies the two fields, but both are
		/// references, so every copy points at the same Texture2D and Renderer objects.
		/// </summary>
		public Texture2D   tex;
		public Renderer  render;

		/// <summary>
		/// Both arguments are assigned as given, so either field may be null if a caller passes
		/// null.
		/// </summary>
		public RendererBlock(Texture2D tex_, Renderer render_)
		{
			tex    = tex_;
			render = render_;
		}
	}
	//文字列パス
    public static string NOISE_TEXTURE_PATH = "2DImage/Battle/Effect/Noise";
    public static string URL = "http://assets.example/amw/grievous/img/";
    public static string EXTENSION = "_ms.png";
    public static string VEHICLE_EXTENSION = ".png";
    /// <summary>
    /// Two entries: the ally label is at index 0 and the enemy label at index 1. SIDE further down
    /// uses the same two-slot order with the owner first.
    /// </summary>
    public static string[] GROUP_NAME = { "Card_Ally", "Card_Enemy" };
    public static string CARD_PARENT_PATH = "Card/";
    public static string EFFECT_CARD_PATH = "Prefab/Battle/EffectCard";
    public static string EFFECT_WEAPON_PATH = "Prefab/Battle/EffectWeapon";
    public static string MAGNA_GUARD_WEAPON_PATH = "Prefab/Battle/MagnaGuard";
    /// <summary>
    /// These paths share the Content/ prefix, so renaming that node in the scene means updating
    /// every one of these strings.
    /// </summary>
    public static string BG_BLACK = "Content/HUD/Black";
    public static string BG_GRAY_UP_SCALEFORM = "Content/Gray/Up";
    public static string BG_GRAY_DOWN_SCALEFORM = "Content/Gray/Down";
    public static string BG_BLACK_SCALEFORM = "Content/Black";
    public static string BTN_PAUSE_LABEL = "Content/Button/Pause/Label";
    public static string SPEED_SLIDER = "Content/HUD/Slider";
    public static string IMAGE_BATTLE_STRENGTH = "Content/HUD/Battle_Strength";
    /// <summary>
    /// Ends with an underscore and is not a complete path by itself; a suffix has to be appended
    /// before it is used.
    /// </summary>
    public static string IMAGE_PANEL = "Content/HUD/Panel_";
    public static string IMAGE_CUTIN = "Content/HUD/Cutin";
    public static string IMAGE_ICON_ALLY = "2DImage/Battle/Other/IconAlly";
    public static string IMAGE_ICON_VEHICLE = "2DImage/Battle/Other/IconVehicle";
    public static string IMAGE_ICON_EVENT_P = "2DImage/Battle/Other/IconEPC";
    public static string IMAGE_SHADOW = "2DImage/Battle/Other/Shadow";
    public static string IMAGE_HP_DAMAGE_GAUGE = "2DImage/Battle/Other/GaugeDamage";
    public static string IMAGE_HP_GAUGE = "2DImage/Battle/Other/GaugeDamageHp";
    public static string IMAGE_CUTIN_STAR = "2DImage/Battle/UI/CutinStar";
    public static string IMAGE_CUTIN_STAR_BLUE = "2DImage/Battle/UI/CutinStarBlue";
    public static string IMAGE_CUTIN_STAR_RED = "2DImage/Battle/UI/CutinStarRed";
    public static string IMAGE_BG = "Main Camera/Background";
    public static string IMAGE_BG_PATH = "BattleBg00";
    public static string IMAGE_DEFAULT_CARD = "2DImage/Card/ThumbCardEmpty";
    public static int SPEED_SLIDER_POS = 150;


    public static float BLASTER_DIE_TIME = 2.5f;

	public static float	ICON_STACK_NUM_SPEED		= 0.05f;
    //各種Effect秒数
    public static float[] CAMERA_BATTLE_START_SPEED = new float[] { 1.2f, 2f, 2f, 2f, 3f };
    /// <summary>
    /// Holds the same values as CARD_EFFECT_SCALE, but Vector3 is a struct, so each field is
    /// separate and changing one does not change the other.
    /// </summary>
    public static Vector3 RECOVER_CHARACTER_BASE_SCALE = new Vector3(2.4f, 1.7f, 1f);
    public static float RECOVER_VEHICLE_SCALE = 0.54f;
    public static float BATTLE_START_END_TIME = 2.0f;
    /// <summary>
    /// Counted in frames, not seconds, so the real duration depends on frame rate: 30 frames take
    /// one second at 30 fps and half a second at 60 fps.
    /// </summary>
    public static int EF_TALK_WAIT_FRAME_NUM = 30;
    public static int EF_DEAD_FRAME_NUM = 20;
    public static int EF_RISE_FRAME_NUM = 15;
    public static int EF_RISE_PANEL_FRAME_NUM = 20;
    /// <summary>
    /// Unlike the frame counts around it, this value is in seconds.
    /// </summary>
    public static float EF_RISE_PANEL_TIME = 0.5f;
    public static int EF_DAMAGE_FRAME_NUM = 15;
    public static int EF_AVOID_FRAME_NUM = 12;
    public static float EF_AVOID_UP_POS = 1f;
    public static float EF_AVOID_SLIDE_POS = 0.4f;
    public static int EF_DAMAGE_VEHICLE_FRAME_NUM = 20;
    /// <summary>
    /// Four entries, so valid indexes are 0 to 3; the frame count falls as the index rises, from 15
    /// at index 0 down to 5 at index 3.
    /// </summary>
    public static int[] MOVE_FRAME_NUM = { 15, 12, 8, 5 };
    public static int EF_BATTLE_STRENGTH_FRAME_NUM = 30;
    public static float EF_BATTLE_STRENGTH_POS1 = 27f;
    public static float EF_BATTLE_STRENGTH_POS2 = -3f;
    public static float EF_BATTLE_STRENGTH_POS1_INIT = 12f;
    /// <summary>
    /// Declared as float although it counts frames, so arithmetic with it yields a float without a
    /// cast.
    /// </summary>
    public static float EF_POP_HP_FRAME_NUM = 30f;
    public static float EF_POP_HP_POS = 0.5f;
    /// <summary>
    /// Four entries that rise by 8 per index, from 22 at index 0 to 46 at index 3.
    /// </summary>
    public static float[] EF_STAR_SPEED = { 22, 30, 38, 46 };
    /// <summary>
    /// Four entries that fall by 5 per index, from 25 to 10 frames.
    /// </summary>
    public static int[] EF_CARD_SLIDE_FRAME_NUM = { 25, 20, 15, 10 };
    public static float EF_CARD_BLINK_FRAME_NUM = 10f;
    public static float EF_CARD_BLINK_SCALE = 1.5f;
    /// <summary>
    /// readonly fixes only the array reference; its four elements can still be overwritten at
    /// runtime.
    /// </summary>
    public static readonly float[] BLASTER_SPEED = { 0.2f, 0.25f, 0.3f, 0.4f };
    /// <summary>
    /// At 60 fps, 300 frames last five seconds; at 30 fps they last ten.
    /// </summary>
    public static int EF_CUTIN_FRAME_NUM = 300;
    public static int EF_CUTIN_FADE_FRAME_NUM = 10;
    public static int CUTIN_ID_THRESHOLD = 1000;
    public static float[] VEHICLE_DAMAGE_EXPLOSION_RANGE = {-0.5f, 0.5f, -0.3f, 0.3f, -0.1f, -0.3f};
    public static float VEHICLE_DAMAGE_ANIM_SPEED = 1f;
    public static float VEHICLE_DAMAGE_WAIT = 0.1f;
    public static float VEHICLE_DAMAGE_SHAKE = -0.5f;
    public static int VEHICLE_DEATH_EXPLOSION_COUNT = 2;
    /// <summary>
    /// Offsets only along z, by 0.7; x and y are left unchanged.
    /// </summary>
    public static Vector3 BULLET_DIFF = new Vector3(0.0f, 0.0f, 0.7f);
    public static float SHADOW_Z_DIFF = 0.15f;
    public static float SKILL_TITLE_TO_TEXT_TIME = 3.0f;
    public static float SKILL_NEXT_SKILL_TIME = 1.0f;
    public static float LIGHTSABER4_SPEED = 2f;
    public static float LIGHTSABER_SPEED = 1.5f;
    public static float CUTIN_BG_ALPHA = 0.8f;
    public static float END_WAIT_TIME = 2.5f;
    public static float BLOCK_TIME = 1.0f;
    public static float SELF_DESTRUCT_EXPLOSION_SCALE = 3f;
    public static Vector3[] DEATH_STAR_LASER_POS = { new Vector3(0f, 1.75f, 1.65f), new Vector3(0f, 2.1f, 0.1f) };
    public static Vector3 DEATH_STAR_STANBY_SCALE = new Vector3(2.14f, 1.5f, 1f);
    public static Vector3 TARKIN_MERCILESS_ACTION = new Vector3(-0.75f, 0.45f, -0.1f);
    public static Vector3[] LEADER_SKILL_EFFECT_POS = { new Vector3(0f, 0.7f, -3.5f), new Vector3(0f, 0.7f, -4.5f) };
    public static string LEADER_SKILL_EFFECT_PATH = "Prefab/Battle/Leader";
    public static Vector2 CUTIN_ALLY_MSG_POS = new Vector2(0f, 60f);
    public static Vector2 CUTIN_ALLY_MSG_SCALE = new Vector2(300f, 86f);
    public static float STUN_SCALE = 2.1f;
    public static float MAGNA_GUARD_WEAPON_SPEED = 1.5f;
    public static float TARKIN_WEAPON_SPEED = 1.5f;
    public static string[] SIDE = { "owner", "enemy" };
    /// <summary>
    /// MIN and MAX are a pair, 0.3 and 0.55, and MIN is below MAX.
    /// </summary>
    public static float EXPLOSION_VEHICLE_MIN = 0.3f;
    public static float EXPLOSION_VEHICLE_MAX = 0.55f;
    public static float EXPLOSION_VEHICLE_DESTROY = 3.0f;
    //カメラ形状等
    public static Vector3 CAMERA_INIT_POS = new Vector3(0.0f, 0.0f, -2.5f);
    public static float CAMERA_INIT_ANGLE = 45.0f;
    public static Vector3 CARD_EFFECT_SCALE = new Vector3(2.4f, 1.7f, 1f);
    public static float CARD_AVOID_TIME = 0.5f;
    public static float CARD_DEATH_TIME = 0.5f;
    public static float CARD_VEHICLE_DEATH_TIME = 0.8f;
    public static float EFFECT_RANDOMIZE_TIME = 0.5f;
    public static float WIN_SOUND_WAIT1 = 0.5f;
    public static float WIN_SOUND_WAIT2 = 1.5f;
    public static float LOSE_SOUND_WAIT = 1f;
    public static float CAMERA_DISTANCE = 10f;
    public static float CAMERA_POSITION = 7f;
    //デッキ配置等
    public static int DECK_X = 6;
    public static int DECK_Y = 3;
    /// <summary>
    /// One x position per column, running from -1.42 at index 0 to 1.52 at index 5.
    /// </summary>
    public static float[] DECK_POS_X = { -1.42f, -0.85f, -0.26f, 0.33f, 0.9f, 1.52f };
    /// <summary>
    /// -0f compares equal to 0f, so this is zero on y.
    /// </summary>
    public static float DECK_POS_Y = -0f;
    /// <summary>
    /// Two rows of three z values each; the second row is the first row reversed. For example,
    /// [0,2] is -4.5 and [1,2] is -3.4.
    /// </summary>
    public static float[,] DECK_INIT_POS_Z = { { -3.4f, -3.95f, -4.5f }, { -4.5f, -3.95f, -3.4f } };
    public static Vector3 ALLY_INIT_POS = new Vector3(0f, 0.35f, 0f);
    /// <summary>
    /// Differs from ALLY_INIT_POS only in z (7 against 0), so the two sides start 7 units apart on
    /// z.
    /// </summary>
    public static Vector3 ENEMY_INIT_POS = new Vector3(0f, 0.35f, 7f);
    /// <summary>
    /// Two entries, 0.65 and 6.45.
    /// </summary>
    public static float[] moveInitTable = { 0.65f, 6.45f };
    /// <summary>
    /// Seven entries spaced 0.6 apart: entry k is 1.25 + 0.6k, so index 6 gives 4.85. The count
    /// matches MOVE_TURN (7).
    /// </summary>
    public static float[] moveFrontTable = { 1.25f, 1.85f, 2.45f, 3.05f, 3.65f, 4.25f, 4.85f };
    public static float VEHICLE_SCALE_RATE = 0.1f;
    public static float VEHICLE_MOVE_X = 0.6f;
    public static float VEHICLE_MOVE_Y = 0.6f;
    public static float VEHICLE_SCALE = 3f;
    public static int WAIT_FRAME_NUM = 15;
    public static int ENTRY_FRAME_NUM = 20;
    public static float ENTRY_DISTANCE = 0.5f;
    public static int MOVE_TURN = 7;
    public static int TURN_INTERVAL = 10;
    //Image位置等
    public static int IMAGE_PANEL_FY = 10;
    public static int IMAGE_PANEL_TY = 30;
    public static int FADE_FRAME_NUM = 15;
    public static int IMAGE_BATTLE_STRENGTH_FX = 0;
    public static int IMAGE_BATTLE_STRENGTH_FY = -80;
    public static int IMAGE_BATTLE_STRENGTH_TX = 0;
    public static int IMAGE_BATTLE_STRENGTH_TY = -60;
    /// <summary>
    /// At 60 fps, 45 frames take 0.75 seconds and 60 frames take one second.
    /// </summary>
    public static int TEXT_TITLE_TO_TEXT_FRAME_NUM = 45;
    public static int TEXT_END_TEXT_FRAME_NUM = 60;
    public static float PANEL_TEXT_CARD_SKILL_POS = -90;

    //TEXT
    public static string[] TEXT_EVENT = new string[10];
	public static string ATTRIBUTE_BONUS_STRING_TITLE		= "フォースボーナス！";
	public static string ATTRIBUTE_BONUS_STRING_TEXT		= "自分と同じフォースに属する全ユニットのATKとDEFにボーナス！";
	public static string LEADER_SKILL_STRING_TITLE			= "リーダーカードボーナス！";
	public static string LEADER_SKILL_STRING_TEXT			= "リーダーカードの存在で全ユニットの士気がアップ！ATKとDEFにボーナス！";
	public static string BATTLE_STRENGTH_TEXT				= "戦闘力";
    public static string BGM_TITLE = "bg_sith_spacecraft";

    //ペナルティ
    public static string PUNISH_WIN_STRING = "対戦相手に\nペナルティ発生！";
    public static string PUNISH_LOSE_STRING = "弱い相手を狙ったので\nペナルティ発生！";

    //トラップ
    public static string TRAP_WIN_STRING = "設計図はシールドによって守られた！";
    public static string TRAP_LOSE_STRING = "相手のシールドが発動！\nバトルに負けてしまった。";

	// バトル中のカード表示用
	/// <summary>キャラカード：カードの横を「1」とした時の縦比</summary>
	public static float	CARD_RATIO						= 1.4285715f;
	public static float	CARD_ANIMATION_SPEED			= 2.0f;
    /// <summary>カードの演出アニメーションスピード</summary>
    public static float CARD_EFFECT_ANIMATION_SPEED = 1.5f;
	/// <summary>
	/// A half-second wait, followed by a decrease step of 0.05.
	/// </summary>
	public static float	HP_BAR_WAIT_TIME				= 0.5f;
	public static float	HP_BAR_DECREASE_SPEED			= 0.05f;
	/// <summary>ALLY右下のアイコン位置</summary>
	public static Vector3	ICON_ALLY_POS				= new Vector3(0.45f, 0.45f, -0.1f);
	/// <summary>改造右下のアイコン位置</summary>
	public static Vector3	ICON_VEHICLE_CUSTOMIZED_POS	= new Vector3(0.45f, 0.45f, -0.1f);
	/// <summary>EXVワンポイント右下のアイコン位置</summary>
	public static Vector3	ICON_EPC_POS				= new Vector3(0.45f, 0.45f, -0.1f);
	/// <summary>右下アイコンの拡大率</summary>
	public static Vector3	ICON_SCALE					= new Vector3(2.0f, 1.6f, 1.0f);
	/// <summary>アイコン右上の位置</summary>
	public static Vector3	ICON_STACK_POS				= new Vector3(-0.35f, 0.4f, -0.01f);
	public static Vector3	ICON_STACK_SCALE			= new Vector3(0.5f, 0.2f, 1.0f);
	public static float		FLOAT_SPEED					= 0.006f;	// カードの浮く速さ
	public static float		SHADOW_SPEED				= 0.01f;
	/// <summary>
	/// Seven entries each in FLOAT_UPPER_LIMIT, FLOAT_LOWER_LIMIT and SHADOW_SCALE. At every index
	/// the upper limit is at least the lower limit (index 2: 0.3 against 0.1). Indexes 0 and 5 are
	/// zero in both limit tables.
	/// </summary>
	public static float[]	FLOAT_UPPER_LIMIT			= { 0.000f, 0.150f, 0.300f, 0.400f, 0.500f, 0.0f, 0.6f };
	public static float[]	FLOAT_LOWER_LIMIT			= { 0.000f, 0.000f, 0.100f, 0.200f, 0.300f, 0.0f, 0.4f };
	public static float[]	SHADOW_SCALE				= { 0.000f, 0.700f, 1.500f, 1.500f, 2.000f, 1.0f, 2.0f };
	/// <summary>透過Shader</summary>
	public static string	SHADER_TRANSPARENT			= "Unlit/Transparent";
	public static string	SHADER_TRANSPARENT_COLOR	= "Custom/Transparent";
	public static string	SHADER_ADDITIVE				= "Particles/Additive";
	public static string    SHADER_CLOAKING_DEVICES     = "Custom/NoiseScroll";

	/// <summary>
	/// Relies on Convert.ToInt32: null gives 0, a boxed double rounds to the nearest even number
	/// (2.5 gives 2, 3.5 gives 4), and a string is parsed in the current culture. An out-of-range
	/// value throws OverflowException, and a non-convertible object throws InvalidCastException.
	/// </summary>
	public static int ToInt(object obj)
	{
		return Convert.ToInt32(obj);
	}

	/// <summary>
	/// Follows the same Convert rules as ToInt but uses the 64-bit range, so values above
	/// int.MaxValue succeed here and overflow in ToInt.
	/// </summary>
	public static long ToInt64(object obj)
	{
		return Convert.ToInt64(obj);
	}

	/// <summary>
	/// Takes no arguments and returns nothing, so any parameterless void method or lambda fits it.
	/// </summary>
	public delegate void BattleMethod();

	//Enum
	public enum ATTRIBUTE
	{
		NONE    = 0,
        LIGHT   = 1,
        DARK    = 2,
        NEUTRAL = 3,
	}
	/// <summary>
	/// Values run from 0 to 12, then jump to 901 and 999. A cast from an int outside these gives an
	/// unnamed value, which no name-based switch case matches.
	/// </summary>
	public enum ACTION_RESULT
	{
		NONE          = 0,            // 結果なし
		RECOVER       = 1,            // 回復
		AVOID         = 2,            // 回避

		DAMAGE        = 3,            // ダメージ
		DEFEAT        = 4,            // 撃退
		REFLECT_DAMAGE= 5,            // リフレクション被ダメージ
		REFLECT_DEFEAT= 6,            // リフレクション被撃退
		STUN_BY_FORCE = 7,            // フォース演出
		STUN_BY_BLASTER=8,            // ブラスター演出
        STUN_BY_ION_CANNON = 9,       // イオンブラスター演出
        SELF_DESTRUCT = 10,           // 自爆攻撃ダメージ
        SELF_DESTRUCT_DEFEAT = 11,    // 自爆攻撃撃退
        REFLECT_AVOID = 12,           // リフレクション回避

		RESULT_STUN_NO_EFFECT = 901,  // 麻痺なし成功（自分ダメージ用）
        //エラー用(本来ありえない)
		RESULT_NO_EFFECT = 999        // 効果なし
	}
    /// <summary>
    /// No member equals 0, so default(EFFECT_TYPE) matches no named value. The numbers have gaps
    /// (11 to 19, 27 and others), and source order is not numeric order: CLOAKING_DEVICES (118) is
    /// listed before SHIELD (111).
    /// </summary>
    public enum EFFECT_TYPE
    {
        /// <summary>ATK上昇</summary>
        ATK_UP = 1,

        /// <summary>DEF上昇</summary>
        DEF_UP = 2,

        /// <summary>ATK低下</summary>
        ATK_DOWN = 3,

        /// <summary>DEF低下</summary>
        DEF_DOWN = 4,
        
        /// <summary>攻撃時、命中上昇</summary>
        ACC_UP = 5,

        /// <summary>回避率の上昇</summary>
        EVA_UP = 6,

        /// <summary>攻撃時、命中下降</summary>
        ACC_DOWN = 7,

        /// <summary>回避率の下降</summary>
        EVA_DOWN = 8,

        /// <summary>スキル効果ターン上昇</summary>
        ATK_TIME_UP = 9,

        /// <summary>Blasterリフレクション</summary>
        REFLECT_BLASTER = 10,

        /// <summary>ATK/DEFの上昇</summary>
        ALL_UP = 20,

        /// <summary>自分のATK,DEF上昇（攻撃した対象自身のATK,DEFを上昇させる）</summary>
        SELF_ALL_UP_OBIWAN = 21,

        /// <summary>自分のATK,DEF上昇（攻撃された対象自身のATK,DEFを上昇させる）</summary>
        SELF_ALL_UP_ANAKIN = 22,

        /// <summary>THE_GRAND_MASTER</summary>
        THE_GRAND_MASTER = 23,

        SITH_DICTATOR = 24,

        /// <summary>自陣のユニットが攻撃を受けた場合、確率で回避上昇効果発動※Obi-wan 特異スキル</summary>
        EVA_UP_ACCELERATE= 25,

        /// <summary>自陣のユニットが攻撃を受けた場合、ターン・カウント・アクティブ時、確率で回避上昇効果発動</summary>
        COUNTER_EVA_UP = 26,

        SCAPEGOAT_ATK_DOWN = 28,

        ATTACK_ACCURACY_UP_BY_SAME_RACE_COUNT = 40,

        ALL_ATK_DOWN = 50,

        /// <summary>自陣ユニットのかず。Yodaスキル専用 のための暫定コード）</summary>
        EVA_UP_BY_ON_SIDE_COUNT = 60,

        /// <summary>副作用付きのスキルが効果無しになります。汎用のためスキルには直書きしない</summary>
        SKILLEFFECT_CUT = 100,

        /// <summary>スキル効果ターン終了後すぐにスキル効果を終了させる（デス・スターのデバフ対策）</summary>
        TURNSKILLEFFECT_CUT = 101,

        /// <summary>自爆攻撃実行</summary>
        SELF_DESTRUCT = 102,

        /// <summary>デス・スター</summary>
        DEATH_STAR = 103,

        /// <summary>ドロイデカ本体の回避率上昇</summary>
        DECOY_EVA_UP = 104,

        /// <summary>サーベル・ダンス　倍率スキル</summary>
        SABER_DANCE = 106,

        /// <summary>対象が敵シールド隊の場合に、ブラスターへの脆弱性付与</summary>
        CONCENTRATED_FIRE = 107,

        DEF_EVA_UP = 108,

        ATK_ACC_EVA_UP_DEF_DOWN = 109,

        DEF_EVA_UP_FOR_LIGHTSAVER = 110,

        CLOAKING_DEVICES = 118,

        /// <summary>シールド無効Flgをつける場合に使用</summary>
        SHIELD = 111,
        /// <summary>
        /// From here on the values start at 100001, well apart from the skill-effect numbers above.
        /// </summary>
        ENTRY = 100001,
        LEADER = 100002,
        LEADER_VEHICLE = 100003,
        STUN = 100004,
        DAMAGE_SAVER = 100005,
        DIE_LEADER = 100006,
        SKILL = 100007,
        DESTINY = 100008,
        PARRY = 100009,

        VEHICLE_AVOID = 100010,
        EXPLOSION = 100011
    }
	// 攻撃結果のリフレクション処理
	public enum REFLECT_FLAG
	{
     	NONE = 0,					// リフレクションは発生しない
  		LAUNCH,						// 発動した時
		AVOID_SABER,				// ライトセーバーで回避された時
		AVOID_SHIELD,				// シールドで回避された時
		DAMAGE						// 相手がダメージ食らう時
	}
	/// <summary>
	/// Values run without gaps from 0 to 15, so any int in that range casts to a named category.
	/// </summary>
	public enum WEAPON_CATEGORY
	{
		WEAPON_CATEGORY_SABER				= 0,		// ビームサーベル
		WEAPON_CATEGORY_SABER2				= 1,		// ビームサーベル二刀流
		WEAPON_CATEGORY_SABER4				= 2,		// ビームサーベル四刀流
		WEAPON_CATEGORY_LIGHTNING			= 3,		// フォース・ライトニング
		WEAPON_CATEGORY_BLASTER				= 4,		// ブラスター
		WEAPON_CATEGORY_BLOW				= 5,		// ドロイド拳
		WEAPON_CATEGORY_THROW_STONE			= 6,		// 投石
		WEAPON_CATEGORY_BIG_BLASTER			= 7,		// 大型ブラスター
		WEAPON_CATEGORY_LASER				= 8,		// レーザー
		WEAPON_CATEGORY_AREA				= 9,		// 範囲
		WEAPON_CATEGORY_MAGNAGUARD			= 10,		// マグナガード
		WEAPON_CATEGORY_HUGE_CREATURE		= 11,		// モンスター
		WEAPON_CATEGORY_RECOVER				= 12,		// 回復
		WEAPON_CATEGORY_RECOVER_EX			= 13,		// 回復(+味方の行動合戦力を回復)
		WEAPON_CATEGORY_FLAME_THROWER		= 14,		// 火炎放射
        WEAPON_CATEGORY_SABERDM             = 15,       // ダーク・マウル・セイバー
    }
	/// <summary>
	/// Values mostly sit in blocks of ten that follow the order of WEAPON_CATEGORY (1 to 4 single
	/// saber, 11 to 18 two blades, 21 to 24 four blades), but some break the pattern, such as 215.
	/// Dividing by ten therefore does not reliably give the category.
	/// </summary>
	public enum WEAPON_TYPE
	{
		WEAPON_TYPE_SABER_BLUE							= 1,		// 青			
		WEAPON_TYPE_SABER_RED							= 2,		// 赤			
		WEAPON_TYPE_SABER_GREEN							= 3,		// 緑
		WEAPON_TYPE_SABER_PURPLE						= 4,		// 紫

		WEAPON_TYPE_SABER2_BLUE							= 11,		// 青			
		WEAPON_TYPE_SABER2_RED							= 12,		// 赤			
		WEAPON_TYPE_SABER2_GREEN						= 13,		// 緑	
		WEAPON_TYPE_SABER2_PURPLE						= 14,		// 紫			
		WEAPON_TYPE_SABER2_BLUE2						= 15,		// 青(2)			
		WEAPON_TYPE_SABER2_RED2							= 16,		// 赤(2)			
		WEAPON_TYPE_SABER2_GREEN2						= 17,		// 緑(2)			
		WEAPON_TYPE_SABER2_PURPLE2						= 18,		// 紫(2)
		WEAPON_TYPE_SABER2_BLUEGREEN					= 215,		// 青緑(ルーク・オビワン限定)
			
		WEAPON_TYPE_SABER4_BLUE							= 21,		// 青			
		WEAPON_TYPE_SABER4_RED							= 22,		// 赤			
		WEAPON_TYPE_SABER4_GREEN						= 23,		// 緑	
		WEAPON_TYPE_SABER4_PURPLE						= 24,		// 紫
			
		WEAPON_TYPE_LIGHTNING							= 31,		// フォース・ライトニング
			
		WEAPON_TYPE_BLASTER_BLUE						= 41,		// 青			
		WEAPON_TYPE_BLASTER_RED							= 42,		// 赤			
		WEAPON_TYPE_BLASTER_GREEN						= 43,		// 緑	
        WEAPON_TYPE_SHIELD_BLASTER_RED                  = 46,       // Shieldブラスター赤
			
		WEAPON_TYPE_BLOW								= 51,		// ドロイド拳
		WEAPON_TYPE_CHAIN								= 52,		// 鉄球
		WEAPON_TYPE_ENERGYBALL							= 61,		// エネルギーボール
		WEAPON_TYPE_THROW_STONE							= 62,		// 投石

		WEAPON_TYPE_BIG_BLASTER_BLUE					= 71,		// 大型ブラスター青			
		WEAPON_TYPE_BIG_BLASTER_RED						= 72,		// 大型ブラスター赤
		WEAPON_TYPE_BIG_BLASTER_GREEN					= 73,		// 大型ブラスター緑
		WEAPON_TYPE_BIG_BLASTER4_BLUE					= 74,		// 大型ブラスター四連青

		WEAPON_TYPE_AREA_WIDE							= 91,		// 範囲：横一列
		WEAPON_TYPE_AREA_PENETRATE						= 92,		// 範囲：貫通
		WEAPON_TYPE_AREA_CONVEX_MISSILE					= 96,		// 範囲：凸型ミサイル
		WEAPON_TYPE_AREA_CROSS_PROTON_BOMB				= 97,		// 範囲：十字型プロトン爆弾
		WEAPON_TYPE_AREA_CONVEX_ENERGY_BALL				= 98,		// 範囲：凸型エネルギー球
		WEAPON_TYPE_AREA_CROSS_SEISMIC_CHARGE			= 99,		// 範囲：十字型地震爆弾
			
		WEAPON_TYPE_MAGNAGUARD							= 101,		// マグナガード
			
		WEAPON_TYPE_HUGE_CREATURE						= 111,		// ファグ、ランコアなど大型生物
			
		WEAPON_TYPE_RECOVER_LIFE						= 121,		// レイア：回復（生身）
		WEAPON_TYPE_RECOVER_MACHINE						= 122,		// R2D2：回復（機械）
		WEAPON_TYPE_RECOVER_MACHINE_LIGHTNING			= 123,		// バチェ：回復（機械）
		WEAPON_TYPE_RECOVER_LIFE_SABER_BLUE				= 131,		// オビワン：回復（ビームサーベル4刀流で味方回復）
		WEAPON_TYPE_RECOVER_LIFE_SABER_GREEN			= 132,		// ダース・マウル：回復（ビームサーベル4刀流で味方回復）
			
		WEAPON_TYPE_FLAME_THROWER_SWEEP					= 141,		// 掃射（火炎放射）
		WEAPON_TYPE_FLAME_THROWER						= 142,		// 火炎放射
		WEAPON_TYPE_FLAME_THROWER2						= 143,		// 火炎放射（２本）
			
		WEAPON_TYPE_STUNFORCE_GREEN						= 153,		// フォース・スタン（体が望む分の力）
			
		WEAPON_TYPE_STUNBLASTER_RED						= 162,		// ブラスター・スタン
			
		WEAPON_TYPE_ION_CANNON							= 171,		// イオン砲
			
		WEAPON_TYPE_DEATH_STAR							= 181,		// デス・スター
		WEAPON_TYPE_HARPOON								= 192		// パルパレティイン用ハーポン
    }
	/// <summary>
	/// No member equals 0, so an unassigned CARD_TYPE field matches no named value.
	/// </summary>
	public enum CARD_TYPE
	{
		CARD_TYPE_CHARACTER						= 1,		// キャラ
		CARD_TYPE_VEHICLE						= 2,		// 乗り物
		CARD_TYPE_STACK							= 3			// 共闘カード
	}
	/// <summary>
	/// LOSE is 0, so an unassigned WIN_LOSE field reads as LOSE. No member equals 2, and DRAW is 3.
	/// </summary>
	public enum WIN_LOSE
	{
		WIN				= 1,
		LOSE			= 0,
		DRAW			= 3
	}	
	/// <summary>
	/// Uses the same numbers 1 to 5 as REASON below, pair by pair (1 ANNIHILATION and DESTRUCTION,
	/// 4 PUNISHMENT_1 and PUNISH_LV), so a cast between the two enums keeps that pairing.
	/// </summary>
	public enum WIN_LOSE_REASON
	{
		ANNIHILATION	= 1,
		TURN_LIMIT		= 2,
		TRAP			= 3,
		PUNISHMENT_1	= 4,
		PUNISHMENT_2	= 5
	}
	/// <summary>
	/// Values 4, 6 and 10 are absent; casting one of them gives an unnamed value whose ToString
	/// returns the number, not a name.
	/// </summary>
	public enum CutinBgm
    {
        bg_cutin_opp_01 = 1,
        bg_cutin_opp_02 = 2,
        bg_arrival_at_tatooine = 3,
        bg_cutin_sup_02 = 5,
        bg_quigons_noble_end = 7,
        bg_carbon_freeze = 8,
        bg_land_of_the_ewoks = 9,
        bg_throne_room = 11,
    }
	/// <summary>
	/// No member equals 0, so an unassigned REASON field matches no named value.
	/// </summary>
	public enum REASON
	{
		DESTRUCTION = 1,
		TIME_LIMIT = 2,
		TRAP = 3,
		PUNISH_LV = 4,
		PUNISH_STICK = 5
	}	
	/// <summary>行動の種類</summary>
	public enum ACTION_TYPE
	{
		/// <summary>通常攻撃</summary>
		TYPE_ATTACK							= 1,
		/// <summary>回復</summary>
		TYPE_RECOVER						= 2,
		/// <summary>自爆攻撃</summary>
		TYPE_SELF_DESTRUCT_ATTACK			= 3,
	}
	/// <summary>移動の種類</summary>
	public enum MOTION_TYPE
	{
		/// <summary>地上ユニット</summary>
		GROUND						= 0,
		/// <summary>浮遊ユニット</summary>
		FLOAT						= 1,
	}
}
