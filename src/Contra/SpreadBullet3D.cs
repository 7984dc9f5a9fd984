/*
 * Fires the same fan in a 3D view. The shooter and target are put into the area's normalized 3D
 * space, the aim direction is turned about the y axis once per shot, and each resulting point is
 * mapped back to area coordinates and aimed with the base Sniping.
 */
using UnityEngine;

namespace Contra{
	public class SpreadBullet3D : NormalBullet3D {

		[System.Serializable]
		public class SpreadStatus{
			public float wayAngle = 20f;
			public int wayNum = 3;
		}

		[SerializeField]
		private SpreadStatus m_spreadStatus = new SpreadStatus();

		public SpreadBullet3D(){}

		public override void Sniping(Vector3 pos){

			//==================================================================
			// 2D座標を3D座標に変換
			//==================================================================
			Vector3 enemyPos = transform.position;
			Vector3 targetPos = pos;

			Info3D info3d = GetInfo3D();
			Area area = info3d.GetTargetArea();
			Rect rect = area.GetAreaRect();
			Vector3 start = info3d.GetPosition(enemyPos);
			// x and y become fractions of the area rect, so a target at the rect's centre gives
			// 0.5, 0.5; z comes from the area.
			Vector3 target = new Vector3((targetPos.x-rect.xMin)/rect.size.x, (targetPos.y-rect.yMin)/rect.size.y, area.GetPositionZ());

			// 自分自身と標的のスクリーン上の距離から、
			// 銃を撃つ方向を求める
			float distance = info3d.GetTargetDistance(enemyPos, targetPos);
			Vector3 dir = (target-start).normalized;

			float wayAngle = m_spreadStatus.wayAngle;
			int wayNum = m_spreadStatus.wayNum;
			// With the defaults 20 and 3, the step is 10 and the turns are 10, 0 and -10 degrees.
			float deviationAngle = wayAngle/(wayNum-1);
			float baseAngle = wayAngle/2;

			for(int i=0; i<wayNum; ++i){

				SpreadBullet3D bullet = this;
				if(0 < i ){
					// 自分自身に発射したので、他の弾の生成
					bullet = (SpreadBullet3D)SpreadBullet3D.CreateBullet(GetOwner(), ContraType.BULLET_TYPE.PLAYER_SPREAD_3D, transform.position, m_weaponPow);
				}
				// ヒットエフェクト無効フラグを設定
				bullet.SetNoHitEffectEnable(m_noHitEffectEnable);

				// 単発の射撃
				float angle = baseAngle - deviationAngle*i;
				Vector3 deviation = Quaternion.AngleAxis(angle, Vector3.up)*dir;

				Vector3 v = start+deviation * distance;
				// The height is overwritten with the target's normalized y, so the shots differ
				// only in x and z.
				v.Set(v.x, target.y, v.z);

				// Undoes the normalization of x and y; z is dropped.
				Vector2 pos_2 = new Vector2(rect.xMin+v.x*rect.size.x, rect.yMin+v.y*rect.size.y);

				// 2Dの従来の処理
				bullet.SnipingSingle(pos_2);
			}

			// 射撃音のみ再生する
			SoundEngine sndEng = ContraGameEngine.GetInstance().GetSoundEngine();
			sndEng.Play(m_soundData.fire, 0f, -1);
		}

		/// <summary>
		/// Bypasses the spread override so one bullet aims alone.
		/// </summary>
		public void SnipingSingle(Vector3 pos){
			base.Sniping(pos);
		}
	}

}
