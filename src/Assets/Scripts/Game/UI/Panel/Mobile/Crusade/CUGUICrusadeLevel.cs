/*
 * Drives one level button of a crusade package card, showing the required level and enabling the
 * button only when the player's level reaches it.
 */
using UnityEngine;

public class CUGUICrusadeLevel : MonoBehaviour
{
    private JCrusadePackageInfo.LevelInfo mLevelInfo;
    private CUGUIButtonBasic mButton;
    private UnityEngine.UI.Text[] mName = new UnityEngine.UI.Text[2];

    public JCrusadePackageInfo.LevelInfo Info
    {
        get { return mLevelInfo; }
    }

    public CUGUIButtonBasic Button
    {
        get { return mButton; }
    }

    /// <summary>
    /// Looks up the child references once. The Enable object holds the button and the Disable
    /// object is its disabled state, and each has a Text showing the same label.
    /// </summary>
    public void Init()
    {
        if (null == mButton)
        {
            mButton = CGameUtility.FindObjectChild(gameObject, "Enable").GetComponent<CUGUIButtonBasic>();
            mButton.DisableState = CGameUtility.FindObjectChild(gameObject, "Disable");
            mName[0] = CGameUtility.FindObjectChild(mButton.gameObject, "Text").GetComponent<UnityEngine.UI.Text>();
            mName[1] = CGameUtility.FindObjectChild(mButton.DisableState, "Text").GetComponent<UnityEngine.UI.Text>();
        }
    }

    public void SetInfo(JCrusadePackageInfo.LevelInfo levelInfo)
    {
        mLevelInfo = levelInfo;
    }

    public void Refresh()
    {
        if (mLevelInfo != null)
        {
            // Does nothing until SetInfo supplies level info; a player exactly at the required
            // level counts as eligible.
            bool isEnable = JUserProfile.Instance.Level >= mLevelInfo.RequiredLevel;

            mButton.SetEnable(isEnable);
            mButton.SetImage(CUGUIAssetManager.LoadAtlas_General(isEnable ? "N_BTT_blue_a" : "N_BTT_grey_a"));

            string text = CLanguageManager.LoadKey("_main_txtLevel") + " " + mLevelInfo.RequiredLevel;
            mName[0].text = text;
            mName[1].text = text;
        }
    }
}
