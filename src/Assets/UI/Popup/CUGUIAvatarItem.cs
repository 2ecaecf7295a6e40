/*
 * A list item that shows one account avatar image with a selection highlight. Init must run before
 * SetData or SetSelect, because it caches the child components those two methods use. Each lookup
 * happens only while its field is still null, so repeated Init calls are cheap. BG can also be
 * replaced from outside.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUGUIAvatarItem : MonoBehaviour
{
    private JAccountAvatarInfo mAvatarInfo;
    private Image mAvatar;
    private GameObject mSelection;
    private CUGUIButton mBG;


    //Init
    //---------------------------------------------------
    public void Init()
    {
        if( mAvatar == null )
        { mAvatar = CGameUtility.FindObjectChild( this.gameObject, "Avatar" ).GetComponent<Image>(); }
        if( mSelection == null )
        { mSelection = CGameUtility.FindObjectChild( this.gameObject, "Selected" ); }
        if( mBG == null )
        { mBG = this.gameObject.GetComponent<CUGUIButton>(); }
    }

    //SetData
    //---------------------------------------------------
    public void SetData( JAccountAvatarInfo info )
    {
        mAvatarInfo = info;
        // Depends on Init having cached mAvatar, and shows the Image sprite from the given info.
        mAvatar.sprite = mAvatarInfo.Image;
    }

    //SetSelect
    //---------------------------------------------------
    public void SetSelect( bool isSelect )
    {
        mSelection.SetActive( isSelect );
    }


    //Property
    //-------------------------------------------------
    public JAccountAvatarInfo Info { get { return mAvatarInfo; } }
    public CUGUIButton BG { get { return mBG; } set { mBG = value; } }
}
