namespace Jalvabex.Utils
{
  /// <summary>
  /// データ更新モード
  /// </summary>
  public enum UpdateModeType
  {
    /// <summary>通常の時間で更新</summary>
    Normal,

    /// <summary>タイムスケールの影響を受けない時間で更新</summary>
    UnscaledTime,
  }
}
