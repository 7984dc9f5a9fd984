/*
 * Starts the app by asking Controller to load the splash manager prefab when this object starts.
 */
using Jalvabex.Apps;
using UnityEngine;

namespace Jalvabex.Controllers
{
	public sealed class EntryPoint : MonoBehaviour
	{
		/// <summary>
		/// スプラッシュ画面の読み込みを開始。ここでエントリーポイントが完結するようにする
		/// </summary>
		private void Start()
		{
			Controller.Load("Prefab/Splash/SplashManager", autoDownload: true, waitFirst: false);
		}
	}
}
