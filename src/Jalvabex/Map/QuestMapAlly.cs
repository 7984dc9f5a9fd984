/*
 * Builds and drives an ally card on one map cell. Initialize hides the card and reads its settings
 * through Parse, then loads images keyed by the parsed Index. It shows the card at once if its
 * cell is already visible. Show and ShowIcon reveal the card, its minimap mark and its icon unless
 * it is flagged invisible. EncountPlayer opens the matching UI and detaches the card from its
 * piece.
 */
using System;
using System.Collections;
using UnityEngine;
using Jalvabex.MapBase;

namespace Jalvabex.Map
{
	public class QuestMapAlly : MapCard<QuestMapManager> {

		public string Text;
		public bool isRecoverEpAlly;

		/// <summary>
		/// Initialize the specified mapManager, x and y.
		/// </summary>
		/// <param name="mapManager">Map manager.</param>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		public virtual void Initialize(QuestMapManager mapManager, int x, int y)
		{
			//初期化
			base.Initialize(mapManager, x, y, MapObjectParams.Ally);

			name = "Ally";
			animator.Play("Invisible");

			//埋まっているのを防止
			transform.localPosition += positionOffset;

            IsAllyIcon = true;

            //parse
            Parse();

			//画像読み込み(味方)
			LoadCardImage("ally_img_ms[" + (Index - 1) + "]");
			
			// Parse has already set Index and IsDummy; image keys count from zero, so Index 1
			// loads "ally_img_ms[0]".
			if (IsDummy)
			{
				LoadDummyCardImage("ally_dummy_img_ms[" + (Index - 1) + "]");
			}
			else
			{
				IsLoadDummyImage = true;
			}
		
			if (UiTypeData == UiType.Bounty)
			{
				LoadImage("ally_event_logo");
			}

			// A cell that is already visible shows the card immediately.
			if (mapManager.QuestMap.MapPieceArray[x, y].IsVisible)
			{
				Show();
			}

            if(IsAllyIcon)
            {
                LoadAllyIcon();
            }

            if(IsBossIcon)
            {
                LoadBossIcon();
            }

			if(IsBountyBossIcon)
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
			IDictionary allyDic = mapManager.MapParams.VariableDic;
			// The index is read with no presence check, because the ally manager creates an ally
			// only where map_ally{x}_{y} exists.
			string indexKey = point.x + "_" + point.y;

			//indexを取得
			Index = Convert.ToInt32(allyDic["map_ally" + indexKey].ToString());

			//デフォルト値
			UiTypeData = UiType.Ally;

			//見えないアロウか
			if(MapUtil.CheckKey("map_ally_visible" + indexKey))
			{
				// Any value except "undefined" or empty hides the ally.
				if (!allyDic["map_ally_visible" + indexKey].ToString().Equals("undefined") &&
					!allyDic["map_ally_visible" + indexKey].ToString().Equals(string.Empty))
				{
					IsInvisible = true;
				}
			}

			//名前を取得
			if(MapUtil.CheckKey("ally_name" + Index))
			{
				Name = allyDic["ally_name" + Index].ToString().Replace("&quot;", "\"");
			}

			//コメントを取得
			if(MapUtil.CheckKey("ally_comment" + Index))
			{
				Comment = allyDic["ally_comment" + Index].ToString().Replace("&quot;", "\"");
			}

			//textを取得
			if(MapUtil.CheckKey("ally_text" + Index))
			{
				Text = allyDic["ally_text" + Index].ToString().Replace("&quot;", "\"");
			}

			//UIのタイプを取得
			if(MapUtil.CheckKey("ally_ui_type" + Index))
			{
				// An ally_ui_type number overrides the Ally default; EncountPlayer handles only
				// Ally and Bounty.
				UiTypeData = (UiType)Convert.ToInt32(allyDic["ally_ui_type" + Index].ToString());
			}

			//ボスかどうか
			MapUtil.SetParams(ref IsBossIcon, "ally_icon" + Index);

			//ボスのアイコンを設定
			MapUtil.SetParams(ref IsBountyBossIcon, "ally_bounty_boss" + Index);

			//隠しアイコンを設定
			MapUtil.SetParams(ref IsInvisibleIcon, "ally_invisible_icon" + Index);

            if(allyDic.Contains("recover_ep_ally"))
            {
                // Only the exact string "1" enables it, and the key carries no index, so it
                // applies to every ally.
                isRecoverEpAlly = (allyDic["recover_ep_ally"].ToString() == "1") ? true : false;
            }


			//ダミー設定
			MapUtil.SetParams(ref IsDummy, "ally_dummy" + Index);

			//キャラの探知使用不可
			MapUtil.SetParams(ref IsDiasableSearch, "ally_search_disable" + Index);
		}

		/// <summary>
		/// 見えるように
		/// </summary>
		public override void Show()
		{
			if(IsInvisible){
				return;
			}

			base.Show();

			Texture2D mm_texture2D = Resources.Load("2DImage/Battle/Other/IconAlly") as Texture2D;
			mapManager.Map.GetMapPiece(point).SetMiniMap(MapObjectParams.Ally, IsDiasableSearch);

			ShowIcon();
		}

        public void ShowIcon()
        {
			if(IsInvisible || IsInvisibleIcon)
			{
                return;
            }

            if (!IsBossIcon && !IsBountyBossIcon && !IsAllyIcon)
            {
                return;
            }

            // The Show animation plays only if the card has a child named Icon.
            Transform iconTransform = obj.transform.FindChild("Icon");
            if (iconTransform != null)
            {
                iconTransform.GetComponent<Animator>().Play("Show");
            }
        }

        /// <summary>
        /// プレイヤーに出会う
        /// </summary>
        public override void EncountPlayer()
		{
			base.EncountPlayer();


			// Any UiTypeData other than Ally or Bounty opens no UI, but the card is still removed
			// below.
			switch (UiTypeData)
			{
				case UiType.Ally:
					mapManager.QuestMapUiManager.EncountAlly(this);
					break;
				case UiType.Bounty:
					mapManager.QuestMapUiManager.EncountBountyAlly(this);
					break;
				default:
					Debug.LogError("UiTypeData is invalid. UiTypeData : " + UiTypeData);
					break;
			}

			//各オブジェクトから自分を削除する
			mapManager.Map.GetMapPiece(point).MapObject.MapObjectStatusData = MapObjectStatus.Deleted;
			// The status is set on the object before the piece drops its reference; afterwards
			// isExistMapObject reports the cell empty.
			mapManager.Map.GetMapPiece(point).MapObject = null;

			//ミニマップにアローはない
			mapManager.Map.GetMapPiece(point).SetMiniMap(MapObjectParams.None, false);
		}
	}
}
