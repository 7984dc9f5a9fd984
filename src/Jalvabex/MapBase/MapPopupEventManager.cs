/*
 * Declares an empty abstract manager base, generic over the map manager type.
 */
namespace Jalvabex.MapBase
{
	public abstract class MapPopupEventManager<T> : MapManagerBase<T> where T: MapManager<T> {

	}
}
