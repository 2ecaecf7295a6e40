using UnityEngine;

/// <summary>
/// One battlefield level of the assault / guild war screens: holds the defense nodes (the enemy's
/// bases, named after their JAssaultNode) and the attack nodes (the player's teams) laid out under it.
/// </summary>
public class CUGUIAssaultMap : MonoBehaviour
{
	private CUGUIAssaultDefenseNode[] mDefenseNodes;

	private CUGUIAssaultAttackNode[] mAttackNodes;

	public void Init()
	{
		mDefenseNodes = GetComponentsInChildren<CUGUIAssaultDefenseNode>(true);
		for (int i = 0; i < mDefenseNodes.Length; i++)
		{
			mDefenseNodes[i].Init();
		}

		mAttackNodes = GetComponentsInChildren<CUGUIAssaultAttackNode>(true);
		for (int i = 0; i < mAttackNodes.Length; i++)
		{
			mAttackNodes[i].Init();
		}
	}

	public void Refresh(JAssaultMatch matchData, bool isGuildWarMode = false)
	{
		if (mDefenseNodes == null || mAttackNodes == null)
		{
			Init();
		}

		for (int i = 0; i < mDefenseNodes.Length; i++)
		{
			mDefenseNodes[i].Refresh(matchData, isGuildWarMode);
		}

		for (int i = 0; i < mAttackNodes.Length; i++)
		{
			mAttackNodes[i].Refresh(matchData, isGuildWarMode);
		}
	}

	public void ReturnObjects()
	{
		if (mAttackNodes == null)
		{
			return;
		}

		for (int i = 0; i < mAttackNodes.Length; i++)
		{
			mAttackNodes[i].ReturnObjects();
		}
	}
}
