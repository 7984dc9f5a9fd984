/*
 * Base for level objects whose virtual hooks do nothing and return false by default, so subclasses
 * override only the checks they need.
 */
using LORBERIA;
using UnityEngine;

namespace LORBERIA {
  public class LevelObjectBase : ObjectBase {
    public virtual void OnLevelActive(bool isActive) {
    }

    public virtual bool IsCheckGraphicsBoundsForPack() {
      return false;
    }

    public virtual bool CheckGraphicsBoundsForPack(Rect packRect, Rect cameraRect) {
      return false;
    }

    public virtual bool IsStaticObject() {
      return false;
    }
  }
}
