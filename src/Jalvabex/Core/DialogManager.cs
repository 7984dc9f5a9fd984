/*
 * Singleton that passes dialog lifecycle events to callbacks given at Initialize. Initialize must
 * run before Register, WillOpen or DidClose, because the instance getter throws while no instance
 * exists. Each of these three methods calls only its matching callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalvabex.Apps;

namespace Jalvabex.Core
{	
	public sealed class DialogManager
	{
		private static DialogManager mgr;
		private Action register;
		private Action willOpen;
		private Action didClose;
		private List<Dialog2> allDialogs;
		private List<Dialog2> activeDialogs;

		private DialogManager() { }

		private static DialogManager instance {
			get {
				if (mgr == null) {
					throw new Exception("Fatal Error. Called DialogManager without initialization.");
				}
				return mgr;
			}
		}

		/// <summary>
		/// Always returns true.
		/// </summary>
		public static bool TouchOutside {
			get { return true; }
		}

		/// <summary>
		/// Only the first call takes effect. Null callbacks become no-ops, so later calls need no
		/// null checks.
		/// </summary>
		public static void Initialize(Action register, Action willOpen, Action didClose) {
			if (mgr != null) {
				return;
			}
			mgr = new DialogManager();
			instance.register = register ?? (() => { });
			instance.willOpen = willOpen ?? (() => { });
			instance.didClose = didClose ?? (() => { });
			instance.allDialogs = new List<Dialog2>();
			instance.activeDialogs = new List<Dialog2>();
		}

		public static void Register(Dialog2 dialog) {
			instance.register();
		}

		public static void WillOpen(Dialog2 dialog) {
			instance.willOpen();
		}

		public static void DidClose(Dialog2 dialog) {
			instance.didClose();
		}
	}
}
