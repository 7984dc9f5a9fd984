/*
 * Loads SWF files and creates Scaleform movies of a chosen wrapper type. LoadFileToMemory reads
 * SWF bytes. CreateSwf picks the viewport, optionally fetches the bytes from an asset bundle or
 * through LoadFileToMemory, copies them to unmanaged memory, and passes pointer and length in the
 * creation params to the constructor of T.
 */
using UnityEngine;
using System;
using System.IO;

using Scaleform;

public class SwfUtil
{
	// SWFファイルをメモリ上に読み込む.
	public static byte[] LoadFileToMemory(string filename)
	{
		// When the streaming assets path is a jar URL, as on Android, the bytes come from WWW in a
		// loop that blocks the calling thread until the download finishes. Otherwise the file is
		// read from the Scaleform content path rather than from the combined path. Any read
		// failure is logged and gives null.
		string path = Path.Combine(Application.streamingAssetsPath, filename);

		if (path.Contains ("jar:file://")) {
			WWW www = new WWW(path);
			while (!www.isDone) {
			}
			return www.bytes;
		}

		// パス生成.
		byte[] byteStream = null;
        path = SFManager.GetScaleformContentPath() + filename;
		// ストリームファイル生成.
        try
        {
            using (System.IO.FileStream fs = new System.IO.FileStream (path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                using (System.IO.BinaryReader br = new System.IO.BinaryReader (fs))
                {
                    byteStream = br.ReadBytes ((int)fs.Length);
                }
            }
            return byteStream;
        }
        catch (Exception e)
        {
            DebugEx.Log(string.Format("Loading file failed with message = '{0}'", e.Message));
        }
		return null;
	}

	/// <summary>
	/// SWFを作成する.
	/// T : 拡張クラスを指定する.
	/// </summary>
	public static T CreateSwf<T> (
		// SWFファイル名.
		string					swfName,
		// 外部からバイト列でロードするか.
		bool 					fromByteStream,
		// 背景色.
		Color32          		backgroundColor,
        // レンダーターゲット.
        RenderTexture           renderTarget = null,
		// 縮小モード.(デフォルト).
		ScaleModeType 			scaleModeType = ScaleModeType.SM_ShowAll,
        // ライブラリ名
        string                  movieName = null
	)
	{
		//シーン上カメラをサーチする
		SFCamera camera = GameObject.FindObjectOfType (typeof (SFCamera)) as SFCamera;
		// Without an SFCamera in the scene nothing is created, and default(T) is returned, which
		// is null for class types.
		if (camera == null) {
			//見つからなければ終了
			return default (T);
		}
		
		int movieIndex = 1;
		bool isDrag = false;
		bool isTouchMode = false;
		bool isScreenSizeBasedResult = true;
		int x = 0;
		int y = 0;
		int viewWidth = 0;
		int viewHeight = 0;
		int byteStreamLength = 0;
		IntPtr streamIntPtr = IntPtr.Zero;
		byte[] byteStream = null;

		// A render target fixes the view to its own size at origin 0,0, with touch mode on and
		// results not based on screen size; a 512x256 texture gives 0,0,512,256. Otherwise the
		// camera's viewport is used.
		if (renderTarget != null) {

			// 指定されたレンダーテクスチャxyを(0,0)とする
			x = 0;
			y = 0;
			viewWidth = renderTarget.width;
			viewHeight = renderTarget.height;

			// 強制的にタッチモードTRUE推奨
			isTouchMode = true;
			isScreenSizeBasedResult = false;

		} else {

			SFCamera.GetViewport (ref x, ref y, ref viewWidth, ref viewHeight);
		}

		//非アセットバンドル
		bool loaded = false;
		if(fromByteStream)
		{
			String swf_key = AssetBundleManager.GetFilenameByPath(swfName);
			
			//アセットバンドル
			if(AssetBundleManager.IsAssetBundle(swf_key))
			{
				// The bytes are copied out of the bundle's main TextAsset before the bundle is
				// unloaded with false, which keeps loaded objects, and the bundle's request entry
				// is then reset.
				DebugEx.LogWarning("SWF using asset bundle. " + swf_key);
				//Get swf asset
			    AssetBundle ab = AssetBundleManager.GetAssetBundle(swf_key);
			    TextAsset t =  ab.mainAsset as TextAsset;
			    byteStream = t.bytes;
			    //Unload bundle
			    ab.Unload(false);
			    //Remove from request queue
			    AssetBundleManager.ResetRequest(swf_key);
			}
			//STREAMING_ASSETS
			else
			{
				DebugEx.LogWarning("SWF using streaming assets. " + swfName);
				byteStream = LoadFileToMemory(swfName);
			}

			// 成功.
			if (byteStream != null && byteStream.Length > 0)
			{
				// The managed bytes are copied into memory from AllocCoTaskMem, whose pointer and
				// length go into the creation params. Null or empty bytes leave loaded false, so
				// default(T) is returned.
				loaded = true;
				byteStreamLength = byteStream.Length;
				streamIntPtr = new IntPtr ();
				streamIntPtr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem (byteStreamLength);
				System.Runtime.InteropServices.Marshal.Copy (byteStream, 0, streamIntPtr, byteStreamLength);
			}
			// 失敗.
			else
			{
				DebugEx.Log ("Unable to load swf!");
			}
		}
		else
		{
			// Without a byte stream the pointer stays zero and the length 0, and the movie is
			// created from assetPath.
			loaded = true;
		}
		
		string assetPath = SFManager.GetScaleformContentPath () + swfName;
        SFMovieCreationParams cp = new SFMovieCreationParams(assetPath,
		                                                     movieIndex,
		                                                     x,
		                                                     y,
		                                                     viewWidth,
		                                                     viewHeight,
		                                                     streamIntPtr,
		                                                     byteStreamLength ,
		                                                     isDrag,
		                                                     renderTarget,
		                                                     backgroundColor,
		                                                     isTouchMode,
		                                                     scaleModeType,
		                                                     isScreenSizeBasedResult);
        
        // IDをセットする
        
        if (movieName != null)
        {
            cp.MovieName = movieName;
        }
        
        
		if (loaded)
		{
			// T needs a public constructor accepting the camera, its SFManager and the creation
			// params in that order, as the constructor of SwfMovie does.
			return (T)Activator.CreateInstance (typeof(T),
			                                     new System.Object [] {
				camera,
				camera.GetSFManager (),
				cp,
			});
        }

		DebugEx.Log ("Unable to load swf named: " + swfName);
		return default (T);
	}
}
