/*
 * Draws one member row of the player's own guild in the guild war, with name, avatar, current
 * stars and attack count. Init caches the pieces, fetching only those still null. SetData only
 * stores the member and vcard, and Refresh writes them to the UI once both are set.
 */
using UnityEngine;
using UnityEngine.UI;
using JClientV2;

public class CUGUIGuildWarMyMember : MonoBehaviour
{
	private JGuildWar.MyMemberInfo mMemberData;
	private JUserVCard mVCardData;
	
	private Text mName;
	private Text mStar;
	private Text mTurn;
	private Image mAvatar;
	
	private CUGUIButton mBG;
	
	public JGuildWar.MyMemberInfo MemberData
	{ get{ return mMemberData; } }
	
	public JUserVCard VCardData
	{ get{ return mVCardData; } }
	
	public CUGUIButton BG
	{
		set{ mBG = value; }
		get{ return mBG; }
	}
	
	public void Init()
	{
		GameObject obj;
		if(mAvatar==null)
		{
			obj = CGameUtility.FindObjectChild(this.gameObject, "Avatar");
			mAvatar = CGameUtility.FindObjectChild(obj, "Avatar").GetComponent<Image>();
		}
		
		if(mName==null) mName = CGameUtility.FindObjectChild(this.gameObject, "Name").GetComponent<Text>();
		
		if(mStar==null)
		{
			obj = CGameUtility.FindObjectChild(this.gameObject, "Star");
			// The text sits in a "Value" object found under "Star". The same pattern is used for
			// "Turn" below.
			mStar = CGameUtility.FindObject(obj, "Value").GetComponent<Text>();
		}
		
		if(mTurn==null)
		{
			obj = CGameUtility.FindObjectChild(this.gameObject, "Turn");
			mTurn = CGameUtility.FindObject(obj, "Value").GetComponent<Text>();
		}
		
		if(mBG==null) mBG = CGameUtility.FindObjectChild(gameObject, "BG").GetComponent<CUGUIButton>();
	}
	
	public void SetData(JGuildWar.MyMemberInfo member, JUserVCard vcard)
	{
		mMemberData = member;
		mVCardData = vcard;
	}
	
	public void Refresh()
	{
		if(mVCardData!=null && mMemberData!=null)
		{
			mName.text = mVCardData.Name;
			mAvatar.sprite = mVCardData.AvatarInfo.Image;
			mStar.text = mMemberData.CurrentStar.ToString();
			// With purchases, the text is (FreeAttack + Buy) over FreeAttack, so FreeAttack 3 and
			// Buy 2 give "5/3". Without purchases it is (FreeAttack - Ticket) over FreeAttack, so
			// Ticket 1 gives "2/3".
			if(mMemberData.Buy>0) mTurn.text = (CDataManager.Instance.GuildInfo.War.FreeAttack + mMemberData.Buy) + "/" + CDataManager.Instance.GuildInfo.War.FreeAttack;
			else mTurn.text = (CDataManager.Instance.GuildInfo.War.FreeAttack - mMemberData.Ticket) + "/" + CDataManager.Instance.GuildInfo.War.FreeAttack;
		}
	}
}
