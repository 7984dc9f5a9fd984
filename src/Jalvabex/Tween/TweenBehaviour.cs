/*
 * Root component of a loaded tween. Only one is kept registered at a time, and on Start it invokes
 * its onStarts actions in list order, skipping empty entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Jalvabex.Tween {
	[DisallowMultipleComponent]
	public class TweenBehaviour : TweenObject {
		static TweenBehaviour instance = null;

		[SerializeField]
		TweenDebugData debugData;

		/// <summary>
		/// Keeps data serialized under the former onStart name.
		/// </summary>
		[FormerlySerializedAs("onStart")]
		[Obsolete("This field is obsoleted. Use onStarts instead.")]
		[SerializeField]
		List<TweenInvokation> onStart__obsolete = new List<TweenInvokation>();

		[SerializeField]
		List<TweenActionBase> onStarts = new List<TweenActionBase>();

		protected override void Awake() {
			base.Awake();
			// A later duplicate removes itself, leaving the first one registered as instance.
			if (instance != null) {
				Debug.LogError("There are more than 2 TweenBehaviours.");
				Destroy(this);
				return;
			}

			instance = this;
		}

		void Start() {
			Controllers.Controller.SetContentArea(true, true);

			for (int i = 0; i < onStarts.Count; ++i) {
				TweenActionBase execute = onStarts[i];
				if (execute != null) {
					onStarts[i].Invoke();
				}
			}
		}

		protected override void OnDestroy() {
			// Only the registered instance clears the slot, so a rejected duplicate being
			// destroyed doesn't null it.
			if (instance == this) {
				instance = null;
			}
			base.OnDestroy();
		}
	}
}
