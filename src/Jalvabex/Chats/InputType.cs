namespace Jalvabex.Chats
{
  /// <summary>
  /// ユーザーから受けたinput情報を処理する列挙型
  /// </summary>
  public enum InputType
  {
    /// <summary>
    /// 普通の文字列から送る際に
    /// </summary>
    Normal,
    /// <summary>
    /// 固定文章から送る際に
    /// </summary>
    FixedPhrase = 2
  }
}
