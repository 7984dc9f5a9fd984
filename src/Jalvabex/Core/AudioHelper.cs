/*
 * Starts or restarts the USnd audio module. It terminates and re-initializes AudioManager, then
 * loads the master, category and label tables from asset bundles, then clips from Resources, then
 * sound bundles from the cache, which replace clips of the same name. BootOrRebootAudioModule
 * steps each loader by hand, so setting PauseBootOrRebootAudioModule holds the boot between
 * yields. The status moves from Terminated to Initializing to Ready, and CanUseAudioModule is true
 * only at Ready. ApplyMasterVolumeFromSystemData copies the saved sound settings into the BGM and
 * SE master volumes.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using USnd;
using Jalvabex.AssetBundles;

namespace Jalvabex.Core
{
	public static class AudioHelper
	{
		private enum AudioModuleBootStatus
		{
			Terminated,
			Initializing,
			Ready,
		}

		public static bool CanUseAudioModule {
			get { return AudioHelper.audioModuleBootStatus == AudioHelper.AudioModuleBootStatus.Ready; }
		}

		private const string localAudioPath = "Sound";
		private const string masterTableName = "sound@mastersettings";
		private const string categoryTableName = "sound@categorysettings";
		private const string labelTableName = "sound@labelsettings";

		/// <summary>
		/// Checked before each step of a loader, so a pause takes effect at the next yield and
		/// never in the middle of a step.
		/// </summary>
		private static bool pauseBootOrRebootAudioModule = false;
		private static AudioModuleBootStatus audioModuleBootStatus = AudioModuleBootStatus.Terminated;

		private static string getCrc(string assetBundleName)
		{
			// The checksum sits in a side file named after the bundle with ".crc" added, in the
			// bundle cache folder.
			string metaPath = Path.Combine(AssetBundleManager.CachePath, string.Format("{0}.crc", AssetBundleManager.GetFilenameByUrl(assetBundleName)));
			string crc = string.Empty;

			if (!File.Exists(metaPath))
			{
				// A missing file gives an empty string. A read error is logged and also gives an
				// empty string.
				return crc;
			}
			
			try
			{
				StreamReader reader = new StreamReader(metaPath, System.Text.Encoding.UTF8);
				// Only line-break characters are trimmed from the ends. Spaces stay.
				crc = reader.ReadToEnd().Trim(new char[]{'\n', '\r'});
				reader.Close();
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
			}
			
			return crc;
		}

		private static IEnumerator loadTablesFromAssetBundle()
		{
			// The loop below polls each frame while the status is Access. Any other status ends
			// the wait, whether the load worked or not, and a null bundle is handled after it.
			AssetBundleManager.Request(masterTableName, 300, getCrc(AudioHelper.masterTableName));
			while (true)
			{
				AssetBundleManager.Status status = AssetBundleManager.GetStatus(AudioHelper.masterTableName);
				if (status != AssetBundleManager.Status.Access)
				{
					break;
				}
				yield return null;
			}
			AssetBundle masterTableAssetBundle = AssetBundleManager.GetAssetBundle(AudioHelper.masterTableName);
			// A missing bundle or main TextAsset only logs a warning, so boot goes on without that
			// table.
			if (masterTableAssetBundle != null && masterTableAssetBundle.LoadMainAsset<TextAsset>() != null)
			{
				AudioManager.LoadBinaryTable(masterTableAssetBundle.LoadMainAsset<TextAsset>().bytes);
			}
			else
			{
				Debug.LogWarning("A master table is not found !");
			}
			// The bundle is released once its bytes are handed to AudioManager.
			AssetBundleManager.Release(AudioHelper.masterTableName);
			yield return null;
			
			
			// The tables load one after another in this order: master, category, label.
			AssetBundleManager.Request(categoryTableName, 300, getCrc(AudioHelper.categoryTableName));
			while (true)
			{
				AssetBundleManager.Status status = AssetBundleManager.GetStatus(AudioHelper.categoryTableName);
				if (status != AssetBundleManager.Status.Access)
				{
					break;
				}
				yield return null;
			}
			AssetBundle categoryTableAssetBundle = AssetBundleManager.GetAssetBundle(AudioHelper.categoryTableName);
			if (categoryTableAssetBundle != null && categoryTableAssetBundle.LoadMainAsset<TextAsset>() != null)
			{
				AudioManager.LoadBinaryTable(categoryTableAssetBundle.LoadMainAsset<TextAsset>().bytes);
			}
			else
			{
				Debug.LogWarning("A category table is not found !");
			}
			AssetBundleManager.Release(AudioHelper.categoryTableName);
			yield return null;
			
			
			AssetBundleManager.Request(labelTableName, 300, getCrc(AudioHelper.labelTableName));
			while (true)
			{
				AssetBundleManager.Status status = AssetBundleManager.GetStatus(AudioHelper.labelTableName);
				if (status != AssetBundleManager.Status.Access)
				{
					break;
				}
				yield return null;
			}
			AssetBundle lableTableAssetBundle = AssetBundleManager.GetAssetBundle(AudioHelper.labelTableName);
			if (lableTableAssetBundle != null && lableTableAssetBundle.LoadMainAsset<TextAsset>() != null)
			{
				AudioManager.LoadBinaryTable(lableTableAssetBundle.LoadMainAsset<TextAsset>().bytes);
			}
			else
			{
				Debug.LogWarning("A label table is not found !");
			}
			AssetBundleManager.Release(AudioHelper.labelTableName);
		}

		private static IEnumerator loadAudiosFromResources()
		{
			// Clips come from the Resources/Sound folder. If there are none, the method ends at
			// once and label binding is skipped here.
			AudioClip[] audios = Resources.LoadAll<AudioClip>(AudioHelper.localAudioPath);
			if (audios == null || audios.Length <= 0)
			{
				yield break;
			}

			AudioManager.AddAudioClip(audios);
			AudioManager.SetAudioClipToLabelAll();
		}

		private static IEnumerator loadAudiosFromAssetBundle()
		{
			// Every top-level file in the cache that matches sound@*.unity3d is requested, one at
			// a time.
			string[] soundPaths = Directory.GetFiles(AssetBundleManager.CachePath, "sound@*.unity3d", SearchOption.TopDirectoryOnly);
			foreach (string path in soundPaths)
			{
				string file = Path.GetFileName(path);
				AssetBundleManager.Request(file, 300, getCrc(file));
				while (true)
				{
					AssetBundleManager.Status status = AssetBundleManager.GetStatus(file);
					if (status != AssetBundleManager.Status.Access)
					{
						break;
					}
					yield return null;
				}
				AssetBundle assetBundle = AssetBundleManager.GetAssetBundle(file);
				AudioClip audioClip = assetBundle != null ? assetBundle.LoadMainAsset<AudioClip>() : null;
				if (audioClip != null)
				{
					// Removing, then adding, lets a bundle clip replace a Resources clip of the
					// same name. Bundles load after Resources, so bundle clips win.
					AudioManager.RemoveAudioClip(audioClip.name);
					AudioManager.AddAudioClip(audioClip);
				}
				else
				{
					// Only bundles with no clip are released. A bundle whose clip was added stays
					// requested.
					AssetBundleManager.Release(file);
				}
				yield return null;
			}

			// Labels are bound again after all bundle clips are in.
			AudioManager.SetAudioClipToLabelAll();
		}

		public static bool PauseBootOrRebootAudioModule
		{
			get { return AudioHelper.pauseBootOrRebootAudioModule; }
			set { AudioHelper.pauseBootOrRebootAudioModule = value; }
		}

		public static IEnumerator BootOrRebootAudioModule()
		{
			// A call made while a boot is running returns at once. From Ready or Terminated it
			// does a full reboot.
			if (AudioHelper.audioModuleBootStatus == AudioModuleBootStatus.Initializing)
			{
				yield break;
			}

			AudioHelper.audioModuleBootStatus = AudioModuleBootStatus.Initializing;

			// Terminating first throws away the tables and clips loaded before.
			AudioManager.Terminate();
			AudioManager.Initialize();

			IEnumerator assetBundleTableLoader = AudioHelper.loadTablesFromAssetBundle();
			while (true)
			{
				if (AudioHelper.pauseBootOrRebootAudioModule)
				{
					yield return null;
				}
				else
				{
					if (assetBundleTableLoader.MoveNext())
					{
						// Passing Current on lets the loader's own yields reach Unity's coroutine
						// runner.
						yield return assetBundleTableLoader.Current;
					}
					else
					{
						break;
					}
				}
			}

			IEnumerator resourcesAudiosLoader = AudioHelper.loadAudiosFromResources();
			while (true)
			{
				if (AudioHelper.pauseBootOrRebootAudioModule)
				{
					yield return null;
				}
				else
				{
					if (resourcesAudiosLoader.MoveNext())
					{
						yield return resourcesAudiosLoader.Current;
					}
					else
					{
						break;
					}
				}
			}

			IEnumerator assetBundleAudiosLoader = AudioHelper.loadAudiosFromAssetBundle();
			while (true)
			{
				if (AudioHelper.pauseBootOrRebootAudioModule)
				{
					yield return null;
				}
				else
				{
					if (assetBundleAudiosLoader.MoveNext())
					{
						yield return assetBundleAudiosLoader.Current;
					}
					else
					{
						break;
					}
				}
			}

			// Ready is set only after all three loaders have finished.
			AudioHelper.audioModuleBootStatus = AudioModuleBootStatus.Ready;
		}

		public static void ApplyMasterVolumeFromSystemData()
		{
			if (!SystemData.GetSoundOff())
			{
				// -1 means the volume was never set and maps to full volume 1.
				float bgm = SystemData.GetBgmVolume() != -1f ? SystemData.GetBgmVolume() : 1f;
				float se = SystemData.GetSeVolume() != -1f ? SystemData.GetSeVolume() : 1f;

				AudioManager.SetMasterVolume("BGM", bgm);
				AudioManager.SetMasterVolume("SE",  se);
			}
			else
			{
				// With sound off, both volumes are 0 whatever values are stored.
				AudioManager.SetMasterVolume("BGM", 0);
				AudioManager.SetMasterVolume("SE", 0);
			}
		}
	}
}
