/*
 * Shows one attacker node of an assault match as a row of pooled character buttons plus a total
 * power label. Init must run first: it takes one button per child slot under "Team" from the pool
 * and centres it in that slot. Refresh finds the attacker node whose name equals this GameObject's
 * name. It fills the buttons in the order of the node's character index list, blanks the rest and
 * sums their power. Clicking a filled button opens the item popup for that character, and
 * ReturnObjects hands every button back to the pool.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CUGUIAssaultAttackNode : MonoBehaviour
{
	private JAssaultMatch mMatchData;

	private Text mPower;

	private CUGUIButtonCharacter[] mCharacters;

	private bool mIsGuildWarMode;

	/// <summary>
	/// Attached only to buttons that got character data in Refresh; it reads the character from the
	/// pressed object and passes the guild flag stored by the latest Refresh.
	/// </summary>
	private void OnClickCharacter(PointerEventData arg0)
	{
		CUGUIButtonCharacter tChar = arg0.pointerPress.GetComponent<CUGUIButtonCharacter>();
		if (tChar != null && tChar.Data != null)
		{
			CAssaultItemPopup tPopup = (CUGUIManager.Instance.ShowPopup("AssaultItemPopup", string.Empty) as CAssaultItemPopup);
			tPopup.LoadData(this, tChar.Data, true, mIsGuildWarMode);
		}
	}

	public void Init()
	{
		GameObject tPower = CGameUtility.FindObjectChild(gameObject, "Power");
		mPower = CGameUtility.FindObjectChild(tPower, "Power").GetComponent<Text>();

		GameObject tTeam = CGameUtility.FindObjectChild(gameObject, "Team");
		// One button per slot. Refresh indexes this array by position in the node's character
		// list, so that list must not be longer than the slot count.
		mCharacters = new CUGUIButtonCharacter[tTeam.transform.childCount];
		Vector2 tAnchor = Vector2.one * 0.5f;
		for (int i = 0; i < mCharacters.Length; i++) 
		{
			GameObject tItem = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
			
			// Passing false keeps the prefab's local layout relative to the slot; the centred
			// anchors and zero position then centre it in the slot.
			tItem.transform.SetParent(tTeam.transform.GetChild(i), false);
			RectTransform tRect = tItem.GetComponent<RectTransform>();
			tRect.anchorMin = tAnchor;
			tRect.anchorMax = tAnchor;
			tRect.localPosition = Vector2.zero;
			
			mCharacters[i] = tItem.GetComponent<CUGUIButtonCharacter>();
			mCharacters[i].Init(false);
		}
		
		for (int i = 0; i < mCharacters.Length; i++) 
		{
			if (tTeam.transform.GetChild(i).childCount == 0)
			{
				GameObject tItem = CPoolerManager.Instance.UseUGUI("SampleHeroV2");

				tItem.transform.SetParent(tTeam.transform.GetChild(i), false);
				RectTransform tRect = tItem.GetComponent<RectTransform>();
				tRect.anchorMin = tAnchor;
				tRect.anchorMax = tAnchor;
				tRect.localPosition = Vector2.zero;
				
				mCharacters[i] = tItem.GetComponent<CUGUIButtonCharacter>();
				mCharacters[i].Init(false);
			}
		}
	}

	public void Refresh(JAssaultMatch matchData, bool isGuildMode = false)
	{
		// The guild flag is overwritten on every call, even when matchData is null and the cached
		// match is reused.
		mIsGuildWarMode = isGuildMode;

		// A null argument keeps the previously stored match, so Refresh(null) redraws from cached
		// data; with nothing cached it returns without touching the view.
		if (matchData != null)
		{
			mMatchData = matchData;
		}

		if (mMatchData == null)
		{
			return;
		}

		// Nodes are keyed by GameObject name, so scene object names must match the attacker's node
		// identifiers.
		JAssaultNode tNode = mMatchData.Attacker.GetNode(gameObject.name);
		if (tNode != null)
		{
			int tPower = 0;
			int[] tIndexes = tNode.ListCharacterIndex.ToArray();
			for (int i = 0; i < tIndexes.Length; i++)
			{
				CUGUIButtonCharacter tButton = mCharacters[i];
				// Listeners are cleared first so repeated refreshes don't stack handlers; a slot
				// without character data ends up with none.
				tButton.OnButtonClick.RemoveAllListeners();
				JCharacter tCharData = mMatchData.Attacker.GetCharacterData(tNode.ListCharacterIndex[i]);
				if (tCharData != null)
				{
					JCharacterStatus tCharStatus = mMatchData.Attacker.GetCharacterStatus(tNode.ListCharacterIndex[i]);
					tButton.gameObject.SetActive(true);
					tButton.SetData(tCharData);
					// HP of 0 or below marks the character dead, and health and fury are shown as
					// -1.
					if (tCharStatus.HP <= 0)
					{
						tButton.SetDead(true);
						tButton.SetHeath(-1);
						tButton.SetFury(-1);
					}
					else
					{
						tButton.SetDead(false);
						tButton.SetHeath(tCharStatus.HP);
						tButton.SetFury(tCharStatus.Fury);
					}
                    // Power is recomputed before it is summed, and dead characters still count.
                    // For example, powers 1200, 900 and 1500 give a label of "3600".
                    tCharData.UpdatePower(false);
					tPower += tCharData.Power;
					tButton.OnButtonClick.AddListener(OnClickCharacter);
				}
				else
				{
					mCharacters[i].SetData(null);
				}
			}
			
			// Slots past the node's list are blanked; with 5 slots and 3 indexes, slots 3 and 4
			// are cleared.
			for (int i = tIndexes.Length; i < mCharacters.Length; i++)
			{
				mCharacters[i].SetData(null);
			}

			mPower.text = tPower.ToString();
		}
		else
		{
			// With no matching node, every slot is blanked and power reads "0".
			for (int i = 0; i < mCharacters.Length; i++) 
			{
				mCharacters[i].SetData(null);
			}
			
			mPower.text = "0";
		}
	}

	/// <summary>
	/// mCharacters still refers to the returned objects afterwards, so Init must run again before
	/// another Refresh.
	/// </summary>
	public void ReturnObjects()
	{
		for (int i = 0; i < mCharacters.Length; i++)
		{
			CPoolerManager.Instance.Return(mCharacters[i].gameObject);
		}
	}
}
