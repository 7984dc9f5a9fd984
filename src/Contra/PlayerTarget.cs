/*
 * Drives an aiming sight that circles the player's bullet fire point at a fixed distance and turns
 * toward enemies. Start finds the player and destroys this object when there is none. Otherwise it
 * parents the sight to the player and places it straight ahead. Each Update picks a target
 * direction, either the player's facing or the snapped direction to the best enemy, and turns the
 * sight toward it by at most TARGET_SPEED per call. m_targetPosition and m_targetAngle hold the
 * sight's last computed position and angle for GetDirection and GetTargetAngle. SetPriorityVector
 * lets callers bias which enemy is picked.
 */
using UnityEngine;
using LORBERIA;
using System.Collections.Generic;

namespace Contra {
	//*************************************************************
	//	CLASS : PlayerTarget
	//=============================================================
	//	プレイヤーターゲット
	//*************************************************************
	public class PlayerTarget : Gimick
	{
		//-----------------------------------------------
		//	member variable
		//-----------------------------------------------
		#region MEMBER_VARIABLE_LIST

		// データ-----
		
		private	const	float	TARGET_SPEED			= 4.0f;
		/// <summary>
		/// Radius of the circle the sight moves on around the core position.
		/// </summary>
		private const float		TARGET_DROW_DISTANCE	= 1.0f;												// ターゲットから視界の中央の距離
		private const float		TARGET_ACTIVE_DISTANCE_MIN	= 1.0f;											// ターゲットのアクティブになる最低距離
		/// <summary>
		/// Enemy directions are rounded to the nearest of this many equal sectors. With a sector
		/// width w, an angle of 1.4w gives 1.4 + 0.5 = 1.9, which truncates to sector 1; an angle
		/// of 1.6w gives 2.1, which truncates to sector 2.
		/// </summary>
		private const int		TARGET_DIVIDE_ANGLE_NUM	= 36;												// 円を分割する数
		/// <summary>
		/// Half-width of the cone around the facing in which enemies count: nine and a half sector
		/// widths on each side of coreDirection.
		/// </summary>
		private readonly float	TARGET_ANGLE_LIMIT		= 9.0f * ( Math2D.A_PI_2 / TARGET_DIVIDE_ANGLE_NUM ) + Math2D.A_PI_2 / TARGET_DIVIDE_ANGLE_NUM / 2.0f;
																											// 範囲内になるターゲットの限界角度

		private	Vector3 		m_targetPosition	= Vector3.right;	// ターゲットの位置
		private float			m_targetAngle		= 0.0f;				// ターゲットの角度
	
		/// <summary>
		/// A zero vector here, or a non-positive range below, turns the priority bias off.
		/// </summary>
		private Vector3			m_priorityVector		= Vector3.zero;	// 優先ベクトル
		/// <summary>
		/// Compared against Vector3.Angle, so it is in degrees.
		/// </summary>
		private float			m_priorityAngleRange	= 0.0f;			// 優先ベクトルの角度範囲
	
		private	Player			m_player	= null;
		
		#endregion // MEMBER_VARIABLE_LIST

		
		//-----------------------------------------------------
		//	member function
		//-----------------------------------------------------
		#region MEMBER_METHOD_LIST

		//-----------------------------------------------------
		// 初期化処理
		//-----------------------------------------------------
		void Start()
		{
			CommonWork	commonWork	= ContraGameEngine.GetCommonWork();
			
			m_player	= commonWork.Player;
			if( m_player == null ) {
				Destroy( this.gameObject );
				return;
			}
			
			Player.StatusData	playerStatus	= m_player.GetPlayerStatus();

			// 自機の位置と向き
			var	position	= m_player.transform.position;
			if( playerStatus.bulletFirePoint != null ) {	// 最初から下向きにならないように
				position	= playerStatus.bulletFirePoint.transform.position	;
			}

			// プレイヤーを親にする
			gameObject.transform.parent	= m_player.gameObject.transform;
			// ターゲットの移動
			MoveTargetSight( position, m_player.GetCharacterDir() );
			
			InitializeFinished();
	    }

		//----------------------------
		// アップデート
		//----------------------------
		protected override void Update()
		{
			base.Update();

			var		playerStatus		= m_player.GetPlayerStatus();
			// Falls back to the unit origin when no fire point is set, as in Start.
			Vector3	corePosition		= m_player.transform.position;
			if( playerStatus.bulletFirePoint != null ) {
				corePosition	= playerStatus.bulletFirePoint.transform.position;
			}
			// The player's facing, which is also the aim when no enemy qualifies.
			Vector3	coreDirection	= m_player.GetCharacterDir();

			// TARGET_SPEED is applied once per call and is not scaled by frame time, so the turn
			// rate follows the frame rate.
			UpdateTargetSight( corePosition, coreDirection, TARGET_SPEED );
		}

		//------------------------------
		// ターゲットの方向を取得する
		//------------------------------
		public	Vector3	GetDirection( Vector3 corePosition )
		{
			// 自機-ターゲット
			Vector3	direction	= m_targetPosition - corePosition;
			
			// Z成分を除外
			direction.Set( direction.x, direction.y, 0.0f );
			
			// 返す
			return	Math2D.Normalized( direction );
		}

		//-------------------------
		// ターゲットの角度を返す
		//-------------------------
		public	float	GetTargetAngle()
		{
			return	m_targetAngle;
		}
	
		/// <summary>
		/// 優先ベクトル設定
		/// </summary>
		public	void	SetPriorityVector( Vector3 vec, float angleRange )
		{
			// A range of zero or less disables the bias; see IsPriorityAngle.
			m_priorityVector		= vec;			// 優先ベクトル
			m_priorityAngleRange	= angleRange;	// 優先ベクトルの角度範囲[Degree]
		}
		
		//---------------------------
		// ターゲットを先に移動させる
		//---------------------------
		public	void	MoveTargetSight( Vector3 corePosition, Vector3 targetDirection )
		{
			// ターゲットの画面位置を移動
			m_targetPosition	= Math2D.Normalized( targetDirection ) * TARGET_DROW_DISTANCE + corePosition;
			// Unlike UpdateTargetSight, this jumps to the new place at once, with no turning step.
			m_targetAngle		= Math2D.ConvertAngleRangePI2( Math2D.GetAngle(targetDirection) );

			// 自身の位置
			gameObject.transform.position = m_targetPosition;
		}

		//-----------------------------
		// ターゲットをリセットさせる
		//-----------------------------
		public	void	ResetTargetSight()
		{
			var		playerStatus		= m_player.GetPlayerStatus();
			
			// Expects bulletFirePoint to be set, unlike Start and Update, which fall back to the
			// player's position.
			Vector3	corePosition	= playerStatus.bulletFirePoint.transform.position;
			Vector3	targetDirection	= Vector3.right;
			// プレイヤーのキャラクターに応じて角度を変変える
			if( m_player.GetCharacterDir().x < 0 ) {
				targetDirection	= Vector3.left;
			} else {
				targetDirection	= Vector3.right;
			}

			// ターゲットの移動
			MoveTargetSight( corePosition, targetDirection );
		}
		
		//----------------------------
		// ターゲットの移動
		//----------------------------
		private void UpdateTargetSight( Vector3 corePosition, Vector3 coreDirection, float angleSpeed=360.0f )
		{
			// ターゲットまでの移動方向
			Vector3	targetDir		= GetTargetDir( corePosition, coreDirection );

			// 現在の移動方向
			Vector3	currentDir		= Math2D.Normalized( gameObject.transform.position, corePosition ) * TARGET_DROW_DISTANCE;
			// The turn starts from the sight's current direction, rescaled to
			// TARGET_DROW_DISTANCE. Example with a speed of 4: if 10 remain to turn, the sight
			// turns 4 this call; once only 3 remain, it lands exactly on the target direction.
			m_targetPosition	= currentDir + corePosition;

			// ターゲットまでの移動角度
			float	rotateAngle	= Math2D.GetRotateAngle(currentDir, targetDir);

			// 今フレームの回転角度
			float	nextRotateAngle	= 	rotateAngle > 0.0f ? angleSpeed : -angleSpeed;

			// ターゲット角度に行くための移動角度が今フレームで超えられない場合
			if( Mathf.Abs( rotateAngle ) < Mathf.Abs( nextRotateAngle ) ) {
				// 対象に移動して終了
				m_targetPosition			= corePosition + targetDir.normalized * TARGET_DROW_DISTANCE;
				// The snap writes the new position to both m_targetPosition and the transform.
				gameObject.transform.position	= m_targetPosition;
				return;
			}

			// 現在の角度
			float 	currentAngle	= Math2D.GetRotateAngle( Vector3.right, currentDir );
			// 回転
			Quaternion 	rot 	= Quaternion.AngleAxis( nextRotateAngle + currentAngle, Vector3.forward );

			// ターゲットの画面位置を移動
			gameObject.transform.position = rot * Vector3.right + corePosition;
			// ターゲットの角度を更新
			m_targetAngle		= Math2D.ConvertAngleRangePI2( Math2D.GetAngle(GetDirection(corePosition)) );
		}

		//----------------------------
		// ターゲットの方向を取得する
		//----------------------------
		private Vector3	GetTargetDir( Vector3 corePosition, Vector3 coreDirection )
		{
			// ターゲットになる敵を取得
			Enemy 	enemy		= GetTargetEnemy( corePosition, coreDirection );
			
			// ターゲットがいない場合前方を返す
			if( enemy == null ){
				// With no enemy the aim is the facing itself, and m_targetAngle is set to the
				// facing's angle here.
				m_targetAngle	= Math2D.ConvertAngleRangePI2( Math2D.GetAngle(coreDirection) );
				return	coreDirection * TARGET_DROW_DISTANCE;
			}

			// ターゲットへの方向
			Vector3	tagetDirection	= Math2D.Normalized( enemy.GetAttackTargetPoint(), corePosition );
			// ターゲットへの方向の角度（正規化）
			float	targetAngle		= Math2D.ConvertAngleRangePI2( Math2D.GetAngle(tagetDirection) );

			// 分割した1つ分の角度
			float	targetOneAngle	= Math2D.A_PI_2 / TARGET_DIVIDE_ANGLE_NUM;
			// 分割番号へ変換
			int		targetValue		= (int)( ( targetAngle + targetOneAngle / 2.0f ) / targetOneAngle );
			// 分割番号からターゲットの角度を求める
			float	nextTargetAngle	= targetOneAngle * targetValue;

			// ベクトルに変換
			return (Vector3)( Math2D.GetVectorAngle( nextTargetAngle ) * TARGET_DROW_DISTANCE );
		}

		//-------------------------
		// 優先角度か
		//-------------------------
		private bool	IsPriorityAngle()
		{
			// The bias applies only with both a positive range and a non-zero vector.
			if( m_priorityAngleRange <= 0.0f || m_priorityVector == Vector3.zero ) {
				return	false;
			}
			return	true;
		}

		//----------------------------
		// 指定したターゲット取得
		//----------------------------
		private Enemy 	GetTargetEnemy( Vector3 corePosition, Vector3 coreDirection ) {
			
			CommonWork	commonWork	= ContraGameEngine.GetCommonWork();
			
			// 敵リスト
			IList<GameUnit>		unitList 	= commonWork.UnitContainer.GetTypeList( ContraType.UNIT_TYPE.ENEMY );
			
			Enemy	targetEnemy 	= null;
			// A negative distance marks that no enemy has been chosen yet.
			float	targetDistance	= -1.0f;
			if( unitList != null ) {
				// Set once an enemy inside the priority cone is chosen; from then on only other
				// priority enemies can replace it, and the nearest of those wins.
				bool priorityTarget = false;
				foreach( Enemy enemy in unitList ) {
					if( !enemy.IsBodyEnable() || !enemy.IsTargetEnable() ) {	// ターゲッティングできない奴はダメ
						continue;
					}
					
					// カメラの範囲内か
					if( !enemy.IsInnerCamera( ContraGameEngine.GetInstance().GetGameCamera() ) ) {
						continue;
					}

					// ターゲットへの方向
					Vector3	tagetDirection	= enemy.GetAttackTargetPoint() - corePosition;
					// Z成分を除外
					tagetDirection.Set( tagetDirection.x, tagetDirection.y, 0.0f );

					// プレイヤーの向きから範囲内か
					float	cross 	= Math2D.GetRotateAngle( coreDirection, Math2D.Normalized(tagetDirection) );
					// GetRotateAngle gives a signed angle from the facing, so the cone is
					// symmetric; anything beyond TARGET_ANGLE_LIMIT on either side is skipped.
					if( (-TARGET_ANGLE_LIMIT) > cross || TARGET_ANGLE_LIMIT < cross ) {
						continue;
					}

					float	tagetMag = Math2D.Magnitude(tagetDirection);

					// ターゲット最短の敵を求める
					if( !priorityTarget ) {
						// より近い距離
						if( tagetMag < targetDistance || targetDistance < 0.0f ) {
							targetDistance 	= tagetMag;
							targetEnemy 	= enemy;
						}
					}
					// A priority enemy beats any non-priority one whatever the distance: with A at
					// distance 2 outside the cone and B at 5 inside it, B is returned in either
					// order.
					if( IsPriorityAngle() ) {
						Vector3	v1	= Math2D.Normalized( tagetDirection );
						float	angleDiff	= Vector3.Angle( m_priorityVector, v1 );
						// 優先ベクトルに近い角度
						if( angleDiff < m_priorityAngleRange ) {
							// より近い距離
							if( !priorityTarget || tagetMag < targetDistance || targetDistance < 0.0f ) {
								targetDistance 	= tagetMag;
								targetEnemy 	= enemy;
								priorityTarget	= true;
							}
						}
					}
				}
			}
			// Null when the list is missing or no enemy passes the filters.
			return	targetEnemy;
		}
		
		#endregion // MEMBER_METHOD_LIST
	}
}
