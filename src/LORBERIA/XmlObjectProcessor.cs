/*
 * Loads XML text assets by path and builds objects of a concrete type from them with
 * XmlSerializer, calling OnLoad on each result. The text comes from Resources directly or through
 * a ResourceManager, synchronously or by callback. Both paths share LoadFromTextAsset. The new()
 * constraint gives T the public parameterless constructor that XmlSerializer needs.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml.Serialization;
using Debug = UnityEngine.Debug;

namespace LORBERIA
{
/// <summary>
/// XMLベースオブジェクト
/// </summary>
public class XmlObject
{
	/// <summary>
	/// 初期化時
	/// </summary>
	public virtual void OnInit() {}
	
	/// <summary>
	/// ロード時
	/// </summary>
	public virtual void OnLoad() {}
	
	/// <summary>
	/// セーブ時
	/// </summary>
	public virtual void OnSave() {}
}

/// <summary>
/// XMLベースオブジェクト処理
/// </summary>
public class XmlObjectProcessor<T> : XmlObject where T : XmlObjectProcessor<T>, new()
{
	/// <summary>
	/// ロード
	/// </summary>
	/// <param name="path">パス</param>
	/// <returns>ロードしたXMLベースオブジェクト</returns>
	public static T Load(string path, ResourceManager resourceManager = null)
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

	// データベース処理クラス
	protected class InternalProcessor
	{
		/// <summary>
		/// ロード
		/// </summary>
		/// <param name="path">パス</param>
		/// <returns>ロードしたXMLベースオブジェクト</returns>
		public static T Load(string path, ResourceManager resourceManager = null)
		{
			TextAsset textAsset = null;
            
            if (resourceManager == null)
            {
                textAsset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
            }
            else
            {
                // Both branches ask for a TextAsset, and any other or missing asset yields null.
                // Load then returns null without logging.
                textAsset = resourceManager.Load(path, typeof(TextAsset)) as TextAsset;
            }

            T ret = null;

			if (textAsset != null)
			{
				ret = LoadFromTextAsset(textAsset);
			}
			return ret;
		}

		/// <summary>
		/// ロード（非同期）
		/// </summary>
		/// <param name="path">パス</param>
		/// <param name="callback">コールバック</param>
		public static void LoadAsync(string path, ResourceManager resourceManager, Action<bool, T> callback = null)
		{
			resourceManager.Load(path, 
                (bool isError, UnityEngine.Object asset)=>
                {
                    TextAsset textAsset = asset as TextAsset;

                    T ret = null;

                    if (textAsset != null)
                    {
                        ret = LoadFromTextAsset(textAsset);
                    }

                    // A missing text reaches the callback as true and null; the manager's isError
                    // is not consulted.
                    if (ret == null)
                    {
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
		
		// テキストアセットからロード
		private static T LoadFromTextAsset(TextAsset textAsset)
		{
			T ret = null;

			XmlSerializer serializer = new XmlSerializer(typeof(T));
			using (var stream = new StringReader(textAsset.text))
			{
				// Text that is not valid XML for T makes Deserialize throw, and nothing here
				// catches it, so the exception reaches the caller of Load or of the manager's
				// callback.
				ret = (T)serializer.Deserialize(stream);
				// OnLoad runs after every field is filled, so overrides can build derived data
				// from them.
				ret.OnLoad();
			}
			return ret;
		}
	}
}
}
