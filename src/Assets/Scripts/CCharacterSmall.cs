/*
 * Wraps one character-portrait UI object. The constructor finds its named child objects once,
 * caches their Image and Text components, and fills them from the given JCharacter's avatar,
 * element, quality, grade, level and star count. After construction the display stays fixed, and
 * only the selection marker changes, through IsSelected. AddListener hooks the root's CUGUIButton.
 * A press then raises OnFocusCharacter, and a release that is not a drag raises OnSelectCharacter.
 * Both events pass the wrapped character.
 */
using EventSystems = UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 角色小头像，根据角色属性显示等级、星级等信息
public class CCharacterSmall
{
    // Data
    private GameObject m_goCharacter = null;
    private JCharacter m_pCharacter = null;
    private GameObject m_goSelected = null;   // 选中组件
    private GameObject m_goAvatar = null;
    private GameObject m_goElement = null;
    private GameObject m_goUnitQuality = null;
    private GameObject m_goGrade = null;
    private GameObject m_goLevel = null;
    private GameObject m_goStar = null;
    /// <summary>
    /// Holds one entry per child of Stars/Grid, in child order, and SetStar switches them on from
    /// index 0 upward.
    /// </summary>
    private List<GameObject> m_pStarCollection = null;

    private CUGUIButton m_btnCharacter = null;
    private bool m_isSelected = false;
    private Image m_imgAvatar = null;
    private Image m_imgElement = null;
    private Image m_imgUnitQuality = null;
    private Text m_txtLevel = null;
    private Text m_txtGrade = null;

    // Events
    public event Action<JCharacter> OnFocusCharacter = null;
    public event Action<JCharacter> OnSelectCharacter = null;

    public CCharacterSmall(GameObject goCharacter, JCharacter character)
    {
        // Data
        m_goCharacter = goCharacter;
        m_pCharacter = character;

        // Components
        m_goSelected = CGameUtility.FindObject(m_goCharacter, "SignSelected");
        m_goAvatar = CGameUtility.FindObject(m_goCharacter, "Avatar");
        m_goElement = CGameUtility.FindObject(m_goCharacter, "Element");
        m_goUnitQuality = CGameUtility.FindObject(m_goCharacter, "UnitQuality");
        m_goGrade = CGameUtility.FindObject(m_goCharacter, "Grade");
        m_goLevel = CGameUtility.FindObject(m_goCharacter, "Level");
        m_goStar = CGameUtility.FindObject(m_goCharacter, "Stars");

        m_pStarCollection = new List<GameObject>();
        // Grid is searched under the Stars object, so m_goStar must be found first. The star list
        // length is Grid's child count at construction time.
        GameObject goStars = CGameUtility.FindObject(m_goStar, "Grid");
        for (int i = 0; i < goStars.transform.childCount; i++)
        {
            m_pStarCollection.Add(goStars.transform.GetChild(i).gameObject);
        }

        m_btnCharacter = m_goCharacter.GetComponent<CUGUIButton>();
        m_isSelected = false;
        m_imgAvatar = m_goAvatar.GetComponent<Image>();
        m_imgElement = CGameUtility.FindObject(m_goElement, "Image").GetComponent<Image>();
        m_imgUnitQuality = m_goUnitQuality.GetComponent<Image>();
        m_txtLevel = CGameUtility.FindObject(m_goLevel, "Text").GetComponent<Text>();
        m_txtGrade = CGameUtility.FindObject(m_goGrade, "Text").GetComponent<Text>();

        // UI
        m_goSelected.SetActive(m_isSelected);
        // These setters run only here, so later changes to the JCharacter do not appear until a
        // new CCharacterSmall is built.
        SetAvatar();
        SetElement();
        SetUnitQuality();
        SetGrade();
        SetLevel();
        SetStar();
    }

    public GameObject Root
    {
        get { return m_goCharacter; }
    }

    public JCharacter Character
    {
        get { return m_pCharacter; }
    }

    public bool IsSelected
    {
        get { return m_isSelected; }
        // Setting the flag also shows or hides the SignSelected child, which keeps the marker and
        // the flag in step.
        set
        {
            m_isSelected = value;
            m_goSelected.SetActive(m_isSelected);
        }
    }

    public void AddListener()
    {
        // Clearing first stops repeated calls from stacking duplicate handlers, but it also drops
        // any other listeners registered on this button.
        m_btnCharacter.OnButtonPress.RemoveAllListeners();
        m_btnCharacter.OnButtonRelease.RemoveAllListeners();
        m_btnCharacter.OnButtonPress.AddListener(OnButtonPress);
        m_btnCharacter.OnButtonRelease.AddListener(OnButtonRelease);
    }

    public void RemoveListener()
    {
        m_btnCharacter.OnButtonPress.RemoveAllListeners();
        m_btnCharacter.OnButtonRelease.RemoveAllListeners();
    }

    public void SetActive(bool value)
    {
        m_goCharacter.SetActive(value);
    }

    private void SetAvatar()
    {
        m_imgAvatar.sprite = CUGUIAssetManager.LoadAvatar(m_pCharacter.Info.AvatarID);
    }

    private void SetElement()
    {
        m_imgElement.sprite = CUGUIAssetManager.LoadAvatarElement(m_pCharacter.LevelData._elemental);
    }

    private void SetUnitQuality()
    {
        // The quality value's string form is appended to build the sprite key. For example, a
        // quality that formats as 3 gives UnitQuality_3.
        m_imgUnitQuality.sprite = CUGUIAssetManager.LoadQuality("UnitQuality_" + m_pCharacter.Quality);
    }

    private void SetGrade()
    {
        // A Grade of 2 is shown as +2.
        m_txtGrade.text = "+" + m_pCharacter.Grade.ToString();
    }

    private void SetLevel()
    {
        m_txtLevel.text = m_pCharacter.Level.ToString();
    }

    private void SetStar()
    {
        // Stars are lit from index 0. With Star = 3 and five Grid children, indices 0 to 2 show
        // and 3 to 4 hide. A value at or above the child count lights all of them, and zero or
        // less lights none.
        int starNum = m_pCharacter.Star;
        for (int i = 0; i < m_pStarCollection.Count; i++)
        {
            m_pStarCollection[i].SetActive(i < starNum);
        }
    }

    private void OnButtonPress(EventSystems.PointerEventData arg)
    {
        // This fires on every press, even one that later turns into a drag.
        if (this.OnFocusCharacter != null)
        {
            this.OnFocusCharacter(m_pCharacter);
        }
    }
    
    private void OnButtonRelease(EventSystems.PointerEventData arg)
    {
        //拖动
        if (arg.dragging == true)
        {
            return;
        }

        if (this.OnSelectCharacter != null)
        {
            this.OnSelectCharacter(m_pCharacter);
        }
    }
}
