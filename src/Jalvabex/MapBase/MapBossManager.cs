/*
 * Abstract layer over MapManagerBase<T> that adds no members of its own.
 */
using UnityEngine;

namespace Jalvabex.MapBase
{
    public abstract class MapBossManager<T> : MapManagerBase<T> where T : MapManager<T>
    {
    }
}
