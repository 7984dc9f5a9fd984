namespace JALVABEX.Quest.Weapon
{
	/// <summary>
	/// 武器インターフェース.
	/// </summary>
	public interface IWeapon
	{
		/// <summary>
		/// 被弾時のエフェクトのアニメーションパラメータ.
		/// </summary>
		string DamagedEffectState { get; }
	
		/// <summary>
		/// 攻撃処理.
		/// </summary>
		void AttackCard(QuestCard opp , float bias);
	
		/// <summary>
		/// ダメージ処理.
		/// </summary>
		void DamageCharacter();
	}
}
