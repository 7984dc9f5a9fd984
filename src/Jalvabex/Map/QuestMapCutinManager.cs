/*
 * Scans the map grid and creates a cut-in card wherever the variable table has both a map entry
 * and a map_cutin entry for the cell. Each card is attached to its cell, and the cell is recorded
 * in ObjDic.
 */
using UnityEngine;
using System;
using Jalvabex.MapBase;

namespace Jalvabex.Map
{
	public class QuestMapCutinManager : MapBase.MapCutinManager<QuestMapManager>
	{
		public override void Initialize (QuestMapManager mapManager)
		{
			base.Initialize (mapManager);

			var variableDic = mapManager.QuestMapParams.VariableDic;
			var mapScale = mapManager.QuestMap.MapScale;
			// Coordinates run from 1 to scale minus one, so index 0 and the scale value itself are
			// never scanned.
			for (var x = 1; x < mapScale.x; x++) 
			{
				for (var y = 1; y < mapScale.y; y++) 
				{
					var strPoint = x + "_" + y;
					if (variableDic.Contains ("map" + strPoint) && variableDic.Contains ("map_cutin" + strPoint)) {
						Debug.Log ("<color=yellow>CREATE CUTIN " + strPoint + " index " + variableDic ["map_cutin" + strPoint] + "</color>");
						var cardGo = Instantiate (Resources.Load ("Prefab/QuestMap/Card")) as GameObject;
						cardGo.transform.SetParent (mapManager.QuestMap.MapPieceDic[strPoint].transform);
						var cutin = cardGo.AddComponent<QuestMapCutin> ();
						cutin.Initialize (mapManager, x, y);
						mapManager.QuestMap.MapPieceDic[strPoint].MapObject = cutin;

						ObjDic.Add(new MapUtil.Point(x, y), mapManager.QuestMap.MapPieceArray[x, y]);
					}
				}
			}
		}
	}
}
