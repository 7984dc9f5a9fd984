/*
 * Types text into the UI Text on the same GameObject one character at a time. SetText stops any
 * running writer and starts a new one, and ViewAllFlag is false while typing and true once all the
 * text shows.
 */
using UnityEngine;
using System.Collections;

public class TextWriter : MonoBehaviour
{
    private float timeTemp = 0;
    float prevTime = 0;
    public float interval = 0.5f;
	
	private bool viewAllFlag = true;
	public bool ViewAllFlag
	{
		get { return viewAllFlag; }
	}
	
	
	public void SetInterval( float interval )
	{
		this.interval = interval;
	}
	
	public void SetText( string text )
    {
		viewAllFlag = false;
		StopAllCoroutines();
        StartCoroutine(Writer(text));
    }
	
	public void TEST( string str )
    {
		SetText( str );
    }

    private IEnumerator Writer(string text)
    {
        UnityEngine.UI.Text label = GetComponent<UnityEngine.UI.Text>();
        label.text = string.Empty;
        yield return 0;
		    
        int count = 0;
        int length = text.Length;

        prevTime = Time.realtimeSinceStartup;
        while (true)
        {
			if(Input.GetMouseButtonDown(0))
			{
				label.text = text;
				break;
			}
			
            timeTemp += Time.realtimeSinceStartup - prevTime;
            prevTime = Time.realtimeSinceStartup;

            // Real time accumulates across frames, and at most one character is added per frame
            // once it exceeds interval, so 0.5 gives about two characters a second. A left click
            // shows the full text at once. With empty text the loop ends only on a click.
            if (timeTemp > interval && length > count)
            {
                label.text += text[count++];
                timeTemp = 0;	

                
                if (length == count)
                {
                    break;
                }
            }
    	    
            yield return 0;
        }
		
		viewAllFlag = true;
    }
}
