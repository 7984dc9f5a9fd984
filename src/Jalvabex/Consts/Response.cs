namespace Jalvabex.Consts
{
  /// <summary>
  /// アクセスした結果返却されるレスポンス内容
  /// </summary>
  public enum Response
  {
    /// <summary>何らかのエラー</summary>
    Unknown,
    /// <summary>情報 継続中 </summary>
    Informational = 100,
    /// <summary>正常終了 </summary>
    Success = 200,
    /// <summary>アップデート要求(サーバーのための互換要素)</summary>
    [System.ObsoleteAttribute("サーバーのための互換要素")] NeedUpdate = 300,
    /// <summary>リダイレクト </summary>
    Redirection = 301,
    /// <summary>クライアントエラー </summary>
    ClientError = 400,
    /// <summary>サーバー側エラー </summary>
    ServerError = 500,
    /// <summary>サーバー側エラー 再起動などサーバー処理が正しくできない状態</summary>
    [System.ObsoleteAttribute("サーバーのための互換要素")] Error = 503,
    /// <summary>メンテナンス状態</summary>
    [System.ObsoleteAttribute("サーバーのための互換要素")] Maintenance = 900,
  }
}
