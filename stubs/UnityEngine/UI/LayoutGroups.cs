// Part of the plain stand-in of the Unity engine: the layout groups, which size and place their active children as Unity's do.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
	{
		private static readonly List<LayoutGroup> s_EnabledGroups = new List<LayoutGroup>();

		[SerializeField]
		protected RectOffset m_Padding = new RectOffset();

		[SerializeField]
		protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

		[NonSerialized]
		private Vector2 m_TotalMinSize = Vector2.zero;

		[NonSerialized]
		private Vector2 m_TotalPreferredSize = Vector2.zero;

		[NonSerialized]
		private Vector2 m_TotalFlexibleSize = Vector2.zero;

		[NonSerialized]
		private List<RectTransform> m_RectChildren = new List<RectTransform>();

		[NonSerialized]
		private int m_ChildrenSignature;

		protected LayoutGroup()
		{
			if (m_Padding == null)
			{
				m_Padding = new RectOffset();
			}
		}

		public RectOffset padding
		{
			get { return m_Padding; }
			set { SetProperty(ref m_Padding, value); }
		}

		public TextAnchor childAlignment
		{
			get { return m_ChildAlignment; }
			set { SetProperty(ref m_ChildAlignment, value); }
		}

		protected RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		protected List<RectTransform> rectChildren
		{
			get { return m_RectChildren; }
		}

		// The active children that do not ignore the layout.
		public virtual void CalculateLayoutInputHorizontal()
		{
			m_RectChildren.Clear();
			foreach (Transform child in rectTransform)
			{
				RectTransform rect = child as RectTransform;
				if (rect == null || !rect.gameObject.activeInHierarchy)
				{
					continue;
				}
				bool ignore = false;
				foreach (Component component in rect.GetComponents(typeof(ILayoutIgnorer)))
				{
					Behaviour behaviour = component as Behaviour;
					if ((behaviour == null || behaviour.isActiveAndEnabled) && ((ILayoutIgnorer)component).ignoreLayout)
					{
						ignore = true;
						break;
					}
				}
				if (!ignore)
				{
					m_RectChildren.Add(rect);
				}
			}
			m_ChildrenSignature = ChildrenSignature();
		}

		public abstract void CalculateLayoutInputVertical();

		public virtual float minWidth
		{
			get { return GetTotalMinSize(0); }
		}

		public virtual float preferredWidth
		{
			get { return GetTotalPreferredSize(0); }
		}

		public virtual float flexibleWidth
		{
			get { return GetTotalFlexibleSize(0); }
		}

		public virtual float minHeight
		{
			get { return GetTotalMinSize(1); }
		}

		public virtual float preferredHeight
		{
			get { return GetTotalPreferredSize(1); }
		}

		public virtual float flexibleHeight
		{
			get { return GetTotalFlexibleSize(1); }
		}

		public virtual int layoutPriority
		{
			get { return 0; }
		}

		public abstract void SetLayoutHorizontal();

		public abstract void SetLayoutVertical();

		protected override void OnEnable()
		{
			base.OnEnable();
			if (!s_EnabledGroups.Contains(this))
			{
				s_EnabledGroups.Add(this);
			}
			SetDirty();
		}

		protected override void OnDisable()
		{
			s_EnabledGroups.Remove(this);
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			base.OnDisable();
		}

		protected override void OnDidApplyAnimationProperties()
		{
			SetDirty();
		}

		protected virtual void OnTransformChildrenChanged()
		{
			SetDirty();
		}

		protected float GetTotalMinSize(int axis)
		{
			return AxisUtility.Get(m_TotalMinSize, axis);
		}

		protected float GetTotalPreferredSize(int axis)
		{
			return AxisUtility.Get(m_TotalPreferredSize, axis);
		}

		protected float GetTotalFlexibleSize(int axis)
		{
			return AxisUtility.Get(m_TotalFlexibleSize, axis);
		}

		protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
		{
			float requiredSpace = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
			float availableSpace = AxisUtility.Get(rectTransform.rect.size, axis);
			float surplusSpace = availableSpace - requiredSpace;
			return (axis == 0 ? padding.left : padding.top) + surplusSpace * GetAlignmentOnAxis(axis);
		}

		protected float GetAlignmentOnAxis(int axis)
		{
			return axis == 0 ? ((int)childAlignment % 3) * 0.5f : ((int)childAlignment / 3) * 0.5f;
		}

		protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
		{
			m_TotalMinSize = AxisUtility.With(m_TotalMinSize, axis, totalMin);
			m_TotalPreferredSize = AxisUtility.With(m_TotalPreferredSize, axis, totalPreferred);
			m_TotalFlexibleSize = AxisUtility.With(m_TotalFlexibleSize, axis, totalFlexible);
		}

		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
		{
			if (rect == null)
			{
				return;
			}
			SetInsetAndSizeFromParentEdge(rect, axis, pos, AxisUtility.Get(rect.sizeDelta, axis));
		}

		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
		{
			if (rect == null)
			{
				return;
			}
			SetInsetAndSizeFromParentEdge(rect, axis, pos, size);
		}

		// Unity's RectTransform.SetInsetAndSizeFromParentEdge for the left (axis 0) or top (axis 1) edge: anchored to
		// that edge, inset from it by pos, size long.
		private static void SetInsetAndSizeFromParentEdge(RectTransform rect, int axis, float inset, float size)
		{
			float anchor = axis == 1 ? 1f : 0f;
			rect.anchorMin = AxisUtility.With(rect.anchorMin, axis, anchor);
			rect.anchorMax = AxisUtility.With(rect.anchorMax, axis, anchor);
			rect.sizeDelta = AxisUtility.With(rect.sizeDelta, axis, size);
			float pivot = AxisUtility.Get(rect.pivot, axis);
			float position = axis == 1 ? -inset - size * (1f - pivot) : inset + size * pivot;
			rect.anchoredPosition = AxisUtility.With(rect.anchoredPosition, axis, position);
		}

		protected void SetProperty<T>(ref T currentValue, T newValue)
		{
			if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
			{
				return;
			}
			currentValue = newValue;
			SetDirty();
		}

		protected void SetDirty()
		{
			if (!IsActive())
			{
				return;
			}
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
		}

		private int ChildrenSignature()
		{
			int signature = 17;
			foreach (Transform child in rectTransform)
			{
				signature = signature * 31 + (child.gameObject.activeSelf ? child.GetInstanceID() : -child.GetInstanceID());
			}
			return signature;
		}

		// Unity lays a group out again when its children change (OnTransformChildrenChanged); the stand-in compares
		// the children before each canvas update.
		internal static void MarkGroupsWithChangedChildren()
		{
			foreach (LayoutGroup group in s_EnabledGroups.ToArray())
			{
				if (group == null)
				{
					s_EnabledGroups.Remove(group);
					continue;
				}
				if (group.IsActive() && group.ChildrenSignature() != group.m_ChildrenSignature)
				{
					group.SetDirty();
				}
			}
		}
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField]
		protected float m_Spacing;

		[SerializeField]
		protected bool m_ChildForceExpandWidth = true;

		[SerializeField]
		protected bool m_ChildForceExpandHeight = true;

		[SerializeField]
		protected bool m_ChildControlWidth = true;

		[SerializeField]
		protected bool m_ChildControlHeight = true;

		public float spacing
		{
			get { return m_Spacing; }
			set { SetProperty(ref m_Spacing, value); }
		}

		public bool childForceExpandWidth
		{
			get { return m_ChildForceExpandWidth; }
			set { SetProperty(ref m_ChildForceExpandWidth, value); }
		}

		public bool childForceExpandHeight
		{
			get { return m_ChildForceExpandHeight; }
			set { SetProperty(ref m_ChildForceExpandHeight, value); }
		}

		public bool childControlWidth
		{
			get { return m_ChildControlWidth; }
			set { SetProperty(ref m_ChildControlWidth, value); }
		}

		public bool childControlHeight
		{
			get { return m_ChildControlHeight; }
			set { SetProperty(ref m_ChildControlHeight, value); }
		}

		protected void CalcAlongAxis(int axis, bool isVertical)
		{
			float combinedPadding = axis == 0 ? padding.horizontal : padding.vertical;
			bool controlSize = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
			bool childForceExpandSize = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
			float totalMin = combinedPadding;
			float totalPreferred = combinedPadding;
			float totalFlexible = 0f;
			bool alongOtherAxis = isVertical ^ (axis == 1);
			foreach (RectTransform child in rectChildren)
			{
				float min;
				float preferred;
				float flexible;
				GetChildSizes(child, axis, controlSize, childForceExpandSize, out min, out preferred, out flexible);
				if (alongOtherAxis)
				{
					totalMin = Mathf.Max(min + combinedPadding, totalMin);
					totalPreferred = Mathf.Max(preferred + combinedPadding, totalPreferred);
					totalFlexible = Mathf.Max(flexible, totalFlexible);
				}
				else
				{
					totalMin += min + spacing;
					totalPreferred += preferred + spacing;
					totalFlexible += flexible;
				}
			}
			if (!alongOtherAxis && rectChildren.Count > 0)
			{
				totalMin -= spacing;
				totalPreferred -= spacing;
			}
			totalPreferred = Mathf.Max(totalMin, totalPreferred);
			SetLayoutInputForAxis(totalMin, totalPreferred, totalFlexible, axis);
		}

		protected void SetChildrenAlongAxis(int axis, bool isVertical)
		{
			float size = AxisUtility.Get(rectTransform.rect.size, axis);
			bool controlSize = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
			bool childForceExpandSize = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
			float alignmentOnAxis = GetAlignmentOnAxis(axis);
			bool alongOtherAxis = isVertical ^ (axis == 1);
			if (alongOtherAxis)
			{
				float innerSize = size - (axis == 0 ? padding.horizontal : padding.vertical);
				foreach (RectTransform child in rectChildren)
				{
					float min;
					float preferred;
					float flexible;
					GetChildSizes(child, axis, controlSize, childForceExpandSize, out min, out preferred, out flexible);
					float requiredSpace = Mathf.Clamp(innerSize, min, flexible > 0f ? size : preferred);
					float startOffset = GetStartOffset(axis, requiredSpace);
					if (controlSize)
					{
						SetChildAlongAxis(child, axis, startOffset, requiredSpace);
					}
					else
					{
						float offsetInCell = (requiredSpace - AxisUtility.Get(child.sizeDelta, axis)) * alignmentOnAxis;
						SetChildAlongAxis(child, axis, startOffset + offsetInCell);
					}
				}
				return;
			}
			float pos = axis == 0 ? padding.left : padding.top;
			if (GetTotalFlexibleSize(axis) == 0f && GetTotalPreferredSize(axis) < size)
			{
				pos = GetStartOffset(axis, GetTotalPreferredSize(axis) - (axis == 0 ? padding.horizontal : padding.vertical));
			}
			float minMaxLerp = 0f;
			if (GetTotalMinSize(axis) != GetTotalPreferredSize(axis))
			{
				minMaxLerp = Mathf.Clamp01((size - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));
			}
			float itemFlexibleMultiplier = 0f;
			if (size > GetTotalPreferredSize(axis) && GetTotalFlexibleSize(axis) > 0f)
			{
				itemFlexibleMultiplier = (size - GetTotalPreferredSize(axis)) / GetTotalFlexibleSize(axis);
			}
			foreach (RectTransform child in rectChildren)
			{
				float min;
				float preferred;
				float flexible;
				GetChildSizes(child, axis, controlSize, childForceExpandSize, out min, out preferred, out flexible);
				float childSize = Mathf.Lerp(min, preferred, minMaxLerp) + flexible * itemFlexibleMultiplier;
				if (controlSize)
				{
					SetChildAlongAxis(child, axis, pos, childSize);
				}
				else
				{
					float offsetInCell = (childSize - AxisUtility.Get(child.sizeDelta, axis)) * alignmentOnAxis;
					SetChildAlongAxis(child, axis, pos + offsetInCell);
				}
				pos += childSize + spacing;
			}
		}

		private static void GetChildSizes(RectTransform child, int axis, bool controlSize, bool childForceExpand, out float min, out float preferred, out float flexible)
		{
			if (!controlSize)
			{
				min = AxisUtility.Get(child.sizeDelta, axis);
				preferred = min;
				flexible = 0f;
			}
			else
			{
				min = LayoutUtility.GetMinSize(child, axis);
				preferred = LayoutUtility.GetPreferredSize(child, axis);
				flexible = LayoutUtility.GetFlexibleSize(child, axis);
			}
			if (childForceExpand)
			{
				flexible = Mathf.Max(flexible, 1f);
			}
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		protected HorizontalLayoutGroup()
		{
		}

		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			CalcAlongAxis(0, false);
		}

		public override void CalculateLayoutInputVertical()
		{
			CalcAlongAxis(1, false);
		}

		public override void SetLayoutHorizontal()
		{
			SetChildrenAlongAxis(0, false);
		}

		public override void SetLayoutVertical()
		{
			SetChildrenAlongAxis(1, false);
		}
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		protected VerticalLayoutGroup()
		{
		}

		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			CalcAlongAxis(0, true);
		}

		public override void CalculateLayoutInputVertical()
		{
			CalcAlongAxis(1, true);
		}

		public override void SetLayoutHorizontal()
		{
			SetChildrenAlongAxis(0, true);
		}

		public override void SetLayoutVertical()
		{
			SetChildrenAlongAxis(1, true);
		}
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Corner
		{
			UpperLeft = 0,
			UpperRight = 1,
			LowerLeft = 2,
			LowerRight = 3
		}

		public enum Axis
		{
			Horizontal = 0,
			Vertical = 1
		}

		public enum Constraint
		{
			Flexible = 0,
			FixedColumnCount = 1,
			FixedRowCount = 2
		}

		[SerializeField]
		protected Corner m_StartCorner = Corner.UpperLeft;

		[SerializeField]
		protected Axis m_StartAxis = Axis.Horizontal;

		[SerializeField]
		protected Vector2 m_CellSize = new Vector2(100f, 100f);

		[SerializeField]
		protected Vector2 m_Spacing = Vector2.zero;

		[SerializeField]
		protected Constraint m_Constraint = Constraint.Flexible;

		[SerializeField]
		protected int m_ConstraintCount = 2;

		protected GridLayoutGroup()
		{
		}

		public Corner startCorner
		{
			get { return m_StartCorner; }
			set { SetProperty(ref m_StartCorner, value); }
		}

		public Axis startAxis
		{
			get { return m_StartAxis; }
			set { SetProperty(ref m_StartAxis, value); }
		}

		public Vector2 cellSize
		{
			get { return m_CellSize; }
			set { SetProperty(ref m_CellSize, value); }
		}

		public Vector2 spacing
		{
			get { return m_Spacing; }
			set { SetProperty(ref m_Spacing, value); }
		}

		public Constraint constraint
		{
			get { return m_Constraint; }
			set { SetProperty(ref m_Constraint, value); }
		}

		public int constraintCount
		{
			get { return m_ConstraintCount; }
			set { SetProperty(ref m_ConstraintCount, Mathf.Max(1, value)); }
		}

		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			int minColumns;
			int preferredColumns;
			if (m_Constraint == Constraint.FixedColumnCount)
			{
				minColumns = preferredColumns = m_ConstraintCount;
			}
			else if (m_Constraint == Constraint.FixedRowCount)
			{
				minColumns = preferredColumns = Mathf.CeilToInt(rectChildren.Count / (float)m_ConstraintCount - 0.001f);
			}
			else
			{
				minColumns = 1;
				preferredColumns = Mathf.CeilToInt(Mathf.Sqrt(rectChildren.Count));
			}
			SetLayoutInputForAxis(
				padding.horizontal + (cellSize.x + spacing.x) * minColumns - spacing.x,
				padding.horizontal + (cellSize.x + spacing.x) * preferredColumns - spacing.x,
				-1f, 0);
		}

		public override void CalculateLayoutInputVertical()
		{
			int minRows;
			if (m_Constraint == Constraint.FixedColumnCount)
			{
				minRows = Mathf.CeilToInt(rectChildren.Count / (float)m_ConstraintCount - 0.001f);
			}
			else if (m_Constraint == Constraint.FixedRowCount)
			{
				minRows = m_ConstraintCount;
			}
			else
			{
				float width = rectTransform.rect.size.x;
				int cellCountX = Mathf.Max(1, Mathf.FloorToInt((width - padding.horizontal + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
				minRows = Mathf.CeilToInt(rectChildren.Count / (float)cellCountX);
			}
			float minSpace = padding.vertical + (cellSize.y + spacing.y) * minRows - spacing.y;
			SetLayoutInputForAxis(minSpace, minSpace, -1f, 1);
		}

		public override void SetLayoutHorizontal()
		{
			SetCellsAlongAxis(0);
		}

		public override void SetLayoutVertical()
		{
			SetCellsAlongAxis(1);
		}

		private void SetCellsAlongAxis(int axis)
		{
			// The horizontal pass only sizes the cells; the vertical pass places them, once both sizes are known.
			if (axis == 0)
			{
				foreach (RectTransform rect in rectChildren)
				{
					rect.anchorMin = Vector2.up;
					rect.anchorMax = Vector2.up;
					rect.sizeDelta = cellSize;
				}
				return;
			}
			float width = rectTransform.rect.size.x;
			float height = rectTransform.rect.size.y;
			int count = rectChildren.Count;
			int cellCountX;
			int cellCountY;
			if (m_Constraint == Constraint.FixedColumnCount)
			{
				cellCountX = m_ConstraintCount;
				cellCountY = count > cellCountX ? count / cellCountX + (count % cellCountX > 0 ? 1 : 0) : 1;
			}
			else if (m_Constraint == Constraint.FixedRowCount)
			{
				cellCountY = m_ConstraintCount;
				cellCountX = count > cellCountY ? count / cellCountY + (count % cellCountY > 0 ? 1 : 0) : 1;
			}
			else
			{
				cellCountX = cellSize.x + spacing.x <= 0f ? int.MaxValue : Mathf.Max(1, Mathf.FloorToInt((width - padding.horizontal + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
				cellCountY = cellSize.y + spacing.y <= 0f ? int.MaxValue : Mathf.Max(1, Mathf.FloorToInt((height - padding.vertical + spacing.y + 0.001f) / (cellSize.y + spacing.y)));
			}
			int cornerX = (int)startCorner % 2;
			int cornerY = (int)startCorner / 2;
			int cellsPerMainAxis;
			int actualCellCountX;
			int actualCellCountY;
			if (startAxis == Axis.Horizontal)
			{
				cellsPerMainAxis = cellCountX;
				actualCellCountX = Mathf.Clamp(cellCountX, 1, Mathf.Max(1, count));
				actualCellCountY = Mathf.Clamp(cellCountY, 1, Mathf.Max(1, Mathf.CeilToInt(count / (float)cellsPerMainAxis)));
			}
			else
			{
				cellsPerMainAxis = cellCountY;
				actualCellCountY = Mathf.Clamp(cellCountY, 1, Mathf.Max(1, count));
				actualCellCountX = Mathf.Clamp(cellCountX, 1, Mathf.Max(1, Mathf.CeilToInt(count / (float)cellsPerMainAxis)));
			}
			Vector2 requiredSpace = new Vector2(
				actualCellCountX * cellSize.x + (actualCellCountX - 1) * spacing.x,
				actualCellCountY * cellSize.y + (actualCellCountY - 1) * spacing.y);
			Vector2 startOffset = new Vector2(GetStartOffset(0, requiredSpace.x), GetStartOffset(1, requiredSpace.y));
			for (int i = 0; i < count; i++)
			{
				int positionX;
				int positionY;
				if (startAxis == Axis.Horizontal)
				{
					positionX = i % cellsPerMainAxis;
					positionY = i / cellsPerMainAxis;
				}
				else
				{
					positionX = i / cellsPerMainAxis;
					positionY = i % cellsPerMainAxis;
				}
				if (cornerX == 1)
				{
					positionX = actualCellCountX - 1 - positionX;
				}
				if (cornerY == 1)
				{
					positionY = actualCellCountY - 1 - positionY;
				}
				SetChildAlongAxis(rectChildren[i], 0, startOffset.x + (cellSize.x + spacing.x) * positionX, cellSize.x);
				SetChildAlongAxis(rectChildren[i], 1, startOffset.y + (cellSize.y + spacing.y) * positionY, cellSize.y);
			}
		}
	}
}
