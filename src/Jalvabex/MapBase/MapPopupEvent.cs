/*
 * Declares an empty abstract map card base, generic over the manager type.
 */
namespace Jalvabex.MapBase
{
	public abstract class MapPopupEvent<T> : MapCard<T> where T : MapManager<T> {

	}
}
