/*
 * Hosts every screen of the app inside one persistent main canvas: scenes, prefabs, scripts and
 * web pages are loaded into a content area framed by a header, a footer and sliding side menus.
 * All state is static and becomes usable once the single MonoBehaviour instance has run Awake,
 * which finds the canvas objects, instantiates the header, footer and menu prefabs, and starts the
 * platform plugins. Each load follows the same order: refuse unless ContentLoadingState is
 * Running, reset network and asset bundle requests, clear the old content, show the global
 * spinner, then move the new canvas's children under the content object. Dialogs form a stack
 * whose newest entry sits in the top overlay layer and decides the dimmer, while Update slides the
 * content pane toward the open menu and raises the menu events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalvabex.Apps;
using Jalvabex.AssetBundles;
using Jalvabex.Controllers.ButtonSetting;
using Jalvabex.Controllers.Slidable;
using Jalvabex.Core;
using Jalvabex.Localizations;
using Jalvabex.Network;
using Jalvabex.Opening;
using Jalvabex.Tween;
using Jalvabex.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using USnd;

namespace Jalvabex.Controllers
{
  // An application core program that does logic, rendering, and so on.
  public class Controller : MonoBehaviour
  {
    /// <summary>
    /// Set once by Awake through the controller property. IsAvailable tests it, and OnDestroy
    /// clears it only when the object being destroyed is this same instance, so a duplicate removed
    /// in Awake leaves it alone.
    /// </summary>
    private static Controller instance = null; // An instance of a class itself.
    /// <summary>
    /// Filled by moveCanvasChildrenIntoContent with the objects taken from a loaded canvas, and
    /// destroyed then cleared by ClearContent or the next scene load. Entries may already have been
    /// destroyed with their scene, which is why each user checks them against null first.
    /// </summary>
    private static List<GameObject> contentChildren = new List<GameObject>(); // Loaded content itmes.
    /// <summary>
    /// Stack of dialogs currently shown, newest last. The last entry is parented to the top overlay
    /// layer and decides the dim state; every earlier one is parked in the bottom layer.
    /// GetTopDialog and clearUnusedDialogs treat the global spinner specially, so it can appear
    /// here without counting as a user dialog.
    /// </summary>
    private static LinkedList<KeyValuePair<Dialog, GameObject>> dialogList
      = new LinkedList<KeyValuePair<Dialog, GameObject>>(); // A list of currently called dialogues.
    /// <summary>
    /// The controller scene's EventSystem. It is disabled while content is swapped so taps cannot
    /// reach half-loaded objects, and every other EventSystem a loaded scene brings is destroyed so
    /// this one stays the only input handler.
    /// </summary>
    private static EventSystem eventSystem = null; // Global input handler.
    /// <summary>
    /// Backing field of Content; writes go through the property so that the visibility side effects
    /// run.
    /// </summary>
    private static ContentType content = ContentType.Normal; // Content type currently loading.
    /// <summary>
    /// Deactive means no menu is open. ToggleMenu is the only writer, and Update reads it to decide
    /// which menus to switch off once the pane arrives.
    /// </summary>
    private static MenuType menuType = MenuType.Deactive; // Menu type currently showing.
    /// <summary>
    /// Played through setDim, which starts Show or Hide from the mirrored point of a running
    /// opposite state so the fade reverses without a jump.
    /// </summary>
    private static Animator animatorLayerSystemOverlayTop = null; // A dimmer animator.
    private static Animator animatorOverlay = null; // An animator in which images in a dimmer are used for the content of the last fade.
    /// <summary>
    /// Filled by setWebViewArea through GetWorldCorners. It is allocated in initWebView right after
    /// the web view is created, and setWebViewArea runs only while WebView is not null, so the
    /// array is always ready when it is read.
    /// </summary>
    private static Vector3[] webViewCorners = null; // Both vertices in the Area.
    /// <summary>
    /// Kept from LoadLevelAsync so waitForLoadingSceneDone can poll isDone and progress each frame.
    /// </summary>
    private static AsyncOperation newScene = null; // A new scene changed from the current scene.
    /// <summary>
    /// The requested visibility, stored even while no controller exists, so the Content setter can
    /// reapply it when the content type changes.
    /// </summary>
    private static bool contentVisible = true; // Flag if content is visible.
    /// <summary>
    /// Gate for the last stage of waitForLoadingSceneDone. KeepLoadingScene clears it during
    /// Loading so a new scene can keep the spinner up, and FinishLoadingScene sets it again once
    /// the state is Available; the coroutine waits frame by frame until it is true.
    /// </summary>
    private static bool isLoadingEndabled = true; // A flag whether the scene is loaded.
    /// <summary>
    /// Target x of the content pane: 320 reveals the global menu, -320 reveals a footer menu, and 0
    /// means no menu. Update eases the pane toward this value and fires the arrival events when it
    /// gets close.
    /// </summary>
    private static float paneContentDestinedPosition = 0f; // A destined position of the pane containing a content object and a menu object.
    /// <summary>
    /// Velocity state carried between frames by Mathf.SmoothDamp in Update; it must persist across
    /// calls for the damping to stay smooth.
    /// </summary>
    private static float menuVelocity = 0f; // The velocity of the pane containing a content object and a menu object.
    /// <summary>
    /// Shortcut button of the current page, or null. It shows its disabled sprite as the selected
    /// mark while no menu is open, and ToggleMenu switches it back to the highlighted sprite while
    /// a menu covers the page.
    /// </summary>
    private static Button lastActivedButton = null; // The header button that enabled most recently.
    /// <summary>
    /// Created in Awake by initGlobalSpinnerDialog. Its OnShow, OnClose and OnClosed handlers drive
    /// the tips overlay and bring Web content back, and ProcessingState reads it without a null
    /// check, so it is usable only after Awake.
    /// </summary>
    private static SpinnerDialog globalSpinnerDialog = null; // A global spinner dialog which shows when the processing has been left.
    /// <summary>
    /// Created on the first OnError and reused for every later error.
    /// </summary>
    private static AlertDialog errorDialog = null; // Standard alert dialogue.
    /// <summary>
    /// Built with its buttons on the first ConfirmToReturnToHome call and reused afterward.
    /// </summary>
    private static AlertDialog toHomeDialog = null; // Standard alert dialogue.
    /// <summary>
    /// Built with its buttons on the first ConfirmToQuit call and reused afterward.
    /// </summary>
    private static AlertDialog quitDialog = null; // Standard alert dialogue.
    private static Dialog soundTestDialog = null; // Standard alert dialogue.
    /// <summary>
    /// Read by the spinner's OnShow and OnClose handlers. OnClose resets it, so one SetLoadingTips
    /// call applies to a single showing of the spinner.
    /// </summary>
    private static bool isTipsEnabled = false; // Flag if tips should be loaded for next scene.
    private static Text textTips = null; // The text UI component that is containg tips.
    private static Button buttonOtherGame = null; // The button that opens another game's page.
    /// <summary>
    /// Filled by initAdPlugin with the initializer and listener objects; SetAd switches exactly
    /// these two on or off.
    /// </summary>
    private static GameObject[] applilinkGameObjects = null; // The Applilink initializer and listener objects.

    /// <summary>
    /// Prefab paths under Unity's Resources folder, keyed by HeaderLayout so
    /// getAndSetAllUnityObjectsInController picks the Normal or Slim variant; the menu prefabs use
    /// the same path for both layouts. This nested class hides UnityEngine.Resources inside
    /// Controller, which is why every load call in this class is written out as
    /// UnityEngine.Resources.Load.
    /// </summary>
    private class Resources
    {
      internal const string DIALOG_LIST = "Prefab/Controller/DialogList";
      internal static readonly Dictionary<HeaderType, string> HEADER
        = new Dictionary<HeaderType, string>
      {
        { HeaderType.Normal, "Prefab/Controller/_HeaderNormal" },
        { HeaderType.Slim, "Prefab/Controller/_HeaderSlim" }
      };
      internal static readonly Dictionary<HeaderType, string> FOOTER
        = new Dictionary<HeaderType, string>
      {
        { HeaderType.Normal, "Prefab/Controller/_FooterNormal" },
        { HeaderType.Slim, "Prefab/Controller/_FooterSlim" }
      };
      internal static readonly Dictionary<HeaderType, string> MENU_GLOBAL_CONTENT
        = new Dictionary<HeaderType, string>
      {
        { HeaderType.Normal, "Prefab/Controller/_MenuGlobalContent" },
        { HeaderType.Slim, "Prefab/Controller/_MenuGlobalContent" }
      };
      internal static readonly Dictionary<HeaderType, string> MENU_ALLY
        = new Dictionary<HeaderType, string>
      {
        { HeaderType.Normal, "Prefab/Controller/_MenuAlly" },
        { HeaderType.Slim, "Prefab/Controller/_MenuAlly" }
      };
      internal static readonly Dictionary<HeaderType, string> MENU_QUEST
        = new Dictionary<HeaderType, string>
      {
        { HeaderType.Normal, "Prefab/Controller/_MenuQuest" },
        { HeaderType.Slim, "Prefab/Controller/_MenuQuest" }
      };
      internal static readonly Dictionary<HeaderType, string> MENU_BATTLE
        = new Dictionary<HeaderType, string>
      {
        { HeaderType.Normal, "Prefab/Controller/_MenuBattle" },
        { HeaderType.Slim, "Prefab/Controller/_MenuBattle" }
      };
      internal static readonly Dictionary<HeaderType, string> MENU_CARD
        = new Dictionary<HeaderType, string>
      {
        { HeaderType.Normal, "Prefab/Controller/_MenuCard" },
        { HeaderType.Slim, "Prefab/Controller/_MenuCard" }
      };
    }

    /// <summary>
    /// Hierarchy paths handed to GameObject.Find. Find returns only active objects, so each path
    /// must be active when getAndSetAllUnityObjectsInController runs; paths under _Header, _Footer
    /// and the menu prefabs also depend on those instances having been named and parented first.
    /// </summary>
    private class Locations
    {
      internal const string EVENT_SYSTEM = "_EventSystem";
      internal const string CAMERA_MAIN = "_CameraMain";
      internal const string CANVAS_MAIN = "_CanvasMain";
      internal const string LAYER_MAIN = "_CanvasMain/_Layers/_LayerMain";
      internal const string PANE_CONTENT = "_CanvasMain/_Layers/_LayerMain/_PaneContent";
      internal const string CONTENT = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_Content";
      internal const string CONTENT_OVERLAY = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_ContentOverlay";
      internal const string CONTENT_OVERLAY_TIPS = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_ContentOverlay/_BackgroundStar/_Tips/_TipsDetail";
      internal const string MENU_GLOBAL = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal";
      internal const string MENU_GLOBAL_BANNER = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal/_MenuGlobalContent/Banner";
      internal const string MENU_GLOBAL_LINE = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal/_MenuGlobalContent/Line";
      internal const string MENU_SIDE = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide";
      internal const string DEBUG = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal/_MenuGlobalContent/ButtonsDebug";
      internal const string OTHER_GAME = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal/_MenuGlobalContent/ButtonOtherGames";
      internal const string BUTTON_MENU_ALLY = "_CanvasMain/_Layers/_LayerMain/_Footer/_ButtonMenuAlly";
      internal const string BUTTON_MENU_QUEST = "_CanvasMain/_Layers/_LayerMain/_Footer/_ButtonMenuQuest";
      internal const string BUTTON_MENU_BATTLE = "_CanvasMain/_Layers/_LayerMain/_Footer/_ButtonMenuBattle";
      internal const string BUTTON_MENU_CARD = "_CanvasMain/_Layers/_LayerMain/_Footer/_ButtonMenuCard";
      internal const string BUTTON_MENU_GLOBAL = "_CanvasMain/_Layers/_LayerMain/_Header/_ButtonMenuGlobal";
      internal const string BUTTON_HOME = "_CanvasMain/_Layers/_LayerMain/_Header/_ButtonHome";
      internal const string BUTTON_INBOX = "_CanvasMain/_Layers/_LayerMain/_Header/_ButtonInbox";
      internal const string BUTTON_GOALS = "_CanvasMain/_Layers/_LayerMain/_Header/_ButtonGoals";
      internal const string BUTTON_CARD_PACK = "_CanvasMain/_Layers/_LayerMain/_Header/_ButtonCardPack";
      internal const string BUTTON_SHOP = "_CanvasMain/_Layers/_LayerMain/_Header/_ButtonShop";

      internal const string LAYER_SYSTEM_OVERLAY_TOP = "_CanvasMain/_Layers/_LayerSystemOverlayTop";
      internal const string LAYER_SYSTEM_OVERLAY_BOTTOM = "_CanvasMain/_Layers/_LayerSystemOverlayBottom";
      internal const string MENU_ALLY_BUTTON_LEGION = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuAlly/ButtonWrapper/ButtonLegion";
      internal const string MENU_ALLY_BUTTON_LEGION_CHAT = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuAlly/ButtonWrapper/ButtonLegionChat";
      internal const string MENU_ALLY_BUTTON_TRADE = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuAlly/ButtonWrapper/ButtonTrade";
      internal const string MENU_ALLY_BUTTON_ALLY_LIST = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuAlly/ButtonWrapper/FourthRow/ButtonAllyList";
      internal const string MENU_ALLY_BUTTON_ALLY_ADDITION = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuAlly/ButtonWrapper/FourthRow/ButtonAllyAddition";
      internal const string MENU_ALLY_BUTTON_COMLINK = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuAlly/ButtonWrapper/FifthRow/ButtonComlink";
      internal const string MENU_ALLY_BUTTON_ALLY_UPDATES = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuAlly/ButtonWrapper/FifthRow/ButtonAllyUpdates";
      internal const string MENU_QUEST_BUTTON_QUEST_NORMAL = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuQuest/ButtonWrapper/ButtonQuestNormal";
      internal const string MENU_QUEST_BUTTON_QUEST_NORMAL_CURRENT = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuQuest/ButtonWrapper/ButtonQuestNormalCurrent";
      internal const string MENU_QUEST_BUTTON_QUEST_MAP = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuQuest/ButtonWrapper/ButtonQuestMap";
      internal const string MENU_BATTLE_BUTTON_BATTLE = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuBattle/ButtonWrapper/ButtonBattle";
      internal const string MENU_BATTLE_BUTTON_BATTLE_RANKING = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuBattle/ButtonWrapper/SecondRow/ButtonBattleRanking";
      internal const string MENU_BATTLE_BUTTON_BATTLE_HISTORY = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuBattle/ButtonWrapper/SecondRow/ButtonBattleHistory";
      internal const string MENU_BATTLE_BUTTON_LEAGUE_BATTLE = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuBattle/ButtonWrapper/ButtonLeagueBattle";
      internal const string MENU_BATTLE_BUTTON_TRAINING_ROOM = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuBattle/ButtonWrapper/ButtonTrainingRoom";
      internal const string MENU_CARD_BUTTON_FORMATION = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuCard/ButtonWrapper/FirstRow/ButtonFormation";
      internal const string MENU_CARD_BUTTON_CARD_PACK = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuCard/ButtonWrapper/FirstRow/ButtonCardPack";
      internal const string MENU_CARD_BUTTON_ENHANCE = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuCard/ButtonWrapper/SecondRow/ButtonEnhance";
      internal const string MENU_CARD_BUTTON_EVOLVE = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuCard/ButtonWrapper/SecondRow/ButtonEvolve";
      internal const string MENU_CARD_BUTTON_UPGRADE = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuCard/ButtonWrapper/ButtonUpgrade";
      internal const string MENU_CARD_BUTTON_CARD_BINDER = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuCard/ButtonWrapper/FourthRow/ButtonCardBinder";
      internal const string MENU_CARD_BUTTON_HANGAR = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuCard/ButtonWrapper/FourthRow/ButtonHangar";
      internal const string MENU_CARD_BUTTON_CARD_ARCHIVES = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuCard/ButtonWrapper/FifthRow/ButtonCardArchives";
      internal const string MENU_CARD_BUTTON_CARD_SELLING = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuSide/_MenuCard/ButtonWrapper/FifthRow/ButtonCardSelling";
      internal const string MENU_GLOBAL_BUTTON_ENHANCE = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal/_MenuGlobalContent/ButtonWrapper/ButtonEnhance";
      internal const string MENU_GLOBAL_BUTTON_EVOLVE = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal/_MenuGlobalContent/ButtonWrapper/ButtonEvolve";
      internal const string MENU_GLOBAL_BUTTON_UPGRADE = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal/_MenuGlobalContent/ButtonWrapper/ButtonUpgrade";
      internal const string MENU_GLOBAL_BUTTON_FORMATION = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal/_MenuGlobalContent/ButtonWrapper/ButtonFormation";
      internal const string MENU_GLOBAL_BUTTON_HANGAR = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal/_MenuGlobalContent/ButtonWrapper/ButtonHangar";
      internal const string MENU_GLOBAL_BUTTON_ITEM = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal/_MenuGlobalContent/ButtonWrapper/ButtonItem"; // reserved.
      internal const string MENU_GLOBAL_BUTTON_WATTOS_SHOP = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal/_MenuGlobalContent/ButtonWrapper/ButtonWattosShop";
      internal const string MENU_GLOBAL_BUTTON_INBOX = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal/_MenuGlobalContent/ButtonWrapper/ButtonInbox";
      internal const string MENU_GLOBAL_BUTTON_TRADE = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal/_MenuGlobalContent/ButtonWrapper/ButtonTrade";
      internal const string MENU_GLOBAL_BUTTON_LEGION = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal/_MenuGlobalContent/ButtonWrapper/ButtonLegion";
      internal const string MENU_GLOBAL_BUTTON_BATTLE_RANKING = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal/_MenuGlobalContent/ButtonWrapper/ButtonBattleRanking";
      internal const string MENU_GLOBAL_BUTTON_GOALS = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal/_MenuGlobalContent/ButtonWrapper/ButtonGoals";
      internal const string MENU_GLOBAL_BUTTON_BLUEPRINT = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal/_MenuGlobalContent/ButtonWrapper/ButtonBlueprint";
      internal const string MENU_GLOBAL_BUTTON_WISH_LIST = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal/_MenuGlobalContent/ButtonWrapper/ButtonWishList";
      internal const string MENU_GLOBAL_BUTTON_STATUS = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal/_MenuGlobalContent/ButtonWrapper/ButtonStatus";
      internal const string MENU_GLOBAL_BUTTON_SETTINGS = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal/_MenuGlobalContent/ButtonWrapper/ButtonSettings";
      internal const string MENU_GLOBAL_BUTTON_HELP = "_CanvasMain/_Layers/_LayerMain/_PaneContent/_MenuGlobal/_MenuGlobalContent/ButtonWrapper/ButtonHelp";
    }

    /// <summary>
    /// Scene objects cached once by getAndSetAllUnityObjectsInController and used by every static
    /// member afterward. Most are dereferenced right after lookup with no check; the inbox and
    /// goals buttons are the ones looked up conditionally, because only some header prefabs contain
    /// them.
    /// </summary>
    private class GameObjects
    {
      internal static GameObject EVENT_SYSTEM = null;
      internal static GameObject CAMERA_MAIN; // The camera used for dimming content.
      internal static GameObject CANVAS_MAIN; // A canvas in which objects to be used reside.
      internal static GameObject PANE_CONTENT;
      internal static GameObject CONTENT;
      internal static GameObject CONTENT_OVERLAY;
      internal static GameObject CONTENT_OVERLAY_TIPS;
      internal static GameObject MENU_GLOBAL;
      internal static GameObject MENU_GLOBAL_CONTENT;
      internal static GameObject MENU_GLOBAL_BANNER;
      internal static GameObject MENU_GLOBAL_LINE;
      internal static GameObject MENU_SIDE;
      internal static GameObject MENU_ALLY;
      internal static GameObject MENU_QUEST;
      internal static GameObject MENU_BATTLE;
      internal static GameObject MENU_CARD;
      internal static GameObject DEBUG; // Active when it is a debug application.
      internal static GameObject OTHER_GAME;
      internal static GameObject FOOTER;
      internal static GameObject HEADER;
      internal static GameObject BUTTON_MENU_GLOBAL;
      internal static GameObject BUTTON_HOME;
      internal static GameObject BUTTON_INBOX;
      internal static GameObject BUTTON_GOALS;
      internal static GameObject BUTTON_CARD_PACK;
      internal static GameObject BUTTON_SHOP;
      internal static GameObject BUTTON_MENU_ALLY;
      internal static GameObject BUTTON_MENU_QUEST;
      internal static GameObject BUTTON_MENU_BATTLE;
      internal static GameObject BUTTON_MENU_CARD;
      internal static GameObject LAYER_MAIN;

      internal static GameObject LAYER_SYSTEM_OVERLAY_TOP;
      internal static GameObject LAYER_SYSTEM_OVERLAY_BOTTOM;
      internal static GameObject MENU_ALLY_BUTTON_LEGION;
      internal static GameObject MENU_ALLY_BUTTON_LEGION_CHAT;
      internal static GameObject MENU_ALLY_BUTTON_TRADE;
      internal static GameObject MENU_ALLY_BUTTON_ALLY_LIST;
      internal static GameObject MENU_ALLY_BUTTON_ALLY_ADDITION;
      internal static GameObject MENU_ALLY_BUTTON_COMLINK;
      internal static GameObject MENU_ALLY_BUTTON_ALLY_UPDATES;
      internal static GameObject MENU_QUEST_BUTTON_QUEST_NORMAL;
      internal static GameObject MENU_QUEST_BUTTON_QUEST_NORMAL_CURRENT;
      internal static GameObject MENU_QUEST_BUTTON_QUEST_MAP;
      internal static GameObject MENU_BATTLE_BUTTON_BATTLE;
      internal static GameObject MENU_BATTLE_BUTTON_BATTLE_RANKING;
      internal static GameObject MENU_BATTLE_BUTTON_BATTLE_HISTORY;
      internal static GameObject MENU_BATTLE_BUTTON_LEAGUE_BATTLE;
      internal static GameObject MENU_BATTLE_BUTTON_TRAINING_ROOM;
      internal static GameObject MENU_CARD_BUTTON_FORMATION;
      internal static GameObject MENU_CARD_BUTTON_CARD_PACK;
      internal static GameObject MENU_CARD_BUTTON_ENHANCE;
      internal static GameObject MENU_CARD_BUTTON_EVOLVE;
      internal static GameObject MENU_CARD_BUTTON_UPGRADE;
      internal static GameObject MENU_CARD_BUTTON_CARD_BINDER;
      internal static GameObject MENU_CARD_BUTTON_HANGAR;
      internal static GameObject MENU_CARD_BUTTON_CARD_ARCHIVES;
      internal static GameObject MENU_CARD_BUTTON_CARD_SELLING;
      internal static GameObject MENU_GLOBAL_BUTTON_ENHANCE;
      internal static GameObject MENU_GLOBAL_BUTTON_EVOLVE;
      internal static GameObject MENU_GLOBAL_BUTTON_UPGRADE;
      internal static GameObject MENU_GLOBAL_BUTTON_FORMATION;
      internal static GameObject MENU_GLOBAL_BUTTON_HANGAR;
      internal static GameObject MENU_GLOBAL_BUTTON_WATTOS_SHOP;
      internal static GameObject MENU_GLOBAL_BUTTON_INBOX;
      internal static GameObject MENU_GLOBAL_BUTTON_TRADE;
      internal static GameObject MENU_GLOBAL_BUTTON_LEGION;
      internal static GameObject MENU_GLOBAL_BUTTON_BATTLE_RANKING;
      internal static GameObject MENU_GLOBAL_BUTTON_GOALS;
      internal static GameObject MENU_GLOBAL_BUTTON_BLUEPRINT;
      internal static GameObject MENU_GLOBAL_BUTTON_WISH_LIST;
      internal static GameObject MENU_GLOBAL_BUTTON_STATUS;
      internal static GameObject MENU_GLOBAL_BUTTON_SETTINGS;
      internal static GameObject MENU_GLOBAL_BUTTON_HELP;
    }
    /// <summary>
    /// RectTransform of each cached object, taken from the matching GameObjects entry; used for bar
    /// slides, content insets, pane movement and the web view rectangle.
    /// </summary>
    private class RectTransforms
    {
      internal static RectTransform CANVAS_MAIN = null;
      internal static RectTransform LAYER_MAIN;
      internal static RectTransform PANE_CONTENT;
      internal static RectTransform CONTENT;
      internal static RectTransform CONTENT_OVERLAY;
      internal static RectTransform CONTENT_OVERLAY_TIPS;
      internal static RectTransform MENU_GLOBAL;
      internal static RectTransform MENU_GLOBAL_CONTENT;
      internal static RectTransform MENU_GLOBAL_BANNER;
      internal static RectTransform MENU_GLOBAL_LINE;
      internal static RectTransform MENU_SIDE;
      internal static RectTransform MENU_ALLY;
      internal static RectTransform MENU_QUEST;
      internal static RectTransform MENU_BATTLE;
      internal static RectTransform MENU_CARD;
      internal static RectTransform DEBUG;
      internal static RectTransform OTHER_GAME;
      internal static RectTransform FOOTER;
      internal static RectTransform HEADER;
      internal static RectTransform BUTTON_MENU_GLOBAL;
      internal static RectTransform BUTTON_HOME;
      internal static RectTransform BUTTON_INBOX;
      internal static RectTransform BUTTON_GOALS;
      internal static RectTransform BUTTON_CARD_PACK;
      internal static RectTransform BUTTON_SHOP;
      internal static RectTransform BUTTON_MENU_ALLY;
      internal static RectTransform BUTTON_MENU_QUEST;
      internal static RectTransform BUTTON_MENU_BATTLE;
      internal static RectTransform BUTTON_MENU_CARD;

      internal static RectTransform LAYER_SYSTEM_OVERLAY_TOP;
      internal static RectTransform LAYER_SYSTEM_OVERLAY_BOTTOM;
      internal static RectTransform MENU_ALLY_BUTTON_LEGION;
      internal static RectTransform MENU_ALLY_BUTTON_LEGION_CHAT;
      internal static RectTransform MENU_ALLY_BUTTON_TRADE;
      internal static RectTransform MENU_ALLY_BUTTON_ALLY_LIST;
      internal static RectTransform MENU_ALLY_BUTTON_ALLY_ADDITION;
      internal static RectTransform MENU_ALLY_BUTTON_COMLINK;
      internal static RectTransform MENU_ALLY_BUTTON_ALLY_UPDATES;
      internal static RectTransform MENU_QUEST_BUTTON_QUEST_NORMAL;
      internal static RectTransform MENU_QUEST_BUTTON_QUEST_NORMAL_CURRENT;
      internal static RectTransform MENU_QUEST_BUTTON_QUEST_MAP;
      internal static RectTransform MENU_BATTLE_BUTTON_BATTLE;
      internal static RectTransform MENU_BATTLE_BUTTON_BATTLE_RANKING;
      internal static RectTransform MENU_BATTLE_BUTTON_BATTLE_HISTORY;
      internal static RectTransform MENU_BATTLE_BUTTON_LEAGUE_BATTLE;
      internal static RectTransform MENU_BATTLE_BUTTON_TRAINING_ROOM;
      internal static RectTransform MENU_CARD_BUTTON_FORMATION;
      internal static RectTransform MENU_CARD_BUTTON_CARD_PACK;
      internal static RectTransform MENU_CARD_BUTTON_ENHANCE;
      internal static RectTransform MENU_CARD_BUTTON_EVOLVE;
      internal static RectTransform MENU_CARD_BUTTON_UPGRADE;
      internal static RectTransform MENU_CARD_BUTTON_CARD_BINDER;
      internal static RectTransform MENU_CARD_BUTTON_HANGAR;
      internal static RectTransform MENU_CARD_BUTTON_CARD_ARCHIVES;
      internal static RectTransform MENU_CARD_BUTTON_CARD_SELLING;
      internal static RectTransform MENU_GLOBAL_BUTTON_ENHANCE;
      internal static RectTransform MENU_GLOBAL_BUTTON_EVOLVE;
      internal static RectTransform MENU_GLOBAL_BUTTON_UPGRADE;
      internal static RectTransform MENU_GLOBAL_BUTTON_FORMATION;
      internal static RectTransform MENU_GLOBAL_BUTTON_HANGAR;
      internal static RectTransform MENU_GLOBAL_BUTTON_ITEM;
      internal static RectTransform MENU_GLOBAL_BUTTON_WATTOS_SHOP;
      internal static RectTransform MENU_GLOBAL_BUTTON_INBOX;
      internal static RectTransform MENU_GLOBAL_BUTTON_TRADE;
      internal static RectTransform MENU_GLOBAL_BUTTON_LEGION;
      internal static RectTransform MENU_GLOBAL_BUTTON_BATTLE_RANKING;
      internal static RectTransform MENU_GLOBAL_BUTTON_GOALS;
      internal static RectTransform MENU_GLOBAL_BUTTON_BLUEPRINT;
      internal static RectTransform MENU_GLOBAL_BUTTON_WISH_LIST;
      internal static RectTransform MENU_GLOBAL_BUTTON_STATUS;
      internal static RectTransform MENU_GLOBAL_BUTTON_SETTINGS;
      internal static RectTransform MENU_GLOBAL_BUTTON_HELP;

    }

    /// <summary>
    /// Button components the controller enables, re-skins or wires listeners to. BUTTON_INBOX and
    /// BUTTON_GOALS stay null when the header prefab lacks them, and toggleShortCutButton resets
    /// them only for the Slim layout.
    /// </summary>
    private class Buttons
    {
      internal static Button BUTTON_MENU_GLOBAL;
      internal static Button BUTTON_MENU_ALLY;
      internal static Button BUTTON_MENU_QUEST;
      internal static Button BUTTON_MENU_BATTLE;
      internal static Button BUTTON_MENU_CARD;

      internal static Button BUTTON_HOME;
      internal static Button BUTTON_INBOX;
      internal static Button BUTTON_GOALS;
      internal static Button BUTTON_CARD_PACK;
      internal static Button BUTTON_SHOP;

      internal static Button MENU_GLOBAL_BANNER = null;
    }

    /// <summary>
    /// Per-content hooks. ToggleMenu raises the Show and Close events when a menu starts opening or
    /// closing, and Update raises Shown, Closed and Moved as the pane travels; resetAllEvents drops
    /// every subscriber on each load, and Start subscribes the web view to the show and closed
    /// ones.
    /// </summary>
    public static event Action OnGlobalMenuShow = null; // Called when a global menu is shown.
    public static event Action OnFooterMenuShow = null; // Called when a footer menu is shown.
    public static event Action OnGlobalMenuShown = null; // Called when a global menu is shown.
    public static event Action OnFooterMenuShown = null; // Called when a footer menu is shown.
    public static event Action OnGlobalMenuClose = null; // Called when a global menu is about to close.
    public static event Action OnFooterMenuClose = null; // Called when a footer menu is about to close.
    public static event Action OnGlobalMenuClosed = null; // Called when a global menu is closed.
    public static event Action OnFooterMenuClosed = null; // Called when a footer menu is closed.
    /// <summary>
    /// When Normal content subscribes, the back key goes to it instead of the return-home dialog;
    /// onBackPressed checks the prologue first.
    /// </summary>
    public static event Action OnBackPressed = null; // Called when an Android back button is pressed.
    /// <summary>
    /// The argument is the pane's current x: zero or positive while the global side is moving, so a
    /// content page can follow the slide.
    /// </summary>
    public static event Action<float> OnGlobalMenuMoved = null; // Called when a global menu is moving.
    /// <summary>
    /// The argument is the pane's current x, negative while a footer menu side is moving.
    /// </summary>
    public static event Action<float> OnFooterMenuMoved = null; // Called when a footer menu is moving.

    public const string NAME_CONTROLLER_SCENE = "Controller"; // Controller scene name
    /// <summary>
    /// Restored on the main canvas before every load so content starts from overlay mode; a loaded
    /// camera-space canvas may replace it through moveCanvasChildrenIntoContent.
    /// </summary>
    private const int SORTING_ORDER_CANVAS_MAIN = 32765; // A sorting order of a main canvas.
    public const string NAME_EMPTY_CONTENT_SCENE = "EmptyContent"; // Empty content scene name
    private const string NAME_HEADER = "_Header"; // Header game object name.
    private const string NAME_FOOTER = "_Footer"; // Footer game object name.
    private const string NAME_MENU_GLOBAL_CONTENT = "_MenuGlobalContent"; // Menu Global Content game object name.
    private const string NAME_MENU_ALLY = "_MenuAlly"; // Menu Ally game object name.
    private const string NAME_MENU_QUEST = "_MenuQuest"; // Menu Quest game object name.
    private const string NAME_MENU_BATTLE = "_MenuBattle"; // Menu Battle game object name.
    private const string NAME_MENU_CARD = "_MenuCard"; // Menu Card game object name.
    /// <summary>
    /// Once the pane is within 2 units of its target, Update snaps it exactly onto the target and
    /// fires the Shown or Closed events, which SmoothDamp alone would reach only slowly.
    /// </summary>
    private const float EPSILON_PANE_CONTENT_DISTANCE_FROM_DESINETION = 2f; // The numeric value about a flag that PaneContent has been destined.
    /// <summary>
    /// setDeviceType compares it, squared, with the squared screen diagonal: 6.9 × 6.9 = 47.61
    /// square inches.
    /// </summary>
    private const float THRESHOLD_TABLET_INCH = 6.9f; // The numeric value about a standard of a normal/slim type.
    /// <summary>
    /// Smooth time handed to Mathf.SmoothDamp for the pane slide; smaller values make the menu snap
    /// faster.
    /// </summary>
    private const float TIME_CHANGING_MENU = 0.1f; // sec.
    /// <summary>
    /// Time for a full header or footer slide: each frame moves a bar by height × unscaled delta
    /// time / 0.3, so a bar takes about 0.3 s from edge to edge whatever its height.
    /// </summary>
    private const float TIME_SPREADING_CONTENT = 0.3f; // sec.
    public const int SCENE_HISTORY_SIZE = 30;
    /// <summary>
    /// Scaled in Awake by CanvasUtil.DefaultScaleFactor and floored: with a factor of 1.5 the
    /// threshold becomes floor(30) = 30 pixels, keeping drags and taps apart on dense screens.
    /// </summary>
    private const int DEFAULT_PIXEL_DRAG_THRESHOLD = 20;

    /// <summary>
    /// Idle after the bars were hidden at once, Busy after they were shown at once, Spreading or
    /// Unspreading while a slide coroutine runs; each slide finishes by calling the immediate path,
    /// which sets Idle or Busy.
    /// </summary>
    public enum ContentAreaSpreadStateType { Idle, Spreading, Busy, Unspreading };

    /// <summary>
    /// Running accepts a new load; Loading is set while one is in progress; Available is the window
    /// in waitForLoadingSceneDone where the new scene is in place but may still be held by
    /// KeepLoadingScene.
    /// </summary>
    public enum ContentLoadingStateType { Loading, Available, Running };

    /// <summary>
    /// Normal shows objects under the content object; Web hides it and shows the native web view,
    /// positioned over the content rectangle by setWebViewArea.
    /// </summary>
    public enum ContentType { Normal, Web };

    public enum ErrorType { Unknown, NetworkCommunication, NetworkTimeOut, IOFileNotFound };

    public enum HeaderType { Normal, Slim };

    /// <summary>
    /// Explore has no case in ToggleMenu, so it takes the default branch that slides the pane back
    /// to 0, while GetMenu maps it to the quest menu.
    /// </summary>
    public enum MenuType { Global, Ally, Quest, Battle, Card, Explore, Deactive };

    /// <summary>
    /// Otherwise clears the current shortcut selection so no header button is marked.
    /// </summary>
    public enum ShortCutType { Home, Inbox, Goals, CardPack, Shop, Otherwise };

    /// <summary>
    /// Path parts of the server pages tied to header shortcuts; OnUrlChanged compares a loaded
    /// page's AbsolutePath with them to select a button. As a static readonly field it is built
    /// when the class is first used, so NetworkManager.GetUri must already work at that time.
    /// </summary>
    private static readonly Dictionary<string, string> HEADER_BUTTON_URLS = new Dictionary<string, string>
    {
      { "Home", new Uri(NetworkManager.GetUri("home/home", null, false)).AbsolutePath },
      { "Inbox", new Uri(NetworkManager.GetUri("gift/get/list", null, false)).AbsolutePath },
      { "Goals", new Uri(NetworkManager.GetUri("mission/list", null, false)).AbsolutePath },
      { "CardPack", new Uri(NetworkManager.GetUri("gacha/gacha/list", null, false)).AbsolutePath },
      { "Shop", new Uri(NetworkManager.GetUri("item/shop/list", null, false)).AbsolutePath }
    };
    public static ContentAreaSpreadStateType ContentAreaSpreadState { get; private set; } = // Get a state in which the dimmed area spreads out.
      ContentAreaSpreadStateType.Idle;
    public static ContentType Content
    {
      get
      {
        return content;
      }
      private set
      {
        // Any change, except to Web, stops the web view timeout, which matters only for Web
        // content.
        if ( value != ContentType.Web )
          controller.StopCoroutine("checkWebViewTimeout");
        content = value;
        // Reapplies the stored visibility so the content object, overlay and web view match the
        // new content type at once.
        ContentVisible = contentVisible;
      }
    }
    public static ContentLoadingStateType ContentLoadingState { get; private set; } // Get a state in which the new scene is loaded.
    public static bool ContentVisible
    {
      get
      {
        return contentVisible;
      }
      set
      {
        // The flag is stored even when no controller exists, and the objects are updated only once
        // one does.
        contentVisible = value;
        if ( IsAvailable )
        {
          // Only Normal content keeps the content object active; Web content hides it while the
          // web view takes its place.
          GameObjects.CONTENT.SetActive( Content == ContentType.Normal );
          // For Normal content the overlay covers the area only while the content is hidden. For
          // Web content the overlay is always active, because the web view renders outside the
          // content object.
          GameObjects.CONTENT_OVERLAY.SetActive( !value && Content == ContentType.Normal || Content != ContentType.Normal );
          WebView.Visible = value && Content == ContentType.Web;
        }
      }
    }
    public static bool IsAvailable { get { return instance != null; } }
    public static Canvas Canvas { get; private set; } // Get a main canvas.
    public static MonoBehaviour MonoBehaviour { get; private set; } = null; // Get a controller class itself if no controller. Otherwise get an instance of this controller class.
    public static SwfcWebView WebView { get; private set; } = null; // Get the web view instance to use in-game.
    public static string SceneName { get; private set; } // Get a current scene.
    public static Dictionary<string, object> SceneParams { get; private set; } // Get scene parameters.
    public static HeaderType HeaderLayout { get; private set; } = HeaderType.Normal; // Get the header and footer prefab kind for this screen.
    public static SlidableHeaderAndFooter Header { get; private set; } = null; // Get the header, which holds the header buttons' settings.
    public static SlidableHeaderAndFooter Footer { get; private set; } = null; // Get the footer, which holds the footer buttons' settings.
    public static Dialog.StateType ProcessingState { get { return globalSpinnerDialog.State; } } // Get a global spinner dialog state.
    /// <summary>
    /// Set by OnError and cleared only by its dialog's OK button. While it is true, LoadScene,
    /// LoadScript, Load, LoadTween and LoadUrl return at once, so the failed state cannot be
    /// overlaid by a new page.
    /// </summary>
    public static bool IsErrorOccurred { get; private set; } = false;

    /// <summary>
    /// Gives static members the instance they need for coroutines and the game object. Reading it
    /// before Awake throws ArgumentException, which is why public members test IsAvailable first;
    /// the setter also publishes the MonoBehaviour property.
    /// </summary>
    private static Controller controller
    {
      get
      {
        if ( instance == null ) // If the controller doesn't exist.
          throw new ArgumentException( "この機能を使用するには,コントローラーを読み込んでから関数を実行してください." );
        return instance;
      }
      set
      {
        instance = value;
        MonoBehaviour = value;
        Debug.Log( "コントローラーを読み込みました." );
      }
    }

    /*
     * Description
     * Loads a scene into the content area. Pending network and asset bundle requests are reset.
     * autoDownload: not read; scenes are part of the build (a missing scene is IOFileNotFound).
     * waitFirst: not read; a load while another is in progress is refused.
     */
    public static void LoadScene( string sceneName, Dictionary<string, object> sceneParams = null, bool autoDownload = true, bool waitFirst = false )
    {
      // After an error, every load is ignored until the error dialog's OK clears the flag and
      // reloads the Opening scene.
      if ( IsErrorOccurred )
        return;
      // Only one load at a time: a call made while the state is Loading or Available is refused
      // with an error log instead of being queued.
      if ( ContentLoadingState != ContentLoadingStateType.Running )
      {
        Debug.LogError( "<color=red>現在シーンを読み込み中のため読み込むことができませんでした.</color>" );
        return;
      }

      // Restores normal time in case the previous content paused or slowed the game.
      Time.timeScale = 1f;
      // Marks the header shortcut from the scene name: for example, "ShopTop" selects the shop
      // button and any other name besides "Home" clears the selection.
      if ( sceneName == "Home" )
        toggleShortCutButton( ShortCutType.Home );
      else if ( sceneName == "ShopTop" )
        toggleShortCutButton( ShortCutType.Shop );
      else
        toggleShortCutButton( ShortCutType.Otherwise );

      // A null parameter map becomes an empty one, so scenes can read SceneParams without a null
      // check.
      SceneParams = sceneParams == null ? new Dictionary<string, object>() : sceneParams;
      // Setting Content to Normal also stops the web view timeout coroutine left from a previous
      // web page.
      Content = ContentType.Normal;
      SceneName = sceneName;
      ButtonSettingShortcut.OnSceneChanged( sceneName );
      // Dialogs not on the shown stack are dismissed and the old content's event handlers dropped
      // before the new scene starts, so nothing from the old page reacts to the new one.
      clearUnusedDialogs();
      resetAllEvents();
      // Pending requests and bundles of the old content are dropped so their callbacks cannot act
      // on the new scene.
      NetworkManager.ResetAllRequest();
      AssetBundleManager.ReleaseAll();

      // Without a controller the scene simply replaces everything through a plain level load, with
      // no spinner or content area.
      if ( IsAvailable )
        controller.StartCoroutine( waitForLoadingSceneDone( sceneName ) );
      else
        Application.LoadLevel( sceneName );
    }

    /// <summary>
    /// A scene being loaded calls this to keep the spinner up until it calls FinishLoadingScene. It
    /// takes effect only while the state is Loading, which is when the new scene's objects start in
    /// waitForLoadingSceneDone.
    /// </summary>
    public static void KeepLoadingScene()
    {
      if ( ContentLoadingState == ContentLoadingStateType.Loading )
        isLoadingEndabled = false;
    }

    /// <summary>
    /// Releases the hold only while the state is Available; waitForLoadingSceneDone then notices
    /// the open gate on its next frame, sets Running, hides the spinner and shows the content.
    /// </summary>
    public static void FinishLoadingScene()
    {
      if ( ContentLoadingState == ContentLoadingStateType.Available )
        isLoadingEndabled = true;
    }

    /// <summary>
    /// Creates a new GameObject carrying the named MonoBehaviour type as the content. The name must
    /// resolve through Type.GetType, which for types outside the calling assembly needs an
    /// assembly-qualified name; a name that does not resolve, or names a type that is not a
    /// MonoBehaviour, is ignored without changing any state.
    /// </summary>
    public static void LoadScript( string scriptName, Dictionary<string, object> scriptParams = null, bool isFade = false )
    {
      if ( IsErrorOccurred )
        return;
      if ( ContentLoadingState != ContentLoadingStateType.Running )
        return;

      Type scriptType = Type.GetType( scriptName );
      if ( scriptType == null || !scriptType.IsSubclassOf( typeof( UnityEngine.MonoBehaviour ) ) )
        return;

      Time.timeScale = 1f;
      // The state becomes Loading here, before the coroutine starts, so a second call in the same
      // frame is refused.
      ContentLoadingState = ContentLoadingStateType.Loading;
      NetworkManager.ResetAllRequest();
      AssetBundleManager.ReleaseAll();
      // ClearContent starts loading the empty scene; waitForLoading yields one frame before
      // instantiating so the new object lands after that swap.
      ClearContent();
      Content = ContentType.Normal;
      // Script content gets the full screen: the header and footer slide away.
      SpreadContentArea( true );
      StartProcessing();
      controller.StartCoroutine( waitForLoading( null, scriptType ) );
    }

    /*
     * Description
     * Instantiates a prefab from Resources as the content; its parameters are the SceneParams.
     * A prefab that is not in Resources is downloaded as an asset bundle and instantiated
     * (ControllerDeploymentAssetBundleManager).
     * autoDownload, waitFirst: not read; a load while another is in progress is refused.
     */
    public static void Load( string resource, Dictionary<string, object> scriptParams = null, bool autoDownload = true, bool waitFirst = false )
    {
      if ( IsErrorOccurred )
        return;
      if ( ContentLoadingState != ContentLoadingStateType.Running )
        return;

      // A null result means the prefab is not in Resources, and the asset bundle path below is
      // taken instead.
      GameObject prefab = UnityEngine.Resources.Load<GameObject>( resource );

      Time.timeScale = 1f;
      ContentLoadingState = ContentLoadingStateType.Loading;
      NetworkManager.ResetAllRequest();
      AssetBundleManager.ReleaseAll();
      ClearContent();
      // ClearContent empties SceneParams, so the prefab's parameters are handed on after it.
      SceneParams = scriptParams == null ? new Dictionary<string, object>() : scriptParams;
      Content = ContentType.Normal;
      SpreadContentArea( true );
      StartProcessing();
      if ( prefab != null )
        controller.StartCoroutine( waitForLoading( prefab, null ) );
      else
        controller.StartCoroutine( waitForDeployment( resource ) );
    }

    /*
     * Description
     * Loads the tween (a card-pack opening animation and the like) that a page asks for with
     * tweenc.open. The tween manager downloads the tween's asset bundle, ends the spinner and
     * instantiates it; the tween then spreads the content area itself (TweenBehaviour).
     */
    public static void LoadTween( string json )
    {
      if ( IsErrorOccurred )
        return;
      if ( ContentLoadingState != ContentLoadingStateType.Running )
        return;

      // Unlike Load, the state is not switched to Loading here; the tween manager takes over the
      // spinner and the instantiation from this point.
      Time.timeScale = 1f;
      NetworkManager.ResetAllRequest();
      AssetBundleManager.ReleaseAll();
      ClearContent();
      Content = ContentType.Normal;
      StartProcessing();
      // The JSON string is passed through unchanged; its contents are read by the tween manager.
      ControllerDeploymentAssetBundleManagerBase<TweenManager>.GetInstance<TweenManager>().Load( json );
    }

    /*
     * Description
     * isFirst: the page is a fresh load, so pending network and asset bundle requests are reset
     * first.
     */
    public static void LoadUrl( string url, Dictionary<string, string> post = null, bool isFirst = true )
    {
      if ( IsErrorOccurred )
        return;
      if ( ContentLoadingState != ContentLoadingStateType.Running )
        return;

      // A javascript: call into the current page, or a follow-up page, passes isFirst false to
      // keep in-flight requests.
      if ( isFirst )
      {
        NetworkManager.ResetAllRequest();
        AssetBundleManager.ReleaseAll();
      }
      Time.timeScale = 1f;
      // Normal content from an earlier load is destroyed before the page takes the content area.
      ClearContent();
      // A javascript: URL runs script in the current page, so it neither hides the view nor starts
      // the timeout and spinner.
      if ( !url.StartsWith( "javascript:" ) )
      {
        // The page stays hidden behind the overlay until OnProgressChanged reports 100 and the
        // spinner's OnClosed handler shows it.
        ContentVisible = false;
        // Started by name so the Content setter, OnProgressChanged, StopWebViewLoading and OnError
        // can stop it by name; after 60 s without progress it raises a timeout error.
        controller.StartCoroutine( "checkWebViewTimeout" );
        StartProcessing();
      }
      // Set after ContentVisible so the Content setter reapplies the hidden state with the Web
      // type, which keeps the web view invisible during loading.
      Content = ContentType.Web;
      WebView.LoadUrl( url, post );
    }

    /*
     * Description
     * Destroys the current content and loads an empty scene.
     */
    public static void ClearContent()
    {
      // Entries destroyed along with their scene compare equal to null in Unity and are skipped
      // here.
      foreach ( GameObject item in contentChildren )
        if ( item != null )
          Destroy( item );
      // Puts the main canvas back to overlay mode at its own sorting order, undoing camera
      // settings copied from a loaded camera-space canvas.
      Canvas.renderMode = RenderMode.ScreenSpaceOverlay;
      Canvas.planeDistance = 0f;
      Canvas.worldCamera = null;
      Canvas.pixelPerfect = false;
      Canvas.sortingOrder = SORTING_ORDER_CANVAS_MAIN;
      contentChildren.Clear();
      SceneParams = new Dictionary<string, object>();
      // Leaves SceneName empty until the next LoadScene sets it; prefab, script and web loads do
      // not set it.
      SceneName = string.Empty;
      clearUnusedDialogs();
      resetAllEvents();
      // Loads the empty scene in place of the old content scene; objects marked DontDestroyOnLoad,
      // such as the controller, its event system and the dimming camera, survive the swap.
      Application.LoadLevel( NAME_EMPTY_CONTENT_SCENE );
    }

    /*
     * Description
     * Hides the header and the footer so that the content fills the screen.
     */
    public static void SpreadContentArea( bool withAnimation = true )
    {
      if ( !IsAvailable )
        return;

      // The header and footer buttons are disabled first so they cannot be tapped while the bars
      // slide away.
      Buttons.BUTTON_MENU_GLOBAL.enabled = false;
      Buttons.BUTTON_CARD_PACK.enabled = false;
      Buttons.BUTTON_SHOP.enabled = false;
      Buttons.BUTTON_MENU_ALLY.enabled = false;
      Buttons.BUTTON_MENU_QUEST.enabled = false;
      Buttons.BUTTON_MENU_BATTLE.enabled = false;
      Buttons.BUTTON_MENU_CARD.enabled = false;
      // Stopping both slides first lets a new request override one in progress; the coroutines are
      // started by name so they can be stopped by name.
      controller.StopCoroutine( "waitForContentSpreadingAnimationDone" );
      controller.StopCoroutine( "waitForContentUnspreadingAnimationDone" );
      // In the prologue and on the title screen there is no slide, and the bars are hidden at
      // once.
      if ( withAnimation && !Tutorial.Tutorial.IsPrologue && !TitleManager.IsTitle )
      {
        ContentAreaSpreadState = ContentAreaSpreadStateType.Spreading;
        controller.StartCoroutine( "waitForContentSpreadingAnimationDone" );
      }
      else
      {
        // activeSelf is checked first so SetActive is called only on an actual change.
        if ( GameObjects.HEADER.activeSelf )
          GameObjects.HEADER.SetActive( false );
        if ( GameObjects.FOOTER.activeSelf )
          GameObjects.FOOTER.SetActive( false );
        // Parks the header above and the footer below the layer by their own heights; a 120-unit
        // header goes to y = 120, which is the position the spreading slide counts as hidden.
        RectTransforms.HEADER.anchoredPosition = new Vector2( 0f, RectTransforms.HEADER.rect.height );
        RectTransforms.FOOTER.anchoredPosition = new Vector2( 0f, -RectTransforms.FOOTER.rect.height );
        // Zero offsets let the content rect fill the whole layer now that the bars are gone.
        RectTransforms.CONTENT.offsetMin = new Vector2( RectTransforms.CONTENT.offsetMin.x, 0f );
        RectTransforms.CONTENT.offsetMax = new Vector2( RectTransforms.CONTENT.offsetMax.x, 0f );
        // The native web view is not a UI child, so it must be moved to the new content rectangle
        // by hand.
        setWebViewArea();
        ContentAreaSpreadState = ContentAreaSpreadStateType.Idle;
      }
    }

    /*
     * Description
     * Shows the header and the footer around the content.
     */
    public static void UnspreadContentArea( bool withAnimation = true )
    {
      if ( !IsAvailable )
        return;

      // The prologue and title keep the spread layout, with the buttons left disabled; only the
      // web view area is refreshed.
      if ( Tutorial.Tutorial.IsPrologue || TitleManager.IsTitle )
      {
        setWebViewArea();
        return;
      }

      // Buttons are re-enabled before the slide starts, the reverse order of SpreadContentArea.
      Buttons.BUTTON_MENU_GLOBAL.enabled = true;
      Buttons.BUTTON_CARD_PACK.enabled = true;
      Buttons.BUTTON_SHOP.enabled = true;
      Buttons.BUTTON_MENU_ALLY.enabled = true;
      Buttons.BUTTON_MENU_QUEST.enabled = true;
      Buttons.BUTTON_MENU_BATTLE.enabled = true;
      Buttons.BUTTON_MENU_CARD.enabled = true;
      controller.StopCoroutine( "waitForContentSpreadingAnimationDone" );
      controller.StopCoroutine( "waitForContentUnspreadingAnimationDone" );
      if ( withAnimation )
      {
        ContentAreaSpreadState = ContentAreaSpreadStateType.Unspreading;
        controller.StartCoroutine( "waitForContentUnspreadingAnimationDone" );
      }
      else
      {
        if ( !GameObjects.HEADER.activeSelf )
          GameObjects.HEADER.SetActive( true );
        if ( !GameObjects.FOOTER.activeSelf )
          GameObjects.FOOTER.SetActive( true );
        RectTransforms.HEADER.anchoredPosition = Vector2.zero;
        RectTransforms.FOOTER.anchoredPosition = Vector2.zero;
        // Content is inset by the bar heights: with a 100-unit footer and a 120-unit header,
        // offsetMin.y becomes 100 and offsetMax.y becomes -120, leaving the rect between the bars.
        RectTransforms.CONTENT.offsetMin = new Vector2( RectTransforms.CONTENT.offsetMin.x, RectTransforms.FOOTER.rect.height );
        RectTransforms.CONTENT.offsetMax = new Vector2( RectTransforms.CONTENT.offsetMax.x, -RectTransforms.HEADER.rect.height );
        setWebViewArea();
        // Busy marks the bars as fully shown, the counterpart of the Idle set by an immediate
        // spread.
        ContentAreaSpreadState = ContentAreaSpreadStateType.Busy;
      }
    }

    /*
     * Description
     * Spreads the content area over the header and footer (includeFooter true) or gives them back
     * (false), as SpreadContentArea and UnspreadContentArea do. ignore: at once, ignoring the
     * sliding animation.
     */
    public static void SetContentArea( bool includeFooter = true, bool ignore = false )
    {
      if ( includeFooter )
        SpreadContentArea( !ignore );
      else
        UnspreadContentArea( !ignore );
    }

    /*
     * Description
     * Stops the web view's page load and its timeout, for a native request that takes over from
     * the page (login).
     */
    public static void StopWebViewLoading()
    {
      if ( !IsAvailable )
        return;
      // The timeout is stopped first so a stopped page load is not later reported as a network
      // timeout.
      controller.StopCoroutine( "checkWebViewTimeout" );
      if ( WebView != null )
        WebView.StopLoading();
    }

    /*
     * Description
     * Takes in a canvas made after its scene was loaded (a prefab instantiated by the content):
     * its children are moved into the content area as a loaded scene's are.
     */
    public static void SetCanvasDirty( Canvas canvas )
    {
      // The main canvas itself is rejected, since moving its children into the content would move
      // the controller's own layers.
      if ( !IsAvailable || canvas == null || canvas == Canvas )
        return;
      moveCanvasChildrenIntoContent( canvas );
    }

    /*
     * Description
     * Opens the given menu, or closes it when it is already open.
     */
    public static void ToggleMenu( MenuType menuType )
    {
      MenuType previousMenuType = Controller.menuType;
      // Selecting the menu that is already open closes it (Deactive).
      Controller.menuType = menuType == previousMenuType ? MenuType.Deactive : menuType;

      // Every menu button is first reset to its highlighted sprite; afterward only the opened
      // menu's button receives its disabled sprite as the selected mark.
      refreshButtonImageSprite( Buttons.BUTTON_MENU_GLOBAL, Buttons.BUTTON_MENU_GLOBAL.spriteState.highlightedSprite );
      refreshButtonImageSprite( Buttons.BUTTON_MENU_ALLY, Buttons.BUTTON_MENU_ALLY.spriteState.highlightedSprite );
      refreshButtonImageSprite( Buttons.BUTTON_MENU_QUEST, Buttons.BUTTON_MENU_QUEST.spriteState.highlightedSprite );
      refreshButtonImageSprite( Buttons.BUTTON_MENU_BATTLE, Buttons.BUTTON_MENU_BATTLE.spriteState.highlightedSprite );
      refreshButtonImageSprite( Buttons.BUTTON_MENU_CARD, Buttons.BUTTON_MENU_CARD.spriteState.highlightedSprite );

      switch ( Controller.menuType )
      {
        case MenuType.Global:
          // The global menu is activated before the slide starts, and Update turns the side menus
          // off once the pane arrives at 320.
          GameObjects.MENU_GLOBAL.SetActive( true );
          refreshButtonImageSprite( Buttons.BUTTON_MENU_GLOBAL, Buttons.BUTTON_MENU_GLOBAL.spriteState.disabledSprite );
          // The pane slides right by 320 to reveal the global menu; footer menus slide it left to
          // -320 instead.
          paneContentDestinedPosition = 320f;
          if ( lastActivedButton != null )
            refreshButtonImageSprite( lastActivedButton, lastActivedButton.spriteState.highlightedSprite );
          if ( OnGlobalMenuShow != null )
            OnGlobalMenuShow();
          break;
        case MenuType.Ally:
        case MenuType.Quest:
        case MenuType.Battle:
        case MenuType.Card:
        {
          // Only the chosen side menu is active; the global menu stays as it is until the pane
          // reaches -320, where Update turns it off.
          GameObjects.MENU_ALLY.SetActive( Controller.menuType == MenuType.Ally );
          GameObjects.MENU_QUEST.SetActive( Controller.menuType == MenuType.Quest );
          GameObjects.MENU_BATTLE.SetActive( Controller.menuType == MenuType.Battle );
          GameObjects.MENU_CARD.SetActive( Controller.menuType == MenuType.Card );
          Button menuButton;
          switch ( Controller.menuType )
          {
            case MenuType.Ally:
              menuButton = Buttons.BUTTON_MENU_ALLY;
              break;
            case MenuType.Quest:
              menuButton = Buttons.BUTTON_MENU_QUEST;
              break;
            case MenuType.Battle:
              menuButton = Buttons.BUTTON_MENU_BATTLE;
              break;
            default:
              menuButton = Buttons.BUTTON_MENU_CARD;
              break;
          }
          // menuButton holds the footer button of the chosen menu, and its disabled sprite marks
          // it as selected.
          refreshButtonImageSprite( menuButton, menuButton.spriteState.disabledSprite );
          paneContentDestinedPosition = -320f;
          if ( lastActivedButton != null )
            refreshButtonImageSprite( lastActivedButton, lastActivedButton.spriteState.highlightedSprite );
          if ( OnFooterMenuShow != null )
            OnFooterMenuShow();
        }
        break;
        default:
          // Deactive, and Explore, which has no case of its own, slide the pane back to 0; the
          // shortcut button of the page gets its selected mark back.
          paneContentDestinedPosition = 0f;
          if ( lastActivedButton != null )
            refreshButtonImageSprite( lastActivedButton, lastActivedButton.spriteState.disabledSprite );
          // The close events follow the menu that was open before this call, so closing when
          // nothing was open raises neither.
          if ( previousMenuType == MenuType.Global && OnGlobalMenuClose != null )
            OnGlobalMenuClose();
          else if ( previousMenuType != MenuType.Deactive && previousMenuType != MenuType.Global && OnFooterMenuClose != null )
            OnFooterMenuClose();
          break;
      }
      // Menu buttons light up while their menu is open.
      ButtonSettingMenu.OnMenuChanged( Controller.menuType );
    }

    /*
     * Description
     * Returns the slidable menu of a menu type, whose notification and warning texts Home fills.
     * Explore is the quest menu. Deactive (no menu) gives null.
     */
    public static SlidableMenu GetMenu( MenuType menuType )
    {
      if ( !IsAvailable )
        return null;

      GameObject menu;
      switch ( menuType )
      {
        case MenuType.Global:
          menu = GameObjects.MENU_GLOBAL_CONTENT;
          break;
        case MenuType.Ally:
          menu = GameObjects.MENU_ALLY;
          break;
        case MenuType.Quest:
        case MenuType.Explore:
          menu = GameObjects.MENU_QUEST;
          break;
        case MenuType.Battle:
          menu = GameObjects.MENU_BATTLE;
          break;
        case MenuType.Card:
          menu = GameObjects.MENU_CARD;
          break;
        default:
          return null;
      }
      // GetComponent yields null when the menu prefab has no SlidableMenu component.
      return menu.GetComponent<SlidableMenu>();
    }

    /*
     * Description
     * An Android's back button event function.
     */
    private static void onBackPressed()
    {
      // The back key is ignored whenever the spinner is not Idle, so it cannot act during loads.
      if ( globalSpinnerDialog.State != Dialog.StateType.Idle )
        return;

      // Precedence: the top dialog first, then an open menu, then the content itself.
      Dialog dialog = GetTopDialog();
      if ( dialog != null )
      {
        // A dialog that is not cancelable swallows the key and stays open.
        if ( dialog.Cancelable )
        {
          dialog.PlayCancelSound();
          dialog.Cancel();
        }
      }
      else if ( menuType != MenuType.Deactive )
      {
        ToggleMenu( MenuType.Deactive );
      }
      else
      {
        switch ( Content )
        {
          case ContentType.Normal:
            // In the prologue back offers to quit; otherwise the content's own handler wins, and
            // the return-home dialog is the fallback.
            if ( Tutorial.Tutorial.IsPrologue )
              ConfirmToQuit();
            else if ( OnBackPressed != null )
              OnBackPressed();
            else
              ConfirmToReturnToHome();
            break;
          case ContentType.Web:
            // Web content receives the key as a call to the page's pushBack function, and only
            // while the page is visible.
            if ( ContentVisible )
              WebView.LoadUrl( "javascript:pushBack();", null );
            break;
        }
      }
    }

    private static void initNetworkManager()
    {
      NetworkManager.Initialize();
    }

    private static void initSysdataPlugin()
    {
      SysdataPlugin.Instance.Initialize();
    }

    private static void initPurchaseManager()
    {
      PurchaseManager.Initialize();
    }

    private static void initGcmPlugin()
    {
      GcmPlugin.Instance.Register();
      // The plugin is pointed at the controller's game object, which is kept across scene loads.
      GcmPlugin.Instance.SetGameObject( controller.gameObject );
    }

    private static void initAdPlugin()
    {
      // These helper objects are created in the scene active during Awake, and only the listener
      // below is marked to survive scene loads.
      GameObject adStartUpManagerGameObj = new GameObject( "AdStartUp" );
      adStartUpManagerGameObj.AddComponent<AdPluginManager>();

      GameObject applinkGameObj = new GameObject( "UnityApplilinkInitializer" );
      applinkGameObj.AddComponent<UnityApplilinkInitializer>();

      GameObject applinkListenerGameObj = new GameObject( "UnityApplilinkListener" );
      DontDestroyOnLoad( applinkListenerGameObj );
      applinkListenerGameObj.AddComponent<UnityApplilinkListener>();
      // SetAd turns these on or off when the server's check answer says whether Applilink runs.
      applilinkGameObjects = new GameObject[] { applinkGameObj, applinkListenerGameObj };

      GameObject appsFlyerTrackerCallbacksGameObj = new GameObject( "AppsFlyerTrackerCallbacks" );
      appsFlyerTrackerCallbacksGameObj.AddComponent<AppsFlyerTrackerCallbacks>();

      // Launch tracking is sent with the stored user id once the ad objects exist.
      AdManager.TrackLaunch( SystemData.GetUserId(), SysdataPlugin.Instance.GetAFReEngagementParam() );
    }

    /*
     * Description
     * Turns an ad tool on or off, as the server's check answer (apk_info.ad_enable) says.
     * Applilink is the only tool the answer names: its initializer and listener objects are
     * activated or deactivated.
     */
    public static void SetAd( bool isOn, Ad.AdType adType )
    {
      // adType is tested as a bit flag; any other tool, or a call before initAdPlugin has filled
      // the array, does nothing.
      if ( ( adType & Ad.AdType.Applilink ) == 0 || applilinkGameObjects == null )
        return;
      // The initializer is not kept across scene loads, so it may be gone by now.
      foreach ( GameObject item in applilinkGameObjects )
        if ( item != null )
          item.SetActive( isOn );
    }

    private static void initSound()
    {
      // USnd is booted with its tables and clips. The splash may pause the boot while it plays
      // (SplashManager.PauseBootOrRebootAudioModule), and the title waits until it is ready.
      controller.StartCoroutine( AudioHelper.BootOrRebootAudioModule() );
    }

    private static void initStatusBarBehaviour()
    {
      StatusBarBehaviour.Init();
    }

    private static void startInitCheck()
    {
      // Runs on the controller, which is kept across scene loads, so the check continues while
      // content changes.
      controller.StartCoroutine( InitCheck.Init() );
    }

    /**
     * Description
     * Call this function to open a dialog.
     * 
     * @param
     * dialog The dialog to open.
     */
    public static void ShowDialog( KeyValuePair<Dialog, GameObject> dialogAndGameObjectPair )
    {
      // A pair already on the stack is not added twice or moved.
      if ( dialogList.Contains( dialogAndGameObjectPair ) )
        return;

      // Each earlier dialog drops to the bottom layer, so only the new one sits in the top layer.
      foreach ( KeyValuePair<Dialog, GameObject> item in dialogList )
      {
        if ( IsAvailable )
          item.Value.transform.SetParent( GameObjects.LAYER_SYSTEM_OVERLAY_BOTTOM.transform );
        else
        {
          // Without a controller, dialogs go to the canvas chosen by findAppropriateCanvas, and
          // are left where they are when none is found.
          Canvas canvas = findAppropriateCanvas();
          if ( canvas != null )
            item.Value.transform.SetParent( canvas.transform );
        }
      }
      dialogList.AddLast( dialogAndGameObjectPair );

      if ( IsAvailable )
        dialogAndGameObjectPair.Value.transform.SetParent( GameObjects.LAYER_SYSTEM_OVERLAY_TOP.transform );
      else
      {
        Canvas canvas = findAppropriateCanvas();
        if ( canvas != null )
          dialogAndGameObjectPair.Value.transform.SetParent( canvas.transform );
      }
      // The dim follows the new top dialog's Dimmable flag.
      setDim( dialogAndGameObjectPair.Key.Dimmable );
    }

    /// <summary>
    /// Reapplies the dim only when the dialog is the newest on the stack; lower dialogs do not
    /// affect the dimmer.
    /// </summary>
    public static void SetDialogDimmable( KeyValuePair<Dialog, GameObject> dialogAndGameObjectPair )
    {
      if ( !dialogList.Contains( dialogAndGameObjectPair ) )
        return;

      Dialog dialog = dialogAndGameObjectPair.Key;
      if ( dialogList.Last != null )
      {
        if ( dialog == dialogList.Last.Value.Key )
          setDim( dialog.Dimmable );
      }
    }

    /// <summary>
    /// Parks a new dialog in the bottom layer before it is shown, and wires the Web-hiding
    /// handlers. A dialog already on the shown stack is left where it is.
    /// </summary>
    public static void RegisterDialog( KeyValuePair<Dialog, GameObject> dialogAndGameObjectPair )
    {
      if ( dialogList.Contains( dialogAndGameObjectPair ) )
        return;

      if ( IsAvailable )
      {
        dialogAndGameObjectPair.Value.transform.SetParent( GameObjects.LAYER_SYSTEM_OVERLAY_BOTTOM.transform );
        Dialog dialog = dialogAndGameObjectPair.Key;
        // The spinner does not get the hide events, so showing it does not hide Web content
        // through this path.
        if ( dialog != globalSpinnerDialog )
          setDialogEvents( dialog );
      }
      else
      {
        Canvas canvas = findAppropriateCanvas();
        if ( canvas != null )
          dialogAndGameObjectPair.Value.transform.SetParent( canvas.transform );
      }
    }

    /**
     * Description
     * Call this function to hide a dialog.
     * 
     * @param
     * dialog The dialog to hide.
     */
    public static void HideDialog( KeyValuePair<Dialog, GameObject> dialogAndGameObjectPair )
    {
      if ( !dialogList.Contains( dialogAndGameObjectPair ) )
        return;

      // The hidden dialog drops to the bottom layer; the next newest then rises to the top layer
      // and sets the dim, and with no dialogs left the dim is turned off.
      dialogList.Remove( dialogAndGameObjectPair );
      if ( IsAvailable )
        dialogAndGameObjectPair.Value.transform.SetParent( GameObjects.LAYER_SYSTEM_OVERLAY_BOTTOM.transform );
      else
      {
        Canvas canvas = findAppropriateCanvas();
        if ( canvas != null )
          dialogAndGameObjectPair.Value.transform.SetParent( canvas.transform );
      }

      if ( dialogList.Last != null )
      {
        if ( IsAvailable )
        {
          dialogList.Last.Value.Value.transform.SetParent( GameObjects.LAYER_SYSTEM_OVERLAY_TOP.transform );
          setDim( dialogList.Last.Value.Key.Dimmable );
        }
      }
      else
        setDim( false );
    }

    public static Dialog GetTopDialog()
    {
      // Returns the newest dialog, skipping the spinner when it is newest: with the stack [alert,
      // spinner] the alert is returned, and with [spinner] alone the result is null.
      Dialog dialog = null;
      if ( dialogList.Last != null )
      {
        if ( dialogList.Last.Value.Key != globalSpinnerDialog )
          dialog = dialogList.Last.Value.Key;
        else if ( dialogList.Last.Previous != null )
          dialog = dialogList.Last.Previous.Value.Key;
      }
      return dialog;
    }

    /// <summary>
    /// Plays Show or Hide on the top layer's animator; a missing animator, or one with no layers,
    /// is skipped.
    /// </summary>
    private static void setDim( bool enabled )
    {
      string showState = enabled ? "Show" : "Hide";
      if ( animatorLayerSystemOverlayTop != null && animatorLayerSystemOverlayTop.layerCount >= 1 )
      {
        float normalizedTime;
        AnimatorStateInfo currentAnimatorStateInfo = animatorLayerSystemOverlayTop.GetCurrentAnimatorStateInfo( 0 );
        // Already in the target state: keep its time. In any other non-Idle state at 0.3: start
        // the target at 0.7; times above 1 are clamped, so a finished fade starts the target at 0.
        // From Idle: start at 0.
        if ( currentAnimatorStateInfo.IsName( showState ) )
          normalizedTime = currentAnimatorStateInfo.normalizedTime;
        else if ( !currentAnimatorStateInfo.IsName( "Idle" ) )
          normalizedTime = 1f - ( currentAnimatorStateInfo.normalizedTime > 1f ? 1f : currentAnimatorStateInfo.normalizedTime );
        else
          normalizedTime = 0f;
        animatorLayerSystemOverlayTop.Play( showState, 0, normalizedTime );
      }
    }

    /*
     * Description
     * Hides Web content while a dialog is shown, and restores it when the dialog is closed.
     */
    private static void setDialogEvents( Dialog dialog )
    {
      // Handlers are added on each registration, and the stack check below reads the newest dialog
      // at the time of the event.
      dialog.OnShow += () =>
      {
        // Content is hidden only when the newest dialog is idle. The same check guards
        // restoring it on close.
        Dialog lastDialog = dialogList.Last != null ? dialogList.Last.Value.Key : null;
        if ( lastDialog != null && lastDialog.State != Dialog.StateType.Idle )
          return;

        // Only Web content reacts, because the web view is not part of the canvas and would
        // otherwise stay visible over the dialog.
        switch ( Content )
        {
          case ContentType.Web:
            ContentVisible = false;
            break;
        }
      };
      dialog.OnClosed += () =>
      {
        Dialog lastDialog = dialogList.Last != null ? dialogList.Last.Value.Key : null;
        if ( lastDialog != null && lastDialog.State != Dialog.StateType.Idle )
          return;

        switch ( Content )
        {
          case ContentType.Web:
            ContentVisible = true;
            break;
        }
      };
    }

    /// <summary>
    /// Shows the global spinner; its OnShow handler then chooses between the tips overlay and the
    /// plain dim.
    /// </summary>
    public static void StartProcessing()
    {
      if ( !IsAvailable )
        return;
      globalSpinnerDialog.Show();
    }

    /// <summary>
    /// Hiding runs the spinner's OnClose and OnClosed handlers, and OnClosed brings Web content
    /// back when no other dialog is showing.
    /// </summary>
    public static void EndProcessing()
    {
      if ( !IsAvailable )
        return;
      globalSpinnerDialog.Hide();
    }

    public static void SetDebugButtonsActived( bool active )
    {
      // Debug buttons appear only in development builds, whatever the argument.
      if ( IsAvailable )
        GameObjects.DEBUG.SetActive( active && UnityEngine.Debug.isDebugBuild );
    }

    public static void SetOtherGameButton( string url )
    {
      if ( !IsAvailable )
        return;

      // Shown only for a non-empty URL on a screen whose CanvasUtil.AspectRatio is at most 0.75.
      GameObjects.OTHER_GAME.SetActive( !string.IsNullOrEmpty( url ) && CanvasUtil.AspectRatio <= 0.75 );
      // Old listeners are removed so repeated calls leave exactly one click handler.
      buttonOtherGame.onClick.RemoveAllListeners();
      buttonOtherGame.onClick.AddListener( () =>
     {
       AudioManager.Play( "se_sys_menu_entr" );
       if ( !string.IsNullOrEmpty( url ) )
         Application.OpenURL( url );
     } );
    }

    public static void SetGlobalMenuBanner( Sprite sprite = null, Action action = null )
    {
      // A null sprite hides the banner and its separator line; Awake calls this with null so the
      // banner starts hidden.
      if ( sprite != null )
      {
        GameObjects.MENU_GLOBAL_BANNER.SetActive( true );
        GameObjects.MENU_GLOBAL_LINE.SetActive( true );
        refreshButtonImageSprite( Buttons.MENU_GLOBAL_BANNER, sprite );
        // Listeners are replaced on each call, and the given action runs before the menu sound.
        Buttons.MENU_GLOBAL_BANNER.onClick.RemoveAllListeners();
        if ( action != null )
          Buttons.MENU_GLOBAL_BANNER.onClick.AddListener( () => { action(); } );
        Buttons.MENU_GLOBAL_BANNER.onClick.AddListener( () => { AudioManager.Play( "se_sys_menu_entr" ); } );
      }
      else
      {
        GameObjects.MENU_GLOBAL_BANNER.SetActive( false );
        GameObjects.MENU_GLOBAL_LINE.SetActive( false );
      }
    }

    /**
     * Description
     * Reset a application.
     */
    public static void LogOut()
    {
      // Works only in development builds; in release builds the call does nothing.
      if ( !UnityEngine.Debug.isDebugBuild )
        return;

      if ( IsAvailable )
        ToggleMenu( MenuType.Deactive );

      // Releases any held scene load before the stored user id and token are overwritten.
      FinishLoadingScene();
      SystemData.SetInfoDialog( false );
      SystemData.SetUserId( "__NULL_STRING__" );
      SystemData.SetUserToken( "__NULL_STRING__" );
      // Like any LoadScene, this is refused unless the loading state is Running.
      LoadScene( "Opening", null, true, false );
    }


    /// <summary>
    /// to clear all cached files and user setting informations
    /// </summary>
    /// <param name="confirm">
    /// Not read: the cache is cleared at once. The title, the settings screen and the page's
    /// web.clearcache have confirmed already and pass false.
    /// </param>
    public static void ClearCache( bool confirm )
    {
      // Unused assets are unloaded and the web view cache cleared before the Opening scene is
      // loaded.
      UnityEngine.Resources.UnloadUnusedAssets();

      if ( WebView != null )
        WebView.ClearCache();

      // The hardware acceleration flag is the one setting reset here.
      SystemData.UseHardwareAccelerated = false;
      Dictionary<string, object> param = new Dictionary<string, object>();
      // The Opening scene receives isCacheDelete = true through SceneParams.
      param.Add( "isCacheDelete", true );
      LoadScene( "Opening", param, true, false );
    }


    public static void OnError( ErrorType error, string additionalInfo = null )
    {
      // Only the first error is handled; later ones are ignored until OK is pressed on the error
      // dialog.
      if ( !IsAvailable || IsErrorOccurred )
        return;
      NetworkManager.ResetAllRequest();
      AssetBundleManager.ReleaseAll();
      controller.StopCoroutine( "checkWebViewTimeout" );
      // The state is forced back to Running and the gate opened, so the reload from OK is accepted
      // even when the error struck mid-load.
      ContentLoadingState = ContentLoadingStateType.Running;
      isLoadingEndabled = true;

      clearUnusedDialogs();
      // ClearContent loads the empty scene so nothing of the failed content remains behind the
      // dialog.
      ClearContent();
      ToggleMenu( MenuType.Deactive );
      if ( WebView != null )
        WebView.StopLoading();
      // Hides the web view and, for Normal content, shows the overlay behind the dialog.
      ContentVisible = false;

      if ( errorDialog == null )
        errorDialog = AlertDialog.Create();

      // Set after ClearContent and before the dialog is shown, so any load attempted while the
      // dialog is up returns at once.
      IsErrorOccurred = true;

      string detail;
      switch ( error )
      {
        case ErrorType.NetworkCommunication:
          detail = LocalizationManager.Instance.GetValue( "UNITY_CLIENT_ERROR_NETWORK_COMMUNICATION" );
          break;
        case ErrorType.NetworkTimeOut:
          detail = LocalizationManager.Instance.GetValue( "UNITY_CLIENT_ERROR_NETWORK_TIMEOUT" );
          break;
        case ErrorType.IOFileNotFound:
          detail = LocalizationManager.Instance.GetValue( "UNITY_CLIENT_ERROR_IO_FILE_NOT_FOUND" );
          break;
        case ErrorType.Unknown:
        default:
          detail = LocalizationManager.Instance.GetValue( "UNITY_CLIENT_ERROR_NETWORK_UNKNOWN" );
          break;
      }
      // Development builds append the extra detail between dashed lines; release builds show only
      // the localized message.
      if ( UnityEngine.Debug.isDebugBuild && !string.IsNullOrEmpty( additionalInfo ) )
        detail += "\n------\n" + additionalInfo + "\n------";

      errorDialog.CancelMode = Dialog.CancelModeType.Dismiss;
      errorDialog.Title = Localization.StringConsts.Error;
      errorDialog.Detail = detail;
      // OK clears the error flag and restarts from the Opening scene.
      errorDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(
        true,
        Localization.StringConsts.OK,
        () =>
        {
          IsErrorOccurred = false;
          LoadScene( "Opening", null, true, false );
        },
        "se_sys_menu_entr" );
      // The negative and neutral buttons are turned off, and with Cancelable false the back key
      // cannot dismiss the dialog either.
      errorDialog.NegativeButtonSettings = errorDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings( false, string.Empty, null, "se_sys_menu_entr" );
      errorDialog.Cancelable = false;
      // Content is set to Normal last, which also stops the web view timeout again.
      Content = ContentType.Normal;
      errorDialog.Show();
    }


    /// <summary>
    /// Shows alert dialog for quit the game
    /// </summary>
    public static void ConfirmToQuit()
    {
      if ( !IsAvailable )
        return;

      // Built once with its text and buttons, then reused on each call.
      if ( quitDialog == null )
      {
        quitDialog = AlertDialog.Create();
        quitDialog.CancelMode = Dialog.CancelModeType.Dismiss;
        quitDialog.CloseButtonEnabled = false;
        quitDialog.Detail = LocalizationManager.Instance.GetValue( "UNITY_CLIENT_DIALOG_QUIT_DETAIL" );
        // Yes sits on the negative button and quits the application; No sits on the positive
        // button and only closes the dialog.
        quitDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(
          true,
          Localization.StringConsts.Yes,
          delegate
          {
            Application.Quit();
          },
          "se_sys_menu_entr" );
        quitDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(
          true,
          Localization.StringConsts.No,
          null,
          "se_sys_menu_entr" );
        quitDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings( false, string.Empty, null, "se_sys_menu_entr" );
      }
      quitDialog.Show();
    }

    /// <summary>
    /// Shows alert dialog for return to home
    /// </summary>
    public static void ConfirmToReturnToHome()
    {
      if ( !IsAvailable )
        return;

      if ( toHomeDialog == null )
      {
        toHomeDialog = AlertDialog.Create();
        toHomeDialog.CancelMode = Dialog.CancelModeType.Dismiss;
        toHomeDialog.CloseButtonEnabled = false;
        toHomeDialog.Detail = LocalizationManager.Instance.GetValue( "UNITY_CLIENT_DIALOG_RETURN_TO_HOME_DETAIL" );
        // Yes sits on the negative button; No on the positive button only closes the dialog.
        toHomeDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(
          true,
          Localization.StringConsts.Yes,
          delegate
          {
            // Releases any held scene load, then loads the server's home page as fresh Web
            // content.
            FinishLoadingScene();
            LoadUrl( NetworkManager.GetUri( "home/home", null, false ), null, true );
          },
          "se_sys_menu_entr" );
        toHomeDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings( true, Localization.StringConsts.No, null, "se_sys_menu_entr" );
        toHomeDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings( false, string.Empty, null, "se_sys_menu_entr" );
      }
      toHomeDialog.Show();
    }

    /// <summary>
    /// Applies to the next spinner showing: its OnShow reads the flag and OnClose resets it. A null
    /// text empties the tips label.
    /// </summary>
    public static void SetLoadingTips( bool enabled, string tips = null )
    {
      isTipsEnabled = enabled;
      textTips.text = tips == null ? string.Empty : tips;
    }

    private static void resetAllEvents()
    {
      // Every subscriber is dropped, including the web view forwarding set in Start.
      OnGlobalMenuShow = null;
      OnFooterMenuShow = null;
      OnGlobalMenuShown = null;
      OnFooterMenuShown = null;
      OnGlobalMenuClose = null;
      OnFooterMenuClose = null;
      OnGlobalMenuClosed = null;
      OnFooterMenuClosed = null;
      OnBackPressed = null;
      OnGlobalMenuMoved = null;
      OnFooterMenuMoved = null;
    }

    /// <summary>
    /// Order: block input, show the spinner, wait until it is Busy, destroy old content, load the
    /// scene, move its canvas children into the content area, then wait for the scene's hold before
    /// hiding the spinner.
    /// </summary>
    private static IEnumerator waitForLoadingSceneDone( string sceneName )
    {
      // Opens the gate by default; the new scene may close it with KeepLoadingScene while the
      // state is Loading.
      isLoadingEndabled = true;
      ContentLoadingState = ContentLoadingStateType.Loading;
      ContentVisible = false;
      // Input stays off until the new scene's canvas has been adopted.
      Controller.eventSystem.enabled = false;
      // The splash is a prefab of its own that runs before the Opening scene (see EntryPoint), so
      // every scene load shows the spinner, and EndProcessing below hides it.
      StartProcessing();

      // Waits until the spinner reports Busy before tearing down the old content.
      while ( ProcessingState != Dialog.StateType.Busy )
        yield return 0;

      foreach ( GameObject item in contentChildren )
        if ( item != null )
          Destroy( item );
      Canvas.renderMode = RenderMode.ScreenSpaceOverlay;
      Canvas.planeDistance = 0;
      Canvas.worldCamera = null;
      Canvas.pixelPerfect = false;
      Canvas.sortingOrder = SORTING_ORDER_CANVAS_MAIN;

      // A single-mode load replaces the current content scene while the objects kept across loads
      // remain.
      newScene = Application.LoadLevelAsync( sceneName );
      // A null operation is treated as a missing scene: input and the spinner are restored, then
      // OnError reports IOFileNotFound.
      if ( newScene != null )
      {
        while ( !newScene.isDone )
        {
          Debug.Log( "Loading a scene\"" + sceneName + "\": " + ( newScene.progress * 100f ) + "%" );
          yield return 0;
        }
        Debug.Log( "A scene\"" + sceneName + "\" was successfully loaded." );

        yield return 0;
      }
      else
      {
        Debug.LogError( "A scene \"" + sceneName + "\" doesn't exist!!!!" );

        Controller.eventSystem.enabled = true;
        ContentLoadingState = ContentLoadingStateType.Running;
        EndProcessing();
        ContentVisible = true;
        OnError( ErrorType.IOFileNotFound );
      }

      /*
       * Description
       * We don't recommand you to remove the code below.
       */
      Debug.Log( "移設作業開始." );
      // The new scene's root canvas is emptied into the content area and then destroyed, so its UI
      // renders inside the main canvas between the bars.
      Canvas newSceneCanvas = findAppropriateCanvas();
      if ( newSceneCanvas != null )
      {
        contentChildren.Clear();
        moveCanvasChildrenIntoContent( newSceneCanvas );
        Destroy( newSceneCanvas.gameObject );
      }
      // Scenes may bring their own EventSystem; only the controller's one is kept.
      foreach ( EventSystem eventSystem in FindObjectsOfType<EventSystem>() )
      {
        if ( eventSystem != Controller.eventSystem )
          Destroy( eventSystem.gameObject );
      }

      Controller.eventSystem.enabled = true;
      // Available is the window in which FinishLoadingScene is accepted; the loop below waits for
      // the gate.
      ContentLoadingState = ContentLoadingStateType.Available;
      Debug.Log( "待ちます." );
      while ( !isLoadingEndabled )
        yield return 0;
      Debug.Log( "読み込み完了." );

      // Running lets the next load through, and the spinner's OnClosed handler shows Web content
      // again when it applies.
      ContentLoadingState = ContentLoadingStateType.Running;
      EndProcessing();
      ContentVisible = true;
    }

    /// <summary>
    /// Runs a frame after Load or LoadScript so the empty scene from ClearContent is in place, then
    /// instantiates the prefab, or a new object carrying the script, and adopts its canvas as a
    /// scene load does.
    /// </summary>
    private static IEnumerator waitForLoading( GameObject prefab, Type script = null )
    {
      yield return 0;

      ContentVisible = false;
      eventSystem.enabled = false;
      Canvas.renderMode = RenderMode.ScreenSpaceOverlay;
      Canvas.planeDistance = 0f;
      Canvas.worldCamera = null;
      Canvas.pixelPerfect = false;
      Canvas.sortingOrder = SORTING_ORDER_CANVAS_MAIN;
      if ( prefab != null )
        Instantiate( prefab, Vector3.zero, Quaternion.identity );
      else
        new GameObject( script.ToString(), script );

      /*
       * Description
       * We don't recommand you to remove the code below.
       */
      Canvas newSceneCanvas = findAppropriateCanvas();
      // Prefabs or scripts that create no separate canvas leave the content list unchanged.
      if ( newSceneCanvas != null )
      {
        contentChildren.Clear();
        moveCanvasChildrenIntoContent( newSceneCanvas );
        Destroy( newSceneCanvas.gameObject );
      }

      eventSystem.enabled = true;
      ContentLoadingState = ContentLoadingStateType.Running;
      EndProcessing();
      ContentVisible = true;
    }

    /*
     * Description
     * Load's path for a prefab that is not in Resources: the deployment manager downloads its
     * asset bundle, ends the spinner and instantiates it, and its canvas is then moved into the
     * content area as waitForLoading does. A failed download goes to OnError, which ends the wait.
     */
    private static IEnumerator waitForDeployment( string resource )
    {
      // As in waitForLoading, the empty-content scene load started by ClearContent goes first.
      yield return 0;

      ControllerDeploymentAssetBundleManager manager
        = ControllerDeploymentAssetBundleManagerBase<ControllerDeploymentAssetBundleManager>.GetInstance<ControllerDeploymentAssetBundleManager>();
      // isLoaded is captured by the lambda; the handler is removed after the wait so repeated
      // loads do not pile up callbacks.
      bool isLoaded = false;
      Action onLoaded = () => { isLoaded = true; };
      manager.OnObjectWasLoaded += onLoaded;
      manager.Load( resource );
      // The wait also ends when something else leaves the Loading state, for example OnError
      // setting Running; then nothing is adopted.
      while ( !isLoaded && ContentLoadingState == ContentLoadingStateType.Loading )
        yield return 0;
      manager.OnObjectWasLoaded -= onLoaded;
      if ( !isLoaded )
        yield break;

      Canvas newSceneCanvas = findAppropriateCanvas();
      if ( newSceneCanvas != null )
      {
        contentChildren.Clear();
        moveCanvasChildrenIntoContent( newSceneCanvas );
        Destroy( newSceneCanvas.gameObject );
      }
      // Unlike waitForLoading, the spinner and event system are not touched here, because the
      // manager ends the spinner.
      ContentLoadingState = ContentLoadingStateType.Running;
      ContentVisible = true;
    }

    /*
     * Description
     * Moves the children of a newly loaded canvas under the content area (they are destroyed with
     * the content), and gives the main canvas the camera settings of a camera-space canvas.
     */
    private static void moveCanvasChildrenIntoContent( Canvas newSceneCanvas )
    {
      // Takes the last child each time until none are left, so the loop never depends on shifting
      // indices.
      while ( newSceneCanvas.transform.childCount != 0 )
      {
        Transform child = newSceneCanvas.transform.GetChild( newSceneCanvas.transform.childCount - 1 );
        contentChildren.Add( child.gameObject );
        RectTransform rectTransform = child.GetComponent<RectTransform>();
        // Local values are saved and restored because SetParent keeps world values by default,
        // which would shift and rescale children under the new parent.
        Vector3 savedPosition = child.localPosition;
        Vector3 savedScale = child.localScale;
        Quaternion savedRotation = child.localRotation;
        child.SetParent( GameObjects.CONTENT.transform );
        child.localPosition = savedPosition;
        child.localScale = savedScale;
        child.localRotation = savedRotation;
        // A child named Content is stretched to the content area's edges exactly.
        if ( rectTransform != null && child.name == "Content" )
          rectTransform.offsetMin = rectTransform.offsetMax = Vector2.zero;
      }
      // A camera-space canvas passes its camera settings to the main canvas. Overlay canvases
      // leave the reset overlay settings in place.
      if ( newSceneCanvas.renderMode == RenderMode.ScreenSpaceCamera )
      {
        // These values replace the overlay defaults set before the load.
        Canvas.renderMode = newSceneCanvas.renderMode;
        Canvas.worldCamera = newSceneCanvas.worldCamera;
        Canvas.planeDistance = newSceneCanvas.planeDistance;
        Canvas.pixelPerfect = newSceneCanvas.pixelPerfect;
        Canvas.sortingOrder = newSceneCanvas.sortingOrder;
      }
    }

    private static void refreshButtonImageSprite( Button button, Sprite sprite )
    {
      // A null button is ignored, which lets callers pass optional header buttons.
      if ( button == null )
        return;

      button.enabled = false;
      // Callers pass the sprite state's highlighted sprite for the normal look and its disabled
      // sprite to mark a selected button.
      button.image.sprite = sprite;
      button.enabled = true;
    }

    private static void clearUnusedDialogs()
    {
      if ( !IsAvailable )
        return;

      // Any dialog parked in the bottom layer but not on the shown stack is dismissed, except the
      // global spinner, which is reused for every load. The stack check builds the pair from the
      // dialog and its own game object.
      Dialog[] dialogs = GameObjects.LAYER_SYSTEM_OVERLAY_BOTTOM.GetComponentsInChildren<Dialog>();
      foreach ( Dialog item in dialogs )
      {
        if ( item == globalSpinnerDialog )
          continue;
        if ( !dialogList.Contains( new KeyValuePair<Dialog, GameObject>( item, item.gameObject ) ) )
          item.Dismiss();
      }
    }

    /**
    * @param
    * shortCut must be
    *   ShortCutType.Home,
    *   ShortCutType.Inbox,
    *   ShortCutType.Goals,
    *   ShortCutType.CardPack
    *   ShortCutType.Shop
    *   ShortCutType.Otherwise
    */
    private static void toggleShortCutButton( ShortCutType shortCut )
    {
      // All shortcut buttons go back to their highlighted sprite; inbox and goals are reset only
      // for the Slim layout.
      refreshButtonImageSprite( Buttons.BUTTON_HOME, Buttons.BUTTON_HOME.spriteState.highlightedSprite );
      refreshButtonImageSprite( Buttons.BUTTON_CARD_PACK, Buttons.BUTTON_CARD_PACK.spriteState.highlightedSprite );
      refreshButtonImageSprite( Buttons.BUTTON_SHOP, Buttons.BUTTON_SHOP.spriteState.highlightedSprite );

      if ( HeaderLayout == HeaderType.Slim )
      {
        refreshButtonImageSprite( Buttons.BUTTON_INBOX, Buttons.BUTTON_INBOX.spriteState.highlightedSprite );
        refreshButtonImageSprite( Buttons.BUTTON_GOALS, Buttons.BUTTON_GOALS.spriteState.highlightedSprite );
      }

      switch ( shortCut )
      {
        case ShortCutType.Home:
          lastActivedButton = Buttons.BUTTON_HOME;
          break;
        case ShortCutType.Inbox:
          lastActivedButton = Buttons.BUTTON_INBOX;
          break;
        case ShortCutType.Goals:
          lastActivedButton = Buttons.BUTTON_GOALS;
          break;
        case ShortCutType.CardPack:
          lastActivedButton = Buttons.BUTTON_CARD_PACK;
          break;
        case ShortCutType.Shop:
          lastActivedButton = Buttons.BUTTON_SHOP;
          break;
        case ShortCutType.Otherwise:
        default:
          lastActivedButton = null;
          break;
      }

      // The chosen shortcut receives its disabled sprite as the selected mark; Otherwise leaves
      // every button highlighted.
      if ( lastActivedButton != null )
        refreshButtonImageSprite( lastActivedButton, lastActivedButton.spriteState.disabledSprite );
    }

    private static void setWebViewArea()
    {
      if ( WebView != null )
      {
        // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in that order.
        RectTransforms.CONTENT.GetWorldCorners( webViewCorners );
        // The top-left corner is flipped to a top-origin y: with Screen.height 1920 and corners
        // (0,100) and (0,1800) to (1080,1800), Position is (0,120) and Size is (1080,1700).
        WebView.Position = new Vector2( webViewCorners[1].x, Screen.height - webViewCorners[1].y );
        WebView.Size = new Vector2( webViewCorners[2].x - webViewCorners[1].x, webViewCorners[1].y - webViewCorners[0].y );
      }
    }

    private static void setDeviceType()
    {
      HeaderLayout = HeaderType.Normal;
      // Screen.dpi is 0 when unknown; then the layout stays Normal unless the aspect rule applies.
      float dpi = Screen.dpi;

      // An aspect ratio above 0.75 selects Slim without looking at the size.
      if ( CanvasUtil.AspectRatio > 0.75 )
        HeaderLayout = HeaderType.Slim;
      else if ( dpi > 0f )
      {
        float widthPixels = Screen.width;
        float heightPixels = Screen.height;
        float dpiX = dpi;
        float dpiY = dpi;
        // This is the squared diagonal in square inches: 1536×2048 at 264 dpi gives 6553600 /
        // 69696 ≈ 94.0, above 47.61, so Slim; 1080×1920 at 480 dpi gives 4852800 / 230400 ≈ 21.1,
        // so Normal.
        float diagonalSizeInches = ( widthPixels * widthPixels + heightPixels * heightPixels ) / ( dpiX * dpiY );

        bool isTablet = diagonalSizeInches >= ( THRESHOLD_TABLET_INCH * 6.9f );
        if ( isTablet )
          HeaderLayout = HeaderType.Slim;
      }
    }

    /*
     * Description
     * It is a most fitted suitable canvas to place inside of a controller.
     * Widen the scope what you can consider to use from now on.
     * To enable an In-App-Webview in this controller.
     */
    private static Canvas findAppropriateCanvas()
    {
      // Picks the root screen-space canvas of loaded content, skipping the main canvas and any
      // world-space canvas.
      Canvas[] canvasObjects = FindObjectsOfType<Canvas>();
      Canvas suitableCanvasObject = null;

      foreach ( Canvas item in canvasObjects )
      {
        if ( item == Canvas )
          continue;
        if ( !item.isRootCanvas || item.renderMode == RenderMode.WorldSpace )
          continue; // Skip this item because new overlay/camera can't be put inside this.
        if ( suitableCanvasObject == null )
          suitableCanvasObject = item;
        else
        {
          // Overlay-like canvases, meaning overlay mode or camera mode with no camera, rank by
          // sortingOrder and replace a camera-bound pick. Camera-bound ones replace only a
          // camera-bound pick with lower camera depth. For example, overlay orders 5 and 10 give
          // 10, and a camera canvas never replaces an overlay pick; ties keep the first found.
          if ( item.renderMode == RenderMode.ScreenSpaceOverlay || item.worldCamera == null )
          {
            if ( suitableCanvasObject.renderMode == RenderMode.ScreenSpaceOverlay || suitableCanvasObject.worldCamera == null )
              suitableCanvasObject = item.sortingOrder > suitableCanvasObject.sortingOrder ? item : suitableCanvasObject;
            else
              suitableCanvasObject = item;
          }
          else
          {
            if ( suitableCanvasObject.renderMode == RenderMode.ScreenSpaceCamera && suitableCanvasObject.worldCamera != null )
              suitableCanvasObject = item.worldCamera.depth > suitableCanvasObject.worldCamera.depth ? item : suitableCanvasObject;
          }
        }
      }

      return suitableCanvasObject;
    }

    private static void getAndSetAllUnityObjectsInController()
    {
      // Order matters: setDeviceType must run first, and the header, footer and menu prefabs must
      // be named and parented before the paths inside them can be found.
      GameObjects.EVENT_SYSTEM = GameObject.Find( Locations.EVENT_SYSTEM );
      GameObjects.CAMERA_MAIN = GameObject.Find( Locations.CAMERA_MAIN );
      GameObjects.CANVAS_MAIN = GameObject.Find( Locations.CANVAS_MAIN );
      GameObjects.LAYER_MAIN = GameObject.Find( Locations.LAYER_MAIN );
      RectTransforms.LAYER_MAIN = GameObjects.LAYER_MAIN.GetComponent<RectTransform>();

      // The prefab is chosen by HeaderLayout, so a Slim device gets the slim header and footer.
      GameObject headerInstance
        = Instantiate( UnityEngine.Resources.Load<GameObject>( Resources.HEADER[HeaderLayout] ) ) as GameObject;
      GameObject footerInstance
        = Instantiate( UnityEngine.Resources.Load<GameObject>( Resources.FOOTER[HeaderLayout] ) ) as GameObject;
      // Renamed from Unity's clone name so the _Header and _Footer paths in Locations match.
      headerInstance.name = NAME_HEADER;
      footerInstance.name = NAME_FOOTER;
      GameObjects.FOOTER = footerInstance;
      RectTransforms.FOOTER = GameObjects.FOOTER.GetComponent<RectTransform>();
      GameObjects.HEADER = headerInstance;
      RectTransforms.HEADER = GameObjects.HEADER.GetComponent<RectTransform>();
      Header = GameObjects.HEADER.GetComponent<SlidableHeaderAndFooter>();
      Footer = GameObjects.FOOTER.GetComponent<SlidableHeaderAndFooter>();
      RectTransforms.HEADER.SetParent( RectTransforms.LAYER_MAIN );
      RectTransforms.HEADER.localScale = Vector3.one;
      // The bars start parked off-screen, as after an immediate SpreadContentArea.
      RectTransforms.HEADER.anchoredPosition = new Vector2( 0f, RectTransforms.HEADER.rect.height );
      RectTransforms.FOOTER.SetParent( RectTransforms.LAYER_MAIN );
      RectTransforms.FOOTER.localScale = Vector3.one;
      RectTransforms.FOOTER.anchoredPosition = new Vector2( 0f, -RectTransforms.FOOTER.rect.height );

      GameObjects.PANE_CONTENT = GameObject.Find( Locations.PANE_CONTENT );
      RectTransforms.PANE_CONTENT = GameObjects.PANE_CONTENT.GetComponent<RectTransform>();
      GameObjects.CONTENT = GameObject.Find( Locations.CONTENT );
      RectTransforms.CONTENT = GameObjects.CONTENT.GetComponent<RectTransform>();
      GameObjects.CONTENT_OVERLAY = GameObject.Find( Locations.CONTENT_OVERLAY );
      RectTransforms.CONTENT_OVERLAY = GameObjects.CONTENT_OVERLAY.GetComponent<RectTransform>();
      GameObjects.CONTENT_OVERLAY_TIPS = GameObject.Find( Locations.CONTENT_OVERLAY_TIPS );
      RectTransforms.CONTENT_OVERLAY_TIPS = GameObjects.CONTENT_OVERLAY_TIPS.GetComponent<RectTransform>();

      GameObjects.MENU_GLOBAL = GameObject.Find( Locations.MENU_GLOBAL );
      RectTransforms.MENU_GLOBAL = GameObjects.MENU_GLOBAL.GetComponent<RectTransform>();
      // Menu panes are inset by the header and footer heights so the menus sit between the bars.
      RectTransforms.MENU_GLOBAL.offsetMax = new Vector2( RectTransforms.MENU_GLOBAL.offsetMax.x, -RectTransforms.HEADER.rect.height );
      RectTransforms.MENU_GLOBAL.offsetMin = new Vector2( RectTransforms.MENU_GLOBAL.offsetMin.x, RectTransforms.FOOTER.rect.height );
      GameObjects.MENU_GLOBAL_CONTENT = Instantiate( UnityEngine.Resources.Load<GameObject>( Resources.MENU_GLOBAL_CONTENT[HeaderLayout] ) ) as GameObject;
      GameObjects.MENU_GLOBAL_CONTENT.name = NAME_MENU_GLOBAL_CONTENT;
      RectTransforms.MENU_GLOBAL_CONTENT = GameObjects.MENU_GLOBAL_CONTENT.GetComponent<RectTransform>();
      RectTransforms.MENU_GLOBAL_CONTENT.SetParent( RectTransforms.MENU_GLOBAL );
      RectTransforms.MENU_GLOBAL_CONTENT.localScale = Vector3.one;
      RectTransforms.MENU_GLOBAL_CONTENT.offsetMin = RectTransforms.MENU_GLOBAL_CONTENT.offsetMax = Vector2.zero;
      GameObjects.MENU_GLOBAL_BANNER = GameObject.Find( Locations.MENU_GLOBAL_BANNER );
      RectTransforms.MENU_GLOBAL_BANNER = GameObjects.MENU_GLOBAL_BANNER.GetComponent<RectTransform>();
      Buttons.MENU_GLOBAL_BANNER = GameObjects.MENU_GLOBAL_BANNER.GetComponent<Button>();
      GameObjects.MENU_GLOBAL_LINE = GameObject.Find( Locations.MENU_GLOBAL_LINE );
      RectTransforms.MENU_GLOBAL_LINE = GameObjects.MENU_GLOBAL_LINE.GetComponent<RectTransform>();

      GameObjects.MENU_SIDE = GameObject.Find( Locations.MENU_SIDE );
      RectTransforms.MENU_SIDE = GameObjects.MENU_SIDE.GetComponent<RectTransform>();
      RectTransforms.MENU_SIDE.offsetMax = new Vector2( RectTransforms.MENU_SIDE.offsetMax.x, -RectTransforms.HEADER.rect.height );
      RectTransforms.MENU_SIDE.offsetMin = new Vector2( RectTransforms.MENU_SIDE.offsetMin.x, RectTransforms.FOOTER.rect.height );
      GameObjects.MENU_ALLY = Instantiate( UnityEngine.Resources.Load<GameObject>( Resources.MENU_ALLY[HeaderLayout] ) ) as GameObject;
      GameObjects.MENU_ALLY.name = NAME_MENU_ALLY;
      RectTransforms.MENU_ALLY = GameObjects.MENU_ALLY.GetComponent<RectTransform>();
      RectTransforms.MENU_ALLY.SetParent( RectTransforms.MENU_SIDE );
      RectTransforms.MENU_ALLY.localScale = Vector3.one;
      RectTransforms.MENU_ALLY.offsetMin = RectTransforms.MENU_ALLY.offsetMax = Vector2.zero;
      GameObjects.MENU_QUEST = Instantiate( UnityEngine.Resources.Load<GameObject>( Resources.MENU_QUEST[HeaderLayout] ) ) as GameObject;
      GameObjects.MENU_QUEST.name = NAME_MENU_QUEST;
      RectTransforms.MENU_QUEST = GameObjects.MENU_QUEST.GetComponent<RectTransform>();
      RectTransforms.MENU_QUEST.SetParent( RectTransforms.MENU_SIDE );
      RectTransforms.MENU_QUEST.localScale = Vector3.one;
      RectTransforms.MENU_QUEST.offsetMin = RectTransforms.MENU_QUEST.offsetMax = Vector2.zero;
      GameObjects.MENU_BATTLE = Instantiate( UnityEngine.Resources.Load<GameObject>( Resources.MENU_BATTLE[HeaderLayout] ) ) as GameObject;
      GameObjects.MENU_BATTLE.name = NAME_MENU_BATTLE;
      RectTransforms.MENU_BATTLE = GameObjects.MENU_BATTLE.GetComponent<RectTransform>();
      RectTransforms.MENU_BATTLE.SetParent( RectTransforms.MENU_SIDE );
      RectTransforms.MENU_BATTLE.localScale = Vector3.one;
      RectTransforms.MENU_BATTLE.offsetMin = RectTransforms.MENU_BATTLE.offsetMax = Vector2.zero;
      GameObjects.MENU_CARD = Instantiate( UnityEngine.Resources.Load<GameObject>( Resources.MENU_CARD[HeaderLayout] ) ) as GameObject;
      GameObjects.MENU_CARD.name = NAME_MENU_CARD;
      RectTransforms.MENU_CARD = GameObjects.MENU_CARD.GetComponent<RectTransform>();
      RectTransforms.MENU_CARD.SetParent( RectTransforms.MENU_SIDE );
      RectTransforms.MENU_CARD.localScale = Vector3.one;
      RectTransforms.MENU_CARD.offsetMin = RectTransforms.MENU_CARD.offsetMax = Vector2.zero;

      GameObjects.DEBUG = GameObject.Find( Locations.DEBUG );
      RectTransforms.DEBUG = GameObjects.DEBUG.GetComponent<RectTransform>();
      GameObjects.OTHER_GAME = GameObject.Find( Locations.OTHER_GAME );
      RectTransforms.OTHER_GAME = GameObjects.OTHER_GAME.GetComponent<RectTransform>();

      GameObjects.BUTTON_MENU_GLOBAL = GameObject.Find( Locations.BUTTON_MENU_GLOBAL );
      RectTransforms.BUTTON_MENU_GLOBAL = GameObjects.BUTTON_MENU_GLOBAL.GetComponent<RectTransform>();
      Buttons.BUTTON_MENU_GLOBAL = GameObjects.BUTTON_MENU_GLOBAL.GetComponent<Button>();
      // Each footer and header menu button toggles its menu and plays the tap sound; a second tap
      // closes it.
      Buttons.BUTTON_MENU_GLOBAL.onClick.AddListener( () =>
     {
       ToggleMenu( MenuType.Global );
       AudioManager.Play( "se_sys_tap" );
     } );

      GameObjects.BUTTON_HOME = GameObject.Find( Locations.BUTTON_HOME );
      RectTransforms.BUTTON_HOME = GameObjects.BUTTON_HOME.GetComponent<RectTransform>();
      Buttons.BUTTON_HOME = GameObjects.BUTTON_HOME.GetComponent<Button>();

      GameObjects.BUTTON_INBOX = GameObject.Find( Locations.BUTTON_INBOX );
      // Inbox and goals are looked up only when present, so their fields can stay null on the
      // Normal layout.
      if ( GameObjects.BUTTON_INBOX != null )
      {
        RectTransforms.BUTTON_INBOX = GameObjects.BUTTON_INBOX.GetComponent<RectTransform>();
        Buttons.BUTTON_INBOX = GameObjects.BUTTON_INBOX.GetComponent<Button>();
      }

      GameObjects.BUTTON_GOALS = GameObject.Find( Locations.BUTTON_GOALS );
      if ( GameObjects.BUTTON_GOALS != null )
      {
        RectTransforms.BUTTON_GOALS = GameObjects.BUTTON_GOALS.GetComponent<RectTransform>();
        Buttons.BUTTON_GOALS = GameObjects.BUTTON_GOALS.GetComponent<Button>();
      }

      GameObjects.BUTTON_CARD_PACK = GameObject.Find( Locations.BUTTON_CARD_PACK );
      RectTransforms.BUTTON_CARD_PACK = GameObjects.BUTTON_CARD_PACK.GetComponent<RectTransform>();
      Buttons.BUTTON_CARD_PACK = GameObjects.BUTTON_CARD_PACK.GetComponent<Button>();

      GameObjects.BUTTON_SHOP = GameObject.Find( Locations.BUTTON_SHOP );
      RectTransforms.BUTTON_SHOP = GameObjects.BUTTON_SHOP.GetComponent<RectTransform>();
      Buttons.BUTTON_SHOP = GameObjects.BUTTON_SHOP.GetComponent<Button>();

      GameObjects.BUTTON_MENU_ALLY = GameObject.Find( Locations.BUTTON_MENU_ALLY );
      RectTransforms.BUTTON_MENU_ALLY = GameObjects.BUTTON_MENU_ALLY.GetComponent<RectTransform>();
      Buttons.BUTTON_MENU_ALLY = GameObjects.BUTTON_MENU_ALLY.GetComponent<Button>();
      Buttons.BUTTON_MENU_ALLY.onClick.AddListener( () =>
     {
       ToggleMenu( MenuType.Ally );
       AudioManager.Play( "se_sys_tap" );
     } );

      GameObjects.BUTTON_MENU_QUEST = GameObject.Find( Locations.BUTTON_MENU_QUEST );
      RectTransforms.BUTTON_MENU_QUEST = GameObjects.BUTTON_MENU_QUEST.GetComponent<RectTransform>();
      Buttons.BUTTON_MENU_QUEST = GameObjects.BUTTON_MENU_QUEST.GetComponent<Button>();
      Buttons.BUTTON_MENU_QUEST.onClick.AddListener( () =>
     {
       ToggleMenu( MenuType.Quest );
       AudioManager.Play( "se_sys_tap" );
     } );

      GameObjects.BUTTON_MENU_BATTLE = GameObject.Find( Locations.BUTTON_MENU_BATTLE );
      RectTransforms.BUTTON_MENU_BATTLE = GameObjects.BUTTON_MENU_BATTLE.GetComponent<RectTransform>();
      Buttons.BUTTON_MENU_BATTLE = GameObjects.BUTTON_MENU_BATTLE.GetComponent<Button>();
      Buttons.BUTTON_MENU_BATTLE.onClick.AddListener( () =>
     {
       ToggleMenu( MenuType.Battle );
       AudioManager.Play( "se_sys_tap" );
     } );

      GameObjects.BUTTON_MENU_CARD = GameObject.Find( Locations.BUTTON_MENU_CARD );
      RectTransforms.BUTTON_MENU_CARD = GameObjects.BUTTON_MENU_CARD.GetComponent<RectTransform>();
      Buttons.BUTTON_MENU_CARD = GameObjects.BUTTON_MENU_CARD.GetComponent<Button>();
      Buttons.BUTTON_MENU_CARD.onClick.AddListener( () =>
     {
       ToggleMenu( MenuType.Card );
       AudioManager.Play( "se_sys_tap" );
     } );

      GameObjects.LAYER_SYSTEM_OVERLAY_TOP = GameObject.Find( Locations.LAYER_SYSTEM_OVERLAY_TOP );
      RectTransforms.LAYER_SYSTEM_OVERLAY_TOP = GameObjects.LAYER_SYSTEM_OVERLAY_TOP.GetComponent<RectTransform>();
      GameObjects.LAYER_SYSTEM_OVERLAY_BOTTOM = GameObject.Find( Locations.LAYER_SYSTEM_OVERLAY_BOTTOM );
      RectTransforms.LAYER_SYSTEM_OVERLAY_BOTTOM = GameObjects.LAYER_SYSTEM_OVERLAY_BOTTOM.GetComponent<RectTransform>();
      GameObjects.MENU_ALLY_BUTTON_LEGION = GameObject.Find( Locations.MENU_ALLY_BUTTON_LEGION );
      RectTransforms.MENU_ALLY_BUTTON_LEGION = GameObjects.MENU_ALLY_BUTTON_LEGION.GetComponent<RectTransform>();
      GameObjects.MENU_ALLY_BUTTON_LEGION_CHAT = GameObject.Find( Locations.MENU_ALLY_BUTTON_LEGION_CHAT );
      RectTransforms.MENU_ALLY_BUTTON_LEGION_CHAT = GameObjects.MENU_ALLY_BUTTON_LEGION_CHAT.GetComponent<RectTransform>();
      GameObjects.MENU_ALLY_BUTTON_TRADE = GameObject.Find( Locations.MENU_ALLY_BUTTON_TRADE );
      RectTransforms.MENU_ALLY_BUTTON_TRADE = GameObjects.MENU_ALLY_BUTTON_TRADE.GetComponent<RectTransform>();
      GameObjects.MENU_ALLY_BUTTON_ALLY_LIST = GameObject.Find( Locations.MENU_ALLY_BUTTON_ALLY_LIST );
      RectTransforms.MENU_ALLY_BUTTON_ALLY_LIST = GameObjects.MENU_ALLY_BUTTON_ALLY_LIST.GetComponent<RectTransform>();
      GameObjects.MENU_ALLY_BUTTON_ALLY_ADDITION = GameObject.Find( Locations.MENU_ALLY_BUTTON_ALLY_ADDITION );
      RectTransforms.MENU_ALLY_BUTTON_ALLY_ADDITION = GameObjects.MENU_ALLY_BUTTON_ALLY_ADDITION.GetComponent<RectTransform>();
      GameObjects.MENU_ALLY_BUTTON_COMLINK = GameObject.Find( Locations.MENU_ALLY_BUTTON_COMLINK );
      RectTransforms.MENU_ALLY_BUTTON_COMLINK = GameObjects.MENU_ALLY_BUTTON_COMLINK.GetComponent<RectTransform>();
      GameObjects.MENU_ALLY_BUTTON_ALLY_UPDATES = GameObject.Find( Locations.MENU_ALLY_BUTTON_ALLY_UPDATES );
      RectTransforms.MENU_ALLY_BUTTON_ALLY_UPDATES = GameObjects.MENU_ALLY_BUTTON_ALLY_UPDATES.GetComponent<RectTransform>();
      GameObjects.MENU_QUEST_BUTTON_QUEST_NORMAL = GameObject.Find( Locations.MENU_QUEST_BUTTON_QUEST_NORMAL );
      RectTransforms.MENU_QUEST_BUTTON_QUEST_NORMAL = GameObjects.MENU_QUEST_BUTTON_QUEST_NORMAL.GetComponent<RectTransform>();
      GameObjects.MENU_QUEST_BUTTON_QUEST_NORMAL_CURRENT = GameObject.Find( Locations.MENU_QUEST_BUTTON_QUEST_NORMAL_CURRENT );
      RectTransforms.MENU_QUEST_BUTTON_QUEST_NORMAL_CURRENT = GameObjects.MENU_QUEST_BUTTON_QUEST_NORMAL_CURRENT.GetComponent<RectTransform>();
      GameObjects.MENU_QUEST_BUTTON_QUEST_MAP = GameObject.Find( Locations.MENU_QUEST_BUTTON_QUEST_MAP );
      RectTransforms.MENU_QUEST_BUTTON_QUEST_MAP = GameObjects.MENU_QUEST_BUTTON_QUEST_MAP.GetComponent<RectTransform>();
      GameObjects.MENU_BATTLE_BUTTON_BATTLE = GameObject.Find( Locations.MENU_BATTLE_BUTTON_BATTLE );
      RectTransforms.MENU_BATTLE_BUTTON_BATTLE = GameObjects.MENU_BATTLE_BUTTON_BATTLE.GetComponent<RectTransform>();
      GameObjects.MENU_BATTLE_BUTTON_BATTLE_RANKING = GameObject.Find( Locations.MENU_BATTLE_BUTTON_BATTLE_RANKING );
      RectTransforms.MENU_BATTLE_BUTTON_BATTLE_RANKING = GameObjects.MENU_BATTLE_BUTTON_BATTLE_RANKING.GetComponent<RectTransform>();
      GameObjects.MENU_BATTLE_BUTTON_BATTLE_HISTORY = GameObject.Find( Locations.MENU_BATTLE_BUTTON_BATTLE_HISTORY );
      RectTransforms.MENU_BATTLE_BUTTON_BATTLE_HISTORY = GameObjects.MENU_BATTLE_BUTTON_BATTLE_HISTORY.GetComponent<RectTransform>();
      GameObjects.MENU_BATTLE_BUTTON_LEAGUE_BATTLE = GameObject.Find( Locations.MENU_BATTLE_BUTTON_LEAGUE_BATTLE );
      RectTransforms.MENU_BATTLE_BUTTON_LEAGUE_BATTLE = GameObjects.MENU_BATTLE_BUTTON_LEAGUE_BATTLE.GetComponent<RectTransform>();
      GameObjects.MENU_BATTLE_BUTTON_TRAINING_ROOM = GameObject.Find( Locations.MENU_BATTLE_BUTTON_TRAINING_ROOM );
      RectTransforms.MENU_BATTLE_BUTTON_TRAINING_ROOM = GameObjects.MENU_BATTLE_BUTTON_TRAINING_ROOM.GetComponent<RectTransform>();
      GameObjects.MENU_CARD_BUTTON_FORMATION = GameObject.Find( Locations.MENU_CARD_BUTTON_FORMATION );
      RectTransforms.MENU_CARD_BUTTON_FORMATION = GameObjects.MENU_CARD_BUTTON_FORMATION.GetComponent<RectTransform>();
      GameObjects.MENU_CARD_BUTTON_CARD_PACK = GameObject.Find( Locations.MENU_CARD_BUTTON_CARD_PACK );
      RectTransforms.MENU_CARD_BUTTON_CARD_PACK = GameObjects.MENU_CARD_BUTTON_CARD_PACK.GetComponent<RectTransform>();
      GameObjects.MENU_CARD_BUTTON_ENHANCE = GameObject.Find( Locations.MENU_CARD_BUTTON_ENHANCE );
      RectTransforms.MENU_CARD_BUTTON_ENHANCE = GameObjects.MENU_CARD_BUTTON_ENHANCE.GetComponent<RectTransform>();
      GameObjects.MENU_CARD_BUTTON_EVOLVE = GameObject.Find( Locations.MENU_CARD_BUTTON_EVOLVE );
      RectTransforms.MENU_CARD_BUTTON_EVOLVE = GameObjects.MENU_CARD_BUTTON_EVOLVE.GetComponent<RectTransform>();
      GameObjects.MENU_CARD_BUTTON_UPGRADE = GameObject.Find( Locations.MENU_CARD_BUTTON_UPGRADE );
      RectTransforms.MENU_CARD_BUTTON_UPGRADE = GameObjects.MENU_CARD_BUTTON_UPGRADE.GetComponent<RectTransform>();
      GameObjects.MENU_CARD_BUTTON_CARD_BINDER = GameObject.Find( Locations.MENU_CARD_BUTTON_CARD_BINDER );
      RectTransforms.MENU_CARD_BUTTON_CARD_BINDER = GameObjects.MENU_CARD_BUTTON_CARD_BINDER.GetComponent<RectTransform>();
      GameObjects.MENU_CARD_BUTTON_HANGAR = GameObject.Find( Locations.MENU_CARD_BUTTON_HANGAR );
      RectTransforms.MENU_CARD_BUTTON_HANGAR = GameObjects.MENU_CARD_BUTTON_HANGAR.GetComponent<RectTransform>();
      GameObjects.MENU_CARD_BUTTON_CARD_ARCHIVES = GameObject.Find( Locations.MENU_CARD_BUTTON_CARD_ARCHIVES );
      RectTransforms.MENU_CARD_BUTTON_CARD_ARCHIVES = GameObjects.MENU_CARD_BUTTON_CARD_ARCHIVES.GetComponent<RectTransform>();
      GameObjects.MENU_CARD_BUTTON_CARD_SELLING = GameObject.Find( Locations.MENU_CARD_BUTTON_CARD_SELLING );
      RectTransforms.MENU_CARD_BUTTON_CARD_SELLING = GameObjects.MENU_CARD_BUTTON_CARD_SELLING.GetComponent<RectTransform>();
      GameObjects.MENU_GLOBAL_BUTTON_ENHANCE = GameObject.Find( Locations.MENU_GLOBAL_BUTTON_ENHANCE );
      RectTransforms.MENU_GLOBAL_BUTTON_ENHANCE = GameObjects.MENU_GLOBAL_BUTTON_ENHANCE.GetComponent<RectTransform>();
      GameObjects.MENU_GLOBAL_BUTTON_EVOLVE = GameObject.Find( Locations.MENU_GLOBAL_BUTTON_EVOLVE );
      RectTransforms.MENU_GLOBAL_BUTTON_EVOLVE = GameObjects.MENU_GLOBAL_BUTTON_EVOLVE.GetComponent<RectTransform>();
      GameObjects.MENU_GLOBAL_BUTTON_UPGRADE = GameObject.Find( Locations.MENU_GLOBAL_BUTTON_UPGRADE );
      RectTransforms.MENU_GLOBAL_BUTTON_UPGRADE = GameObjects.MENU_GLOBAL_BUTTON_UPGRADE.GetComponent<RectTransform>();
      GameObjects.MENU_GLOBAL_BUTTON_FORMATION = GameObject.Find( Locations.MENU_GLOBAL_BUTTON_FORMATION );
      RectTransforms.MENU_GLOBAL_BUTTON_FORMATION = GameObjects.MENU_GLOBAL_BUTTON_FORMATION.GetComponent<RectTransform>();
      GameObjects.MENU_GLOBAL_BUTTON_HANGAR = GameObject.Find( Locations.MENU_GLOBAL_BUTTON_HANGAR );
      RectTransforms.MENU_GLOBAL_BUTTON_HANGAR = GameObjects.MENU_GLOBAL_BUTTON_HANGAR.GetComponent<RectTransform>();
      GameObjects.MENU_GLOBAL_BUTTON_WATTOS_SHOP = GameObject.Find( Locations.MENU_GLOBAL_BUTTON_WATTOS_SHOP );
      RectTransforms.MENU_GLOBAL_BUTTON_WATTOS_SHOP = GameObjects.MENU_GLOBAL_BUTTON_WATTOS_SHOP.GetComponent<RectTransform>();
      GameObjects.MENU_GLOBAL_BUTTON_INBOX = GameObject.Find( Locations.MENU_GLOBAL_BUTTON_INBOX );
      RectTransforms.MENU_GLOBAL_BUTTON_INBOX = GameObjects.MENU_GLOBAL_BUTTON_INBOX.GetComponent<RectTransform>();
      GameObjects.MENU_GLOBAL_BUTTON_TRADE = GameObject.Find( Locations.MENU_GLOBAL_BUTTON_TRADE );
      RectTransforms.MENU_GLOBAL_BUTTON_TRADE = GameObjects.MENU_GLOBAL_BUTTON_TRADE.GetComponent<RectTransform>();
      GameObjects.MENU_GLOBAL_BUTTON_LEGION = GameObject.Find( Locations.MENU_GLOBAL_BUTTON_LEGION );
      RectTransforms.MENU_GLOBAL_BUTTON_LEGION = GameObjects.MENU_GLOBAL_BUTTON_LEGION.GetComponent<RectTransform>();
      GameObjects.MENU_GLOBAL_BUTTON_BATTLE_RANKING = GameObject.Find( Locations.MENU_GLOBAL_BUTTON_BATTLE_RANKING );
      RectTransforms.MENU_GLOBAL_BUTTON_BATTLE_RANKING = GameObjects.MENU_GLOBAL_BUTTON_BATTLE_RANKING.GetComponent<RectTransform>();
      GameObjects.MENU_GLOBAL_BUTTON_GOALS = GameObject.Find( Locations.MENU_GLOBAL_BUTTON_GOALS );
      RectTransforms.MENU_GLOBAL_BUTTON_GOALS = GameObjects.MENU_GLOBAL_BUTTON_GOALS.GetComponent<RectTransform>();
      GameObjects.MENU_GLOBAL_BUTTON_BLUEPRINT = GameObject.Find( Locations.MENU_GLOBAL_BUTTON_BLUEPRINT );
      RectTransforms.MENU_GLOBAL_BUTTON_BLUEPRINT = GameObjects.MENU_GLOBAL_BUTTON_BLUEPRINT.GetComponent<RectTransform>();
      GameObjects.MENU_GLOBAL_BUTTON_WISH_LIST = GameObject.Find( Locations.MENU_GLOBAL_BUTTON_WISH_LIST );
      RectTransforms.MENU_GLOBAL_BUTTON_WISH_LIST = GameObjects.MENU_GLOBAL_BUTTON_WISH_LIST.GetComponent<RectTransform>();
      GameObjects.MENU_GLOBAL_BUTTON_STATUS = GameObject.Find( Locations.MENU_GLOBAL_BUTTON_STATUS );
      RectTransforms.MENU_GLOBAL_BUTTON_STATUS = GameObjects.MENU_GLOBAL_BUTTON_STATUS.GetComponent<RectTransform>();
      GameObjects.MENU_GLOBAL_BUTTON_SETTINGS = GameObject.Find( Locations.MENU_GLOBAL_BUTTON_SETTINGS );
      RectTransforms.MENU_GLOBAL_BUTTON_SETTINGS = GameObjects.MENU_GLOBAL_BUTTON_SETTINGS.GetComponent<RectTransform>();
      GameObjects.MENU_GLOBAL_BUTTON_HELP = GameObject.Find( Locations.MENU_GLOBAL_BUTTON_HELP );
      RectTransforms.MENU_GLOBAL_BUTTON_HELP = GameObjects.MENU_GLOBAL_BUTTON_HELP.GetComponent<RectTransform>();

      // Components are read last, once every object above has been found.
      eventSystem = GameObjects.EVENT_SYSTEM.GetComponent<EventSystem>();
      Canvas = GameObjects.CANVAS_MAIN.GetComponent<Canvas>();
      textTips = GameObjects.CONTENT_OVERLAY_TIPS.GetComponent<Text>();
      animatorLayerSystemOverlayTop = GameObjects.LAYER_SYSTEM_OVERLAY_TOP.GetComponent<Animator>();
      animatorOverlay = GameObjects.CONTENT_OVERLAY.GetComponent<Animator>();
      buttonOtherGame = GameObjects.OTHER_GAME.GetComponent<Button>();
    }

    /// <summary>
    /// Slides the header up and the footer down at height / 0.3 units per second of unscaled time;
    /// a 120-unit header moves 400 units a second and needs 0.3 s from fully shown.
    /// </summary>
    private IEnumerator waitForContentSpreadingAnimationDone()
    {
      float headerHeight = RectTransforms.HEADER.rect.height;
      float footerHeight = RectTransforms.FOOTER.rect.height;
      float headerY = RectTransforms.HEADER.anchoredPosition.y;
      float footerY = RectTransforms.FOOTER.anchoredPosition.y;
      while ( true )
      {
        // The bars must be active to be seen sliding, even if an earlier immediate spread hid
        // them.
        if ( !GameObjects.HEADER.activeSelf )
          GameObjects.HEADER.SetActive( true );
        if ( !GameObjects.FOOTER.activeSelf )
          GameObjects.FOOTER.SetActive( true );

        // The test uses the position from the previous step; once both bars are past their edges
        // they are clamped there and the loop ends.
        bool isHeaderHidden = headerY >= headerHeight;
        bool isFooterHidden = footerY <= -footerHeight;
        headerY = isHeaderHidden ? headerHeight : headerY + Time.unscaledDeltaTime * headerHeight / TIME_SPREADING_CONTENT;
        footerY = isFooterHidden ? -footerHeight : footerY - Time.unscaledDeltaTime * footerHeight / TIME_SPREADING_CONTENT;
        RectTransforms.FOOTER.anchoredPosition = new Vector2( 0f, footerY );
        RectTransforms.HEADER.anchoredPosition = new Vector2( 0f, headerY );

        if ( isHeaderHidden && isFooterHidden )
          break;

        yield return 0;
      }
      // Finishes through the immediate path, which deactivates the bars, zeroes the content
      // offsets, moves the web view and sets Idle.
      SpreadContentArea( false );
    }

    private IEnumerator waitForContentUnspreadingAnimationDone()
    {
      float headerHeight = RectTransforms.HEADER.rect.height;
      float footerHeight = RectTransforms.FOOTER.rect.height;
      float headerY = RectTransforms.HEADER.anchoredPosition.y;
      float footerY = RectTransforms.FOOTER.anchoredPosition.y;
      while ( true )
      {
        if ( !GameObjects.HEADER.activeSelf )
          GameObjects.HEADER.SetActive( true );
        if ( !GameObjects.FOOTER.activeSelf )
          GameObjects.FOOTER.SetActive( true );

        // Shown means back at 0; a position past it is clamped to 0 on the following frame.
        bool isHeaderShown = headerY <= 0f;
        bool isFooterShown = footerY >= 0f;
        headerY = isHeaderShown ? 0f : headerY - Time.unscaledDeltaTime * headerHeight / TIME_SPREADING_CONTENT;
        footerY = isFooterShown ? 0f : footerY + Time.unscaledDeltaTime * footerHeight / TIME_SPREADING_CONTENT;
        RectTransforms.FOOTER.anchoredPosition = new Vector2( 0f, footerY );
        RectTransforms.HEADER.anchoredPosition = new Vector2( 0f, headerY );

        if ( isHeaderShown && isFooterShown )
          break;

        yield return 0;
      }
      // Finishes through the immediate path, which insets the content, moves the web view and sets
      // Busy.
      UnspreadContentArea( false );
    }

    private IEnumerator checkWebViewTimeout()
    {
      // Counts unscaled seconds and reports NetworkTimeOut after 60. OnProgressChanged restarts it
      // on each progress update below 100, so the limit applies to a page that stops reporting
      // progress.
      float time = 0f;
      while ( true )
      {
        if ( time > 60f )
        {
          OnError( ErrorType.NetworkTimeOut );
          yield break;
        }

        time += Time.unscaledDeltaTime;
        yield return 0;
      }
    }

    private void Awake()
    {
      // A second controller, for example from loading the controller scene again, removes only its
      // own component and leaves the first one in charge.
      if ( IsAvailable )
      {
        Destroy( this );
        return;
      }

      controller = this;
      // Keeps the current size and switches out of fullscreen mode.
      Screen.SetResolution( Screen.width, Screen.height, false );
      IsErrorOccurred = false;
      // The device type comes first because it picks the prefabs loaded next.
      setDeviceType();
      getAndSetAllUnityObjectsInController();
      // Drag threshold scaled from 20 by the default canvas scale factor.
      eventSystem.pixelDragThreshold = Mathf.FloorToInt( DEFAULT_PIXEL_DRAG_THRESHOLD * CanvasUtil.DefaultScaleFactor );
      SetDebugButtonsActived( false );
      SetGlobalMenuBanner( null, null );

      // The controller, its event system and the dimming camera survive scene loads, so a scene
      // swap replaces only the content.
      DontDestroyOnLoad( controller );
      DontDestroyOnLoad( eventSystem );
      DontDestroyOnLoad( GameObjects.CAMERA_MAIN );

      initNetworkManager();

      /*
       * Description
       * To get device info to send to back-end.
       * This must be called before CloudMessaging library initialized.
       */
      initSysdataPlugin();

      /*
       * Description
       * To init billing.
       */
      initPurchaseManager();

      /*
       * Description
       * To enable CloudMessaging library.
       */
      initGcmPlugin();

      /*
       * Description
       * To init ad/attribute tool plug ins.
       */
      initAdPlugin();

      /*
       * Description
       * To init sounds.
       */
      initSound();

      /*
       * Description
       * To init status bar behaviour for Android OS.
       */
      initStatusBarBehaviour();

      /*
       * Description
       * To check every network configurations and initialise the network for grobal using.
       */
      startInitCheck();

      /*
       * Description
       * To enable a web view.
       */
      initWebView();

      /*
       * Description
       * To enable a global spinner dialog.
       */
      initGlobalSpinnerDialog();
      /*
       * Description
       * To hide buttons which are should be hide initially.
       */
      GameObjects.CAMERA_MAIN.SetActive( false );
      // Menus are switched off only after all Find calls, since GameObject.Find skips inactive
      // objects.
      GameObjects.MENU_GLOBAL.SetActive( false );
      GameObjects.MENU_ALLY.SetActive( false );
      GameObjects.MENU_QUEST.SetActive( false );
      GameObjects.MENU_BATTLE.SetActive( false );
      GameObjects.MENU_CARD.SetActive( false );

      // The controller starts Running, so the first load (EntryPoint's splash) is accepted.
      ContentVisible = true;
      // Idle with the bars parked off-screen, matching where getAndSetAllUnityObjectsInController
      // placed them.
      ContentAreaSpreadState = ContentAreaSpreadStateType.Idle;
      ContentLoadingState = ContentLoadingStateType.Running;
    }

    private void Start()
    {
      // Forwards menu open and close to the web view; resetAllEvents drops these on the next load.
      OnFooterMenuShow = OnGlobalMenuShow = () => { WebView.OnMenuShow(); };
      OnFooterMenuClosed = OnGlobalMenuClosed = () => { WebView.OnMenuClosed(); };
      // The first content is not loaded here: EntryPoint loads the splash, which hands on to the
      // Opening scene when it ends.
    }

    /*
     * Description
     * It responses all key actions for .apk(Android),
     * and call some actions for app uses.
     */
    private void Update()
    {
      // Escape is the key Unity reports for the Android back button.
      if ( Input.GetKeyDown( KeyCode.Escape ) )
        onBackPressed();

      // A spinner that is not Idle forces any open menu closed.
      if ( globalSpinnerDialog.State != Dialog.StateType.Idle && menuType != MenuType.Deactive )
        ToggleMenu( MenuType.Deactive );

      // Runs only while the pane is away from its target.
      if ( paneContentDestinedPosition != RectTransforms.PANE_CONTENT.anchoredPosition.x )
      {
        float x = RectTransforms.PANE_CONTENT.anchoredPosition.x;
        float y = RectTransforms.PANE_CONTENT.anchoredPosition.y;
        // Within 2 units the pane snaps onto the target and the arrival events fire: for a target
        // of -320 and x = -318.5, the footer menu counts as shown.
        if ( Mathf.Abs( x - paneContentDestinedPosition ) <= EPSILON_PANE_CONTENT_DISTANCE_FROM_DESINETION )
        {
          if ( paneContentDestinedPosition == 0f && menuType == MenuType.Deactive )
          {
            GameObjects.MENU_GLOBAL.SetActive( false );
            GameObjects.MENU_ALLY.SetActive( false );
            GameObjects.MENU_QUEST.SetActive( false );
            GameObjects.MENU_BATTLE.SetActive( false );
            GameObjects.MENU_CARD.SetActive( false );
            // The x before snapping tells which side is closing: negative means a footer menu.
            if ( x < 0 )
            {
              if ( OnFooterMenuClosed != null )
                OnFooterMenuClosed();
            }
            else
            {
              if ( OnGlobalMenuClosed != null )
                OnGlobalMenuClosed();
            }
          }
          else if ( paneContentDestinedPosition == 320f )
          {
            // Arrival on the global side turns off the footer menus, which may still have been
            // active while the pane travelled.
            if ( menuType == MenuType.Global )
            {
              GameObjects.MENU_ALLY.SetActive( false );
              GameObjects.MENU_QUEST.SetActive( false );
              GameObjects.MENU_BATTLE.SetActive( false );
              GameObjects.MENU_CARD.SetActive( false );
              if ( OnGlobalMenuShown != null )
                OnGlobalMenuShown();
            }
          }
          else if ( paneContentDestinedPosition == -320f )
          {
            // Arrival on the footer side turns off the global menu.
            if ( menuType != MenuType.Deactive && menuType != MenuType.Global )
            {
              GameObjects.MENU_GLOBAL.SetActive( false );
              if ( OnFooterMenuShown != null )
                OnFooterMenuShown();
            }
          }
          x = paneContentDestinedPosition;
        }
        else
        {
          // SmoothDamp with 0.1 s smooth time; the sign of x picks which Moved event fires, so a
          // pane crossing 0 switches events.
          x = Mathf.SmoothDamp( x, paneContentDestinedPosition, ref menuVelocity, TIME_CHANGING_MENU );
          if ( x < 0 )
          {
            if ( OnFooterMenuMoved != null )
              OnFooterMenuMoved( x );
          }
          else
          {
            if ( OnGlobalMenuMoved != null )
              OnGlobalMenuMoved( x );
          }
        }
        RectTransforms.PANE_CONTENT.anchoredPosition = new Vector2( x, y );
        // The web view follows the pane on each frame it moves.
        setWebViewArea();
      }
    }

    private static void initWebView()
    {
      if ( WebView != null )
        return;

      // The web view component lives on the main canvas object, which is kept across scene loads.
      WebView = GameObjects.CANVAS_MAIN.AddComponent<SwfcWebView>();
      webViewCorners = new Vector3[4];
      WebView.Init( CustomSchemeEventHandler.OnReceivedMessage, NetworkManagerSecured.Instance.WebViewUserAgent, SystemData.UseHardwareAccelerated );
      WebView.OnUrlChanged = ( url ) =>
      {
        // URL changes of non-Web content are ignored.
        if ( Content != ContentType.Web ) return;
        #region ToggleShortCutButtons
        // Each page change is reported to CustomSchemeEventHandler as a loading start.
        CustomSchemeEventHandler.Invoke( "dciapp://loading.start/" );
        Uri uri = new Uri( url );
        string urlPath = uri.AbsolutePath;
        // The page path selects the shortcut: a URL whose path equals the home page's path selects
        // Home, regardless of its query string.
        if ( urlPath == HEADER_BUTTON_URLS["Home"] )
          toggleShortCutButton( ShortCutType.Home );
        else if ( urlPath == HEADER_BUTTON_URLS["Inbox"] )
          toggleShortCutButton( ShortCutType.Inbox );
        else if ( urlPath == HEADER_BUTTON_URLS["Goals"] )
          toggleShortCutButton( ShortCutType.Goals );
        else if ( urlPath == HEADER_BUTTON_URLS["CardPack"] )
          toggleShortCutButton( ShortCutType.CardPack );
        else if ( urlPath == HEADER_BUTTON_URLS["Shop"] )
          toggleShortCutButton( ShortCutType.Shop );
        else
          toggleShortCutButton( ShortCutType.Otherwise );
        ButtonSettingShortcut.OnUrlChanged( url );
        #endregion

        // Query parsing: "a=1&b=&c" gives a = "1" and b = ""; "c" has no '=' and is skipped, a
        // value containing '=' splits into three parts and is skipped, a repeated key keeps its
        // first value, and values are not URL-decoded.
        string query = uri.Query;
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        if ( !string.IsNullOrEmpty( query ) && query.StartsWith( "?" ) )
        {
          query = query.Remove( 0, 1 );
          string[] parameteres = query.Split( new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries );
          if ( parameteres != null && parameteres.Length > 0 )
          {
            foreach ( string parameter in parameteres )
            {
              string[] keyValuePair = parameter.Split( new char[] { '=' } );
              if ( keyValuePair != null && keyValuePair.Length == 2 && !parameters.ContainsKey( keyValuePair[0] ) )
                parameters.Add( keyValuePair[0], keyValuePair[1] );
            }
          }
        }
        // The session id is taken only from a non-empty PHPSESSID on pages of the content server's
        // host.
        if ( parameters.ContainsKey( "PHPSESSID" ) && !string.IsNullOrEmpty( parameters["PHPSESSID"] ) && isContentHost( uri ) )
        {
          NetworkManager.SessionID = parameters["PHPSESSID"];
        }
      };
      // Keyboard hidden: the bars come back at once and any open menu is closed, for Web content
      // only.
      WebView.OnKeyboardInvisible = () =>
      {
        if ( Content == ContentType.Web )
        {
          UnspreadContentArea( false );
          ToggleMenu( MenuType.Deactive );
        }
      };
      // Keyboard shown: the page gets the whole screen at once and any open menu is closed, for
      // Web content only.
      WebView.OnKeyboardVisible = () =>
      {
        if ( Content == ContentType.Web )
        {
          SpreadContentArea( false );
          ToggleMenu( MenuType.Deactive );
        }
      };
      WebView.OnProgressChanged = ( progress ) =>
      {
        // At 100 the timeout stops and the spinner hides for Web content; the spinner's OnClosed
        // handler then shows the page.
        if ( progress == 100 )
        {
          controller.StopCoroutine( "checkWebViewTimeout" );
          if ( Content == ContentType.Web )
            EndProcessing();
        }
        else if ( globalSpinnerDialog.State != Dialog.StateType.Idle || globalSpinnerDialog.State != Dialog.StateType.Busy )
        {
          // Other progress values restart the 60 s timeout, hide the page and show the spinner for
          // Web content.
          controller.StopCoroutine( "checkWebViewTimeout" );
          controller.StartCoroutine( "checkWebViewTimeout" );
          if ( Content == ContentType.Web )
          {
            ContentVisible = false;
            StartProcessing();
          }
        }
      };
      WebView.OnReceivedError = () =>
      {
        // Any page load error goes to the common error dialog.
        OnError( ErrorType.NetworkCommunication );
      };
      // Positions the new view over the content rectangle straight away.
      setWebViewArea();
    }

    private static bool isContentHost( Uri uri )
    {
      // The host comparison ignores case, and scheme, port and path play no part.
      Uri contentUri = new Uri( NetworkManager.GetUri( "home/home", null, false ) );
      return string.Equals( uri.Host, contentUri.Host, StringComparison.OrdinalIgnoreCase );
    }

    private static void initGlobalSpinnerDialog()
    {
      globalSpinnerDialog = SpinnerDialog.Create();
      // With tips enabled the spinner does not dim; the dimming camera turns on and the content
      // overlay plays Show from the mirrored time, as setDim does.
      globalSpinnerDialog.OnShow += () =>
      {
        if ( isTipsEnabled )
        {
          globalSpinnerDialog.Dimmable = false;
          GameObjects.CAMERA_MAIN.SetActive( true );
          float normalizedTime;
          AnimatorStateInfo currentAnimatorStateInfo = animatorOverlay.GetCurrentAnimatorStateInfo( 0 );
          if ( currentAnimatorStateInfo.IsName( "Show" ) )
            normalizedTime = currentAnimatorStateInfo.normalizedTime;
          else if ( !currentAnimatorStateInfo.IsName( "Idle" ) )
            normalizedTime = 1f - ( currentAnimatorStateInfo.normalizedTime > 1f ? 1f : currentAnimatorStateInfo.normalizedTime );
          else
            normalizedTime = 0f;
          animatorOverlay.Play( "Show", 0, normalizedTime );
        }
        else
        {
          // Without tips the spinner dims as usual and the overlay returns to Idle.
          globalSpinnerDialog.Dimmable = true;
          GameObjects.CAMERA_MAIN.SetActive( false );
          animatorOverlay.Play( "Idle", 0, 0f );
        }
      };
      // OnClose reverses the overlay when tips were on, and clears the tips flag in both cases.
      globalSpinnerDialog.OnClose += () =>
      {
        if ( isTipsEnabled )
        {
          float normalizedTime;
          AnimatorStateInfo currentAnimatorStateInfo = animatorOverlay.GetCurrentAnimatorStateInfo( 0 );
          if ( currentAnimatorStateInfo.IsName( "Hide" ) )
            normalizedTime = currentAnimatorStateInfo.normalizedTime;
          else if ( !currentAnimatorStateInfo.IsName( "Idle" ) )
            normalizedTime = 1f - ( currentAnimatorStateInfo.normalizedTime > 1f ? 1f : currentAnimatorStateInfo.normalizedTime );
          else
            normalizedTime = 0f;
          animatorOverlay.Play( "Hide", 0, normalizedTime );
        }
        else
          animatorOverlay.Play( "Idle", 0, 0f );

        isTipsEnabled = false;
      };
      globalSpinnerDialog.OnClosed += () =>
      {
        // The dimming camera is turned off once the spinner has closed.
        if ( GameObjects.CAMERA_MAIN.activeSelf )
          GameObjects.CAMERA_MAIN.SetActive( false );

        Dialog topDialog = GetTopDialog();
        // Another dialog still showing keeps Web content hidden until it closes.
        if ( topDialog != null && topDialog.State != Dialog.StateType.Idle )
          return;

        switch ( Content )
        {
          case ContentType.Normal:
            // Needing nothing.
            break;
          case ContentType.Web:
            ContentVisible = true;
            break;
        }
      };
    }


    private void OnApplicationPause( bool state )
    {
      // The engine pauses the audio itself while the application is paused. On resume the saved
      // volumes are applied again.
      if ( !state )
        AudioHelper.ApplyMasterVolumeFromSystemData();
    }

    private void OnApplicationQuit()
    {
      // Shuts down audio and releases purchase handling when the application exits.
      AudioManager.Terminate();
      PurchaseManager.Dealloc();
    }
    private void OnDestroy()
    {
      // A duplicate destroyed in Awake does not clear the live instance.
      if ( this == controller )
        instance = null;
    }
  }
}
