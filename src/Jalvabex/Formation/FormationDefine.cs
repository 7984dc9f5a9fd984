/*
 * Collects the fixed values and enums that the formation screen shares: deck and stack limits,
 * touch thresholds, colors, resource paths, timing values, card sizes, types, sides, filter and
 * sort choices, and CardInfo, a set of UI references for the card detail panel. The constants are
 * public static fields that any code can assign, so a change at run time affects every reader.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Jalvabex.Formation
{
	public class FormationDefine {
        public static float[] EVOLVE_TEXT_POS = { 73.5f, 88.0f, 100.0f, 114.0f, 125.0f };
        //デッキのブロック数
        public static int DECK_MAX = 18;

		//指を動かしてよいピクセルの長さ
		public static float LimitMove = 10f;

		//長押し検出に必要な時間
		public static float LimitTouchTime = 1.2f;

		//移動スピード
		public static float AnimSpeed = 3f;
       
        //編成のスタックの最大数
        public static int DECK_MAX_STACK_NUM = 180;

		//進化MAX時の色
		public static Color EVO_MAX_COLOR = new Color(254f/255f, 1f, 182f/255f);

		/// <summary>
		/// Its file name matches the ThumbCardEmpty sprite name that FormationCard.EndTouch treats
		/// as an image that still has to be loaded.
		/// </summary>
		public static string TIME_OUT_TEXTURE = "2DImage/Card/ThumbCardEmpty";

		public static string LEADER_OBJECT_PATH = "Prefab/Formation/Leader";

		//説明文の色
		public static Color PARAM_UP_COLOR = new Color(53f/255f, 252f/255f, 0f);//アップしている時の値の色
		/// <summary>
		/// Unity Color takes components from 0 to 1, so each 0–255 value is divided by 255; for
		/// example, 253/255 is about 0.992.
		/// </summary>
		public static Color PARAM_DOWN_COLOR = new Color(253f/255f, 246f/255f, 132f/255f);//ダウンしているときの値の色
		public static Color PARAM_COLOR = new Color(21f/255f, 253f/255f, 1f);

		public static int ATTRIBUTE_MAX = 10;

		//カード一覧リスト画像を更新する際のリストの長さ
		public static float UPDATE_CARD_LIST_LENGTH = 50f;

		public static float CARD_LIST_UPPER_LIMIT = 160f;
		public static float CARD_LIST_LOWER_LIMIT = 320f;

		//カードステータスの初期位置
		public static Vector2 STACK_EVENT_POWER_POS = new Vector2(35f, -6f);

		public static float GET_IMAGE_TIME = 5f;
		public static float GET_IMAGE_TIME_LATER = 30f;
		public static float UPDATE_DECK_IMAGE_INTERVAL_TIME = 0.5f;
		public static int PRE_LOAD_IMAGE_MAX_NUM = 25;
		
		//カードステータス表示のタイプ
		public enum CardInfoDisplay
		{
			NONE,//表示しない
			COST_ATK_DEF,//コスト/攻撃力/防御力を表示
			ALL,//全てを表示
			/// <summary>
			/// LENGTH gets the value 3, the number of entries before it.
			/// </summary>
			LENGTH
		}
		
		public enum DispCardInfo
		{
			None,
			List,
			Grid
		}
		
		//カードのサイズ
		public enum CardSize
		{
			/// <summary>
			/// FormationCard.size uses these values as the key for collider lists, block lists and
			/// vehicleBlockIncrementalDic offsets.
			/// </summary>
			_11,//1×1
			_12,//1×2
			_21,//2×1
			_22,//2×2
			_23,//2×3
			_32,//3×2
			/// <summary>
			/// LENGTH gets the value 6, the number of sizes before it.
			/// </summary>
			LENGTH,
		}
		
		//カードの種類
		public enum CardType
		{
			/// <summary>
			/// Only STACK cards get a stackBlockDic in FormationCard.Initialize, and VEHICLE cards
			/// take up several cells through vehicleBlockIncrementalDic.
			/// </summary>
			CHARACTER,//キャラクター
			STACK,//スタック
			VEHICLE,//車体
			NONE
		}
		
		//カードの軍営
		public enum CardSide
		{
			NONE,
			LIGHT,
			DARK,
			NEUTRAL,//中立
		}
		
		public enum FilterCategory
		{
			ALL,
			LIGHT,
			DARK,
			NEUTRAL,
            SKILL,  //スキルでのフィルタリング
            S_RANGE, //射程ショート
            M_L_RANGE,  //射程ロングorミディアム
            HEALER_MECHANIC,//ヒーラー,メカニック
            EVENT_POWER,//イベント勢力
			/// <summary>
			/// LENGTH gets the value 9, the number of filters before it.
			/// </summary>
			LENGTH
		}
		
		public enum SortCategory
		{
			RECENT, //入手順
			LV_DESC,    //Lv順
			LV_ASC,
			ATK_DESC,   //攻撃力順
			ATK_ASC,
			DEF_DESC,   //防御力順
			DEF_ASC,
            COST_DESC,  //コスト順
            COST_ASC,
            RARITY_DESC,  //レアリティ順
            RARITY_ASC,
			SKILLLV_DESC,//スキルレベル順
			SKILLLV_ASC,
            CARD_NAME_DESC,  //名前順
            CARD_NAME_ASC,
            SKILL_NAME_DESC,  //スキル名順
            SKILL_NAME_ASC,
			/// <summary>
			/// LENGTH gets the value 17, the number of sort orders before it.
			/// </summary>
			LENGTH
		}

		/// <summary>
		/// FormationCard.EndTouch reaches FormationManager.cardInfo.card to toggle its Spinner
		/// child while a card image loads.
		/// </summary>
		public class CardInfo{
			public Image card;
			public Image rarity;
			public Text evolve;
			public Text card_name;
			public Text lvl;
			public Text cost;
			public Text range;
			public Text atk;
			public Text def;
			public Text acc;
			public Text eva;
			public Text hp;
			public Text action;
			public Text atk_ptn;
            public Image[] attributeImage;
			public Text skill;
			public Text skill_text;
			public Text skill_lvl;
			public Text ability_name;
			public Text ability_text;
			public Text eventeffect;

			public GameObject leaderObj;

			public Text durability;
			public Text x_size;
			public Text y_size;

            public Text stock;
            public Text stack_num;
		}
	}
}
