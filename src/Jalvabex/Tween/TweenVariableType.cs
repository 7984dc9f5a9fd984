/*
 * Value kinds for tween state variables, each member a distinct bit.
 */
namespace Jalvabex.Tween
{
  /// <summary>
  /// ステータス型
  /// </summary>
  public enum TweenVariableType
  {
    Bool = 1,
    Int = 1 << 1,
    Float = 1 << 2,
    String = 1 << 3,
  }
}
