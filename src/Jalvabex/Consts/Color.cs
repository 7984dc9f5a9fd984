/*
 * Maps each Force.ForceType to its display colour, with Unknown fully transparent. The class's own
 * name hides UnityEngine.Color, so the engine type is fully qualified here.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvabex
{
    namespace Consts
    {
        public static class Color
        {
            private static readonly Dictionary<Force.ForceType, Color32> color32s = new Dictionary<Force.ForceType, Color32>()
            {
                { Force.ForceType.Unknown, UnityEngine.Color.clear },
                { Force.ForceType.Light, new Color32(0, 120, 190, 255) },
                { Force.ForceType.Dark, new Color32(165, 0, 0, 255) },
                { Force.ForceType.Neutral, new Color32(200, 200, 200, 255) },
            };

            /// <summary>
            /// Returns a new dictionary on each call, so callers cannot change the shared table.
            /// </summary>
            public static Dictionary<Force.ForceType, Color32> Color32s { get { return new Dictionary<Force.ForceType, Color32>(color32s); } }
        }
    }
}
