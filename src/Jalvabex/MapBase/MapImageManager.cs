/*
 * Adds no members to MapManagerBase; MapManager exposes it through its own typed property.
 */
using UnityEngine;

namespace Jalvabex.MapBase {
    public abstract class MapImageManager<T> : MapManagerBase<T> where T : MapManager<T> {
    }
}
