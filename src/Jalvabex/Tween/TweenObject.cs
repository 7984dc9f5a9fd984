/*
 * Base for tween components: manager looks up the TweenManager instance on every access, and
 * behaviour holds the root's TweenBehaviour.
 */
using Jalvabex.Controllers;
using UnityEngine;

namespace Jalvabex.Tween {
	public class TweenObject : MonoBehaviour {

		protected virtual TweenManager manager {
			get {
				return ControllerDeploymentAssetBundleManagerBase<TweenManager>.GetInstance<TweenManager>();
			}
		}

		protected virtual TweenBehaviour behaviour { get; private set; }

		protected virtual void Awake() { }

		protected virtual void OnEnable() {
			// Null when the root has no TweenBehaviour; overrides must call base to keep it set.
			behaviour = transform.root.GetComponent<TweenBehaviour>();
		}

		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
	}
}
