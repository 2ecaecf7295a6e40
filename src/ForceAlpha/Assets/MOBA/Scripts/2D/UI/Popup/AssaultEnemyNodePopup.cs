/*
 * Popup that shows one defense node of an opponent: up to five characters, a tower, a cannon, the
 * node key and the summed power. OnInit finds or creates the "PopupAssaultEnemyNode" hierarchy and
 * fills each slot with the widget already under it or a pooled "SampleHeroV2" widget. OnEnter and
 * OnExit bind and unbind the close buttons. LoadDataBeforeStart fills the view from an opponent's
 * profile data. LoadDataAfterStart reads from the current assault or guild war match defender and
 * also shows each character's HP and fury. Closing only sets State to OnExit, leaving the manager
 * to drive the exit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

//-----------------------------------------------------------------------------------------------------------
public class CAssaultEnemyNodePopup : CUGUIBase
{
    //-----------------------------------------------------------------------------------------------------------
    // Popup UI
    Text mNode = null;
    Text mPower = null;
    CUGUIButtonCharacter[] mCharacters = null;
    CUGUIButtonCharacter mTower = null;
    CUGUIButtonCharacter mCannon = null;
    CUGUIButton mDim = null;
    CUGUIButton mExit = null;

    // Data
    JAssaultNode mData = null;

    //-----------------------------------------------------------------------------------------------------------
    public CAssaultEnemyNodePopup(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state, string.Empty) { }
    /// <summary>
    /// Only LoadDataAfterStart sets this; LoadDataBeforeStart resets it to null.
    /// </summary>
    public JAssaultNode Data
	{
        get { return mData; }
	}

    //-----------------------------------------------------------------------------------------------------------
    public override void OnInit()
    {
        base.OnInit();

        // Load UI
        ParentPanel = CGameUtility.FindObjectChild(PopupPanel, "PopupAssaultEnemyNode");
        // If the popup hierarchy is not yet under PopupPanel, it is created and then looked up
        // again.
        if(ParentPanel == null)
        {
            OnCreate("PopupAssaultEnemyNode");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupAssaultEnemyNode");
        }

        // Pooled widgets are anchored at the slot's center, (0.5, 0.5).
        Vector2 anchor= Vector2.one * 0.5f;
        mDim = CGameUtility.FindObjectChild(ParentPanel, "Dim").GetComponent<CUGUIButton>();

        // Team
        if (mCharacters == null)
        {
            // The character slots and mExit are built once; later OnInit calls reuse the cached
            // array.
            GameObject team = CGameUtility.FindObjectChild(ParentPanel, "Team");
            mExit = CGameUtility.FindObjectChild(team, "Exit").GetComponent<CUGUIButton>();

            // There are five fixed slots, read from children of "Team" named "1" to "5".
            mCharacters = new CUGUIButtonCharacter[5];
            for(int iCharacter = 0; iCharacter < mCharacters.Length; ++iCharacter)
            {
                GameObject character = null;
                GameObject pos = CGameUtility.FindObjectChild(team, (iCharacter + 1).ToString());
                // A widget already parented to the slot is reused, so repeated builds never pull a
                // second widget from the pool.
                if (pos.transform.childCount > 0)
                {
                    character = pos.transform.GetChild(0).gameObject;
                }

                if (character == null)
                {
                    character = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
                    character.transform.SetParent(pos.transform, false);
                    RectTransform temp = character.GetComponent<RectTransform>();
                    temp.anchorMin = anchor;
                    temp.anchorMax = anchor;
                    temp.localPosition = Vector2.zero;
                }

                mCharacters[iCharacter] = character.GetComponent<CUGUIButtonCharacter>();
                // Init runs on every slot, whether the widget was reused or pooled.
                mCharacters[iCharacter].Init();
            }
        }

        // Extra
        GameObject extra = CGameUtility.FindObjectChild(ParentPanel, "Extra");
        // Unlike the slots, the node text and the power text are looked up on every OnInit.
        mNode = CGameUtility.FindObjectChild(extra, "Node").GetComponent<Text>();

        // Tower
        if(mTower == null || mCannon == null)
        {
            // The tower and the cannon are rebuilt together if either is missing, with the same
            // reuse-or-pool rule as the character slots.
            GameObject tower = null;
            GameObject pos = CGameUtility.FindObjectChild(extra, "Tower");
            if(pos.transform.childCount > 0)
            {
                tower = pos.transform.GetChild(0).gameObject;
            }

            if (tower == null)
            {
                tower = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
                tower.transform.SetParent(pos.transform, false);
                RectTransform temp = tower.GetComponent<RectTransform>();
                temp.anchorMin = anchor;
                temp.anchorMax = anchor;
                temp.localPosition = Vector2.zero;
            }

            mTower = tower.GetComponent<CUGUIButtonCharacter>();
            mTower.Init();

            GameObject cannon = null;
            pos = CGameUtility.FindObjectChild(extra, "Cannon");
            if (pos.transform.childCount > 0)
            {
                cannon = pos.transform.GetChild(0).gameObject;
            }

            if (cannon == null)
            {
                cannon = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
                cannon.transform.SetParent(pos.transform, false);
                RectTransform temp = cannon.GetComponent<RectTransform>();
                temp.anchorMin = anchor;
                temp.anchorMax = anchor;
                temp.localPosition = Vector2.zero;
            }

            mCannon = cannon.GetComponent<CUGUIButtonCharacter>();
            mCannon.Init();
        }

        // Power
        GameObject power = CGameUtility.FindObjectChild(ParentPanel, "Power");
        mPower = CGameUtility.FindObjectChild(power, "Text").GetComponent<Text>();
    }

    //-----------------------------------------------------------------------------------------------------------
    public override void OnEnter()
    {
        // OnEnter reactivates the hierarchy. Listeners are cleared first, so each button keeps a
        // single close handler.
        ParentPanel.SetActive(true);

        mDim.OnButtonClick.RemoveAllListeners();
        mExit.OnButtonClick.RemoveAllListeners();

        mDim.OnButtonClick.AddListener(OnClickClose);
        mExit.OnButtonClick.AddListener(OnClickClose);
    }

    //-----------------------------------------------------------------------------------------------------------
    public override void OnExit()
    {
        mDim.OnButtonClick.RemoveAllListeners();
        mExit.OnButtonClick.RemoveAllListeners();
    }

    //-----------------------------------------------------------------------------------------------------------
    public override void OnUpdateUGUI(float deltaTime)
    {
        // Escape closes the popup, except during the tutorial.
        if (Input.GetKeyDown(KeyCode.Escape) == true && !JUserProfile.Instance.IsTutorial()) 
        {
            OnClickClose(null);
        }
    }

    //-----------------------------------------------------------------------------------------------------------
    void OnClickClose(UnityEngine.EventSystems.PointerEventData arg0)
    {
        // This does not hide anything directly; setting the state lets the manager run OnExit.
        State = CUGUIManager.UGUIState.OnExit;
    }

    //-----------------------------------------------------------------------------------------------------------
    void OnClickFight(UnityEngine.EventSystems.PointerEventData arg0)
    {
		// The popup closes first. The team selection opens only when an arena ID is set and mData,
		// which only LoadDataAfterStart fills, exists and is not destroyed.
		OnClickClose(null);

        if (JUserProfile.Instance.Assault.CurrentArenaID != string.Empty && mData != null && mData.IsDestroyed == false)
        {
            // The action and the target node key are cached before the team selection panel opens.
            CUserCache.SetGameAction(MOBA.EGameAction.SetCurrentTeam);
            CUserCache.SetAssaultCurrentTargetNode(mData._Node);
            CUGUIManager.Instance.ShowPanelOfScene("AssaultAttackTeamSelection2DPanel", true);
        }
    }

    //-----------------------------------------------------------------------------------------------------------
    public void LoadDataBeforeStart(JAssaultEnemyInfo info, string node)
    {
        // With null info, the popup returns early and keeps showing its previous content.
        if (info == null)
        {
            return;
        }

        // Clear last data
        mData = null;
        // The node is found by its key, which the info panel takes from the button name. An
        // unknown key closes the popup at the end.
        JAssaultNode realData = info.Assault.GetDefenseNode(node);
        if (realData != null)
        {
			int power = 0;

			string[] listID = realData.ListCharacterID.ToArray();
            for (int iCharacter = 0; iCharacter < listID.Length; ++iCharacter)
            {
                JCharacter character = null;
				character = info.GetCharacter(listID[iCharacter]);
                // Only the first five IDs get a slot, and only those add power. A missing
                // character is still passed as null data to its slot and adds nothing.
                if (iCharacter < mCharacters.Length)
                {
					CUGUIButtonCharacter resultCharacter = mCharacters[iCharacter];
					resultCharacter.gameObject.SetActive(true);
					resultCharacter.SetData(character);
                    if (character != null)
                    {
						power += character.Power;
                    }
                }
            }

            // Slots past the list length are cleared. For example, with 3 IDs, slots 3 and 4 get
            // SetData(null).
            for (int iCharacter = listID.Length; iCharacter < mCharacters.Length; ++iCharacter)
            {
                mCharacters[iCharacter].SetData(null);
            }

            // Tower
            mTower.SetData(null);
            // The lookup level is clamped to 1..1000, so a tower at level 0 still finds the
            // level-1 info to show an avatar. In that case it is then dimmed and adds no power:
            // TowerLevel 0 looks up level 1, shows the avatar, calls SetDim(true), and leaves
            // power unchanged.
            int level = Mathf.Clamp(realData.TowerLevel, 1, 1000);
            JAssaultInfo.UpgradeExtraInfo towerData = CDataManager.Instance.AssaultInfo.GetTowerUpgradeInfo(level);
            if(towerData != null)
            {
                string target = CDataManager.Instance.QuickLookupAvatar(towerData.LogicID);
                if (target != null)
                {
                    mTower.SetAvatar(target);

                    if (realData.TowerLevel >= 1)
                    {
                        mTower.SetLevel(realData.TowerLevel);
                        mTower.SetGrade(towerData.LogicGrade);
                        mTower.SetStar(towerData.LogicStar);
                    }
                    else
                    {
                        mTower.SetDim(true);
                    }

                    if (realData.TowerLevel > 0)
                    {
                        // Tower power counts only for a built tower, with a level above 0.
                        power += towerData.GetPower();
                    }
                }
            }

            // Cannon
            mCannon.SetData(null);
            // The cannon follows the same clamp, dim and power rules as the tower.
            level = Mathf.Clamp(realData.CannonLevel, 1, 1000);
            JAssaultInfo.UpgradeExtraInfo cannonData = CDataManager.Instance.AssaultInfo.GetCannonUpgradeInfo(level);
            if (cannonData != null)
            {
                string target = CDataManager.Instance.QuickLookupAvatar(cannonData.LogicID);
                if (target != null)
                {
                    mCannon.SetAvatar(target);

                    if (realData.CannonLevel >= 1)
                    {
                        mCannon.SetLevel(realData.CannonLevel);
                        mCannon.SetGrade(cannonData.LogicGrade);
                        mCannon.SetStar(cannonData.LogicStar);
                    }
                    else
                    {
                        mCannon.SetDim(true);
                    }

                    if (realData.CannonLevel > 0)
                    {
                        power += cannonData.GetPower();
                    }
                }
            }

            // Node
            mNode.text = realData._Node;

            // Power
            mPower.text = power.ToString();
        }
        else
        {
            // No matching node in the opponent's data closes the popup.
            OnClickClose(null);
        }
    }

    //-----------------------------------------------------------------------------------------------------------
    public void LoadDataAfterStart(string node, bool isGuild = false)
    {
        // isGuild picks the defender source, either the guild war match or the assault match. The
        // same choice repeats for the character data and the status lookups below.
        if (isGuild == true)
        {
            mData = JUserProfile.Instance.GuildWar.MatchData.Defender.GetNode(node);
        }
        else
        {
            mData = JUserProfile.Instance.AssaultMatch.Defender.GetNode(node);
        }

        if (mData != null)
        {
            int power = 0;

			// Characters are listed by index into the defender's data rather than by ID.
			int[] listIndex = mData.ListCharacterIndex.ToArray();
            for (int iCharacter = 0; iCharacter < listIndex.Length; ++iCharacter)
            {
				bool isWin = false;
                JCharacter character = null;
                JCharacterStatus characterStatus = null;
                if (isGuild == true)
                {
                    character = JUserProfile.Instance.GuildWar.MatchData.Defender.GetCharacterData(listIndex[iCharacter], out isWin);
                }
                else
                {
                    character = JUserProfile.Instance.AssaultMatch.Defender.GetCharacterData(listIndex[iCharacter], out isWin);
                }

				if (character != null)
				{
                    if (isGuild == true)
                    {
                        // The status is read with the same index as the character data.
                        characterStatus = JUserProfile.Instance.GuildWar.MatchData.Defender.GetCharacterStatus(mData.ListCharacterIndex[iCharacter]);
                    }
                    else
                    {
                        characterStatus = JUserProfile.Instance.AssaultMatch.Defender.GetCharacterStatus(mData.ListCharacterIndex[iCharacter]);
                    }

					CUGUIButtonCharacter resultCharacter = mCharacters[iCharacter];
					resultCharacter.gameObject.SetActive(true);
                    resultCharacter.SetData(character);

                    // A living character shows its HP and fury. Otherwise it is marked dead, and
                    // both values are set to -1.
                    if (characterStatus.HP > 0)
                    {
                        resultCharacter.SetDead(false);
                        resultCharacter.SetHeath(characterStatus.HP);
                        resultCharacter.SetFury(characterStatus.Fury);
                    }
                    else
                    {
                        resultCharacter.SetDead(true);
                        resultCharacter.SetHeath(-1);
                        resultCharacter.SetFury(-1);
                    }

                    // A character's power counts whether the character is alive or dead.
                    power += character.Power;
				}
            }

            // Slots past the index list are cleared, as in LoadDataBeforeStart.
            for (int iCharacter = listIndex.Length; iCharacter < mCharacters.Length; ++iCharacter)
            {
                mCharacters[iCharacter].SetData(null);
            }

            // Tower
            mTower.SetData(null);
            // The tower uses the same clamp, dim and power rules as before the match.
            int level = Mathf.Clamp(mData.TowerLevel, 1, 1000);
            JAssaultInfo.UpgradeExtraInfo towerData = CDataManager.Instance.AssaultInfo.GetTowerUpgradeInfo(level);
            if (towerData != null)
            {
                string target = CDataManager.Instance.QuickLookupAvatar(towerData.LogicID);
                if(target != null)
                {
                    mTower.SetAvatar(target);

                    if(mData.TowerLevel >= 1)
                    {
                        mTower.SetLevel(mData.TowerLevel);
                        mTower.SetGrade(towerData.LogicGrade);
                        mTower.SetStar(towerData.LogicStar);
                    }
                    else
                    {
                        mTower.SetDim(true);
                    }

                    if (mData.TowerLevel > 0)
                    {
                        power += towerData.GetPower();
                    }
                }
            }

            // Cannon
            mCannon.SetData(null);
            // The cannon uses the same clamp, dim and power rules as the tower.
            level = Mathf.Clamp(mData.CannonLevel, 1, 1000);
            JAssaultInfo.UpgradeExtraInfo cannonData = CDataManager.Instance.AssaultInfo.GetCannonUpgradeInfo(level);
            if (cannonData != null)
            {
                string target = CDataManager.Instance.QuickLookupAvatar(cannonData.LogicID);
                if (target != null)
                {
                    mCannon.SetAvatar(target);

                    if (mData.CannonLevel >= 1)
                    {
                        mCannon.SetLevel(mData.CannonLevel);
                        mCannon.SetGrade(cannonData.LogicGrade);
                        mCannon.SetStar(cannonData.LogicStar);
                    }
                    else
                    {
                        mCannon.SetDim(true);
                    }

                    if (mData.CannonLevel > 0)
                    {
                        power += cannonData.GetPower();
                    }
                }
            }

            // Node
            mNode.text = mData._Node;

            // Power
            mPower.text = power.ToString();
        }
        else
        {
            // A node missing from the match defender closes the popup.
            OnClickClose(null);
        }
    }
}
