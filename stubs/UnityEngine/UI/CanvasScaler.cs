// Part of the plain stand-in of the Unity engine: CanvasScaler, which sets its canvas's scale factor from the screen size each frame.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	[DisallowMultipleComponent]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode
		{
			ConstantPixelSize,
			ScaleWithScreenSize,
			ConstantPhysicalSize
		}

		public enum ScreenMatchMode
		{
			MatchWidthOrHeight = 0,
			Expand = 1,
			Shrink = 2
		}

		public enum Unit
		{
			Centimeters,
			Millimeters,
			Inches,
			Points,
			Picas
		}

		private const float kLogBase = 2f;

		[SerializeField]
		private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;

		[SerializeField]
		protected float m_ReferencePixelsPerUnit = 100f;

		[SerializeField]
		protected float m_ScaleFactor = 1f;

		[SerializeField]
		protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

		[SerializeField]
		protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;

		[Range(0f, 1f)]
		[SerializeField]
		protected float m_MatchWidthOrHeight;

		[SerializeField]
		protected Unit m_PhysicalUnit = Unit.Points;

		[SerializeField]
		protected float m_FallbackScreenDPI = 96f;

		[SerializeField]
		protected float m_DefaultSpriteDPI = 96f;

		[SerializeField]
		protected float m_DynamicPixelsPerUnit = 1f;

		protected CanvasScaler()
		{
		}

		public ScaleMode uiScaleMode
		{
			get { return m_UiScaleMode; }
			set { m_UiScaleMode = value; }
		}

		public float referencePixelsPerUnit
		{
			get { return m_ReferencePixelsPerUnit; }
			set { m_ReferencePixelsPerUnit = value; }
		}

		public float scaleFactor
		{
			get { return m_ScaleFactor; }
			set { m_ScaleFactor = Mathf.Max(0.01f, value); }
		}

		public Vector2 referenceResolution
		{
			get { return m_ReferenceResolution; }
			set { m_ReferenceResolution = value; }
		}

		public ScreenMatchMode screenMatchMode
		{
			get { return m_ScreenMatchMode; }
			set { m_ScreenMatchMode = value; }
		}

		public float matchWidthOrHeight
		{
			get { return m_MatchWidthOrHeight; }
			set { m_MatchWidthOrHeight = value; }
		}

		public Unit physicalUnit
		{
			get { return m_PhysicalUnit; }
			set { m_PhysicalUnit = value; }
		}

		public float fallbackScreenDPI
		{
			get { return m_FallbackScreenDPI; }
			set { m_FallbackScreenDPI = value; }
		}

		public float defaultSpriteDPI
		{
			get { return m_DefaultSpriteDPI; }
			set { m_DefaultSpriteDPI = Mathf.Max(1f, value); }
		}

		public float dynamicPixelsPerUnit
		{
			get { return m_DynamicPixelsPerUnit; }
			set { m_DynamicPixelsPerUnit = value; }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			Handle();
		}

		protected override void OnDisable()
		{
			SetScaleFactor(1f);
			SetReferencePixelsPerUnit(100f);
			base.OnDisable();
		}

		protected virtual void Update()
		{
			Handle();
		}

		protected virtual void Handle()
		{
			Canvas canvas = GetComponent<Canvas>();
			if (canvas == null || !canvas.isRootCanvas)
			{
				return;
			}
			if (canvas.renderMode == RenderMode.WorldSpace)
			{
				SetScaleFactor(m_DynamicPixelsPerUnit);
				SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
				return;
			}
			switch (m_UiScaleMode)
			{
				case ScaleMode.ConstantPixelSize:
					HandleConstantPixelSize();
					break;
				case ScaleMode.ScaleWithScreenSize:
					HandleScaleWithScreenSize();
					break;
				case ScaleMode.ConstantPhysicalSize:
					HandleConstantPhysicalSize();
					break;
			}
		}

		protected virtual void HandleConstantPixelSize()
		{
			SetScaleFactor(m_ScaleFactor);
			SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
		}

		protected virtual void HandleScaleWithScreenSize()
		{
			Vector2 screenSize = new Vector2(Screen.width, Screen.height);
			float factor = 1f;
			switch (m_ScreenMatchMode)
			{
				case ScreenMatchMode.MatchWidthOrHeight:
					float logWidth = Mathf.Log(screenSize.x / m_ReferenceResolution.x, kLogBase);
					float logHeight = Mathf.Log(screenSize.y / m_ReferenceResolution.y, kLogBase);
					factor = Mathf.Pow(kLogBase, Mathf.Lerp(logWidth, logHeight, m_MatchWidthOrHeight));
					break;
				case ScreenMatchMode.Expand:
					factor = Mathf.Min(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
					break;
				case ScreenMatchMode.Shrink:
					factor = Mathf.Max(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
					break;
			}
			SetScaleFactor(factor);
			SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
		}

		protected virtual void HandleConstantPhysicalSize()
		{
			float currentDpi = Screen.dpi;
			float dpi = currentDpi == 0f ? m_FallbackScreenDPI : currentDpi;
			float targetDPI = 1f;
			switch (m_PhysicalUnit)
			{
				case Unit.Centimeters:
					targetDPI = 2.54f;
					break;
				case Unit.Millimeters:
					targetDPI = 25.4f;
					break;
				case Unit.Inches:
					targetDPI = 1f;
					break;
				case Unit.Points:
					targetDPI = 72f;
					break;
				case Unit.Picas:
					targetDPI = 6f;
					break;
			}
			SetScaleFactor(dpi / targetDPI);
			SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit * targetDPI / m_DefaultSpriteDPI);
		}

		protected void SetScaleFactor(float factor)
		{
			Canvas canvas = GetComponent<Canvas>();
			if (canvas != null)
			{
				canvas.scaleFactor = factor;
			}
		}

		protected void SetReferencePixelsPerUnit(float pixelsPerUnit)
		{
			Canvas canvas = GetComponent<Canvas>();
			if (canvas != null)
			{
				canvas.referencePixelsPerUnit = pixelsPerUnit;
			}
		}
	}
}
