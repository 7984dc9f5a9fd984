/*
 * Maps 2D screen positions into a normalized pseudo-3D space between a player plane and a
 * background wall plane, and tests hits in that space. When first needed, InitArea fetches both
 * planes from the current level flow, stores the difference between their rects and takes the
 * starting Z from the base plane. Until both planes exist, every lookup tries again and the rect
 * queries return an empty Rect. GetNowAreaRect interpolates the player rect toward the wall rect
 * by posRatioZ and caches the result behind the dirty flag, which UpdatePositionZ and Initialize
 * set. GetPosition and GetPosition2D convert between screen coordinates and ratios within that
 * rect, and ExecuteCollision and GetTargetDistance build on them.
 */
using UnityEngine;
using System.Collections.Generic;
using LORBERIA;

namespace Contra {
  /// <summary>
  /// レーン表示に使用する情報
  /// 3Dの疑似 奥行き処理
  /// </summary>
  public class Info3D : SystemBase {
    private Player3DArea player3DArea;
    private BackgroundWall3DArea backgroundWall3DArea;
    /// <summary>
    /// Also the interpolation weight for the current rect: 0 gives the player rect and 1 the wall
    /// rect. InitArea overwrites it with the base area's Z on its first successful lookup.
    /// </summary>
    private float posRatioZ; // 0.0～1.0でプレイヤーから奥側のエリア
    private bool isInitialize;

    public enum AREA {
      FORWARD, // 近い
      BACKWARD, // 遠い
    }
    /// <summary>
    /// BACKWARD, which is also the fallback for any other value, makes the player area the base and
    /// the wall the target. FORWARD swaps the two.
    /// </summary>
    private AREA baseAreaFlag = AREA.BACKWARD;

    private Rect nowAreaRect = new Rect();
    /// <summary>
    /// Wall rect minus player rect, field by field. It is set in InitArea, so GetNowAreaRect only
    /// needs one multiply-add per field.
    /// </summary>
    private Rect rectSub = new Rect();
    /// <summary>
    /// True when nowAreaRect must be rebuilt. It starts true, so the first query computes the rect.
    /// </summary>
    private bool dirty = true;

    public Info3D() {
    }

    /// <summary>
    /// Resets the init flag and the rect cache, so the area lookup runs again on the next query and
    /// can pick up the areas of a new level.
    /// </summary>
    public void Initialize(AREA baseArea) {
      // The flag picks the starting Z at the next InitArea, and the base and target roles at every
      // later GetBaseArea or GetTargetArea call.
      this.baseAreaFlag = baseArea;
      this.isInitialize = false;
      this.dirty = true;
    }

    /// <summary>
    /// Differences within 0.0001 are ignored. A value set before the first successful InitArea is
    /// replaced there by the base area's Z.
    /// </summary>
    public void UpdatePositionZ(float z) {
      // 数値に変化がなければ再演算しない
      if (Math2D.IsFlaotEqual(this.posRatioZ, z, 0.0001f)) {
        return;
      }
      this.posRatioZ = z;
      this.dirty = true;
    }
    public float GetPositionZ() {
      return this.posRatioZ;
    }

    // posは2D座標
    // 戻り値は3Dのエリア線形補間率
    public Vector3 GetPosition(Vector3 pos) {
      Rect rect = this.GetNowAreaRect();
      // Example: with a current rect of xMin 1 and width 8, pos.x 5 gives (5 - 1) / 8 = 0.5. The
      // returned Z is the current ratio, not pos.z.
      return new Vector3((pos.x - rect.xMin) / rect.size.x, (pos.y - rect.yMin) / rect.size.y, this.posRatioZ);
    }
    // posRatioは3Dユニバーサルスペース線形補間率
    public Vector2 GetPosition2D(Vector3 pos3D) {
      Rect rect = this.GetNowAreaRect();
      // Inverse of GetPosition against the same current rect; pos3D.z is not used.
      return new Vector2(rect.xMin + pos3D.x * rect.size.x, rect.yMin + pos3D.y * rect.size.y);
    }

    // 始点から終点のディスタンスを答える
    public float GetTargetDistance(Vector3 startPos, Vector3 targetPos) {
      Rect rect = this.GetNowAreaRect();
      // The start is measured in the current rect but the target in the target area's own rect, so
      // each point is normalized to its own plane. Example: start X ratio 0.2, target X ratio 0.5,
      // equal Y, target Z 1 and current Z 0 give sqrt(0.09 + 1) ≈ 1.04 in ratio units.
      float baseX = (startPos.x - rect.xMin) / rect.size.x;
      float baseY = (startPos.y - rect.yMin) / rect.size.y;
      Area targetArea = this.GetTargetArea();
      Rect targetRect = targetArea.GetAreaRect();
      float trgX = (targetPos.x - targetRect.xMin) / targetRect.size.x;
      float trgY = (targetPos.y - targetRect.yMin) / targetRect.size.y;
      var dif = new Vector3(trgX - baseX, trgY - baseY, targetArea.GetPositionZ() - this.posRatioZ);
      return dif.magnitude;
    }

    // 基準平面のRectを答える
    public Rect GetPlayerAreaRect() {
      this.InitArea();
      if (!this.IsInitialized()) {
        return new Rect(0, 0, 0, 0);
      }
      return this.player3DArea.GetAreaRect();
    }

    // 基準と対象のZを均等化した2D座標上で対象の平面のRectを答える
    public Rect GetBackgroundWallAreaRect() {
      this.InitArea();
      if (!this.IsInitialized()) {
        return new Rect(0, 0, 0, 0);
      }
      return this.backgroundWall3DArea.GetAreaRect();
    }

    public Area GetBaseArea() {
      this.InitArea();
      // Can return null when the level flow had no area to give, because the result is not checked
      // against initialization.
      Area baseArea = null;
      switch (this.baseAreaFlag) {
        case AREA.BACKWARD:
        default:
          baseArea = this.player3DArea;
          break;
        case AREA.FORWARD:
          baseArea = this.backgroundWall3DArea;
          break;
      }
      return baseArea;
    }
    public Area GetTargetArea() {
      this.InitArea();
      Area targetArea = null;
      switch (this.baseAreaFlag) {
        case AREA.BACKWARD:
        default:
          targetArea = this.backgroundWall3DArea;
          break;
        case AREA.FORWARD:
          targetArea = this.player3DArea;
          break;
      }
      return targetArea;
    }
    public AREA GetBaseAreaFlag() {
      return this.baseAreaFlag;
    }

    // 2D座標上で現在の平面のRectを答える
    public Rect GetNowAreaRect() {
      if (!this.dirty) {
        return this.nowAreaRect;
      }

      this.InitArea();
      if (!this.IsInitialized()) {
        // dirty stays true on this path, so the next call tries again.
        return new Rect(0, 0, 0, 0);
      }

      // Example: player rect (0, 0, 10, 6) and wall rect (2, 1, 6, 4) give rectSub (2, 1, -4, -2).
      // At posRatioZ 0.5 the current rect is (1, 0.5, 8, 5).
      Rect playerAreaRect = this.player3DArea.GetAreaRect();

      // Zが0.0～1.0の線形補間ならば
      this.nowAreaRect = new Rect(playerAreaRect.xMin + this.rectSub.xMin * this.posRatioZ, playerAreaRect.yMin + this.rectSub.yMin * this.posRatioZ, playerAreaRect.width + this.rectSub.width * this.posRatioZ, playerAreaRect.height + this.rectSub.height * this.posRatioZ);

      this.dirty = false;
      return this.nowAreaRect;
    }

    // 衝突はいまのところXYのみで判定する
    public bool ExecuteCollision(BodyCollision body, List<DamageCollision> damageList, Rect baseAreaRect, float volumeZ = 0.1f) {
      // 標準点位置より距離
      Vector3 pos = this.GetPosition(body.GetComponent<Collider2D>().bounds.center);
      // 平面上のスケール比率
      Rect areaRect = this.GetNowAreaRect();
      float baseScaleX = areaRect.width / baseAreaRect.width;
      float baseScaleY = areaRect.height / baseAreaRect.height;
      // body占有比率
      float sizeX = body.GetComponent<Collider2D>().bounds.size.x * baseScaleX / areaRect.width / 2.0f;
      float sizeY = body.GetComponent<Collider2D>().bounds.size.y * baseScaleY / areaRect.height / 2.0f;
      // 範囲
      float xMin = pos.x - sizeX;
      float xMax = pos.x + sizeX;
      float yMin = pos.y - sizeY;
      float yMax = pos.y + sizeY;
      foreach (DamageCollision damage in damageList) {
        // ZのBodyとの差 Distance
        var damagePos = damage.GetPositionRatio3D();
        var distZ = Mathf.Abs(damagePos.z - pos.z);
        // Damage farther than volumeZ in Z (default 0.1) is skipped before any XY work.
        if (distZ >= volumeZ) {
          continue;
        }

        // The comparisons are strict, so a damage point lying exactly on the box edge is skipped.
        if (xMin >= damagePos.x || damagePos.x >= xMax || yMin >= damagePos.y || damagePos.y >= yMax) {
          continue;
        }

        // The precise collider test runs only on candidates that pass both coarse filters. The
        // first hit notifies both sides and ends the scan, so each call reports at most one
        // damage.
        if (damage.IsCollision(body.GetComponent<Collider2D>())) {
          damage.HitCollision(body.GetComponent<Collider2D>());
          body.HitCollision(damage.GetComponent<Collider2D>());
          return true;
        }
      }
      return false;
    }
    private void InitArea() {
      if (this.IsInitialized() || this.isInitialize) {
        return;
      }

      var level = ContraGameEngine.GetInstance().GetGameLevelFlow();
      this.player3DArea = level.GetNowPlayer3DArea();
      this.backgroundWall3DArea = level.GetNowBackgroundWall3DArea();

      // Without both areas the flag stays false and every later query repeats this lookup. The
      // fields may still hold the partial result.
      if (this.player3DArea == null || this.backgroundWall3DArea == null) {
        return;
      }

      Rect playerAreaRect = this.player3DArea.GetAreaRect();
      Rect wallAreaRect = this.backgroundWall3DArea.GetAreaRect();
      this.rectSub = new Rect(wallAreaRect.xMin - playerAreaRect.xMin, wallAreaRect.yMin - playerAreaRect.yMin, wallAreaRect.width - playerAreaRect.width, wallAreaRect.height - playerAreaRect.height);

      switch (this.baseAreaFlag) {
        case AREA.BACKWARD:
        default:
          this.posRatioZ = this.player3DArea.GetPositionZ();
          break;
        case AREA.FORWARD:
          this.posRatioZ = this.backgroundWall3DArea.GetPositionZ();
          break;
      }

      // Forces GetNowAreaRect to rebuild with the new rectSub and Z.
      this.dirty = true;
      this.isInitialize = true;
    }

    private bool IsInitialized() {
      return this.isInitialize;
    }

  }
}
