// Stand-in for the Unity engine: Mesh and Font, plain holders of their values (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0];

		private Vector3[] m_Normals = new Vector3[0];

		private Vector2[] m_UV = new Vector2[0];

		private Color[] m_Colors = new Color[0];

		private List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

		private BoneWeight[] m_BoneWeights = new BoneWeight[0];

		private Matrix4x4[] m_Bindposes = new Matrix4x4[0];

		private Bounds m_Bounds;

		public Mesh()
		{
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_Normals.Clone(); }
			// This stub accepts normals of any length, and the same goes for uv and colors. Unity
			// reports an error when such an array's length differs from the vertex count.
			set { m_Normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_UV.Clone(); }
			set { m_UV = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); }
		}

		public Color32[] colors32
		{
			get
			{
				Color32[] result = new Color32[m_Colors.Length];
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = m_Colors[i];
				}
				return result;
			}
			set
			{
				m_Colors = new Color[value == null ? 0 : value.Length];
				for (int i = 0; i < m_Colors.Length; i++)
				{
					m_Colors[i] = value[i];
				}
			}
		}

		// All sub-meshes' triangles one after the other; setting them leaves one sub-mesh.
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] subMesh in m_SubMeshes)
				{
					all.AddRange(subMesh);
				}
				return all.ToArray();
			}
			set { m_SubMeshes = new List<int[]> { value == null ? new int[0] : (int[])value.Clone() }; }
		}

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				while (m_SubMeshes.Count < value)
				{
					m_SubMeshes.Add(new int[0]);
				}
				if (value >= 1 && m_SubMeshes.Count > value)
				{
					m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value);
				}
			}
		}

		public BoneWeight[] boneWeights
		{
			get { return (BoneWeight[])m_BoneWeights.Clone(); }
			set { m_BoneWeights = value == null ? new BoneWeight[0] : (BoneWeight[])value.Clone(); }
		}

		public Matrix4x4[] bindposes
		{
			get { return (Matrix4x4[])m_Bindposes.Clone(); }
			set { m_Bindposes = value == null ? new Matrix4x4[0] : (Matrix4x4[])value.Clone(); }
		}

		public int vertexCount
		{
			get { return m_Vertices.Length; }
		}

		public Bounds bounds
		{
			get { return m_Bounds; }
			set { m_Bounds = value; }
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool keepVertexLayout)
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_UV = new Vector2[0];
			m_Colors = new Color[0];
			m_SubMeshes = new List<int[]> { new int[0] };
			m_BoneWeights = new BoneWeight[0];
			m_Bindposes = new Matrix4x4[0];
			m_Bounds = new Bounds();
		}

		public void SetVertices(List<Vector3> inVertices)
		{
			vertices = inVertices.ToArray();
		}

		public void SetNormals(List<Vector3> inNormals)
		{
			normals = inNormals.ToArray();
		}

		public void SetColors(List<Color> inColors)
		{
			colors = inColors.ToArray();
		}

		public void SetColors(List<Color32> inColors)
		{
			colors32 = inColors.ToArray();
		}

		/// <summary>
		/// Only channel 0 is stored, and other channels are ignored here, while Unity keeps UVs for
		/// channels 0 to 7.
		/// </summary>
		public void SetUVs(int channel, List<Vector2> uvs)
		{
			if (channel == 0)
			{
				uv = uvs.ToArray();
			}
		}

		public int[] GetTriangles(int submesh)
		{
			return (int[])m_SubMeshes[submesh].Clone();
		}

		public void SetTriangles(List<int> triangles, int submesh)
		{
			// Indices are stored without checking them against the vertex count, whereas Unity
			// reports an error for indices out of range.
			m_SubMeshes[submesh] = triangles.ToArray();
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			for (int i = 1; i < m_Vertices.Length; i++)
			{
				b.Encapsulate(m_Vertices[i]);
			}
			m_Bounds = b;
		}

		public void RecalculateNormals()
		{
			Vector3[] result = new Vector3[m_Vertices.Length];
			int[] all = triangles;
			for (int i = 0; i + 2 < all.Length; i += 3)
			{
				int a = all[i];
				int b = all[i + 1];
				int c = all[i + 2];
				Vector3 n = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
				result[a] += n;
				result[b] += n;
				result[c] += n;
			}
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = result[i].normalized;
			}
			m_Normals = result;
		}
	}

	public sealed class Font : Object
	{
		public Font()
		{
		}

		public Font(string name)
		{
			this.name = name;
		}

		public bool dynamic
		{
			get { return true; }
		}

		public int fontSize { get; set; } = 16;

		public int lineHeight
		{
			get { return fontSize + fontSize / 8; }
		}

		public Material material { get; set; }

		/// <summary>
		/// Always true here, while Unity tells whether the font has a glyph for the character.
		/// </summary>
		public bool HasCharacter(char c)
		{
			return true;
		}

		public void RequestCharactersInTexture(string characters, int size = 0)
		{
		}
	}
}
