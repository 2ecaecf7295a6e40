// Part of the plain stand-in of the Unity engine: GraphicRaycaster, a holder (the host names the touched object).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class GraphicRaycaster : UIBehaviour
	{
		[SerializeField]
		private bool m_IgnoreReversedGraphics = true;

		public bool ignoreReversedGraphics
		{
			get { return m_IgnoreReversedGraphics; }
			set { m_IgnoreReversedGraphics = value; }
		}

		public Camera eventCamera
		{
			get
			{
				Canvas canvas = GetComponent<Canvas>();
				return canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
			}
		}
	}
}
