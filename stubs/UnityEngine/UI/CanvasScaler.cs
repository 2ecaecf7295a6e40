// Part of the plain stand-in of the Unity engine: CanvasScaler, a holder of its settings.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Unlike Unity's scaler, this only holds settings: it never works out a scale from the screen
	/// size, nor sets the Canvas's scaleFactor.
	/// </summary>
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
			MatchWidthOrHeight,
			Expand,
			Shrink
		}

		[SerializeField]
		private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;

		[SerializeField]
		private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

		[SerializeField]
		private ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;

		[SerializeField]
		private float m_MatchWidthOrHeight;

		[SerializeField]
		private float m_ScaleFactor = 1f;

		[SerializeField]
		private float m_ReferencePixelsPerUnit = 100f;

		public ScaleMode uiScaleMode
		{
			get { return m_UiScaleMode; }
			set { m_UiScaleMode = value; }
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
			set { m_MatchWidthOrHeight = Mathf.Clamp01(value); }
		}

		public float scaleFactor
		{
			get { return m_ScaleFactor; }
			set { m_ScaleFactor = Mathf.Max(0.01f, value); }
		}

		public float referencePixelsPerUnit
		{
			get { return m_ReferencePixelsPerUnit; }
			set { m_ReferencePixelsPerUnit = value; }
		}
	}
}
