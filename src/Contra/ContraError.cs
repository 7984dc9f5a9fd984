/*
 * Defines error codes in two groups, in-game and network; each group has 0 as UNKNOWN and numbers
 * its specific failures from 1.
 */
namespace Contra
{
    // ErrorClass
    public class ContraError
    {
        // ゲーム内のエラー
        public enum GAME
        {
            UNKNOWN = 0,
            STAGE_LOAD_FAILED = 1,       // ステージロード失敗
        }

        // ネットワーク関係のエラー
        public enum NETWORK
        {
            UNKNOWN = 0,
            CONNECTION_FAILED = 1,       // 通信失敗
            DOWNLOAD_FAILED = 2,         // ダウンロード失敗
        }
    }
}
