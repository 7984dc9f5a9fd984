using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameStart
{
	/// <summary>
	/// The person's side of the screen: commands read from standard input, and what the program shows printed
	/// (scene loads, errors, loaded pages, server requests).
	/// </summary>
	public class Commands
	{
		readonly TextWriter output;

		public Commands(TextWriter output) { this.output = output; }

		/// <summary>Print every log line, not only errors.</summary>
		public bool Verbose;

		public void Attach()
		{
			Host.SceneLoaded += name => output.WriteLine("[scene] " + name);
			WebView.UrlLoaded += url => output.WriteLine("[page] " + url);
			Host.Logged += (type, message) =>
			{
				if (Verbose || type == LogType.Error || type == LogType.Exception || type == LogType.Assert) output.WriteLine("[" + type.ToString().ToLowerInvariant() + "] " + message);
			};
		}

		public void Loop(TextReader input)
		{
			Frames(120);
			output.WriteLine("ready: type 'help'");
			string line;
			while (!Host.QuitRequested && (line = input.ReadLine()) != null)
			{
				if (!Execute(line.Trim())) break;
			}
		}

		public bool Execute(string line)
		{
			if (line.Length == 0 || line.StartsWith("#")) return true;
			var parts = line.Split(new[] { ' ' }, 2);
			string arg = parts.Length > 1 ? parts[1].Trim() : "";
			switch (parts[0])
			{
				case "help":
					output.WriteLine("press PATH[#n] | type PATH TEXT | keyboard TEXT | slide PATH VALUE | tap | key NAME [FRAMES] | drag FROM TO | link dciapp://... | back | frames N | show | quit");
					break;
				case "frames":
					Frames(int.TryParse(arg, out var n) ? n : 30);
					break;
				case "show":
					Show();
					break;
				case "press":
					Report(Press(arg));
					Frames(30);
					break;
				case "type":
					var typed = arg.Split(new[] { ' ' }, 2);
					Report(Type(typed[0], typed.Length > 1 ? typed[1] : ""));
					Frames(10);
					break;
				case "keyboard":
					Report(Keyboard(arg));
					Frames(30);
					break;
				case "drag":
					var ends = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					Report(ends.Length == 2 ? Drag(ends[0], ends[1]) : "drag FROM TO: each a PATH or x,y on the screen");
					Frames(30);
					break;
				case "link":
					Report(Link(arg));
					Frames(60);
					break;
				case "tap":
					Input.Press(KeyCode.Mouse0);
					Frames(10);
					break;
				case "key":
					var held = arg.Split(' ');
					if (!Enum.TryParse(held[0], true, out KeyCode key)) { output.WriteLine("no key " + held[0]); break; }
					int frames = held.Length > 1 && int.TryParse(held[1], out var f) ? f : 1;
					Input.Hold(key, frames);
					Frames(frames + 1);
					break;
				case "slide":
					var slid = arg.Split(' ');
					Report(slid.Length == 2 && float.TryParse(slid[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? Slide(slid[0], v) : "slide PATH VALUE");
					Frames(10);
					break;
				case "back":
					Input.Press(KeyCode.Escape);
					Frames(30);
					break;
				case "quit":
					return false;
				default:
					output.WriteLine("unknown command: " + parts[0]);
					break;
			}
			return true;
		}

		/// <summary>Frames at a person's pace: the network has time to answer (about 2 ms a frame).</summary>
		static void Frames(int n)
		{
			for (int i = 0; i < n && !Host.QuitRequested; i++)
			{
				Host.Step();
				System.Threading.Thread.Sleep(2);
			}
		}

		void Report(string error) { if (error != null) output.WriteLine(error); }

		/// <summary>The visible object whose path ends with the given one; "PATH#n" picks the n-th of objects named alike.</summary>
		public static GameObject FindActive(string path)
		{
			int n = 1, hash = path.LastIndexOf('#');
			if (hash > 0 && int.TryParse(path.Substring(hash + 1), out n)) path = path.Substring(0, hash);
			foreach (var go in Visible())
				if ((Host.PathOf(go) == path || Host.PathOf(go).EndsWith("/" + path)) && --n <= 0) return go;
			return null;
		}

		/// <summary>
		/// The active objects a person sees: a dialog that has hidden itself stays active, parked in the Controller's
		/// overlay layer (its animation made it invisible), so its objects are left out.
		/// </summary>
		public static List<GameObject> Visible()
		{
			var hidden = new HashSet<GameObject>();
			foreach (var dialog in UnityEngine.Object.FindObjectsOfType<Jalvabex.Apps.Dialog>())
			{
				if (dialog.State != Jalvabex.Apps.Dialog.StateType.Idle) continue;
				var t = dialog.transform;
				while (t.parent != null && !t.parent.name.StartsWith("_LayerSystemOverlay")) t = t.parent;
				hidden.Add(t.gameObject);
			}
			var list = new List<GameObject>();
			foreach (var go in Host.ActiveObjects())
			{
				bool seen = true;
				for (var t = go.transform; t != null && seen; t = t.parent) seen = !hidden.Contains(t.gameObject);
				if (seen) list.Add(go);
			}
			return list;
		}

		/// <summary>A click on the object at the path, as the event system delivers it.</summary>
		public static string Press(string path)
		{
			var go = FindActive(path);
			if (go == null) return "no active object at " + path;
			Press(go);
			return null;
		}

		/// <summary>A touch on the object, as the event system delivers it.</summary>
		public static void Press(GameObject go) { Touch(go, go, Input.mousePosition, Input.mousePosition, 0); }

		/// <summary>
		/// A finger put down on one object at screen point a, moved towards b over 20 of the frames, and lifted over the
		/// other object, as the event system delivers it: enter, press down to the nearest handler up the parents and a
		/// potential drag to the nearest drag handler; once moved past the drag threshold, begin drag, then a drag each
		/// frame it moves; on release, up where it was pressed, a click if that same object is the nearest click handler
		/// of where it is lifted, else a drop there, the end of the drag, and exit.
		/// </summary>
		static void Touch(GameObject down, GameObject up, Vector3 a, Vector3 b, int frames)
		{
			var hit = new RaycastResult { gameObject = down };
			var data = new PointerEventData(EventSystem.current)
			{
				button = PointerEventData.InputButton.Left, pointerCurrentRaycast = hit, pointerPressRaycast = hit, eligibleForClick = true, clickCount = 1,
				position = a, pressPosition = a, rawPointerPress = down
			};
			ExecuteEvents.ExecuteHierarchy(down, data, ExecuteEvents.pointerEnterHandler);
			data.pointerPress = ExecuteEvents.ExecuteHierarchy(down, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(down);
			data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(down);
			ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
			for (int i = 1; i <= frames; i++)
			{
				Frames(1);
				Input.mousePosition = Vector3.Lerp(a, b, i / 20f);
				data.delta = (Vector2)Input.mousePosition - data.position;
				data.position = Input.mousePosition;
				if (data.pointerDrag == null || !data.IsPointerMoving()) continue;
				int threshold = EventSystem.current.pixelDragThreshold;
				if (!data.dragging && (data.position - data.pressPosition).sqrMagnitude >= threshold * threshold)
				{
					ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
					data.dragging = true;
				}
				if (!data.dragging) continue;
				if (data.pointerPress != data.pointerDrag)
				{
					ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
					data.eligibleForClick = false;
					data.pointerPress = null;
				}
				ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
			}
			data.pointerCurrentRaycast = new RaycastResult { gameObject = up };
			ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
			if (data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(up) && data.eligibleForClick) ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
			else if (data.pointerDrag != null) ExecuteEvents.ExecuteHierarchy(up, data, ExecuteEvents.dropHandler);
			if (data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
			ExecuteEvents.ExecuteHierarchy(down, data, ExecuteEvents.pointerExitHandler);
		}

		/// <summary>Text typed on the native keyboard the program opened, and Done.</summary>
		public static string Keyboard(string text)
		{
			var keyboard = UnityEngine.Object.FindObjectOfType<InputPlugin>();
			if (keyboard == null) return "no keyboard open";
			keyboard.Submit(text);
			return null;
		}

		/// <summary>A slider moved to a value by a person's finger.</summary>
		public static string Slide(string path, float value)
		{
			var go = FindActive(path);
			var slider = go == null ? null : go.GetComponents<Slider>().FirstOrDefault();
			if (slider == null) return "no active slider at " + path;
			slider.value = value;
			return null;
		}

		/// <summary>Typing into a field: its text changes, then editing ends, as a person's typing does.</summary>
		public static string Type(string path, string text)
		{
			var go = FindActive(path);
			var field = go == null ? null : go.GetComponents<InputField>().FirstOrDefault();
			if (field == null && go != null && go.transform is RectTransform rect)
			{
				// No input field: the immediate-mode field a script draws over this object's screen rect takes the text.
				var corners = new Vector3[4];
				rect.GetWorldCorners(corners);
				Host.TypeIntoGui(new Rect(corners[0].x, Screen.height - corners[2].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y), text);
				return null;
			}
			if (field == null) return "no active input field at " + path;
			field.text = text;
			field.onEndEdit.Invoke(text);
			return null;
		}

		/// <summary>
		/// A finger (mouse button 0) put down at one point, moved to the other over frames, rested and lifted, with the
		/// touch's events on the objects at the paths. A point is x,y in screen pixels or an object's path (on a screen
		/// overlay canvas, its world position is in screen pixels; elsewhere, where the front main camera shows it).
		/// </summary>
		public static string Drag(string from, string to)
		{
			Vector3? a = ScreenPoint(from), b = ScreenPoint(to);
			if (a == null || b == null) return "no point at " + (a == null ? from : to);
			Input.mousePosition = a.Value;
			Input.Hold(KeyCode.Mouse0, 41);
			Touch(FindActive(from), FindActive(to), a.Value, b.Value, 41);
			Frames(1);
			return null;
		}

		static Vector3? ScreenPoint(string point)
		{
			var xy = point.Split(',');
			if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
				&& float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y)) return new Vector3(x, y, 0f);
			var go = FindActive(point);
			var canvas = go == null ? null : go.GetComponentInParent<Canvas>();
			var camera = Camera.allCameras.LastOrDefault(c => c.CompareTag("MainCamera"));
			if (canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay) return go.transform.position;
			if (go == null || camera == null) return null;
			var p = camera.WorldToScreenPoint(go.transform.position);
			return new Vector3(p.x, p.y, 0f);
		}

		/// <summary>A page's message to the program: the web view hands it over as the page would.</summary>
		public static string Link(string message)
		{
			var view = UnityEngine.Object.FindObjectOfType<WebView>();
			if (view == null) return "no web view";
			view.SendMessageFromPage(message);
			return null;
		}

		void Show()
		{
			foreach (var go in Visible())
			{
				var line = new StringBuilder(Host.PathOf(go));
				var text = go.GetComponents<Text>().FirstOrDefault();
				if (text != null && !string.IsNullOrEmpty(text.text)) line.Append("  \"" + text.text.Replace("\n", "\\n") + "\"");
				var button = go.GetComponents<Button>().FirstOrDefault();
				if (button != null) line.Append(button.interactable ? "  [button]" : "  [button, disabled]");
				output.WriteLine(line);
			}
		}
	}
}
