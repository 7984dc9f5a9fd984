/*
 * Creates an ally card for each map cell whose variables name both a piece and an ally. Each card
 * is parented to its cell's piece and initialized, then stored as that piece's MapObject and
 * registered in ObjDic under its point. QuestMap.Initialize must run first, since pieces are
 * looked up in MapPieceDic.
 */
using UnityEngine;
using Jalvabex.Core;
using Jalvabex.MapBase;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Jalvabex.Map
{
    public class QuestMapAllyManager : MapAllyManager<QuestMapManager>
    {
        readonly int ALLY_MAX_NUM = 10;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="mapManager">マップマネージャ</param>
        public override void Initialize(QuestMapManager mapManager)
        {
            base.Initialize(mapManager);

            IDictionary dic = mapManager.QuestMapParams.VariableDic;
            MapUtil.Point scale = mapManager.QuestMap.MapScale;

            for (int x = 1; x < scale.x; x++)
            {
                for (int y = 1; y < scale.y; y++)
                {
                    string xyKey = x + "_" + y;

                    // 見えるアロウか
                    if (dic.Contains("map" + xyKey) && dic.Contains("map_ally" + xyKey))
                    {
                        Debug.Log("CREATE ALLY " + xyKey + " index " + dic["map_ally" + xyKey]);
                        GameObject obj = Instantiate(Resources.Load("Prefab/QuestMap/Card")) as GameObject;
                        // A cell whose map value built nothing has no MapPieceDic entry, and this
                        // lookup then throws.
                        obj.transform.SetParent(mapManager.QuestMap.MapPieceDic[xyKey].transform);

                        QuestMapAlly ally = obj.AddComponent<QuestMapAlly>();
                        ally.Initialize(mapManager, x, y);

                        mapManager.QuestMap.MapPieceDic[xyKey].MapObject = ally;

                        ObjDic.Add(new MapUtil.Point(x, y), mapManager.QuestMap.MapPieceArray[x, y]);
                    }

                }
            }

        }
    }
}
