/*
 * Fires a fan of wayNum shots from one bullet: this bullet takes the first direction, and each
 * further shot is a newly created spread bullet at the same position and power with the same
 * no-hit-effect flag. The fire sound is played once, after the loop.
 */
using UnityEngine;

namespace Contra{
	public class SpreadBullet : NormalBullet {

		[System.Serializable]
		public class SpreadStatus{
			public float wayAngle = 20f;
			public int wayNum = 3;
		}

		[SerializeField]
		private SpreadStatus m_spreadStatus = new SpreadStatus();

		public SpreadBullet(){}

		public override void Fire(Vector3 vec, bool fireVisible=true){

			// 単発の射撃の回数分撃つ
			int num = m_spreadStatus.wayNum;
			// The fan spans wayAngle in equal steps starting at +wayAngle/2. With the defaults 20
			// and 3, the step is 10 and the shots turn vec by 10, 0 and -10 degrees about the z
			// axis.
			float deviationAngle = m_spreadStatus.wayAngle/(num-1);
			float baseAngle = m_spreadStatus.wayAngle/2;

			for(int i=0; i<num; ++i){

				SpreadBullet bullet = this;
				if(0 < i ){
					// 自分自身に発射したので、他の弾の生成
					bullet = (SpreadBullet)SpreadBullet.CreateBullet(GetOwner(), ContraType.BULLET_TYPE.PLAYER_SPREAD, transform.position, m_weaponPow);
				}
				// ヒットエフェクト無効フラグを設定
				bullet.SetNoHitEffectEnable(m_noHitEffectEnable);

				float angle = baseAngle - deviationAngle*i;
				Vector3 dir = Quaternion.AngleAxis(angle, Vector3.forward) * vec;

				// 一発分弾の発射
				bullet.FireSingle(dir, fireVisible); 
			}

			// 射撃音のみ再生する
			SoundEngine sndEng = ContraGameEngine.GetInstance().GetSoundEngine();
			sndEng.Play(m_soundData.fire, 0f, -1);
		}

		/// <summary>
		/// Goes straight to NormalBullet.Fire, so one shot is fired without re-entering the
		/// overridden spread Fire.
		/// </summary>
		public void FireSingle(Vector3 vec, bool fireVisible){
			base.Fire(vec, fireVisible);
		}
	}

}
