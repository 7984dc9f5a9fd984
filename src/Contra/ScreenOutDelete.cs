/*
 * When the event starts, marks every SpeederBike currently among the enemy units for deletion once
 * off screen. Other enemy types, and bikes spawned later, are untouched.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Contra {
/*
##
## 敵を画面外で消去
##
*/
public class ScreenOutDelete : UnitEventAttribute
{
    public override void OnEventStarted()
    {
        var common = ContraGameEngine.GetCommonWork();
        if (null == common) return;
      
        var enemies = common.UnitContainer.GetTypeList(ContraType.UNIT_TYPE.ENEMY);
        if (null == enemies) return;
      
        foreach (var enemy in enemies) {
            if (null == enemy  ) continue;
            if (enemy is SpeederBike) {
                SpeederBike bike = enemy as SpeederBike;
                bike.SetScreenOutDelete(true);
            }
        }
    }
}
} // namespace Contra
