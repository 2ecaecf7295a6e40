/*
 * Binds one guild record to a list row. Init looks up the row's avatar, text fields and apply
 * button among the row's children, and fills in only those not already found. SetInfo stores the
 * record, and Refresh copies it onto those widgets. Init must run before Refresh, and Refresh does
 * nothing until a record has been set.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUGUIGuildItem : MonoBehaviour 
{
	private JGuild mInfo;

	private Image mAvatar;
	private Text mName;
	private Text mMember;
	private Text mGuildPoint;
	private Text mRequiredLevel;
	private Text mRequiredLevelFail;
	private CUGUIButton mApply;

	public JGuild Info {get{return mInfo;}}
	public CUGUIButton Button {get{return mApply;}set{mApply = value;}}

	public void Init()
	{
		if(mAvatar == null)
		{
			// The avatar Image sits on a child named "Avatar" that is nested inside another child
			// with the same name, so the lookup is done twice.
			mAvatar = CGameUtility.FindObjectChild(CGameUtility.FindObjectChild(gameObject, "Avatar"), "Avatar").GetComponent<Image>();
		}

		if(mName == null)
		{
			mName = CGameUtility.FindObjectChild(gameObject, "Name").GetComponent<Text>();
		}

		if(mMember == null)
		{
			mMember = CGameUtility.FindObjectChild(gameObject, "Member").GetComponent<Text>();
		}

		if(mGuildPoint == null)
		{
			mGuildPoint = CGameUtility.FindObjectChild(gameObject, "GuildPoint").GetComponent<Text>();
		}

		// Both level labels are looked up again whenever either one is missing, because Refresh
		// always switches one on and the other off.
		if(mRequiredLevel == null || mRequiredLevelFail == null)
		{
			mRequiredLevel = CGameUtility.FindObjectChild(gameObject, "RequiredLevel").GetComponent<Text>();
			mRequiredLevelFail = CGameUtility.FindObjectChild(gameObject, "RequiredLevel_Fail").GetComponent<Text>();
		}

		if(mApply == null)
		{
			mApply = CGameUtility.FindObjectChild(gameObject, "Apply").GetComponent<CUGUIButton>();
		}
	}

	public void SetInfo(JGuild info)
	{
		mInfo = info;
	}

	public void Refresh()
	{
		if(mInfo != null)
		{
			mAvatar.sprite = mInfo.AvatarInfo.Image;
			mName.text = mInfo.Name;
			// The member count is shown against the maximum held in the shared guild data. For
			// example, 12 members and a maximum of 30 give ": 12/30" after the localized label.
			mMember.text = CLanguageManager.LoadKey("_g_txtMember") + ": " + mInfo.CountMember + "/" + CDataManager.Instance.GuildInfo.Base.MaxMember;
			mGuildPoint.text = CLanguageManager.LoadKey("_g_txtGuildPoint") + ": " + mInfo.GuildPoint;

			// The player meets the requirement when their level is at least the guild's. Both
			// labels get the same formatted text, and only the one that matches the result is
			// active.
			if(JUserProfile.Instance.Level >= mInfo.RequiredLevel)
			{
				mRequiredLevel.text = string.Format(CLanguageManager.LoadKey("_main_txtRequiredAccLv"), mInfo.RequiredLevel);
				mRequiredLevel.gameObject.SetActive(true);
				mRequiredLevelFail.gameObject.SetActive(false);
			}
			else
			{
				mRequiredLevelFail.text = string.Format(CLanguageManager.LoadKey("_main_txtRequiredAccLv"), mInfo.RequiredLevel);
				mRequiredLevel.gameObject.SetActive(false);
				mRequiredLevelFail.gameObject.SetActive(true);
			}
		}
	}
}
