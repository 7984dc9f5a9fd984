// Stand-in for the USnd sound middleware (USnd.AudioManager, USnd.AudioDefine): plays nothing, keeps volumes, clips and the labels playing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace USnd
{
	public static class AudioDefine
	{
		public const float VOLUME_MAX = 1.0f;
		/// <summary>Fade time in milliseconds that means "the label's own fade".</summary>
		public const int DEFAULT_FADE = -1;
	}

	public class AudioManager : MonoBehaviour
	{
		static bool initialized;
		static int lastId;
		static readonly Dictionary<string, float> masterVolumes = new Dictionary<string, float> { { "BGM", 1f }, { "SE", 1f } };
		static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();
		static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
		static readonly HashSet<string> playing = new HashSet<string>();

		public static void Initialize()
		{
			initialized = true;
		}

		public static bool IsInitialized()
		{
			return initialized;
		}

		public static void Terminate()
		{
			StopAll();
			clips.Clear();
			initialized = false;
		}

		/// <summary>The tables are binary data of the middleware; the stand-in does not read them.</summary>
		public static void LoadBinaryTable(byte[] data, int tableId = 0)
		{
		}

		public static void AddAudioClip(AudioClip clip)
		{
			if (clip != null) {
				clips[clip.name] = clip;
			}
		}

		public static void AddAudioClip(AudioClip[] clipArray)
		{
			if (clipArray == null) {
				return;
			}
			foreach (AudioClip clip in clipArray) {
				AddAudioClip(clip);
			}
		}

		public static void RemoveAudioClip(string clipName)
		{
			if (clipName != null) {
				clips.Remove(clipName);
			}
		}

		public static void SetAudioClipToLabelAll()
		{
		}

		/// <summary>Starts a label (nothing is heard) and returns its play id.</summary>
		public static int Play(string label, float delay = -1f)
		{
			// Nothing ends on its own here: a label counts as playing from Play until StopLabel,
			// StopAll or Terminate, even after its sound would have finished.
			int id = ++lastId;
			if (label != null) {
				playing.Add(label);
			}
			return id;
		}

		public static int PlayOption(string label, float volume, float fadeTime)
		{
			return Play(label);
		}

		/// <summary>True while the label is playing.</summary>
		public static bool FindLabel(string label)
		{
			return label != null && playing.Contains(label);
		}

		public static void StopLabel(string label, float fadeTime = -1f)
		{
			if (label != null) {
				playing.Remove(label);
			}
		}

		/// <summary>
		/// This clears nothing, so labels of that category still count as playing for FindLabel.
		/// </summary>
		public static void StopCategory(string category, float fadeTime)
		{
		}

		public static void StopAll(float fadeTime = -1f)
		{
			playing.Clear();
		}

		public static void OnPauseLabel(string label, float fadeTime)
		{
		}

		public static void OffPauseLabel(string label, float fadeTime)
		{
		}

		public static void SetMasterVolume(string master, float volume, float fadeTime = -1f)
		{
			// The change applies at once; fadeTime is ignored.
			masterVolumes[master] = volume;
		}

		public static float GetMasterVolume(string master)
		{
			float volume;
			return masterVolumes.TryGetValue(master, out volume) ? volume : AudioDefine.VOLUME_MAX;
		}

		public static string[] GetMasterNameList()
		{
			return masterVolumes.Keys.ToArray();
		}

		public static void SetCategoryVolume(string category, float volume)
		{
			categoryVolumes[category] = volume;
		}

		public static float GetCategoryVolume(string category)
		{
			float volume;
			return categoryVolumes.TryGetValue(category, out volume) ? volume : AudioDefine.VOLUME_MAX;
		}
	}
}
