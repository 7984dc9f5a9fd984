namespace Jalvabex.Controllers.Slidable
{
  /// <summary>
  /// スライド可能であることを示すInterface
  /// </summary>
  public interface ISlidable
  {
    /// <summary>
    /// スライドをOpen方向へ開始します。
    /// </summary>
    void Open();
    /// <summary>
    /// スライドをOpen方向へ即時移動します。アニメーションは再生されません。
    /// </summary>
    void OpenImmediately();

    /// <summary>
    /// スライドをClose方向へ開始します。
    /// </summary>
    void Close();

    /// <summary>
    /// スライドをClose方向へ即時移動します。アニメーションは再生されません。
    /// </summary>
    void CloseImmediately();
  }
}
