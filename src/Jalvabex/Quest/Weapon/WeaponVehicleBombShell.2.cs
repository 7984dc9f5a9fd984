/*
 * Base for timed vehicle-bomb shells. It loads each shell from a prefab named after its type,
 * tracks the owner and active flag, and reaches a deactivate handler through a static delegate
 * shared by every subclass.
 */
namespace JALVABEX.Quest.Weapon
{
using JALVABEX.Quest;
using System;
using UnityEngine;

/// <summary>
/// 車両爆弾シェル
/// </summary>
public class WeaponVehicleBombShell : MonoBehaviour
{
	private const string RESOURCE_PATH = "Prefab/Quest/Weapon/";

	// --------------------------------------------------
	// デリゲート

	protected static Action<WeaponVehicleBombShell> Deactivate;

	// --------------------------------------------------
	// プロパティ

	protected bool IsActivate;

	// --------------------------------------------------
	// フィールド

	protected QuestCharacter Owner;

	protected string DamagedEffectState = "SaberHit";

	// --------------------------------------------------
	// 生成

	public static WeaponVehicleBombShell Create(WeaponManager mgr, Type type)
	{
		if( mgr == null ) return null;

		// A null type, or one not derived from this class, returns null.
		if( !typeof( WeaponVehicleBombShell ).IsAssignableFrom( type ) ) return null;

		// Every "Weapon" in the type name is removed: WeaponVehicleBombLaserShell loads
		// Prefab/Quest/Weapon/VehicleBombLaserShell.
		var path = RESOURCE_PATH + type.Name.Replace( "Weapon" , string.Empty );
		
		var resource = Resources.Load<GameObject>( path );

		if( resource == null ) return null;

		var go = Instantiate( resource ) as GameObject;

		if( go == null ) return null;
		
		return go.GetComponent( type ) as WeaponVehicleBombShell;
	}

	// --------------------------------------------------
	// 各種設定

	public static void SetDelegates(WeaponManager mgr, Action<WeaponVehicleBombShell> deactivateDelegate)
	{
		// The manager argument is only checked for null.
		if( mgr == null ) return;

		Deactivate = deactivateDelegate;
	}

	// --------------------------------------------------
	// 起動

	public virtual void Activate(QuestCharacter owner)
	{
		IsActivate = true;

		Owner = owner;
	}

	// --------------------------------------------------
	// アクセサ

	public string GetDamagedEffectState(WeaponManager mgr)
	{
		if( mgr == null ) return string.Empty;

		return DamagedEffectState;
	}

	// --------------------------------------------------
	// Unity 組み込み

	protected void Awake()
	{
		IsActivate = false;
	}
}
}
