/*
 * Builds a cut-in card on one map cell from the map's variable table. Initialize reads its
 * settings through Parse, loads its pop-up image and, when visible, its card image, then shows it
 * if the cell is visible. When the player reaches it, EncountPlayer hands it to the UI as a
 * coroutine and detaches it from the cell and the minimap.
 */
using UnityEngine;
using System;
using Jalvabex.MapBase;

namespace Jalvabex.Map
{
	public class QuestMapCutin : MapBase.MapCard<QuestMapManager>
	{
		public string Title;
		public string ButtonLabel;

		public virtual void Initialize(QuestMapManager mapManager, int x, int y)
		{
			base.Initialize (mapManager, x, y, MapObjectParams.Cutin);

			this.name = "Cutin";

			animator.Play ("Invisible");

			transform.localPosition += positionOffset;

			// The cut-in starts hidden, and Parse clears IsInvisible only when this cell's
			// map_cutin_visible entry is exactly "1". For cell (3,5) the key is
			// map_cutin_visible3_5.
			IsInvisible = true;
			IsLoadDummyImage = true;

			Parse ();

			// Index is 1-based while image keys are 0-based, so Index 2 loads cutin_pop_img[1].
			// Hidden cut-ins skip the card image and flag it as loaded instead.
			LoadImage("cutin_pop_img[" + (Index - 1) + "]");
			if (!IsInvisible) {
				LoadCardImage ("cutin_img_ms[" + (Index - 1) + "]");
			} else {
				obj.GetComponent<Renderer> ().enabled = false;
				IsLoadImage = true;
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
			var variableDic = mapManager.MapParams.VariableDic;
			var strPoint = point.x + "_" + point.y;

			// The map_cutin entry must exist, and the cut-in manager creates this object only when
			// it does.
			Index = Convert.ToInt32(variableDic["map_cutin" + strPoint].ToString());

			if (MapUtil.CheckKey ("map_cutin_visible" + strPoint) && variableDic ["map_cutin_visible" + strPoint].ToString ().Equals ("1")) {
				IsInvisible = false;
			}

			if (MapUtil.CheckKey ("cutin_title" + Index)) {
				Title = variableDic [("cutin_title" + Index)].ToString();
			}

			if (MapUtil.CheckKey ("cutin_comment" + Index)) {
				Comment = variableDic [("cutin_comment" + Index)].ToString ();
			}

			if (MapUtil.CheckKey ("cutin_label" + Index)) {
				ButtonLabel = variableDic [("cutin_label" + Index)].ToString ();
			}

			MapUtil.SetParams (ref IsBossIcon, "cutin_boss_icon" + Index);
			MapUtil.SetParams (ref IsAllyIcon, "cutin_ally_icon" + Index);
			MapUtil.SetParams (ref IsBountyBossIcon, "cutin_bounty_boss" + Index);
			MapUtil.SetParams (ref IsInvisibleIcon, "cutin_invisible_icon" + Index);
			MapUtil.SetParams (ref IsDiasableSearch, "cutin_search_disable" + Index);
		}
		public void Show()
		{
			if (IsInvisible) {
				return;
			}

			base.Show ();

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

			var trans = obj.transform.FindChild ("Icon");
			if (trans != null) {
				trans.GetComponent<Animator> ().Play ("Show");
			}
		}

		public override void EncountPlayer()
		{
			StartCoroutine (mapManager.QuestMapUiManager.EncountCutin (this));

			// The status is set before the cell's reference is cleared, because afterwards the
			// cell no longer reaches this object.
			mapManager.Map.GetMapPiece(point).MapObject.MapObjectStatusData = MapObjectStatus.Deleted;
			mapManager.Map.GetMapPiece (point).MapObject = null;

			mapManager.Map.GetMapPiece (point).SetMiniMap (MapObjectParams.None, false);
		}
	}
}
