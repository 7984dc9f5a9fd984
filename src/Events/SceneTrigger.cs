/*
 * Forwards the static menu events of BaseSystem to UnityEvents that can be wired up in the
 * inspector, with one set for the global menu and one for the footer menu. Awake, only when
 * BaseSystem is available, wraps every UnityEvent in a stored Action and subscribes that Action.
 * OnDestroy unsubscribes those same stored delegates, then drops all listeners and references.
 * OnStart is raised once, from Start.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

namespace Events
{
	/// <summary>
	/// シーン移行時に起動。
	/// </summary>
	public class SceneTrigger : MonoBehaviour
	{
		/// <summary>
		/// A UnityEvent with a float argument, declared as a non-generic subclass so Unity can
		/// serialize it; it carries the value of the Moved events.
		/// </summary>
		[Serializable]
		public class FUnityEvent : UnityEvent<float>{}
		[Serializable]
		public class GlobalMenuSettings
		{
			/// <summary>SwfCameraのInvokerでないと取得できない</summary>
			public UnityEvent OnShow = new UnityEvent();

			/// <summary>SwfCameraのInvokerでないと取得できない</summary>
			public UnityEvent OnShown = new UnityEvent();

			/// <summary>SwfCameraのInvokerでないと取得できない</summary>
			public UnityEvent OnClose = new UnityEvent();

			/// <summary>SwfCameraのInvokerでないと取得できない</summary>
			public UnityEvent OnClosed = new UnityEvent();

			public FUnityEvent OnMoved = new FUnityEvent();
			
			/// <summary>
			/// The wrappers are kept in fields because removing a handler from an event needs the
			/// same delegate instance that was added; a new lambda written in OnDestroy would not
			/// match and nothing would be removed.
			/// </summary>
			internal Action onShowAction = null;
			internal Action onShownAction = null;
			internal Action onCloseAction = null;
			internal Action onClosedAction = null;
			internal Action<float> onMovedAction = null;
		}

		[Serializable]
		public class FooterMenuSettings
		{
			/// <summary>SwfCameraのInvokerでないと取得できない</summary>
			public UnityEvent OnShow = new UnityEvent();

			/// <summary>SwfCameraのInvokerでないと取得できない</summary>
			public UnityEvent OnShown = new UnityEvent();

			/// <summary>SwfCameraのInvokerでないと取得できない</summary>
			public UnityEvent OnClose = new UnityEvent();

			/// <summary>SwfCameraのInvokerでないと取得できない</summary>
			public UnityEvent OnClosed = new UnityEvent();

			public FUnityEvent OnMoved = new FUnityEvent();
			
			internal Action onShowAction = null;
			internal Action onShownAction = null;
			internal Action onCloseAction = null;
			internal Action onClosedAction = null;
			internal Action<float> onMovedAction = null;
		}
		
		public UnityEvent OnStart;
		public GlobalMenuSettings GlobalMenu = new GlobalMenuSettings();
		public FooterMenuSettings FooterMenu = new FooterMenuSettings();
		
		/// <summary>
		/// Set only after Awake has subscribed, so OnDestroy does not try to unsubscribe when
		/// BaseSystem was unavailable during Awake.
		/// </summary>
		private bool isSetActions = false;
		
		void Awake()
		{
			if (BaseSystem.IsAvailable)
			{
				// Each lambda reads the UnityEvent field when it fires, not when it is created, so
				// it invokes whatever event the field holds at that moment.
				GlobalMenu.onShowAction = () =>
				{
					GlobalMenu.OnShow.Invoke();
				};
				GlobalMenu.onShownAction = () =>
				{
					GlobalMenu.OnShown.Invoke();
				};
				GlobalMenu.onCloseAction = () =>
				{
					GlobalMenu.OnClose.Invoke();
				};
				GlobalMenu.onClosedAction = () =>
				{
					GlobalMenu.OnClosed.Invoke();
				};
				GlobalMenu.onMovedAction = (float arg) =>
				{
					GlobalMenu.OnMoved.Invoke(arg);
				};
				
				FooterMenu.onShowAction = () =>
				{
					FooterMenu.OnShow.Invoke();
				};
				FooterMenu.onShownAction = () =>
				{
					FooterMenu.OnShown.Invoke();
				};
				FooterMenu.onCloseAction = () =>
				{
					FooterMenu.OnClose.Invoke();
				};
				FooterMenu.onClosedAction = () =>
				{
					FooterMenu.OnClosed.Invoke();
				};
				FooterMenu.onMovedAction = (float arg) =>
				{
					FooterMenu.OnMoved.Invoke(arg);
				};
				
				// Subscribing with += adds to any handlers already on the static events; each
				// SceneTrigger instance adds its own ten wrappers, five per menu.
				BaseSystem.OnGlobalMenuShow		+= GlobalMenu.onShowAction;
				BaseSystem.OnGlobalMenuShown	+= GlobalMenu.onShownAction;
				BaseSystem.OnGlobalMenuClose	+= GlobalMenu.onCloseAction;
				BaseSystem.OnGlobalMenuClosed	+= GlobalMenu.onClosedAction;
				BaseSystem.OnGlobalMenuMoved	+= GlobalMenu.onMovedAction;
				
				BaseSystem.OnFooterMenuShow		+= FooterMenu.onShowAction;
				BaseSystem.OnFooterMenuShown	+= FooterMenu.onShownAction;
				BaseSystem.OnFooterMenuClose	+= FooterMenu.onCloseAction;
				BaseSystem.OnFooterMenuClosed	+= FooterMenu.onClosedAction;
				BaseSystem.OnFooterMenuMoved	+= FooterMenu.onMovedAction;
				
				isSetActions = true;
			}
		}
		
		void Start()
		{
			OnStart.Invoke();
		}
		
		void Update()
		{
		}
		
		private void OnDestroy()
		{
			// Both conditions are checked: BaseSystem may no longer be available when this object
			// is destroyed, and the flag covers the case where Awake never subscribed.
			if (BaseSystem.IsAvailable && isSetActions)
			{
				BaseSystem.OnGlobalMenuShow		-= GlobalMenu.onShowAction;
				BaseSystem.OnGlobalMenuShown	-= GlobalMenu.onShownAction;
				BaseSystem.OnGlobalMenuClose	-= GlobalMenu.onCloseAction;
				BaseSystem.OnGlobalMenuClosed	-= GlobalMenu.onClosedAction;
				BaseSystem.OnGlobalMenuMoved	-= GlobalMenu.onMovedAction;
				
				BaseSystem.OnFooterMenuShow		-= FooterMenu.onShowAction;
				BaseSystem.OnFooterMenuShown	-= FooterMenu.onShownAction;
				BaseSystem.OnFooterMenuClose	-= FooterMenu.onCloseAction;
				BaseSystem.OnFooterMenuClosed	-= FooterMenu.onClosedAction;
				BaseSystem.OnFooterMenuMoved	-= FooterMenu.onMovedAction;
			}

			// Listeners are removed and references released only after unsubscribing, so nothing
			// registered on this component stays reachable through these events.
			OnStart.RemoveAllListeners();
			GlobalMenu.OnShow.RemoveAllListeners();
			GlobalMenu.OnShown.RemoveAllListeners();
			GlobalMenu.OnClose.RemoveAllListeners();
			GlobalMenu.OnClosed.RemoveAllListeners();
			GlobalMenu.OnMoved.RemoveAllListeners();
			FooterMenu.OnShow.RemoveAllListeners();
			FooterMenu.OnShown.RemoveAllListeners();
			FooterMenu.OnClose.RemoveAllListeners();
			FooterMenu.OnClosed.RemoveAllListeners();
			FooterMenu.OnMoved.RemoveAllListeners();

			OnStart = null;
			GlobalMenu.OnShow = null;
			GlobalMenu.OnShown = null;
			GlobalMenu.OnClose = null;
			GlobalMenu.OnClosed = null;
			GlobalMenu.OnMoved = null;
			FooterMenu.OnShow = null;
			FooterMenu.OnShown = null;
			FooterMenu.OnClose = null;
			FooterMenu.OnClosed = null;
			FooterMenu.OnMoved = null;

			// The wrappers are cleared last, after the -= calls above have used them to find the
			// matching handlers.
			GlobalMenu.onShowAction = null;
			GlobalMenu.onShownAction = null;
			GlobalMenu.onCloseAction = null;
			GlobalMenu.onClosedAction = null;
			GlobalMenu.onMovedAction = null;
			
			FooterMenu.onShowAction = null;
			FooterMenu.onShownAction = null;
			FooterMenu.onCloseAction = null;
			FooterMenu.onClosedAction = null;
			FooterMenu.onMovedAction = null;
		}
	}
}
