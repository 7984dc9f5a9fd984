/*
 * Pauses the shared in-game timer through the common work object when the event starts.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Contra {
/*
##
## ゲーム内経過時間カウント休止
##
*/
public class StopGameTimer : UnitEventAttribute
{
    public override void OnEventStarted()
    {
        CommonWork work = ContraGameEngine.GetCommonWork();
        work.GameTimer.StopTimer();
    }
}
} // namespace Contra
