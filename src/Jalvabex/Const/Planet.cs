/*
 * Maps planet types to background image resource paths and returns a fresh copy of the map on each
 * read, so callers can change their copy without touching the shared table.
 */
using System.Collections.Generic;

namespace JALVABEX.Const {
    /// <summary>
    /// 惑星の画像に関する静的フィールド
    /// </summary>
    public static class Planet {
        /// <summary>
        /// 惑星の画像へのファイルパスのディクショナリ
        /// </summary>
        /// <note>
        /// 画像等のリソースのファイルパスを定義するディクショナリです。
        /// リソースを追加した時は惑星の画像のファイルパスを定義して下さい。
        /// </note>
        private static readonly Dictionary <PlanetType, string> texturePath 
            = new Dictionary<PlanetType, string>()
		{
             { PlanetType.Undefined, string.Empty },
			 { PlanetType.Tatooine,  "2DImage/Battle/Background/BattleBg001" },
			 { PlanetType.Endor,     "2DImage/Battle/Background/BattleBg002" },
			 { PlanetType.Naboo,     "2DImage/Battle/Background/BattleBg003" },
			 { PlanetType.Kamino,    "2DImage/Battle/Background/BattleBg004" },
			 { PlanetType.Geonosis,  "2DImage/Battle/Background/BattleBg005" },
			 { PlanetType.Mustafar,  "2DImage/Battle/Background/BattleBg006" },
			 { PlanetType.DeathStar, "2DImage/Battle/Background/BattleBg007" },
			 { PlanetType.Felucia,   "2DImage/Battle/Background/BattleBg011" }
		};

        /// <summary>
        /// 参照渡しを防ぐ為にディクショナリをコピーしてから値を渡す
        /// </summary>
        /// <returns>Main/Common/Const/Planet#texturePath</returns>
        public static Dictionary <PlanetType ,string >TexturePath
        {
          get
          {
             // Each read allocates a new dictionary; Undefined maps to an empty string, and paths
             // do not follow enum order, as Felucia maps to BattleBg011.
             return new Dictionary <PlanetType, string >(texturePath); 
          }
        }

        /// <summary>
        /// Only nine of these fifteen values have an entry; Hoth, CloudCity, Coruscant, Kashyyyk,
        /// Mygeeto and Utapau are absent, so indexing TexturePath with them throws
        /// KeyNotFoundException.
        /// </summary>
        public enum PlanetType
        {
            Undefined, Tatooine,  Endor   , Naboo   , Kamino,
            Geonosis , Mustafar , DeathStar, Hoth   , CloudCity,
            Coruscant, Felucia  , Kashyyyk , Mygeeto, Utapau  
        }
    }
}
