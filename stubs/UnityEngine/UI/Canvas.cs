// Part of the plain stand-in of the Unity engine: Canvas (a screen-space root canvas is fitted to the screen), RenderMode and ICanvasRaycastFilter.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	public sealed class Canvas : Behaviour
	{
		public delegate void WillRenderCanvases();

		private static readonly List<Canvas> s_Canvases = new List<Canvas>();

		private static Material s_DefaultCanvasMaterial;

		[SerializeField]
		private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;

		[SerializeField]
		private Camera m_Camera;

		[SerializeField]
		private float m_PlaneDistance = 100f;

		[SerializeField]
		private bool m_PixelPerfect;

		[SerializeField]
		private bool m_OverridePixelPerfect;

		[SerializeField]
		private bool m_OverrideSorting;

		[SerializeField]
		private int m_SortingOrder;

		[SerializeField]
		private int m_SortingLayerID;

		[SerializeField]
		private string m_SortingLayerName = "Default";

		[SerializeField]
		private float m_ScaleFactor = 1f;

		[SerializeField]
		private float m_ReferencePixelsPerUnit = 100f;

		public static event WillRenderCanvases willRenderCanvases;

		public Canvas()
		{
			s_Canvases.Add(this);
			CanvasUpdateRegistry.ScheduleFrame();
		}

		public RenderMode renderMode
		{
			get { return m_RenderMode; }
			set { m_RenderMode = value; }
		}

		public bool isRootCanvas
		{
			get
			{
				for (Transform t = transform.parent; t != null; t = t.parent)
				{
					if (t.GetComponent<Canvas>() != null)
					{
						return false;
					}
				}
				return true;
			}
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

		public Camera worldCamera
		{
			get { return m_Camera; }
			set { m_Camera = value; }
		}

		public float planeDistance
		{
			get { return m_PlaneDistance; }
			set { m_PlaneDistance = value; }
		}

		public bool pixelPerfect
		{
			get { return m_PixelPerfect; }
			set { m_PixelPerfect = value; }
		}

		public bool overridePixelPerfect
		{
			get { return m_OverridePixelPerfect; }
			set { m_OverridePixelPerfect = value; }
		}

		public bool overrideSorting
		{
			get { return m_OverrideSorting; }
			set { m_OverrideSorting = value; }
		}

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}

		public int sortingLayerID
		{
			get { return m_SortingLayerID; }
			set { m_SortingLayerID = value; }
		}

		public string sortingLayerName
		{
			get { return m_SortingLayerName; }
			set { m_SortingLayerName = value; }
		}

		public float scaleFactor
		{
			get { return m_ScaleFactor; }
			set { m_ScaleFactor = value > 0f ? value : 1f; }
		}

		public float referencePixelsPerUnit
		{
			get { return m_ReferencePixelsPerUnit; }
			set { m_ReferencePixelsPerUnit = value; }
		}

		// The order in which the root canvases are drawn: by sorting order, then by creation.
		public int renderOrder
		{
			get
			{
				List<Canvas> roots = ActiveRootCanvases();
				roots.Sort((a, b) => a.m_SortingOrder.CompareTo(b.m_SortingOrder));
				return Mathf.Max(0, roots.IndexOf(rootCanvas));
			}
		}

		public static Material GetDefaultCanvasMaterial()
		{
			if (s_DefaultCanvasMaterial == null)
			{
				s_DefaultCanvasMaterial = new Material(Shader.Find("UI/Default"));
				s_DefaultCanvasMaterial.name = "Default UI Material";
			}
			return s_DefaultCanvasMaterial;
		}

		public static void ForceUpdateCanvases()
		{
			SendWillRenderCanvases();
		}

		internal static void SendWillRenderCanvases()
		{
			foreach (Canvas canvas in ActiveRootCanvases())
			{
				canvas.FitToScreen();
			}
			if (willRenderCanvases != null)
			{
				willRenderCanvases();
			}
			CanvasUpdateRegistry.PerformUpdate();
		}

		internal static bool AnyAlive()
		{
			s_Canvases.RemoveAll(c => c == null);
			return s_Canvases.Count > 0;
		}

		private static List<Canvas> ActiveRootCanvases()
		{
			List<Canvas> roots = new List<Canvas>();
			s_Canvases.RemoveAll(c => c == null);
			foreach (Canvas canvas in s_Canvases)
			{
				if (canvas.isActiveAndEnabled && canvas.isRootCanvas)
				{
					roots.Add(canvas);
				}
			}
			return roots;
		}

		// Unity drives the RectTransform of a screen-space root canvas: it covers the screen, a unit of the canvas is
		// scaleFactor pixels, and a ScreenSpaceCamera canvas stands planeDistance in front of its camera.
		private void FitToScreen()
		{
			if (m_RenderMode == RenderMode.WorldSpace)
			{
				return;
			}
			RectTransform rect = transform as RectTransform;
			if (rect == null)
			{
				return;
			}
			float width = Screen.width;
			float height = Mathf.Max(1f, Screen.height);
			rect.anchorMin = Vector2.zero;
			rect.anchorMax = Vector2.zero;
			rect.pivot = new Vector2(0.5f, 0.5f);
			rect.sizeDelta = new Vector2(width / m_ScaleFactor, height / m_ScaleFactor);
			Camera cam = m_Camera;
			if (m_RenderMode == RenderMode.ScreenSpaceCamera && cam != null)
			{
				float worldHeight = cam.orthographic ? 2f * cam.orthographicSize : 2f * m_PlaneDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
				Transform camTransform = cam.transform;
				rect.position = camTransform.position + camTransform.forward * m_PlaneDistance;
				rect.rotation = camTransform.rotation;
				rect.localScale = Vector3.one * (worldHeight / height * m_ScaleFactor);
			}
			else
			{
				rect.position = new Vector3(width * 0.5f, height * 0.5f, 0f);
				rect.rotation = Quaternion.identity;
				rect.localScale = Vector3.one * m_ScaleFactor;
			}
		}
	}
}
