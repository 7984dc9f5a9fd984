/*
 * Packs the inspector-assigned textures into one compressed atlas at start and logs its size, then
 * spawns ten card prefabs for coloract to recolor.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JALVABEX.Battle
{
		/// <summary>
		/// アトラス生成サンプル .
		/// </summary>
		public class CreateAtlas : MonoBehaviour
		{
				Texture2D textureAtlas;
				List <Texture2D> textureList;
				Rect[] rects;

				public string TextureName = "Assets/Sandbox/Lanneto/Atlas_Test";
				public int TextureSize = 10000;

				/// <summary>
				/// テクスチャ配列.
				/// </summary>
				public Texture2D[] TextureArray;
	
				// Use this for initialization
				void Start ()
				{
						textureAtlas = new Texture2D (TextureSize, TextureSize, TextureFormat.ARGB4444, false);
						textureList = new List<Texture2D> ();

						for (int i = 0; i < TextureArray.Length; i++) {
								textureList.Add (TextureArray [i]);							        
						}

						// With no padding and a cap of TextureSize, PackTextures resizes the atlas
						// to fit, so the logged size may be smaller than TextureSize; rects keeps
						// one UV rectangle per texture, in TextureArray order.
						rects = textureAtlas.PackTextures (textureList.ToArray (), 0, TextureSize, false);
						textureAtlas.Compress (false);

						Debug.Log ("textureAtlas width " + textureAtlas.width + " height " + textureAtlas.height);

						inst ();
				}

				public GameObject image;

			
				void inst ()
				{
						for (int i=0; i<10; i++) {
								var obj = Instantiate (Resources.Load ("battle/Prefab/Card/Card"), new Vector3 (0, 0, 0), Quaternion.Euler (45, 0, 0)) as GameObject;
					obj.renderer.material = Resources.Load("battle/Prefab/Card/Material/HpBar") as Material;
								obj.name = "Card";
						}

				}


				public void coloract() {
					// The leading slash limits Find to root objects named Card; of the ten
					// spawned, only the one it returns turns opaque black.
					GameObject.Find("/Card").renderer.material.color = new Color(0,0,0,1);
				
				}
		}
}
