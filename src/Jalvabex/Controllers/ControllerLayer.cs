/*
 * Exposes the layer chosen in the inspector and a per-object component lookup that caches results
 * by exact type.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalvabex.Controllers
{
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	public class ControllerLayer : MonoBehaviour
	{
		[SerializeField]
		private LayerType layer;

		#region controller logic

		private List<Component> cachedComponents;

		internal LayerType Layer
		{
			get { return layer; }
		}

		internal T GetCachedComponent<T>() where T : Component
		{
			if (cachedComponents != null)
			{
				foreach (var c in cachedComponents)
				{
					// Matching is by exact runtime type. A request for a base type misses a cached
					// subclass, so GetComponent runs again, and the Contains check stops it being
					// added twice.
					if (c.GetType() == typeof(T))
					{
						return c as T;
					}
				}
			}
			else
			{
				cachedComponents = new List<Component>();
			}

			var component = GetComponent<T>();
			if (component != null && !cachedComponents.Contains(component))
			{
				cachedComponents.Add(component);
			}
			return component;
		}
        #endregion
    }
}
