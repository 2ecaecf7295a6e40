// Part of the plain stand-in of the Unity engine: Graphic and MaskableGraphic, the base of what the UI shows.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// Nothing is drawn: a Graphic holds its colour and material; the tint or fade of a state goes to its CanvasRenderer.
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField]
		private Color m_Color = Color.white;

		[SerializeField]
		private Material m_Material;

		[SerializeField]
		private bool m_RaycastTarget = true;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		private static Material s_DefaultGraphicMaterial;

		// The material a Graphic has when none is set (the UI's default shader), as Unity hands it out
		public static Material defaultGraphicMaterial
		{
			get
			{
				if (s_DefaultGraphicMaterial == null)
				{
					s_DefaultGraphicMaterial = new Material(Shader.Find("UI/Default"));
				}
				return s_DefaultGraphicMaterial;
			}
		}

		public virtual Material defaultMaterial
		{
			get { return defaultGraphicMaterial; }
		}

		public virtual Material material
		{
			get { return m_Material != null ? m_Material : defaultMaterial; }
			set { m_Material = value; }
		}

		public virtual bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public virtual Texture mainTexture
		{
			get { return null; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public Canvas canvas
		{
			get { return GetComponentInParent<Canvas>(); }
		}

		public CanvasRenderer canvasRenderer
		{
			get
			{
				CanvasRenderer found = GetComponent<CanvasRenderer>();
				return found != null ? found : gameObject.AddComponent<CanvasRenderer>();
			}
		}

		// Sizes the rectangle after the graphic's own content.
		public virtual void SetNativeSize()
		{
		}

		// Fades are immediate: the target colour is set at once.
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			if (!useAlpha)
			{
				targetColor.a = canvasRenderer.GetAlpha();
			}
			canvasRenderer.SetColor(targetColor);
		}

		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			canvasRenderer.SetAlpha(alpha);
		}

		// The game's own graphics fill a mesh here; the stand-in draws nothing and does not call it.
		protected virtual void OnPopulateMesh(Mesh m)
		{
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
		[SerializeField]
		private bool m_Maskable = true;

		public bool maskable
		{
			get { return m_Maskable; }
			set { m_Maskable = value; }
		}
	}
}
