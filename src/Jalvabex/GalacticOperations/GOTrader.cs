/*
 * Places a trader card on a map piece and handles the player meeting it. Initialize reads the
 * trader's index, visibility and dummy flag from the map variables or from a server dictionary,
 * then loads its image. Its first frame shows the "Invisible" animation, and it is shown only when
 * its piece is visible. When the player meets it, EncountPlayer takes it off its piece and
 * minimap, blocks input, hands the trader to the UI, and deactivates it after its hide animation.
 */
using Jalvabex.MapBase;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Jalvabex.GalacticOperations
{
    public class GOTrader : MapCard<GOManager>
    {
        public virtual void Initialize(GOManager mapManager, int x, int y, Dictionary<string, string> wwwDic = null)
        {
            base.Initialize(mapManager, x, y, MapObj<GOManager>.MapObjectParams.Trader);
            // The trader starts in its "Invisible" animation and is shown only when its piece is
            // already visible.
            animator.Play("Invisible");
            if (wwwDic == null)
            {
                Parse();
            }
            else
            {
                ParseAppear(wwwDic);
            }

            if (mapManager.GOMap.MapPieceArray[x, y].IsVisible)
            {
                Show();
            }

            LoadCardImage("trade_card_m");

            isInitialized = true;

        }

        protected void Parse()
        {
            IDictionary dic = mapManager.MapParams.VariableDic;
            // Keys are built from the grid position, such as "map_trader3_4" for point (3,4).
            string pointKey = point.x + "_" + point.y;
            //指定したトレーダーのIndex
            Index = Convert.ToInt32(dic["map_trader" + pointKey].ToString());

            // The visibility key counts only when it holds a real value. The texts "undefined" and
            // empty do not set IsInvisible.
            if (MapUtil.CheckKey("map_trader_visible" + pointKey) && !dic["map_trader_visible" + pointKey].ToString().Equals("undefined") && !dic["map_trader_visible" + pointKey].ToString().Equals(string.Empty))
            {
                IsInvisible = true;
            }

            //ダミー用
            MapUtil.SetParams(ref IsDummy, "trader_dummy" + Index);
        }

        //spotに配置するパラメータ初期化関数
        protected void ParseAppear(Dictionary<string, string> wwwDic, bool isApplyIndex = true)
        {
            string pointKey = point.x + "_" + point.y;
            // With isApplyIndex false, the Index already set is kept and used for the visibility
            // and dummy keys.
            if (isApplyIndex)
            {
                if (wwwDic.ContainsKey("map_trader" + pointKey))
                {
                    Index = Convert.ToInt32(wwwDic["map_trader" + pointKey].ToString());
                }
            }

            // Here the visibility key is built from the trader index, "p{Index}_trader_visible",
            // not from the position.
            if (wwwDic.ContainsKey("p" + Index + "_trader_visible") && !wwwDic["p" + Index + "_trader_visible"].ToString().Equals("undefined") && !wwwDic["p" + Index + "_trader_visible"].ToString().Equals(string.Empty))
            {
                IsInvisible = true;
            }
            string key = "trader_dummy" + Index;
            // IsDummy only ever moves from false to true here. A stored "1" or "True" sets it.
            if (wwwDic.ContainsKey(key))
            {
                if (!IsDummy && wwwDic[key].Equals(1))
            {
                IsDummy = true;
            }
            if (!IsDummy && wwwDic[key].Equals("1"))
            {
                IsDummy = true;
            }
            if (!IsDummy && wwwDic[key].Equals("True"))
            {
                IsDummy = true;
            }
        }
        }
        public override void Show()
        {
            base.Show();
        }

        public override void EncountPlayer()
        {
            // Input stays blocked while the trade UI runs. The piece is emptied first so that
            // later map checks no longer see the trader.
            mapManager.GOParams.isInputBlock = true;
            mapManager.Map.GetMapPiece(point).MapObject.MapObjectStatusData = MapObj<GOManager>.MapObjectStatus.Deleted;
            mapManager.Map.GetMapPiece(point).MapObject = null;
            mapManager.Map.GetMapPiece(point).SetMiniMap(MapObj<GOManager>.MapObjectParams.None, false);
            Debug.Log("TRADER ENCOUNT");
            mapManager.GOUiManager.EncountTrader(this);
            animator.Play("Hide");
            // The trader is deactivated only after its hide animation completes.
            StartCoroutine(MapUtil.WaitAnimation(animator, "Hide", () =>
            {
                gameObject.SetActive(false);
            }));
        }
    }

}
