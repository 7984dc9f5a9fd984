/*
 * Spawns item objects on map cells and records each one in ObjDic, keyed by cell. Initialize reads
 * item types from GOParams.VariableDic keys such as map_item3_5. Create reads them from a supplied
 * string dictionary and skips cells that already hold a tracked item. Appear places a given type
 * at one point. Every path instantiates the shared prefab under the cell's piece, initializes a
 * GOItem and stores it as the piece's MapObject, so GOMap must already be initialized.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Jalvabex.MapBase;

namespace Jalvabex.GalacticOperations {
	public class GOItemManager : MapItemManager<GOManager> {
		string prefabPath = "Prefab/QuestMap/Item";

		public  void Initialize (GOManager mapManager)
		{
			base.Initialize (mapManager);
			// マップ内にアイテムを配置
			MapUtil.Point scale = mapManager.GOMap.MapScale;
			// スケール数はCSVの左に付け足してるので1から開始
			for (int i = 1; i < scale.x; i++) {
				for (int j = 1; j < scale.y; j++) {
					if (!mapManager.GOParams.VariableDic.Contains ("map" + i + "_" + j))
						continue;
					string point = i + "_" + j;
					if (mapManager.GOParams.VariableDic.Contains ("map_item" + point) && mapManager.GOParams.VariableDic.Contains ("map" + point)) {
						Debug.Log ("CREATE ITEM " + point + " TYPE " + mapManager.GOParams.VariableDic ["map_item" + point].ToString());
						GameObject prefab = Instantiate (Resources.Load (prefabPath)) as GameObject;
						prefab.transform.SetParent (mapManager.GOMap.MapPieceDic [point].transform);
						GOItem item = prefab.AddComponent<GOItem> ();
						// Convert.ToInt32 throws on a non-numeric value, and the number is cast
						// straight to ItemType without a range check.
						item.Initialize (mapManager, i, j, (GOItem.ItemType)Convert.ToInt32 (mapManager.GOParams.VariableDic ["map_item" + point].ToString ()));
						mapManager.GOMap.MapPieceDic [point].MapObject = item;
						ObjDic.Add (new MapUtil.Point (i, j), mapManager.GOMap.MapPieceArray [i, j]);
					}
				}
			}
		}

		public void Create (Dictionary<string, string> wwwDic)
		{						
			var games = mapManager.GOParams.VariableDic;
			MapUtil.Point scale = mapManager.GOMap.MapScale;
			// スケール数はCSVの左に付け足してるので1から開始
			for (int i = 1; i < scale.x; i++) {
				for (int j = 1; j < scale.y; j++) {
					if (!games.Contains ("map" + i + "_" + j))
						continue;
					string point = i + "_" + j;
					// The ObjDic check keeps a reload from stacking a second item on a cell whose
					// item is still present.
					if (wwwDic.ContainsKey ("map_item" + point) && !ObjDic.ContainsKey(new MapUtil.Point(i,j))) {
						Debug.Log ("<color=lime>CREATE ITEM LOAD " + point + "</color>");
						GameObject prefab = Instantiate (Resources.Load (prefabPath)) as GameObject;
						prefab.transform.SetParent (mapManager.GOMap.MapPieceDic [point].transform);
						GOItem item = prefab.AddComponent<GOItem> ();
						item.Initialize (mapManager, i, j, (GOItem.ItemType)Convert.ToInt32 (wwwDic ["map_item" + point].ToString ()));
						mapManager.GOMap.MapPieceDic [point].MapObject = item;
						ObjDic.Add (new MapUtil.Point (i, j), mapManager.GOMap.MapPieceArray [i, j]);
					}

				}
			}
		}

		/// <summary>
		/// Unlike Create, this does not consult ObjDic before adding the point, so the caller
		/// decides whether the cell is free.
		/// </summary>
		public GOItem Appear(Dictionary<string, string> wwwDic, MapUtil.Point point, GOItem.ItemType itemType)
		{			
			string pointStr = point.x + "_" + point.y;
			Debug.Log ("Appear ITEM LOAD " + pointStr);
			GameObject prefab = Instantiate (Resources.Load (prefabPath)) as GameObject;
			prefab.transform.SetParent (mapManager.GOMap.MapPieceDic [pointStr].transform);
			GOItem item = prefab.AddComponent<GOItem> ();
			item.Initialize (mapManager, point.x, point.y, itemType);
			mapManager.GOMap.MapPieceDic [pointStr].MapObject = item;
			ObjDic.Add (point, mapManager.GOMap.MapPieceArray [point.x, point.y]);
			return item;
		}
	}

}
