/*
 * Runs a pre-match team picker where the player fills marker slots with heroes and pets, previews
 * their models, totals their power and saves parties per game mode. OnEnter wires the buttons and
 * calls Refresh, and OnUpdateUGUI then runs a step machine that adds a few character buttons to
 * the scroll view each frame. Once the buttons are in, it loads the saved party into
 * mCharIndexChoices and splits the buttons into hero and pet tabs. mCharIndexChoices holds indices
 * into mCharButtonChoices and is the one selection state; _RefreshListSelectedCharacter rebuilds
 * markers, models and power from it. Async model loads are counted in mAcsyncLoadCount, which
 * blocks clicks and keeps the party arrows hidden until it returns to zero. _OnClickYes sends the
 * match request, and its callback loads match info and switches scene; OnInvisible undoes OnEnter.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// UI panel driven by the CUGUIBase lifecycle: OnInit once, then OnEnter, an OnUpdateUGUI call each
/// frame and OnInvisible on each visit.
/// </summary>
public class CTeamSelectionPanel : CUGUIBase
{
    /// <summary>
    /// Steps of the loader in OnUpdateUGUI, one step per call. Model only passes on to LastTeam,
    /// and Done matches no case, so loading stops there.
    /// </summary>
    private enum ELoadingStep
    {
        Begin = 0,
        Hero,
        Pet,
        Model,
        LastTeam,
        End,
        Done,
    }

    /// <summary>
    /// Marker slot looks applied by SetHeroSlotStatus. Deselect hides only the slot's image and
    /// leaves the slot itself active.
    /// </summary>
    private enum EHeroSlotStatus
    {
        None = 0,
        Loading,
        Deselect,
        HeroInside,
    }

    /// <summary>
    /// Passed as extraData to the async model loaders. name is the character ID used as the
    /// mModelCollection key, and root is the marker slot whose "Pos" child receives the model.
    /// </summary>
    private class AcsyncAdditionalModelData
    {
        public string name;
        public GameObject root;
    }

    private CUGUIButtonBasic mBack;
    private CUGUIButtonBasic mConfirm;
    private CUGUIButtonBasic mHero;
    private CUGUIButtonBasic mPet;
    private Text mPartyIndex;
    private CUGUIButtonBasic mPartyLeftBtn;
    private CUGUIButtonBasic mPartyRightBtn;
    private CUGUIScrollView mCharScrollView;
    /// <summary>
    /// Current loader step. Refresh sets it to Begin so the next OnUpdateUGUI call rebuilds the
    /// character list.
    /// </summary>
    private ELoadingStep mLoadingStep;
    /// <summary>
    /// Cap on character buttons built per frame, set to 3 in the Begin step, which spreads the list
    /// build over several frames.
    /// </summary>
    private int mCharPerFrame;
    /// <summary>
    /// Next index into the hero source list. After the Hero step it equals the hero count, and the
    /// Pet step adds it to mPetIndex so pets are placed after the heroes in the scroll view.
    /// </summary>
    private int mHeroIndex;
    private int mPetIndex;
    private int mModelIndex;
    /// <summary>
    /// Async model loads still in flight. _RefreshListSelectedCharacter raises it and the load
    /// callbacks lower it. While it is above zero, character clicks and back are ignored; when it
    /// reaches zero, SetPartyClickStatus shows the arrows again.
    /// </summary>
    private int mAcsyncLoadCount;
    /// <summary>
    /// Set by _OnClickYes so that load callbacks arriving after the match request return at once
    /// without touching models or the counter.
    /// </summary>
    private bool mDisableAcsync;
    private Text mPower;
    private int power;
    /// <summary>
    /// Saved party indices are 0-based; the label shows them plus one.
    /// </summary>
    private int mLastCampaignTeamPartyIndex;
    private int mLastCrusadeTeamPartyIndex;
    /// <summary>
    /// Highest valid 0-based party index; the right arrow is hidden once the current index reaches
    /// it.
    /// </summary>
    private int mNumOfPartiesForAPByIndex;
    /// <summary>
    /// Tab buttons in _UpdateActiveIcon order: hero at 0, pet at 1. Refresh adds them and
    /// OnInvisible clears them.
    /// </summary>
    private List<CUGUIButton> ListButtons = new List<CUGUIButton>();
    /// <summary>
    /// Scroll items sorted into hero and pet groups by the End step, then shown or hidden as a
    /// group by the tab handlers.
    /// </summary>
    private List<GameObject> mCharHero = new List<GameObject>();
    private List<GameObject> mCharPet = new List<GameObject>();
    /// <summary>
    /// Character buttons built this visit. After the LastTeam sort, each button's GameObject name
    /// is its position here, so int.Parse on the name gives the list index.
    /// </summary>
    private List<CUGUIButtonCharacter> mCharButtonChoices = new List<CUGUIButtonCharacter>();
    /// <summary>
    /// Selected indices into mCharButtonChoices. Position i in this list is shown in marker slot i,
    /// and OnClickCharacter keeps the list ordered by descending Formation.
    /// </summary>
    private List<int> mCharIndexChoices = new List<int>();
    /// <summary>
    /// Marker slots in "Slot_" index order, so slot i's name parses back to i in
    /// OnClickSelectedCharacter.
    /// </summary>
    private List<CUGUIButtonCharacter> mCharButtonMarkedChoices = new List<CUGUIButtonCharacter>();
    /// <summary>
    /// Preview models keyed by character ID. Entries are kept across visits for reuse and are only
    /// emptied in OnInit.
    /// </summary>
    private Dictionary<string, GameObject> mModelCollection = new Dictionary<string, GameObject>();
    private List<string> mNeededModelIDs = new List<string>();
    /// <summary>
    /// Assault filters, rebuilt at the start of each Hero or Pet batch: IDs to hide, or the only
    /// IDs to show.
    /// </summary>
    private List<string> mListUnavailableID = new List<string>();
    private List<string> mListAvailableID = new List<string>();

    public CTeamSelectionPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName)
        : base(id, name, state, prefabName)
    {
    }

    /// <summary>
    /// Looks up the panel's widgets by object name under the Canvas. The Back button comes from
    /// HUDPanel instead of ParentPanel.
    /// </summary>
    public override void OnInit()
    {
        base.OnInit();

        Camera = GameObject.Find("Canvas").GetComponent<Canvas>().worldCamera;
        ParentPanel = CGameUtility.FindObject(GameObject.Find("Canvas"), PrefabName);
        mConfirm = CGameUtility.FindObject(ParentPanel, "Go").GetComponent<CUGUIButtonBasic>();
        mHero = CGameUtility.FindObject(ParentPanel, "Hero").GetComponent<CUGUIButtonBasic>();
        mPet = CGameUtility.FindObject(ParentPanel, "Pet").GetComponent<CUGUIButtonBasic>();
        mPartyIndex = CGameUtility.FindObject(ParentPanel, "txtParty").GetComponent<Text>();
        mPartyLeftBtn = CGameUtility.FindObject(ParentPanel, "Left").GetComponent<CUGUIButtonBasic>();
        mPartyRightBtn = CGameUtility.FindObject(ParentPanel, "Right").GetComponent<CUGUIButtonBasic>();
        mBack = CGameUtility.FindObject(HUDPanel, "HUDBack").GetComponent<CUGUIButtonBasic>();
        mPower = CGameUtility.FindObject(ParentPanel, "number").GetComponent<Text>();

        mCharScrollView = CGameUtility.FindObject(ParentPanel, "Characters").GetComponent<CUGUIScrollView>();
        mCharButtonMarkedChoices.Clear();
        GameObject markers = CGameUtility.FindObject(ParentPanel, "SelectedCharacters");
        // Takes one marker per child of SelectedCharacters, found by the name Slot_0, Slot_1 and
        // so on, so the children must be named in that series.
        for (int i = 0; i < markers.transform.childCount; i++)
        {
            mCharButtonMarkedChoices.Add(CGameUtility.FindObject(markers, "Slot_" + i).GetComponent<CUGUIButtonCharacter>());
        }

        mCharButtonChoices.Clear();
        mModelCollection.Clear();
    }

    /// <summary>
    /// Adds one click listener per button. OnInvisible removes all of them, so repeated visits do
    /// not stack handlers on these buttons.
    /// </summary>
    public override void OnEnter()
    {
        ParentPanel.SetActive(true);
        mConfirm.OnButtonClick.AddListener(OnClickSave);
        mBack.OnButtonClick.AddListener(OnClickBack);
        mHero.OnButtonClick.AddListener(OnClickHero);
        mPet.OnButtonClick.AddListener(OnClickPet);
        mPartyLeftBtn.OnButtonClick.AddListener(OnClickPartyLeft);
        mPartyRightBtn.OnButtonClick.AddListener(OnClickPartyRight);

        // Marker listeners are cleared here before adding, because OnInvisible does not remove
        // them.
        for (int i = 0; i < mCharButtonMarkedChoices.Count; i++)
        {
            mCharButtonMarkedChoices[i].OnButtonClick.RemoveAllListeners();
            mCharButtonMarkedChoices[i].OnButtonClick.AddListener(OnClickSelectedCharacter);
        }

        CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true
            , false, true, false, false, false, false, false, false, false, false, false, false);

        CUGUIManager.Instance.HUDPanel.SetActiveBotBar(false, true, true);

        // Records this panel in the flow stack; OnClickBack reads the previous entry through
        // GetPopFlow.
        CUGUIManager.Instance.PushFlow(this);
        Refresh();
        SetProjectionCamera(true);
    }

    /// <summary>
    /// Resets the per-visit state before the loader starts. The party arrows stay hidden until
    /// SetPartyClickStatus runs after the selection and its model loads settle.
    /// </summary>
    private void Refresh()
    {
        mLoadingStep = ELoadingStep.Begin;
        mDisableAcsync = false;
        mPower.text = "0";
        power = 0;
        mAcsyncLoadCount = 0;

        // 0-Index for party 
        mNumOfPartiesForAPByIndex = CDataManager.Instance.GameplayConfig.NumOfPartiesForAP - 1;

        mLastCampaignTeamPartyIndex = CUserCache.GetCampaignTeamPartyIndex();
        mLastCrusadeTeamPartyIndex = CUserCache.GetCrusadeTeamPartyIndex();

        // should disable first
        mPartyLeftBtn.SetActive(false);
        mPartyRightBtn.SetActive(false);

        // Order matters: _UpdateActiveIcon(0) lights the hero tab and _UpdateActiveIcon(1) lights
        // the pet tab.
        ListButtons.Add(mHero);
        ListButtons.Add(mPet);

        MOBA.EGameMode gameMode = CUserCache.GetGameMode();
        // The Crusade list holds only crusade character statuses and its Pet step is skipped, so
        // the pet tab is hidden.
        if (gameMode == MOBA.EGameMode.Crusade)
        {
            mPet.SetActive(false);
        }

    }

    /// <summary>
    /// Shows the current party label and the arrows that can move within range. Example: campaign
    /// index 0 with a highest index of 4 shows "Party 1", hides left and shows right. Every
    /// non-Crusade mode uses the campaign index.
    /// </summary>
    private void SetPartyClickStatus()
    {
        MOBA.EGameMode gameMode = CUserCache.GetGameMode();
        switch (gameMode)
        {
            case MOBA.EGameMode.Crusade:
                {
                    int crusadePartyIndex = mLastCrusadeTeamPartyIndex + 1;
                    mPartyIndex.text = "Party " + crusadePartyIndex.ToString();
                    mPartyLeftBtn.gameObject.SetActive(mLastCrusadeTeamPartyIndex > 0);
                    mPartyRightBtn.gameObject.SetActive(mLastCrusadeTeamPartyIndex < mNumOfPartiesForAPByIndex);
                    break;
                }
            default:
                {
                    int campaignPartyIndex = mLastCampaignTeamPartyIndex + 1;
                    mPartyIndex.text = "Party " + campaignPartyIndex.ToString();
                    mPartyLeftBtn.gameObject.SetActive(mLastCampaignTeamPartyIndex > 0);
                    mPartyRightBtn.gameObject.SetActive(mLastCampaignTeamPartyIndex < mNumOfPartiesForAPByIndex);
                    break;
                }
        }
    }

    /// <summary>
    /// Hides both arrows through the buttons' own SetActive; the party click handlers call it
    /// first.
    /// </summary>
    private void DisablePartyChange()
    {
        mPartyLeftBtn.SetActive(false);
        mPartyRightBtn.SetActive(false);
    }

    /// <summary>
    /// Undoes OnEnter. Listeners are removed from pooled scroll items before they are handed back,
    /// tab highlights are turned off, models and markers are hidden, and the per-visit lists are
    /// emptied.
    /// </summary>
    public override bool OnInvisible()
    {
        mConfirm.OnButtonClick.RemoveAllListeners();
        mBack.OnButtonClick.RemoveAllListeners();
        mHero.OnButtonClick.RemoveAllListeners();
        mPet.OnButtonClick.RemoveAllListeners();
        mPartyLeftBtn.OnButtonClick.RemoveAllListeners();
        mPartyRightBtn.OnButtonClick.RemoveAllListeners();

        // Removes only OnClickCharacter from each built button; the loader adds it again on the
        // next visit.
        for (int i = 0; i < mCharButtonChoices.Count; i++)
        {
            mCharButtonChoices[i].OnButtonClick.RemoveListener(OnClickCharacter);
        }

        for (int i = 0; i < ListButtons.Count; i++)
        {
            CUGUIButtonSpriteActive button = ListButtons[i].GetComponent<CUGUIButtonSpriteActive>();
            if (button == null)
            {
                continue;
            }

            button.SetActive(false);
        }

        _ClearAll();

        mCharScrollView.RemoveAllItem();
        mCharHero.Clear();
        mCharPet.Clear();

        ListButtons.Clear();
        return true;
    }

    /// <summary>
    /// Advances the loader by one step per call, and on every call also treats Escape as back.
    /// </summary>
    public override void OnUpdateUGUI(float deltaTime)
    {
        switch (mLoadingStep)
        {
            case ELoadingStep.Begin:
                {
                    // Fresh counters for the build. mCharButtonChoices is emptied here because
                    // OnInvisible leaves it filled.
                    mCharPerFrame = 3;
                    mHeroIndex = 0;
                    mPetIndex = 0;
                    mModelIndex = -1;
                    mCharButtonChoices.Clear();

                    // In the first step, we need to check data and set index of tab first element to show tab as user expect when appear after got request complete.
                    if (JUserProfile.Instance.ListHero.Count > 0)
                    {
                        mLoadingStep = ELoadingStep.Hero;
                    }
                    else if (JUserProfile.Instance.ListPet.Count > 0)
                    {
                        mLoadingStep = ELoadingStep.Pet;
                    }
                    else
                    {
                        mLoadingStep = ELoadingStep.Model;
                    }
                }
                break;

            case ELoadingStep.Hero:
                {
                    // In Crusade the source is the crusade's character status list, not the
                    // profile hero list, so HP and fury come from the run's state.
                    if (CUserCache.GetGameMode() == MOBA.EGameMode.Crusade)
                    {
                        // crusade aka ExpandMap
                        JCrusade crusade = JUserProfile.Instance.Crusade;
                        JCrusadeNode currentNode = crusade.GetNode(CUserCache.GetCrusadeCurrentNodeID());

                        // last one
                        int end = mHeroIndex + mCharPerFrame;
                        if (end >= crusade.ListCharacterStatus.Count)
                        {
                            end = crusade.ListCharacterStatus.Count;

                            // show status for all character
                            int scrollViewSize = mCharScrollView.Count;
                            // Walks down from the last scroll item, hiding items left over from a
                            // longer earlier list.
                            for (int i = scrollViewSize - 1; i >= end; i--)
                            {
                                mCharScrollView.GetItem(i).SetActive(false);
                            }

                            mLoadingStep = ELoadingStep.Model;
                        }

                        while (mHeroIndex < end)
                        {
                            // may not need to check by character list because character need to be enough before start game
                            GameObject objectCharacter;
                            // Reuses the scroll item at this index if one exists; otherwise takes
                            // a new item from the pool and appends it.
                            if (mHeroIndex >= mCharScrollView.Count)
                            {
                                objectCharacter = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
                                mCharScrollView.AddItem(objectCharacter);
                            }
                            else
                            {
                                objectCharacter = mCharScrollView.GetItem(mHeroIndex);
                            }

                            // Temporary name; LastTeam renames each button to its position after
                            // sorting.
                            objectCharacter.name = mHeroIndex.ToString();

                            JCharacterStatus characterStatus = crusade.ListCharacterStatus[mHeroIndex];

                            CUGUIButtonCharacter slot = objectCharacter.GetComponent<CUGUIButtonCharacter>();
                            // don't need to init for invisible
                            slot.Init(false);
                                
                            // The button's data is the profile character with the status ID, while
                            // health and fury come from the crusade status.
                            slot.SetData(JUserProfile.Instance.GetCharacter(characterStatus.ID));
                            slot.OnButtonClick.AddListener(OnClickCharacter);

                            // A character at 0 HP or below is shown disabled with the revival look
                            // and health and fury of -1. A living one shows its HP and fury and
                            // can be clicked.
                            if (characterStatus.HP <= 0)
                            {
                                slot.SetRevival(true);
                                slot.SetHeath(-1);
                                slot.SetFury(-1);
                                slot.SetEnable(false);
                                slot.SetSelected(false);
                                slot.gameObject.SetActive(true);
                            }
                            else
                            {
                                slot.SetRevival(false);
                                slot.SetHeath(characterStatus.HP);
                                slot.SetFury(characterStatus.Fury);
                                slot.SetEnable(true);
                                slot.SetSelected(false);
                                slot.gameObject.SetActive(true);
                            }

                            mCharButtonChoices.Add(slot);

                            // update loop
                            mHeroIndex++;
                        }
                    }
                    else
                    {
                        // Outside Crusade the filters are rebuilt on every batch. Assault defense
                        // setup hides characters already assigned to other defense nodes. Any
                        // other Assault action except None shows only living characters in
                        // attacker nodes that attack the target node.
                        mListUnavailableID.Clear();
                        mListAvailableID.Clear();
                        if (CUserCache.GetGameMode() == MOBA.EGameMode.Assault)
                        {
                            if (CUserCache.GetGameAction() == MOBA.EGameAction.SetDefenseTeam)
                            {
                                string defenseNodeID = CUserCache.GetAssaultCurrentDefenseNode();
                                for (int i = 0; i < JUserProfile.Instance.Assault.ListDefenseNode.Count; i++)
                                {
                                    JAssaultNode assaultNode = JUserProfile.Instance.Assault.ListDefenseNode[i];
                                    if (assaultNode._Node != defenseNodeID)
                                        mListUnavailableID.AddRange(assaultNode.ListCharacterID);
                                }
                            }
                            else if (CUserCache.GetGameAction() != MOBA.EGameAction.None)
                            {
                                string targetNodeID = CUserCache.GetAssaultCurrentTargetNode();
                                // The defender's target node lists the attacker nodes that attack
                                // it. Each one found is searched for characters with HP above
                                // zero.
                                string[] attackedByList = JUserProfile.Instance.AssaultMatch.Defender.GetNode(targetNodeID).ListBeAttackedByNode.ToArray();
                                for (int i = 0; i < attackedByList.Length; i++)
                                {
                                    JAssaultNode attackedNode = JUserProfile.Instance.AssaultMatch.Attacker.GetNode(attackedByList[i]);
                                    if (attackedNode != null)
                                    {
                                        int count = attackedNode.ListCharacterIndex.Count;
                                        for (int j = 0; j < count; j++)
                                        {
                                            if (JUserProfile.Instance.AssaultMatch.Attacker.GetCharacterStatus(attackedNode.ListCharacterIndex[j]).HP > 0)
                                            {
                                                bool isPet = false;
                                                mListAvailableID.Add(JUserProfile.Instance.AssaultMatch.Attacker.GetCharacterData(attackedNode.ListCharacterIndex[j], out isPet)._ID);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // On the last hero batch, end is clamped to the hero count and the step
                        // moves to Pet if there are pets, otherwise to Model.
                        int end = mHeroIndex + mCharPerFrame;
                        if (end >= JUserProfile.Instance.ListHero.Count)
                        {
                            end = JUserProfile.Instance.ListHero.Count;

                            if (JUserProfile.Instance.ListPet.Count > 0)
                            {
                                mLoadingStep = ELoadingStep.Pet;
                            }
                            else
                            {
                                mLoadingStep = ELoadingStep.Model;
                            }
                        }

                        while (mHeroIndex < end)
                        {
                            // Example: with both filters empty every hero is shown; with an
                            // unavailable list, heroes not in it are shown; with an available
                            // list, only heroes in it are shown. If no attacker character is
                            // alive, both lists stay empty and every hero is shown.
                            if ((mListUnavailableID.Count == 0 && mListAvailableID.Count == 0) ||
                                (mListUnavailableID.Count > 0 && !mListUnavailableID.Contains(JUserProfile.Instance.ListHero[mHeroIndex]._ID)) ||
                                (mListAvailableID.Count > 0 && mListAvailableID.Contains(JUserProfile.Instance.ListHero[mHeroIndex]._ID))
                                )
                            {
                                // may not need to check by character list because character need to be enough before start game
                                GameObject objectCharacter;
                                if (mHeroIndex >= mCharScrollView.Count)
                                {
                                    objectCharacter = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
                                    mCharScrollView.AddItem(objectCharacter);
                                }
                                else
                                {
                                    objectCharacter = mCharScrollView.GetItem(mHeroIndex);
                                }

                                objectCharacter.name = mHeroIndex.ToString();

                                CUGUIButtonCharacter slot = objectCharacter.GetComponent<CUGUIButtonCharacter>();
                                // don't need to init for invisible
                                slot.Init(false);

                                slot.SetData(JUserProfile.Instance.ListHero[mHeroIndex]);
                                // Outside Crusade no run state applies, so health and fury are set
                                // to -1 and the button is enabled.
                                slot.SetHeath(-1);
                                slot.SetFury(-1);
                                slot.SetRevival(false);
                                slot.SetEnable(true);
                                slot.SetSelected(false);
                                slot.gameObject.SetActive(true);

                                slot.OnButtonClick.AddListener(OnClickCharacter);

                                mCharButtonChoices.Add(slot);
                            }

                            // update loop
                            mHeroIndex++;
                        }
                    }
                }
                break;

            // Builds pet buttons with the same Assault filtering as heroes. Crusade goes straight
            // to Model.
            case ELoadingStep.Pet:
                {
                    if (CUserCache.GetGameMode() == MOBA.EGameMode.Crusade)
                    {
                        mLoadingStep = ELoadingStep.Model;
                        return;
                    }

                    mListUnavailableID.Clear();
                    mListAvailableID.Clear();
                    if (CUserCache.GetGameMode() == MOBA.EGameMode.Assault)
                    {
                        if (CUserCache.GetGameAction() == MOBA.EGameAction.SetDefenseTeam)
                        {
                            string defenseNodeID = CUserCache.GetAssaultCurrentDefenseNode();
                            for (int i = 0; i < JUserProfile.Instance.Assault.ListDefenseNode.Count; i++)
                            {
                                JAssaultNode assaultNode = JUserProfile.Instance.Assault.ListDefenseNode[i];
                                if (assaultNode._Node != defenseNodeID)
                                    mListUnavailableID.AddRange(assaultNode.ListCharacterID);
                            }
                        }
                        else if (CUserCache.GetGameAction() != MOBA.EGameAction.None)
                        {
                            string targetNodeID = CUserCache.GetAssaultCurrentTargetNode();
                            string[] attackedByList = JUserProfile.Instance.AssaultMatch.Defender.GetNode(targetNodeID).ListBeAttackedByNode.ToArray();
                            for (int i = 0; i < attackedByList.Length; i++)
                            {
                                JAssaultNode attackedNode = JUserProfile.Instance.AssaultMatch.Attacker.GetNode(attackedByList[i]);
                                if (attackedNode != null)
                                {
                                    int count = attackedNode.ListCharacterIndex.Count;
                                    for (int j = 0; j < count; j++)
                                    {
                                        if (JUserProfile.Instance.AssaultMatch.Attacker.GetCharacterStatus(attackedNode.ListCharacterIndex[j]).HP > 0)
                                        {
                                            bool isPet = false;
                                            mListAvailableID.Add(JUserProfile.Instance.AssaultMatch.Attacker.GetCharacterData(attackedNode.ListCharacterIndex[j], out isPet)._ID);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Same batching as heroes: the last batch clamps to the pet count and moves to
                    // Model.
                    int end = mPetIndex + mCharPerFrame;
                    if (end >= JUserProfile.Instance.ListPet.Count)
                    {
                        end = JUserProfile.Instance.ListPet.Count;
                        mLoadingStep = ELoadingStep.Model;
                    }

                    while (mPetIndex < end)
                    {
                        if ((mListUnavailableID.Count == 0 && mListAvailableID.Count == 0) ||
                                (mListUnavailableID.Count > 0 && !mListUnavailableID.Contains(JUserProfile.Instance.ListPet[mPetIndex]._ID)) ||
                                (mListAvailableID.Count > 0 && mListAvailableID.Contains(JUserProfile.Instance.ListPet[mPetIndex]._ID))
                                )
                        {
                            GameObject objectCharacter;
                            // The scroll position is offset by mHeroIndex, which now holds the
                            // full hero count, so pets come after the heroes.
                            if (mPetIndex + mHeroIndex >= mCharScrollView.Count)
                            {
                                objectCharacter = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
                                mCharScrollView.AddItem(objectCharacter);
                            }
                            else
                            {
                                objectCharacter = mCharScrollView.GetItem(mPetIndex + mHeroIndex);
                            }

                            objectCharacter.name = (mPetIndex + mHeroIndex).ToString();

                            CUGUIButtonCharacter slot = objectCharacter.GetComponent<CUGUIButtonCharacter>();
                            // don't need to init for invisible
                            slot.Init(false);

                            slot.SetData(JUserProfile.Instance.ListPet[mPetIndex]);
                            slot.SetEnable(true);
                            slot.SetSelected(false);
                            slot.OnButtonClick.AddListener(OnClickCharacter);

                            mCharButtonChoices.Add(slot);
                        }

                        // update loop
                        mPetIndex++;
                    }
                }
                break;

            case ELoadingStep.Model:
                {
                    // No model work is done in this step; it passes straight to LastTeam.
                    mLoadingStep = ELoadingStep.LastTeam;
                }
                break;

            // Restores the saved party for the current mode into mCharIndexChoices, orders the
            // buttons, and shows the selection.
            case ELoadingStep.LastTeam:
                {
                    string[] charIDs = null;

                    MOBA.EGameMode gameMode = CUserCache.GetGameMode();
                    switch (gameMode)
                    {
                        case MOBA.EGameMode.Crusade:
                            charIDs = CUserCache.GetCrusadeTeamParty(mLastCrusadeTeamPartyIndex);
                            List<string> listTempChar = new List<string>();
                            listTempChar.AddRange(charIDs);
                            // Drops saved IDs the profile no longer has. i-- checks the same index
                            // again after Remove shifts the later items down.
                            for (int i = 0; i < listTempChar.Count; i++)
                            {
                                if (JUserProfile.Instance.GetCharacter(listTempChar[i]) == null)
                                {
                                    listTempChar.Remove(listTempChar[i]);
                                    i--;
                                }
                            }
                            
                            // Removes characters that are dead in the crusade run from the
                            // restored party.
                            for (int i = 0; i < JUserProfile.Instance.Crusade.ListCharacterStatus.Count; i++)
                            {
                                if (JUserProfile.Instance.Crusade.ListCharacterStatus[i].HP <= 0)
                                {
                                    listTempChar.Remove(JUserProfile.Instance.Crusade.ListCharacterStatus[i].ID);
                                }
                            }
                            charIDs = listTempChar.ToArray();
                            break;
                        case MOBA.EGameMode.Campaign:
                            // Keeps non-empty IDs the profile still owns: at most 3 starting with
                            // 'h' and 2 starting with 'p'. Example: h1,h2,p1,h3,h4,p2,p3 becomes
                            // h1,h2,p1,h3,p2. The trimmed list is written back to the cache.
                            List<string> listChar = new List<string>();
                            string[] charParty = CUserCache.GetCampaignTeamParty(mLastCampaignTeamPartyIndex);
                            int petAdded = 0;
                            int heroAdded = 0;
                            for (int i = 0; i < charParty.Length; i ++)
                            {
                                if (charParty[i] != null && charParty[i].Length > 0 && JUserProfile.Instance.GetCharacter(charParty[i]) != null)
                                {
                                    if (charParty[i][0] == 'h' && heroAdded < 3)
                                    {
                                        listChar.Add(charParty[i]);
                                        heroAdded++;
                                    }
                                    else if (charParty[i][0] == 'p' && petAdded < 2)
                                    {
                                        listChar.Add(charParty[i]);
                                        petAdded++;
                                    }
                                }
                            }

                            charIDs = listChar.ToArray();
                            CUserCache.SetCampaignTeamParty(charIDs, mLastCampaignTeamPartyIndex);
                            break;
                        default:
                            // Other modes, such as Assault or Arena, start with nothing selected.
                            charIDs = new string[] {  };
                            break;
                    }
                    

                    mCharIndexChoices.Clear();

                    // Sorts by CompareCollectionSortID and then reverses, giving the opposite of
                    // the comparer's order. Sibling index and name are then set to the position,
                    // so display order matches the list and names parse to list indices.
                    IComparer<CUGUIButtonCharacter> comparer = new CompareCollectionSortID();
                    mCharButtonChoices.Sort(comparer);
                    mCharButtonChoices.Reverse();
                    for (int i = 0; i < mCharButtonChoices.Count; i++)
                    {
                        mCharButtonChoices[i].transform.SetSiblingIndex(i);
                        mCharButtonChoices[i].name = i.ToString();
                    }
                    
                    // Maps each saved ID to the first button with that ID. IDs without a button
                    // are skipped, and the saved order is kept.
                    if (charIDs != null)
                    {
                        int choiceSize = mCharButtonChoices.Count;
                        for (int i = 0; i < charIDs.Length; i++)
                        {
                            for (int j = 0; j < choiceSize; j++)
                            {
                                if (charIDs[i] == mCharButtonChoices[j].Data._ID)
                                {
                                    mCharIndexChoices.Add(j);
                                    break;
                                }
                            }
                        }
                    }
                    _RefreshListSelectedCharacter();

                    mLoadingStep = ELoadingStep.End;
                }
                break;

            // Sorts the built scroll items into hero and pet groups and opens the hero tab. Items
            // without a button or Info are skipped.
            case ELoadingStep.End:
                {
                    for (int i = 0; i < mCharScrollView.Count; i++)
                    {
                        GameObject objectCharacter = mCharScrollView.GetItem(i);

                        CUGUIButtonCharacter characterButton = objectCharacter.GetComponent<CUGUIButtonCharacter>();
                        if (characterButton == null)
                        {
                            continue;
                        }

                        if (characterButton.Info == null)
                        {
                            continue;
                        }

                        // An ID containing "p" anywhere goes to the pet group, unlike the
                        // first-letter checks used elsewhere.
                        if (!characterButton.Info._ID.Contains("p"))
                        {
                            mCharHero.Add(objectCharacter);
                        }
                        else
                        {
                            mCharPet.Add(objectCharacter);
                        }
                    }

                    OnClickHero(null);

                    mCharScrollView.MoveToStartInstance();

                    mLoadingStep = ELoadingStep.Done;
                }
                break;
        }

        // Escape acts as back only when no popup is open and the tutorial is not running.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!CUGUIManager.Instance.IsPopupOnScene() && !JUserProfile.Instance.IsTutorial())
            {
                OnClickBack(null);
            }
        }
    }

    /// <summary>
    /// Resets every built button to enabled, without the revival look, with full health and zero
    /// fury, and shown.
    /// </summary>
    public void RefreshButtonCharacter()
    {
        for (int i = 0; i < mCharButtonChoices.Count; i++)
        {
            if (mCharButtonChoices[i].IsDim())
            {
                mCharButtonChoices[i].SetEnable(true);
                mCharButtonChoices[i].SetRevival(false);
            }

            mCharButtonChoices[i].SetHeath(1.0f);
            mCharButtonChoices[i].SetFury(0.0f);
            mCharButtonChoices[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Highlights the tab at index (0 hero, 1 pet) and turns the others off. Buttons without
    /// CUGUIButtonSpriteActive are skipped.
    /// </summary>
    private void _UpdateActiveIcon(int index)
    {
        for (int i = 0; i < ListButtons.Count; i++)
        {
            CUGUIButtonSpriteActive button = ListButtons[i].GetComponent<CUGUIButtonSpriteActive>();
            if (button == null)
            {
                continue;
            }

            if (index == i)
            {
                button.SetActive(true);
            }
            else
            {
                button.SetActive(false);
            }
        }
    }

    #region Party logic
    /// <summary>
    /// Moves the given party index by one: right adds one, left subtracts one. The current
    /// selection is saved under the old index before the new party is read. Example: at index 1,
    /// clicking right saves the team to party 1, moves to index 2 and shows "Party 3". There is no
    /// range check here; the arrow visibility limits the index.
    /// </summary>
    private void SetPartyData(ref int lastTeamPartyIndex, MOBA.EGameMode gameMode, bool isIncremental)
    {
        // change lastPartyIndex
        int oldLastTeamPartyIndex = lastTeamPartyIndex;
        if (!isIncremental)
        {
            lastTeamPartyIndex--;
        }
        else
        {
            lastTeamPartyIndex++;
        }
        int partyIndex = lastTeamPartyIndex + 1;
        mPartyIndex.text = "Party " + partyIndex.ToString();
        // The arrows are shown again right away from the new index.
        mPartyLeftBtn.gameObject.SetActive(lastTeamPartyIndex > 0);
        mPartyRightBtn.gameObject.SetActive(lastTeamPartyIndex < mNumOfPartiesForAPByIndex);

        // saved last character team
        string[] charIDs = _GetSelectedCharIDs();
        string[] savedLastTeamChars = null;
        if (gameMode == MOBA.EGameMode.Crusade)
        {
            CUserCache.SetCrusadeTeamParty(charIDs, oldLastTeamPartyIndex);

            // Now Load the newly indexed party
            savedLastTeamChars = CUserCache.GetCrusadeTeamParty(lastTeamPartyIndex);
        }
        else
        {
            CUserCache.SetCampaignTeamParty(charIDs, oldLastTeamPartyIndex);

            // Now Load the newly indexed party
            savedLastTeamChars = CUserCache.GetCampaignTeamParty(lastTeamPartyIndex);
        }

        // Set this party index as the party we are currently using
        if (savedLastTeamChars.Length > 0 && savedLastTeamChars[0] != string.Empty)
        {
            if (gameMode == MOBA.EGameMode.Crusade)
                CUserCache.SetCrusadeTeamPartyIndex(lastTeamPartyIndex);
            else
                CUserCache.SetCampaignTeamPartyIndex(lastTeamPartyIndex);
        }

        // refresh to take effect from saving
        mCharIndexChoices.Clear();
        // Rebuilds the selection from the new party, trimmed by GetCharSelectedIndexList.
        mCharIndexChoices = GetCharSelectedIndexList(lastTeamPartyIndex);
    }

    /// <summary>
    /// Order: hide the arrows, save and switch the party, clear the highlights and markers of every
    /// saved party, then show the new selection. Any mode except Crusade uses the campaign index.
    /// </summary>
    private void OnClickPartyLeft(PointerEventData arg0)
    {
        DisablePartyChange();
        MOBA.EGameMode gameMode = CUserCache.GetGameMode();
        switch (gameMode)
        {
            case MOBA.EGameMode.Crusade:
                SetPartyData(ref mLastCrusadeTeamPartyIndex, MOBA.EGameMode.Crusade, false);
                break;
            default:
                SetPartyData(ref mLastCampaignTeamPartyIndex, MOBA.EGameMode.Campaign, false);
                break;
        }

        DeselectAllChar();
        _RefreshListSelectedCharacter();
    }

    private void OnClickPartyRight(PointerEventData arg0)
    {
        DisablePartyChange();
        MOBA.EGameMode gameMode = CUserCache.GetGameMode();
        switch (gameMode)
        {
            case MOBA.EGameMode.Crusade:
                SetPartyData(ref mLastCrusadeTeamPartyIndex, MOBA.EGameMode.Crusade, true);
                break;
            default:
                SetPartyData(ref mLastCampaignTeamPartyIndex, MOBA.EGameMode.Campaign, true);
                break;
        }

        DeselectAllChar();
        _RefreshListSelectedCharacter();
    }
    #endregion

    #region UI Callbacks

    /// <summary>
    /// Shows the hero group and hides the pet group, then re-lays out the scroll view and scrolls
    /// to the start. arg0 is not read, so the End step calls it with null.
    /// </summary>
    private void OnClickHero(PointerEventData arg0)
    {
        _UpdateActiveIcon(0);

        for (int i = 0; i < mCharHero.Count; i++)
        {
            mCharHero[i].SetActive(true);
        }
        for (int i = 0; i < mCharPet.Count; i++)
        {
            mCharPet[i].SetActive(false);
        }

        mCharScrollView.Reposition(false);
        mCharScrollView.MoveToStart();
    }

    /// <summary>
    /// Same as OnClickHero for pets; in the tutorial it also reloads the tutorial menu for this
    /// panel.
    /// </summary>
    private void OnClickPet(PointerEventData arg0)
    {
        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.LoadTutorialMenu(this);
        }
        _UpdateActiveIcon(1);

        for (int i = 0; i < mCharHero.Count; i++)
        {
            mCharHero[i].SetActive(false);
        }
        for (int i = 0; i < mCharPet.Count; i++)
        {
            mCharPet[i].SetActive(true);
        }

        mCharScrollView.Reposition(false);
        mCharScrollView.MoveToStart();
    }

    /// <summary>
    /// Starts the match after checking the team size. An empty team shows a popup. A team below the
    /// cap (3 in Crusade, otherwise 5) starts at once in Campaign and asks for confirmation in
    /// other modes. A full team starts at once.
    /// </summary>
    public void OnClickGo(PointerEventData arg0)
    {
        if (_CheckEmpty())
        {
            CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            dialog.SetContent("TEAM EMPTY", "Please select characters first!", "Close");
            dialog.SetAction(null);
        }
        else if (_CheckFull() == false)
        {
            if (CUserCache.GetGameMode() == MOBA.EGameMode.Campaign)
            {
                _OnClickYes();
                return;
            }

            CDialog2ButtonsPopup dialog = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopup("Dialog2ButtonsPopup", string.Empty);
            dialog.SetContent("TEAM NOT FULL", "Do you want to continue?", "No", "Yes");
            dialog.SetAction(null, _OnClickYes);
        }
        else
        {
            _OnClickYes();
        }
    }

    /// <summary>
    /// Saves the current selection as the party and marks that party index as current, but only
    /// when the selection is not empty. It always returns through OnClickBack.
    /// </summary>
    public void OnClickSave(PointerEventData arg0)
    {
        string[] charIDs = _GetSelectedCharIDs();
        if (charIDs.Length > 0 && charIDs[0] != string.Empty)
        {
            MOBA.EGameMode gameMode = CUserCache.GetGameMode();
            switch (gameMode)
            {
                case MOBA.EGameMode.Crusade:
                    CUserCache.SetCrusadeTeamParty(charIDs, mLastCrusadeTeamPartyIndex);
                    CUserCache.SetCrusadeTeamPartyIndex(mLastCrusadeTeamPartyIndex);
                    break;

                default:
                    CUserCache.SetCampaignTeamParty(charIDs, mLastCampaignTeamPartyIndex);
                    CUserCache.SetCampaignTeamPartyIndex(mLastCampaignTeamPartyIndex);
                    break;
            }
        }

        OnClickBack(null);
    }

    /// <summary>
    /// Leaves the panel for the previous flow. Sounds are stopped first, so they stop even when
    /// pending model loads block the return.
    /// </summary>
    public void OnClickBack(PointerEventData arg0)
    {
        StopAllSound2DAnd3D();

        if (mAcsyncLoadCount > 0)
        {
            return;
        }

        // get flow from last one
        string lastFlow = CUGUIManager.Instance.GetPopFlow();
        // Assault goes straight back to its panel. Crusade opens the crusade map and then its last
        // crusade popup. Campaign goes back to the node screen.
        if (lastFlow == "AssaultPanel")
        {
            CUGUIManager.Instance.ShowPanelOfScene(lastFlow, true);
        }
        else
        {
            MOBA.EGameMode gameMode = CUserCache.GetGameMode();
            if (gameMode == MOBA.EGameMode.Crusade)
            {
                CUGUIManager.Instance.ShowPanelOfScene("CrusadeMapPanel"
                    , () =>
                    {
                        CCrusadeMapPanel crusadeMapPanel = (CCrusadeMapPanel)CUGUIManager.Instance.GetPanel("CrusadeMapPanel");
                        crusadeMapPanel.ShowLastCrusadePopup();
                    }
                    , true);
            }
            else
            {
                // fix in case of back from result panel
                int nodeID = CUserCache.GetCampaignCurrentNodeID();
                // If the node ID is not a campaign node, it is looked up as an elite node's normal
                // node. If that also fails, the campaign map opens at its last node instead of the
                // previous flow.
                JCampaignNode nodeData = JUserProfile.Instance.Campaign.GetNode(nodeID);
                if (nodeData == null)
                {
                    nodeData = JUserProfile.Instance.Campaign.GetNormalNodeOfEliteNode(nodeID);

                    // for Campaign_Extra
                    if (nodeData == null)
                    {
                        CUGUIManager.Instance.ShowPanelOfScene("CampaignMapPanel", () =>
                        {
                            CCampaignMapPanel campaignMapPanel = (CCampaignMapPanel)CUGUIManager.Instance.GetPanel("CampaignMapPanel");
                            campaignMapPanel.SetLastNode(true);
                        }, true);
                        return;
                    }

                }
                // After the previous panel opens, NodeInfoPanel is filled with the node's info and
                // stars; Campaign_Extra nodes get -1 stars.
                CUGUIManager.Instance.ShowPanelOfScene(lastFlow,
                    () =>
                    {
                        CNodeInfoPanel panel = (CNodeInfoPanel)CUGUIManager.Instance.GetPanel("NodeInfoPanel");
                        if (panel != null)
                        {
                            panel.SetNodeInfo(nodeData.Info);
                            if (nodeData.Info.Type == MOBA.ENodeType.Campaign_Extra)
                            {
                                panel.SetStars(-1);
                            }
                            else
                            {
                                panel.SetStars(nodeData.Star);
                            }

                            panel.InitTabStatus();
                        }
                    }
                   , true);
            }
        }
    }

    /// <summary>
    /// Toggles a character from the scroll list. A selected button is removed; otherwise the
    /// character is added if the team cap, the per-type caps and the duplicate check allow it.
    /// </summary>
    public void OnClickCharacter(PointerEventData arg0)
    {
        if (mAcsyncLoadCount > 0)
        {
            return;
        }

        CUGUIButtonCharacter slot = arg0.pointerPress.GetComponent<CUGUIButtonCharacter>();
        if (slot == null)
        {
            return;
        }

        if (slot.IsSelected)
        {
            // The button's name is its index in mCharButtonChoices, set in LastTeam.
            int index = int.Parse(arg0.pointerPress.gameObject.name);
            for (int i = 0; i < mCharIndexChoices.Count; i++)
            {
                if (index == mCharIndexChoices[i])
                {
                    _UnselectCharacter(index);
                    break;
                }
            }

            return;
        }

        if (_CheckFull())
        {
            CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            dialog.SetContent("FULL TEAM", "Your team is full\nPlease deselect a character first!", "Close");
            dialog.SetAction(null);
            return;
        }

        JCharacter characterProfile = slot.Data;
        if (characterProfile != null)
        {
            // _CheckExist returns true when this ID is not yet selected.
            if (_CheckExist(characterProfile._ID))
            {
                // These three modes also cap the team at 3 heroes and 2 pets, and any ID not
                // starting with 'h' counts as a pet. Crusade has only the overall cap of 3.
                if (CUserCache.GetGameMode() == MOBA.EGameMode.Arena || CUserCache.GetGameMode() == MOBA.EGameMode.Assault || CUserCache.GetGameMode() == MOBA.EGameMode.Campaign)
                {
                    if (characterProfile._ID[0] == 'h' && _CheckFullHero())
                    {
                        CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
                        dialog.SetContent("FULL HERO", "You can choose 3 heroes!", "Close");
                        dialog.SetAction(null);
                        return;
                    }
                    else if (characterProfile._ID[0] != 'h' && _CheckFullPet())
                    {
                        CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
                        dialog.SetContent("FULL PET", "You can choose 2 pets!", "Close");
                        dialog.SetAction(null);
                        return;
                    }
                }

                // rearrange index by position
                JCharacterInfo characterInfo;
                int position = -1;
                // Inserts before the first selected character with a lower Formation, keeping the
                // list in descending Formation order. Example: formations [5,3] plus a new 4 gives
                // position 1, so [5,4,3]. Equal values go after the ones already there.
                for (int i = 0; i < mCharIndexChoices.Count; i++)
                {
                    characterInfo = mCharButtonChoices[mCharIndexChoices[i]].Info;
                    if (characterProfile.Info.Formation > characterInfo.Formation)
                    {
                        position = i;
                        break;
                    }
                }

                int charIndex = int.Parse(slot.gameObject.name);
                if (position != -1)
                {
                    mCharIndexChoices.Insert(position, charIndex);
                }
                else
                {
                    mCharIndexChoices.Add(charIndex);
                }
                
                _RefreshListSelectedCharacter();
            }
        }
    }

    /// <summary>
    /// Clicking marker "Slot_2" parses 2 and removes the selection shown there. A marker beyond the
    /// selection count does nothing.
    /// </summary>
    public void OnClickSelectedCharacter(PointerEventData arg0)
    {
        if (mAcsyncLoadCount > 0)
        {
            return;
        }

        string objName = arg0.pointerPress.gameObject.name;
        int index = int.Parse(objName.Split('_')[1]);
        if (index < mCharIndexChoices.Count)
        {
            _UnselectCharacter(mCharIndexChoices[index]);
        }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Sends the match request for the current mode and shows the loading popup. Crusade sends hero
    /// IDs only; Campaign sends heroes and pets and saves the party.
    /// </summary>
    private void _OnClickYes()
    {
        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.HideTutorial();
        }

        MOBA.EGameMode gameMode = CUserCache.GetGameMode();
        switch (gameMode)
        {
            case MOBA.EGameMode.Crusade:
                {
                    JNodeInfo nodeInfo = CDataManager.Instance.GetNodeInfo(CUserCache.GetCrusadeCurrentNodeID());

                    CCrusadeMode.Instance.OnCrusadeRequestMatch(
                        nodeInfo._ID, _GetSelectedHeroIDs(), _OnRequestMatchComplete);
                    

                    CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
                }
                break;

            case MOBA.EGameMode.Campaign:
                {
                    CCampaignMode.Instance.OnCampaignRequestMatch(
                        CUserCache.GetCampaignCurrentNodeID(), _GetSelectedHeroIDs(), _GetSelectedPetIDs(), _OnRequestMatchComplete);
                    
                    CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);

                    // save for use
                    string[] charIDs = _GetSelectedCharIDs();
                    CUserCache.SetCampaignTeamParty(charIDs, mLastCampaignTeamPartyIndex);
                    CUserCache.SetCampaignTeamPartyIndex(mLastCampaignTeamPartyIndex);
                }
                break;
        }

        // Pending model callbacks now return without effect, and the counter is zeroed so back and
        // character clicks are no longer blocked.
        mDisableAcsync = true;
        mAcsyncLoadCount = 0;
    }

    /// <summary>
    /// Resets the crusade level to 0 and opens the crusade package panel; used as the
    /// expired-package popup action.
    /// </summary>
    private void _OnClickReturnCrusade()
    {
        JUserProfile.Instance.Crusade.SetCurrentLevelID(0);
        CUGUIManager.Instance.ShowPanelOfScene("CrusadePackagePanel", true);
    }

    /// <summary>
    /// Handles the match response. A popup for a non-zero code does not stop the work: later checks
    /// on res decide whether the match starts.
    /// </summary>
    private void _OnRequestMatchComplete(int errCode, JClientV2.JResponse res)
    {
        if (errCode == 408)
        {
            CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            dialog.SetContent("TIME OUT", "Request are taking too long\nPlease check your network", "Close");
        }
        else if (errCode == 409)
        {
            CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            dialog.SetContent("BUSY", "This opponent is fighting\nPlease go back later", "Close");
        }
        else if(errCode != 0) // 0 is okie dok
        {
            CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            dialog.SetContent("ERROR", "Something wrong", "Close");
        }


        // A missing response hides loading, lets model callbacks run again, and logs the code.
        if (res == null)
        {
            CUGUIManager.Instance.HideLoading();
            mDisableAcsync = false;
            Debug.LogError("OnMatchStart Failed (code=" + errCode + ")");
            return;
        }
        // maybe occure this problem occured after user play beethween campaign range-- that user will stay before this point too long for request to caculate next step
        else if (res.Error == 412 || errCode == 412)// package expired
        {
            CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            dialog.SetContent(CLanguageManager.LoadKey("_cs_titleExpiredPackage"), CLanguageManager.LoadKey("_cs_contentExpiredPackage"), CLanguageManager.LoadKey("_main_btnClose"));
            dialog.SetAction(_OnClickReturnCrusade);

            return;
        }

        Dictionary<string, object> dataDic = res.DecodeDataAsDic();
        if (dataDic == null)
        {
            CUGUIManager.Instance.HideLoading();
            mDisableAcsync = false;
            Debug.LogError(" OnMatchStart Failed! 1");
            return;
        }

        // Both a seed and a match _id are required to build the match; without them loading is
        // hidden and callbacks run again.
        if (dataDic.ContainsKey("seed") == false || dataDic.ContainsKey("_id") == false)
        {
            CUGUIManager.Instance.HideLoading();
            mDisableAcsync = false;
            Debug.LogError(" OnMatchStart Failed! 2");
            return;
        }

        // for check some update from request
        if (dataDic.ContainsKey("profile"))
        {
            // Applies any profile update from the response before the match info is built.
            Dictionary<string, object> profile = dataDic["profile"] as Dictionary<string, object>;
            if (profile != null)
            {
                JUserProfile.Instance.UpdateProfile(profile);
            }
        }

        CAudioManager.Instance.StopMusic2D(true, 1.0f);

        MOBA.EGameMode gameMode = CUserCache.GetGameMode();
        switch (gameMode)
        {
            case MOBA.EGameMode.Crusade:
                {
                    // The seed arrives as an object and is parsed from its string form; a
                    // non-numeric seed would make int.Parse throw.
                    int seed = int.Parse(dataDic["seed"].ToString());
                    string matchID = dataDic["_id"].ToString();
                    string[] heroID = _GetSelectedHeroIDs();

                    Dictionary<string, object> extraData = null;
                    if (dataDic.ContainsKey("extra"))
                    {
                        extraData = dataDic["extra"] as Dictionary<string, object>;
                    }

                    // Saves the heroes as the crusade attack team. The match info must be loaded
                    // before SwitchPlayScene, because the scene ID is read from it.
                    CUserCache.SetCrusadeTeamAttack(heroID);

                    // Load match resource, GameMode.Crusade
                    CDataManager.Instance.LoadCrusadeMatchInfo(matchID, seed, CUserCache.GetCrusadeCurrentNodeID(), heroID, extraData);

                    // Switch scene
                    CUGUIManager.Instance.SwitchPlayScene(CDataManager.Instance.CrusadeMatchInfo.NodeInfo.SceneID, string.Empty);
                }
                break;

            case MOBA.EGameMode.Campaign:
                {
                    int seed = int.Parse(dataDic["seed"].ToString());
                    string matchID = dataDic["_id"].ToString();

                    // Campaign stores every selected ID, pets included, as the attack team. The
                    // scene ID again comes from the freshly loaded match info.
                    CUserCache.SetCampaignTeamAttack(_GetSelectedCharIDs());

                    Dictionary<string, object> extraData = null;
                    if (dataDic.ContainsKey("extra"))
                    {
                        extraData = dataDic["extra"] as Dictionary<string, object>;
                    }

                    // fixed extra data for campaingMatchInfo
                    CDataManager.Instance.LoadCampaignMatchInfo(matchID, seed, CUserCache.GetCampaignCurrentNodeID(), _GetSelectedCharIDs(), new string[] { }, extraData);

                    // Switch scene
                    CUGUIManager.Instance.SwitchPlayScene(CDataManager.Instance.CampaignMatchInfo.NodeInfo.SceneID, string.Empty);

                }
                break;
        }
    }

    /// <summary>
    /// Receives a ready hero model. It is stored under the character ID and attached to the
    /// marker's "Pos". If that ID is already cached, the new model is neither stored nor attached,
    /// but the load is still counted down. A null asset attaches nothing and leaves the marker in
    /// its loading look.
    /// </summary>
    private void AcsyncLoadHeroModelAdditionalComplete(GameObject asset, object extraData)
    {
        if (mDisableAcsync == true)
        {
            return;
        }

        AcsyncAdditionalModelData data = extraData as AcsyncAdditionalModelData;

        GameObject model = asset;
        if (model != null)
        {
            model.name = data.name;
            if (!mModelCollection.ContainsKey(model.name))
            {
                mModelCollection.Add(model.name, model);
            }
            else
            {
                mAcsyncLoadCount--;
                if (mAcsyncLoadCount == 0)
                {
                    SetPartyClickStatus();
                }
                return;
            }
           
        }

        if (model != null)
        {
            GameObject pos = CGameUtility.FindObject(data.root, "Pos");
            // Setting transform.parent keeps the world transform, so the prefab's local scale is
            // saved and restored while position and rotation are zeroed.
            Vector3 scale = model.transform.localScale;

            model.transform.parent = pos.transform;
            model.transform.localPosition = Vector3.zero;
            model.transform.localEulerAngles = Vector3.zero;
            model.transform.localScale = scale;
            model.SetActive(true);

            GameObject loading = CGameUtility.FindObject(data.root, "Loading");
            GameObject image = CGameUtility.FindObject(data.root, "Image");
            loading.SetActive(false);
            image.SetActive(true);
        }

        // When the last pending load finishes, the party arrows are shown again.
        mAcsyncLoadCount--;
        if (mAcsyncLoadCount == 0)
        {
            SetPartyClickStatus();
        }
    }

    /// <summary>
    /// Same as the hero callback, except the asset is a prefab that is instantiated here first.
    /// </summary>
    private void AcsyncLoadPetModelAdditionalComplete(Object asset, object extraData)
    {
        if (mDisableAcsync == true)
        {
            return;
        }

        AcsyncAdditionalModelData data = extraData as AcsyncAdditionalModelData;

        GameObject model = Object.Instantiate(asset) as GameObject;
        if (model != null)
        {
            model.name = data.name;
            if (!mModelCollection.ContainsKey(model.name))
            {
                mModelCollection.Add(model.name, model);
            }
            else
            {
                mAcsyncLoadCount--;
                if (mAcsyncLoadCount == 0)
                {
                    SetPartyClickStatus();
                }
                return;
            }
        }
        if (model != null)
        {
            GameObject pos = CGameUtility.FindObject(data.root, "Pos");
            Vector3 scale = model.transform.localScale;

            model.transform.parent = pos.transform;
            model.transform.localPosition = Vector3.zero;
            model.transform.localEulerAngles = Vector3.zero;
            model.transform.localScale = scale;
            model.SetActive(true);

            GameObject loading = CGameUtility.FindObject(data.root, "Loading");
            GameObject image = CGameUtility.FindObject(data.root, "Image");
            loading.SetActive(false);
            image.SetActive(true);
        }

        mAcsyncLoadCount--;
        if (mAcsyncLoadCount == 0)
        {
            SetPartyClickStatus();
        }
    }

    /// <summary>
    /// Turns a saved party into indices into mCharButtonChoices without writing the cache. It keeps
    /// at most 3 'h' and 2 'p' IDs that the profile owns, drops dead crusade characters in Crusade,
    /// and skips IDs with no button.
    /// </summary>
    private List<int> GetCharSelectedIndexList(int partyIndex)
    {
        List<string> charIDs = new List<string>();
        string[] party = null;
        List<int> listCharSelectedList = new List<int>();
        if (CUserCache.GetGameMode() == MOBA.EGameMode.Campaign)
        {
            party = CUserCache.GetCampaignTeamParty(partyIndex);
        }
        else
        {
            party = CUserCache.GetCrusadeTeamParty(partyIndex);
        }

        int petAdded = 0;
        int heroAdded = 0;
        for (int i = 0; i < party.Length; i++)
        {
            if (party[i] != null && party[i].Length > 0 && JUserProfile.Instance.GetCharacter(party[i]) != null)
            {
                if (party[i][0] == 'h' && heroAdded < 3)
                {
                    charIDs.Add(party[i]);
                    heroAdded++;
                }
                else if (party[i][0] == 'p' && petAdded < 2)
                {
                    charIDs.Add(party[i]);
                    petAdded++;
                }
            }
        }

        if (CUserCache.GetGameMode() == MOBA.EGameMode.Crusade)
        {
            for (int i = 0; i < JUserProfile.Instance.Crusade.ListCharacterStatus.Count; i++)
            {
                if (JUserProfile.Instance.Crusade.ListCharacterStatus[i].HP <= 0)
                {
                    charIDs.Remove(JUserProfile.Instance.Crusade.ListCharacterStatus[i].ID);
                }
            }
        }

        party = charIDs.ToArray();

        if (party != null)
        {
            int choiceSize = mCharButtonChoices.Count;
            for (int i = 0; i < party.Length; i++)
            {
                for (int j = 0; j < choiceSize; j++)
                {
                    if (party[i] == mCharButtonChoices[j].Data._ID)
                    {
                        listCharSelectedList.Add(j);
                        break;
                    }
                }
            }
        }
        return listCharSelectedList;
    }

    /// <summary>
    /// Clears the selected look on every button used by any of the 5 saved parties, with an index
    /// bound check, and hides every marker slot.
    /// </summary>
    private void DeselectAllChar()
    {
        // Deselect current party chars
        List<int> charSelectedList = GetAllPartyCharSelectedList();
        for (int i = 0; i < charSelectedList.Count; i++)
        {
            if (charSelectedList[i] < mCharButtonChoices.Count)
            {
                mCharButtonChoices[charSelectedList[i]].SetSelected(false);
            }
        }

        // Clear marker slots
        for (int i = 0; i < mCharButtonMarkedChoices.Count; i++)
        {
            SetHeroSlotStatus(i, EHeroSlotStatus.None);
        }
    }

    /// <summary>
    /// Removes a selected index. All markers are set to Deselect, hiding their images, and the
    /// refresh shows models again for the remaining selections.
    /// </summary>
    private void _UnselectCharacter(int charIndex)
    {
        if (mCharIndexChoices.Contains(charIndex))
        {
            mCharButtonChoices[charIndex].SetSelected(false);
            mCharIndexChoices.Remove(charIndex);
            for (int i = 0; i < mCharButtonMarkedChoices.Count; i++)
            {
                SetHeroSlotStatus(i, EHeroSlotStatus.Deselect);
            }
            _RefreshListSelectedCharacter();
        }
    }

    /// <summary>
    /// Finds the slot's "Image" and "Loading" children by name. None hides the whole slot, Loading
    /// shows the slot with the spinner, Deselect hides only the image, and HeroInside shows the
    /// slot and image and hides the spinner.
    /// </summary>
    private void SetHeroSlotStatus(int index, EHeroSlotStatus status)
    {
        GameObject o = mCharButtonMarkedChoices[index].gameObject;
        GameObject img = CGameUtility.FindObject(o, "Image");
        GameObject loading = CGameUtility.FindObject(o, "Loading");

        switch (status)
        {
            case EHeroSlotStatus.None:
                o.SetActive(false);
                break;
            case EHeroSlotStatus.Loading:
                o.SetActive(true);
                img.SetActive(false);
                loading.SetActive(true);
                break;
            case EHeroSlotStatus.Deselect:
                img.SetActive(false);
                break;
            case EHeroSlotStatus.HeroInside:
                o.SetActive(true);
                img.SetActive(true);
                loading.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Collects the selected indices of parties 0 to 4. The count of 5 is fixed rather than read
    /// from the config, and an index can appear more than once.
    /// </summary>
    private List<int> GetAllPartyCharSelectedList()
    {
        List<int> charSelectedList = new List<int>();
        for (int i = 0; i < 5; i++)
        {
            List<int> currPartyCharSelectedList = GetCharSelectedIndexList(i);
            for (int j = 0; j < currPartyCharSelectedList.Count; j++)
            {
                charSelectedList.Add(currPartyCharSelectedList[j]);
            }
        }
        return charSelectedList;
    }

    /// <summary>
    /// Rebuilds the marker display from mCharIndexChoices. Cached models not selected are hidden,
    /// each selected character goes into marker i in list order (cached models are moved in, others
    /// start an async load), and power is summed.
    /// </summary>
    private void _RefreshListSelectedCharacter()
    {
        StopAllSound2DAnd3D();

        // Deactive all character model
        foreach (KeyValuePair<string, GameObject> model in mModelCollection)
        {
            bool found = false;
            for (int j = 0; j < mCharIndexChoices.Count; j++)
            {
                CUGUIButtonCharacter slot = mCharButtonChoices[mCharIndexChoices[j]];
                slot.SetSelected(false);
                if (model.Key == slot.Data._ID)
                {
                    found = true;
                }
            }

            if (found == false)
            {
                model.Value.SetActive(false);
            }
        }

        power = 0;

        // Active fom the beginning to the chosen slot index
        for (int i = 0; i < mCharIndexChoices.Count; i++)
        {
            // Example: selections with powers 1200 and 800 show "2000".
            CUGUIButtonCharacter slot = mCharButtonChoices[mCharIndexChoices[i]];
            GameObject model = null;
            if (mModelCollection.ContainsKey(slot.Data._ID))
            {
                model = mModelCollection[slot.Data._ID];
            }

            // Do it first!! 
            JUserProfile.Instance.GetCharacter(slot.Data._ID).UpdatePower(false);
            // Do it first!! 
            power += JUserProfile.Instance.GetCharacter(slot.Data._ID).Power;

            if (model == null)
            {
                // IDs starting with "h" load a skinned model at the current quality level with
                // default skins. Any other ID loads a pet prefab from "Prefabs/Characters/" plus
                // its model path. Each load raises the counter and puts the marker in its loading
                // look.
                if (slot.Data._ID.StartsWith("h"))
                {
                    AcsyncAdditionalModelData data = new AcsyncAdditionalModelData();
                    data.name = slot.Data._ID;
                    data.root = mCharButtonMarkedChoices[i].gameObject;

                    // Load model
                    mAcsyncLoadCount++;
                    int modelQualityLevel = (int)JAutoQualitySetting.GetInstance().QualityShopLOD;
                    CSkinnedMeshUtility.Instance.LoadAcsync(modelQualityLevel, slot.Data.Info.CharLogicID, CSkinManager.GetDefaultSkins(slot.Data.Info.CharLogicID), true, true
                    , "Default"
                    , AcsyncLoadHeroModelAdditionalComplete, data);
                }
                else
                {
                    AcsyncAdditionalModelData data = new AcsyncAdditionalModelData();
                    data.name = slot.Data._ID;
                    data.root = mCharButtonMarkedChoices[i].gameObject;

                    // Load model
                    mAcsyncLoadCount++;
                    string modelPath = CDataManager.Instance.GetCharacterData(slot.Data._ID, false)._Model;
                    CDlcUtility.GetPrefabAcsync("Prefabs/Characters/" + modelPath,
                       AcsyncLoadPetModelAdditionalComplete, data);
                }

                slot.SetSelected(true);
                SetHeroSlotStatus(i, EHeroSlotStatus.Loading);
            }
            else
            {
                if (model != null)
                {
                    // A cached model is moved under this marker's "Pos" with its local scale kept,
                    // so a character that moves to a new slot takes its model with it.
                    GameObject pos = CGameUtility.FindObject(mCharButtonMarkedChoices[i].gameObject, "Pos");
                    Vector3 scale = model.transform.localScale;

                    model.transform.parent = pos.transform;
                    model.transform.localPosition = Vector3.zero;
                    model.transform.localEulerAngles = Vector3.zero;
                    model.transform.localScale = scale;
                    model.SetActive(true);
                }

                SetHeroSlotStatus(i, EHeroSlotStatus.HeroInside);
                slot.SetSelected(true);
            }
        }

        // With no loads pending, the arrows come back at once; otherwise the last load callback
        // shows them.
        if (mAcsyncLoadCount == 0)
        {
            SetPartyClickStatus();
        }

        mPower.text = string.Empty + power;

        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.LoadTutorialMenu(this);
        }
    }

    /// <summary>
    /// Hides every cached model and marker. Models stay in mModelCollection for the next visit.
    /// </summary>
    private void _ClearAll()
    {
        foreach (KeyValuePair<string, GameObject> model in mModelCollection)
        {
            model.Value.SetActive(false);
        }

        for (int i = 0; i < mCharButtonMarkedChoices.Count; i++)
        {
            SetHeroSlotStatus(i, EHeroSlotStatus.None);
        }
    }

    /// <summary>
    /// Stops all 2D and 3D sound effects and voices.
    /// </summary>
    private void StopAllSound2DAnd3D()
    {
        CAudioManager.Instance.StopAllSFX2D();
        CAudioManager.Instance.StopAllSFX3D(null);
        CAudioManager.Instance.StopAllVoice2D();
        CAudioManager.Instance.StopAllVoice3D(null);
    }

    private bool _CheckEmpty()
    {
        return mCharIndexChoices.Count == 0;
    }

    /// <summary>
    /// Team cap: 3 in Crusade, 5 in every other mode.
    /// </summary>
    private bool _CheckFull()
    {
        if (CUserCache.GetGameMode() == MOBA.EGameMode.Crusade)
            return mCharIndexChoices.Count >= 3;
        else
            return mCharIndexChoices.Count >= 5;
    }

    /// <summary>
    /// Returns false when the ID is already selected and true otherwise, the reverse of what the
    /// name suggests.
    /// </summary>
    private bool _CheckExist(string charID)
    {
        for (int i = 0; i < mCharIndexChoices.Count; i ++)
        {
            if (mCharButtonChoices[mCharIndexChoices[i]].Data._ID == charID)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True once 3 selected IDs start with 'h'.
    /// </summary>
    private bool _CheckFullHero()
    {
        int heroAdded = 0;
        for (int i = 0; i < mCharIndexChoices.Count; i++)
        {
            if (mCharButtonChoices[mCharIndexChoices[i]].Data._ID[0] == 'h')
            {
                heroAdded++;
            }

            if (heroAdded >= 3)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True once 2 selected IDs do not start with 'h'.
    /// </summary>
    private bool _CheckFullPet()
    {
        int petAdded = 0;
        for (int i = 0; i < mCharIndexChoices.Count; i++)
        {
            if (mCharButtonChoices[mCharIndexChoices[i]].Data._ID[0] != 'h')
            {
                petAdded++;
            }

            if (petAdded >= 2)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// IDs in selection order, which is descending Formation when added through OnClickCharacter.
    /// </summary>
    private string[] _GetSelectedCharIDs()
    {
        List<string> charIDs = new List<string>();

        for (int i = 0; i < mCharIndexChoices.Count; i++)
        {
            charIDs.Add(mCharButtonChoices[mCharIndexChoices[i]].Data._ID);
        }

        return charIDs.ToArray();
    }

    /// <summary>
    /// Selected IDs starting with 'h', in selection order.
    /// </summary>
    private string[] _GetSelectedHeroIDs()
    {
        List<string> heroIDs = new List<string>();

        for (int i = 0; i < mCharIndexChoices.Count; i++)
        {
            if (mCharButtonChoices[mCharIndexChoices[i]].Data._ID[0] == 'h')
            {
                heroIDs.Add(mCharButtonChoices[mCharIndexChoices[i]].Data._ID);
            }
        }

        return heroIDs.ToArray();
    }

    /// <summary>
    /// Selected IDs not starting with 'h', in selection order.
    /// </summary>
    private string[] _GetSelectedPetIDs()
    {
        List<string> heroIDs = new List<string>();

        for (int i = 0; i < mCharIndexChoices.Count; i++)
        {
            if (mCharButtonChoices[mCharIndexChoices[i]].Data._ID[0] != 'h')
            {
                heroIDs.Add(mCharButtonChoices[mCharIndexChoices[i]].Data._ID);
            }
        }

        return heroIDs.ToArray();
    }
    #endregion
}
