/*
 * Generic base for ScriptableObject types that load themselves by path, either straight from
 * Resources or through a ResourceManager, which may serve the asset from a downloaded bundle. Load
 * and LoadAsync pass the work to InternalProcessor, which casts the result to the concrete type
 * and logs an error when nothing usable came back.
 */
using System;
using UnityEngine;

namespace LORBERIA
{
/// <summary>
/// スクリプタブルオブジェクト処理
/// </summary>
public class ScriptableObjectProcessor<T> : ScriptableObject where T : ScriptableObjectProcessor<T>
{
	/// <summary>
	/// ロード
	/// </summary>
	/// <param name="path">パス</param>
	/// <returns>ロードしたスクリプタブルオブジェクト</returns>
	public static new T Load(string path, ResourceManager resourceManager = null)
	{
		return InternalProcessor.Load(path, resourceManager);
	}

	/// <summary>
	/// ロード（非同期）
	/// </summary>
	/// <param name="path">パス</param>
	/// <param name="callback">コールバック</param>
	public static void LoadAsync(string path, ResourceManager resourceManager, Action<bool, T> callback = null)
	{
		InternalProcessor.LoadAsync(path, resourceManager, callback);
	}
	
	// コンテンツ処理クラス
	protected class InternalProcessor
	{
		/// <summary>
		/// ロード
		/// </summary>
		/// <param name="path">パス</param>
		/// <returns>ロードしたスクリプタブルオブジェクト</returns>
		public static T Load(string path, ResourceManager resourceManager = null)
		{
			// Resources.Loadで、contentコンポーネントを読み込み
            object asset = null;
            
            if (resourceManager == null)
            {
                // Resources filters by type here, so an asset of another type gives null.
                asset = Resources.Load(path, typeof(T));
            }
            else
            {
                // The manager loads with the plain Object type, and as T turns an asset of another
                // type into null, which is then logged.
                asset = resourceManager.Load(path) as T;
            }
            
            // ロード失敗 or キャスト失敗
            T content = null;
            
            if (asset != null)
            {
                content = (T)asset;
            }

			if (content == null)
			{
				Debug.LogError("Resources load failed at path '" + path + "'.");
			}

			return content;
		}

		/// <summary>
		/// ロード（非同期）
		/// </summary>
		/// <param name="path">パス</param>
		/// <param name="callback">コールバック</param>
		public static void LoadAsync(string path, ResourceManager resourceManager, Action<bool, T> callback = null)
		{
			// resourceManager has to be set, because it is called directly. Only the asset is
			// checked, not isError, and a bundle that is registered but unfinished produces no
			// call back.
			resourceManager.Load(path,
				(bool isError, UnityEngine.Object asset) => 
				{
                    T ret = null;
                    
                    if( asset != null )
                    {
                        ret = (T)asset;
                    }
                    
                    if( ret == null )
                    {
                        Debug.LogError("Resources load failed at path '" + path + "'.");
                
                        if (callback != null)
                        {
                            callback(true, null);
                        }
                        
                        return;
					}

					if (callback != null)
					{
						callback(false, ret);
					}
					
					return;
				});
		}
	}
}
}
