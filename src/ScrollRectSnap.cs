/*
 * Holds settings for snapping a ScrollRect's content to pages: a page count, per-axis switches,
 * and private snap points and lerp targets.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectSnap : MonoBehaviour
{
	private float[] points;
	private float stepSize;
	private ScrollRect scroll;
	private bool LerpH;
    private float targetH;
	private bool LerpV;
    private float targetV;
	
	[Tooltip("how many screens or pages are there within the content (steps)")]
    public int screens = 1;
	
	[Tooltip("Snap horizontally")]
	public bool snapInH = true;
	
	[Tooltip("Snap vertically")]
	public bool snapInV = true;
}
