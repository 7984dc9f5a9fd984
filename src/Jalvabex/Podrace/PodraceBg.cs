/*
 * Scrolls the background ground and wall layers left and snaps each back to the origin past a
 * fixed x. Two fade components find a wall by name in Start. They reset their colour whenever that
 * wall's x is exactly 0, which the snap-back sets, and then step the alpha every frame.
 */
using UnityEngine;

namespace Jalvabex.Podrace
{
	public class PodraceBgGround : MonoBehaviour
	{
		public float speed = -100.0f;

		void Update ()
		{
			// Speed is in units per second; at -100 and 60 fps each frame moves about 1.67 units,
			// so -38 is passed after about 23 frames.
			this.transform.position += new Vector3 (speed, 0.0f, 0.0f) * Time.deltaTime;

			//　座標が一定の距離に行くと戻る処理（必ず2枚の画像座標は一定にしないといけない）
			if (this.transform.position.x <= -38f) {
				this.transform.position = new Vector3 (0.0f, 0.0f, 0.0f);
			}
		}
	}

	public class PodraceBgWall : MonoBehaviour
	{
		public float speed = -100.0f;

		void Update ()
		{
			this.transform.position += new Vector3 (speed, 0.0f, 0.0f) * Time.deltaTime;

			//　座標が一定の距離に行くと戻る処理（必ず2枚の画像座標は一定にしないといけない）
			if (this.transform.position.x <= -40.0f) {
				this.transform.position = new Vector3 (0.0f, 0.0f, 0.0f);
			}
		}
	}


	public class PodraceBgWallAlpha : MonoBehaviour
	{
		GameObject refObj;
		/// <summary>
		/// Added every frame, so alpha goes from 0 to 1 in 200 frames, whatever the frame rate.
		/// </summary>
		Color alpha = new Color(0.0f, 0.0f, 0.0f, 0.005f);

		void Start ()
		{
			refObj = GameObject.Find ("Wall0");

			// 透明度の初期化
			this.GetComponent<Renderer> ().material.color = new Color (122, 273, 200, 0);
		}

		void Update ()
		{
			var wall0 = refObj.GetComponent<PodraceBgWall>();
			var renderer = this.GetComponent<Renderer> ();

			// An exact 0 only happens right after PodraceBgWall snaps back.
			if( wall0.transform.position.x == 0 )
			{
				renderer.material.color = new Color (122, 273, 200, 0);
			}

			renderer.material.color += alpha ;

		}

	}


	public class PodraceBgWallAlphaFade : MonoBehaviour
	{
		GameObject refObj;
		Color alpha = new Color(0.0f, 0.0f, 0.0f, 0.005f);
		void Start ()
		{
			refObj = GameObject.Find ("Wall5");

			// 透明度の初期化
			this.GetComponent<Renderer> ().material.color = new Color (122, 273, 200, 1);
		}

		void Update ()
		{
			var wall5 = refObj.GetComponent<PodraceBgWall>();

			if( wall5.transform.position.x == 0 )
			{
				this.GetComponent<Renderer> ().material.color = new Color (122, 273, 200, 1);
			}

			// The mirror of PodraceBgWallAlpha: alpha drops by 0.005 each frame from the reset
			// value.
			this.GetComponent<Renderer> ().material.color -= alpha ;
		}

	}

}
