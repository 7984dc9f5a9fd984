/*
 * Holds movie textures keyed by string in a static dictionary, plus a list of keys marked as
 * loading. Clear swaps both for new empty collections.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Swfで再生するアセットバンドルを管理するクラス
/// </summary>
public static class SwfAssetBundleManager
{
    //ムービー用テクスチャの一時キャッシュ
    public static Dictionary<string, Texture2D> movieTextures = new Dictionary<string, Texture2D>();
    //読み込み中リスト
    public static List<string> loadingList = new List<string>();

    public static void SetLoading(string key)
    {
        // Duplicates are kept; the key stays loading until Clear.
        loadingList.Add(key);
    }

    public static bool IsLoadingTexture(string key)
    {
        return loadingList.Contains(key);
    }

    public static void SetTexture(string key, Texture2D tex)
    {
        movieTextures[key] = tex;
    }

    public static Texture2D GetTexture(string key)
    {
        // An unknown key throws KeyNotFoundException, so check IsTextureExist first.
        return movieTextures[key];
    }

    public static bool IsTextureExist(string key)
    {
        return movieTextures.ContainsKey(key);
    }

    public static void Clear()
    {
        movieTextures = new Dictionary<string, Texture2D>();
        loadingList = new List<string>();
    }
}
