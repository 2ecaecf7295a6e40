/*
 * User card showing an avatar and a level. Init caches the Border, Avatar and Level/Text children,
 * and SetData only stores the vcard. Refresh writes the level and avatar sprite, and skips both
 * when no data is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUGUIButtonUser : CUGUIButtonBasic
{
	//control
	private JUserVCard mData;
	private Image mBorder;
	private Image mAvatar;
	private Text mLevel;


    public JUserVCard Data
    {
        get { return mData; }
    }

    public void Init()
    {
		if(mBorder == null)
		{
			mBorder = CGameUtility.FindObjectChild(gameObject, "Border").GetComponent<Image>();
		}

		if(mAvatar == null)
		{
			mAvatar = CGameUtility.FindObjectChild(gameObject, "Avatar").GetComponent<Image>();
		}

		if(mLevel == null)
		{
			GameObject go = CGameUtility.FindObjectChild(gameObject, "Level");
			mLevel = CGameUtility.FindObjectChild(go, "Text").GetComponent<Text>();
		}
    }

    public void SetData(JUserVCard data)
    {
		mData = data;
    }

	public void Refresh()
	{
		if(mData != null)
		{
			mLevel.text = mData.Level.ToString();
			mAvatar.sprite = mData.AvatarInfo.Image;
		}
	}
}
