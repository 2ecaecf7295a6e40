// Stand-in for the Unity engine: Renderer and its kinds (mesh, skinned mesh, sprite, line), MeshFilter and the
// UnityEngine.Rendering enums: plain holders of their values (nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off,
		On,
		TwoSided,
		ShadowsOnly
	}
}

namespace UnityEngine
{
	public class Renderer : Component
	{
		private bool m_Enabled = true;

		// The shared materials; the ones made by "material"/"materials" are this renderer's own copies of them.
		private Material[] m_SharedMaterials = new Material[0];

		[NonSerialized]
		private bool m_OwnMaterials;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public int sortingOrder { get; set; }

		public string sortingLayerName { get; set; } = "Default";

		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

		public bool receiveShadows { get; set; } = true;

		public Material sharedMaterial
		{
			get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
			set
			{
				if (m_SharedMaterials.Length == 0)
				{
					m_SharedMaterials = new Material[1];
				}
				m_SharedMaterials[0] = value;
				m_OwnMaterials = false;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_SharedMaterials.Clone(); }
			set
			{
				m_SharedMaterials = value == null ? new Material[0] : (Material[])value.Clone();
				m_OwnMaterials = false;
			}
		}

		/// <summary>The renderer's own copy of its first material, made on first use as in Unity.</summary>
		public Material material
		{
			get
			{
				MakeOwnMaterials();
				return m_SharedMaterials[0];
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				MakeOwnMaterials();
				return (Material[])m_SharedMaterials.Clone();
			}
			set { sharedMaterials = value; }
		}

		private void MakeOwnMaterials()
		{
			if (m_SharedMaterials.Length == 0)
			{
				m_SharedMaterials = new Material[] { new Material(Shader.Find("Standard")) };
				m_SharedMaterials[0].name = "Default-Material (Instance)";
				m_OwnMaterials = true;
			}
			if (m_OwnMaterials)
			{
				return;
			}
			for (int i = 0; i < m_SharedMaterials.Length; i++)
			{
				Material shared = m_SharedMaterials[i];
				m_SharedMaterials[i] = shared == null ? new Material(Shader.Find("Standard")) : new Material(shared);
				m_SharedMaterials[i].name = (shared == null ? "Default-Material" : shared.name) + " (Instance)";
			}
			m_OwnMaterials = true;
		}

		/// <summary>The bounds in local space of what is drawn (none here: a point at the pivot).</summary>
		internal virtual Bounds LocalBounds
		{
			get { return new Bounds(Vector3.zero, Vector3.zero); }
		}

		/// <summary>The world axis-aligned box around the local bounds.</summary>
		public Bounds bounds
		{
			get { return ComputeBounds(); }
		}

		internal virtual Bounds ComputeBounds()
		{
			return WorldBounds(transform, LocalBounds);
		}

		internal static Bounds WorldBounds(Transform t, Bounds local)
		{
			Vector3 min = local.min;
			Vector3 max = local.max;
			Bounds result = new Bounds(t.TransformPoint(min), Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				result.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
			}
			return result;
		}

		/// <summary>Whether an enabled camera of the scene has the renderer's bounds in its view.</summary>
		public bool isVisible
		{
			// In this stub, the result is worked out on each read from the enabled flag, the
			// active state and the bounds against the scene's cameras. In Unity, it reflects
			// whether the renderer was rendered in the last frame, and rendering only for shadows
			// or for the Scene view also counts.
			get
			{
				if (!m_Enabled || gameObject == null || !gameObject.activeInHierarchy)
				{
					return false;
				}
				Bounds b = bounds;
				foreach (Camera camera in Camera.allCameras)
				{
					if (camera.InView(b))
					{
						return true;
					}
				}
				return false;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override Bounds LocalBounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : base.LocalBounds;
			}
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }

		public Transform[] bones { get; set; } = new Transform[0];

		public Transform rootBone { get; set; }

		public bool updateWhenOffscreen { get; set; }

		public Bounds localBounds { get; set; }

		internal override Bounds LocalBounds
		{
			get { return localBounds; }
		}
	}

	public sealed class MeshFilter : Component
	{
		private Mesh m_SharedMesh;

		[NonSerialized]
		private bool m_OwnMesh;

		public Mesh sharedMesh
		{
			get { return m_SharedMesh; }
			set
			{
				m_SharedMesh = value;
				m_OwnMesh = false;
			}
		}

		/// <summary>The filter's own copy of the shared mesh, made on first use as in Unity.</summary>
		public Mesh mesh
		{
			get
			{
				if (!m_OwnMesh || m_SharedMesh == null)
				{
					Mesh copy = new Mesh();
					if (m_SharedMesh != null)
					{
						// Only the name, vertices, normals, uv, colors and triangles are copied
						// here. Unity's instance copies the whole mesh, including tangents, the
						// other UV sets and the sub-meshes.
						copy.name = m_SharedMesh.name + " Instance";
						copy.vertices = m_SharedMesh.vertices;
						copy.normals = m_SharedMesh.normals;
						copy.uv = m_SharedMesh.uv;
						copy.colors = m_SharedMesh.colors;
						copy.triangles = m_SharedMesh.triangles;
					}
					m_SharedMesh = copy;
					m_OwnMesh = true;
				}
				return m_SharedMesh;
			}
			set { sharedMesh = value; }
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }

		public Color color { get; set; } = Color.white;

		public bool flipX { get; set; }

		public bool flipY { get; set; }

		internal override Bounds LocalBounds
		{
			get { return sprite == null ? base.LocalBounds : sprite.bounds; }
		}
	}

	public sealed class LineRenderer : Renderer
	{
		private readonly List<Vector3> m_Positions = new List<Vector3>();

		public bool useWorldSpace { get; set; } = true;

		public bool loop { get; set; }

		public float startWidth { get; set; } = 1f;

		public float endWidth { get; set; } = 1f;

		public float widthMultiplier { get; set; } = 1f;

		public Color startColor { get; set; } = Color.white;

		public Color endColor { get; set; } = Color.white;

		public int numCornerVertices { get; set; }

		public int numCapVertices { get; set; }

		/// <summary>Growing the count adds points at the origin; shrinking it drops the last ones.</summary>
		public int positionCount
		{
			get { return m_Positions.Count; }
			set
			{
				value = Math.Max(0, value);
				while (m_Positions.Count > value)
				{
					m_Positions.RemoveAt(m_Positions.Count - 1);
				}
				while (m_Positions.Count < value)
				{
					m_Positions.Add(Vector3.zero);
				}
			}
		}

		public int numPositions
		{
			get { return positionCount; }
			set { positionCount = value; }
		}

		public void SetVertexCount(int count)
		{
			positionCount = count;
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_Positions.Count)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			m_Positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			return index >= 0 && index < m_Positions.Count ? m_Positions[index] : Vector3.zero;
		}

		public void SetPositions(Vector3[] positions)
		{
			for (int i = 0; i < positions.Length && i < m_Positions.Count; i++)
			{
				m_Positions[i] = positions[i];
			}
		}

		public int GetPositions(Vector3[] positions)
		{
			int count = Math.Min(positions.Length, m_Positions.Count);
			m_Positions.CopyTo(0, positions, 0, count);
			return count;
		}

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}

		public void SetColors(Color start, Color end)
		{
			startColor = start;
			endColor = end;
		}

		internal override Bounds LocalBounds
		{
			get
			{
				if (m_Positions.Count == 0)
				{
					return base.LocalBounds;
				}
				Bounds b = new Bounds(m_Positions[0], Vector3.zero);
				foreach (Vector3 p in m_Positions)
				{
					b.Encapsulate(p);
				}
				return b;
			}
		}

		internal override Bounds ComputeBounds()
		{
			return useWorldSpace && m_Positions.Count > 0 ? LocalBounds : base.ComputeBounds();
		}
	}
}
