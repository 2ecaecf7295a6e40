// Part of the plain stand-in of the Unity engine: the UI's auto layout: layout elements, LayoutUtility, LayoutRebuilder, LayoutElement, ContentSizeFitter.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public interface ILayoutElement
	{
		void CalculateLayoutInputHorizontal();

		void CalculateLayoutInputVertical();

		float minWidth { get; }

		float preferredWidth { get; }

		float flexibleWidth { get; }

		float minHeight { get; }

		float preferredHeight { get; }

		float flexibleHeight { get; }

		int layoutPriority { get; }
	}

	public interface ILayoutController
	{
		void SetLayoutHorizontal();

		void SetLayoutVertical();
	}

	public interface ILayoutGroup : ILayoutController
	{
	}

	public interface ILayoutSelfController : ILayoutController
	{
	}

	public interface ILayoutIgnorer
	{
		bool ignoreLayout { get; }
	}

	public static class LayoutUtility
	{
		public static float GetMinSize(RectTransform rect, int axis)
		{
			return axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect);
		}

		public static float GetPreferredSize(RectTransform rect, int axis)
		{
			return axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
		}

		public static float GetFlexibleSize(RectTransform rect, int axis)
		{
			return axis == 0 ? GetFlexibleWidth(rect) : GetFlexibleHeight(rect);
		}

		public static float GetMinWidth(RectTransform rect)
		{
			return GetLayoutProperty(rect, e => e.minWidth, 0f);
		}

		public static float GetPreferredWidth(RectTransform rect)
		{
			return Mathf.Max(GetLayoutProperty(rect, e => e.minWidth, 0f), GetLayoutProperty(rect, e => e.preferredWidth, 0f));
		}

		public static float GetFlexibleWidth(RectTransform rect)
		{
			return GetLayoutProperty(rect, e => e.flexibleWidth, 0f);
		}

		public static float GetMinHeight(RectTransform rect)
		{
			return GetLayoutProperty(rect, e => e.minHeight, 0f);
		}

		public static float GetPreferredHeight(RectTransform rect)
		{
			return Mathf.Max(GetLayoutProperty(rect, e => e.minHeight, 0f), GetLayoutProperty(rect, e => e.preferredHeight, 0f));
		}

		public static float GetFlexibleHeight(RectTransform rect)
		{
			return GetLayoutProperty(rect, e => e.flexibleHeight, 0f);
		}

		public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
		{
			ILayoutElement dummy;
			return GetLayoutProperty(rect, property, defaultValue, out dummy);
		}

		// The value of the enabled layout element with the highest priority that gives one (negative means none);
		// among equal priorities, the largest.
		public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue, out ILayoutElement source)
		{
			source = null;
			if (rect == null)
			{
				return 0f;
			}
			float min = defaultValue;
			int maxPriority = int.MinValue;
			foreach (Component component in rect.GetComponents(typeof(ILayoutElement)))
			{
				ILayoutElement layoutComp = (ILayoutElement)component;
				Behaviour behaviour = component as Behaviour;
				if (behaviour != null && !behaviour.isActiveAndEnabled)
				{
					continue;
				}
				int priority = layoutComp.layoutPriority;
				if (priority < maxPriority)
				{
					continue;
				}
				float prop = property(layoutComp);
				if (prop < 0f)
				{
					continue;
				}
				if (priority > maxPriority)
				{
					min = prop;
					maxPriority = priority;
					source = layoutComp;
				}
				else if (prop > min)
				{
					min = prop;
					source = layoutComp;
				}
			}
			return min;
		}
	}

	public class LayoutRebuilder
	{
		private LayoutRebuilder()
		{
		}

		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
			if (layoutRoot == null)
			{
				return;
			}
			Rebuild(layoutRoot);
		}

		internal static void Rebuild(RectTransform layoutRoot)
		{
			PerformLayoutCalculation(layoutRoot, e => ((ILayoutElement)e).CalculateLayoutInputHorizontal());
			PerformLayoutControl(layoutRoot, e => ((ILayoutController)e).SetLayoutHorizontal());
			PerformLayoutCalculation(layoutRoot, e => ((ILayoutElement)e).CalculateLayoutInputVertical());
			PerformLayoutControl(layoutRoot, e => ((ILayoutController)e).SetLayoutVertical());
		}

		private static List<Component> EnabledComponents(RectTransform rect, Type type)
		{
			List<Component> components = new List<Component>();
			foreach (Component component in rect.GetComponents(type))
			{
				Behaviour behaviour = component as Behaviour;
				if (behaviour == null || behaviour.isActiveAndEnabled)
				{
					components.Add(component);
				}
			}
			return components;
		}

		// Top down: the self-controllers first (a fitter sizes the rect), then the groups (which place the children).
		private static void PerformLayoutControl(RectTransform rect, Action<Component> action)
		{
			if (rect == null)
			{
				return;
			}
			List<Component> components = EnabledComponents(rect, typeof(ILayoutController));
			if (components.Count == 0)
			{
				return;
			}
			foreach (Component component in components)
			{
				if (component is ILayoutSelfController)
				{
					action(component);
				}
			}
			foreach (Component component in components)
			{
				if (!(component is ILayoutSelfController))
				{
					action(component);
				}
			}
			foreach (Transform child in rect)
			{
				PerformLayoutControl(child as RectTransform, action);
			}
		}

		// Bottom up: the children's sizes are known before their parent's.
		private static void PerformLayoutCalculation(RectTransform rect, Action<Component> action)
		{
			if (rect == null)
			{
				return;
			}
			List<Component> components = EnabledComponents(rect, typeof(ILayoutElement));
			if (components.Count == 0 && rect.GetComponent(typeof(ILayoutGroup)) == null)
			{
				return;
			}
			foreach (Transform child in rect)
			{
				PerformLayoutCalculation(child as RectTransform, action);
			}
			foreach (Component component in components)
			{
				action(component);
			}
		}

		// Marks the outermost enabled layout group above rect (or rect itself when it controls a layout).
		public static void MarkLayoutForRebuild(RectTransform rect)
		{
			if (rect == null)
			{
				return;
			}
			RectTransform layoutRoot = rect;
			for (RectTransform parent = layoutRoot.parent as RectTransform; parent != null; parent = parent.parent as RectTransform)
			{
				if (!HasEnabled(parent, typeof(ILayoutGroup)))
				{
					break;
				}
				layoutRoot = parent;
			}
			if (layoutRoot == rect && !HasEnabled(layoutRoot, typeof(ILayoutController)))
			{
				return;
			}
			CanvasUpdateRegistry.RegisterLayoutRoot(layoutRoot);
		}

		private static bool HasEnabled(RectTransform rect, Type type)
		{
			foreach (Component component in rect.GetComponents(type))
			{
				Behaviour behaviour = component as Behaviour;
				if (behaviour != null && behaviour.isActiveAndEnabled)
				{
					return true;
				}
			}
			return false;
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
	{
		[SerializeField]
		private bool m_IgnoreLayout;

		[SerializeField]
		private float m_MinWidth = -1f;

		[SerializeField]
		private float m_MinHeight = -1f;

		[SerializeField]
		private float m_PreferredWidth = -1f;

		[SerializeField]
		private float m_PreferredHeight = -1f;

		[SerializeField]
		private float m_FlexibleWidth = -1f;

		[SerializeField]
		private float m_FlexibleHeight = -1f;

		[SerializeField]
		private int m_LayoutPriority = 1;

		protected LayoutElement()
		{
		}

		public virtual bool ignoreLayout
		{
			get { return m_IgnoreLayout; }
			set
			{
				m_IgnoreLayout = value;
				SetDirty();
			}
		}

		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public virtual void CalculateLayoutInputVertical()
		{
		}

		public virtual float minWidth
		{
			get { return m_MinWidth; }
			set
			{
				m_MinWidth = value;
				SetDirty();
			}
		}

		public virtual float minHeight
		{
			get { return m_MinHeight; }
			set
			{
				m_MinHeight = value;
				SetDirty();
			}
		}

		public virtual float preferredWidth
		{
			get { return m_PreferredWidth; }
			set
			{
				m_PreferredWidth = value;
				SetDirty();
			}
		}

		public virtual float preferredHeight
		{
			get { return m_PreferredHeight; }
			set
			{
				m_PreferredHeight = value;
				SetDirty();
			}
		}

		public virtual float flexibleWidth
		{
			get { return m_FlexibleWidth; }
			set
			{
				m_FlexibleWidth = value;
				SetDirty();
			}
		}

		public virtual float flexibleHeight
		{
			get { return m_FlexibleHeight; }
			set
			{
				m_FlexibleHeight = value;
				SetDirty();
			}
		}

		public virtual int layoutPriority
		{
			get { return m_LayoutPriority; }
			set
			{
				m_LayoutPriority = value;
				SetDirty();
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetDirty();
		}

		protected override void OnDisable()
		{
			SetDirty();
			base.OnDisable();
		}

		protected void SetDirty()
		{
			if (!IsActive())
			{
				return;
			}
			LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
	{
		public enum FitMode
		{
			Unconstrained,
			MinSize,
			PreferredSize
		}

		[SerializeField]
		protected FitMode m_HorizontalFit = FitMode.Unconstrained;

		[SerializeField]
		protected FitMode m_VerticalFit = FitMode.Unconstrained;

		protected ContentSizeFitter()
		{
		}

		public FitMode horizontalFit
		{
			get { return m_HorizontalFit; }
			set
			{
				m_HorizontalFit = value;
				SetDirty();
			}
		}

		public FitMode verticalFit
		{
			get { return m_VerticalFit; }
			set
			{
				m_VerticalFit = value;
				SetDirty();
			}
		}

		private RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetDirty();
		}

		protected override void OnDisable()
		{
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			base.OnDisable();
		}

		private void HandleSelfFittingAlongAxis(int axis)
		{
			FitMode fitting = axis == 0 ? m_HorizontalFit : m_VerticalFit;
			if (fitting == FitMode.Unconstrained)
			{
				return;
			}
			float size = fitting == FitMode.MinSize ? LayoutUtility.GetMinSize(rectTransform, axis) : LayoutUtility.GetPreferredSize(rectTransform, axis);
			rectTransform.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
		}

		public virtual void SetLayoutHorizontal()
		{
			HandleSelfFittingAlongAxis(0);
		}

		public virtual void SetLayoutVertical()
		{
			HandleSelfFittingAlongAxis(1);
		}

		protected void SetDirty()
		{
			if (!IsActive())
			{
				return;
			}
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
		}
	}
}
