/*
 * Keeps at most one alert marker per target GameObject in a static dictionary, creating each
 * marker from a Resources prefab and parenting it under its target. Register creates and places a
 * marker, SetPosition and GetPosition move or read it, and Unregister and Clear destroy markers
 * and drop their entries. Every later call must pass the same GameObject that was given to
 * Register, because it is the dictionary key.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JALVABEX.App
{
	public class Alert : MonoBehaviour
	{
		#region Define

		const string RESOURCE_LOCATION = "Prefab/Controller/Alert";

		#endregion

		#region Static

		/// <summary>
		/// Shared by all markers. A second Register for a target that already has an entry returns
		/// false and leaves the existing marker untouched.
		/// </summary>
		static Dictionary<GameObject,Alert> alertList = new Dictionary<GameObject, Alert>();

		#endregion

		#region Static Public Function

		public static bool Register(GameObject target)
		{
			return Register(target,Vector2.zero);
		}

		/// <summary>
		/// Returns false, creating nothing, for a null target or one already registered. The target
		/// is set before the position because the target setter reparents the RectTransform, so the
		/// anchored position is applied in the new parent's space.
		/// </summary>
		public static bool Register(GameObject target,Vector2 position)
		{
			if(target!=null&&!alertList.ContainsKey(target))
			{
				var alert = create();

				alert.target = target;
				alert.position = position;

				alertList.Add(target,alert);

				return true;
			}
			else
			{
				return false;
			}
		}

		public static bool Unregister(GameObject target)
		{
			if(target!=null&&alertList.ContainsKey(target))
			{
				// Destroys the marker object before the entry is removed. A null or unknown target
				// returns false.
				Destroy(alertList[target].gameObject);
				alertList[target] = null;
				alertList.Remove(target);

				return true;
			}
			else
			{
				return false;
			}
		}

		public static bool SetPosition(GameObject target,Vector2 position)
		{
			if(target!=null&&alertList.ContainsKey(target))
			{
				alertList[target].position = position;

				return true;
			}
			else
			{
				return false;
			}
		}

		public static Vector2 GetPosition(GameObject target)
		{
			if(target!=null&&alertList.ContainsKey(target))
			{
				return alertList[target].position;
			}
			else
			{
				return Vector2.zero;
			}
		}

		public static void Clear()
		{
			// The keys are copied first because Unregister removes entries, and changing a
			// dictionary while enumerating its Keys throws.
			var dest = new List<GameObject>(alertList.Keys);

			foreach(var obj in dest)
			{
				Unregister(obj);
			}

			alertList.Clear();
		}

		#endregion

		#region Private

		RectTransform rectTransform;
		GameObject targetGameObject;

		#endregion

		#region Awake

		void Awake()
		{
			rectTransform = GetComponent<RectTransform>();
		}

		#endregion

		#region Private Property

		Vector2 position
		{
			get
			{
				return rectTransform.anchoredPosition;
			}
			set
			{
				rectTransform.anchoredPosition = value;
			}
		}

		GameObject target
		{
			get
			{
				return targetGameObject;
			}
			set
			{
				targetGameObject = value;

				if(targetGameObject!=null)
				{
					rectTransform.SetParent(targetGameObject.transform);
					// Scale is 1 when Controller.Header is iOS and 0.7 otherwise. It is only set
					// when a non-null target is assigned.
					rectTransform.localScale = Controller.Header==Controller.OSHeader.iOS?Vector3.one:Vector3.one*0.7f;
				}
			}
		}
		
		#endregion

		#region Private Static Function

		static Alert create()
		{
			// The prefab root must carry an Alert component. For an active prefab, Awake runs
			// inside Instantiate, so rectTransform is ready before Register assigns the target.
			var gameObject = GameObject.Instantiate(Resources.Load(RESOURCE_LOCATION)) as GameObject;
			var alert = gameObject.GetComponent<Alert>();

			return alert;
		}

		#endregion
	}
}
