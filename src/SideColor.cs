/*
 * Colors an Image, or failing that a renderer's material, by the static Side value that all
 * instances share. Each instance checks Side every frame and recolors only when it changes. The
 * color's alpha is never changed.
 */
using UnityEngine;
using UI;

public class SideColor : MonoBehaviour {
	private UnityEngine.UI.Image img;

	private Material mat;
	
	//VS,Raidのときサイドによってフォント色を変える
	public static SideType Side {
		get; set;
	}
	
	private SideType prevSide;
	
	
	public enum SideType{
		Light,
		Dark
	}
	
	void Awake () {
		this.img = GetComponent<UnityEngine.UI.Image>();
		// The material is used only when there is no Image component.
		this.mat = (this.renderer != null)? this.gameObject.renderer.material: null;
	}
	
	/// <summary>
	/// Colors once at start, because prevSide begins at the first enum value and a change would not
	/// otherwise be detected.
	/// </summary>
	void Start () {
		this.changeColor();
	}
	
	void Update () {
		//sideによってフォント色変更
		if(this.prevSide != SideColor.Side){
			changeColor();
			this.prevSide = SideColor.Side;
		}
	}

	private void changeColor(){
		Color col = new Color();
		if(SideColor.Side == SideType.Light){
			col = SWFCCommon.Colors.LIGHT_SIDE;
		}else if(SideColor.Side == SideType.Dark){
			col = SWFCCommon.Colors.DARK_SIDE;
		}
		
		if(this.img != null){
			// Only the RGB channels are replaced, so an existing fade or transparency is kept.
			this.img.color = new Color(col.r, col.g, col.b, this.img.color.a);
		}else if(this.mat != null){
			this.mat.color = new Color(col.r, col.g, col.b, this.mat.color.a);
		}
	}
}
