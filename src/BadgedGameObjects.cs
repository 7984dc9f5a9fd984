/*
 * Serializable pair of Inspector-assigned GameObjects, one for the inbox and one for goals.
 */
using UnityEngine;

[System.Serializable]
public class BadgedGameObjects {

	[Tooltip("インボックス")]
	public GameObject GameObjectInbox;
	[Tooltip("ゴールズ")]
	public GameObject GameObjectGoals;

}
