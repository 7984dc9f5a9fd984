/*
 * Positions and toggles one shared map cursor object, driving it through its Animator's
 * GameObject. Initialize must run before Show or Hide, because it looks the cursor up at
 * "Map/MapCursor" and starts it hidden.
 */
using UnityEngine;

namespace Jalvabex.MapBase
{
    public abstract class MapPieceCursor<T> : MapBase<T> where T : MapManager<T>
    {
        protected Animator mapCursorAnimator;
        protected readonly float MAP_CURSOR_HEIGHT_OFFSET = 1;

        public virtual void Initialize(T mapManager)
        {
            base.Initialize(mapManager);
            mapCursorAnimator = GameObject.Find("Map/MapCursor").GetComponent<Animator>();
            mapCursorAnimator.gameObject.SetActive(false);
        }

        public void Show(Vector3 position)
        {
            mapCursorAnimator.gameObject.SetActive(true);
            // Sets the local position rather than the world position, raised on y by the offset;
            // for example, (2,0,3) becomes (2,1,3).
            mapCursorAnimator.transform.localPosition = position + new Vector3(0, MAP_CURSOR_HEIGHT_OFFSET, 0);
        }

        public void Hide()
        {
            mapCursorAnimator.gameObject.SetActive(false);
        }
    }
}
