/*
 * Packs the inspector-assigned textures into one compressed atlas at Start, logs its size, then
 * spawns ten card prefabs from Resources, each with the HpBar material. coloract then blackens one
 * card found by name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvabex
{
    namespace Battle
    {
        public class CreateAtlas : MonoBehaviour
        {

            public string TextureName = "Assets/Sandbox/Sample/Atlas_Test";
            /// <summary>
            /// Passed as PackTextures' maximum atlas size and also used as the starting texture
            /// size.
            /// </summary>
            public int TextureSize = 10000;
            public Texture2D[] TextureArray;
            public GameObject image;

            Texture2D textureAtlas;
            List<Texture2D> textureList;
            Rect[] rects;

            void Start()
            {
                // Start reads TextureArray.Length, so the array must be assigned in the inspector
                // first.
                textureAtlas = new Texture2D(TextureSize, TextureSize, TextureFormat.ARGB4444, false);

                textureList = new List<Texture2D>();

                for (int i = 0; i < TextureArray.Length; i++)
                {
                    textureList.Add(TextureArray[i]);
                }

                // PackTextures resizes the atlas to fit its inputs with zero padding, keeps it
                // readable, and returns each input's UV rectangle within 0 to 1.
                rects = textureAtlas.PackTextures(textureList.ToArray(), 0, TextureSize,false);

                // The false argument picks the faster, lower-quality compression.
                textureAtlas.Compress(false);

                Debug.Log("textureAtlas width " + textureAtlas.width + " height " + textureAtlas.height);

                inst();
            }

            void inst()
            {
                for (int i = 0; i < 10; i++)
                {
                    // Each card spawns at the origin, tilted 45 degrees about the x axis, and is
                    // renamed Card so that coloract can find it.
                    GameObject card = Instantiate(Resources.Load("battle/Prefab/Card/Card"), new Vector3(0, 0, 0), Quaternion.Euler(45, 0, 0)) as GameObject;
                    card.GetComponent<Renderer>().material = Resources.Load("battle/Prefab/Card/Material/HpBar") as Material;
                    card.name = "Card";
                }
            }

            /// <summary>
            /// 色を変えたかったのでテスト用でしかないです。
            /// </summary>
            public void coloract()
            {
                // A leading slash matches root objects only, and all ten cards share the name
                // Card, so just one of them is recoloured. Renderer.material gives that card its
                // own material instance.
                GameObject.Find("/Card").GetComponent<Renderer>().material.color = new Color(0, 0, 0, 1.0f);
            }

        }
    }
}
