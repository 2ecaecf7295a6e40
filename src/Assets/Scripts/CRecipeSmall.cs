/*
 * Extends the item portrait for recipes. After the base setup, it adds a border image chosen by
 * the recipe's Offset and a Lv. label from its Level, and it redoes both when Refresh rebinds the
 * view.
 */
using MOBA;
using System;
using UnityEngine;

public class CRecipeSmall : CItemSmall
{
    private GameObject m_goLevel = null;             // Recipe级别
    private UnityEngine.UI.Text m_txtLevel = null;
    private UInt16 m_nLevel = 0;
    private GameObject m_goBorder = null;            // Recipe偏移度显示
    private UnityEngine.UI.Image m_imgBorder = null;

    public CRecipeSmall(GameObject goItem, JRecipe rcp)
        : base(goItem, rcp)
    {
        m_goBorder = CGameUtility.FindObject(m_goItem, "Border");
        m_imgBorder = m_goBorder.GetComponent<UnityEngine.UI.Image>();
        // The border sprite key is RecipeOffset followed by Offset. m_pItem must be a JRecipe, or
        // the cast throws.
        m_imgBorder.sprite = CUGUIAssetManager.LoadAvatar("RecipeOffset" + ((JRecipe)m_pItem).Offset);

        m_nLevel = ((JRecipe)m_pItem).Level;
        m_goLevel = CGameUtility.FindObject(m_goItem, "Level");
        m_txtLevel = CGameUtility.FindObject(m_goLevel, "Lv").GetComponent<UnityEngine.UI.Text>();
        // A Level of 5 is shown as Lv.5.
        m_txtLevel.text = "Lv." + m_nLevel.ToString();

        this.SetState(CItemSmall.EButtonState.Enable);
    }

    public override void Refresh(GameObject goItem, JItem item)
    {
        // The base call runs first, so m_goItem and m_pItem already point at the new object and
        // item. The item must be a JRecipe.
        base.Refresh(goItem, item);

        m_goBorder = CGameUtility.FindObject(m_goItem, "Border");
        m_imgBorder = m_goBorder.GetComponent<UnityEngine.UI.Image>();
        m_imgBorder.sprite = CUGUIAssetManager.LoadAvatar("RecipeOffset" + ((JRecipe)m_pItem).Offset);

        m_nLevel = ((JRecipe)m_pItem).Level;
        m_goLevel = CGameUtility.FindObject(m_goItem, "Level");
        m_txtLevel = CGameUtility.FindObject(m_goLevel, "Lv").GetComponent<UnityEngine.UI.Text>();
        m_txtLevel.text = "Lv." + m_nLevel.ToString();

        this.SetState(CItemSmall.EButtonState.Enable);
    }
}
