/// <summary>
/// 課金ライブラリリザルト結果コード
/// </summary>
public static class PURCHASE_RESULT_CODE {

	/// <summary>
	/// エラー無し
	/// </summary>
	public const long RESULT_OK						= 0;
	/// <summary>
	/// エラー無し（購入中断）
	/// </summary>
	public const long RESULT_OK_BUY_CANCEL			= 1;
	/// <summary>
	/// エラー無し（有効な購入無し）
	/// </summary>
	public const long RESULT_OK_NO_PURCHASE			= 2;
	/// <summary>
	/// エラー無し（ネットワーク上で購入中）
	/// </summary>
	public const long RESULT_OK_BUYING				= 3;

	/// <summary>
	/// 無効なリザルトコードです
	/// </summary>
	public const long RESULT_ERROR_INVALID			= 1001;
	/// <summary>
	/// セットアップエラー
	/// </summary>
	public const long RESULT_ERROR_SETUP			= 1002;
	/// <summary>
	/// 課金サーバー初期化タイムアウトエラー
	/// </summary>
	public const long RESULT_ERROR_INIT_TIMEOUT		= 1011;
	/// <summary>
	/// 課金サーバー初期化通信エラー
	/// </summary>
	public const long RESULT_ERROR_INIT_EXCEPTION	= 1012;
	/// <summary>
	/// 課金に失敗しました
	/// </summary>
	public const long RESULT_ERROR_GET_LIST			= 1101;
	/// <summary>
	/// リスト無しエラー
	/// </summary>
	public const long RESULT_ERROR_NONE_LIST		= 1102;
	/// <summary>
	/// コードエラー
	/// </summary>
	public const long RESULT_ERROR_CODE				= 1103;
	/// <summary>
	/// Payload無効エラー
	/// </summary>
	public const long RESULT_ERROR_PAYLOAD_NULL		= 1201;
	/// <summary>
	/// 既所持エラー
	/// </summary>
	public const long RESULT_ERROR_ALREADY_HAVE		= 1301;
	/// <summary>
	/// 未所持エラー
	/// </summary>
	public const long RESULT_ERROR_NOT_HAVE			= 1401;
	/// <summary>
	/// 消費エラー
	/// </summary>
	public const long RESULT_ERROR_CONSUME			= 1501;
	/// <summary>
	/// 購入中断エラー
	/// </summary>
	public const long RESULT_ERROR_CANCEL_EXCEPTION	= 1601;
	/// <summary>
	/// 購入エラー
	/// </summary>
	public const long RESULT_ERROR_BUY				= 1602;
	/// <summary>
	/// 課金処理エラー
	/// </summary>
	public const long RESULT_ERROR_PURCHASE			= 1701;
	/// <summary>
	/// 署名エラー
	/// </summary>
	public const long RESULT_ERROR_SIGNATURE		= 1702;
	/// <summary>
	/// レシート無効エラー
	/// </summary>
	public const long RESULT_ERROR_RECEIPT			= 1703;
	/// <summary>
	/// アイテム無効エラー
	/// </summary>
	public const long RESULT_ERROR_ITEM_INFO		= 1801;
	/// <summary>
	/// 情報取得エラー
	/// </summary>
	public const long RESULT_ERROR_QUERY			= 1901;
	/// <summary>
	/// 決済額上限エラー
	/// </summary>
	public const long RESULT_ERROR_CASH				= 1902;
	/// <summary>
	/// 課金コマンドエラー
	/// </summary>
	public const long RESULT_ERROR_COMMAND_EXCEPTION= 9000;
	/// <summary>
	/// 課金リスナーエラー
	/// </summary>
	public const long RESULT_ERROR_LISTENER_EXCEPTION= 9001;
	/// <summary>
	/// 課金終了エラー
	/// </summary>
	public const long RESULT_ERROR_FINISH_EXCEPTION	= 9002;
	/// <summary>
	/// 電話料金決済上限エラー
	/// </summary>
	public const long RESULT_ERROR_OVER_LIMIT		= 10001;
	/// <summary>
	/// 通信エラー 
	/// </summary>
	public const long RESULT_ERROR_NETWORK_COMMUNICATION	= 20001;
	/// <summary>
	/// 通信タイムアウト
	/// </summary>
	public const long RESULT_ERROR_NETWORK_TIMEOUT			= 20002;
}
