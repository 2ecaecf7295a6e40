/*
 * Runs a Unity UGUI panel for three timed mines (gold, exp items and gems), whose per-level
 * capacity, countdown, amount and reward ID come from the mine config indexed by the profile's
 * mine level minus one. On entry, Refresh resets per-visit state and ProcessMineInfo rebuilds each
 * mine's earned count and remaining cooldown from server time, the stored begin time and the
 * carried pass time. Each frame, OnUpdateUGUI advances those client-side counters through the Fill
 * methods and switches collect-button handlers through ToggleCollectButton. A collect click parses
 * the mine type from the pressed object's name and sends a MineCollect online action. On a
 * successful reply the panel fills the reward content, plays effects, shows the collection popup
 * and recomputes mine info, while the public Collect*Complete methods apply earned rewards to the
 * profile and store the leftover cycle time.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using JCore;
using MOBA;

public class CMinePanel : CUGUIBase
{
	/// <summary>
	/// Visual and click states that SetCollectBtnStatus maps onto a collect button: Unavailable
	/// (locked mine, gray material), Available (outline, "no resource" dialog), FullGem (outline,
	/// "full gem" dialog) and Collectable (no material, collect handler).
	/// </summary>
	private enum MINE_STATUS: byte
	{
		Unavailable,
		Available,
		Collectable,
		FullGem
	}

	private CUGUIButton mBack;
	/// <summary>
	/// Plays the mine-level highlight or default state at the end of ProcessMineInfo, depending on
	/// IsAbleToUpgrade.
	/// </summary>
	private Animator mMinePanelAnimator;

	//// MINE SECTION
	// Gold section
	private GameObject mGoldSection;
	private Animator mGoldEffectAnimator;
	private Animator mGoldResourceAnimator;
	private Text mGoldQuantity;
	private Text mGoldTime;
	private Image mGoldProgressBar;
	private GameObject mGoldLock;

	// Exp item section
	private GameObject mExpSection;
	private Animator mExpEffectAnimator;
	private Animator mExpResourceAnimator;
	private Text mExpTime;
	private Image mExpProgressBar;
	private Text mExpValueTurn;
	private GameObject mExpLock;

	// Gem section
	private GameObject mGemSection;
	private Animator mGemEffectAnimator;
	private Animator mGemResourceAnimator;
	private Text mGemTime;
	/// <summary>
	/// Holds exactly four preview slots, Gem_1 to Gem_4, built in OnInit; Refresh hides all four
	/// and the gem methods show those with a matching reward ID.
	/// </summary>
	private List<Image> mGemItemList;
	private Image mGemProgressBar;
	private Text mGemValueTurn;
	private GameObject mGemItemObj;
	private GameObject mGemLock;

	private CUGUIButtonBasic mCollectGoldBtn;
	
	private Image mCollectGoldImg;
	private CUGUIButtonBasic mCollectItemBtn;
	
	private Image mCollectItemImg;
	private CUGUIButtonBasic mCollectGemBtn;
	
	private Image mCollectGemImg;

	/// <summary>
	/// These four flags remember which status ToggleCollectButton last applied, so
	/// SetCollectBtnStatus, which reloads materials and rebuilds listeners, runs only on a change
	/// instead of every frame. Refresh and a successful collect clear them so the next frame
	/// applies the state again.
	/// </summary>
	private bool mHasGoldBtnListener;
	private bool mHasItemBtnListener;
	private bool mHasGemBtnListener;
	private bool mHasFullGemListener;


	// END MINE SECTION

	private CUGUIButtonBasic mUpgradeBtn;

	//// MINE LEVEL SECTION
	private GameObject mMineLevelSection;
	private Text mMineLevel;
	// END MINE LEVEL SECTION

	private EMineType mMineType;
	private CMineUpgradePopup mineUpgradePopup;
	private CMineCollectionPopup mineCollectionPopup;

	/// <summary>
	/// Remaining milliseconds of the current production cycle as of the matching mClient*LocalTime
	/// snapshot; set by the Process methods and reset to the full countdown when a Fill method
	/// completes a cycle.
	/// </summary>
	private double mGoldCooldownInMilisecond;
	private double mExpItemCooldownInMilisecond;
	private double mGemCooldownInMilisecond;

	/// <summary>
	/// Client-side earned counts, capped at each level's capacity: gold counts units of Amount per
	/// cycle, exp and gem count completed cycles.
	/// </summary>
	private int mClientGoldEarned;
	private int mClientExpItemEarned;
	private int mClientGemItemEarned;

	/// <summary>
	/// Server-time snapshots in milliseconds taken whenever a cooldown field is set; UpdateMineInfo
	/// subtracts them from the current server time to get elapsed time.
	/// </summary>
	private long mClientGoldLocalTime;
	private long mClientExpLocalTime;
	private long mClientGemLocalTime;

	/// <summary>
	/// Gem item IDs parsed from the "ListItemID" value of the first GemReward entry, split on '|';
	/// used for preview avatars, collect avatars and the popup's border list.
	/// </summary>
	private List<string> mOriginalGemIDList;
	/// <summary>
	/// Profile gem items whose _ID appears in GemIDList, rebuilt by SetRandomRareGemList at collect
	/// time and read by SetGemCollectContent and ShowCollectPopup.
	/// </summary>
	private List<JGem> mRareGemList;

	/// <summary>
	/// Free gem space is mProfileMaxGem minus mProfileGemCount; both are cached in Refresh and are
	/// not recomputed by ProcessMineInfo or the Fill methods.
	/// </summary>
	private int mProfileGemCount;
	private int mProfileMaxGem;

	/// <summary>
	/// Started with 1.6 by ShowCollectEffect and counted down by the dt passed to OnUpdateUGUI;
	/// when it finishes, OnUpdateUGUI enables the collection popup.
	/// </summary>
	private JTimer mShowPopupTimer;

	// Resources section
	private Text mGoldResourceTxt;
	private Image mGoldResourceImg;

	private Text mItemResourceTxt;
	private Image mItemResourceImg;

	private Text mGemResourceTxt;
	/// <summary>
	/// Parallel lists with one avatar and one rarity border per child of ItemList, so index i pairs
	/// a gem avatar with its border.
	/// </summary>
	private List<Image> mGemResourceImgList;
	private List<Image> mGemResourceBorderImgList;

	// Color
	private Color mExpTextColor;
	private Color mGoldTextColor;
	private Color mGemTextColor;

	// Localized
	private Text mGoldSectionTitle;
	private Text mExpSectionTitle;
	private Text mGemSectionTitle;
	private Text mUpgradeBtnTitle;
	private Text mCollectBtnTitle;

	/// <summary>
	/// Passes all arguments straight to the base panel; UI references are resolved later in OnInit.
	/// </summary>
	public CMinePanel(int id, string name, CUGUIManager.UGUIState state, string prefabName) : base(id, name, state, prefabName)
	{

	}

	/// <summary>
	/// Resolves every UI reference by child name, so it has to run before OnEnter or any other
	/// method that touches these fields. Several sections share child names such as "Value",
	/// "Time", "imgBG" and "Lock", which is why each lookup is scoped to its own section object.
	/// </summary>
	public override void OnInit()
	{
		base.OnInit();

		ParentPanel = CGameUtility.FindObjectChild(GameObject.Find("Canvas"), PrefabName);

		mMinePanelAnimator = ParentPanel.GetComponent<Animator>();

		mBack = CGameUtility.FindObject(HUDPanel, "HUDBack").GetComponent<CUGUIButton>();

		// Gold section
		mGoldSection = CGameUtility.FindObject(ParentPanel, "GoldPanel");
		mGoldEffectAnimator = mGoldSection.GetComponent<Animator>();
		mGoldQuantity = CGameUtility.FindObject(mGoldSection, "Value").GetComponent<Text>();
		mGoldProgressBar = CGameUtility.FindObject(mGoldSection, "imgBG").GetComponent<Image>();
		mGoldTime = CGameUtility.FindObject(mGoldSection, "Time").GetComponent<Text>();
		mCollectGoldImg = CGameUtility.FindObject(mGoldSection, "BG_Gold").GetComponent<Image>();
		// The collect image and button are the same "BG_Gold" object; OnClickCollect splits this
		// name on '_' to recover the mine type, so the suffix must match an EMineType name.
		mCollectGoldBtn = CGameUtility.FindObject(mGoldSection, "BG_Gold").GetComponent<CUGUIButtonBasic>();
		mGoldLock = CGameUtility.FindObject(mGoldSection, "Lock");

		// Resources section
		mGoldResourceAnimator = CGameUtility.FindObject(mGoldSection, "ResourceAnim").GetComponent<Animator>();
		mGoldResourceTxt = CGameUtility.FindObject(mGoldResourceAnimator.gameObject, "value").GetComponent<Text>();
		mGoldResourceImg = CGameUtility.FindObject(mGoldResourceAnimator.gameObject, "image").GetComponent<Image>();

		// Exp section
		mExpSection = CGameUtility.FindObject(ParentPanel, "ItemPanel");
		mExpEffectAnimator = mExpSection.GetComponent<Animator>();
		mExpTime = CGameUtility.FindObject(mExpSection, "Time").GetComponent<Text>();
		mExpProgressBar = CGameUtility.FindObject(mExpSection, "imgBG").GetComponent<Image>();
		mExpValueTurn = CGameUtility.FindObject(mExpSection, "Value").GetComponent<Text>();
		mCollectItemImg = CGameUtility.FindObject(mExpSection, "BG_Exp").GetComponent<Image>();
		mCollectItemBtn = CGameUtility.FindObject(mExpSection, "BG_Exp").GetComponent<CUGUIButtonBasic>();
		mExpLock = CGameUtility.FindObject(mExpSection, "Lock");

		// Resources
		mExpResourceAnimator = CGameUtility.FindObject(mExpSection, "ResourceAnim").GetComponent<Animator>();
		mItemResourceTxt = CGameUtility.FindObject(mExpResourceAnimator.gameObject, "value").GetComponent<Text>();
		mItemResourceImg = CGameUtility.FindObject(mExpResourceAnimator.gameObject, "image").GetComponent<Image>();

		// Gem section
		mGemSection = CGameUtility.FindObject(ParentPanel, "GemPanel");
		mGemEffectAnimator = mGemSection.GetComponent<Animator>();
		mGemTime = CGameUtility.FindObject(mGemSection, "Time").GetComponent<Text>();
		mGemProgressBar = CGameUtility.FindObject(mGemSection, "imgBG").GetComponent<Image>();
		mGemValueTurn = CGameUtility.FindObject(mGemSection, "Value").GetComponent<Text>();
		mCollectGemImg = CGameUtility.FindObject(mGemSection, "BG_Gem").GetComponent<Image>();
		mCollectGemBtn = CGameUtility.FindObject(mGemSection, "BG_Gem").GetComponent<CUGUIButtonBasic>();
		mGemLock = CGameUtility.FindObject(mGemSection, "Lock");

		// Resource section
		mGemResourceAnimator = CGameUtility.FindObject(mGemSection, "ResourceAnim").GetComponent<Animator>();
		mGemResourceTxt = CGameUtility.FindObject(mGemResourceAnimator.gameObject, "value").GetComponent<Text>();

		GameObject resourceList = CGameUtility.FindObject(mGemResourceAnimator.gameObject, "ItemList");
		mGemResourceImgList = new List<Image>();
		mGemResourceBorderImgList = new List<Image>();
		// One avatar and border pair is collected per child of ItemList, so SetGemCollectContent
		// can only address as many gems as ItemList has children.
		for (int i = 0; i < resourceList.transform.childCount; i++) {
			GameObject itemList = resourceList.transform.GetChild(i).gameObject;
			Image resourceImg = CGameUtility.FindObject(itemList, "Avatar").GetComponent<Image>();
			Image resourceImgBorder = CGameUtility.FindObject(itemList, "Rare").GetComponent<Image>();

			mGemResourceImgList.Add(resourceImg);
			mGemResourceBorderImgList.Add(resourceImgBorder);
		}

		// Content section
		mGemItemObj = CGameUtility.FindObject(mGemSection, "Gem");
		mGemItemList = new List<Image>();
		// Slots are looked up by the names Gem_1 to Gem_4; each name has to exist under the Gem
		// object or FindObject's result is dereferenced here.
		for (int i=1; i<=4; i++) {
			Image gemItemImg = CGameUtility.FindObject(mGemItemObj, "Gem_" + i).GetComponent<Image>();
			mGemItemList.Add(gemItemImg);
		}

		//// MINE LEVEL SECTION
		mMineLevelSection = CGameUtility.FindObject(ParentPanel, "MineLevelPanel");
		mMineLevel = CGameUtility.FindObject(mMineLevelSection, "Name").GetComponent<Text>();
		// END MINE LEVEL SECTION

		mUpgradeBtn = CGameUtility.FindObject(ParentPanel, "Upgrade").GetComponent<CUGUIButtonBasic>();
		mUpgradeBtnTitle = CGameUtility.FindObject(mUpgradeBtn.gameObject, "txtUpgrade").GetComponent<Text>();

		mShowPopupTimer = new JTimer();

		// RGBA components in the 0 to 1 range used by UnityEngine.Color.
		mExpTextColor = new Color(0.341f, 1f, 1f, 1f);
		mGoldTextColor = new Color(0.952f, 1f, 0f, 1f);
		mGemTextColor = new Color(0.956f, 0f, 1f, 1f);

		Localize();
	}

	private void Localize()
	{
	}

	/// <summary>
	/// Refresh must run before ProcessMineInfo because it creates mOriginalGemIDList and caches the
	/// gem counts that ProcessGemMineInfo reads. Collect-button handlers are not added here;
	/// ProcessMineInfo installs them through SetCollectBtnStatus.
	/// </summary>
	public override void OnEnter()
	{
		ParentPanel.SetActive(true);

		Refresh();

		mBack.OnButtonClick.AddListener(OnClickBack);
		mUpgradeBtn.OnButtonClick.AddListener(OnClickUpgrade);
		CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, true, true, true, false, false, false, false, false, false);
		CUGUIManager.Instance.HUDPanel.SetActiveBotBar(false, true, true);
		// Registers this panel in the manager's flow, which OnClickBack reads back through
		// GetPopFlow to pick the panel to reopen.
		CUGUIManager.Instance.PushFlow(this);
		CUGUIManager.Instance.HUDPanel.PlayAnim("TempDefault");

		ProcessMineInfo();
	}

	public override bool OnVisible()
	{
		return true;
	}

	/// <summary>
	/// Clears every button's handlers so a later OnEnter adds the back and upgrade handlers once
	/// instead of stacking duplicates; collect handlers are rebuilt by ProcessMineInfo on entry.
	/// </summary>
	public override bool OnInvisible()
	{
		mBack.OnButtonClick.RemoveAllListeners();
		mCollectGoldBtn.OnButtonClick.RemoveAllListeners();
		mCollectItemBtn.OnButtonClick.RemoveAllListeners();
		mCollectGemBtn.OnButtonClick.RemoveAllListeners();
		mUpgradeBtn.OnButtonClick.RemoveAllListeners();
		return true;
	}

	/// <summary>
	/// UpdateMineInfo runs before ToggleCollectButton so the button state is chosen from counts
	/// advanced in the same frame.
	/// </summary>
	public override void OnUpdateUGUI(float dt)
	{
		UpdateMineInfo();
		ToggleCollectButton();

		mShowPopupTimer.Update(dt);
		// The popup was already shown by ShowCollectPopup; this step only enables it once the
		// collect animation delay has run out, and skips it if the manager no longer returns it.
		if (mShowPopupTimer.IsJustDone()) {
			CMineCollectionPopup popup = (CMineCollectionPopup) CUGUIManager.Instance.GetPopup("PopupCollectMine");
			if (popup != null) {
				popup.EnablePopup();
			}
		}

		// Escape acts as the back button only when no popup is open and the tutorial is not
		// running.
		if (Input.GetKeyDown(KeyCode.Escape) && !CUGUIManager.Instance.IsPopupOnScene() && !JUserProfile.Instance.IsTutorial()) {
			OnClickBack(null);
		}
	}

	/// <summary>
	/// Acts only while the panel is active, so a repeated click or Escape after it is hidden does
	/// nothing. It hides the panel, takes the panel name from the flow and reopens it; for
	/// NodeInfoPanel the current campaign node is looked up first and applied to the panel in the
	/// show callback.
	/// </summary>
	private void OnClickBack(PointerEventData arg0)
	{
		if (ParentPanel.activeInHierarchy == true) {
			ParentPanel.SetActive(false);
			string poppedPanelName = CUGUIManager.Instance.GetPopFlow();
			if (poppedPanelName.Equals("NodeInfoPanel")) {
				JCampaignNode node = JUserProfile.Instance.Campaign.GetNode(CUserCache.GetCampaignCurrentNodeID());
				CUGUIManager.Instance.ShowPanelOfScene(poppedPanelName, () =>
				{
					CNodeInfoPanel nodeInfoPanel = (CNodeInfoPanel) CUGUIManager.Instance.GetPanel("NodeInfoPanel");
					nodeInfoPanel.SetNodeInfo(node.Info);
					nodeInfoPanel.SetStars(node.Star);
					nodeInfoPanel.InitTabStatus();
				}, true);
			}
			else {
				CUGUIManager.Instance.ShowPanelOfScene(poppedPanelName, true);
			}
		}
	}

	/// <summary>
	/// Gets the mine type from the pressed object's name, for example "BG_Gem" splits into "BG" and
	/// "Gem", which Enum.Parse (ignoring case) turns into EMineType.Gem. A name without '_' shows
	/// an error dialog and sends nothing. The type is kept in mMineType because SetCollectContent,
	/// ShowCollectEffect and ShowCollectPopup read it after the server replies.
	/// </summary>
	private void OnClickCollect(PointerEventData arg0)
	{
		string[] name = arg0.pointerPress.name.Split('_');
		mMineType = EMineType.Gold;
		if (name.Length >= 2) {
			mMineType = (EMineType)Enum.Parse(typeof(EMineType), name[1], true);
		}
		else {
			// Error message can't collect this mine
			CDialog0ButtonPopup popup = (CDialog0ButtonPopup) CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup", String.Empty);
			popup.SetContent("Something wrong! Invalid mine type", false);
			return;
		}

		RequestCollectResource(mMineType);
	}

	/// <summary>
	/// Handler installed by SetCollectBtnStatus for a locked mine; shows a one-button dialog built
	/// from localized keys.
	/// </summary>
	private void OnClickNotAvailable(PointerEventData arg0)
	{
		CDialog1ButtonPopup popup = (CDialog1ButtonPopup) CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", String.Empty);

		string title = CLanguageManager.LoadKey("_mine_txtMineNotAvailable");
		string content = CLanguageManager.LoadKey("_mine_txtMineNotAvailableContent");
		string confirmBtn = CLanguageManager.LoadKey("txtCONFIRM");

		popup.SetContent(title, content, confirmBtn);
	}

	/// <summary>
	/// Handler installed for an unlocked mine with nothing earned yet.
	/// </summary>
	private void OnClickAvaiButNoResource(PointerEventData arg0)
	{
		CDialog1ButtonPopup popup = (CDialog1ButtonPopup) CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", String.Empty);

		string title = CLanguageManager.LoadKey("_mine_txtMineAvaiButNoResource");
		string content = CLanguageManager.LoadKey("_mine_txtMineAvaiButNoResourceContent");
		string confirmBtn = CLanguageManager.LoadKey("txtCONFIRM");

		popup.SetContent(title, content, confirmBtn);
	}

	/// <summary>
	/// Handler installed when gems are earned but the cached gem count equals the VIP maximum.
	/// </summary>
	private void OnClickAvaiButFullGem(PointerEventData arg0)
	{
		CDialog1ButtonPopup popup = (CDialog1ButtonPopup) CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", String.Empty);

		string title = CLanguageManager.LoadKey("_mine_txtMineAvaiButFullGem");
		string content = CLanguageManager.LoadKey("_mine_txtMineAvaiButFullGemContent");
		string confirmBtn = CLanguageManager.LoadKey("txtCONFIRM");

		popup.SetContent(title, content, confirmBtn);
	}

	/// <summary>
	/// The last entry's Level in MineLevelDataList is treated as the maximum; at or above it a
	/// dialog is shown, otherwise the upgrade popup opens without checking IsAbleToUpgrade here.
	/// </summary>
	private void OnClickUpgrade(PointerEventData arg0)
	{
		List<CMineLevelData> mineLevelDataList = CDataManager.Instance.MineConfig.MineLevelDataList;
		int maxLevel = mineLevelDataList[mineLevelDataList.Count - 1].Level;
		int mineLevel = JUserProfile.Instance.Mine.MineLevel;
		if (mineLevel >= maxLevel ) {
			// - Processing logic when Mine upgrade reach its maximum
			CDialog1ButtonPopup popup = (CDialog1ButtonPopup) CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", String.Empty);

			string title = CLanguageManager.LoadKey("_mine_txtUnableToUpgradeTitle");
			string content = CLanguageManager.LoadKey("_mine_txtUnableToUpgradeDes");
			string confirmBtn = CLanguageManager.LoadKey("_mine_txtUnableToUpgradeConfirmBtn");
			popup.SetContent(title, content, confirmBtn);

			return;
		}

		ShowMineUpgradePopup();
	}

	/// <summary>
	/// Callback for FlushAction; both branches hide the loading popup. On success,
	/// SetCollectContent and ShowCollectPopup run before ProcessMineInfo because they read the
	/// mClient*Earned values and mOriginalGemIDList, which ProcessMineInfo recomputes from the
	/// profile. The listener flags are cleared so the next ToggleCollectButton call reapplies each
	/// button's state on top of the Available state ProcessMineInfo sets.
	/// </summary>
	private void OnProcessCollectResourceComplete(bool isSuccessful)
	{
		if (isSuccessful) {
			CUGUIManager.Instance.HideLoading();

			SetCollectContent();
			ShowCollectEffect();
			ShowCollectPopup();

			mHasGoldBtnListener = false;
			mHasItemBtnListener = false;
			mHasGemBtnListener = false;
			mHasFullGemListener = false;

			// Calculate Mine
			ProcessMineInfo();
		}
		else {
			CUGUIManager.Instance.HideLoading();
		}
	}

	/// <summary>
	/// Counts gem entries, not quantities: an entry counts once if it is a JGem with quantity above
	/// zero and not equipped. For example entries with quantities 3, 0 and 1 (the last equipped)
	/// give a count of 1.
	/// </summary>
	private int GetGemCount()
	{
		int count = 0;

		List<JItem> gemList = new List<JItem>();
		JUserProfile.Instance.FilterItemByType(gemList, EItemType.gem);
		for (int i = 0; i < gemList.Count; i++) {
			JGem gem = gemList[i] as JGem;
			if (gem == null) continue;

			if (gem.Quantity <= 0) continue;
			if (gem.isEquiped == true) continue;

			count++;
		}

		return count;
	}

	/// <summary>
	/// The gem limit comes from the player's VIP info; Refresh caches it alongside GetGemCount.
	/// </summary>
	private int GetMaxGem()
	{
		return JUserProfile.Instance.VIP.Info.MaxGem;
	}

	/* This function: Compare profile of mine level condition with its requirement condition.
	 * If all pass then return true;
	 * Else return false;
	 */
	private bool IsAbleToUpgrade()
	{
		List<CMineLevelData> mineLevelDataList = CDataManager.Instance.MineConfig.MineLevelDataList;
		int maxLevel = mineLevelDataList[mineLevelDataList.Count - 1].Level;
		int mineLevel = JUserProfile.Instance.Mine.MineLevel;
		int nextMineLevel = mineLevel + 1;

		// Mine can be upgraded
		if (nextMineLevel <= maxLevel) {
			// Entry nextMineLevel - 1 is read as the requirement for the next level, for example
			// MineLevel 2 gives next level 3 and reads entry 2. Stars are summed over available
			// campaign nodes with a positive star count and compared with the profile's gold.
			int requiredStar = mineLevelDataList[nextMineLevel - 1].RequiredStars;
			int requiredGold = mineLevelDataList[nextMineLevel - 1].RequiredGold;

			// Profile parameter
			int profileStars = 0;
			int profileGold = JUserProfile.Instance.Gold;

			List<JCampaignNode> nodeList = JUserProfile.Instance.Campaign.ListAvailableNode;
			for (int i = 0; i < nodeList.Count; i++) {
				if (nodeList[i].Star <= 0) {
					continue;
				}
				
				profileStars += nodeList[i].Star;
			}

			// if reach, add new level
			if (profileStars >= requiredStar && profileGold >= requiredGold) {
				return true;
			}
		}

		return false;
	}

	private void ShowMineUpgradePopup()
	{
		CMineUpgradePopup popup = (CMineUpgradePopup) CUGUIManager.Instance.ShowPopup("PopupUpMine", String.Empty);
		// Hands this panel to the upgrade popup so it holds a reference back to it.
		popup.SetMinePanel(this);
	}

	/// <summary>
	/// Resets per-visit state: gray materials on all three collect images, a fresh gem ID list,
	/// cleared listener flags, Gold as the default type, an empty rare list, cached gem counts and
	/// all four preview slots hidden.
	/// </summary>
	private void Refresh()
	{
		mUpgradeBtn.gameObject.SetActive(true);
		mOriginalGemIDList = new List<string>();

		mHasGoldBtnListener = false;
		mHasItemBtnListener = false;
		mHasGemBtnListener = false;
		mHasFullGemListener = false;

		// Set collect image to default
		mCollectGoldImg.material = CUGUIAssetManager.LoadMaterialNodeV2Status("2D_Gray");
		mCollectItemImg.material = CUGUIAssetManager.LoadMaterialNodeV2Status("2D_Gray");
		mCollectGemImg.material = CUGUIAssetManager.LoadMaterialNodeV2Status("2D_Gray");

		// Mine type
		mMineType = EMineType.Gold;

		mRareGemList = new List<JGem>();
		mProfileGemCount = GetGemCount();
		mProfileMaxGem = GetMaxGem();

		// Set item to default
		for (int i=0; i<4; i++) {
			mGemItemList[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the loading popup, queues one MineCollect action carrying the mine type as a byte and
	/// flushes it; OnProcessCollectResourceComplete hides the loading popup on either result.
	/// </summary>
	public void RequestCollectResource(EMineType mineType)
	{
		CUGUIManager.Instance.ShowPopup("LoadingPopup", String.Empty);

		// Process calculation to collect resource
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.MineCollect;
		onlineAction.Data["MineType"] = (byte)mineType;
		JAccount.Instance.AddOnlineAction(onlineAction);
		JAccount.Instance.FlushAction(OnProcessCollectResourceComplete);
	}

	// Collect button
	private void SetCollectBtnStatus(Image collectImg, Image progressBar, CUGUIButtonBasic btn, MINE_STATUS status)
	{
		// Each branch removes all listeners before adding one, so a button carries a single
		// handler at a time. Only the Unavailable branch touches the progress bar, resetting it to
		// empty.
		if (status == MINE_STATUS.Unavailable) {
			// Image
			collectImg.material = CUGUIAssetManager.LoadMaterialNodeV2Status("2D_Gray");
			progressBar.fillAmount = 0;
			
			// Related listener
			btn.OnButtonClick.RemoveAllListeners();
			btn.OnButtonClick.AddListener(OnClickNotAvailable);
		}
		else if (status == MINE_STATUS.Available) {
			// Image
			collectImg.material = CUGUIAssetManager.LoadMaterialNodeV2Status("2D_Outline");
			
			// Related listener
			btn.OnButtonClick.RemoveAllListeners();
			btn.OnButtonClick.AddListener(OnClickAvaiButNoResource);
		}
		else if (status == MINE_STATUS.FullGem) {
			// Image
			collectImg.material = CUGUIAssetManager.LoadMaterialNodeV2Status("2D_Outline");
			
			// Related listener
			btn.OnButtonClick.RemoveAllListeners();
			btn.OnButtonClick.AddListener(OnClickAvaiButFullGem);
		}
		else {
			// Image
			collectImg.material = null;

			// Related listener
			btn.OnButtonClick.RemoveAllListeners();
			btn.OnButtonClick.AddListener(OnClickCollect);
		}
	}

	private void ToggleCollectButton()
	{
		// CLIENT
		double clientGoldEarned = mClientGoldEarned;
		double clientExpEarned = mClientExpItemEarned;
		double clientGemEarned = mClientGemItemEarned;

		// Profile
		int mineGoldLv = JUserProfile.Instance.Mine.GoldLevel-1;
		int mineExpLv = JUserProfile.Instance.Mine.ExpLevel-1;
		int mineGemLv = JUserProfile.Instance.Mine.GemLevel-1;

		// Toggle hasMaterial value
		// When get enough resource then we will add listener
		if (clientGoldEarned > 0 && mineGoldLv >= 0) {
			if (mHasGoldBtnListener == false) {
				SetCollectBtnStatus(mCollectGoldImg, mGoldProgressBar, mCollectGoldBtn, MINE_STATUS.Collectable);
			}
			mHasGoldBtnListener = true;
		}
		else {
			if (mHasGoldBtnListener == true) {
				SetCollectBtnStatus(mCollectGoldImg, mGoldProgressBar, mCollectGoldBtn, MINE_STATUS.Available);
			}
			mHasGoldBtnListener = false;
		}

		// Toggle hasMaterial value
		// When get enough resource then we will add listener
		if (clientExpEarned > 0 && mineExpLv >= 0) {
			if (mHasItemBtnListener == false) {
				SetCollectBtnStatus(mCollectItemImg, mExpProgressBar, mCollectItemBtn, MINE_STATUS.Collectable);
			}
			mHasItemBtnListener = true;
		}
		else {
			if (mHasItemBtnListener == true) {
				SetCollectBtnStatus(mCollectItemImg, mExpProgressBar, mCollectItemBtn, MINE_STATUS.Available);
			}
			mHasItemBtnListener = false;
		}

		// Toggle hasMaterial value
		// When get enough resource then we will add listener
		if (clientGemEarned > 0 && mineGemLv >= 0) {
			// If profile full gem then we will set status to Mine_AvaiButFullGem
			if (mProfileGemCount == mProfileMaxGem && mHasFullGemListener == false) {
				SetCollectBtnStatus(mCollectGemImg, mGemProgressBar, mCollectGemBtn, MINE_STATUS.FullGem);
				mHasFullGemListener = true;
			}
			// When available
			else if (mHasGemBtnListener == false && mProfileGemCount != mProfileMaxGem) {
				SetCollectBtnStatus(mCollectGemImg, mGemProgressBar, mCollectGemBtn, MINE_STATUS.Collectable);
				mHasGemBtnListener = true;
			}
		}
		else {
			if (mHasGemBtnListener == true) {
				SetCollectBtnStatus(mCollectGemImg, mGemProgressBar, mCollectGemBtn, MINE_STATUS.Available);
			}
			mHasGemBtnListener = false;
		}
	}

	// This function dynamic updating mine info, this shouldn't be apply to calculating resource and sync to server
	private void UpdateMineInfo()
	{
		// Elapsed milliseconds since each mine's snapshot; the Fill methods subtract this from the
		// cooldown stored at snapshot time. For example a 5000 ms cooldown read 1200 ms later
		// shows 3800 ms left.
		long goldPassTime =  JTimeManager.GetServerTimeNow() - mClientGoldLocalTime;
		long expPassTime = JTimeManager.GetServerTimeNow() - mClientExpLocalTime;
		long gemPassTime = JTimeManager.GetServerTimeNow() - mClientGemLocalTime;

		FillGoldMineInfo(goldPassTime);
		FillExpMineInfo(expPassTime);
		FillGemMineInfo(gemPassTime);
	}

	/// <summary>
	/// Advances the gold mine by at most one cycle per call. At capacity it fills the bar and
	/// returns without touching the texts. When the cooldown runs out it restarts the cycle from
	/// now, adds Amount and caps at capacity; for example capacity 100, amount 30 and 90 earned
	/// gives 120, capped to 100 with the full effect.
	/// </summary>
	private void FillGoldMineInfo(long goldPassTime)
	{
		int mineLevel = JUserProfile.Instance.Mine.GoldLevel;
		if (mineLevel - 1 < 0) {
			return;
		}

		// Client gold earned
		int clientGoldEarned = mClientGoldEarned;

		// Mine data
		int mineGoldCapacity = CDataManager.Instance.MineConfig.GoldDataList[mineLevel-1].Capacity;
		int mineGoldCooldown = CDataManager.Instance.MineConfig.GoldDataList[mineLevel-1].Countdown;
		int mineGoldAmount = CDataManager.Instance.MineConfig.GoldDataList[mineLevel-1].Amount;

		// Calculate gold mine
		if (clientGoldEarned == mineGoldCapacity) {
			mGoldProgressBar.fillAmount = 1f;
			return;
		}

		// Calculate coldown and earned resource
		double goldCooldownInMilisecond = mGoldCooldownInMilisecond - goldPassTime;
		if (goldCooldownInMilisecond <= 0) {
			mGoldCooldownInMilisecond = mineGoldCooldown;
			mClientGoldLocalTime = JTimeManager.GetServerTimeNow();

			clientGoldEarned += mineGoldAmount;
			if (clientGoldEarned > mineGoldCapacity) {
				mGoldEffectAnimator.Play("FX_GoldFull");
				clientGoldEarned = mineGoldCapacity;
			}
			mClientGoldEarned = clientGoldEarned;
		}

		TimeSpan timeCountdown = TimeSpan.FromMilliseconds(goldCooldownInMilisecond);
		// Drops the millisecond part so ToString shows whole seconds, for example 3,725,480 ms
		// becomes 01:02:05.
		timeCountdown = timeCountdown.Subtract(TimeSpan.FromMilliseconds(timeCountdown.Milliseconds));

		// Progress bar
		float progressMax = (float)mineGoldCapacity / (float)mineGoldAmount * mineGoldCooldown;
		float progressValue = ((float)clientGoldEarned / (float)mineGoldAmount * mineGoldCooldown) + (mineGoldCooldown - (float)goldCooldownInMilisecond);

		// Fill all data
		mGoldProgressBar.fillAmount = progressValue / progressMax;
		mGoldTime.text = timeCountdown.ToString();
		mGoldQuantity.text = clientGoldEarned + "/" + mineGoldCapacity;
	}

	/// <summary>
	/// Same cycle logic as gold, but each completed cycle adds exactly one item, and the bar spans
	/// capacity times countdown. For example capacity 5, countdown 10000, 2 earned and 4000 ms left
	/// fills (20000 + 6000) / 50000 = 0.52. If the reward info is missing on a completing frame,
	/// the count is updated but the texts and bar are not.
	/// </summary>
	private void FillExpMineInfo(long expPassTime)
	{
		int mineLevel = JUserProfile.Instance.Mine.ExpLevel;
		if (mineLevel-1 < 0) {
			return;
		}

		// Client exp item earned
		int clientExpEarned = mClientExpItemEarned;

		// Mine data
		int mineExpCapacity = CDataManager.Instance.MineConfig.ExpDataList[mineLevel-1].Capacity;
		int mineExpCooldown = CDataManager.Instance.MineConfig.ExpDataList[mineLevel-1].Countdown;
		int mineExpRewardID = CDataManager.Instance.MineConfig.ExpDataList[mineLevel-1].RewardID;

		// Calculate exp item mine
		if (clientExpEarned == mineExpCapacity) {
			mExpProgressBar.fillAmount = 1f;
			return;
		}

		// Calculate coldown and earned resource
		double expItemCooldownInMilisecond = mExpItemCooldownInMilisecond - expPassTime;
		if (expItemCooldownInMilisecond <= 0) {
			mExpItemCooldownInMilisecond = mineExpCooldown;
			mClientExpLocalTime = JTimeManager.GetServerTimeNow();

			clientExpEarned++;
			if (clientExpEarned >= mineExpCapacity) {
				mExpEffectAnimator.Play("FX_ItemFull");
				clientExpEarned = mineExpCapacity;
			}
			mClientExpItemEarned = clientExpEarned;

			JRewardInfo rewardInfo = CDataManager.Instance.GetRewardInfo(mineExpRewardID);
			if (rewardInfo == null) {
				return;
			}
		}

		TimeSpan timeCountdown = TimeSpan.FromMilliseconds(expItemCooldownInMilisecond);
		timeCountdown = timeCountdown.Subtract(TimeSpan.FromMilliseconds(timeCountdown.Milliseconds));
		mExpTime.text = timeCountdown.ToString();

		// Progress bar
		float progressMax = mineExpCapacity * mineExpCooldown;
		float progressValue = clientExpEarned * mineExpCooldown + (mineExpCooldown - (float)expItemCooldownInMilisecond);
		mExpProgressBar.fillAmount = progressValue / progressMax;
		mExpValueTurn.text = clientExpEarned.ToString() + "/" + mineExpCapacity.ToString();
	}

	/// <summary>
	/// Same cycle logic as the exp mine, with one extra step: when a cycle completes, the preview
	/// gems are rebuilt from the profile's GemReward data.
	/// </summary>
	private void FillGemMineInfo(long gemPassTime)
	{
		int mineLevel = JUserProfile.Instance.Mine.GemLevel;
		if (mineLevel-1 < 0) {
			return;
		}

		// Client gem item earned
		int clientGemEarned = mClientGemItemEarned;

		// Mine data
		int mineGemCapacity = CDataManager.Instance.MineConfig.GemDataList[mineLevel-1].Capacity;
		int mineGemCooldown = CDataManager.Instance.MineConfig.GemDataList[mineLevel-1].Countdown;
		int mineGemRewardID = CDataManager.Instance.MineConfig.GemDataList[mineLevel-1].RewardID;

		// Calculate gem item mine
		if (clientGemEarned == mineGemCapacity) {
			mGemProgressBar.fillAmount = 1f;
			return;
		}

		// Calculate coldown and earned resource
		double gemCooldownInMilisecond = mGemCooldownInMilisecond - gemPassTime;
		if (gemCooldownInMilisecond <= 0) {
			mGemCooldownInMilisecond = mineGemCooldown;
			mClientGemLocalTime = JTimeManager.GetServerTimeNow();
			clientGemEarned++;
			if (clientGemEarned >= mineGemCapacity) {
				mGemEffectAnimator.Play("FX_GemFull");
				clientGemEarned = mineGemCapacity;
			}
			mClientGemItemEarned = clientGemEarned;

			JRewardInfo rewardInfo = CDataManager.Instance.GetRewardInfo(mineGemRewardID);
			if (rewardInfo == null) {
				return;
			}

			// The ID list is rebuilt from the first GemReward entry's "ListItemID" value; if that
			// key is absent the list stays empty.
			mOriginalGemIDList.Clear();
			List<Dictionary<string, System.Object>> dataList = JUserProfile.Instance.Mine.GemReward;
			if (dataList.Count > 0 && dataList[0] != null && dataList[0].ContainsKey("ListItemID")) {
				string[] itemNameList = dataList[0]["ListItemID"].ToString().Split('|');
				for (int i=0; i<itemNameList.Length; i++) {
					mOriginalGemIDList.Add(itemNameList[i]);
				}
			}

			// Calculate max item we need to random
			int itemMaxNumber = 0;
			// Uses the parsed ID count when it lies between 1 and MaxItem, otherwise MaxItem; for
			// example 3 IDs with MaxItem 4 gives 3, while 0 or 6 IDs give 4.
			if (mOriginalGemIDList.Count > 0 && mOriginalGemIDList.Count <= rewardInfo.MaxItem) {
				itemMaxNumber = mOriginalGemIDList.Count;
			}
			else {
				itemMaxNumber = rewardInfo.MaxItem;
			}

			// Clamp gem item to gem capacity
			int gemAbleToFill = mProfileMaxGem - mProfileGemCount;
			if (gemAbleToFill < itemMaxNumber) {
				itemMaxNumber = gemAbleToFill;
			}

			// Show content
			for (int i = 0; i < itemMaxNumber; i++) {
				// Only the first itemMaxNumber slots are reset here; any slot beyond that keeps
				// the state it had before.
				mGemItemList[i].gameObject.SetActive(false);

				if (clientGemEarned > 0 && mOriginalGemIDList.Count > i) {
					// Show inventory item, avatar
					string itemNameAvatar = rewardInfo.GetAvatarItemReward(mOriginalGemIDList[i]);
					mGemItemList[i].gameObject.SetActive(true);
					mGemItemList[i].sprite = CUGUIAssetManager.LoadAvatar(itemNameAvatar);
				}
			}
		}

		TimeSpan timeCountdown = TimeSpan.FromMilliseconds(gemCooldownInMilisecond);
		timeCountdown = timeCountdown.Subtract(TimeSpan.FromMilliseconds(timeCountdown.Milliseconds));
		mGemTime.text = timeCountdown.ToString();

		// Progress bar
		float progressMax = mineGemCapacity * mineGemCooldown;
		float progressValue = clientGemEarned * mineGemCooldown + (mineGemCooldown - (float)gemCooldownInMilisecond);
		mGemProgressBar.fillAmount = progressValue / progressMax;
		mGemValueTurn.text = clientGemEarned.ToString() + "/" + mineGemCapacity;
	}

	/// <summary>
	/// Rebuilds all three mines from server time: each begin time and the current server time are
	/// converted from Unix milliseconds to DateTime and their difference is passed on. It then
	/// updates the level label and picks the level panel animation from IsAbleToUpgrade.
	/// </summary>
	public void ProcessMineInfo()
	{
		DateTime timeNow = JSystem.FromMillisecondsSinceUnixEpoch(JTimeManager.GetServerTimeNow());
		DateTime goldBeginCollectTime = JSystem.FromMillisecondsSinceUnixEpoch(JUserProfile.Instance.Mine.BeginGoldTime);
		TimeSpan timeDiff = timeNow - goldBeginCollectTime;
		ProcessGoldMineInfo(timeDiff);

		DateTime expBeginCollectTime = JSystem.FromMillisecondsSinceUnixEpoch(JUserProfile.Instance.Mine.BeginExpTime);
		timeDiff = timeNow - expBeginCollectTime;
		ProcessExpMineInfo(timeDiff);

		DateTime gemBeginCollectTime = JSystem.FromMillisecondsSinceUnixEpoch(JUserProfile.Instance.Mine.BeginGemTime);
		timeDiff = timeNow - gemBeginCollectTime;
		ProcessGemMineInfo(timeDiff);

		// Set Minelevel level
		SetMinelevelInfo();

		// Check and play minelevel panel animation
		if (IsAbleToUpgrade() == true) {
			mMinePanelAnimator.Play("FXMineLevelPanel_Active");
		}
		else {
			mMinePanelAnimator.Play("FXMinePanel_Default");
		}
	}

	private void SetMinelevelInfo()
	{
		mMineLevel.text = CLanguageManager.LoadKey("_mine_txtMineLevel") + " " + JUserProfile.Instance.Mine.MineLevel.ToString();
	}

	/// <summary>
	/// A locked mine (level 0) gets the Unavailable state and the lock icon and returns before any
	/// texts change. Otherwise the total elapsed time is timeDiff plus the carried PassGoldTime,
	/// split into whole cycles and a remainder. For example countdown 60000, amount 20, 150000 ms
	/// elapsed and 10000 carried gives 2 cycles, so 40 gold, and a 40000 ms remainder, leaving
	/// 20000 ms on the cooldown.
	/// </summary>
	private void ProcessGoldMineInfo(TimeSpan timeDiff)
	{
		// Mine level data
		int mineLevel = JUserProfile.Instance.Mine.GoldLevel;
		if (mineLevel-1 < 0) {
			SetCollectBtnStatus(mCollectGoldImg, mGoldProgressBar, mCollectGoldBtn, MINE_STATUS.Unavailable);
			mGoldLock.SetActive(true);
			return;
		}
		else {
			SetCollectBtnStatus(mCollectGoldImg, mGoldProgressBar, mCollectGoldBtn, MINE_STATUS.Available);
			mGoldLock.SetActive(false);
		}

		mGoldQuantity.color = mGoldTextColor;
		mGoldTime.color = mGoldTextColor;

		int mineGoldCapacity = CDataManager.Instance.MineConfig.GoldDataList[mineLevel-1].Capacity;

		// Time diff calculation
		double sumOfLastGoldTime = timeDiff.TotalMilliseconds + JUserProfile.Instance.Mine.PassGoldTime;

		// Calculate earned gold
		// Interger result
		int mineGoldDiff = (int) Math.Floor(sumOfLastGoldTime / CDataManager.Instance.MineConfig.GoldDataList[mineLevel-1].Countdown);
		// Countdown in timespan format
		int mineGoldCooldown = CDataManager.Instance.MineConfig.GoldDataList[mineLevel-1].Countdown;
		// Cooldown on milisecond
		double mineGoldCooldownMilisecond = sumOfLastGoldTime - (mineGoldDiff * CDataManager.Instance.MineConfig.GoldDataList[mineLevel-1].Countdown);
		// Gold Amount
		int mineGoldAmount = CDataManager.Instance.MineConfig.GoldDataList[mineLevel-1].Amount;
		// Earned gold after process calculate mine gold
		int mineGoldEarned = mineGoldDiff * mineGoldAmount;

		// The cooldown still to run is the countdown minus the part of the current cycle already
		// spent.
		mGoldCooldownInMilisecond = mineGoldCooldown - mineGoldCooldownMilisecond;

		// If mine is full, change is earned gold to max
		if (mineGoldEarned >= mineGoldCapacity) {
			mineGoldEarned = mineGoldCapacity;
			mGoldCooldownInMilisecond = mineGoldCooldown;
			mGoldProgressBar.fillAmount = 1;
			mGoldEffectAnimator.Play("FX_GoldFull");
		}

		// Change mine client data
		mClientGoldLocalTime = JTimeManager.GetServerTimeNow();
		mClientGoldEarned = mineGoldEarned;

		TimeSpan timeCountdown = TimeSpan.FromMilliseconds(mGoldCooldownInMilisecond);
		timeCountdown = timeCountdown.Subtract(TimeSpan.FromMilliseconds(timeCountdown.Milliseconds));

		// Progress bar
		float progressMax = (float)mineGoldCapacity / (float)mineGoldAmount * mineGoldCooldown;
		// Uses the whole-second countdown, so the bar and the time text agree to the second.
		float progressValue = ((float)mineGoldEarned / (float)mineGoldAmount * mineGoldCooldown) + (mineGoldCooldown - (float)timeCountdown.TotalMilliseconds);

		// Fill all data
		mGoldProgressBar.fillAmount = progressValue / progressMax;
		mGoldQuantity.text = mineGoldEarned.ToString() + "/" + mineGoldCapacity;
		mGoldTime.text = timeCountdown.ToString();
	}

	/// <summary>
	/// Same rebuild as gold, except that each whole cycle counts as one item. A missing reward info
	/// logs an error and returns after the client count and cooldown are set but before the bar and
	/// texts are filled.
	/// </summary>
	private void ProcessExpMineInfo(TimeSpan timeDiff)
	{
		// Mine level data
		int mineLevel = JUserProfile.Instance.Mine.ExpLevel;
		if (mineLevel-1 < 0) {
			SetCollectBtnStatus(mCollectItemImg, mExpProgressBar, mCollectItemBtn, MINE_STATUS.Unavailable);
			mExpLock.SetActive(true);
			return;
		}
		else {
			SetCollectBtnStatus(mCollectItemImg, mExpProgressBar, mCollectItemBtn, MINE_STATUS.Available);
			mExpLock.SetActive(false);
		}

		// Set text color
		mExpValueTurn.color = mExpTextColor;
		mExpTime.color = mExpTextColor;

		int mineExpCapacity = CDataManager.Instance.MineConfig.ExpDataList[mineLevel-1].Capacity;

		// Time diff calculation
		double sumOfLastExpTime = timeDiff.TotalMilliseconds + JUserProfile.Instance.Mine.PassExpTime;

		// Calculate earned gold
		// Interger result
		int mineExpItemDiff = (int) Math.Floor(sumOfLastExpTime / CDataManager.Instance.MineConfig.ExpDataList[mineLevel-1].Countdown);
		// Countdown in timespan format
		int mineExpCooldown = CDataManager.Instance.MineConfig.ExpDataList[mineLevel-1].Countdown;
		// EXP Item reward id
		int mineExpRewardID = CDataManager.Instance.MineConfig.ExpDataList[mineLevel-1].RewardID;
		// Cooldown on milisecond
		double mineExpCooldownMilisecond = sumOfLastExpTime - (mineExpItemDiff * CDataManager.Instance.MineConfig.ExpDataList[mineLevel - 1].Countdown);
		// EXP Item Amount
		int mineExpItemEarned = mineExpItemDiff;

		// Change the remaining cooldown
		mExpItemCooldownInMilisecond = mineExpCooldown - mineExpCooldownMilisecond;


		// If mine is full, change is earned gold to max
		if (mineExpItemEarned >= mineExpCapacity) {
			mineExpItemEarned = mineExpCapacity;
			mExpItemCooldownInMilisecond = mineExpCooldown;
			mExpProgressBar.fillAmount = 1;
			mExpEffectAnimator.Play("FX_ItemFull");
		}


		// Change mine client data
		mClientExpLocalTime = JTimeManager.GetServerTimeNow();
		mClientExpItemEarned = mineExpItemEarned;


		JRewardInfo rewardInfo = CDataManager.Instance.GetRewardInfo(mineExpRewardID);
		if (rewardInfo == null) {
			Debug.LogError("[CMinePanel] : Error message - Something wrong with reward info - reward ID : " + mineExpRewardID);
			return;
		}

		TimeSpan timeCountdown = TimeSpan.FromMilliseconds(mExpItemCooldownInMilisecond);
		timeCountdown = timeCountdown.Subtract(TimeSpan.FromMilliseconds(timeCountdown.Milliseconds));

		// Progress bar
		float progressMax = mineExpCapacity * mineExpCooldown;
		// For example capacity 5, countdown 10000, 2 items and 3000 ms left gives (20000 + 7000) /
		// 50000 = 0.54.
		float progressValue = (mineExpItemEarned * mineExpCooldown) + (mineExpCooldown - (float)timeCountdown.TotalMilliseconds);

		// Fill all data
		mExpProgressBar.fillAmount = progressValue / progressMax;
		mExpValueTurn.text = mineExpItemEarned.ToString() + "/" + mineExpCapacity.ToString();
		mExpTime.text = timeCountdown.ToString();
	}

	/// <summary>
	/// Same rebuild as the exp mine, then the same preview selection as FillGemMineInfo, run once
	/// on entry and after each collect.
	/// </summary>
	private void ProcessGemMineInfo(TimeSpan timeDiff)
	{
		// Mine level data
		int mineLevel = JUserProfile.Instance.Mine.GemLevel;
		if (mineLevel-1 < 0) {
			SetCollectBtnStatus(mCollectGemImg, mGemProgressBar, mCollectGemBtn, MINE_STATUS.Unavailable);
			mGemLock.SetActive(true);
			return;
		}
		else {
			SetCollectBtnStatus(mCollectGemImg, mGemProgressBar, mCollectGemBtn, MINE_STATUS.Available);
			mGemLock.SetActive(false);
		}

		// Set text color
		mGemValueTurn.color = mGemTextColor;
		mGemTime.color = mGemTextColor;

		int mineGemCapacity = CDataManager.Instance.MineConfig.GemDataList[mineLevel-1].Capacity;

		// Time diff calculation
		double sumOfLastGemTime = timeDiff.TotalMilliseconds + JUserProfile.Instance.Mine.PassGemTime;

		// Calculate earned gold
		// Interger result
		int mineGemItemDiff = (int) Math.Floor(sumOfLastGemTime / CDataManager.Instance.MineConfig.GemDataList[mineLevel-1].Countdown);
		// Countdown in timespan format
		int mineGemCooldown = CDataManager.Instance.MineConfig.GemDataList[mineLevel-1].Countdown;
		// EXP Item reward id
		int mineGemRewardID = CDataManager.Instance.MineConfig.GemDataList[mineLevel-1].RewardID;
		// Cooldown on milisecond
		double mineGemCooldownMilisecond = sumOfLastGemTime - (mineGemItemDiff * CDataManager.Instance.MineConfig.GemDataList[mineLevel-1].Countdown);
		// EXP Item Amount
		int mineGemItemEarned = mineGemItemDiff;

		// Change the remaining cooldown
		mGemCooldownInMilisecond = mineGemCooldown - mineGemCooldownMilisecond;

		// If mine is full, change is earned gold to max
		if (mineGemItemEarned >= mineGemCapacity) {
			mineGemItemEarned = mineGemCapacity;
			mGemCooldownInMilisecond = mineGemCooldown;
			mGemProgressBar.fillAmount = 1;
			mGemEffectAnimator.Play("FX_GemFull");
		}

		// Change mine client data
		mClientGemLocalTime = JTimeManager.GetServerTimeNow();
		mClientGemItemEarned = mineGemItemEarned;


		JRewardInfo rewardInfo = CDataManager.Instance.GetRewardInfo(mineGemRewardID);
		if (rewardInfo == null) {
			Debug.LogError("[CMinePanel] : Error message - Something wrong with reward info - reward ID : " + mineGemRewardID);
			return;
		}

		// Cleared and refilled so repeated rebuilds do not append IDs a second time.
		mOriginalGemIDList.Clear();
		List<Dictionary<string, System.Object>> dataList = JUserProfile.Instance.Mine.GemReward;
		if (dataList.Count > 0 && dataList[0] != null && dataList[0].ContainsKey("ListItemID")) {
			string[] itemNameList = dataList[0]["ListItemID"].ToString().Split('|');
			for (int i=0; i<itemNameList.Length; i++) {
				mOriginalGemIDList.Add(itemNameList[i]);
			}
		}

		// Calculate max item we need to random
		int itemMaxNumber = 0;
		if (mOriginalGemIDList.Count > 0 && mOriginalGemIDList.Count <= rewardInfo.MaxItem) {
			itemMaxNumber = mOriginalGemIDList.Count;
		}
		else {
			itemMaxNumber = rewardInfo.MaxItem;
		}

		// Clamp gem item to gem capacity
		int gemAbleToFill = mProfileMaxGem - mProfileGemCount;
		if (gemAbleToFill < itemMaxNumber) {
			itemMaxNumber = gemAbleToFill;
		}

		// Show content
		for (int i = 0; i < itemMaxNumber; i++) {
			mGemItemList[i].gameObject.SetActive(false);

			// A preview slot is shown only when gems are earned and an ID exists at that index.
			if (mineGemItemEarned > 0 && mOriginalGemIDList.Count > i) {
				// Show inventory item, avatar
				string itemNameAvatar = rewardInfo.GetAvatarItemReward(mOriginalGemIDList[i]);
				mGemItemList[i].gameObject.SetActive(true);
				mGemItemList[i].sprite = CUGUIAssetManager.LoadAvatar(itemNameAvatar);
			}
		}

		TimeSpan timeCountdown = TimeSpan.FromMilliseconds(mGemCooldownInMilisecond);
		timeCountdown = timeCountdown.Subtract(TimeSpan.FromMilliseconds(timeCountdown.Milliseconds));

		// Progress bar
		float progressMax = mineGemCapacity * mineGemCooldown;
		float progressValue = (mineGemItemEarned * mineGemCooldown) + (mineGemCooldown - (float)timeCountdown.TotalMilliseconds);

		// Fill all data
		mGemProgressBar.fillAmount = progressValue / progressMax;
		mGemValueTurn.text = mineGemItemEarned.ToString() + "/" + mineGemCapacity;
		mGemTime.text = timeCountdown.ToString();
	}

	/// <summary>
	/// All three values are zeroed first, so only the collected type shows a number. The gem lists
	/// are passed as new copies because ProcessMineInfo, which runs right after this, clears and
	/// refills mOriginalGemIDList.
	/// </summary>
	private void ShowCollectPopup()
	{
		CMineCollectionPopup popup = (CMineCollectionPopup) CUGUIManager.Instance.ShowPopup("PopupCollectMine", String.Empty);

		// Setting reference
		popup.SetMinePanel(this);
		
		// Setting text
		popup.SetMineGoldEarned(0);
		popup.SetMineExpEarned(0);
		popup.SetMineGemEarned(0);

		switch (mMineType)
		{
		case EMineType.Gold:
			popup.SetMineGoldEarned(mClientGoldEarned);
			break;

		case EMineType.Exp:
			popup.SetMineExpEarned(mClientExpItemEarned);
			break;

		case EMineType.Gem:
			popup.SetMineGemEarned(mClientGemItemEarned);
			popup.SetMineGemRewardList(new List<JGem>(mRareGemList));
			popup.SetMineGemRewardBorderList(new List<string>(mOriginalGemIDList));
			break;

		default:
			break;
		}
	}

	private void SetGoldCollectContent()
	{
		// Shows the pre-collect client count, for example "+ 40".
		mGoldResourceTxt.text = "+ " + mClientGoldEarned;
	}

	/// <summary>
	/// The quantity shown is the reward's item count times the earned cycles, for example 2 items
	/// and 3 cycles give "+ 6", matching what CollectExpComplete adds. The avatar comes from the
	/// first reward item, so ListItem needs at least one entry.
	/// </summary>
	private void SetExpCollectContent()
	{
		int mineLevel = JUserProfile.Instance.Mine.ExpLevel;
		if (mineLevel-1 < 0 || mClientExpItemEarned <= 0) {
			return;
		}

		int mineExpRewardID = CDataManager.Instance.MineConfig.ExpDataList[mineLevel-1].RewardID;

		JRewardInfo rewardInfo = CDataManager.Instance.GetRewardInfo(mineExpRewardID);
		if (rewardInfo == null) {
			return;
		}

		int rewardQuantity = rewardInfo.ListItem.Count * mClientExpItemEarned;
		string avatarItem = rewardInfo.GetAvatarItemReward(rewardInfo.ListItem[0].ID);

		mItemResourceTxt.text = "+ " + rewardQuantity;
		mItemResourceImg.sprite = CUGUIAssetManager.LoadAvatar(avatarItem);
	}

	/// <summary>
	/// The number shown is the smaller of the rare list count and MaxItem. The loop addresses
	/// MaxItem avatar slots, so MaxItem must not exceed the children of ItemList. Each shown gem
	/// takes its avatar from mOriginalGemIDList and its border from the rare gem's Rare value, for
	/// example Rare 3 loads "RareGem3".
	/// </summary>
	private void SetGemCollectContent()
	{
		int mineLevel = JUserProfile.Instance.Mine.GemLevel;
		if (mineLevel-1 < 0 || mClientGemItemEarned <= 0) {
			return;
		}

		int mineGemRewardID = CDataManager.Instance.MineConfig.GemDataList[mineLevel-1].RewardID;

		JRewardInfo rewardInfo = CDataManager.Instance.GetRewardInfo(mineGemRewardID);
		if (rewardInfo == null) {
			return;
		}

		int gemNumber = mRareGemList.Count <= rewardInfo.MaxItem ? mRareGemList.Count : rewardInfo.MaxItem;
		mGemResourceTxt.text = "+ " + gemNumber;

		for (int i=0; i<rewardInfo.MaxItem; i++) {
			mGemResourceImgList[i].gameObject.SetActive(false);
			if (mClientGemItemEarned > 0 && mRareGemList.Count > i) {
				string avatarItem = rewardInfo.GetAvatarItemReward(mOriginalGemIDList[i]);
				mGemResourceImgList[i].gameObject.SetActive(true);
				mGemResourceImgList[i].sprite = CUGUIAssetManager.LoadAvatar(avatarItem);
				mGemResourceBorderImgList[i].sprite = CUGUIAssetManager.LoadAvatar("RareGem" + mRareGemList[i].Rare);
			}
		}
	}

	/// <summary>
	/// For gems the rare list is built first because SetGemCollectContent reads it.
	/// </summary>
	private void SetCollectContent()
	{
		switch (mMineType)
		{
		case EMineType.Gold:
			SetGoldCollectContent();
			break;

		case EMineType.Exp:
			SetExpCollectContent();
			break;

		case EMineType.Gem:
			SetRandomRareGemList();
			SetGemCollectContent();
			break;

		default:
			break;
		}
	}

	/// <summary>
	/// Plays the click and resource animations for the collected type and starts the 1.6 countdown
	/// after which OnUpdateUGUI enables the collection popup.
	/// </summary>
	public void ShowCollectEffect()
	{
		// Set gold image
		switch (mMineType)
		{
		case EMineType.Gold:
			mGoldEffectAnimator.Play("FX_GoldClick");
			mGoldResourceAnimator.Play("Mine_GoldResource");

			mShowPopupTimer.SetCountDown(1.6f);
			break;

		case EMineType.Exp:
			mExpEffectAnimator.Play("FX_ItemClick");
			mExpResourceAnimator.Play("Mine_ItemResource");

			mShowPopupTimer.SetCountDown(1.6f);
			break;

		case EMineType.Gem:
			mGemEffectAnimator.Play("FX_GemClick");
			mGemResourceAnimator.Play("Mine_GemResource");

			mShowPopupTimer.SetCountDown(1.6f);
			break;

		default:
			break;
		}
	}

	/// <summary>
	/// Builds mRareGemList in GemIDList order by matching each ID against the _ID of the profile's
	/// gem items; an ID with no match adds nothing, and an ID listed twice adds its item twice.
	/// </summary>
	private void SetRandomRareGemList()
	{
		List<object> itemIDList = JUserProfile.Instance.GemIDList;

		List<JItem> gemList = new List<JItem>();
		JUserProfile.Instance.FilterItemByType(gemList, EItemType.gem);

		mRareGemList.Clear();
		for (int i=0; i<itemIDList.Count; i++) {
			string itemID = itemIDList[i].ToString();

			for (int j=0; j<gemList.Count; j++) {
				JGem itemInList = gemList[j] as JGem;
				if (itemID.Equals(itemInList._ID)) {
					mRareGemList.Add(itemInList);
				}
			}
		}
	}

	/// <summary>
	/// Applies a gold collect to the profile with the same cycle math as ProcessGoldMineInfo: the
	/// remainder is stored as the new PassGoldTime, or reset to 0 when the result is capped. For
	/// example countdown 60000, 130000 ms elapsed and 5000 carried give 2 cycles and a 15000 ms
	/// remainder; with amount 20 this adds 40 gold.
	/// </summary>
	public void CollectGoldComplete(TimeSpan timeDiff)
	{
		int mineLevel = JUserProfile.Instance.Mine.GoldLevel-1;
		if (mineLevel < 0) {
			return;
		}
		int mineGoldCapacity = CDataManager.Instance.MineConfig.GoldDataList[mineLevel].Capacity;

		// Time diff calculation
		double sumOfLastGoldTime = timeDiff.TotalMilliseconds + JUserProfile.Instance.Mine.PassGoldTime;

		// Calculate earned gold
		// Interger result
		int mineGoldDiff = (int) Math.Floor(sumOfLastGoldTime / CDataManager.Instance.MineConfig.GoldDataList[mineLevel].Countdown);
		// Cooldown on milisecond
		double mineGoldCooldownMilisecond = sumOfLastGoldTime - (mineGoldDiff * CDataManager.Instance.MineConfig.GoldDataList[mineLevel].Countdown);
		JUserProfile.Instance.Mine.SetPassGoldTime(mineGoldCooldownMilisecond);
		// Gold Amount
		int mineGoldAmount = CDataManager.Instance.MineConfig.GoldDataList[mineLevel].Amount;
		// Earned gold after process calculate mine gold
		int mineGoldEarned = mineGoldDiff * mineGoldAmount;

		// If mine is full, change is earned gold to max
		if (mineGoldEarned >= mineGoldCapacity) {
			mineGoldEarned = mineGoldCapacity;
			JUserProfile.Instance.Mine.SetPassGoldTime(0);
		}

		JUserProfile.Instance.AddGold(mineGoldEarned);
	}

	/// <summary>
	/// Stores the remainder as PassExpTime before looking up the reward, so a missing reward info
	/// still updates the pass time but grants nothing. Each earned cycle adds one of every reward
	/// item, for example 3 cycles with 2 items make 6 AddItem calls.
	/// </summary>
	public void CollectExpComplete(TimeSpan timeDiff)
	{
		int mineLevel = JUserProfile.Instance.Mine.ExpLevel-1;
		if (mineLevel < 0) {
			return;
		}
		int mineExpCapacity = CDataManager.Instance.MineConfig.ExpDataList[mineLevel].Capacity;

		// Time diff calculation
		double sumOfLastExpTime = timeDiff.TotalMilliseconds + JUserProfile.Instance.Mine.PassExpTime;

		// Calculate earned gold
		// Interger result
		int mineExpItemDiff = (int) Math.Floor(sumOfLastExpTime / CDataManager.Instance.MineConfig.ExpDataList[mineLevel].Countdown);
		// Cooldown on milisecond
		double mineExpCooldownMilisecond = sumOfLastExpTime - (mineExpItemDiff * CDataManager.Instance.MineConfig.ExpDataList[mineLevel].Countdown);

		// Change the remaining cooldown
		JUserProfile.Instance.Mine.SetPassExpTime(mineExpCooldownMilisecond);

		// EXP Item Amount
		int mineExpItemEarned = mineExpItemDiff;

		// If mine is full, change is earned gold to max
		if (mineExpItemEarned >= mineExpCapacity) {
			mineExpItemEarned = mineExpCapacity;
			JUserProfile.Instance.Mine.SetPassExpTime(0);
		}

		JRewardInfo reward = CDataManager.Instance.GetRewardInfo(CDataManager.Instance.MineConfig.ExpDataList[mineLevel].RewardID);
		if (reward == null) {
			return;
		}

		for (int i = 1; i <= mineExpItemEarned; i++) {
			for (int j = 1; j <= reward.ListItem.Count; j++) {
				JUserProfile.Instance.AddItem(reward.ListItem[j-1].ID, 1);
			}
		}
	}

	/// <summary>
	/// Same as CollectExpComplete but driven by the gem level's data and PassGemTime; earned cycles
	/// are capped at gem capacity and each cycle adds one of every item in the gem reward's list.
	/// </summary>
	public void CollectGemComplete(TimeSpan timeDiff)
	{
		int mineLevel = JUserProfile.Instance.Mine.GemLevel-1;
		if (mineLevel < 0) {
			return;
		}
		int mineGemCapacity = CDataManager.Instance.MineConfig.GemDataList[mineLevel].Capacity;

		// Time diff calculation
		double sumOfLastGemTime = timeDiff.TotalMilliseconds + JUserProfile.Instance.Mine.PassGemTime;

		// Calculate earned gold
		// Interger result
		int mineGemItemDiff = (int) Math.Floor(sumOfLastGemTime / CDataManager.Instance.MineConfig.GemDataList[mineLevel].Countdown);
		// Cooldown on milisecond
		double mineGemCooldownMilisecond = sumOfLastGemTime - (mineGemItemDiff * CDataManager.Instance.MineConfig.GemDataList[mineLevel].Countdown);

		// Change the remaining cooldown
		JUserProfile.Instance.Mine.SetPassGemTime(mineGemCooldownMilisecond);

		// Gem Item Amount
		int mineGemItemEarned = mineGemItemDiff;

		// If mine is full, change is earned gold to max
		if (mineGemItemEarned >= mineGemCapacity) {
			mineGemItemEarned = mineGemCapacity;
			JUserProfile.Instance.Mine.SetPassGemTime(0);
		}

		JRewardInfo reward = CDataManager.Instance.GetRewardInfo(CDataManager.Instance.MineConfig.GemDataList[mineLevel].RewardID);
		if (reward == null) {
			return;
		}
		
		for (int i = 1; i <= mineGemItemEarned; i++) {
			for (int j = 1; j <= reward.ListItem.Count; j++) {
				JUserProfile.Instance.AddItem(reward.ListItem[j-1].ID, 1);
			}
		}
	}
}
