// Stand-in for the Unity engine: Matrix4x4 (column-major, as Unity's) and BoneWeight, computed for real.
namespace UnityEngine
{
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
		{
			m00 = column0.x; m10 = column0.y; m20 = column0.z; m30 = column0.w;
			m01 = column1.x; m11 = column1.y; m21 = column1.z; m31 = column1.w;
			m02 = column2.x; m12 = column2.y; m22 = column2.z; m32 = column2.w;
			m03 = column3.x; m13 = column3.y; m23 = column3.z; m33 = column3.w;
		}

		/// <summary>
		/// Only a getter here; Unity's indexer also has a setter.
		/// </summary>
		public float this[int row, int column]
		{
			get
			{
				switch (row + column * 4)
				{
					case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
					case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
					case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
					// An index outside 0 to 15 returns m33 in this stub, unlike Unity, which
					// throws IndexOutOfRangeException.
					case 12: return m03; case 13: return m13; case 14: return m23; default: return m33;
				}
			}
		}

		public static Matrix4x4 identity
		{
			get { return new Matrix4x4(new Vector4(1f, 0f, 0f, 0f), new Vector4(0f, 1f, 0f, 0f), new Vector4(0f, 0f, 1f, 0f), new Vector4(0f, 0f, 0f, 1f)); }
		}

		public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			Vector4[] columns = new Vector4[4];
			for (int c = 0; c < 4; c++)
			{
				float[] v = new float[4];
				for (int r = 0; r < 4; r++)
				{
					for (int k = 0; k < 4; k++)
					{
						v[r] += lhs[r, k] * rhs[k, c];
					}
				}
				columns[c] = new Vector4(v[0], v[1], v[2], v[3]);
			}
			return new Matrix4x4(columns[0], columns[1], columns[2], columns[3]);
		}
	}

	public struct BoneWeight
	{
		public int boneIndex0;
		public int boneIndex1;
		public int boneIndex2;
		public int boneIndex3;
		public float weight0;
		public float weight1;
		public float weight2;
		public float weight3;
	}
}
