/*
 * Draws one enemy member row in the guild war list. Init caches the child UI pieces, and only the
 * ones still null, so it must run before SetData or Refresh. SetData stores the member and vcard
 * and at once updates which stars are visible and the attack status. Refresh fills in the name and
 * avatar and colours the stars. BG and Fight can be read or replaced by the owner, and Init leaves
 * any button that was assigned that way.
 */
using UnityEngine;
using UnityEngine.UI;
using JClientV2;

public class CUGUIGuildWarEnemyMember : MonoBehaviour
{
	private JGuildWar.EnemyMemberInfo mMemberData;
	private JUserVCard mVCardData;
	
	private Text mName;
	private Text mCantAttack;
	private Text mCost;
	private Image mCurrency;
	private Image mAvatar;
	private Image[] mStars;
	private Image[] mStars2;
	
	private CUGUIButton mBG;
	private CUGUIButton mFight;
	
	public JGuildWar.EnemyMemberInfo MemberData
	{ get{ return mMemberData; } }
	
	public JUserVCard VCardData
	{ get{ return mVCardData; } }
	
	public CUGUIButton BG
	{
		set{ mBG = value; }
		get{ return mBG; }
	}
	
	public CUGUIButton Fight
	{
		set{ mFight = value; }
		get{ return mFight; }
	}
	
	public void Init()
	{
		if(mName==null) mName = CGameUtility.FindObjectChild(this.gameObject, "Name").GetComponent<Text>();
		
		GameObject obj;
		if(mAvatar==null)
		{
			obj = CGameUtility.FindObjectChild(this.gameObject, "Avatar");
			mAvatar = CGameUtility.FindObjectChild(obj, "Avatar").GetComponent<Image>();
		}
		
		if(mStars==null)
		{
			obj = CGameUtility.FindObjectChild(this.gameObject, "Stars_1");
			// The array is sized to the child count of "Stars_1", so the number of star slots
			// comes from the prefab. Three children give three images, and each child must carry
			// an Image component.
			mStars = new Image[obj.transform.childCount];
			for(int i=0;i<mStars.Length;i++)
				mStars[i] = obj.transform.GetChild(i).GetComponent<Image>();
		}
		
		if(mStars2==null)
		{
			obj = CGameUtility.FindObjectChild(this.gameObject, "Stars_2");
			mStars2 = new Image[obj.transform.childCount];
			for(int i=0;i<mStars2.Length;i++)
				mStars2[i] = obj.transform.GetChild(i).GetComponent<Image>();
		}
		
		if(mBG==null) mBG = CGameUtility.FindObjectChild(gameObject, "BG").GetComponent<CUGUIButton>();
		if(mCantAttack==null) mCantAttack = CGameUtility.FindObjectChild(this.gameObject, "Status").GetComponent<Text>();
		if(mFight==null) mFight = CGameUtility.FindObjectChild(this.gameObject, "Fight").GetComponent<CUGUIButton>();
		
		// If either piece is missing, both are fetched again, and the currency icon is the "Icon"
		// child of the Cost object.
		if(mCost==null || mCurrency==null)
		{
			mCost = CGameUtility.FindObjectChild(this.gameObject, "Cost").GetComponent<Text>();
			mCurrency = CGameUtility.FindObjectChild(mCost.gameObject, "Icon").GetComponent<Image>();
		}
	}
	
	public void SetData(JGuildWar.EnemyMemberInfo member, JUserVCard vcard)
	{
		mMemberData = member;
		mVCardData = vcard;
		
		_LoadTotalStar();
		_LoadStatus();
	}
	
	public void Refresh()
	{
		if(mVCardData!=null && mMemberData!=null)
		{
			mName.text = mVCardData.Name;
			mAvatar.sprite = mVCardData.AvatarInfo.Image;
			_LoadCurrentStar();
		}
	}
	
	private void _LoadTotalStar()
	{
		if(mMemberData != null)
		{
			for(int i=0;i<mStars.Length;i++)
			{
				// Star i is shown when i < Star. For example, Star = 2 with three images shows the
				// first two and hides the third.
				mStars[i].gameObject.SetActive(i<mMemberData.Star);
			}
			
			for(int i=0;i<mStars2.Length;i++)
			{
				mStars2[i].gameObject.SetActive(i<mMemberData.Star);
			}
		}
	}
	
	private void _LoadCurrentStar()
	{
		if(mMemberData != null)
		{
			for(int i=0;i<mStars.Length;i++)
			{
				// Each Stars_1 image gets the same colour: white once any star is earned,
				// otherwise black. For example, CurrentStar 1 of TotalStar 3 makes Stars_1 white
				// and Stars_2 black, and 3 of 3 makes both rows white.
				mStars[i].color = mMemberData.CurrentStar > 0 ? Color.white : Color.black;
			}
			
			for(int i=0;i<mStars2.Length;i++)
			{
				mStars2[i].color = mMemberData.CurrentStar == mMemberData.TotalStar ? Color.white : Color.black;
			}
		}
	}
	
	private void _LoadStatus()
	{
		if(mMemberData!=null)
		{
			bool enough = true;
			// Only an "idle" member can be attacked. Any other status hides the cost and the Fight
			// button and shows the fighting text.
			if(mMemberData.Status == "idle")
			{	
				// When CheckWinner matches the local account, the row shows the defeated text and
				// offers no attack.
				if(mMemberData.CheckWinner(JAccount.Instance.AccountID))
				{
					mCantAttack.gameObject.SetActive(true);
					mCost.gameObject.SetActive(false);
					mFight.gameObject.SetActive(false);
					mCantAttack.text = CLanguageManager.LoadKey("_g_txtGWDefeated");
				}
				else
				{
					// A null MyInfo also takes the ticket branch, so the row shows a cost of 1,
					// but the check below still disables Fight in that case.
					if(JUserProfile.Instance.GuildWar.MyInfo==null || JUserProfile.Instance.GuildWar.MyInfo.Ticket>0)
					{
						mCantAttack.gameObject.SetActive(false);
						mCost.gameObject.SetActive(true);
						mFight.gameObject.SetActive(true);
						mCost.text = "1";
						mCurrency.sprite = CUGUIAssetManager.LoadAvatar(CDataManager.Instance.GeneralInfo.Avatar.Map("GuildAttack"));
					}
					else
					{
						mCantAttack.gameObject.SetActive(false);
						mCost.gameObject.SetActive(true);
						mFight.gameObject.SetActive(true);
						// The diamond price is looked up for the next purchase, Buy + 1. For
						// example, with Buy = 0 it asks for the price of the first extra attack.
						int diamond = CDataManager.Instance.GuildInfo.War.GetDiamondForExtraAttack(JUserProfile.Instance.GuildWar.MyInfo.Buy+1);
						mCost.text = diamond.ToString();
						mCurrency.sprite = CUGUIAssetManager.LoadAvatar("ava_Diamond");
						// Only this branch can make enough false. The ticket branch never checks
						// the diamond balance.
						enough = JUserProfile.Instance.Diamond >= diamond;
					}
					// Fight is enabled only when the attack is affordable and MyInfo exists.
					// Otherwise it is disabled and greyed out.
					if(enough && JUserProfile.Instance.GuildWar.MyInfo != null)
					{
						mFight.SetEnable(true);
						mFight.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_yellow_a"));
					}
					else
					{
						mFight.SetEnable(false);
						mFight.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_grey_a"));
					}
				}
			}
			else
			{
				mCantAttack.gameObject.SetActive(true);
				mCost.gameObject.SetActive(false);
				mFight.gameObject.SetActive(false);
				mCantAttack.text = CLanguageManager.LoadKey("_g_txtGWFighting");
			}
		}
	}
}
