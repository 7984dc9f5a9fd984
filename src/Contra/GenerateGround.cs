/*
 * When the event finishes, calls Generate on the GroundGenerator of each non-null object in
 * m_groundObjects.
 */
using UnityEngine;

namespace Contra {
  public class GenerateGround : UnitEventAttribute {
    public GameObject[] m_groundObjects = {};

    public GenerateGround()
    {
    }

    public override void OnEventFinish()
    {
      foreach(GameObject obj in m_groundObjects) {
	if (obj != null) {
	  GroundGenerator gen = obj.GetComponent<GroundGenerator>();
	  gen.Generate();
	}
      }
    }
  }
}
