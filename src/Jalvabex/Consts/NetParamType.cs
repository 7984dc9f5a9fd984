namespace Jalvabex.Consts
{
  /// <summary>
  /// Values sent to the server as request parameters.
  /// </summary>
  public enum NetParamType
  {
    /// <summary>
    /// Charge targets ("action_type" of the warship combat charge): the same codes as the ship
    /// systems in the server's data (1 hull repair, 2 main cannon, 3 sub cannon, 4 shield).
    /// </summary>
    CHARGE_HP = 1,
    CHARGE_MAIN = 2,
    CHARGE_SUB = 3,
    CHARGE_SHIELD = 4,
  }
}
