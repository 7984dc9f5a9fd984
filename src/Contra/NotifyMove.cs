/*
 * Captures the game camera position when the event starts and, when it finishes, hands that saved
 * position and the camera to the level player's move notification for the DirectionalUnitEventBase
 * move direction.
 */
using UnityEngine;
using LORBERIA;

namespace Contra {
  public class NotifyMove : UnitEventAttribute {
    /// <summary>
    /// Holds the camera position from event start; it stays zero if the event finishes without
    /// OnEventStarted having run.
    /// </summary>
    private Vector3 cameraPosition = Vector3.zero;

    public override void OnEventStarted()
    {
      ContraGameEngine gameEngine = ContraGameEngine.GetInstance();
      cameraPosition = gameEngine.GetGameCamera().transform.position;
    }

    public override void OnEventFinish()
    {
      // 通知中は直前のシーンブロックにプレイヤーが存在するのでその参照から移動方向を調整する
      ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
      LevelPlayer levelPlayer = gameEngine.GetGameLevelFlow().GetLevelPlayer();
      DirectionalUnitEventBase dir = GetUnitMainObject().GetComponent<DirectionalUnitEventBase>();
      // Each direction maps to its own notification call; any other direction value notifies
      // nothing.
      switch(dir.m_moveDirection) {
      case DirectionalUnitEventBase.MoveDirection.Left:
	levelPlayer.NotifyMoveLeft(gameEngine.GetGameCamera(), cameraPosition);
	break;
      case DirectionalUnitEventBase.MoveDirection.Right:
	levelPlayer.NotifyMoveRight(gameEngine.GetGameCamera(), cameraPosition);
	break;
      case DirectionalUnitEventBase.MoveDirection.Up:
	levelPlayer.NotifyMoveUp(gameEngine.GetGameCamera(), cameraPosition);
	break;
      case DirectionalUnitEventBase.MoveDirection.Down:
	levelPlayer.NotifyMoveDown(gameEngine.GetGameCamera(), cameraPosition);
	break;
      }
    }
  }
}
