/*
 * When the event starts, calls DisableNext on the level player reached through the game engine's
 * level flow.
 */
using UnityEngine;
using LORBERIA;

namespace Contra {
  public class DisableNextTrigger : UnitEventAttribute {
    public DisableNextTrigger() {

    }

    public override void OnEventStarted() {
      ContraGameEngine gameEngine0 = ContraGameEngine.GetInstance();
      GameLevelFlow gameFlow = gameEngine0.GetGameLevelFlow();
      LevelPlayer levelPlayer = gameFlow.GetLevelPlayer();
      levelPlayer.DisableNext();
    }
  }
} // end of namespace Contra
