/*
 * Packs the textures of the images under this object into one atlas when it awakes, then points
 * each image at a sprite cut from that atlas. Search walks all descendants, but not the object
 * itself, collecting Simple images whose texture name is not empty, "GUISprite" or "Background".
 * AllSearch then packs those textures with no padding and rebuilds the sprites in the same order.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Jalvabex.Battle
{
    public class AtlasManager : MonoBehaviour
    {

        Texture2D textureAtlas;
        List<Texture2D> textureList;
        Rect[] rects;
        List<Image> imageList;
        List<ImageRect> imageRectList;
        int width, height;


        struct ImageRect
        {
            public Image image;
            public Rect rect;
        }

        //され↑をinspectorから嶽協できるよう
        public bool CreateAtlasFlag;
        public int TextureSize = 10000;
        public string TextureName = "Assets/Sandbox/Sample/Atlas_Test";

        // Use this for initialization
        void Awake()
        {
            // The atlas starts at TextureSize square; PackTextures below resizes it to fit, capped
            // at TextureSize.
            textureAtlas = new Texture2D(TextureSize, TextureSize, TextureFormat.ARGB4444, false);
            textureList = new List<Texture2D>();
            imageList = new List<Image>();
            imageRectList = new List<ImageRect>();
            AllSearch();
        }

        void AllSearch()
        {
            Transform tr = transform;
            Search(tr);
            Debug.Log("All " + imageList.Count);

            foreach (var image in imageList)
            {
                if (image.type == Image.Type.Simple)
                {
                    textureList.Add(image.mainTexture as Texture2D);
                }
            }
            // Search keeps only Simple images, so textureList lines up index for index with
            // imageList, which the sprite loop relies on.
            rects = textureAtlas.PackTextures(textureList.ToArray(), 0, TextureSize);
            int width = textureAtlas.width;
            int height = textureAtlas.height;
            Debug.Log("textureAtlas width " + textureAtlas.width + " height " + textureAtlas.height);
            for (int i = 0; i < rects.Length; i++)
            {
                // PackTextures returns rectangles in 0..1 atlas coordinates, so they are scaled by
                // the atlas size: x 0.5 on a 1024-wide atlas becomes pixel 512. The pivot is the
                // bottom-left corner.
                imageList[i].sprite = Sprite.Create(textureAtlas, new Rect(rects[i].x * width, rects[i].y * height, rects[i].width * width, rects[i].height * height), new Vector2(0.0f, 0.0f));
            }
        }



        void Search(Transform tr)
        {
            for (int i = 0; i < tr.childCount; i++)
            {
                var tc = tr.GetChild(i);
                if (tc.GetComponent<Image>() != null)
                {
                    var im = tc.GetComponent<Image>();
                    if (im.mainTexture != null && im.mainTexture.name != "GUISprite" && im.mainTexture.name != string.Empty && im.mainTexture.name != "Background" && im.type == Image.Type.Simple)
                    {
                        imageList.Add(tc.GetComponent<Image>());
                    }
                }

                if (tc.childCount > 0)
                {
                    Search(tc);
                }
            }
        }
    }
}
