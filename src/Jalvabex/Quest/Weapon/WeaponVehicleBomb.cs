using System;
using UnityEngine;

namespace Jalvabex.Quest.Weapon
{
	/// <summary>
	/// Weapon component that hands a pooled bomb shell of a configured type to the owning card's
	/// character when played. The shells themselves are driven by the static delegates set through
	/// SetDelegates.
	/// </summary>
	public class WeaponVehicleBomb : MonoBehaviour, IWeapon
	{
		#region constant
		/// <summary>リソース: WeaponVehicleBomb</summary>
		private const string RESOURCE_VEHICLE_BOMB = "Prefab/Quest/Weapon/VehicleBomb";
		#endregion

		#region static
		/// <summary> WeaponVehicleBombShellの生成関数　</summary>
		private static Func<Type, WeaponVehicleBombShell> activateBombShell;

		/// <summary> WeaponVehicleBombShellの非アクティブ化関数　</summary>
		private static Action<WeaponVehicleBombShell> deactivateBombShell;
		#endregion

		#region non-static
		/// <summary> 使用するBombShellの型　</summary>
		private Type bombShellType;

		/// <summary> このWeaponの持ち主のQuestCard　</summary>
		private QuestCard owner;
		#endregion

		/// <summary>
		/// This weapon supplies no damaged-effect state; callers always get null.
		/// </summary>
		public string DamagedEffectState
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// インスタンス生成
		/// </summary>
		/// <param name="mgr"> 自己参照 </param>
		/// <param name="owner"> このWeaponを発動させるQuestCard </param>
		/// <param name="bombShellType"> 使用するBombShellの型 </param>
		/// <returns> 生成したインスタンスのWeaponVehicleBombコンポーネント </returns>
		public static WeaponVehicleBomb Create(WeaponManager mgr, QuestCard owner, Type bombShellType)
		{
			// 引数チェック
			if (mgr == null || owner == QuestGameManager.Instance.Player || owner == QuestGameManager.Instance.Enemy || !typeof(WeaponVehicleBombShell).IsAssignableFrom(bombShellType)) return null;

			// リソースのロード
			var obj = Instantiate(Resources.Load<GameObject>(RESOURCE_VEHICLE_BOMB), Vector3.zero, Quaternion.identity) as GameObject;
			// Assumes the loaded prefab carries a WeaponVehicleBomb component.
			var comp = obj.GetComponent<WeaponVehicleBomb>();

			// メンバ変数の初期化
			comp.bombShellType = bombShellType;
			// The owner must be a card, not the player or enemy character itself; Create returns
			// null for those.
			comp.owner = owner;

			return comp;
		}

		/// <summary>
		/// 各種使用用デリゲートの登録
		/// </summary>
		/// <param name="mgr"> 自己参照 </param>
		/// <param name="activateBombShellDelegate"> WeaponVehicleBombShellのActivate化関数のデリゲート </param>
		/// <param name="deactivateBombShellDelegate"> WeaponVehicleBombShellのDeactivate化関数のデリゲート </param>
		public static void SetDelegates(WeaponManager mgr, Func<Type, WeaponVehicleBombShell> activateBombShellDelegate, Action<WeaponVehicleBombShell> deactivateBombShellDelegate)
		{
			// 引数チェック
			if (mgr == null) return;

			// Static, so every WeaponVehicleBomb shares the last registered pair. They must be set
			// before any Play call.
			WeaponVehicleBomb.activateBombShell = activateBombShellDelegate;
			WeaponVehicleBomb.deactivateBombShell = deactivateBombShellDelegate;
		}

		/// <summary>
		/// 相手QuestCardへダメージを与える処理
		/// </summary>
		/// <param name="opp"> 攻撃対象のQuestCard </param>
		/// <param name="bias"> 攻撃判定のバイアス値 </param>
		public void AttackCard(QuestCard opp, float bias)
		{
			// ステージ上に存在しないなら何もしない
			if (!opp.ExistsOnStage) return;

			// The owner card is passed so the hit can be credited to it; bias is forwarded
			// unchanged.
			opp.OnHit(owner, bias);
		}

		/// <summary>
		/// Intentionally does nothing: this weapon only damages cards, through AttackCard.
		/// </summary>
		public void DamageCharacter()
		{
			return;
		}

		/// <summary>
		/// 武器を発動する
		/// </summary>
		public void Play()
		{
			// The activate delegate supplies a shell of the stored type, so bombShellType must
			// name a WeaponVehicleBombShell subclass.
			var bombShell = activateBombShell(bombShellType);
			// The shell belongs to the card's character, which decides which side of the grid it
			// mirrors to.
			bombShell.Activate(owner.Owner);
		}
	}
}
