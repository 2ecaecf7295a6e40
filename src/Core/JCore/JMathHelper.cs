using UnityEngine;

namespace JCore
{
	/// <summary>
	/// Math helpers shared by the battle logic: distances, comparisons with a tolerance and the rounding that
	/// keeps values at the precision the network state uses.
	/// </summary>
	public static class JMathHelper
	{
		#region Constant
		/// <summary>
		/// Default tolerance of IsEqualFloat.
		/// </summary>
		private const float FLOAT_EPSILON = 0.001f;

		/// <summary>
		/// Default tolerance of IsEqualVector3V2, on each axis.
		/// </summary>
		private const float VECTOR_EPSILON = 0.01f;

		/// <summary>
		/// Tolerance of IsEqualVector3Fast, on the squared distance.
		/// </summary>
		private const float SQR_VECTOR_EPSILON = 0.0001f;

		/// <summary>
		/// Angles go over the network in tenths of a degree (CMOBA.WriteExternalType).
		/// </summary>
		private const float ANGLE_PRECISION = 10.0f;
		#endregion

		#region Distance
		public static float Distance(Vector3 a, Vector3 b)
		{
			float dx = a.x - b.x;
			float dy = a.y - b.y;
			float dz = a.z - b.z;
			return Mathf.Sqrt(dx * dx + dy * dy + dz * dz);
		}
		#endregion

		#region Compare
		public static bool IsEqualFloat(float a, float b, float epsilon = FLOAT_EPSILON)
		{
			return Mathf.Abs(a - b) <= epsilon;
		}

		/// <summary>
		/// Compare two vectors axis by axis, each with its own tolerance.
		/// </summary>
		public static bool IsEqualVector3V2(Vector3 a, Vector3 b, float epsilonX = VECTOR_EPSILON, float epsilonY = VECTOR_EPSILON, float epsilonZ = VECTOR_EPSILON)
		{
			return Mathf.Abs(a.x - b.x) <= epsilonX
				&& Mathf.Abs(a.y - b.y) <= epsilonY
				&& Mathf.Abs(a.z - b.z) <= epsilonZ;
		}

		/// <summary>
		/// Compare two vectors by their squared distance (no square root).
		/// </summary>
		public static bool IsEqualVector3Fast(Vector3 a, Vector3 b)
		{
			float dx = a.x - b.x;
			float dy = a.y - b.y;
			float dz = a.z - b.z;
			return dx * dx + dy * dy + dz * dz <= SQR_VECTOR_EPSILON;
		}

		/// <summary>
		/// True when the two rotations differ by no more than threshold degrees.
		/// </summary>
		public static bool IsEqualQuaternion(Quaternion a, Quaternion b, float threshold)
		{
			return Quaternion.Angle(a, b) <= threshold;
		}
		#endregion

		#region Round
		/// <summary>
		/// Round to the nearest whole number.
		/// </summary>
		public static float Round(float value)
		{
			return Mathf.Round(value);
		}

		/// <summary>
		/// Round each axis to the nearest whole number (the precision of a position in the network state).
		/// </summary>
		public static Vector3 Round(Vector3 value)
		{
			return new Vector3(Mathf.Round(value.x), Mathf.Round(value.y), Mathf.Round(value.z));
		}

		/// <summary>
		/// Snap a rotation to fixed precision: each Euler angle to a tenth of a degree, so that the value kept
		/// in the network state is the one the other side reads back.
		/// </summary>
		public static Quaternion FixedMath(Quaternion value)
		{
			Vector3 euler = value.eulerAngles;
			euler.x = Mathf.Round(euler.x * ANGLE_PRECISION) / ANGLE_PRECISION;
			euler.y = Mathf.Round(euler.y * ANGLE_PRECISION) / ANGLE_PRECISION;
			euler.z = Mathf.Round(euler.z * ANGLE_PRECISION) / ANGLE_PRECISION;
			return Quaternion.Euler(euler);
		}
		#endregion
	}
}
