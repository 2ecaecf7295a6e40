// Part of the plain stand-in of the Unity engine: the layout groups, which place their active children in a row, a column or a grid.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// Positions are measured from the top-left corner inside the padding; each placed child is anchored there.
	// A group lays out when it is enabled, when a setting changes, and through LayoutRebuilder or
	// Canvas.ForceUpdateCanvases: first CalculateLayoutInput* (its own sizes), then SetLayout* (the children's).
	public abstract class LayoutGroup : UIBehaviour
	{
		[SerializeField]
		private RectOffset m_Padding = new RectOffset();

		[SerializeField]
		private TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

		private readonly List<RectTransform> m_RectChildren = new List<RectTransform>();

		[System.NonSerialized]
		private Vector2 m_Min;

		[System.NonSerialized]
		private Vector2 m_Preferred;

		[System.NonSerialized]
		private Vector2 m_Flexible;

		public RectOffset padding
		{
			get { return m_Padding; }
			// A null padding becomes an empty one here; Unity stores the value as given.
			set { m_Padding = value ?? new RectOffset(); Relayout(); }
		}

		public TextAnchor childAlignment
		{
			get { return m_ChildAlignment; }
			set { m_ChildAlignment = value; Relayout(); }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		// The active children that take part in the layout, as of the last CalculateLayoutInputHorizontal.
		protected List<RectTransform> rectChildren
		{
			get { return m_RectChildren; }
		}

		public float minWidth
		{
			get { return m_Min.x; }
		}

		public float preferredWidth
		{
			get { return m_Preferred.x; }
		}

		public float flexibleWidth
		{
			get { return m_Flexible.x; }
		}

		public float minHeight
		{
			get { return m_Min.y; }
		}

		public float preferredHeight
		{
			get { return m_Preferred.y; }
		}

		public float flexibleHeight
		{
			get { return m_Flexible.y; }
		}

		public virtual void CalculateLayoutInputHorizontal()
		{
			m_RectChildren.Clear();
			for (int i = 0; i < transform.childCount; i++)
			{
				RectTransform child = transform.GetChild(i) as RectTransform;
				if (child != null && child.gameObject.activeInHierarchy && !LayoutSizes.Ignored(child))
				{
					m_RectChildren.Add(child);
				}
			}
		}

		public abstract void CalculateLayoutInputVertical();

		public abstract void SetLayoutHorizontal();

		public abstract void SetLayoutVertical();

		protected override void OnEnable()
		{
			base.OnEnable();
			Relayout();
		}

		internal void Relayout()
		{
			if (rectTransform != null && isActiveAndEnabled)
			{
				// This stub rebuilds at once from this group down. Unity's setters and OnEnable
				// only mark the layout dirty, and the rebuild later starts from the topmost layout
				// group above before the canvas renders.
				LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
			}
		}

		internal void SetSizes(int axis, float min, float preferred, float flexible)
		{
			m_Min = With(m_Min, axis, min);
			m_Preferred = With(m_Preferred, axis, preferred);
			m_Flexible = With(m_Flexible, axis, flexible);
		}

		internal float PaddingOn(int axis)
		{
			return axis == 0 ? m_Padding.horizontal : m_Padding.vertical;
		}

		internal float InnerSize(int axis)
		{
			Rect r = rectTransform.rect;
			return (axis == 0 ? r.width : r.height) - PaddingOn(axis);
		}

		// Where content of the given length starts on the axis, after the padding and the alignment.
		internal float StartOf(int axis, float used)
		{
			int anchor = (int)m_ChildAlignment;
			float along = axis == 0 ? (anchor % 3) * 0.5f : (anchor / 3) * 0.5f;
			return (axis == 0 ? m_Padding.left : m_Padding.top) + (InnerSize(axis) - used) * along;
		}

		// Puts child at position (from the top-left) with the given size on the axis.
		internal static void Place(RectTransform child, int axis, float position, float size)
		{
			float corner = axis == 0 ? 0f : 1f;
			child.anchorMin = With(child.anchorMin, axis, corner);
			child.anchorMax = With(child.anchorMax, axis, corner);
			child.sizeDelta = With(child.sizeDelta, axis, size);
			float anchored = axis == 0 ? position + size * child.pivot.x : -(position + size * (1f - child.pivot.y));
			child.anchoredPosition = With(child.anchoredPosition, axis, anchored);
		}

		internal static float SizeOf(RectTransform child, int axis)
		{
			return axis == 0 ? child.rect.width : child.rect.height;
		}

		internal static float On(Vector2 v, int axis)
		{
			return axis == 0 ? v.x : v.y;
		}

		internal static Vector2 With(Vector2 v, int axis, float value)
		{
			return axis == 0 ? new Vector2(value, v.y) : new Vector2(v.x, value);
		}
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField]
		private float m_Spacing;

		[SerializeField]
		private bool m_ChildForceExpandWidth = true;

		[SerializeField]
		private bool m_ChildForceExpandHeight = true;

		[SerializeField]
		private bool m_ChildControlWidth = true;

		[SerializeField]
		private bool m_ChildControlHeight = true;

		public float spacing
		{
			get { return m_Spacing; }
			set { m_Spacing = value; Relayout(); }
		}

		public bool childForceExpandWidth
		{
			get { return m_ChildForceExpandWidth; }
			set { m_ChildForceExpandWidth = value; Relayout(); }
		}

		public bool childForceExpandHeight
		{
			get { return m_ChildForceExpandHeight; }
			set { m_ChildForceExpandHeight = value; Relayout(); }
		}

		public bool childControlWidth
		{
			get { return m_ChildControlWidth; }
			set { m_ChildControlWidth = value; Relayout(); }
		}

		public bool childControlHeight
		{
			get { return m_ChildControlHeight; }
			set { m_ChildControlHeight = value; Relayout(); }
		}

		// The axis along which the children follow each other: 0 for a row, 1 for a column.
		internal virtual int MainAxis
		{
			get { return 1; }
		}

		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			Measure(0);
		}

		public override void CalculateLayoutInputVertical()
		{
			Measure(1);
		}

		public override void SetLayoutHorizontal()
		{
			Arrange(0);
		}

		public override void SetLayoutVertical()
		{
			Arrange(1);
		}

		private bool Controls(int axis)
		{
			return axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
		}

		private bool Expands(int axis)
		{
			return axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
		}

		private void ChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible)
		{
			if (Controls(axis))
			{
				min = LayoutSizes.Min(child, axis);
				preferred = LayoutSizes.Preferred(child, axis);
			}
			else
			{
				// When this group does not control the axis, this stub uses the child's rect size
				// and still reads its flexible size below. In that case Unity uses sizeDelta and a
				// flexible size of 0.
				min = preferred = SizeOf(child, axis);
			}
			flexible = LayoutSizes.Flexible(child, axis);
			if (Expands(axis))
			{
				flexible = Mathf.Max(flexible, 1f);
			}
		}

		// Along the main axis the sizes add up with the spacing; across it the largest child counts.
		private void Measure(int axis)
		{
			bool along = axis == MainAxis;
			float min = 0f;
			float preferred = 0f;
			float flexible = 0f;
			foreach (RectTransform child in rectChildren)
			{
				float childMin, childPreferred, childFlexible;
				ChildSizes(child, axis, out childMin, out childPreferred, out childFlexible);
				min = along ? min + childMin : Mathf.Max(min, childMin);
				preferred = along ? preferred + childPreferred : Mathf.Max(preferred, childPreferred);
				flexible = along ? flexible + childFlexible : Mathf.Max(flexible, childFlexible);
			}
			if (along && rectChildren.Count > 1)
			{
				min += m_Spacing * (rectChildren.Count - 1);
				preferred += m_Spacing * (rectChildren.Count - 1);
			}
			SetSizes(axis, min + PaddingOn(axis), preferred + PaddingOn(axis), flexible);
		}

		private void Arrange(int axis)
		{
			float inner = InnerSize(axis);
			if (axis != MainAxis)
			{
				foreach (RectTransform child in rectChildren)
				{
					float min, preferred, flexible;
					ChildSizes(child, axis, out min, out preferred, out flexible);
					float size = !Controls(axis) ? preferred : flexible > 0f ? Mathf.Max(min, inner) : Mathf.Max(min, Mathf.Min(preferred, inner));
					Place(child, axis, StartOf(axis, size), size);
				}
				return;
			}

			int count = rectChildren.Count;
			float[] mins = new float[count];
			float[] sizes = new float[count];
			float[] weights = new float[count];
			float minTotal = 0f;
			float preferredTotal = 0f;
			float weightTotal = 0f;
			for (int i = 0; i < count; i++)
			{
				ChildSizes(rectChildren[i], axis, out mins[i], out sizes[i], out weights[i]);
				minTotal += mins[i];
				preferredTotal += sizes[i];
				weightTotal += weights[i];
			}
			float gaps = m_Spacing * Mathf.Max(0, count - 1);
			float room = inner - gaps;
			float used = preferredTotal;
			if (Controls(axis) && room < preferredTotal && preferredTotal > minTotal)
			{
				// Too little room: every child gives up the same share of what it has above its minimum.
				float keep = Mathf.Clamp01((room - minTotal) / (preferredTotal - minTotal));
				used = 0f;
				for (int i = 0; i < count; i++)
				{
					sizes[i] = Mathf.Lerp(mins[i], sizes[i], keep);
					used += sizes[i];
				}
			}
			// Room left over goes to the slots by their flexible weights; a controlled child fills its slot, any
			// other sits in the middle of it.
			float[] slots = (float[])sizes.Clone();
			if (room > used && weightTotal > 0f)
			{
				for (int i = 0; i < count; i++)
				{
					slots[i] += (room - used) * weights[i] / weightTotal;
				}
				used = room;
			}
			// When the children overflow the room, this start moves back according to the
			// alignment; Unity starts them at the padding in that case.
			float position = StartOf(axis, used + gaps);
			for (int i = 0; i < count; i++)
			{
				float size = Controls(axis) ? slots[i] : sizes[i];
				// An uncontrolled child is centred in its slot here; Unity offsets it within the
				// slot by the child alignment.
				Place(rectChildren[i], axis, position + (slots[i] - size) * 0.5f, size);
				position += slots[i] + m_Spacing;
			}
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		internal override int MainAxis
		{
			get { return 0; }
		}
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	// Children in cells of cellSize, filled along startAxis from startCorner.
	public class GridLayoutGroup : LayoutGroup
	{
		public enum Corner
		{
			UpperLeft,
			UpperRight,
			LowerLeft,
			LowerRight
		}

		public enum Axis
		{
			Horizontal,
			Vertical
		}

		public enum Constraint
		{
			Flexible,
			FixedColumnCount,
			FixedRowCount
		}

		[SerializeField]
		private Corner m_StartCorner = Corner.UpperLeft;

		[SerializeField]
		private Axis m_StartAxis = Axis.Horizontal;

		[SerializeField]
		private Vector2 m_CellSize = new Vector2(100f, 100f);

		[SerializeField]
		private Vector2 m_Spacing = Vector2.zero;

		[SerializeField]
		private Constraint m_Constraint = Constraint.Flexible;

		[SerializeField]
		private int m_ConstraintCount = 2;

		public Corner startCorner
		{
			get { return m_StartCorner; }
			set { m_StartCorner = value; Relayout(); }
		}

		public Axis startAxis
		{
			get { return m_StartAxis; }
			set { m_StartAxis = value; Relayout(); }
		}

		public Vector2 cellSize
		{
			get { return m_CellSize; }
			set { m_CellSize = value; Relayout(); }
		}

		public Vector2 spacing
		{
			get { return m_Spacing; }
			set { m_Spacing = value; Relayout(); }
		}

		public Constraint constraint
		{
			get { return m_Constraint; }
			set { m_Constraint = value; Relayout(); }
		}

		public int constraintCount
		{
			get { return m_ConstraintCount; }
			set { m_ConstraintCount = Mathf.Max(1, value); Relayout(); }
		}

		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			// With a fixed column count, this stub uses no more columns than there are children;
			// Unity uses the constraint count as it is.
			int columns = m_Constraint == Constraint.Flexible ? Mathf.CeilToInt(Mathf.Sqrt(rectChildren.Count)) : Shape()[0];
			float min = m_Constraint == Constraint.Flexible ? Span(0, 1) : Span(0, columns);
			SetSizes(0, min, Span(0, columns), 0f);
		}

		public override void CalculateLayoutInputVertical()
		{
			float height = Span(1, Shape()[1]);
			SetSizes(1, height, height, 0f);
		}

		public override void SetLayoutHorizontal()
		{
			Arrange(0);
		}

		public override void SetLayoutVertical()
		{
			Arrange(1);
		}

		// Padding plus the cells and the gaps between them.
		private float Span(int axis, int cells)
		{
			return PaddingOn(axis) + cells * On(m_CellSize, axis) + Mathf.Max(0, cells - 1) * On(m_Spacing, axis);
		}

		// Columns and rows that the children fill.
		private int[] Shape()
		{
			int count = Mathf.Max(1, rectChildren.Count);
			int columns;
			int rows;
			if (m_Constraint == Constraint.FixedColumnCount)
			{
				columns = Mathf.Min(m_ConstraintCount, count);
				rows = Mathf.CeilToInt(count / (float)m_ConstraintCount);
			}
			else if (m_Constraint == Constraint.FixedRowCount)
			{
				rows = Mathf.Min(m_ConstraintCount, count);
				columns = Mathf.CeilToInt(count / (float)m_ConstraintCount);
			}
			else if (m_StartAxis == Axis.Horizontal)
			{
				columns = Mathf.Clamp(CellsThatFit(0), 1, count);
				rows = Mathf.CeilToInt(count / (float)columns);
			}
			else
			{
				rows = Mathf.Clamp(CellsThatFit(1), 1, count);
				columns = Mathf.CeilToInt(count / (float)rows);
			}
			return new int[] { columns, rows };
		}

		private int CellsThatFit(int axis)
		{
			float step = On(m_CellSize, axis) + On(m_Spacing, axis);
			return step <= 0f ? int.MaxValue : Mathf.FloorToInt((InnerSize(axis) + On(m_Spacing, axis) + 0.001f) / step);
		}

		private void Arrange(int axis)
		{
			int[] shape = Shape();
			int columns = shape[0];
			int rows = shape[1];
			float start = StartOf(axis, Span(axis, shape[axis]) - PaddingOn(axis));
			for (int i = 0; i < rectChildren.Count; i++)
			{
				int column = m_StartAxis == Axis.Horizontal ? i % columns : i / rows;
				int row = m_StartAxis == Axis.Horizontal ? i / columns : i % rows;
				if (m_StartCorner == Corner.UpperRight || m_StartCorner == Corner.LowerRight)
				{
					column = columns - 1 - column;
				}
				if (m_StartCorner == Corner.LowerLeft || m_StartCorner == Corner.LowerRight)
				{
					row = rows - 1 - row;
				}
				int cell = axis == 0 ? column : row;
				Place(rectChildren[i], axis, start + cell * (On(m_CellSize, axis) + On(m_Spacing, axis)), On(m_CellSize, axis));
			}
		}
	}
}
