/*
 * Holds quest map values read from the map variables. Initialize runs the base loader as a
 * coroutine, then Parse, then clears IsCommunication, which lets
 * QuestMapNetworkManager.CallbackStatus post. Parse fills the EP, EXP and BP fields and the chance
 * time type after the base parsing. Later server replies update the same fields through
 * QuestMapNetworkManager.UpdateValue.
 */
using Jalvabex.MapBase;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Jalvabex.Map
{
    public class QuestMapParams : MapParams<QuestMapManager>
    {
        [Header("Editor")]
        [Tooltip("エリアID\n1-6 Tatooine   \n7-12 Endor  \n13-18 Naboo \n19-24 Kamino \n25-30 Geonosis \n31-36 Mustafar \n37-39 Tatooine \n 開放されていない場合はエラーがでるので注意")]
        public int AreaID;
        // イベントの種類
        public MapController.EventTypeParams eventType;
        #region Initialize
        //Initialize
        public IEnumerator Initialize()
        {
            string url = string.Empty;
            // Waits for the base Initialize to finish so that Parse sees the loaded variables.
            yield return StartCoroutine(Initialize(url));
            Parse();

            IsCommunication = false;
        }
        //Parse
        protected override void Parse()
        {
            // Base parsing runs first. Each field below is set only when MapUtil.CheckKeyNotEmpty
            // passes, and otherwise keeps its previous value.
            base.Parse();
            //EP
            if (MapUtil.CheckKeyNotEmpty("EP_play_num"))
            {
                EpPlayNum = System.Convert.ToInt32(VariableDic["EP_play_num"].ToString());
            }
            if (MapUtil.CheckKeyNotEmpty("EXP_play_num"))
            {
                ExpPlayNum = System.Convert.ToInt32(VariableDic["EXP_play_num"].ToString());
            }
            if (MapUtil.CheckKeyNotEmpty("EP_max"))
            {
                EpMax = System.Convert.ToInt32(VariableDic["EP_max"].ToString());
            }
            if (MapUtil.CheckKeyNotEmpty("EXP_max"))
            {
                ExpMax = System.Convert.ToInt64(VariableDic["EXP_max"].ToString());
            }
            if (MapUtil.CheckKeyNotEmpty("EP_now"))
            {
                EpNow = System.Convert.ToInt32(VariableDic["EP_now"].ToString());
            }
            if (MapUtil.CheckKeyNotEmpty("EXP_now"))
            {
                ExpNow = System.Convert.ToInt64(VariableDic["EXP_now"].ToString());
            }

            //BP
            if (MapUtil.CheckKeyNotEmpty("BP_max"))
            {
                BpMax = System.Convert.ToInt32(VariableDic["BP_max"].ToString());
            }
            if (MapUtil.CheckKeyNotEmpty("BP_now"))
            {
                BpNow = System.Convert.ToInt32(VariableDic["BP_now"].ToString());
            }

            // RotB is the default when chance_time_type is absent. The cast does not check the
            // number, so a value outside the enum reaches the warning branch in UpdateValue.
            ChanceTimeTypeData = ChanceTimeType.RotB;
            if (MapUtil.CheckKeyNotEmpty("chance_time_type"))
            {
                ChanceTimeTypeData = (ChanceTimeType)System.Convert.ToInt32(VariableDic["chance_time_type"].ToString());
            }
        }
        /// <summary>
        /// True when current EP cannot cover one play. For example, EpNow 4 with EpPlayNum 5 gives
        /// true, and 5 with 5 gives false.
        /// </summary>
        public bool isEpExausted()
        {
            return EpNow < EpPlayNum;
        } 
        #endregion
    }
}
