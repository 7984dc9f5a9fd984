/*
 * Keeps inactive copies of prefabs in lists keyed by the hash of the prefab's name, so that
 * Instantiate can reactivate a pooled copy instead of creating a new one. Copies enter the pool in
 * three ways: ReserveSync makes them at once, ReserveAsync queues a request that UpdateSystem
 * works off a few copies per call, and DestroyReuse hands back a used instance. Every entry passes
 * through AddContainer, which parents it under the CreateTopObject root when that root exists,
 * moves it to the origin, deactivates it and fires the reserve callback.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LORBERIA
{
/// <summary>
/// オブジェクトプール
/// </summary>
public class ObjectPool : SystemBase
{
  public delegate void InstantiateDelegate(GameObject obj);
  public delegate void ReserveDelegate(GameObject obj);

  // 予約用
  private class ReserveData
  {
    public string   keyName;
    public GameObject copyObject;
    public int    copyNum;

    public ReserveData(string name, GameObject obj, int num)
    {
      keyName   = name;
      copyObject  = obj;
      copyNum   = num;
    }
  }

  // 生成時コールバック
  private InstantiateDelegate m_instantiateDelegate;

  // 予約時コールバック
  private ReserveDelegate m_reserveDelegate;

  // オブジェクト辞書
  private Dictionary<int, List<GameObject>>  m_objectContainer = new Dictionary<int, List<GameObject>>();

  // 予約オブジェクトリスト
  private List<ReserveData> m_reserveContainer = new List<ReserveData>();

  // Prefabの挿入先
  private GameObject m_prefabPoolTop = null;


  /// <summary>
  /// コンストラクタ
  /// </summary>
  public ObjectPool()
  {
  }

  /// <summary>
  /// コンストラクタ
  /// </summary>
  /// <param name="instantiateDel">インスタンシエイトデリゲート</param>
  /// <param name="reserveDel">リザーブデリゲート</param>
  public ObjectPool(InstantiateDelegate instantiateDel, ReserveDelegate reserveDel)
  {
    m_instantiateDelegate = instantiateDel;
    m_reserveDelegate = reserveDel;
  }

  /// <summary>
  /// 更新
  /// </summary>
  public void UpdateSystem()
  {
    if (m_reserveContainer.Count == 0) return;
    
    // Only the front request is copied, at most four times per call, and the count check can end
    // the loop early. For example, with requests A(1) and B(5), A is copied and removed at i=0,
    // Count drops to 1, and B starts on the next call.
    for (int i = 0; i < m_reserveContainer.Count; ++i)
    {
      // フレーム4コピーが最大
      if (i >= 4) break;
      
      ReserveData data = m_reserveContainer[0];
      AddContainer(data.keyName.GetHashCode(), data.copyObject);
      data.copyNum--;
      
      // ReserveAsync refuses counts of zero or less, so a request reaches zero here exactly once
      // and is then dropped.
      if (data.copyNum == 0)
      {
        m_reserveContainer.RemoveAt(0);
      }
    }
  }

  /// <summary>
  /// SoftTopの設定
  /// </summary>
  /// <param name="parent">親オブジェクト</param>
  public void CreateTopObject(GameObject parent = null)
  {
    // Only the first call creates the root; later calls, even with another parent, leave it
    // unchanged.
    if (m_prefabPoolTop != null) return;
    
    // バトルプレハブがぶら下がる予定
    // シーンチェンジ時にまるごと破棄する
    m_prefabPoolTop = new GameObject("PrefabPoolTop");
    if (parent != null)
    {
      m_prefabPoolTop.transform.parent = parent.transform;
    }
  }

  /// <summary>
  /// 予約コピー（非同期）
  /// </summary>
  /// <param name="obj">予約するオブジェクト名</param>
  /// <param name="num">コピーする数</param>
  public void ReserveAsync(GameObject obj, int num)
  {
    // A missing object, or one still named "New Game Object", is logged as an error and nothing is
    // queued.
    if(obj == null || obj.name.Equals("New Game Object"))
    {
      Debug.LogError("ObjectPool Reserve failed");
      return;
    }

    // 予約コンテナに追加されます
    if (num <= 0) return;
    m_reserveContainer.Add(new ReserveData(obj.name, obj, num));
  }

  /// <summary>
  /// 予約コピー（同期）
  /// </summary>
  /// <param name="obj">予約するオブジェクト名</param>
  /// <param name="num">コピーする数</param>
  public void ReserveSync(GameObject obj, int num)
  {
    if(obj == null || obj.name.Equals("New Game Object"))
    {
      Debug.LogError("ObjectPool Reserve failed");
      return;
    }

    for (int i = 0; i < num; ++i)
    {
      AddContainer(obj.name.GetHashCode(), obj);
    }
  }



  /// <summary>
  /// インスタンシエイト
  /// </summary>
  /// <param name="obj">インスタンシエイトオブジェクト</param>
  /// <param name="pos">位置</param>
  /// <returns>インスタンシエイトオブジェクト</returns>
  public GameObject Instantiate(GameObject obj, Vector3 pos)
  {
    if (obj == null) return null;

    GameObject ret = Instantiate(obj);
    // Only x and y come from pos. The z value is the instance's own: 0 for a pooled copy, since
    // AddContainer moved it to the origin, but the prefab's z for a fresh instance.
    ret.transform.position = new Vector3(pos.x, pos.y, ret.transform.position.z);  // posにはzポジションがないと考える
    return ret;
  }

  /// <summary>
  /// インスタンシエイト
  /// </summary>
  /// <param name="obj">インスタンシエイトオブジェクト</param>
  public GameObject Instantiate(GameObject obj)
  {
    if (obj == null) return null;

    GameObject ret = null;
    
    int key = obj.name.GetHashCode();

    if (m_objectContainer.ContainsKey(key))
    {
      List<GameObject> list = m_objectContainer[key];

      if (0 < list.Count)
      {
        ret = list[0];
        ret.SetActive(true);
        list.RemoveAt(0);

        // インスタンシエイトコールバック通知
        if(m_instantiateDelegate != null)
        {
          m_instantiateDelegate(ret);
        }
      }
    }

    // Reserveしていないオブジェクトは通常生成
    if(ret == null)
    {
      // The pool is empty or was never filled, so a new instance is made without a callback; it
      // can still join the pool later through DestroyReuse.
      ret = GameObject.Instantiate(obj);
    }
    
    return ret;
  }

  /// <summary>
  /// 破棄再利用
  /// </summary>
  /// <param name="obj">破棄オブジェクト</param>
  public void DestroyReuse(GameObject obj)
  {
    string name = obj.name;

    // The name is cut at the first "(Clone)", so "Enemy(Clone)" returns under the key of "Enemy";
    // a name without it is used whole.
    if (0 <= name.IndexOf("(Clone)"))
    {
      name = name.Substring(0, name.IndexOf("(Clone)"));
    }

    // The instance itself is stored, not copied, so after this call the pool owns it.
    AddContainer(name.GetHashCode(), obj, false);
  }

  /// <summary>
  /// クリア
  /// </summary>
  public void Clear()
  {
    // Only objects still in the pool are destroyed; instances handed out stay alive, and the root
    // object remains.
    foreach (KeyValuePair<int, List<GameObject>> base_pair in m_objectContainer)
    {
      List<GameObject> list = base_pair.Value;

      foreach (GameObject obj in list)
      {
        GameObject.Destroy(obj);
      }
    }

    // リストは最初から作り直す
    m_objectContainer.Clear();
    // 予約コピーキューはクリア
    m_reserveContainer.Clear();
  }

  /// <summary>
  /// デリゲート設定
  /// </summary>
  /// <param name="instantiateDel">インスタンシエイトデリゲート</param>
  /// <param name="reserveDel">リザーブデリゲート</param>
  public void SetDelegate(InstantiateDelegate instantiateDel, ReserveDelegate reserveDel)
  {
    m_instantiateDelegate = instantiateDel;
    m_reserveDelegate = reserveDel;
  }

  //-----------------------------------
  // bool IsReserveEmpty()
  // 予約リストが空かどうか
  // true: 空, false: まだ予約が残っている
  //-----------------------------------
  public bool IsReserveEmpty()
  {
    return (m_reserveContainer.Count == 0 );
  }

  // コンテナの追加
  private void AddContainer(int keyName, GameObject targetObj, bool isCopy = true)
  {
    if (m_objectContainer.ContainsKey(keyName) == false)
    {
      // リストが作成されていなければ作る
      m_objectContainer.Add(keyName, new List<GameObject>());
    }

    List<GameObject> list = m_objectContainer[keyName];

    GameObject pushObj = targetObj;

    if(isCopy)
    {
      // 破棄して入れるときは複製しない（直系が管理、使い終わったらプールへ）
      pushObj = GameObject.Instantiate(targetObj);
    }

    if (m_prefabPoolTop != null)
    {
      pushObj.transform.parent = m_prefabPoolTop.transform;
    }
    pushObj.transform.position = Vector3.zero;

    pushObj.SetActive(false);
    list.Add(pushObj);

    // デリゲートが設定されていたら通知
    if(m_reserveDelegate != null)
    {
      m_reserveDelegate(pushObj);
    }
  }
}
}
