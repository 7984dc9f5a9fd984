/*
 * Starts only while a living player exists, and on start switches the player to its clear control,
 * stops the game timer and disables the control UI.
 */
using UnityEngine;

namespace Contra
{
  public class PlayerClear : UnitEventAttribute
  {
    public override bool CheckStart()
    {
      Player player = ContraGameEngine.GetCommonWork().Player;

      if (player == null)
	return false;

      if (player.IsDead())
	return false;

      return true;
    }

    public override void OnEventStarted()
    {
      Player player = ContraGameEngine.GetCommonWork().Player;

      // The checks are repeated here, so nothing happens if the player is missing or dead when the
      // event starts.
      if (player == null)
	return;

      if (player.IsDead())
	return;

      player.ControlClear();

      var commonWork = ContraGameEngine.GetCommonWork();
      commonWork.GameTimer.StopTimer();

      var gameEngine = ContraGameEngine.GetInstance();
      ContraUIController ui = gameEngine.GetUIController();
      ui.DisableControlUI();
    }
  }
}
