/*
 * Places trader objects on map pieces and keeps them in ObjDic, keyed by grid point. Initialize
 * builds traders from the stored variable dictionary. Create runs after download and adds any more
 * traders named in the downloaded dictionary, skipping points that already have one. Each trader
 * is parented under its map piece and set as that piece's MapObject. GetCard, PlayerTurnStart and
 * UpdateCommunicate then walk ObjDic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalvabex.MapBase;

namespace Jalvabex.GalacticOperations
{
	/*
	 *  商人管理
	 */
	public class GOTraderManager : Jalvabex.MapBase.MapManagerBase<GOManager>
	{
		private string PrefabPath = "Prefab/QuestMap/GalacticOperations/Trader";

		public override void Initialize (GOManager mapManager)
		{
			base.Initialize (mapManager);

			IDictionary vDic = mapManager.GOParams.VariableDic;
			MapUtil.Point mapScale = mapManager.GOMap.MapScale;

			// Row and column 0 are skipped: y runs from 1 to MapScale.x − 1 and x from 1 to
			// MapScale.y − 1, and the key is "y_x". So y=2, x=3 checks "map2_3" and
			// "map_trader2_3".
			for (int y = 1; y < mapScale.x; y++) {
				for (int x = 1; x < mapScale.y; x++) {
					string pointKey = y + "_" + x;

					if (vDic.Contains ("map" + pointKey) && vDic.Contains ("map_trader" + pointKey)) {
						Debug.Log ("CREATE TRADER " + pointKey);
						// Each trader is a fresh instance of the prefab at PrefabPath, and the
						// GOTrader component is added at runtime, not taken from the prefab.
						GameObject obj = Instantiate (Resources.Load (PrefabPath))as GameObject;
						obj.transform.SetParent (mapManager.GOMap.MapPieceDic [pointKey].transform);

						GOTrader trader = obj.AddComponent<GOTrader> ();
						trader.Initialize (mapManager, y, x, null);
						mapManager.GOMap.MapPieceDic [pointKey].MapObject = trader;
						ObjDic.Add (new MapUtil.Point (y, x), mapManager.GOMap.MapPieceArray [y, x]); 
					}
				}
			}
		}

		/*
		 * ダウンロード後に呼ぶ
		 */
		public void Create (Dictionary<string, string> wwwDic)
		{
			IDictionary vDic = mapManager.GOParams.VariableDic;
			MapUtil.Point mapScale = mapManager.GOMap.MapScale;

			for (int y = 1; y < mapScale.x; y++) {
				for (int x = 1; x < mapScale.y; x++) {
					string pointKey = y + "_" + x;

					// The ObjDic check stops a point already filled by Initialize from getting a
					// second trader; ObjDic.Add would throw on a repeated key.
					if (vDic.Contains ("map" + pointKey) && wwwDic.ContainsKey ("map_trader" + pointKey) && !ObjDic.ContainsKey (new MapUtil.Point (y, x))) {
						Debug.Log ("<color=lime>CREATE TRADER LOAD " + pointKey + "</color>");
						GameObject obj = Instantiate (Resources.Load (PrefabPath))as GameObject;
						obj.transform.SetParent (mapManager.GOMap.MapPieceDic [pointKey].transform);
						GOTrader trader = obj.AddComponent<GOTrader> ();
						trader.Initialize (mapManager, y, x, wwwDic);
						mapManager.GOMap.MapPieceDic [pointKey].MapObject = trader;
						ObjDic.Add (new MapUtil.Point (y, x), mapManager.GOMap.MapPieceArray [y, x]);
					}
				}
			}
		}

		public MapCard<GOManager> GetCard (int index)
		{
			foreach (KeyValuePair<MapUtil.Point, MapPiece<GOManager>> piece in ObjDic) {
				// Objects with Index 0 or below are passed over, so GetCard(0) or a negative index
				// returns null; otherwise the first match in ObjDic order wins.
				if (piece.Value.MapObject != null && piece.Value.MapObject.Index > 0) {
					Debug.Log (piece.Value.MapObject.transform.parent.name + "/" + piece.Value.MapObject.name + " index : " + piece.Value.MapObject.Index);

					if (piece.Value.MapObject.Index == index) {
						return piece.Value.MapObject;
					}
				}
			}

			return null;
		}

		public void PlayerTurnStart ()
		{
			foreach (KeyValuePair<MapUtil.Point, MapPiece<GOManager>> piece in ObjDic) {
				if (piece.Value.MapObject != null) {
					// Only objects that are a GOEnemy receive the turn start; others are skipped.
					GOEnemy enemy = piece.Value.MapObject as GOEnemy;
					if (enemy != null) {
						enemy.PlayerTurnStart ();
					}
				}
			}
		}

		public void UpdateCommunicate (Dictionary<string, string> wwwDic)
		{
			foreach (KeyValuePair<MapUtil.Point, MapPiece<GOManager>> piece in ObjDic) {
				// Same filter as GetCard: only GOEnemy objects with an Index above 0 receive the
				// downloaded data.
				if (piece.Value.MapObject != null && piece.Value.MapObject.Index > 0) {
					GOEnemy enemy = piece.Value.MapObject as GOEnemy;
					if (enemy != null) {
						enemy.UpdateCommunicate (wwwDic);
					}
				}
			}
		}
	}
}
