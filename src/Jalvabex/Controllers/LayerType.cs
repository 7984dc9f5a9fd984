namespace Jalvabex.Controllers
{
  /// <summary>
  /// Canvasのソートオーダーを表すEnum
  /// </summary>
  public enum LayerType
  {
    /// <summary>ルートレイヤー(デフォルト値くらいの意味)</summary>
    Root = -1,
    /// <summary>コンテンツオーバーレイ</summary>
    ContentOverlay = 0,
    /// <summary>共通メニュー</summary>
    Menus = 2000,
    /// <summary>チャット </summary>
    Chat = 2500,
    /// <summary>ヘッダーフッター</summary>
    HeaderAndFooter = 3000,
    /// <summary>下部ダイアログ</summary>
    DialogBottom = 6000,
    /// <summary>上部ダイアログ</summary>
    DialogTop = 7000,
    /// <summary>デバッグメニュー</summary>
    DebugMenu = 7500,
    /// <summary>演出用カットイン</summary>
    Express = 8000,
    /// <summary>Web</summary>
    Web = 10000
  }
}
