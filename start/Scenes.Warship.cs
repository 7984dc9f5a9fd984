using System;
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
		}

		/// <summary>
		/// A turn's battle replay opened from a page: WarshipCombatBattleReplay builds the battle prefab and plays it.
		/// </summary>
		[Scene("WarshipCombatBattle")]
		static void WarshipCombatBattle()
		{
			Host.MakeSceneObject("WarshipCombatBattleReplay").AddComponent<WarshipCombatBattleReplay>();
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
