/*
 * Lists pending guild join candidates in a scroll view and lets the player accept or reject each
 * one. Making the panel visible queries vcards for the guild's candidate IDs. The query callback
 * fills mListVCard and sets mCountLoad to 1, which makes OnUpdateUGUI build or reuse two rows per
 * call until every card has a row, then hide the loading popup. Accept and reject store the chosen
 * ID in mCandidateID and call the guild manager; on success the completion removes the matching
 * card and row. mListVCard and mListGuildMember are kept index-aligned while rows are shown, so
 * row i displays card i.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class CGuildApprovalPanel
{
    private CGuildPanel mParentPanel;
    private GameObject mRoot;
    private CUGUIScrollView mBoard;
    /// <summary>
    /// Out value of QueryUserVCards, holding the IDs whose vcard data the completion callback looks
    /// up in the server response.
    /// </summary>
    private string[] mCandidateIDs;
    /// <summary>
    /// Cards to display; row i of mListGuildMember shows card i.
    /// </summary>
    private List<JUserVCard> mListVCard = new List<JUserVCard>();
    /// <summary>
    /// Scratch list for the cards decoded from one response before they are cached and appended to
    /// mListVCard.
    /// </summary>
    private List<JUserVCard> mListNewVCard = new List<JUserVCard>();
    private List<CUGUIGuildMember> mListGuildMember = new List<CUGUIGuildMember>();
    /// <summary>
    /// ID of the most recent accept or reject request, read by the completion callback to pick the
    /// row to remove.
    /// </summary>
    private string mCandidateID;
    /// <summary>
    /// Zero means idle; a positive value is one more than the next row index OnUpdateUGUI will
    /// fill.
    /// </summary>
    private int mCountLoad;
    /// <summary>
    /// Guards OnInit so the scroll view lookup runs only once.
    /// </summary>
    private bool mIsInit = true;

    public CGuildApprovalPanel(CGuildPanel parentPanel, GameObject root)
    {
        mParentPanel = parentPanel;
        mRoot = root;
    }

    public void OnInit()
    {
        if (mIsInit)
        {
            mBoard = CGameUtility.FindObjectChild(mRoot, "Scroll").GetComponent<CUGUIScrollView>();
            mIsInit = false;
        }
    }

    public void OnVisible()
    {
        _OnQuerryCandidates();
    }

    public void OnInvisible()
    {
        // Returns every row to the pool and empties the board; cards stay in mListVCard until the
        // next query clears them.
        int len = mListGuildMember.Count;
        for (int i = 0; i < len; i++)
        {
            CPoolerManager.Instance.ReturnUGUI(mListGuildMember[i].gameObject);
        }
        mListGuildMember.Clear();
        mBoard.RemoveAllItem();
    }

    public void OnUpdateUGUI()
    {
        if (mCountLoad > 0)
        {
            // Builds two rows per call to spread the work over several updates. With 3 cards, the
            // first call fills rows 0 and 1 and leaves mCountLoad at 3. The next call fills row 2,
            // skips index 3 and reaches 5, which is past 3, so loading finishes. With 0 cards, the
            // first call just counts to 3 and finishes.
            int rowQuantity = 2;
            int len = mListVCard.Count;
            for (int j = 0; j < rowQuantity; j++)
            {
                int i = mCountLoad - 1;
                if (i < len)
                {
                    // Existing rows are reused; a new pooled row is added only when the index is
                    // past the rows already built.
                    if (i >= mListGuildMember.Count)
                    {
                        GameObject obj = CPoolerManager.Instance.UseUGUI("GuildMember");
                        mBoard.AddItem(obj);
                        mListGuildMember.Add(obj.GetComponent<CUGUIGuildMember>());
                    }

                    CUGUIGuildMember guildMember = mListGuildMember[i];
                    guildMember.Init();
                    guildMember.SetData(mListVCard[i]);
                    guildMember.SetButtonLeftName(CLanguageManager.LoadKey("_g_btnAccept"));
                    guildMember.SetButtonRightName(CLanguageManager.LoadKey("_g_btnReject"));
                    guildMember.SetButtonLeftEnable(true, false);
                    guildMember.SetButtonRightEnable(true, false);
                    // Listeners are cleared before adding so that a reused row does not fire the
                    // handler twice.
                    guildMember.ButtonLeft.OnButtonClick.RemoveAllListeners();
                    guildMember.ButtonLeft.OnButtonClick.AddListener(OnClickAccept);
                    guildMember.ButtonRight.OnButtonClick.RemoveAllListeners();
                    guildMember.ButtonRight.OnButtonClick.AddListener(OnClickReject);
                    guildMember.Refresh();
                }
                mCountLoad++;
            }
            // Once the counter passes the card count, it is reset, the layout is rebuilt and
            // scrolled to the start, and the loading popup is hidden.
            if (mCountLoad > len)
            {
                mCountLoad = 0;
                mBoard.Reposition(true);
                mBoard.MoveToStartInstance();
                CUGUIManager.Instance.HideLoading();
            }
        }
    }

    public void OnClickAccept(PointerEventData arg0)
    {
        // The button is a direct child of the row, so the row component sits on the pressed
        // object's parent.
        CUGUIGuildMember member = arg0.pointerPress.transform.parent.GetComponent<CUGUIGuildMember>();
        if (member != null && member.VCardData != null)
        {
            _OnGuildAccept(member.VCardData._ID);
        }
    }

    public void OnClickReject(PointerEventData arg0)
    {
        CUGUIGuildMember member = arg0.pointerPress.transform.parent.GetComponent<CUGUIGuildMember>();
        if (member != null && member.VCardData != null)
        {
            _OnGuildReject(member.VCardData._ID);
        }
    }

    private void _OnQuerryCandidates()
    {
        // The loading popup stays up until OnUpdateUGUI finishes building rows or a completion
        // callback hides it.
        CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);

        mListVCard.Clear();
        JServerManager.Instance.VcardManager.QueryUserVCards(JUserProfile.Instance.Guild.GetCandidateIDs(), mListVCard, out mCandidateIDs, _OnQuerryCandidateComplete);
    }

    private void _OnGuildAccept(string userID)
    {
        CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
        mCandidateID = userID;
        JServerManager.Instance.GuildManager.ApproveRequest(userID, _OnGuildAcceptComplete);
    }

    private void _OnGuildReject(string userID)
    {
        CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
        mCandidateID = userID;
        JServerManager.Instance.GuildManager.RejectRequest(userID, _OnGuildRejectComplete);
    }

    private void _OnQuerryCandidateComplete(JClientV2.JResponse response)
    {
        if (response == null || response.Error > 0)
        {
            // On a failed or missing response, cards the query call already placed in mListVCard
            // are still shown; with none, the loading popup is simply hidden.
            if (mListVCard.Count > 0)
            {
                mCountLoad = 1;
            }
            else
            {
                CUGUIManager.Instance.HideLoading();
            }
            return;
        }

        Dictionary<string, object> json = response.DecodeDataAsDic();
        if (json != null && mCandidateIDs != null)
        {
            mListNewVCard.Clear();
            Dictionary<string, object> data;
            string id;
            // Only IDs listed in mCandidateIDs that appear in the response with non-null data
            // become cards; the new cards are cached and appended after any already in mListVCard.
            for (int i = 0; i < mCandidateIDs.Length; i++)
            {
                id = mCandidateIDs[i];
                if (json.ContainsKey(id))
                {
                    data = (Dictionary<string, object>)json[id];
                    if (data != null)
                    {
                        mListNewVCard.Add(new JUserVCard(id, data));
                    }
                }
            }

            JServerManager.Instance.VcardManager.CacheUserVCards(mListNewVCard);
            mListVCard.AddRange(mListNewVCard);

            mCountLoad = 1;
        }
    }

    private void _OnGuildAcceptComplete(JClientV2.JResponse response)
    {
        // Error 409 is not treated as a failure: the candidate is reported as being in another
        // guild but is still removed from the list, as on success. Any other error keeps the row
        // and shows an error dialog.
        if (response == null || (response.Error > 0 && response.Error != 409))
        {
            CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            popup.SetContent(CLanguageManager.LoadKey("_g_titleAcceptError"), CLanguageManager.LoadKey("_g_contentAcceptError"), CLanguageManager.LoadKey("Close"));

            CUGUIManager.Instance.HideLoading();
            return;
        }
        if (response.Error == 409)
        {
            CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            popup.SetContent(CLanguageManager.LoadKey("_g_titleUserOtherGuild"), CLanguageManager.LoadKey("_g_contentUserOtherGuild"), CLanguageManager.LoadKey("Close"));
        }

        _RemoveCandidate(mCandidateID);

        CUGUIManager.Instance.HideLoading();
    }

    private void _OnGuildRejectComplete(JClientV2.JResponse response)
    {
        // A failed reject keeps the row and shows an error dialog.
        if (response == null || response.Error > 0)
        {
            CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            popup.SetContent(CLanguageManager.LoadKey("_g_titleRejectError"), CLanguageManager.LoadKey("_g_contentRejectError"), CLanguageManager.LoadKey("Close"));

            CUGUIManager.Instance.HideLoading();
            return;
        }

        _RemoveCandidate(mCandidateID);

        CUGUIManager.Instance.HideLoading();
    }

    public void SetActive(bool isActive)
    {
        // OnInvisible runs only when the root was active, so rows are not returned to the pool
        // twice.
        if(isActive)
        {
            OnInit();
            OnVisible();
        }
        else if(mRoot.activeSelf)
        {
            OnInvisible();
        }

        mRoot.SetActive(isActive);
    }

    public bool IsActive()
    {
        return mRoot.activeSelf;
    }

    private void _RemoveCandidate(string id)
    {
        // Finds the first card with the ID and removes it, together with the row at the same
        // index, from both lists, returning the row to the pool. An unknown ID changes nothing.
        int len = mListVCard.Count;
        for (int i = 0; i < len; i++)
        {
            if (mListVCard[i]._ID == id)
            {
                CPoolerManager.Instance.ReturnUGUI(mListGuildMember[i].gameObject);
                mBoard.RemoveItem(mListGuildMember[i].gameObject);
                mBoard.Reposition(true);
                mListVCard.RemoveAt(i);
                mListGuildMember.RemoveAt(i);
                return;
            }
        }
    }
}
