/*
 * Shows a frame-rate counter. Update recomputes the rate after each stretch of at least 0.1 s of
 * real time, and OnGUI draws the latest value as white 24-point text at the top left.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
	static float frameRate = 0;
	const float INTERVAL = 0.1f;
	const int FONT_SIZE = 24;

	private float oldTime = 0.0f;
	private int frame = 0;
	
	private GUIStyle style;
	private readonly Color32 TEXT_COLOR = new Color32( 255, 255, 255, 255);

	void Start()
	{
		oldTime = Time.realtimeSinceStartup;
		style = new GUIStyle();
		style.fontSize = FONT_SIZE;
		style.normal.textColor = TEXT_COLOR;
	}
	
	void Update()
	{
		++frame;
		
		float time = Time.realtimeSinceStartup - oldTime;

		if (time >= INTERVAL)
		{
			// For example, 7 frames over 0.112 s gives 62.5; because real time is used,
			// Time.timeScale has no effect.
			frameRate = frame / time;
			
			oldTime = Time.realtimeSinceStartup;
			frame = 0;
		}
	}
	
	void OnGUI()
    {
		if( Event.current.type.Equals( EventType.Repaint ) )
        {
			GUI.Label( new Rect( 0, 0, 100, 20 ), frameRate.ToString(), style );
        }
    }
}
