/*
 * Fills a character card in the UI: avatar, element icon, quality frame, grade, stars, level, pet,
 * dead, selected and team signs, health and fury bars, and a revival button. Init must run first;
 * it finds the child objects by name, keeps them in fields, and only searches again for those
 * still null. SetData fills every part from a JCharacter, and SetInfo fills them from a
 * JCharacterInfo alone. A null argument to either falls back to LoadDefeault, which hides or
 * resets each part. IsDead, IsSelected and CollectionSortID hold state for callers, and
 * CompareCollectionSortID sorts cards by that id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using MOBA;

/// <summary>
/// Orders cards ascending by CollectionSortID; for example, ids 300, -1 and 120 sort to -1, 120,
/// 300.
/// </summary>
public class CompareCollectionSortID : IComparer<CUGUIButtonCharacter>
{
	public int Compare(CUGUIButtonCharacter x, CUGUIButtonCharacter y)
	{
		return x.CollectionSortID.CompareTo(y.CollectionSortID);
	}
}

public class CUGUIButtonCharacter : CUGUIButtonBasic
{
	//control
	private JCharacter mCharacter;
	/// <summary>
	/// Taken from data.Info in SetData, or set directly in SetInfo.
	/// </summary>
	private JCharacterInfo mCharacterInfo;
	private Text mLevel;
	private Text mGrade;
	private Image mQualityBoder;
	private Image mGradeBorder;
	private Image mAvatar;
	private Image mElement;
	/// <summary>
	/// Holds one Image per child of Stars/Grid; SetStar shows only the first N of them.
	/// </summary>
	private Image[] mStars;
	private Slider mHealthBar;
	private Slider mFuryBar;
	private CUGUIButton mRevival;
	private GameObject mDim;
	private GameObject mSignPet;
	private GameObject mSignDead;
	private GameObject mSignSelected;
	private GameObject mSignTeam1;
	private GameObject mSignTeam2;
	//summing
	private bool mIsGray = false;
	private bool mIsDead = false;
	private bool mIsSelected = false;
	private Color mColorSelect = new Color(169/255f, 169/255f, 169/255f);
	private Color mColorDefault = new Color(1f, 1f, 1f);
	private bool mIsChosen = true;
	/// <summary>
	/// Sort key: SetData copies the character's Power into it, and SetInfo sets it to -1.
	/// </summary>
	private int mCollectionSortID = 0;

    public JCharacter Data
    {
        get { return mCharacter; }
    }

    public JCharacterInfo Info
    {
        get { return mCharacterInfo; }
    }

	public bool IsDead
	{
		get { return mIsDead; }
	}

	public bool IsSelected
	{
		get { return mIsSelected; }
	}

	public bool IsChosen
	{
		get { return mIsChosen; }
	}

	/// <summary>
	/// The public setter lets callers replace the key that SetData or SetInfo wrote.
	/// </summary>
	public int CollectionSortID
	{
		get{ return mCollectionSortID; }
		set{ mCollectionSortID = value; }
	}

	/// <summary>
	/// SetRevival attaches this handler; it opens "CrusadeRevivalPopup" on top with an empty
	/// argument.
	/// </summary>
	void OnClickCrusadeRevival (PointerEventData e)
	{
		CUGUIManager.Instance.ShowPopupOnTop("CrusadeRevivalPopup", string.Empty);
	}

    /// <summary>
    /// Each lookup runs only while its field is null, so calling Init again on the same card costs
    /// little. Most lookups call GetComponent directly on the result, so those children must exist;
    /// only the element icon may be absent.
    /// </summary>
    public void Init(bool isGray = false)
    {
		if(mDim == null)
		{
			mDim = CGameUtility.FindObjectChild(gameObject, "Dim");
		}

		if(mAvatar == null)
        {
			mAvatar = CGameUtility.FindObjectChild(gameObject, "Avatar").GetComponent<Image>();
		}

		if(mElement == null)
		{
			// The icon sits as an "Element" child inside an "Element" container, and SetElement
			// shows or hides that outer container. If either one is missing, mElement stays null
			// and all element updates are skipped.
			GameObject go = CGameUtility.FindObject(gameObject, "Element");
			if(go != null)
			{
				go = CGameUtility.FindObjectChild(go, "Element");
			}
			if(go != null)
			{
				mElement = go.GetComponent<Image>();
			}
		}

		if(mQualityBoder == null)
		{
			mQualityBoder = CGameUtility.FindObjectChild(gameObject, "UnitQuality").GetComponent<Image>();
		}

		// The grade text is the "Text" child of the Grade border, so both fields are found again
		// together if either is null.
		if(mGradeBorder == null || mGrade == null)
		{
			mGradeBorder = CGameUtility.FindObjectChild(gameObject, "Grade").GetComponent<Image>();
			mGrade = CGameUtility.FindObjectChild(mGradeBorder.gameObject, "Text").GetComponent<Text>();
		}

		// The array size comes from the Grid's child count, so five star children give five
		// Images.
		if(mStars == null || mStars.Length == 0)
		{
			GameObject uiStars = CGameUtility.FindObjectChild(gameObject, "Stars");
			uiStars = CGameUtility.FindObjectChild(uiStars, "Grid");
			mStars = new Image[uiStars.transform.childCount];
			for(int i = 0; i < mStars.Length; i++)
			{
				mStars[i] = uiStars.transform.GetChild(i).gameObject.GetComponent<Image>();
			}
		}

		// mRevival is found in this same block, so it is only searched again when one of the three
		// signs is null.
		if(mSignPet == null || mSignDead == null || mSignSelected == null)
		{
			mSignPet = CGameUtility.FindObjectChild(gameObject, "SignPet");
			mSignDead = CGameUtility.FindObjectChild(gameObject, "SignDead");
			mSignSelected = CGameUtility.FindObjectChild(gameObject, "SignSelected");
			mRevival = CGameUtility.FindObjectChild(gameObject, "SignRevival").GetComponent<CUGUIButton>();
		}

		if(mSignTeam1 == null ||	mSignTeam2 == null)
		{
			mSignTeam1 = CGameUtility.FindObjectChild(gameObject, "SignTeam1");
			mSignTeam2 = CGameUtility.FindObjectChild(gameObject, "SignTeam2");
		}

		if(mLevel == null)
		{
			mLevel = CGameUtility.FindObjectChild(CGameUtility.FindObjectChild(gameObject, "Level"), "Text").GetComponent<Text>();
		}
		
		if(mHealthBar == null || mFuryBar == null)
		{
			mHealthBar = CGameUtility.FindObjectChild(gameObject, "Health").GetComponent<Slider>();
			mFuryBar = CGameUtility.FindObjectChild(gameObject, "Fury").GetComponent<Slider>();
		}
		// This runs last because it writes materials to the avatar, quality border, element icon
		// and stars found above.
		SetGray(isGray);
    }

    /// <summary>
    /// Any values left from an earlier character are cleared here: the bars, selection, dead mark,
    /// dim and team signs are reset.
    /// </summary>
    public void SetData(JCharacter data)
    {
        if(data != null)
        {
			mCharacter = data;
            mCharacterInfo = data.Info;
			// Power becomes the sort key, so CompareCollectionSortID orders these cards by
			// ascending power.
			mCollectionSortID = mCharacter.Power;
            SetAvatar(mCharacter.LevelData._avatarID);
			SetElement(CUGUIAssetManager.LoadAvatarElement(mCharacter.LevelData._elemental));
            SetQuality(mCharacter.Quality);
			SetGrade(mCharacter.Grade);
        	SetStar(mCharacter.Star);
			SetPet(mCharacter.IsPet());
			SetLevel(mCharacter.Level);
			// A value of -1 hides the bar; see SetHeath.
			SetHeath(-1);
			SetFury(-1);
			SetSelected(false);
			SetDead(false);
			SetDim(false);
			SetTeam(ETeam.None);
		}
		else
		{
			LoadDefeault();
		}
    }

    /// <summary>
    /// mCharacter is nulled, so Data returns null. Quality and star count come from the info
    /// defaults, and grade and level are hidden by passing -1.
    /// </summary>
    public void SetInfo(JCharacterInfo info)
    {
        if(info != null)
        {
            mCharacter = null;
            mCharacterInfo = info;
			mCollectionSortID = -1;
			SetAvatar(mCharacterInfo.AvatarID);
			SetElement(CUGUIAssetManager.LoadAvatarElement(mCharacterInfo.LogicData._elemental));
			SetQuality(mCharacterInfo.DefaultQuality);
			SetGrade(-1);
			SetStar(mCharacterInfo.DefaultStar);
			SetPet(mCharacterInfo.IsPet());
			SetLevel(-1);
			SetHeath(-1);
			SetFury(-1);
			SetSelected(false);
			SetDead(false);
			SetDim(false);
			SetTeam(ETeam.None);
        }
        else
        {
            LoadDefeault();
        }
    }

    /// <summary>
    /// Hides the avatar, element, grade, stars, level, bars and revival button, and shows the
    /// quality-1 frame. It also turns off the revival button, which SetData and SetInfo leave as it
    /// is.
    /// </summary>
    public void LoadDefeault()
    {
		SetAvatar(null);
		SetElement(null);
		SetQuality(1);
		SetStar(-1);
		SetGrade(-1);
		SetPet(false);
		SetLevel(-1);
		SetHeath(-1);
		SetFury(-1);
		SetRevival(false);
		SetSelected(false);
		SetDead(false);
		SetDim(false);
		SetTeam(ETeam.None);
    }

	/// <summary>
	/// TeamA shows SignTeam1 and TeamB shows SignTeam2; any other value hides both. The lookup here
	/// also covers the case where Init has not run.
	/// </summary>
	public void SetTeam(ETeam team)
	{
		if(mSignTeam1 == null || mSignTeam2 == null)
		{
			mSignTeam1 = CGameUtility.FindObject(gameObject, "SignTeam1");
			mSignTeam2 = CGameUtility.FindObject(gameObject, "SignTeam2");
		}
		if(team == ETeam.TeamA)
		{
			mSignTeam1.SetActive(true);
			mSignTeam2.SetActive(false);
		}
		else if(team == ETeam.TeamB)
		{
			mSignTeam1.SetActive(false);
			mSignTeam2.SetActive(true);
		}
		else
		{
			mSignTeam1.SetActive(false);
			mSignTeam2.SetActive(false);
		}
	}
	
	public void SetDim(bool isDim)
	{
		if(mDim != null)
		{
			mDim.SetActive(isDim);
		}
	}

	/// <summary>
	/// The IsSelected flag only changes when the sign object exists, so it stays as it was if the
	/// sign is missing.
	/// </summary>
	public void SetSelected(bool isSelected)
	{
		if(mSignSelected == null)
		{
			mSignSelected = CGameUtility.FindObject(gameObject, "SignSelected");
		}
		if(mSignSelected != null)
		{
			mIsSelected = isSelected;
			mSignSelected.SetActive(mIsSelected);
		}
	}

	/// <summary>
	/// A null sprite hides the outer Element container. Nothing happens if Init found no icon.
	/// </summary>
	public void SetElement(Sprite sprite)
	{
		if(mElement != null)
		{
			mElement.transform.parent.gameObject.SetActive(sprite != null);
			mElement.sprite = sprite;
		}
	}

	/// <summary>
	/// Grade 3 shows the border and the text "+3". Grade 0 or below hides both, though the text is
	/// still written.
	/// </summary>
	public void SetGrade(int grade)
	{
		if(mGradeBorder != null && mGrade != null)
		{
			mGrade.transform.parent.gameObject.SetActive((grade >= 1));
			mGrade.gameObject.SetActive((grade >= 1));
			mGrade.text = "+" + grade;
		}
	}

	/// <summary>
	/// The sprite key is "UnitQuality_" plus the number, so quality 4 loads "UnitQuality_4".
	/// </summary>
	public void SetQuality(int quality)
	{
		if(mQualityBoder == null)
		{
			mQualityBoder = CGameUtility.FindObject(gameObject, "UnitQuality").GetComponent<Image>();
		}
		if(mQualityBoder != null)
		{
			mQualityBoder.sprite = CUGUIAssetManager.LoadQuality("UnitQuality_" + quality);
		}
	}

    /// <summary>
    /// A null id hides the avatar Image instead of loading a sprite.
    /// </summary>
    public void SetAvatar(string avaID)
    {
		if(mAvatar != null)
        {
            if(avaID != null)
            {
				mAvatar.gameObject.SetActive(true);
				mAvatar.sprite = CUGUIAssetManager.LoadAvatar(avaID);
            }
            else
			{
				mAvatar.gameObject.SetActive(false);
			}                  
		}
	}

	/// <summary>
	/// Star 3 with five Images shows indexes 0 to 2 and hides 3 and 4. A star value of 0 or -1
	/// hides all of them.
	/// </summary>
	public void SetStar(int star)
	{
		if(mStars == null)
		{
			GameObject uiStars = CGameUtility.FindObjectChild(CGameUtility.FindObject(gameObject, "Stars"), "Grid");
			mStars = new Image[uiStars.transform.childCount];
			for(int i = 0; i < mStars.Length; i++)
			{
				mStars[i] = uiStars.transform.GetChild(i).gameObject.GetComponent<Image>();
			}
		}

		for(int i = 0; i < mStars.Length; i++)
		{
			mStars[i].gameObject.SetActive(true);
		}

		for(int i = 0; i < mStars.Length; i++)
		{
			mStars[i].gameObject.SetActive(i < star);
		}
	}

    /// <summary>
    /// A level below 1 hides both the text and its parent; the text is still written.
    /// </summary>
    public void SetLevel(int level)
    {
		if(mLevel != null)
        {
			mLevel.transform.parent.gameObject.SetActive((level >= 1));
			mLevel.gameObject.SetActive((level >= 1));
            mLevel.text = level.ToString();
        }
    }

    public void SetPet(bool isPet)
    {
		if(mSignPet != null)
        {
			mSignPet.SetActive(isPet);
        }
    }

    /// <summary>
    /// As in SetSelected, the IsDead flag only changes when the sign object was found.
    /// </summary>
    public void SetDead(bool isDead)
    {
		if(mSignDead != null)
        {
			mIsDead = isDead;
			mSignDead.gameObject.SetActive(isDead);
        }
    }

	/// <summary>
	/// A negative value hides the bar, and 0 or more shows it at that value. SetFury follows the
	/// same rule.
	/// </summary>
	public void SetHeath(float value = -1)
	{
		if(mHealthBar != null)
		{
			mHealthBar.gameObject.SetActive(value >= 0);
			mHealthBar.value = value;
		}
	}

	public void SetFury(float value = -1)
	{
		if(mFuryBar != null)
		{
			mFuryBar.gameObject.SetActive(value >= 0);
			mFuryBar.value = value;
		}
	}
	
	/// <summary>
	/// Removing all listeners before adding one leaves exactly one handler, however often this is
	/// called. Passing false only hides the button.
	/// </summary>
	public void SetRevival(bool isActive)
	{
		if(mRevival != null)
		{
			mRevival.gameObject.SetActive(isActive);
			if(isActive)
			{
				mRevival.OnButtonClick.RemoveAllListeners();
				mRevival.OnButtonClick.AddListener (OnClickCrusadeRevival);
			}
		}
	}

	/// <summary>
	/// Returns whether the revival button is active, or false if it was not found.
	/// </summary>
	public bool IsDim()
	{
		if(mRevival != null)
		{
			return mRevival.IsActive();
		}
		return false;
	}

	/// <summary>
	/// This only acts when the gray state changes. mIsGray starts false, so Init(false) on a fresh
	/// card does nothing, while Init(true) applies the gray material. A null material restores the
	/// default look, and star outlines are turned off while gray.
	/// </summary>
	public void SetGray(bool isGray)
	{
		if(mIsGray != isGray)
		{
			mIsGray = isGray;
			Material grayMat = mIsGray? CUGUIAssetManager.Get2DGray() : null;
			mAvatar.material = grayMat;
			mQualityBoder.material = grayMat;
			if(mElement != null)
			{
				mElement.material = grayMat;
			}
			for(int i = 0; i < mStars.Length; i++)
			{
				mStars[i].material = grayMat;
				mStars[i].gameObject.GetComponent<Outline>().enabled = !mIsGray;
			}
		}
	}
}
