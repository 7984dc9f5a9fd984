/*
 * Forwards the static menu events on Controller to UnityEvents that can be wired in the inspector,
 * for the global menu and the footer menu. In Awake, when the controller is available, each
 * UnityEvent's Invoke is wrapped in a delegate, stored in the internal fields of its settings
 * object, and subscribed to the matching Controller event. Start raises OnStart once. OnDestroy
 * removes those same subscriptions, clears listeners, and nulls every event and delegate.
 */
using UnityEngine;
using UnityEngine.Events;
using Jalvabex.Controllers;

namespace Jalvabex.Events {
  public class SceneTrigger : MonoBehaviour {
    public UnityEvent OnStart;
    public GlobalMenuSettings GlobalMenu = new GlobalMenuSettings();
    public FooterMenuSettings FooterMenu = new FooterMenuSettings();

    /// <summary>
    /// Set to true only after Awake has subscribed every delegate; it is the sole gate for
    /// unsubscribing in OnDestroy.
    /// </summary>
    bool isSetActions;

    /// <summary>
    /// Unity serializes the public events but not the internal delegates, so the delegates are null
    /// until Awake fills them.
    /// </summary>
    [System.Serializable]
    public class GlobalMenuSettings {
      public UnityEvent OnShow = new UnityEvent();
      public UnityEvent OnShown = new UnityEvent();
      public UnityEvent OnClose = new UnityEvent();
      public UnityEvent OnClosed = new UnityEvent();
      public FUnityEvent OnMoved = new FUnityEvent();
      internal System.Action onShowAction;
      internal System.Action onShownAction;
      internal System.Action onCloseAction;
      internal System.Action onClosedAction;
      internal System.Action<float> onMovedAction;
    }

    /// <summary>
    /// Same layout as GlobalMenuSettings, but hooked to Controller's footer events instead of its
    /// global-menu events.
    /// </summary>
    [System.Serializable]
    public class FooterMenuSettings {
      public UnityEvent OnShow = new UnityEvent();
      public UnityEvent OnShown = new UnityEvent();
      public UnityEvent OnClose = new UnityEvent();
      public UnityEvent OnClosed = new UnityEvent();
      public FUnityEvent OnMoved = new FUnityEvent();
      internal System.Action onShowAction;
      internal System.Action onShownAction;
      internal System.Action onCloseAction;
      internal System.Action onClosedAction;
      internal System.Action<float> onMovedAction;
    }

    /// <summary>
    /// A concrete subclass of the generic UnityEvent&lt;float&gt;, so Unity can serialize the
    /// float-argument event and show it in the inspector.
    /// </summary>
    [System.Serializable]
    public class FUnityEvent : UnityEvent<float> { }

    void Awake() {
      // When the controller is unavailable, nothing is hooked and isSetActions stays false. The
      // settings events then never fire from Controller.
      if (Controller.IsAvailable) {
        GlobalMenu.onShowAction = () => {
          GlobalMenu.OnShow.Invoke();
        };

        GlobalMenu.onShownAction = () => {
          GlobalMenu.OnShown.Invoke();
        };

        GlobalMenu.onCloseAction = () => {
          GlobalMenu.OnClose.Invoke();
        };

        GlobalMenu.onClosedAction = () => {
          GlobalMenu.OnClosed.Invoke();
        };

        // The float from Controller's moved event is handed unchanged to every OnMoved listener.
        GlobalMenu.onMovedAction = (arg) => {
          GlobalMenu.OnMoved.Invoke(arg);
        };

        FooterMenu.onShowAction = () => {
          FooterMenu.OnShow.Invoke();
        };

        FooterMenu.onShownAction = () => {
          FooterMenu.OnShown.Invoke();
        };

        FooterMenu.onCloseAction = () => {
          FooterMenu.OnClose.Invoke();
        };

        FooterMenu.onClosedAction = () => {
          FooterMenu.OnClosed.Invoke();
        };

        FooterMenu.onMovedAction = (arg) => {
          FooterMenu.OnMoved.Invoke(arg);
        };

        // Subscribes the stored delegate instances rather than new lambdas. Removal matches by
        // delegate identity, so OnDestroy can detach exactly these.
        Controller.OnGlobalMenuShow   += GlobalMenu.onShowAction;
        Controller.OnGlobalMenuShown  += GlobalMenu.onShownAction;
        Controller.OnGlobalMenuClose  += GlobalMenu.onCloseAction;
        Controller.OnGlobalMenuClosed += GlobalMenu.onClosedAction;
        Controller.OnGlobalMenuMoved  += GlobalMenu.onMovedAction;

        Controller.OnFooterMenuShow   += FooterMenu.onShowAction;
        Controller.OnFooterMenuShown  += FooterMenu.onShownAction;
        Controller.OnFooterMenuClose  += FooterMenu.onCloseAction;
        Controller.OnFooterMenuClosed += FooterMenu.onClosedAction;
        Controller.OnFooterMenuMoved  += FooterMenu.onMovedAction;

        isSetActions = true;
      }
    }

    void Start() {
      // Runs after this object's Awake, so when the controller was available, the menu forwarding
      // is already attached while OnStart listeners run.
      OnStart.Invoke();
    }

    void Update() {

    }

    void OnDestroy() {
      // Only unhook what Awake hooked. isSetActions stays false when the controller was
      // unavailable in Awake. Availability is not checked again here, because it may have changed
      // since then while the subscriptions remain attached.
      if (isSetActions) {
        Controller.OnGlobalMenuShow   -= GlobalMenu.onShowAction;
        Controller.OnGlobalMenuShown  -= GlobalMenu.onShownAction;
        Controller.OnGlobalMenuClose  -= GlobalMenu.onCloseAction;
        Controller.OnGlobalMenuClosed -= GlobalMenu.onClosedAction;
        Controller.OnGlobalMenuMoved  -= GlobalMenu.onMovedAction;

        Controller.OnFooterMenuShow   -= FooterMenu.onShowAction;
        Controller.OnFooterMenuShown  -= FooterMenu.onShownAction;
        Controller.OnFooterMenuClose  -= FooterMenu.onCloseAction;
        Controller.OnFooterMenuClosed -= FooterMenu.onClosedAction;
        Controller.OnFooterMenuMoved  -= FooterMenu.onMovedAction;
      }

      // RemoveAllListeners drops only listeners added from code. Persistent listeners set in the
      // inspector are not affected, and nulling the fields below releases them instead.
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

      // This must come after the unsubscription above. Removing a null delegate from an event
      // would leave the original subscription attached.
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
