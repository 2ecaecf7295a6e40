// Part of the plain stand-in of the Unity engine: RaycastResult and BaseRaycaster, what the EventSystem asks for the objects under a point.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		private GameObject m_GameObject;

		public BaseRaycaster module;

		public float distance;

		public float index;

		public int depth;

		public int sortingLayer;

		public int sortingOrder;

		public Vector3 worldPosition;

		public Vector3 worldNormal;

		public Vector2 screenPosition;

		public GameObject gameObject
		{
			get { return m_GameObject; }
			set { m_GameObject = value; }
		}

		public bool isValid
		{
			get { return module != null && gameObject != null; }
		}

		public void Clear()
		{
			gameObject = null;
			module = null;
			distance = 0f;
			index = 0f;
			depth = 0;
			sortingLayer = 0;
			sortingOrder = 0;
			worldNormal = Vector3.up;
			worldPosition = Vector3.zero;
			screenPosition = Vector2.zero;
		}

		public override string ToString()
		{
			if (!isValid)
			{
				return string.Empty;
			}
			return "Name: " + gameObject + "\n" + "module: " + module + "\n" + "distance: " + distance + "\n" + "index: " + index + "\n" + "depth: " + depth + "\n" + "worldNormal: " + worldNormal + "\n" + "worldPosition: " + worldPosition + "\n" + "screenPosition: " + screenPosition + "\n" + "sortingLayer: " + sortingLayer + "\n" + "sortingOrder: " + sortingOrder;
		}
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
		private static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();

		internal static List<BaseRaycaster> GetRaycasters()
		{
			return s_Raycasters;
		}

		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

		public abstract Camera eventCamera { get; }

		public virtual int sortOrderPriority
		{
			get { return int.MinValue; }
		}

		public virtual int renderOrderPriority
		{
			get { return int.MinValue; }
		}

		public override string ToString()
		{
			return "Name: " + gameObject + "\n" + "eventCamera: " + eventCamera + "\n" + "sortOrderPriority: " + sortOrderPriority + "\n" + "renderOrderPriority: " + renderOrderPriority;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (!s_Raycasters.Contains(this))
			{
				s_Raycasters.Add(this);
			}
		}

		protected override void OnDisable()
		{
			s_Raycasters.Remove(this);
			base.OnDisable();
		}
	}
}
