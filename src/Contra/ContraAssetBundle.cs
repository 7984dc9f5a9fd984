/*
 * Registers asset bundle entries with a ResourceManager, taking the download base URL and bundle
 * version from constants, saved data and external parameters. A second call clears Unity's asset
 * bundle cache.
 */
using System;
using UnityEngine;
using LORBERIA;

namespace Contra
{
    public class ContraAssetBundle : SystemBase
    {
        // セットアップ
        public static void InitializeResourceManager(ResourceManager rm , int currentVersion = -1)
        {
            string url = ContraType.ASSET_BUNDLES.DOWNLOAD_BASE_URL;
            CommonWork common = ContraGameEngine.GetCommonWork();
            if ( common != null && common.SaveData != null )
            {
                currentVersion = common.SaveData.assetBundleVersion;

                // 外部設定バージョンがローカル記録バージョンと異なる場合は外部設定を採用して保存する
                const string EXTERNAL_ASSETBUNDLE_VERSION_KEY = ContraGameParam.EXTERNAL.ASSETBUNDLE.VERSION;   // "EXTERNAL_ASSETBUNDLE_VERSION"
                if (common.ExternalParam.ContainsKey(EXTERNAL_ASSETBUNDLE_VERSION_KEY))
                {
                    int value = GetUtility.GetDictionaryCastValue<int>(common.ExternalParam, EXTERNAL_ASSETBUNDLE_VERSION_KEY, -1);
                    if (currentVersion != value)
                    {
                        currentVersion = value;
                        common.SaveData.assetBundleVersion = value;
                        common.SaveData.Save();
                    }
                    
                }

                const string EXTERNAL_ASSETBUNDLE_URL_KEY = ContraGameParam.EXTERNAL.ASSETBUNDLE.URL;     // "EXTERNAL_ASSETBUNDLE_URL"
                if (common.ExternalParam.ContainsKey(EXTERNAL_ASSETBUNDLE_URL_KEY))
                {
                    url = (string)common.ExternalParam[EXTERNAL_ASSETBUNDLE_URL_KEY];
                }
            }
            if (url != null)
            {
                // Trim strips slashes at both ends, so "a/b/" becomes "a/b", and the one slash
                // added below is the only separator.
                url = url.Trim(new char[] { '/' });
            }

            rm.SetResourcesBasePath("Contra/Resources");

            // バージョンリストで AssetBundleInfo を登録していく
            foreach ( var info in ContraType.ASSET_BUNDLES.VERSION_LIST )
            {
                string abUrl = null;
                // A null or empty URL registers the entry with a null download URL.
                if (!string.IsNullOrEmpty(url))
                {
                    abUrl = url + "/" + info.FILE_NAME + ".android.unity3d";
                }

                // A non-negative version applies to every entry, for example 3 for all of them. A
                // negative one, such as the default -1, leaves each entry its own VER.
                int ver = (currentVersion < 0) ? info.VER : currentVersion;
                rm.AddAssetBundleInfo( info.PATH, abUrl, ver, info.CRC );
            }
        }

        /// <summary>AssetBundleキャッシュを一括削除する</summary>
        public static void CleanCache()
        {
            // すべてのアセットバンドルキャッシュを削除する
            Caching.CleanCache();
        }
    }
}
