/*
 * Shows the artisan character's tablet as six slots found as S1 to S6. Indices 0 to 4 hold gems
 * from GemTabletData.ListGemID, and index 5 holds the recipe from RecipeID. OnInit collects the
 * slots and wires the detail button and the slot clicks; Reload then fills each slot's icon,
 * rarity and level from the user profile. A slot click looks up the item stored there and hands it
 * to the panel's item view. The slot animators are exposed so the item detail view can play
 * Loading on the slot being equipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CArtisanPanel_Tablet
{
    /// <summary>
    /// Kept in slot order, so index i is slot S(i+1) and index 5 is the recipe slot.
    /// </summary>
    public List<Animator> AnimatorSlot
    {
        get
        {
            return m_lsAnimatorSlot;
        }
    }
    #region UI basic Delegate
    CArtisanPanel       m_pArtisanPanel;
    GameObject          m_goTabletView;

    //tablet
    GameObject          m_goTablet;

    //button detail
    GameObject          m_goButtonDetail;
    CButton             m_btnDetail;

    //list
    List<GameObject>    m_lsGameObjectSlot;
    List<Animator>      m_lsAnimatorSlot;
    List<CUGUIButton>   m_lsButtonSlot;

    public CArtisanPanel_Tablet(CArtisanPanel parent)
    {
        m_pArtisanPanel = parent;
    }

    public void OnInit(GameObject root)
    {
        m_goTabletView = CGameUtility.FindObject(root, "TabletView");

        m_goTablet = CGameUtility.FindObject(m_goTabletView, "Tablet");

        m_goButtonDetail = CGameUtility.FindObject(m_goTabletView, "btnDetail");
        m_btnDetail = new CButton(m_goButtonDetail, "ATV_btnDetail");
        m_btnDetail.AddListener();
        m_btnDetail.OnSelect += ActionShowDetail;

        CollectSlot(m_goTablet);
    }

    public void Show()
    {
        if (m_goTabletView != null)
        {
            m_goTabletView.SetActive(true);
        }
    }

    public void Hide()
    {
        if (m_goTabletView != null)
        {
            m_goTabletView.SetActive(false);
        }
    }

    /// <summary>
    /// Activates the view even if it was hidden. With isPlayFX, slots that change from empty to
    /// filled play Equip, and slots that change the other way play Remove.
    /// </summary>
    public void Reload(bool isPlayFX = false)
    {
        m_goTabletView.SetActive(true);
        ReloadTablet(isPlayFX);
    }

    void ReloadTablet(bool isPlayFX)
    {
        if(m_pArtisanPanel.Artisan.Character == null)
            return;

        GameObject goItem = null;
        GameObject goItemRare = null;
        GameObject goLevel = null;

        Image imgItem = null;
        Image imgItemRare = null;

        Text txtLevel = null;

        JGem gem = null;
        JRecipe rcp = null;

        string[] gemList = m_pArtisanPanel.Artisan.Character.GemTabletData.ListGemID;
        string recipe = m_pArtisanPanel.Artisan.Character.GemTabletData.RecipeID;

        // Slot index 5 (S6) is the recipe slot and is filled before any gem checks.
        goItem = CGameUtility.FindObject(m_lsGameObjectSlot[5], "Recipe_0");
        goLevel= CGameUtility.FindObject(m_lsGameObjectSlot[5], "Level");


        if(recipe.Length > 0)
        {
            // activeSelf is read before SetActive, so it still holds the previous state; that
            // comparison is what detects a change worth animating.
            if (!goItem.activeSelf && isPlayFX)
            {
                m_lsAnimatorSlot[5].Play("Equip");
            }

            goItem.SetActive(true);
            goLevel.SetActive(true);

            rcp = JUserProfile.Instance.GetItem(recipe) as JRecipe;

            imgItem = goItem.GetComponent<Image>();
            txtLevel = CGameUtility.FindObject(goLevel, "Lv").GetComponent<Text>();
            if (rcp != null)
            {
                imgItem.sprite = CUGUIAssetManager.LoadAvatar(rcp.Info.AvatarID);
                txtLevel.text = "Lv." + rcp.Level;
            }
        }
        else
        {
            if (goItem.activeSelf && isPlayFX)
            {
                m_lsAnimatorSlot[5].Play("Remove");
            }

            goItem.SetActive(false);
            goLevel.SetActive(false);
        }

        // Gem slots are filled only when the tablet has exactly five gem IDs and six slots were
        // collected. Otherwise only the recipe slot is updated.
        if(gemList.Length != 5)
            return;
        
        if(m_lsGameObjectSlot.Count != 6)
            return;

        for (int i = 0; i < gemList.Length; i++)
        {
            goItem = CGameUtility.FindObject(m_lsGameObjectSlot[i], "Gem");
            goItemRare = CGameUtility.FindObject(m_lsGameObjectSlot[i], "Rare");
            goLevel = CGameUtility.FindObject(m_lsGameObjectSlot[i], "Level");

            // An empty ID means an empty slot, so its gem, rarity and level objects are hidden.
            if (gemList[i].Length <= 0)
            {
                if (goItem.activeSelf && isPlayFX)
                {
                    m_lsAnimatorSlot[i].Play("Remove");
                }

                goItem.SetActive(false);
                goItemRare.SetActive(false);
                goLevel.SetActive(false);
            }
            else
            {
                if (!goItem.activeSelf && isPlayFX)
                {
                    m_lsAnimatorSlot[i].Play("Equip");
                }

                goItem.SetActive(true);
                goItemRare.SetActive(true);
                goLevel.SetActive(true);

                gem = JUserProfile.Instance.GetItem(gemList[i]) as JGem;
                imgItem = goItem.GetComponent<Image>();
                imgItemRare = goItemRare.GetComponent<Image>();
                txtLevel = CGameUtility.FindObject(goLevel, "Lv").GetComponent<Text>();

                // If the profile cannot resolve the ID as a gem, the slot stays visible with its
                // previous sprites and level text.
                if (gem == null)
                    continue;
                imgItem.sprite = CUGUIAssetManager.LoadAvatar(gem.Info.AvatarID);
                // The rarity frame is chosen by name: for example, Rare 3 loads "RareGem3".
                imgItemRare.sprite = CUGUIAssetManager.LoadAvatar("RareGem" + gem.Rare);
                txtLevel.text = "Lv." + gem.Level;
            }
        }
    }
    #endregion

    #region UI Extensions
    /// <summary>
    /// Creates or clears the three parallel lists and fills them in slot order S1 to S6, so index i
    /// in each list refers to the same slot. Each slot's button gets OnClickSlot.
    /// </summary>
    void CollectSlot(GameObject goTablet)
    {
        if (m_lsGameObjectSlot == null)
        {
            m_lsGameObjectSlot = new List<GameObject>();
        }
        else
        {
            m_lsGameObjectSlot.Clear();
        }

        if (m_lsAnimatorSlot == null)
        {
            m_lsAnimatorSlot = new List<Animator>();
        }
        else
        {
            m_lsAnimatorSlot.Clear();
        }

        if (m_lsButtonSlot == null)
        {
            m_lsButtonSlot = new List<CUGUIButton>();
        }
        else
        {
            m_lsButtonSlot.Clear();
        }

        GameObject goSlot = null;
        Animator pAnimator = null;
        CUGUIButton pUGUIButton = null;

        for (int i = 0; i < 6; i++)
        {
            goSlot = CGameUtility.FindObject(goTablet, "S" + (i + 1));
            pAnimator = goSlot.GetComponent<Animator>();
            pUGUIButton = goSlot.GetComponent<CUGUIButton>();

            pUGUIButton.OnButtonClick.AddListener(OnClickSlot);

            m_lsGameObjectSlot.Add(goSlot);
            m_lsAnimatorSlot.Add(pAnimator);
            m_lsButtonSlot.Add(pUGUIButton);
        }
    }
    #endregion

    #region ACTION
    /// <summary>
    /// Toggles the detail view: Enable shows it and marks the button Selected, and Selected hides
    /// it again. Any other button state is ignored.
    /// </summary>
    void ActionShowDetail(CButton btn)
    {
        if (btn.eState == CButton.EButtonState.Enable)
        {
            m_pArtisanPanel.TabletDetailView.Show();
            btn.SetState(CButton.EButtonState.Selected);
        }
        else if (btn.eState == CButton.EButtonState.Selected)
        {
            m_pArtisanPanel.TabletDetailView.Hide();
            btn.SetState(CButton.EButtonState.Enable);
        }
    }

    /// <summary>
    /// Maps S1 to S5 to gem indices 0 to 4. S6 reads the recipe ID instead, and any other name
    /// falls back to index 0. The ID, which is empty for an empty slot, is resolved through
    /// JUserProfile, stored as PickItem and passed to the item view.
    /// </summary>
    void OnClickSlot(PointerEventData arg0)
    {
        int idSlot = 0;
        string idItem = string.Empty;
        switch (arg0.pointerPress.gameObject.name)
        {
            case "S1" : idSlot = 0;
                break;
            case "S2" : idSlot = 1;
                break;
            case "S3" : idSlot = 2;
                break;
            case "S4" : idSlot = 3;
                break;
            case "S5" : idSlot = 4;
                break;
            default :
                break;
        }

        if(arg0.pointerPress.gameObject.name == "S6")
        {
            idItem = m_pArtisanPanel.Artisan.Character.GemTabletData.RecipeID;
        }
        else
        {
            idItem = m_pArtisanPanel.Artisan.Character.GemTabletData.ListGemID[idSlot];
        }
        
        m_pArtisanPanel.PickItem = JUserProfile.Instance.GetItem(idItem);
        m_pArtisanPanel.ItemView.ActionSelectItem(m_pArtisanPanel.PickItem);
    }
    #endregion
}
