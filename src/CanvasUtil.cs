/*
 * Scales its canvas to the screen width at start, then, when BaseSystem is available, hides every
 * other canvas and draws BaseSystem's canvas on top.
 */
using UnityEngine;

/// <summary>
/// 画面の幅に合わせてUIの倍率を調整します。
/// </summary>
[RequireComponent(typeof(Canvas))]
[ExecuteInEditMode]
public class CanvasUtil : MonoBehaviour
{
    public const float DEFAULT_WIDTH = 320.0f;
    private Canvas canvas = null;
    public static float ScaleFactor
    {
        get
        {
            float textureScale = 1.0f;
            // With textureScale at 1, a 640-pixel-wide screen gives 640 / 320 = 2.0.
            return (float)Screen.width / DEFAULT_WIDTH / textureScale;
        }
    }
    public static float AspectRatio
    {
        get
        {
            return (float)Screen.width / (float)Screen.height;
        }
    }
    void Awake()
    {
        this.canvas = GetComponent<Canvas>();
    }
    void Start()
    {
        this.canvas.scaleFactor = ScaleFactor;
        // Without BaseSystem, the canvas stays enabled and keeps its sort order.
        if (!BaseSystem.IsAvailable) { return; }
        if (this.canvas != BaseSystem.Canvas)
        {
            this.canvas.enabled = false;
            this.canvas.sortingOrder = 0;
        }
        else
        {
            // Sorts BaseSystem's canvas above the rest.
            this.canvas.sortingOrder = 32767;
        }
    }
}
