/*
 * Shows the player's heroes as selectable small cards in a custom scroll view and grid inside the
 * artisan panel. Reload rebuilds one card per non-null hero and then selects one, preferring the
 * hero id cached from the last selection and falling back to the first card. Selecting a hero
 * marks and focuses its card, passes the hero to CArtisan, caches its id and reloads the parent's
 * item, tablet and tablet-detail views.
 */
using UnityEngine;
using System.Collections.Generic;

public class CArtisanPanel_Hero
{
    private CArtisanPanel m_pArtisanPanel;

    private GameObject m_goHeroView;

    private GameObject m_goListHero;
    private CUGUICustomScrollView m_scvHero;
    private CUGUICustomGridView m_grvHero;    

    private List<CCharacterSmall> m_lsCharSmall;

    public CArtisanPanel_Hero(CArtisanPanel parent)
    {
        m_pArtisanPanel = parent;        
        m_lsCharSmall = new List<CCharacterSmall>();
    }
    

    public List<CCharacterSmall> ListCharSmall
    {
        get { return m_lsCharSmall; }
    }

    public void OnInit(GameObject root)
    {
        m_goHeroView = CGameUtility.FindObject(root, "HeroView");
        // The scroll and grid components are added at runtime. The grid sits on a pooled
        // "ArtisanListHero" object, which is then added to the scroll view.
        m_scvHero = m_goHeroView.AddComponent<CUGUICustomScrollView>();
        m_goListHero = CPoolerManager.Instance.UseUGUI("ArtisanListHero");
        m_grvHero = m_goListHero.AddComponent<CUGUICustomGridView>();
        m_scvHero.Add(m_goListHero);
    }

    public void OnEnter()
    {
    }

    public void OnUpdateUGUI(float dt)
    {
        // The null checks cover update calls that arrive before OnInit has created the components.
        if (m_grvHero != null)
        {
            m_grvHero.Reposition();
        }
        if (m_scvHero != null)        {
            m_scvHero.Reposition();
        }     
    }

    public void Reload()
    {
        GameObject objTemp = null;
        CCharacterSmall characterSmall = null;

        m_goHeroView.SetActive(true);
        // Clearing both the card list and the grid keeps a reload from keeping cards of the
        // previous hero list.
        m_lsCharSmall.Clear();
        m_grvHero.RemoveAll();

        List<JCharacter> lsHero = JUserProfile.Instance.GetListHero();
        for(int i = 0; i < lsHero.Count; ++i)
        {
            JCharacter jCharacter = lsHero[i];
            if (jCharacter == null)
            {
                continue;
            }

            objTemp = CPoolerManager.Instance.UseUGUI("CharacterSmall");
            characterSmall = new CCharacterSmall(objTemp, jCharacter);
            characterSmall.AddListener();
            // Each card's OnSelectCharacter event is routed to ActionSelectHero.
            characterSmall.OnSelectCharacter += ActionSelectHero;
            m_lsCharSmall.Add(characterSmall);
            m_grvHero.Add(objTemp);
        }
        AutoSelectHero();
    }

    public void Show()
    {
    }

    public void Hide()
    {
    }
    //===================PRIVATE FUNCTION===================
    private void AutoSelectHero()
    {
        if (this.ListCharSmall == null)
        {
            return;
        }
        // With no cards there is nothing to select, so the cached id is read only when at least
        // one card exists.
        if(this.ListCharSmall.Count <= 0)
        {
            return;
        }

        string id = CUserCache.GetArtisanSelectedHero();
        JCharacter selectCharacter = JUserProfile.Instance.GetHero(id);
        // An unknown or stale cached id falls back to the first card's hero.
        if(selectCharacter == null)
        {
            selectCharacter = ListCharSmall[0].Character;
        }
        ActionSelectHero(selectCharacter);
    }
    private void ActionSelectHero(JCharacter hero)
    {
        if (hero == null)
        {
            return;
        }

        m_pArtisanPanel.ItemDetailView.Hide();
        m_pArtisanPanel.TabletView.Show();

        // Cards are matched by reference, so only cards holding this same JCharacter instance end
        // up selected and focused.
        bool isSelected = false;
        for(int i = 0; i < ListCharSmall.Count; ++i)
        {
            isSelected = (ListCharSmall[i].Character == hero);
            ListCharSmall[i].IsSelected = isSelected;
            if (isSelected)
            {
                m_scvHero.SetFocus(ListCharSmall[i].Root);
            }
        }

        // The selection is stored in CArtisan and in the user cache before the dependent views
        // reload. The cached id is what AutoSelectHero reads on the next Reload.
        CArtisan.Instance.SelectCharacter(hero);
        CUserCache.SetArtisanSelectedHero(hero._ID);

        m_pArtisanPanel.ItemView.Reload();
       
        m_pArtisanPanel.TabletView.Reload(false);
        m_pArtisanPanel.TabletDetailView.Reload();
    }	
}
