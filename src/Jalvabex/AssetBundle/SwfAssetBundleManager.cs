using System.Collections.Generic;
using UnityEngine;

namespace JALVABEX.AssetBundle
{
    /// <summary>
    /// Assetbundle県際棋紛曇弗何
    /// </summary>
    public static class SwfAssetBundleManager
    {
        /// <summary>
        /// define MovieTextures per movie_id
        /// </summary>
        public static Dictionary<string, Texture2D>
            movieTextures = new Dictionary<string, Texture2D>();

        /// <summary>
        /// For judgment loading txure list
        /// </summary>
        public static List<string>
            loadingList = new List<string>();

        /// <summary>
        /// Loading txure list add
        /// </summary>
        public static void
            SetLoading(string key)
        {
            // Duplicates are not checked, and entries are only removed by Clear.
            loadingList.Add(key);
        }

        /// <summary>
        /// Judgment including in loading list
        /// </summary>
        public static bool
            IsLoadingTexture(string key)
        {
            return loadingList.Contains(key);
        }

        /// <summary>
        /// Set txure
        /// </summary>
        public static void
            SetTexture(string key, Texture2D tex)
        {
            movieTextures[key] = tex;
        }

        /// <summary>
        /// Get loaded text
        /// </summary>
        public static Texture2D
            GetTexture(string key)
        {
            // Throws KeyNotFoundException for an unknown key; check with IsTextureExist first.
            return movieTextures[key];
        }

        /// <summary>
        /// Judge the include expression. when exist : true, when none : false
        /// </summary>
        public static bool
            IsTextureExist(string key)
        {
            return movieTextures.ContainsKey(key);
        }

        /// <summary>
        /// Clear all texts. Is common function
        /// </summary>
        public static void
            Clear()
        {
            // New instances replace the old ones, so references taken earlier still point to the
            // old collections; textures are not destroyed.
            movieTextures = new Dictionary<string, Texture2D>();
            loadingList = new List<string>();
        }
    }
}
