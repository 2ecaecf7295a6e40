/*
 * Shows a popup listing the guild-war matches of one member, either one of the player's guild
 * attacking or an enemy defending. A SetData overload chooses the side and clears the other, and
 * OnEnter then fills the fixed set of report rows from the guild-war profile data. Each row shows
 * how long ago the match was, the two player names and the star change. Closing happens by setting
 * State to OnExit from the dim background, the exit button or Escape.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using System.Collections.Generic;

public class CGuildWarPersonalReportPopup : CUGUIBase
{
    private JGuildWar.MyMemberInfo mAttackerData;
    private JGuildWar.EnemyMemberInfo mDefenderData;
    private JUserVCard mVCardData;

    private CUGUIButton mDim;
    private CUGUIButton mExit;
    private CUGUIGuildWarPersonalReport[] mMemberReports;

    public CGuildWarPersonalReportPopup(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state, string.Empty)
    {

    }

    public override void OnInit()
    {
        base.OnInit();

        // The popup object is reused if present under PopupPanel; otherwise it is created from the
        // prefab and then looked up.
        ParentPanel = CGameUtility.FindObjectChild(PopupPanel, "PopupGuildWarPersonalReport");
        if (ParentPanel == null)
        {
            OnCreate("PopupGuildWarPersonalReport");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupGuildWarPersonalReport");
        }

        mDim = CGameUtility.FindObjectChild(ParentPanel, "Dim").GetComponent<CUGUIButton>();

        GameObject board = CGameUtility.FindObjectChild(ParentPanel, "Board");
        mExit = CGameUtility.FindObjectChild(board, "Exit").GetComponent<CUGUIButton>();

        GameObject grid = CGameUtility.FindObject(board, "Grid");

        // The number of report rows is fixed by the Grid's children in the prefab. Any child
        // missing the report component gets one added.
        mMemberReports = new CUGUIGuildWarPersonalReport[grid.transform.childCount];

        for (int i = 0; i < mMemberReports.Length; i++)
        {
            GameObject obj = grid.transform.GetChild(i).gameObject;
            mMemberReports[i] = obj.GetComponent<CUGUIGuildWarPersonalReport>();

            if (mMemberReports[i] == null)
            {
                mMemberReports[i] = obj.AddComponent<CUGUIGuildWarPersonalReport>();
            }
        }
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);

        mDim.OnButtonClick.AddListener(OnClickClose);
        mExit.OnButtonClick.AddListener(OnClickClose);

        // Rows are filled on every enter, so SetData must be called before the popup is shown.
        _LoadInfo();
    }

    public override void OnExit()
    {
        mDim.OnButtonClick.RemoveAllListeners();
        mExit.OnButtonClick.RemoveAllListeners();
    }

    public override void OnUpdateUGUI(float deltaTime)
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial())
        {
            OnClickClose(null);
        }
    }

    private void OnClickClose(PointerEventData arg0)
    {
        // Closing is done by changing State, which hands the exit to the UI manager rather than
        // hiding anything here.
        State = CUGUIManager.UGUIState.OnExit;
    }

    /// <summary>
    /// Setting one side clears the other, so _LoadInfo uses only the latest SetData call.
    /// </summary>
    public void SetData(JGuildWar.MyMemberInfo memberData, JUserVCard vcardData)
    {
        mDefenderData = null;
        mAttackerData = memberData;
        mVCardData = vcardData;
    }

    public void SetData(JGuildWar.EnemyMemberInfo memberData, JUserVCard vcardData)
    {
        mAttackerData = null;
        mDefenderData = memberData;
        mVCardData = vcardData;
    }

    private void _LoadInfo()
    {
        if (mAttackerData != null)
        {
            List<JGuildWar.MatchInfo> list = JUserProfile.Instance.GuildWar.GetMyMemberMatchs(mAttackerData.Index);
            int max = list.Count;
            // Matches beyond the number of rows are not shown.
            if (max > mMemberReports.Length)
            {
                max = mMemberReports.Length;
            }

            JGuildWar.MatchInfo matchInfo;
            JGuildWar.EnemyMemberInfo enemyMemberInfo;
            JUserVCard userVCard;
            string minuteAgo = " " + CLanguageManager.LoadKey("_g_txtGWMinutesAgo");

            string when;
            // For attacks, the card passed to SetData is the left name and the enemy defender is
            // the right one.
            string guild1Name = mVCardData.Name;
            string guild2Name;
            string star;
            long now = JTimeManager.GetServerTimeNow();
            
            for (int i = 0; i < max; i++)
            {
                matchInfo = list[i];
                enemyMemberInfo = JUserProfile.Instance.GuildWar.GetEnemyMember(matchInfo.DefenderIndex);

                if (enemyMemberInfo != null)
                {
                    userVCard = JServerManager.Instance.VcardManager.GetExistedUserVCard(enemyMemberInfo._ID);

                    // Match times are divided by 60000, i.e. milliseconds to whole minutes,
                    // truncated. A match 150000 ms old gives ConvertTime(2) followed by the
                    // localised minutes-ago text.
                    when = CGameUtility.ConvertTime((int)((now - matchInfo.Time) / 60000)) + minuteAgo;
                    // Defenders with no cached card show as ???.
                    guild2Name = userVCard != null ? userVCard.Name : "???";
                    // A win shows the stars gained as +N from the defender's star value; any other
                    // result shows 0.
                    star = matchInfo.Result == "win" ? "+" + matchInfo.GetDefenderStar() : "0";

                    mMemberReports[i].Init();
                    mMemberReports[i].SetData(when, guild1Name, guild2Name, star);
                    mMemberReports[i].gameObject.SetActive(true);
                }
                else
                {
                    // A row whose opponent is not found is hidden in place, so later matches keep
                    // their row positions and no gap is closed.
                    mMemberReports[i].gameObject.SetActive(false);
                }
            }

            // Rows past the match count are hidden so rows from an earlier member do not remain.
            for (int i = max; i < mMemberReports.Length; i++)
            {
                mMemberReports[i].gameObject.SetActive(false);
            }
        }
        else if (mDefenderData != null)
        {
            List<JGuildWar.MatchInfo> list = JUserProfile.Instance.GuildWar.GetEnemyMemberMatchs(mDefenderData.Index);
            int max = list.Count;
            if (max > mMemberReports.Length)
            {
                max = mMemberReports.Length;
            }

            JGuildWar.MatchInfo matchInfo;
            JGuildWar.MyMemberInfo myMemberInfo;
            JUserVCard userVCard;
            string minuteAgo = " " + CLanguageManager.LoadKey("_g_txtGWMinutesAgo");

            string when;
            string guild1Name;
            // Mirrors the attack branch with the sides swapped: the enemy member from SetData is
            // the right name and the player's attacker is the left one.
            string guild2Name = mVCardData.Name;
            string star;
            long now = JTimeManager.GetServerTimeNow();

            for (int i = 0; i < max; i++)
            {
                matchInfo = list[i];
                myMemberInfo = JUserProfile.Instance.GuildWar.GetMyMember(matchInfo.AttackerIndex);

                if (myMemberInfo != null)
                {
                    userVCard = JServerManager.Instance.VcardManager.GetExistedUserVCard(myMemberInfo._ID);

                    when = CGameUtility.ConvertTime((int)((now - matchInfo.Time) / 60000)) + minuteAgo;
                    guild1Name = userVCard != null ? userVCard.Name : "???";
                    // For a defender, stars lost on an attacker's win show as -N.
                    star = matchInfo.Result == "win" ? "-" + matchInfo.GetDefenderStar() : "0";

                    mMemberReports[i].Init();
                    mMemberReports[i].SetData(when, guild1Name, guild2Name, star);
                    mMemberReports[i].gameObject.SetActive(true);
                }
                else
                {
                    mMemberReports[i].gameObject.SetActive(false);
                }
            }

            for (int i = max; i < mMemberReports.Length; i++)
            {
                mMemberReports[i].gameObject.SetActive(false);
            }
        }
    }
}
