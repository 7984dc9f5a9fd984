/*
 * Static readers over the shared VariableDic; a null dictionary behaves like a dictionary missing
 * every key. The Set*Params helpers overwrite the ref only when CheckKey passes, and the numeric
 * ones also need the value to parse. The race helpers treat a long as 64 flags, where bit i is
 * race index i.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.UI;

namespace Jalvabex.DeckEdit
{
    /// <summary>
    /// デッキ編集の共通処理: シーン変数の読み出し、SE再生、種族ビットの変換。
    /// VariableDic と ImageDic は DeckEditParams.Initialize が設定する。
    /// </summary>
    public static class DeckEditUtil
    {
        /// <summary>
        /// Until they are set, CheckKey is false for every key, so every flag reads false and every
        /// Set*Params call leaves its param alone. ImageDic is not read in this class.
        /// </summary>
        public static IDictionary VariableDic;     // 変数連想配列
        public static IDictionary ImageDic;        // 画像URL連想配列

        /// <summary>
        /// キーがあり値が null でなければ true
        /// </summary>
        public static bool CheckKey(string key)
        {
            return VariableDic != null && VariableDic.Contains(key) && VariableDic[key] != null;
        }

        /// <summary>
        /// キーがあり値が空文字でなければ true
        /// </summary>
        public static bool CheckKeyNotEmpty(string key)
        {
            // A value whose text is empty, such as "", fails here even though CheckKey accepts it.
            return CheckKey(key) && !string.IsNullOrEmpty(VariableDic[key].ToString());
        }

        /// <summary>
        /// フラグ値の取得: true、"1"、"true" が真。キーが無ければ false
        /// </summary>
        public static bool GetKey(string key)
        {
            if (!CheckKey(key))
            {
                return false;
            }

            var value = VariableDic[key];
            // A boxed bool is used as it is; any other value is judged by its text.
            if (value is bool)
            {
                return (bool)value;
            }

            string str = value.ToString();
            // "True", "TRUE" and "1" (including an int 1) give true; "0", "2" or "yes" give false.
            return str == "1" || str.ToLowerInvariant() == "true";
        }

        // 以下の Set*Params はキーが無い、または値が読めないときは param をそのままにする

        public static void SetParams(ref bool param, string key)
        {
            if (CheckKey(key))
            {
                // Any non-null value is written, so text that is not a flag, such as "yes", sets
                // param to false.
                param = GetKey(key);
            }
        }

        public static void SetStringParams(ref string param, string key)
        {
            if (CheckKey(key))
            {
                // CheckKey lets an empty value through, so "" overwrites param.
                param = VariableDic[key].ToString();
            }
        }

        /// <summary>
        /// Text に文字列をセットする。プレハブで未割り当ての Text (null) は飛ばす
        /// </summary>
        public static void SetStringParams(ref Text param, string key)
        {
            if (param != null && CheckKey(key))
            {
                param.text = VariableDic[key].ToString();
            }
        }

        public static void SetIntParams(ref int param, string key)
        {
            int result;
            // Invariant integer parsing accepts a sign and surrounding spaces (" -5 " gives -5).
            // "1.0", "1,000" or a value past int range fail, and param keeps its old value.
            if (CheckKey(key) && int.TryParse(VariableDic[key].ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                param = result;
            }
        }

        public static void SetLongParams(ref long param, string key)
        {
            long result;
            if (CheckKey(key) && long.TryParse(VariableDic[key].ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                param = result;
            }
        }

        public static void SetFloatParams(ref float param, string key)
        {
            double result;
            // Formatting with the invariant culture keeps a boxed double's decimal point as ".".
            // "1.5" becomes 1.5f, "1,5" fails, and a double beyond float range becomes infinity in
            // the cast.
            if (CheckKey(key) && double.TryParse(System.Convert.ToString(VariableDic[key], CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                param = (float)result;
            }
        }

        /// <summary>
        /// SE再生
        /// </summary>
        public static void Play(string label)
        {
            USnd.AudioManager.Play(label);
        }

        #region Race

        /// <summary>
        /// 立っている種族ビットの番号 (下位ビットから)。0x11 なら 0 と 4
        /// </summary>
        public static List<int> GetRaceBitNum(long race)
        {
            var list = new List<int>();
            // Checks all 64 bits, including the sign bit, so a negative race lists 63. The list
            // comes out ascending; 0x6 gives [1, 2].
            for (int i = 0; i < 64; i++)
            {
                if (IsContainRaceIndex(race, i))
                {
                    list.Add(i);
                }
            }
            return list;
        }

        /// <summary>
        /// 種族ビットを画像の番号の並びに (番号はビットの位置)
        /// </summary>
        public static List<int> RaceToIndexList(long race)
        {
            return GetRaceBitNum(race);
        }

        /// <summary>
        /// 種族一つの画像の番号 (最下位のビットの位置)。種族なしは -1
        /// </summary>
        public static int RaceToIndex(long race)
        {
            var list = GetRaceBitNum(race);
            // The list is ascending, so this is the lowest set bit: 0x6 gives 1, and 0 gives -1.
            return list.Count > 0 ? list[0] : -1;
        }

        /// <summary>
        /// 立っている種族ビットの数
        /// </summary>
        public static int GetRaceCount(long race)
        {
            return GetRaceBitNum(race).Count;
        }

        /// <summary>
        /// 二つの種族に共通のビットがあるか
        /// </summary>
        public static bool IsContainRace(long race, long target)
        {
            // 0x3 and 0x6 share bit 1, so that pair is true; a race of 0 never matches.
            return (race & target) != 0;
        }

        /// <summary>
        /// 種族の index 番目のビットが立っているか
        /// </summary>
        public static bool IsContainRaceIndex(long race, int index)
        {
            // The range check matters because C# masks a long's shift count to six bits; without
            // it, index 64 would test bit 0.
            return index >= 0 && index < 64 && (race & (1L << index)) != 0;
        }

        #endregion
    }
}
