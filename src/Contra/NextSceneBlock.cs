/*
 * When the event finishes, switches the level player to the current scene block's nextSceneBlock,
 * turns off the 3D area's player position filter, and places the player and camera at offsets from
 * the new block while keeping their own Z values.
 */
using LORBERIA;
using UnityEngine;

namespace Contra {
  public class NextSceneBlock : UnitEventAttribute {
    public Vector3 playerPosition = Vector3.zero;
    public Vector3 cameraPosition = Vector3.zero;

    public NextSceneBlock()
    {
    }

    public override void OnEventFinish()
    {
      ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
      Player player = ContraGameEngine.GetCommonWork().Player;
      Camera gameCamera = gameEngine.GetGameCamera();
      GameLevelFlow flow = gameEngine.GetGameLevelFlow();
      LevelPlayer levelPlayer = flow.GetLevelPlayer();
      SceneBlock currentBlock = levelPlayer.GetCurrentSceneBlock();
      SceneBlock nextBlock = currentBlock.nextSceneBlock;
      // With no next block, nothing changes.
      if (nextBlock != null) {

	// シーンブロックを移動
	levelPlayer.SwitchToSceneBlock(nextBlock);

	// プレイヤーとカメラの位置の微調整
	Player3DArea area = flow.GetNowPlayer3DArea();
	if (area != null) {
	  area.SetPlayerPositionFilterEnable(false);
	}

	Vector3 blockPosition = nextBlock.gameObject.transform.position;
	Vector3 playerPos = player.gameObject.transform.position;
	Vector3 cameraPos = gameCamera.gameObject.transform.position;
	float playerZ = playerPos.z;
	float cameraZ = cameraPos.z;

	// E.g. block at (100, 0, 0), playerPosition (2, 1, 0) and player Z 5 put the player at (102,
	// 1, 5).
	playerPos = blockPosition + playerPosition;
	playerPos.z = playerZ;

	cameraPos = blockPosition + cameraPosition;
	cameraPos.z = cameraZ;

	player.gameObject.transform.position = playerPos;
	gameCamera.transform.position = cameraPos;
	// Runs after the player has been placed at the new position.
	player.SetGroundPosition();
      }
    }
  }
} // end of namespace Contra
