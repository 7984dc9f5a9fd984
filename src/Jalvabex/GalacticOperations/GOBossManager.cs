/*
 * Creates the boss from the Boss prefab at the piece named by the boss_position_x and
 * boss_position_y variables. It attaches and initializes a GOBoss, then puts the boss on that
 * piece and records the piece in ObjDic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalvabex.MapBase;

namespace Jalvabex.GalacticOperations
{
    /// <summary>
    /// ギャラクティック・オペレーションズ用 敵クラス
    /// </summary>
    public class GOBossManager : MapBossManager<GOManager>
    {
        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize(GOManager mapManager)
        {
            base.Initialize(mapManager);

            IDictionary dic = mapManager.GOParams.VariableDic;
            MapUtil.Point mapScale = mapManager.GOMap.MapScale;

            var bossObj = GameObject.Instantiate(Resources.Load("Prefab/QuestMap/Boss")) as GameObject;
            GOBoss boss;
            // Both coordinates are read as text and converted, so non-numeric text makes
            // Convert.ToInt32 throw FormatException.
            MapUtil.Point bossPoint = new MapUtil.Point(Convert.ToInt32(dic["boss_position_x"].ToString()), Convert.ToInt32(dic["boss_position_y"].ToString()));

            // The key format is "x_y", so (4,2) gives "4_2", which must name an entry of
            // MapPieceDic.
            string key = bossPoint.x + "_" + bossPoint.y;
            bossObj.transform.SetParent(mapManager.GOMap.MapPieceDic[key].transform);
            boss = bossObj.AddComponent<GOBoss>();
            boss.Initialize(mapManager, bossPoint.x, bossPoint.y);
            mapManager.GOMap.MapPieceDic[key].MapObject = boss;
            ObjDic.Add(bossPoint, mapManager.GOMap.MapPieceArray[bossPoint.x, bossPoint.y]);
        }
    }
}
