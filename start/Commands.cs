using System;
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
					output.WriteLine("press PATH | type PATH TEXT | link dciapp://... | back | frames N | show | quit");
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
				case "link":
					Report(Link(arg));
					Frames(60);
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

		public static GameObject FindActive(string path)
		{
			foreach (var go in Host.ActiveObjects())
				if (Host.PathOf(go) == path || Host.PathOf(go).EndsWith("/" + path)) return go;
			return null;
		}

		/// <summary>A click on the object at the path, as the event system delivers it.</summary>
		public static string Press(string path)
		{
			var go = FindActive(path);
			if (go == null) return "no active object at " + path;
			var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
			ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
			ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
			ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
			return null;
		}

		/// <summary>Typing into a field: its text changes, then editing ends, as a person's typing does.</summary>
		public static string Type(string path, string text)
		{
			var go = FindActive(path);
			var field = go == null ? null : go.GetComponents<InputField>().FirstOrDefault();
			if (field == null) return "no active input field at " + path;
			field.text = text;
			field.onEndEdit.Invoke(text);
			return null;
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
			foreach (var go in Host.ActiveObjects())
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
