using System;
using System.Collections;
using System.Reflection;
using Jalvabex.Apps;
using Jalvabex.Maintenance;
using Jalvabex.Opening;
using Jalvabex.Setting;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameStart
{
	public static partial class Scenes
	{
		const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>
		/// The title's transfer dialog: the ID and password texts (the title draws its typing fields over them, one
		/// above the other) and OK, which hands the typed pair to the title and closes the dialog.
		/// </summary>
		internal static void ContinueDialog(TitleManager title)
		{
			var dialog = (Dialog)GetField(title, "dialogContinue");
			foreach (var (name, y) in new[] { ("textUserID", 40f), ("textPassword", -40f) })
			{
				var text = (Text)GetField(title, name);
				text.transform.SetParent(dialog.transform, false);
				((RectTransform)text.transform).anchoredPosition = new Vector2(0f, y);
			}
			var ok = Wire(dialog, "ButtonOK", title.ContinueGame);
			ok.onClick.AddListener(dialog.Hide);
		}

		/// <summary>The maintenance prefab: a canvas whose child runs it (Back goes to the title).</summary>
		[Prefab("Prefab/Maintenance/MaintenanceManager")]
		static void Maintenance(GameObject root)
		{
			root.AddComponent<Canvas>();
			root.transform.Find("Maintenance").gameObject.AddComponent<MaintenanceManager>();
		}

		/// <summary>
		/// The settings dialog prefab: each section's controls are blank objects under the section's name, and
		/// each on/off pair (and the language toggles) share a toggle group.
		/// </summary>
		[Prefab("Prefab/Setting/SettingManager")]
		static void Settings(GameObject root)
		{
			var manager = root.AddComponent<SettingManager>();
			foreach (var section in new[] { "language", "sound", "graphic", "pushNotification", "data" })
				Blanks(root.transform.Find(section), GetField(manager, section));
			var language = GetField(manager, "language");
			var toggles = (IList)GetField(language, "toggles");
			var group = root.transform.Find("language/toggles").gameObject.AddComponent<ToggleGroup>();
			foreach (Jalvabex.Consts.Language.LanguageType type in Enum.GetValues(typeof(Jalvabex.Consts.Language.LanguageType)))
			{
				var pair = Activator.CreateInstance(toggles.GetType().GetGenericArguments()[0], true);
				var toggle = root.transform.Find("language/toggles/" + type).GetComponent<Toggle>();
				toggle.group = group;
				SetSerialized(pair, "language", type);
				SetSerialized(pair, "toggle", toggle);
				toggles.Add(pair);
			}
			foreach (var section in new[] { "sound", "graphic", "pushNotification" })
			{
				var pairGroup = root.transform.Find(section).gameObject.AddComponent<ToggleGroup>();
				foreach (var toggle in root.transform.Find(section).GetComponentsInChildren<Toggle>(true))
					toggle.group = pairGroup;
			}
		}

		/// <summary>A section's serialized objects made blank under its object, as the prefab holds them.</summary>
		static void Blanks(Transform at, object section)
		{
			for (var t = section.GetType(); t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(Instance | BindingFlags.DeclaredOnly))
				{
					if (!f.IsDefined(typeof(SerializeField), false) || f.GetValue(section) is UnityEngine.Object o && o) continue;
					// A field named prefab... holds another prefab (an asset), not a part of this one.
					Transform Blank() { return f.Name.StartsWith("prefab") ? Host.MakePlaceholder(f.Name).transform : at.Find(f.Name); }
					if (f.FieldType == typeof(GameObject)) f.SetValue(section, Blank().gameObject);
					else if (typeof(Component).IsAssignableFrom(f.FieldType)) f.SetValue(section, Blank().GetComponent(f.FieldType));
					else if (f.FieldType.IsDefined(typeof(SerializableAttribute), false) && f.FieldType.IsClass)
					{
						var value = f.GetValue(section) ?? Activator.CreateInstance(f.FieldType, true);
						f.SetValue(section, value);
						Blanks(at.Find(f.Name), value);
					}
				}
		}
	}
}
