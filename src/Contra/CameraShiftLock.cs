/*
 * Turns the level player's camera shift lock on when the event starts and off when it finishes,
 * each step gated by its own flag, so one event can set the lock and another can clear it.
 */
using UnityEngine;

namespace Contra {
  public class CameraShiftLock : UnitEventAttribute
  {
    public bool startLock = true;
    public bool finishUnlock = true;

    public override void OnEventStarted()
    {
      if (startLock) {
	ContraGameEngine gameEngine = ContraGameEngine.GetInstance();
	LORBERIA.LevelPlayer levelPlayer = gameEngine.GetGameLevelFlow().GetLevelPlayer();
	levelPlayer.SetCameraShiftLock(true);
      }
    }

    public override void OnEventFinish()
    {
      if (finishUnlock) {
	ContraGameEngine gameEngine = ContraGameEngine.GetInstance();
	LORBERIA.LevelPlayer levelPlayer = gameEngine.GetGameLevelFlow().GetLevelPlayer();
	levelPlayer.SetCameraShiftLock(false);
      }
    }
  }
}
