/*
 * When the event finishes, this asks the current level player to advance with Next(false).
 */
using UnityEngine;

namespace Contra
{
    /// <summary>
    /// UnitEventAttribute派生クラス：次のルートに遷移
    /// </summary>
    public class ActivateNext : UnitEventAttribute
    {
        public override void OnEventFinish()
        {
            LORBERIA.LevelPlayer flow = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelPlayer();
            flow.Next(false);
        }
    }
}
