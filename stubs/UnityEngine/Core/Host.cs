// Engine stand-in: the host's part of the engine: object registry, life cycle, frame loop, coroutines,
// scene loading through a registered builder, and blank placeholders for unwritten scene and prefab content.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
	public static partial class Host
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<(Object obj, float time)> pendingDestroy = new List<(Object, float)>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
		static int suspend;
		static int assetDepth;

		/// <summary>Builds a scene by name: makes its root objects and the component that runs it. Set by the start.</summary>
		public static Action<string> SceneBuilder;
		/// <summary>Puts on a prefab's blank root the component the code says it holds (by Resources path). Set by the start.</summary>
		public static Action<string, GameObject> PrefabBuilder;
		public static string CurrentScene { get; private set; } = "";
		public static readonly List<string> LoadedScenes = new List<string>();
		public static event Action<string> SceneLoaded;
		/// <summary>Every log line: type, message.</summary>
		public static event Action<LogType, string> Logged;
		public static readonly List<string> Errors = new List<string>();
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested { get; set; }
		public static float FrameSeconds = 1f / 30f;

		public static int FrameCount { get { return Time.frameCount; } }

		// ---------------------------------------------------------------- registry
		internal static void Register(GameObject go)
		{
			go.sceneName = CurrentScene;
			go.isAsset = assetDepth > 0;
			objects.Add(go);
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (var go in objects.ToArray()) if (!go.destroyed && !go.isAsset) yield return go;
		}

		internal static List<GameObject> Roots()
		{
			var list = new List<GameObject>();
			foreach (var go in objects) if (!go.destroyed && !go.isAsset && go.transformRef.parentRef == null) list.Add(go);
			return list;
		}

		internal static int RootIndex(Transform t) { return Roots().IndexOf(t.gameObjectRef); }

		internal static IEnumerable<GameObject> Hierarchy(GameObject root, bool includeInactive)
		{
			if (root.destroyed || (!includeInactive && !root.activeSelfFlag)) yield break;
			yield return root;
			foreach (var c in root.transformRef.children.ToArray())
				foreach (var g in Hierarchy(c.gameObjectRef, includeInactive)) yield return g;
		}

		internal static List<Component> ComponentsInChildren(GameObject root, Type type, bool includeInactive)
		{
			var list = new List<Component>();
			if (!includeInactive && !root.activeInHierarchy && !root.isAsset) return list;
			foreach (var go in Hierarchy(root, includeInactive || root.isAsset))
				foreach (var c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
			// Falling back to the root's GetComponent makes the component on a placeholder root,
			// so a search that Unity would answer with nothing can return one component here.
			if (list.Count == 0 && root.IsPlaceholder && !type.IsArray)
			{
				var c = root.GetComponent(type);
				if (c != null) list.Add(c);
			}
			return list;
		}

		internal static List<Object> FindObjects(Type type, bool all)
		{
			var list = new List<Object>();
			foreach (var go in objects.ToArray())
			{
				if (go.destroyed || (!all && (go.isAsset || !go.activeInHierarchy))) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (var c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
			}
			return list;
		}

		/// <summary>Every active object in the loaded scenes, roots first, depth first.</summary>
		public static List<GameObject> ActiveObjects()
		{
			var list = new List<GameObject>();
			foreach (var r in Roots()) list.AddRange(Hierarchy(r, false));
			return list;
		}

		public static string PathOf(GameObject go)
		{
			var names = new List<string>();
			for (var t = go.transformRef; t != null; t = t.parentRef) names.Insert(0, t.gameObjectRef.name);
			return string.Join("/", names);
		}

		// ---------------------------------------------------------------- find
		internal static GameObject FindGameObject(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name.StartsWith("/");
			var path = name.Trim('/');
			int slash = path.IndexOf('/');
			string head = slash < 0 ? path : path.Substring(0, slash);
			string rest = slash < 0 ? null : path.Substring(slash + 1);
			foreach (var r in Roots())
			{
				var candidates = rooted ? new List<GameObject> { r } : Hierarchy(r, false).ToList();
				foreach (var go in candidates)
				{
					if (!go.activeInHierarchy || go.name != head) continue;
					if (rest == null) return go;
					var t = FindChild(go.transformRef, rest);
					if (t != null && t.gameObjectRef.activeInHierarchy) return t.gameObjectRef;
				}
			}
			return null;
		}

		internal static Transform FindChild(Transform t, string path)
		{
			if (path == null) return null;
			if (path == "") return t;
			foreach (var part in path.Split('/'))
			{
				if (part == "") continue;
				Transform next = null;
				foreach (var c in t.children) if (c.gameObjectRef.name == part && !c.destroyed) { next = c; break; }
				if (next == null)
				{
					// Below a placeholder each missing part of the path is made on the spot as
					// another placeholder, so the rest of the path always resolves; Unity's lookup
					// returns null instead.
					if (!t.gameObjectRef.IsPlaceholder) return null;
					next = MakeChild(t, part);
				}
				t = next;
			}
			return t;
		}

		internal static Transform MakeChild(Transform parent, string name)
		{
			assetDepth += parent.gameObjectRef.isAsset ? 1 : 0;
			try
			{
				var go = parent is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
				go.IsPlaceholder = true;
				go.sceneName = parent.gameObjectRef.sceneName;
				suspend++;
				try { go.transformRef.SetParent(parent, false); }
				finally { suspend--; }
				return go.transformRef;
			}
			finally { assetDepth -= parent.gameObjectRef.isAsset ? 1 : 0; }
		}

		/// <summary>A blank placeholder GameObject outside every scene (a prefab or bundle asset with no file).</summary>
		public static GameObject MakePlaceholder(string name)
		{
			assetDepth++;
			try
			{
				var go = new GameObject(name, typeof(RectTransform));
				go.IsPlaceholder = true;
				return go;
			}
			finally { assetDepth--; }
		}

		/// <summary>A scene's or prefab's persistent listener, which the start wires for content that is not written: RemoveAllListeners keeps it, as in Unity.</summary>
		public static void AddPersistentListener<T0>(Events.UnityEvent<T0> unityEvent, Events.UnityAction<T0> call)
		{
			unityEvent.AddPersistentCall(call);
		}

		/// <summary>A blank placeholder root object in the scene being built (scene content that is not written).</summary>
		public static GameObject MakeSceneObject(string path, Transform parent = null)
		{
			Transform t = parent;
			GameObject made = null;
			foreach (var part in path.Split('/'))
			{
				Transform next = null;
				if (t == null) { foreach (var r in Roots()) if (r.name == part) { next = r.transformRef; break; } }
				else foreach (var c in t.children) if (c.gameObjectRef.name == part) { next = c; break; }
				if (next == null)
				{
					var go = new GameObject(part, typeof(RectTransform));
					go.IsPlaceholder = true;
					if (t != null) { suspend++; try { go.transformRef.SetParent(t, false); } finally { suspend--; } }
					next = go.transformRef;
				}
				t = next;
				made = t.gameObjectRef;
			}
			return made;
		}

		// ---------------------------------------------------------------- components
		static readonly Dictionary<string, string> abstractMap = new Dictionary<string, string>
		{
			{ "UnityEngine.Renderer", "UnityEngine.MeshRenderer" },
			{ "UnityEngine.UI.Graphic", "UnityEngine.UI.Image" },
			{ "UnityEngine.UI.MaskableGraphic", "UnityEngine.UI.Image" },
			{ "UnityEngine.UI.Selectable", "UnityEngine.UI.Button" },
			{ "UnityEngine.Collider2D", "UnityEngine.BoxCollider2D" },
			{ "UnityEngine.Collider", "UnityEngine.BoxCollider" },
			{ "UnityEngine.Component", null },
			{ "UnityEngine.Behaviour", null },
			{ "UnityEngine.MonoBehaviour", null },
		};

		internal static Type Concrete(Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type)) return null;
			if (abstractMap.TryGetValue(type.FullName ?? "", out var mapped))
				return mapped == null ? null : typeof(Object).Assembly.GetType(mapped);
			if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters) return null;
			return type;
		}

		internal static Component AddPlaceholderComponent(GameObject go, Type type)
		{
			var concrete = Concrete(type);
			if (concrete == null) return null;
			if (concrete == typeof(Transform)) return go.transformRef;
			return AddComponent(go, concrete, true);
		}

		internal static Component AddComponent(GameObject go, Type type, bool placeholder)
		{
			if (go == null || go.destroyed) return null;
			if (type == typeof(RectTransform) && !(go.transformRef is RectTransform)) return SwapToRect(go);
			if (typeof(Transform).IsAssignableFrom(type)) return go.transformRef;
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError("AddComponent: cannot add " + type); return null; }
			if (type.GetCustomAttributes(typeof(DisallowMultipleComponent), true).Length > 0)
				foreach (var existing in go.components) if (existing.GetType() == type) return null;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
				{
					if (req == null) continue;
					bool has = false;
					foreach (var c in go.components) if (req.IsInstanceOfType(c) && !c.destroyed) has = true;
					if (!has) { var conc = Concrete(req); if (conc != null) AddComponent(go, conc, placeholder); }
				}
			Component comp;
			try { comp = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
			comp.gameObjectRef = go;
			SerializedData.FillDefaults(comp);
			go.components.Add(comp);
			if (go.IsPlaceholder || placeholder) SerializedData.FillBlanks(comp);
			if (suspend == 0 && go.activeInHierarchy) Wake(comp);
			return comp;
		}

		static Component SwapToRect(GameObject go)
		{
			var old = go.transformRef;
			var rt = new RectTransform();
			rt.gameObjectRef = go;
			rt.localPosition = old.localPosition; rt.localRotation = old.localRotation; rt.localScale = old.localScale;
			rt.parentRef = old.parentRef;
			if (old.parentRef != null) old.parentRef.children[old.parentRef.children.IndexOf(old)] = rt;
			foreach (var c in old.children) { c.parentRef = rt; rt.children.Add(c); }
			go.components[go.components.IndexOf(old)] = rt;
			go.transformRef = rt;
			return rt;
		}

		static void Wake(Component comp)
		{
			if (!comp.awoken)
			{
				comp.awoken = true;
				CallMessage(comp, "Awake");
			}
			if (comp is Behaviour b && b.enabledFlag && !comp.destroyed && comp.gameObjectRef.activeInHierarchy)
				CallMessage(comp, "OnEnable");
		}

		internal static void ActiveChanged(GameObject go, bool active)
		{
			if (suspend > 0) return;
			foreach (var g in Hierarchy(go, false).ToList())
			{
				if (g.destroyed) continue;
				foreach (var c in g.components.ToArray())
				{
					if (c.destroyed) continue;
					if (active) Wake(c);
					else
					{
						if (c is Behaviour b && b.enabledFlag && c.awoken) CallMessage(c, "OnDisable");
						if (c is MonoBehaviour mb) { foreach (var co in mb.coroutines) co.Done = true; mb.coroutines.Clear(); }
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b, bool enabled)
		{
			if (suspend > 0) return;
			CallMessage(b, enabled ? "OnEnable" : "OnDisable");
		}

		// ---------------------------------------------------------------- messages
		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			var key = (type, name, args);
			if (methodCache.TryGetValue(key, out var m)) return m;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
			{
				foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
					int n = mi.GetParameters().Length;
					if (args < 0 || n == args || (args == 1 && n == 0)) { m = mi; break; }
				}
				if (m != null) break;
			}
			methodCache[key] = m;
			return m;
		}

		internal static object CallMessage(Component c, string name, object arg = null, bool withArg = false)
		{
			var m = FindMethod(c.GetType(), name, withArg ? 1 : 0);
			if (m == null) return null;
			try
			{
				var ps = m.GetParameters();
				var result = m.Invoke(c, ps.Length == 0 ? null : new[] { arg });
				if (result is IEnumerator e && c is MonoBehaviour mb && !c.destroyed) StartCoroutine(mb, e, name);
				return result;
			}
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			catch (ArgumentException e) { LogException(e); }
			return null;
		}

		internal static void SendMessage(GameObject go, string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (go == null || go.destroyed || !go.activeInHierarchy) return;
			foreach (var c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				if (FindMethod(c.GetType(), methodName, 1) == null) continue;
				received = true;
				CallMessage(c, methodName, value, true);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static void LogException(Exception e)
		{
			if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
			Debug.LogException(e);
		}

		internal static void Log(LogType type, string message)
		{
			if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert) Errors.Add(message);
			Logged?.Invoke(type, message);
		}

		// ---------------------------------------------------------------- coroutines
		static readonly object NextFrame = new object();
		static readonly object EndOfFrame = new object();
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (owner.destroyed || !owner.gameObjectRef.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { Root = routine, MethodName = methodName, Owner = owner };
			c.stack.Push(routine);
			owner.coroutines.Add(c);
			running.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutine(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in owner.coroutines.ToArray())
				if (which(c)) { c.Done = true; owner.coroutines.Remove(c); }
		}


		static void Advance(Coroutine c)
		{
			while (!c.Done)
			{
				if (c.stack.Count == 0) { Finish(c); ResumeWaiters(c); return; }
				var top = c.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { LogException(e); Finish(c); return; }
				if (c.Done) return;
				if (!moved) { c.stack.Pop(); continue; }
				var y = top.Current;
				c.WaitFrame = Time.frameCount;
				c.WaitUntilTime = 0f;
				switch (y)
				{
					case null: c.Waiting = NextFrame; return;
					case WaitForSeconds w: c.Waiting = w; c.WaitUntilTime = Time.time + w.seconds; return;
					case WaitForEndOfFrame _: c.Waiting = EndOfFrame; return;
					case Coroutine other: c.Waiting = other; return;
					case CustomYieldInstruction cy: c.Waiting = cy; return;
					case AsyncOperation op: c.Waiting = op; return;
					case IEnumerator nested: c.stack.Push(nested); continue;
					// WaitForFixedUpdate also lands here, so it resumes with the next frame's
					// coroutines after Update rather than right after FixedUpdate as in Unity.
					default: c.Waiting = NextFrame; return;
				}
			}
		}

		static void Finish(Coroutine c)
		{
			c.Done = true;
			c.Owner?.coroutines.Remove(c);
		}

		// As in Unity, a coroutine that waits on one that has run to its end (yield return StartCoroutine) goes on at once.
		static void ResumeWaiters(Coroutine c)
		{
			foreach (var w in running.ToArray())
				if (w.Waiting == c && !w.Done && w.OwnerActive) Advance(w);
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			var w = c.Waiting;
			if (w == EndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (c.WaitFrame >= Time.frameCount) return false;
			switch (w)
			{
				case WaitForSeconds _: return Time.time >= c.WaitUntilTime;
				case Coroutine other: return other.Done;
				case CustomYieldInstruction cy:
					try { return !cy.keepWaiting; } catch (Exception e) { LogException(e); return true; }
				case AsyncOperation op: return op.isDone;
				default: return true;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in running.ToArray())
			{
				if (c.Done) continue;
				if (!c.OwnerActive) { Finish(c); continue; }
				if (Ready(c, endOfFrame)) Advance(c);
			}
			running.RemoveAll(c => c.Done);
		}

		// ---------------------------------------------------------------- invoke
		public sealed class InvokeEntry { public string Method; public float Time; public float Repeat; }

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
		{
			mb.invokes.Add(new InvokeEntry { Method = method, Time = UnityEngine.Time.time + time, Repeat = repeat });
		}

		static void RunInvokes()
		{
			foreach (var mb in Behaviours<MonoBehaviour>())
			{
				if (mb.invokes.Count == 0 || !mb.isActiveAndEnabled) continue;
				foreach (var e in mb.invokes.ToArray())
				{
					if (Time.time < e.Time || mb.destroyed) continue;
					if (e.Repeat > 0f) e.Time += e.Repeat; else mb.invokes.Remove(e);
					// A name with no matching method is dropped silently, since CallMessage
					// returns null when FindMethod finds nothing; Unity logs an error that the
					// method couldn't be called.
					CallMessage(mb, e.Method);
				}
			}
		}

		// ---------------------------------------------------------------- destroy
		internal static void ScheduleDestroy(Object obj, float t)
		{
			pendingDestroy.Add((obj, Time.time + t));
		}

		static void RunDestroys()
		{
			foreach (var p in pendingDestroy.ToArray())
			{
				if (p.time > Time.time) continue;
				pendingDestroy.Remove(p);
				if (p.obj) DestroyNow(p.obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				var all = Hierarchy(go, true).ToList();
				if (go.activeInHierarchy && suspend == 0)
					foreach (var g in all)
						if (g.activeInHierarchy)
							foreach (var c in g.components.ToArray())
								if (c is Behaviour b && b.enabledFlag && c.awoken && !c.destroyed) CallMessage(c, "OnDisable");
				foreach (var g in all)
					foreach (var c in g.components.ToArray())
					{
						if (c.awoken && !c.destroyed) CallMessage(c, "OnDestroy");
						Kill(c);
					}
				go.transformRef.parentRef?.children.Remove(go.transformRef);
				go.transformRef.parentRef = null;
				foreach (var g in all) { g.destroyed = true; objects.Remove(g); }
			}
			else if (obj is Component c)
			{
				if (c is Transform) { Debug.LogError("Can't destroy Transform component."); return; }
				if (c is Behaviour b && b.enabledFlag && c.awoken && c.gameObjectRef.activeInHierarchy) CallMessage(c, "OnDisable");
				if (c.awoken) CallMessage(c, "OnDestroy");
				Kill(c);
				c.gameObjectRef.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void Kill(Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour mb)
			{
				foreach (var co in mb.coroutines) co.Done = true;
				mb.coroutines.Clear();
				mb.invokes.Clear();
			}
		}

		// ---------------------------------------------------------------- clone
		internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 pos, Quaternion rot, bool worldStays = false)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go) return CloneGameObject(go, parent, setPose, pos, rot, worldStays);
			if (original is Component comp)
			{
				var root = CloneGameObject(comp.gameObjectRef, parent, setPose, pos, rot, worldStays, out var map);
				return map.TryGetValue(comp, out var cc) ? (Object)cc : root;
			}
			var copy = (Object)original.ShallowCopy();
			copy.instanceId = Object.NextId();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static GameObject CloneGameObject(GameObject go, Transform parent, bool setPose, Vector3 pos, Quaternion rot, bool worldStays)
		{
			return CloneGameObject(go, parent, setPose, pos, rot, worldStays, out _);
		}

		static GameObject CloneGameObject(GameObject original, Transform parent, bool setPose, Vector3 pos, Quaternion rot, bool worldStays, out Dictionary<object, object> map)
		{
			map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			suspend++;
			GameObject root;
			try
			{
				root = CopyTree(original, map);
				foreach (var pair in map.ToArray())
					if (pair.Key is Component src && pair.Value is Component dst && !(src is Transform))
						SerializedData.CopyFields(src, dst, map);
				root.name = original.name + "(Clone)";
				root.activeSelfFlag = original.activeSelfFlag;
				if (parent != null) root.transformRef.SetParent(parent, worldStays);
				if (setPose) { root.transformRef.position = pos; root.transformRef.rotation = rot; }
			}
			finally { suspend--; }
			if (root.activeInHierarchy) ActiveChanged(root, true);
			return root;
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			var go = src.transformRef is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
			go.activeSelfFlag = src.transformRef.parentRef == null ? false : src.activeSelfFlag;
			go.IsPlaceholder = src.IsPlaceholder;
			go.layer = src.layer; go.tag = src.tag;
			map[src] = go;
			map[src.transformRef] = go.transformRef;
			SerializedData.CopyTransform(src.transformRef, go.transformRef);
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component nc;
				try { nc = (Component)Activator.CreateInstance(c.GetType(), true); }
				catch (TargetInvocationException e) { LogException(e.InnerException); continue; }
				nc.gameObjectRef = go;
				go.components.Add(nc);
				map[c] = nc;
			}
			foreach (var child in src.transformRef.children)
			{
				if (child.destroyed) continue;
				var cg = CopyTree(child.gameObjectRef, map);
				cg.transformRef.parentRef = go.transformRef;
				go.transformRef.children.Add(cg.transformRef);
			}
			return go;
		}

		// ---------------------------------------------------------------- frames
		static readonly List<(string name, bool additive, AsyncOperation op)> pendingScenes = new List<(string, bool, AsyncOperation)>();

		/// <summary>Whether the build holds a scene of that name (the start's builder knows it). Unset: every name.</summary>
		public static Func<string, bool> SceneExists;

		internal static AsyncOperation RequestScene(string name, bool additive)
		{
			if (SceneExists != null && !SceneExists(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			var op = new AsyncOperation();
			op.progressValue = 0.9f;
			pendingScenes.Add((name, additive, op));
			return op;
		}

		static void LoadPendingScenes()
		{
			while (pendingScenes.Count > 0)
			{
				var (name, additive, op) = pendingScenes[0];
				if (!op.allowSceneActivation) return;
				pendingScenes.RemoveAt(0);
				if (!additive)
				{
					foreach (var r in Roots()) if (!r.dontDestroy) DestroyNow(r);
					LoadedScenes.Clear();
				}
				BuildScene(name);
				op.Complete();
			}
		}

		/// <summary>Builds a scene at once (the start's first scene, or a load): objects wake after the builder has made them all.</summary>
		public static void BuildScene(string name)
		{
			CurrentScene = name;
			LoadedScenes.Add(name);
			Time.timeSinceLevelLoadStart = Time.time;
			var before = new HashSet<GameObject>(objects);
			suspend++;
			try { SceneBuilder?.Invoke(name); }
			catch (Exception e) { LogException(e); }
			finally { suspend--; }
			foreach (var r in Roots().Where(r => !before.Contains(r)).ToList()) if (r.activeInHierarchy) ActiveChanged(r, true);
			SceneLoaded?.Invoke(name);
			SceneManagement.SceneManager.RaiseLoaded(name);
		}

		static IEnumerable<T> Behaviours<T>() where T : Component
		{
			foreach (var go in objects.ToArray())
			{
				if (go.destroyed || go.isAsset || !go.activeInHierarchy) continue;
				foreach (var c in go.components.ToArray()) if (c is T t && !c.destroyed) yield return t;
			}
		}

		static void RunMessage(string message)
		{
			foreach (var mb in Behaviours<MonoBehaviour>().ToList())
				if (mb.started && mb.enabledFlag && !mb.destroyed && mb.gameObjectRef.activeInHierarchy && FindMethod(mb.GetType(), message, 0) != null)
					CallMessage(mb, message);
		}

		/// <summary>Runs one frame: scene loads, Start, FixedUpdate, the 2D physics step, Update, Invoke, coroutines, LateUpdate, OnGUI, end of frame, destroys.</summary>
		public static void Step()
		{
			Time.Advance(FrameSeconds);
			Input.BeginFrame();
			LoadPendingScenes();
			foreach (var mb in Behaviours<MonoBehaviour>().ToList())
			{
				if (mb.started || !mb.enabledFlag || mb.destroyed || !mb.awoken || !mb.gameObjectRef.activeInHierarchy) continue;
				mb.started = true;
				CallMessage(mb, "Start");
			}
			// FixedUpdate and the 2D physics step run exactly once a frame, whatever FrameSeconds
			// is; Unity runs them once per elapsed fixed time step, which can be zero or several
			// times in one frame.
			RunMessage("FixedUpdate");
			Physics2D.Simulate(Time.deltaTime);
			RunMessage("Update");
			Animator.SendDueEvents();
			RunInvokes();
			RunCoroutines(false);
			RunMessage("LateUpdate");
			// OnGUI is called once a frame here; Unity calls it at least twice, for layout and
			// repaint, and once more for each input event.
			RunMessage("OnGUI");
			GUI.EndFrame();
			RunCoroutines(true);
			RunDestroys();
		}

		public static void RunFrames(int n) { for (int i = 0; i < n && !QuitRequested; i++) Step(); }

		/// <summary>Runs frames until the condition holds (true) or maxFrames have run (false). Sleeps a little between frames while waiting on the network.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				if (QuitRequested) return condition();
				Step();
				if (i > 30) System.Threading.Thread.Sleep(1);
			}
			return condition();
		}

		/// <summary>Destroys every object and clears the engine's state (a fresh process, as far as the engine goes).</summary>
		public static void Reset()
		{
			suspend++;
			try { foreach (var go in objects.ToArray()) if (!go.destroyed && go.transformRef.parentRef == null) DestroyNow(go); }
			finally { suspend--; }
			objects.Clear(); pendingDestroy.Clear(); pendingScenes.Clear(); running.Clear();
			LoadedScenes.Clear(); Errors.Clear(); OpenedUrls.Clear();
			CurrentScene = ""; QuitRequested = false;
			Time.Reset();
			Input.Clear();
			ResetServices?.Invoke();
		}

		/// <summary>Other parts of the stand-in clear their static state here on Reset.</summary>
		public static event Action ResetServices;
	}
}
