/*
 * Scans the quest map grid and creates a popup for each cell that has both a map key and a popup
 * key, attaching it to that cell's piece. Each created popup is registered in ObjDic by its point,
 * and IsLoadImageComplete checks the image flags of everything still registered.
 */
#region

using System.Collections;
using System.Collections.Generic;
using Jalvabex.MapBase;
using UnityEngine;

#endregion

namespace Jalvabex.Map
{
    public class QuestMapPopupEventManager : MapPopupEventManager<QuestMapManager>
    {
        public override void Initialize(QuestMapManager mapManager)
        {
            base.Initialize(mapManager);

            IDictionary dic = mapManager.QuestMapParams.VariableDic;
            MapUtil.Point mapScale = mapManager.QuestMap.MapScale;

            // Both loops start at 1 and stop before the map scale, so with a scale of 5 only
            // coordinates 1 to 4 are checked.
            for (var i = 1; i < mapScale.x; i++)
            {
                for (var p = 1; p < mapScale.y; p++)
                {
                    var posStr = i + "_" + p;
                    if (dic.Contains("map" + posStr) && dic.Contains("map_popup" + posStr))
                    {
                        Debug.Log("CREATE POPUP " + posStr);
                        var obj = Instantiate(Resources.Load("Prefab/QuestMap/Popup")) as GameObject;
                        // The popup is parented to the cell before Initialize, so the offset
                        // Initialize adds to localPosition is relative to that cell.
                        obj.transform.SetParent(mapManager.QuestMap.MapPieceDic[posStr].transform);
                        QuestMapPopupEvent popup = obj.AddComponent<QuestMapPopupEvent>();
                        popup.Initialize(mapManager, i, p);
                        mapManager.QuestMap.MapPieceDic[posStr].MapObject = popup;
                        // ObjDic stores the map piece, not the popup; EncountPlayer removes the
                        // entry by the same point.
                        ObjDic.Add(new MapUtil.Point(i, p), mapManager.QuestMap.MapPieceArray[i, p]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false at the first registered popup whose card or dummy image is not flagged
        /// loaded, and true when none remain.
        /// </summary>
        public override bool IsLoadImageComplete()
        {
            var ret = true;
            foreach (KeyValuePair<MapUtil.Point, MapPiece<QuestMapManager>> pair in ObjDic)
            {
                if (!pair.Value.MapObject.IsLoadImage)
                {
                    return false;
                }

                if (!pair.Value.MapObject.IsLoadDummyImage)
                {
                    return false;
                }

                if (!pair.Value.MapObject.IsLoadDummyImage)
                {
                    return false;
                }
            }

            return ret;
        }
    }
}
