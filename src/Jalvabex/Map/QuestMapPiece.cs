/*
 * Quest map tile that reveals the object standing on it together with the tile itself.
 */
using Jalvabex.MapBase;
using UnityEngine;
namespace Jalvabex.Map
{
    public class QuestMapPiece : MapPiece<QuestMapManager>
    {
        #region Initialize
        /// <summary>
        /// Adds nothing to the base setup.
        /// </summary>
        public override void Initialize(QuestMapManager mapManager, int x, int y,
                                        MapPiece<QuestMapManager>.PieceType pieceType, Transform parent)
        {
            base.Initialize(mapManager, x, y, pieceType, parent);
        }

        #endregion

        #region Show
        /// <summary>
        /// Returns early when the tile is already visible, so base.Show and the object's Show run
        /// once per visible period.
        /// </summary>
        public override void Show()
        {
            if (IsVisible)
            {
                return;
            }
            base.Show();

            // The object is cast to the concrete class named by its kind; Cutin, Warp and other
            // kinds get no extra call. The cast throws if an object's kind and its class disagree.
            if (MapObject != null)
            {
                switch (MapObject.MapObjectParamsData)
                {
                    case MapObj<QuestMapManager>.MapObjectParams.Ally:
                        ((QuestMapAlly)MapObject).Show();
                        break;
                    case MapObj<QuestMapManager>.MapObjectParams.Enemy:
                        ((QuestMapEnemy)MapObject).Show();
                        break;
                    case MapObj<QuestMapManager>.MapObjectParams.Item:
                        ((QuestMapItem)MapObject).Show();
                        break;
                    case MapObj<QuestMapManager>.MapObjectParams.Boss:
                        ((QuestMapBoss)MapObject).Show();
                        break;
                    case MapObj<QuestMapManager>.MapObjectParams.Popup:
                        ((QuestMapPopupEvent)MapObject).Show();
                        break;
                }
            }
        }
        #endregion

    }
}
