/*
 * Sets up the boss card on one map piece. After the base setup as a Boss object, it starts in the
 * Invisible animation state. It then reads its visibility and dummy flags from the shared
 * variables, loads its card image and shows itself. The minimap mark is written before and after
 * Show, so the Enemy mark that Show writes is replaced by this card's own data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalvabex.MapBase;

namespace Jalvabex.GalacticOperations
{
    public class GOBoss : MapCard<GOManager>
    {
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="mapManager"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void Initialize(GOManager mapManager, int x, int y)
        {
            base.Initialize(mapManager, x, y, MapObjectParams.Boss);

            animator.Play("Invisible");

            Parse();

            LoadCardImage("enemy_card_m");
            mapManager.GOMap.MapPieceArray[x, y].SetMiniMap(MapObjectParamsData);
            Show();
            mapManager.Map.GetMapPiece(point).SetMiniMap(MapObjectParamsData);

            isInitialized = true;
        }

        /// <summary>
        /// 変数を解析
        /// </summary>
        protected void Parse()
        {
            IDictionary dic = mapManager.GOParams.VariableDic;
            // The position key is "x_y". For example, (3,5) gives "map_boss_visible3_5". A value
            // there that is neither "undefined" nor empty marks the boss invisible.
            var key0 = point.x + "_" + point.y;
            if (MapUtil.CheckKey("map_boss_visible" + key0) &&
                !dic["map_boss_visible" + key0].ToString().Equals("undefined") &&
                !dic["map_boss_visible" + key0].ToString().Equals(string.Empty)
                )
            {
                IsInvisible = true;
            }

            // ダミーとして扱う
            MapUtil.SetParams(ref IsDummy, "boss_dummy" + Index);
        }

        public virtual void Show()
        {
            base.Show();
            mapManager.Map.GetMapPiece(point).SetMiniMap(MapObjectParams.Enemy);
        }
    }
}
