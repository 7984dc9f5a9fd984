/*
 * Gives the direction and angle from a core object toward a target object, optionally snapped to
 * one of a fixed number of equal angle sectors. SetDivideAngleNum sets the sector size and a limit
 * angle at construction. GetDir and GetAngle recompute through UpdateDir on each call.
 * GetDirectDir returns the raw normalized direction without snapping and without touching the
 * stored fields.
 */
using UnityEngine;
using LORBERIA;

namespace Contra {
  public class TargetDirection : SystemBase {

    private GameObject m_coreObject = null;
    private GameObject m_targetObject = null;

    // コアからターゲットへのAngle
    private float m_angle = 0.0f;
    /// <summary>
    /// Sector size: A_PI_2 divided by the divide count, or A_PI_2 itself when the count is 0.
    /// </summary>
    private float m_angleParts = 0.0f;
    // m_dirとm_angleが変更されない範囲
    private float m_angleLimit = 0.0f;

    // 何分割か 0:制限なし
    private int m_divideAngleNum = 0;

    Vector3 m_corePosition = Vector3.zero;   // 座標位置計算最適化用
    Vector3 m_targetPosition = Vector3.zero; // 座標位置計算最適化用

    Vector3 m_dir = Vector3.zero;

    public TargetDirection(GameObject core, GameObject target, int divideAngleNum = 0) {
      m_coreObject = core;
      m_targetObject = target;

      SetDivideAngleNum(divideAngleNum);
    }

    public TargetDirection(int divideAngleNum = 0) {
      SetDivideAngleNum(divideAngleNum);
    }

    /// <summary>
    /// Null is ignored, so once an object is set it cannot be cleared through these setters.
    /// </summary>
    public void SetCoreObject(GameObject obj) {
      if (obj == null) {
        return;
      }
      m_coreObject = obj;
    }
    public void SetTargetObject(GameObject obj) {
      if (obj == null) {
        return;
      }
      m_targetObject = obj;
    }


    /// <summary>
    /// 対象への強制Dirを取得 無規定
    /// </summary>
    public Vector3 GetDir() {
      UpdateDir();
      return m_dir;
    }

    /// <summary>
    /// 対象への強制Angleを取得 無規定
    /// </summary>
    public float GetAngle() {
      UpdateDir();
      return m_angle;
    }

    /// <summary>
    /// 対象への単純方向を取得
    /// </summary>
    public Vector3 GetDirectDir() {
      // Returns a zero vector when either object is missing, whereas GetDir falls back to
      // Vector3.right.
      if (m_coreObject == null || m_targetObject == null) {
        return Vector3.zero;
      }

      return Math2D.Normalized(m_targetObject.transform.position, m_coreObject.transform.position);
    }

    /// <summary>
    /// GetDirが更新するAngleが変わる範囲
    /// </summary>
    public float GetAngleLimit() {
      return m_angleLimit;
    }

    /// <summary>
    /// 本更新
    /// </summary>
    // ・移動方向が変わっていたら
    // ・4方向(正規化)から対象への角度の範囲は規定より制限される
    //   例：XY平面8方向の場合 : 22.5度区切りで制限される
    //   例：XY平面4方向の場合 : 45度区切りで制限される
    // 有効なObject情報が無い場合は右向きDirを返却
    // 更新移動かどうかのBoolを返却する
    private bool UpdateDir() {

      if (m_coreObject == null || m_targetObject == null) {
        m_dir = Vector3.right;
        m_angle = 0.0f;
        return false;
      }

      if (m_coreObject.transform.position == m_corePosition && m_targetObject.transform.position == m_targetPosition) {
        return false;
      }

      // 移動方向が変わっていたら
      m_dir = Math2D.Normalized(m_targetObject.transform.position, m_coreObject.transform.position);

      // A divide count of 0 or 1 keeps the raw direction, and m_angle follows it.
      if (m_divideAngleNum <= 1) {
        m_angle = Math2D.ConvertAngleRangePI2(Math2D.GetAngle(m_dir));
        return true;
      }

      // 4方向(正規化)から対象への角度の範囲は規定より制限される
      float angle = Math2D.ConvertAngleRangePI2(Math2D.GetAngle(m_dir));
      float limitAngle = m_angleParts;

      // Adding half a sector before truncating rounds to the nearest sector. Example with 4
      // sectors of A_PI_2 / 4: an angle of 0.3 × A_PI_2 gives (0.3 + 0.125) / 0.25 = 1.7, so index
      // 1 and a snapped angle of 0.25 × A_PI_2. An angle just under A_PI_2 gives index 4 and an
      // angle of A_PI_2.
      int angleIndex = (int)((angle + limitAngle / 2.0f) / limitAngle);
      m_angle = limitAngle * angleIndex;
      // The direction is rebuilt from the snapped angle, so GetDir also returns a snapped vector.
      m_dir = Math2D.GetVectorAngle(m_angle);
      return true;
    }

    // 分割数
    private void SetDivideAngleNum(int dividNum) {

      m_divideAngleNum = dividNum;
      if (dividNum == 0) {
        m_angleParts = Math2D.A_PI_2;
        m_angleLimit = Math2D.A_PI_2;
        return;
      }
      m_angleParts = Math2D.A_PI_2 / (float)m_divideAngleNum;
      // n / 4 is integer division. Examples: 8 sectors give 3 parts minus half a part = 2.5 parts,
      // 4 sectors give 1.5 parts, and a count of 1 gives 0.5 parts.
      m_angleLimit = (float)(m_divideAngleNum / 4 + 1) * m_angleParts - m_angleParts / 2.0f;
    }

  }
}
