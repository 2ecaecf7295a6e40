/*
 * Shows one purchasable upgrade on the assault upgrade board and buys it through an online action.
 * Init must run first, because SetData and Refresh write into the child widgets it looks up.
 * SetData sets the fixed parts: avatar, texts, prices and the click handler. Refresh derives the
 * state from the player's upgrade lists: done, locked with a requirement text, or buyable. A click
 * checks the player's money, queues the upgrade action and flushes it. The reply applies the
 * upgrade locally when the server sent no profile, then refreshes the whole tab and this item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// One upgrade of the assault upgrade board (ArenaUpgradeItem): its avatar, name, description, requirement
/// and price, and the button that buys it (EOnlineAction.NewArenaUpgrade).
/// </summary>
public class CUGUIAssaultUpgradeItem : MonoBehaviour
{
    /// <summary>
    /// Null until SetData runs; Refresh and the click handler do nothing while it is null.
    /// </summary>
    private JAssaultInfo.UpgradeInfo mInfo = null;
    private bool mIsDefense = false;

    private Image mAvatar = null;
    private Text mName = null;
    private Text mDescription = null;
    private Text mRequirement = null;
    private GameObject mGold = null;
    private Text mGoldValue = null;
    private GameObject mAGold = null;
    private Text mAGoldValue = null;
    private CUGUIButtonBasic mUpgrade = null;
    private GameObject mDone = null;
    private GameObject mEffect = null;

    /// <summary>
    /// Each lookup chains GetComponent onto the found child, so a prefab missing one of these names
    /// fails here, before any data is shown.
    /// </summary>
    public void Init()
    {
        mAvatar = CGameUtility.FindObject(gameObject, "Avatar").GetComponent<Image>();
        mName = CGameUtility.FindObject(gameObject, "Name").GetComponent<Text>();
        mDescription = CGameUtility.FindObject(gameObject, "Description").GetComponent<Text>();
        mRequirement = CGameUtility.FindObject(gameObject, "Requirement").GetComponent<Text>();

        GameObject price = CGameUtility.FindObject(gameObject, "Price");
        mGold = CGameUtility.FindObjectChild(price, "Gold");
        mGoldValue = CGameUtility.FindObjectChild(mGold, "Value").GetComponent<Text>();
        mAGold = CGameUtility.FindObjectChild(price, "AGold");
        mAGoldValue = CGameUtility.FindObjectChild(mAGold, "Value").GetComponent<Text>();

        mUpgrade = CGameUtility.FindObject(gameObject, "Upgrade").GetComponent<CUGUIButtonBasic>();
        mDone = CGameUtility.FindObject(gameObject, "Done");
        mEffect = CGameUtility.FindObject(gameObject, "FXUpgrade");
    }

    /// <summary>
    /// mIsDefense set here decides which upgrade list the purchase is sent for and later updated.
    /// </summary>
    public void SetData(JAssaultInfo.UpgradeInfo info, bool isDefense)
    {
        mInfo = info;
        mIsDefense = isDefense;

        mAvatar.sprite = CUGUIAssetManager.LoadAvatar(mInfo.Avatar);
        mName.text = CLanguageManager.LoadKey(mInfo.Name);
        mDescription.text = CLanguageManager.LoadKey(mInfo.Description);

        // A price part is shown only for a positive cost; for example, Gold 500 and AGold 0 shows
        // only the gold part.
        mGold.SetActive(mInfo.Gold > 0);
        mGoldValue.text = mInfo.Gold.ToString();
        mAGold.SetActive(mInfo.AGold > 0);
        mAGoldValue.text = mInfo.AGold.ToString();

        // Clearing the listeners first keeps a reused item from holding several handlers, which
        // would send the purchase more than once per click.
        mUpgrade.OnButtonClick.RemoveAllListeners();
        mUpgrade.OnButtonClick.AddListener(OnClickUpgrade);
    }

    public void Refresh(bool isPlayEffect, bool isAttack)
    {
        if (mInfo == null)
        {
            return;
        }

        List<int> listUpgrade = _GetListUpgrade(isAttack);
        bool isUpgraded = listUpgrade.Contains(mInfo._ID);

        // requirement: account level and the upgrade before this one
        string requirement = string.Empty;
        // The account level is checked first, so only a player who has reached it sees the missing
        // earlier upgrade; an empty text means unlocked.
        if (JUserProfile.Instance.Level < mInfo.AccountLevel)
        {
            requirement = string.Format(CLanguageManager.LoadKey("_main_txtRequiredAccLv"), mInfo.AccountLevel);
        }
        else if (mInfo.RequiredID > 0 && !listUpgrade.Contains(mInfo.RequiredID))
        {
            JAssaultInfo.UpgradeInfo requiredInfo = isAttack ?
                CDataManager.Instance.AssaultInfo.GetAttackUpgradeInfo(mInfo.RequiredID) :
                CDataManager.Instance.AssaultInfo.GetDefenseUpgradeInfo(mInfo.RequiredID);
            // When the required upgrade has no data entry, its numeric ID is shown instead of a
            // name.
            requirement = requiredInfo != null ? CLanguageManager.LoadKey(requiredInfo.Name) : mInfo.RequiredID.ToString();
        }

        bool isUnlocked = requirement == string.Empty;
        // The requirement is hidden once the upgrade is owned, because the Done mark replaces the
        // button.
        mRequirement.gameObject.SetActive(!isUpgraded && !isUnlocked);
        mRequirement.text = requirement;

        mDone.SetActive(isUpgraded);
        mUpgrade.gameObject.SetActive(!isUpgraded);
        mUpgrade.SetEnable(isUnlocked);
        mUpgrade.SetGray(!isUnlocked);

        // Red marks a price the player cannot pay; for example, 300 gold against a cost of 500.
        // The click handler makes the same check again before sending.
        mGoldValue.color = JUserProfile.Instance.Gold >= mInfo.Gold ? Color.white : Color.red;
        mAGoldValue.color = JUserProfile.Instance.AGold >= mInfo.AGold ? Color.white : Color.red;

        if (mEffect != null)
        {
            mEffect.SetActive(isPlayEffect);
        }
    }

    //--------------------------------------------------------------
    private void OnClickUpgrade(PointerEventData arg0)
    {
        if (mInfo == null)
        {
            return;
        }

        // Both currencies must cover the cost; if either falls short, the player gets a dialog and
        // nothing is queued or sent.
        if (JUserProfile.Instance.Gold < mInfo.Gold || JUserProfile.Instance.AGold < mInfo.AGold)
        {
            CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", string.Empty);
            popup.SetContent(CLanguageManager.LoadKey("_main_titleNotEnoughMoney"), CLanguageManager.LoadKey("_main_contentNotEnoughMoney"), CLanguageManager.LoadKey("_main_btnClose"));
            return;
        }

        // The loading popup stays until _OnUpgradeComplete hides it, on success or failure.
        CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup", string.Empty);

        JOnlineAction action = new JOnlineAction();
        action.Action = EOnlineAction.NewArenaUpgrade;
        action.Data["ID"] = mInfo._ID;
        action.Data["Type"] = mIsDefense ? "Defense" : "Attack";

        JAccount.Instance.AddOnlineAction(action);
        JAccount.Instance.FlushAction(_OnUpgradeComplete);
    }

    private void _OnUpgradeComplete(bool res)
    {
        CUGUIManager.Instance.HideLoading();

        // On failure, a dialog appears only when the last flush response carries an error message;
        // otherwise the panel just closes the loading popup.
        if (!res)
        {
            if (JAccount.Instance.LastFlushActionResponse != null && JAccount.Instance.LastFlushActionResponse.ErrorMessage != null)
            {
                CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", string.Empty);
                popup.SetContent("Error", JAccount.Instance.LastFlushActionResponse.ErrorMessage, CLanguageManager.LoadKey("_main_btnClose"));
            }
            return;
        }

        // An answer without the assault profile: apply the upgrade here
        if (!_HasAssaultProfile(JAccount.Instance.LastFlushActionResponse))
        {
            if (mIsDefense)
            {
                JUserProfile.Instance.Assault.AddDefenseUpgrade(mInfo._ID);
            }
            else
            {
                JUserProfile.Instance.Assault.AddAttackUpgrade(mInfo._ID);
            }
        }

        // Requirements of the other upgrades may be met now
        CAssaultPanel assaultPanel = CUGUIManager.Instance.GetPanel("AssaultPanel") as CAssaultPanel;
        if (assaultPanel != null && assaultPanel.UpgradePanel != null)
        {
            assaultPanel.UpgradePanel.RefreshTab();
        }

        // The effect plays here, and the attack flag is the inverse of mIsDefense, so the list
        // that was just updated is read.
        Refresh(true, !mIsDefense);
    }

    private List<int> _GetListUpgrade(bool isAttack)
    {
        return isAttack ? JUserProfile.Instance.Assault.ListAttackUpgrade : JUserProfile.Instance.Assault.ListDefenseUpgrade;
    }

    /// <summary>
    /// True only when data.profile.m_Data has an Arena2 or Assault key; for example,
    /// {"profile":{"m_Data":{"Assault":{}}}} returns true, and the local add is skipped.
    /// </summary>
    private bool _HasAssaultProfile(JClientV2.JResponse response)
    {
        if (response == null)
        {
            return false;
        }

        Dictionary<string, object> data = response.DecodeDataAsDic();
        if (data == null || !data.ContainsKey("profile"))
        {
            return false;
        }

        Dictionary<string, object> profile = data["profile"] as Dictionary<string, object>;
        if (profile == null || !profile.ContainsKey("m_Data"))
        {
            return false;
        }

        Dictionary<string, object> mData = profile["m_Data"] as Dictionary<string, object>;
        return mData != null && (mData.ContainsKey("Arena2") || mData.ContainsKey("Assault"));
    }
}
