/*
 * Two prefab components expose the widgets of a character card, one for an owned character and one
 * for an unowned one. Each widget property reads its serialized field. When that field is null,
 * the property finds the widget by child name under root and caches it, so later reads skip the
 * search. Both classes need root set before any such getter runs. Setters replace the cached
 * value, and assigning null makes the next read search again. The star list is built from five
 * named children of the star grid.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;

// Prefab component
public class COwnedCharItem : MonoBehaviour
{
    /// <summary>
    /// Root of the card; every lazy getter below searches beneath this object.
    /// </summary>
    public GameObject root;
    public Image mUnityQuality;
    public Image mChar;
    public Image mElement;
    public Text mGradeText;
    public Text mName;
    public Text mLevel;
    public Text mPower;
    public GameObject mNotify;
    public GameObject mLock;
    public CUGUIGridLayoutGroup mStarGrid;
    public CUGUIGridLayoutGroup mStatusGrid;
    public CUGUIButton mButton;
    /// <summary>
    /// Starts empty, so the first read of ListStars fills it from the star grid.
    /// </summary>
    public List<GameObject> mListStars = new List<GameObject>();

    /// <summary>
    /// Plain accessor; setting a new root does not clear widgets already cached, which keep
    /// pointing into the old hierarchy.
    /// </summary>
    public GameObject Root
    {
        get { return root; }
        set { root = value; }
    }
    /// <summary>
    /// Read-only: the value text sits under a 'Value' child of 'txtPower', the same two-step search
    /// that GradeText, Name and Level use with their own parent children.
    /// </summary>
    public Text Power
    {
        get
        {
            if (mPower == null)
            {
                GameObject go = CGameUtility.FindObject(root, "txtPower");
                mPower = CGameUtility.FindObject(go, "Value").GetComponent<Text>();
            }
            return mPower;
        }
    }
    public Image UnityQuality
    {
        get
        {
            if (mUnityQuality == null)
            {
                mUnityQuality = CGameUtility.FindObject(root, "ImgUnityQuality").GetComponent<Image>();
            }
            return mUnityQuality;
        }
        set { mUnityQuality = value; }
    }
    public Image Char
    {
        get
        {
            if (mChar == null)
            {
                mChar = CGameUtility.FindObject(root, "ImgChar").GetComponent<Image>();
            }
            return mChar;
        }
        set { mChar = value; }
    }
    public Image Element
    {
        get
        {
            if (mElement == null)
            {
                mElement = CGameUtility.FindObject(root, "Element").GetComponent<Image>();
            }
            return mElement;
        }
        set { mElement = value; }
    }
    public Text GradeText
    {
        get
        {
            if (mGradeText == null)
            {
                GameObject go = CGameUtility.FindObject(root, "Grade");
                mGradeText = CGameUtility.FindObject(go, "Text").GetComponent<Text>();
            }
            return mGradeText;
        }
        set { mGradeText = value; }
    }
    public Text Name
    {
        get
        {
            if (mName == null)
            {
                GameObject go = CGameUtility.FindObject(root, "Name");
                mName = CGameUtility.FindObject(go, "Text").GetComponent<Text>();
            }
            return mName;
        }
        set { mName = value; }
    }
    public Text Level
    {
        get
        {
            if (mLevel == null)
            {
                GameObject go = CGameUtility.FindObject(root, "Lv");
                mLevel = CGameUtility.FindObject(go, "Text").GetComponent<Text>();
            }
            return mLevel;
        }
        set { mLevel = value; }
    }
    public GameObject Notify
    {
        get
        {
            if (mNotify == null)
            {
                mNotify = CGameUtility.FindObject(root, "Nofi");
            }
            return mNotify;
        }
        set { mNotify = value; }
    }
    public GameObject Lock
    {
        get
        {
            if (mLock == null)
            {
                mLock = CGameUtility.FindObject(root, "Lock");
            }
            return mLock;
        }
        set { mLock = value; }
    }
    public CUGUIGridLayoutGroup StarGrid
    {
        get
        {
            if (mStarGrid == null)
            {
                mStarGrid = CGameUtility.FindObject(root, "Grid_Star").GetComponent<CUGUIGridLayoutGroup>();
            }
            return mStarGrid;
        }
        set { mStarGrid = value; }
    }
    public CUGUIGridLayoutGroup StatusGrid
    {
        get
        {
            if (mStatusGrid == null)
            {
                // The status grid is the child named 'Grid', separate from the 'Grid_Star' child
                // that holds the stars.
                mStatusGrid = CGameUtility.FindObject(root, "Grid").GetComponent<CUGUIGridLayoutGroup>();
            }
            return mStatusGrid;
        }
        set { mStatusGrid = value; }
    }
    /// <summary>
    /// Taken from root itself rather than from a child, so the card's root object must carry the
    /// button component.
    /// </summary>
    public CUGUIButton Button
    {
        get
        {
            if (mButton == null)
            {
                mButton = root.GetComponent<CUGUIButton>();
            }
            return mButton;
        }
        set { mButton = value; }
    }
    /// <summary>
    /// Rebuilds only when the list is null or holds fewer than five entries. A list of three is
    /// cleared and refilled with exactly five, 'Star (0)' to 'Star (4)'. A list of five or more is
    /// returned as it is.
    /// </summary>
    public List<GameObject> ListStars
    {
        get
        {
            if (mListStars == null || mListStars.Count < 5)
            {
                if (mListStars == null)
                    mListStars = new List<GameObject>();
                mListStars.Clear();
                for (int i = 0; i < 5; ++i)
                {
                    // Searches under the mStarGrid field, not the StarGrid getter, so the grid
                    // must already be assigned in the prefab or loaded by reading StarGrid first.
                    mListStars.Add(CGameUtility.FindObject(mStarGrid.gameObject, "Star (" + i + ")"));
                }
            }
            return mListStars;
        }
        set { mListStars = value; }
    }
}
/// <summary>
/// Card for an unowned character; it uses the same lazy lookup pattern as COwnedCharItem but adds a
/// soul bar and keeps its stars under a 'Stars' child.
/// </summary>
public class CUnownedCharItem : MonoBehaviour
{
    public GameObject root;
    public Image mUnityQuality;
    public Image mChar;
    public Image mElement;
    public Text mGradeText;
    public Image mSoulImage;
    public Text mName;
    public Text mLevel;
    public Text mSoulText;
    public CUGUIGridLayoutGroup mStar;
    public CUGUIButton mButton;
    public GameObject mFXMarkBorder;
    public List<GameObject> mListStars = new List<GameObject>();

    /// <summary>
    /// Plain accessor; changing it leaves any cached widgets from the previous root in place.
    /// </summary>
    public GameObject Root
    {
        get { return root; }
        set { root = value; }
    }
    /// <summary>
    /// Plain accessor with no lookup: the border stays null unless the prefab or a caller assigns
    /// it.
    /// </summary>
    public GameObject FXMarkBorder
    {
        get { return mFXMarkBorder; }
        set { mFXMarkBorder = value; }
    }
    public Image UnityQuality
    {
        get
        {
            if (mUnityQuality == null)
            {
                mUnityQuality = CGameUtility.FindObject(root, "ImgUnityQuality").GetComponent<Image>();
            }
            return mUnityQuality;
        }
        set { mUnityQuality = value; }
    }
    public Image Char
    {
        get
        {
            if (mChar == null)
            {
                mChar = CGameUtility.FindObject(root, "ImgChar").GetComponent<Image>();
            }
            return mChar;
        }
        set { mChar = value; }
    }
    public Image Element
    {
        get
        {
            if (mElement == null)
            {
                mElement = CGameUtility.FindObject(root, "Element").GetComponent<Image>();
            }
            return mElement;
        }
        set { mElement = value; }
    }
    public Text GradeText
    {
        get
        {
            if (mGradeText == null)
            {
                GameObject go = CGameUtility.FindObject(root, "Grade");
                mGradeText = CGameUtility.FindObject(go, "Text").GetComponent<Text>();
            }
            return mGradeText;
        }
        set { mGradeText = value; }
    }
    public Text Name
    {
        get
        {
            if (mName == null)
            {
                GameObject go = CGameUtility.FindObject(root, "Name");
                mName = CGameUtility.FindObject(go, "Text").GetComponent<Text>();
            }
            return mName;
        }
        set { mName = value; }
    }
    public Text Level
    {
        get
        {
            if (mLevel == null)
            {
                GameObject go = CGameUtility.FindObject(root, "Lv");
                mLevel = CGameUtility.FindObject(go, "Text").GetComponent<Text>();
            }
            return mLevel;
        }
        set { mLevel = value; }
    }
    /// <summary>
    /// SoulImage and SoulText both live under the 'Soul' child, as its 'Fill' image and its 'Text'
    /// label, and each getter searches for 'Soul' on its own.
    /// </summary>
    public Image SoulImage
    {
        get
        {
            if (mSoulImage == null)
            {
                GameObject go = CGameUtility.FindObject(root, "Soul");
                mSoulImage = CGameUtility.FindObject(go, "Fill").GetComponent<Image>();
            }
            return mSoulImage;
        }
        set { mSoulImage = value; }
    }
    public Text SoulText
    {
        get
        {
            if (mSoulText == null)
            {
                GameObject go = CGameUtility.FindObject(root, "Soul");
                mSoulText = CGameUtility.FindObject(go, "Text").GetComponent<Text>();
            }
            return mSoulText;
        }
        set { mSoulText = value; }
    }
    public CUGUIGridLayoutGroup Star
    {
        get
        {
            if (mStar == null)
            {
                mStar = CGameUtility.FindObject(root, "Stars").GetComponent<CUGUIGridLayoutGroup>();
            }
            return mStar;
        }
        set { mStar = value; }
    }
    public CUGUIButton Button
    {
        get
        {
            if (mButton == null)
            {
                mButton = root.GetComponent<CUGUIButton>();
            }
            return mButton;
        }
        set { mButton = value; }
    }
    /// <summary>
    /// Same five-entry rule as the owned card, built from the mStar field, which must be set
    /// beforehand by the prefab or by reading Star.
    /// </summary>
    public List<GameObject> ListStars
    {
        get
        {
            if (mListStars == null || mListStars.Count < 5)
            {
                if (mListStars == null)
                    mListStars = new List<GameObject>();
                mListStars.Clear();
                for (int i = 0; i < 5; ++i)
                {
                    mListStars.Add(CGameUtility.FindObject(mStar.gameObject, "Star (" + i + ")"));
                }
            }
            return mListStars;
        }
        set { mListStars = value; }
    }
}
