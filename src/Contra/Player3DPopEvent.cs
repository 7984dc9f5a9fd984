/*
 * Player spawn event whose prefab name, set after base.Awake runs, is Player3D.
 */
using UnityEngine;

namespace Contra
{
	/// <summary>
	/// UnitEvent派生クラス：キャラクターポップ(3D専用)
	/// </summary>
	public class Player3DPopEvent : PlayerPopEvent
	{
		protected override void Awake()
		{
			base.Awake();
			m_playerPrefabName = "Player3D";
		}
	}
}
