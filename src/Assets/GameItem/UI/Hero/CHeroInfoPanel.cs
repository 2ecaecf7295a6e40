/*
 * Drives the hero details screen. A left panel of tabs switches between the equip, skill,
 * attribute and story boards or opens the artisan panel, a right panel shows the selected
 * character's model, and a row of icons shows its stars. OnInit builds the boards and panels, and
 * OnEnter wires listeners and creates the auto-cast component. OnUpdateUGUI handles drag-to-rotate
 * with inertia and a delayed spring back to zero, the tap relax animation, Escape to go back, and
 * board updates. Leaving waits in OnInvisible for queued account actions to flush. The selected
 * character comes from one shared index that runs over heroes and then pets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CHeroInfoPanel : CUGUIBase
{
    private CUGUIButton mBack;
	private CHeroInfoLeftPanel		mLeftPanel;
	private CHeroInfoRightPanel  mRightPanel;
    /// <summary>
    /// Boards are keyed by tab. mActiveBoard is the board last switched to, and it is null until
    /// the first tab request.
    /// </summary>
    private Dictionary<CHeroInfoLeftPanel.EBoardType, CHeroInfoBaseBoard> mBoardMapping;
	private Dictionary<CHeroInfoLeftPanel.EBoardType, CUGUIBase> mPanelMapping;
	private CHeroInfoBaseBoard mActiveBoard;
	private CUGUIButtonBasic mButtonCharacter;
	private GameObject mParticle;
	/// <summary>
	/// OnInvisible uses these two flags. The first is set when a flush starts and the second when
	/// its callback runs, and OnEnter clears both.
	/// </summary>
	private bool isBeginFlushAction;
	private bool isFlushActionComplete;
	/// <summary>
	/// mIsWantRotate is true while the character button is held. mIsRotating becomes true only
	/// after the drag passes a threshold, so a short tap does not turn the model.
	/// </summary>
	private bool mIsWantRotate;
	private bool mIsRotating ;
	/// <summary>
	/// Frames left before the model starts turning back to zero after it stops spinning.
	/// </summary>
	private int mCountToReturnRotation ;
	private float mCurSpeed ;
	private float mCurRotateX ;
	private float mBeginTouchX ;
	private float mRotateReturnSpeed ;
    private List<GameObject> mListStar;
	private List<Image> mListStarImage;
	private List<GameObject> mListStarUn;
    public CAutoCastCompoment m_pAutoCastComponent;
	/// <summary>
	/// Index (0 to 2) of the last relax animation, or -1 before any; it keeps the same one from
	/// playing twice in a row.
	/// </summary>
	private int mLastAnim = -1;
	/// <summary>
	/// Frame countdown after a tap. At 0 the animator returns to idle, and taps are ignored while
	/// the value is 0 or more.
	/// </summary>
	private int mCountToAnimIdle = -1;
	private Vector3 mCurRotation = Vector3.zero;

	public CHeroInfoPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName) :
        base(id, name, state, prefabName)
    {
		mListStar = new List<GameObject>();
		mListStarImage = new List<Image>();
		mListStarUn = new List<GameObject>();
		mBoardMapping = new Dictionary<CHeroInfoLeftPanel.EBoardType, CHeroInfoBaseBoard>();
		mPanelMapping = new Dictionary<CHeroInfoLeftPanel.EBoardType, CUGUIBase>();
	}

	public CHeroInfoLeftPanel LeftPanel{
		get{return mLeftPanel;}
	}
	public CHeroInfoRightPanel RightPanel{
		get{return mRightPanel;}
	}
    public override void OnInit()
    {
		base.OnInit();
		mActiveBoard = null;
		Camera = GameObject.Find("Canvas").GetComponent<Canvas>().worldCamera;
        ParentPanel = CGameUtility.FindObject(GameObject.Find("Canvas"),PrefabName);
		mBack = CGameUtility.FindObject(HUDPanel, "HUDBack").GetComponent <CUGUIButton>();
        mButtonCharacter = CGameUtility.FindObject(ParentPanel, "ButtonCharacter").GetComponent<CUGUIButtonBasic>(); 
		mParticle = CGameUtility.FindObject(ParentPanel, "Game_FxChooseHero");
		// init boarrd;
        mBoardMapping[CHeroInfoLeftPanel.EBoardType.Equip] = new CHeroInfoEquipBoard(ParentPanel, this);
        mBoardMapping[CHeroInfoLeftPanel.EBoardType.Skill] = new CHeroInfoSkillBoard(ParentPanel, this);
        mBoardMapping[CHeroInfoLeftPanel.EBoardType.Attribute] = new CHeroInfoAttributeBoard(ParentPanel, this);
        mBoardMapping[CHeroInfoLeftPanel.EBoardType.Story] = new CHeroInfoStoryBoard(ParentPanel, this);
		// init left panel
		mLeftPanel = new CHeroInfoLeftPanel(ParentPanel, CHeroInfoLeftPanel.EBoardType.Equip);
        // Both handlers run on every tab request. The first swaps boards for types in
        // mBoardMapping, and the second reacts only to Artisan.
        mLeftPanel.OnRequestChangeBoard += mLeftPanel_OnRequestChangeBoard;
        mLeftPanel.OnRequestChangeBoard += mLeftPanel_OnRequestChangePanel;
		mLeftPanel.OnInit ();
		// init right panel
		mRightPanel = new CHeroInfoRightPanel (ParentPanel,this);
		mRightPanel.OnInit ();
		// init star
		GameObject aStars = CGameUtility.FindObject (ParentPanel,"Stars");
		mListStar.Clear ();
		mListStarImage.Clear ();
		// Children are looked up as Star_0, Star_1 and so on up to the child count, so the prefab
		// must name them that way. Each one also needs a child named Star that holds the filled
		// image.
		for (int i = 0; i < aStars.transform.childCount; ++i) {
			GameObject aTemp = CGameUtility.FindObject (aStars,"Star_"+i);
			mListStar.Add (aTemp);
            mListStarImage.Add(CGameUtility.FindObject(aTemp, "Star").GetComponent<Image>());
		}

		aStars = CGameUtility.FindObject (ParentPanel,"Stars_Un");
		mListStarUn.Clear ();
		for (int i = 0; i < aStars.transform.childCount; ++i) {
			mListStarUn.Add (CGameUtility.FindObject (aStars, "Star_" + i));
		}
        // Only the equip board's grade-up event is handled; it refreshes the grade shown on the
        // right panel.
        mBoardMapping[CHeroInfoLeftPanel.EBoardType.Equip].OnGradeUp += CHeroInfoPanelV2_OnGradeUp;    
    }

	public override void OnUpdateUGUI (float deltaTime)
	{
		mLeftPanel.OnUpdate (deltaTime);
		if (mIsWantRotate ) {
			// save began touch
			if (Input.GetMouseButtonDown (0)) {
				mIsRotating = false;
				mCurSpeed = 0;
				mBeginTouchX = Input.mousePosition.x;
			} else if (Input.GetMouseButtonUp (0)) {
				mIsRotating = false;
				mRotateReturnSpeed = 500;
				mCountToReturnRotation = 75;
			} else if (!mIsRotating) {
				// A drag becomes a rotation once the horizontal distance passes a fiftieth of the
				// screen width, using integer division; that is 21 pixels on a screen 1080 wide.
				int aFixData = (int)Mathf.Abs (Input.mousePosition.x - mBeginTouchX);
				if (aFixData > (Screen.width / 50)) {
					mIsRotating = true;
				}
			} else {
				// While dragging, the speed follows the negated mouse axis, is damped by 0.95 each
				// frame, and adds into the yaw angle.
				mCurSpeed -= Input.GetAxis ("Mouse X");
				mCurSpeed *= 0.95f;
				mCurRotateX +=  mCurSpeed;
				mCurRotation.y =  mCurRotateX;
				mRightPanel.GetModelDummy ().transform.localEulerAngles = mCurRotation;
			}
		} else if (mCurSpeed != 0) {
			mCurSpeed *= 0.98f;
			mCurRotateX += mCurSpeed;
			mCurRotation.y = mCurRotateX;
			mRightPanel.GetModelDummy ().transform.localEulerAngles = mCurRotation;
			mCountToReturnRotation = 75;
			if (-1 < mCurSpeed && mCurSpeed < 1) {
				mCurSpeed = 0;
			}
		} else if (mCountToReturnRotation <= 0 && mCurRotateX != 0) {
			mCurRotateX %= 360f;
			mRotateReturnSpeed = mRotateReturnSpeed / 2;
			int aDir = (int)Mathf.Clamp (Mathf.Abs (mCurRotateX)* 5 + mRotateReturnSpeed, 15, 1000);
			if (mCurRotateX > 3) {
				mCurRotateX -= deltaTime * aDir;
			} else if (mCurRotateX < -3) {
				mCurRotateX += deltaTime * aDir;
			} else {
				mCurRotateX = 0;
			}
			mCurRotation.y = mCurRotateX;
			mRightPanel.GetModelDummy ().transform.localEulerAngles = mCurRotation;
		} else {
			// Counts down the wait, and keeps decrementing while the model rests at zero.
			mCountToReturnRotation--;
		}
		// When the countdown reaches 0, State is set back to 0. One more frame takes it to -1,
		// which allows taps again.
		if (mCountToAnimIdle >= 0) {
			mCountToAnimIdle--;
			if (mCountToAnimIdle == 0 && mRightPanel.GetModel() != null) {
				Animator aAnimator = mRightPanel.GetModel ().GetComponent<Animator> ();
				if (aAnimator != null)
					aAnimator.SetInteger ("State", 0);
			}
		}
        // The skill board is updated every frame, whether or not it is the active board.
        mBoardMapping[CHeroInfoLeftPanel.EBoardType.Skill].OnUpdateUGUI(deltaTime);
        // Escape goes back only when no popup is showing and no tutorial is running.
        if (Input.GetKeyDown(KeyCode.Escape) && !CUGUIManager.Instance.IsPopupOnScene() && !JUserProfile.Instance.IsTutorial())
        {
            this.OnClickBack(null);
        }
        if (mActiveBoard != null)
        {
            mActiveBoard.OnUpdateUGUI(deltaTime);
        }
        // m_pAutoCastComponent is created in OnEnter, so this line needs OnEnter to have run
        // first.
        m_pAutoCastComponent.LateUpdate();
	}

    void mLeftPanel_OnRequestChangeBoard(CHeroInfoLeftPanel.EBoardType type)
    {
        // An unknown or null type leaves the current board as it is. Otherwise the old board is
        // hidden before the new one is shown and entered.
        if (mBoardMapping.ContainsKey(type) && mBoardMapping[type] != null)
        {
            if (mActiveBoard != null)
            {
                mActiveBoard.OnInvisible();
                mActiveBoard.SetActive(false);
            }
            mBoardMapping[type].SetActive(true);
            mBoardMapping[type].OnEnter();
            mActiveBoard = mBoardMapping[type];
        }
    }
	void mLeftPanel_OnRequestChangePanel(CHeroInfoLeftPanel.EBoardType type)
	{
		// The hero is stored for the artisan panel before the level check, so it is saved even
		// when the panel stays locked.
		if (type == CHeroInfoLeftPanel.EBoardType.Artisan) {
			//check unlock progression popup
			CUserCache.SetArtisanSelectedHero(GetChosenChar()._ID);
			JUnlockProgression aUnlockProgression = CDataManager.Instance.GetUnlockProgression ("Unlock_Artisan");
			// Below the unlock level, a dialog shows the feature text and the required level, and
			// the panel is not opened.
			if (JUserProfile.Instance.Level < aUnlockProgression.Level) {
				CDialog0ButtonPopup aLockLevelPopup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup ("Dialog0ButtonPopup", string.Empty);
				aLockLevelPopup.SetContent (CLanguageManager.LoadKey (aUnlockProgression.Info) + " <color=#FFFFFFFF>" + string.Format (CLanguageManager.LoadKey ("_main_contentUnlockat"), aUnlockProgression.Level) + "</color>",false);
				return;
			}
			if (!CUGUIManager.Instance.CheckIsPanelCurrent ("ArtisanPanel"))
				CUGUIManager.Instance.ShowPanelOfScene ("ArtisanPanel",true);
		}
	}

    private void OnButtonCharacterRelease(PointerEventData arg0)
	{
		mIsWantRotate = false;
	}

    private void OnButtonCharacterPress(PointerEventData arg0)
	{
		mIsWantRotate = true;
	}

    public override void OnEnter()
    {
		base.OnInit();
		ParentPanel.SetActive(true);
		isBeginFlushAction = false;
		isFlushActionComplete = false;
		mBack.OnButtonClick.AddListener (OnClickBack);
		mLeftPanel.OnEnter (true);
		mRightPanel.OnEnter ();
		CUGUIManager.Instance.HUDPanel.SetActiveTopBar (true, false, true, true, true, true, true, false, false, false, false, false,false);
		CUGUIManager.Instance.HUDPanel.SetActiveBotBar (false, true, true);
		mButtonCharacter.OnButtonClick.AddListener (OnButtonCharacterClick);
		mButtonCharacter.OnButtonPress.AddListener(OnButtonCharacterPress);
		mButtonCharacter.OnButtonRelease.AddListener(OnButtonCharacterRelease);
		mParticle.SetActive (true);
		// Pushes this panel onto the manager's flow; OnClickBack later shows the panel that
		// GetPopFlow returns.
		CUGUIManager.Instance.PushFlow (this);
		LoadStar ();
		SetProjectionCamera(true);
        m_pAutoCastComponent = new CAutoCastCompoment(null);
	}
	private void OnButtonCharacterClick(PointerEventData arg0)
	{
		// content onEvent Button click
		if (mCountToAnimIdle < 0 && mRightPanel.GetModel () != null) {
			Animator aAnimator = mRightPanel.GetModel ().GetComponent<Animator> ();
			if (aAnimator.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) {
				mCountToAnimIdle = 15;
				aAnimator.SetInteger ("State", 25);
				// Picks 0–2 and moves up by one if the pick equals the last one; with last 2 and a
				// roll of 2, the result is 0.
				int checkLastAnim = CGameUtility.RandomInRange (0, 100) % 3;
				if (mLastAnim == checkLastAnim) {
					checkLastAnim = (checkLastAnim + 1) % 3;
				}
				mLastAnim = checkLastAnim;
				aAnimator.SetInteger ("Relax", mLastAnim);
			}
		}
	}
    
    private void OnClickBack(PointerEventData arg0)
    {
        if (JUserProfile.Instance.IsTutorial())
        {
        	CTutorialManager.Instance.HideTutorial();
        }
        CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.GetPopFlow(), true);
    }

	public override bool OnInvisible()
    {
		// The first call shows the loading popup and starts the flush. Every call returns false
		// until OnFlushActionComplete sets the flag; after that the call detaches listeners and
		// returns true.
		if (!isBeginFlushAction)
        {
            CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
            isFlushActionComplete = false;
			isBeginFlushAction = true;
			JAccount.Instance.FlushAction(OnFlushActionComplete);
        }
        if (!isFlushActionComplete)
		{
            return false;
        }
        this.ResetEvent();
        return true;
    }

    /// <summary>
    /// Hides both panels and the particle, drops every button listener, and hides the active board
    /// without deactivating it.
    /// </summary>
    private void ResetEvent()
    {
		mLeftPanel.OnInvisible ();
		mRightPanel.OnInvisible ();

		mBack.OnButtonClick.RemoveAllListeners();
		mButtonCharacter.OnButtonClick.RemoveAllListeners();
		mButtonCharacter.OnButtonPress.RemoveAllListeners();
		mButtonCharacter.OnButtonRelease.RemoveAllListeners();
		mParticle.SetActive (false);
        if (mActiveBoard != null)
        {
            mActiveBoard.OnInvisible();
        }     
    }

	/// <summary>
	/// Runs the same way on success or failure, because res is not read, so a failed flush still
	/// lets the panel close.
	/// </summary>
	private void OnFlushActionComplete(bool res)
	{
		this.isFlushActionComplete = true;
        CUGUIManager.Instance.HideLoading();
	}
	
	/// <summary>
	/// RefreshAllBegin and RefreshAllEnd go as a pair: Begin removes the listeners and End adds
	/// them again, so End on its own would register each handler twice.
	/// </summary>
	public void RefreshAllBegin()
	{
        this.ResetEvent();
	}
	public void RefreshAllEnd()
	{
		// Resets the model's yaw and any spin, but only when a model dummy exists.
		if (mRightPanel.GetModelDummy () != null) {
			mRightPanel.GetModelDummy ().transform.localEulerAngles = Vector3.zero;
			mCurRotateX = 0;
			mCurSpeed = 0;
		}
		mLeftPanel.OnEnter (false);
		mRightPanel.OnEnter ();
		mBack.OnButtonClick.AddListener (OnClickBack);
		mButtonCharacter.OnButtonClick.AddListener (OnButtonCharacterClick);
		mButtonCharacter.OnButtonPress.AddListener(OnButtonCharacterPress);
		mButtonCharacter.OnButtonRelease.AddListener(OnButtonCharacterRelease);
		// Turning the effect off and then on runs its activation again.
		mParticle.SetActive (false);
		mParticle.SetActive (true);
		if (mActiveBoard != null) {
			mActiveBoard.OnEnter ();
		}     
	}

    void CHeroInfoPanelV2_OnGradeUp()
    {
		mRightPanel.RefreshGrade();
    }

	/// <summary>
	/// Shows MaxStar slots and fills the first Star of them; with MaxStar 5 and Star 3, five slots
	/// are shown and three are filled.
	/// </summary>
	public  void LoadStar()
	{
		int currentStar = GetChosenChar().Star;
		int maxstar = GetChosenChar ().QualityInfo.MaxStar;
        // Indexes mListStar with the same i, so Stars needs at least as many children as Stars_Un.
        for (int i = 0; i < mListStarUn.Count; i++)
        {
			mListStarUn[i].SetActive(i < maxstar);
			mListStar[i].SetActive(i < maxstar);
		}
		for (int i = 0; i < mListStarImage.Count; i++)
        {
			if (i < currentStar)
			{
                mListStarImage[i].enabled = true;
            }
			else
            {
                mListStarImage[i].enabled = false;
            }
        }
        if(JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.LoadTutorialMenu(this ,false ,GetChosenChar().IsHero() ,false);
        }
	}
	public JCharacter GetChosenChar()
	{
		// Heroes come first and pets follow. With 5 heroes, index 6 selects ListPet[1].
		if (CUserCache.MemCache_CharacterSelectionIndex >= JUserProfile.Instance.ListHero.Count) {
			return JUserProfile.Instance.ListPet [CUserCache.MemCache_CharacterSelectionIndex - JUserProfile.Instance.ListHero.Count];
		}
		return JUserProfile.Instance.ListHero [CUserCache.MemCache_CharacterSelectionIndex];
	}
}
