using System;
using System.Linq;
using System.Reflection;
using Jalvabex.WarshipCombat;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameStart
{
	public static partial class Scenes
	{
		/// <summary>
		/// The legion's warship combat screen: its panel (turned off while a turn's battle plays) holds the
		/// WarshipCombat manager, whose dialogs and panels the prefab would wire.
		/// </summary>
		[Scene("WarshipCombat")]
		static void WarshipCombat()
		{
			var panel = Host.MakeSceneObject("WarshipCombat", Canvas().transform);
			var manager = Host.MakeSceneObject("WarshipCombat", panel.transform).AddComponent<WarshipCombat>();
			foreach (var f in typeof(WarshipCombat).GetFields(BindingFlags.Instance | BindingFlags.Public))
				if (f.GetValue(manager) is object settings && f.FieldType.IsDefined(typeof(SerializableAttribute), false))
					FillSettings(settings, Host.MakeSceneObject(f.Name, manager.transform).transform);
			// The common dialog's buttons are copies of its button template, label and all.
			manager.DialogCommon.GameObjectLoopChild = manager.DialogCommon.ButtonSetting.GameObjectButton;
			// The combat log's next and previous buttons hide with their objects.
			manager.DialogCombatLog.ButtonNext = manager.DialogCombatLog.GameObjectNextButton.GetComponent<Button>();
			manager.DialogCombatLog.ButtonPrev = manager.DialogCombatLog.GameObjectPrevButton.GetComponent<Button>();
			// A hangar row shows its craft's thumbnail.
			Host.MakeSceneObject("ThumbWrapper/Thumb", manager.DialogVehicle.GameObjectLoopChild.transform).AddComponent<Image>();
			// A log row's parts sit in the row that the code copies: the action log's text, time and role; a combat log
			// row's legion name and its lines, each line with its text.
			var log = manager.DialogLog;
			Nest(log.GameObjectLoopChild, log.TextLog.gameObject, log.TextTime.gameObject, log.GameObjectImageRole);
			Nest(log.GameObjectImageRole, log.ImageRole.gameObject);
			var combat = manager.DialogCombatLog;
			Nest(combat.GameObjectLoopChildMy, combat.TextNameMy.gameObject, combat.GameObjectLoopTextMy);
			Nest(combat.GameObjectLoopTextMy, combat.GameObjectLoopChildTextMy);
			Nest(combat.GameObjectLoopChildTextMy, combat.TextLogMy.gameObject);
			Nest(combat.GameObjectLoopChildEnemy, combat.TextNameEnemy.gameObject, combat.GameObjectLoopTextEnemy);
			Nest(combat.GameObjectLoopTextEnemy, combat.GameObjectLoopChildTextEnemy);
			Nest(combat.GameObjectLoopChildTextEnemy, combat.TextLogEnemy.gameObject);
		}

		static void Nest(GameObject parent, params GameObject[] parts)
		{
			foreach (var part in parts) part.transform.SetParent(parent.transform, false);
		}

		/// <summary>
		/// A turn's battle replay opened from a page: WarshipCombatBattleReplay builds the battle prefab and plays it.
		/// </summary>
		[Scene("WarshipCombatBattle")]
		static void WarshipCombatBattle()
		{
			Host.MakeSceneObject("WarshipCombatBattleReplay").AddComponent<WarshipCombatBattleReplay>();
		}

		/// <summary>The battle both scenes make a copy of: each copy gets the prefab's content when it wakes.</summary>
		[Prefab("Prefab/WarshipCombat/Battle/WarshipCombatBattle")]
		static void WarshipCombatBattlePrefab(GameObject root)
		{
			root.AddComponent<WarshipCombatBattleContent>();
		}

		/// <summary>
		/// The battle prefab's part that its file would hold: the camera's effects for both sides (AnimWithCam,
		/// which both ships use), and the listeners of its Skip and layout buttons.
		/// </summary>
		sealed class WarshipCombatBattleContent : MonoBehaviour
		{
			void Awake()
			{
				var game = GetComponent<WarshipCombatBattleGameManager>();
				var ui = GetComponent<WarshipCombatBattleUiManager>();
				var effects = GetComponent<WarshipCombatBattleTurnAction>().CameraAnim.GetComponent<AnimWithCam>();
				effects.player = new AnimWithCam.Player[2];
				effects.BgSpeedStar = new[] { effects.transform.Find("BgSpeedStar1").GetComponent<ParticleSystem>(), effects.transform.Find("BgSpeedStar2").GetComponent<ParticleSystem>() };
				for (int i = 0; i < 2; i++)
				{
					object side = new AnimWithCam.Player();
					foreach (var f in typeof(AnimWithCam.Player).GetFields())
					{
						var path = "Player" + (i + 1) + "/" + f.Name;
						if (f.FieldType == typeof(ParticleSystem)) f.SetValue(side, effects.transform.Find(path).GetComponent<ParticleSystem>());
						else if (f.FieldType == typeof(ParticleSystem[])) f.SetValue(side, new[] { 0, 1, 2 }.Select(n => effects.transform.Find(path + n).GetComponent<ParticleSystem>()).ToArray());
						else f.SetValue(side, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
					}
					effects.player[i] = (AnimWithCam.Player)side;
				}
				game.player.animationController = effects;
				game.enemy.animationController = effects;
				game.SkipButton.onClick.AddListener(game.Skip);
				Wire(this, "SwitchToggle", ui.SwitchUnderPanel);
			}
		}

		/// <summary>
		/// The prefab's part for a [Serializable] settings block: each of its parts is a blank object named after
		/// its field under the block's object. A block's own object is its element (gameObjectElement,
		/// GameObjectElement, GameObjectButton) and its button (ButtonElement); a dialog's BaseInfo is the
		/// dialog's own object, so a dialog's parts show and hide with it.
		/// </summary>
		static void FillSettings(object settings, Transform node)
		{
			foreach (var f in settings.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				var value = f.GetValue(settings);
				if (!typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType))
				{
					if (value != null && f.FieldType.IsClass && f.FieldType.IsDefined(typeof(SerializableAttribute), false))
						FillSettings(value, f.Name == "BaseInfo" ? node : Host.MakeSceneObject(f.Name, node).transform);
					continue;
				}
				if (value as UnityEngine.Object) continue;
				var own = f.Name == "gameObjectElement" || f.Name == "GameObjectElement" || f.Name == "GameObjectButton" || f.Name == "ButtonElement";
				var go = own ? node.gameObject : Host.MakeSceneObject(f.Name, node);
				if (f.FieldType == typeof(GameObject)) f.SetValue(settings, go);
				else if (typeof(Component).IsAssignableFrom(f.FieldType)) f.SetValue(settings, go.GetComponent(f.FieldType));
			}
		}
	}
}
