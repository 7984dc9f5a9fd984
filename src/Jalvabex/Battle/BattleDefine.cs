/*
 * Holds the battle scene's shared tuning values, path strings, enumerations and small data
 * carriers in one class, reached through static members and nested types. Most values are public
 * static fields that are not readonly, so any code can reassign them at run time and every later
 * reader sees the change. Array contents can be overwritten even where the field itself is
 * readonly. Several tables line up with each other: SIDE, GROUP_NAME and the first index of
 * DECK_INIT_POS_Z follow the COMMAND_TYPE order of own side then enemy, and the deck arrays are
 * sized to DECK_X and DECK_Y. Two helpers at the end convert loosely typed values to integers
 * through System.Convert.
 */
namespace Jalvabex.Battle {
	using System;
	using UnityEngine;

	/// <summary>
	/// Declared as a plain class, so it can be instantiated, but an instance holds nothing; every
	/// field and helper here is static or a nested type.
	/// </summary>
	public class BattleDefine {
		#region .csv *UPDATE*

		/// <summary>
		/// Four frame counts that shrink as the index rises, 15 down to 5; BLASTER_SPEED,
		/// EF_STAR_SPEED and EF_CARD_SLIDE_FRAME_NUM also hold four entries, so an index outside 0
		/// to 3 throws IndexOutOfRangeException on any of them.
		/// </summary>
		public static int[] MOVE_FRAME_NUM = new int[] { 15, 12, 8, 5 };		// 移動時間
		public static float END_WAIT_TIME = 2.5f;											// バトル終了後のスタンプ表示時間
		public static float BLOCK_TIME = 1f;
		/// <summary>
		/// Two positions that differ only in Z, one unit apart; Vector3 is a struct, so reading an
		/// element yields a copy, but assigning an element replaces it for every later reader.
		/// </summary>
		public static Vector3[] LEADER_SKILL_EFFECT_POS = { new Vector3 ( 0f, 0.7f, -3.5f ), new Vector3( 0f, 0.7f, -4.5f ) };	// リーダーカードの位置
		public static float STUN_SCALE = 2.1f;												// スタンのエフェクトの大きさ
		/// <summary>
		/// Index 0 is the own side and 1 the enemy, the same order as COMMAND_TYPE and GROUP_NAME;
		/// any other index throws.
		/// </summary>
		public static string[] SIDE = new string[] { "owner", "enemy" };
		public static float SELF_DESTRUCT_EXPLOSION_SCALE = 3f;								// 自爆攻撃の後の爆発エフェクトの大きさ

		#endregion

		// カード素材のスケール
		public static Vector3 CARD_EFFECT_SCALE = new Vector3( 2.4f, 1.7f, 1f );

		// エフェクトのランダムスケール時間
		public static float EFFECT_RANDOMIZE_TIME = 0.5f;

		// カットイン終了時の時間
		public static float WIN_SOUND_WAIT1 = 0.5f;
		// カットイン終了後、カードの吸収前の時間
		public static float WIN_SOUND_WAIT2= 1.5f;
		// LOSEサウンドの開始までの時間
		public static float LOSE_SOUND_WAIT = 1f;

		// デッキ表示
		// カードの横数を変えたい場合はXを変更してください
		public static int DECK_X = 6;
		// カードの縦数を変えたい場合はYを変更してください
		public static int DECK_Y = 3;
		/// <summary>
		/// Six X positions, one per column for DECK_X = 6, running from -1.42 to 1.49 in steps of
		/// about 0.57 to 0.59.
		/// </summary>
		public static float[] DECK_POS_X = new float[] { -1.42f, -0.85f, -0.26f, 0.33f, 0.9f, 1.49f }; 
		/// <summary>
		/// Written as negative zero; it compares equal to 0f, and the sign only shows where it
		/// matters to IEEE arithmetic, such as dividing by it, which gives negative infinity.
		/// </summary>
		public static float DECK_POS_Y = -0f;
		/// <summary>
		/// The first index is the side from COMMAND_TYPE and the second the row out of DECK_Y = 3;
		/// rows step by 0.55, and the enemy row order is the player's reversed, so [0, 0] is -3.4
		/// while [1, 0] is -4.5.
		/// </summary>
		public static float[,] DECK_INIT_POS_Z = new float[2, 3] { { -3.4f, -3.95f, -4.5f }, { -4.5f, -3.95f, -3.4f } };

		/// <summary>
		/// Readonly, so unlike most neighbouring fields it cannot be reassigned outside the type
		/// initializer.
		/// </summary>
		public static readonly float GRID_INTERVAL = 0.6f;

		// 自陣初期配置
		public static Vector3 ALLY_INIT_POS = new Vector3( 0f, 0.35f, 0f );
		/// <summary>
		/// Same X and Y as ALLY_INIT_POS; the two starting points differ only by 7 units along Z.
		/// </summary>
		public static Vector3 ENEMY_INIT_POS = new Vector3( 0f, 0.35f, 7f );

		// 乗り物のスケール量
		public static float VEHICLE_SCALE_RATE = 0.1f;

		// 乗り物の移動量
		public static float VEHICLE_MOVE_X = 0.6f;
		public static float VEHICLE_MOVE_Y = 0.6f;

		// 乗り物素材のスケール
		public static float VEHICLE_SCALE = 3f;

		// ウエイト
		public static int WAIT_FRAME_NUM = 15;
		// 乗り物の登場モーションのフレーム数
		public static int ENTRY_FRAME_NUM = 20;
		// 登場モーションのキャラクターが表示されていない状態から表示されるまでの距離
		public static float ENTRY_DISTANCE = 0.5f;

		// 画像の拡張子
		public static string EXTENSION = "_ms.png";
		// 乗り物の画像の拡張子
		public static string VEHICLE_EXTENSION = ".png";

		/// <summary>
		/// Two names in own-side then enemy order, matching SIDE and COMMAND_TYPE.
		/// </summary>
		public static string[] GROUP_NAME = new string[] { "Card_Ally", "Card_Enemy"};

		/// <summary>
		/// These path strings are plain text that nothing here checks, so a misspelt one surfaces
		/// only where it is used.
		/// </summary>
		public static string CARD_PARENT_PATH = "Card/";
		public static string BG_BLACK = "Content/Battle/HUD/Black";
		public static string BG_GRAY_UP_SCALEFORM = "Content/Battle/Gray/Up";
		public static string BG_GRAY_DOWN_SCALEFORM = "Content/Battle/Gray/Down";
		public static string BG_BLACK_SCALEFORM = "Content/Battle/Black";
		public static string BTN_PAUSE_LABEL = "Content/Battle/Button/Pause/Label";
		public static string SPEED_SLIDER = "Content/Battle/HUD/Slider";
		public static string IMAGE_BATTLE_STRENGTH = "Content/Battle/HUD/BattleStrength";
		public static string IMAGE_PANEL = "Content/Battle/HUD/SkillPanel";
		public static string IMAGE_PANEL_BLUE = "2DImage/Battle/UI/BattlePanelBlue";
		public static string IMAGE_PANEL_RED = "2DImage/Battle/UI/BattlePanelRed";
		public static string IMAGE_CUTIN = "Content/Battle/HUD/Cutin";
		public static string SUPPORT_CARD_OBJ_PATH = "Content/Battle/HUD/SupportCard";
		public static string IMAGE_SHADOW = "2DImage/Battle/Other/Shadow";
		public static string IMAGE_HP_DAMAGE_GAUGE = "2DImage/Battle/Other/GaugeDamage";
		public static string IMAGE_HP_GAUGE = "2DImage/Battle/Other/GaugeDamageHp";
		public static string IMAGE_CUTIN_STAR = "2DImage/Battle/UI/CutinStar";
		public static string IMAGE_CUTIN_STAR_BLUE = "2DImage/Battle/UI/CutinStarBlue";
		public static string IMAGE_CUTIN_STAR_RED = "2DImage/Battle/UI/CutinStarRed";
		public static string EFFECT_CARD_PATH = "Prefab/Battle/EffectCard";
		public static string EFFECT_WEAPON_PATH = "Prefab/Battle/EffectWeapon";
		public static string DEATH_STAR_LASER_PATH = "Prefab/Battle/DeathStarLaser";
		public static string BWING_LASER_PATH = "Prefab/Battle/BWingLaser";
		public static string FINALIZER_PATH = "Prefab/Battle/Finalizer";
		public static string MAGNA_GUARD_WEAPON_PATH = "Prefab/Battle/MagnaGuard3D";
		public static string IMAGE_BG = "Main Camera/Background";

		/// <summary>
		/// Unlike the surrounding entries, this is a bare name with no folder part.
		/// </summary>
		public static string IMAGE_BG_PATH = "BattleBg00";
		public static string IMAGE_DEFAULT_CARD = "2DImage/Card/ThumbCardEmpty";
		public static string IMAGE_ICON_ALLY = "2DImage/Battle/Other/IconAlly";
		public static string IMAGE_ICON_VEHICLE = "2DImage/Battle/Other/IconVehicle";
		public static string IMAGE_ICON_EVENT_P = "2DImage/Battle/Other/IconEPC";
		public static float SHADOW_Z_DIFF = 0.15f;
		public static float CARD_ANIMATION_SPEED = 2.0f;

		public static string LEADER_SKILL_EFFECT_PATH = "Prefab/Battle/Leader";
		public static string NOISE_TEXTURE_PATH = "2DImage/Battle/Effect/Noise";

		public static int SPEED_SLIDER_POS = 150;
		public static float BLASTER_DIE_TIME = 1f;

		// 会話終了後、登場のアニメーションが始まるまでのフレーム数
		public static int EF_TALK_WAIT_FRAME_NUM = 30;
		// カードが倒れるときのフレーム数
		public static int EF_DEAD_FRAME_NUM = 20;
		// カードが上昇するときのフレーム数
		public static int EF_RISE_FRAME_NUM = 15;
		// カードの到着地点のIMAGEが表示するとき
		public static int EF_RISE_PANEL_FRAME_NUM = 20;
		/// <summary>
		/// A float time value, held beside the int frame count above it.
		/// </summary>
		public static float EF_RISE_PANEL_TIME = 0.5f;
		// カードがダメージを受けたときのフレーム数
		public static int EF_DAMAGE_FRAME_NUM = 15;
		// カードが回避したときのフレーム数
		public static int EF_AVOID_FRAME_NUM = 12;
		public static float EF_AVOID_UP_POS = 1f;
		public static float EF_AVOID_SLIDE_POS = 0.4f;

		// 戦艦ががダメージを受けたときのフレーム数
		public static int EF_DAMAGE_VEHICLE_FRAME_NUM = 20;

		// バトル強度がインしてアウトするまでのフレーム数
		public static int EF_BATTLE_STRENGTH_FRAME_NUM = 30;
		public static float EF_BATTLE_STRENGTH_POS1 = 27f;
		public static float EF_BATTLE_STRENGTH_POS2 = -3f;
		public static float EF_BATTLE_STRENGTH_POS1_INIT = 12f;

		// HPのポップする数値
		public static float EF_POP_HP_FRAME_NUM = 30f;
		public static float EF_POP_HP_POS = 0.5f;

		// 光線が進む速さ
		public static readonly float LIGHTSABER_SPEED = 1.5f;
		/// <summary>
		/// Readonly stops the field being pointed at a new array, but its four elements can still
		/// be overwritten by any code.
		/// </summary>
		public static readonly float[] BLASTER_SPEED = { 0.2f, 0.25f, 0.3f, 0.4f };

		// 光線の初期位置
		public static readonly Vector3[] LIGHTSABER_POS = new Vector3[] { new Vector3( 0f, 0.31f, 0.15f ), new Vector3( 0f, -0.4f, -0.1f ) };
		/// <summary>
		/// Two offsets like LIGHTSABER_POS; only the first entry differs, with Y 0.42 and Z 0
		/// instead of 0.31 and 0.15.
		/// </summary>
		public static readonly Vector3[] LIGHTSABER_CROSS_POS = new Vector3[] { new Vector3( 0f, 0.42f, 0f ), new Vector3( 0f, -0.4f, -0.1f ) };

		/// <summary>
		/// Rises by 8 per step, from 22 to 46, over the same four-entry index range as
		/// MOVE_FRAME_NUM.
		/// </summary>
		public static float[] EF_STAR_SPEED = new float[] { 22f, 30f, 38f, 46f }; // エフェクトのフレームのスピード

		/// <summary>
		/// Falls by 5 per step, from 25 to 10.
		/// </summary>
		public static int[] EF_CARD_SLIDE_FRAME_NUM = new int[] { 25, 20, 15, 10 }; // カード素材（画像）のスライドのフレーム数
		/// <summary>
		/// Held as float, so a frame counter divided by it gives a fraction without a cast;
		/// EF_POP_HP_FRAME_NUM is stored the same way.
		/// </summary>
		public static float EF_CARD_BLINK_FRAME_NUM = 10f;
		public static float EF_CARD_BLINK_SCALE = 1.5f;								// カードを再登場アニメーションのカードのスケール

		// カットインのフレーム数
		public static int EF_CUTIN_FRAME_NUM = 300;
		// カットインがフェードするときのフレーム数
		public static int EF_CUTIN_FADE_FRAME_NUM = 10;

		public static int CUTIN_ID_THRESHOLD = 1000;

		/// <summary>
		/// Values are explicit and leave gaps at 4, 6 and 10; an int with one of those values still
		/// casts to CutinBgm but matches no name, so Enum.IsDefined returns false and ToString
		/// gives the digits.
		/// </summary>
		public enum CutinBgm
		{
			bg_cutin_opp_01 = 1,
			bg_cutin_opp_02,
			bg_arrival_at_tatooine,
			bg_cutin_sup_02	= 5,
			bg_quigons_noble_end = 7,
			bg_carbon_freeze,
			bg_land_of_the_ewoks,
			bg_throne_room = 11,
		}

		/// <summary>
		/// Same components as CARD_EFFECT_SCALE but readonly, so this one cannot be reassigned
		/// while CARD_EFFECT_SCALE can.
		/// </summary>
		public static readonly Vector3 RECOVER_CHARACTER_BASE_SCALE = new Vector3( 2.4f, 1.7f, 1f );
		public static readonly float RECOVER_VEHICLE_SCALE = 0.54f;

		// フェードするときのフレーム数
		public static int FADE_FRAME_NUM = 15;

		public static float POWER_UP_ALPHA = 0.5f;
		public static float STUN_ALPHA = 0.5f;

		public static int IMAGE_PANEL_FY = 10;
		public static int IMAGE_PANEL_TY = 30;
		public static int IMAGE_BATTLE_STRENGTH_FX = 0;
		public static int IMAGE_BATTLE_STRENGTH_FY = -80;
		public static int IMAGE_BATTLE_STRENGTH_TX = 0;
		public static int IMAGE_BATTLE_STRENGTH_TY =  -60;
		public static int TEXT_TITLE_TO_TEXT_FRAME_NUM = 45;
		public static int TEXT_END_TEXT_FRAME_NUM = 60;
		public static float PANEL_TEXT_CARD_SKILL_POS = -90f;

		/// <summary>
		/// 1.4285715 is the float nearest to 10/7, so multiplying by it gives the same result as
		/// dividing by 0.7.
		/// </summary>
		public static float CARD_RATIO = 1.4285715f;

		// HPバーの減算速度
		public static float HP_BAR_WAIT_TIME = 0.5f;
		public static float HP_BAR_DECREASE_SPEED = 0.05f;

		// アイコンの位置とスケール
		public static Vector3 ICON_ALLY_POS = new Vector3( 0.45f, 0.45f, -0.1f );
		/// <summary>
		/// Same position as ICON_ALLY_POS; ICON_EPC_POS and ICON_EPC_STACK_POS below mirror each
		/// other across X at -0.4 and 0.4.
		/// </summary>
		public static Vector3 ICON_VEHICLE_CUSTOMIZED_POS = new Vector3( 0.45f, 0.45f, -0.1f );
		public static Vector3 ICON_EPC_POS = new Vector3( -0.4f, 0.45f, -0.1f );
		public static Vector3 ICON_EPC_STACK_POS = new Vector3( 0.4f, 0.45f, -0.1f );
		public static Vector3 ICON_SCALE = new Vector3( 2f, 1.6f, 1f );
		public static float ICON_STACK_NUM_SPEED = 0.05f;
		public static Vector3 ICON_STACK_POS = new Vector3( -0.35f, 0.4f, -0.1f );
		public static Vector3 ICON_STACK_SCALE = new Vector3( 0.5f, 0.2f, 1f );

		// シェーダー
		public static readonly string SHADER_TRANSPARENT = "Battle/Transparent";
		/// <summary>
		/// These shader names are readonly, while SHADER_TRANSPARENT_COLOR below is not and can be
		/// reassigned at run time.
		/// </summary>
		public static readonly string SHADER_ADDITIVE = "Battle/Additive";
		public static readonly string SHADER_CLOAKING_DEVICES = "Battle/NoiseScroll";
		public static string SHADER_TRANSPARENT_COLOR = "Custom/Transparent";

		// 追加武器
		public class AdditionalWeapon
		{
			public string prefabPath;			// Resourcesの場所
			public string attackShader;
			public string attackAnim;			// 発射モーション
			public string attackSoundLabel;		// 発射音
			public Vector3 position;			// 発射位置
			public Vector3 rotation;			// 角度
			public long altType;
			public float speed;				// 移動速度
			public int pattern;					// パターン番号
			public bool isPlural;				// 複数か
			public bool isBillBoard;			// ビルボードか
			public int weaponCategory;			// 武器カテゴリー

			/// <summary>
			/// Gives every field an explicit default: empty strings, zero vectors, zero speed and
			/// false flags, plus -1 for altType, pattern and weaponCategory, a value that no
			/// WEAPON_CATEGORY member has.
			/// </summary>
			public AdditionalWeapon ()
			{
				this.prefabPath = string.Empty;
				this.attackShader = string.Empty;
				this.attackAnim = string.Empty;
				this.attackSoundLabel = string.Empty;
				this.position = Vector3.zero;
				this.rotation = Vector3.zero;
				this.altType = -1;
				this.speed = 0;
				this.pattern = -1;
				this.isPlural = false;
				this.isBillBoard = false;
				this.weaponCategory = -1;
			}
		}

		// スキル情報
		public class SkillInfo
		{
			public string name;
			public string comment;

			/// <summary>
			/// Stores both strings as passed, with no null or empty check.
			/// </summary>
			public SkillInfo( string name, string comment )
			{
				this.name = name;
				this.comment = comment;
			}
		}

		// Battle中に呼び出すデリゲート
		public delegate void BattleMethod();

		// ブロック用　テクスチャー要素
		public struct RendererBlock {

			/// <summary>
			/// Both fields are public and writable; copying this struct copies the two references,
			/// not the texture or renderer objects behind them.
			/// </summary>
			public Texture2D tex;
			public Renderer render;

			/// <summary>
			/// Stores both references as passed; a RendererBlock created with default or new
			/// RendererBlock() instead holds null in both fields.
			/// </summary>
			public RendererBlock( Texture2D tex, Renderer render ) {
				this.tex = tex;
				this.render = render;
			}
		}

		#region 列挙型変数

		// 勝敗
		public enum WIN_LOSE
		{
			/// <summary>
			/// LOSE is 0, so an unset WIN_LOSE field reads as LOSE; no member has the value 2
			/// between WIN and DRAW.
			/// </summary>
			WIN = 1,
			LOSE = 0,
			DRAW = 3,
		}

		// 勝敗理由
		public enum WIN_LOSE_REASON
		{
			/// <summary>
			/// Values 1 to 5 line up with REASON, so a cast between the two enums by value pairs
			/// ANNIHILATION with DESTRUCTION, TURN_LIMIT with TIME_LIMIT and TRAP with TRAP.
			/// </summary>
			ANNIHILATION = 1,	// 殲滅
			TURN_LIMIT = 2,		// ターン
			TRAP = 3,			// トラップ
			PUNISHMENT_1 = 4,
			PUNISHMENT_2 = 5,
		}

		// 武器カテゴリー
		public enum WEAPON_CATEGORY
		{
			SABER = 0,
			SABER_CROSS = 1,
			SABER_2 = 2,
			SABER_DOUBLE_BLADE = 3,
			SABER_DOUBLE_BLADE_2 = 4,
			SABER_4 = 5,
			SABER_OTHER = 6,
			SABER_THROW = 7,
			SABER_THROW_AND_COMBAT = 8,
			SABER_THROW_AND_COMBAT2 = 9,
			SABER_THROW_DOUBLE_BRADE = 10,
			LIGHTNING = 11,
			BLASTER = 12,
			BLOW = 13,
			THROW_STONE = 14,
			BIG_BLASTER = 15,
			LASER = 16,
			AREA = 17,
			MAGNAGUARD = 18,
			HUGE_CREATURE = 19,
			RECOVER = 20,
			RECOVER_EX = 21,
			FLAME_THROWER = 22,
			TONFA = 23,
			OTHER = 24,
			// Range ends the battle code tests by enum order: sabers are SABER to SABER_OTHER (0 to 6),
			// and the ones that block blaster shots are SABER to SABER_DOUBLE_BLADE_2 (0 to 4).
			DARKLIGHTSABER = SABER,
			SURFBOARD = SABER_OTHER,
			SABER1 = SABER,
			PUNCH = SABER_DOUBLE_BLADE_2,
		}

		// 陣営（DECK_INIT_POS_Zの1つめの添字）
		public enum COMMAND_TYPE
		{
			/// <summary>
			/// Also the index of each side's entry in SIDE and GROUP_NAME.
			/// </summary>
			COMMAND_TYPE_PLAYER = 0,
			COMMAND_TYPE_ENEMY = 1,
		}

		// デッキの列（DECK_INIT_POS_Zの2つめの添字）
		public enum CARD_DECK_AREA
		{
			/// <summary>
			/// Only row 0 has a name; rows 1 and 2 of DECK_INIT_POS_Z can be reached only through a
			/// cast or a plain int.
			/// </summary>
			BEFORE = 0,
		}

		// 武器
		public enum WEAPON_TYPE
		{
			/// <summary>
			/// Values are grouped by tens and hundreds, and in many groups the last digit gives the
			/// colour, 1 blue, 2 red, 3 green and 4 purple; the 340 and 380 groups start that
			/// sequence at 0 instead.
			/// </summary>
			SABER_BLUE = 1,
			SABER_RED = 2,
			SABER_GREEN = 3,
			SABER_PURPLE = 4,
			SABER_DARK = 5,
			SABER2_BLUE = 11,
			SABER2_RED = 12,
			SABER2_GREEN = 13,
			SABER2_PURPLE = 14,
			SABER2_BLUE2 = 15,
			SABER2_RED2 = 16,
			SABER2_GREEN2 = 17,
			SABER2_PURPLE2 = 18,
			SABER4_BLUE = 21,
			SABER4_RED = 22,
			SABER4_GREEN = 23,
			SABER4_PURPLE = 24,
			LIGHTNING = 31,
			BLASTER_BLUE = 41,
			BLASTER_RED = 42,
			BLASTER_GREEN = 43,
			SHIELD_BLASTER_RED = 46,
			BLOW = 51,
			CHAIN = 52,
			ENERGYBALL = 61,
			THROW_STONE = 62,
			THERMAL_DETONATOR = 63,
			ROCKET_LAUNCHER = 64,
			BIG_BLASTER_BLUE = 71,
			BIG_BLASTER_RED = 72,
			BIG_BLASTER_GREEN = 73,
			BIG_BLASTER4_BLUE = 74,
			AREA_WIDE = 91,
			AREA_PENETRATE = 92,
			AREA_CONVEX_MISSILE = 96,
			AREA_CROSS_PROTON_BOMB = 97,
			AREA_CONVEX_ENERGY_BALL = 98,
			AREA_CROSS_SEISMIC_CHARGE = 99,
			MAGNAGUARD = 101,
			VIBROSWORD_BLASTER = 102,
			HUGE_CREATURE = 111,
			RECOVER_LIFE = 121,
			RECOVER_MACHINE = 122,
			RECOVER_MACHINE_LIGHTNING = 123,
			RECOVER_LIFE_SABER_BLUE = 131,
			RECOVER_LIFE_SABER_GREEN = 132,
			FLAME_THROWER_SWEEP = 141,
			FLAME_THROWER = 142,
			FLAME_THROWER2 = 143,
			STUNFORCE_GREEN = 153,
			STUNBLASTER_RED = 162,
			ION_CANNON = 171,
			DEATH_STAR = 181,
			FINALIZER = 182,
			HARPOON = 192,
			SABER_DOUBLE_BLADE_BLUE_2 = 211,
			SABER_DOUBLE_BLADE_RED_2 = 212,
			SABER_DOUBLE_BLADE_GREEN_2 = 213,
			SABER_DOUBLE_BLADE_PURPLE_2 = 214,
			SABER2_BLUEGREEN = 215,
			SABER_MAGNA = 221,
			SABER_THROW_BLUE = 231,
			SABER_THROW_RED = 232,
			SABER_THROW_GREEN = 233,
			SABER_THROW_PURPLE = 234,
			SABER_YELLOW = 251,
			SABER_WHITE = 252,
			SABER2_YELLOW = 261,
			SABER2_WHITE = 262,
			SABER2_YELLOW2 = 271,
			SABER2_WHITE2 = 272,
			RIOT_CONTROL_BATON = 282,
			/// <summary>
			/// Members are not listed in numeric order: 241 follows 282, 320 sits between 314 and
			/// 321, and 300 follows 383. Because every value is explicit, the listing order changes
			/// nothing.
			/// </summary>
			SABER_CROSS_BLUE = 241,
			SABER_CROSS_RED = 242,
			SABER_CROSS_GREEN = 243,
			SABER_CROSS_PURPLE = 244,
			SABER_THROW_AND_COMBAT_BLUE2 = 311,
			SABER_THROW_AND_COMBAT_RED2 = 312,
			SABER_THROW_AND_COMBAT_GREEN2 = 313,
			SABER_THROW_AND_COMBAT_PURPLE2 = 314,
			SABER_THROW_AND_COMBAT_BLUE = 321,
			SABER_THROW_AND_COMBAT_RED = 322,
			SABER_THROW_AND_COMBAT_GREEN = 323,
			SABER_THROW_AND_COMBAT_PURPLE = 324,
			WOODEN_STAFF = 320,
			SABER_DOUBLE_BLADE_THROW_AND_COMBAT_BLUE = 331,
			SABER_DOUBLE_BLADE_THROW_AND_COMBAT_RED = 332,
			SABER_DOUBLE_BLADE_THROW_AND_COMBAT_GREEN = 333,
			SABER_DOUBLE_BLADE_THROW_AND_COMBAT_PURPLE = 334,
			SABER_BLUE_AND_BLASTER = 340,
			SABER_RED_AND_BLASTER = 341,
			SABER_GREEN_AND_BLASTER = 342,
			SABER_PURPLE_AND_BLASTER = 343,
			SABER_DOUBLE_BLADE_SPINNING_BLUE = 380,
			SABER_DOUBLE_BLADE_SPINNING_RED = 381,
			SABER_DOUBLE_BLADE_SPINNING_GREEN = 382,
			SABER_DOUBLE_BLADE_SPINNING_PURPLE = 383,
			FORCE_PUSH = 300,
			TONFA = 400,
			BWING_LASER = 500,
			/// <summary>
			/// No member is 0, so default(WEAPON_TYPE) is an unnamed value rather than NONE, which
			/// is 9999.
			/// </summary>
			NONE = 9999,
		}

		// 属性(キャラ、あるいはスキル)
		public enum ATTRIBUTE
		{
			/// <summary>
			/// NONE is 0, so an unset ATTRIBUTE reads as NONE.
			/// </summary>
			NONE	= 0,	// 属性なし
			LIGHT	= 1,	// 光属性
			DARK	= 2,	// 暗属性
			NEUTRAL	= 3,	// 中立
		}

		// 移動の種類
		public enum MOTION_TYPE
		{
			GROUND = 0,	// 地面に接して移動
			FLOAT  = 1,	// 浮遊しながら移動
		}

		// カードの種類
		public enum CARD_TYPE
		{
			/// <summary>
			/// No member is 0, so an unset CARD_TYPE matches no name.
			/// </summary>
			CARD_TYPE_CHARACTER = 1,	// キャラクター
			CARD_TYPE_VEHICLE = 2,		// 乗り物
			CARD_TYPE_STACK = 3,		// スタック
		}

		// ターゲット側のリアクションの種類
		public enum ACTION_RESULT
		{
			/// <summary>
			/// NONE is 0 and therefore the default; 1 to 17 run without gaps, and the two values
			/// after them jump to 901 and 999.
			/// </summary>
			NONE			 = 0,	// 回復・攻撃のリアクションなし
			RECOVER			 = 1,	// 回復
			AVOID			 = 2,	// 回避
			DAMAGE			 = 3,	// ダメージ
			DEFEAT			 = 4,	// 撃破
			REFLECT_DAMAGE	 = 5,	// はじき返し（ダメージ）
			REFLECT_DEFEAT	 = 6,	// はじき返し（撃破）
			STUN_BY_FORCE	 = 7,	// スタン（フォース）
			STUN_BY_BLASTER	 = 8,	// スタン（ブラスター）
			STUN_BY_ION_CANNON = 9,	// スタン（イオン砲）
			SELF_DESTRUCT	 = 10,	// 自爆攻撃
			SELF_DESTRUCT_DEFEAT = 11,	// 自爆攻撃による撃破
			REFLECT_AVOID		= 12,
			FORCE_PUSH_DAMAGE	= 13,	// フォースプッシュによる衝突ダメージ
			FORCE_PUSH_DEFEAT	= 14,	// フォースプッシュによる撃破
			DIE_TOGETHER_DEFEAT = 15,	// 刺し違える攻撃による撃破
			PREDATION_DEFEAT	= 16,	// 捕食攻撃による撃破
			DEFEND_BY_RAY_SHIELD = 17, //	レイ防壁使用
			RESULT_STUN_NO_EFFECT = 901,
			RESULT_NO_EFFECT = 999,

		}

		// アクションの種類
		public enum ACTION_TYPE
		{
			/// <summary>
			/// Starts at 1, so an unset ACTION_TYPE is 0 and names nothing.
			/// </summary>
			TYPE_ATTACK = 1,	// 攻撃
			TYPE_RECOVER = 2,	// 回復
			TYPE_SELF_DESTRUCT_ATTACK = 3,	// 自爆攻撃
		}

		// リフレクションのフラグ
		public enum REFLECT_FLAG
		{
			NONE			= 0,
			LAUNCH			= 1,
			AVOID_SABER		= 2,
			AVOID_SHIELD	= 3,
			DAMAGE			= 4,	// ダメージのみ受ける
		}

		// 撃破の理由
		public enum REASON
		{
			DESTRUCTION		= 1,	// 破壊
			TIME_LIMIT		= 2,	// 時間制限
			TRAP			= 3,	// トラップ
			PUNISH_LV		= 4,
			PUNISH_STICK	= 5,
		}

		// エフェクト種類
		public enum EFFECT_TYPE
		{
			/// <summary>
			/// Values skip freely, for example 27 and 29 to 39 are unused; members from ENTRY on
			/// start at 100001 and count up by one, well above the rest.
			/// </summary>
			ATK_UP					= 1,
			DEF_UP					= 2,
			ATK_DOWN				= 3,
			DEF_DOWN				= 4,
			ACC_UP					= 5,
			EVA_UP					= 6,
			ACC_DOWN				= 7,
			EVA_DOWN				= 8,
			ATK_TIME_UP				= 9,
			REFLECT_BLASTER			= 10,
			ALL_UP					= 20,
			SELF_ALL_UP_OBIWAN		= 21,
			SELF_ALL_UP_ANAKIN		= 22,
			THE_GRAND_MASTER		= 23,
			SITH_DICTATOR			= 24,
			EVA_UP_ACCELERATE		= 25,
			COUNTER_EVA_UP			= 26,
			SCAPEGOAT_ATK_DOWN		= 28,   //　身代わり
			ATTACK_ACCURACY_UP_BY_SAME_RACE_COUNT = 40,
			ALL_ATK_DOWN						  = 50,
			EVA_UP_BY_ON_SIDE_COUNT				  = 60,
			SKILLEFFECT_CUT				  = 100,   //　スキル効果カット
			TURNSKILLEFFECT_CUT			  = 101,
			SELF_DESTRUCT				  = 102,
			DEATH_STAR					  = 103,   //　デススター
			DECOY_EVA_UP				  = 104,
			PREDATOR					  = 105,
			SABER_DANCE					  = 106,
			CONCENTRATED_FIRE			  = 107,
			DEF_EVA_UP					  = 108,
			ATK_ACC_EVA_UP_DEF_DOWN		  = 109,
			DEF_EVA_UP_FOR_LIGHTSAVER	  = 110,
			SHIELD						  = 111,
			RESURRECTION				  = 113,
			CALL_REPUBLIC_REINFORCEVEHICLE	  = 114,
			CLOAKING_DEVICES				  = 118,
			FORCE_PUSH						  = 119,
			ATK_ACC_DOWN_LIGHTSIDETWICE		  = 120,
			BODY_GUARD						  = 121,
			DUAL_RANGE						  = 124,
			REGENERATE						  = 125,   //　リジェネレイト
			STRENGTH_IN_NUBERS				  = 126,   //　数の利
			PAIN_FOR_POWER					  = 127,   //　力の代償
			BARRAGE							  = 128,   //　乱れ撃ち
			DAUNTLESS_HEROINE				  = 129,
			REBEL_SPIRIT					  = 130,
			DANGEROUS_SURVIVOR				  = 131,
			FRIENDLY_FIRE					  = 133,
			GLUDGE_OF_REVENGE				  = 149,   // 復讐心
			COVERT_ACTION					  = 157,
			ENTRY							  = 100001,	// 登場時
			LEADER							  = 100002,	// リーダー
			LEADER_VEHICLE					  = 100003,	// リーダー(乗り物)
			STUN							  = 100004,	// スタン中
			DAMAGE_SAVER					  = 100005,	// ダメージセーバー
			DIE_LEADER						  = 100006,	// 刺し違える
			SKILL							  = 100007,	// スキル
			DESTINY							  = 100008,	// 運命
			PARRY							  = 100009,	// 弾く（レイ防壁）
			VEHICLE_AVOID					  = 100010,	// 乗り物回避演出（共通）
			EXPLOSION						  = 100011,	//　爆発演出（共通）

		}

		// アイコン表示モード
		public enum ICON_DISP_MODE
		{
			/// <summary>
			/// EVENT_P (1) and VEHICLE_CUSTOMIZED (2) OR together to 3, the value named for both,
			/// and ALLY is 4; there is no Flags attribute, so a combination such as 4 | 1 = 5 has
			/// no name and ToString prints 5.
			/// </summary>
			DISP_MARK_NONE		= 0,	// 非表示
			DISP_MARK_EVENT_P	= 1,	// EP
			DISP_MARK_VEHICLE_CUSTOMIZED = 2, // オプション
			DISP_MARK_EVENT_P_AND_VEHICLE_CUSTOMIZED = 3, // 両方
			DISP_MARK_ALLY = 4,	// 味方
		}

		// キャラクター＆乗り物登場台詞の種類
		public enum ENTRY_DISP_MODE
		{
			DISP_MODE_ALLY					= 0,	// 味方
			DISP_MODE_INTRUDE				= 1,	// 敵（侵入者）
			DISP_MODE_NPC_REINFORCEMENT		= 2,	// 敵（NPC増援）
			DISP_MODE_PLAYER_REINFORCEMENT	= 3,	// 敵（プレイヤー増援）
			/// <summary>
			/// NONE is -1 rather than 0, so an unset ENTRY_DISP_MODE reads as DISP_MODE_ALLY, not
			/// NONE.
			/// </summary>
			NONE							= -1,
		}

		#endregion

		#region Utility

		/// <summary>データ型変換メソッド（ obj - integer ）</summary>
		/// <param name="obj"> CSVデータ分割後の数値型テキストデータ </param>
		/// <returns> integer </returns>
		public static int ToInt( object obj ){
			// Convert.ToInt32 turns null into 0 and parses strings in the current culture,
			// accepting only whole numbers there, so "12" gives 12 but "2.5" throws
			// FormatException; a double rounds to the nearest even integer, so 2.5 gives 2 and 3.5
			// gives 4, and values outside the int range throw OverflowException.
			return( Convert.ToInt32( obj ) );
		}

		/// <summary>データ型変換メソッド（ obj - long ）</summary>
		/// <param name="obj"> CSVデータ分割後の数値型テキストデータ </param>
		/// <returns> long </returns>
		public static long ToInt64( object obj ){
			// Follows the same rules as ToInt but with the long range, so "3000000000", which
			// overflows ToInt, converts here.
			return( Convert.ToInt64( obj ) );
		}

		#endregion

	}
}
