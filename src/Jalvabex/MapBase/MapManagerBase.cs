/*
 * Gives each per-kind manager a table of map pieces keyed by grid point, created fresh by
 * Initialize. It also reports whether every piece's object has finished loading its images.
 */
using System.Collections.Generic;

namespace Jalvabex.MapBase {
    public abstract class MapManagerBase<T> : MapBase<T> where T : MapManager<T> {
        public Dictionary<MapUtil.Point, MapPiece<T>> ObjDic {
            get;
            protected set;
        }

        protected MapManagerBase() {
        }

        public override void Initialize(T mapManager) {
            base.Initialize(mapManager);
            ObjDic = new Dictionary<MapUtil.Point, MapPiece<T>>();
        }

        /// <summary>
        /// Returns false at the first object missing either flag, and true for an empty table. Each
        /// entry must hold a non-null MapObject.
        /// </summary>
        public virtual bool IsLoadImageComplete() {
            bool ret = true;
            foreach(KeyValuePair<MapUtil.Point, MapPiece<T>> item in ObjDic) {
                if (!item.Value.MapObject.IsLoadImage) {
                    return false;
                }
                if (!item.Value.MapObject.IsLoadDummyImage) {
                    return false;
                }
            }

            return ret;
        }
    }
}
