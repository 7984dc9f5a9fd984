using System;
using UnityEngine;

namespace Jalvabex.Quest.Weapon
{
	/// <summary>
	/// Base for pooled vehicle-bomb shells. A subclass's prefab is loaded by its type name with
	/// "Weapon" removed.
	/// </summary>
	public class WeaponVehicleBombShell : MonoBehaviour
	{
		#region constant
		/// <summary> リソースのパス </summary>
		private const string RESOURCE_PATH = "Prefab/Quest/Weapon/";
		#endregion

		#region static
		/// <summary> 非アクティブ化処理 </summary>
		protected static Action<WeaponVehicleBombShell> Deactivate;
		#endregion

		/// <summary> アクティブな状態にあるかどうか </summary>
		protected bool IsActivate;

		/// <summary> ボムの持ち主 </summary>
		protected QuestCharacter Owner;

		/// <summary> ダメージを受けた時のエフェクトの名前 </summary>
		protected string DamagedEffectState = "SaberHit";

		/// <summary>
		/// インスタンス生成
		/// </summary>
		/// <param name="mgr"> 自己参照 </param>
		/// <param name="type"> 生成するインスタンスの型 </param>
		/// <returns> 生成したインスタンス </returns>
		public static WeaponVehicleBombShell Create(WeaponManager mgr, Type type)
		{
			// 引数チェック
			if (mgr == null || !typeof(WeaponVehicleBombShell).IsAssignableFrom(type)) return null;

			// リソースのロード
			var res = Resources.Load<GameObject>(RESOURCE_PATH + type.Name.Replace("Weapon", string.Empty));
			// A null result means no prefab matches the derived name under RESOURCE_PATH.
			if (res == null) return null;

			// インスタンスの生成
			var obj = Instantiate(res);
			if (obj == null) return null;

			// 生成物を返す
			return obj.GetComponent(type) as WeaponVehicleBombShell;
		}

		/// <summary>
		/// 各種使用用デリゲートの登録
		/// </summary>
		/// <param name="mgr"> 自己参照 </param>
		/// <param name="deactivateDelegate"> 非アクティブ化処理 </param>
		public static void SetDelegates(WeaponManager mgr, Action<WeaponVehicleBombShell> deactivateDelegate)
		{
			// 引数チェック
			if (mgr == null) return;

			// Shared by all shells; subclasses call it to return themselves to the pool.
			WeaponVehicleBombShell.Deactivate = deactivateDelegate;
		}

		/// <summary>
		/// アクティブ化処理
		/// </summary>
		/// <param name="owner"> ボムの持ち主 </param>
		public virtual void Activate(QuestCharacter owner)
		{
			// Marks the shell as active so the subclass Update starts counting its lifetime.
			this.IsActivate = true;
			this.Owner = owner;
		}

		/// <summary>
		/// ダメージを受けた時のエフェクトの名前
		/// </summary>
		/// <param name="mgr"> 自己参照 </param>
		/// <returns> ダメージを受けた時のエフェクトの名前 </returns>
		public string GetDamagedEffectState(WeaponManager mgr)
		{
			// 引数チェック
			if (mgr == null) return string.Empty;

			return this.DamagedEffectState;
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		protected void Awake()
		{
			// New instances start inactive until Activate is called.
			this.IsActivate = false;
		}
	}
}
