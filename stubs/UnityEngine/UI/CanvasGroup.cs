// Part of the plain stand-in of the Unity engine: CanvasGroup, and CanvasRenderer, the holder of what a Graphic would draw.
namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
	{
		[SerializeField]
		private float m_Alpha = 1f;

		[SerializeField]
		private bool m_Interactable = true;

		[SerializeField]
		private bool m_BlocksRaycasts = true;

		[SerializeField]
		private bool m_IgnoreParentGroups;

		public float alpha
		{
			get { return m_Alpha; }
			set { m_Alpha = Mathf.Clamp01(value); }
		}

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public bool blocksRaycasts
		{
			get { return m_BlocksRaycasts; }
			set { m_BlocksRaycasts = value; }
		}

		public bool ignoreParentGroups
		{
			get { return m_IgnoreParentGroups; }
			set { m_IgnoreParentGroups = value; }
		}

		public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
		{
			return m_BlocksRaycasts;
		}
	}

	public sealed class CanvasRenderer : Component
	{
		[SerializeField]
		private Color m_Color = Color.white;

		[System.NonSerialized]
		private Material[] m_Materials = new Material[1];

		[System.NonSerialized]
		private Texture m_Texture;

		[System.NonSerialized]
		private Mesh m_Mesh;

		public bool cull { get; set; }

		public bool cullTransparentMesh { get; set; }

		public int materialCount
		{
			get { return m_Materials.Length; }
			set
			{
				Material[] materials = new Material[Mathf.Max(0, value)];
				System.Array.Copy(m_Materials, materials, Mathf.Min(m_Materials.Length, materials.Length));
				m_Materials = materials;
			}
		}

		public void SetColor(Color color)
		{
			m_Color = color;
		}

		public Color GetColor()
		{
			return m_Color;
		}

		public void SetAlpha(float alpha)
		{
			m_Color.a = alpha;
		}

		public float GetAlpha()
		{
			return m_Color.a;
		}

		// The alpha this renderer would be drawn with: its own times the alpha of the CanvasGroups above it, up to one
		// that ignores its parent groups.
		public float GetInheritedAlpha()
		{
			float alpha = m_Color.a;
			for (Transform t = transform; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
				{
					if (group.enabled)
					{
						alpha *= group.alpha;
						stop |= group.ignoreParentGroups;
					}
				}
				if (stop)
				{
					break;
				}
			}
			return alpha;
		}

		public void SetMaterial(Material material, int index)
		{
			if (index >= m_Materials.Length)
			{
				materialCount = index + 1;
			}
			m_Materials[index] = material;
		}

		public void SetMaterial(Material material, Texture texture)
		{
			SetMaterial(material, 0);
			SetTexture(texture);
		}

		public Material GetMaterial()
		{
			return GetMaterial(0);
		}

		public Material GetMaterial(int index)
		{
			return index >= 0 && index < m_Materials.Length ? m_Materials[index] : null;
		}

		public void SetTexture(Texture texture)
		{
			m_Texture = texture;
		}

		public void SetMesh(Mesh mesh)
		{
			m_Mesh = mesh;
		}

		public void Clear()
		{
			m_Mesh = null;
			m_Texture = null;
			m_Materials = new Material[1];
		}
	}
}
