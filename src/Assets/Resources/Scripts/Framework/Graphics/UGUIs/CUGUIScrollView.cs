/*
 * Keeps a scrolling list of UI items under one of three layout groups, chosen by scrollLayoutType,
 * and tracks them in listItem; removals hand objects back to CPoolerManager. After items change,
 * Reposition sizes the content rect from padding, spacing and item sizes so the ScrollRect can
 * cover it. The Move methods then set the scroll's normalized position, either at once or eased
 * over moveTime by a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CUGUIScrollView : MonoBehaviour
{
    public enum BeginPosition
    {
        Start,
        Mid,
        End
    }

    public enum ScrollLayoutType
    {
        Grid,
        Horizontal,
        Vertical
    }

    public CUGUIGridLayoutGroup gridView;
    public HorizontalLayoutGroup horizontalView;
    public VerticalLayoutGroup verticalView;
    public ScrollRect scroll;

    public BeginPosition beginPosition;
    public ScrollLayoutType scrollLayoutType;
    /// <summary>
    /// Duration in seconds of the eased Move methods; 0.2 at 60 frames per second takes about 12
    /// frames.
    /// </summary>
    public float moveTime = 0.2f;

    /// <summary>
    /// Items in display order; Count and the index-based methods read from it, and Reposition sums
    /// sizes over it for the list layouts.
    /// </summary>
    public List<GameObject> listItem = new List<GameObject>();

    public int Count
    {
        get
        {
            return this.listItem.Count;
        }
    }

    public GameObject GetItem(int index)
    {
        return listItem[index];
    }

    public List<GameObject> GetListItems()
    {
        return listItem;
    }

    /// <summary>
    /// Parents the item to the group matching scrollLayoutType with worldPositionStays false, so it
    /// keeps its local layout values rather than its world position, then appends it to listItem.
    /// </summary>
    public void AddItem(GameObject item)
    {
        switch (scrollLayoutType)
        {
            case ScrollLayoutType.Grid:
                item.transform.SetParent(gridView.transform, false);
                break;
            case ScrollLayoutType.Horizontal:
                item.transform.SetParent(horizontalView.transform, false);
                break;
            case ScrollLayoutType.Vertical:
                item.transform.SetParent(verticalView.transform, false);
                break;
        }

        listItem.Add(item);
    }

    public void AddItemAsFirst(GameObject item)
    {
        switch (scrollLayoutType)
        {
            case ScrollLayoutType.Grid:
                item.transform.SetParent(gridView.transform, false);
                break;
            case ScrollLayoutType.Horizontal:
                item.transform.SetParent(horizontalView.transform, false);
                break;
            case ScrollLayoutType.Vertical:
                item.transform.SetParent(verticalView.transform, false);
                break;
        }

        // Making it the first sibling lets the layout group place it first, matching its index 0
        // in listItem.
        item.transform.SetAsFirstSibling();
        listItem.Insert(0, item);
    }

    public void AddItemAsLast(GameObject item)
    {
        switch (scrollLayoutType)
        {
            case ScrollLayoutType.Grid:
                item.transform.SetParent(gridView.transform, false);
                break;
            case ScrollLayoutType.Horizontal:
                item.transform.SetParent(horizontalView.transform, false);
                break;
            case ScrollLayoutType.Vertical:
                item.transform.SetParent(verticalView.transform, false);
                break;
        }

        item.transform.SetAsLastSibling();
        listItem.Add(item);
    }

    /// <summary>
    /// The Count check only makes an empty list a no-op; index must still be within range.
    /// </summary>
    public void RemoveItem(int index)
    {
        if (Count > 0)
        {
            CPoolerManager.Instance.ReturnUGUI(listItem[index]);
            listItem.Remove(listItem[index]);
        }
    }

    public void RemoveItem(GameObject item)
    {
        CPoolerManager.Instance.ReturnUGUI(item);
        listItem.Remove(item);
    }

    /// <summary>
    /// Each item goes back to the pool first and the list is cleared after the loop, so Count stays
    /// fixed while iterating.
    /// </summary>
    public void RemoveAllItem()
    {
        for (int i = 0; i < Count; ++i)
        {
            CPoolerManager.Instance.ReturnUGUI(listItem[i]);
        }

        listItem.Clear();
    }

    /// <summary>
    /// Call after items are added or removed. When the content is smaller than this object's rect
    /// on the scroll axis, offsets are reset to zero rather than shrinking the content.
    /// </summary>
    public void Reposition(bool autoActive = true)
    {
        var width = base.gameObject.GetComponent<RectTransform>().rect.width;
        var height = base.gameObject.GetComponent<RectTransform>().rect.height;

        if (scrollLayoutType == ScrollLayoutType.Grid)
        {
            // With autoActive, a disabled grid is enabled, its children activated and canvases
            // forced to update, so the layout reflects them before it is measured.
            if (autoActive && gridView.enabled == false)
            {
                gridView.enabled = true;

                for (int i = 0; i < gridView.transform.childCount; i++)
                {
                    gridView.transform.GetChild(i).gameObject.SetActive(true);
                }

                Canvas.ForceUpdateCanvases();
            }

            gridView.CalculateLayoutInputHorizontal();
            gridView.CalculateLayoutInputVertical();

            // Example: padding.horizontal 10, cellSize.x 100, spacing.x 10 and 3 columns give 10 +
            // 110 * 3 - 10 = 330; the spacing after the last column is taken back.
            float gridWidth = (gridView.padding.horizontal + (gridView.cellSize.x + gridView.spacing.x) * gridView.minColumns - gridView.spacing.x);
            float gridHeight = (gridView.padding.vertical + (gridView.cellSize.y + gridView.spacing.y) * gridView.minRows - gridView.spacing.y);

            // A stretched grid grows its offsets by the overflow split equally on both sides; a
            // fixed one just takes the computed size.
            if (gridView.isStretch)
            {
                Vector2 a;
                Vector2 b;
                if (scroll.vertical)
                {
                    // Example: gridHeight 500 inside a height of 300 gives offsetMin.y -100 and
                    // offsetMax.y 100, widening the rect by 200 relative to its anchors; with
                    // gridHeight 200 the signs flip and both reset to zero.
                    a = new Vector2(0f, -(gridHeight - height) / 2f);
                    b = new Vector2(0f, (gridHeight - height) / 2f);
                    if (a.y > 0 || b.y < 0)
                    {
                        a = Vector2.zero;
                        b = Vector2.zero;
                    }
                }
                else
                {
                    a = new Vector2(-(gridWidth - width) / 2f, 0f);
                    b = new Vector2((gridWidth - width) / 2f, 0f);
                    if (a.x > 0 || b.x < 0)
                    {
                        a = Vector2.zero;
                        b = Vector2.zero;
                    }
                }
                gridView.GetComponent<RectTransform>().offsetMin = a;
                gridView.GetComponent<RectTransform>().offsetMax = b;
            }
            else
            {
                gridView.GetComponent<RectTransform>().sizeDelta = new Vector2(gridWidth, gridHeight);
            }
        }

        if (scrollLayoutType == ScrollLayoutType.Horizontal)
        {
            // Starts from padding and adds each item's LayoutElement.minWidth plus spacing, so
            // every item needs a LayoutElement. Example: padding 20, three items of 100 and
            // spacing 5 give 20 + 3 * 105 - 5 = 330.
            float itemWidth = horizontalView.padding.horizontal;
            for (int i = 0; i < listItem.Count; i++)
            {
                var layer = listItem[i].GetComponent<LayoutElement>();
                itemWidth += layer.minWidth + horizontalView.spacing;
            }

            // n items have only n - 1 gaps, so one spacing is taken back; an empty list keeps just
            // the padding.
            if (listItem.Count > 0)
            {
                itemWidth -= horizontalView.spacing;
            }

            var offsetMin = new Vector2(-(itemWidth - width) / 2f, 0f);
            var offsetMax = new Vector2((itemWidth - width) / 2f, 0f);
            if (offsetMin.x > 0 || offsetMax.x < 0)
            {
                offsetMin = Vector2.zero;
                offsetMax = Vector2.zero;
            }
            horizontalView.GetComponent<RectTransform>().offsetMin = offsetMin;
            horizontalView.GetComponent<RectTransform>().offsetMax = offsetMax;
        }

        if (scrollLayoutType == ScrollLayoutType.Vertical)
        {
            float itemHeight = verticalView.padding.vertical;
            for (int i = 0; i < listItem.Count; i++)
            {
                var layer = listItem[i].GetComponent<LayoutElement>();
                itemHeight += layer.minHeight + verticalView.spacing;
            }

            if (listItem.Count > 0)
            {
                itemHeight -= verticalView.spacing;
            }

            var offsetMin = new Vector2(0f, -(itemHeight - height) / 2f);
            var offsetMax = new Vector2(0f, (itemHeight - height) / 2f);
            if (offsetMin.y > 0 || offsetMax.y < 0)
            {
                offsetMin = Vector2.zero;
                offsetMax = Vector2.zero;
            }
            verticalView.GetComponent<RectTransform>().offsetMin = offsetMin;
            verticalView.GetComponent<RectTransform>().offsetMax = offsetMax;
        }
    }

    /// <summary>
    /// Eases the horizontal position, or the vertical one when horizontal scrolling is off, toward
    /// target. i grows by deltaTime / time each frame and Mathf.Lerp clamps it, so the last step
    /// lands on target: time 0.2 gives rate 5.
    /// </summary>
    private IEnumerator MoveToTarget(float time, float target)
    {
        float i = 0f;
        float rate = 1 / time;
        var startPosition = float.NaN;

        if (scroll.horizontal)
        {
            startPosition = scroll.horizontalNormalizedPosition;
        }
        else
        {
            startPosition = scroll.verticalNormalizedPosition;
        }

        while (i < 1f)
        {
            i += rate * Time.deltaTime;
            if (scroll.horizontal)
            {
                scroll.horizontalNormalizedPosition = Mathf.Lerp(startPosition, target, i);
            }
            else
            {
                scroll.verticalNormalizedPosition = Mathf.Lerp(startPosition, target, i);
            }
            yield return 0;
        }
    }

    /// <summary>
    /// Vertical-only form, so that when both axes scroll each coroutine drives its own axis.
    /// </summary>
    private IEnumerator MoveVerticalToTarget(float time, float target)
    {
        float i = 0f;
        float rate = 1 / time;
        var startPosition = scroll.verticalNormalizedPosition;

        while (i < 1f)
        {
            i += rate * Time.deltaTime;
            scroll.verticalNormalizedPosition = Mathf.Lerp(startPosition, target, i);
            yield return 0;
        }
    }

    /// <summary>
    /// Start is left for horizontal (0) and top for vertical (1), since a ScrollRect's vertical
    /// normalized position runs from 0 at the bottom to 1 at the top; End uses the opposite values.
    /// </summary>
    public void MoveToStart()
    {
        if (scroll.horizontal)
        {
            StartCoroutine(MoveToTarget(moveTime, 0f));
        }

        if (scroll.vertical)
        {
            StartCoroutine(MoveVerticalToTarget(moveTime, 1f));
        }
    }

    /// <summary>
    /// 0.5 is the middle on either axis, so one coroutine on the axis MoveToTarget picks is enough.
    /// </summary>
    public void MoveToMid()
    {
        StartCoroutine(MoveToTarget(moveTime, 0.5f));
    }

    public void MoveToEnd()
    {
        if (scroll.horizontal)
        {
            StartCoroutine(MoveToTarget(moveTime, 1f));
        }

        if (scroll.vertical)
        {
            StartCoroutine(MoveVerticalToTarget(moveTime, 0f));
        }
    }

    /// <summary>
    /// Instant counterparts that set the same targets directly, without a coroutine.
    /// </summary>
    public void MoveToStartInstance()
    {
        if (scroll.horizontal)
        {
            scroll.horizontalNormalizedPosition = 0f;
        }

        if (scroll.vertical)
        {
            scroll.verticalNormalizedPosition = 1f;
        }
    }

    public void MoveToMidInstance()
    {
        if (scroll.horizontal)
        {
            scroll.horizontalNormalizedPosition = 0.5f;
        }

        if (scroll.vertical)
        {
            scroll.verticalNormalizedPosition = 0.5f;
        }
    }

    public void MoveToEndInstance()
    {
        if (scroll.horizontal)
        {
            scroll.horizontalNormalizedPosition = 1f;
        }

        if (scroll.vertical)
        {
            scroll.verticalNormalizedPosition = 0f;
        }
    }
}
