/*
 * Key-bearing action components that TweenBehaviour invokes; the generic form caches the T
 * component it acts on.
 */
using UnityEngine;

namespace Jalvabex.Tween {
	[ExecuteInEditMode]
	public class TweenActionBase : TweenObject {
		[SerializeField]
		protected string key = string.Empty;

		public string Key {
			get { return key; }
			set { key = value; }
		}

		public virtual void Invoke() { }
	}

	public class TweenActionBase<T> : TweenActionBase where T : Component {
		T mainComponent;

		protected T cachedMainComponent {
			get {
				// Unity's == null also reports destroyed components, so those get fetched again.
				if (mainComponent == null) {
					mainComponent = GetComponent<T>();
				}
				return mainComponent;
			}
		}

		protected override void OnEnable() {
			base.OnEnable();
			mainComponent = GetComponent<T>();
		}
	}
}
