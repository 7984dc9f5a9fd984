namespace Jalvabex.Chats
{
  /// <summary>
  /// チャット送信タイプ
  /// </summary>
  public enum SubmitType
  {
    /// <summary> 通常 </summary>
    Normal,
    /// <summary>   至急 constを渡しているため、値には注意してください             </summary>
    Important = 1
  }
}
