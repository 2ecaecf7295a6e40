/*
 * A slot that either shows an empty background, with a type label and lock sign, or a character
 * card placed inside it. Init builds the slot once. SetType, SetLocked and SetData then need the
 * objects it found.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CUGUIButtonSelection : CUGUIButtonBasic
{
	private GameObject mBackground;
	private GameObject mSignLocked;
	private Text mType;
	private CUGUIButtonCharacter mCharacter;
    private bool mIsLocked = false;


    public bool IsLocked
    {
        get { return mIsLocked; }
    }

    public CUGUIButtonCharacter Button
    {
        get { return mCharacter; }
    }

    /// <summary>
    /// Everything is created here only while mBackground is null, so a second call does not take
    /// another card from the pool.
    /// </summary>
    public void Init()
    {
        if (mBackground == null)
        {
            mBackground = CGameUtility.FindObject(gameObject, "Background");
            mSignLocked = CGameUtility.FindObject(mBackground, "Lock");
            mType = CGameUtility.FindObject(mBackground, "Text").GetComponent<Text>();

            GameObject uiCharacter = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
            uiCharacter.transform.SetParent(gameObject.transform, false);
            RectTransform rectTransform = uiCharacter.GetComponent<RectTransform>();
            // Both anchors and the position are set to the slot's center, so the pooled card sits
            // in the middle of the slot.
            rectTransform.anchorMax = Vector2.one * 0.5f;
            rectTransform.anchorMin = Vector2.one * 0.5f;
            rectTransform.anchoredPosition = Vector2.zero;
            mCharacter = uiCharacter.GetComponent<CUGUIButtonCharacter>();
            mCharacter.Init(false);
        }
    }

    /// <summary>
    /// "h", "p" and "f" load their localized labels; any other string clears the label.
    /// </summary>
    public void SetType(string type = "h") // h-hero, p-pet, f-frined
    {
        if (type == "h")
        {
            mType.text = CLanguageManager.LoadKey("_main_txtHero");
        }
        else if (type == "p")
        {
            mType.text = CLanguageManager.LoadKey("_main_txtPet");
        }
        else if (type == "f")
        {
            mType.text = CLanguageManager.LoadKey("_main_txtFriend");
        }
        else
        {
            mType.text = string.Empty;
        }
    }

    public void SetLocked(bool isLock)
    {
        mIsLocked = isLock;
        mSignLocked.SetActive(isLock);
    }

    /// <summary>
    /// Null shows the empty background and hides the card. Otherwise the background is hidden and
    /// the card is filled through CUGUIButtonCharacter.SetData.
    /// </summary>
    public void SetData(JCharacter data)
    {
        if (data == null)
        {
            mBackground.SetActive(true);
            mCharacter.gameObject.SetActive(false);
        }
        else
        {
            mBackground.SetActive(false);
            mCharacter.gameObject.SetActive(true);
            mCharacter.SetData(data);
        }
    }
}
