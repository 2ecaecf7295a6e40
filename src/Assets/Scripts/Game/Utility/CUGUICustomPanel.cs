/*
 * Stacks its children in one vertical column centred on the panel and sets the panel's height to
 * their combined height. Two groups are kept, each as parallel GameObject and RectTransform lists:
 * fixed items from AddFixed, which are laid out first and are not reparented, and ordinary items,
 * which the add methods reparent under this panel and the remove methods hand to
 * CPoolerManager.Instance.ReturnUGUI. Reposition places both groups by sizeDelta.y and skips
 * inactive ones, so run it after items or sizes change. Awake caches the panel's RectTransform,
 * which Reposition writes.
 */
using System.Collections.Generic;
using UnityEngine;

public class CUGUICustomPanel : MonoBehaviour
{
	private RectTransform m_pPanelView;

    private List<GameObject> m_lsItemGameObject;
	private List<RectTransform> m_lsItemRect;

    /// <summary>
    /// Fixed items sit above the ordinary ones in Reposition; none of the remove methods touch
    /// these lists.
    /// </summary>
    private List<GameObject> m_lsFixedItemGameObject;
    private List<RectTransform> m_lsFixedItemRect;

	/// <summary>
	/// Scratch field shared by the add and remove methods for the current item's RectTransform.
	/// </summary>
	private RectTransform m_pRectTMP;

	public CUGUICustomPanel()
	{
		m_lsItemGameObject = new List<GameObject>();
		m_lsItemRect = new List<RectTransform>();

        m_lsFixedItemGameObject = new List<GameObject>();
        m_lsFixedItemRect = new List<RectTransform>();
	}

	private void Awake()
	{
        m_pPanelView = gameObject.GetComponent<RectTransform>();
	}

	/// <summary>
	/// Counts ordinary items only; fixed items are not included, and the indexer below reads
	/// ordinary items too.
	/// </summary>
	public int Count
	{
		get
		{
			if(m_lsItemGameObject == null)
				return 0;
			else
				return m_lsItemGameObject.Count;
		}
	}

	public GameObject this[int i]
	{
		get
		{
			if(m_lsItemGameObject == null)
				return null;

			if(m_lsItemGameObject.Count <= i)
				return null;
			
			return m_lsItemGameObject[i];
		}
	}

    /// <summary>
    /// Unlike Add, the item keeps its current parent, so the caller places it in the hierarchy;
    /// Reposition still sets its local y.
    /// </summary>
    public void AddFixed(GameObject item)
    {
        if (m_lsFixedItemGameObject == null)
        {
            m_lsFixedItemGameObject = new List<GameObject>();
            m_lsFixedItemRect = new List<RectTransform>();
        }

        m_pRectTMP = item.GetComponent<RectTransform>();
        if (m_pRectTMP == null)
            return;

        m_lsFixedItemGameObject.Add(item);
        m_lsFixedItemRect.Add(m_pRectTMP);
    }

    public void Add(GameObject item)
    {
        if(m_lsItemGameObject == null)
        {
            m_lsItemGameObject = new List<GameObject>();
            m_lsItemRect = new List<RectTransform>();
        }

        m_pRectTMP = item.GetComponent<RectTransform>();
        if(m_pRectTMP == null)
            return;

        item.transform.SetParent(this.transform, false);

        m_lsItemGameObject.Add(item);
        m_lsItemRect.Add(m_pRectTMP);
    }
	
	public void AddFirst(GameObject item)
	{
		if(m_lsItemGameObject == null)
		{
			m_lsItemGameObject = new List<GameObject>();
			m_lsItemRect = new List<RectTransform>();
		}

		m_pRectTMP = item.GetComponent<RectTransform>();
		if(m_pRectTMP == null)
			return;

        item.transform.SetParent(this.transform, false);
		// First sibling matches index 0 in the lists; Reposition places it directly below the
		// fixed items.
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
		if(m_pRectTMP == null)
			return;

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
        if (m_lsItemGameObject == null)
            return;

		if(m_lsItemGameObject.Count <= 0)
			return;

		// Only ordinary items go back to the pooler; fixed items stay listed and in place.
		for(int i = 0; i < m_lsItemGameObject.Count; i++)
		{
			CPoolerManager.Instance.ReturnUGUI(m_lsItemGameObject[i]);
		}

		m_lsItemGameObject.Clear();
		m_lsItemRect.Clear();
	}

	/// <summary>
	/// Stacks active items from the top down around the panel's centre: fixed items first, then
	/// ordinary ones, each in list order.
	/// </summary>
	public void Reposition()
	{
		float fGridLayoutGroupHeight = 0;
        float fOffsetHeight = 0;
        float fItemHeight = 0;
		if(m_lsItemRect == null && m_lsFixedItemRect == null)
		{
			fOffsetHeight = 0;
		}
		else
		{
			Vector3 vecGridLayoutGroupPosition = Vector3.zero;

            // The first pass sums the heights of active items only, so hidden rows take no space.
            for (int i = 0; i < m_lsFixedItemRect.Count; i++)
            {
                if (!m_lsFixedItemRect[i].gameObject.activeSelf)
                    continue;

                fGridLayoutGroupHeight += m_lsFixedItemRect[i].sizeDelta.y;
            }

			for(int i = 0; i < m_lsItemRect.Count; i++)
			{
                if (!m_lsItemRect[i].gameObject.activeSelf)
                    continue;
				
				fGridLayoutGroupHeight += m_lsItemRect[i].sizeDelta.y;
			}


            for (int i = 0; i < m_lsFixedItemRect.Count; i++)
            {
                if (!m_lsFixedItemRect[i].gameObject.activeSelf)
                    continue;

                fItemHeight = m_lsFixedItemRect[i].sizeDelta.y;
                vecGridLayoutGroupPosition = m_lsFixedItemRect[i].localPosition;
                // Each centre is half the total height, minus the height already placed, minus
                // half its own height. Example: a fixed item of 50 and items of 100 and 30 give a
                // total of 180, and y values of 90-0-25 = 65, 90-50-50 = -10 and 90-150-15 = -75.
                vecGridLayoutGroupPosition.y = fGridLayoutGroupHeight / 2 - fOffsetHeight - fItemHeight / 2;
                
                // fOffsetHeight is not reset between the loops, so ordinary items continue below
                // the fixed ones.
                fOffsetHeight += fItemHeight;
                m_lsFixedItemRect[i].localPosition = vecGridLayoutGroupPosition;
            }

			for(int i = 0; i < m_lsItemRect.Count; i++)
			{
                if (!m_lsItemRect[i].gameObject.activeSelf)
                    continue;
				
				fItemHeight = m_lsItemRect[i].sizeDelta.y;
				// Only y is written; x and z keep the item's current values.
				vecGridLayoutGroupPosition = m_lsItemRect[i].localPosition;
				vecGridLayoutGroupPosition.y = fGridLayoutGroupHeight / 2 - fOffsetHeight - fItemHeight / 2;
				
				fOffsetHeight += fItemHeight;
				m_lsItemRect[i].localPosition = vecGridLayoutGroupPosition;
			}
		}
		
		// The panel's height becomes the summed height, 0 when nothing is listed; its width is
		// kept.
		m_pPanelView.sizeDelta = new Vector2(m_pPanelView.sizeDelta.x, fGridLayoutGroupHeight);

	}
}
