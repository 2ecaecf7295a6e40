/*
 * Keeps a list of UI items parented under a GridLayoutGroup and resizes the grid's own
 * RectTransform to fit them. Add, AddFirst and AddLast reparent an item and record it, with its
 * RectTransform, in two parallel lists that share indices. Remove, RemoveAt and RemoveAll hand
 * items to CPoolerManager.Instance.ReturnUGUI and drop them from both lists. The layout group
 * places the cells, while Reposition only sets the grid's height and vertical position, so call it
 * after items or the constraint change. Awake must have run before Reposition or SetConstraint, as
 * both read the components it caches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CUGUICustomGridView : MonoBehaviour
{
	private GridLayoutGroup m_pGridLayoutGroup;
	private RectTransform m_pGridView;
	/// <summary>
	/// Items in the order the add methods placed them; m_lsItemRect holds each one's RectTransform
	/// at the same index, and both lists change together.
	/// </summary>
	private List<GameObject> m_lsItemGameObject;
	private List<RectTransform> m_lsItemRect;
	/// <summary>
	/// Scratch field reused by every add and remove to hold the RectTransform of the item at hand;
	/// it carries nothing between calls.
	/// </summary>
	private RectTransform m_pRectTMP;

	/// <summary>
	/// The lists exist from construction, so Count and the indexer work even before Awake has run.
	/// </summary>
	public CUGUICustomGridView()
	{
		m_lsItemGameObject = new List<GameObject>();
		m_lsItemRect = new List<RectTransform>();
	}

	private void Awake()
	{
		m_pGridLayoutGroup = gameObject.GetComponent<GridLayoutGroup>();
		m_pGridView = gameObject.GetComponent<RectTransform>();
	}

	public GridLayoutGroup GridLayoutGroup
	{
		get
		{ return m_pGridLayoutGroup; }
	}

	public int Count
	{
		get
		{
			if (m_lsItemGameObject == null)
				return 0;
			else
				return m_lsItemGameObject.Count;
		}
	}

	/// <summary>
	/// An index at or past Count gives null instead of throwing; a negative index is not checked
	/// and reaches the list.
	/// </summary>
	public GameObject this[int i]
	{
		get
		{
			if (m_lsItemGameObject == null)
				return null;

			if (m_lsItemGameObject.Count <= i)
				return null;

			return m_lsItemGameObject[i];
		}
	}

    public void Add(GameObject item)
    {
        if (m_lsItemGameObject == null)
        {
            m_lsItemGameObject = new List<GameObject>();
            m_lsItemRect = new List<RectTransform>();
        }

        // An object without a RectTransform is ignored: it is neither reparented nor listed.
        m_pRectTMP = item.GetComponent<RectTransform>();
        if (m_pRectTMP == null)
            return;

        // worldPositionStays is false, so the item keeps its local values under the grid rather
        // than its old world position.
        item.transform.SetParent(this.transform, false);

        m_lsItemGameObject.Add(item);
        m_lsItemRect.Add(m_pRectTMP);
    }

    public void AddFirst(GameObject item)
    {
        if (m_lsItemGameObject == null)
        {
            m_lsItemGameObject = new List<GameObject>();
            m_lsItemRect = new List<RectTransform>();
        }

        m_pRectTMP = item.GetComponent<RectTransform>();
        if (m_pRectTMP == null)
            return;

        item.transform.SetParent(this.transform, false);
        // As first sibling the layout group puts it in the first cell, matching index 0 in the
        // lists.
        item.transform.SetAsFirstSibling();

        m_lsItemGameObject.Insert(0, item);
        m_lsItemRect.Insert(0, m_pRectTMP);
    }

    public void AddLast(GameObject item)
    {
        if (m_lsItemGameObject == null)
        {
            m_lsItemGameObject = new List<GameObject>();
            m_lsItemRect = new List<RectTransform>();
        }

        m_pRectTMP = item.GetComponent<RectTransform>();
        if (m_pRectTMP == null)
            return;

        item.transform.SetParent(this.transform, false);
        item.transform.SetAsLastSibling();

        m_lsItemGameObject.Insert(m_lsItemGameObject.Count, item);
        m_lsItemRect.Insert(m_lsItemRect.Count, m_pRectTMP);
    }

    public void Remove(GameObject item)
    {
        if (m_lsItemGameObject == null)
            return;

        if (m_lsItemGameObject.Count <= 0)
            return;

        m_pRectTMP = item.GetComponent<RectTransform>();
        if (m_pRectTMP == null)
            return;

        // The pooler receives the item first, then it is taken out of both lists.
        CPoolerManager.Instance.ReturnUGUI(item);

        m_lsItemGameObject.Remove(item);
        m_lsItemRect.Remove(m_pRectTMP);
    }

    public void RemoveAt(int index)
    {
        if (m_lsItemGameObject == null)
            return;

        if (m_lsItemGameObject.Count <= 0)
            return;

        // index must be below Count, or this access throws ArgumentOutOfRangeException.
        CPoolerManager.Instance.ReturnUGUI(m_lsItemGameObject[index]);

        m_lsItemGameObject.Remove(m_lsItemGameObject[index]);
        m_lsItemRect.Remove(m_lsItemRect[index]);
    }

	public void RemoveAll()
	{
		if(m_lsItemGameObject == null)
			return;

		if(m_lsItemGameObject.Count <= 0)
			return;

		// Every item goes back to the pooler before both lists are cleared together.
		for(int i = 0; i < m_lsItemGameObject.Count; i++)
		{
			CPoolerManager.Instance.ReturnUGUI(m_lsItemGameObject[i]);
		}

		m_lsItemGameObject.Clear();
		m_lsItemRect.Clear();
	}

	/// <summary>
	/// Computes the height from the layout group's constraint, cell size, spacing and padding
	/// rather than from the children's rects, then writes it to sizeDelta.y.
	/// </summary>
	public void Reposition()
	{
		float fGridLayoutGroupHeight = 0;
		if(m_lsItemRect == null)
		{
			fGridLayoutGroupHeight = 0;
		}
		else if(m_lsItemRect.Count == 0)
		{
			fGridLayoutGroupHeight = 0;
		}
		else if(m_pGridLayoutGroup.constraint == GridLayoutGroup.Constraint.FixedRowCount)
		{
			// With a fixed row count the height covers constraintCount rows whatever the item
			// count: rows times (cell height + spacing), minus the spacing after the last row,
			// plus top and bottom padding.
			fGridLayoutGroupHeight = m_pGridLayoutGroup.constraintCount;
			fGridLayoutGroupHeight *= (m_pGridLayoutGroup.cellSize.y + m_pGridLayoutGroup.spacing.y);
			fGridLayoutGroupHeight -= m_pGridLayoutGroup.spacing.y;
			fGridLayoutGroupHeight += m_pGridLayoutGroup.padding.vertical;
		}
		else if(m_pGridLayoutGroup.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
		{
			int nRowCount = 0;
			// The loop leaves nRowCount equal to the item count; divided by the column count and
			// rounded up it gives the rows. Example: 7 items in 3 columns make 3 rows; with cell
			// height 100, spacing 10 and vertical padding 20, the height is 3*110-10+20 = 340.
			for(int i = 0; i < m_lsItemGameObject.Count; i++)
			{
				nRowCount ++;
			}
			fGridLayoutGroupHeight = nRowCount;
			// Max(1, ...) keeps a constraintCount of 0 from dividing by zero.
			fGridLayoutGroupHeight /= Mathf.Max(1, m_pGridLayoutGroup.constraintCount);
			fGridLayoutGroupHeight = Mathf.CeilToInt(fGridLayoutGroupHeight);

			fGridLayoutGroupHeight *= (m_pGridLayoutGroup.cellSize.y + m_pGridLayoutGroup.spacing.y);
			fGridLayoutGroupHeight -= m_pGridLayoutGroup.spacing.y;
			fGridLayoutGroupHeight += m_pGridLayoutGroup.padding.vertical;
		}
		else if(m_pGridLayoutGroup.constraint == GridLayoutGroup.Constraint.Flexible)
		{
			int nColumnCount = 0;
			for(int i = 0; i < m_lsItemGameObject.Count; i++)
			{
				nColumnCount ++;
			}
			// Flexible mode first works out how many columns fit the current width: (width -
			// horizontal padding + spacing) / (cell width + spacing), floored and at least 1.
			// Example: width 500, padding 20, spacing 10, cell 100 gives 490/110, so 4 columns,
			// and 7 items take 2 rows.
			fGridLayoutGroupHeight = m_pGridView.sizeDelta.x;
			fGridLayoutGroupHeight -= m_pGridLayoutGroup.padding.horizontal;
			fGridLayoutGroupHeight += m_pGridLayoutGroup.spacing.x;
			fGridLayoutGroupHeight /= Mathf.Max(1, ( m_pGridLayoutGroup.cellSize.x + m_pGridLayoutGroup.spacing.x ));
			fGridLayoutGroupHeight = Mathf.Max(1, Mathf.FloorToInt(fGridLayoutGroupHeight));
			fGridLayoutGroupHeight = nColumnCount / fGridLayoutGroupHeight;
			fGridLayoutGroupHeight = Mathf.CeilToInt(fGridLayoutGroupHeight);

			fGridLayoutGroupHeight *= (m_pGridLayoutGroup.cellSize.y + m_pGridLayoutGroup.spacing.y);
			fGridLayoutGroupHeight -= m_pGridLayoutGroup.spacing.y;
			fGridLayoutGroupHeight += m_pGridLayoutGroup.padding.vertical;
		}

		// Only the height changes; the width is kept, which the flexible branch also read.
		m_pGridView.sizeDelta = new Vector2(m_pGridView.sizeDelta.x, fGridLayoutGroupHeight);

		Vector3 vecGridLayoutGroupPosition = m_pGridView.localPosition;
		// Local y becomes minus half the height, so with a centred pivot the grid's top edge sits
		// at its parent's local y = 0.
		vecGridLayoutGroupPosition.y = -fGridLayoutGroupHeight/2;
		m_pGridView.localPosition = vecGridLayoutGroupPosition;
	}
	
	/// <summary>
	/// Sets the layout group's constraintCount; run Reposition afterwards for the height to follow.
	/// </summary>
	public void SetConstraint(int value)
	{
		m_pGridLayoutGroup.constraintCount = value;
	}
}
