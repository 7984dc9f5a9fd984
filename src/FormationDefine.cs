/*
 * Shared definitions for the formation screen: a holder class for the info panel's UI elements,
 * enums for card type, stack kind, side, size, info display state, sorting and filtering, and
 * tuning values kept as public static fields. The fields are static but not readonly, so any code
 * can reassign them at runtime.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FormationDefine {

    /// <summary>
    /// 表示テキストの情報
    /// </summary>
	public class CardInfo
	{
		/// <summary>
		/// Only holds references; nothing in this class fills or reads them.
		/// </summary>
		public Image card;
		public Image rarity;
		public Text evolve, card_name, lvl;
		public Text cost, range;
		public Text atk, def, acc, eva, hp;
		public Text action;
		public Text atk_ptn;
		public Image[] attributeImage;

		public Text skill, skill_text, skill_lvl;
		public Text eventeffect;
		public Text durability;
		public Text x_size;
		public Text y_size;

		public Text stock;
		public Text stack_num;
	}

    /// <summary>
    /// ステータスの表示の可否
    /// </summary>
	public enum CardInfoDisplay
	{
		NONE =0,
		COST_ATK_DEF,
		ALL,
		/// <summary>
		/// Members take values 0, 1, 2 in order, so LENGTH equals 3, the number of real options,
		/// and can serve as a loop bound.
		/// </summary>
		LENGTH
	}
	
	/// <summary>
	/// カードタイプ
	/// </summary>
	public enum CardType
	{
		CHARACTER=0,
		STACK,
		VEHICLE,
		/// <summary>
		/// NONE is 3, after the three real types, not 0 as in CardSide.
		/// </summary>
		NONE,
	}

    /// <summary>
    /// スタックの種類
    /// ※ブロック別のスタック種類
    /// </summary>
	public enum StackType
	{
		ATTACK=0,
		OTHER,
		SUPPORT,
	}
	
	/// <summary>
	/// サイド種別
	/// </summary>
	public enum CardSide
	{
		NONE=0,
		LIGHT,
		DARK,
		NEUTRAL,
	}

    /// <summary>
    /// カード表示のサイズ
    /// </summary>
	public enum CardSize
	{
		/// <summary>
		/// FormationCard uses this value to choose its blocks, colliders and neighbour offsets.
		/// </summary>
		_11 = 0,
		_12,
		_21,
		_22,
		_23,
		_32,
		/// <summary>
		/// LENGTH is 6, the count of sizes before it.
		/// </summary>
		LENGTH,
	}
	
	/// <summary>
	/// カード情報表示状態
	/// </summary>
	public enum DispCardInfo
	{
		/// <summary>
		/// EndTouch sets List when a card is tapped, and the remove button resets it to None.
		/// </summary>
		None=0,
		List,
		Grid,
	}


    /// <summary>
    /// ソートの種類
    /// </summary>
	public enum SortCategory
	{
		RECENT = 0,	// 新しく入手した順 表示可能すべてのソートに存在
		LV_DESC,	// レベル降順
		LV_ASC,		// レベル昇順
		ATK_DESC,	// 攻撃力降順
		ATK_ASC,	// 攻撃力昇順
		DEF_DESC,	// 防御力降順
		DEF_ASC,	// 防御力昇順
		COST_DESC,	// コスト降順
		COST_ASC,	// コスト昇順
		RARITY_DESC,// レア度降順
		RARITY_ASC,	// レア度昇順
		SKILLLV_DESC,	// スキルレベル降順
		SKILLLV_ASC,	// スキルレベル昇順
		CARD_NAME_DESC,	// 名前降順
		CARD_NAME_ASC,	// 名前昇順
		SKILL_NAME_DESC,// スキル名降順
		SKILL_NAME_ASC,	// スキル名昇順

		/// <summary>
		/// LENGTH is 17, the count of sort orders before it.
		/// </summary>
		LENGTH,
	}
	
	/// <summary>
	/// フィルタの種類
	/// </summary>
	public enum FilterCategory
	{
		ALL = 0,
		LIGHT,
		DARK,
		NEUTRAL,
		SKILL,
		S_RANGE,
		M_L_RANGE,
		HEALER_MECHANIC,
		EVENT_POWER,
		/// <summary>
		/// LENGTH is 9, the count of filters before it.
		/// </summary>
		LENGTH,
	}


    public static float[] EVOLVE_TEXT_POS = new float[]{ 73.5f, 88, 100, 114, 125 };

    /// <summary>
    /// FormationCard loops 1 to DECK_MAX inclusive, so it reads dictionary keys "Block1" to
    /// "Block18".
    /// </summary>
    public static int DECK_MAX = 18;

    /// <summary>
    /// スワイプ距離の下限目安
    /// </summary>
    public static float LimitMove = 15f;

    /// <summary>
    /// スワイプ時間の下限目安
    /// </summary>
    public static float LimitTouchTime = 0.15f;

    public static float AnimSpeed = 3f;

    public static int DECK_MAX_STACK_NUM = 180;

    /// <summary>
    /// 成長限度のテキストの色
    /// </summary>
    public static Color EVO_MAX_COLOR = new Color( ( float)  0xfe/ ( float)  0xff, ( float)  0xff/ ( float)  0xff, ( float)  0xb6/ ( float)  0xff );

    /// <summary>
    /// デフォルト画像がエラーの画像（TimeOut）の場合詰み処理
    /// </summary>
    public static string TIME_OUT_TEXTURE = "2DImage/Card/ThumbCardEmpty"; 


    /// <summary>
    /// ステータスの色
    /// </summary>
    public static Color PARAM_UP_COLOR = new Color( ( float)  0x35/ ( float)  0xff, ( float)  0xfc/ ( float)  0xff, ( float)  0x00/ ( float)  0xff );
    /// <summary>
    /// Each channel is a byte over 0xff, giving the 0 to 1 range that Color expects.
    /// </summary>
    public static Color PARAM_DOWN_COLOR = new Color( ( float)  0xfd/ ( float)  0xff, ( float)  0xf6/ ( float)  0xff, ( float)  0x84/ ( float)  0xff );
    public static Color PARAM_COLOR = new Color( ( float)  0x15/ ( float)  0xff, ( float)  0xfd/ ( float)  0xff, ( float)  0xff/ ( float)  0xff );

    /// <summary>
    /// 属性の上限
    /// </summary>
    public static int ATTRIBUTE_MAX = 10;

    /// <summary>
    /// リストの更新距離
    /// </summary>

    public static float UPDATE_CARD_LIST_LENGTH = 50;
    public static float CARD_LIST_UPPER_LIMIT = 160;
    public static float CARD_LIST_LOWER_LIMIT = 320;

    /// <summary>
    /// スタック数オブジェクトのポジション
    /// </summary>
    public static Vector2 STACK_EVENT_POWER_POS = new Vector2( 35, -6 );


    public static float GET_IMAGE_TIME = 5;
    public static float UPDATE_DECK_IMAGE_INTERVAL_TIME = 0.5f;
    public static int PRE_LOAD_IMAGE_MAX_NUM = 25;
}
