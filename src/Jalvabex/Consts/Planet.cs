/*
 * Lists the battle planets and the Resources path of each one's background texture. TexturePath
 * hands out a copy of the path table.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvabex
{
    namespace Consts
    {
        public static class Planet
        {
            public enum PlanetType
            {
                Undefined,
                Tatooine,
                Endor,
                Naboo,
                Kamino,
                Geonosis,
                Mustafar,
                DeathStar,
                Hoth,
                CloudCity,
                Coruscant,
                Felucia,
                Kashyyyk,
                Mygeeto,
                Utapau,
            }

            /// <summary>
            /// Nine of the fifteen PlanetType values have an entry, and Undefined maps to an empty
            /// path. Looking up Hoth, CloudCity, Coruscant, Kashyyyk, Mygeeto or Utapau with the
            /// indexer throws KeyNotFoundException; TryGetValue avoids this.
            /// </summary>
            private static readonly Dictionary<PlanetType, string> texturePath = new Dictionary<PlanetType, string>()
            {
                { PlanetType.Undefined, string.Empty },
                { PlanetType.Tatooine, "2DImage/Battle/Background/BattleBg001" },
                { PlanetType.Endor, "2DImage/Battle/Background/BattleBg002" },
                { PlanetType.Naboo, "2DImage/Battle/Background/BattleBg003" },
                { PlanetType.Kamino, "2DImage/Battle/Background/BattleBg004" },
                { PlanetType.Geonosis, "2DImage/Battle/Background/BattleBg005" },
                { PlanetType.Mustafar, "2DImage/Battle/Background/BattleBg006" },
                { PlanetType.DeathStar, "2DImage/Battle/Background/BattleBg007" },
                { PlanetType.Felucia, "2DImage/Battle/Background/BattleBg011" },
            };

            /// <summary>
            /// Returns a new dictionary on each call, so changes made by callers never reach the
            /// table.
            /// </summary>
            public static Dictionary<PlanetType, string> TexturePath { get { return new Dictionary<PlanetType, string>(texturePath); } }
        }
    }
}
