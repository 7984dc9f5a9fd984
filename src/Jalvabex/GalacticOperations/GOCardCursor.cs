/*
 * Movement cursor that hides itself once the player's moves for the turn are used up, and
 * otherwise shows itself and defers to the base update. It is set up with isCoverEnemy turned off
 * after the base setup.
 */
using UnityEngine;
using Jalvabex.MapBase;

namespace Jalvabex.GalacticOperations
{
    public class GOCardCursor : MapCardCursor<GOManager>
    {
        public override void Initialize(GOManager mapManager, Transform parent, MapUtil.Point point)
        {
            base.Initialize(mapManager, parent, point);

            isCoverEnemy = false;
        }

        public override void UpdateSelf(MapUtil.Point point, MapObj<GOManager>.MoveSequence moveSequence)
        {
            // For example, with PlayerMoveRange 3, a TurnMoveCount of 0 to 2 shows the cursor,
            // while 3 or more hides it and skips the base move.
            if (mapManager.GOPlayer.TurnMoveCount >= mapManager.GOParams.PlayerMoveRange)
            {
                cursorParentObject.SetActive(false);
                return;
            }
            else
            {
                cursorParentObject.SetActive(true);
                //移動
                base.UpdateSelf(point, moveSequence);
            }
        }


    }
}
