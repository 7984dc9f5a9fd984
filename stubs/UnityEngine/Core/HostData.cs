// Engine stand-in: where the host keeps the device's files and finds the resources folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.StandIn
{
	public static partial class Host
	{
		static string dataRoot = Path.Combine(Path.GetTempPath(), "standin-device");

		/// <summary>The device's storage: PlayerPrefs, persistentDataPath, temporaryCachePath. Set by the start.</summary>
		public static string DataRoot
		{
			get { return dataRoot; }
			set { dataRoot = value; PlayerPrefs.Forget(); }
		}

		/// <summary>The folder whose files Resources.Load reads (src/Resources). Set by the start.</summary>
		public static string ResourcesRoot { get; set; }

		internal static string DataFolder(string name)
		{
			var p = string.IsNullOrEmpty(name) ? dataRoot : Path.Combine(dataRoot, name);
			Directory.CreateDirectory(p);
			return p;
		}

		internal static string ResourceFile(string path)
		{
			if (ResourcesRoot == null) return null;
			var full = Path.Combine(ResourcesRoot, path.Replace('\\', '/'));
			var dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			var name = Path.GetFileName(full);
			foreach (var f in Directory.GetFiles(dir, name + ".*"))
				if (Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name + ".asset") return f;
			return null;
		}

		internal static IEnumerable<string> ResourceFolder(string path)
		{
			if (ResourcesRoot == null) yield break;
			var dir = Path.Combine(ResourcesRoot, path);
			if (!Directory.Exists(dir)) yield break;
			foreach (var f in Directory.GetFiles(dir))
				yield return Path.Combine(path, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/');
		}

		/// <summary>The assemblies loaded beside the engine (its own load context), where type names are looked up.</summary>
		internal static IEnumerable<System.Reflection.Assembly> Assemblies()
		{
			return System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(Object).Assembly).Assemblies;
		}

		internal static void WakeAsset(ScriptableObject so)
		{
			foreach (var name in new[] { "Awake", "OnEnable" })
			{
				var m = so.GetType().GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				try { m?.Invoke(so, null); }
				catch (System.Reflection.TargetInvocationException e) { LogException(e.InnerException); }
			}
		}
	}
}
