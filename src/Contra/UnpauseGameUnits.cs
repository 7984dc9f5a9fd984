/*
 * When the event starts, unpauses every unit listed in the inspector and skips empty entries.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Contra {
/*
##
## 指定したゲームオブジェクトのポーズ解除
##
*/
public class UnpauseGameUnits : UnitEventAttribute
{
    public GameUnit[] m_pausedGameUnits = new GameUnit[0];

    public override void OnEventStarted()
    {
        foreach (var target in m_pausedGameUnits) {
            if (null == target) continue;
            target.SetPause(false);
        }
    }
}
} // namespace Contra
