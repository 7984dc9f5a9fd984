/*
 * Static front for a single ObjectPool that keeps the engine's UnitContainer in step with pooled
 * objects. Objects handed out by Instantiate, or passed to the instantiate callback, have their
 * GameUnits registered. Objects passed to the reserve callback, or returned through DestroyReuse,
 * have them removed. CreateTopObject clears the pool first, then sets up the new parent object.
 */
using UnityEngine;
using LORBERIA;

namespace Contra {
  public class PrefabPool : SystemBase {

    /// <summary>
    /// Constructed with the two private callbacks below, which add or remove the units of the
    /// object they receive.
    /// </summary>
    static ObjectPool m_instance = new ObjectPool(InstantiateDelegate, ReserveDelegate);

    public static void UpdateSystem() {
      m_instance.UpdateSystem();
    }

    public static void CreateTopObject(GameObject parent) {
      m_instance.Clear();
      m_instance.CreateTopObject(parent);
    }
    public static void ReserveAsync(GameObject obj, int num) {
      m_instance.ReserveAsync(obj, num);
    }
    public static void ReserveSync(GameObject obj, int num) {
      m_instance.ReserveSync(obj, num);
    }

    public static GameObject Instantiate(GameObject obj) {
      GameObject copy = m_instance.Instantiate(obj);
      AddUnitContainer(copy);
      return copy;
    }
    public static GameObject Instantiate(GameObject obj, Vector3 pos) {
      GameObject copy = m_instance.Instantiate(obj, pos);
      AddUnitContainer(copy);
      return copy;
    }

    public static void Clear() {
      m_instance.Clear();
    }

    public static void DestroyReuse(GameObject obj) {
      if (obj == null) {
        Debug.LogWarning("Pool DestroyReuse : obj = null");
        return;
      }

      // runtimeActiveを解除するのに必要な処理
      GameUnit[] units = obj.GetComponentsInChildren<GameUnit>();
      if (units == null) {
        return;
      }
      foreach (var unit in units) {
        unit.ResetGameUnit();
        Contra.ContraGameEngine.GetCommonWork().UnitContainer.Remove(unit);
      }

      m_instance.DestroyReuse(obj);
    }

    // 空きプールがなく、Instantiateの処理があるかを答える
    public static bool IsReserveEmpty() {
      return m_instance.IsReserveEmpty();
    }

    private static void InstantiateDelegate(GameObject obj) {
      AddUnitContainer(obj);
    }
    private static void ReserveDelegate(GameObject obj) {
      RemoveUnitContainer(obj);
    }

    private static void AddUnitContainer(GameObject obj) {
      if (obj == null) {
        return;
      }

      var container = Contra.ContraGameEngine.GetCommonWork().UnitContainer;
      // The root's own unit is removed first and then added again with the rest, because
      // GetComponentsInChildren also returns components on the object itself.
      GameUnit unit = obj.GetComponent<GameUnit>();
      if (unit != null) {
        container.Remove(unit);
      }
      // Passing true includes units on inactive children, unlike DestroyReuse.
      GameUnit[] units = obj.GetComponentsInChildren<GameUnit>(true);
      if (units == null) {
        return;
      }
      foreach (GameUnit u in units) {
        container.Add(u);
      }
    }
    private static void RemoveUnitContainer(GameObject obj) {
      var container = Contra.ContraGameEngine.GetCommonWork().UnitContainer;
      GameUnit unit = obj.GetComponent<GameUnit>();
      if (unit != null) {
        container.Remove(unit);
      }
      // Inactive children's units are removed as well.
      GameUnit[] units = obj.GetComponentsInChildren<GameUnit>(true);
      if (units == null) {
        return;
      }
      foreach (GameUnit u in units) {
        container.Remove(u);
      }
    }
  }
}
