/*
 * Drives the main heads-up display: a top bar with account info, currency counters and a slide-out
 * feature menu, and a bottom bar with mail, chat, daily, options and inventory buttons. OnInit
 * resolves every widget by child name once, and OnEnter subscribes to profile property changes,
 * wires button listeners and seeds the texts from the current profile. OnInvisible removes those
 * profile subscriptions and click listeners. While the panel is shown, OnUpdateUGUI polls a timer
 * and every two seconds refreshes level, energy, gold, diamond and the red notification badges.
 * The feature buttons gate on unlock levels, clear one open sub-flow and then switch to the target
 * panel.
 */
using System;
using System.Collections.Generic;
using JCore;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CHUDPanel : CUGUIBase
{
	/// <summary>
	/// Root objects of the two bars; SetActiveTopBar and SetActiveBotBar toggle them as a whole.
	/// </summary>
	private GameObject mTopBar;
	private GameObject mBotBar;

	/// <summary>
	/// Top-bar buttons inside the "Information" group, resolved in OnInit.
	/// </summary>
	private CUGUIButtonBasic	mAccountInfo;
	private CUGUIButton			mBack;
	private CUGUIButton			mMenu;

	/// <summary>
	/// Buttons inside the slide-out "Menu" object, whose Animator plays the appear and disappear
	/// states.
	/// </summary>
	private CUGUIButton			mHeroesV2;
	private CUGUIButton			mAchivement;
	private CUGUIButton			mGuild;
	private CUGUIButton			mArtisan;
	private CUGUIButtonBasic	mMine;
	private CUGUIButton			mShop;
	private CUGUIButton			mLottery;
	private CUGUIButton			mTestCampaign;
	private CUGUIButton			mMP;
	private GameObject			mBackGround;
	
	private CUGUIButton			mMaibox;
	private CUGUIButton			mChatbox;
	private CUGUIButton			mDaily;
	private CUGUIButton			mOption;
	private CUGUIButton			mInventory;

	/// <summary>
	/// Clickable counters: gold and energy open the currency exchange popup, and diamond opens the
	/// IAP panel.
	/// </summary>
	private CUGUIButton mBGold;
	private CUGUIButton mBEnergy;
	private CUGUIButton mBDiamond;

	/// <summary>
	/// Text and image widgets the callbacks and refresh methods write into; each lives under the
	/// matching container object below.
	/// </summary>
	private Image	mAvatar;
	private Text	mName;
	private Text	mLevel;
	private Text	mVIP;
	private Text	mGold;
	private Text	mAGold;
	private Text	mMGold;
	private Text	mCrusadeTicket;
	private Text	mCrusadeSpecialTicket;
	private Text	mGuildPoint;
	private Text	mGuildCoin;
	private Text	mDiamond;
	private Text	mEnergy;
	private Text	mEnergyRecover;
	private Text	mEnergyFullIn;
	/// <summary>
	/// Two-line chat preview filled by AddChatLine, with index 0 the older line and index 1 the
	/// newest.
	/// </summary>
	private Text[]	mChatLines;

	/// <summary>
	/// Container objects of each counter, shown or hidden per call by SetActiveTopBar's flags.
	/// </summary>
	private GameObject Gold;
	private GameObject AGold;
	private GameObject MGold;
	private GameObject CrusadeTicket;
	private GameObject CrusadeSpecialTicket;
	private GameObject GuildPoint;
	private GameObject GuildCoin;
	private GameObject Diamond;
	private GameObject Energy;

	/// <summary>
	/// Badge objects named "Notification" under their buttons, switched on and off by
	/// _UpdateNotify.
	/// </summary>
	private GameObject	mMailNotify;
	private GameObject	mMenuNotify;
	private GameObject	mQuestNotify;
	private GameObject	mHeroNotify;
	private GameObject	mGuildNotify;
	private GameObject	mMineNotify;
	private GameObject	mLotteryNotify;

	private CChatPopup	mChatPopup = null;
	
	private Animator mAnimator;
	/// <summary>
	/// Refresh timer for OnUpdateUGUI, armed to 0.01 seconds in OnEnter and to 2 seconds after each
	/// refresh.
	/// </summary>
	private JTimer mTimer = new JTimer();

	public CHUDPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName)
		: base(id, name, state, prefabName)
	{
	}

	/// <summary>
	/// Looks up every widget by name under HUDPanel, so renaming a child in the prefab breaks the
	/// matching line here. Parents are resolved before their children, and each button is found
	/// before its "Notification" badge.
	/// </summary>
	public override void OnInit()
	{
		// Base initialisation runs first because HUDPanel, used by the lookups below, comes from
		// the base class.
		base.OnInit();
		
		// Scratch reference reused for the "Level" and then the "VIP" group, each of which holds a
		// "Fill" image and a "Text".
		GameObject trans_obj = null;

		mTopBar = CGameUtility.FindObject(HUDPanel, "TopBar");
		mBotBar = CGameUtility.FindObject(HUDPanel, "BotBar");

		// The Animator sits on the menu object itself; OnClickMenu, SetActiveMenu and PlayAnim all
		// drive it.
		GameObject menu = CGameUtility.FindObjectChild(mTopBar, "Menu");
		mAnimator = menu.GetComponent<Animator>();

		mHeroesV2 = CGameUtility.FindObjectChild(menu, "Heroes").GetComponent<CUGUIButton>();
		mAchivement = CGameUtility.FindObjectChild(menu, "Journal").GetComponent<CUGUIButton>();
		mGuild = CGameUtility.FindObjectChild(menu, "Guild").GetComponent<CUGUIButton>();
		mArtisan = CGameUtility.FindObjectChild(menu, "Artisan").GetComponent<CUGUIButtonBasic>();
		mMine = CGameUtility.FindObjectChild(menu, "Mine").GetComponent<CUGUIButtonBasic>();
		mShop = CGameUtility.FindObjectChild(menu, "Shop").GetComponent<CUGUIButton>();
		mLottery = CGameUtility.FindObjectChild(menu, "Lottery").GetComponent<CUGUIButton>();
		mTestCampaign = CGameUtility.FindObjectChild (menu, "TestCampaign").GetComponent<CUGUIButton>();
		mMP = CGameUtility.FindObjectChild(menu, "MP").GetComponent<CUGUIButton>();
		mImgBG = CGameUtility.FindObjectChild(menu, "ImgBG");
		GameObject info = CGameUtility.FindObjectChild(mTopBar, "Information");
		mBackGround = CGameUtility.FindObjectChild(info, "BackGround");

		// The account button must be resolved before the lines below search inside it for Name,
		// Avatar, Level and VIP.
		mAccountInfo = CGameUtility.FindObjectChild(info, "HUDUser").GetComponent<CUGUIButtonBasic>();
		mBack = CGameUtility.FindObjectChild(info, "HUDBack").GetComponent<CUGUIButton>();
		mMenu = CGameUtility.FindObjectChild(info, "HUDMenu").GetComponent<CUGUIButton>();

		mName = CGameUtility.FindObject(mAccountInfo.gameObject, "Name").GetComponent<Text>();
		mAvatar = CGameUtility.FindObject(mAccountInfo.gameObject, "Avatar").GetComponent<Image>();
		
		trans_obj = CGameUtility.FindObject(mAccountInfo.gameObject, "Level");
		mFillAccExp = CGameUtility.FindObject(trans_obj, "Fill").GetComponent<Image>();
		mLevel = CGameUtility.FindObject(trans_obj, "Text").GetComponent<Text>();

		trans_obj = CGameUtility.FindObject(mAccountInfo.gameObject, "VIP");
		mFillVipExp = CGameUtility.FindObject(trans_obj, "Fill").GetComponent<Image>();
		mVIP = CGameUtility.FindObject(trans_obj, "Text").GetComponent<Text>();

		// Each currency entry below has a child called "Text" holding its number; the gold,
		// diamond and energy containers also carry the button component used for clicks.
		GameObject Consumable = CGameUtility.FindObjectChild(info, "Consumables");

		Gold = CGameUtility.FindObjectChild(Consumable, "Coin");
		mGold = CGameUtility.FindObject(Gold, "Text").GetComponent<Text>();
		mBGold = Gold.GetComponent<CUGUIButton>();
		AGold = CGameUtility.FindObjectChild(Consumable, "AssaultCoin");
		mAGold = CGameUtility.FindObject (AGold, "Text").GetComponent<Text> ();
		MGold = CGameUtility.FindObjectChild(Consumable, "CrusadeCoin");
		mMGold = CGameUtility.FindObject (MGold, "Text").GetComponent<Text> ();
		CrusadeTicket = CGameUtility.FindObjectChild(Consumable, "CrusadeTicket");
		mCrusadeTicket = CGameUtility.FindObject (CrusadeTicket, "Text").GetComponent<Text> ();
		CrusadeSpecialTicket = CGameUtility.FindObjectChild(Consumable, "CrusadeSpecialTicket");
		mCrusadeSpecialTicket = CGameUtility.FindObject (CrusadeSpecialTicket, "Text").GetComponent<Text> ();
		MGold = CGameUtility.FindObjectChild(Consumable, "CrusadeCoin");
		mMGold = CGameUtility.FindObject (MGold, "Text").GetComponent<Text> ();
		GuildPoint = CGameUtility.FindObjectChild(Consumable, "GuildPoint");
		mGuildPoint = CGameUtility.FindObject (GuildPoint, "Text").GetComponent<Text> ();
		GuildCoin = CGameUtility.FindObjectChild(Consumable, "GuildCoin");
		mGuildCoin = CGameUtility.FindObject (GuildCoin, "Text").GetComponent<Text> ();
		Diamond = CGameUtility.FindObjectChild(Consumable, "Diamond");
		mDiamond = CGameUtility.FindObject(Diamond, "Text").GetComponent<Text>();
		mBDiamond = Diamond.GetComponent<CUGUIButton>();
		Energy = CGameUtility.FindObjectChild(Consumable, "Energy");
		mEnergy = CGameUtility.FindObject(Energy, "Text").GetComponent<Text>();
		mBEnergy = Energy.GetComponent<CUGUIButton>();
		// Rich text must be on for the <color> tags that the energy writers wrap around the
		// current amount.
		mEnergy.supportRichText = true;
		// Children of the energy counter that press and release toggle, and that _LoadEnergy
		// switches between full and not-full states.
		mPopupEnergy = CGameUtility.FindObject(Energy, "PopupEnergy");
		mEnergyRecover = CGameUtility.FindObject(Energy, "Recover").GetComponent<Text>();
		mEnergyFullIn = CGameUtility.FindObject(Energy, "FullIn").GetComponent<Text>();
		mEnergyFull = CGameUtility.FindObject(Energy, "Full");
		mEnergyNotFull = CGameUtility.FindObject(Energy, "Not full");

		GameObject BGBot = CGameUtility.FindObjectChild(mBotBar, "BG_Bot");
		mMaibox = CGameUtility.FindObjectChild(BGBot, "Mail").GetComponent<CUGUIButton>();
		mChatbox = CGameUtility.FindObjectChild(BGBot, "ChatBox").GetComponent<CUGUIButton>();

		// Exactly two preview lines exist, and both start empty until the first valid chat message
		// arrives.
		mChatLines = new Text[2] {
			CGameUtility.FindObjectChild(mChatbox.gameObject, "Chat_0").GetComponent<Text>(),
			CGameUtility.FindObjectChild(mChatbox.gameObject, "Chat_1").GetComponent<Text>()
		};
		mChatLines[0].text = string.Empty;
		mChatLines[1].text = string.Empty;
		mDaily = CGameUtility.FindObjectChild(BGBot, "Daily").GetComponent<CUGUIButton>();

		mOption = CGameUtility.FindObjectChild(BGBot, "Option").GetComponent<CUGUIButton>();
		mInventory = CGameUtility.FindObjectChild(BGBot, "Inventory").GetComponent<CUGUIButton>();

		// Each badge is looked up under its own button, which is why every button above has to
		// exist first.
		mMailNotify = CGameUtility.FindObject(mMaibox.gameObject, "Notification");
		mMenuNotify = CGameUtility.FindObject(mMenu.gameObject, "Notification");
		mQuestNotify = CGameUtility.FindObject(mAchivement.gameObject, "Notification");
		mHeroNotify = CGameUtility.FindObject(mHeroesV2.gameObject, "Notification");
		mGuildNotify = CGameUtility.FindObject(mGuild.gameObject, "Notification");
		mMineNotify = CGameUtility.FindObject(mMine.gameObject, "Notification");
		mLotteryNotify = CGameUtility.FindObject(mLottery.gameObject, "Notification");
	}

	/// <summary>
	/// Runs each time the HUD is shown. Each profile subscription is followed by a direct call of
	/// the same callback with the current value, so the text is correct before any change event
	/// fires.
	/// </summary>
	public override void OnEnter()
	{
		HUDPanel.SetActive(true);
		JUserProfile.Instance.RegisterPropertiesChange(JUserProfile.EProperties.Gold, OnGoldChangeCallback);
		OnGoldChangeCallback(JUserProfile.Instance.Gold);

		JUserProfile.Instance.RegisterPropertiesChange(JUserProfile.EProperties.Diamond, OnDiamondChangeCallback);
		OnDiamondChangeCallback(JUserProfile.Instance.Diamond);

		JUserProfile.Instance.RegisterPropertiesChange(JUserProfile.EProperties.Energy, OnEnergyChangeCallback);
		OnEnergyChangeCallback(JUserProfile.Instance.Energy.Quantity);
		
		JUserProfile.Instance.RegisterPropertiesChange(JUserProfile.EProperties.AGold, OnAGoldChangeCallback);
		OnAGoldChangeCallback (JUserProfile.Instance.AGold);
		
		JUserProfile.Instance.RegisterPropertiesChange(JUserProfile.EProperties.MGold, OnMGoldChangeCallback);
		OnMGoldChangeCallback (JUserProfile.Instance.MGold);
		
		JUserProfile.Instance.RegisterPropertiesChange(JUserProfile.EProperties.GuildCoin, OnGuildCoinChangeCallback);
		OnGuildCoinChangeCallback (JUserProfile.Instance.GuildCoin);
		JUserProfile.Instance.RegisterPropertiesChange(JUserProfile.EProperties.CrusadeTicket, OnCrusadeTicketChangeCallback);
		OnCrusadeTicketChangeCallback (JUserProfile.Instance.CrusadeTicket);
		JUserProfile.Instance.RegisterPropertiesChange(JUserProfile.EProperties.CrusadeSpecialTicket, OnCrusadeSpecialTicketChangeCallback);
		OnCrusadeSpecialTicketChangeCallback (JUserProfile.Instance.CrusadeSpecialTicket);
		JUserProfile.Instance.RegisterPropertiesChange(JUserProfile.EProperties.GuildPoint, OnGuildPointChangeCallback);
		OnGuildPointChangeCallback (JUserProfile.Instance.Guild.GuildPoint);

		mAccountInfo.OnButtonClick.AddListener(OnClickAccountInfo);
		mMenu.OnButtonClick.AddListener(OnClickMenu);
		mHeroesV2.OnButtonClick.AddListener(OnClickHeroesV2);
		mAchivement.OnButtonClick.AddListener(OnClickAchivement);
		mGuild.OnButtonClick.AddListener(OnClickGuild);
		mArtisan.OnButtonClick.AddListener(OnClickArtisan);
		mMine.OnButtonClick.AddListener(OnClickMine);
		mShop.OnButtonClick.AddListener(OnClickShop);
		mLottery.OnButtonClick.AddListener(OnClickLottery);
		mTestCampaign.OnButtonClick.AddListener(OnClickTestCampaign);
		mMP.OnButtonClick.AddListener(OnClickMP);
		mMaibox.OnButtonClick.AddListener(OnClickMailBox);
		mChatbox.OnButtonClick.AddListener(OnClickChatBox);
		mDaily.OnButtonClick.AddListener(OnClickDaily);
		mOption.OnButtonClick.AddListener(OnClickOption);
		mInventory.OnButtonClick.AddListener(OnClickInventory);
		mBGold.OnButtonClick.AddListener(OnClickGold);
		mBEnergy.OnButtonClick.AddListener(OnClickEnergy);
		mBEnergy.OnButtonPress.AddListener(OnPressEnergy);
		mBEnergy.OnButtonRelease.AddListener(OnReleaseEnergy);
		mBDiamond.OnButtonClick.AddListener(OnClickDiamond);

		// Resets the menu to its closed state, which OnClickMenu treats as a state from which it
		// may open.
		mAnimator.Play("TempDefault");

		// Asks the server for fresh energy and skill point values; the energy result reaches the
		// HUD through the Energy subscription above or the periodic refresh.
		JServerManager.Instance.UpdateEnergy();
		JServerManager.Instance.UpdateSkillPoint();

		// A near-zero countdown makes the first full refresh in OnUpdateUGUI happen almost at once
		// instead of after the usual 2 seconds.
		mTimer.SetCountDown(0.01f);

		// Hooks the chat manager's receive event to CChatEvent and gives CChatEvent a static
		// reference to this panel.
		JServerManager.Instance.ChatManager.OnChatReceived = CChatEvent.OnChatReceived;
		CChatEvent.HUDPanel = this;

		// Name, avatar and base counters are set last, after the profile values are in place.
		LoadAvatar();
		LoadName();
		_ResetValue();
	}
	
	/// <summary>
	/// The energy detail popup is shown only while the energy counter is held down; OnReleaseEnergy
	/// hides it again.
	/// </summary>
	private void OnPressEnergy	(PointerEventData arg0)
	{
		if (mPopupEnergy.activeSelf == false)
		{
			mPopupEnergy.SetActive(true);
		}
	}
	
	private void OnReleaseEnergy	(PointerEventData arg0)
	{
		if (mPopupEnergy.activeSelf == true)
		{
			mPopupEnergy.SetActive(false);
		}
	}

	/// <summary>
	/// One-shot fill of name, level, VIP and several counters from the profile, used by OnEnter;
	/// the 2-second refresh later updates only some of these fields.
	/// </summary>
	private void _ResetValue()
	{
		mName.text = CGameUtility.ConvertName(JUserProfile.Instance.Name);
		mLevel.text = JUserProfile.Instance.Level.ToString();
		mVIP.text = JUserProfile.Instance.VIP._VIP.ToString();
		mGold.text = JUserProfile.Instance.Gold.ToString();
		mGuildPoint.text = JUserProfile.Instance.Guild.GuildPoint.ToString();
		mDiamond.text = JUserProfile.Instance.Diamond.ToString();
		mAGold.text = JUserProfile.Instance.AGold.ToString ();
		mMGold.text = JUserProfile.Instance.MGold.ToString ();
	}

	/// <summary>
	/// Undoes the wiring done in OnEnter: the profile callbacks listed here are unregistered with
	/// the same property keys and methods that were registered, and each button's click event is
	/// cleared.
	/// </summary>
	public override bool OnInvisible()
	{
		JUserProfile.Instance.UnRegisterPropertiesChange(JUserProfile.EProperties.Gold, OnGoldChangeCallback);
		JUserProfile.Instance.UnRegisterPropertiesChange(JUserProfile.EProperties.Diamond, OnDiamondChangeCallback);
		JUserProfile.Instance.UnRegisterPropertiesChange(JUserProfile.EProperties.Energy, OnEnergyChangeCallback);
		JUserProfile.Instance.UnRegisterPropertiesChange(JUserProfile.EProperties.AGold, OnAGoldChangeCallback);
		JUserProfile.Instance.UnRegisterPropertiesChange(JUserProfile.EProperties.MGold, OnMGoldChangeCallback);
		JUserProfile.Instance.UnRegisterPropertiesChange(JUserProfile.EProperties.CrusadeTicket, OnCrusadeTicketChangeCallback);
		JUserProfile.Instance.UnRegisterPropertiesChange(JUserProfile.EProperties.CrusadeSpecialTicket, OnCrusadeSpecialTicketChangeCallback);
		JUserProfile.Instance.UnRegisterPropertiesChange(JUserProfile.EProperties.GuildPoint, OnGuildPointChangeCallback);

		// RemoveAllListeners clears every listener on each click event, not just the ones OnEnter
		// added.
		mAccountInfo.OnButtonClick.RemoveAllListeners();
		mMenu.OnButtonClick.RemoveAllListeners();
		mHeroesV2.OnButtonClick.RemoveAllListeners();
		mAchivement.OnButtonClick.RemoveAllListeners();
		mGuild.OnButtonClick.RemoveAllListeners();
		mArtisan.OnButtonClick.RemoveAllListeners();
		mMine.OnButtonClick.RemoveAllListeners();
		mShop.OnButtonClick.RemoveAllListeners();
		mLottery.OnButtonClick.RemoveAllListeners();
		mTestCampaign.OnButtonClick.RemoveAllListeners();
		mMP.OnButtonClick.RemoveAllListeners();
		mMaibox.OnButtonClick.RemoveAllListeners();
		mChatbox.OnButtonClick.RemoveAllListeners();
		mDaily.OnButtonClick.RemoveAllListeners();
		mOption.OnButtonClick.RemoveAllListeners();
		mInventory.OnButtonClick.RemoveAllListeners();
		mBGold.OnButtonClick.RemoveAllListeners();
		mBEnergy.OnButtonClick.RemoveAllListeners();
		mBDiamond.OnButtonClick.RemoveAllListeners();

		return true;
	}

	/// <summary>
	/// Called every frame with the frame time dt; the heavier reads of profile and config data
	/// happen only when the countdown finishes.
	/// </summary>
	public override void OnUpdateUGUI(float dt)
	{
		mTimer.Update(dt);
		if (mTimer.IsJustDone() == true)
		{
			_LoadLevel();
			_LoadEnergy();
			_LoadGold();
			_LoadDiamond();
			_UpdateNotify();
			// Rearms the timer so the next refresh comes 2 seconds after this one.
			mTimer.SetCountDown(2.0f);
		}
	}
	
	/// <summary>
	/// Recomputes every badge from profile, quest, guild, mine and lottery state. The menu badge
	/// reflects only the quest and hero badges; guild, mine and lottery set their own badges
	/// without touching it.
	/// </summary>
	private void _UpdateNotify()
	{
		// Without server config the community mail check below cannot run, so the method leaves
		// every badge as it was.
		if (JServerConfig.Instance == null)
		{
			return;
		}

		// Collects whether any badge inside the slide-out menu is lit, so the closed menu button
		// can show one too.
		bool menu_has_notify = false;

		// Mail is flagged for either new regular email or new community email.
		if (JServerManager.Instance.EmailManager.HasNewEmail() == true || JServerConfig.Instance.HasNewCommunityEmail() == true)
		{
			mMailNotify.SetActive(true);
		}
		else
		{
			mMailNotify.SetActive(false);
		}

		if (JQuestManager.Instance.NumTaskCanCollect > 0)
		{
			mQuestNotify.SetActive(true);
			menu_has_notify = true;
		}
		else
		{
			mQuestNotify.SetActive(false);
		}

		if (JUserProfile.Instance.NumHeroCanEquipItem > 0)
		{
			mHeroNotify.SetActive(true);
			menu_has_notify = true;
		}
		else
		{
			mHeroNotify.SetActive(false);
		}

		// An empty guild _ID means the player has no guild, so the guild badge is forced off.
		if (JUserProfile.Instance.Guild._ID != string.Empty)
		{
			bool notify_received_wish = false;

			// Pending wishes take priority; today's history is read only when GuildWish is zero or
			// less.
			if (JUserProfile.Instance.GuildWish > 0)
			{
				notify_received_wish = true;
			}
			else
			{
				// Flags a wish made to this player today that is still unreceived, or received but
				// not yet replied to while replies remain (GuildReply > 0).
				JGuild.MemberHistory today_history = JUserProfile.Instance.Guild.MyInfo.GetTodayHistory();
				if (today_history != null && today_history.WasWishedByUserID != string.Empty)
				{
					if ((today_history.IsReceived == false) || (today_history.IsReplied == false && JUserProfile.Instance.GuildReply > 0))
					{
						notify_received_wish = true;
					}
				}
			}

			mGuildNotify.SetActive(notify_received_wish);
		}
		else
		{
			mGuildNotify.SetActive(false);
		}

		// Mine is flagged when storage is full or an upgrade is affordable, but the badge is lit
		// only once the player reaches the mine's unlock level.
		if (HasMineResource() == true || IsAbleToUpgradeMine() == true)
		{
			JUnlockProgression mine_progression = CDataManager.Instance.GetUnlockProgression("Unlock_Mine");
			mMineNotify.SetActive(JUserProfile.Instance.Level >= mine_progression.Level);
		}
		else
		{
			mMineNotify.SetActive(false);
		}

		if (menu_has_notify == true)
		{
			mMenuNotify.SetActive(true);
		}
		else
		{
			mMenuNotify.SetActive(false);
		}

		// Each lottery ticket type counts as ready when the player holds at least one and its
		// cooldown has reached zero. For example, 2 gold tickets with 0 ms remaining light the
		// badge even when the diamond tickets are still cooling down.
		int luck_gold_ticket = JUserProfile.Instance.GetCurrencyValueByString("LGTicket");
		int luck_diamond_ticket = JUserProfile.Instance.GetCurrencyValueByString("LDTicket");
		long luck_gold_ticket_remain = JUserProfile.Instance.CurrencyBlock.GetRemainingTimeMs("LGTicket");
		long luck_diamond_ticket_remain = JUserProfile.Instance.CurrencyBlock.GetRemainingTimeMs("LDTicket");
		
		if ((luck_diamond_ticket > 0 && luck_diamond_ticket_remain <= 0)
		    || (luck_gold_ticket > 0 && luck_gold_ticket_remain <= 0))
		{
			mLotteryNotify.SetActive(true);
		}
		else
		{
			mLotteryNotify.SetActive(false);
		}
	}

	/// <summary>
	/// Account button opens the account popup with no extra parameter.
	/// </summary>
	private void OnClickAccountInfo(PointerEventData arg0)
	{
		CUGUIManager.Instance.ShowPopup("AccountPopup", string.Empty);
	}

	/// <summary>
	/// Toggles the slide-out menu. It opens from the closed or closing state and closes from any
	/// other state, using the "43" variant of the open animation on 4:3 screens.
	/// </summary>
	private void OnClickMenu(PointerEventData arg0)
	{
		// A negative normalized time on layer 0 makes the click do nothing.
		if (mAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.0f)
		{
			if (mAnimator.GetCurrentAnimatorStateInfo(0).IsName("TempDefault") == true
			    || mAnimator.GetCurrentAnimatorStateInfo(0).IsName("TempDisappear") == true)
			{
				if(JAutoQualitySetting.GetInstance().Ratio=="4:3")
					mAnimator.Play("TempAppear 43");
				else
					mAnimator.Play("TempAppear");
				// During the tutorial, opening the menu also loads the tutorial steps tied to this
				// panel.
				if (JUserProfile.Instance.IsTutorial() == true)
				{
					CTutorialManager.Instance.LoadTutorialMenu(this);
				}
			}
			else
			{
				mAnimator.Play("TempDisappear");
			}
		}
	}

	/// <summary>
	/// Like the other feature buttons: hide any tutorial overlay, then switch panels only when the
	/// target is not already current, clearing one open sub-flow first. Popups are hidden in every
	/// case.
	/// </summary>
	private void OnClickHeroesV2(PointerEventData arg0)
	{
		if (JUserProfile.Instance.IsTutorial() == true)
		{
			CTutorialManager.Instance.HideTutorial();
		}

		if(!CUGUIManager.Instance.CheckIsPanelCurrent("CharacterSelectionPanel"))
		{
			ClearAllSubFlow();
			CUGUIManager.Instance.ShowPanelOfScene("CharacterSelectionPanel", true);

		}

		CUGUIManager.Instance.HideAllPopup();
	}

	private void OnClickAchivement	(PointerEventData arg)
	{
		if (JUserProfile.Instance.IsTutorial() == true)
		{
			CTutorialManager.Instance.HideTutorial();
		}

		if(!CUGUIManager.Instance.CheckIsPanelCurrent("AchievementPanel"))
		{
			ClearAllSubFlow();
			CUGUIManager.Instance.ShowPanelOfScene("AchievementPanel",true);
		}
		CUGUIManager.Instance.HideAllPopup();
	}

	/// <summary>
	/// Below the "Unlock_Guild" level, shows a no-button dialog with the feature's localized info
	/// and the unlock level in white, then stops.
	/// </summary>
	private void OnClickGuild(PointerEventData arg0)
	{
		JUnlockProgression guild_progression = CDataManager.Instance.GetUnlockProgression("Unlock_Guild");
		if (JUserProfile.Instance.Level < guild_progression.Level)
		{
			CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup", string.Empty);
			// The "_main_contentUnlockat" key is used as a format string with the unlock level as
			// argument {0}.
			popup.SetContent(CLanguageManager.LoadKey(guild_progression.Info) + " <color=#FFFFFFFF>" + string.Format(CLanguageManager.LoadKey("_main_contentUnlockat"), guild_progression.Level) + "</color>", false);
			return;
		}

		if (JUserProfile.Instance.IsTutorial() == true)
		{
			CTutorialManager.Instance.HideTutorial();
		}
		// Players already in a guild go to GuildPanel; players without one go to GuildsPanel.
		if (JUserProfile.Instance.Guild._ID != string.Empty)
		{
			if(!CUGUIManager.Instance.CheckIsPanelCurrent("GuildPanel"))
			{
				ClearAllSubFlow();
				CUGUIManager.Instance.ShowPanelOfScene("GuildPanel",true);
			}
		}
		else
		{
			if(!CUGUIManager.Instance.CheckIsPanelCurrent("GuildsPanel"))
			{
				ClearAllSubFlow();
				CUGUIManager.Instance.ShowPanelOfScene("GuildsPanel",true);
			}
		}

		CUGUIManager.Instance.HideAllPopup();
	}

	/// <summary>
	/// Same level gate as the guild button, using the "Unlock_Artisan" entry.
	/// </summary>
	private void OnClickArtisan(PointerEventData arg0)
	{
		JUnlockProgression artisan_progression = CDataManager.Instance.GetUnlockProgression("Unlock_Artisan");
		if (JUserProfile.Instance.Level < artisan_progression.Level)
		{
			CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup", string.Empty);
			popup.SetContent(CLanguageManager.LoadKey(artisan_progression.Info) + " <color=#FFFFFFFF>" + string.Format(CLanguageManager.LoadKey("_main_contentUnlockat"), artisan_progression.Level) + "</color>", false);
			return;
		}

		if (JUserProfile.Instance.IsTutorial() == true)
		{
			CTutorialManager.Instance.HideTutorial();
		}
		
		if(!CUGUIManager.Instance.CheckIsPanelCurrent("ArtisanPanel"))
		{
			ClearAllSubFlow();
			CUGUIManager.Instance.ShowPanelOfScene("ArtisanPanel",true);
		}
		CUGUIManager.Instance.HideAllPopup();
	}

	/// <summary>
	/// Same level gate using "Unlock_Mine", the entry that _UpdateNotify also uses for the mine
	/// badge.
	/// </summary>
	private void OnClickMine(PointerEventData arg)
	{
		JUnlockProgression mine = CDataManager.Instance.GetUnlockProgression("Unlock_Mine");
		if (JUserProfile.Instance.Level < mine.Level)
		{
			CDialog0ButtonPopup popup =
				(CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup", string.Empty);
			popup.SetContent(CLanguageManager.LoadKey(mine.Info) + " <color=#FFFFFFFF>" +
			                 string.Format(CLanguageManager.LoadKey("_main_contentUnlockat"), mine.Level) + "</color>",
				false);
			return;
		}

		if (JUserProfile.Instance.IsTutorial() == true)
		{
			CTutorialManager.Instance.HideTutorial();
		}
		
		if(!CUGUIManager.Instance.CheckIsPanelCurrent("MinePanel"))
		{
			ClearAllSubFlow();
			CUGUIManager.Instance.ShowPanelOfScene("MinePanel",true);
		}
		CUGUIManager.Instance.HideAllPopup();
	}

	/// <summary>
	/// Level-gated like the others. After the shop panel is shown, the callback selects the Normal
	/// board on its left panel.
	/// </summary>
	private void OnClickShop(PointerEventData arg0)
	{
		JUnlockProgression shop_progression = CDataManager.Instance.GetUnlockProgression("Unlock_Shop");
		if (JUserProfile.Instance.Level < shop_progression.Level)
		{
			CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup", string.Empty);
			popup.SetContent(CLanguageManager.LoadKey(shop_progression.Info) + " <color=#FFFFFFFF>" + string.Format(CLanguageManager.LoadKey("_main_contentUnlockat"), shop_progression.Level) + "</color>", false);
			return;
		}

		if (JUserProfile.Instance.IsTutorial() == true)
		{
			CTutorialManager.Instance.HideTutorial();
		}

		if(!CUGUIManager.Instance.CheckIsPanelCurrent("ShopPanel"))
		{
			ClearAllSubFlow();
			// The callback fetches the panel by name, so it relies on "ShopPanel" being registered
			// as a CShopPanel.
			CUGUIManager.Instance.ShowPanelOfScene("ShopPanel", ()=> {
				CShopPanel shopPanel = (CShopPanel)CUGUIManager.Instance.GetPanel("ShopPanel");
			       shopPanel.mShopLeftPanel.SetDefaultBoard(CShopLeftPanel.EBoardType.Normal);
			}, true);
		}
		CUGUIManager.Instance.HideAllPopup();
	}

	/// <summary>
	/// No level gate here: the lottery opens at any level.
	/// </summary>
	private void OnClickLottery(PointerEventData arg0)
	{
		if (JUserProfile.Instance.IsTutorial() == true)
		{
			CTutorialManager.Instance.HideTutorial();
		}
		
		if(!CUGUIManager.Instance.CheckIsPanelCurrent("LotteryPanel"))
		{
			ClearAllSubFlow();
			CUGUIManager.Instance.ShowPanelOfScene("LotteryPanel",true);
		}
		CUGUIManager.Instance.HideAllPopup();
	}
	
	/// <summary>
	/// Hands control to the test campaign mode with no panel or popup changes here.
	/// </summary>
	private void OnClickTestCampaign(PointerEventData arg)
	{

		CTestCampaignMode.Instance.Prepare ();
	}

	/// <summary>
	/// Mail and inventory skip the tutorial and level checks that the feature buttons run.
	/// </summary>
	private void OnClickMailBox(PointerEventData arg)
	{
		if(!CUGUIManager.Instance.CheckIsPanelCurrent("MailBoxPanel"))
		{
			ClearAllSubFlow();
			CUGUIManager.Instance.ShowPanelOfScene("MailBoxPanel",true);
		}
		CUGUIManager.Instance.HideAllPopup();
	}
	
	private void OnClickInventory(PointerEventData arg)
	{
		if(!CUGUIManager.Instance.CheckIsPanelCurrent("InventoryPanel"))
		{
			ClearAllSubFlow();
			CUGUIManager.Instance.ShowPanelOfScene("InventoryPanel",true);
		}
		CUGUIManager.Instance.HideAllPopup();
	}
	
	/// <summary>
	/// Chat, daily and option buttons only open their popups, leaving the current panel and other
	/// popups as they are.
	/// </summary>
	private void OnClickChatBox	(PointerEventData arg)
	{
		CUGUIManager.Instance.ShowPopup("ChatPopup", string.Empty);
	}
	
	private void OnClickDaily(PointerEventData arg)
	{
		CUGUIManager.Instance.ShowPopup("DailyPopup", string.Empty);
	}
	
	private void OnClickOption	(PointerEventData arg0)
	{
		CUGUIManager.Instance.ShowPopup("OptionPopup", string.Empty);
	}
	
	/// <summary>
	/// Lets other code play any named state on the menu Animator directly.
	/// </summary>
	public void PlayAnim(string anim)
	{
		mAnimator.Play(anim);
	}

	/// <summary>
	/// Opens the test multiplayer panel without clearing any sub-flow first.
	/// </summary>
	private void OnClickMP(PointerEventData arg0)
	{
		CUGUIManager.Instance.ShowPanelOfScene("TestMPPanel",true);
		CUGUIManager.Instance.HideAllPopup();
	}

	/// <summary>
	/// Gold and energy share one exchange popup and differ only in the catalog key passed to it.
	/// </summary>
	private void OnClickGold(PointerEventData arg)
	{
		CShopChangeCurrencyPopup popup = (CShopChangeCurrencyPopup)CUGUIManager.Instance.ShowPopup("ShopChangeCurrencyPopup", string.Empty);
		popup.SetCatelog("exchangeGold", null);
	}
	
	private void OnClickEnergy(PointerEventData arg)
	{
		CShopChangeCurrencyPopup popup = (CShopChangeCurrencyPopup)CUGUIManager.Instance.ShowPopup("ShopChangeCurrencyPopup", string.Empty);
		popup.SetCatelog("exchangeEnergy", null);
	}
	
	/// <summary>
	/// Diamond counter opens the in-app purchase panel and leaves popups open.
	/// </summary>
	private void OnClickDiamond(PointerEventData arg)
	{
		CUGUIManager.Instance.ShowPanelOfScene("IAPPanel", true);
	}

	/// <summary>
	/// Pops at most one flow per call: the first name in this fixed order that CheckFlowExist
	/// reports. With both "ShopV2Panel" and "MinePanel" present, only "ShopV2Panel" is popped.
	/// </summary>
	private void ClearAllSubFlow()
	{
		if(CUGUIManager.Instance.CheckFlowExist("CharacterSelectionV2Panel"))
		{
			CUGUIManager.Instance.PopFlow("CharacterSelectionV2Panel");
		}
		else
			if(CUGUIManager.Instance.CheckFlowExist("ShopV2Panel"))
			{
				CUGUIManager.Instance.PopFlow("ShopV2Panel");
			}
			else
				if(CUGUIManager.Instance.CheckFlowExist("InventoryPanel"))
				{
					CUGUIManager.Instance.PopFlow("InventoryPanel");
				}
				else
					if(CUGUIManager.Instance.CheckFlowExist("AchievementPanel"))
					{
						CUGUIManager.Instance.PopFlow("AchievementPanel");
					}
					else 
						if(CUGUIManager.Instance.CheckFlowExist("MailBoxPanel"))
						{
							CUGUIManager.Instance.PopFlow("MailBoxPanel");
						}
						else
							if(CUGUIManager.Instance.CheckFlowExist("ArtisanPanel"))
							{
								CUGUIManager.Instance.PopFlow("ArtisanPanel");
							}
							else
								if(CUGUIManager.Instance.CheckFlowExist("GuildsPanel"))
								{
									CUGUIManager.Instance.PopFlow("GuildsPanel");
								}
								else
									if(CUGUIManager.Instance.CheckFlowExist("GuildPanel"))
									{
										CUGUIManager.Instance.PopFlow("GuildPanel");
									}
									else
										if(CUGUIManager.Instance.CheckFlowExist("MinePanel"))
										{
											CUGUIManager.Instance.PopFlow("MinePanel");
										}
										else
											if(CUGUIManager.Instance.CheckFlowExist("LotteryPanel"))
											{
												CUGUIManager.Instance.PopFlow("LotteryPanel");
											}

	}

	/// <summary>
	/// Rebuilds the energy text as "current/max", where max comes from the level table for the
	/// player's current level.
	/// </summary>
	private void OnEnergyChangeCallback(object obj)
	{
		int max_energy = CDataManager.Instance.GetUserProfileLevelInfo(JUserProfile.Instance.Level).MaxEnergy;
		// The new value arrives boxed as an object, so it is converted through its string form
		// before the comparison.
		if (float.Parse(obj.ToString()) > max_energy)
		{
			mEnergy.text = "<color=#F0DC8CFF>" + obj.ToString() + "</color>/" + max_energy;
		}
		else
		{
			mEnergy.text = "<color=#cd322d>" + obj.ToString() + "</color>/" + max_energy;
		}
	}
	
	private void OnDiamondChangeCallback(object obj)
	{
		mDiamond.text = obj.ToString();
	}
	
	private void OnGoldChangeCallback(object obj)
	{
		mGold.text = obj.ToString();
	}

	private void OnAGoldChangeCallback(object obj)
	{
		mAGold.text = obj.ToString();
	}

	private void OnMGoldChangeCallback(object obj)
	{
		mMGold.text = obj.ToString();
	}
	
	private void OnCrusadeTicketChangeCallback(object obj)
	{
		if (mCrusadeTicket != null)
		{
			mCrusadeTicket.text = obj.ToString();
		}
	}

	private void OnCrusadeSpecialTicketChangeCallback(object obj)
	{
		if (mCrusadeSpecialTicket != null)
		{
			mCrusadeSpecialTicket.text = obj.ToString();
		}
	}

	private void OnGuildPointChangeCallback(object obj)
	{
		if (mGuildPoint != null)
		{
			mGuildPoint.text = JUserProfile.Instance.Guild._ID != string.Empty ? obj.ToString() : "0";
		}
	}

	private void OnGuildCoinChangeCallback(object obj)
	{
		mGuildCoin.text = obj.ToString();
	}

	/// <summary>
	/// Appends one chat message to the two-line preview; messages that fail validation after
	/// ParseJSON leave both lines unchanged.
	/// </summary>
	public void AddChatLine(JChatInfo info)
	{
		if (mChatLines != null)
		{
			info.ParseJSON();

			if (info.IsValid == true)
			{
				// Scrolls the preview: the previous newest line moves up, and the formatted new
				// message takes the bottom line.
				mChatLines[0].text = mChatLines[1].text;
				mChatLines[1].text = CChatEvent.GetContent(info);
			}
		}
	}

	/// <summary>
	/// Public so other panels can refresh the avatar after it changes.
	/// </summary>
	public void LoadAvatar()
	{
		mAvatar.sprite = JUserProfile.Instance.AvatarInfo.Image;
	}
	
	/// <summary>
	/// Opens or closes the menu without toggling. Opening is ignored unless the menu is closed or
	/// closing, and closing is ignored unless one of the two open states is playing.
	/// </summary>
	public void SetActiveMenu(bool value)
	{
		if (mAnimator == null)
		{
			return;
		}

		if (value == true)
		{
			if (mAnimator.GetCurrentAnimatorStateInfo(0).IsName("TempDefault") == true
			    || mAnimator.GetCurrentAnimatorStateInfo(0).IsName("TempDisappear") == true)
			{
				if(JAutoQualitySetting.GetInstance().Ratio=="4:3")
					mAnimator.Play("TempAppear 43");
				else
					mAnimator.Play("TempAppear");
			}
		}
		else
		{
			// Both the normal and the 4:3 open states count as open here.
			if (mAnimator.GetCurrentAnimatorStateInfo(0).IsName("TempAppear") == true
			    || mAnimator.GetCurrentAnimatorStateInfo(0).IsName("TempAppear 43") == true)
			{
				mAnimator.Play("TempDisappear");
			}
		}
	}

	/// <summary>
	/// Energy popup, its full and not-full indicators, and the two experience fill bars, resolved
	/// in OnInit.
	/// </summary>
	private GameObject mPopupEnergy;
	private GameObject mEnergyFull;
	private GameObject mEnergyNotFull;
	private bool isShowPopupEnergy = false;
	
	private Image mFillAccExp;
	private Image mFillVipExp;
	private GameObject mImgBG;
	
	private static Action fg;
	
	/// <summary>
	/// Configures the top bar for the calling panel. The optional flags pick which entries appear:
	/// the first group defaults to shown, and the guild, crusade and extra-coin counters default to
	/// hidden. Passing topBar false hides the whole bar and ignores every other flag.
	/// </summary>
	public void SetActiveTopBar(bool topBar,
	                            bool accInfo = true, bool back = true, bool menu = true, bool energy = true,
	                            bool gold = true, bool diamond = true, bool agold = false, bool mgold = false,
	                            bool guildpoint = false, bool guildcoin = false, bool crusadeticket = false, bool crusadespecticket = false
	                            )
	{
		if (topBar == true)
		{
			mTopBar.SetActive(true);

			mAccountInfo.gameObject.SetActive(accInfo);

			if (accInfo == true)
			{
				// Casting both sides to float avoids integer division. For example, 450 exp of
				// 1000 required fills 0.45 of the bar instead of 0.
				mFillAccExp.fillAmount = (float)JUserProfile.Instance.Exp / (float)JUserProfile.Instance.LevelInfo.RequiredExp;
				// VIP 1 fills from zero; the highest tier, when VIP equals the number of VIP table
				// entries, is drawn full.
				if (JUserProfile.Instance.VIP._VIP == 1)
				{
					mFillVipExp.fillAmount = (float)JUserProfile.Instance.VIP.Exp / (float)JUserProfile.Instance.VIP.Info.RequiredExp;	
				}
				else if (JUserProfile.Instance.VIP._VIP == CDataManager.Instance.ListVIPInfo.Count)
				{
					mFillVipExp.fillAmount = 1;
				}
				else
				{
					// Middle tiers fill only across the span between the previous tier's required
					// exp and this tier's. For example, with previous 1000, current 3000 and exp
					// 2000, the fill is (2000-1000)/(3000-1000) = 0.5.
					float pre = CDataManager.Instance.GetVIPInfo(JUserProfile.Instance.VIP._VIP-1).RequiredExp;
					mFillVipExp.fillAmount = (JUserProfile.Instance.VIP.Exp-pre) / (JUserProfile.Instance.VIP.Info.RequiredExp-pre);

				}
			}

			mBack.gameObject.SetActive(back);				
			mMenu.gameObject.SetActive(menu);
			Energy.SetActive(energy);
			Gold.SetActive(gold);
			AGold.SetActive (agold);
			MGold.SetActive (mgold);
			Diamond.SetActive (diamond);
			GuildPoint.SetActive (guildpoint);
			GuildCoin.SetActive (guildcoin);
			CrusadeTicket.SetActive (crusadeticket);
			CrusadeSpecialTicket.SetActive (crusadespecticket);
			// The menu background image is hidden on the main menu panel and shown on every other
			// panel.
			if(CUGUIManager.Instance.GetCurrentUGUIBase().Name.Equals("MainMenuPanel"))
				mImgBG.SetActive(false);
			else
				mImgBG.SetActive(true);
			
			if(CUGUIManager.Instance.GetCurrentUGUIBase().Name.Equals("TeamSelectionPanel"))
				mBackGround.SetActive(false);
			else
				mBackGround.SetActive(true);
			// True when at least one counter or the account or menu entry is shown; the back flag
			// does not count.
			bool b = accInfo || menu || energy || gold || diamond || agold || mgold || guildpoint || guildcoin || crusadeticket || crusadespecticket;
			
			// These two lines run last, so b decides the final state of mBackGround and of the
			// counters' parent object, overriding the per-panel choice made just above.
			Gold.transform.parent.gameObject.SetActive(b);
			mBackGround.SetActive(b);
		}
		else
		{
			mTopBar.SetActive(false);
		}
	}

	/// <summary>
	/// Mailbox and daily buttons are set even when the whole bottom bar is hidden, so their state
	/// carries over when the bar is shown again.
	/// </summary>
	public void SetActiveBotBar(bool botBar, bool mailbox = true, bool daily = true)
	{
		mBotBar.SetActive(botBar);
		mMaibox.gameObject.SetActive(mailbox);
		mDaily.gameObject.SetActive(daily);
	}

	/// <summary>
	/// Public so a rename can refresh the name text without re-entering the panel.
	/// </summary>
	public void LoadName()
	{
		mName.text = CGameUtility.ConvertName(JUserProfile.Instance.Name);
	}

	/// <summary>
	/// Periodic refresh of level and VIP text, since neither has a property subscription in
	/// OnEnter.
	/// </summary>
	private void _LoadLevel()
	{
		mLevel.text = JUserProfile.Instance.Level.ToString();
		mVIP.text = JUserProfile.Instance.VIP._VIP.ToString();
	}

	/// <summary>
	/// Switches the energy counter between full and regenerating states, and in the regenerating
	/// state writes the countdown to the next point and to a full bar.
	/// </summary>
	private void _LoadEnergy()
	{
		JUserProfileLevelInfo level_info = CDataManager.Instance.GetUserProfileLevelInfo(JUserProfile.Instance.Level);

		if (JUserProfile.Instance.Energy.Quantity >= level_info.MaxEnergy)
		{
			mEnergyFull.SetActive(true);
			mEnergyNotFull.SetActive(false);

			mEnergyRecover.gameObject.SetActive(false);

			// When full, the amount is drawn in a light colour at exactly max and in red above
			// max.
			if (JUserProfile.Instance.Energy.Quantity <= level_info.MaxEnergy)
			{
				mEnergy.text = "<color=#F5F9D1FF>" + JUserProfile.Instance.Energy.Quantity + "</color>/" + level_info.MaxEnergy;
			}
			else
			{
				mEnergy.text = "<color=#cd322d>" + JUserProfile.Instance.Energy.Quantity + "</color>/" + level_info.MaxEnergy;
			}
		}
		else
		{
			mEnergy.text = "<color=#F5F9D1FF>" + JUserProfile.Instance.Energy.Quantity + "</color>/" + level_info.MaxEnergy;

			// Counts the points still missing after the one currently regenerating. For example,
			// max 50 and quantity 45 give 4.
			int lack_energy = level_info.MaxEnergy - JUserProfile.Instance.Energy.Quantity - 1;

			mEnergyFull.SetActive(false);
			mEnergyNotFull.SetActive(true);

			mEnergyRecover.gameObject.SetActive(true);

			// Server time and BeginTime are in milliseconds, so dividing by 1000 gives whole
			// seconds since the current regen tick began.
			int second_passed = (int)((JTimeManager.GetServerTimeNow() - JUserProfile.Instance.Energy.BeginTime) / 1000);
			// Seconds left until this tick ends. Zero or less means the tick should already have
			// landed on the server.
			int second_remain = JUserProfile.Instance.Energy.Info.RegenSecond - second_passed;
			// For example, RegenSecond 300 and 120 seconds passed give 180 remaining, and 180 %
			// 300 = 180.
			int second_remain_first_tick = second_remain % JUserProfile.Instance.Energy.Info.RegenSecond;

			// An elapsed tick triggers a server energy update, and the countdown shows a full
			// regen period until new values arrive. The "Full in" text keeps its previous value in
			// this branch.
			if (second_remain <= 0)
			{
				JServerManager.Instance.UpdateEnergy();
				mEnergyRecover.text = "Recover 1 energy in: " + CGameUtility.ConvertTime(JUserProfile.Instance.Energy.Info.RegenSecond);
			}
			else
			{
				mEnergyRecover.text = "Recover 1 energy in: " + CGameUtility.ConvertTime(second_remain_first_tick);
				// With the numbers above, the full bar comes in 180 + 300 × 4 = 1380 seconds.
				mEnergyFullIn.text = "Full in: " + CGameUtility.ConvertTime(second_remain_first_tick + JUserProfile.Instance.Energy.Info.RegenSecond * lack_energy);
			}
		}
	}

	private void _LoadGold()
	{
		mGold.text = JUserProfile.Instance.Gold.ToString();
	}

	private void _LoadDiamond()
	{
		mDiamond.text = JUserProfile.Instance.Diamond.ToString();
	}

	/// <summary>
	/// Reports whether any of the gold, exp or gem mines has reached its storage capacity. Each
	/// track counts completed ticks since its begin time plus its stored pass time, and a track
	/// whose level is below 1 is skipped.
	/// </summary>
	private bool HasMineResource()
	{
		// All times are epoch milliseconds converted to DateTime, so subtracting them gives
		// elapsed time directly.
		DateTime now = JSystem.FromMillisecondsSinceUnixEpoch(JTimeManager.GetServerTimeNow());

		DateTime begin_gold = JSystem.FromMillisecondsSinceUnixEpoch(JUserProfile.Instance.Mine.BeginGoldTime);
		TimeSpan passed_gold = now - begin_gold;

		int gold_level = JUserProfile.Instance.Mine.GoldLevel;
		if (gold_level >= 1)
		{
			// Level n reads row n-1 of the mine tables, so levels start at 1.
			int gold_capacity = CDataManager.Instance.MineConfig.GoldDataList[gold_level - 1].Capacity;
			double current_gold_passed = passed_gold.TotalMilliseconds + JUserProfile.Instance.Mine.PassGoldTime;
			// For example, 90000 ms elapsed plus 10000 ms pass time with a 20000 ms countdown
			// gives floor(100000/20000) = 5 ticks.
			int gold_tick = (int) Math.Floor(current_gold_passed / CDataManager.Instance.MineConfig.GoldDataList[gold_level - 1].Countdown);
			int gold_amount_each_tick = CDataManager.Instance.MineConfig.GoldDataList[gold_level - 1].Amount;
			// Gold scales ticks by the per-tick amount: 5 ticks × 30 = 150, which reaches a
			// capacity of 150 and returns true.
			int current_amount_gold = gold_tick * gold_amount_each_tick;
			if (current_amount_gold >= gold_capacity)
			{
				return true;
			}
		}

		DateTime begin_exp = JSystem.FromMillisecondsSinceUnixEpoch(JUserProfile.Instance.Mine.BeginExpTime);
		TimeSpan passed_exp = now - begin_exp;

		int exp_level = JUserProfile.Instance.Mine.ExpLevel;
		if (exp_level >= 1)
		{
			int exp_capacity = CDataManager.Instance.MineConfig.ExpDataList[exp_level - 1].Capacity;
			double current_exp_passed = passed_exp.TotalMilliseconds + JUserProfile.Instance.Mine.PassExpTime;
			int exp_tick = (int)Math.Floor(current_exp_passed / CDataManager.Instance.MineConfig.ExpDataList[exp_level - 1].Countdown);
			// For exp, and for gems below, the capacity is compared against the tick count itself,
			// with no per-tick amount.
			int current_amount_exp = exp_tick;
			if (current_amount_exp >= exp_capacity)
			{
				return true;
			}
		}

		DateTime begin_gem = JSystem.FromMillisecondsSinceUnixEpoch(JUserProfile.Instance.Mine.BeginGemTime);
		TimeSpan passed_gem = now - begin_gem;

		int gem_level = JUserProfile.Instance.Mine.GemLevel;
		if (gem_level >= 1)
		{
			int gem_capacity = CDataManager.Instance.MineConfig.GemDataList[gem_level - 1].Capacity;
			double current_gem_passed = passed_gem.TotalMilliseconds + JUserProfile.Instance.Mine.PassGemTime;
			int gem_tick = (int)Math.Floor(current_gem_passed / CDataManager.Instance.MineConfig.GemDataList[gem_level - 1].Countdown);
			int current_amount_gem = gem_tick;
			if (current_amount_gem >= gem_capacity)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Checks whether the next mine level is affordable, meaning the total campaign stars and the
	/// current gold both meet that level's requirements.
	/// </summary>
	private bool IsAbleToUpgradeMine()
	{
		List<CMineLevelData> list_level_data = CDataManager.Instance.MineConfig.MineLevelDataList;

		// The highest mine level is read from the last table row, so the rows are expected in
		// ascending level order.
		int max_level = list_level_data[list_level_data.Count-1].Level;

		int mine_level_cur = JUserProfile.Instance.Mine.MineLevel;
		// At the top level the next level is past max_level, and the method returns false without
		// reading the requirements.
		int mine_level_upgrade = mine_level_cur + 1;

		if (mine_level_upgrade > max_level)
		{
			return false;
		}

		// Row index is level minus one. For example, mine level 2 upgrades to 3 and reads row 2.
		int required_stars = list_level_data[mine_level_upgrade-1].RequiredStars;
		int required_gold = list_level_data[mine_level_upgrade-1].RequiredGold;

		int cur_stars = 0;
		int cur_gold = JUserProfile.Instance.Gold;

		List<JCampaignNode> list_node = JUserProfile.Instance.Campaign.ListAvailableNode;
		// Adds up the positive stars on every available campaign node; nodes with zero or negative
		// stars add nothing.
		for (int i = 0; i < list_node.Count; ++i)
		{
			if (list_node[i].Star > 0)
			{
				cur_stars += list_node[i].Star;
			}
		}

		// Both conditions must hold. For example, 40 stars and 5000 gold against required 35 stars
		// and 6000 gold returns false.
		if (cur_stars >= required_stars && cur_gold >= required_gold)
		{
			return true;
		}

		return false;
	}
}
