// Engine stand-in: UnityEngine.Caching, the asset-bundle cache; nothing is ever cached.
namespace UnityEngine
{
    public sealed class Caching
    {
        public static bool ready => true;

        public static bool CleanCache()
        {
            return true;
        }

        public static bool IsVersionCached(string url, int version)
        {
            return false;
        }
    }
}
