/*
 * Update counts frames and, once at least 0.1 s of real time has passed, stores frames divided by
 * elapsed seconds; OnGUI draws that rate at the top-left during repaint only.
 */
using UnityEngine;

namespace Jalvabex.Utils
{
	public class FPS : MonoBehaviour
	{
		#region === CONST ===

		private const float INTERVAL	= 0.1f;
		private const int   FONT_SIZE	= 24;

		#endregion

		private float   oldTime = 0;
		private int     frame   = 0;
		private GUIStyle    style = null;
		
		private readonly Color32 TEXT_COLOR	= new Color32(255, 255, 255, 255);

		/// <summary>
		/// Static, so every instance shares and overwrites one value.
		/// </summary>
		private static float frameRate = 0;

		private void Start()
		{
			this.oldTime	= Time.realtimeSinceStartup;
			this.style		= new GUIStyle();
			this.style.fontSize = FPS.FONT_SIZE;
			this.style.normal.textColor = TEXT_COLOR;
		}

		private void Update()
		{
			frame ++;
			var now = Time.realtimeSinceStartup;
			var d = now - oldTime;
			if (d >= FPS.INTERVAL)
			{
				// For example, 7 frames over 0.116 s give about 60.3.
				FPS.frameRate = frame / d;
				oldTime = now;
				frame = 0;
			}
		}
	
		private void OnGUI()
		{
			if (Event.current.type == EventType.Repaint)
			{
				GUI.Label(new Rect(0, 0, 100, 20), FPS.frameRate.ToString(), this.style);
			}
		}
	}
}
