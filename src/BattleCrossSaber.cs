/*
 * Plays a horizontal strip animation on the cross-slash saber renderers: a coroutine started in
 * Start derives the current tile from elapsed level time, and only when the tile changes writes
 * one shared UV offset, tile scale and random tint alpha to every renderer's material.
 */
using UnityEngine;
using System.Collections;

public class BattleCrossSaber : MonoBehaviour {
    public Renderer[] rendererObj; // クロススラッシュのサーベル画像達 
    public int uvTileX = 4; // UVの分割数
    public int fps = 30; // アニメーションのスピード
    public Vector2 Range = new Vector2(0.05f, 1.0f); // 透明度の範囲

    private int lastIndex = -1; // テクスチャを切り替えるのに使っている

    private void Start () {
        StartCoroutine (SaberAnimation ());
    }

    // クロススラッシュのアニメーション専用のコルーチン
    private IEnumerator SaberAnimation () {
        Vector2 size = new Vector2(1.0f /uvTileX, 1);
        int length = rendererObj.Length;
        Color color = new Color(1, 1,1, 1); 

        while (true) {
            //処理を抜ける
            yield return 0;

            // The tile comes from time, not a frame counter, so it never drifts; with fps 30 and
            // uvTileX 4, at 1.05 s it is (int)31.5 % 4 = 3, giving offset x 0.75 and scale x 0.25.
            int index = (int)(Time.timeSinceLevelLoad * fps) % uvTileX;
            if (index == lastIndex) {
                continue;
            }

            int uIndex = index % uvTileX;
            Vector2 offset = new Vector2 (uIndex * size.x, 0);

            // 剣の透明度
            color.a = Random.Range(Range.x, Range.y);

            // 画像数分のLoop文でテクスチャの座標、スケール平行移動率、色の設定
            for (int i = 0; i < length; i++) {
                rendererObj [i].material.SetTextureOffset ("_MainTex", offset);
                rendererObj [i].material.SetTextureScale ("_MainTex", size);
                rendererObj [i].material.SetColor ("_TintColor", color);
            }
            lastIndex = index;
        }
    }
}
