/*
 * Shows one row of the league reward table: a rank range, the league that range leads to, and the
 * gold, AGold and diamond reward. Init caches the widgets. SetData checks only `from` against the
 * league's top and bottom bands. The top band moves the shown league ID up by one and the bottom
 * band moves it down by one, each with its own colours. It then shows the target league's name and
 * image and the reward for `from`.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CUGUIAssaultLeagueReward : MonoBehaviour
{
	private Text mRank;

	private Text mLeague;

	private Text mGold;

	private Text mAGold;

	private Text mDiamond;

	private Image mLeagueImage;

	private Image mLine;

	private Image mBG;

	public void Init()
	{
		if (mRank == null)
		{
			mRank = CGameUtility.FindObjectChild(gameObject, "Rank").GetComponent<Text>();
		}
		if (mLine == null)
		{
			mLine = CGameUtility.FindObjectChild(gameObject, "Line").GetComponent<Image>();
		}
		if (mLeague == null || mLeagueImage == null)
		{
			GameObject tLeague = CGameUtility.FindObject(gameObject, "League");
			mLeague = CGameUtility.FindObjectChild(tLeague, "Value").GetComponent<Text>();
			mLeagueImage = CGameUtility.FindObjectChild(tLeague, "Image").GetComponent<Image>();
		}
		if (mGold == null || mAGold == null || mDiamond == null)
		{
			GameObject tReward = CGameUtility.FindObject(gameObject, "Gold");
			mGold = CGameUtility.FindObjectChild(tReward, "Value").GetComponent<Text>();

			tReward = CGameUtility.FindObject(gameObject, "AGold");
			mAGold = CGameUtility.FindObjectChild(tReward, "Value").GetComponent<Text>();

			tReward = CGameUtility.FindObject(gameObject, "Diamond");
			mDiamond = CGameUtility.FindObjectChild(tReward, "Value").GetComponent<Text>();
		}
		if (mBG == null)
		{
			mBG = CGameUtility.FindObject(gameObject, "ImgBG").GetComponent<Image>();
		}
	}

	public void SetData(JAssaultLeagueInfo leagueInfo, int from, int to, int index)
	{
		if (leagueInfo != null)
		{
			int tCurrentLeagueID = leagueInfo._ID;
			// index % 2 selects the alternating shade; the stay colours are the default.
			int tColor = index % 2;
			Color tBG = CDataManager.Instance.GeneralInfo.Assault.ColorRankStay[tColor];
			Color tLine = CDataManager.Instance.GeneralInfo.Assault.ColorRankStayLine;
			if (from <= leagueInfo.TopEntry)
			{
				// A league whose ID is not below the league count is not promoted and keeps the
				// stay colours.
				if (leagueInfo._ID < CDataManager.Instance.ListAssaultLeagueInfo.Count)
				{
					tCurrentLeagueID++; // Up
					tBG = CDataManager.Instance.GeneralInfo.Assault.ColorRankUp[tColor];
					tLine = CDataManager.Instance.GeneralInfo.Assault.ColorRankUpLine;
				}
			}
			else if (from > leagueInfo.MaxEntry - leagueInfo.BotEntry)
			{
				// League ID 1 is not demoted and keeps the stay colours.
				if (leagueInfo._ID > 1)
				{
					tCurrentLeagueID--; // Down
					tBG = CDataManager.Instance.GeneralInfo.Assault.ColorRankDown[tColor];
					tLine = CDataManager.Instance.GeneralInfo.Assault.ColorRankDownLine;
				}
			}
			mBG.color = tBG;
			mLine.color = tLine;

			// If the target league isn't found, the colours are already applied but the texts keep
			// their earlier values.
			JAssaultLeagueInfo tInfo = CDataManager.Instance.GetAssaultLeagueInfo(tCurrentLeagueID);
			if (tInfo != null)
			{
				// Equal bounds show one number such as "3"; otherwise it reads like "4-10".
				mRank.text = (from == to ? from.ToString() : from + "-" + to);
				mLeague.text = CLanguageManager.LoadKey(tInfo.Name);
				// The sprite name is built from the target ID, so ID 3 loads "ava_League3".
				mLeagueImage.sprite = CUGUIAssetManager.LoadAvatar("ava_League" + tCurrentLeagueID);

				// The reward comes from the current league's reward info for rank `from`, not from
				// the target league's; with no reward found, the old reward texts stay.
				JAssaultLeagueRewardInfo.RankReward tReward = leagueInfo.RewardInfo.GetReward(from);
				if (tReward != null)
				{
					mGold.text = leagueInfo.RewardInfo.GetReward(from).Gold.ToString();
					mAGold.text = leagueInfo.RewardInfo.GetReward(from).AGold.ToString();
					mDiamond.text = leagueInfo.RewardInfo.GetReward(from).Diamond.ToString();
				}
			}
		}
	}
}
