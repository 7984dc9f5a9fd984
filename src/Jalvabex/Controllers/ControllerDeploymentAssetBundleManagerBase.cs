/*
 * Downloads an asset bundle by name, instantiates its main GameObject and raises
 * OnObjectWasLoaded, tracking progress in state. Instances are registered per concrete type in a
 * static dictionary. Awake adds the first instance, OnDestroy removes only the registered one, and
 * GetInstance returns it or builds a persistent GameObject carrying the component. Load restarts
 * the coroutine, which waits for Controller's processing to go idle before instantiating. Any
 * failure goes through onError, which clears state and reports a network error.
 */
using Jalvabex.Apps;
using Jalvabex.AssetBundles;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvabex.Controllers
{
	public class ControllerDeploymentAssetBundleManagerBase<T> : MonoBehaviour where T : MonoBehaviour
	{
        public event Action OnObjectWasLoaded = () => { };

        #region class instances

        private static Dictionary<Type, MonoBehaviour> instances = new Dictionary<Type, MonoBehaviour>();

		public static T2 GetInstance<T2>() where T2 : MonoBehaviour
		{
			var type = typeof(T2);
			// Under Unity's equality, a destroyed registered component compares equal to null, so
			// a new manager object is created in that case too.
			var instance = instances.ContainsKey(type) ? instances[type] as T2 : null;
			if (instance == null)
			{
				var managerGameObject = new GameObject(type.Name);
				GameObject.DontDestroyOnLoad(managerGameObject);
				instance = managerGameObject.AddComponent<T2>();
			}
			return instance;
		}

        #endregion

        private string url;
		private AssetBundle assetBundle;
		private GameObject mainGameObject;

		protected StateType state = StateType.Idle;
		protected IEnumerator loadWorker = null;

		protected enum StateType
		{
			Idle = 0,
			Loading,
			Processing
		}

		public virtual void Load( string arg )
		{
			if ( loadWorker != null )
			{
				StopCoroutine( loadWorker );
			}
			loadWorker = loadCoroutine( arg.ToLower() );
			StartCoroutine( loadWorker );
		}

		protected virtual void onError()
		{
			Clear();
			Controller.OnError( Controller.ErrorType.NetworkCommunication );
		}

		protected virtual IEnumerator loadCoroutine( string arg )
		{
			// Work only starts when the call begins from Idle. Otherwise processableNext stays
			// false and the coroutine ends in onError.
			var processableNext = state == StateType.Idle;
            yield return null;

			if (processableNext)
			{
                state = StateType.Loading;

				url = AssetBundleManager.BaseUrl + AssetBundleManager.GetFilenameByUrl( arg );
				AssetBundleManager.Request( url, 300, string.Empty );

				// Polls once per frame while the request reports Access. Finished moves on to
				// loading, and any other status counts as failure.
				while ( true )
				{
					var assetBundleState = AssetBundleManager.GetStatus( url );
					if ( assetBundleState == AssetBundleManager.Status.Finished )
					{
						processableNext = true;
						break;
					}
					else if ( assetBundleState == AssetBundleManager.Status.Access )
					{
						yield return null;
					}
					else
					{
						processableNext = false;
						break;
					}
				}
			}

			assetBundle = null;
			if (processableNext)
			{
				assetBundle = AssetBundleManager.GetAssetBundle(url);
				processableNext = assetBundle != null && assetBundle.LoadMainAsset<GameObject>() != null;
			}

			Controller.EndProcessing();
			// Instantiation waits until Controller reports processing as idle.
			while (Controller.ProcessingState != Dialog.StateType.Idle)
			{
				yield return null;
			}

			if (processableNext)
			{
				mainGameObject = Instantiate(assetBundle.LoadMainAsset<GameObject>());
				// Unload(false) drops the bundle but keeps the assets already loaded from it
				// alive.
				AssetBundleManager.Release( url );
				if (assetBundle != null)
				{
					assetBundle.Unload(false);
				}
				yield return null;

                state = StateType.Processing;
                OnObjectWasLoaded();
			}
			else
			{
				onError();
			}

			loadWorker = null;
		}

		protected bool isManager
		{
			get
			{
				var type = GetType();
				// True when no live instance of this concrete type is registered, including when
				// the registered one was destroyed.
				return instances.ContainsKey(type) == false || instances[type] == null;
			}
		}

		public virtual void Clear()
		{
			if ( !string.IsNullOrEmpty( url ) )
			{
				AssetBundleManager.Release( url );
			}
			if (assetBundle != null)
			{
				assetBundle.Unload(false);
			}

			if ( loadWorker != null )
			{
				StopCoroutine( loadWorker );
				loadWorker = null;
			}

			state = StateType.Idle;
			url = null;
			mainGameObject = null;
		}

		protected virtual void Awake()
		{
			var type = GetType();
			if (instances.ContainsKey(type) == false)
			{
				instances.Add(type, this);
			}
		}

		protected virtual void OnDestroy()
		{
			var type = GetType();
			if (instances.ContainsKey(type) && object.ReferenceEquals(instances[type], this))
			{
				instances.Remove(type);
			}
		}
	}
}
