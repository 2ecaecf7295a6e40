using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Grid of the UGUI lists (rewards, heroes, stars, lottery tickets...).
/// Lays out the active children in cells as GridLayoutGroup does; CalculateLayoutInputHorizontal / Vertical
/// also keep the number of columns and rows the children take (minColumns, minRows), from which
/// CUGUIScrollView sizes its content. With isStretch the cells grow (or shrink) so that a line of cells
/// fills the grid along the start axis.
/// </summary>
public class CUGUIGridLayoutGroup : GridLayoutGroup
{
	public bool isStretch = false;

	[HideInInspector]
	public int minColumns = 1;

	[HideInInspector]
	public int minRows = 1;

	public override void CalculateLayoutInputHorizontal()
	{
		base.CalculateLayoutInputHorizontal();
		_CalculateGrid();
	}

	public override void CalculateLayoutInputVertical()
	{
		base.CalculateLayoutInputVertical();
		_CalculateGrid();
	}

	public override void SetLayoutHorizontal()
	{
		_SetCellsAlongAxis(0);
	}

	public override void SetLayoutVertical()
	{
		_SetCellsAlongAxis(1);
	}

	//--------------------------------------------------------------
	// Columns and rows that the active children fill.
	private void _CalculateGrid()
	{
		int count = rectChildren.Count;
		int columns;
		int rows;

		if (constraint == Constraint.FixedColumnCount)
		{
			columns = constraintCount;
			rows = Mathf.CeilToInt(count / (float)columns - 0.001f);
		}
		else if (constraint == Constraint.FixedRowCount)
		{
			rows = constraintCount;
			columns = Mathf.CeilToInt(count / (float)rows - 0.001f);
		}
		else if (startAxis == Axis.Horizontal)
		{
			columns = _CellsThatFit(0);
			rows = Mathf.CeilToInt(count / (float)columns - 0.001f);
		}
		else
		{
			rows = _CellsThatFit(1);
			columns = Mathf.CeilToInt(count / (float)rows - 0.001f);
		}

		minColumns = columns;
		minRows = rows;
	}

	private int _CellsThatFit(int axis)
	{
		float cell = _Get(cellSize, axis) + _Get(spacing, axis);
		if (cell <= 0)
		{
			return 1;
		}
		return Mathf.Max(1, Mathf.FloorToInt((_InnerSize(axis) + _Get(spacing, axis) + 0.001f) / cell));
	}

	private float _InnerSize(int axis)
	{
		Rect r = rectTransform.rect;
		return axis == 0 ? r.width - padding.horizontal : r.height - padding.vertical;
	}

	// Size of a cell on the axis: cellSize, or with isStretch the share of the grid along the start axis.
	private float _CellSizeOnAxis(int axis)
	{
		float size = _Get(cellSize, axis);
		if (isStretch && axis == (int)startAxis)
		{
			int cells = Mathf.Max(1, axis == 0 ? minColumns : minRows);
			size = Mathf.Max(0, (_InnerSize(axis) - _Get(spacing, axis) * (cells - 1)) / cells);
		}
		return size;
	}

	private void _SetCellsAlongAxis(int axis)
	{
		_CalculateGrid();

		int count = rectChildren.Count;
		int columns = minColumns;
		int rows = minRows;
		int lines = axis == 0 ? columns : rows;

		float size = _CellSizeOnAxis(axis);
		float step = size + _Get(spacing, axis);

		// Used lines on this axis: a single partial line only takes the cells it has.
		int used = lines;
		if (startAxis == Axis.Horizontal && axis == 0 && count < columns)
		{
			used = count;
		}
		else if (startAxis == Axis.Vertical && axis == 1 && count < rows)
		{
			used = count;
		}
		float usedSize = used * size + Mathf.Max(0, used - 1) * _Get(spacing, axis);

		int anchor = (int)childAlignment;
		float alignment = axis == 0 ? (anchor % 3) * 0.5f : (anchor / 3) * 0.5f;
		float start = (axis == 0 ? padding.left : padding.top) + (_InnerSize(axis) - usedSize) * alignment;

		for (int i = 0; i < count; i++)
		{
			int column = startAxis == Axis.Horizontal ? i % columns : i / rows;
			int row = startAxis == Axis.Horizontal ? i / columns : i % rows;

			if (startCorner == Corner.UpperRight || startCorner == Corner.LowerRight)
			{
				column = columns - 1 - column;
			}
			if (startCorner == Corner.LowerLeft || startCorner == Corner.LowerRight)
			{
				row = rows - 1 - row;
			}

			_SetChildAlongAxis(rectChildren[i], axis, start + (axis == 0 ? column : row) * step, size);
		}
	}

	// Puts the child at position (from the top-left corner of the grid) with size on the axis.
	private static void _SetChildAlongAxis(RectTransform child, int axis, float position, float size)
	{
		float corner = axis == 0 ? 0f : 1f;
		child.anchorMin = _Set(child.anchorMin, axis, corner);
		child.anchorMax = _Set(child.anchorMax, axis, corner);
		child.sizeDelta = _Set(child.sizeDelta, axis, size);

		float anchored = axis == 0 ? position + size * child.pivot.x : -(position + size * (1f - child.pivot.y));
		child.anchoredPosition = _Set(child.anchoredPosition, axis, anchored);
	}

	private static float _Get(Vector2 v, int axis)
	{
		return axis == 0 ? v.x : v.y;
	}

	private static Vector2 _Set(Vector2 v, int axis, float value)
	{
		return axis == 0 ? new Vector2(value, v.y) : new Vector2(v.x, value);
	}
}
