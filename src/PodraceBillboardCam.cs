using UnityEngine;

/// <summary>
/// ビルボード化するカメラ
/// </summary>
public class PodraceBillboardCam : MonoBehaviour
{
	/// <summary>
	/// カメラのトランスフォーム
	/// </summary>
	public Transform targetCamera;

	/// <summary>
	/// Y軸反転フラグ
	/// </summary>
	public bool isYReverse;

	/// <summary>
	/// Y軸の向きを、カメラの向きと反転させるクオータニオン
	/// </summary>
	static Quaternion	yReverseAngle = new Quaternion (0.0f, 1.0f, 0.0f, 0.0f);

	/// <summary>
	/// 更新処理
	/// </summary>
	void Update ()
	{
		// Nothing happens until a camera is assigned.
		if (targetCamera == null)
		{
			return;
		}

		if (isYReverse == false)
		{
			transform.rotation = targetCamera.rotation;
		}
		else
		{
			// The quaternion (0,1,0,0) is a 180 degree turn about Y, so the object faces the
			// camera instead of facing away.
			transform.rotation = targetCamera.rotation * yReverseAngle;
		}
	}
}
