/*
 * Places an item card on the map and removes it when the player reaches it. Initialize registers
 * it as an Item, reads per-square visibility from the map variables, lowers it and turns on
 * billboarding.
 */
using System;
using UnityEngine;

namespace Jalvabex.MapBase {
    public abstract class MapItem<T> : MapCard<T> where T : MapManager<T> {
        private static readonly float OFFSET_Y = -20.0f;

        public virtual void Initialize(T mapManager, int x, int y) {
            base.Initialize(mapManager, x, y, MapObjectParams.Item);
            this.name = "Item";

            Parse();

            // Applied after base initialization, so it moves the position that initialization set
            // 20 units down in y.
            this.transform.localPosition += new Vector3(0.0f, MapItem<T>.OFFSET_Y, 0.0f);

            isBillBoard = true;
        }

        protected void Parse() {
            // For point (3,5) the variable looked up is map_item_visible3_5. Any value other than
            // undefined or empty makes the item invisible.
            var key = point.x + "_" + point.y;
            var valueDic = mapManager.MapParams.VariableDic;
            if( MapUtil.CheckKey("map_item_visible" + key) &&
               !valueDic["map_item_visible" + key].ToString()   .Equals("undefined") &&
               !valueDic["map_item_visible" + key].ToString()   .Equals(string.Empty)) {
                IsInvisible = true;
            }

            MapUtil.SetParams(ref IsDiasableSearch, "item_search_disable");
        }

        /// <summary>
        /// Hides only the animated child, not the item's own gameObject, and plays the pickup
        /// sounds. It then marks the piece's object Deleted before detaching it and clearing its
        /// mini-map mark.
        /// </summary>
        public override void EncountPlayer() {
            if (animator.enabled) {
                StartCoroutine(MapUtil.WaitAnimation(animator, "Hide", () => {
                    animator.gameObject.SetActive(false);
                }, 0.95f));
            }
            else {
                animator.gameObject.SetActive(false);
            }

            MapSoundManager.Play("se_gacha_back");
            MapSoundManager.Play("se_comp_card_one");
            MapSoundManager.Play("se_card_obtained");
            MapSoundManager.Play("se_card_received");
            MapSoundManager.Play("se_comp_card_one_2");

            mapManager.Map.GetMapPiece(point).MapObject.MapObjectStatusData = MapObj<T>.MapObjectStatus.Deleted;
            mapManager.Map.GetMapPiece(point).MapObject = null;
            mapManager.Map.GetMapPiece(point).SetMiniMap(MapObj<T>.MapObjectParams.None, false);
        }

        /// <summary>
        /// Invisible items stay hidden and never mark the mini-map.
        /// </summary>
        public virtual void Show() {
            if (IsInvisible) {
                return;
            }

            base.Show();
            mapManager.Map.GetMapPiece(point).SetMiniMap(MapObj<T>.MapObjectParams.Item, false);
        }
    }
}
