/*
 * Sets the Canvas scale factor at Start to the screen width divided by a 320-unit reference width,
 * so layouts built 320 wide span the screen; ExecuteInEditMode also runs it in the editor.
 */
using UnityEngine;
using UnityEngine.UI;
using JALVABEX.Core;

namespace JALVABEX.App
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(Canvas))]
	public class CanvasUtil : MonoBehaviour
	{
		public const float DEFAULT_WIDTH = 320;

		public static float ScaleFactor
		{
			get
			{
				// For example, a 640-pixel-wide screen gives a scale factor of 2.
				return Screen.width/DEFAULT_WIDTH;
			}
		}

		public static float AspectRatio
		{
			get
			{
				return (float)Screen.width/(float)Screen.height;
			}
		}

		private Canvas canvas;

		void Awake()
		{
			canvas = GetComponent<Canvas>();
		}

		void Start()
		{
			canvas.scaleFactor = ScaleFactor;
		}
	}
}
