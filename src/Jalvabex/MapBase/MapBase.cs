/*
 * Base for map components; Initialize stores the owning manager and clears isInitialized until the
 * subclass is ready.
 */
using UnityEngine;

namespace Jalvabex.MapBase
{
    public abstract class MapBase<T> : MonoBehaviour where T : MapManager<T>
    {
        protected T mapManager;
        protected bool isInitialized;

        public virtual void Initialize(T mapManager)
        {
            this.mapManager = mapManager;
            this.isInitialized = false;
        }
    }
}
