/*
 * Builds one row of the assault history list, summarising a record from the local player's side.
 * Init finds the child widgets and makes sure the root carries a CUGUIButton. SetData decides
 * whether the player was the attacker by comparing the profile name with the record's attacker
 * name. It then shows win or lose, the rank change and the opponent's name, level and battle time.
 * Tapping the row opens the history popup with the record and that attacker flag.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class CUGUIAssaultHistoryItem : MonoBehaviour
{
	private JAssaultHistoryInfo mInfo;

	private CUGUIButton mClose;

	private GameObject mWin;

	private GameObject mLose;

	private GameObject mRankUp;

	private GameObject mRankDown;

	private Text mRankOffset;

	private Text mName;

	private Text mLevel;

	private Text mTime;

	private bool mIsAttack;

	public JAssaultHistoryInfo Info
	{
		get
		{
			return mInfo;
		}
	}

	private void OnButtonDetail(PointerEventData arg0)
	{
		if (mInfo != null)
		{
			CAssaultHistoryPopup tPopup = (CUGUIManager.Instance.ShowPopup("AssaultHistoryPopup", string.Empty) as CAssaultHistoryPopup);
			tPopup.SetData(mInfo, mIsAttack);
        }
	}

	public void Init()
	{
		// The row's own button is used, and one is added if absent, so the whole row is clickable.
		mClose = gameObject.GetComponent<CUGUIButton>();
		if (mClose == null)
		{
			mClose = gameObject.AddComponent<CUGUIButton>();
		}
		mWin = CGameUtility.FindObjectChild(gameObject, "Win");
		mLose = CGameUtility.FindObjectChild(gameObject, "Lose");
		mRankUp = CGameUtility.FindObjectChild(gameObject, "RankUp");
		mRankDown = CGameUtility.FindObjectChild(gameObject, "RankDown");
		mRankOffset = CGameUtility.FindObjectChild(gameObject, "RankOffset").GetComponent<Text>();

		GameObject tInfo = CGameUtility.FindObjectChild(gameObject, "Info");
		mName = CGameUtility.FindObjectChild(tInfo, "Name").GetComponent<Text>();
		mLevel = CGameUtility.FindObjectChild(tInfo, "Level").GetComponent<Text>();
		mTime = CGameUtility.FindObjectChild(tInfo, "Time").GetComponent<Text>();
	}

	public void SetData(JAssaultHistoryInfo info)
	{
		mInfo = info;
		// A null record leaves the widgets and the earlier listener as they were; OnButtonDetail
		// then does nothing because mInfo is null.
		if (mInfo != null)
		{
			// The listener is rebound on each call so the row holds exactly one.
			mClose.OnButtonClick.RemoveAllListeners();
			mClose.OnButtonClick.AddListener(OnButtonDetail);

			// The offset is LoserNewRank - WinnerNewRank; for example, loser 40 and winner 25 show
			// "15". It appears only with the up arrow (player attacked and won) or the down arrow
			// (player defended and lost).
			int tRankOffset = mInfo.LoserNewRank - mInfo.WinnerNewRank;
			// Any profile name that differs from the attacker's name is treated as the defender
			// view.
			if (JUserProfile.Instance.Name == mInfo.Attacker.Name)
			{
				if (mInfo.Status == "win")
				{
					mWin.SetActive(true);
					mLose.SetActive(false);
					mRankUp.SetActive(true);
					mRankDown.SetActive(false);
					mRankOffset.text = tRankOffset.ToString();
				}
				else
				{
					mWin.SetActive(false);
					mLose.SetActive(true);
					mRankUp.SetActive(false);
					mRankDown.SetActive(false);
					mRankOffset.text = string.Empty;
				}
				// A name containing ':' shows the text between the first and second colon, so
				// "s1:Hero" shows "Hero".
				mName.text = (mInfo.Defender.Name.Contains(":") ? mInfo.Defender.Name.Split(':')[1] : mInfo.Defender.Name);
				mLevel.text = mInfo.Defender.AccountLevel.ToString();
				mIsAttack = true;
			}
			else
			{
				if (mInfo.Status == "win")
				{
					mWin.SetActive(true);
					mLose.SetActive(false);
					mRankUp.SetActive(false);
					mRankDown.SetActive(false);
					mRankOffset.text = string.Empty;
				}
				else
				{
					mWin.SetActive(false);
					mLose.SetActive(true);
					mRankUp.SetActive(false);
					mRankDown.SetActive(true);
					mRankOffset.text = tRankOffset.ToString();
				}
				mName.text = (mInfo.Attacker.Name.Contains(":") ? mInfo.Attacker.Name.Split(':')[1] : mInfo.Attacker.Name);
				mLevel.text = mInfo.Attacker.AccountLevel.ToString();
                mIsAttack = false;
            }
            // The time string is parsed with the current culture and shown in the default format;
            // a string that can't be parsed throws.
            mTime.text = System.DateTime.Parse(mInfo.Time).ToString();
		}
	}
}
