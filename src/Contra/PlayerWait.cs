/*
 * Freezes the player once one exists, turning off control and shooting, hiding the control UI and
 * stopping and resetting the game timer; when the event finishes it turns them back on and
 * restarts the timer.
 */
using UnityEngine;

namespace Contra {
  public class PlayerWait : UnitEventAttribute {
    /// <summary>
    /// Set only after the freeze ran, so finishing restores nothing if no player was ever found.
    /// </summary>
    private bool isDisabled = false;

    public override void OnEventUpdate()
    {
      if (isDisabled) {
	return;
      }

      Player player = ContraGameEngine.GetCommonWork().Player;
      if (player == null)
	return;

      isDisabled = true;
      player.SetControlEnable(false);
      player.SetShotEnable(false);
      ContraUIController ui = ContraGameEngine.GetInstance().GetUIController();
      ui.DisableControlUI();
      var commonWork = ContraGameEngine.GetCommonWork();
      commonWork.GameTimer.StopTimer();
      commonWork.GameTimer.ResetTimer();
    }

    public override void OnEventFinish()
    {
      if (!isDisabled) {
	return;
      }
      Player player = ContraGameEngine.GetCommonWork().Player;
      if (player == null)
	return;

      player.SetControlEnable(true);
      player.SetShotEnable(true);
      ContraUIController ui = ContraGameEngine.GetInstance().GetUIController();
      ui.EnableControlUI();
      var commonWork = ContraGameEngine.GetCommonWork();
      commonWork.GameTimer.StartTimer();
    }
  }
}
