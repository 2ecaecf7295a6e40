/*
 * Shows one battle from an assault history record: node label, win or lose marker, attacker,
 * defender and assistant buttons, and a replay button. Init builds the pooled buttons: 5
 * attackers, 7 defenders and 4 assistants, each placed into a child of its named container. It
 * also wires the replay button, and repeated calls skip parts already built. SetData picks a
 * battle by index, clears every button, then fills each side from its status list. It looks
 * characters up in the record's attacker or defender roster and stores the replay file name.
 * OnReplayClick downloads and plays that file and shows a dialog if this fails.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class CUGUIAssaultHistory : MonoBehaviour
{
	private JAssaultHistoryInfo mInfo;

	private GameObject mWin;

	private GameObject mLose;

	private Text mNode;

	private List<CUGUIButtonCharacter> mListAttacker;

	private List<CUGUIButtonCharacter> mListDefender;

	private List<CUGUIButtonCharacter> mListAssistant;

	private CUGUIButton mReplayButton;

	/// <summary>
	/// Set by SetData and read by OnReplayClick; it is empty when the battle has no replay.
	/// </summary>
	private string mReplayFile;

	public JAssaultHistoryInfo Info
	{
		get
		{
			return mInfo;
		}
	}

	public void Init()
	{
		Vector2 tAnchor = Vector2.one * 0.5f;
		// The null guards let Init run again without searching the hierarchy a second time.
		if (mNode == null)
		{
			mNode = CGameUtility.FindObjectChild(gameObject, "Node").GetComponent<Text>();
		}
		if (mWin == null || mLose == null)
		{
			GameObject tStatus = CGameUtility.FindObjectChild(gameObject, "Status");
			mWin = CGameUtility.FindObjectChild(tStatus, "Win");
			mLose = CGameUtility.FindObjectChild(tStatus, "Lose");
		}

		// A list is rebuilt only when it is null or empty, so a filled list keeps its buttons and
		// the pool isn't drawn from twice.
		if (mListAttacker == null || mListAttacker.Count == 0)
		{
			if (mListAttacker == null)
			{
				mListAttacker = new List<CUGUIButtonCharacter>();
            }
            else
            {
                mListAttacker.Clear();
            }

            GameObject tAttackers = CGameUtility.FindObjectChild(gameObject, "Attackers");
            // The fixed count of 5 requires "Attackers" to have at least 5 children, since
            // GetChild is called for each index; the defender (7) and assistant (4) loops have the
            // same requirement.
            for (int i = 0; i < 5; i++)
			{
				GameObject tChar = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
				
				tChar.transform.SetParent(tAttackers.transform.GetChild(i), false);
				RectTransform tRect = tChar.GetComponent<RectTransform>();
				tRect.anchorMin = tAnchor;
				tRect.anchorMax = tAnchor;
				tRect.localPosition = Vector2.zero;
				
				mListAttacker.Add(tChar.GetComponent<CUGUIButtonCharacter>());
				mListAttacker[i].Init(false);
			}
        }

		if (mListDefender == null || mListDefender.Count == 0)
		{
			if (mListDefender == null)
			{
				mListDefender = new List<CUGUIButtonCharacter>();
			}
            else
            {
                mListDefender.Clear();
            }

            GameObject tDefenders = CGameUtility.FindObjectChild(gameObject, "Defenders");
            for (int i = 0; i < 7; i++)
			{
				GameObject tChar = CPoolerManager.Instance.UseUGUI("SampleHeroV2");

				tChar.transform.SetParent(tDefenders.transform.GetChild(i), false);
				RectTransform tRect = tChar.GetComponent<RectTransform>();
				tRect.anchorMin = tAnchor;
				tRect.anchorMax = tAnchor;
				tRect.localPosition = Vector2.zero;
				
				mListDefender.Add(tChar.GetComponent<CUGUIButtonCharacter>());
				mListDefender[i].Init(false);
			}
        }

		if (mListAssistant == null || mListAssistant.Count == 0)
		{
			if (mListAssistant == null)
			{
				mListAssistant = new List<CUGUIButtonCharacter>();
			}
            else
            {
                mListAssistant.Clear();
            }

            GameObject tAssistants = CGameUtility.FindObjectChild(gameObject, "Assistants");
            for (int i = 0; i < 4; i++)
			{
				GameObject tChar = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
				
				tChar.transform.SetParent(tAssistants.transform.GetChild(i), false);
				RectTransform tRect = tChar.GetComponent<RectTransform>();
				tRect.anchorMin = tAnchor;
				tRect.anchorMax = tAnchor;
				tRect.localPosition = Vector2.zero;
				
				mListAssistant.Add(tChar.GetComponent<CUGUIButtonCharacter>());
				mListAssistant[i].Init(false);
			}
        }

		if (mReplayButton == null)
		{
			mReplayButton = CGameUtility.FindObjectChild(gameObject, "Replay").GetComponent<CUGUIButton>();
			// The listener is added only when the button is first found, so calling Init again
			// adds no duplicates.
			mReplayButton.OnButtonClick.AddListener(OnReplayClick);
		}
	}

	public void SetData(JAssaultHistoryInfo historyInfo, int battleIndex)
	{
		// A null record, or an index at or past the battle count, leaves the view unchanged.
		if (historyInfo != null)
		{
			if (battleIndex < historyInfo.ListBattle.Count)
			{
				JAssaultHistoryInfo.BattleInfo tInfo = historyInfo.ListBattle[battleIndex];
				if (tInfo != null)
				{
					mNode.text = tInfo.Node;

					// Any status other than exactly "win" shows the lose marker.
					if (tInfo.Status == "win")
					{
						mWin.SetActive(true);
						mLose.SetActive(false);
					}
					else
					{
						mWin.SetActive(false);
						mLose.SetActive(true);
					}
					int tCount;

					// Every button is cleared first, so slots not filled below show as empty.
					tCount = mListAttacker.Count;
					for (int i = 0; i < tCount; i++)
					{
						mListAttacker[i].SetData(null);
					}
					tCount = tInfo.ListAttacker.Count;
					// Attackers fill slots by position, so the status list must not exceed the 5
					// attacker buttons.
					for (int i = 0; i < tCount; i++)
					{
						JCharacterStatus tStatus = tInfo.ListAttacker[i];
						JCharacterFixedData tChar = historyInfo.Attacker.GetCharacter(tStatus.Index);
						CUGUIButtonCharacter tButton = mListAttacker[i];
						tButton.SetData(tChar.Data);
						if (tStatus.HP <= 0)
						{
							tButton.SetDead(true);
							tButton.SetHeath(-1);
							tButton.SetFury(-1);
						}
						else
						{
							tButton.SetDead(false);
							tButton.SetHeath(tStatus.HP);
							tButton.SetFury(tStatus.Fury);
						}
					}

					tCount = mListDefender.Count;
					for (int i = 0; i < tCount; i++)
					{
						mListDefender[i].SetData(null);
					}
					// tCharIndex counts only regular defenders, so structures don't leave gaps
					// among them. For example, statuses with indexes 3, 205 and 7 go to slot 0,
					// slot 5 (Count - 2) and slot 1.
					int tCharIndex = 0;
					tCount = tInfo.ListDefender.Count;
					for (int i = 0; i < tCount; i++)
					{
						JCharacterStatus tStatus = tInfo.ListDefender[i];
						JCharacterFixedData tChar = historyInfo.Defender.GetCharacter(tStatus.Index);
						CUGUIButtonCharacter tButton;
						// A status whose index isn't in the defender roster is skipped: its slot
						// stays cleared and tCharIndex does not advance.
						if (tChar != null)
						{
							// Index ranges pick the kind of defender. Below 100 is a regular
							// character. 100 to 199 is a tower, shown in the last slot, and 200 or
							// more is a cannon, shown in the second-to-last slot. Structures get
							// their avatar, grade and star from upgrade info looked up by level,
							// not from SetData.
							if (tStatus.Index >= 100)
							{
								JAssaultInfo.UpgradeExtraInfo tExtra;

								if (tStatus.Index >= 200)
								{
									tExtra = CDataManager.Instance.AssaultInfo.GetCannonUpgradeInfo(tChar.Data.Level);
									tButton = mListDefender[mListDefender.Count - 2];
								}
								else 
								{
									tExtra = CDataManager.Instance.AssaultInfo.GetTowerUpgradeInfo(tChar.Data.Level);
									tButton = mListDefender[mListDefender.Count - 1];
								}

								string tAvatarID = CDataManager.Instance.QuickLookupAvatar(tExtra.LogicID);
								if (tAvatarID != null)
								{
									tButton.SetAvatar(tAvatarID);
								}
								tButton.SetLevel(tChar.Data.Level);
								tButton.SetGrade(tExtra.LogicGrade);
								tButton.SetStar(tExtra.LogicStar);
							}
							else
							{
								tChar = historyInfo.Defender.GetCharacter(tStatus.Index);
								tButton = mListDefender[tCharIndex];
								tButton.SetData(tChar.Data);
								tCharIndex++;
							}

							if (tStatus.HP <= 0)
							{
								tButton.SetDead(true);
								tButton.SetHeath(-1);
								tButton.SetFury(-1);
							}
							else
							{
								tButton.SetDead(false);
								tButton.SetHeath(tStatus.HP);
								tButton.SetFury(tStatus.Fury);
							}
						}
					}

					tCharIndex = 0;
					tCount = mListAssistant.Count;
					for (int i = 0; i < tCount; i++)
					{
						mListAssistant[i].SetData(null);
					}
					tCount = tInfo.ListAssistant.Count;
					for (int i = 0; i < tCount; i++)
					{
						JCharacterStatus tStatus = tInfo.ListAssistant[i];
						// Assistants are looked up in the defender's roster, not the attacker's.
						JCharacterFixedData tChar = historyInfo.Defender.GetCharacter(tStatus.Index);
						CUGUIButtonCharacter tButton = mListAssistant[i];
						tButton.SetData(tChar.Data);
						if (tStatus.HP <= 0)
						{
							tButton.SetDead(true);
							tButton.SetHeath(-1);
							tButton.SetFury(-1);
						}
						else
						{
							tButton.SetDead(false);
							tButton.SetHeath(tStatus.HP);
							tButton.SetFury(tStatus.Fury);
						}
					}

					// A null or empty replay name hides the button and clears the stored name.
					if (tInfo.ReplayFile == string.Empty || tInfo.ReplayFile == null)
					{
						mReplayButton.gameObject.SetActive(false);
						mReplayFile = string.Empty;
					}
					else
					{
						mReplayButton.gameObject.SetActive(true);
						mReplayFile = tInfo.ReplayFile;
					}
				}
			}
		}
	}

	private void OnReplayClick(PointerEventData arg0)
	{
		// The loading overlay stays up until the download callback hides it, whether the download
		// succeeded or failed.
		CUGUIManager.Instance.ShowLoading();
		JServerManager.Instance.ArenaReplayManager.DownloadAndPlay(mReplayFile, OnDownloadAndPlayComplete);
	}

	private void OnDownloadAndPlayComplete(bool isSuccess)
	{
		CUGUIManager.Instance.HideLoading();
		// On failure, a one-button dialog is placed on top of the other popups.
		if (!isSuccess)
		{
			CDialog1ButtonPopup tPopup = (CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", string.Empty) as CDialog1ButtonPopup);
			tPopup.SetContent(string.Empty, "Replay Key not Found", CLanguageManager.LoadKey("_main_btnClose"));
		}
	}
}
