//****************************************
// バトルで使用するビルボード計算クラス
// オブジェクトとカメラの座標を参照して回転させる
//****************************************
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns registered transforms to the camera's rotation, and destroys effect objects once their
/// animation has played through.
/// </summary>
public class BattleBillboard : MonoBehaviour
{
	public Transform targetCam;

	private List<Transform> targetList = new List<Transform> ();
	private List<Transform> rotateTargetList = new List<Transform>();
	private List<Transform> effectList = new List<Transform> ();
	private readonly float limitRatio = 1.4f;
	private readonly float limitDistance = 20.0f;

	/// <summary>
	/// A quaternion's x lies in [-1, 1], so 999 and -1 never match it, and the next Update
	/// reapplies the rotation.
	/// </summary>
	private float prevRotX = 999.0f;    // 回転させる値を変更＆判定されたら更新をしない


	/// <summary>
	/// 初期化
	/// </summary>
	public void Initailize()
	{
		Transform background = GameObject.Find( "Main Camera/Background" ).transform;
		targetList.Add( background );
		// For a 1920x1080 screen the ratio is 0.5625, so f is 0.8375 and z moves back by 16.75;
		// ratios of 1.4 or more leave z as it is. Note that x and y are reset to 0 either way.
		float ratio = (float)Screen.height / (float)Screen.width;
		if( limitRatio > ratio ){
			float f = limitRatio - ratio;
			background.localPosition = new Vector3( 0.0f, 0.0f, background.localPosition.z - f * limitDistance );
		}
	}

	/// <summary>
	/// 追加
	/// </summary>
	/// <param name="t">T.</param>
	public void Add( Transform t )
	{
		targetList.Add( t );
		prevRotX = -1.0f;
	}
	/// <summary>
	/// 追加：反転させる
	/// </summary>
	/// <param name="t">T.</param>
	public void AddRotate( Transform t )
	{
		rotateTargetList.Add( t );
		prevRotX = -1.0f;
	}
	/// <summary>
	/// エフェクト
	/// </summary>
	/// <param name="t">T.</param>
	public void AddEffect( Transform t )
	{
		effectList.Add( t );
	}

	/// <summary>
	/// Update
	/// </summary>
	void Update()
	{
		Quaternion rot = targetCam.rotation;
		// Only a change in the x component of the camera's local rotation triggers reapplying the
		// rotation to the static lists.
		if( prevRotX != targetCam.localRotation.x )
		{
			prevRotX = targetCam.localRotation.x;
			foreach( Transform t in targetList )
			{
				t.rotation = rot;
			}
			foreach( Transform t in rotateTargetList )
			{
				t.rotation = rot;
				// A half-turn about the local y axis, so these objects face the opposite way.
				t.Rotate( 0.0f, 180.0f, 0.0f );
			}
		}

		if( 0 == effectList.Count ){
			return;
		}
		List<Transform> removeList = new List<Transform>();
		foreach( Transform t in effectList ){
			// Effects take the camera rotation every frame, whether or not the camera moved.
			t.rotation = rot;

			Animator animator = t.GetComponent<Animator>();
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
			// A normalizedTime above 1 means layer 0's current state has played past one full
			// cycle; each effect must carry an Animator.
			if( 1.0f < info.normalizedTime ){
				removeList.Add( t );
			}
		}
		// Removal happens after the loop, since changing the list during foreach throws.
		foreach( Transform t in removeList )
		{
			effectList.Remove( t );
			Destroy( t.gameObject );
		}
	}
}
