using System;
using System.Collections;
using UnityEngine;
using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.MapBase;

namespace Jalvabex.GalacticOperations
{

	/// <summary>
	/// ギャラクティックオペレーションプロパティ保管クラス
	/// </summary>
	public class GOParams : MapParams<GOManager>
	{
		/// <summary>
		/// 進行状況
		/// </summary>
		[Space(10f)]
		[Header("Progress Params")]
		public Phase phase;
		/// <summary>
		/// ターン
		/// </summary>
		/// <example> ターンの進行制御の遅延時間など </example>
		public float TurnWait = 0.5f;
		/// <summary>
		/// 登場
		/// </summary>
		/// <example> 自機や敵の登場の遅延時間など </example>
		public float AppearWait = 0.5f;
		/// <summary>
		/// アイテム出現時間待ち
		/// </summary>
		public float ItemAppearWait = 0.5f;
		/// <summary>
		/// 移動
		/// </summary>
		/// <example> 自機や敵の移動の遅延時間など </example>
		public float MoveWait = 0.5f;
		/// <summary>
		/// 移動走行
		/// </summary>
		/// <example> 移動走行の間の待機時間 </example>
		public float MoveRunningWait;
		/// <summary>
		/// 回復
		/// </summary>
		/// <example> 自機の回復演出時の遅延時間など </example>
		public float RecoverWait;
		/// <summary>
		/// 攻撃
		/// </summary>
		/// <example> 自機や敵の攻撃演出の遅延時間など </example>
		public float AttackWait;
		/// <summary>
		/// ダメージ
		/// </summary>
		/// <example> ダメージを受け止めるメーターの演出の遅延時間など </example>
		public float DamageWait;
		/// <summary>
		/// リザルト
		/// </summary>
		/// <example> 自機と対象物の結果演出の遅延時間など </example>
		public float ResultWait;

		/// <summary>
		/// 自機のHP
		/// </summary>
		/// <example> 自機の残りHPなど </example>
		[Header("Player")]
		[Space(10f)]
		public int HpNow;

		/// <summary>
		/// 自機の最大HP
		/// </summary>
		/// <example> 自機HPの最大か判断する数値 </example>
		public int HpMax;

		/// <summary>
		/// HP消費量
		/// </summary>
		/// <example> ターン経過時にHPの消費量など </example>
		public int HpPlayNum;

		/// <summary>
		/// EP回復量
		/// </summary>
		/// <example> HP回復で回復するEP回復量など </example>
		public int RecoverEpNum;

		/// <summary>
		/// HP回復量
		/// </summary>
		public int RecoverHpNum;

		/// <summary>
		/// EXP回復量
		/// </summary>
		public int RecoverExpNum;

		/// <summary>
		/// 最大HPアップ量
		/// </summary>
		public int MaxUpHpNum;


		/// <summary>
		/// 自機の移動可能距離
		/// </summary>
		/// <example> 自機アイコンを移動できる最大距離 </example> 
		public int PlayerMoveRange;


		/// <summary>
		/// HP回復可能フラグ
		/// </summary>
		/// <example> 
		/// HP回復アイテムの拾っている最中に HP回復メニューからさらにHP回復した場合の判定<br />
		/// trueの時は重複して獲得できる可能性があるので警告が必要。
		/// </example> 
		public bool RecoverFlag;

		/// <summary>
		/// オープニング表示可能フラグ
		/// </summary>
		/// <example> オープニング背景が読み込んだ場合にオープニングを表示するか判断するフラグ </example>
		public bool isValidOpening;

		/// <summary>
		/// 行動取消可能フラグ
		/// </summary>
		/// <example> キャンセルボタンが行動を消去できるか判断するフラグ </example>
		public bool isValidCancelAction;

		/// <summary>
		/// 戦略マップ拡大ボタン表示可能フラグ
		/// </summary>
		/// <example> 戦略マップ拡大ボタンがあるかどうか判断する拡大ボタン表示可能フラグ </example>
		public bool isValidUiMinimap;


		/// <summary>
		/// ミニマップ表示ON/OFF状態
		/// </summary>
		/// <example> ミニマップを表示させるか判断するフラグ </example>
		public bool isMinimap;


		/// <summary>
		/// エリアID
		/// </summary>
		[Header("Editor")]
		[Tooltip("エリアID\n1-6 Tatooine   \n7-12 Endor  \n13-18 Naboo \n19-24 Kamino \n25-30 Geonosis \n31-36 Mustafar \n37-39 Tatooine \n 開放されていない場合はエラーがでるので注意")]
		public int AreaID;

		/// <summary>
		/// セクター番号
		/// </summary>
		/// <example>
		///マップ上に表示させるセクター番号が一致している場合に表示して、<br />
		///残りのセクター番号がマップ上に表示されている場合は消去するセクター番号
		/// </example>
		public int SectorNum;


		/// <summary>
		/// 攻撃行動可能なセクター制覇判定フラグ
		/// </summary>
		/// <example>
		///開放されているセクター番号が表示するセクター番号に一致しているか判定するフラグ <br />
		/// false:セクターマップ <br />
		/// true:次のセクターを開放するマップ <br />
		/// </example>
		public bool isClearSector;

		/// <summary>
		/// ゴール地点に敵がいる判定
		/// </summary>
		/// <example>クリア地点に敵がいるか判定 </example>
		public bool isGoalEnemy;

		/// <summary>
		/// セクターマップ完了判定
		/// </summary>
		/// <example>開放先のセクターの制覇判定 </example>
		public bool isOpening;

		/// <summary>
		/// 行動指示可能判定
		/// </summary>
		/// <example>
		/// true:何かをしている最中<br />
		/// false:行動待ち<br />
		/// </example>
		public bool isInputBlock;


		/// <summary>
		/// ゲームスタート判定
		/// </summary>
		/// <example>
		/// 本来必要ないものだったが、ターンの実行を制御するために<br />
		/// turn1の情報収受後から選択を解除するためにTrueにしておく.
		/// </example>
		public bool isGameStart;

		/// <summary>
		/// ギャラクティックオペレーションパラメータの初期化
		/// </summary>
		public IEnumerator Initialize()
		{
			// A new map always starts on the player's phase with input blocked until the first
			// reply unblocks it.
			phase = Phase.Player;
			isInputBlock = true;
			string url = String.Empty;
			url = "tower/map/main?";

			// The base load must finish before Parse, because Parse reads VariableDic, which that
			// load fills.
			yield return StartCoroutine(Initialize(url));
			Parse();

			//通信終了判定初期化
			IsCommunication = false;
		}

		/// <summary>
		/// ギャラクティックオペレーションパラメータの解析
		/// </summary>
		private void Parse()
		{
			base.Parse();
			// These keys are required: a missing key throws on lookup, and a non-numeric value
			// makes Convert throw a FormatException.
			EpNow = Convert.ToInt32(VariableDic["ep_now"].ToString());
			ExpNow = Convert.ToInt64(VariableDic["exp_now"].ToString());
			HpNow = Convert.ToInt32(VariableDic["hp_now"].ToString());

			EpMax = Convert.ToInt32(VariableDic["ep_max"].ToString());
			ExpMax = Convert.ToInt64(VariableDic["exp_max"].ToString());
			HpMax = Convert.ToInt32(VariableDic["hp_max"].ToString());

			HpPlayNum = Convert.ToInt32(VariableDic["hp_play_num"].ToString());
			// BP keys are optional, and when one is missing the value is 0.
			BpNow = VariableDic.Contains("bp_now") ? Convert.ToInt32(VariableDic["bp_now"].ToString()) : 0;
			BpMax = VariableDic.Contains("bp_max") ? Convert.ToInt32(VariableDic["bp_max"].ToString()) : 0;


			RecoverEpNum = Convert.ToInt32(VariableDic["recover_ep_play_num"].ToString());
			RecoverExpNum = Convert.ToInt32(VariableDic["recover_exp_get_num"].ToString());
			RecoverHpNum = Convert.ToInt32(VariableDic["recover_hp_num"].ToString());
			// When the key is missing, MaxUpHpNum keeps its previous value instead of being reset
			// to 0.
			if (VariableDic.Contains("maxup_item_hp_num"))
			{
				MaxUpHpNum = Convert.ToInt32(VariableDic["maxup_item_hp_num"].ToString());
			}
			// isValidOpening and isOpening both read op_flag, so they always start equal.
			MapUtil.SetParams(out isValidOpening, "op_flag");
			MapUtil.SetParams(out isValidCancelAction, "cancel_button_all_active");
			MapUtil.SetParams(out isValidUiMinimap, "minimap_flag");
			MapUtil.SetParams(out isMinimap, "ui_minimap_flag");
			MapUtil.SetParams(out isClearSector, "is_clear_sector");
			MapUtil.SetParams(out isGoalEnemy, "search_genre_is_goal_enemy_flag");
			MapUtil.SetParams(out isOpening, "op_flag");
			// The wait fields are all written here, so their inspector defaults of 0.5 do not
			// survive Parse.
			MapUtil.SetFloatParams(out TurnWait, "wait_time");
			MapUtil.SetFloatParams(out AppearWait, "appear_wait");
			MapUtil.SetFloatParams(out ItemAppearWait, "item_appear_wait");
			MapUtil.SetFloatParams(out MoveWait, "move_wait");
			MapUtil.SetFloatParams(out MoveRunningWait, "move_running_wait");
			MapUtil.SetFloatParams(out RecoverWait, "recover_wait");
			MapUtil.SetFloatParams(out AttackWait, "attack_wait");
			MapUtil.SetFloatParams(out DamageWait, "damage_wait");
			MapUtil.SetFloatParams(out ResultWait, "result_wait");
			// The move range also sets ExecCountLimit, so the two start out the same value.
			PlayerMoveRange = ExecCountLimit = Convert.ToInt32(VariableDic["pc_move_range"].ToString());
		}

		/// <summary>
		/// ゲームフェイズ(タイミング)の列挙型
		/// </summary>
		public enum Phase
		{
			/// <summary>プレイヤー</summary>
			Player,
			/// <summary>エネミー</summary>
			Enemy,
		}
	}
}
