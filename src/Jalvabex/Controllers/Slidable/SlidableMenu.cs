/*
 * Side menus that add themselves to a shared static list while enabled. Opening one brings it to
 * the front and closes every other listed menu, so only one stays open. The static helpers check
 * whether all listed menus are closed, or close them all.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using USnd;
using Jalvabex.Core;

namespace Jalvabex.Controllers.Slidable
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	public class SlidableMenu : SlidableDrawer
	{
		[SerializeField]
		private Text[] notifications = new Text[] {};
		[SerializeField]
		private Text[] warnings = new Text[] {};

		/// <summary>
		/// Holds the enabled menus: OnEnable adds and OnDisable removes.
		/// </summary>
		private static List<SlidableMenu> controllerMenus = new List<SlidableMenu>();

		[System.Obsolete("Util でつくる.", false)]
		public static bool IsClosedAll {
			get {
				foreach (SlidableMenu menu in SlidableMenu.controllerMenus)
				{
					// A listed menu whose own GameObject is inactive does not count as open,
					// whatever its state.
					if (menu.gameObject.activeSelf && menu.state != StateType.Closed)
					{
						return false;
					}
				}
				return true;
			}
		}

		[System.Obsolete("Util でつくる.", false)]
		public static void CloseAll()
		{
			foreach (SlidableMenu menu in SlidableMenu.controllerMenus)
			{
				// Calls Close on every listed menu, including ones already closed.
				menu.Close();
			}
		}

		public Text[] Notifications {
			get {
				int length = notifications.Length;
				Text[] ret = new Text[length];
				Array.Copy(this.notifications, ret, length);
				return ret;
			}
		}
		public Text[] Warnings {
			get {
				int length = warnings.Length;
				Text[] ret = new Text[length];
				Array.Copy(this.warnings, ret, length);
				return ret;
			}
		}

		public override void Open()
		{
			base.Open();
			// Moves this menu to the last sibling so it draws above the other children.
			this.transform.SetAsLastSibling();

			foreach (SlidableMenu menu in SlidableMenu.controllerMenus)
			{
				if (menu == this)
				{
					continue;
				}
				menu.Close();
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SlidableMenu.controllerMenus.Add(this);
		}

		void OnDisable()
		{
			SlidableMenu.controllerMenus.Remove(this);
		}
	}
}
