/*
 * Holds a unit back until another unit event starts. Start hides StormTrooper and GrenadeTrooper
 * units through ControlHide and pauses any other GameUnit. HandleMessage undoes this, calling
 * ControlEnd or unpausing, when m_waitEvent sends "started".
 */
using UnityEngine;
using UnityEngine.UI;

namespace Contra {
/*
##
##  別のＵＮＩＴＥＶＥＮＴを制御する
##
*/
public class WaitEventController : UnitEventController<UnitEvent>
{
    // インスペクター
    public UnitEvent m_waitEvent;
    
    void Start()
    {
        // Without a wait event the unit is left running.
        if (null == m_waitEvent) return;
                
        var gameObj = GetUnitMainObject();

        var gameUnit = gameObj.GetComponent<GameUnit>();
        if (gameUnit is StormTrooper) {
            StormTrooper trooper = gameUnit as StormTrooper;
            trooper.ControlHide();
        } else if (gameUnit is GrenadeTrooper) {
            GrenadeTrooper trooper = gameUnit as GrenadeTrooper;
            trooper.ControlHide();
        }
        else {
            gameUnit.SetPause(true);
        }
    }
    
    public override bool HandleMessage(string message, UnitEvent sender)
    {
        if (null == m_waitEvent) return true;
        
        // Messages from other events, and other messages from this one, are ignored; the method
        // returns true either way.
        if (sender == m_waitEvent && message == "started") {
            var gameObj = GetUnitMainObject();

            var gameUnit = gameObj.GetComponent<GameUnit>();
            if (gameUnit is StormTrooper) {
                StormTrooper trooper = gameUnit as StormTrooper;
                trooper.ControlEnd();
            } else if (gameUnit is GrenadeTrooper) {
                GrenadeTrooper trooper = gameUnit as GrenadeTrooper;
                trooper.ControlEnd();
            }
            else {
                gameUnit.SetPause(false);
            }
        }
        return true;
    }
}
} // namespace contra
