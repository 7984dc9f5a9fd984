/*
 * Weapon contract exposing a damaged-effect state and two attack actions.
 */
namespace Jalvabex.Quest.Weapon
{
  public interface IWeapon
  {
    string DamagedEffectState { get; }
    void AttackCard(QuestCard opp, float bias);
    void DamageCharacter();
  }
}
