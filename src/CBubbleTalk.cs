/*
 * Shows a character speech bubble with an avatar, a translated name and a body text that can type
 * itself out over a set time. Init must run before SetText or Show, because it looks up the child
 * objects by name and caches them in the fields those methods use. Clicking the "Dim" background
 * calls OnClickClose, which runs whatever callback SetAction stored last. Show reads the typing
 * duration that SetText may have set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CBubbleTalk : MonoBehaviour
{
    #region Member
    private Image mAvatar;
    private Text mName;
    private Text mContent;

    private CUGUITextUtility mTextUtility;
    private CUGUIButton mBG;

    private System.Action mAction;
    #endregion

    #region MonoBehaviour funcs
    public CBubbleTalk() { }

    private void OnClickClose(PointerEventData arg0)
    {
        // With no callback set, a click on the background does nothing. The bubble does not hide
        // itself.
        if (mAction != null)
        {
            mAction();
        }
    }

    #endregion

    #region Func

    public void Init()
    {
        mAvatar = CGameUtility.FindObject(gameObject, "Avatar").GetComponent<Image>();
        mName = CGameUtility.FindObject(gameObject, "Name").GetComponent<Text>();
        mContent = CGameUtility.FindObject(gameObject, "Text").GetComponent<Text>();
        mTextUtility = mContent.gameObject.GetComponent<CUGUITextUtility>();
        mBG = CGameUtility.FindObjectChild(gameObject, "Dim").GetComponent<CUGUIButton>();
        mBG.OnButtonClick.AddListener(OnClickClose);
    }

    public void SetText(string charID, string content, float seconds)
    {
        // The avatar sprite name is built from the character ID, so charID "12" loads "pic_12".
        mAvatar.sprite = CUGUIAssetManager.LoadAvatar("pic_" + charID);

        JCharacterInfo charInfo = CDataManager.Instance.GetCharacterInfo(charID);
        // If the character ID is unknown, the name field is cleared instead of keeping the
        // previous name.
        mName.text = charInfo != null ? CLanguageManager.LoadKey(charInfo.Name) : string.Empty;

        mContent.text = content;

        // A value of zero or less leaves the typing duration as it was, so an earlier positive
        // value still applies on the next Show.
        if (seconds > 0)
        {
            mTextUtility.totalTimeAutoTyping = seconds;
        }
    }

    public void SetAction( System.Action action )
    {
        mAction = action;
    }

    public void Show()
    {
        gameObject.SetActive( true );

        if( mTextUtility.totalTimeAutoTyping > 0 )
        {
            mTextUtility.AutoTyping();
        }
    }

    public void Hide()
    {
        gameObject.SetActive( false );
    }
    #endregion
}
