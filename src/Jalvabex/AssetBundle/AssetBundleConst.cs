namespace JALVABEX.AssetBundle
{
	public static class AssetBundleConst {
		public enum TYPE_LIST {
			FILE_LIST = 0,		// AssetBundleの一覧.
			CARD = 1,			// カード情報.
			OTHER,				// その他.
			
		}
		
		/// <summary>
		/// Here Error is -9 and TimeOut is -1, the reverse of CHECK_STATE, so map between the two
		/// by name, not by number.
		/// </summary>
		public enum Status {
			Error	= -9,		// エラー発生.
			TimeOut	=	-1,		// タイムアウト.
			NoAccess =	0,		// アクセスしていない.
			Access	=	1,		// アクセス中.
			Finished =	2		// アクセス終了					
		}

		/// <summary>
		/// Negative values are failures.
		/// </summary>
		public enum CHECK_STATE {
			TIMEOUT				= -9,		// ダウンロードタイムアウト
			DOWNLOAD_ERROR		= -1,		// ダウンロードエラー
			NO_ACCESS			= 0,		// まだAssetBundleにアクセスしていない状態
			DOWNLOADING			= 1,		// ダウンロード中
			DOWNLOADED			= 2,		// ダウンロード終了
			CACHE_CREATING		= 3,		// キャッシュからのインスタンス生成中
			CACHE_CREATED		= 4,		// キャッシュからのインスタンス生成終了
			FILE_SAVED			= 5,		// キャッシュファイルの保存終了
		}

		// 外部設定
		public const int DEFAULT_TIMEOUT            = 300;          // タイムアウト時間
	}
}
