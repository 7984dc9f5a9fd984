/*
 * Holds a map session's settings and progress values, set partly in the Inspector and partly from
 * the scene JSON. Initialize reads the JSON string from the controller's scene parameters, splits
 * it into the "variable" and "image" dictionaries and hands both to MapUtil. Parse relies on
 * MapUtil's key checks and setters, so it has to run after Initialize. Parse first writes defaults
 * and then overwrites each field whose key is present. AddBountyPoint and GetCardId later read the
 * parsed values, and MapObj reads ExecCount and ExecCountLimit to decide when a route walk stops.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using System.Linq;
using MiniJSON;


namespace Jalvabex.MapBase
{
	public abstract class MapParams<T> : MapBase<T> where T : MapManager<T>
	{
		// 環境別パラメータ
		public enum Environment
		{
			dev,
			lanneto,
			chk
		}
		// 惑星別パラメータ
		public enum Planet
		{
			Tatooine = 1,
			Endor = 2,
			Naboo = 3,
			Kamino = 4,
			Geonosis = 5,
			Mustafar = 6,
			Death_Star = 7,
			Hoth = 8,
			Cloud_City = 9,
			Coruscant = 10,
			Felucia = 11,
			Kashyyyk = 12,
			Mygeeto = 13,
			Utapau = 14,
			Umbara = 15,
			Jakku = 16,
			Takodana = 17,
			Starkiller_Base = 18,
			Quarzite = 19,
			Jedha = 20,
			Space = 999,
			Jabbas_Palace = 101,//ジャバの工場地帯
			Dookus_Castle = 102,//ドゥークー伯爵の居城
			Jedi_Temple = 103,  //ジェダイの寺院
		}
		public enum ChanceTimeType
		{
			None,
			RotB,
			Battle,
		}

		[Header ("Editor")]
		public float TimeScale;

		// jsonファイル（Editor）
		public TextAsset JsonFile;
		// Editorで読み込んでいる場合のみtrue
		public bool IsGetJsonByHTTP;
		// FromTheBeginning = falseの場合には途中から開始
		public bool FromTheBeginning;
		// SaveFileName（FromTheBeginning = falseの場合に有効）
		public string SaveFileName;

		// OpenSoicalボタンID
		public string OpenSocialViewID;

		// 開発環境
		public Environment EnvironmentParam = MapParams<T>.Environment.dev;

		public bool isUnityUserAgent = false;

		public bool isValidPlanetDebug;
		/// <summary>
		/// Lists the Planet ids for the Inspector, matching the enum values above.
		/// </summary>
		[Tooltip ("惑星ID" +
		"\n1 Tatooine   " +
		"\n2 Endor  " +
		"\n3 Naboo " +
		"\n4 Kamino " +
		"\n5 Geonosis " +
		"\n6 Mustafar " +
		"\n7 Death Start " +
		"\n8Hoth " +
		"\n9 Cloud City " +
		"\n10 Coruscant " +
		"\n11 Felucia " +
		"\n12 Kashyyyk " +
		"\n13 Mygeeto " +
		"\n14 Utapau " +
		"\n15 Umbara " +
		"\n16 Jakku " +
		"\n17 Takodana " +
		"\n18 Starkiller Base " +
		"\n19 Quarzite " +
		"\n20 Jedha " +
		"\n999 Space " +
		"\n101 Jabba's Palace " +
		"\n102 Dooku's Castle " +
		"\n103 Jedi Temple")]
		public Planet PlanetDebugId;

		public int PlanetDebugTextureSetId;

		/// <summary>
		/// Names the WALL_SPRITE_TYPE values 1 to 3 for the Inspector.
		/// </summary>
		[Tooltip ("惑星ID" +
		"\n1 box " +
		"\n2 sprite road " +
		"\n3 sprite")]
		public Map<T>.WALL_SPRITE_TYPE WallSpriteTypeDebug;

		/// <summary>
		/// Replaced with an empty list on every Initialize.
		/// </summary>
		public List<long> MoneyHistory;

		public int MapMoveClearCount = 0;

		public float HighSpeedRatio = 2f;
		public float CameraInterpolationRatio = 0.15f;

		// スレートカードのリソースが更新されたときに表示するやつ
		public Canvas Canvas;

		[Space (20f)]
		[Header ("Common")]
		public bool IsCommunication;
		
		// ステータス
		public Jalvabex.Core.NetworkManager.Status CommunicationStatus;

		[Header ("Player")]
		[Space (10f)]
		// レベル
		public int Level;
		// 現在のEP
		public int EpNow;
		// EP最大値
		public int EpMax;
		// 現在のBP
		public int BpNow = 0;
		// BP最大値
		public int BpMax = 0;
		public int EpPlayNum;
		// 現在のEXP
		public long ExpNow;
		// 最大EXP
		public long ExpMax;
		public int ExpPlayNum;
		// BP通常消費量
		public int UseBpNormal = 0;
		// BP最大消費量
		public int UseBpMax;
		// 所持金
		public long MoneyNow;
		// 拾えるお金のmin
		public int AddMoneyMin;
		// 拾えるお金のmax
		public int AddMoneyMax;
		// 拾ったお金が陣営に与えられるお金
		public int AddMoneyCamp;
		// 近くにいる敵の索敵力
		public int PlayerSearch;
		/// <summary>
		/// Used by Parse when player_search is absent or empty.
		/// </summary>
		private readonly int PLAYER_SEARCH_DEFAULT = 2;
		// 天候（表示する天候の種類を指定）
		public string WeatherType;
		// 天候の強さ（数値が大きい程強い）
		public int WeatherStrength = 0;
		public byte[] WeatherStrengthValue = new byte[] {
			0,
			40,
			80,
			128
		};
		// フロアアニメーションフラグ
		public bool IsPieceFloorScroll;
		// 天井アニメーションフラグ
		public bool IsPieceRoofScroll;
		// フロアのアニメーションの横方向
		public float PieceFloorScrollX;
		// フロアのアニメーションの縦方向
		public float PieceFloorScrollY;
		// フロアのアニメーションの強さ
		public float PieceFloorScrollPower;
		// フロアのアニメーションの色
		public Color PieceFloorScrollColor;
		// 天井のアニメーションの横方向
		public float PieceRoofScrollX;
		// 天井のアニメーションの縦方向
		public float PieceRoofScrollY;
		// 天井のアニメーションの強さ
		public float PieceRoofScrollPower;
		// 天井のアニメーションの色
		public Color PieceRoofScrollColor;
		// 強制的にSortOrderを変更するフラグ
		public bool IsChangeSortOrder;
		// WallSpriteRoadのSortOrder
		public int SortOrderWallSpriteRoad;

		// Ep回復が絡む計算に使用する値
		public int EpBase;

		// 行動コスト計算用定数
		public int CostBase;
		public int AddStatusParams;

		[Header ("Progress Params")]
		[Space (10f)]
		// 各行動時に使用するカウンタ
		public int ExecCount;
		/// <summary>
		/// A route walk in MapObj stops when ExecCount % ExecCountLimit is 0, so with 11 it stops
		/// at counts 11, 22 and so on. Parse restores 11 when post_exec_cnt is absent or empty.
		/// </summary>
		public int ExecCountLimit = 11;
		// 戦闘SKipフラグ
		public bool IsBattleSkip = false;
		// 高速移動フラグ
		public bool IsHighSpeed = false;
		public bool IsValidCameraNoneInterpolation = false;

		public bool IsTargetSearch;

		public bool UsePathFinding = false;
	
		public bool IsMapAllOpen = false;

		public bool IsPlayerNotBack = false;

		public bool IsWallVisible = false;

		public bool IsValidTargetUi = false;

		public bool IsValidSkipUi = false;

		public bool IsGoalVisible = false;

		public bool IsGoalHide = false;

		public bool IsValidMapMove = false;

		public bool IsValidUpgrade = false;

		public bool IsSearchBossPinpoint = false;
		public bool IsSearchBoss = false;
		public bool IsSearchEnemy = false;
		public bool IsSearchAlly = false;
		public bool IsSearchItem = false;


		// 残り時間
		[Header ("Progress Params/Time")]
		[Space (10f)]
		public int TimeLeft;
		// チャンスタイム残り時間
		public int ChanceTimeLeft;
		// ChanceTimeLeftを増やすタイプ
		public ChanceTimeType ChanceTimeTypeData;


		// タイムアウトが可能な最大値
		public int TimeOutMax;

		// マップ移動処理の移動スピード(秒速、ブロック単位)
		public float MapMoveSpeed;

		// EndEventが存在するフラグ
		public bool IsEndEvent = false;

		// 味方によるEP回復値
		public int RecoverEpAlly = 0;

		public int BountyPoint;
		public int AdditionalBountyPoint;
		public int BountyPointMax;

		public MapUtil.Point TogetherAllyPosition;
		public MapUtil.Point TellAllyBossPosition;
		public MapUtil.Point GetBountyPointPosition;

		public bool IsDispDialogAttack = false;

		public bool IsDispDialogAttackSkip = false;

		public bool IsDispDialogAttackAvoid = false;
		public bool IsDispDialogAttackAvoidSkip = false;
		public bool IsDispDialogAttackNormal = false;
		public bool IsDispDialogAttackNormalSkip = false;
		public bool IsDispDialogAttackMax = false;
		public bool IsDispDialogAttackMaxSkip = false;

		// BPフラグ
		public bool MaxAttackBossFlag = false;
		public bool MaxAttackEnemyFlag = false;
		public bool MaxAttackIntruderFlag = false;

		/// <summary>
		/// Set in Initialize from the "variable" object; Parse reads every value from it.
		/// </summary>
		public IDictionary VariableDic{ get; private set; }

		/// <summary>
		/// Set in Initialize from the "image" object; GetCardId looks keys up here.
		/// </summary>
		public IDictionary ImageDic{ get; private set; }

		public int AssistAllyIndex;

		/// <summary>
		/// Reads the JSON from the controller's scene parameters and yields one frame before
		/// parsing it. The casts need "json" to be a string, and "variable" and "image" to be JSON
		/// objects.
		/// </summary>
		public virtual IEnumerator Initialize (string url)
		{
			string jsonString = string.Empty;
			jsonString = (string)Jalvabex.Controllers.Controller.SceneParams ["json"];
			Debug.Log ("params " + jsonString);

			yield return 0;

			IDictionary allDic = (IDictionary)Json.Deserialize (jsonString);
			VariableDic = (IDictionary)allDic ["variable"];
			ImageDic = (IDictionary)allDic ["image"];
			// MapUtil keeps the same dictionaries, so its CheckKey and Set*Params helpers in Parse
			// read the values assigned here.
			MapUtil.VariableDic = VariableDic;
			MapUtil.ImageDic = ImageDic;

			MoneyHistory = new List<long> ();

			Debug.Log ("JSON " + jsonString);

			// スレートカードの素材が拡充されてるのを知らせるパネル
			if (Jalvabex.Controllers.Controller.IsAvailable) {
				Jalvabex.Controllers.Controller.SetCanvasDirty (Canvas);
			}
		}

		// JSON解析
		protected virtual void Parse ()
		{
			// Defaults set before reading keys; each one remains when its key is absent. For
			// example, TimeLeft stays -100 without time_left.
			AddMoneyCamp = 1;

			ExecCount = 1;

			BountyPointMax = 10;
			TimeLeft = -100;
			ChanceTimeLeft = -100;
		
			TimeOutMax = 60;

			TogetherAllyPosition = new MapUtil.Point (-1, -1);
			TellAllyBossPosition = new MapUtil.Point (-1, -1);
			GetBountyPointPosition = new MapUtil.Point (-1, -1);
			
			// Keys sent as an empty string are skipped, so WeatherType and WeatherStrength keep
			// their previous values.
			if ((MapUtil.CheckKey ("eff_type")) && (!VariableDic ["eff_type"].Equals (string.Empty))) {
				WeatherType = VariableDic ["eff_type"].ToString ();
			}
			if ((MapUtil.CheckKey ("eff_strength")) && (!VariableDic ["eff_strength"].Equals (string.Empty))) {
				WeatherStrength = Convert.ToInt32 (VariableDic ["eff_strength"].ToString ());
			}

			// These three check only Contains, so whenever the key is present its value must parse
			// as a number.
			if (VariableDic.Contains ("money_now")) {
				MoneyNow = Convert.ToInt64 (VariableDic ["money_now"].ToString ());
			}
			if (VariableDic.Contains ("add_money_min")) {
				AddMoneyMin = Convert.ToInt32 (VariableDic ["add_money_min"].ToString ());
			}
			if (VariableDic.Contains ("add_money_max")) {
				AddMoneyMax = Convert.ToInt32 (VariableDic ["add_money_max"].ToString ());
			}

			if ((MapUtil.CheckKey ("add_money_camp")) && (!VariableDic ["add_money_camp"].Equals (string.Empty))) {
				AddMoneyCamp = Convert.ToInt32 (VariableDic ["add_money_camp"].ToString ());
			}
			
			// Falls back to 2 when the key is absent or empty.
			if ((MapUtil.CheckKey ("player_search")) && (!VariableDic ["player_search"].Equals (string.Empty))) {
				PlayerSearch = Convert.ToInt32 (VariableDic ["player_search"].ToString ());
			} else {
				// 指定がない不正値の場合
				PlayerSearch = PLAYER_SEARCH_DEFAULT;
			}

			if ((MapUtil.CheckKey ("ally_help")) && (!VariableDic ["ally_help"].Equals (string.Empty))) {
				AssistAllyIndex = Convert.ToInt32 (VariableDic ["ally_help"].ToString ());
			} else {
				AssistAllyIndex = 0;
			}
			// Parsed as a double and narrowed to float; the speed falls back to 50 when the key is
			// absent or empty.
			if ((MapUtil.CheckKey ("map_move_on_speed")) && (!VariableDic ["map_move_on_speed"].Equals (string.Empty))) {
				MapMoveSpeed = (float)Convert.ToDouble (VariableDic ["map_move_on_speed"].ToString ());
			} else {
				// 指定がない不正値の場合
				MapMoveSpeed = 50f;
			}

			if ((MapUtil.CheckKey ("post_exec_cnt")) && (!VariableDic ["post_exec_cnt"].Equals (string.Empty))) {
				ExecCountLimit = Convert.ToInt32 (VariableDic ["post_exec_cnt"].ToString ());
			} else {
				// 何も指定がない不正値の場合
				ExecCountLimit = 11;
			}

			// 残り時間
			if (MapUtil.CheckKeyNotEmpty ("time_left")) {
				TimeLeft = Convert.ToInt32 (VariableDic ["time_left"].ToString ());
			}
			if (MapUtil.CheckKeyNotEmpty ("chance_time")) {
				ChanceTimeLeft = Convert.ToInt32 (VariableDic ["chance_time"].ToString ());
			}

			if (MapUtil.CheckKeyNotEmpty ("time_out_max")) {
				TimeOutMax = Convert.ToInt32 (VariableDic ["time_out_max"].ToString ());
			}
			// BPの消費量
			UseBpNormal = 0;
			UseBpMax = 2;
			if (MapUtil.CheckKeyNotEmpty ("use_bp_normal")) {
				UseBpNormal = Convert.ToInt32 (VariableDic ["use_bp_normal"].ToString ());
			}
			if (MapUtil.CheckKeyNotEmpty ("use_bp_max")) {
				UseBpMax = Convert.ToInt32 (VariableDic ["use_bp_max"].ToString ());
			}

			// マップのフラグをセットする ここから=============================================
			MapUtil.SetParams (ref IsBattleSkip, "battle_skip_flag");
			MapUtil.SetParams (ref IsHighSpeed, "ui_highspeed_flag");
			MapUtil.SetParams (ref IsValidCameraNoneInterpolation, "is_camera_none_interpolation");
			MapUtil.SetParams (ref IsTargetSearch, "is_target_search");
			MapUtil.SetParams (ref IsMapAllOpen, "search_allopen");
			MapUtil.SetParams (ref IsPlayerNotBack, "player_not_back");
			MapUtil.SetParams (ref IsWallVisible, "wall_visible");
			MapUtil.SetParams (ref IsValidTargetUi, "ui_target_flag");
			MapUtil.SetParams (ref IsValidSkipUi, "ui_skip_flag");
			MapUtil.SetParams (ref IsGoalVisible, "goal_visible");
			MapUtil.SetParams (ref IsGoalHide, "goal_hide");
			MapUtil.SetParams (ref IsValidMapMove, "map_move_on");
			MapUtil.SetParams (ref IsValidUpgrade, "upgrade_flag");
			MapUtil.SetParams (ref IsSearchBossPinpoint, "search_genre_is_boss_pinpoint");
			MapUtil.SetParams (ref IsSearchBoss, "search_genre_is_boss_flag");
			MapUtil.SetParams (ref IsSearchEnemy, "search_genre_is_enemy_flag");
			MapUtil.SetParams (ref IsSearchAlly, "search_genre_is_ally_flag");		
			MapUtil.SetParams (ref IsSearchItem, "search_genre_is_item_flag");		
			MapUtil.SetParams (ref MaxAttackBossFlag, "max_attack_flag");		
			MapUtil.SetParams (ref MaxAttackEnemyFlag, "max_attack_enemy_flag");		
			MapUtil.SetParams (ref MaxAttackIntruderFlag, "max_attack_intruder_flag");		
			MapUtil.SetParams (ref IsPieceFloorScroll, "piece_floor_scroll_flag");
			MapUtil.SetParams (ref IsPieceRoofScroll, "piece_roof_scroll_flag");
			MapUtil.SetParams (ref IsChangeSortOrder, "change_sort_order_flag");
			
			MapUtil.SetIntParams (ref RecoverEpAlly, "recover_ep_ally");
			MapUtil.SetIntParams (ref BountyPoint, "bounty_point");
			MapUtil.SetIntParams (ref AdditionalBountyPoint, "add_bounty_point");
			// Overrides the default cap of 10 that AddBountyPoint clamps to.
			MapUtil.SetIntParams (ref BountyPointMax, "bounty_point_max");
			MapUtil.SetIntParams (ref EpBase, "ep_base");
			MapUtil.SetIntParams (ref CostBase, "cost_base");
			MapUtil.SetIntParams (ref SortOrderWallSpriteRoad, "sort_order_wall_sprite_road");
			MapUtil.SetFloatParams (ref HighSpeedRatio, "highspeed_ratio");
			MapUtil.SetFloatParams (ref CameraInterpolationRatio, "camera_interpolation_ratio");
			MapUtil.SetFloatParams (ref PieceFloorScrollX, "tex_floor_scroll_x");
			MapUtil.SetFloatParams (ref PieceFloorScrollY, "tex_floor_scroll_y");
			MapUtil.SetFloatParams (ref PieceFloorScrollPower, "tex_floor_scroll_power");
			// The color is replaced only when all four channels are present; otherwise
			// PieceFloorScrollColor keeps its previous value.
			if (MapUtil.CheckKey ("tex_floor_scroll_color_r")
				&& MapUtil.CheckKey ("tex_floor_scroll_color_g")
				&& MapUtil.CheckKey ("tex_floor_scroll_color_b")
				&& MapUtil.CheckKey ("tex_floor_scroll_color_a")) {
				PieceFloorScrollColor = new Color (
					(float)Convert.ToDouble (VariableDic ["tex_floor_scroll_color_r"]),
					(float)Convert.ToDouble (VariableDic ["tex_floor_scroll_color_g"]),
					(float)Convert.ToDouble (VariableDic ["tex_floor_scroll_color_b"]),
					(float)Convert.ToDouble (VariableDic ["tex_floor_scroll_color_a"])
				);
			}
			
			MapUtil.SetFloatParams (ref PieceRoofScrollX, "tex_roof_scroll_x");
			MapUtil.SetFloatParams (ref PieceRoofScrollY, "tex_roof_scroll_y");
			MapUtil.SetFloatParams (ref PieceRoofScrollPower, "tex_roof_scroll_power");
			// The roof color follows the same rule: all four channels, or no change.
			if (MapUtil.CheckKey ("tex_roof_scroll_color_r")
				&& MapUtil.CheckKey ("tex_roof_scroll_color_g")
				&& MapUtil.CheckKey ("tex_roof_scroll_color_b")
				&& MapUtil.CheckKey ("tex_roof_scroll_color_a")) {
				PieceRoofScrollColor = new Color (
					(float)Convert.ToDouble (VariableDic ["tex_roof_scroll_color_r"]),
					(float)Convert.ToDouble (VariableDic ["tex_roof_scroll_color_g"]),
					(float)Convert.ToDouble (VariableDic ["tex_roof_scroll_color_b"]),
					(float)Convert.ToDouble (VariableDic ["tex_roof_scroll_color_a"])
				);
			}
			// マップのフラグをセットする ここまで=============================================
		}

		// バウンティポイントの加算
		public void AddBountyPoint ()
		{
			// Adds the increment, then caps the total at BountyPointMax. For example, 7 + 5 with a
			// cap of 10 gives 10. Only the upper bound is enforced.
			BountyPoint += AdditionalBountyPoint;
			BountyPoint = Mathf.Min (BountyPointMax, BountyPoint);
		}

		public virtual string GetCardId (string key)
		{
			// A key missing from ImageDic returns an empty string instead of a card id.
			if (!ImageDic.Contains (key)) {
				Debug.Log ("NOTHING KEY");
				return string.Empty;
			}
			string str = ImageDic [key].ToString ();  
			string[] wk = str.Split (new char[]{ '/' });
			// Takes the ninth "/"-separated segment, so the value needs at least nine segments.
			// The round trip through UInt64 normalizes the number: a segment "0042" returns "42".
			string card_id = Convert.ToUInt64 (wk [8]).ToString ();  
			return card_id;
		}

	}
}
