/*
 * Turns shortcut button settings on or off to follow the current URL or scene. Each instance
 * registers itself in a static list on Awake. OnUrlChanged and OnSceneChanged walk that list,
 * selecting matches and deselecting the rest. A second static list holds the matched ones, so
 * OffTemporarily can deselect or reselect only those.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace Jalvabex.Controllers.ButtonSetting
{
	public class ButtonSettingShortcut : ButtonSettingBase
	{

		#region Unity Editor
		[SerializeField] bool recieveUrlChangedCallback = default;
		[SerializeField] [FormerlySerializedAs("recieveLevelChangedCallback")] bool recieveSceneChangedCallback = default;
		[SerializeField] string matchingUrl = default;
		[SerializeField] [FormerlySerializedAs("matchingLevel")] string matchingScene = default;
		#endregion
		/// <summary>
		/// Matched instances only, updated by match and mismatch.
		/// </summary>
		private static List<ButtonSettingShortcut> actived = new List<ButtonSettingShortcut>();



		#region MemberVariable
		/// <summary>
		/// Every live instance, from Awake until OnDestroy.
		/// </summary>
		private static List<ButtonSettingShortcut> controllerShortcutButtonSettings = new List<ButtonSettingShortcut>();
		#endregion
		#region Property
		/// <summary>
		/// True deselects matched settings but keeps them in actived, so false can restore them.
		/// </summary>
		public static bool OffTemporarily
		{
			set
			{
                foreach(ButtonSettingShortcut setting in actived)
                {
                    if (value)
                    {
                        setting.deselect();
                    }
                    else
                    {
                        setting.select();
                    }
                }
			}
		}
		#endregion





		private void match()
		{
            // Checked so repeated matches add no duplicate.
            if (!ButtonSettingShortcut.actived.Contains(this))
            {
                ButtonSettingShortcut.actived.Add(this);
            }
			select();
		}
        private void mismatch()
		{
            if (ButtonSettingShortcut.actived.Contains(this))
            {
                ButtonSettingShortcut.actived.Remove(this);
            }
			deselect();
		}
        public static void OnUrlChanged(string url)
		{
			foreach(ButtonSettingShortcut c in controllerShortcutButtonSettings)
			{
				// Substring test: matchingUrl "menu" matches url "/app/menu/1". With the flag off,
				// an instance always mismatches.
				if(c.recieveUrlChangedCallback && url.Contains(c.matchingUrl))
				{
					c.match();
				}
				else
				{
					c.mismatch();
				}
			}
		}

		public static void OnSceneChanged(string scene)
		{
			foreach(ButtonSettingShortcut c in controllerShortcutButtonSettings)
			{
                // Exact equality, unlike the URL substring test.
                if(c.recieveSceneChangedCallback && scene == c.matchingScene)
				{
					c.match();
				}
				else
				{
					c.mismatch();
				}
			}
		}

		/// <summary>
		/// Deselects every registered instance and empties actived.
		/// </summary>
		public static void ResetAll()
		{
			foreach(ButtonSettingShortcut c in controllerShortcutButtonSettings)
			{
				c.mismatch();
			}
		}

		#region Unity Method
		protected override void Awake()
		{
			base.Awake();
			controllerShortcutButtonSettings.Add(this);
		}

		private void OnDestroy()
		{
			// Drops this instance from both static lists.
			controllerShortcutButtonSettings.Remove(this);
			actived.Remove(this);
		}

		#endregion
	}
}
