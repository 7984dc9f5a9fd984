// Engine stand-in: UnityEngine.AssetBundleRequest, an asset load from a stand-in bundle that is done at once.
namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        readonly Object _asset;

        internal AssetBundleRequest(Object asset)
        {
            _asset = asset;
        }

        public Object asset => _asset;

        public override bool isDone => true;

        public override float progress => 1f;
    }
}
