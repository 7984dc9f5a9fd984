/*
 * When the event finishes, asks the level player to apply smoothing to the game camera with a
 * value of 0.5.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Contra {
/*
##
## カメラにスムージングを開始させる
##
*/
public class SmoothCamera : UnitEventAttribute
{
    public override void OnEventFinish()
    {
        var engine = ContraGameEngine.GetInstance();
        var player = engine.GetGameLevelFlow().GetLevelPlayer();
        player.SetCameraSmooth(engine.GetGameCamera(), 0.5f);
    }
}
} // contra
