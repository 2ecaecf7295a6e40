/*
 * Lists the combined abilities of the character's tablet in a scrolling text panel that appears
 * and disappears through Animator states. Reload reads the parallel ability ID and level lists
 * from GemTabletData and writes stat abilities first, then a blank line, then skill abilities.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CArtisanPanel_TabletDetail
{
    #region UI basic Delegate
    CArtisanPanel       m_pArtisanPanel;
    GameObject          m_goTabletDetailView;
    Animator            m_pAnimator;

    //Viewport
    CUGUICustomScrollView m_scvDetail;
    GameObject  m_goDetail;
    Text        m_txtDetail;
    Dictionary<string, int> m_dicStat = new Dictionary<string, int>();

    public CArtisanPanel_TabletDetail(CArtisanPanel parent)
    {
        m_pArtisanPanel = parent;
    }

    /// <summary>
    /// Starts the Animator in its Default state and registers the text as scroll content, so later
    /// text changes can be refitted.
    /// </summary>
    public void OnInit(GameObject root)
    {
        m_goTabletDetailView = CGameUtility.FindObject(root, "TableDetailView");
        m_pAnimator = m_goTabletDetailView.GetComponent<Animator>();
        m_pAnimator.Play("Default");

        m_scvDetail = m_goTabletDetailView.AddComponent<CUGUICustomScrollView>();

        m_goDetail = CGameUtility.FindObject(m_goTabletDetailView, "Text");
        m_txtDetail = m_goDetail.GetComponent<Text>();

        m_scvDetail.Add(m_goDetail);
        m_scvDetail.Reposition();
        m_scvDetail.BackToTop();
    }

    /// <summary>
    /// Clears the text first, so it stays empty when there is no character. Entries with level 0,
    /// unknown skill info, or a type other than stat or skill are left out. For example, IDs [A, B]
    /// with levels [2, 0] list only A.
    /// </summary>
    public void Reload()
    {
        CArtisan artisan = m_pArtisanPanel.Artisan;
        CAbility ability = null;
        String descriptionStat = string.Empty;
        String descriptionSkill = string.Empty;

        m_txtDetail.text = string.Empty;
        m_dicStat.Clear();

        if (artisan.Character == null)
            return;

        List<UInt32> lsAbl = artisan.Character.GemTabletData.ListAbilityID;
        List<UInt16> lsLvAbl = artisan.Character.GemTabletData.ListAbilityLevel;

        for (int i = 0; i < lsAbl.Count; i++)
        {
            if (lsAbl[i] < 0)
                continue;

            if(lsLvAbl[i] <= 0)
				continue;

            JSkillInfo skill = CDataManager.Instance.GetSkillInfo(lsAbl[i].ToString());

            if (skill == null)
                continue;

            if (skill.Type == "stat")
            {
                ability = new CAbility(artisan.Character, lsAbl[i], lsLvAbl[i]);
                descriptionStat += ability.Description + "\n";
            }
            else if (skill.Type == "skill")
            {
                ability = new CAbility(artisan.Character, lsAbl[i], lsLvAbl[i]);
                descriptionSkill += ability.Description + "\n";
            }
        }
        
        // Reposition fits the scroll area to the new text, and BackToTop then opens the text at
        // its start.
        m_txtDetail.text = descriptionStat + "\n" + descriptionSkill;
        m_scvDetail.Reposition();
        m_scvDetail.BackToTop();
    }

    #endregion

    #region Public UI
    /// <summary>
    /// Show and Hide only play Animator states; the view's GameObject is never deactivated here.
    /// </summary>
    public void Show()
    {
        m_pAnimator.Play("Show");
    }

    public void Hide()
    {
        m_pAnimator.Play("Hide");
    }

    #endregion
}
