/*
 * Places one ally card on the map. Initialize starts it in the "Invisible" animation state, then
 * Parse reads its index, visibility flag and dummy flag from the manager's variable dictionary
 * using keys built from its grid position, then the card is shown and marked initialized. When the
 * player reaches the card, its map piece is marked deleted, emptied and cleared on the minimap.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Jalvabex.MapBase;
using MapPoint = Jalvabex.MapBase.MapUtil.Point;

namespace Jalvabex.GalacticOperations
{
    public class GOAlly : MapCard<GOManager>
    {
        public virtual void Initialize(GOManager mapManager, int x, int y)
        {
            Initialize(mapManager, x, y, MapObjectParams.Ally);
            animator.Play("Invisible");

            Parse();
            Show();
            isInitialized = true;
        }

        protected void Parse()
        {
            IDictionary variable = mapManager.MapParams.VariableDic;
            // The suffix is the grid position joined by an underscore, so point (3, 7) reads the
            // key "map_ally3_7"; Convert.ToInt32 throws if that value is not an integer string.
            string pointXY = point.x + "_" + point.y;
            Index = Convert.ToInt32(variable["map_ally" + pointXY].ToString());
            if (MapUtil.CheckKey("map_ally_visible" + pointXY))
            {
                // Any value other than "undefined" or empty makes the ally invisible; this method
                // only ever sets the flag to true.
                if (!variable["map_ally_visible" + pointXY].ToString().Equals("undefined") &&
                !variable["map_ally_visible" + pointXY].ToString().Equals(String.Empty))
                {
                    IsInvisible = true;
                }
            }
            MapUtil.SetParams(ref IsDummy, "ally_dummy" + Index);
        }

        public override void Show()
        {
            base.Show();
        }

        public override void EncountPlayer()
        {
            base.EncountPlayer();
            mapManager.Map.GetMapPiece(point).MapObject.MapObjectStatusData = MapObjectStatus.Deleted;
            mapManager.Map.GetMapPiece(point).MapObject = null;
            mapManager.Map.GetMapPiece(point).SetMiniMap(MapObjectParams.None, false);
        }
    }
}
