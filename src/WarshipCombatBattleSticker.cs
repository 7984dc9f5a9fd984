/*
 * Each LateUpdate, makes this object follow a target by copying a scaled share of the target's
 * world position and rotation into its own local position and rotation. Each axis has its own
 * enable flag and ratio. A disabled axis keeps its current local value, so axes can be followed
 * independently. Running in LateUpdate means the target has already moved during Update that
 * frame.
 */
using UnityEngine;

/// <summary>
/// オブジェクトの子供にこのクラスをセットすることで、親オブジェクトに追従させることが出来る
/// </summary>
public class WarshipCombatBattleSticker : MonoBehaviour
{
    [Tooltip("追従するオブジェクト")]
    public Transform target;


    [Header("座標")]
    public Vector3 Offset;

    [Tooltip("x軸方向の追従フラグ true:有効, false:無効")]
    public bool isPosition_X_Valid;
    [Tooltip("y軸方向の追従フラグ true:有効, false:無効")]
    public bool isPosition_Y_Valid;
    [Tooltip("z軸方向の追従フラグ true:有効, false:無効")]
    public bool isPosition_Z_Valid;

    [Tooltip("x軸方向の追従割合")]
    public float PositionRatioXAxis;
    [Tooltip("y軸方向の追従割合")]
    public float PositionRatioYAxis;
    [Tooltip("z軸方向の追従割合")]
    public float PositionRatioZAxis;

    [Header("回転")]
    [Tooltip("x軸周りの回転の追従フラグ true:有効, false:無効")]
    public bool isRotationXAxisValid;
    [Tooltip("z軸周りの回転の追従フラグ true:有効, false:無効")]
    public bool isRotationYAxisValid;
    [Tooltip("z軸周りの回転の追従フラグ true:有効, false:無効")]
    public bool isRotationZAxisValid;

    [Tooltip("x軸周りの回転割合")]
    public float RotationRatioXAxis;
	[Tooltip("y軸周りの回転割合")]
	public float RotationRatioYAxis;
	[Tooltip("z軸周りの回転割合")]
    public float RotationRatioZAxis;


	void LateUpdate()
    {
		if (target == null)
		{
			return;
		}

		// Offset is added in world space before scaling. Example: target x 10, Offset x 2, ratio
		// 0.5 gives local x 6.
		Vector3 targetPosition = target.position + Offset;

        // A ratio of 0 pins an enabled axis to 0 rather than leaving it alone; turning off the
        // flag is what keeps the current value.
        float positionX = isPosition_X_Valid ? targetPosition.x * PositionRatioXAxis : transform.localPosition.x;
        float positionY = isPosition_Y_Valid ? targetPosition.y * PositionRatioYAxis : transform.localPosition.y;
        float positionZ = isPosition_Z_Valid ? targetPosition.z * PositionRatioZAxis : transform.localPosition.z;

        transform.localPosition = new Vector3(positionX, positionY, positionZ);

        // Euler angles come back in the range 0 to 360, so they are mapped to -180 to 180 before scaling.
        // For example, 359° is read as -1°, and a ratio of 0.5 gives -0.5°.
        Vector3 targetRotation = target.rotation.eulerAngles;
        targetRotation = new Vector3(Mathf.DeltaAngle(0f, targetRotation.x), Mathf.DeltaAngle(0f, targetRotation.y), Mathf.DeltaAngle(0f, targetRotation.z));

        // Disabled axes reuse this object's current local Euler angle, so they hold whatever
        // orientation they already had.
        float rotationX = isRotationXAxisValid ? targetRotation.x * RotationRatioXAxis : transform.localRotation.eulerAngles.x;
        float rotationY = isRotationYAxisValid ? targetRotation.y * RotationRatioYAxis : transform.localRotation.eulerAngles.y;
        float rotationZ = isRotationZAxisValid ? targetRotation.z * RotationRatioZAxis : transform.localRotation.eulerAngles.z;

        transform.localRotation = Quaternion.Euler(rotationX, rotationY, rotationZ);


    }
}
