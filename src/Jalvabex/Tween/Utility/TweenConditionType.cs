/*
 * Comparison kinds for tween state variables: equality, inequality and ordering.
 */
namespace Jalvabex.Tween.Utility
{
  /// <summary>
  /// ステータス変数の処理タイプ
  /// </summary>
  public enum TweenConditionType
  {
    Equals,
    NotEqual,
    Less,
    Greater,
    LessOrEqual,
    GreaterOrEqual,
  }
}
