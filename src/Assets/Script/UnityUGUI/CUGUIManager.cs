/*
 * Runs the game's whole UGUI layer as one long-lived singleton component that is driven frame by
 * frame from Update. It keeps three fixed scenes, each an ordered list of panels, and steps a
 * scene state machine that fades the screen, tears down panels, unloads assets, loads the next
 * level and then brings panels back up one per frame. Inside the current scene, one active panel,
 * three popup queues and the HUD each run their own lifecycle of enter, visible, update, exit,
 * invisible and idle. Callers only request changes by setting the next scene, panel or popup, and
 * Update carries them out over later frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using static JEventManager;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// The singleton lives on its own GameObject, created by Init. Update runs five stages in a fixed
/// order: touch effect, scene, panel, popups, then HUD.
/// </summary>
public class CUGUIManager : MonoBehaviour
{
	#region PUBLIC

	/// <summary>
	/// Stages of a scene change, in the order UpdateScene walks them. UnLoad tears down the old
	/// scene. PreLoad and Load start the level load. PosLoad, PosLoadInit and PosLoadComplete
	/// rebuild the panels. Playing is the resting state, and it holds until NextUGUIScene's name
	/// differs from the current one.
	/// </summary>
	public enum SceneState
	{
		UnLoad,
		PreLoad,
		Load,
		PosLoad,
		PosLoadInit,
		PosLoadComplete,
		Playing
	}

	/// <summary>
	/// Lifecycle step of a panel, popup or HUD. Each updater calls the matching hook and moves on.
	/// OnEnter and OnExit always advance after one frame. OnVisible and OnInvisible advance only
	/// when their hook returns true. OnIdle ends the cycle.
	/// </summary>
	public enum UGUIState
	{
		OnEnter,
		OnVisible,
		OnUpdateUGUI,
		OnInvisible,
		OnExit,
		OnIdle
	}

	/// <summary>
	/// A named group of panels that are loaded and torn down together. The last ListPanel entry is
	/// used as the HUD, and the first entry is the default panel.
	/// </summary>
	public class CUGUIScene
	{
		public string Name;
		public SceneState State;

		/// <summary>
		/// Order matters here. Index 0 is shown when no specific panel is requested, and the last
		/// index is handed to ActiveHUD, so a scene with no HUD ends its list with null.
		/// </summary>
		public List<CUGUIBase> ListPanel = new List<CUGUIBase>();

		public Animator AnimFadeIn;
		public Animator AnimFadeOut;

        /// <summary>
        /// Passed to JAutoQualitySetting once the scene reaches Playing.
        /// </summary>
        public JAutoQualitySetting.EGameState QualityGameState;

		public CUGUIScene(string name, SceneState state)
		{
			Name = name;
			State = state;
		}

		/// <summary>
		/// Looks up the "FadeIn" child of "CanvasOnTop" the first time it is needed, activates it,
		/// caches its Animator and then plays the "FadeIn" state. If the object is missing, nothing
		/// plays.
		/// </summary>
		public void FadeIn()
		{
			if (AnimFadeIn == null)
			{
				GameObject objFadeIn = CGameUtility.FindObjectChild(GameObject.Find("CanvasOnTop"), "FadeIn");
				if (objFadeIn != null)
				{
					objFadeIn.SetActive(true);
					AnimFadeIn = objFadeIn.GetComponent<Animator>();
				}
			}

			if (AnimFadeIn != null)
			{
                AnimFadeIn.Play("FadeIn");
            }
		}

		/// <summary>
		/// Plays "FadeOut" on the fade-out animator and also plays the "FadeOut" state on the
		/// fade-in animator. Both animators are looked up lazily from "CanvasOnTop" in the same way
		/// FadeIn does it.
		/// </summary>
		public void FadeOut()
		{
			if (AnimFadeOut == null)
			{
				GameObject objFadeOut = CGameUtility.FindObjectChild(GameObject.Find("CanvasOnTop"), "FadeOut");
				if (objFadeOut != null)
				{
					objFadeOut.SetActive(true);
					AnimFadeOut = objFadeOut.GetComponent<Animator>();
				}
			}


			if (AnimFadeOut != null)
			{
                AnimFadeOut.Play("FadeOut");
            }

			if (AnimFadeIn == null)
			{
				GameObject objFadeIn = CGameUtility.FindObjectChild(GameObject.Find("CanvasOnTop"), "FadeIn");
				if (objFadeIn != null)
				{
					objFadeIn.SetActive(true);
					AnimFadeIn = objFadeIn.GetComponent<Animator>();
				}
			}

			if (AnimFadeIn != null)
			{
                AnimFadeIn.Play("FadeOut");
            }

		}

		/// <summary>
		/// UpdateScene polls this while in UnLoad, so the teardown only starts once the screen is
		/// fully covered.
		/// </summary>
		public bool IsFadeInDone()
		{
			return CGameUtility.CheckAnimationDone(AnimFadeIn, "FadeIn");
		}

		/// <summary>
		/// Checks the "FadeOut" state on the AnimFadeIn animator, which is the animator that
		/// FadeOut also drives with that state.
		/// </summary>
		public bool IsFadeOutDone()
		{
			return CGameUtility.CheckAnimationDone(AnimFadeIn, "FadeOut");
		}
	}

	/// <summary>
	/// Single instance plus its host object. Init creates them under a lock, so two threads that
	/// race past the first null check still create only one manager.
	/// </summary>
	private static CUGUIManager s_Instance = null;
	private static GameObject s_SingletonGameObject = null;
	/// <summary>
	/// Name of the scene to start in. Awake reads it through ConfigFor1stStart.
	/// </summary>
	private static string defaultSceneName;
	static object s_SingletonLock = new object();
	/// <summary>
	/// Creates the manager once. A later call, even with a different sceneName, returns at once and
	/// has no effect.
	/// </summary>
	public static void Init(string sceneName = "")
	{
		if (s_Instance != null)
		{
			return;
		}
		lock (s_SingletonLock)
		{
			if (s_Instance != null)
			{
				return;
			}

			// This must be set before AddComponent, because Unity runs Awake inside AddComponent
			// and Awake reads defaultSceneName to choose the first scene.
			defaultSceneName = sceneName; // default scene name
			s_SingletonGameObject = new GameObject ();
			s_Instance = s_SingletonGameObject.AddComponent<CUGUIManager>();
			s_SingletonGameObject.name = "CUGUIManager";
		}
	}

	// Public variables
	public static CUGUIManager Instance
	{
		get
		{
			if(s_Instance == null)
			{
				Init();
			}
			return s_Instance;
		}
	}

	#endregion //PUBLIC

	#region PRIVATE

	/// <summary>
	/// GameObjects registered by AddUGUIComponent and found again by name. The list is cleared on
	/// every scene unload.
	/// </summary>
	private List<GameObject> ListUGUIComponent = new List<GameObject>();
	private List<CUGUIScene> ListUGUIScene = new List<CUGUIScene>();
	/// <summary>
	/// The scene being shown versus the scene requested. UpdateScene restarts the load cycle
	/// whenever their names differ while Playing.
	/// </summary>
	private CUGUIScene CurrentUGUIScene = null;
	private CUGUIScene NextUGUIScene = null;
	/// <summary>
	/// CurrentUGUIBase is the panel being updated and NextUGUIBase is the panel requested. When
	/// they differ, the current panel runs its exit steps and is then replaced. TempUGUIBase is the
	/// previous panel, whose root is deactivated once the new panel has entered.
	/// </summary>
	private CUGUIBase CurrentUGUIHUD = null;
	private CUGUIBase CurrentUGUIBase = null;
	private CUGUIBase NextUGUIBase = null;
	private CUGUIBase TempUGUIBase = null;

	/// <summary>
	/// Three independent queues, each updated every frame. Only the head of each queue is driven,
	/// so later entries wait until the head reaches OnIdle and is dequeued.
	/// </summary>
	private Queue<CUGUIBase> QueuePopup = new Queue<CUGUIBase>();
	private Queue<CUGUIBase> QueueNotificationPopup = new Queue<CUGUIBase>();
	private Queue<CUGUIBase> QueueLoadingPopup = new Queue<CUGUIBase>();

	private CUGUIBase CurrentUGUIPopup = null;
	private CUGUIBase CurrentUGUINotificationPopup = null;
	private CUGUIBase CurrentUGUILoadingPopup = null;

	/// <summary>
	/// Navigation history of panels, kept free of duplicates by PushFlow and unwound by GetPopFlow
	/// and PopFlow.
	/// </summary>
	public Stack<CUGUIBase> StackFlow = new Stack<CUGUIBase>();

	/// <summary>
	/// True while LoadPanelAsync runs. Both ShowPanelOfScene overloads ignore requests while it is
	/// set.
	/// </summary>
	private bool isPanelLoading = false;

	/// <summary>
	/// Index of the next panel to initialise during PosLoadInit, which advances by one panel per
	/// frame.
	/// </summary>
	private int PostLoadScenePanelIndex = 0;

	public CHUDPanel HUDPanel;

	private CUGUIFollow followUI;
	/// <summary>
	/// Found under "CanvasOnTop" on first access and cached after that.
	/// </summary>
	public CUGUIFollow FollowUI
	{
		get {
			if(followUI == null)
			{
				followUI = CGameUtility.FindObject(GameObject.Find("CanvasOnTop"),"FollowUI").GetComponent<CUGUIFollow>();
			}
			return followUI;
		}
	}

	/// <summary>
	/// Set when a panel or popup enters, and cleared when one exits or the scene unloads.
	/// </summary>
	private bool isUIReady = false;

	/// <summary>
	/// Panel to show once the pending scene switch finishes. Empty means the scene's first panel.
	/// It is consumed and reset by SetScene or PosLoadInit.
	/// </summary>
	private string panelNextScene = string.Empty;

	/// <summary>
	/// Callback run once, the first time the newly shown panel reaches OnUpdateUGUI after a scene
	/// switch. It is cleared after it runs.
	/// </summary>
	private System.Action actionNextScene;

	private Camera uiCamera;
	
	/// <summary>
	/// Keeps this object across level loads, because the manager itself drives
	/// Application.LoadLevelAsync. It then builds every panel and scene definition and enters the
	/// first scene.
	/// </summary>
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		
		#region INIT_UI
		// Panel arguments: numeric id, the name used for all lookups, the starting state, and the
		// prefab name under "Prefabs/UGUI/Panels/". The name and the prefab name can differ, as
		// with the TeamSelection2DPanel variants.
		CLoginPanel mLoginPanel = new CLoginPanel(0, "LoginPanel",
		                                          UGUIState.OnIdle, "LoginPanel");
		CDLCPanel mDLCPanel = new CDLCPanel(1, "DLCPanel", UGUIState.OnIdle, "DLCPanel");
		CMainMenuPanel mMainMenuPanel = new CMainMenuPanel(2, "MainMenuPanel", UGUIState.OnIdle, "MainMenuPanel");
		CAssaultPanel mAssaultPanel = new CAssaultPanel(3, "AssaultPanel", UGUIState.OnIdle, "AssaultPanel");
		CMinePanel mMinePanel = new CMinePanel(4, "MinePanel", UGUIState.OnIdle, "MinePanel");
		CArtisanPanel mArtisanPanel = new CArtisanPanel(5, "ArtisanPanel", UGUIState.OnIdle, "ArtisanPanel");
		CUpgradeGemPanel mUpgradeGemPanel = new CUpgradeGemPanel(30, "UpgradeGemPanel", UGUIState.OnIdle, "UpgradeGemPanel");
		CCampaignMapPanel mCampaignMapPanel = new CCampaignMapPanel(6, "CampaignMapPanel", UGUIState.OnIdle, "CampaignMapPanel");
		CCrusadePackagePanel mCrusadeInfoPanel = new CCrusadePackagePanel(7, "CrusadePackagePanel", UGUIState.OnIdle, "CrusadePackagePanel");
		CCrusadeMapPanel mCrusadeMapPanel = new CCrusadeMapPanel(8, "CrusadeMapPanel", UGUIState.OnIdle, "CrusadeMapPanel");
		CTeamSelectionPanel mTeamSelectionPanel = new CTeamSelectionPanel(10, "TeamSelectionPanel", UGUIState.OnIdle, "TeamSelectionPanel");
		CAssaultAttackForceSelection2DPanel mAssaultAttackForceSelection2DPanel = new CAssaultAttackForceSelection2DPanel(151, "AssaultAttackForceSelection2DPanel", UGUIState.OnIdle, "TeamSelection2DPanel");
		CAssaultAttackTeamSelection2DPanel mAssaultAttackTeamSelection2DPanel = new CAssaultAttackTeamSelection2DPanel(152, "AssaultAttackTeamSelection2DPanel", UGUIState.OnIdle, "TeamSelection2DPanel 1");
		CAssaultDefenseTeamSelection2DPanel mAssaultDefenseTeamSelection2DPanel = new CAssaultDefenseTeamSelection2DPanel(153, "AssaultDefenseTeamSelection2DPanel", UGUIState.OnIdle, "TeamSelection2DPanel 2");
		CGuildWarAttackForceSelection2DPanel mGuildWarAttackForceSelection2DPanel = new CGuildWarAttackForceSelection2DPanel(154, "GuildWarAttackForceSelection2DPanel", UGUIState.OnIdle, "TeamSelection2DPanel 3");
		CGuildWarAttackTeamSelection2DPanel mGuildWarAttackTeamSelection2DPanel = new CGuildWarAttackTeamSelection2DPanel(155, "GuildWarAttackTeamSelection2DPanel", UGUIState.OnIdle, "TeamSelection2DPanel 4");
		CGuildsPanel		mGuildsPanel = new CGuildsPanel(100, "GuildsPanel", UGUIState.OnIdle, "GuildsPanel");
		CGuildPanel				mGuildPanel = new CGuildPanel(101, "GuildPanel", UGUIState.OnIdle, "GuildPanel");
		CGuildWarPanel				mGuildWarPanel = new CGuildWarPanel(102, "GuildWarPanel", UGUIState.OnIdle, "GuildWarPanel");
		
		// NODE
		CNodeInfoPanel mNodeInfoPanel = new CNodeInfoPanel(16, "NodeInfoPanel", 
		                                                   UGUIState.OnIdle, "NodeInfoPanel");
		// MISC
		CInventoryPanel mInventoryPanel = new CInventoryPanel(20, "InventoryPanel", 
		                                                      UGUIState.OnIdle, "InventoryPanel");
		CLotteryPanel mLotteryPanel = new CLotteryPanel(21, "LotteryPanel", UGUIState.OnIdle, "LotteryPanel");
		CTestMP mTestMP = new CTestMP(22, "TestMPPanel", UGUIState.OnIdle, "TestMPPanel");
		
		// PLAY
		CPlayPanel mPlayPanel = new CPlayPanel(23, "PlayPanel", UGUIState.OnIdle, "Play");
		
		// CHARACTER
		CCharacterSelectionPanel mCharacterSelectionPanel = new CCharacterSelectionPanel(24, "CharacterSelectionPanel", UGUIState.OnIdle, "CharacterSelectionPanel");
		
		CMailBoxPanel mMailBoxPanel = new CMailBoxPanel(25, "MailBoxPanel", UGUIState.OnIdle, "MailBoxPanel");
		CAchievementPanel mAchievementPanel = new CAchievementPanel(26, "AchievementPanel", UGUIState.OnIdle, "AchievementPanel");
		
		CHeroInfoPanel mHeroInfoPanel = new CHeroInfoPanel(27, "HeroInfoPanel", UGUIState.OnIdle, "HeroInfoPanel");
		
		CShopPanel mShopPanel = new CShopPanel(28, "ShopPanel", UGUIState.OnIdle, "ShopPanel");

		CIAPPanel mIAPPanel = new CIAPPanel(30, "IAPPanel", UGUIState.OnIdle, "IAPPanel");
		
		HUDPanel = new CHUDPanel(29, "HUDPanel", UGUIState.OnIdle, "HUDPanel");

		CStartingHeroPanel mStartingHeroPanel = new CStartingHeroPanel(31, "StartingHeroPanel", UGUIState.OnIdle, "StartingHeroPanel");
		#endregion
		
		#region INIT_SCENE
		// Scene names double as Unity level names, because the Load stage passes
		// NextUGUIScene.Name to Application.LoadLevelAsync.
		CUGUIScene mStartingupScene = new CUGUIScene("StartingupScene", SceneState.UnLoad);
		
		mStartingupScene.QualityGameState = JAutoQualitySetting.EGameState.Mainmenu;

		mStartingupScene.ListPanel.Add(mDLCPanel);
		mStartingupScene.ListPanel.Add(mLoginPanel);
		// Trailing null marks this scene as having no HUD, because the last entry is what
		// ActiveHUD receives.
		mStartingupScene.ListPanel.Add(null);
		// Panels flagged IsLoadDefault are initialised when the scene starts, in InitAllPanel or
		// in PosLoadInit. The others are only instantiated on first request.
		mDLCPanel.IsLoadDefault = true;
		mLoginPanel.IsLoadDefault = true;
		
		CUGUIScene mMainMenuScene = new CUGUIScene("MainMenuScene", SceneState.UnLoad);
		
		mMainMenuScene.QualityGameState = JAutoQualitySetting.EGameState.Mainmenu;

		mMainMenuScene.ListPanel.Add(mMainMenuPanel);
		mMainMenuScene.ListPanel.Add(mMailBoxPanel);
		mMainMenuScene.ListPanel.Add(mCharacterSelectionPanel);
		mMainMenuScene.ListPanel.Add(mHeroInfoPanel);
		mMainMenuScene.ListPanel.Add(mMinePanel);
		mMainMenuScene.ListPanel.Add(mArtisanPanel);
		mMainMenuScene.ListPanel.Add(mUpgradeGemPanel);
		mMainMenuScene.ListPanel.Add(mLotteryPanel);
		mMainMenuScene.ListPanel.Add(mGuildsPanel);
		mMainMenuScene.ListPanel.Add(mGuildPanel);
		mMainMenuScene.ListPanel.Add(mGuildWarPanel);
		mMainMenuScene.ListPanel.Add(mAchievementPanel);
		mMainMenuScene.ListPanel.Add(mShopPanel);
		mMainMenuScene.ListPanel.Add(mInventoryPanel);
		mMainMenuScene.ListPanel.Add(mCampaignMapPanel);
		mMainMenuScene.ListPanel.Add(mNodeInfoPanel);
		mMainMenuScene.ListPanel.Add(mCrusadeMapPanel);
		mMainMenuScene.ListPanel.Add(mCrusadeInfoPanel);
		mMainMenuScene.ListPanel.Add(mAssaultPanel);
		mMainMenuScene.ListPanel.Add(mAssaultAttackForceSelection2DPanel);
		mMainMenuScene.ListPanel.Add(mAssaultAttackTeamSelection2DPanel);
		mMainMenuScene.ListPanel.Add(mAssaultDefenseTeamSelection2DPanel);
		mMainMenuScene.ListPanel.Add(mGuildWarAttackForceSelection2DPanel);
		mMainMenuScene.ListPanel.Add(mGuildWarAttackTeamSelection2DPanel);
		mMainMenuScene.ListPanel.Add(mTeamSelectionPanel);
		mMainMenuScene.ListPanel.Add(mTestMP);
		mMainMenuScene.ListPanel.Add(mIAPPanel);
        mMainMenuScene.ListPanel.Add(mStartingHeroPanel);
        
		// HUDPanel is added last so that it becomes the scene's HUD.
		mMainMenuScene.ListPanel.Add(HUDPanel);
		mMainMenuPanel.IsLoadDefault = true;
		mMailBoxPanel.IsLoadDefault = true;
		HUDPanel.IsLoadDefault = true;


        // When a panel enters, PreloadNextPanel loads these follow-up panels in the background,
        // hidden.
        mMainMenuPanel.NextPreloadPanel.Add(mCampaignMapPanel);
        mCampaignMapPanel.NextPreloadPanel.Add(mNodeInfoPanel);
        mCharacterSelectionPanel.NextPreloadPanel.Add(mHeroInfoPanel);

        // SwitchPlayScene renames this entry to the real level name before loading it, so
        // "PlayScene01" is only the starting name.
        CUGUIScene mPlayScene = new CUGUIScene("PlayScene01", SceneState.UnLoad);

		mPlayScene.QualityGameState = JAutoQualitySetting.EGameState.Gameplay;

		mPlayScene.ListPanel.Add(mPlayPanel);
		mPlayScene.ListPanel.Add(null);
		mPlayPanel.IsLoadDefault = true;
		
		ListUGUIScene.Add(mStartingupScene);
		ListUGUIScene.Add(mMainMenuScene);
		ListUGUIScene.Add(mPlayScene);

		// Runs after the scene list is built, because it indexes ListUGUIScene.
		ConfigFor1stStart(defaultSceneName);
		#endregion

		#region INIT_EVENT
		
		InitSoundTrigger();
		
		#endregion

		// DOTween setup: recycling of tweens on by default, safe mode on, errors only in the log,
		// and room for 200 tweeners and 10 sequences.
		DG.Tweening.DOTween.Init(true, true, DG.Tweening.LogBehaviour.ErrorsOnly).SetCapacity(200, 10);
		
	}

	/// <summary>
	/// Makes the chosen scene current without any level load. It fades out, is marked Playing, and
	/// sets NextUGUIScene to the same scene so UpdateScene does not start a reload.
	/// </summary>
	private void ConfigFor1stStart(string sceneName = "")
	{
		// An empty name selects StartingupScene. Otherwise the loop keeps the last scene whose
		// name matches.
		if(sceneName == string.Empty)
		{
            CurrentUGUIScene = ListUGUIScene[0];
        }
		else
		{
            for (int i = 0; i < ListUGUIScene.Count; i++)
            {
                if (ListUGUIScene[i].Name == sceneName)
                {
                    CurrentUGUIScene = ListUGUIScene[i];
                }
            }
        }

        CurrentUGUIScene.FadeOut();
		CurrentUGUIScene.State = SceneState.Playing;
		NextUGUIScene = CurrentUGUIScene;

		// SetScene sets up the HUD, initialises the IsLoadDefault panels synchronously and picks
		// the first panel.
		SetScene(CurrentUGUIScene.Name);
	}

	/// <summary>
	/// Sets the UI drag threshold to half a centimetre in physical pixels: threshold * dpi / 2.54.
	/// At 320 dpi that is 0.5 * 320 / 2.54 = 62.99, which truncates to 62 px.
	/// </summary>
	public void SetDragThresholdByResolution()
	{
		float BlackBerry_PPI = 160f;
		float Ratio_cm_to_1_inch = 2.54f;

        float threshold = 0.5f; // 0..1
		EventSystem eventSys = GameObject.Find("EventSystem").GetComponent<EventSystem>();
		// Screen.dpi is 0 when the platform cannot report it. In that case 160 dpi is assumed,
		// which gives 0.5 * 160 / 2.54 = 31.49, or 31 px.
		if (Screen.dpi <= 0)
		{
			if (eventSys != null)
			{
				eventSys.pixelDragThreshold = (int)((threshold) * (BlackBerry_PPI) / (Ratio_cm_to_1_inch));
			}
		}
		else
		{
			if (eventSys != null)
			{
				eventSys.pixelDragThreshold = (int)((threshold) * Screen.dpi / (Ratio_cm_to_1_inch));
			}
		}
	}

	/// <summary>
	/// Shows the "Event" banner under "CanvasOnTop" for the first active announcement event whose
	/// panel list includes the current panel. UpdatePanel calls it each time a panel enters.
	/// </summary>
	public void CheckEvents()
	{
        List<JGameEvent> list = new List<JGameEvent>();
        JServerManager.Instance.EventManager.GetActiveEvent(list);

        // Without active events the banner is left exactly as it was.
        if (list.Count <= 0) return;

        GameObject obj = null;
        for (int i = 0; i < list.Count; i++)
        {
            JAnnouEvent anno = list[i] as JAnnouEvent;
            if (anno == null || anno.gameMode == null)
            {
                continue;
            }

            // The banner is hidden the first time a qualifying announcement is found, and is only
            // shown again on a match. If the banner object does not exist, the method stops.
            if (obj == null)
            {
                obj = CGameUtility.FindObjectChild(GameObject.Find("CanvasOnTop"), "Event");

                if (obj != null)
                {
                    obj.SetActive(false);
                }
                else
                {
                    return;
                }
            }

            // Panel holds '|'-separated panel names. For example, "MainMenuPanel|ShopPanel"
            // matches while either of those panels is current.
            string[] array = anno.gameMode.Panel.Split(new char[] { '|' });
            for (int j = 0; j < array.Length; j++)
            {
                if (array[j].Equals(CurrentUGUIBase.Name))
                {
                    obj.SetActive(true);

                    CGameUtility.FindObject(obj, "Time").GetComponent<Text>().text
                        = anno.gameMode.TimeInterval + " " + anno.gameMode.DateInterval;

                    CGameUtility.FindObject(obj, "EventText").GetComponent<Text>().text = anno.gameMode.Text;

                    CGameUtility.FindObject(obj, "EventImage").GetComponent<Image>().sprite = CUGUIAssetManager.LoadAvatar(anno.gameMode.Icon);

                    // Only the first matching announcement is shown.
                    return;
                }

            }
        }
    }

    public CUGUIScene GetCurrentUGUIScene()
	{
		return CurrentUGUIScene;
	}

	public CUGUIBase GetCurrentUGUIBase()
	{
		return CurrentUGUIBase;
	}
	
	/// <summary>
	/// Names must be unique. A GameObject whose name is already registered is rejected with an
	/// error and not added.
	/// </summary>
	public void AddUGUIComponent(GameObject go)
	{
		for(int i = 0; i < ListUGUIComponent.Count; i++)
		{
			if(go.name.Equals(ListUGUIComponent[i].name))
			{
				Debug.LogError("Duplicate Name Game Object: "+go.name);
				return;
			}
		}
		ListUGUIComponent.Add(go);
	}
	
	public void RemoveUGUIComponent(GameObject go)
	{
		ListUGUIComponent.Remove(go);
	}
	
	/// <summary>
	/// Returns the T component of the first registered object with this name, or null when no
	/// object matches. It can also be null when the object has no such component.
	/// </summary>
	public T GetUGUIComponentByName<T>(string name) where T : Component
	{
		for(int i = 0; i < ListUGUIComponent.Count; i++)
		{
			if(name.Equals(ListUGUIComponent[i].name))
			{
				return ListUGUIComponent[i].GetComponent<T>();
			}
		}
		return null;
	}
	
	/// <summary>
	/// Searches every scene, skipping null entries, and returns the first scene that owns a panel
	/// with this name, or null.
	/// </summary>
	public CUGUIScene GetSceneOfPanel(string panelName)
	{
		for(int j = 0; j < ListUGUIScene.Count; j++)
		{
			for(int i = 0; i < ListUGUIScene[j].ListPanel.Count; i++)
			{
				if(ListUGUIScene[j].ListPanel[i] != null && ListUGUIScene[j].ListPanel[i].Name.Equals(panelName))
				{
					return ListUGUIScene[j];
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Requests the scene's first panel by setting NextUGUIBase to OnEnter, and returns it. The
	/// dontDestroy argument is not used here.
	/// </summary>
	public CUGUIBase ShowDefaultPanelOfScene(string sceneName, bool dontDestroy = true)
	{
		for(int i = 0; i < ListUGUIScene.Count; i++)
		{
			if(ListUGUIScene[i].Name.Equals(sceneName))
			{
				NextUGUIBase = ListUGUIScene[i].ListPanel[0];
				NextUGUIBase.State = UGUIState.OnEnter;
				
				// return the active panel
				return NextUGUIBase;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Synchronous version used while a scene is being set up. A panel that is not loaded yet is
	/// instantiated from its prefab and initialised in the same frame.
	/// </summary>
	private CUGUIBase _ShowPanelOfCurrentScene(string panelName, bool dontDestroy = true)
	{
		if(dontDestroy)
		{
			for(int i = 0; i < CurrentUGUIScene.ListPanel.Count; i++)
			{
				if(CurrentUGUIScene.ListPanel[i].Name.Equals(panelName))
				{
					// new panel , create in current scene
					if(!CurrentUGUIScene.ListPanel[i].IsLoaded)
					{
						string prefabName = CurrentUGUIScene.ListPanel[i].PrefabName;
						GameObject go = (GameObject)Instantiate(CDlcUtility.GetPrefab("Prefabs/UGUI/Panels/"+prefabName, ".prefab"));

						go.name = prefabName;
						// Prefabs are parented under the "Canvas" object with worldPositionStays
						// false, so they keep their layout relative to that canvas.
						go.transform.SetParent(GameObject.Find("Canvas").transform, false);
						
						CurrentUGUIScene.ListPanel[i].OnInit();
						CurrentUGUIScene.ListPanel[i].IsLoaded = true;
					}
					
					if(HUDPanel != null)
					{
						HUDPanel.SetActiveMenu(false);
					}
					
					// when current panel = next panel , abort event
					if(CurrentUGUIBase != null && CurrentUGUIBase.Name == panelName)
					{
						return CurrentUGUIScene.ListPanel[i];
					}
					
					NextUGUIBase = CurrentUGUIScene.ListPanel[i];
					NextUGUIBase.State = UGUIState.OnEnter;
					
					// return the active panel
					return NextUGUIBase;
				}
			}
			
			// not found panel names for current scene
			return null;
		}
		else
		{
			for(int i = 0; i < CurrentUGUIScene.ListPanel.Count; i++)
			{
				if(CurrentUGUIScene.ListPanel[i].Name.Equals(panelName))
				{
					if(HUDPanel != null)
					{
						HUDPanel.SetActiveMenu(false);
					}
					
					// when current panel = next panel , abort event
					if(CurrentUGUIBase != null && CurrentUGUIBase.Name == panelName)
					{
						return CurrentUGUIScene.ListPanel[i];

					}
					
					NextUGUIBase = CurrentUGUIScene.ListPanel[i];
					NextUGUIBase.State = UGUIState.OnEnter;
					
					// return the active panel
					return NextUGUIBase;
				}
			}
			
			// not found panel names for current scene
			return null;
		}
	}
	
	/// <summary>
	/// Public entry point for changing panels. A panel in the current scene is switched to
	/// directly, and loaded asynchronously first if needed. A panel in another scene sets up a
	/// scene switch that opens it after the load. Unknown names do nothing.
	/// </summary>
	public void ShowPanelOfScene(string panelName, bool dontDestroy = true)
	{
		if(isPanelLoading) return;
		
		if(dontDestroy)
		{
			for(int i = 0; i < CurrentUGUIScene.ListPanel.Count; i++)
			{
				if(CurrentUGUIScene != null 
				   && CurrentUGUIScene.ListPanel[i] != null 
				   && CurrentUGUIScene.ListPanel[i].Name == panelName)
				{
					// The lambda captures the loop variable i. This is safe because the method
					// returns right after, so i still points at the matching panel when the load
					// finishes.
					System.Action action = () => 
					{
						NextUGUIBase = CurrentUGUIScene.ListPanel[i];
						NextUGUIBase.State = UGUIState.OnEnter;
						HideAllPopup();
						HideLoading();
					};
					
					if(!CurrentUGUIScene.ListPanel[i].IsLoaded)
					{
						List<object> dic = new List<object>();
						dic.Add(CurrentUGUIScene.ListPanel[i]);
						dic.Add(CurrentUGUIScene.ListPanel[i].PrefabName);
						dic.Add(action);
						
						// Blocks further requests until the coroutine clears the flag after
						// instantiation.
						isPanelLoading = true;
						StartCoroutine("LoadPanelAsync", dic);
					}
					else
					{
						NextUGUIBase = CurrentUGUIScene.ListPanel[i];
						NextUGUIBase.State = UGUIState.OnEnter;
						// Switching panels closes every queued normal popup and loading popup.
						// Notification popups are left running.
						HideAllPopup();
						HideLoading();
					}
					
					return;
				}
			}

			CUGUIScene scene = GetSceneOfPanel(panelName);
			if(scene != null)
			{
				SwitchScene(scene.Name, panelName);
			}
		}
		else
		{
			CUGUIScene scene = GetSceneOfPanel(panelName);
			if(scene != null)
			{
				SwitchScene(scene.Name, panelName);
			}
		}
	}
	
	/// <summary>
	/// Same as the overload above, except PostLoadCallback runs once the switch has been requested.
	/// Within the scene that happens right after the panel is requested or loaded. After a scene
	/// switch it happens when the new panel first reaches OnUpdateUGUI.
	/// </summary>
	public void ShowPanelOfScene(string panelName, System.Action PostLoadCallback, bool dontDestroy = true)
	{
		if(isPanelLoading) return;
		//+ add action after panel show.
		if(dontDestroy)
		{
			for(int i = 0; i < CurrentUGUIScene.ListPanel.Count; i++)
			{
				if(CurrentUGUIScene != null 
				   && CurrentUGUIScene.ListPanel[i] != null 
				   && CurrentUGUIScene.ListPanel[i].Name == panelName)
				{
					System.Action action = () =>
					{
						NextUGUIBase = CurrentUGUIScene.ListPanel[i];
						NextUGUIBase.State = UGUIState.OnEnter;
						HideAllPopup();
						HideLoading();

						PostLoadCallback();
					};
					
					if(!CurrentUGUIScene.ListPanel[i].IsLoaded)
					{
						List<object> dic = new List<object>();
						dic.Add(CurrentUGUIScene.ListPanel[i]);
						dic.Add(CurrentUGUIScene.ListPanel[i].PrefabName);
						dic.Add(action);
						
						isPanelLoading = true;
						StartCoroutine("LoadPanelAsync", dic);
					}
					else
					{
						action();
					}
					return;
				}
			}
			
			CUGUIScene scene = GetSceneOfPanel(panelName);
			if(scene != null)
			{
				SwitchSceneWithAction(scene.Name, PostLoadCallback, panelName);
			}
		}
		else
		{
			CUGUIScene scene = GetSceneOfPanel(panelName);
			if(scene != null)
			{
				SwitchSceneWithAction(scene.Name, PostLoadCallback, panelName);
			}
		}
	}
	
	/// <summary>
	/// Fades in, waits half a second so the fade covers the screen, then loads the prefab
	/// asynchronously, instantiates it under "Canvas" and initialises the panel. The fade out comes
	/// later, when UpdatePanel sees the panel become visible.
	/// </summary>
	private IEnumerator LoadPanelAsync(object dic)
	{
		CurrentUGUIScene.FadeIn();
		
		// wait for fade in
		yield return new WaitForSeconds(0.5f);
		
		List<object> param = dic as List<object>;
		CUGUIBase uguiBase = param[0] as CUGUIBase;
		string prefabName = param[1] as string;
		System.Action onDone = param[2] as System.Action;
		
		AsyncOperation request = CDlcUtility.GetPrefabAcsyncV2("Prefabs/UGUI/Panels/"+prefabName);
		yield return request;
		GameObject go = null;
		// CDlcUtility may return either a Resources request or an asset bundle request, and the
		// loaded asset is read from whichever type came back.
		if (request is ResourceRequest)
		{
			go = (GameObject)Instantiate(((ResourceRequest)request).asset);
		}
		else if (request is AssetBundleRequest)
		{
			go = (GameObject)Instantiate(((AssetBundleRequest)request).asset);
		}
		else
		{
			yield return 0;
		}
		
		go.name = prefabName;
		go.transform.SetParent(GameObject.Find("Canvas").transform, false);
		
		uguiBase.OnInit();
		uguiBase.IsLoaded = true;
		
		isPanelLoading = false;
		
		// return on done action
		onDone();
	}
	
	/// <summary>
	/// Uses GameObject.Find, which only finds active objects, so a loaded but hidden panel counts
	/// as absent.
	/// </summary>
	private bool CheckPanelExist(string prefabName)
	{
		GameObject go = GameObject.Find(prefabName);
		return (go == null) ? false : true;
	}

	public bool CheckIsPanelCurrent(string panelName)
	{
		if(CurrentUGUIBase != null && CurrentUGUIBase.Name == panelName)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Only records the target. The scene with this name becomes NextUGUIScene, and UpdateScene
	/// notices the name change while Playing and starts the unload and load cycle. An empty
	/// panelName keeps any panel already pending.
	/// </summary>
	private void SwitchScene(string sceneName, string panelName = "")
	{
		for(int i = 0; i < ListUGUIScene.Count; i++)
		{
			if(ListUGUIScene[i].Name.Equals(sceneName))
			{
				NextUGUIScene = ListUGUIScene[i];
			}
			
		}
		
		if(!panelName.Equals(string.Empty))
		{
			panelNextScene = panelName;
		}
	}

	/// <summary>
	/// Like SwitchScene, and also stores an action that UpdatePanel runs once the target panel is
	/// up. A null action leaves any pending action in place.
	/// </summary>
	private void SwitchSceneWithAction(string sceneName, System.Action action = null, string panelName = "")
	{
		for(int i = 0; i < ListUGUIScene.Count; i++)
		{
			if(ListUGUIScene[i].Name.Equals(sceneName))
			{
				NextUGUIScene = ListUGUIScene[i];
			}
			
		}
		
		if(!panelName.Equals(string.Empty))
		{
			panelNextScene = panelName;
		}

		if(action != null)
		{
			actionNextScene = action;
		}
	}
	
	/// <summary>
	/// Points NextUGUIScene at the scene entry whose name contains "PlayScene" or "ArenaScene" and
	/// renames it to sceneName. The Load stage then loads that level, and PosLoad finds the entry
	/// again under the new name.
	/// </summary>
	public void SwitchPlayScene(string sceneName, string panelName = "")
	{
        CChatEvent.HUDPanel = null;
        for (int i = 0; i < ListUGUIScene.Count; i++)
		{
            if (ListUGUIScene[i].Name.Contains("PlayScene") 
                || ListUGUIScene[i].Name.Contains("ArenaScene")) 
			{
				NextUGUIScene = ListUGUIScene[i];
				NextUGUIScene.Name = sceneName;
			}
		}
		
		if(!panelName.Equals(string.Empty))
		{
			panelNextScene = panelName;
		}
	}
	
	/// <summary>
	/// Makes the named scene current without loading a level: HUD first, then the default panels,
	/// then either the pending panel or the first panel. The pending panel name is reset after use.
	/// </summary>
	public void SetScene(string sceneName)
	{
		for(int i = 0; i < ListUGUIScene.Count; i++)
		{
			if(ListUGUIScene[i].Name.Equals(sceneName))
			{
				CurrentUGUIScene = ListUGUIScene[i];
				ActiveHUD(CurrentUGUIScene.ListPanel[CurrentUGUIScene.ListPanel.Count-1]);
				InitAllPanel(CurrentUGUIScene);
				if(panelNextScene.Equals(string.Empty))
				{
					CurrentUGUIBase = ShowDefaultPanelOfScene(CurrentUGUIScene.Name);
				}
				else
				{
					CurrentUGUIBase = _ShowPanelOfCurrentScene(panelNextScene);
					panelNextScene = string.Empty;
				}
			}
		}
	}
	
	/// <summary>
	/// A null argument, which comes from a scene whose list ends with null, leaves the current HUD
	/// unchanged.
	/// </summary>
	public void ActiveHUD(CUGUIBase hud)
	{
		if(hud != null)
		{
			CurrentUGUIHUD = hud;
			CurrentUGUIHUD.State = UGUIState.OnEnter;
		}
	}
	
	/// <summary>
	/// Ignores a panel already anywhere in the stack, so each panel appears at most once.
	/// </summary>
	public void PushFlow(CUGUIBase uguiBase)
	{
		if (StackFlow.Contains (uguiBase)) { 
			return;
		}
		StackFlow.Push (uguiBase);

	}
	
	/// <summary>
	/// Drops the top entry and returns the name of the one under it. For example, with C on top of
	/// B on top of A, it pops C and returns "B". When the stack is empty, or becomes empty, it
	/// returns the name of the current scene's first panel.
	/// </summary>
	public string GetPopFlow()
	{
		if (StackFlow.Count == 0) {
			return CurrentUGUIScene.ListPanel[0].Name;
		} else {
			StackFlow.Pop();
			if (StackFlow.Count == 0) {
				return CurrentUGUIScene.ListPanel[0].Name;
			} else {
				return StackFlow.Peek().Name;
			}
		}
	}

    /// <summary>
    /// Pops entries until one is named uguiBase, pops that one too and returns its name. With C on
    /// top of B on top of A, PopFlow("B") leaves only A. If no entry matches, the whole stack is
    /// emptied and the argument itself is returned.
    /// </summary>
    public string PopFlow(string uguiBase)
    {
        while (true)
        {
            if (StackFlow.Count == 0)
            {
                return uguiBase;
			}
			else
			{
				if (StackFlow.Peek().Name == uguiBase)
				{
					return StackFlow.Pop().Name;
				}
				else
				{
					StackFlow.Pop();
				}
			}
        }
    }

	/// <summary>
	/// Checks names, not references, across the whole stack without changing it.
	/// </summary>
	public bool CheckFlowExist(string uguiBase)
	{
		CUGUIBase[] array = StackFlow.ToArray();
		
		for (int i = 0; i < array.Length; i++) {
			if (array[i].Name == uguiBase) {
				return true;	
			}
		}

		return false;
	}
	
	/// <summary>
	/// Initialises and marks as loaded every IsLoadDefault panel in one frame, skipping null
	/// entries. PosLoadInit does the same work spread over frames.
	/// </summary>
	public void InitAllPanel(CUGUIScene scene)
	{
		for(int i = 0; i < scene.ListPanel.Count; i++)
		{
			if(scene.ListPanel[i] != null && scene.ListPanel[i].IsLoadDefault)
			{
				scene.ListPanel[i].OnInit();
				scene.ListPanel[i].IsLoaded = true;
			}
		}
	}
	
	/// <summary>
	/// True only if some queued normal popup has reached OnUpdateUGUI, which is normally only the
	/// head of the queue.
	/// </summary>
	public bool IsPopupOnScene(){
		CUGUIBase[] cuguiBase = QueuePopup.ToArray();
		foreach(CUGUIBase popup in cuguiBase){
			if(popup.State == UGUIState.OnUpdateUGUI){
				return true;
			}
		}
		return false;
	}
	
	// popup
	public CUGUIBase ShowPopup(string popupName, string message = "")
	{
		if (HUDPanel !=null){
			HUDPanel.SetActiveMenu(false);
		}
		
		CUGUIBase popup = CreatePopup(popupName, message);

		if(popupName.Equals("NotificationPopup"))
		{
			QueueNotificationPopup.Enqueue(popup);
		}
		else if(popupName.Equals("LoadingPopup"))
		{
			QueueLoadingPopup.Enqueue(popup);
			// Loading popups are moved to the last sibling so they draw above the other UI under
			// the same parent.
			popup.ParentPanel.transform.SetAsLastSibling();
		}
		else
		{
			QueuePopup.Enqueue(popup);
			
		}
		return popup;

	}

	/// <summary>
	/// Creates the popup and rebuilds its queue with the new popup at the head. For example, a
	/// queue of A then B becomes P, A, B. The old head keeps its current state and waits until P is
	/// dequeued.
	/// </summary>
	public CUGUIBase ShowPopupOnTop(string popupName, string message = "")
	{
		if (HUDPanel != null)
		{
			HUDPanel.SetActiveMenu(false);
		}
		
		CUGUIBase popup = CreatePopup(popupName, message);
		
		if (popupName.Equals("NotificationPopup"))
		{
            CUGUIBase[] array = QueueNotificationPopup.ToArray();
            QueueNotificationPopup.Clear();
            QueueNotificationPopup.Enqueue(popup);
            foreach (var pattern in array)
            {
                QueueNotificationPopup.Enqueue(pattern);
            }
        }
		else if (popupName.Equals("LoadingPopup"))
		{
            CUGUIBase[] array = QueueLoadingPopup.ToArray();
            QueueLoadingPopup.Clear();
            QueueLoadingPopup.Enqueue(popup);
            foreach (var pattern in array)
            {
                QueueLoadingPopup.Enqueue(pattern);
            }
            popup.ParentPanel.transform.SetAsLastSibling();
        }
		else
		{
            CUGUIBase[] array = QueuePopup.ToArray();
            QueuePopup.Clear();
            QueuePopup.Enqueue(popup);
            foreach (var pattern in array)
            {
                QueuePopup.Enqueue(pattern);
            }
            popup.ParentPanel.transform.SetAsLastSibling();
        }

		return popup;
	}
	
	/// <summary>
	/// Marks every queued normal popup with this name for exit, including ones not yet shown. Those
	/// still run their exit and invisible steps when they reach the head.
	/// </summary>
	public void HidePopup(string popupName)
	{
		CUGUIBase[] aPopups = QueuePopup.ToArray();
		
		for (int i = 0; i < aPopups.Length; i++)
		{
			if (aPopups[i].Name.Equals(popupName))
			{
				aPopups[i].State = UGUIState.OnExit;
			}
		}
	}
	
	public void HideAllPopup()
	{
		CUGUIBase[] aPopups = QueuePopup.ToArray();
		
		for (int i = 0; i < aPopups.Length; i++)
		{
			aPopups[i].State = UGUIState.OnExit;
		}
	}
	
	
	// Loading
	public CUGUIBase ShowLoading()
	{
		if (HUDPanel != null)
		{
			HUDPanel.SetActiveMenu(false);
		}
		
		CUGUIBase Loading = CreatePopup("LoadingPopup", string.Empty);
		
		QueueLoadingPopup.Enqueue(Loading);
		Loading.ParentPanel.transform.SetAsLastSibling();
		return Loading;
	}
	
	/// <summary>
	/// Marks every queued "LoadingPopup" entry for exit.
	/// </summary>
	public void HideLoading()
	{
		CUGUIBase[] aLoading = QueueLoadingPopup.ToArray();
		
		for (int i = 0; i < aLoading.Length; i++)
		{
			if (aLoading[i].Name.Equals("LoadingPopup"))
			{
				aLoading[i].State = UGUIState.OnExit;
			}
		}
	}
	
	/// <summary>
	/// Only the head of the loading queue counts, and only if it is a CLoadingPopup.
	/// </summary>
	public bool IsShowLoading()
	{
		if(QueueLoadingPopup != null && QueueLoadingPopup.Count > 0)
		{
			CUGUIBase[] aLoading = QueueLoadingPopup.ToArray();
			
			if(aLoading[0] is CLoadingPopup)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Builds and initialises a popup from its name and returns it in OnEnter state. The message
	/// argument is only passed to the dialog and toast types. Unknown names log an error and return
	/// null.
	/// </summary>
	public CUGUIBase CreatePopup(string popupName, string message = "")
	{
        switch (popupName)
        {
            case "AccountPopup": 
                { var popup = new CAccountPopup(301, "AccountPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "AssaultEnemyNodePopup":
                { var popup = new CAssaultEnemyNodePopup(302, "AssaultEnemyNodePopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "AssaultMyNodePopup":
                { var popup = new CAssaultMyNodePopup(303, "AssaultMyNodePopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "AssaultItemPopup":
                { var popup = new CAssaultItemPopup(304, "AssaultItemPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "AssaultHistoryPopup":
                { var popup = new CAssaultHistoryPopup(305, "AssaultHistoryPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "CampaignVictoryPopup":
                { var popup = new CCampaignVictoryPopup(306, "CampaignVictoryPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "GuildMemberDetailPopup":
                { var popup = new CGuildMemberDetailPopup(307, "GuildMemberDetailPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "CampaignDefeatPopup":
                { var popup = new CCampaignDefeatPopup(308, "CampaignDefeatPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "LoadingPopup":
                { var popup = new CLoadingPopup(309, "LoadingPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "Dialog0ButtonToastPopup":
                { var popup = new CDialog0ButtonToastPopup(311, "Dialog0ButtonToastPopup", UGUIState.OnEnter, message); popup.OnInit(); return popup; }
            case "Dialog0ButtonPopup":
                { var popup = new CDialog0ButtonPopup(311, "Dialog0ButtonPopup", UGUIState.OnEnter, message); popup.OnInit(); return popup; }
            case "Dialog1ButtonPopup":
                { var popup = new CDialog1ButtonPopup(312, "Dialog1ButtonPopup", UGUIState.OnEnter, message); popup.OnInit(); return popup; }
            case "Dialog2ButtonsPopup":
                { var popup = new CDialog2ButtonsPopup(313, "Dialog2ButtonsPopup", UGUIState.OnEnter, message); popup.OnInit(); return popup; }
            case "ItemEquipPopupV2":
                { var popup = new CItemEquipPopupV2(314, "ItemEquipPopupV2", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "OptionPopup":
                { var popup = new COptionPopup(315, "OptionPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "ShopItemInfo":
                { var popup = new CShopItemInfoPopupV2(316, "ShopItemInfo", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "InventorySellInfo":
                { var popup = new CInventorySellPopup(317, "InventorySellInfo", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "InventorySellAmountInfo":
                { var popup = new CInventorySellAmountPopup(350, "InventorySellAmountInfo", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "UseExp":
                { var popup = new CInventoryUseExpPopup(318, "UseExp", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "MailDetail":
                { var popup = new CMailDetailPopup(319, "MailDetail", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "CrusadeRewardPopup":
                { var popup = new CCrusadeRewardPopup(321, "CrusadeRewardPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "CrusadeRunePopup":
                { var popup = new CCrusadeRunePopup(322, "CrusadeRunePopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "CrusadeAncientPopup":
                { var popup = new CCrusadeAncientPopup(323, "CrusadeAncientPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "CrusadeRevivalPopup":
                { var popup = new CCrusadeRevivalPopup(324, "CrusadeRevivalPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "NodeMOBAPopup":
                { var popup = new CCrusadeNodePopup(325, "NodeMOBAPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "NotificationPopup":
                { var popup = new CNotificationPopup(326, "NotificationPopup", UGUIState.OnEnter, string.Empty); popup.OnInit(); return popup; }
            case "ChatPopup":
                { var popup = new CChatPopup(327, "ChatPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "ShopPackRefresh":
                { var popup = new CShopRefreshPopup(328, "ShopPackRefresh", UGUIState.OnEnter); popup.OnInit(); return popup; }
            // This popup is named "LotteryReward", not "LotteryRewardPopup", so HidePopup and
            // GetPopup must use the shorter name.
            case "LotteryRewardPopup":
                { var popup = new CLotteryRewardPopup(329, "LotteryReward", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "ShopChangeCurrencyPopup":
                { var popup = new CShopChangeCurrencyPopup(330, "ShopChangeCurrencyPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "PopupPause":
                { var popup = new CPausePopup(331, "PopupPause", UGUIState.OnEnter, string.Empty); popup.OnInit(); return popup; }
            case "RaidPopup":
                { var popup = new CRaidPopup(332, "RaidPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "UpAccPopup":
                { var popup = new CUpAccPopup(333, "UpAccPopup", UGUIState.OnEnter, string.Empty); popup.OnInit(); return popup; }
            case "DailyPopup":
                { var popup = new CDailyPopup(334, "DailyPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "PopupUpMine":
                { var popup = new CMineUpgradePopup(335, "PopupUpMine", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "PopupCollectMine":
                { var popup = new CMineCollectionPopup(335, "PopupCollectMine", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "PopupVIPInfo":
                { var popup = new CVIPInfoPopup(336, "PopupVIPInfo", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "AssaultFightPopup":
                { var popup = new CAssaultFightPopup(337, "AssaultFightPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "MainEventPopup":
                { var popup = new CMainEventPopup(338, "MainEventPopup", UGUIState.OnEnter, string.Empty); popup.OnInit(); return popup; }
            case "GuildCreatePopup":
                { var popup = new CGuildCreatePopup(339, "GuildCreatePopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "GuildPointPopup":
                { var popup = new CGuildPointPopup(340, "GuildPointPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "GuildPackWishReplyPopup":
                { var popup = new CGuildPackWishReplyPopup(341, "GuildPackWishReplyPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "GuildWishPopup":
                { var popup = new CGuildWishPopup(342, "GuildWishPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "GuildReplyPopup":
                { var popup = new CGuildReplyPopup(343, "GuildReplyPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "VIPBonusRewardPopup":
                { var popup = new CVIPBonusRewardPopup(344, "VIPBonusRewardPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "GuildNamePopup":
                { var popup = new CGuildNamePopup(345, "GuildNamePopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "GuildNoticePopup":
                { var popup = new CGuildNoticePopup(346, "GuildNoticePopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "GuildDonatePopup":
                { var popup = new CGuildDonatePopup(347, "GuildDonatePopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "ShopBlackMarketInfoPopup":
                { var popup = new CShopBlackMarketInfoPopup(348, "ShopBlackMarketInfoPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "ShopGreenMarketInfoPopup":
                { var popup = new CShopGreenMarketInfoPopup(349, "ShopGreenMarketInfoPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "MPPickHeroPopup":
                { var popup = new CMPPickHeroPopup(350, "MPPickHeroPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "ItemFindInfoPopup":
                { var popup = new CItemFindInfoPopup(351, "ItemFindInfoPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "GuildWarEnemyMemberPopup":
                { var popup = new CGuildWarEnemyMemberPopup(352, "GuildWarEnemyMemberPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "GuildWarFightPopup":
                { var popup = new CGuildWarFightPopup(353, "GuildWarFightPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "GuildWarPersonalReportPopup":
                { var popup = new CGuildWarPersonalReportPopup(354, "GuildWarPersonalReportPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "CrusadeVictoryPopup":
                { var popup = new CCrusadeVictoryPopup(355, "CrusadeVictoryPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "GuildWarHistoryPopup":
                { var popup = new CGuildWarHistoryPopup(356, "GuildWarHistoryPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "ChangeAvatarPopup":
                { var popup = new CChangeAvatarPopup(357, "ChangeAvatarPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "ChangeNamePopup":
                { var popup = new CChangeNamePopup(358, "ChangeNamePopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "CrusadeHintPopup":
                { var popup = new CCrusadeHintPopup(359, "CrusadeHintPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "EvolveQualityPopup":
                { var popup = new CEvolveQualityPopup(360, "EvolveQualityPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "LeaderboardPopup":
                { var popup = new CLeaderboardPopup(361, "LeaderboardPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "AssaultVictoryPopup":
                { var popup = new CAssaultVictoryPopup(362, "AssaultVictoryPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "AssaultBeatenPopup":
                { var popup = new CAssaultBeatenPopup(363, "AssaultBeatenPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "AssaultEndLeaguePopup":
                { var popup = new CAssaultEndLeaguePopup(364, "AssaultEndLeaguePopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "RewardPopup":
                { var popup = new CRewardPopup(365, "RewardPopup", UGUIState.OnEnter); popup.OnInit(); return popup; }
            case "AccountCustomerServices":
                { var popup = new CCustomerServicesPopup(366, "AccountCustomerServices", UGUIState.OnEnter); popup.OnInit(); return popup; }
            default: Debug.LogError("Wrong popup name: " + popupName); return null; 
        }
    }
	
	public bool IsUIReady()
	{
		return isUIReady;
	}

	/// <summary>
	/// False when there is no EventSystem. Otherwise it reports whether the pointer is over a UI
	/// object.
	/// </summary>
	public bool IsUITouched()
	{
		if(EventSystem.current == null)
		{
			return false;
		}
		
		return EventSystem.current.IsPointerOverGameObject();
	}


	/// <summary>
	/// Searches only the current scene, skipping null entries.
	/// </summary>
	public CUGUIBase GetPanel(string panelName)
	{
		for(int i = 0; i < CurrentUGUIScene.ListPanel.Count; i++)
		{
			if(CurrentUGUIScene.ListPanel[i] != null && CurrentUGUIScene.ListPanel[i].Name == panelName)
			{
				return CurrentUGUIScene.ListPanel[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns the first queued normal popup with this name, whether or not it is shown yet.
	/// </summary>
	public CUGUIBase GetPopup(string popupName)
	{
		CUGUIBase[] aPopups = QueuePopup.ToArray();
		
		for (int i = 0; i < aPopups.Length; i++)
		{
			if (aPopups[i].Name.Equals(popupName))
			{
				return aPopups[i];
			}
		}
		
		return null;
	}
	
	#endregion
	
	#region UPDATE
	
	/// <summary>
	/// Unload and level-load operations that UpdateScene polls across frames between state changes.
	/// </summary>
	private AsyncOperation m_acsyncUnLoad;
	private AsyncOperation m_acsyncLoad;
	
	
	/// <summary>
	/// The scene stage runs before the panel stage, so a panel requested during a scene change is
	/// picked up in the same frame the scene finishes setting it.
	/// </summary>
	void Update()
	{
		UpdateTouchEffect();
		
		UpdateScene();
		
		UpdatePanel(Time.deltaTime);
		UpdatePopup(Time.deltaTime);
		UpdateHUD(Time.deltaTime);
		
	}
	
	private void UpdateTouchEffect()
	{
		#region UPDATE_TOUCH_EFFECT
		// Only the two menu scenes spawn a touch particle. The point is taken from the "UICamera"
		// and pushed 50 units along z before the pooled particle is used.
		if(Input.GetMouseButtonDown(0)){
			if( CurrentUGUIScene.Name == "StartingupScene" || CurrentUGUIScene.Name == "MainMenuScene"){
				
				if(uiCamera == null)
					uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
				
				Vector3 pos = uiCamera.ScreenToWorldPoint(Input.mousePosition);
				pos += new Vector3(0,0,50);
				CPoolerManager.Instance.UseParticle(pos,"357",0,false);
			}
		}
		
		#endregion //UPDATE_TOUCH_EFFECT
	}
	
	/// <summary>
	/// Advances the scene change by at most one stage per frame. Stages that wait on a fade or an
	/// async operation stay where they are until it finishes.
	/// </summary>
	private void UpdateScene()
	{
		switch(CurrentUGUIScene.State)
		{
		case SceneState.UnLoad:
			// Waits for the fade started by Restart, so the teardown happens behind a fully
			// covered screen.
			if(!CurrentUGUIScene.IsFadeInDone()) break;
			// behind fade in	
			
			if(CurrentUGUIBase != null)
			{
				// Every panel in the scene is destroyed and marked unloaded, not only the visible
				// one, so the next visit re-instantiates them.
				CurrentUGUIBase.OnExit();
				CurrentUGUIBase.OnInvisible();
			}
			
			if(CurrentUGUIHUD != null)
			{
				CurrentUGUIHUD.OnExit();
				CurrentUGUIHUD.OnInvisible();	
			}
			
			if(CurrentUGUIScene != null)
			{
				for(int i = 0; i < CurrentUGUIScene.ListPanel.Count; i++)
				{
					if(CurrentUGUIScene.ListPanel[i] != null)
					{
						CurrentUGUIScene.ListPanel[i].OnDestroy();
						CurrentUGUIScene.ListPanel[i].IsLoaded = false;
					}
				}
			}
			
			// All panel, popup and component references are dropped, so nothing from the old scene
			// is driven by the updaters during the load.
			TempUGUIBase = null;
			CurrentUGUIHUD = null;
			CurrentUGUIBase = null;
			NextUGUIBase = null;

			ListUGUIComponent.Clear ();
			
			QueuePopup.Clear();
			QueueNotificationPopup.Clear();
			QueueLoadingPopup.Clear();

			CLanguageManager.RemoveAllLocalize ();
            CUGUIAssetManager.ReleaseTexture();
			
			// Its completion gates the PreLoad stage.
			m_acsyncUnLoad = Resources.UnloadUnusedAssets();
			
			CurrentUGUIScene.State = SceneState.PreLoad;
			isUIReady = false;
			
			break;
		case SceneState.PreLoad:
			
			if(m_acsyncUnLoad.isDone)
			{
				ManualGCCollect();
				
				CurrentUGUIScene.State = SceneState.Load;
			}
			break;
		case SceneState.Load:
			// Loads the level named by NextUGUIScene. CurrentUGUIScene still refers to the old
			// scene until PosLoad.
			m_acsyncLoad = Application.LoadLevelAsync(NextUGUIScene.Name);
			CurrentUGUIScene.State = SceneState.PosLoad;
			break;
		case SceneState.PosLoad:
			if(m_acsyncLoad.isDone)
			{
				ManualGCCollect();
				m_acsyncUnLoad = Resources.UnloadUnusedAssets();
				
				for(int i = 0; i < ListUGUIScene.Count; i++)
				{
					if(ListUGUIScene[i].Name.Equals(NextUGUIScene.Name))
					{
						// From here on the state machine runs on the newly loaded scene, whose
						// State is still Playing from earlier. It is overwritten with PosLoadInit
						// below.
						CurrentUGUIScene = ListUGUIScene[i];
					}
				}
				
				// Play scenes fade out right after the level loads, and PosLoadInit waits for that
				// fade before building panels. The other scenes fade out in PosLoadComplete.
				if (CurrentUGUIScene.Name.Contains("Play")){
					// behind fade out
					CurrentUGUIScene.FadeOut();
				}
				
				PostLoadScenePanelIndex = 0;
				CurrentUGUIScene.State = SceneState.PosLoadInit;
			}
			break;
		case SceneState.PosLoadInit:
			if(CurrentUGUIScene.Name.Contains("Play"))
			{
                if (!CurrentUGUIScene.IsFadeOutDone()) break;
            }
			
			// Handles one panel per frame. For example, a two-entry list takes two frames, and the
			// HUD and first panel are picked once the index reaches the list count.
			for(int i = 0; i < 1; i++)
			{
				if(CurrentUGUIScene.ListPanel[PostLoadScenePanelIndex] != null 
				   && CurrentUGUIScene.ListPanel[PostLoadScenePanelIndex].IsLoadDefault)
				{
					CurrentUGUIScene.ListPanel[PostLoadScenePanelIndex].OnInit();
					CurrentUGUIScene.ListPanel[PostLoadScenePanelIndex].IsLoaded = true;
				}
				
				PostLoadScenePanelIndex++;
				
				if(PostLoadScenePanelIndex >= CurrentUGUIScene.ListPanel.Count)
				{
					// Only runs after every entry has been visited, so the HUD and the shown panel
					// are already initialised.
					ActiveHUD(CurrentUGUIScene.ListPanel[CurrentUGUIScene.ListPanel.Count-1]);
					
					if(panelNextScene.Equals(string.Empty))
					{
						CurrentUGUIBase = ShowDefaultPanelOfScene(CurrentUGUIScene.Name);
					}
					else
					{
						CurrentUGUIBase = _ShowPanelOfCurrentScene(panelNextScene);
						panelNextScene = string.Empty;
					}
					
					ManualGCCollect();
					
					CurrentUGUIScene.State = SceneState.PosLoadComplete;
					break;
				}
			}
			break;
		case SceneState.PosLoadComplete:
			// Waits until the shown panel has finished becoming visible, then fades out, applies
			// the drag threshold and reports the quality state.
			if(CurrentUGUIBase.State == UGUIState.OnUpdateUGUI)
			{
				// behind fade out
				if (!CurrentUGUIScene.Name.Contains("Play")) {
					CurrentUGUIScene.FadeOut();
				}
				
				SetDragThresholdByResolution();
				CurrentUGUIScene.State = SceneState.Playing;

                JAutoQualitySetting.GetInstance().NotifyGameState(CurrentUGUIScene.QualityGameState);
            }
			break;
		case SceneState.Playing:
			// Any SwitchScene or SwitchPlayScene call that changes NextUGUIScene's name starts a
			// new unload cycle here.
			if(CurrentUGUIScene.Name != NextUGUIScene.Name)
			{
				Restart();
			}
			break;
		}
	}

	/// <summary>
	/// Starts a scene change by covering the screen. UpdateScene then waits for the fade before
	/// tearing down.
	/// </summary>
	public void Restart()
	{
		CurrentUGUIScene.State = SceneState.UnLoad;
		
		// fade in
		CurrentUGUIScene.FadeIn();
	}
	
	/// <summary>
	/// Drives the active panel's lifecycle. A panel switch takes at least three frames for the old
	/// panel (exit, invisible, idle) before the new one, already in OnEnter, starts its own steps.
	/// </summary>
	private void UpdatePanel(float deltaTime)
	{
		if(CurrentUGUIBase != null)
		{
			switch(CurrentUGUIBase.State)
			{
			case UGUIState.OnEnter:
				
				CheckEvents();
				
				CurrentUGUIBase.OnEnter();
				CurrentUGUIBase.State = UGUIState.OnVisible;
				
				// The previous panel's root is hidden only after the new panel has entered, so the
				// screen is never left without a panel between the two.
				if(TempUGUIBase != null && TempUGUIBase.ParentPanel != null)
				{
					TempUGUIBase.ParentPanel.SetActive(false);
				}

				isUIReady = true;

				PreloadNextPanel();
				break;
				
			case UGUIState.OnVisible:
				
				if(CurrentUGUIBase.OnVisible())
				{
					CurrentUGUIBase.State = UGUIState.OnUpdateUGUI;

                    // A scene switch made through SwitchSceneWithAction runs its callback here,
                    // once per switch.
                    if(actionNextScene != null)
                    {
                        actionNextScene();
                        actionNextScene = null;
                    }
					
					// Every time a panel becomes visible the scene fades out, which also ends the
					// fade that LoadPanelAsync started.
					CurrentUGUIScene.FadeOut();
				}
				break;
			case UGUIState.OnUpdateUGUI:
				
				// A newly requested panel makes the current one leave through the exit steps.
				if(NextUGUIBase == CurrentUGUIBase)
				{
                    CurrentUGUIBase.OnUpdateUGUI(deltaTime);
				}
				else
				{
					CurrentUGUIBase.State = UGUIState.OnExit;
				}
				
				break;
				
			case UGUIState.OnExit:
				
				CurrentUGUIBase.OnExit();
				CurrentUGUIBase.State = UGUIState.OnInvisible;
				isUIReady = false;
				break;
				
			case UGUIState.OnInvisible:
				
				if(CurrentUGUIBase.OnInvisible())
				{
					CurrentUGUIBase.State = UGUIState.OnIdle;
					TempUGUIBase = CurrentUGUIBase;
					// NextUGUIBase already has OnEnter set by the request, so the next frame
					// enters it.
					CurrentUGUIBase = NextUGUIBase;
				}
				break;
			case UGUIState.OnIdle:
				break;
				
			}
		}
	}
	
	/// <summary>
	/// Drives the head of each of the three popup queues, one step per frame each. A popup stays at
	/// the head until it reaches OnIdle, and is dequeued on the following frame.
	/// </summary>
	private void UpdatePopup(float deltaTime)
	{
		#region POPUP
		if(QueuePopup.Count > 0)
		{
			CurrentUGUIPopup = QueuePopup.Peek();
			switch(CurrentUGUIPopup.State)
			{
			case UGUIState.OnEnter:
				
				CurrentUGUIPopup.OnEnter();
				CurrentUGUIPopup.State = UGUIState.OnVisible;
				isUIReady = true;
				break;
				
			case UGUIState.OnVisible:
				
				if(CurrentUGUIPopup.OnVisible())
				{
					CurrentUGUIPopup.State = UGUIState.OnUpdateUGUI;
				}
				break;
			case UGUIState.OnUpdateUGUI:
				
				CurrentUGUIPopup.OnUpdateUGUI(deltaTime);
				
				break;
				
			case UGUIState.OnExit:
				
				CurrentUGUIPopup.OnExit();
				CurrentUGUIPopup.State = UGUIState.OnInvisible;
				isUIReady = false;
				break;
				
			case UGUIState.OnInvisible:
				
				if(CurrentUGUIPopup.OnInvisible())
				{
					CurrentUGUIPopup.State = UGUIState.OnIdle;
					
					// The popup's root is deactivated once it is invisible, before it is removed
					// from the queue.
					if(CurrentUGUIPopup.ParentPanel != null)
					{
						CurrentUGUIPopup.ParentPanel.SetActive(false);
					}
				}
				break;
			case UGUIState.OnIdle:
				QueuePopup.Dequeue();
				break;
			}
		}
		#endregion
		
		#region NOTIFICATION
		if(QueueNotificationPopup.Count > 0)
		{
			CurrentUGUINotificationPopup = QueueNotificationPopup.Peek();
			switch(CurrentUGUINotificationPopup.State)
			{
			case UGUIState.OnEnter:
				
				CurrentUGUINotificationPopup.OnEnter();
				CurrentUGUINotificationPopup.State = UGUIState.OnVisible;
				isUIReady = true;
				break;
				
			case UGUIState.OnVisible:
				
				if(CurrentUGUINotificationPopup.OnVisible())
				{
					CurrentUGUINotificationPopup.State = UGUIState.OnUpdateUGUI;
				}
				break;
			case UGUIState.OnUpdateUGUI:
				
				CurrentUGUINotificationPopup.OnUpdateUGUI(deltaTime);
				
				break;
				
			case UGUIState.OnExit:
				
				CurrentUGUINotificationPopup.OnExit();
				CurrentUGUINotificationPopup.State = UGUIState.OnInvisible;
				isUIReady = false;
				break;
				
			case UGUIState.OnInvisible:
				
				if(CurrentUGUINotificationPopup.OnInvisible())
				{
					CurrentUGUINotificationPopup.State = UGUIState.OnIdle;
					
					GameObject parent = CurrentUGUINotificationPopup.ParentPanel;
					if(parent != null)
					{
						parent.SetActive(false);
					}
				}
				break;
			case UGUIState.OnIdle:
				QueueNotificationPopup.Dequeue();
				break;
			}
		}
		#endregion
		
		#region LOADING
		if(QueueLoadingPopup.Count > 0)
		{
			CurrentUGUILoadingPopup = QueueLoadingPopup.Peek();
			switch(CurrentUGUILoadingPopup.State)
			{
			case UGUIState.OnEnter:
				
				CurrentUGUILoadingPopup.OnEnter();
				CurrentUGUILoadingPopup.State = UGUIState.OnVisible;
				isUIReady = true;
				break;
				
			case UGUIState.OnVisible:
				
				if(CurrentUGUILoadingPopup.OnVisible())
				{
					CurrentUGUILoadingPopup.State = UGUIState.OnUpdateUGUI;
				}
				break;
			case UGUIState.OnUpdateUGUI:
				
				CurrentUGUILoadingPopup.OnUpdateUGUI(deltaTime);
				
				break;
				
			case UGUIState.OnExit:
				
				CurrentUGUILoadingPopup.OnExit();
				CurrentUGUILoadingPopup.State = UGUIState.OnInvisible;
				isUIReady = false;
				break;
				
			case UGUIState.OnInvisible:
				
				if(CurrentUGUILoadingPopup.OnInvisible())
				{
					CurrentUGUILoadingPopup.State = UGUIState.OnIdle;
					
					GameObject parent = CurrentUGUILoadingPopup.ParentPanel;
					if(parent != null)
					{
						parent.SetActive(false);
					}
				}
				break;
			case UGUIState.OnIdle:
				QueueLoadingPopup.Dequeue();
				break;
			}
		}
		#endregion
		
	}
	
	/// <summary>
	/// Same lifecycle as the panels, but the HUD never gets OnExit from this class, so it only
	/// stops when a scene unload drops it.
	/// </summary>
	private void UpdateHUD(float deltaTime)
	{
		if(CurrentUGUIHUD != null)
		{
			switch(CurrentUGUIHUD.State)
			{
			case UGUIState.OnEnter:
				
				CurrentUGUIHUD.OnEnter();
				CurrentUGUIHUD.State = UGUIState.OnVisible;
				break;
				
			case UGUIState.OnVisible:
				
				if(CurrentUGUIHUD.OnVisible())
				{
					CurrentUGUIHUD.State = UGUIState.OnUpdateUGUI;
				}
				break;
				
			case UGUIState.OnUpdateUGUI:
				
				CurrentUGUIHUD.OnUpdateUGUI(deltaTime);
				break;
				
			case UGUIState.OnExit:
				
				CurrentUGUIHUD.OnExit();
				CurrentUGUIHUD.State = UGUIState.OnInvisible;
				break;
				
			case UGUIState.OnInvisible:
				
				if(CurrentUGUIHUD.OnInvisible())
				{
					CurrentUGUIHUD.State = UGUIState.OnIdle;
				}
				break;
			case UGUIState.OnIdle:
				break;
			}
		}
	}
	
	/// <summary>
	/// Every "SfxClick" audio event plays the named sound from the UI sound folder.
	/// </summary>
	private void InitSoundTrigger()
	{
		CAudioManager.Instance.AddAudioEvent("SfxClick", OnCommonSfxClick);
	}
	
	void OnCommonSfxClick(string sound)
	{
		CAudioManager.Instance.PlaySFX2D(CDataManager.SFX_UI_BASE_PATH, sound, false);
	}

	private void _GCCollectJob()
	{
		System.GC.Collect();
	}
	
	/// <summary>
	/// Hands a job that calls System.GC.Collect to JCore.JThread.DoJob. It is used after level and
	/// asset unloads and when the scene's panels are ready.
	/// </summary>
	public void ManualGCCollect()
	{
		JCore.JThread.DoJob(_GCCollectJob, null);
	}

    /// <summary>
    /// Starts a background load of the entering panel's follow-up panels. PreloadPanelAsync skips
    /// any that are already loaded.
    /// </summary>
    private void PreloadNextPanel()
    {
        if (CurrentUGUIBase == null || CurrentUGUIBase.NextPreloadPanel.Count == 0) return;

        bool doPreload = true;
        for(int i = 0; i < CurrentUGUIBase.NextPreloadPanel.Count; i++)
        {
            if(!CurrentUGUIBase.NextPreloadPanel[i].IsLoaded)
            {
                doPreload = true;
                break;
            }
        }

        if (doPreload)StartCoroutine("PreloadPanelAsync", CurrentUGUIBase.NextPreloadPanel);
    }

    /// <summary>
    /// Loads each unloaded panel in turn with one async request per panel. Each instance is
    /// deactivated right after it is parented under "Canvas", so it stays hidden until the panel is
    /// shown. The panel is then initialised and marked loaded, so later show requests need no load.
    /// </summary>
    private IEnumerator PreloadPanelAsync(object dic)
    {
        List<CUGUIBase> uguiBase = dic as List<CUGUIBase>;

        for (int i = 0; i < uguiBase.Count; i++)
        {
            if (uguiBase[i].IsLoaded) continue;

            string prefabName = uguiBase[i].PrefabName;

            AsyncOperation request = CDlcUtility.GetPrefabAcsyncV2("Prefabs/UGUI/Panels/" + prefabName);
            yield return request;

            GameObject go = null;
            if (request is ResourceRequest)
            {
                go = (GameObject)Instantiate(((ResourceRequest)request).asset);
            }
            else if (request is AssetBundleRequest)
            {
                go = (GameObject)Instantiate(((AssetBundleRequest)request).asset);
            }
            else
            {
                yield return 0;
            }

            go.name = prefabName;
            go.transform.SetParent(GameObject.Find("Canvas").transform, false);

            go.SetActive(false);

            uguiBase[i].OnInit();
            uguiBase[i].IsLoaded = true;
        }

        yield return 0;
    }
    #endregion
}
