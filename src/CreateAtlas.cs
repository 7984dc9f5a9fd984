/*
 * Packs the Inspector textures into one atlas on start, then spawns ten card objects from
 * Resources that share one loaded material. coloract then turns black the material of a root
 * object named Card. PackTextures returns each texture's rectangle in UV units from 0 to 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreateAtlas: MonoBehaviour
{

	private Texture2D textureAtlas;								//アトラスに使うための画像
	private List<Texture2D> textureList;								//複数枚の画像を配列に格納する
	private Rect[] rects;												//新規テクスチャの（参照用のアレ）
	public string TextureName = "Assets/Sandbox/Tester/Atlas_Test";		//生成するアトラステクスチャ名
	public int TextureSize = 10000;										//生成するときの解像度
	public Texture2D[] TextureArray;									//アトラス化する画像
	public GameObject image;
	void Start()
	{

		textureAtlas = new Texture2D(TextureSize, TextureSize, TextureFormat.ARGB4444, false);
	
		textureList = new List<Texture2D>(); //リストにして格納する
		
		for(int i = 0; i<  TextureArray.Length;i++){
			textureList.Add(TextureArray[i]);
		}
		

		// The atlas uses no padding and may not exceed TextureSize; PackTextures resizes
		// textureAtlas to fit, so the logged size can differ from the size given to the
		// constructor.
		rects = textureAtlas.PackTextures ( textureList.ToArray(), 0, TextureSize);
		textureAtlas.Compress(false);
		DebugEx.Log ("textureAtlas width " + textureAtlas.width + " height " + textureAtlas.height);
		inst ();






	}

	private void inst()
	{
		for (int i=0; i<10; i++) {
			GameObject card  = Instantiate(Resources.Load("battle/Prefab/Card/Card"), new Vector3(0, 0, 0),
			                               Quaternion.Euler(45, 0, 0)) as GameObject;
			
			card .renderer.material = Resources.Load("battle/Prefab/Card/Material/HpBar") as Material;
		
			card.name = "Card";
		}
	}	

	public void coloract()
	{	
		GameObject panel = GameObject.Find ("/Card");
		panel.renderer.material.color = new Color (0, 0, 0, 1);
		
		
		
	}
}
