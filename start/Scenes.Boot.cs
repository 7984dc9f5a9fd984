using Jalvabex.Controllers;
using Jalvabex.Loader;
using Jalvabex.Opening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameStart
{
	public static partial class Scenes
	{
		/// <summary>The first scene: the event system, the main camera and the main canvas that holds the Controller and the entry point.</summary>
		[Scene("Controller")]
		static void Controller()
		{
			var events = Host.MakeSceneObject("_EventSystem");
			events.AddComponent<EventSystem>();
			events.AddComponent<StandaloneInputModule>();
			var camera = Host.MakeSceneObject("_CameraMain");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			var canvas = Canvas("_CanvasMain");
			canvas.AddComponent<CanvasScaler>();
			canvas.AddComponent<GraphicRaycaster>();
			canvas.AddComponent<Jalvabex.Controllers.Controller>();
			canvas.AddComponent<EntryPoint>();
		}

		/// <summary>The splash prefab: a canvas whose child runs the splash (the Controller moves the canvas's children into its content).</summary>
		[Prefab("Prefab/Splash/SplashManager")]
		static void Splash(GameObject root)
		{
			root.AddComponent<Canvas>();
			root.transform.Find("Splash").gameObject.AddComponent<SplashManager>();
		}

		[Scene("EmptyContent")]
		static void EmptyContent() { }

		/// <summary>The title screen, with the buttons its scene wires to the title's methods.</summary>
		[Scene("Opening")]
		static void Opening()
		{
			var title = Host.MakeSceneObject("Canvas/Title").AddComponent<TitleManager>();
			title.transform.parent.gameObject.AddComponent<Canvas>();
			Wire(title, "gameObjectButtonStart", title.StartGame);
			Wire(title, "gameObjectButtonNew", title.NewGame);
			Wire(title, "gameObjectButtonContinue", title.ShowContinueDialog);
			Wire(title, "gameObjectButtonSetting", title.ShowSettingDialog);
			Wire(title, "ButtonClearCache", title.ShowClearCacheDialog);
			Wire(title, "ButtonUserPolicy", title.JumpToUserPolicy);
			Wire(title, "ButtonForm", title.JumpToForm);
			ContinueDialog(title);
		}

		/// <summary>The download screen: its Next button shows once the loader reports it has completed.</summary>
		[Scene("Loader")]
		static void Loader()
		{
			var loader = Canvas().transform.Find("Loader").gameObject.AddComponent<LoaderManager>();
			// Its news starts when the loader calls Process (after the loader's error listener is in place), not by itself.
			SetSerialized(loader.GetComponent<Jalvabex.News.NewsManager>(), "processOnStart", false);
			// Its news (titles, list, spinner) sits inside gameObjectNews, which the loader hides for a user who is not logged in.
			foreach (var part in new[] { "rectTransformMaskMainTitle", "textMainTitle", "textMainDetail", "textMainUpdate", "scrollbarMainContent", "elementParent", "newsElement", "gameObjectSpinner", "scrollbarNewsElementsContent" })
				loader.transform.Find(part).SetParent(loader.transform.Find("gameObjectNews"), false);
			var next = loader.transform.Find("buttonNext").gameObject;
			next.SetActive(false);
			var completed = (UnityEngine.Events.UnityEvent)GetField(loader, "onCompleted");
			completed.AddListener(() => next.SetActive(true));
		}

		/// <summary>A scene's button wired to its manager's method, as the scene file's persistent listener would be.</summary>
		internal static Button Wire(Component owner, string path, UnityEngine.Events.UnityAction action)
		{
			var button = owner.transform.Find(path).GetComponent<Button>();
			button.onClick.AddListener(action);
			return button;
		}
	}
}
