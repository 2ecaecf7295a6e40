/*
 * A button showing one assault opponent. Init caches its avatar image and its name, rank and power
 * labels by child name, and SetInfo fills them from the given info, which Info then exposes. Init
 * must run before SetInfo, which writes through those cached references.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUGUIButtonAssaultEnemy : CUGUIButtonBasic
{
	public JAssaultEnemyInfo Info { get { return mInfo; } }

	public void Init()
	{	
		GameObject avatarObject = CGameUtility.FindObject (gameObject, "Avatar");
		mAvatar = CGameUtility.FindObject (avatarObject, "img").GetComponent<Image>();
		mName = CGameUtility.FindObject (gameObject, "Name").GetComponent<Text>();
		mRank = CGameUtility.FindObject (gameObject, "Rank").GetComponent<Text>();
		mPower = CGameUtility.FindObject (gameObject, "Power").GetComponent<Text>();
	}

	public void SetInfo(JAssaultEnemyInfo info)
	{
		// A null info is ignored, leaving the previous opponent and its labels in place.
		if ( info != null )
		{
			mInfo = info;
			mAvatar.sprite = info.AvatarInfo.Image;
			mName.text = CGameUtility.ConvertName( mInfo.Name );
			mRank.text = mInfo.Assault.Rank.ToString();
			mPower.text = mInfo.GetNodeHighestPower( true ).ToString();
		}
	}

	#region instances

	JAssaultEnemyInfo		mInfo;
	Image 					mAvatar;
	Text 					mName;
	Text 					mRank;
	Text 					mPower;

	#endregion
}
