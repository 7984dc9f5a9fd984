/*
 * Resumes the shared in-game timer through the common work object when the event starts.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Contra {
/*
##
## ゲーム内経過時間カウント再開
##
*/
public class StartGameTimer : UnitEventAttribute
{
    public override void OnEventStarted()
    {
        CommonWork work = ContraGameEngine.GetCommonWork();
        work.GameTimer.StartTimer();
    }
}
} // namespace Contra
