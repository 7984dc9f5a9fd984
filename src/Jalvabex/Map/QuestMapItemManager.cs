/*
 * Creates an item on every grid cell, from 1 to scale minus one on each axis, whose variable table
 * has both a map entry and a map_item entry.
 */
using UnityEngine;
using System;
using Jalvabex.MapBase;

namespace Jalvabex.Map
{
	public class QuestMapItemManager : MapBase.MapItemManager<QuestMapManager>
	{
		public void Initialize(QuestMapManager mapManager)
		{
			base.Initialize (mapManager);

			var mapScale = mapManager.QuestMap.MapScale;
			for (var x = 1; x < mapScale.x; x++) 
			{
				for (var y = 1; y < mapScale.y; y++) 
				{
					var strPoint = x + "_" + y;
					if (mapManager.QuestMapParams.VariableDic.Contains ("map" + strPoint) && mapManager.QuestMapParams.VariableDic.Contains ("map_item" + strPoint)) {
						Debug.Log("CREATE ITEM " + strPoint + " TYPE " + mapManager.QuestMapParams.VariableDic ["map_item" + strPoint].ToString ());
						var itemGo = Instantiate (Resources.Load ("Prefab/QuestMap/Item")) as GameObject;
						itemGo.transform.SetParent (mapManager.QuestMap.MapPieceDic[strPoint].transform);
						var item = itemGo.AddComponent<QuestMapItem> ();
						// The map_item value is converted to an integer and cast to ItemType. The
						// cast accepts any integer, so a value of 2 gives Silver_Container.
						item.Initialize (mapManager, x, y, (QuestMapItem.ItemType)Convert.ToInt32(mapManager.QuestMapParams.VariableDic ["map_item" + strPoint].ToString()));
						mapManager.QuestMap.MapPieceDic[strPoint].MapObject = item;
					}
				}
			}
		}
	}
}
