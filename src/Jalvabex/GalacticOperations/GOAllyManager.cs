/*
 * Builds the ally cards when the map starts. It scans the map grid and, for each cell whose
 * variable dictionary holds both a "map" key and a "map_ally" key for that position, loads the
 * Ally prefab, parents it under that cell's map piece and attaches and initializes a GOAlly. The
 * piece's MapObject is then set to the card, and the piece is recorded in ObjDic under its
 * coordinates.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Jalvabex.MapBase;
using MapPoint = Jalvabex.MapBase.MapUtil.Point;

namespace Jalvabex.GalacticOperations
{
    public class GOAllyManager : MapAllyManager<GOManager>
    {

        readonly int ALLY_MAX_NUM = 10;

        public override void Initialize(GOManager mapManager)
        {
            base.Initialize(mapManager);

            IDictionary variable = mapManager.GOParams.VariableDic;

            MapPoint mapScale = mapManager.GOMap.MapScale;
            // Both loops start at 1 and stop before MapScale, so with MapScale (5, 5) only cells 1
            // to 4 on each axis are checked.
            for (int x = 1; x < mapScale.x; x++)
            {
                for (int y = 1; y < mapScale.y; y++)
                {
                    string pointXY = x + "_" + y;
                    if (variable.Contains("map" + pointXY) && variable.Contains("map_ally" + pointXY))
                    {
                        Debug.Log("CREATE ALLY " + pointXY);

                        // The prefab is loaded and instantiated again for every matching cell.
                        GameObject allyGo = (GameObject)GameObject.Instantiate(Resources.Load("Prefab/QuestMap/Ally"));

                        allyGo.transform.SetParent(mapManager.GOMap.MapPieceDic[pointXY].transform);
                        GOAlly go = allyGo.AddComponent<GOAlly>();
                        // GOAlly.Initialize runs Parse, which reads "map_ally" and the visibility
                        // and dummy keys for this same x_y pair.
                        go.Initialize(mapManager, x, y);

                        mapManager.GOMap.MapPieceDic[pointXY].MapObject = go;
                        ObjDic.Add(new MapPoint(x, y), mapManager.GOMap.MapPieceArray[x, y]);
                    }
                }
            }
        }

    }
}
