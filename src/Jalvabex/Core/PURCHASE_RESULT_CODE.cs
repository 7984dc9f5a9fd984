/*
 * Purchase result codes as long constants. Only the RESULT_OK names use 0 to 3, and the
 * RESULT_ERROR names start at 1001 and are grouped into bands by hundreds, with separate 9000,
 * 10001 and 20000 bands.
 */
namespace Jalvabex.Core
{
  /// <summary> 購入処理の結果コード定義 </summary>
  public static class PURCHASE_RESULT_CODE
  {
    /// <summary>
    /// Zero is the only plain success value, although 1 to 3 also carry the RESULT_OK prefix.
    /// </summary>
    public const long RESULT_OK                     = 0L;

    public const long RESULT_OK_BUY_CANCEL          = 1L;

    public const long RESULT_OK_NO_PURCHASE         = 2L;

    public const long RESULT_OK_BUYING              = 3L;

    /// <summary>
    /// From here on every code is at least 1001, so any value above 3 is an error name.
    /// </summary>
    public const long RESULT_ERROR_INVALID          = 1001L;

    public const long RESULT_ERROR_SETUP            = 1002L;

    public const long RESULT_ERROR_INIT_TIMEOUT     = 1011L;

    public const long RESULT_ERROR_INIT_EXCEPTION   = 1012L;

    public const long RESULT_ERROR_GET_LIST         = 1101L;

    public const long RESULT_ERROR_NONE_LIST        = 1102L;

    public const long RESULT_ERROR_CODE             = 1103L;

    public const long RESULT_ERROR_PAYLOAD_NULL     = 1201L;

    public const long RESULT_ERROR_ALREADY_HAVE     = 1301L;

    public const long RESULT_ERROR_NOT_HAVE         = 1401L;

    public const long RESULT_ERROR_CONSUME          = 1501L;

    public const long RESULT_ERROR_CANCEL_EXCEPTION = 1601L;

    public const long RESULT_ERROR_BUY              = 1602L;

    public const long RESULT_ERROR_PURCHASE         = 1701L;

    public const long RESULT_ERROR_SIGNATURE        = 1702L;

    public const long RESULT_ERROR_RECEIPT          = 1703L;

    public const long RESULT_ERROR_ITEM_INFO        = 1801L;

    public const long RESULT_ERROR_QUERY            = 1901L;

    public const long RESULT_ERROR_CASH             = 1902L;

    /// <summary>
    /// The 9000 band holds the command, listener and finish exception names.
    /// </summary>
    public const long RESULT_ERROR_COMMAND_EXCEPTION  = 9000L;

    public const long RESULT_ERROR_LISTENER_EXCEPTION = 9001L;

    public const long RESULT_ERROR_FINISH_EXCEPTION   = 9002L;

    public const long RESULT_ERROR_OVER_LIMIT       = 10001L;

    /// <summary>
    /// Network errors sit in their own 20000 band.
    /// </summary>
    public const long RESULT_ERROR_NETWORK_COMMUNICATION = 20001L;

    public const long RESULT_ERROR_NETWORK_TIMEOUT  = 20002L;
  }
}
