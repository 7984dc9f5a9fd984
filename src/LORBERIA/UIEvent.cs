namespace LORBERIA
{
  /// <summary>
  /// UI Event
  ///
  /// UI へ渡す値
  /// </summary>
  public enum UIEvent
  {
    /// <summary> Open または Start </summary>
    OnStart,
    /// <summary> Close または OnDestroy </summary>
    OnDestroy,
    /// <summary> Play </summary>
    OnMessage,
    /// <summary> Closing </summary>
    OnClose,
    /// <summary> Closed </summary>
    OnFinish,
    /// <summary> 文字列置き換え </summary>
    OnSetText,

    /// <summary> マウスボタンを離したとき </summary>
    OnPointerUp,
    /// <summary> マウスボタン押したとき </summary>
    OnPointerDown,
    /// <summary> クリックしたとき </summary>
    OnPointerClick,
    /// <summary> ポインターが来たとき </summary>
    OnPointerEnter,
    /// <summary> ポインターが外れたとき </summary>
    OnPointerExit,
  }
}
