namespace Garvetra.SwfcContra.SwfcUtility
{
  /// <summary>
  /// ランタイムの環境を表すEnum
  /// </summary>
  public enum RuntimeEnvironment
  {
    /// <summary>・ Swfc環境 </summary>
    Swfc,
    /// <summary> ・Contraスタンドアロン環境 </summary>
    ContraStandalone,
  }
}
