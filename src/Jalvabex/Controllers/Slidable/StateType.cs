namespace Jalvabex.Controllers.Slidable
{
  /// <summary>
  /// スライド可能なオブジェクトのステータス
  /// </summary>
  public enum StateType
  {
    /// <summary> 開き中 </summary>
    Opening,
    /// <summary> 開いた </summary>
    Opened,
    /// <summary> 閉じ中 </summary>
    Closing,
    /// <summary> 閉じた </summary>
    Closed
  }
}
