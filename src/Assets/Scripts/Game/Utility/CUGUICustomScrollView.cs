/*
 * Manages the items inside a ScrollRect's content, stacking them top down in one column, and can
 * scroll until a chosen item lies inside a rectangle named Focus. Add, AddFirst and AddLast
 * reparent items under the content and track them in parallel GameObject and RectTransform lists,
 * plus a list of any GridLayoutGroup they carry. The remove methods hand items to
 * CPoolerManager.Instance.ReturnUGUI and update all three lists. Reposition sets each item's y and
 * the content height. SetFocus names a target, and Update then nudges the content a step each
 * frame until the target's screen point falls inside Focus.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CUGUICustomScrollView : MonoBehaviour
{
	private ScrollRect m_pScrollRect;
	private RectTransform m_pSrollView;
	private RectTransform m_pViewPort;
	private RectTransform m_pContent;
	
	private List<GameObject> m_lsItemGameObject;
	private List<RectTransform> m_lsItemRect;
	
	private RectTransform m_pRectTMP;

    /// <summary>
    /// Projects Focus and the target to screen space; when left empty it is looked up from a
    /// GameObject named UICamera the first time focusing runs.
    /// </summary>
    public Camera m_pCamera;

    /// <summary>
    /// GridLayoutGroups found on added items, in the order they were added rather than the order of
    /// the items.
    /// </summary>
    private List<GridLayoutGroup> m_lsGridLayoutGroup;

    public bool m_isDisableOutside = true;

    private int m_nUpdateElementFrame = 1;
    private int m_nUpdateFocusFrame = 30;

    private int m_nUpdateFocusCountFrame;
	private int m_nUpdateElementCountFrame;

    private RectTransform m_pFocus;

    /// <summary>
    /// Target to scroll to; SetFocus sets it and focusing clears it once it is inside the Focus
    /// rectangle.
    /// </summary>
    private RectTransform m_pFocusItem;

    public CUGUICustomScrollView()
    {
        m_lsItemGameObject = new List<GameObject>();
        m_lsItemRect = new List<RectTransform>();

        m_lsGridLayoutGroup = new List<GridLayoutGroup>();
    }

    /// <summary>
    /// Caches the ScrollRect, its viewport and content, and the Focus rectangle. The add methods
    /// also call it when m_pContent is still null, so items can be added before Unity has run
    /// Awake.
    /// </summary>
    void Awake()
    {
		
		m_pScrollRect = gameObject.GetComponent<ScrollRect>();
        m_pSrollView = gameObject.GetComponent<RectTransform>();

		if(m_pScrollRect != null)
		{
			m_pViewPort = m_pScrollRect.viewport;
			m_pContent = m_pScrollRect.content;

            // Without a Focus object under the viewport m_pFocus stays null and focusing is
            // skipped.
            GameObject goFocus = CGameUtility.FindObject(m_pViewPort.gameObject, "Focus");
            if (goFocus != null)
            {
                m_pFocus = goFocus.GetComponent<RectTransform>();
            }
		}
    }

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
    /// Scrolling toward goFocus starts on the next Update; without a RectTransform the target stays
    /// null and nothing moves.
    /// </summary>
    public void SetFocus(GameObject goFocus)
    {
        m_pFocusItem = goFocus.GetComponent<RectTransform>();
        m_nUpdateFocusCountFrame = 0;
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

        // Runs Awake here if it has not run yet, so m_pContent is set before the item is
        // reparented.
        if (m_pContent == null)
            Awake();
        item.transform.SetParent(m_pContent.transform, false);

		m_lsItemGameObject.Add(item);
		m_lsItemRect.Add(m_pRectTMP);

        // Items that carry a GridLayoutGroup are also tracked in m_lsGridLayoutGroup.
        GridLayoutGroup pGridLayoutGroup = item.GetComponent<GridLayoutGroup>();
        if (pGridLayoutGroup != null)
        {
            m_lsGridLayoutGroup.Add(pGridLayoutGroup);
        }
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

        if (m_pContent == null)
            Awake();
        item.transform.SetParent(m_pContent.transform, false);
        item.transform.SetAsFirstSibling();

        m_lsItemGameObject.Insert(0, item);
        m_lsItemRect.Insert(0, m_pRectTMP);

        GridLayoutGroup pGridLayoutGroup = item.GetComponent<GridLayoutGroup>();
        if (pGridLayoutGroup != null)
        {
            // Appended, not inserted at the front, so the layout-group list keeps add order.
            m_lsGridLayoutGroup.Add(pGridLayoutGroup);
        }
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

        if (m_pContent == null)
            Awake();
        item.transform.SetParent(m_pContent.transform, false);
        item.transform.SetAsLastSibling();

        m_lsItemGameObject.Insert(m_lsItemGameObject.Count, item);
        m_lsItemRect.Insert(m_lsItemRect.Count, m_pRectTMP);

        GridLayoutGroup pGridLayoutGroup = item.GetComponent<GridLayoutGroup>();
        if (pGridLayoutGroup != null)
        {
            m_lsGridLayoutGroup.Add(pGridLayoutGroup);
        }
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

        GridLayoutGroup pGridLayoutGroup = item.GetComponent<GridLayoutGroup>();
        m_lsGridLayoutGroup.Remove(pGridLayoutGroup);
	}

    public void RemoveAt(int index)
    {
        if (m_lsItemGameObject == null)
            return;

        if (m_lsItemGameObject.Count <= 0)
            return;

        // index must be below Count, or this access throws ArgumentOutOfRangeException.
        GridLayoutGroup pGridLayoutGroup = m_lsItemGameObject[index].GetComponent<GridLayoutGroup>();

        CPoolerManager.Instance.ReturnUGUI(m_lsItemGameObject[index]);

        m_lsItemGameObject.Remove(m_lsItemGameObject[index]);
        m_lsItemRect.Remove(m_lsItemRect[index]);

        m_lsGridLayoutGroup.Remove(pGridLayoutGroup);
	}

	public void RemoveAll()
	{
        if (m_lsItemGameObject == null)
            return;

		if(m_lsItemGameObject.Count <= 0)
			return;

		for(int i = 0; i < m_lsItemGameObject.Count; i++)
		{
			CPoolerManager.Instance.ReturnUGUI(m_lsItemGameObject[i]);
		}

		m_lsItemGameObject.Clear();
		m_lsItemRect.Clear();
        m_lsGridLayoutGroup.Clear();
	}

	/// <summary>
	/// Stacks every listed item downward from the content's top, active or not, each centred at
	/// minus the height above it minus half its own. Example: heights 80 and 120 put the first at y
	/// = -40 and the second at -80-60 = -140, and make the content 200 tall.
	/// </summary>
	public void Reposition()
	{
		float fGridLayoutGroupHeight = 0;
		float fOffsetHeight			 = 0;
		if(m_lsItemGameObject == null)
		{
			fGridLayoutGroupHeight = 0;
		}
		else
		{
			Vector3 vecGridLayoutGroupPosition = Vector3.zero;
			for(int i = 0; i < m_lsItemGameObject.Count; i++)
			{
				fOffsetHeight = m_lsItemRect[i].sizeDelta.y;
				vecGridLayoutGroupPosition = m_lsItemRect[i].localPosition;
				vecGridLayoutGroupPosition.y = -fGridLayoutGroupHeight - fOffsetHeight / 2;
				
				fGridLayoutGroupHeight += fOffsetHeight;
				m_lsItemRect[i].localPosition = vecGridLayoutGroupPosition;
			}
		}
        
        // The content's height becomes the summed item height, which bounds how far the ScrollRect
        // can scroll; its width is kept.
        m_pContent.sizeDelta = new Vector2(m_pContent.sizeDelta.x, fGridLayoutGroupHeight);
	}

    /// <summary>
    /// Resets the content's local y to 0, the start that Reposition lays items out from.
    /// </summary>
    public void BackToTop()
    {
        Vector3 vecPosition = m_pContent.localPosition;
        vecPosition.y = 0;
        m_pContent.localPosition = vecPosition;
    }

    /// <summary>
    /// Focusing is checked every frame and returns at once when there is no target.
    /// </summary>
    void Update()
    {
        UpdateFocusVertical(Time.deltaTime);
    }

    private void UpdateFocusVertical(float dt)
    {
        // Only vertical ScrollRects are handled.
        if (!m_pScrollRect.vertical)
        {
            return;
        }

        if ( m_pFocus == null )
        {
            return;
        }

        if ( m_pFocusItem == null)
        {
            return;
        }

        if ( m_pCamera == null)
        {
            m_pCamera = GameObject.Find("UICamera").GetComponent<Camera>();
        }

        Vector3 focusPoint = m_pCamera.WorldToScreenPoint(m_pFocus.position); 
        Vector3 focusItem = m_pCamera.WorldToScreenPoint(m_pFocusItem.position);

        // The target's screen point is tested against the Focus rectangle; once inside, the target
        // is cleared and scrolling stops.
        if(!RectTransformUtility.RectangleContainsScreenPoint(m_pFocus, m_pCamera.WorldToScreenPoint(m_pFocusItem.position),m_pCamera))
        {
            // Up
            Vector3 contentLocalPos = m_pContent.localPosition;
            // A target above the focus moves the content down and one below moves it up, by a
            // fifth of the Focus height per frame whatever the frame time; a 200-unit Focus gives
            // 40 units a frame.
            if ( focusItem.y > focusPoint.y)
            {
                contentLocalPos.y -= (m_pFocus.rect.height) / 5.0f;
            }
            // Down
            else
            {
                contentLocalPos.y += (m_pFocus.rect.height) / 5.0f;
            }

            m_pContent.localPosition = contentLocalPos;
        }
        else
        {
            m_pFocusItem = null;
        }
    }
}
