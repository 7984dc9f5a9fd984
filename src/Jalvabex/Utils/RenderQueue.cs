using System;
using UnityEngine;


namespace Jalvabex.Utils {
	/// <summary>
	/// UIDocumentGenerater 生成時に使用するためのスクリプト(5系で変更予定)
	/// -----------------------------------------------------------------------------------------------------------
	/// </summary>
	[Obsolete("機能統一化のため RendererSortingOrder を使用してください", false)]
	public class RenderQueue : MonoBehaviour {
		/// <summary>
		/// Composer が参照する RenderQueue
		/// </summary>
		[SerializeField]
		public int Queue;
	} // # class
} // namespace
