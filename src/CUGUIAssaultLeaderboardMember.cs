/*
 * Shows one leaderboard row. Init caches the child widgets once. SetData fills rank, name and
 * avatar frame, and colours the background by whether the rank falls in the league's promotion
 * band, its relegation band or neither, alternating shades by row index. Without an entry or
 * league info it shows a dotted placeholder. SetMine toggles a highlight particle, creating it on
 * first use.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class CUGUIAssaultLeaderboardMember : MonoBehaviour
{
	private JArenaLeaderboard.LeaderboardEntry mData;

	private GameObject mMyEffect;

	private Text mRank;

	private Text mName;

	private Image mAvatar;

	private Image mBGName;

	private Image mBG;

	public JArenaLeaderboard.LeaderboardEntry Data
	{
		get
		{
			return mData;
		}
	}

	public void Init()
	{
		if (mRank == null)
		{
			mRank = CGameUtility.FindObjectChild(gameObject, "Rank").GetComponent<Text>();
		}
		if (mName == null)
		{
			GameObject tName = CGameUtility.FindObjectChild(gameObject, "Name");
			mBGName = CGameUtility.FindObjectChild(tName, "ImgBG").GetComponent<Image>();
			mName = CGameUtility.FindObjectChild(tName, "Text").GetComponent<Text>();
		}
		if (mAvatar == null)
		{
			GameObject tAvatar = CGameUtility.FindObjectChild(gameObject, "Avatar");
			mAvatar = CGameUtility.FindObjectChild(tAvatar, "Image").GetComponent<Image>();
		}
		if (mBG == null)
		{
			mBG = CGameUtility.FindObjectChild(gameObject, "ImgBG").GetComponent<Image>();
		}
	}

	public void SetData(JArenaLeaderboard.LeaderboardEntry data, int index)
	{
		mData = data;
		// League info is required as well as the entry because the band limits come from it.
		if (mData != null && JUserProfile.Instance.Assault.LeagueInfo != null)
		{
			mRank.text = mData.Rank.ToString();
			mAvatar.transform.parent.gameObject.SetActive(true);
			mBGName.gameObject.SetActive(true);
			mName.text = CGameUtility.ConvertName(mData.MemberData);
			// index % 2 picks one of two shades so adjacent rows alternate.
			int tColorIndex = index % 2;
			Color tBGColor = Color.white;
			// TopEntry is checked first. Ranks above MaxEntry - BotEntry get the rank-down colour,
			// so with MaxEntry 50 and BotEntry 10, ranks 41 to 50 are shown as relegated.
			if (mData.Rank <= JUserProfile.Instance.Assault.LeagueInfo.TopEntry)
			{
				tBGColor = CDataManager.Instance.GeneralInfo.Assault.ColorRankUp[tColorIndex];
			}
			else if (mData.Rank > JUserProfile.Instance.Assault.LeagueInfo.MaxEntry - JUserProfile.Instance.Assault.LeagueInfo.BotEntry)
			{
				tBGColor = CDataManager.Instance.GeneralInfo.Assault.ColorRankDown[tColorIndex];
			}
			else
			{
				tBGColor = CDataManager.Instance.GeneralInfo.Assault.ColorRankStay[tColorIndex];
			}
			mBG.color = tBGColor;
		}
		else
		{
			mRank.text = string.Empty;
			mAvatar.transform.parent.gameObject.SetActive(false);
			mBGName.gameObject.SetActive(false);
			mName.text = "..........";
			mBG.color = Color.black;
		}
	}

	public void SetMine(bool isMine)
	{
		if (isMine)
		{
			// On first use the "Particle" child is found and a pooled particle is parented under
			// it; later calls only toggle that child.
			if (mMyEffect == null)
			{
				mMyEffect = CGameUtility.FindObjectChild(gameObject, "Particle");

				GameObject tMyEff = CPoolerManager.Instance.UseParticle(mBG.transform, "313", 0);
				tMyEff.transform.SetParent(mMyEffect.transform, false);
			}
			if (mMyEffect != null)
			{
				mMyEffect.SetActive(true);
			}
		}
		else
		{
			if (mMyEffect != null)
			{
				mMyEffect.SetActive(false);
			}
		}
	}
}
