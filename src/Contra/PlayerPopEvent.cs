/*
 * Spawns the player exactly once. Each update checks for an existing player, and when there is
 * none it loads a difficulty-specific prefab, falling back to the plain one. It instantiates the
 * prefab at this event's position and applies the configured weapon and invincibility. It then
 * destroys its own GameObject.
 */
using UnityEngine;

namespace Contra
{
    /// <summary>
    /// UnitEvent派生クラス：キャラクターポップ
    /// </summary>
	public class PlayerPopEvent : UnitEvent
	{
        // 弱設定：プレイヤー出力パラメータ
		[SerializeField]
		private InitializeParam m_initializeParam = new InitializeParam();

		/// <summary>
		/// Base prefab name; subclasses replace it in Awake.
		/// </summary>
		protected string m_playerPrefabName = "Player";

		protected override void OnEventUpdate()
		{
			if(ContraGameEngine.GetCommonWork().Player == null 
				&& ContraGameEngine.GetInstance() != null)
			{
				Player player= CreatePlayer();
				player.SetWeapon(m_initializeParam.playerWeapon, m_initializeParam.playerWeaponLevel);
				if(m_initializeParam.invinciblePlayer == true)
				{
					player.SetInvincible(true);
				}

                // キャラクター出現用のイベントは一回きり
                Destroy(this.gameObject);
			}
		}

		protected virtual Player CreatePlayer()
		{
			GameLevelFlow flow = ContraGameEngine.GetInstance().GetGameLevelFlow();
			string difficulty = flow.GetDifficulty();
			PathFactory pathFactory = new PathFactory("AssetBundle/Common");
			LORBERIA.ResourceManager rm = ContraGameEngine.GetInstance().GetResourceManager();

			// 難易度別プレイヤー
			string prefabName = this.m_playerPrefabName + "_" + difficulty;
			// With the name Player and difficulty D, Player_D is tried first, and the plain Player
			// prefab is loaded only if that returns null.
			GameObject playerPrefab = rm.Load(pathFactory.GetPath("Prefab", prefabName), null) as GameObject;
			if(playerPrefab == null)
			{
				// デフォルトプレイヤー
				playerPrefab = rm.Load(pathFactory.GetPath("Prefab", m_playerPrefabName), null) as GameObject;
			}

			// Instantiated through PrefabPool at the event's position; the returned Player
			// component receives the initial settings.
			GameObject obj = PrefabPool.Instantiate(playerPrefab, this.transform.position);
			return obj.GetComponent<Player>();
		}

        /// <summary>
        /// プレイヤー初期設定パラメータクラス
        /// </summary>
		[System.Serializable]
		private class InitializeParam
		{
            // 無敵フラグ
			public bool invinciblePlayer = false;

            // 武器
			public Player.WEAPON_TYPE playerWeapon = Player.WEAPON_TYPE.NORMAL;

            // 武器レベル
			public int playerWeaponLevel = 1;

			public ContraType.CAMERA_TYPE cameraType;
		}
	}
}
