/*
 * Destroys the GameObject of each direct child of a transform.
 */
using UnityEngine;

namespace Jalvabex
{
	/// <summary>
	/// Transformの拡張
	/// </summary>
	public static class TransformExtensions
	{
		/// <summary>
		/// 子オブジェクトを全て破棄する
		/// </summary>
		public static void DestroyChildren(this Transform transform)
		{
			foreach (Transform child in transform)
			{
				// Destroy is deferred, so the children stay in the hierarchy until the frame's
				// update ends.
				Object.Destroy(child.gameObject);
			}
		}
	}
}
