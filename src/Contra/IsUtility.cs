/*
 * Static checks that read shared game state through ContraGameEngine's common work: grenade
 * proximity, which side of a facing the player is on, camera visibility and unit type. The player
 * and camera checks return false when that object is missing.
 */
using UnityEngine;
using System.Collections.Generic;
using LORBERIA;

namespace Contra {
  /// <summary>
  /// Bool関数のベースクラス
  /// </summary>
  public class IsUtility : SystemBase {

    public IsUtility() {
    }

    /// <summary>
    /// 対象の地点周辺にグレネードがあるかを判定
    /// </summary>
    /// <param name="targetPos"></param>
    /// <param name="distance"></param>
    /// <returns></returns>
    public static bool IsOtherGrenade(Vector3 targetPos, float distance) {
      var unitContainer = Contra.ContraGameEngine.GetCommonWork().UnitContainer;

      // ユニットリストからグレネードを取得して、範囲内に爆弾を配置していないか判定
      IList<GameUnit> bulletList = unitContainer.GetTypeList(ContraType.UNIT_TYPE.BULLET);
      // Only Grenade and Grenade3D units count, and they are compared by their target positions,
      // not their current ones. The distance test is inclusive.
      foreach (var unit in bulletList) {
        Vector3 targetGred = Vector3.zero;
        if (unit is Grenade) {
          var work = (Grenade)unit;
          targetGred = work.GetTargetPos();
        } else if (unit is Grenade3D) {
          var work = (Grenade3D)unit;
          targetGred = work.GetTargetPos();
        } else {
          continue;
        }

        float magnitudeMin = Math2D.Magnitude(targetPos - targetGred);
        if (magnitudeMin <= distance) {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// キャラクタの向きを基準にしたターゲットの位置判定
    /// </summary>
    public static bool IsCharacterDirPlayer(Vector3 objPos, Vector3 caharaDir) {
      var player = Contra.ContraGameEngine.GetCommonWork().Player;
      if (player == null) {
        return false;
      }

      // Only the sign of X matters: with a negative facing X, the player must be to the left. A
      // zero X on either vector gives false.
      Vector3 getTargetDir = player.transform.position - objPos;

      // 左がアクティブ
      if (caharaDir.x < 0 && getTargetDir.x < 0) {
        return true;

        // 右がアクティブ
      } else if (caharaDir.x > 0 && getTargetDir.x > 0) {
        return true;
      }

      return false;
    }

    // カメラビュー矩形内にオブジェクトが存在しているかを判定
    public static bool IsActiveArea(Camera cam, GameObject obj) {
      if (cam == null) {
        return false;
      }

      Vector3 posV = cam.WorldToViewportPoint(obj.transform.position);
      // X gets a 0.1 margin beyond each side of the viewport. Y gets none and excludes the edges,
      // and depth is not checked.
      if (-0.1f < posV.x && posV.x < 1.1f && 0.0f < posV.y && posV.y < 1.0f) {
        return true;
      }

      return false;
    }

    // 親ユニットが敵ユニットかどうか判定する
    public static bool IsEnemyUnitType(ContraType.UNIT_TYPE type) {
      return type == ContraType.UNIT_TYPE.ENEMY ? true : false;
    }

  }
}
