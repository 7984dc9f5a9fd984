namespace JALVABEX.Core
{
	/// <summary>
	/// Codes 0 to 3 are all named RESULT_OK, including cancel, nothing to buy and buying in
	/// progress, so a nonzero code alone does not mean failure. Errors are grouped by range. The
	/// 1000s cover setup, product lookup and purchase steps, the 9000s cover exceptions in the
	/// command, listener or finish step, 10001 is the limit, and the 20000s are Unity IAP network
	/// failures. 1703 marks a purchase that succeeded but whose receipt was not obtained.
	/// </summary>
	public static class PURCHASE_RESULT_CODE
	{
		#region === Application関連のCode ===
		// Note: 返すコードはエラーコードを用いること

		/// <summary>
		/// 0: 正常終了.
		/// </summary>
		public const long RESULT_OK = 0;

		/// <summary>
		/// 1: 購入キャンセル時.
		/// </summary>
		public const long RESULT_OK_BUY_CANCEL = 1;

		/// <summary>
		/// 2: 購入対象商品が無い.
		/// </summary>
		public const long RESULT_OK_NO_PURCHASE = 2;

		/// <summary>
		/// 3: 購入中.
		/// </summary>
		public const long RESULT_OK_BUYING = 3;

		/// <summary>
		/// 1001: 指定されたパラメータの取得に失敗.
		/// </summary>
		public const long RESULT_ERROR_INVALID = 1001;

		/// <summary>
		/// 1002： 取引の構成に失敗.
		/// </summary>
		public const long RESULT_ERROR_SETUP = 1002;

		/// <summary>
		/// 1011: 構成の検証にタイムアウト.
		/// </summary>
		public const long RESULT_ERROR_INIT_TIMEOUT = 1011;

		/// <summary>
		/// 1012: 構成の検証中に、例外をキャッチ.
		/// </summary>
		public const long RESULT_ERROR_INIT_EXCEPTION = 1012;

		/// <summary>
		/// 1101: 利用可能な商品情報の取得に失敗.
		/// </summary>
		public const long RESULT_ERROR_GET_LIST = 1101;

		/// <summary>
		/// 1102: Parameterなしかつ、一覧取得不能.
		/// </summary>
		public const long RESULT_ERROR_NONE_LIST = 1102;

		/// <summary>
		/// 1103: 商品情報の取得に失敗.
		/// </summary>
		public const long RESULT_ERROR_CODE = 1103;

		/// <summary>
		/// 1201: 購入成功したはずのITEMのuidが無い.
		/// </summary>
		public const long RESULT_ERROR_PAYLOAD_NULL = 1201;

		/// <summary>
		/// 1301: 既に存在する.
		/// </summary>
		public const long RESULT_ERROR_ALREADY_HAVE = 1301;

		/// <summary>
		/// 1401: 存在しない.
		/// </summary>
		public const long RESULT_ERROR_NOT_HAVE = 1401;

		/// <summary>
		/// 1501: 消費に失敗.
		/// </summary>
		public const long RESULT_ERROR_CONSUME = 1501;

		/// <summary>
		/// 1601: 購入キャンセル時にエラー発生.
		/// </summary>
		public const long RESULT_ERROR_CANCEL_EXCEPTION = 1601;

		/// <summary>
		/// 1602: 購入時にエラー発生.
		/// </summary>
		public const long RESULT_ERROR_BUY = 1602;

		/// <summary>
		/// 1701: 購入に失敗.
		/// </summary>
		public const long RESULT_ERROR_PURCHASE = 1701;

		/// <summary>
		/// 1702: 署名が一致しない.
		/// </summary>
		public const long RESULT_ERROR_SIGNATURE = 1702;

		/// <summary>
		/// 1703: 購入成功(レシート取得失敗)
		/// </summary>
		public const long RESULT_ERROR_RECEIPT = 1703;

		/// <summary>
		/// 1801: 商品情報が設定されていない.
		/// </summary>
		public const long RESULT_ERROR_ITEM_INFO = 1801;

		/// <summary>
		/// 1901: Queryし失敗.
		/// </summary>
		public const long RESULT_ERROR_QUERY = 1901;

		/// <summary>
		/// 1902: Cash無し.
		/// </summary>
		public const long RESULT_ERROR_CASH = 1902;

		/// <summary>
		/// 9000: コマンドの実行に失敗.
		/// </summary>
		public const long RESULT_ERROR_COMMAND_EXCEPTION = 9000;

		/// <summary>
		/// 9001: リスナー実行に失敗.
		/// </summary>
		public const long RESULT_ERROR_LISTENER_EXCEPTION = 9001;

		/// <summary>
		/// 9002: 完了処理に失敗.
		/// </summary>
		public const long RESULT_ERROR_FINISH_EXCEPTION = 9002;

		/// <summary>
		/// 10001: 制限オーバー.
		/// </summary>
		public const long RESULT_ERROR_OVER_LIMIT = 10001;
		#endregion

		#region === UnityIAP関連のCode ===
		/// <summary>
		/// 20001: ネットワーク通信に失敗.
		/// </summary>
		public const long RESULT_ERROR_NETWORK_COMMUNICATION = 20001;

		/// <summary>
		/// 20002: ネットワークタイムアウト.
		/// </summary>
		public const long RESULT_ERROR_NETWORK_TIMEOUT = 20002;
		#endregion
	}
}
