/*
 * Places a popup card on one quest map cell and runs what happens when the player reaches it.
 * Initialize sets the popup's Index from the cell's key in Parse, and every later key (placement,
 * shadow, labels, flags, images, sounds) is built from that Index, so Parse must run before any
 * image loading. Dialog images load asynchronously into two parallel ten-slot arrays, with a
 * polling coroutine as fallback. Show is skipped for invisible popups. EncountPlayer unregisters
 * the popup from the manager and its cell, plays sounds, hands the popup to the UI manager by
 * UiTypeData, and clears the minimap marker.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using Jalvabex.MapBase;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Jalvabex.Map
{
    public class QuestMapPopupEvent : MapCard<QuestMapManager>
    {
        /// <summary>
        /// Read from the "map_popup_animation_type" key in Parse: None turns the animator off, Card
        /// leaves it running, and any other number only logs a warning.
        /// </summary>
        public enum AnimationType
        {
            None = 0, //平面
            Card,     //カード
        }

        /// <summary>
        /// Read in SetShadow: None hides the "Shadow" child, Card keeps it, and Item shows the
        /// "ShadowItem" child instead and renames it "Shadow".
        /// </summary>
        public enum ShadowType
        {
            None = 0, //無し
            Card,     //カード
            Item,
        }

        /// <summary>
        /// Picks a fixed group of sounds that EncountPlayer plays; Enemy also starts a looping
        /// sound coroutine on this component.
        /// </summary>
        public enum SeType
        {
            None = 0, //無し
            Enemy,    //エネミー
            Ally,     //アライ
            Item,
        }

        public enum ButtonType
        {
            None = 0, //なし
            Jump,     //任意ジャンプ
        }

        /// <summary>
        /// Set from "popup_no_image" in Parse; when true, Initialize loads no card images, marks
        /// both image flags done and hides the card object and its shadow.
        /// </summary>
        private bool isNoImage;

        public bool IsNeedCommunicationBefore; //移動前にロック
        public bool IsNeedCommunicationAfter;  //移動後にロック

        /// <summary>
        /// Upper bound on the numbered extra sound keys EncountPlayer scans, so suffixes 0 to 19
        /// are tried.
        /// </summary>
        public static readonly int MaxSeNum = 20;

        /// <summary>
        /// Completion flag per dialog image slot, parallel to DialogImageArray; both are allocated
        /// with 10 slots in Initialize, which caps how many dialog images LoadDialogImage requests.
        /// </summary>
        private bool[] isLoadDialogImageArray;
        public Texture2D[] DialogImageArray;

        /// <summary>
        /// x and y are the cell coordinates; they must be set by base.Initialize before Parse,
        /// because Parse builds its cell keys from point.
        /// </summary>
        public void Initialize(QuestMapManager mapManager, int x, int y)
        {
            base.Initialize(mapManager, x, y, MapObjectParams.Popup);
            name = "Popup";
            animator.Play("Invisible");
            // The offset is added to the position left by base initialization, not assigned over
            // it.
            transform.localPosition += positionOffset;
            //画像を取得
            isLoadDialogImageArray = new bool[10];
            DialogImageArray = new Texture2D[10];
            // Parse sets Index, which every image key below uses, so it must come before
            // LoadDialogImage and LoadCardImage.
            Parse();

            //ターゲット探索
            if (mapManager.QuestMapParams.IsTargetSearch)
            {
                mapManager.QuestMap.MapPieceArray[x, y].SetMiniMap(MapObjectParamsData, false);
            }

            LoadDialogImage();

            if (!isNoImage)
            {
                // Image keys are zero-based while Index is not: popup Index 1 loads
                // "popup_img_ms[0]".
                LoadCardImage("popup_img_ms[" + (Index - 1) + "]");

                if (IsDummy)
                {
                    LoadDummyCardImage("popup_dummy_img_ms[" + (Index - 1) + "]");
                }
                else
                {
                    // A non-dummy popup has no dummy image, so its flag is set at once and the
                    // manager's completion check does not wait on it.
                    IsLoadDummyImage = true;
                }
            }
            else
            {
                // With no image, both load flags are set here so IsLoadImageComplete in the
                // manager can still return true.
                IsLoadImage = true;
                IsLoadDummyImage = true;
                obj.SetActive(false);
                animator.transform.FindChild("Shadow").gameObject.SetActive(false);
            }

            // Only cells already visible show the popup now; Show itself still returns early for
            // invisible popups.
            if (mapManager.QuestMap.MapPieceArray[x, y].IsVisible)
            {
                Show();
            }

            isInitialized = true;
        }

        /// <summary>
        /// The cell key "map_popup{x}_{y}" is read without a CheckKey guard and gives Index; for
        /// cell (3,5) with value "2", every later key ends in 2, such as "popup_name2".
        /// </summary>
        protected void Parse()
        {
            IDictionary dic = mapManager.QuestMapParams.VariableDic;

            //ポップアップID
            string posStr = point.x + "_" + point.y;
            Index = Convert.ToInt32(dic["map_popup" + posStr].ToString());
            UiTypeData = UiType.None;

            // This key is per cell, not per Index, and any value other than "undefined" or an
            // empty string hides the popup, so even "0" sets IsInvisible.
            if (MapUtil.CheckKey("map_popup_visible" + posStr) &&
                !dic["map_popup_visible" + posStr].ToString().Equals("undefined") &&
                !dic["map_popup_visible" + posStr].ToString().Equals(string.Empty))
            {
                IsInvisible = true;
            }

            //移動量
            if (MapUtil.CheckKey("map_popup_position" + Index))
            {
                // Needs a list with at least three entries; each is converted through its string
                // form to double and then float, so numbers stored as text or as numbers both
                // work, and a non-list value is ignored.
                IList list = (dic["map_popup_position" + Index] as IList);
                if (list != null)
                {
                    animator.transform.parent.localPosition = new Vector3(
                        Convert.ToSingle(Convert.ToDouble(list[0].ToString())),
                        Convert.ToSingle(Convert.ToDouble(list[1].ToString())),
                        Convert.ToSingle(Convert.ToDouble(list[2].ToString())));
                }
            }

            // Same three-entry list format as the position key, applied as scale.
            if (MapUtil.CheckKey("map_popup_scale" + Index))
            {
                IList list = (dic["map_popup_scale" + Index] as IList);
                if (list != null)
                {
                    animator.transform.parent.localScale = new Vector3(
                        Convert.ToSingle(Convert.ToDouble(list[0].ToString())),
                        Convert.ToSingle(Convert.ToDouble(list[1].ToString())),
                        Convert.ToSingle(Convert.ToDouble(list[2].ToString())));
                }
            }

            //影 
            SetShadow();

            if (MapUtil.CheckKey("map_popup_animation_type" + Index))
            {
                var popCard = (AnimationType) Convert.ToInt32(dic["map_popup_animation_type" + Index].ToString());

                switch (popCard)
                {
                    case AnimationType.None:
                        animator.enabled = false;
                        break;
                    case AnimationType.Card:
                        break;
                    default:
                        Debug.LogWarning("AnimationType is invalid.");
                        break;
                }
            }

            // Read from MapParams rather than QuestMapParams; without the key UiTypeData stays
            // None, and EncountPlayer uses it to choose the UI handler.
            if (MapUtil.CheckKey("map_popup_ui_type" + Index))
            {
                UiTypeData =
                    (UiType) Convert.ToInt32(
                        mapManager.MapParams.VariableDic["map_popup_ui_type" + Index].ToString());
            }

            //ビルボード
            if (MapUtil.CheckKey("map_popup_billboard" + Index) && MapUtil.GetKey("map_popup_billboard" + Index))
            {
                isBillBoard = true;
            }

            if (MapUtil.CheckKey("popup_side" + Index))
            {
                SideParams = (Side) Convert.ToInt32(dic["popup_side" + Index].ToString());
            }

            if (MapUtil.CheckKey("popup_name" + Index))
            {
                Name = dic["popup_name" + Index].ToString();
            }

            if (MapUtil.CheckKey("popup_comment" + Index))
            {
                Comment = dic["popup_comment" + Index].ToString();
            }

            if (MapUtil.CheckKey("popup_lvl" + Index))
            {
                Lvl = dic["popup_lvl" + Index].ToString();
            }

            if (MapUtil.CheckKey("popup_cost" + Index))
            {
                Capacity = dic["popup_cost" + Index].ToString();
            }

            if (MapUtil.CheckKey("popup_command_battle" + Index))
            {
                CommandBattle = dic["popup_command_battle" + Index].ToString();
            }

            // These five flags are read through MapUtil.SetParams by the same Index suffix.
            MapUtil.SetParams(ref IsDummy, "popup_dummy" + Index);
            MapUtil.SetParams(ref IsAvoid, "popup_avoid" + Index);
            MapUtil.SetParams(ref isNoImage, "popup_no_image" + Index);

            MapUtil.SetParams(ref IsNeedCommunicationBefore, "popup_communication_before" + Index);
            MapUtil.SetParams(ref IsNeedCommunicationAfter, "popup_communication_after" + Index);
        }

        /// <summary>
        /// ダイアログ画像を取得
        /// </summary>
        private void LoadDialogImage()
        {
            // Tries "popup_dialog_image{Index}[0]", "[1]" and so on until an image key is missing
            // or all 10 slots are used, starting one load coroutine per slot.
            for (int i = 0; MapUtil.CheckImageKey("popup_dialog_image" + Index + "[" + i + "]"); i++)
            {
                if (isLoadDialogImageArray.Length <= i)
                {
                    break;
                }

                // The loop variable of a for statement is one variable shared by every iteration,
                // so each callback captures this per-iteration copy; capturing i would make every
                // callback write the slot after the last one.
                int index = 0;
                index = i;
                string key = "popup_dialog_image" + Index + "[" + index + "]";

                // A returned texture is stored and its slot flagged; a null texture falls back to
                // ApplyImage, which polls the shared texture cache.
                StartCoroutine(mapManager.MapNetworkManager.LoadImage(key, tex =>
                {
                    if (tex != null)
                    {
                        isLoadDialogImageArray[index] = true;
                        DialogImageArray[index] = tex;
                    }
                    else
                    {
                        StartCoroutine(ApplyImage(key, index));
                    }
                }));
            }
        }

        /// <summary>
        /// After one frame, if the key maps through ImageDic to an entry in TextureDic, it copies
        /// that entry's Texture into the slot each frame while the slot is still null and the
        /// status is Access or Success; otherwise it logs an error.
        /// </summary>
        protected IEnumerator ApplyImage(string key, int index)
        {
            yield return 0;

            //アクセス中はスルー
            if (mapManager.MapParams.ImageDic.Contains(key) &&
                mapManager.MapNetworkManager.TextureDic.ContainsKey(mapManager.MapParams.ImageDic[key].ToString())
            )
            {
                while ((DialogImageArray[index] == null) &&
                       (mapManager.MapNetworkManager.TextureDic[mapManager.MapParams.ImageDic[key].ToString()]
                            .StatusParam ==
                        MapNetworkManager<QuestMapManager>.TextureContainer.Status.Access ||
                        mapManager.MapNetworkManager.TextureDic[mapManager.MapParams.ImageDic[key].ToString()]
                            .StatusParam ==
                        MapNetworkManager<QuestMapManager>.TextureContainer.Status.Success)
                )
                {
                    DialogImageArray[index] = mapManager.MapNetworkManager.TextureDic[mapManager.MapParams
                        .ImageDic[key].ToString()].Texture;
                    yield return 0;
                }
            }
            else
            {
                Debug.LogError("cannnot fount key : " + key);
            }

            // The slot is flagged as finished whether or not a texture arrived; a null result only
            // adds a warning.
            isLoadDialogImageArray[index] = true;

            if (DialogImageArray[index] != null)
            {
                yield break;
            }

            Debug.LogWarning("texture is null key : " + key);
        }

        /// <summary>
        /// Called from Parse after Index is set; it reads the shadow type and then optional
        /// position, rotation and scale lists in the same three-entry format.
        /// </summary>
        private void SetShadow()
        {
            IDictionary dic = mapManager.QuestMapParams.VariableDic;
            if (MapUtil.CheckKey("map_popup_shadow_type" + Index))
            {
                var type = (ShadowType) Convert.ToInt32(dic["map_popup_shadow_type" + Index].ToString());
                switch (type)
                {
                    case ShadowType.None:
                        animator.transform.FindChild("Shadow").gameObject.SetActive(false);
                        break;
                    case ShadowType.Card:
                        break;
                    case ShadowType.Item:
                        // The item shadow is shown in place of the card shadow and takes the name
                        // "Shadow".
                        GameObject obj = animator.transform.FindChild("ShadowItem").gameObject;
                        obj.SetActive(true);
                        animator.transform.FindChild("Shadow").gameObject.SetActive(false);
                        obj.name = "Shadow";
                        break;
                    default:
                        Debug.LogWarning("ShadowType is invalid.");
                        break;
                }
            }

            //影移動
            if (MapUtil.CheckKey("map_popup_shadow_position" + Index))
            {
                // Writes the same parent transform as the popup position key in Parse, and runs
                // after it.
                IList list = (dic["map_popup_shadow_position" + Index] as IList);
                if (list != null)
                {
                    animator.transform.parent.localPosition = new Vector3(
                        Convert.ToSingle(Convert.ToDouble(list[0].ToString())),
                        Convert.ToSingle(Convert.ToDouble(list[1].ToString())),
                        Convert.ToSingle(Convert.ToDouble(list[2].ToString())));
                }
            }

            //回転
            if (MapUtil.CheckKey("map_popup_shadow_rotation" + Index))
            {
                // The three list entries are Euler angles for the parent transform.
                IList list = (dic["map_popup_shadow_rotation" + Index] as IList);
                if (list != null)
                {
                    animator.transform.parent.localEulerAngles = new Vector3(
                        Convert.ToSingle(Convert.ToDouble(list[0].ToString())),
                        Convert.ToSingle(Convert.ToDouble(list[1].ToString())),
                        Convert.ToSingle(Convert.ToDouble(list[2].ToString())));
                }
            }

            //スケール
            if (MapUtil.CheckKey("map_popup_shadow_scale" + Index))
            {
                // Replaces any scale Parse set from "map_popup_scale".
                IList list = (dic["map_popup_shadow_scale" + Index] as IList);
                if (list != null)
                {
                    animator.transform.parent.localScale = new Vector3(
                        Convert.ToSingle(Convert.ToDouble(list[0].ToString())),
                        Convert.ToSingle(Convert.ToDouble(list[1].ToString())),
                        Convert.ToSingle(Convert.ToDouble(list[2].ToString())));
                }
            }
        }

        /// <summary>
        /// An invisible popup never calls base.Show and never gets a minimap marker.
        /// </summary>
        public override void Show()
        {
            if (IsInvisible)
            {
                return;
            }

            base.Show();

            mapManager.Map.GetMapPiece(point).SetMiniMap(MapObjectParamsData, false);
        }

        /// <summary>
        /// POPUP CARDとプレイヤーのエンカウント
        /// </summary>
        public override void EncountPlayer()
        {
            base.EncountPlayer();
            Debug.Log("POP UP ENCOUNT PLAYER");

            //popupリストから削除
            mapManager.QuestMapPopupEventManager.ObjDic.Remove(point);

            // After this and the removal from ObjDic, the popup is no longer reached through its
            // cell or counted by the manager's image check.
            mapManager.QuestMap.GetMapPiece(point).MapObject = null;

            //popup時SE演出
            if (MapUtil.CheckKey("map_popup_se_type" + Index))
            {
                // Read from MapParams.VariableDic; None plays nothing and unknown numbers log a
                // warning.
                var se = (SeType) Convert.ToInt32(mapManager
                                                      .MapParams.VariableDic["map_popup_se_type" + Index].ToString());
                switch (se)
                {
                    case SeType.None: //Do Nothing!
                        break;
                    case SeType.Enemy:
                        MapSoundManager.Play("se_battle_win");
                        MapSoundManager.Play("se_start_error");
                        MapSoundManager.Play("se_forcebattle_logo_01");
                        StartCoroutine(MapSoundManager.PlayLoop("se_start_error", 2f, -1));
                        break;
                    case SeType.Ally:
                        MapSoundManager.Play("se_gacha_letter_hr");
                        MapSoundManager.Play("se_sys_window_opn");
                        break;
                    case SeType.Item:
                        MapSoundManager.Play("se_gacha_back");
                        MapSoundManager.Play("se_comp_card_one");
                        MapSoundManager.Play("se_card_obtained");
                        MapSoundManager.Play("se_card_received");
                        MapSoundManager.Play("se_comp_card_one_2");
                        break;
                    default:
                        Debug.LogWarning("se_type is Invalid!");
                        break;
                }
            }


            //その他任意のSEを鳴らす
            for (int i = 0; i < MaxSeNum; i++)
            {
                // Extra sounds stop at the first missing suffix: with _0, _1 and _3 present, only
                // _0 and _1 play.
                if (MapUtil.CheckKey("map_popup_se" + Index + "_" + i))
                {
                    MapSoundManager.Play(
                        mapManager.QuestMapParams.VariableDic["map_popup_se" + Index + "_" + i].ToString());
                }
                else
                {
                    break;
                }
            }

            // Popup goes to EncountPopupEvent, Enemy and Boss both go to EncountRival, and None
            // and Raid call no handler.
            switch (UiTypeData)
            {
                case UiType.None: //Do Nothing!
                    break;
                case UiType.Popup:
                    mapManager.QuestMapUiManager.EncountPopupEvent(this);
                    break;
                case UiType.Enemy:
                case UiType.Boss:
                    mapManager.QuestMapUiManager.EncountRival(this);
                    break;
                case UiType.Raid:
                    break;
                default:
                    Debug.LogWarning("encount_type is Invalid!");
                    break;
            }


            //崩れるエフェクトの仕様
            if (MapUtil.CheckKey("map_popup_effect" + Index) && MapUtil.GetKey("map_popup_effect" + Index))
            {
                // The effect prefab is spawned at the popup's world position, and
                // MapUtil.AutoDestroy is given its ParticleSystem in a coroutine.
                var eff = Instantiate(Resources.Load("Prefab/QuestMap/Effect/EffGetItem")) as GameObject;
                eff.transform.position = transform.position;
                StartCoroutine(MapUtil.AutoDestroy(eff.GetComponent<ParticleSystem>()));
            }

            // Clears the cell's minimap marker as the last step of the encounter.
            mapManager.Map.GetMapPiece(point).SetMiniMap(MapObjectParams.None, false);
        }
    }
}
