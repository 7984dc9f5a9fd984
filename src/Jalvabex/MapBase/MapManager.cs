/*
 * Acts as the root component that every map part reaches through its type parameter. It exposes
 * the map, player, camera, UI, network, sound and per-kind managers as properties that only
 * subclasses assign, plus the shared MapParams. When it wakes, it caps the application frame rate
 * at 30.
 */
using UnityEngine;

namespace Jalvabex.MapBase {
    public abstract class MapManager<T> : MonoBehaviour where T : MapManager<T> {
        /// <summary>
        /// Plain auto-properties with no default, so a subclass must assign each one before other
        /// parts read it.
        /// </summary>
        public Map<T> Map {
            get;
            protected set;
        }

        public MapPlayer<T> MapPlayer {
            get;
            protected set;
        }

        public MapUiManager<T> MapUiManager {
            get;
            protected set;
        }

        public MapCamera<T> MapCamera {
            get;
            protected set;
        }

        public MapItemManager<T> MapItemManager {
            get;
            protected set;
        }

        public MapPopupEventManager<T> MapPopupEventManager {
            get;
            protected set;
        }

        public MapEnemyManager<T> MapEnemyManager {
            get;
            protected set;
        }

        public MapAllyManager<T> MapAllyManager {
            get;
            protected set;
        }

        public MapBossManager<T> MapBossManager {
            get;
            protected set;
        }

        public MapCutinManager<T> MapCutinManager {
            get;
            protected set;
        }

        public MapSoundManager MapSoundManager {
            get;
            protected set;
        }

        public MapNetworkManager<T> MapNetworkManager {
            get;
            protected set;
        }

        public MapBackground<T> MapBackground {
            get;
            protected set;
        }

        public MapImageManager<T> MapImageManager {
            get;
            protected set;
        }

        public MapParams<T> MapParams {
            get;
            protected set;
        }

        /// <summary>
        /// The frame rate setting is application-wide, so it affects every scene once this
        /// component has woken.
        /// </summary>
        private void Awake() {
            Application.targetFrameRate = 30;
        }
    }
}
