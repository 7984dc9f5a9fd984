using UnityEngine;

namespace Contra
{
  /// <summary>
  /// Placeholder attribute; starting it does nothing.
  /// </summary>
  public class CleanupEnemy : UnitEventAttribute {

    override public void OnEventStarted()
    {
    }
  }
} // end of namespace Contra
