/*
 * Builds and drives a boss card on one map cell, in one of two layouts. In single mode the
 * settings come from keys with no index, such as boss_name. In multi mode the cell's map_boss
 * value gives an Index, and settings come from keys such as boss_name{Index}. Initialize hides the
 * card, parses, loads images and updates the minimap when target search is on. Show marks the card
 * visible and puts an enemy mark on the minimap. EncountPlayer opens the rival UI and detaches the
 * card.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using Jalvabex.Core;
using System;
using Jalvabex.MapBase;

namespace Jalvabex.Map
{
	public class QuestMapBoss : MapCard<QuestMapManager> {

		/// <summary>
		/// Cleared in Initialize and set in Show; ShowIcon checks it, so the icon waits for the
		/// card itself.
		/// </summary>
		public bool isVisible;

		bool isSingle; //表示中のBossは一体のみか

        //initialize
		public void Initialize(QuestMapManager mapManager, int x, int y, bool isSingle)
		{
			//初期化
			base.Initialize(mapManager, x, y, MapObjectParams.Boss);

			//オブジェクトの名前を設定
			name = "Boss";

			// Stored before Parse, which branches on it.
			this.isSingle = isSingle;

			isVisible = false;

            IsBossIcon = true;
				
			animator.Play("Invisible");

			//埋まっているのを防止
			transform.localPosition += positionOffset;

			//parse
			Parse();

			//画像読み込み(ボス)
			if (isSingle)
			{
				// Single mode uses fixed image keys with no index.
				LoadCardImage("enemy_card_m");
				if (IsDummy)
				{
					LoadDummyCardImage("enemy_dummy_card_m");
				}
				else
				{
					IsLoadDummyImage = true;
				}
			}
			else
			{
				// Image keys count from zero, so Index 3 loads "enemy_img_ms[2]".
				if (Index != -1)
				{
					LoadCardImage("enemy_img_ms[" + (Index - 1) + "]");
					if (IsDummy)
					{
						LoadDummyCardImage("enemy_dummy_img_ms[" + (Index - 1) + "]");
					}
					else
					{
						IsLoadDummyImage = true;
					}
				}
			}

			// 検索使用可の場合、ミニマップのボス表示をEnableにする
			if(mapManager.QuestMapParams.IsTargetSearch){
				
				// The minimap gets the boss's own object parameters here, before Show may replace
				// them with the Enemy mark.
				mapManager.QuestMap.GetMapPiece(point).SetMiniMap(MapObjectParamsData, IsDiasableSearch);
			}

			if (mapManager.QuestMap.MapPieceArray[x, y].IsVisible)
			{
				Show();
			}

            if (IsBossIcon)
            {
                LoadBossIcon();
            }

            if (IsBountyBossIcon)
            {
                LoadBountyBossIcon();
            }

			isInitialized = true;
		}

		/// <summary>
		/// JSONをパースする
		/// </summary>
		protected void Parse()
		{

			IDictionary bossDic = mapManager.QuestMapParams.VariableDic;
			string indexKey = point.x + "_" + point.y;
		
			//見えるかどうか
			UiTypeData = UiType.Boss;
			// Any value other than "undefined" or empty hides the boss.
			if (MapUtil.CheckKey("map_boss_visible" + indexKey))
			{
				if (!bossDic["map_boss_visible" + indexKey].ToString().Equals("undefined") &&
					!bossDic["map_boss_visible" + indexKey].ToString().Equals(string.Empty))
				{
					IsInvisible = true;
				}
			}

			//ボス1職かどうか
			if (isSingle)
			{
				//陣営を取得
				if (MapUtil.CheckKey("boss_type")){
                    // An empty boss_type leaves SideParams unchanged, whereas multi mode falls
                    // back to Neutral.
                    if(!bossDic["boss_type"].ToString().Equals(string.Empty))
                    {
                        SideParams = (Side)Convert.ToInt32(bossDic["boss_type"].ToString());
                    }
				}

				//名前を取得
				if (MapUtil.CheckKey("boss_name"))
				{
					Name = bossDic["boss_name"].ToString().Replace("&quot;", "\"");
				}

				//クラスを取得
				if (MapUtil.CheckKey("boss_class"))
				{
					Class = bossDic["boss_class"].ToString();
					// Fixed in single mode; multi mode indexes from zero, giving
					// "boss_insignia_img[1]" for Index 2.
					InsigniaKey = "boss_insignia_img";
				}

				//レベル取得
				if (MapUtil.CheckKey("boss_lvl"))
				{
					Lvl = bossDic["boss_lvl"].ToString();
				}

				//コストを取得
				if (MapUtil.CheckKey("boss_cost"))
				{
					Capacity = bossDic["boss_cost"].ToString();
				}

				//コメントを取得
				if (MapUtil.CheckKey("boss_comment"))
				{
					Comment = bossDic["boss_comment"].ToString().Replace("&quot;", "\"");
				}

				//戦闘中コマンドの変更を取得
				if (MapUtil.CheckKey("boss_command_battle"))
				{
					// Single mode reads boss_command_battle, while multi mode reads
					// command_battle{Index} without the boss_ prefix.
					CommandBattle = bossDic["boss_command_battle"].ToString();
				}

				//Uiのタイプを取得
				if (MapUtil.CheckKey("boss_ui_type"))
				{
                    UiTypeData = (UiType)Convert.ToInt32(bossDic["boss_ui_type"].ToString());
				}

				//ダミー使用を設定
				MapUtil.SetParams(ref IsDummy, "boss_dummy");

				//回避フラグを設定
				MapUtil.SetParams(ref IsAvoid, "boss_avoid");

                //最大攻撃フラグを設定
                if (MapUtil.CheckKey("boss_max_attack_flag"))
				{
					// Defined records that the key exists, separately from the Enabled value that
					// SetParams reads next.
					IsMaxAttack.Defined = true;
				}
				MapUtil.SetParams(ref IsMaxAttack.Enabled, "boss_max_attack_flag");	   			

				//キャラの探知使用不可
				MapUtil.SetParams(ref IsDiasableSearch, "boss_search_disable");	   			
				//ボスのアイコンを設定
				MapUtil.SetParams(ref IsBountyBossIcon, "boss_bounty_boss");

				//味方かどうか
				MapUtil.SetParams(ref IsAllyIcon, "boss_ally_icon" + Index);
			}
			else
			{
				if (MapUtil.CheckKey("map_boss" + indexKey))
				{
					// Index comes from the cell's own map_boss value, so two cells with the same
					// value read the same boss settings.
					Index = Convert.ToInt32(mapManager.QuestMapParams.VariableDic["map_boss" + indexKey].ToString());
				}

				//陣営を取得
				if (bossDic.Contains("boss_side" + Index) && !bossDic["boss_side" + Index].ToString().Equals(string.Empty)){
					SideParams = (Side)Convert.ToInt32(bossDic["boss_side" + Index].ToString());
				}else{
					SideParams = Side.Neutral;
				}

				//名前を取得
				if (MapUtil.CheckKey("boss_name" + Index))
				{
					Name = bossDic["boss_name" + Index].ToString().Replace("&quot;", "\"");
				}

				//クラスを取得
				if (MapUtil.CheckKey("boss_class" + Index))
				{
					Class = bossDic["boss_class" + Index].ToString();
					InsigniaKey = "boss_insignia_img[" + (Index - 1) + "]";
				}

				//レベル取得
				if (MapUtil.CheckKey("boss_lvl" + Index))
				{
					Lvl = bossDic["boss_lvl" + Index].ToString();
				}

				//コストを取得
				if (MapUtil.CheckKey("boss_cost" + Index))
				{
					Capacity = bossDic["boss_cost" + Index].ToString();
				}

				//コメントを取得
				if (MapUtil.CheckKey("boss_comment" + Index))
				{
					Comment = bossDic["boss_comment" + Index].ToString().Replace("&quot;", "\"");
				}

				//戦闘中コマンドの変更を取得
				if (MapUtil.CheckKey("command_battle" + Index))
				{
					CommandBattle = bossDic["command_battle" + Index].ToString();
				}

                //Uiのタイプを取得
                if (MapUtil.CheckKey("boss_ui_type" + Index))
                {
                    UiTypeData = (UiType)Convert.ToInt32(bossDic["boss_ui_type" + Index].ToString());
                }

				//ダミー使用を設定
				MapUtil.SetParams(ref IsDummy, "boss_dummy" + Index);

				//回避フラグを設定
				MapUtil.SetParams(ref IsAvoid, "boss_avoid" + Index);

                //最大攻撃フラグを設定
                if (MapUtil.CheckKey("boss_max_attack_flag" + Index))
				{
					IsMaxAttack.Defined = true;
				}
				MapUtil.SetParams(ref IsMaxAttack.Enabled, "boss_max_attack_flag" + Index);	   			

				//ボスのアイコンを設定
				MapUtil.SetParams(ref IsBossIcon, "boss_icon" + Index);

                //味方かどうか
                MapUtil.SetParams(ref IsAllyIcon, "boss_ally_icon" + Index);

                //ボスのアイコンを設定
                MapUtil.SetParams(ref IsBountyBossIcon, "boss_bounty_boss" + Index);

				//隠しアイコンを設定
				MapUtil.SetParams(ref IsInvisibleIcon, "boss_invisible_icon" + Index);

				//キャラの探知使用不可
				MapUtil.SetParams(ref IsDiasableSearch, "boss_search_disable" + Index);	   			                      

			}
		}

		/// <summary>
		/// 見えるように
		/// </summary>
		public override void Show()
		{
			// An invisible boss returns here, so isVisible stays false and no minimap mark or icon
			// is shown.
			if(IsInvisible){
                return;
            }
            
			base.Show();

			// Must be set before ShowIcon, which checks it.
			isVisible = true;

            // ミニマップにアイコン表示
			mapManager.QuestMap.GetMapPiece(point).SetMiniMap(MapObjectParams.Enemy, IsDiasableSearch);

            ShowIcon();
		}

        public void ShowIcon()
        {
            if(IsInvisible || IsInvisibleIcon)
            {
                return;
            }

            if(!IsBossIcon && !IsBountyBossIcon && !IsAllyIcon)
            {
                return;
            }

            // The icon also needs target search in the quest parameters and IsSearchBoss in the
            // map parameters.
            if (isVisible && mapManager.QuestMapParams.IsTargetSearch && mapManager.MapParams.IsSearchBoss)
            {
                Transform iconTransform = obj.transform.FindChild("Icon");
                if (iconTransform != null)
                {
                    iconTransform.GetComponent<Animator>().Play("Show");
                }
            }
        }

        /// <summary>
        /// プレイヤーに出会う
        /// </summary>
        public override void EncountPlayer()
		{
			base.EncountPlayer();

			// Every boss goes to the rival UI, whatever its UiTypeData.
			mapManager.QuestMapUiManager.EncountRival(this);

			//各オブジェクトから自分を削除する
			mapManager.Map.GetMapPiece(point).MapObject.MapObjectStatusData = MapObjectStatus.Deleted;
			// The status is set before the piece drops its reference, and the minimap cell is
			// cleared after that.
			mapManager.Map.GetMapPiece(point).MapObject = null;

			//ミニマップにボスはない
			mapManager.Map.GetMapPiece(point).SetMiniMap(MapObjectParams.None, false);
		}
	}
}
