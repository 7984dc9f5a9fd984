/*
 * Freezes every Rigidbody2D under a parent by saving its velocity and angular velocity and putting
 * it to sleep. On resume it restores those values and wakes each body. The saved list also serves
 * as the paused flag.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LORBERIA
{
/// <summary>
/// UnityのRigidの停止管理
/// </summary>
public class RigidPauser : SystemBase
{
  // 停止用データクラス
  private class PauseData
  {
    public Rigidbody2D rigid;
    public Vector2     velocity;
    public float       angular;
    
    public PauseData(Rigidbody2D rigidbody2d)
    {
      rigid     = rigidbody2d;
      velocity  = rigidbody2d.velocity;
      angular   = rigidbody2d.angularVelocity;
    }
  }

  public RigidPauser()
  {
  }

  /// <summary>
  /// 停止（待機化）
  /// </summary>
  /// <param name="parent">親オブジェクト</param>
  /// <param name="enable">停止状態</param>
  public void Pause(GameObject parent, bool enable)
  {
    // A pause call while bodies are saved is ignored, so the first saved values stay. A parent
    // with no bodies leaves the list empty, so the next pause scans again.
    if (enable && m_pauseDataList.Count == 0)
    {
      //まだ停止してないなら(true)

      // 自分以下のコンポーネントにある RigidBody2Dを得る
      // 停止状態（待機状態）にする
      Rigidbody2D[] rigids = parent.GetComponentsInChildren<Rigidbody2D>();

      foreach (Rigidbody2D r in rigids)
      {
        m_pauseDataList.Add(new PauseData(r));
        
        r.Sleep();
      }
    }
    else if (!enable)
    {
      // 停止開始時に取得した情報を現在の状態に反映して解除
      foreach (PauseData data in m_pauseDataList )
      {
        data.rigid.velocity         = data.velocity;
        data.rigid.angularVelocity  = data.angular;
        data.rigid.WakeUp();
      }
      
      // Emptying the list lets the next pause capture fresh values.
      m_pauseDataList.Clear();
    }
  }

  // RigidBody2D
  private List<PauseData> m_pauseDataList = new List<PauseData>();
}
}
