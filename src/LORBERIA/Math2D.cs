/*
 * Static helpers for 2D vector and angle work in degrees: degree results come from Atan2 and are
 * folded by two range functions, one for [0, 360) and one built on it for (-180, 180], and
 * rotation angles are built from these. A few extension methods cover float comparison, safe
 * normalising and a centre-shrunk rectangle hit test.
 */
using UnityEngine;

namespace LORBERIA
{
	// 2D計算のユーティリティ
	// A_ で始まる定数は度、R_ で始まる定数はラジアン.
	public static class Math2D
	{
		public const float A_PI = 180.0f;				// π (度)
		public const float A_PI_2 = 360.0f;				// 2π (度)
		public const float R_PI_H = Mathf.PI * 0.5f;	// π/2 (ラジアン)
		public const float R_PI_2 = Mathf.PI * 2.0f;	// 2π (ラジアン)

		// 浮動小数の比較
		public static bool IsFlaotEqual(this float a, float b, float epsilon = float.Epsilon)
		{
			// With the default epsilon, this is close to exact equality; pass a larger epsilon for
			// tolerant comparison.
			return Mathf.Abs(a - b) <= epsilon;
		}

		// 正規化したベクトル (長さ0なら0ベクトル)
		public static Vector3 Normalized(this Vector3 vec)
		{
			float length = vec.magnitude;
			// A zero-length vector returns zero rather than dividing by zero.
			if (length <= Mathf.Epsilon)
			{
				return Vector3.zero;
			}
			return vec / length;
		}

		// origin から target への正規化したベクトル
		public static Vector3 Normalized(Vector3 target, Vector3 origin)
		{
			return Normalized(target - origin);
		}

		// ベクトルの長さ
		public static float Magnitude(Vector3 vec)
		{
			return vec.magnitude;
		}

		// 2点間の距離
		public static float Magnitude(Vector3 a, Vector3 b)
		{
			return (a - b).magnitude;
		}

		// ベクトルの角度 (度、X軸から反時計回り、-180 ～ 180)
		public static float GetAngle(Vector3 vec)
		{
			return Mathf.Atan2(vec.y, vec.x) * Mathf.Rad2Deg;
		}

		// 角度 (度) の向きの単位ベクトル
		public static Vector3 GetVectorAngle(float angle)
		{
			float rad = angle * Mathf.Deg2Rad;
			return new Vector3(Mathf.Cos(rad), Mathf.Sin(rad), 0.0f);
		}

		// from から to への回転角度 (度、反時計回りが正、-180 ～ 180)
		public static float GetRotateAngle(Vector3 from, Vector3 to)
		{
			// Example: from at 170 and to at -170 gives -340, which folds to 20, a short
			// counterclockwise turn.
			return ConvertAngleRangePI(GetAngle(to) - GetAngle(from));
		}

		// 角度 (度) を -180 ～ 180 に収める
		public static float ConvertAngleRangePI(float angle)
		{
			angle = ConvertAngleRangePI2(angle);
			// The test is strict, so 180 stays 180 and the result range is (-180, 180].
			if (A_PI < angle)
			{
				angle -= A_PI_2;
			}
			return angle;
		}

		// 角度 (度) を 0 ～ 360 未満に収める
		public static float ConvertAngleRangePI2(float angle)
		{
			// The remainder keeps the sign of the angle, so -90 stays -90 and is then moved to
			// 270.
			angle %= A_PI_2;
			if (angle < 0.0f)
			{
				angle += A_PI_2;
			}
			return angle;
		}

		// 中心から ratio の割合に縮めた矩形の中に点があるか
		public static bool IsRectInPoint(this Rect rect, Vector3 point, Vector2 ratio)
		{
			// Example: width 100 with ratio.x 0.5 gives halfW 25, an accepted band 50 wide around
			// the centre. The bounds are inclusive and z is ignored.
			float halfW = rect.width * ratio.x * 0.5f;
			float halfH = rect.height * ratio.y * 0.5f;
			Vector2 center = rect.center;
			return (center.x - halfW <= point.x) && (point.x <= center.x + halfW)
				&& (center.y - halfH <= point.y) && (point.y <= center.y + halfH);
		}
	}
}
