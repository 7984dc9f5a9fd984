/*
 * Provides the shared base for card-like objects placed on the quest map: it holds their display
 * data, loads their textures through the map manager's network manager, and hides them when the
 * player reaches them. Initialize must run first because it looks up the animator that
 * EncountPlayer relies on. Each card has a normal and a dummy texture, and IsDummy decides which
 * one goes onto the renderer's _MainTex. When a network load callback delivers no texture, a
 * polling coroutine waits on the shared TextureDic entry instead. Either path ends by setting
 * IsLoadImage or IsLoadDummyImage, the flags that MapManagerBase.IsLoadImageComplete checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvabex.MapBase {
    public abstract class MapCard<T> : MapObj<T> where T : MapManager<T> {
        [SerializeField]
        protected string cardId;
        public int Index;

        public enum UiType {
            None,
            Popup,
            Enemy,
            Boss,
            Ally,
            Raid,
            Bounty,
            Intruder
        }
        public UiType UiTypeData;
        public bool IsAvoid;
        public Side SideParams;

        public string Name;
        public string Comment;
        public string Lvl;
        public string Capacity;
        public string Class;
        public string InsigniaKey;
        public string CommandBattle;
        public string RewardText;
        public string CautionText;
        public string StrongText;
        public struct MaxAttack {
            public bool Enabled;
            public bool Defined;
        }
        public MaxAttack IsMaxAttack;
        public bool IsBossIcon;
        public bool IsBountyBossIcon;
        public bool IsAllyIcon;
        public bool IsInvisibleIcon;
        /// <summary>
        /// Selects which loaded texture is applied: the dummy texture when true, the card texture
        /// when false. The other load still runs and still sets its own flag.
        /// </summary>
        public bool IsDummy;
        public bool IsDiasableSearch;
        public Transform CameraTarget;

        public MapPiece<T>[] RoutePieceArray;

        protected readonly Vector3 positionOffset = new Vector3(0.0f, 0.0f, -5.0f);

        /// <summary>
        /// Must run before EncountPlayer because it assigns animator. The prefab needs a
        /// Locator/AnimationObject child carrying an Animator, or the GetComponent call on the
        /// missing child fails.
        /// </summary>
        public virtual void Initialize(T mapManager, int x, int y, MapObjectParams mapObjectParams) {
            base.Initialize(mapManager, x, y, mapObjectParams);

            Class = string.Empty;

            animator = this.transform.FindChild("Locator/AnimationObject").GetComponent<Animator>();
        }

        /// <summary>
        /// Starts the network load. A non-null texture is stored, flagged and applied at once
        /// unless the card is a dummy. A null one hands over to ApplyCardImage, which sets the flag
        /// once it stops waiting.
        /// </summary>
        protected void LoadCardImage(string key) {
            StartCoroutine(mapManager.MapNetworkManager.LoadImage(key, tex => {
                imageTexture = tex;

                if (imageTexture != null) {
                    this.IsLoadImage = true;
                    Debug.Log("TEXTURE LOAD SUCCESS key: " + key);
                    if (!IsDummy) {
                        MapUtil.SetTexture(obj.GetComponent<Renderer>(), "_MainTex", imageTexture);
                    }
                } else {
                    Debug.Log("TEXTURE LOAD FAILED key: " + key);
                    StartCoroutine(ApplyCardImage(key));
                }
            }));
        }

        protected void LoadDummyCardImage(string key) {
            StartCoroutine(mapManager.MapNetworkManager.LoadImage(key, tex => {
                dummyImageTexture = tex;

                if (dummyImageTexture != null) {
                    this.IsLoadDummyImage = true;
                    Debug.Log("DUMMY TEXTURE LOAD SUCCESS key: " + key);
                    if (IsDummy) {
                        MapUtil.SetTexture(obj.GetComponent<Renderer>(), "_MainTex", dummyImageTexture);
                    }
                } else {
                    Debug.Log("DUMMY TEXTURE LOAD FAILED key: " + key);
                    StartCoroutine(ApplyDummyCardImage(key));
                }
            }));
        }

        /// <summary>
        /// Fallback that waits one frame, then follows ImageDic from the key to its TextureDic
        /// entry. It re-reads that entry's texture each frame while the texture is still null and
        /// the status is Access or Success; any other status, or a missing key, ends the wait.
        /// </summary>
        protected IEnumerator ApplyCardImage(string key) {
            yield return 0;

            if (mapManager.MapParams.ImageDic.Contains(key) &&
                mapManager.MapNetworkManager.TextureDic.ContainsKey(mapManager.MapParams.ImageDic[key].ToString())) {
                while (imageTexture == null &&
                    (mapManager.MapNetworkManager.TextureDic[mapManager.MapParams.ImageDic[key].ToString()].StatusParam == MapNetworkManager<T>.TextureContainer.Status.Access ||
                     mapManager.MapNetworkManager.TextureDic[mapManager.MapParams.ImageDic[key].ToString()].StatusParam == MapNetworkManager<T>.TextureContainer.Status.Success)) {
                    imageTexture = mapManager.MapNetworkManager.TextureDic[mapManager.MapParams.ImageDic[key].ToString()].Texture;
                    yield return 0;
                }
            } else {
                Debug.LogError("cannnot fount key : " + key);
            }

            // Set whether or not a texture arrived, so the flag means loading has finished rather
            // than succeeded. Otherwise a failed load would keep IsLoadImageComplete returning
            // false.
            this.IsLoadImage = true;

            // A failed load leaves the renderer's current texture in place.
            if (imageTexture == null) {
                yield break;
            }

            Debug.LogWarning("texture is null key : " + key);
            if (!IsDummy) {
                var renderer = obj.GetComponent<Renderer>();
                MapUtil.SetTexture(renderer, "_MainTex", imageTexture);
            }
        }
        /// <summary>
        /// Same wait as ApplyCardImage, but it fills dummyImageTexture, sets IsLoadDummyImage and
        /// applies the texture only when the card is a dummy.
        /// </summary>
        protected IEnumerator ApplyDummyCardImage(string key) {
            yield return 0;

            if (mapManager.MapParams.ImageDic.Contains(key) &&
                mapManager.MapNetworkManager.TextureDic.ContainsKey(mapManager.MapParams.ImageDic[key].ToString())) {
                while (dummyImageTexture == null &&
                    (mapManager.MapNetworkManager.TextureDic[mapManager.MapParams.ImageDic[key].ToString()].StatusParam == MapNetworkManager<T>.TextureContainer.Status.Access ||
                     mapManager.MapNetworkManager.TextureDic[mapManager.MapParams.ImageDic[key].ToString()].StatusParam == MapNetworkManager<T>.TextureContainer.Status.Success)) {
                    dummyImageTexture = mapManager.MapNetworkManager.TextureDic[mapManager.MapParams.ImageDic[key].ToString()].Texture;
                    yield return 0;
                }
            } else {
                Debug.LogError("cannnot fount key : " + key);
            }

            this.IsLoadDummyImage = true;

            if (dummyImageTexture == null) {
                yield break;
            }

            Debug.LogWarning("dummy texture is null key : " + key);
            if (IsDummy) {
                Debug.LogWarning("APPLY " + key);
                var renderer = obj.GetComponent<Renderer>();
                MapUtil.SetTexture(renderer, "_MainTex", dummyImageTexture);
            }
        }

        /// <summary>
        /// Starts a network load with no callback, so nothing here stores, applies or flags the
        /// result.
        /// </summary>
        protected void LoadImage(string key) {
            StartCoroutine(mapManager.MapNetworkManager.LoadImage(key, null));
        }

        /// <summary>
        /// Puts one texture into both _MainTex and _SubTex of the Icon child and of Icon/Hover,
        /// skipping either child when absent. A null texture leaves both untouched.
        /// </summary>
        protected void LoadIconCommon(Texture2D textureTemp) {
            if (textureTemp != null) {
                var icon = obj.transform.FindChild("Icon");
                var iconHover = obj.transform.FindChild("Icon/Hover");

                if (icon != null) {
                    MapUtil.SetTexture(icon.GetComponent<Renderer>(), "_MainTex", textureTemp);
                }

                if (icon != null) {
                    MapUtil.SetTexture(icon.GetComponent<Renderer>(), "_SubTex", textureTemp);
                }
                if (iconHover != null) {
                    MapUtil.SetTexture(iconHover.GetComponent<Renderer>(), "_MainTex", textureTemp);
                }

                if (iconHover != null) {
                    MapUtil.SetTexture(iconHover.GetComponent<Renderer>(), "_SubTex", textureTemp);
                }
            }
        }

        protected void LoadBossIcon() {
            // The Side value is appended in its ToString form. A path with no Texture2D resource
            // yields null, which LoadIconCommon ignores.
            var path = "2DImage/QuestMap/IconBoss" + SideParams;
            var textureTemp = Resources.Load(path) as Texture2D;

            LoadIconCommon(textureTemp);
        }

        /// <summary>
        /// Uses a fixed key. A null callback texture falls back to ApplyImage, which passes the
        /// texture on to LoadIconCommon only after it appears.
        /// </summary>
        protected void LoadBountyBossIcon() {
            var key = "bounty_icom_img";

            StartCoroutine(mapManager.MapNetworkManager.LoadImage(key, tex => {
                if (tex != null) {
                    Debug.Log("TEXTURE LOAD SUCCESS key: " + key);
                    LoadIconCommon(tex);
                } else {
                    Debug.Log("TEXTURE LOAD FAILED key: " + key);
                    StartCoroutine(ApplyImage(key, tex2 =>{
                        LoadIconCommon(tex2);
                    }));
                }
            }));
        }

        protected void LoadAllyIcon() {
            string path = "2DImage/Battle/Other/IconAlly";
            var textureTemp = Resources.Load(path) as Texture2D;

            LoadIconCommon(textureTemp);
        }

        /// <summary>
        /// Waits like ApplyCardImage but on the TextureDic entry's own Texture field. It invokes
        /// method only with a non-null texture and sets no load flag.
        /// </summary>
        protected IEnumerator ApplyImage(string key, UnityEngine.Events.UnityAction<Texture2D> method) {
            yield return 0;

            if( mapManager.MapParams.ImageDic.Contains(key) &&
                mapManager.MapNetworkManager.TextureDic.ContainsKey(mapManager.MapParams.ImageDic[key].ToString())) {
                while( mapManager.MapNetworkManager.TextureDic[mapManager.MapParams.ImageDic[key].ToString()].Texture == null &&
                    (( mapManager.MapNetworkManager.TextureDic[mapManager.MapParams.ImageDic[key].ToString()].StatusParam == MapNetworkManager<T>.TextureContainer.Status.Access) ||
                     ( mapManager.MapNetworkManager.TextureDic[mapManager.MapParams.ImageDic[key].ToString()].StatusParam == MapNetworkManager<T>.TextureContainer.Status.Success))){
                    yield return 0;
                }
            }
            else {
                Debug.LogError("cannnot fount key : " + key);
            }

            if( mapManager.MapNetworkManager.TextureDic[mapManager.MapParams.ImageDic[key].ToString()].Texture == null ) {
                yield break;
            }

            Debug.LogWarning("texture is null key : " + key);

            method.Invoke(mapManager.MapNetworkManager.TextureDic[mapManager.MapParams.ImageDic[key].ToString()].Texture);
        }

        /// <summary>
        /// With the animator enabled, the card is deactivated from the WaitAnimation callback for
        /// the Hide state; otherwise it is deactivated at once.
        /// </summary>
        public virtual void EncountPlayer() {
            if( animator.enabled ) {
                StartCoroutine(MapUtil.WaitAnimation(animator, "Hide", () => {
                    gameObject.SetActive(false);
                }, 0.95f));
            }
            else {
                this.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Empty hooks that subclasses override; on the base class these calls do nothing.
        /// </summary>
        public virtual void Damage(int hp) {
        }

        public virtual void Recover(int hp) {
        }

        public virtual void Disappear() {
        }
    }
}
