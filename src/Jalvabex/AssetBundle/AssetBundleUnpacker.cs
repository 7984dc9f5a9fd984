/*
 * Extracts files stored as text assets in an asset bundle and writes them under the sound save
 * path. The bundle must hold a text asset named fileList whose entries read name,extension. Each
 * named asset's bytes are written to the save path plus name plus '.' plus extension. The static
 * entry points find one AssetBundleUnpacker in the scene and cache it. Unpack works in one call,
 * while UnpackAsync runs a coroutine on that instance and reports through asyncLoadStatus, which
 * GetAsyncLoadStatus reads.
 */
using UnityEngine;
using System.Collections;

namespace JALVABEX.AssetBundle
{
	/// <summary>
	/// AssetBundleに設置されたデータを展開するためのスクリプト
	/// </summary>
	public class AssetBundleUnpacker : MonoBehaviour
	{
		/// <summary>
		/// Values of asyncLoadStatus: ERROR on a missing list, a failed list request or a write
		/// failure; LOADING while the coroutine runs; FINISH once every entry has been handled.
		/// </summary>
		public const int ASYNC_LOAD_STATUS_ERROR = -1;
		public const int ASYNC_LOAD_STATUS_UNSET = 0;
		public const int ASYNC_LOAD_STATUS_LOADING = 1;
		public const int ASYNC_LOAD_STATUS_FINISH = 2;

		private const string FILE_LIST = "fileList";

		[HideInInspector]
		public int	asyncLoadStatus;
		
		/// <summary>
		/// The one scene instance, found by Unpack or UnpackAsync on first use and reused after
		/// that; GetAsyncLoadStatus reports UNSET until then.
		/// </summary>
		private static AssetBundleUnpacker pthis = null;

		private static string GetSavePath()
		{
			return SoundAssetBundleManager.GetSoundSavePath();
		}

		/// <summary>
		/// Tells whether filePath resolves inside the directory that savePath plus a name lands in,
		/// so an entry name holding '..' cannot write elsewhere. Appending '_' before taking the
		/// directory gives that base: '/a/snd/' yields '/a/snd/', while '/a/snd' yields '/a/',
		/// since '/a/snd' plus 'x' is '/a/sndx'.
		/// </summary>
		private static bool IsUnderSavePath(string savePath, string filePath)
		{
			string baseDir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(savePath + "_"));
			if (baseDir == null) {
				return false;
			}
			if (!baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) && !baseDir.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString())) {
				baseDir += System.IO.Path.DirectorySeparatorChar;
			}
			string fullPath = System.IO.Path.GetFullPath(filePath);
			// An ordinal prefix test against the base with a trailing separator, so a sibling such
			// as '/a/snd2' does not pass for '/a/snd/'.
			return fullPath.StartsWith(baseDir, System.StringComparison.Ordinal);
		}

		private void Start () 
		{
		}

		private void Update () 
		{
		}

		/// <summary>
		/// Returns false when no AssetBundleUnpacker is in the scene; otherwise returns the result
		/// of the one-call unpack.
		/// </summary>
		public static bool Unpack( UnityEngine.AssetBundle bundle )
		{
			if (pthis == null) {
				pthis = FindObjectOfType(typeof(AssetBundleUnpacker)) as AssetBundleUnpacker;
				if (!pthis) {
					Debug.LogError ("!!!! There needs to be one active AssetBundleUnpacker script on a GameObject int your scene.");
				}
			}
			if (pthis != null) {
				return pthis.unpack( bundle );
			}
			return false;
		}

		/// <summary>
		/// LOADING is set before the coroutine starts, so a caller polling GetAsyncLoadStatus right
		/// after sees the run as begun. Without an instance nothing starts and the status is left
		/// as it was.
		/// </summary>
		public static void UnpackAsync( UnityEngine.AssetBundle bundle )
		{
			if (pthis == null) {
				pthis = FindObjectOfType(typeof(AssetBundleUnpacker)) as AssetBundleUnpacker;
				if (!pthis) {
					Debug.LogError ("!!!! There needs to be one active AssetBundleUnpacker script on a GameObject int your scene.");
				}
			}
			if (pthis != null) {
				Debug.Log ("!!!! asset unpack start");
				pthis.asyncLoadStatus = ASYNC_LOAD_STATUS_LOADING;
				pthis.StartCoroutine( pthis.unpackImpl(bundle) );
			}
		}

		public static int GetAsyncLoadStatus()
		{
			if (pthis == null) {
				return ASYNC_LOAD_STATUS_UNSET;
			}
			return pthis.asyncLoadStatus;
		}

		/// <summary>
		/// Starts every entry's asynchronous load first, then waits for them in list order and
		/// writes each file once its request is done. A write failure sets ERROR and ends the run,
		/// leaving files already written in place. Entries missing from the bundle, with null data
		/// or with a rejected name are skipped, and the run can still end in FINISH.
		/// </summary>
		private IEnumerator unpackImpl(UnityEngine.AssetBundle bundle)
		{
			AssetBundleRequest req = null;

			if( !bundle.Contains(FILE_LIST) ) {
				asyncLoadStatus = ASYNC_LOAD_STATUS_ERROR;
				Debug.Log("!!!! fileList not found asset bundle");
				yield break;
			}
			Debug.Log("!!!! fileList load");
			req = bundle.LoadAsync( FILE_LIST, typeof(TextAsset) );
			if (req == null) {
				asyncLoadStatus = ASYNC_LOAD_STATUS_ERROR;
				Debug.Log("!!!! fileList load async error");
				yield break;
			}
			while( !req.isDone )
			{
				Debug.Log("!!!! fileList load wait");
				yield return null;
			}
			TextAsset list = (TextAsset)req.asset;
			// An empty separator array makes Split break on whitespace, so entries may be
			// separated by spaces or line breaks.
			string[] audioList = list.ToString().Split(new char[0]);
			
			// reqList[i] matches audioList[i]; a null slot marks an entry whose asset is not in
			// the bundle.
			AssetBundleRequest[] reqList = new AssetBundleRequest[audioList.Length];
			
			for( int i=0; i<audioList.Length; i++ )
			{
				// An entry without a comma is skipped with a warning when its asset exists in
				// the bundle.
				string[] pair = audioList[i].Split(new char[]{','});
				if( bundle.Contains( pair[0] ) ) {
					Debug.Log("!!!! load async:" + pair[0]);
					reqList[i] = bundle.LoadAsync( pair[0], typeof(TextAsset) );
				} else {
					reqList[i] = null;
				}
			}
			for( int i=0; i<audioList.Length; i++ )
			{
				if (reqList[i] != null) {
					while( !reqList[i].isDone )
					{
						yield return null;
					}

					string[] pair = audioList[i].Split(new char[]{','});
					string path = GetSavePath();
					// With no save path every entry is passed over, and the status still ends as
					// FINISH.
					if(path!=null)
					{
						TextAsset data = (TextAsset)reqList[i].asset;
						if (data == null) {
							Debug.LogWarning (pair [0] + " is null.");
							continue;
						}
						// '_'を'.'へ変換
						string fileName = pair [0];
						// For example, the entry '_abc,ogg' is written as '.abc.ogg' under the
						// save path.
						fileName = fileName.StartsWith ("_") ? "." + fileName.Substring (1) : fileName;
						if (pair.Length < 2) {
							Debug.LogWarning ("invalid file name: " + pair [0]);
							continue;
						}
						string filePath = path + fileName + "." + pair [1];
						if (!IsUnderSavePath(path, filePath)) {
							Debug.LogWarning ("invalid file name: " + pair [0]);
							continue;
						}
						
						try {
							System.IO.File.WriteAllBytes( filePath, data.bytes);
						} catch (System.Exception e) {
							asyncLoadStatus = ASYNC_LOAD_STATUS_ERROR;
							Debug.LogWarning ("write error: " + filePath + " " + e.Message);
							yield break;
						}
						Debug.Log("!!!! write file: " + filePath);
					}
				}
			}

			asyncLoadStatus = ASYNC_LOAD_STATUS_FINISH;
			Debug.Log("!!!! load finish");
		}
		
		/// <summary>
		/// Uses the same list format and name checks as unpackImpl, but loads and writes
		/// synchronously. Returns false only when fileList is missing or fails to load; once the
		/// list is read it returns true, however many files were written.
		/// </summary>
		private bool unpack( UnityEngine.AssetBundle bundle )
		{
			if( !bundle.Contains(FILE_LIST) ) {
				Debug.Log("!!!! fileList not found asset bundle");
				return false;
			}
			      
			TextAsset list = (TextAsset)bundle.Load( FILE_LIST, typeof(TextAsset) );
			if (list == null) {
				Debug.Log("!!!! fileList load error");
				return false;
			}
			
			string path = GetSavePath();
			string[] audioList = list.ToString().Split(new char[0]);
			
			for( int i=0; i<audioList.Length; i++ )
			{
				string[] pair = audioList[i].Split(new char[]{','});
				
				if( bundle.Contains(pair[0]) ) {
					TextAsset data = (TextAsset)bundle.Load( pair[0], typeof(TextAsset) );
					if( data!=null  && path!=null) {
						// '_'を'.'へ変換
						string fileName = pair[0].StartsWith("_") ? "." + pair[0].Substring(1) : pair[0];
						string filePath = path + fileName + "." + pair[1];
						if (IsUnderSavePath(path, filePath)) {
							System.IO.File.WriteAllBytes( filePath, data.bytes);
						} else {
							Debug.LogWarning("invalid file name: " + pair[0]);
						}
					}
				}
			}
			return true;
		}
	}
}
