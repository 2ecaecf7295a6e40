/*
 * Draws one guild war history row from the local guild's point of view. Init caches the texts, the
 * avatar, the Attack and Defense markers and the BG button, fetching only those still null.
 * SetData only stores the record. Refresh decides whether the local guild attacked or defended,
 * shows the opponent's name, the star result and the attacker's points, and hides the row when
 * there is no record or the guild took no part.
 */
using UnityEngine;
using UnityEngine.UI;
using JClientV2;

public class CUGUIGuildWarHistory : MonoBehaviour
{
	private JGuildWar.HistoryInfo mData;
	
	private GameObject mAttack;
	private GameObject mDefense;
	
	private Text mName;
	private Text mStar;
	private Text mPoint;
	private Image mAvatar;
	
	private CUGUIButton mBG;
	
	public JGuildWar.HistoryInfo Data
	{ get{ return mData; } }
	
	public CUGUIButton BG
	{
		set{ mBG = value; }
		get{ return mBG; }
	}
	
	public void Init()
	{
		if(mAvatar==null)
		{
			var avatar = CGameUtility.FindObjectChild(gameObject, "Avatar");
			mAvatar = CGameUtility.FindObjectChild(avatar, "Avatar").GetComponent<Image>();
		}
		
		if(mName==null) mName = CGameUtility.FindObjectChild(this.gameObject, "Name").GetComponent<Text>();
		if(mStar==null) mStar = CGameUtility.FindObject(this.gameObject, "Star").GetComponent<Text>();
		if(mPoint==null) mPoint = CGameUtility.FindObject(this.gameObject, "Point").GetComponent<Text>();
		
		// If either marker is missing, both are looked up again.
		if(mAttack==null || mDefense==null)
		{
			mAttack = CGameUtility.FindObject(this.gameObject, "Attack");
			mDefense = CGameUtility.FindObject(this.gameObject, "Defense");
		}
		
		if(mBG==null) mBG = CGameUtility.FindObjectChild(gameObject, "BG").GetComponent<CUGUIButton>();
	}
	
	public void SetData(JGuildWar.HistoryInfo data)
	{
		mData = data;
	}
	
	public void Refresh()
	{
		if(mData!=null)
		{
			// The local guild attacked, so the defender is shown as the opponent, with stars such
			// as "2/3" built from CurrentStar and TotalStar.
			if(mData.AttackerID == JUserProfile.Instance.Guild._ID)
			{
				mAttack.SetActive(true);
				mDefense.SetActive(false);
				mName.text = mData.DefenderName;
				mStar.text = CLanguageManager.LoadKey("_g_txtGWGain") + " " + mData.CurrentStar + "/" + mData.TotalStar;
				// Positive points get a " +" prefix, and zero or negative points get only a space.
				// For example, 5 gives " +5" and -3 gives " -3".
				mPoint.text = CLanguageManager.LoadKey("_g_txtGWRankPoint") + (mData.AttackerPoint > 0 ? " +": " ") + mData.AttackerPoint;
				this.gameObject.SetActive(true);
			}
			else if(mData.DefenderID == JUserProfile.Instance.Guild._ID)
			{
				mAttack.SetActive(false);
				mDefense.SetActive(true);
				mName.text = mData.AttackerName;
				mStar.text = CLanguageManager.LoadKey("_g_txtGWProtect") + " " + mData.CurrentStar + "/" + mData.TotalStar;
				// In the defender view the row still shows AttackerPoint, labelled as the
				// attacker's rank points.
				mPoint.text = CLanguageManager.LoadKey("_g_txtGWAttackerRankPoint") + (mData.AttackerPoint > 0 ? " +": " ") + mData.AttackerPoint;
				this.gameObject.SetActive(true);
			}
			else
			{
				// A record where neither ID matches the local guild is hidden.
				this.gameObject.SetActive(false);
			}
		}
		else
		{
			this.gameObject.SetActive(false);
		}
	}
}
