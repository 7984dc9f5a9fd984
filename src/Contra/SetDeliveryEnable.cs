/*
 * When the event starts, passes the inspector flag to the player's SetDerivalyEnable; it does
 * nothing if there is no player.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Contra {
/*
##
## 空中に乗せるアクションの可否
##
*/
public class SetDeliveryEnable : UnitEventAttribute
{
    // インスペクター
    public bool m_deliveryEnable = false;

    public override void OnEventStarted()
    {
        Player player = GetPlayer();
        if (null == player) return;
        
        player.SetDerivalyEnable(m_deliveryEnable);
    }
}
} // namespace Contra
