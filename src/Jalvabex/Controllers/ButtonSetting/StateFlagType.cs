using System;

namespace Jalvabex.Controllers.ButtonSetting
{
  /// <summary>
  /// ボタンのアイコンフラグを表す方
  /// </summary>
  [Flags]
  public enum StateFlagType
  {
    /// <summary>
    /// Default is 0, so no icon flag is set. The other values combine by bitwise OR.
    /// </summary>
    Default = 0,
    /// <summary>通知アイコン を表示する </summary>
    Notification = 1 << 0,
    /// <summary>警告 !マークアイコン を表示する  </summary>
    Warning = 1 << 1,
    /// <summary>チェックが入っている際に利用する</summary>
    Selected = 1 << 2,
  }
}
