/*
 * Unpacks text assets from an AssetBundle into files on local storage, either at once or spread
 * over several frames. A manifest asset named by FILE_LIST holds whitespace-separated entries of
 * the form name,extension. Each named asset's bytes are written to the folder from GetResourcePath
 * as name.extension, with a leading underscore in the name turned into a dot. The static entry
 * points look up one scene instance on first use and keep it in pthis, so a component must be
 * active in the scene before Unpack or UnpackAsync is called. The asynchronous path reports
 * progress only through asyncLoadStatus, which callers poll with GetAsyncLoadStatus.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;



namespace Contra {

	public class AssetBundleUnpacker : MonoBehaviour
	{
		#region Constant
		/// <summary>
		/// Name of the manifest asset inside the bundle; both unpack paths stop at once if the
		/// bundle lacks it.
		/// </summary>
		private const string FILE_LIST = "fileList";
		#endregion

		#region Member Variable
		/// <summary>
		/// Values of asyncLoadStatus: UnpackAsync sets LOADING, and the coroutine ends it as FINISH
		/// or ERROR.
		/// </summary>
		public const int ASYNC_LOAD_STATUS_ERROR = -1;
		public const int ASYNC_LOAD_STATUS_UNSET = 0;
		public const int ASYNC_LOAD_STATUS_LOADING = 1;
		public const int ASYNC_LOAD_STATUS_FINISH = 2;
		public int asyncLoadStatus = ASYNC_LOAD_STATUS_UNSET;
		#endregion

		#region Static member variable
		/// <summary>
		/// Scene instance cached by the first Unpack or UnpackAsync call that finds one; it stays
		/// null until then.
		/// </summary>
		static AssetBundleUnpacker pthis = null;
		#endregion

		#region Static member function
		/// <summary>
		/// Returns temporaryCachePath on the Windows player, the Windows editor and iPhone,
		/// persistentDataPath on Android, and null elsewhere. With null, both unpack paths write
		/// nothing yet still report success.
		/// </summary>
		public static string GetResourcePath()
		{
			if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
			{
				return Application.temporaryCachePath;
			}

			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				return Application.temporaryCachePath;
			}

			if (Application.platform == RuntimePlatform.Android)
			{
				return Application.persistentDataPath;
			}

			return null;
		}

		/// <summary>
		/// Returns false when no instance is found, or when the manifest is missing or cannot be
		/// loaded. Otherwise it returns true, even if some entries were skipped.
		/// </summary>
		public static bool Unpack(AssetBundle bundle)
		{
			if (AssetBundleUnpacker.pthis == null)
			{
				AssetBundleUnpacker.pthis = (AssetBundleUnpacker)AssetBundleUnpacker.FindObjectOfType(typeof(AssetBundleUnpacker));
				if (!AssetBundleUnpacker.pthis)
				{
					UnityEngine.Debug.LogError("!!!! There needs to be one active AssetBundleUnpacker script on a GameObject int your scene.");
				}
			}

			if (AssetBundleUnpacker.pthis != null)
			{
				return AssetBundleUnpacker.pthis.unpack(bundle);
			}
			return false;
		}

		/// <summary>
		/// Sets LOADING before starting the coroutine, so a caller polling right after this returns
		/// sees LOADING rather than UNSET. With no instance found, only an error is logged and the
		/// status is left as it was.
		/// </summary>
		public static void UnpackAsync(AssetBundle bundle)
		{
			if (AssetBundleUnpacker.pthis == null)
			{
				AssetBundleUnpacker.pthis = (AssetBundleUnpacker)AssetBundleUnpacker.FindObjectOfType(typeof(AssetBundleUnpacker));
				if (!AssetBundleUnpacker.pthis)
				{
					UnityEngine.Debug.LogError("!!!! There needs to be one active AssetBundleUnpacker script on a GameObject int your scene.");
				}
			}

			if (AssetBundleUnpacker.pthis != null)
			{
				AssetBundleUnpacker.pthis.asyncLoadStatus = ASYNC_LOAD_STATUS_LOADING;
				AssetBundleUnpacker.pthis.StartCoroutine(AssetBundleUnpacker.pthis.unpackImpl(bundle));
			}
		}

		/// <summary>
		/// Returns UNSET until an instance has been cached, so polling before any unpack call still
		/// works.
		/// </summary>
		public static int GetAsyncLoadStatus()
		{
			if (AssetBundleUnpacker.pthis == null)
			{
				return ASYNC_LOAD_STATUS_UNSET;
			}
			return AssetBundleUnpacker.pthis.asyncLoadStatus;
		}
		#endregion

		#region Private member function
		IEnumerator unpackImpl(AssetBundle bundle)
		{
			AssetBundleRequest req = null;
			AssetBundleRequest[] reqList = null;

			if (!bundle.Contains(AssetBundleUnpacker.FILE_LIST))
			{
				this.asyncLoadStatus = ASYNC_LOAD_STATUS_ERROR;
			}
			else {
				req = bundle.LoadAsync(AssetBundleUnpacker.FILE_LIST, typeof(TextAsset));
				if (req == null) {
					this.asyncLoadStatus = ASYNC_LOAD_STATUS_ERROR;
				}
				else {
					while (!req.isDone)
					{
						yield return null;
					}

					TextAsset list = req.asset as TextAsset;

					// Splitting with a null separator splits on every whitespace character, so
					// line breaks and spaces both separate entries, and runs of whitespace yield
					// empty entries.
					string[] audioList = list.ToString().Split((char[])null);

					// reqList is indexed like audioList; a null slot marks an entry whose asset is
					// not in the bundle.
					reqList = new AssetBundleRequest[audioList.Length];

					// All loads are started before any is awaited, so they run together; the
					// second loop then waits on each one in order.
					for (int i = 0; i < audioList.Length; i++)
					{
						string[] pair = audioList[i].Split(',');

						if (bundle.Contains(pair[0]))
						{
							reqList[i] = bundle.LoadAsync(pair[0], typeof(TextAsset));
						}
						else
						{
							reqList[i] = null;
						}
					}

					for (int i = 0; i < audioList.Length; i++)
					{
						if (reqList[i] != null)
						{
							while (!reqList[i].isDone)
							{
								yield return null;
							}

							if (string.IsNullOrEmpty(audioList[i]))
							{
								continue;
							}

							string[] pair = audioList[i].Split(',');
							// An entry with no comma has no extension and is skipped.
							if (pair.Length < 2)
							{
								continue;
							}

							string path = AssetBundleUnpacker.GetResourcePath();
							if (path != null)
							{
								TextAsset data = reqList[i].asset as TextAsset;
								string fileName= pair[0];
								// For example, the entry _config,txt is written as
								// path/.config.txt.
								if (fileName[0] == '_')
								{
									fileName = "." + fileName.Substring(1);
								}
								try
								{
									System.IO.File.WriteAllBytes(path + "/" + fileName + "." + pair[1], data.bytes);
								}
								catch (System.Exception)
								{
									// A failed write ends the unpack as an error instead of leaving it loading.
									this.asyncLoadStatus = ASYNC_LOAD_STATUS_ERROR;
									yield break;
								}
							}
						}
					}

					// Reached after every entry is processed. Entries skipped for a missing asset,
					// empty text or no extension do not turn the result into an error.
					this.asyncLoadStatus = ASYNC_LOAD_STATUS_FINISH;
				}
			}
		}

		bool unpack(AssetBundle bundle) 
		{
			if (!bundle.Contains(AssetBundleUnpacker.FILE_LIST)) {
				return false;
			}
			TextAsset list = bundle.Load(AssetBundleUnpacker.FILE_LIST, typeof(TextAsset)) as TextAsset;

			if (list == null) {
				return false;
			}

			string[] audioList = list.ToString().Split((char[])null);

			for (int i = 0; i < audioList.Length; i++)
			{
				string[] pair = audioList[i].Split(',');

				if (bundle.Contains(pair[0]))
				{
					TextAsset data = bundle.Load(pair[0], typeof(TextAsset)) as TextAsset;

					if (data != null)
					{
						string path = AssetBundleUnpacker.GetResourcePath();
						if (path != null)
						{
							string fileName= pair[0];
							if (fileName[0] == '_')
							{
								fileName = "." + fileName.Substring(1);
							}
							System.IO.File.WriteAllBytes(path + "/" + fileName  + "." + pair[1], data.bytes);
						}
					}
				}
			}
			return true;
		}
		#endregion
	}
}
