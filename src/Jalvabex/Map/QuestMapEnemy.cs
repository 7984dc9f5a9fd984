/*
 * Builds an enemy card on one map cell from per-cell and per-index entries of the variable table.
 * Initialize parses the settings, marks the minimap when target search is on, loads the card image
 * and an optional dummy image, and shows the card if its cell is visible. Show and ShowIcon gate
 * display on IsInvisible and the search flags. EncountPlayer passes the enemy to the UI as a rival
 * and removes it from its cell.
 */
using UnityEngine;
using System;
using Jalvabex.MapBase;

namespace Jalvabex.Map
{
	public class QuestMapEnemy : MapBase.MapCard<QuestMapManager>
	{
		public bool isVisible;

		public void Initialize (QuestMapManager mapManager, int x, int y)
		{
			base.Initialize (mapManager, x, y, MapObjectParams.Enemy);

			this.name = "Enemy";

			// The boss icon is cleared before Parse, so it stays off unless Parse sets it from the
			// ene_icon entry.
			IsBossIcon = false;

			animator.Play ("Invisible");

			transform.localPosition += positionOffset;

			isVisible = false;

			Parse ();

			// With target search on, the minimap marker is placed now, even when the cell is not
			// yet visible.
			if (mapManager.QuestMapParams.IsTargetSearch) {
				mapManager.QuestMap.MapPieceArray [x, y].SetMiniMap (MapObjectParamsData, IsDiasableSearch);
			}

			LoadCardImage("enemy_img_ms[" + (Index - 1) + "]");

			// Without a dummy, the dummy image is flagged as loaded so nothing is waited on for
			// it.
			if (IsDummy) {
				LoadDummyCardImage ("enemy_dummy_img_ms[" + (Index - 1) + "]");
			} else {
				IsLoadDummyImage = true;
			}

			if (mapManager.QuestMap.MapPieceArray [x, y].IsVisible) {
				Show ();
			}

			if (IsAllyIcon) {
				LoadAllyIcon ();
			}
			if (IsBossIcon) {
				LoadBossIcon ();
			}
			if (IsBountyBossIcon) {
				LoadBountyBossIcon ();
			}

			isInitialized = true;
		}

		protected void Parse()
		{
			var variableDic = mapManager.QuestMapParams.VariableDic;
			var strPoint = point.x + "_" + point.y;

			Index = Convert.ToInt32 (variableDic ["map_enemy" + strPoint].ToString ());

			UiTypeData = UiType.Enemy;

			// Any value other than "undefined" or empty hides the enemy, including "0".
			if (MapUtil.CheckKey ("map_enemy_visible" + strPoint) && 
				!variableDic ["map_enemy_visible" + strPoint].ToString ().Equals ("undefined") && 
				!variableDic ["map_enemy_visible" + strPoint].ToString ().Equals (string.Empty)) 
			{
				IsInvisible = true;
			}

			if (MapUtil.CheckKey ("ene_side" + Index)) {
				SideParams = (Side)Convert.ToInt32 (variableDic [("ene_side" + Index)].ToString ());
			}

			if (MapUtil.CheckKey ("ene_name" + Index)) {
				// HTML-escaped quotes in the table are turned back into double quotes.
				Name = variableDic [("ene_name" + Index)].ToString ().Replace("&quot;","\"");
			}

			if (MapUtil.CheckKey ("ene_class" + Index)) {
				Class = variableDic [("ene_class" + Index)].ToString ();

				// Index 4 gives ene_insignia_img[3], which is one of the keys QuestMapImageManager
				// preloads.
				InsigniaKey = "ene_insignia_img[" + (Index - 1) + "]";
			}

			if (MapUtil.CheckKey ("ene_comment" + Index)) {
				Comment = variableDic [("ene_comment" + Index)].ToString ().Replace ("&quot;","\"");
			}

			if (MapUtil.CheckKey ("ene_lvl" + Index)) {
				Lvl = variableDic [("ene_lvl" + Index)].ToString ();
			}

			if (MapUtil.CheckKey ("ene_cost" + Index)) {
				Capacity = variableDic [("ene_cost" + Index)].ToString ();
			}

			if (MapUtil.CheckKey ("command_battle" + Index)) {
				CommandBattle = variableDic [("command_battle" + Index)].ToString ();
			}

			if (MapUtil.CheckKey ("reward_text" + Index)) {
				RewardText = variableDic [("reward_text" + Index)].ToString ();
			}

			if (MapUtil.CheckKey ("caution_text" + Index)) {
				CautionText = variableDic [("caution_text" + Index)].ToString ();
			}

			if (MapUtil.CheckKey ("strong_text" + Index)) {
				StrongText = variableDic [("strong_text" + Index)].ToString ();
			}

			if (MapUtil.CheckKey ("ene_ui_type" + Index)) {
				UiTypeData = (UiType)Convert.ToInt32 (variableDic [("ene_ui_type" + Index)].ToString ());
			}

			MapUtil.SetParams (ref IsDummy, "ene_dummy" + Index);
			MapUtil.SetParams (ref IsAvoid, "ene_avoid" + Index);

			// Defined records that the flag key is present, while Enabled holds its value, so a
			// missing key can be told apart from a false one.
			if (MapUtil.CheckKey ("ene_max_attack_flag" + Index)) {
				IsMaxAttack.Defined = true;
			}

			MapUtil.SetParams (ref IsMaxAttack.Enabled, "ene_max_attack_flag" + Index);
			MapUtil.SetParams (ref IsBossIcon, "ene_icon" + Index);
			MapUtil.SetParams (ref IsAllyIcon, "ene_ally_icon" + Index);
			MapUtil.SetParams (ref IsBountyBossIcon, "ene_bounty_boss" + Index);
			MapUtil.SetParams (ref IsInvisibleIcon, "ene_invisible_icon" + Index);
			MapUtil.SetParams (ref IsDiasableSearch, "ene_search_disable" + Index);
		}

		public override void Show()
		{
			if (IsInvisible) {
				return;
			}

			base.Show ();

			// isVisible must be set before ShowIcon runs, because ShowIcon shows nothing until the
			// card has been shown.
			isVisible = true;
			
			mapManager.Map.GetMapPiece (point).SetMiniMap (MapObjectParams.Enemy, IsDiasableSearch);

			ShowIcon ();
		}

		public void ShowIcon()
		{
			if (IsInvisible || IsInvisibleIcon) {
				return;
			}

			if (!IsBossIcon && !IsBountyBossIcon && !IsAllyIcon) {
				return;
			}

			// The icon also needs both target search in the quest params and enemy search in the
			// map params.
			if (isVisible && mapManager.QuestMapParams.IsTargetSearch && mapManager.MapParams.IsSearchEnemy) {
				var trans = obj.transform.FindChild ("Icon");
				if (trans != null) {
					trans.GetComponent<Animator> ().Play ("Show");
				}
			}
		}

		public override void EncountPlayer ()
		{
			base.EncountPlayer ();

			mapManager.QuestMapUiManager.EncountRival (this);

			// The status is set before the cell's reference is cleared, because afterwards the
			// cell no longer reaches this enemy.
			mapManager.Map.GetMapPiece(point).MapObject.MapObjectStatusData = MapObjectStatus.Deleted;
			mapManager.Map.GetMapPiece (point).MapObject = null;

			mapManager.Map.GetMapPiece (point).SetMiniMap (MapObjectParams.None, false);
		}
	}
}
