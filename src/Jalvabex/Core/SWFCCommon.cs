/*
 * Shared colour constants nested in a MonoBehaviour: a normal colour plus light-side, dark-side
 * and neutral colours, each fully opaque RGBA.
 */
using UnityEngine;

namespace JALVABEX.Core{
/// <summary>
/// SWFCCommon
/// </summary>
	public class SWFCCommon : MonoBehaviour
	{
		public class Colors
		{
			public static readonly Color32 NORMAL = new Color32 (146, 215, 255, 255);
			public static readonly Color32 LIGHT_SIDE = new Color32 (0, 120, 190, 255);	// L側
			public static readonly Color32 DARK_SIDE = new Color32 (165, 0, 0, 255);		// D側
			public static readonly Color32 NEUTRAL = new Color32 (200, 200, 200, 255);		// 中立
		}
	}
	
}
