/*
 * Places a row of laser transforms and a grid of bomb transforms on the stage's anchor grid, then
 * deactivates itself after a set lifetime. Awake reads the grid size and caches children named by
 * index. Activate stores the owner through the base class and places everything. Update counts the
 * lifetime and passes the shell to the shared deactivate delegate.
 */
namespace JALVABEX.Quest.Weapon
{
using JALVABEX.Quest;
using UnityEngine;

/// <summary>
/// 車両爆弾レーザーシェル
/// </summary>
public class WeaponVehicleBombLaserShell : WeaponVehicleBombShell
{
	[SerializeField]
	private Transform laserParent;

	[SerializeField]
	private Transform bombParent;

	[SerializeField]
	private float timeLife;

	private Transform[]      transformLasers;
	private Transform[ , ]   transformBombs;

	private int lines;
	private int rows;
	private float defaultLaserPositionZ;

	private QuestCharacter prevOwner;

	private float elapsedTimeLife;


	// --------------------------------------------------
	// 起動

	public override void Activate(QuestCharacter owner)
	{
		// Captured before base.Activate overwrites Owner, so both placement methods can skip the
		// work when the same side fires again.
		prevOwner = Owner;

		base.Activate(owner);

		gameObject.SetActive(true);

		elapsedTimeLife = 0.0f;

		setLasersPosition();

		setBombsPosition();
	}

	// --------------------------------------------------
	// 各種設定

	private void initLasers()
	{
		// Expects exactly rows children named "0", "1", ...; any other count leaves the laser
		// array unset.
		if( laserParent == null || laserParent.childCount != rows ) return;

		transformLasers = new Transform[ rows ];

		defaultLaserPositionZ = laserParent.position.z;

		for( var i = 0 ; i < rows ; i++ )
		{
			transformLasers[ i ] = laserParent.FindChild( i.ToString() );
		}
	}

	private void initBombs()
	{
		if( bombParent == null || bombParent.childCount != lines ) return;
		
		transformBombs = new Transform[ lines , rows ];

		for( var i = 0 ; i < lines ; i++ )
		{
			var transform_line = bombParent.FindChild( i.ToString() );
			
			for( var j = 0 ; j < rows ; j++ )
			{
				transformBombs[ i , j ] = transform_line.FindChild( j.ToString() );
			}
		}
	}

	// --------------------------------------------------
	// レーザーポジション

	private void setLasersPosition()
	{
		if( Owner == prevOwner ) return;

		for( var i = 0 ; i < rows ; i++ )
		{
			// For a non-player owner the columns are mirrored: with rows = 3, laser 0 takes the x
			// of anchor column 2.
			transformLasers[ i ].position = new Vector3(
				( Owner == QuestManager.Player ) ? QuestManager.Stage.GetAnchorPosition( 0 , i ).x : QuestManager.Stage.GetAnchorPosition( 0 , rows - i - 1 ).x ,
				0.0f ,
				0.0f
			);
		}

		// For a non-player owner the parent's z is negated and it is turned 180 degrees about y,
		// so the lasers point the other way.
		laserParent.position = new Vector3(
			laserParent.position.x ,
			laserParent.position.y ,
			( Owner == QuestManager.Player ) ? defaultLaserPositionZ : -defaultLaserPositionZ
		);

		laserParent.eulerAngles = new Vector3(
			0.0f ,
			( Owner == QuestManager.Player ) ? 0.0f : 180.0f ,
			0.0f
		);
	}

	// --------------------------------------------------
	// 爆弾ポジション

	private void setBombsPosition()
	{
		if( Owner == prevOwner ) return;

		for( var i = 0 ; i < lines ; i++ )
		{
			for( var j = 0 ; j < rows ; j++ )
			{
				// Both indices are reversed for a non-player owner: with lines = 2 and rows = 3,
				// bomb (0, 0) sits on anchor (1, 2); each bomb keeps its own height.
				var position = ( Owner == QuestManager.Player ) ? QuestManager.Stage.GetAnchorPosition( i , j ) : QuestManager.Stage.GetAnchorPosition( lines - i - 1 , rows - j - 1 );

				transformBombs[ i , j ].position = new Vector3( position.x , transformBombs[ i , j ].position.y , position.z );
			}
		}
	}

	// --------------------------------------------------
	// Unity 組み込み

	private void Awake()
	{
		base.Awake();

		// The stage must exist before this Awake runs, because the grid size sets the size of both
		// arrays.
		lines = QuestManager.Stage.Lines;
		rows  = QuestManager.Stage.Rows;

		initLasers();
		initBombs();

		elapsedTimeLife = 0.0f;
	}

	private void Update()
	{
		if( !IsActivate ) return;

		if( elapsedTimeLife >= timeLife )
		{
			IsActivate = false;

			Deactivate( this );
		}

		elapsedTimeLife += Time.deltaTime;
	}
}
}
