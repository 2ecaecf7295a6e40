/*
 * Drives one row of the guild member list. Init caches the name, role and two action buttons, and
 * places a pooled user avatar into the Avatar slot. SetData binds a user vcard, passes it to the
 * avatar and tints the row when it belongs to the logged-in account. Refresh then writes the name
 * and role. The guild membership record is looked up lazily from the player's guild and is re-read
 * whenever the bound vcard changes. Callers set the side buttons' labels and their enabled look
 * through the label and enable methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUGUIGuildMember : MonoBehaviour {
    JUserVCard mVCardData = null;
    JGuild.MemberInfo mGuildMemberData = null;

    public JUserVCard VCardData {
        get { return mVCardData; }
    }

    public JGuild.MemberInfo GuildMemberData {
        get { 
            // The cached member record is refetched when it is missing or belongs to a different
            // user than the current vcard, so a row bound to new data never shows a stale role.
            if (mGuildMemberData == null || (mVCardData != null && mGuildMemberData._ID != mVCardData._ID)) {
                mGuildMemberData = JUserProfile.Instance.Guild.GetMember(mVCardData._ID);
            }
            return mGuildMemberData; 
        }
    }

    Text mName = null;
    Text mRole = null;

    Text mButtonLeftName = null;
    Text mButtonRightName = null;
    Image mButtonLeftBG = null;
    Image mButtonRightBG = null;

    CUGUIButtonUser mAvatar = null;
    CUGUIButton mButtonBoby = null;
    CUGUIButton mButtonLeft = null;
    CUGUIButton mButtonRight = null;

    public CUGUIButtonUser Avatar {
        get { return mAvatar; }
        set { mAvatar = value; }
    }

    public CUGUIButton ButtonBody {
        get { return mButtonBoby; }
        set { mButtonBoby = value; }
    }

    public CUGUIButton ButtonLeft {
        get { return mButtonLeft; }
        set { mButtonLeft = value; }
    }

    public CUGUIButton ButtonRight {
        get { return mButtonRight; }
        set { mButtonRight = value; }
    }

    public void Init() {
        if (mButtonBoby == null) {
            mButtonBoby = gameObject.GetComponent<CUGUIButton>();
        }
      
        if (mName == null) {
            mName = CGameUtility.FindObjectChild(gameObject, "Name").GetComponent<Text>();
        }

        if (mRole == null) {
            mRole = CGameUtility.FindObjectChild(gameObject, "Role").GetComponent<Text>();
        }

        // The avatar is taken from the pool rather than found in the row. Passing false to
        // SetParent keeps its local layout relative to the Avatar slot.
        if (mAvatar == null) {
            var ownerPanel = CGameUtility.FindObjectChild(gameObject, "Avatar");
            var obj = CPoolerManager.Instance.UseUGUI("SampleUser");
            obj.transform.SetParent(ownerPanel.transform, false);

            mAvatar = obj.GetComponent<CUGUIButtonUser>();
        }

        if (mButtonLeft == null) {
            mButtonLeft = CGameUtility.FindObjectChild(gameObject, "ButtonLeft").GetComponent<CUGUIButton>();
            mButtonLeftBG = mButtonLeft.gameObject.GetComponent<Image>();
            mButtonLeftName = CGameUtility.FindObjectChild(mButtonLeft.gameObject, "Text").GetComponent<Text>();
        }

        if (mButtonRight == null) {
            mButtonRight = CGameUtility.FindObjectChild(gameObject, "ButtonRight").GetComponent<CUGUIButton>();
            mButtonRightBG = mButtonRight.gameObject.GetComponent<Image>();
            mButtonRightName = CGameUtility.FindObjectChild(mButtonRight.gameObject, "Text").GetComponent<Text>();
        }

        // The avatar's own Init runs on every call, not only when it was first created.
        mAvatar.Init();
    }

    public void SetData(JUserVCard data) {
        mVCardData = data;
        mAvatar.SetData(data);

        // A row is marked as the player's own when the vcard ID equals the logged-in account ID.
        SetMyUI(data._ID == JAccount.Instance.AccountID);
    }

    public void SetButtonLeftName(string name) {
        mButtonLeftName.text = name;
    }

    public void SetButtonRightName(string name) {
        mButtonRightName.text = name;
    }

    /// <summary>
    /// Enabled buttons take clicks and show yellow for high priority, otherwise blue. Disabled
    /// buttons go grey with raycastTarget off, so the image no longer receives clicks.
    /// SetButtonRightEnable applies the same rules to the right button.
    /// </summary>
    public void SetButtonLeftEnable(bool isEnable, bool isHighPriority = false)
    {
        if (isEnable) {
            mButtonLeftBG.raycastTarget = true;
            if (isHighPriority) {
                mButtonLeftBG.sprite = CUGUIAssetManager.LoadAtlas_General("N_BTT_yellow_a");
            }
            else {
                mButtonLeftBG.sprite = CUGUIAssetManager.LoadAtlas_General("N_BTT_blue_a");
            }
        }
        else {
            mButtonLeftBG.raycastTarget = false;
            mButtonLeftBG.sprite = CUGUIAssetManager.LoadAtlas_General("N_BTT_grey_a");
        }
    }

    public void SetButtonRightEnable(bool isEnable, bool isHighPriority = false) {
        if (isEnable) {
            mButtonRightBG.raycastTarget = true;
            if (isHighPriority) {
                mButtonRightBG.sprite = CUGUIAssetManager.LoadAtlas_General("N_BTT_yellow_a");
            }
            else {
                mButtonRightBG.sprite = CUGUIAssetManager.LoadAtlas_General("N_BTT_blue_a");
            }
        }
        else {
            mButtonRightBG.raycastTarget = false;
            mButtonRightBG.sprite = CUGUIAssetManager.LoadAtlas_General("N_BTT_grey_a");
        }
    }

    public void Refresh() {
        mName.text = mVCardData.Name;
        // The role text is left empty when the user is not found in the player's guild.
        mRole.text = GuildMemberData != null ? GuildMemberData.GetRoleName() : string.Empty;
        mAvatar.Refresh();
    }

    public void SetMyUI(bool isMine) {
        // Other players' rows are set back to white. The player's own row gets a light blue of
        // (150, 175, 255) on the 0–255 scale.
        var color = Color.white;
        if (isMine) {
            color.r = 150f / 255f; 
            color.g = 175f / 255f; 
            color.b = 1f;
        }

        GetComponent<Image>().color = color;
    }
}
