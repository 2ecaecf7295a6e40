// Part of the plain stand-in of the Unity engine: GraphicRaycaster, which finds the graphics of its canvas under a screen point.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		public enum BlockingObjects
		{
			None = 0,
			TwoD = 1,
			ThreeD = 2,
			All = 3
		}

		[SerializeField]
		private bool m_IgnoreReversedGraphics = true;

		[SerializeField]
		protected BlockingObjects m_BlockingObjects = BlockingObjects.None;

		protected GraphicRaycaster()
		{
		}

		public bool ignoreReversedGraphics
		{
			get { return m_IgnoreReversedGraphics; }
			set { m_IgnoreReversedGraphics = value; }
		}

		public BlockingObjects blockingObjects
		{
			get { return m_BlockingObjects; }
			set { m_BlockingObjects = value; }
		}

		private Canvas canvas
		{
			get { return GetComponent<Canvas>(); }
		}

		public override int sortOrderPriority
		{
			get
			{
				Canvas c = canvas;
				return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : base.sortOrderPriority;
			}
		}

		public override int renderOrderPriority
		{
			get
			{
				Canvas c = canvas;
				return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.rootCanvas.renderOrder : base.renderOrderPriority;
			}
		}

		public override Camera eventCamera
		{
			get
			{
				Canvas c = canvas;
				if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null))
				{
					return null;
				}
				return c.worldCamera != null ? c.worldCamera : Camera.main;
			}
		}

		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Canvas c = canvas;
			if (c == null)
			{
				return;
			}
			Camera cam = eventCamera;
			Vector2 pointerPosition = eventData.position;
			Graphic[] graphics = c.GetComponentsInChildren<Graphic>();
			List<RaycastResult> hits = new List<RaycastResult>();
			for (int depth = 0; depth < graphics.Length; depth++)
			{
				Graphic graphic = graphics[depth];
				if (!graphic.raycastTarget || graphic.canvasRenderer.cull || graphic.canvas != c)
				{
					continue;
				}
				if (!RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, pointerPosition, cam) || !graphic.Raycast(pointerPosition, cam))
				{
					continue;
				}
				Transform t = graphic.transform;
				Vector3 graphicForward = t.rotation * Vector3.forward;
				if (m_IgnoreReversedGraphics)
				{
					Vector3 viewForward = cam == null ? Vector3.forward : cam.transform.rotation * Vector3.forward;
					if (Vector3.Dot(viewForward, graphicForward) <= 0f)
					{
						continue;
					}
				}
				float distance = 0f;
				if (cam != null && c.renderMode != RenderMode.ScreenSpaceOverlay)
				{
					Ray ray = cam.ScreenPointToRay(pointerPosition);
					distance = Vector3.Dot(graphicForward, t.position - ray.origin) / Vector3.Dot(graphicForward, ray.direction);
					if (distance < 0f)
					{
						continue;
					}
				}
				RaycastResult result = new RaycastResult();
				result.gameObject = graphic.gameObject;
				result.module = this;
				result.distance = distance;
				result.screenPosition = pointerPosition;
				result.depth = depth;
				result.sortingLayer = c.sortingLayerID;
				result.sortingOrder = c.sortingOrder;
				hits.Add(result);
			}
			hits.Sort((a, b) => b.depth.CompareTo(a.depth));
			foreach (RaycastResult hit in hits)
			{
				RaycastResult result = hit;
				result.index = resultAppendList.Count;
				resultAppendList.Add(result);
			}
		}
	}
}
