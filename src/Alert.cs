/*
 * Keeps at most one alert marker per target GameObject in a static dictionary shared by every
 * instance. Register instantiates the marker prefab from Resources, parents it under the target
 * and sets its anchored position. SetPosition, GetPosition and Unregister look the marker up by
 * the same key, and Clear unregisters every key.
 */
using UnityEngine;
using System.Collections.Generic;

public class Alert : MonoBehaviour {
	private const string RESOURCE_LOCATION = "Prefab/Base/Alert";

	private RectTransform rectTransform;
	private GameObject targetGameObject;

	// The currently existing markers
	private static Dictionary<GameObject, Alert> alertList = new Dictionary<GameObject, Alert>();

	private void Awake() {
		rectTransform = GetComponent<RectTransform>();
	}

	/* メンバー変数 */
	// アラートの位置
	private Vector2 position {
		get {return rectTransform.anchoredPosition;}
		set {rectTransform.anchoredPosition = value;}
	}

	private GameObject target {
		set {
			targetGameObject = value;
			if(targetGameObject != null) {
				rectTransform.SetParent(targetGameObject.transform);
				// SetParent keeps world scale by default, so the local scale may change under the
				// new parent; resetting it to one restores the prefab's own size.
				rectTransform.localScale = Vector3.one;
			}
		}
		get {return targetGameObject;}
	}

	//静的メソッド
	private static Alert create() {
		GameObject tempAlertGameObject = (GameObject)GameObject.Instantiate(Resources.Load(RESOURCE_LOCATION));
		Alert alert = tempAlertGameObject.GetComponent<Alert>();
		return alert;
	}

	// Placement of alert marker
	public static bool Register(GameObject target) {
		return Register (target, Vector2.zero);
	}

	public static bool Register(GameObject target, Vector2 position) {
		// A null or already registered target returns false and no second marker is created.
		if (target != null && !alertList.ContainsKey (target)) {
			Alert alert = create ();
			alert.target = target;
			alert.position = position;
			alertList.Add (target, alert);
			return true;
		}
		return false;
	}

	public static bool Unregister(GameObject target) {
		if (target != null && alertList.ContainsKey (target)) {
			Destroy(alertList[target].gameObject);
			alertList[target] = null;
			alertList.Remove (target);
			return true;
		}
		return false;
	}

	public static bool SetPosition(GameObject target, Vector2 position) {
		if (target != null && alertList.ContainsKey (target)) {
			alertList[target].position = position;
			return true;
		}
		return false;
	}

	public static Vector2 GetPosition(GameObject target) {
		if (target != null && alertList.ContainsKey (target)) {
			return alertList[target].position;
		}
		// A null or unregistered target yields zero, which looks the same as a marker placed at
		// the origin.
		return Vector2.zero;
	}

	public static void Clear () {
		// The keys are copied first because Unregister removes entries, and removing entries while
		// enumerating the dictionary itself would throw.
		List<GameObject> tempKeyList = new List<GameObject>(alertList.Keys);
		foreach(GameObject key in tempKeyList) {
			Unregister(key);
		}
		alertList.Clear();
	}
}
