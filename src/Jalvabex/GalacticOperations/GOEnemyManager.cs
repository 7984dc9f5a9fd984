/*
 * Creates and tracks the enemy cards. At start it scans the map for pieces whose variables name an
 * enemy. Create does the same from a communication payload but skips points already in ObjDic, and
 * Appear places one card with a given Index at a given point. Each path instantiates the Enemy
 * prefab under the piece, adds and initializes a GOEnemy, keeps any card already on the piece as
 * that enemy's overlap, puts the enemy on the piece and adds the piece to ObjDic. Lookups,
 * turn-start resets and communication updates then walk ObjDic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalvabex.MapBase;

namespace Jalvabex.GalacticOperations
{
    public class GOEnemyManager : MapEnemyManager<GOManager>
    {
        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize(GOManager mapManager)
        {
            base.Initialize(mapManager);

            IDictionary dic = mapManager.GOParams.VariableDic;
            MapUtil.Point mapScale = mapManager.GOMap.MapScale;

            // Scanning starts at 1 and stops before MapScale. With MapScale (6,6), points 1 to 5
            // are checked on each axis, and row and column 0 are never checked.
            for (int x = 1; x < mapScale.x; x++)
            {
                for (int y = 1; y < mapScale.y; y++)
                {
                    var key = x + "_" + y;
                    // An enemy needs both a "map" entry and a "map_enemy" entry for the same key,
                    // such as "map3_4" and "map_enemy3_4".
                    if (dic.Contains("map" + key) && dic.Contains("map_enemy" + key))
                    {
                        Debug.Log("CREATE ENEMY " + key);
                        GameObject enemyObj;
                        enemyObj = GameObject.Instantiate(Resources.Load("Prefab/QuestMap/GalacticOperations/Enemy")) as GameObject;
                        enemyObj.transform.SetParent(mapManager.GOMap.MapPieceDic[key].transform);
                        GOEnemy enemy = enemyObj.AddComponent<GOEnemy>();
                        // Initialize runs before the overlap is recorded because Initialize resets
                        // OverlapObj to null.
                        enemy.Initialize(mapManager, x, y);
                        if (mapManager.GOMap.MapPieceDic[key].MapObject != null)
                        {
                            MapUtil.Point overlapPoint = new MapUtil.Point(x, y);
                            enemy.OverlapObj = mapManager.GOMap.GetMapPiece(overlapPoint).MapObject;
                            enemy.OverlapPoint = overlapPoint;
                        }
                        // The enemy replaces the covered card on the piece, and the piece is keyed
                        // in ObjDic by its point.
                        mapManager.GOMap.MapPieceDic[key].MapObject = enemy;
                        ObjDic.Add(new MapUtil.Point(x, y), mapManager.GOMap.MapPieceArray[x, y]);
                    }
                }
            }
        }
        #region //通信用//

        /// <summary>
        /// 通信情報
        /// </summary>
        /// <param name="wwwDic"></param>
        public void Create(Dictionary<string, string> wwwDic)
        {
            IDictionary dic = mapManager.GOParams.VariableDic;
            MapUtil.Point mapScale = mapManager.GOMap.MapScale;

            for (int x = 1; x < mapScale.x; x++)
            {
                for (int y = 1; y < mapScale.y; y++)
                {
                    var key = x + "_" + y;
                    if (dic.Contains("map" + key) && wwwDic.ContainsKey("map_enemy" + key))
                    {
                        // Logs whether the point is already tracked and which piece holds it.
                        Debug.Log("<color=lime>CONTAINTS " + x + "_" + y + " " + this.ObjDic.ContainsKey(new MapUtil.Point(x, y)) + (this.ObjDic.ContainsKey(new MapUtil.Point(x, y)) ? this.ObjDic[new MapUtil.Point(x, y)] : null) + "</color>");
                    }
                    // Points already in ObjDic are skipped, so a repeated payload does not create
                    // a second enemy there.
                    if (dic.Contains("map" + key) && wwwDic.ContainsKey("map_enemy" + key) && !this.ObjDic.ContainsKey(new MapUtil.Point(x, y)))
                    {
                        Debug.Log("<color=lime>CREATE ENEMY LOAD " + key + "</color>");
                        GameObject enemyObj;
                        enemyObj = GameObject.Instantiate(Resources.Load("Prefab/QuestMap/GalacticOperations/Enemy")) as GameObject;
                        enemyObj.transform.SetParent(mapManager.GOMap.MapPieceDic[key].transform);
                        GOEnemy enemy = enemyObj.AddComponent<GOEnemy>();
                        // The payload fills the stats, and Index comes from its map_enemy key.
                        enemy.Initialize(mapManager, x, y, wwwDic);
                        if (mapManager.GOMap.MapPieceDic[key].MapObject != null)
                        {
                            MapUtil.Point overlapPoint = new MapUtil.Point(x, y);
                            enemy.OverlapObj = mapManager.GOMap.GetMapPiece(overlapPoint).MapObject;
                            enemy.OverlapPoint = overlapPoint;
                        }
                        mapManager.GOMap.MapPieceDic[key].MapObject = enemy;
                        ObjDic.Add(new MapUtil.Point(x, y), mapManager.GOMap.MapPieceArray[x, y]);
                    }
                }
            }
        }

        public GOEnemy Appear(Dictionary<string, string> wwwDic, int index, MapUtil.Point point)
        {
            GOEnemy enemy;
            var key = point.x + "_" + point.y;
            Debug.Log("Appear ENEMY LOAD " + index + " " + key);

            GameObject enemyObj;
            enemyObj = GameObject.Instantiate(Resources.Load("Prefab/QuestMap/GalacticOperations/Enemy")) as GameObject;
            enemyObj.transform.SetParent(mapManager.GOMap.MapPieceDic[key].transform);
            enemy = enemyObj.AddComponent<GOEnemy>();
            // Index is set before Initialize, and Initialize is told not to take Index from the
            // payload, so the given index is kept.
            enemy.Index = index;
            enemy.Initialize(mapManager, point.x, point.y, wwwDic, false);
            // Plays the appear effect before the card takes over the piece.
            enemy.Appear();

            if (mapManager.GOMap.MapPieceDic[key].MapObject != null)
            {
                enemy.OverlapObj = mapManager.GOMap.GetMapPiece(point).MapObject;
                enemy.OverlapPoint = point;
            }

            mapManager.GOMap.MapPieceDic[key].MapObject = enemy;
            ObjDic.Add(point, mapManager.GOMap.MapPieceArray[point.x, point.y]);
            return enemy;
        }
        #endregion

        /// <summary>
        /// Returns the first tracked card with the given Index, or null if there is none. Cards
        /// with Index 0 or less are never matched, and each card visited is logged.
        /// </summary>
        public MapCard<GOManager> GetCard(int index)
        {
            foreach (KeyValuePair<MapUtil.Point, MapPiece<GOManager>> kvp in ObjDic)
            {
                if (kvp.Value.MapObject != null && kvp.Value.MapObject.Index > 0)
                {

                    Debug.Log(kvp.Value.MapObject.transform.parent.name + "/" + kvp.Value.MapObject.name + " index : " + kvp.Value.MapObject.Index);

                    if (kvp.Value.MapObject.Index == index)
                    {
                        return kvp.Value.MapObject;
                    }
                }
            }

            return null;
        }

        public void PlayerTurnStart()
        {
            // Resets the action pips of every enemy on a tracked piece, and each such card must be
            // a GOEnemy for the cast.
            foreach (KeyValuePair<MapUtil.Point, MapPiece<GOManager>> kvp in ObjDic)
            {
                if (kvp.Value.MapObject != null)
                {
                    ((GOEnemy)kvp.Value.MapObject).PlayerTurnStart();
                }
            }
        }

        public void UpdateCommunicate(Dictionary<string, string> wwwDic)
        {
            // Passes the payload to each tracked enemy with Index above 0, and each enemy reads
            // only its own keys.
            foreach (KeyValuePair<MapUtil.Point, MapPiece<GOManager>> kvp in ObjDic)
            {
                if (kvp.Value.MapObject != null && kvp.Value.MapObject.Index > 0)
                {
                    ((GOEnemy)kvp.Value.MapObject).UpdateCommunicate(wwwDic);
                }
            }
        }
    }
}
