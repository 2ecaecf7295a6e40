// Part of the plain stand-in of the Unity engine: Graphic and MaskableGraphic, the base of what the UI would draw.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// Nothing is drawn: color, material and raycastTarget are kept, CrossFadeColor and CrossFadeAlpha set the
	// CanvasRenderer's color at once, and a dirty graphic rebuilds its mesh (OnPopulateMesh) when the canvases update.
	[DisallowMultipleComponent]
	[RequireComponent(typeof(CanvasRenderer))]
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		protected static Material s_DefaultUI;

		protected static Texture2D s_WhiteTexture;

		private static Mesh s_Mesh;

		[SerializeField]
		protected Material m_Material;

		[SerializeField]
		private Color m_Color = Color.white;

		[SerializeField]
		private bool m_RaycastTarget = true;

		[System.NonSerialized]
		private RectTransform m_RectTransform;

		[System.NonSerialized]
		private CanvasRenderer m_CanvasRender;

		[System.NonSerialized]
		private bool m_VertsDirty;

		[System.NonSerialized]
		private bool m_MaterialDirty;

		protected Graphic()
		{
		}

		public static Material defaultGraphicMaterial
		{
			get
			{
				if (s_DefaultUI == null)
				{
					s_DefaultUI = Canvas.GetDefaultCanvasMaterial();
				}
				return s_DefaultUI;
			}
		}

		protected static Mesh workerMesh
		{
			get
			{
				if (s_Mesh == null)
				{
					s_Mesh = new Mesh();
					s_Mesh.name = "Shared UI Mesh";
					s_Mesh.hideFlags = HideFlags.HideAndDontSave;
				}
				return s_Mesh;
			}
		}

		public virtual Color color
		{
			get { return m_Color; }
			set
			{
				if (m_Color == value)
				{
					return;
				}
				m_Color = value;
				SetVerticesDirty();
			}
		}

		public virtual bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public RectTransform rectTransform
		{
			get
			{
				if (m_RectTransform == null)
				{
					m_RectTransform = GetComponent<RectTransform>();
				}
				return m_RectTransform;
			}
		}

		// The nearest enabled Canvas up the hierarchy.
		public Canvas canvas
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					foreach (Canvas c in t.GetComponents<Canvas>())
					{
						if (c.isActiveAndEnabled)
						{
							return c;
						}
					}
				}
				return null;
			}
		}

		public CanvasRenderer canvasRenderer
		{
			get
			{
				if (m_CanvasRender == null)
				{
					m_CanvasRender = GetComponent<CanvasRenderer>();
					if (m_CanvasRender == null)
					{
						m_CanvasRender = gameObject.AddComponent<CanvasRenderer>();
					}
				}
				return m_CanvasRender;
			}
		}

		public virtual Material defaultMaterial
		{
			get { return defaultGraphicMaterial; }
		}

		public virtual Material material
		{
			get { return m_Material != null ? m_Material : defaultMaterial; }
			set
			{
				if (m_Material == value)
				{
					return;
				}
				m_Material = value;
				SetMaterialDirty();
			}
		}

		public virtual Material materialForRendering
		{
			get { return material; }
		}

		public virtual Texture mainTexture
		{
			get { return s_WhiteTexture != null ? s_WhiteTexture : Texture2D.whiteTexture; }
		}

		public virtual void SetAllDirty()
		{
			SetLayoutDirty();
			SetVerticesDirty();
			SetMaterialDirty();
		}

		public virtual void SetLayoutDirty()
		{
			if (!IsActive())
			{
				return;
			}
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
		}

		public virtual void SetVerticesDirty()
		{
			if (!IsActive())
			{
				return;
			}
			m_VertsDirty = true;
			CanvasUpdateRegistry.RegisterGraphicForRebuild(this);
		}

		public virtual void SetMaterialDirty()
		{
			if (!IsActive())
			{
				return;
			}
			m_MaterialDirty = true;
			CanvasUpdateRegistry.RegisterGraphicForRebuild(this);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetAllDirty();
		}

		protected override void OnDisable()
		{
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			base.OnDisable();
		}

		internal void Rebuild()
		{
			if (m_VertsDirty)
			{
				m_VertsDirty = false;
				UpdateGeometry();
			}
			if (m_MaterialDirty)
			{
				m_MaterialDirty = false;
				UpdateMaterial();
			}
		}

		protected virtual void UpdateGeometry()
		{
			Mesh mesh = workerMesh;
			OnPopulateMesh(mesh);
			canvasRenderer.SetMesh(mesh);
		}

		protected virtual void UpdateMaterial()
		{
			canvasRenderer.materialCount = 1;
			canvasRenderer.SetMaterial(materialForRendering, 0);
			canvasRenderer.SetTexture(mainTexture);
		}

		// The quad of the rectangle in the graphic's color.
		protected virtual void OnPopulateMesh(Mesh m)
		{
			Rect r = GetPixelAdjustedRect();
			Color32 color32 = color;
			m.Clear();
			m.vertices = new Vector3[] { new Vector3(r.xMin, r.yMin), new Vector3(r.xMin, r.yMax), new Vector3(r.xMax, r.yMax), new Vector3(r.xMax, r.yMin) };
			m.colors32 = new Color32[] { color32, color32, color32, color32 };
			m.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };
			m.triangles = new int[] { 0, 1, 2, 2, 3, 0 };
		}

		public virtual void SetNativeSize()
		{
		}

		public Rect GetPixelAdjustedRect()
		{
			return rectTransform.rect;
		}

		// Whether a raycast at sp reaches this graphic: the ICanvasRaycastFilters up the hierarchy (CanvasGroups,
		// Masks, the game's filters) may refuse it.
		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			if (!isActiveAndEnabled)
			{
				return false;
			}
			bool ignoreParentGroups = false;
			for (Transform t = transform; t != null; )
			{
				bool continueTraversal = true;
				foreach (Component component in t.GetComponents<Component>())
				{
					Canvas c = component as Canvas;
					if (c != null && c.overrideSorting)
					{
						continueTraversal = false;
					}
					ICanvasRaycastFilter filter = component as ICanvasRaycastFilter;
					if (filter == null)
					{
						continue;
					}
					bool raycastValid = true;
					CanvasGroup group = component as CanvasGroup;
					if (group != null)
					{
						if (!ignoreParentGroups && group.ignoreParentGroups)
						{
							ignoreParentGroups = true;
							raycastValid = filter.IsRaycastLocationValid(sp, eventCamera);
						}
						else if (!ignoreParentGroups)
						{
							raycastValid = filter.IsRaycastLocationValid(sp, eventCamera);
						}
					}
					else
					{
						raycastValid = filter.IsRaycastLocationValid(sp, eventCamera);
					}
					if (!raycastValid)
					{
						return false;
					}
				}
				t = continueTraversal ? t.parent : null;
			}
			return true;
		}

		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
		}

		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
		{
			if (canvasRenderer == null || (!useRGB && !useAlpha))
			{
				return;
			}
			Color current = canvasRenderer.GetColor();
			Color result = useRGB ? new Color(targetColor.r, targetColor.g, targetColor.b, current.a) : current;
			if (useAlpha)
			{
				result.a = targetColor.a;
			}
			canvasRenderer.SetColor(result);
		}

		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
		[SerializeField]
		private bool m_Maskable = true;

		protected MaskableGraphic()
		{
		}

		public bool maskable
		{
			get { return m_Maskable; }
			set
			{
				if (m_Maskable == value)
				{
					return;
				}
				m_Maskable = value;
				SetMaterialDirty();
			}
		}
	}
}
