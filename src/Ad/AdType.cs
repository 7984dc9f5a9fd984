using System;

namespace Ad
{
  /// <summary>
  /// 広告種類の列挙型.
  /// </summary>
  [Flags]
  public enum AdType
  {
    /// <summary> アプリケーションリンク </summary>
    Applilink = 1 << 0,
  }
}
