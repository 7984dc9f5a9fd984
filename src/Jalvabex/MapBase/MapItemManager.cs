/*
 * Holds an array of item textures on top of MapManagerBase; Initialize only runs the base setup.
 */
using UnityEngine;

namespace Jalvabex.MapBase {
    public abstract class MapItemManager<T> : MapManagerBase<T> where T : MapManager<T> {
        public Texture2D[] ItemTextureArray;

        protected MapItemManager() {
        }

        public void Initialize(T mapManager) {
            base.Initialize(mapManager);
            MapUtil.Point square = mapManager.Map.MapScale;
        }
    }
}
