using UnityEngine;

public static class AssetBundleConst{
	public const int DEFAULT_TIMEOUT = 300;//最大待ち時間

	public enum CHECK_STATE
	{
		TIMEOUT 		= -9,
		DOWNLOAD_ERROR	= -1,//ダウンロードエラー
		/// <summary>
		/// Values count up from -1, so NO_ACCESS is 0 and FILE_SAVED is 5.
		/// </summary>
		NO_ACCESS,			//データ取得不可
        DOWNLOADING,        //ダウンロード中
        DOWNLOADED,			//ダウンロード完了
		CACHE_CREATING,		//ファイル保存中
		CACHE_CREATED,		//ファイル保存済
		FILE_SAVED			//ファイル保存&ダウンロード済
	}

	public enum Status 
	{
		/// <summary>
		/// Codes differ from CHECK_STATE: timeout is -1 here but -9 there.
		/// </summary>
		Error = -9,		// エラー	
		TimeOut = -1,	// タイムアウト
		NoAccess = 0,	// ネット接続不可
		Access = 1,		// ネット接続可
        Finished = 2,   // MANIFESTの取得完了
    }

	public enum TYPE_LIST
	{
		FILE_LIST,
		CARD,
		OTHER,
	}
}
