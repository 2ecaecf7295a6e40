/*
 * Shows one defender node as a map button and decides what a tap opens. Refresh looks up the
 * defender node named like this GameObject. A destroyed node is disabled and grayed. Otherwise the
 * node is enabled, and it counts as fightable when at least one attacker node listed in
 * ListBeAttackedByNode is still standing. A tap on a fightable node opens a fight popup; any other
 * tap opens the enemy-node info popup. Guild-war mode uses its own fight popup.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CUGUIAssaultDefenseNode : MonoBehaviour
{
	private JAssaultMatch mMatchData;

	private CUGUIButton mButton;

	private GameObject mDim;

	private GameObject[] mAssistedArrows;

	private bool mIsGuildWarMode = false;

    private bool mIsFightableNode = false;

	/// <summary>
	/// Each popup gets the pressed object's name, which is the node identifier used for the lookup
	/// in Refresh.
	/// </summary>
	private void OnClickChooseDefenseNode(PointerEventData arg)
	{
		if (mIsGuildWarMode)
		{
			if (mIsFightableNode)
			{
				CGuildWarFightPopup tPopup = (CUGUIManager.Instance.ShowPopup("GuildWarFightPopup", string.Empty) as CGuildWarFightPopup);
				tPopup.LoadNode(arg.pointerPress.gameObject.name);
			}
			else
			{
				
				CAssaultEnemyNodePopup tPopup1 = (CUGUIManager.Instance.ShowPopup("AssaultEnemyNodePopup", string.Empty) as CAssaultEnemyNodePopup);
				tPopup1.LoadDataAfterStart(arg.pointerPress.gameObject.name, true);
			}
		}
		else if (mIsFightableNode)
		{
			CAssaultFightPopup tPopup = (CUGUIManager.Instance.ShowPopup("AssaultFightPopup", string.Empty) as CAssaultFightPopup);
			tPopup.LoadNode(arg.pointerPress.gameObject.name);
		}
		else
		{
			CAssaultEnemyNodePopup tPopup1 = (CUGUIManager.Instance.ShowPopup("AssaultEnemyNodePopup", string.Empty) as CAssaultEnemyNodePopup);
			tPopup1.LoadDataAfterStart(arg.pointerPress.gameObject.name, false);

		}
	}

	public void Init()
	{
		mButton = GetComponent<CUGUIButton>();

		mDim = CGameUtility.FindObjectChild(gameObject, "Dim");

		// The children of "Ambush" are cached; the array stays null when there is no such child.
		GameObject tAssistedArrows = CGameUtility.FindObjectChild(gameObject, "Ambush");
		if (tAssistedArrows != null)
		{
			mAssistedArrows = new GameObject[tAssistedArrows.transform.childCount];
			for (int i = 0; i < mAssistedArrows.Length; i++)
			{
				mAssistedArrows[i] = tAssistedArrows.transform.GetChild(i).gameObject;
			}
		}
	}

	public void Refresh(JAssaultMatch matchData, bool isGuildWarMode = false)
	{
		// Removing listeners first means a destroyed node, or one with no data, ends up
		// unclickable, and repeated refreshes add no duplicate handlers.
		mButton.OnButtonClick.RemoveAllListeners();

		if (matchData != null)
		{
			mMatchData = matchData;
		}

		if (mMatchData == null)
		{
			return;
		}

		// Unlike the attack node, the guild flag changes only when match data is available.
		mIsGuildWarMode = isGuildWarMode;

		JAssaultNode tNode = mMatchData.Defender.GetNode(gameObject.name);
		Image tImg = gameObject.GetComponent<Image>();

		// When there is no node, the button's enabled and gray state stay as the previous refresh
		// left them.
		if (tNode != null)
		{
			// The node named "M" loads the "MainBase" atlas; every other node loads "DOpen".
			CUGUIAssetManager.LoadAtlas_General(gameObject.name.Equals("M") ? "MainBase" : "DOpen");
			if (tNode.IsDestroyed)
			{
				mButton.SetEnable(false);
				mButton.SetGray(true);
			}
			else
			{
                mIsFightableNode = false;
                for (int i = 0; i < tNode.ListBeAttackedByNode.Count; i++)
                {
                    // The GetNode result is used directly, so every name in ListBeAttackedByNode
                    // must exist among the attacker's nodes.
                    if (!mMatchData.Attacker.GetNode(tNode.ListBeAttackedByNode[i]).IsDestroyed)
                    {
                        mIsFightableNode = true;
                        break;
                    }
                }

				mButton.SetEnable(true);
                // A node that can't be fought stays clickable but grayed, and its tap opens the
                // info popup.
                mButton.SetGray(!mIsFightableNode);
				mButton.OnButtonClick.AddListener(OnClickChooseDefenseNode);
			}
		}
	}
}
