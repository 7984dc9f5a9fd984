/*
 * Creates an enemy card on each grid cell whose variable table has both a map entry and a
 * map_enemy entry, and records those cells in ObjDic. It can also re-run the icon check for every
 * recorded enemy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Jalvabex.MapBase;

namespace Jalvabex.Map
{
	public class QuestMapEnemyManager : MapBase.MapEnemyManager<QuestMapManager>
	{
		public override void Initialize (QuestMapManager questMapManager)
		{
			base.Initialize (questMapManager);

			var variableDic = mapManager.QuestMapParams.VariableDic;
			var mapScale = questMapManager.QuestMap.MapScale;
			// The scan covers x and y from 1 up to, but not including, the map scale.
			for (var x = 1; x < mapScale.x; x++) 
			{
				for (var y = 1; y < mapScale.y; y++) 
				{
					var strPoint = x + "_" + y;
					if (variableDic.Contains ("map" + strPoint) && variableDic.Contains ("map_enemy" + strPoint)) {
						Debug.Log("CREATE ENEMY " + strPoint);
						var cardGo = Instantiate (Resources.Load ("Prefab/QuestMap/Card")) as GameObject;
						cardGo.transform.SetParent (questMapManager.QuestMap.MapPieceDic[strPoint].transform);
						var enemy = cardGo.AddComponent<QuestMapEnemy> ();
						enemy.Initialize (questMapManager, x, y);
						questMapManager.QuestMap.MapPieceDic[strPoint].MapObject = enemy;

						ObjDic.Add(new MapUtil.Point(x, y), questMapManager.QuestMap.MapPieceArray[x, y]);
					}
				}
			}
		}

		public void ShowIcon()
		{
			foreach(KeyValuePair<MapUtil.Point, MapPiece<QuestMapManager>> keyValue in ObjDic)
			{
				// A cell whose enemy has been met has a null MapObject, so the type test fails and
				// the cell is skipped. Enemies that have not been shown still get no icon, because
				// ShowIcon requires isVisible.
				if (keyValue.Value == null || keyValue.Value.MapObject is QuestMapEnemy == false) 
				{
					continue;
				}

				((QuestMapEnemy)keyValue.Value.MapObject).ShowIcon ();
			}
		}
	}
}
