// Engine stand-in: Time, Application, Screen, Input, SystemInfo, PlayerPrefs, Debug, Resources, assets, scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Time
	{
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		/// <summary>
		/// Returns the raw deltaTime in this stub, unlike Unity, which gives a smoothed average
		/// over recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedTime { get { return time; } }
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
		internal static float timeSinceLevelLoadStart;
		public static float timeSinceLevelLoad { get { return time - timeSinceLevelLoadStart; } }
		/// <summary>
		/// deltaTime is dt times timeScale with no cap here, unlike Unity, which limits a frame's
		/// deltaTime to maximumDeltaTime.
		/// </summary>
		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt; unscaledTime += dt;
			deltaTime = dt * timeScale; time += deltaTime;
		}
		internal static void Reset() { deltaTime = unscaledDeltaTime = time = unscaledTime = timeSinceLevelLoadStart = 0f; timeScale = 1f; frameCount = 0; }
	}

	public static class Application
	{
		/// <summary>
		/// Always Android in this stub, unlike Unity, which reports the platform the game is
		/// actually running on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return true; } }
		public static string version { get; set; } = "1.0.0";
		public static string identifier { get { return "com.example.game"; } }
		public static string bundleIdentifier { get { return identifier; } }
		public static string productName { get { return "Game"; } }
		public static string unityVersion { get { return "5.6.0f1"; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		/// <summary>
		/// Defaults to 30 here, unlike Unity, whose default is -1, meaning the platform's own
		/// default rate.
		/// </summary>
		public static int targetFrameRate { get; set; } = 30;
		public static bool runInBackground { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; }
		public static string persistentDataPath { get { return Host.DataFolder("persistent"); } }
		public static string temporaryCachePath { get { return Host.DataFolder("cache"); } }
		public static string streamingAssetsPath { get { return Host.DataFolder("StreamingAssets"); } }
		public static string dataPath { get { return Host.DataFolder("Data"); } }
		public static int loadedLevel { get { return SceneManagement.SceneManager.GetActiveScene().buildIndex; } }
		public static string loadedLevelName { get { return Host.CurrentScene; } }
		public static bool isLoadingLevel { get; internal set; }

		public static void Quit() { Host.QuitRequested = true; Debug.Log("Application.Quit"); }
		public static void OpenURL(string url) { Host.OpenedUrls.Add(url); Debug.Log("Application.OpenURL " + url); }
		public static void LoadLevel(string name) { Host.RequestScene(name, false); }
		public static void LoadLevel(int index) { Host.RequestScene(SceneManagement.SceneManager.NameOf(index), false); }
		public static AsyncOperation LoadLevelAsync(string name) { return Host.RequestScene(name, false); }
		public static AsyncOperation LoadLevelAsync(int index) { return Host.RequestScene(SceneManagement.SceneManager.NameOf(index), false); }
		public static void LoadLevelAdditive(string name) { Host.RequestScene(name, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Host.RequestScene(name, true); }

		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void RaiseLog(string message, string stack, LogType type) { logMessageReceived?.Invoke(message, stack, type); }
		public static void RegisterLogCallback(LogCallback handler) { logMessageReceived += handler; }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 720;
		public static int height { get; private set; } = 1280;
		public static float dpi { get { return 320f; } }
		public static bool fullScreen { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly List<KeyCode> queued = new List<KeyCode>();
		public static Vector3 mousePosition { get; set; }
		/// <summary>
		/// Always 0 in this stub, so touches is empty and GetTouch throws for every index; Unity
		/// reports the real touches on the device.
		/// </summary>
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static bool touchSupported { get { return true; } }
		public static bool multiTouchEnabled { get; set; }
		public static bool anyKey { get { return held.Count > 0; } }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKey(string name) { return GetKey(Parse(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }
		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }
		/// <summary>
		/// GetAxis, GetAxisRaw and the GetButton calls ignore their name and give 0 or false,
		/// unlike Unity, which reads the configured input axes and throws ArgumentException for a
		/// name that is not set up.
		/// </summary>
		public static float GetAxis(string axisName) { return 0f; }
		public static float GetAxisRaw(string axisName) { return 0f; }
		public static bool GetButton(string buttonName) { return false; }
		public static bool GetButtonDown(string buttonName) { return false; }
		public static bool GetButtonUp(string buttonName) { return false; }
		/// <summary>
		/// An unknown key name gives KeyCode.None here, so the string lookups return false, unlike
		/// Unity, which throws ArgumentException for a key name it does not know.
		/// </summary>
		static KeyCode Parse(string name)
		{
			if (name == "escape") return KeyCode.Escape;
			if (name == "return" || name == "enter") return KeyCode.Return;
			if (name == "space") return KeyCode.Space;
			if (name == "left") return KeyCode.LeftArrow;
			if (name == "right") return KeyCode.RightArrow;
			if (name == "up") return KeyCode.UpArrow;
			if (name == "down") return KeyCode.DownArrow;
			return Enum.TryParse(name, true, out KeyCode k) ? k : KeyCode.None;
		}

		static readonly Dictionary<KeyCode, int> holding = new Dictionary<KeyCode, int>();

		/// <summary>Stand-in only: a key (or mouse button) pressed and released over the next two frames, as a person would.</summary>
		public static void Press(KeyCode key) { Hold(key, 1); }
		/// <summary>Stand-in only: a key (or mouse button) held down for the next frames, then released.</summary>
		public static void Hold(KeyCode key, int frames) { queued.Add(key); holding[key] = Math.Max(1, frames); }
		internal static void BeginFrame()
		{
			down.Clear();
			up.Clear();
			foreach (var k in held)
				if (!holding.TryGetValue(k, out var n) || --n <= 0) { up.Add(k); holding.Remove(k); }
				else holding[k] = n;
			// As in Unity, a key is no longer held in the frame it goes up.
			held.ExceptWith(up);
			foreach (var k in queued) { down.Add(k); held.Add(k); }
			queued.Clear();
		}
		internal static void Clear() { held.Clear(); down.Clear(); up.Clear(); queued.Clear(); holding.Clear(); }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "StandIn Phone"; } }
		public static string deviceName { get { return "standin"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string deviceUniqueIdentifier { get { return "0000000000000000standin"; } }
		public static string operatingSystem { get { return "Android OS 10 / API-29"; } }
		public static string processorType { get { return "ARM64"; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int systemMemorySize { get { return 4096; } }
		public static string graphicsDeviceName { get { return "StandIn GPU"; } }
		public static string graphicsDeviceVendor { get { return "StandIn"; } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static bool supportsGyroscope { get { return false; } }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string file;

		static Dictionary<string, object> Values
		{
			get
			{
				var path = Path.Combine(Host.DataFolder(""), "PlayerPrefs.json");
				if (values != null && file == path) return values;
				file = path;
				values = new Dictionary<string, object>();
				if (File.Exists(path))
				{
					using var doc = JsonDocument.Parse(File.ReadAllText(path));
					foreach (var p in doc.RootElement.EnumerateObject())
					{
						var v = p.Value;
						if (v.ValueKind == JsonValueKind.String) values[p.Name] = v.GetString();
						else if (v.TryGetInt32(out int i) && !v.GetRawText().Contains('.')) values[p.Name] = i;
						else values[p.Name] = (float)v.GetDouble();
					}
				}
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
		/// <summary>
		/// Each setter and delete writes the whole JSON file at once, unlike Unity, which keeps
		/// changes in memory until Save is called or the application quits.
		/// </summary>
		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Values[key] = value; Save(); }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
		public static void Save()
		{
			var map = Values;
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, JsonSerializer.Serialize(map.ToDictionary(p => p.Key, p => p.Value)));
		}
		internal static void Forget() { values = null; }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		/// <summary>
		/// Always false in this stub, unlike Unity, which gives true in the editor and in
		/// development builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }
		public static bool developerConsoleVisible { get; set; }
		static void Write(LogType type, object message)
		{
			var text = message == null ? "Null" : message.ToString();
			Host.Log(type, text);
			Application.RaiseLog(text, "", type);
		}
		public static void Log(object message) { Write(LogType.Log, message); }
		/// <summary>
		/// The context object is ignored by every overload here, unlike Unity, which links the log
		/// entry to that object.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
		public static void LogAssertion(object message) { Write(LogType.Assert, message); }
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
		public static void Break() { }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			SerializedData.FillDefaults(so);
			Host.WakeAsset(so);
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(string className)
		{
			foreach (var a in Host.Assemblies())
				foreach (var t in a.GetTypes()) if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
			return null;
		}
		public void SetDirty() { }
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this("") { }
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { data = bytes; }
		public string text { get { return Encoding.UTF8.GetString(data); } }
		public byte[] bytes { get { return data; } }
		public override string ToString() { return text; }
	}

	public sealed class ResourceRequest : AsyncOperation
	{
		internal Object result;
		public Object asset { get { return result; } }
	}

	/// <summary>Resources.Load reads data files under the start's resources folder; prefabs and art with no file are blank placeholders.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };

		internal static void Forget() { loaded.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			if (path == null) return null;
			type = type ?? typeof(Object);
			string file = Host.ResourceFile(path);
			string name = Path.GetFileName(path);
			if (file != null)
			{
				bool asset = file.EndsWith(".asset");
				if (asset && (type == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(type))) return LoadScriptable(file, type, name);
				if (!asset && (type == typeof(Object) || type == typeof(TextAsset)) && textExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
					return new TextAsset(File.ReadAllBytes(file)) { name = name };
				if ((file.EndsWith(".png") || file.EndsWith(".jpg")) && (type == typeof(Object) || typeof(Texture).IsAssignableFrom(type)))
				{
					var texKey = "Texture:" + path;
					if (!loaded.TryGetValue(texKey, out var tex) || !tex) { var t = new Texture2D(2, 2) { name = name }; t.LoadImage(File.ReadAllBytes(file)); loaded[texKey] = tex = t; }
					return tex;
				}
			}
			if (type == typeof(TextAsset) || typeof(ScriptableObject).IsAssignableFrom(type)) return null;
			// A prefab path with no file gives a new placeholder object instead of null, unlike
			// Unity, whose Resources.Load returns null for a missing asset; the placeholder is
			// cached under the path.
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				if (!loaded.TryGetValue(path, out var prefab) || !prefab)
				{
					if (file != null && file.EndsWith(".prefab")) loaded[path] = prefab = Host.LoadPrefab(file, name);
					else
					{
						loaded[path] = prefab = Host.MakePlaceholder(name);
						Host.PrefabBuilder?.Invoke(path, (GameObject)prefab);
					}
				}
				if (typeof(Component).IsAssignableFrom(type)) return ((GameObject)prefab).GetComponent(type);
				return prefab;
			}
			string key = type.FullName + ":" + path;
			if (!loaded.TryGetValue(key, out var art) || !art) loaded[key] = art = SerializedData.BlankAsset(type, name);
			return art;
		}

		static Object LoadScriptable(string file, Type type, string name)
		{
			using var doc = JsonDocument.Parse(File.ReadAllText(file));
			var root = doc.RootElement;
			if (root.TryGetProperty("$type", out var tn) && Host.FindType(tn.GetString()) is Type t && type.IsAssignableFrom(t)) type = t;
			if (type == typeof(Object) || type.IsAbstract) return null;
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			SerializedData.FillDefaults(so);
			SerializedData.FromJson(so, root);
			so.name = name;
			Host.WakeAsset(so);
			return so;
		}

		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type type)
		{
			var list = new List<Object>();
			foreach (var rel in Host.ResourceFolder(path))
			{
				var o = Load(rel, type);
				if (o != null && type.IsInstanceOfType(o)) list.Add(o);
			}
			return list.ToArray();
		}
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		/// <summary>
		/// The load runs at once, so the request is already complete when it is returned, unlike
		/// Unity, where the asset arrives on a later frame.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var r = new ResourceRequest { result = Load(path, type) };
			r.Complete();
			return r;
		}
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
		public static void UnloadAsset(Object assetToUnload) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		readonly string sceneName;
		internal Scene(string name) { sceneName = name; }
		public string name { get { return sceneName; } }
		/// <summary>
		/// The index comes from the order in which names are first asked for, not from build
		/// settings as in Unity; a name never seen before is appended and gets the next index.
		/// </summary>
		public int buildIndex { get { return SceneManager.IndexOf(sceneName); } }
		public bool isLoaded { get { return Host.LoadedScenes.Contains(sceneName); } }
		public bool IsValid() { return sceneName != null; }
	}

	public static class SceneManager
	{
		static readonly List<string> names = new List<string>();
		internal static int IndexOf(string name) { if (name == null) return -1; if (!names.Contains(name)) names.Add(name); return names.IndexOf(name); }
		internal static string NameOf(int index) { return index >= 0 && index < names.Count ? names[index] : index.ToString(); }
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		/// <summary>
		/// Always passes LoadSceneMode.Single, even for an additive load, unlike Unity, which
		/// passes the mode the scene was actually loaded with.
		/// </summary>
		internal static void RaiseLoaded(string name) { sceneLoaded?.Invoke(new Scene(name), LoadSceneMode.Single); }
		public static Scene GetActiveScene() { return new Scene(Host.CurrentScene); }
		public static int sceneCount { get { return Host.LoadedScenes.Count; } }
		public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
		public static void LoadScene(string name, LoadSceneMode mode) { Host.RequestScene(name, mode == LoadSceneMode.Additive); }
		public static void LoadScene(int index) { LoadScene(NameOf(index)); }
		public static AsyncOperation LoadSceneAsync(string name) { return LoadSceneAsync(name, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) { return Host.RequestScene(name, mode == LoadSceneMode.Additive); }
	}
}
