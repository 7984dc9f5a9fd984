/*
 * Loads a Scaleform movie's bytes and builds a movie object around them. CreateSwf finds the
 * scene's SFCamera and takes the viewport either from a given render texture or from the camera.
 * When asked for a byte stream, it gets the bytes from an asset bundle or through LoadFileToMemory
 * and copies them into unmanaged memory. The bytes, sizes and flags go into one
 * SFMovieCreationParams, and the movie type T is built by reflection from the camera, its
 * SFManager and those parameters.
 */
using UnityEngine;
using System;
using Scaleform;
using System.IO;
using JALVABEX.AssetBundle;

namespace JALVABEX.App
{
	public class SwfUtil {

		public static byte[] LoadFileToMemory(string filename)
		{

			string filepath = System.IO.Path.Combine (Application.streamingAssetsPath, filename);
			if (filepath.Contains ("jar:file://")) {
				var load = new WWW(filepath);
				// Spins on the calling thread until the download is done, so the bytes come back
				// from this same call.
				while (!load.isDone) {
				}
				return load.bytes;
			} else {
				byte[] bytes = null;
				// This path is built from the Scaleform content folder, not from the
				// streaming-assets path above.
				filepath = SFManager.GetScaleformContentPath() + filename;

				try
				{
					using(var filestream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
					{
						using(var reader = new BinaryReader(filestream))
						{	
							// The length is cast to int, so one read holds at most int.MaxValue
							// bytes.
							bytes = reader.ReadBytes((int)filestream.Length);
						}
					}
					return bytes;
				}
				catch(Exception ex)
				{
					Debug.Log(string.Format("Loading file failed with message = '{0}'", ex.Message));
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Returns default(T) when the scene has no SFCamera or the byte stream cannot be loaded. T
		/// needs a constructor taking the SFCamera, its SFManager and an SFMovieCreationParams,
		/// because Activator.CreateInstance looks it up by those argument types.
		/// </summary>
		public static T CreateSwf<T>(string swfName, bool fromByteStream, Color32 backgroundColor, RenderTexture renderTarget = null, ScaleModeType scaleModeType = ScaleModeType.SM_ShowAll, string movieName = null) {
			SFCamera sfCamera = UnityEngine.Object.FindObjectOfType(typeof(SFCamera)) as SFCamera;
			if (sfCamera == null)
				return default(T);
			
			int renderMode = 1;
			
			bool ignoreUpdates = false;
			bool renderTargetCreated = false;
			bool autoMatchOrthoCameraViewport = true;
			
			int x = 0;
			int y = 0;
			int width = 0;
			int height = 0;
			int swfByteStreamLen = 0;
			IntPtr swfByteStream = IntPtr.Zero;
			byte[] bytes = null;
			
			// With a render target, the movie fills the whole texture from 0,0 and is not matched
			// to the ortho camera viewport; otherwise SFCamera.GetViewport fills the four values
			// by reference.
			if (renderTarget != null) 
			{
				x = 0;
				y = 0;
				width = renderTarget.width;
				height = renderTarget.height;
				renderTargetCreated = true;
				autoMatchOrthoCameraViewport = false;
			} else {
				SFCamera.GetViewport(ref x, ref y, ref width, ref height);
			}
			
			
			bool success = false;
			if (fromByteStream) 
			{
				// The bundle's main asset is read as a TextAsset for its raw bytes. The bundle is
				// then unloaded with false, which keeps the loaded asset, and its request is
				// reset.
				if(AssetBundleManager.IsAssetBundle(swfName)) 
				{
					Debug.LogWarning ("SWF using asset bundle. " + swfName);
					var bundle = AssetBundleManager.GetAssetBundle (swfName);
					var txtAsset = bundle.mainAsset as TextAsset;
					bytes = txtAsset.bytes;
					bundle.Unload (false);
					AssetBundleManager.ResetRequest (swfName);
				} 
				else 
				{
					Debug.LogWarning("SWF using streaming assets. " + swfName);
					bytes = LoadFileToMemory(swfName);
				}
				// Null or empty bytes leave success false, so no movie is made.
				if(bytes!=null && bytes.Length>0) 
				{
					success = true;
					swfByteStreamLen = bytes.Length;
					swfByteStream = new IntPtr( );
					// The bytes are copied into a COM task memory block whose pointer goes into
					// the parameters; this method does not free it.
					swfByteStream = System.Runtime.InteropServices.Marshal.AllocCoTaskMem( swfByteStreamLen );
					System.Runtime.InteropServices.Marshal.Copy( bytes, 0, swfByteStream, swfByteStreamLen );
				} else {
					Debug.Log("Unable to load swf!");
				}
			} else {
				// Without a byte stream the pointer stays IntPtr.Zero with length 0, and the
				// parameters carry only the content path built below.
				success = true;
			}
			
			string fsCommandSource = SFManager.GetScaleformContentPath() + swfName;
			
			SFMovieCreationParams sfParams = new SFMovieCreationParams(
				fsCommandSource, 
				renderMode,
				x, y, width, height,
				swfByteStream,
				swfByteStreamLen,
				ignoreUpdates,
				renderTarget,
				backgroundColor,
				renderTargetCreated,
				scaleModeType,
				autoMatchOrthoCameraViewport
				);
			
			if (movieName != null) {
				sfParams.MovieName = movieName;
			}
			
			if (success) 
			{
				return (T) Activator.CreateInstance(typeof(T), sfCamera, sfCamera.GetSFManager( ), sfParams);
			} else {
				Debug.Log(string.Format("Unable to load swf named: {0}", swfName));
			}
			return default(T);
		}
	}

}
