/*
 * Fills one pooled leaderboard row with an avatar, a rank, a name and two label and value text
 * pairs. Init caches the child components and must run before any Load method, which the popup
 * does on every reuse. Each board has two Load variants: one for another player or guild, built
 * from a leaderboard record and a vcard, and one for the player's own row, built from
 * JUserProfile. In every variant the record's Rank fills the rank text and its Score fills the
 * second value.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// CUGUILeaderboardItem.
/// </summary>
public class CUGUILeaderboardItem : MonoBehaviour
{
    
    #region Attribute
    /// <summary>
    /// Cached by Init; mInfoValue and mInfoValue2 are the child objects named Text under the Info_1
    /// and Info_2 labels.
    /// </summary>
    private Text mRank;
    private Text mName;
    private Text mInfo;
    private Text mInfoValue;
    private Text mInfo2;
    private Text mInfoValue2;
    private Image mAvatar;
    #endregion

    #region Core
    /// <summary>
    /// Each lookup runs only while its field is null, so calls on a reused row do no searching
    /// after the first. The avatar image is a child named Avatar inside another child named Avatar.
    /// </summary>
    public void Init()
    {
        if (this.mAvatar == null)
            this.mAvatar = CGameUtility.FindObjectChild(CGameUtility.FindObjectChild(this.gameObject, "Avatar"), "Avatar").GetComponent<Image>();

        if (this.mRank == null)
            this.mRank = CGameUtility.FindObjectChild(this.gameObject, "Rank").GetComponent<Text>();

        if (this.mName == null)
            this.mName = CGameUtility.FindObjectChild(CGameUtility.FindObjectChild(this.gameObject, "NameBox"), "Name").GetComponent<Text>();

        // A label and its value are found again together, because the value is searched for under
        // the label's object.
        if (this.mInfo == null || this.mInfoValue == null)
        {
            this.mInfo = CGameUtility.FindObject(this.gameObject, "Info_1").GetComponent<Text>();
            this.mInfoValue = CGameUtility.FindObject(this.mInfo.gameObject, "Text").GetComponent<Text>();
        }

        if (this.mInfo2 == null || this.mInfoValue2 == null)
        {
            this.mInfo2 = CGameUtility.FindObject(this.gameObject, "Info_2").GetComponent<Text>();
            this.mInfoValue2 = CGameUtility.FindObject(this.mInfo2.gameObject, "Text").GetComponent<Text>();
        }
    }

    #endregion

    #region Method
    /// <summary>
    /// Rank and score come from the record; avatar, name and guild name come from the vcard.
    /// </summary>
    public void LoadAccountLevel(JLeaderboard.Record record, JUserVCard user)
    {
        this.mAvatar.sprite = user.AvatarInfo.Image;
        this.mRank.text = record.Rank.ToString();
        this.mName.text = user.Name;
        this.mInfo.text = CLanguageManager.LoadKey("_lb_txtGuild");
        this.mInfoValue.text = user.GuildName;

	    this.mInfo2.text = CLanguageManager.LoadKey("_lb_txtLevel");
        this.mInfoValue2.text = record.Score.ToString();
    }

    /// <summary>
    /// The own row passes the profile name through CGameUtility.ConvertName and takes the guild
    /// name from the profile's guild.
    /// </summary>
    public void LoadMyAccountLevel(JLeaderboard.Record record)
    {
        this.mAvatar.sprite = JUserProfile.Instance.AvatarInfo.Image;
        this.mRank.text = record.Rank.ToString();
        this.mName.text = CGameUtility.ConvertName(JUserProfile.Instance.Name);
        this.mInfo.text = CLanguageManager.LoadKey("_lb_txtGuild");
        this.mInfoValue.text = JUserProfile.Instance.Guild.Name;
        
		this.mInfo2.text = CLanguageManager.LoadKey("_lb_txtLevel");
        this.mInfoValue2.text = record.Score.ToString();
    }
    public void LoadGuild(JLeaderboard.Record record, JGuildVCard guild)
    {
        this.mAvatar.sprite = guild.AvatarInfo.Image;
        this.mRank.text = record.Rank.ToString();
        this.mName.text = guild.Name;
        this.mInfo.text = CLanguageManager.LoadKey("_lb_txtMember");
        this.mInfoValue.text = guild.Member.ToString();
        this.mInfo2.text = CLanguageManager.LoadKey("_lb_txtGuildPoint");
        this.mInfoValue2.text = record.Score.ToString();
    }

    /// <summary>
    /// The member count comes from the profile guild's CountMember, while rows for other guilds use
    /// the vcard's Member.
    /// </summary>
    public void LoadMyGuild(JLeaderboard.Record record)
    {
        this.mAvatar.sprite = JUserProfile.Instance.Guild.AvatarInfo.Image;
        this.mRank.text = record.Rank.ToString();
        this.mName.text = JUserProfile.Instance.Guild.Name;
        this.mInfo.text = CLanguageManager.LoadKey("_lb_txtMember");
		this.mInfoValue.text = JUserProfile.Instance.Guild.CountMember.ToString();
		this.mInfo2.text = CLanguageManager.LoadKey("_lb_txtGuildPoint");
        this.mInfoValue2.text = record.Score.ToString();
    }

    /// <summary>
    /// Differs from LoadGuild only in the score label key.
    /// </summary>
    public void LoadGuildWar(JLeaderboard.Record record, JGuildVCard guild)
    {
        this.mAvatar.sprite = guild.AvatarInfo.Image;
        this.mRank.text = record.Rank.ToString();
        this.mName.text = guild.Name;
        this.mInfo.text = CLanguageManager.LoadKey("_lb_txtMember");
        this.mInfoValue.text = guild.Member.ToString();
        this.mInfo2.text = CLanguageManager.LoadKey("_lb_txtGWPoint");
        this.mInfoValue2.text = record.Score.ToString();
    }

    /// <summary>
    /// Differs from LoadMyGuild only in the score label key.
    /// </summary>
    public void LoadMyGuildWar(JLeaderboard.Record record)
    {
        this.mAvatar.sprite = JUserProfile.Instance.Guild.AvatarInfo.Image;
        this.mRank.text = record.Rank.ToString();
        this.mName.text = JUserProfile.Instance.Guild.Name;
        this.mInfo.text = CLanguageManager.LoadKey("_lb_txtMember");
        this.mInfoValue.text = JUserProfile.Instance.Guild.CountMember.ToString();
        this.mInfo2.text = CLanguageManager.LoadKey("_lb_txtGWPoint");
        this.mInfoValue2.text = record.Score.ToString();
    }
    #endregion
}
