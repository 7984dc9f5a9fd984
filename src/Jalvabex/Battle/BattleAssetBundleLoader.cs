/*
 * Loads the battle pictures for a list of cards from asset bundles and keeps them by card id for
 * later lookup. LoadCardImg requests one bundle per new card and then sets the state to LOADING.
 * Each frame, Update polls every pending request through IsFinishLoading, storing finished
 * textures and dropping failures, and sets LOADED once nothing is pending. IsFinishDownload
 * reports completion, and GetTexture returns null for a card whose picture failed or never
 * finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalvabex.AssetBundles;
using Jalvabex.Singleton;

namespace Jalvabex.Battle
{
    /// <summary>
    /// Attack screen 覗光疏伺消 輝注壓Assetbundle議猟強
    /// </summary>
    public class BattleAssetBundleLoader : SingletonBase<BattleAssetBundleLoader>
    {
        // 輝注壓Assetbundle伏補倖奔
        private State currentState;

        /// <summary>
        /// Seconds since the pending list was last logged; it is reset every five seconds while
        /// loading.
        /// </summary>
        private float intervalTime;

        // 未定輝注壓Assetbundle覗以週箭封扮
        private Dictionary<ulong, string> cardLoadingList = new Dictionary<ulong, string>();

        // 輝注壓Assetbundle議覗以週箭封
        private Dictionary<ulong, Texture2D> cardTextureList = new Dictionary<ulong, Texture2D>();

        /// <summary>
        /// 輝注壔Assetbundle伏補
        /// </summary>
        private enum State
        {
            ERROR = -1,
            WAIT = 0,
            LOADING = 1,
            LOADED = 2,
        }

        /// <summary>
        /// Cardの覗以週箭封貧損匍
        /// </summary>
        /// <param name="cardId">Card ID</param>
        /// <returns>Card週箭封貧損</returns>
        public Texture2D
            GetTexture(ulong cardId)
        {
            // Cards whose bundle failed are dropped without a texture, so this null can come after
            // the state is LOADED.
            if (cardTextureList == null || !cardTextureList.ContainsKey(cardId))
            {
                Debug.LogError("BattleAssetBundleLoader:Failed to get card texture. card ID:" + cardId);
                return null;
            }
            return cardTextureList[cardId];
        }

        /// <summary>
        /// Cardの覗以週箭封を悶晒車墅
        /// </summary>
        /// <param name="cardId">Card ID</param>
        /// <param name="texture">週箭封貧損</param>
        public void
            SetTexture(ulong cardId, Texture2D texture)
        {
            Debug.Log("BattleAssetBundleLoader:SetTexture:" + cardId);
            // Setting the same card id again replaces the earlier texture.
            cardTextureList[cardId] = texture;
        }

        /// <summary>
        /// 袖勣界嶷籾畠唹
        /// </summary>
        public bool
            IsFinishDownload()
        {
            // The default state is WAIT (value 0), so this stays false until a LoadCardImg run has
            // queued all its requests and every pending bundle has been handled. ERROR also counts
            // as finished.
            if (currentState == State.WAIT
                || currentState == State.LOADING)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Card週箭封をLoadする
        /// </summary>
        /// <param name="cardList">Cardの悶晒輝注何</param>
        public IEnumerator
            LoadCardImg(IList cardList)
        {
            Debug.Log("Start LoadCardImg cardList:" + cardList);
            // WAIT covers the queuing phase, so Update ignores a partly filled pending list until
            // LOADING is set after the loop.
            currentState = State.WAIT;
            foreach (IDictionary card in cardList)
            {
                string json = MiniJSON.Json.Serialize(card);
                Debug.Log("card json:" + json);
                // card_id arrives as a string and is parsed. The numeric fields below are unboxed
                // as long before narrowing to int, so a value boxed as any other type throws
                // InvalidCastException.
                ulong cardId = ulong.Parse((string)card["card_id"]);

                // 貫佚艶に短嗤議Card IDの冲承を払幻する
                if (cardLoadingList != null && cardLoadingList.ContainsKey(cardId))
                {
                    // A card that is already pending, including one repeated in the same list, is
                    // not requested twice.
                    continue;
                }

                int cardType = (int)(long)card["type"];
                string thumb = (string)card["thumb"];
                int sizeX = (int)(long)card["size_x"];
                int sizeY = (int)(long)card["size_y"];
                // The battle picture of a card: img/<thumb>_m.png; a vehicle's carries its grid size as Y then X,
                // for example "_b21" for sizeX 1, sizeY 2.
                string path = "img/" + thumb;
                if ((BattleDefine.CARD_TYPE)cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
                {
                    path = path + "_b" + sizeY + sizeX;
                }
                // The path is mapped to a bundle file name and back to a URL. That URL is the key
                // for both the pending list and the later status checks.
                string url = AssetBundleManager.GetUrlByFilename(AssetBundleManager.GetFilenameByUrl(path + "_m.png"));
                cardLoadingList.Add(cardId, url);
                // One request is issued per card, and a frame is yielded after each.
                AssetBundleManager.Request(url, 300, string.Empty);
                yield return null;
            }
            Debug.Log("LoadCardImg currentState = State.LOADING");
            currentState = State.LOADING;
        }

        /// <summary>
        /// Card週箭封屎豚圭秀佩蛍
        /// </summary>
        private bool
            IsFinishLoading()
        {
            if (currentState == State.LOADING)
            {
                intervalTime += Time.deltaTime;
                // Every five seconds spent in LOADING, the ids and URLs still pending are logged.
                if (intervalTime >= 5.0f)
                {
                    foreach (KeyValuePair<ulong, string> cardInfo in cardLoadingList)
                    {
                        ulong cardId = cardInfo.Key;
                        string assetBundleUrl = cardInfo.Value;
                        Debug.Log("Loading:" + cardId + ", " + assetBundleUrl);
                    }
                    intervalTime = 0f;
                }

                // Handled ids are collected here and removed after the loop, because removing from
                // the dictionary while enumerating it would throw.
                List<ulong> removeList = new List<ulong>();
                foreach (KeyValuePair<ulong, string> cardInfo in cardLoadingList)
                {
                    ulong cardId = cardInfo.Key;
                    string assetBundleUrl = cardInfo.Value;
                    // A finished bundle's main asset becomes the texture. The bundle is then
                    // unloaded with false, which keeps the texture, and released in the manager.
                    if (AssetBundleManager.GetStatus(assetBundleUrl) == AssetBundleManager.Status.Finished)
                    {
                        UnityEngine.AssetBundle assetBundle = AssetBundleManager.GetAssetBundle(assetBundleUrl);
                        Texture2D texture = assetBundle.LoadMainAsset<Texture2D>();
                        SetTexture(cardId, texture);
                        assetBundle.Unload(false);
                        AssetBundleManager.Release(assetBundleUrl);
                        removeList.Add(cardId);
                        continue;
                    }
                    else if (AssetBundleManager.GetStatus(assetBundleUrl) == AssetBundleManager.Status.Access)
                    {
                        // Access means the request is still in progress, so the entry stays
                        // pending.
                        continue;
                    }
                    // Any other status is a failure. The entry is logged, released and dropped, so
                    // it no longer holds back completion.
                    Debug.LogError("failed to load battle card image. url:" + assetBundleUrl + ", mode:" + AssetBundleManager.GetStatus(assetBundleUrl));
                    removeList.Add(cardId);
                    AssetBundleManager.Release(assetBundleUrl);
                }

                if (removeList.Count > 0)
                {
                    foreach (ulong cardId in removeList)
                    {
                        Debug.Log("cardLoadingList.Remove:" + cardId);
                        cardLoadingList.Remove(cardId);
                    }
                }

                // True once nothing is pending. An empty card list makes this true on the first
                // Update after LOADING is set.
                return cardLoadingList.Count == 0;
            }
            return false;
        }

        // Use this for initialization
        private void Start()
        {
        }

        // Update is called once per frame
        private void Update()
        {
            // Cardの週箭封をLoadする蛍を坿める
            if (IsFinishLoading())
            {
                // LOADED is set on each frame the check passes; a later LoadCardImg moves the
                // state back to WAIT.
                currentState = State.LOADED;
            }
        }
    }
}
