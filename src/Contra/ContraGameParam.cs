namespace Contra
{
    /// <summary> ゲームを開始する際に渡すパラメータ </summary>
    public class ContraGameParam : LORBERIA.GameStartParam
    {
        /// <summary> 外部設定用キー </summary>
        public class EXTERNAL
        {
            /// <summary> アプリ用のパラメーター設定キー </summary>
            public class APP
            {
                /// <summary> ユーザーID </summary>
                public const string USER_ID = "EXTERNAL_APP_USER_ID";

                /// <summary>ユーザー名 </summary>
                public const string USER_NAME = "EXTERNAL_APP_USER_NAME";

                /// <summary>言語設定 </summary>
                public const string LANGUAGE = "EXTERNAL_APP_LANGUAGE";

                /// <summary> 起動時の時間 </summary>
                public const string STARTUP_TIME = "EXTERNAL_APP_STARTUP_TIME";

                /// <summary>ロゴ切替判定</summary>
                public const string LOGO_CHANGE = "EXTERNAL_APP_LOGO_CHANGE";
            }

            /// <summary>アセットバンドル用のパラメーター設定キー</summary>
            public class ASSETBUNDLE
            {
                /// <summary> ダウンロードベースURL </summary>
                public const string URL = "EXTERNAL_ASSETBUNDLE_URL";

                /// <summary> ダウンロードバージョン </summary>
                public const string VERSION = "EXTERNAL_ASSETBUNDLE_VERSION";
            }

            /// <summary>サウンド用のパラメーター設定キー</summary>
            public class SOUND
            {
                /// <summary> BGMのボリューム設定 </summary>
                public const string VOLUME_BGM = "EXTERNAL_SOUND_VOLUME_BGM";

                /// <summary> SEのボリューム設定 </summary>
                public const string VOLUME_SE = "EXTERNAL_SOUND_VOLUME_SE";
            }

            /// <summary>ソーシャル系のパラメーター設定キー</summary>
            public class SNS
            {
                // 通常時の遊び方ページ URL
                public const string LANDING_PAGE_NORMAL = "EXTERNAL_SNS_LANDING_PAGE_NORMAL";

                // 通常時の遊び方HARDページ URL
                public const string LANDING_PAGE_HARD = "EXTERNAL_SNS_LANDING_PAGE_HARD";

                // 共有テキスト通常時 QuoteText
                public const string TEXT_NORMAL = "EXTERNAL_SNS_TEXT_NORMAL";

                // 共有テキストHARD時 QuoteText
                public const string TEXT_HARD = "EXTERNAL_SNS_TEXT_HARD";

                // 共有画像(枚数分指定) PictureURL
                public const string PICTURE_NORMAL = "EXTERNAL_SNS_PICTURE_NORMAL";

                // 共有画像(枚数分指定) PictureURL
                public const string PICTURE_HARD = "EXTERNAL_SNS_PICTURE_HARD";

                // ゲーム共有時の画像URLBASE
                public const string PICTURE_BASE_URL = "EXTERNAL_SNS_PICTURE_BASE_URL";

                // ゲーム共有時のHTMLURLBASE
                public const string HTML_BASE_URL = "EXTERNAL_SNS_HTML_BASE_URL";

                //Facebook App Id
                public const string FB_APP_ID = "EXTERNAL_SNS_FB_APP_ID";

                //Facebook 共有キャプション
                public const string FB_CAPTION = "EXTERNAL_SNS_FB_CAPTION";

                //Facebook 共有名称
                public const string FB_NAME = "EXTERNAL_SNS_FB_NAME";

                //Facebook 共有リンク
                public const string FB_LINK = "EXTERNAL_SNS_FB_LINK";

                //Facebook リダイレクトURI
                public const string FB_REDIRECT_URI = "EXTERNAL_SNS_FB_REDIRECT_URI";

                //Facebook 共有詳細
                public const string FB_DESCRIPTION = "EXTERNAL_SNS_FB_DESCRIPTION";

                //Facebook 共有時の画像URL
                public const string FB_SHARE_URL = "EXTERNAL_SNS_FB_SHARE_URL";

                //Twitter 共有テキスト
                public const string TW_TEXT = "EXTERNAL_SNS_TW_TEXT";

                //Twitter 共有リンク
                public const string TW_LINK = "EXTERNAL_SNS_TW_LINK";

                // Twitter 共有時の画像URL
                public const string TW_SHARE_URL = "EXTERNAL_SNS_TW_SHARE_URL";
            }
        }
    }
}
