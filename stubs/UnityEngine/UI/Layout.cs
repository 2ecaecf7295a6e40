// Part of the plain stand-in of the Unity engine: LayoutRebuilder, LayoutElement and ContentSizeFitter.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public static class LayoutRebuilder
	{
		// Sizes are worked out from the deepest groups up, then set from the root down.
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
			if (layoutRoot == null)
			{
				return;
			}
			List<UIBehaviour> controllers = new List<UIBehaviour>();
			Collect(layoutRoot, controllers);
			// This stub measures both axes before setting either. Unity measures and sets the
			// horizontal axis fully before it measures the vertical one, so heights can depend on
			// the widths just given.
			for (int i = controllers.Count - 1; i >= 0; i--)
			{
				LayoutGroup group = controllers[i] as LayoutGroup;
				if (group != null)
				{
					group.CalculateLayoutInputHorizontal();
					group.CalculateLayoutInputVertical();
				}
			}
			foreach (UIBehaviour controller in controllers)
			{
				ContentSizeFitter fitter = controller as ContentSizeFitter;
				if (fitter != null)
				{
					fitter.SetLayoutHorizontal();
					fitter.SetLayoutVertical();
				}
				LayoutGroup group = controller as LayoutGroup;
				if (group != null)
				{
					group.SetLayoutHorizontal();
					group.SetLayoutVertical();
				}
			}
		}

		private static void Collect(Transform t, List<UIBehaviour> controllers)
		{
			if (!t.gameObject.activeInHierarchy)
			{
				return;
			}
			foreach (UIBehaviour b in t.GetComponents<UIBehaviour>())
			{
				// This stub runs only these two kinds of controller; Unity also runs other layout
				// controllers, such as AspectRatioFitter and ScrollRect.
				if ((b is LayoutGroup || b is ContentSizeFitter) && b.enabled)
				{
					controllers.Add(b);
				}
			}
			for (int i = 0; i < t.childCount; i++)
			{
				Collect(t.GetChild(i), controllers);
			}
		}
	}

	// The sizes a layout group gives this object; a negative value means "not set".
	public class LayoutElement : UIBehaviour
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

		public bool ignoreLayout
		{
			get { return m_IgnoreLayout; }
			set { m_IgnoreLayout = value; }
		}

		public float minWidth
		{
			get { return m_MinWidth; }
			set { m_MinWidth = value; }
		}

		public float minHeight
		{
			get { return m_MinHeight; }
			set { m_MinHeight = value; }
		}

		public float preferredWidth
		{
			get { return m_PreferredWidth; }
			set { m_PreferredWidth = value; }
		}

		public float preferredHeight
		{
			get { return m_PreferredHeight; }
			set { m_PreferredHeight = value; }
		}

		public float flexibleWidth
		{
			get { return m_FlexibleWidth; }
			set { m_FlexibleWidth = value; }
		}

		public float flexibleHeight
		{
			get { return m_FlexibleHeight; }
			set { m_FlexibleHeight = value; }
		}
	}

	// Sizes its own rectangle to the minimum or preferred size of what it holds (its layout group, text or image).
	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode
		{
			Unconstrained,
			MinSize,
			PreferredSize
		}

		[SerializeField]
		private FitMode m_HorizontalFit = FitMode.Unconstrained;

		[SerializeField]
		private FitMode m_VerticalFit = FitMode.Unconstrained;

		public FitMode horizontalFit
		{
			get { return m_HorizontalFit; }
			set { m_HorizontalFit = value; }
		}

		public FitMode verticalFit
		{
			get { return m_VerticalFit; }
			set { m_VerticalFit = value; }
		}

		public virtual void SetLayoutHorizontal()
		{
			Fit(0, m_HorizontalFit);
		}

		public virtual void SetLayoutVertical()
		{
			Fit(1, m_VerticalFit);
		}

		private void Fit(int axis, FitMode mode)
		{
			RectTransform rect = transform as RectTransform;
			if (rect == null || mode == FitMode.Unconstrained)
			{
				return;
			}
			float size = mode == FitMode.MinSize ? LayoutSizes.Min(rect, axis) : LayoutSizes.Preferred(rect, axis);
			rect.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
		}
	}

	// What an object asks of a layout: from its LayoutElement, else from its own layout group, text or image, else nothing.
	internal static class LayoutSizes
	{
		internal static bool Ignored(RectTransform rect)
		{
			LayoutElement element = Element(rect);
			return element != null && element.ignoreLayout;
		}

		internal static float Min(RectTransform rect, int axis)
		{
			LayoutElement element = Element(rect);
			float set = element == null ? -1f : (axis == 0 ? element.minWidth : element.minHeight);
			if (set >= 0f)
			{
				return set;
			}
			LayoutGroup group = Group(rect);
			return group == null ? 0f : (axis == 0 ? group.minWidth : group.minHeight);
		}

		internal static float Preferred(RectTransform rect, int axis)
		{
			LayoutElement element = Element(rect);
			float set = element == null ? -1f : (axis == 0 ? element.preferredWidth : element.preferredHeight);
			return Mathf.Max(set >= 0f ? set : Content(rect, axis), Min(rect, axis));
		}

		internal static float Flexible(RectTransform rect, int axis)
		{
			LayoutElement element = Element(rect);
			float set = element == null ? -1f : (axis == 0 ? element.flexibleWidth : element.flexibleHeight);
			if (set >= 0f)
			{
				return set;
			}
			LayoutGroup group = Group(rect);
			return group == null ? 0f : (axis == 0 ? group.flexibleWidth : group.flexibleHeight);
		}

		// The preferred size of the object's own content; 0 when it has none to measure.
		private static float Content(RectTransform rect, int axis)
		{
			// This stub takes the first of group, text and image. Unity takes the largest value
			// among the object's layout elements of the highest priority.
			LayoutGroup group = Group(rect);
			if (group != null)
			{
				return axis == 0 ? group.preferredWidth : group.preferredHeight;
			}
			Text text = rect.GetComponent<Text>();
			if (text != null && text.enabled)
			{
				return axis == 0 ? text.preferredWidth : text.preferredHeight;
			}
			Image image = rect.GetComponent<Image>();
			if (image != null && image.enabled && image.overrideSprite != null)
			{
				return axis == 0 ? image.preferredWidth : image.preferredHeight;
			}
			return 0f;
		}

		private static LayoutElement Element(RectTransform rect)
		{
			LayoutElement element = rect.GetComponent<LayoutElement>();
			return element != null && element.enabled ? element : null;
		}

		private static LayoutGroup Group(RectTransform rect)
		{
			LayoutGroup group = rect.GetComponent<LayoutGroup>();
			return group != null && group.enabled ? group : null;
		}
	}
}
