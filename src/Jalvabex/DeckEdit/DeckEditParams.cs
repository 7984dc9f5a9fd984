/*
 * Holds the deck-edit screen's settings, taken from the JSON passed in Controller.SceneParams.
 * Initialize deserializes it, keeps the "variable" and "image" objects, hands them to
 * DeckEditUtil, records the screen's aspect ratio, then calls Parse. Parse sets fixed defaults and
 * fills limits, flags, texts, deck number and assignments through DeckEditUtil setters by key
 * name. It also collects the support filter list from numbered keys. Later calls map deck slot
 * indexes to deck numbers, stage assignment changes in a temporary array that UpdateAssignmentInfo
 * applies, and pick the tablet layout from the aspect ratio.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;
using Jalvabex.Controllers;
using Jalvabex.Core;

namespace Jalvabex.DeckEdit
{
    /// <summary>
    /// Other deck-edit classes reach this component through DeckEditManager.Instance.Params and
    /// read the communication flag, timeout and VariableDic from it.
    /// </summary>
    public class DeckEditParams : MonoBehaviour
    {
        /// <summary>
        /// 機体編成の書き込み対象
        /// </summary>
        public enum Assignment
        {
            Offence,    // 攻撃
            Defense,    // 防御
            Training    // 訓練
        }

        public enum EditPattern
        {
            None,
            FromCardList,
            FromDeck,
        };

        /// <summary>
        /// The same dictionary object is also assigned to DeckEditUtil.VariableDic in Initialize.
        /// </summary>
        public IDictionary VariableDic;            // 変数連想配列
        public IDictionary ImageDic;               // 画像URL連想配列
        public EditPattern EditPatternData;

        public bool IsLoaded;                      // 既読

        /// <summary>
        /// Height divided by width, so portrait screens give values above 1; for example, 1080 by
        /// 1920 portrait gives about 1.778.
        /// </summary>
        public float AspectRatio;                  // 画面の縦横比
        public float CardListThreshold;            // カードリスト表示の閾値

        /// <summary>
        /// Maps a slot index to a deck number: index 0 gives 100 and index 5 gives 600.
        /// </summary>
        private readonly int[] DeckNoArrays = { 100, 200, 300, 400, 500, 600 };

        // カードの表示のソート順を決める
        public readonly int maxRaceBit = 32;

        public Sprite EmptyCardSprite;

        [Header("String")]
        [Space(20)]
        public string InDeckText;
        public string InSupportDeckText;
        public string PilotText;
        public string PlacementRestrictText;

        [Header("Network")]
        [Space(20)]
        public bool IsCommunication;                // 通信中か
        /// <summary>
        /// Written by DeckEditNetworkManager.Post each time a request leaves the Access state.
        /// </summary>
        public NetworkManager.Status CommunicationStatus;       // 通信ステータス
        public int TimeOutMax;                      // 通信時間

        [Header("Deck")]
        [Space(20)]
        public int CharacterNum;                    // キャラクター選択数
        public int VehicleNum;                      // 機体選択数
        public int StackNum;                        // スタック上限
        public int DeckNo;                          // デッキ番号
        public int DeckMax;                         // デッキ最大数
        public int StackNumMax;                     // スタック最大数
        public int CardNumMax;                      // カード最大数
        public int CostMax;
        public int SupportDeckSlotNum;              // サポートデッキの枚数
        public int SupportAbilityListTitleCharacterNum;   // サポート能力欄タイトルバーの表示番号
        public bool IsDisallowSameCard;             // 同名カード使用不可
        public bool IsDisallowSameCharacter;        // 同名キャラクター使用不可
        public string TapText;                      // タップ文言
        public string DragText;                     // ドラッグ文言
        public bool IsFirstSupportDeckEdit;         // サポートデッキを編集したかどうか
        public bool IsDisableTemplateList;          // テンプレ枠を機能オフにするか
        public bool IsDisableAuto;                // オートオフ機能
        public bool IsDisableTemplateAssign;        // テンプレ枠の割り当て機能オフ
        public bool IsDisableTemplateCopy;          // テンプレ枠のコピー機能オフ
        public bool IsDisableTemplateSwitch;        // テンプレ枠の切り替え機能オフ
        public bool IsDisableSupportTemplateSwitch; // サポートテンプレ枠の切り替え機能オフ
        public bool IsDisableSupportTemplateCopy;   // サポートテンプレ枠のコピー機能オフ
        public bool IsDisableSwitchDeckType;        // タイプ切替オフ
        public bool IsInvisibleSwitchDeckType;      // タイプ切替の表示オフ
        public bool SupportDeckEditMode;            // サポートデッキの編集モード
        public float[] RaceSumValue;                // 非表示用のサーチ用
        public List<DeckEditClassifyManager.FilterType> SupportFilterTypeList; // サポート編成フィルタのリスト表示
        /// <summary>
        /// One slot per Assignment value, indexed by (int)Assignment; AssignmentInfoTemp stages
        /// changes until UpdateAssignmentInfo copies them over.
        /// </summary>
        public int[] AssignmentInfo;                // 割り当て情報
        public int[] AssignmentInfoTemp;                // 割り当て情報一時保存

        /// <summary>
        /// 初期化
        /// </summary>
        public IEnumerator Initialize()
        {
            string jsonString = string.Empty;

            // The scene parameter must be a string, or the cast throws.
            jsonString = (string)Controller.SceneParams["json"];

            Debug.Log("params " + jsonString);

            yield return 0;

            // The root must deserialize to a JSON object, and the "variable" and "image" entries
            // are cast to IDictionary as they stand.
            var allDic = (IDictionary)Json.Deserialize(jsonString);

            VariableDic = (IDictionary)allDic["variable"];
            ImageDic = (IDictionary)allDic["image"];

            // Parse passes DeckEditUtil only key names, so the dictionaries are handed over before
            // it runs.
            DeckEditUtil.VariableDic = VariableDic;
            DeckEditUtil.ImageDic = ImageDic;

            // Casting to float avoids integer division: 1920 / 1080 in int arithmetic would give 1
            // instead of about 1.778.
            AspectRatio = (float)Screen.height / (float)Screen.width;
            CardListThreshold = 1.3333334f;

            this.Parse();
        }

        /// <summary>
        /// 解析処理
        /// </summary>
        private void Parse()
        {
            // ネットワーク
            this.TimeOutMax = 60;

            // デッキ
            this.CardNumMax = 18;//デッキは18枚を使用する

            this.SupportDeckEditMode = false;

            // 割り当て
            AssignmentInfo = new int[Enum.GetValues(typeof(Assignment)).Length];
            // Both arrays get one slot per Assignment value, three here, and are recreated on each
            // Parse.
            AssignmentInfoTemp = new int[Enum.GetValues(typeof(Assignment)).Length];

            // The ref arguments let the helper write straight into the fields and array slots.
            DeckEditUtil.SetIntParams(ref this.DeckNo, "deck_no");
            DeckEditUtil.SetIntParams(ref this.AssignmentInfo[(int)Assignment.Offence], "assign_offence");
            DeckEditUtil.SetIntParams(ref this.AssignmentInfo[(int)Assignment.Defense], "assign_defense");
            DeckEditUtil.SetIntParams(ref this.AssignmentInfo[(int)Assignment.Training], "assign_training");

            DeckEditUtil.SetParams(ref this.IsDisallowSameCard, "is_disallow_same_card");
            DeckEditUtil.SetParams(ref this.IsDisallowSameCharacter, "is_disallow_same_character");
            DeckEditUtil.SetParams(ref this.IsDisableTemplateList, "is_disable_template_list");
            DeckEditUtil.SetParams(ref this.IsDisableAuto, "is_disable_auto");
            DeckEditUtil.SetParams(ref this.IsDisableTemplateAssign, "is_disable_template_assign");
            DeckEditUtil.SetParams(ref this.IsDisableTemplateCopy, "is_disable_template_copy");
            DeckEditUtil.SetParams(ref this.IsDisableTemplateSwitch, "is_disable_template_switch");
            DeckEditUtil.SetParams(ref this.IsDisableSupportTemplateCopy, "is_disable_support_template_copy");
            DeckEditUtil.SetParams(ref this.IsDisableSupportTemplateSwitch, "is_disable_support_template_switch");
            DeckEditUtil.SetParams(ref this.IsDisableSwitchDeckType, "is_disable_switch_deck_type");
            DeckEditUtil.SetParams(ref this.IsInvisibleSwitchDeckType, "is_invisible_switch_deck_type");
            DeckEditUtil.SetParams(ref this.IsFirstSupportDeckEdit, "is_first_support_deck_edit");

            DeckEditUtil.SetIntParams(ref this.CharacterNum, "chara_num");
            DeckEditUtil.SetIntParams(ref this.VehicleNum, "vehicle_num");
            DeckEditUtil.SetIntParams(ref this.StackNum, "stack_num");
            DeckEditUtil.SetIntParams(ref this.CostMax, "cost_max");
            DeckEditUtil.SetIntParams(ref this.StackNumMax, "stack_num_max");
            DeckEditUtil.SetIntParams(ref this.CardNumMax, "card_num_max_restrict");
            DeckEditUtil.SetIntParams(ref this.SupportDeckSlotNum, "support_deck_slot_num");
            DeckEditUtil.SetIntParams(ref this.SupportAbilityListTitleCharacterNum, "support_ability_list_title_chara_num");

            DeckEditUtil.SetStringParams(ref this.InDeckText, "in_deck_text");
            DeckEditUtil.SetStringParams(ref this.InSupportDeckText, "in_support_deck_text");
            DeckEditUtil.SetStringParams(ref this.PilotText, "caution_pilot_text");
            DeckEditUtil.SetStringParams(ref this.PlacementRestrictText, "placement_restrict_text");
            DeckEditUtil.SetStringParams(ref this.TapText, "tap_text");
            DeckEditUtil.SetStringParams(ref this.DragText, "drag_text");

            SupportFilterTypeList = new List<DeckEditClassifyManager.FilterType>();
            // Reads support_filter1, support_filter2 and so on until the first missing number; a
            // gap ends the scan. Values outside 0 to 9 are skipped without stopping it. For
            // example, 2, then 12, then a missing third key gives a list of [2].
            for (int i = 1; ; i++)
            {
                string str = "support_filter" + i;
                if (DeckEditUtil.CheckKey(str))
                {
                    // Convert.ToInt32 accepts both numeric JSON values and numeric strings; a
                    // non-numeric string throws.
                    int val = Convert.ToInt32(this.VariableDic[str]);

                    if (!(val < 10 && val >= 0))
                        continue;

                    SupportFilterTypeList.Add((DeckEditClassifyManager.FilterType)val);
                }
                else
                {
                    break;
                }
            }
        }

        public int TranslateDeckNo(int index)
        {
            // An index past the table falls back to 100, the same as index 0. For example, 2 gives
            // 300 and 6 gives 100. A negative index is not caught and throws.
            if (index >= DeckNoArrays.Length)
                return 100;

            return DeckNoArrays[index];
        }

        /// <summary>
        /// No bounds check: an index outside 0 to 5 throws, already in the log line.
        /// </summary>
        public void SetDeckNo(int index)
        {
            Debug.Log("SET DECK NO " + index + " num : " + DeckNoArrays[index]);

            this.DeckNo = DeckNoArrays[index];
        }

        /// <summary>
        /// The value is stored without a range check; only UpdateAssignmentInfo filters it.
        /// </summary>
        public void SetAssignmentInfoTemp(int index, int deckNo)
        {
            // 1用ずらしているので0が入ったら通常
            AssignmentInfoTemp[index] = deckNo;
        }

        public void SetAssignmentInfo(int index, int deckNo)
        {
            // 1用ずらしているので0が入ったら通常
            AssignmentInfo[index] = deckNo;
        }

        /// <summary>
        /// Copies only staged values above 0, so 0 or a negative value keeps the current
        /// assignment. For example, temp {0,300,0} over {100,100,200} gives {100,300,200}. The temp
        /// array is not cleared.
        /// </summary>
        public void UpdateAssignmentInfo()
        {
            for (int i = 0; i < Enum.GetValues(typeof(Assignment)).Length; i++)
            {
                if (AssignmentInfoTemp[i] <= 0)
                    continue;

                AssignmentInfo[i] = AssignmentInfoTemp[i];
            }
        }

        /// <summary>
        /// True when the ratio is at most about 1.4333, the threshold plus 0.1. For example, a 1536
        /// by 2048 portrait screen gives about 1.333 and is true; 1080 by 1920 gives about 1.778
        /// and is false.
        /// </summary>
        public bool IsTablet()
        {
            return AspectRatio - 0.1 <= CardListThreshold;
        }
    }
}
