/*
 * Places a grid of bomb transforms on the stage's anchor grid when activated and deactivates
 * itself after a set lifetime. Awake caches children named by line index, then row index. Activate
 * stores the owner and repositions the bombs only when the owner differs from the last one,
 * mirroring them for a non-player owner.
 */
namespace JALVABEX.Quest.Weapon
{
using JALVABEX.Quest;
using UnityEngine;

/// <summary>
/// 車両爆弾ミサイルシェル
/// </summary>
public class WeaponVehicleBombMissileShell : WeaponVehicleBombShell
{
	[SerializeField]
	private Transform bombParent;

	[SerializeField]
	private float timeLife;

	private Transform[ , ]   transformBombs;

	private int lines;
	private int rows;
	private float defaultMissilePositionZ;

	private QuestCharacter prevOwner;

	private float elapsedTimeLife;


	// --------------------------------------------------
	// 起動

	public override void Activate(QuestCharacter owner)
	{
		// Read before base.Activate replaces Owner; setBombsPosition compares against it.
		prevOwner = Owner;

		base.Activate(owner);

		gameObject.SetActive(true);

		elapsedTimeLife = 0.0f;

		setBombsPosition();
	}

	// --------------------------------------------------
	// 各種設定

	private void initBombs()
	{
		// The bomb parent must have exactly lines children, each holding rows children named "0",
		// "1", ....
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
	// 爆弾ポジション

	private void setBombsPosition()
	{
		if( Owner == prevOwner ) return;

		for( var i = 0 ; i < lines ; i++ )
		{
			for( var j = 0 ; j < rows ; j++ )
			{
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

		lines = QuestManager.Stage.Lines;
		rows  = QuestManager.Stage.Rows;

		initBombs();

		elapsedTimeLife = 0.0f;
	}

	private void Update()
	{
		if( !IsActivate ) return;

		// Checked before this frame's delta is added, so the delegate gets the shell on the first
		// frame whose accumulated time has reached timeLife.
		if( elapsedTimeLife >= timeLife )
		{
			IsActivate = false;

			Deactivate( this );
		}

		elapsedTimeLife += Time.deltaTime;
	}
}
}
