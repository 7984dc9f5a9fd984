/*
 * Maps each force type to a display colour and hands callers a copy of that map; because this
 * class is itself named Color, Unity's colour types are written out in full as UnityEngine.Color.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JALVABEX.Const {
    /// <summary>
    /// 属性の色に関する静的フィールド
    /// </summary>
    public static class Color {
        /// <summary>
        /// 属性の色クラスのUnity.Color32構造体と属性のディクショナリ
        /// </summary>
        /// <note>
        /// Unity.Color32構造体を使って色を定義するディクショナリです。
        /// 属性が増えた時は色の定義を更に増やして下さい。
        /// </note>
        public static readonly Dictionary<Force.ForceType ,UnityEngine.Color32> color32s
            = new Dictionary<Force.ForceType, UnityEngine.Color32>()
		{
            { Force.ForceType.Unknown,  UnityEngine.Color.clear },
			{ Force.ForceType.Light,    new UnityEngine.Color32(0  , 120, 190,255) },
			{ Force.ForceType.Dark,     new UnityEngine.Color32(165,   0,   0,255) },
            { Force.ForceType.Neutral,  new UnityEngine.Color32(200, 200, 200,255) },
		};

        /// <summary>
        /// 参照渡しを防ぐ為にディクショナリをコピーしてから値を渡す
        /// </summary>
        /// <returns>属性の色クラスのUnity.Color32構造体と属性のディクショナリ</returns>
        public static Dictionary <Force.ForceType ,UnityEngine.Color32 > Color32s
        {
          get
          {
             // The copy holds Color32 structs by value, so changing an entry in it never alters
             // color32s; Unknown maps to fully transparent clear.
             return new Dictionary <Force.ForceType, UnityEngine.Color32 >(color32s); 
          }
        }
    }
}
