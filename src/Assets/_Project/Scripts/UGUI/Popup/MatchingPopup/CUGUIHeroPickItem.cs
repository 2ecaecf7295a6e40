/*
 * A selectable hero entry in a pick list. Init caches the child widgets and a button, SetData
 * fills the avatar and level from a character, and Select flips the selection flag and the
 * highlight. Init must run before SetData or Select because both use the cached children.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUGUIHeroPickItem : MonoBehaviour
{
    private JCharacter mData;
    private GameObject mSelected;
    private Image mAvatar;
    private Text mQuantity;
    private CUGUIButton mButton;

    public JCharacter Data
    {
        get
        {
            return mData;
        }
    }

    public CUGUIButton Button
    {
        get
        {
            return mButton;
        }
    }

    public bool IsSelect
    {
        get;
        private set;
    }

    public void Init()
    {
        // The children are looked up only when one of them is missing, so repeated Init calls
        // reuse the cached ones.
        if (mSelected == null || mAvatar == null || mQuantity == null)
        {
            mSelected = CGameUtility.FindObjectChild(this.gameObject, "Selected");
            mAvatar = CGameUtility.FindObjectChild(this.gameObject, "Img").GetComponent<Image>();
            mQuantity = CGameUtility.FindObjectChild(this.gameObject, "Amount").GetComponent<Text>();
        }

        if (mButton == null)
        {
            // An existing button component is reused and one is added only if none is present, so
            // Button is non-null after Init.
            mButton = this.gameObject.GetComponent<CUGUIButton>();
            if (mButton == null)
            {
                mButton = this.gameObject.AddComponent<CUGUIButton>();
            }
        }
        IsSelect = false;
    }

    public void SetData(JCharacter data)
    {
        mData = data;

        // With null, only the field is cleared; the avatar, level text and highlight keep their
        // earlier state.
        if (mData != null)
        {
            mAvatar.sprite = CUGUIAssetManager.LoadAvatar(mData.Info.AvatarID);
            mQuantity.text = mData.Level.ToString();
            mSelected.SetActive(false);
        }
    }

    public void Select()
    {
        // This is a toggle: two calls return to unselected, and the highlight follows the new
        // flag.
        IsSelect = !IsSelect;

        if (IsSelect)
        {
            mSelected.SetActive(true);
        }
        else
        {
            mSelected.SetActive(false);
        }
    }
}
