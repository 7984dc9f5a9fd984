using Jalvabex.MapBase;

namespace Jalvabex.GalacticOperations
{
    /// <summary>
    /// ギャラクティック・オペレーションズ用 背景クラス
    /// </summary>
    public class GOBackground : MapBackground<GOManager>
    {
    }
}
