using System.Linq;
using UnityEngine;

namespace Jalvabex.AssetBundles
{
	/// <summary>
	/// AssetBundleの拡張
	/// </summary>
	public static class AssetBundleExtensions
	{
		/// <summary>
		/// メインアセットをTとして取得する: the bundle's first asset (or the asset named as the
		/// bundle when it lists none); null when that is not a T.
		/// </summary>
		public static T LoadMainAsset<T>(this AssetBundle assetBundle) where T : Object
		{
			string name = assetBundle.GetAllAssetNames().FirstOrDefault() ?? assetBundle.name;
			return assetBundle.LoadAsset(name, typeof(T)) as T;
		}
	}
}
