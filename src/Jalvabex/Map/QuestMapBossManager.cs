/*
 * Places boss cards on the quest map. Initialize picks single mode when both boss_position_x and
 * boss_position_y pass MapUtil.CheckKey, and multi mode otherwise. Single mode builds one card at
 * that position and keeps it in Boss. Multi mode scans every cell that has both map and map_boss
 * keys. Each card is parented to its piece, set as its MapObject and added to ObjDic, so
 * QuestMap.Initialize must run first.
 */
using System;
using System.Collections;
using UnityEngine;
using MiniJSON;
using Jalvabex.MapBase;

namespace Jalvabex.Map
{
	public class QuestMapBossManager : MapBossManager<QuestMapManager> {

        public QuestMapBoss Boss;   //diff isOneBoss

		public override void Initialize(QuestMapManager mapManager)
		{
			base.Initialize(mapManager);

			IDictionary dic = mapManager.QuestMapParams.VariableDic;
			MapUtil.Point scale = mapManager.QuestMap.MapScale;

			if (!MapUtil.CheckKey("boss_position_x") || !MapUtil.CheckKey("boss_position_y"))
			{
				SetBossMulti();
			}
			else
			{
				SetBossSingle();
			}
		}

		/// <summary>
		/// ボス1体を作成
		/// </summary>
		public void SetBossSingle()
		{
            IDictionary dic = mapManager.QuestMapParams.VariableDic;
			MapUtil.Point scale = mapManager.QuestMap.MapScale;

            GameObject obj = Instantiate(Resources.Load("Prefab/QuestMap/Card")) as GameObject;

            string key;
            // Both coordinates are parsed as ints; "4" and "7" give the key "4_7", which must
            // exist in MapPieceDic or the lookup throws.
            MapUtil.Point bossPoint = new MapUtil.Point(Convert.ToInt32(dic["boss_position_x"].ToString()), Convert.ToInt32(dic["boss_position_y"].ToString()));

            key = bossPoint.x + "_" + bossPoint.y;

			obj.transform.SetParent(mapManager.QuestMap.MapPieceDic[key].transform);

			Boss = obj.AddComponent<QuestMapBoss>();
            Boss.Initialize(mapManager, bossPoint.x, bossPoint.y, true);

			mapManager.QuestMap.MapPieceDic[key].MapObject = Boss;
			ObjDic.Add(bossPoint, mapManager.QuestMap.MapPieceArray[bossPoint.x, bossPoint.y]);
		}

		/// <summary>
		/// ボスを複数作成
		/// </summary>
		public void SetBossMulti()
		{
			IDictionary dic = mapManager.QuestMapParams.VariableDic;
			MapUtil.Point scale = mapManager.QuestMap.MapScale;

			for (int x = 1; x < scale.x; x++)
			{
				for (int y = 1; y < scale.y; y++)
				{
					string xyKey = x + "_" + y;

					if (dic.Contains("map" + xyKey) && dic.Contains("map_boss" + xyKey))
					{
						Debug.Log("CREATE BOSS " + xyKey);
						GameObject obj = Instantiate(Resources.Load("Prefab/QuestMap/Card")) as GameObject;
						obj.transform.SetParent(mapManager.QuestMap.MapPieceDic[xyKey].transform);

						QuestMapBoss boss = obj.AddComponent<QuestMapBoss>();
						boss.Initialize(mapManager, x, y, false);

						mapManager.QuestMap.MapPieceDic[xyKey].MapObject = boss;
						ObjDic.Add(new MapUtil.Point(x, y), mapManager.QuestMap.MapPieceArray[x, y]);
					}
				}
			}
		}

		/// <summary>
		/// Boss is assigned by SetBossSingle and not by SetBossMulti, so this needs the single-boss
		/// layout.
		/// </summary>
		public void ShowIcon()
		{
			Boss.ShowIcon();
		}
	}
}
