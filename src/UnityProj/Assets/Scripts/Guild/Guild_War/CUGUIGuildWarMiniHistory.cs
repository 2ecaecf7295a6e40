/*
 * Draws a small row with a member's name, avatar and star text. Init caches these pieces, fetching
 * only those still null, and must run before either SetData overload. Each overload shows the row
 * when its inputs are present and hides it otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using JClientV2;

public class CUGUIGuildWarMiniHistory : MonoBehaviour
{
	private Text mName;
	private Text mStar;
	
	private Image mAvatar;
	
	public void Init()
	{
		if(mAvatar==null)
		{
			var avatar = CGameUtility.FindObjectChild(gameObject, "Avatar");
			mAvatar = CGameUtility.FindObjectChild(avatar, "Avatar").GetComponent<Image>();
		}
		
		if(mName==null) mName = CGameUtility.FindObjectChild(this.gameObject, "Name").GetComponent<Text>();
		if(mStar==null) mStar = CGameUtility.FindObject(this.gameObject, "Star").GetComponent<Text>();
	}
	
	public void SetData(JGuildWar.MemberAchivement achivement, JUserVCard vcard)
	{
		// Both the achievement and the vcard are needed. The star text is the achievement's
		// string, shown as it is.
		if(achivement!=null && vcard!=null)
		{
			this.gameObject.SetActive(true);
			mName.text = vcard.Name;
			mAvatar.sprite = vcard.AvatarInfo.Image;
			mStar.text = achivement.Achivement;
		}
		else
		{
			this.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// This overload only needs the vcard, and it shows the integer as the star text.
	/// </summary>
	public void SetData(int star, JUserVCard vcard)
	{
		if(vcard != null)
		{
			this.gameObject.SetActive(true);
			mName.text = vcard.Name;
			mAvatar.sprite = vcard.AvatarInfo.Image;
			mStar.text = star.ToString();
		}
		else
		{
			this.gameObject.SetActive(false);
		}
	}
}
