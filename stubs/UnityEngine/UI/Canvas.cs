// Part of the plain stand-in of the Unity engine: Canvas, the root of a UI, as a holder of its settings.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay,
		ScreenSpaceCamera,
		WorldSpace
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public sealed class Canvas : Behaviour
	{
		[SerializeField]
		private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;

		[SerializeField]
		private Camera m_WorldCamera;

		[SerializeField]
		private int m_SortingOrder;

		[SerializeField]
		private bool m_OverrideSorting;

		[SerializeField]
		private string m_SortingLayerName = "Default";

		[SerializeField]
		private float m_PlaneDistance = 100f;

		[SerializeField]
		private float m_ScaleFactor = 1f;

		[SerializeField]
		private float m_ReferencePixelsPerUnit = 100f;

		[SerializeField]
		private bool m_PixelPerfect;

		public RenderMode renderMode
		{
			get { return m_RenderMode; }
			set { m_RenderMode = value; }
		}

		public Camera worldCamera
		{
			get { return m_WorldCamera; }
			set { m_WorldCamera = value; }
		}

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}

		public bool overrideSorting
		{
			get { return m_OverrideSorting; }
			set { m_OverrideSorting = value; }
		}

		public string sortingLayerName
		{
			get { return m_SortingLayerName; }
			set { m_SortingLayerName = value; }
		}

		public float planeDistance
		{
			get { return m_PlaneDistance; }
			set { m_PlaneDistance = value; }
		}

		/// <summary>
		/// This only holds what is set. No CanvasScaler in this stub writes it, unlike Unity, where
		/// the scaler on the canvas sets it on each update.
		/// </summary>
		public float scaleFactor
		{
			get { return m_ScaleFactor; }
			set { m_ScaleFactor = value; }
		}

		public float referencePixelsPerUnit
		{
			get { return m_ReferencePixelsPerUnit; }
			set { m_ReferencePixelsPerUnit = value; }
		}

		public bool pixelPerfect
		{
			get { return m_PixelPerfect; }
			set { m_PixelPerfect = value; }
		}

		public bool isRootCanvas
		{
			get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; }
		}

		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (Transform t = transform.parent; t != null; t = t.parent)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null)
					{
						root = c;
					}
				}
				return root;
			}
		}

		// Lays out every UI of the loaded scenes now, as Unity does before it draws.
		public static void ForceUpdateCanvases()
		{
			foreach (GameObject root in GameObject.SceneRoots())
			{
				RectTransform rect = root.transform as RectTransform;
				if (rect != null && root.activeInHierarchy)
				{
					UI.LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
				}
			}
		}
	}
}
