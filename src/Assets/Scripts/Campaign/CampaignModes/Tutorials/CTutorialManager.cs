/*
 * Drives a game's guided tutorial, both inside scripted campaign battles and across the menu
 * screens, by keying everything off the step number stored in JUserProfile.Instance.Tutorial. In
 * battle, GetTutorialCampaign picks a scripted campaign and records the campaign mode;
 * SetExpectedAction then arms one awaited player action, and CheckAction reports it back to that
 * mode and clears the pointer, swipe and cooldown visuals. On menus, each LoadTutorialMenu
 * overload is called with the screen just opened; it reads the step (plus level, campaign
 * progress, pets, heroes and guild), may advance or rewind it, and shows one named overlay through
 * ShowTutorialScene. Only one overlay is tracked at a time in mTutorialScene, and
 * SaveTutorialCheckPoint is the only path here that queues a step for the server.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using MOBA;
using JCore;

/// <summary>
/// One shared instance, reached through Instance, holds all state; the step value itself lives in
/// the user profile, not here.
/// </summary>
public class CTutorialManager
{
    #region Variable
    /// <summary>
    /// Set by the constructor as well as by the lazy Instance getter, so any new CTutorialManager()
    /// replaces the shared instance.
    /// </summary>
    private static CTutorialManager mInstance = null;

    /// <summary>
    /// Non-null only while a scripted tutorial battle is running; SetExpectedAction and CheckAction
    /// do nothing while it is null.
    /// </summary>
    private CCampaignMode mCampaignMode;
    /// <summary>
    /// Empty object that the follow UI tracks in 3D; ShowSwipeDirection tweens it from the swipe
    /// start to the swipe end.
    /// </summary>
    private GameObject mDummyHand;
    /// <summary>
    /// Pooled particle at the swipe destination; HideAll returns it to the pooler but the field
    /// keeps the reference, so the next ShowSwipeDirection reactivates that same object instead of
    /// requesting a new particle.
    /// </summary>
    private GameObject mTargetEffect;
    private GameObject mCooldownEffect;
    private CCharacter mTarget;
    /// <summary>
    /// Action the battle is waiting for; EAction.NONE means nothing is awaited.
    /// </summary>
    private EAction mExpectedAction;
    /// <summary>
    /// Zero acts as a wildcard in CheckAction: any udid then matches.
    /// </summary>
    private ushort mExpectedUDID;
    /// <summary>
    /// Set when the character-selection sequence rewinds from 70002 to 70000 and consumed at 70005,
    /// so Step_Tut32 shows only once after that sequence.
    /// </summary>
    private bool mIsFlag;
    private bool mIsFlag2;
    /// <summary>
    /// The single overlay currently owned; ShowTutorialScene hides the previous one before
    /// replacing this reference.
    /// </summary>
    private GameObject mTutorialScene;
    private string mTeamSelectionPanel = string.Empty;
    #endregion

    #region Constructor
    public CTutorialManager()
    {
        mInstance = this;
    }
    #endregion

    #region Method
    /// <summary>
    /// Returns a scripted campaign only when nodeID is the player's highest reached node and is
    /// 20001, 20002 or 20003. Example: HighestNodeID 20002 and nodeID 20002 gives
    /// CTutorialCampaign20002; replaying 20001 after reaching 20002 gives null.
    /// </summary>
    public CTutorialCampaign GetTutorialCampaign(int nodeID, CCampaignMode campaignMode, CInputController inputController)
    {
        mCampaignMode = campaignMode;
        // Clears any action left over from a previous battle before a new campaign can arm one.
        mExpectedAction = EAction.NONE;

        if (JUserProfile.Instance.Campaign.HighestNodeID == nodeID)
        {
            switch (nodeID)
            {
                case 20001:
                    return new CTutorialCampaign20001(campaignMode, inputController);
                case 20002:
                    return new CTutorialCampaign20002(campaignMode, inputController);
                case 20003:
                    return new CTutorialCampaign20003(campaignMode, inputController);
            }
        }

        // Clearing the mode here disables action tracking for ordinary, non-tutorial battles.
        mCampaignMode = null;
        return null;
    }

    /// <summary>
    /// Clears every in-battle hint at once: the overlay, the follow pointer, the looping hand, the
    /// target particle and the cooldown effect.
    /// </summary>
    public void HideAll()
    {
        HideTutorial();
        CUGUIManager.Instance.FollowUI.gameObject.SetActive(false);
        if (mDummyHand != null)
        {
            // Pausing stops the endless DOMove loop started in ShowSwipeDirection before the hand
            // is hidden.
            mDummyHand.transform.DOPause();
            mDummyHand.SetActive(false);
        }
        if (mTargetEffect != null)
        {
            CPoolerManager.Instance.Return(mTargetEffect);
        }
        if (mCooldownEffect != null)
        {
            mCooldownEffect.SetActive(false);
        }
    }

    public void SetTarget(CCharacter target)
    {
        mTarget = target;
    }

    /// <summary>
    /// False when no target is set; otherwise true once the target's health is zero or below.
    /// </summary>
    public bool CheckTargetDie()
    {
        if (mTarget != null)
        {
            return (mTarget.GetHealth() <= 0);
        }
        return false;
    }

    /// <summary>
    /// Ignored outside a tutorial battle, so menu code cannot leave a stale expectation behind.
    /// </summary>
    public void SetExpectedAction(EAction action, ushort udid = 0)
    {
        if (mCampaignMode != null)
        {
            mExpectedAction = action;
            mExpectedUDID = udid;
        }
    }

    /// <summary>
    /// Completes the current tutorial step when the reported action matches. Example: expecting
    /// action A with udid 0 accepts A with any udid; expecting A with udid 5 accepts only A with
    /// udid 5, and a mismatch returns with nothing changed.
    /// </summary>
    public void CheckAction(EAction action, ushort udid = 0)
    {
        if (mCampaignMode == null)
        {
            return;
        }
        if (mExpectedAction != action)
        {
            return;
        }
        if (mExpectedUDID != 0)
        {
            if (mExpectedUDID != udid)
            {
                return;
            }
        }
        // The campaign mode is notified before local state is reset and the visuals are hidden.
        mCampaignMode.TutorialActionComplete();
        mExpectedAction = EAction.NONE;
        mTarget = null;
        HideAll();
    }

    /// <summary>
    /// Points the follow UI at one of three skill buttons, "SkillV2_1" to "SkillV2_3"; any other
    /// slot, including 0, only hides the pointer.
    /// </summary>
    public void ShowUltimatePosition(int slot)
    {
        if (slot <= 0 || slot > 3)
        {
            CUGUIManager.Instance.FollowUI.gameObject.SetActive(false);
            return;
        }
        CUGUIFollow followUI = CUGUIManager.Instance.FollowUI;
        followUI.Type = CUGUIFollow.TypeFollow.TypeUI;
        followUI.ObjectUI = CUGUIManager.Instance.GetUGUIComponentByName<CUGUIButtonBasicWithSlider>("SkillV2_" + slot).gameObject;
        // The animator on the pointer's first child runs in this UI mode and is switched off again
        // for the 3D swipe hint below.
        followUI.transform.GetChild(0).GetComponent<Animator>().enabled = true;
        followUI.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows a pointer sliding from one world position to another, with a particle at the
    /// destination and a cooldown effect on the command UI. Hand, particle and cooldown object are
    /// created only on first use and reused afterwards.
    /// </summary>
    public void ShowSwipeDirection(Vector3 from, Vector3 to)
    {
        CUGUIFollow followUI = CUGUIManager.Instance.FollowUI;
        if (mDummyHand == null)
        {
            mDummyHand = new GameObject("TutorialDummyPos");
        }
        if (mTargetEffect == null)
        {
            mTargetEffect = CPoolerManager.Instance.UseParticle(to, "2", 0, false);
        }
        if (mCooldownEffect == null)
        {
            string particlePrefabPath = "Prefabs/Tutorials/Tut_Cooldown";
            mCooldownEffect = (GameObject)Object.Instantiate(CDlcUtility.GetPrefab(particlePrefabPath, ".prefab"));

            // Finds the command area by walking from the follow UI's grandparent to a "Canvas"
            // child and then to its "Command" child; the cooldown effect is parented there at
            // local origin.
            var commandUI = CGameUtility.FindObject(followUI.transform.parent.parent.gameObject, "Canvas");
            commandUI = CGameUtility.FindObject(commandUI, "Command");
            mCooldownEffect.transform.SetParent(commandUI.transform, false);
            mCooldownEffect.transform.localPosition = Vector3.zero;
        }
        followUI.Type = CUGUIFollow.TypeFollow.Type3D;
        // The follow UI projects the dummy hand's world position through the main camera onto the
        // screen.
        followUI.Camera3D = Camera.main;
        followUI.Oject3D = mDummyHand;
        followUI.transform.GetChild(0).GetComponent<Animator>().enabled = false;
        followUI.gameObject.SetActive(true);
        mDummyHand.SetActive(true);
        mDummyHand.transform.position = from;
        // Duration is distance divided by 125, so the hand moves at 125 units per second; a
        // 250-unit swipe takes 2 seconds. SetLoops(-1) repeats the move without end until HideAll
        // pauses it.
        mDummyHand.transform.DOMove(to, Vector3.Distance(from, to) / 125f).SetLoops(-1);
        mTargetEffect.SetActive(true);
        mTargetEffect.transform.position = to;
        mCooldownEffect.SetActive(true);
    }

    /// <summary>
    /// Returns the first living character whose current fury has reached the fury value in its
    /// character data, scanning in list order; null for a null list or when none qualifies.
    /// </summary>
    public CCharacter GetCharacterMaxFury(List<CCharacter> listChar)
    {
        if (listChar == null)
        {
            return null;
        }
        int i, len;
        len = listChar.Count;
        for (i = 0; i < len; i++)
        {
            if (listChar[i].GetHealth() > 0)
            {
                if (listChar[i].GetFury() >= listChar[i].GetCharacterData().GetFury())
                {
                    return listChar[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the character farthest from centerOfMass. Because maxDistance starts at 0 and the
    /// test is strict, an empty list or characters all exactly at the center give null, and ties
    /// keep the earlier character.
    /// </summary>
    public CCharacter GetFarthestCharacter(List<CCharacter> listChar, Vector3 centerOfMass)
    {
        CCharacter result = null;
        float maxDistance = 0f;
        for (int i = 0; i < listChar.Count; i++)
        {
            float distance = Vector3.Distance(listChar[i].GetPosition(), centerOfMass);
            if (distance > maxDistance)
            {
                maxDistance = distance;
                result = listChar[i];
            }
        }
        return result;
    }

    /// <summary>
    /// Finds the living character with the largest x, optionally limited to names starting with
    /// startWithName. The first loop stops at the first eligible character and leaves i there, so
    /// the second loop resumes from that index. Example with x values 3 (dead), 5, 9, 9: the first
    /// loop picks index 1, the second moves to index 2 and keeps it over the equal index 3.
    /// </summary>
    public CCharacter GetCharacterMaxX(List<CCharacter> listChar, string startWithName = null)
    {
        if (listChar == null)
        {
            return null;
        }
        CCharacter result = null;
        int i, len;
        len = listChar.Count;
        for (i = 0; i < listChar.Count; i++)
        {
            if (listChar[i].GetHealth() > 0)
            {
                // && binds tighter than ||, so this reads as "prefix matches, or no prefix was
                // given".
                if (startWithName != null && listChar[i].Name.StartsWith(startWithName) || startWithName == null)
                {
                    result = listChar[i];
                    break;
                }
            }
        }

        if (result != null)
        {
            for (; i < listChar.Count; i++)
            {
                if (listChar[i].GetHealth() > 0)
                {
                    if (listChar[i].GetPosition().x > result.GetPosition().x)
                    {
                        if (startWithName != null && listChar[i].Name.StartsWith(startWithName) || startWithName == null)
                        {
                            result = listChar[i];
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Mirror of GetCharacterMaxX using the smallest x: the first eligible character seeds the
    /// result and only strictly smaller x values replace it, so ties keep the earlier one.
    /// </summary>
    public CCharacter GetCharacterMinX(List<CCharacter> listChar, string startWithName = null)
    {
        if (listChar == null)
        {
            return null;
        }
        CCharacter result = null;
        int i, len;
        len = listChar.Count;
        for (i = 0; i < listChar.Count; i++)
        {
            if (listChar[i].GetHealth() > 0)
            {
                if (startWithName != null && listChar[i].Name.StartsWith(startWithName) || startWithName == null)
                {
                    result = listChar[i];
                    break;
                }
            }
        }

        if (result != null)
        {
            for (; i < listChar.Count; i++)
            {
                if (listChar[i].GetHealth() > 0)
                {
                    if (listChar[i].GetPosition().x < result.GetPosition().x)
                    {
                        if (startWithName != null && listChar[i].Name.StartsWith(startWithName) || startWithName == null)
                        {
                            result = listChar[i];
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Mark checker point
    /// </summary>
    public void SaveTutorialCheckPoint(int checkPoint, bool isFlushRightNow = false)
    {
        // A step of zero or less disables saving, and checkpoints lower than the current step are
        // ignored so progress never moves back. Example: current 120000 and checkPoint 110000
        // returns here; an equal checkpoint passes and is queued again.
        if (JUserProfile.Instance.Tutorial <= 0 || checkPoint < JUserProfile.Instance.Tutorial)
        {
            return;
        }

        JUserProfile.Instance.Tutorial = checkPoint;

        JOnlineAction onlineAction = new JOnlineAction();
        {
            onlineAction.Action = EOnlineAction.Tutorial;
            onlineAction.Data["step"] = checkPoint;
        }
        // The action is queued; without isFlushRightNow it is sent only when something else
        // flushes the account actions.
        JAccount.Instance.AddOnlineAction(onlineAction);
        if (isFlushRightNow)
        {
            JAccount.Instance.FlushAction(_SaveTutorialCheckPointComplete);
        }
    }

    private void _SaveTutorialCheckPointComplete(bool isSuccessful)
    {
    }
    #endregion Method

    #region TutorialMenu

    /// <summary>
    /// Normalises the step on entering the main menu, then shows at most one overlay. The first
    /// chain can move the step forward once; the second chain picks the overlay and may move it
    /// again. Example: step 80000 with level equal to the Assault unlock level becomes 90000 in the
    /// first chain, then 90001 in the second, which shows Step_TutAssault.
    /// </summary>
    public void LoadTutorialMenu(CMainMenuPanel panel)
    {
        // Lifts low steps to the start of a block: below 10000 becomes 10000, and 10000 to 20004
        // becomes 20005. This runs before the chain below, so both can apply in one call.
        if (JUserProfile.Instance.Tutorial < 10000)
        {
            JUserProfile.Instance.Tutorial = 10000;
        }
        else if (JUserProfile.Instance.Tutorial < 20005)
        {
            JUserProfile.Instance.Tutorial = 20005;
        }

        // Only the first matching branch runs; each one lifts the step to match campaign progress,
        // pet count or the level at which a feature unlocks.
        if (JUserProfile.Instance.Campaign.HighestNodeID == 20002 && JUserProfile.Instance.Tutorial < 30000)
        {
            JUserProfile.Instance.Tutorial = 30000;
        }
        else if (JUserProfile.Instance.Campaign.HighestNodeID == 20003 && JUserProfile.Instance.Tutorial < 50000)
        {
            JUserProfile.Instance.Tutorial = 50000;
        }
        else if (JUserProfile.Instance.Campaign.HighestNodeID == 20004 && JUserProfile.Instance.Tutorial < 60000)
        {
            JUserProfile.Instance.Tutorial = 60000;
        }
        else if (JUserProfile.Instance.Tutorial < 70005 && JUserProfile.Instance.ListPet.Count == 1)
        {
            JUserProfile.Instance.Tutorial = 70005;
        }
        else if (JUserProfile.Instance.Tutorial == 80000 && JUserProfile.Instance.Level == CDataManager.Instance.GetUnlockProgression("Unlock_Assault").Level)
        {
            JUserProfile.Instance.Tutorial = 90000;
        }
        else if (JUserProfile.Instance.Tutorial == 90000 && JUserProfile.Instance.Level == CDataManager.Instance.GetUnlockProgression("Unlock_Shop").Level)
        {
            JUserProfile.Instance.Tutorial = 100000;
        }
        else if (JUserProfile.Instance.Tutorial == 100000 && JUserProfile.Instance.Level == CDataManager.Instance.GetUnlockProgression("Unlock_Mine").Level)
        {
            JUserProfile.Instance.Tutorial = 110000;
        }
        else if (JUserProfile.Instance.Tutorial == 110000 && JUserProfile.Instance.Level == CDataManager.Instance.GetUnlockProgression("Unlock_Crusade").Level)
        {
            JUserProfile.Instance.Tutorial = 120000;
        }
        else if (JUserProfile.Instance.Tutorial == 120000 && JUserProfile.Instance.Level == CDataManager.Instance.GetUnlockProgression("Unlock_Artisan").Level)
        {
            JUserProfile.Instance.Tutorial = 130000;
        }
        else if (JUserProfile.Instance.Level > CDataManager.Instance.GetUnlockProgression("Unlock_Artisan").Level)
        {
            // Past the Artisan unlock level the final checkpoint is saved and flushed at once;
            // SaveTutorialCheckPoint ignores it if the step is already higher.
            SaveTutorialCheckPoint(140000, true);
        }

        // A player whose highest node is still 20001 is sent back to 20005 even if the step had
        // reached 30000 or more, including when the chain above had just raised it. Example: step
        // 5000 at node 20001 goes to 10000, stays there, and shows Step_Tut01.
        if (JUserProfile.Instance.Campaign.HighestNodeID == 20001 && JUserProfile.Instance.Tutorial >= 30000)
        {
            JUserProfile.Instance.Tutorial = 20005;
        }

        // The overlay is attached under the parent of the HUD panel; only one branch below runs
        // per call.
        if (JUserProfile.Instance.Tutorial == 10000)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut01");
        }
        else if (JUserProfile.Instance.Tutorial == 20005)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut06");
        }
        else if (JUserProfile.Instance.Tutorial == 30000)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut13");
        }
        else if (JUserProfile.Instance.Tutorial == 40000)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut06");
        }
        else if (JUserProfile.Instance.Tutorial == 50000)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut06");
        }
        else if (JUserProfile.Instance.Tutorial == 60000 && JUserProfile.Instance.ListPet.Count == 0)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut24");
        }
        else if (JUserProfile.Instance.Tutorial == 70000 && JUserProfile.Instance.ListPet.Count == 0)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut28");
        }
        else if (JUserProfile.Instance.Tutorial == 70005 && JUserProfile.Instance.Level >= 2)
        {
            // A player already in a guild skips the guild overlay and moves straight to 80000.
            if (JUserProfile.Instance.Guild._ID != null && JUserProfile.Instance.Guild._ID != string.Empty)
            {
                JUserProfile.Instance.Tutorial = 80000;
            }
            else
            {
                ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutGuild1");
            }
        }
        else if (JUserProfile.Instance.Level == 7 && JUserProfile.Instance.Stats.Sum.CountRename == 0)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutChangeName1");
        }
        else if (JUserProfile.Instance.Tutorial == 80000)
        {
            if (_CheckDiamondLottery())
            {
                ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutUnlockHero2");
            }
            else if (_CheckSkillUp())
            {
                ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutSkillUp2");
            }
        }
        else if (JUserProfile.Instance.Tutorial == 90000 && JUserProfile.Instance.Level == CDataManager.Instance.GetUnlockProgression("Unlock_Assault").Level)
        {
            JUserProfile.Instance.Tutorial = 90001;
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutAssault");
        }
        else if (JUserProfile.Instance.Tutorial >= 100000 && JUserProfile.Instance.Tutorial < 110000 && JUserProfile.Instance.Level == CDataManager.Instance.GetUnlockProgression("Unlock_Shop").Level)
        {
            // Each feature overlay is shown once per block: saving the next block's first value
            // moves the step out of this range, so the next main-menu visit no longer matches.
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutShop");
            SaveTutorialCheckPoint(110000, true);
        }
        else if (JUserProfile.Instance.Tutorial >= 110000 && JUserProfile.Instance.Tutorial < 120000 && JUserProfile.Instance.Level == CDataManager.Instance.GetUnlockProgression("Unlock_Mine").Level)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutMine");
            SaveTutorialCheckPoint(120000, true);
        }
        else if (JUserProfile.Instance.Tutorial >= 120000 && JUserProfile.Instance.Tutorial < 130000 && JUserProfile.Instance.Level == CDataManager.Instance.GetUnlockProgression("Unlock_Crusade").Level)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutCrusade");
            SaveTutorialCheckPoint(130000, true);
        }
    }

    /// <summary>
    /// On the lottery screen, step 10000 shows Step_Tut02; otherwise any player whose highest node
    /// is 20008 or lower gets the hero-back hint, which also covers every step above 10000 at those
    /// nodes.
    /// </summary>
    public void LoadTutorialMenu(CLotteryPanel panel)
    {
        if (JUserProfile.Instance.Tutorial == 10000)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut02");
        }
        else if (JUserProfile.Instance.Campaign.HighestNodeID <= 20008)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutHeroBack");
        }
        else if (JUserProfile.Instance.Tutorial == 80000 && _CheckDiamondLottery())
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutUnlockHero3");
        }
    }

    /// <summary>
    /// Each opening of the reward popup advances the step by one, from 20000 through 20003, and
    /// shows the matching overlay; a step outside that range shows nothing and leaves the current
    /// overlay as it is.
    /// </summary>
    public void LoadTutorialMenu(CLotteryRewardPopup popup)
    {
        if (JUserProfile.Instance.Tutorial == 20000)
        {
            JUserProfile.Instance.Tutorial = 20001;
            // Popups attach the overlay two levels above their parent panel, not one as panels do.
            ShowTutorialScene(popup.ParentPanel.transform.parent.parent.gameObject, "Step_Tut03");
        }
        else if (JUserProfile.Instance.Tutorial == 20001)
        {
            JUserProfile.Instance.Tutorial = 20002;
            ShowTutorialScene(popup.ParentPanel.transform.parent.parent.gameObject, "Step_Tut04");
        }
        else if (JUserProfile.Instance.Tutorial == 20002)
        {
            JUserProfile.Instance.Tutorial = 20003;
            ShowTutorialScene(popup.ParentPanel.transform.parent.parent.gameObject, "Step_Tut05");
        }
    }

    /// <summary>
    /// Restricts which campaign node can be selected and shows the map hint for the current step;
    /// any step not listed clears the restriction and hides the overlay.
    /// </summary>
    public void LoadTutorialMenu(CCampaignMapPanel panel)
    {
        Debug.Log(JUserProfile.Instance.Tutorial);
        if (JUserProfile.Instance.Tutorial == 20005)
        {
            // At 20005 the first team party is rebuilt from every owned hero ID and only node
            // 20001 may be selected.
            CUserCache.ClearCampaignTeamParties();
            CUserCache.SetCampaignTeamPartyIndex(0);
            string[] listHero = new string[JUserProfile.Instance.ListHero.Count];
            for (int i = 0; i < listHero.Length; i++)
            {
                listHero[i] = JUserProfile.Instance.ListHero[i]._ID;
            }
            CUserCache.SetCampaignTeamParty(listHero, 0);
            panel.SetTutorialSelectNodeCondition(20001, true);
        }
        else if (JUserProfile.Instance.Tutorial == 30000)
        {
            panel.SetTutorialSelectNodeCondition(999999, true);
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut12");
        }
        else if (JUserProfile.Instance.Tutorial == 40000)
        {
            panel.SetTutorialSelectNodeCondition(20002, true);
        }
        else if (JUserProfile.Instance.Tutorial == 50000)
        {
            panel.SetTutorialSelectNodeCondition(20003, true);
        }
        else if (JUserProfile.Instance.Tutorial == 60000)
        {
            panel.SetTutorialSelectNodeCondition(999999, true);
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut23");
        }
        else if (JUserProfile.Instance.Tutorial == 70005 && JUserProfile.Instance.Level == 2 && JUserProfile.Instance.Guild._ID == string.Empty)
        {
            panel.SetTutorialSelectNodeCondition(999999, true);
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutGuild0");
        }
        else if (JUserProfile.Instance.Tutorial == 80000)
        {
            if (_CheckDiamondLottery())
            {
                panel.SetTutorialSelectNodeCondition(999999, true);
                ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutUnlockHero1");
            }
            else if (_CheckSkillUp())
            {
                panel.SetTutorialSelectNodeCondition(999999, true);
                ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutSkillUp1");
            }
            else
            {
                // At 80000 with neither hero nor skill hint due, selection is unrestricted but the
                // current overlay is left showing.
                panel.SetTutorialSelectNodeCondition(0, false);
            }
        }
        else
        {
            panel.SetTutorialSelectNodeCondition(0, false);
            HideTutorial();
        }
    }

    /// <summary>
    /// Node info screen: at 70005 with a pet still to set up, the step moves to 70006 to begin the
    /// pet sequence continued in the team-selection screen; at 70009 it returns to 70005 and shows
    /// the last pet overlay.
    /// </summary>
    public void LoadTutorialMenu(CNodeInfoPanel panel)
    {
        Debug.Log(JUserProfile.Instance.Tutorial);
        if (JUserProfile.Instance.Tutorial == 20005)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut07");
        }
        else if (JUserProfile.Instance.Tutorial == 40000)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut19");
        }
        else if (JUserProfile.Instance.Tutorial == 50000)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut19");
        }
        else if (JUserProfile.Instance.Tutorial == 70005)
        {
            if (_CheckSetupNewPet())
            {
                Debug.Log("xxxxxx");
                JUserProfile.Instance.Tutorial = 70006;
                ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutChooseNewPet");
            }
        }
        else if (JUserProfile.Instance.Tutorial == 70009)
        {
            JUserProfile.Instance.Tutorial = 70005;
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutChooseNewPet5");
        }
    }

    /// <summary>
    /// Each opening of team selection advances 20005 through 20008 by one, and 70006 through 70009
    /// only while _CheckSetupNewPet still holds. In the pet branches a failed check leaves the step
    /// and the overlay unchanged; only a step not listed hides the overlay.
    /// </summary>
    public void LoadTutorialMenu(CTeamSelectionPanel panel)
    {
        if (JUserProfile.Instance.Tutorial == 20005)
        {
            JUserProfile.Instance.Tutorial = 20006;
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut08");
        }
        else if (JUserProfile.Instance.Tutorial == 20006)
        {
            JUserProfile.Instance.Tutorial = 20007;
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut09");
        }
        else if (JUserProfile.Instance.Tutorial == 20007)
        {
            JUserProfile.Instance.Tutorial = 20008;
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut10");
        }
        else if (JUserProfile.Instance.Tutorial == 40000)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut20");
        }
        else if (JUserProfile.Instance.Tutorial == 70006)
        {
            if (_CheckSetupNewPet())
            {
                JUserProfile.Instance.Tutorial = 70007;
                ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutChooseNewPet2");
            }
        }
        else if (JUserProfile.Instance.Tutorial == 70007)
        {
            if (_CheckSetupNewPet())
            {
                JUserProfile.Instance.Tutorial = 70008;
                ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutChooseNewPet3");
            }
        }
        else if (JUserProfile.Instance.Tutorial == 70008)
        {
            if (_CheckSetupNewPet())
            {
                JUserProfile.Instance.Tutorial = 70009;
                ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutChooseNewPet4");
            }
        }
        else
        {
            HideTutorial();
        }
    }

    /// <summary>
    /// Victory popup: the &lt;= tests are ordered, so every step below 30000 and from 30001 to
    /// 50000 shows Step_Tut21, and 50001 to 60000 shows Step_Tut22.
    /// </summary>
    public void LoadTutorialMenu(CCampaignVictoryPopup popup)
    {
        Debug.Log(JUserProfile.Instance.Tutorial);
        if (JUserProfile.Instance.Tutorial == 30000)
        {
            ShowTutorialScene(popup.ParentPanel.transform.parent.parent.gameObject, "Step_Tut11");
        }
        else if (JUserProfile.Instance.Tutorial <= 50000)
        {
            ShowTutorialScene(popup.ParentPanel.transform.parent.parent.gameObject, "Step_Tut21");
        }
        else if (JUserProfile.Instance.Tutorial <= 60000)
        {
            ShowTutorialScene(popup.ParentPanel.transform.parent.parent.gameObject, "Step_Tut22");
        }
        else if (JUserProfile.Instance.Tutorial >= 70005 && JUserProfile.Instance.Tutorial < 80000 && JUserProfile.Instance.Level == 2 && JUserProfile.Instance.Guild._ID == string.Empty)
        {
            // Any sub-step of the 70005 block is reset to its start before the guild hint is
            // shown.
            JUserProfile.Instance.Tutorial = 70005;
            ShowTutorialScene(popup.ParentPanel.transform.parent.parent.gameObject, "Step_TutGuild");
        }
        else if (JUserProfile.Instance.Tutorial == 80000)
        {
            if (_CheckDiamondLottery())
            {
                ShowTutorialScene(popup.ParentPanel.transform.parent.parent.gameObject, "Step_TutUnlockHero0");
            }
            else if (_CheckSkillUp())
            {
                ShowTutorialScene(popup.ParentPanel.transform.parent.parent.gameObject, "Step_TutSkillUp0");
            }
        }
    }

    /// <summary>
    /// Toggles the current overlay around the account-up popup: an active overlay is renamed to the
    /// marker "name_changed" and hidden; a hidden one carrying that marker is shown again. An
    /// overlay hidden by HideTutorial keeps its own name, so it is not brought back here.
    /// </summary>
    public void LoadTutorialMenu(CUpAccPopup popup)
    {
        if (mTutorialScene != null)
        {
            if (mTutorialScene.activeSelf)
            {
                mTutorialScene.name = "name_changed";
                mTutorialScene.SetActive(false);
            }
            else
            {
                if (mTutorialScene.name == "name_changed")
                {
                    mTutorialScene.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// HUD variant of the main-menu overlays; unlike that overload it never changes the step.
    /// </summary>
    public void LoadTutorialMenu(CHUDPanel panel)
    {
        if (JUserProfile.Instance.Tutorial == 30000)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut13");
        }
        else if (JUserProfile.Instance.Tutorial == 60000 && JUserProfile.Instance.ListPet.Count == 0)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut24");
        }
        else if (JUserProfile.Instance.Tutorial == 70000 && JUserProfile.Instance.ListPet.Count == 0)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut28");
        }
        else if (JUserProfile.Instance.Tutorial == 70005 && JUserProfile.Instance.Level == 2 && JUserProfile.Instance.Guild._ID == string.Empty)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutGuild1");
        }
        else if (JUserProfile.Instance.Tutorial == 80000)
        {
            if (_CheckDiamondLottery())
            {
                ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutUnlockHero2");
            }
            else if (_CheckSkillUp())
            {
                ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutSkillUp2");
            }
        }
    }

    /// <summary>
    /// At 70000 to 70002 with no pets, each opening advances one step; from 70002 the step goes
    /// back to 70000, mIsFlag is set and the first team party is filled with every owned hero
    /// before Step_Tut31 is shown.
    /// </summary>
    public void LoadTutorialMenu(CCharacterSelectionPanel panel)
    {
        if (JUserProfile.Instance.Tutorial == 30000)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut14");
        }
        else if (JUserProfile.Instance.Tutorial == 40000)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut18");
        }
        else if (JUserProfile.Instance.Tutorial == 70000 && JUserProfile.Instance.ListPet.Count == 0)
        {
            JUserProfile.Instance.Tutorial = 70001;
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut29");
        }
        else if (JUserProfile.Instance.Tutorial == 70001 && JUserProfile.Instance.ListPet.Count == 0)
        {
            JUserProfile.Instance.Tutorial = 70002;
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut30");
        }
        else if (JUserProfile.Instance.Tutorial == 70002 && JUserProfile.Instance.ListPet.Count == 0)
        {
            JUserProfile.Instance.Tutorial = 70000;
            mIsFlag = true;
            CUserCache.SetCampaignTeamPartyIndex(0);
            string[] listHero = new string[JUserProfile.Instance.ListHero.Count];
            for (int i = 0; i < listHero.Length; i++)
            {
                listHero[i] = JUserProfile.Instance.ListHero[i]._ID;
            }
            CUserCache.SetCampaignTeamParty(listHero, 0);
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut31");
        }
        else if (JUserProfile.Instance.Tutorial == 70005 && mIsFlag)
        {
            mIsFlag = false;
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut32");
        }
        else if (JUserProfile.Instance.Tutorial == 80000)
        {
            if (_CheckSkillUp())
            {
                ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutSkillUp3");
            }
        }
        else
        {
            HideTutorial();
        }
    }

    /// <summary>
    /// isCanGradeUp comes first, so from 80000 to 99999 the grade-up hint replaces the 80000 skill
    /// hints whenever grading is possible; isTabSkill chooses between the two skill-up overlays.
    /// </summary>
    public void LoadTutorialMenu(CHeroInfoPanel panel, bool isCanGradeUp = false, bool isHero = false, bool isTabSkill = false)
    {
        if (isCanGradeUp && JUserProfile.Instance.Tutorial >= 80000 && JUserProfile.Instance.Tutorial < 100000)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutGradeUp");
        }
        else if (JUserProfile.Instance.Tutorial == 30000)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut15");
        }
        else if (JUserProfile.Instance.Tutorial == 80000)
        {
            if (_CheckSkillUp())
            {
                if (!isTabSkill)
                {
                    ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutSkillUp4");
                }
                else
                {
                    ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutSkillUp5");
                }
            }
            else
            {
                HideTutorial();
            }
        }
        else if (JUserProfile.Instance.Tutorial >= 130000 && JUserProfile.Instance.Tutorial < 140000 && JUserProfile.Instance.Level >= CDataManager.Instance.GetUnlockProgression("Unlock_Artisan").Level && isHero)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutArtisan1");
            SaveTutorialCheckPoint(140000, true);
        }
        else
        {
            HideTutorial();
        }
    }

    public void LoadTutorialMenu(CItemEquipPopupV2 popup)
    {
        if (JUserProfile.Instance.Tutorial == 30000)
        {
            ShowTutorialScene(popup.ParentPanel.transform.parent.parent.gameObject, "Step_Tut16");
        }
        else if (JUserProfile.Instance.Tutorial == 40000)
        {
            ShowTutorialScene(popup.ParentPanel.transform.parent.parent.gameObject, "Step_Tut17");
        }
    }

    public void LoadTutorialMenu(CAchievementPanel panel)
    {
        if (JUserProfile.Instance.Tutorial == 60000)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_Tut25");
        }
    }

    /// <summary>
    /// Shares 70000 and 70001 with the character-selection sequence: at 70000 with no pets it
    /// advances to 70001, and from 70001 it returns to 70000 without checking pets.
    /// </summary>
    public void LoadTutorialMenu(CRewardPopup popup)
    {
        if (JUserProfile.Instance.Tutorial == 70000 && JUserProfile.Instance.ListPet.Count == 0)
        {
            JUserProfile.Instance.Tutorial = 70001;
            ShowTutorialScene(popup.ParentPanel.transform.parent.parent.gameObject, "Step_Tut26");
        }
        else if (JUserProfile.Instance.Tutorial == 70001)
        {
            JUserProfile.Instance.Tutorial = 70000;
            ShowTutorialScene(popup.ParentPanel.transform.parent.parent.gameObject, "Step_Tut27");
        }
    }

    public void LoadTutorialMenu(CGuildsPanel panel)
    {
        if (JUserProfile.Instance.Tutorial == 70005 && JUserProfile.Instance.Guild._ID == string.Empty)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutGuild2");
        }
    }

    public void LoadTutorialMenu(CGuildPanel panel)
    {
        if (JUserProfile.Instance.Tutorial == 70005)
        {
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutGuild3");
        }
        else
        {
            HideTutorial();
        }
    }

    public void LoadTutorialMenu(CAccountPopup popup)
    {
        if (JUserProfile.Instance.Level == 7 && JUserProfile.Instance.Stats.Sum.CountRename == 0)
        {
            ShowTutorialScene(popup.ParentPanel.transform.parent.parent.gameObject, "Step_TutChangeName2");
        }
    }

    /// <summary>
    /// Each opening of the assault panel advances 90001 to 90004 by one.
    /// </summary>
    public void LoadTutorialMenu(CAssaultPanel panel)
    {
        if (JUserProfile.Instance.Tutorial == 90001)
        {
            JUserProfile.Instance.Tutorial = 90002;
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutAssault0");
        }
        else if (JUserProfile.Instance.Tutorial == 90002)
        {
            JUserProfile.Instance.Tutorial = 90003;
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutAssault1");
        }
        else if (JUserProfile.Instance.Tutorial == 90003)
        {
            JUserProfile.Instance.Tutorial = 90004;
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutAssault2");
        }
    }

    public void LoadTutorialMenu(CAssaultFightPopup popup)
    {
        if (JUserProfile.Instance.Tutorial == 90004)
        {
            ShowTutorialScene(popup.ParentPanel.transform.parent.parent.gameObject, "Step_TutAssault3");
        }
    }

    /// <summary>
    /// Going back from 2D team selection at 90003 rewinds to 90002 and repeats Step_TutAssault0, so
    /// the next assault panel opening advances to 90003 and shows Step_TutAssault1 again.
    /// </summary>
    public void LoadTutorialMenu(CTeamSelection2DPanel panel, string name = "")
    {
        if (JUserProfile.Instance.Tutorial == 90003 && name == "back")
        {
            JUserProfile.Instance.Tutorial = 90002;
            ShowTutorialScene(panel.HUDPanel.transform.parent.gameObject, "Step_TutAssault0");
        }
    }
    #endregion

    #region Guild
    /// <summary>
    /// True only during the 70005 block, at exactly the guild unlock level, and while the player
    /// has no guild ID.
    /// </summary>
    public bool CheckGuildSearch()
    {
        return ((JUserProfile.Instance.Tutorial >= 70005 && JUserProfile.Instance.Tutorial < 80000) && JUserProfile.Instance.Level == CDataManager.Instance.GetUnlockProgression("Unlock_Guild").Level && JUserProfile.Instance.Guild._ID == string.Empty);

    }
    #endregion

    #region ฝอย
    /// <summary>
    /// True when the highest node is 20009 and the player owns fewer than three heroes.
    /// </summary>
    private bool _CheckDiamondLottery()
    {
        return JUserProfile.Instance.Campaign.HighestNodeID == 20009 && JUserProfile.Instance.ListHero.Count < 3;
    }

    /// <summary>
    /// True in chapter 1, at a level from the Skillup unlock up to but not including the Assault
    /// unlock, when no hero's first skill is above level 1; an empty hero list also gives true.
    /// Example: one hero's first skill at level 2 gives false.
    /// </summary>
    private bool _CheckSkillUp()
    {
        if (JUserProfile.Instance.Campaign.HighestChapter == 1 && JUserProfile.Instance.Level >= CDataManager.Instance.GetUnlockProgression("Unlock_Skillup").Level && JUserProfile.Instance.Level < CDataManager.Instance.GetUnlockProgression("Unlock_Assault").Level)
        {
            bool isCanGrade = false;
            for (int i = 0; i < JUserProfile.Instance.ListHero.Count; i++)
            {
                if (JUserProfile.Instance.ListHero[i].ListSkill[0].Level > 1)
                {
                    isCanGrade = true;
                }
            }
            if (!isCanGrade)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True at highest node 20004 when the player owns a pet, the first team party has fewer than
    /// three entries, and the first pet's ID is not among the attack team IDs from CUserCache.
    /// </summary>
    private bool _CheckSetupNewPet()
    {
        if (JUserProfile.Instance.Campaign.HighestNodeID == 20004 && JUserProfile.Instance.ListPet.Count > 0 && CUserCache.GetCampaignTeamParty(0).Length < 3)
        {
            string[] equip = CUserCache.GetCampaignTeamAttack();
            for (int i = 0; i < equip.Length; i++)
            {
                if (equip[i] == JUserProfile.Instance.ListPet[0]._ID)
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }
    #endregion

    #region Accessor

    /// <summary>
    /// Creates the manager on first access; after that it returns whichever instance was built
    /// last.
    /// </summary>
    public static CTutorialManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new CTutorialManager();
            }
            return mInstance;
        }
    }

    #endregion

    #region Util
    /// <summary>
    /// Hides the previous overlay, then reuses a child of parent with this name or instantiates the
    /// prefab from Prefabs/Tutorials and attaches it with local coordinates kept. Earlier overlays
    /// are hidden, not destroyed.
    /// </summary>
    public void ShowTutorialScene(GameObject parent, string name)
    {
        JLog.Log(JLog.EType.Error, name);
        HideTutorial();
        mTutorialScene = CGameUtility.FindObjectChild(parent, name);
        if (mTutorialScene == null)
        {
            string prefabPath = "Prefabs/Tutorials/" + name;
            mTutorialScene = (GameObject)Object.Instantiate(CDlcUtility.GetPrefab(prefabPath, ".prefab"));
            // Unity appends "(Clone)" to instantiated objects; removing those seven characters
            // gives the bare step name that the lookup above searches for.
            mTutorialScene.name = mTutorialScene.name.Substring(0, mTutorialScene.name.Length - 7);
            mTutorialScene.transform.SetParent(parent.transform, false);
        }
        mTutorialScene.SetActive(true);
    }

    public void HideTutorial()
    {
        if (mTutorialScene != null)
        {
            mTutorialScene.SetActive(false);
        }
    }

    /// <summary>
    /// Reports only the current overlay's own active flag, not whether its parents are visible.
    /// </summary>
    public bool IsShowTutorial()
    {
        if (mTutorialScene != null)
        {
            return mTutorialScene.activeSelf;
        }
        return false;
    }
    #endregion
}
