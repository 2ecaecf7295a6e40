/*
 * Shows the hint popup for one crusade pack. SetPack must be called with the pack number before
 * the popup enters, because OnEnter loads the package info for that pack's first level and closes
 * at once when none exists. OnEnter fills the elemental icons and OnVisible the localized texts.
 * OnUpdateUGUI then builds the suggested hero list three entries per frame from pooled items and
 * returns any surplus items when it finishes. OnExit returns every hero item to the pool and
 * empties the list.
 */
using UnityEngine;
using System.Collections.Generic;


public class CCrusadeHintPopup : CUGUIBase
{
	private JCrusadePackageInfo mPackInfo;

	private CUGUIScrollView	mBoard;

	private GameObject		mElemental2x;
	private GameObject		mElemental4x;

	private UnityEngine.UI.Text	mName;
	private UnityEngine.UI.Text	mHint;
	private UnityEngine.UI.Text	mDescription;
	private UnityEngine.UI.Text	mCondition;

	private CUGUIButton		mDim;
	private CUGUIButton		mExit;

	/// <summary>
	/// Set by SetPack; stays 0 if SetPack was never called.
	/// </summary>
	private int				mCurrentPackID;
	
	/// <summary>
	/// One-based load progress: the next hero to load is at index value - 1, and 0 means no load is
	/// running.
	/// </summary>
	private int				mCountHeroLoaded;

	/// <summary>
	/// Number of hero slots filled so far in this load, and the next slot of mListHero to use.
	/// </summary>
	private int				mCountHeroShown;

	private List<CUGUIButtonCharacter>	mListHero = new List<CUGUIButtonCharacter>();

	public CCrusadeHintPopup( int id, string name, CUGUIManager.UGUIState state ) : base( id, name, state, string.Empty ) {}

	public override void OnInit()
	{
		base.OnInit();

		ParentPanel = CGameUtility.FindObject( PopupPanel, "PopupCrusadeHint" );
		if( ParentPanel == null )
		{
			OnCreate( "PopupCrusadeHint" );
			ParentPanel = CGameUtility.FindObject( PopupPanel, "PopupCrusadeHint" );
		}

		mDim = CGameUtility.FindObjectChild( ParentPanel, "Dim" ).GetComponent<CUGUIButton>();

		GameObject panel = CGameUtility.FindObjectChild( ParentPanel, "Panel" );
		mName = CGameUtility.FindObject( panel, "Pack" ).GetComponent<UnityEngine.UI.Text>();
		mExit = CGameUtility.FindObjectChild( panel, "Exit" ).GetComponent<CUGUIButton>();

		GameObject hintBox = CGameUtility.FindObjectChild( panel, "HintBox" );
		mElemental2x = CGameUtility.FindObject( hintBox, "Grid2x" );
		mElemental4x = CGameUtility.FindObject( hintBox, "Grid4x" );

		mBoard = CGameUtility.FindObjectChild( hintBox, "Heroes" ).GetComponent<CUGUIScrollView>();
		mHint = CGameUtility.FindObject( hintBox, "Hint" ).GetComponent<UnityEngine.UI.Text>();

		GameObject storyBox = CGameUtility.FindObjectChild( panel, "StoryBox" );
		mDescription = CGameUtility.FindObject( storyBox, "Text" ).GetComponent<UnityEngine.UI.Text>();
		mCondition = CGameUtility.FindObjectChild( storyBox, "Condition" ).GetComponent<UnityEngine.UI.Text>();
	}

	public override void OnEnter()
	{
		ParentPanel.SetActive( true );

		mDim.OnButtonClick.RemoveAllListeners();
		mExit.OnButtonClick.RemoveAllListeners();

		mDim.OnButtonClick.AddListener( OnClickClose );
		mExit.OnButtonClick.AddListener( OnClickClose );

		// Info is looked up by the pack's first level, e.g. pack 3 gives 301.
		mPackInfo = CDataManager.Instance.GetCrusadePackageInfo( mCurrentPackID * 100 + 1 );
		if( mPackInfo == null )
		{
			OnClickClose( null );
			return;
		}

		_LoadHints();

		// Starting the counter at 1 makes OnUpdateUGUI begin loading on the next frame.
		mCountHeroLoaded = 1;
		mCountHeroShown = 0;
		CUGUIManager.Instance.IsShowLoading();
	}

	public override bool OnVisible()
	{
		_LoadInfo();

		return true;
	}

	public override void OnExit()
	{
		mDim.OnButtonClick.RemoveAllListeners();
		mExit.OnButtonClick.RemoveAllListeners();

		// Walks backwards so removing an entry never shifts one that is still to be visited.
		for( int i = mListHero.Count - 1; i >= 0; --i )
		{
			CPoolerManager.Instance.ReturnUGUI( mListHero[i].gameObject );
			mBoard.RemoveItem( mListHero[i].gameObject );
			mListHero.Remove( mListHero[i] );
		}
	}

	public override void OnUpdateUGUI( float deltaTime )
	{
		if( mCountHeroLoaded > 0 )
		{
			int count = mPackInfo.ListSuggestedHero.Count;

			int quantityHeroLoad = 3;
			JCharacter jhero = null;
			JCharacterInfo infoHero = null;
			for( int i = 0; i < quantityHeroLoad; ++i )
			{
				// The counter advances on every pass even when the index is past the list or the
				// hero info is missing, so unknown heroes are skipped without using up a slot.
				int index = mCountHeroLoaded - 1;
				if( index < count )
				{
					infoHero = CDataManager.Instance.GetCharacterInfo( mPackInfo.ListSuggestedHero[index] );
					if( infoHero != null )
					{
						// A pooled item is taken only when no slot is left to reuse.
						if( mCountHeroShown >= mListHero.Count )
						{
							GameObject clone = CPoolerManager.Instance.UseUGUI( "SampleHeroV2" );
							mBoard.AddItem( clone );
							mListHero.Add( clone.GetComponent<CUGUIButtonCharacter>() );
						}

						CUGUIButtonCharacter hero = mListHero[mCountHeroShown++];
						hero.Init( false );

						// Owned heroes show the profile's data in colour; unowned ones show base
						// info, grey, with level and grade -1.
						jhero = JUserProfile.Instance.GetCharacter( infoHero._ID );
						if( jhero != null )
						{
							hero.SetData( jhero );
							hero.SetGray( false );
							hero.SetRevival( false );
						}
						else
						{
							hero.SetInfo( infoHero );
							hero.SetLevel( -1 );
							hero.SetGrade( -1 );
							hero.SetRevival( false );
							hero.SetGray( true );
						}
					}
				}

				mCountHeroLoaded++;
			}
		
			// Example with 7 heroes: frames load indices 0 to 2, then 3 to 5, then 6 plus two
			// empty passes, and the counter reaches 10, which ends the load. With no heroes, the
			// first frame ends it.
			if( mCountHeroLoaded > count )
			{
				mCountHeroLoaded = 0;

				// Slots beyond those filled are returned to the pool and removed from the board
				// and the list.
				for( int i = mCountHeroShown; i < mListHero.Count; ++i )
				{
					CPoolerManager.Instance.ReturnUGUI( mListHero[i].gameObject );
					mBoard.RemoveItem( mListHero[i].gameObject );
				}
				mListHero.RemoveRange( mCountHeroShown, mListHero.Count - mCountHeroShown );

				mBoard.Reposition( true );
				mBoard.MoveToStartInstance();

				CUGUIManager.Instance.HideLoading();
			}
		}

		// Escape closes the popup except during the tutorial.
		if( Input.GetKeyDown( KeyCode.Escape ) && !JUserProfile.Instance.IsTutorial() )
		{
			OnClickClose( null );
		}
	}

	private void OnClickClose( UnityEngine.EventSystems.PointerEventData arg0 )
	{
		// Closes by setting State to OnExit rather than calling OnExit directly.
		State = CUGUIManager.UGUIState.OnExit;
	}

	public void SetPack( int packID )
	{
		mCurrentPackID = packID;
	}

	private void _LoadHints()
	{
		// Icon names are separated by '|' and fill the four-slot grid in order, with unused slots
		// hidden; e.g. "a|b" shows slots 0 and 1 and hides slots 2 and 3.
		string[] _ElementalReward = mPackInfo.ElementalsAvatar.Split( '|' );
		if( _ElementalReward.Length >= 1 )
		{
			mElemental2x.SetActive( false );
			mElemental4x.SetActive( true );

			for( int i = 0; i < 4; ++i )
			{
				GameObject elemental = mElemental4x.transform.GetChild( i ).gameObject;
				if( i < _ElementalReward.Length )
				{
					elemental.SetActive( true );
					elemental.GetComponent<UnityEngine.UI.Image>().sprite = CUGUIAssetManager.LoadAvatar( _ElementalReward[i] );
				}
				else
				{
					elemental.SetActive( false );
				}
			}
		}
		else
		{
			mElemental2x.SetActive( true );
			mElemental4x.SetActive( false );

			for( int i = 0; i < 2; ++i )
			{
				GameObject elemental = mElemental2x.transform.GetChild( i ).gameObject;
				if( i < _ElementalReward.Length )
				{
					elemental.SetActive( true );
					elemental.GetComponent<UnityEngine.UI.Image>().sprite = CUGUIAssetManager.LoadAvatar( _ElementalReward[i] );
				}
				else
				{
					elemental.SetActive( false );
				}
			}
		}
	}

	private void _LoadInfo()
	{
		mName.text = CLanguageManager.LoadKey( mPackInfo.Name );
		mDescription.text = CLanguageManager.LoadKey( mPackInfo.Description );
		mCondition.text = CLanguageManager.LoadKey( mPackInfo.Condition );
		// The hint key is built from the pack number, e.g. pack 3 gives "_cs_contentLosePack3".
		mHint.text = CLanguageManager.LoadKey( "_cs_contentLosePack" + mCurrentPackID );
	}
}
