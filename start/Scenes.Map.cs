// The scene pages open for the quest map and Galactic Operations: MapController and its event prefabs.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Jalvabex.Map;
using Jalvabex.GalacticOperations;
using Jalvabex.MapBase;

namespace GameStart
{
	public static partial class Scenes
	{
		/// <summary>
		/// MapController makes the map of the JSON's event type from EventPrefabArray, in
		/// MapController.EventTypeParams order: Galactic_Operations is the GO map, every other type the quest map.
		/// </summary>
		[Scene("MapController")]
		static void MapController()
		{
			Canvas();
			var controller = Host.MakeSceneObject("MapController").AddComponent<global::MapController>();
			var quest = MapPrefab<QuestMapManager>("QuestMap");
			quest.GetComponent<QuestMapParams>().Canvas = NoticeCanvas(quest);
			quest.AddComponent<QuestMapCalls>();
			var questUi = quest.transform.Find("Canvas/Content").gameObject.AddComponent<QuestMapUiManager>();
			Panels(questUi);
			foreach (var b in new QuestMapUiManager.BattleUi[] { questUi.enemyInfo, questUi.bossInfo, questUi.bountyBossInfo })
				Group(b.ButtonJump, b.ButtonNormal, b.ButtonMax, b.BpGaugeFill);
			// The encounter panels' skip toggles are the map's battle-skip toggles.
			questUi.EnemyBattleSkipToggle = Same(questUi.EnemyBattleSkipToggle, questUi.enemyInfo.ToggleSkip);
			questUi.BossBattleSkipToggle = Same(questUi.BossBattleSkipToggle, questUi.bossInfo.ToggleSkip);
			Group(questUi.BronzeContainer, questUi.SilverContainer, questUi.GoldContainer, questUi.TimeLimitText, questUi.BossBoostActiveAnim,
				questUi.FooterInfoText, questUi.eventBattle.StreakText);
			var operations = MapPrefab<GOManager>("GalacticOperations");
			operations.GetComponent<GOParams>().Canvas = NoticeCanvas(operations);
			operations.AddComponent<OperationsCalls>();
			var operationsUi = operations.transform.Find("Canvas/Content").gameObject.AddComponent<GOUiManager>();
			Panels(operationsUi);
			operationsUi.EnemyBattleSkipToggle = Same(operationsUi.EnemyBattleSkipToggle, operationsUi.enemyInfo.ToggleSkip);
			Group(operationsUi.enemyInfo.ButtonJump, operationsUi.enemyInfo.ButtonNormal, operationsUi.enemyInfo.ButtonMax, operationsUi.enemyInfo.BpGaugeFill);
			controller.EventPrefabArray = new[] { quest, operations, quest, quest, quest, quest, quest };
		}

		/// <summary>
		/// The UI manager's panels (serializable classes and structs of UI parts) hold blank parts, each a child of
		/// the panel's object: "enemyInfo/ButtonBattle".
		/// </summary>
		static void Panels(Component ui)
		{
			foreach (var f in ui.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				var panel = f.GetValue(ui);
				if (panel == null || !f.FieldType.IsDefined(typeof(SerializableAttribute), false)) continue;
				var node = ui.transform.Find(f.Name);
				foreach (var part in f.FieldType.GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					if (part.GetValue(panel) as UnityEngine.Object) continue;
					var go = node.Find(part.Name).gameObject;
					if (part.FieldType == typeof(GameObject)) part.SetValue(panel, go);
					else if (typeof(Component).IsAssignableFrom(part.FieldType)) part.SetValue(panel, go.GetComponent(part.FieldType));
				}
				f.SetValue(ui, panel);
			}
		}

		/// <summary>
		/// UI parts the map shows and hides by their parent (a button with its label, a counter with its frame) each
		/// sit in a group of their own in the prefab: "Name" under "NameGroup".
		/// </summary>
		static void Group(params Component[] parts)
		{
			foreach (var part in parts)
				part.transform.SetParent(part.transform.parent.Find(part.name + "Group"), false);
		}

		/// <summary>
		/// The canvas of the panel MapParams hands to the Controller (its notice panel, moved into the content area);
		/// the map's own UI stays under "Canvas/Content", where the managers find it.
		/// </summary>
		static Canvas NoticeCanvas(GameObject prefab)
		{
			return prefab.transform.Find("NoticeCanvas").GetComponent<Canvas>();
		}

		/// <summary>One part the prefab refers to from two fields: the blank made for the first goes.</summary>
		static T Same<T>(T blank, T part) where T : Component
		{
			UnityEngine.Object.DestroyImmediate(blank.gameObject);
			return part;
		}

		/// <summary>
		/// A map prefab: its manager, the camera it finds as Camera.main, the pool path finding finds by name, and
		/// its own canvas shown by the UI camera (the scene's overlay canvas is the one that goes to the content area).
		/// </summary>
		static GameObject MapPrefab<T>(string name) where T : Component
		{
			var prefab = Host.MakePlaceholder(name);
			prefab.AddComponent<T>();
			var camera = prefab.transform.Find("Game/Camera").gameObject;
			camera.AddComponent<Camera>();
			camera.tag = "MainCamera";
			prefab.transform.Find("Game/TrailPool");
			var canvas = prefab.transform.Find("Canvas").GetComponent<Canvas>();
			canvas.renderMode = RenderMode.ScreenSpaceCamera;
			canvas.worldCamera = camera.transform.Find("UiCamera").gameObject.AddComponent<Camera>();
			return prefab;
		}
	}

	/// <summary>
	/// The quest map prefab's toggles and direction pad, wired to its UI manager and player as the prefab wires
	/// them. The pad's Up, Left, Right and Down are MoveByButton 1-4 (a step to y-1, x-1, x+1, y+1).
	/// </summary>
	sealed class QuestMapCalls : MonoBehaviour
	{
		static readonly string[] Pad = { "Pad/Up", "Pad/Left", "Pad/Right", "Pad/Down" };

		void Awake()
		{
			var ui = transform.Find("Canvas/Content").GetComponent<QuestMapUiManager>();
			PadAndSpeed(ui, transform.Find("Game/Player").GetComponent<QuestMapPlayer>());
			Host.AddPersistentListener(ui.EnemyBattleSkipToggle.onValueChanged, on => ui.ToggleEnemyBattleSkip());
			Host.AddPersistentListener(ui.BossBattleSkipToggle.onValueChanged, on => ui.ToggleBossBattleSkip());
			ui.CameraControlToggle.onValueChanged.AddListener(on => ui.ToggleCameraControle());
		}

		/// <summary>The direction pad and the high-speed toggle, wired alike on both maps (each map wires its other toggles: its UI manager's methods hide the base's).</summary>
		internal static void PadAndSpeed<T>(MapUiManager<T> ui, MapPlayer<T> player) where T : MapManager<T>
		{
			for (int i = 0; i < Pad.Length; i++)
			{
				int id = i + 1;
				Scenes.Wire(ui, Pad[i], () => player.MoveByButton(id));
			}
			ui.UiHighSpeedToggle.onValueChanged.AddListener(on => ui.SwitchPlaySpeed());
		}
	}

	/// <summary>The Galactic Operations prefab's toggles and direction pad, wired as the quest map's are.</summary>
	sealed class OperationsCalls : MonoBehaviour
	{
		void Awake()
		{
			var ui = transform.Find("Canvas/Content").GetComponent<GOUiManager>();
			QuestMapCalls.PadAndSpeed(ui, transform.Find("Game/Player").GetComponent<GOPlayer>());
			ui.mapDetailToggle.onValueChanged.AddListener(on => ui.ToggleMapDetail());
			ui.EnemyBattleSkipToggle.onValueChanged.AddListener(on => ui.ToggleEnemyBattleSkip());
			ui.CameraControlToggle.onValueChanged.AddListener(on => ui.ToggleCameraControl());
		}
	}
}
