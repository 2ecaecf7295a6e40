/*
 * Shows a guild-war attack confirmation popup with the attacker's current team on the left and one
 * defender node's characters, tower and cannon on the right, each side with a summed power. OnInit
 * builds the slot arrays once. It reuses a slot's first child or parents a pooled hero item into
 * the slot. LoadNode has to run after that, because it fills those slots from the profile's
 * guild-war match data. _LoadMyTeam records the IDs of living attackers in mListCharID, and
 * OnClickFight turns them into deduplicated attacker indices for the mission-start request. A
 * successful response loads the match info and switches to the node's play scene; with no living
 * attackers, Fight opens team selection instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

public class CGuildWarFightPopup : CUGUIBase
{
	public CGuildWarFightPopup (int id, string name, CUGUIManager.UGUIState state) : base (id, name, state, string.Empty) 
	{
	}

	/// <summary>
	/// Defender node set by LoadNode; null before LoadNode runs or when the node lookup fails.
	/// </summary>
	public JAssaultNode Data { get { return mNodeData; } }

	public override void OnInit()
	{
		base.OnInit ();

		// The popup object is looked up under the shared popup panel first and only created
		// through OnCreate when absent, so a repeated OnInit reuses the existing hierarchy.
		ParentPanel = CGameUtility.FindObjectChild (PopupPanel, "PopupGuildWarFight");
		if (ParentPanel == null)
		{
			OnCreate ("PopupGuildWarFight");
			ParentPanel = CGameUtility.FindObject (PopupPanel, "PopupGuildWarFight");
		}

		mDim = CGameUtility.FindObjectChild (ParentPanel, "Dim").GetComponent<CUGUIButton>();
		GameObject board = CGameUtility.FindObjectChild (ParentPanel, "BG");

		mExit = CGameUtility.FindObjectChild (board, "Exit").GetComponent<CUGUIButton>();

		GameObject obj;
		GameObject sub;
		RectTransform rect;

		Vector2 half = Vector2.one * 0.5f;
		GameObject root = CGameUtility.FindObjectChild (board, "Left");
		// Slot arrays are built only once per instance, with one slot per child of the Team
		// object; a later OnInit keeps the existing array.
		if (mMyCharacters == null)
		{
			obj = CGameUtility.FindObjectChild (root, "Team");
			mMyCharacters = new CUGUIButtonCharacter[obj.transform.childCount];
			for (int i = 0; i < mMyCharacters.Length; i++)
			{
				GameObject hero = null;
				sub = obj.transform.GetChild (i).gameObject;
				// A slot's first child is reused as its character button. An empty slot gets a
				// pooled SampleHeroV2 parented with worldPositionStays false, then centred by
				// anchoring both corners at (0.5, 0.5) and zeroing its local position.
				if (sub.transform.childCount > 0) hero = sub.transform.GetChild (0).gameObject;
				if (hero == null)
				{
					hero = CPoolerManager.Instance.UseUGUI ("SampleHeroV2");
					hero.transform.SetParent (sub.transform, false);
					rect = hero.GetComponent<RectTransform> ();
					rect.anchorMin = half;
					rect.anchorMax = half;
					rect.localPosition = Vector2.zero;
				}
				mMyCharacters[i] = hero.GetComponent<CUGUIButtonCharacter> ();
				mMyCharacters[i].Init (false);
			}
		}

		obj = CGameUtility.FindObjectChild (root, "PowerBG");
		mMyName = CGameUtility.FindObjectChild (obj, "Name").GetComponent<Text> ();
		mMyRank = CGameUtility.FindObjectChild (obj, "Rank").GetComponent<Text> ();
		mMyPower = CGameUtility.FindObjectChild (obj, "Power").GetComponent<Text> ();

		mChange = CGameUtility.FindObjectChild (root, "Change").GetComponent<CUGUIButton> ();

		root = CGameUtility.FindObjectChild (board, "Right");
		if (mEnemyCharacters == null)
		{
			obj = CGameUtility.FindObjectChild (root, "Team");
			mEnemyCharacters = new CUGUIButtonCharacter[obj.transform.childCount];
			for (int i = 0; i < mEnemyCharacters.Length; i++)
			{
				GameObject hero = null;
				sub = obj.transform.GetChild (i).gameObject;
				if (sub.transform.childCount > 0) hero = sub.transform.GetChild (0).gameObject;
				if (hero == null)
				{
					hero = CPoolerManager.Instance.UseUGUI ("SampleHeroV2");
					hero.transform.SetParent (sub.transform, false);
					rect = hero.GetComponent<RectTransform> ();
					rect.anchorMin = half;
					rect.anchorMax = half;
					rect.localPosition = Vector2.zero;
				}
				mEnemyCharacters[i] = hero.GetComponent<CUGUIButtonCharacter> ();
				mEnemyCharacters[i].Init (false);
			}
		}

		obj = CGameUtility.FindObjectChild (root, "Extra");
		// Tower and cannon are rebuilt together whenever either reference is missing.
		if (mEnemyTower == null || mEnemyCannon == null)
		{
			GameObject hero = null;
			sub = CGameUtility.FindObjectChild (obj, "Tower");
			if (sub.transform.childCount > 0) hero = sub.transform.GetChild (0).gameObject;
			if (hero == null)
			{
				hero = CPoolerManager.Instance.UseUGUI ("SampleHeroV2");
				hero.transform.SetParent (sub.transform, false);
				rect = hero.GetComponent<RectTransform> ();
				rect.anchorMin = half;
				rect.anchorMax = half;
				rect.localPosition = Vector2.zero;
			}
			mEnemyTower = hero.GetComponent<CUGUIButtonCharacter> ();
			mEnemyTower.Init (false);

			GameObject cannon = null;
			sub = CGameUtility.FindObjectChild (obj, "Cannon");
			if (sub.transform.childCount > 0) cannon = sub.transform.GetChild (0).gameObject;
			if (cannon == null)
			{
				cannon = CPoolerManager.Instance.UseUGUI ("SampleHeroV2");
				cannon.transform.SetParent (sub.transform, false);
				rect = cannon.GetComponent<RectTransform> ();
				rect.anchorMin = half;
				rect.anchorMax = half;
				rect.localPosition = Vector2.zero;
			}
			mEnemyCannon = cannon.GetComponent<CUGUIButtonCharacter> ();
			mEnemyCannon.Init (false);
		}

		obj = CGameUtility.FindObjectChild (root, "PowerBG");
		mEnemyName = CGameUtility.FindObjectChild (obj, "Name").GetComponent<Text> ();
		mEnemyRank = CGameUtility.FindObjectChild (obj, "Rank").GetComponent<Text> ();
		mEnemyPower = CGameUtility.FindObjectChild (obj, "Power").GetComponent<Text> ();

		mFight = CGameUtility.FindObjectChild (root, "Fight").GetComponent<CUGUIButton>();
	}

	/// <summary>
	/// Listeners are added on every enter and cleared wholesale in OnExit; without that clearing, a
	/// second enter would fire each handler twice.
	/// </summary>
	public override void OnEnter()
	{
		ParentPanel.SetActive (true);
		mDim.OnButtonClick.AddListener (OnClickClose);
		mExit.OnButtonClick.AddListener (OnClickClose);
		mFight.OnButtonClick.AddListener (OnClickFight);
		mChange.OnButtonClick.AddListener (OnClickChange);
	}

	public override bool OnVisible()
	{
		return true;
	}

	public override void OnExit()
	{
		mDim.OnButtonClick.RemoveAllListeners ();
		mExit.OnButtonClick.RemoveAllListeners ();
		mFight.OnButtonClick.RemoveAllListeners ();
		mChange.OnButtonClick.RemoveAllListeners ();
	}

	public override void OnUpdateUGUI (float deltaTime)
	{
		// Escape closes the popup except during the tutorial.
		if (Input.GetKeyDown (KeyCode.Escape) && !JUserProfile.Instance.IsTutorial ())
		{
			OnClickClose (null);
		}
	}

	private JAssaultNode mNodeData;
	private Text mMyName;
	private Text mMyRank;
	private Text mMyPower;
	private Text mEnemyName;
	private Text mEnemyRank;
	private Text mEnemyPower;
	private CUGUIButton mDim;
	private CUGUIButton mExit;
	private CUGUIButton mChange;
	private CUGUIButton mFight;
	private CUGUIButtonCharacter[] mMyCharacters;
	private CUGUIButtonCharacter[] mEnemyCharacters;
	private CUGUIButtonCharacter mEnemyTower;
	private CUGUIButtonCharacter mEnemyCannon;
	/// <summary>
	/// IDs of attacker characters shown with HP above zero, rebuilt by every _LoadMyTeam; an empty
	/// list makes Fight open team selection instead of starting a match.
	/// </summary>
	private List<string> mListCharID = new List<string> ();

	/// <summary>
	/// Closing only sets the OnExit state; listener removal is in OnExit.
	/// </summary>
	private void OnClickClose(PointerEventData arg0)
	{
		State = CUGUIManager.UGUIState.OnExit;
	}

	private void OnClickChange(PointerEventData arg0)
	{
		// Team change is offered only for a loaded node that is not destroyed; the SetCurrentTeam
		// action and the target node are cached before the team-selection panel is shown.
		if (mNodeData != null && !mNodeData.IsDestroyed)
		{
			CUserCache.SetGameAction (MOBA.EGameAction.SetCurrentTeam);
			CUserCache.SetGuildWarCurrentTargetNode (mNodeData._Node);
			CUGUIManager.Instance.ShowPanelOfScene ("GuildWarAttackTeamSelection2DPanel", true);
		}
	}

	private void OnClickFight(PointerEventData arg0)
	{
		// With no living attacker listed, the player is sent to pick a team; OnClickChange still
		// checks the node, so a destroyed node leads to nothing.
		if (mListCharID.Count == 0)
		{
			OnClickChange (null);
			return;
		}

		if (mNodeData != null && !mNodeData.IsDestroyed)
		{
			string node = mNodeData._Node;
			int nodeID = JUserProfile.Instance.GuildWar.MatchData.DefenseInfo.GetDefenseNodeInfo (node).NodeID;
			string[] chars = mListCharID.ToArray ();
			List<int> list = new List<int> ();
			// Character IDs are mapped to attacker character indices with duplicates dropped, so
			// IDs that map to 2, 2 and 4 send [2, 4].
			for (int i = 0; i < chars.Length; i++)
			{
				int pos = JUserProfile.Instance.GuildWar.MatchData.Attacker.GetCharacterIndex (chars[i]);
				if (!list.Contains (pos))
				{
					list.Add (pos);
				}
			}

			JServerManager.Instance.GuildManager.GuildWarMatchMissionStart (node, list.ToArray (), _OnGuildWarRequestMatchComplete);
		}
	}

	private void _OnGuildWarRequestMatchComplete(JClientV2.JResponse response)
	{
		// A null response or any non-zero error hides loading and shows a one-button error dialog,
		// with an empty message when there is no response at all.
		if (response == null || response.Error != 0)
		{
			if (response != null) JCore.JLog.Log (JCore.JLog.JLogLevel.AlwaysMessage, response.ErrorMessage);
			CUGUIManager.Instance.HideLoading ();
			CDialog1ButtonPopup popup = CUGUIManager.Instance.ShowPopup ("Dialog1ButtonPopup", string.Empty) as CDialog1ButtonPopup;
			popup.SetContent ("Error", response != null ? response.ErrorMessage : string.Empty, "Ok");
		}
		else
		{
			JTimeManager.SyncOnlineTime (response);

			// The payload nests the user data as profile, then m_Data; the local profile is
			// updated from it before any mission data is read.
			Dictionary<string, object> dict = response.DecodeDataAsDic ();
			if (dict.ContainsKey ("profile"))
			{
				Dictionary<string, object> profile = dict ["profile"] as Dictionary<string, object>;
				if (profile != null)
				{
					Dictionary<string, object> user = profile ["m_Data"] as Dictionary<string, object>;
					if (user != null)
					{
						JUserProfile.Instance.UpdateProfile (user);
						// Without GWMissionData the profile is still updated but no match starts.
						if (user.ContainsKey ("GWMissionData"))
						{
							Dictionary<string, object> missionData = user ["GWMissionData"] as Dictionary<string, object>;
							Dictionary<string, object> missionInfo = missionData ["Info"] as Dictionary<string, object>;
							string missionName = missionData ["ID"].ToString ();
							int missionSeed = int.Parse (missionInfo ["Seed"].ToString ());
							string missionNode = missionInfo ["Node"].ToString ();
							int missionNodeID = JUserProfile.Instance.GuildWar.MatchData.DefenseInfo.GetDefenseNodeInfo (missionNode).NodeID;
							// Attacker positions arrive as objects and are parsed through their
							// string form, so 3 and "3" both become 3.
							List<object> chars = missionInfo ["Attacker"] as List<object>;
							List<int> positions = new List<int> ();
							for (int i = 0; i < chars.Count; i++)
							{
								positions.Add (Int32.Parse (chars[i].ToString ()));
							}

							Dictionary<string, object> extra = null;
							if (user.ContainsKey ("extra"))
							{
								extra = user ["extra"] as Dictionary<string, object>;
							}

							// The scene ID for the switch is read from GuildWarMatchInfo after
							// this load call, which receives the mission name, seed, node, node
							// ID, positions and the optional extra data.
							CDataManager.Instance.LoadGuildWarMatchInfo (missionName, missionSeed, missionNode, missionNodeID, positions.ToArray (), extra);
							CUGUIManager.Instance.SwitchPlayScene (CDataManager.Instance.GuildWarMatchInfo.NodeInfo.SceneID, string.Empty);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Called after the popup is shown. An unknown defender node closes the popup instead;
	/// otherwise both sides are refilled, replacing whatever a previous node showed.
	/// </summary>
	public void LoadNode(string node)
	{
		mNodeData = JUserProfile.Instance.GuildWar.MatchData.Defender.GetNode (node);
		if (mNodeData == null)
		{
			OnClickClose (null);
			return;
		}

		_LoadMyTeam ();
		_LoadEnemyTeam ();
	}

	private void _LoadMyTeam()
	{
		List<int> chars = new List<int> ();
		// Character indices are gathered from every attacker node listed as attacking this node,
		// in list order; attacker nodes that cannot be found add nothing.
		if (mNodeData.ListBeAttackedByNode.Count == 1)
		{
			JAssaultNode nodeData = JUserProfile.Instance.GuildWar.MatchData.Attacker.GetNode (mNodeData.ListBeAttackedByNode[0]);
			if (nodeData != null)
			{
				chars.AddRange (nodeData.ListCharacterIndex);
			}
		}
		else
		{
			for (int i = 0; i < mNodeData.ListBeAttackedByNode.Count; i++)
			{
				JAssaultNode nodeData = JUserProfile.Instance.GuildWar.MatchData.Attacker.GetNode (mNodeData.ListBeAttackedByNode[i]);
				if (nodeData != null)
				{
					chars.AddRange (nodeData.ListCharacterIndex);
				}
			}
		}

		int teamPower = 0;
		int len = chars.Count;
		// At most five characters are shown, and never more than there are slots: with 7 gathered
		// indices and 6 slots, len is 5 and slot 5 is cleared below.
		if (len > 5) len = 5;
		if (len > mMyCharacters.Length) len = mMyCharacters.Length;
		mListCharID.Clear ();
		for (int i = 0; i < len; i++)
		{
			JCharacter data = JUserProfile.Instance.GuildWar.MatchData.Attacker.GetCharacterData (chars[i]);
			JCharacterStatus status = JUserProfile.Instance.GuildWar.MatchData.Attacker.GetCharacterStatus (chars[i]);

			if (data != null && status != null)
			{
				CUGUIButtonCharacter slot = mMyCharacters[i];
				slot.gameObject.SetActive (true);
				slot.SetData (data);
				// Only living characters go into mListCharID; dead ones are marked dead with
				// health and fury set to -1.
				if (status.HP > 0)
				{
					mListCharID.Add (data._ID);
					slot.SetDead (false);
					slot.SetHeath (status.HP);
					slot.SetFury (status.Fury);
				}
				else
				{
					slot.SetDead (true);
					slot.SetHeath (-1f);
					slot.SetFury (-1f);
				}

				// Power counts every shown character, dead or alive.
				teamPower += data.Power;
			}
		}

		// Slots past len get null data.
		for (int i = len; i < mMyCharacters.Length; i++)
		{
			mMyCharacters[i].SetData (null);
		}

		JGuildWar.MyMemberInfo member = JUserProfile.Instance.GuildWar.GetMyMember (JUserProfile.Instance.GuildWar.MatchData.AttackerID);
		mMyName.text = CGameUtility.ConvertName (JUserProfile.Instance.GuildWar.MatchData.Attacker.Name);
		// Rank shows the member's current star count, or 0 when the attacker is not found among
		// own members.
		mMyRank.text = member != null ? member.CurrentStar.ToString () : "0";
		mMyPower.text = teamPower.ToString ();
	}

	private void _LoadEnemyTeam()
	{
		int teamPower = 0;
		// Every character index of the defender node is shown, one per slot in order, without the
		// cap of five used for the attacker side.
		int[] chars = mNodeData.ListCharacterIndex.ToArray();
		for (int i = 0; i < chars.Length; i++)
		{
			bool _isMASOwner = false;
			JCharacter data = JUserProfile.Instance.GuildWar.MatchData.Defender.GetCharacterData (chars[i], out _isMASOwner);
			if (data != null)
			{
				JCharacterStatus status = JUserProfile.Instance.GuildWar.MatchData.Defender.GetCharacterStatus (mNodeData.ListCharacterIndex[i]);

				CUGUIButtonCharacter slot = mEnemyCharacters[i];
				slot.gameObject.SetActive (true);
				slot.SetData (data);
				if (status.HP > 0)
				{
					slot.SetDead (false);
					slot.SetHeath (status.HP);
					slot.SetFury (status.Fury);
				}
				else
				{
					slot.SetDead (true);
					slot.SetHeath (-1f);
					slot.SetFury (-1f);
				}

				// Power is recalculated before it is added to the total.
				data.UpdatePower (true);
				teamPower += data.Power;
			}
		}

		for (int i = chars.Length; i < mEnemyCharacters.Length; i++)
		{
			mEnemyCharacters[i].SetData (null);
		}

		mEnemyTower.SetData (null);
		// The lookup level is clamped to 1..1000, so a level-0 tower still resolves level-1
		// upgrade info and an avatar. A tower at level 0 shows dimmed and adds no power. A tower
		// at level 3 shows level 3 with that entry's grade and star and adds its power.
		int towerLevel = Mathf.Clamp (mNodeData.TowerLevel, 1, 1000);
		JAssaultInfo.UpgradeExtraInfo upInfo = CDataManager.Instance.AssaultInfo.GetTowerUpgradeInfo (towerLevel);
		if (upInfo != null)
		{
			string unitID = CDataManager.Instance.QuickLookupAvatar (upInfo.LogicID);
			if (unitID != null)
			{
				mEnemyTower.SetAvatar (unitID);
				if (mNodeData.TowerLevel >= 1)
				{
					mEnemyTower.SetLevel (mNodeData.TowerLevel);
					mEnemyTower.SetGrade (upInfo.LogicGrade);
					mEnemyTower.SetStar (upInfo.LogicStar);
				}
				else
				{
					mEnemyTower.SetDim (true);
				}

				if (mNodeData.TowerLevel > 0)
				{
					teamPower += upInfo.GetPower ();
				}
			}
		}

		mEnemyCannon.SetData (null);
		// The cannon follows the tower's rules: clamped lookup, dimmed at level 0, power added
		// only above 0.
		int cannonLevel = Mathf.Clamp (mNodeData.CannonLevel, 1, 1000);
		JAssaultInfo.UpgradeExtraInfo upInfo2 = CDataManager.Instance.AssaultInfo.GetCannonUpgradeInfo (cannonLevel);
		if (upInfo2 != null)
		{
			string unitID = CDataManager.Instance.QuickLookupAvatar (upInfo2.LogicID);
			if (unitID != null)
			{
				mEnemyCannon.SetAvatar (unitID);
				if (mNodeData.CannonLevel >= 1)
				{
					mEnemyCannon.SetLevel (mNodeData.CannonLevel);
					mEnemyCannon.SetGrade (upInfo2.LogicGrade);
					mEnemyCannon.SetStar (upInfo2.LogicStar);
				}
				else
				{
					mEnemyCannon.SetDim (true);
				}

				if (mNodeData.CannonLevel > 0)
				{
					teamPower += upInfo2.GetPower ();
				}
			}
		}

		JGuildWar.EnemyMemberInfo member = JUserProfile.Instance.GuildWar.GetEnemyMember (JUserProfile.Instance.GuildWar.MatchData.DefenderID);
		mEnemyName.text = CGameUtility.ConvertName (JUserProfile.Instance.GuildWar.MatchData.Defender.Name);
		// Enemy rank falls back to 1 when the defender is not found among enemy members.
		mEnemyRank.text = member != null ? member.Star.ToString () : "1";
		mEnemyPower.text = teamPower.ToString ();
	}
}
