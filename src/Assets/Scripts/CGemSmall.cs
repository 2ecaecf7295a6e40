/*
 * Extends the item portrait for gems. After the base class sets up the avatar, count and state, it
 * adds a rarity badge and a level label, and it repeats the same steps when Refresh rebinds the
 * view.
 */
using EventSystems = UnityEngine.EventSystems;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CGemSmall : CItemSmall
{
    private GameObject m_goLevel = null;     // Gem级别
    private Text m_txtLevel = null;
    private UInt16 m_nLevel = 0;
    private GameObject m_goRare = null;      // Gem稀有度标志
    private Image m_imgRare = null;

    public CGemSmall(GameObject goItem, JGem gem)
        : base(goItem, gem)
    {
        m_goRare = CGameUtility.FindObject(m_goItem, "Rare");
        m_imgRare = m_goRare.GetComponent<Image>();
        // The badge sprite key is RareGem followed by the gem's Rare value, loaded through the
        // avatar loader. m_pItem must be a JGem, or the cast throws.
        m_imgRare.sprite = CUGUIAssetManager.LoadAvatar( "RareGem" + ((JGem)m_pItem).Rare);

        m_nLevel = ((JGem)m_pItem).Level;
        m_goLevel = CGameUtility.FindObject(m_goItem, "Level");
        m_txtLevel = CGameUtility.FindObject(m_goLevel, "Lv").GetComponent<Text>();
        // A gem Level of 4 is shown as Lv.4.
        m_txtLevel.text = "Lv." + m_nLevel.ToString();

        this.SetState(CItemSmall.EButtonState.Enable);
    }

    public override void Refresh(GameObject goItem, JItem item)
    {
        // The base call rebinds m_goItem and m_pItem first, so the lookups below read the new
        // object and item. The item must be a JGem.
        base.Refresh(goItem, item);

        m_goRare = CGameUtility.FindObject(m_goItem, "Rare");
        m_imgRare = m_goRare.GetComponent<Image>();
        m_imgRare.sprite = CUGUIAssetManager.LoadAvatar("RareGem" + ((JGem)m_pItem).Rare);

        m_nLevel = ((JGem)m_pItem).Level;
        m_goLevel = CGameUtility.FindObject(m_goItem, "Level");
        m_txtLevel = CGameUtility.FindObject(m_goLevel, "Lv").GetComponent<Text>();
        m_txtLevel.text = "Lv." + m_nLevel.ToString();

        this.SetState(CItemSmall.EButtonState.Enable);
    }
}
