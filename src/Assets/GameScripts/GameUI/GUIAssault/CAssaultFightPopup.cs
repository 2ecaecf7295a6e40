/*
 * Shows a preview of one assault battle against a single defender node. The left side holds the
 * attacking team, the right side holds the node's defenders plus its tower and cannon, and each
 * side shows a name, a rank and a summed power. OnInit finds or creates the popup hierarchy and
 * binds the avatar slots. LoadNode must run after OnInit, because it fills those slots and sets
 * mNodeData and mListCharID, which the Change and Fight handlers read. Fight turns the living
 * attacker IDs into roster indices and sends a match request; the completion handler either shows
 * an error dialog or updates the profile, loads the match info and switches to the play scene.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CAssaultFightPopup : CUGUIBase
{
	#region Member
	/// <summary>
	/// Set by LoadNode; stays null until then, and the Change and Fight handlers do nothing while
	/// it is null.
	/// </summary>
	private JAssaultNode mNodeData = null;

	private Text mMyName = null;
	private Text mMyRank = null;
	private Text mMyPower = null;

	private Text mEnemyName = null;
	private Text mEnemyRank = null;
	private Text mEnemyPower = null;

	private CUGUIButton mDim;
	private CUGUIButton mExit;
	private CUGUIButton mChange;
	private CUGUIButton mFight;

	/// <summary>
	/// One slot per child of the left "Team" object, so the length of this array caps how many
	/// attackers can be shown.
	/// </summary>
	private CUGUIButtonCharacter[] mMyCharacters = null;
	private CUGUIButtonCharacter[] mEnemyCharacters = null;
	private CUGUIButtonCharacter mEnemyTower = null;
	private CUGUIButtonCharacter mEnemyCannon = null;
	/// <summary>
	/// IDs of the displayed attackers whose HP is above zero, rebuilt by _LoadMyTeam; Fight treats
	/// an empty list as having no usable team.
	/// </summary>
	private List<string> mListCharID = new List<string>();
	#endregion

	#region Constructor
	public CAssaultFightPopup(int id, string name,CUGUIManager.UGUIState state) : base(id, name, state, string.Empty)
	{
	}
	#endregion

	#region Interface
	public JAssaultNode Data
	{
		get { return mNodeData; }
	}
	#endregion

	public override void OnInit()
	{
		base.OnInit();

		// The prefab is looked up under PopupPanel first and only created by OnCreate when it is
		// absent, so a repeated OnInit reuses the same hierarchy.
		this.ParentPanel = CGameUtility.FindObjectChild(this.PopupPanel, "PopupAssaultFight");
		if (null == this.ParentPanel)
		{
			this.OnCreate("PopupAssaultFight");
			this.ParentPanel = CGameUtility.FindObject(this.PopupPanel, "PopupAssaultFight");
		}

		this.mDim = CGameUtility.FindObjectChild(this.ParentPanel, "Dim").GetComponent<CUGUIButton>();

		GameObject bg = CGameUtility.FindObjectChild(this.ParentPanel, "BG");

		this.mExit = CGameUtility.FindObjectChild(bg, "Exit").GetComponent<CUGUIButton>();

		GameObject left = null;
		{
			left = CGameUtility.FindObjectChild(bg, "Left");
		}

		GameObject teamLeft = null;
		{
			teamLeft = CGameUtility.FindObjectChild(left, "Team");
		}

		// The anchor point (0.5, 0.5), used to center pooled avatars inside their slot roots.
		Vector2 center = Vector2.one * 0.5f;

		// Slots are bound only on the first OnInit, so later calls don't request pooled avatars
		// again.
		if (null == mMyCharacters)
		{
			mMyCharacters = new CUGUIButtonCharacter[teamLeft.transform.childCount];

			for (int i = 0; i < mMyCharacters.Length; i++)
			{
				GameObject avatar = null;

				GameObject leftRoot = teamLeft.transform.GetChild(i).gameObject;
				// An avatar already parented under the slot is reused. Otherwise a pooled
				// "SampleHeroV2" is attached with SetParent(..., false), which keeps its local
				// layout, and is then centered with anchors and a zero local position.
				if (leftRoot.transform.childCount > 0)
					avatar = leftRoot.transform.GetChild(0).gameObject;

				if (null == avatar)
				{
					avatar = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
					avatar.transform.SetParent(leftRoot.transform, false);
					RectTransform avatarRectTransform = avatar.GetComponent<RectTransform>();
					avatarRectTransform.anchorMin = center;
					avatarRectTransform.anchorMax = center;
					avatarRectTransform.localPosition = Vector2.zero;
				}

				this.mMyCharacters[i] = avatar.GetComponent<CUGUIButtonCharacter>();
				this.mMyCharacters[i].Init(false);
			}
		}

		GameObject myPowerBG = CGameUtility.FindObjectChild(left, "PowerBG");

		this.mMyName = CGameUtility.FindObjectChild(myPowerBG, "Name").GetComponent<Text>();
		this.mMyRank = CGameUtility.FindObjectChild(myPowerBG, "Rank").GetComponent<Text>();
		this.mMyPower = CGameUtility.FindObjectChild(myPowerBG, "Power").GetComponent<Text>();

		this.mChange = CGameUtility.FindObjectChild(left, "Change").GetComponent<CUGUIButton>();

		GameObject right = null;
		{
			right = CGameUtility.FindObjectChild(bg, "Right");
		}

		GameObject teamRight = null;
		{
			teamRight = CGameUtility.FindObjectChild(right, "Team");
		}

		if (null == mEnemyCharacters)
		{
			mEnemyCharacters = new CUGUIButtonCharacter[teamRight.transform.childCount];

			for (int i = 0; i < mEnemyCharacters.Length; i++)
			{
				GameObject avatar = null;

				GameObject rightRoot = teamRight.transform.GetChild(i).gameObject;
				if (rightRoot.transform.childCount > 0)
					avatar = rightRoot.transform.GetChild(0).gameObject;

				if (null == avatar)
				{
					avatar = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
					avatar.transform.SetParent(rightRoot.transform, false);
					RectTransform avatarRectTransform = avatar.GetComponent<RectTransform>();
					avatarRectTransform.anchorMin = center;
					avatarRectTransform.anchorMax = center;
					avatarRectTransform.localPosition = Vector2.zero;
				}

				this.mEnemyCharacters[i] = avatar.GetComponent<CUGUIButtonCharacter>();
				this.mEnemyCharacters[i].Init(false);
			}
		}

		GameObject extraRight = CGameUtility.FindObjectChild(right, "Extra");

		// The tower and the cannon are bound together, so if either one is missing, both are
		// looked up again.
		if (null == mEnemyTower || null == mEnemyCannon)
		{
			GameObject avatar = null;

			GameObject towerRoot = CGameUtility.FindObjectChild(extraRight, "Tower");
			{
				if (towerRoot.transform.childCount > 0)
					avatar = towerRoot.transform.GetChild(0).gameObject;
			}

			if (null == avatar)
			{
				avatar = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
				avatar.transform.SetParent(towerRoot.transform, false);
				RectTransform avatarRectTransform = avatar.GetComponent<RectTransform>();
				avatarRectTransform.anchorMin = center;
				avatarRectTransform.anchorMax = center;
				avatarRectTransform.localPosition = Vector2.zero;
			}

			this.mEnemyTower = avatar.GetComponent<CUGUIButtonCharacter>();
			this.mEnemyTower.Init(false);

			// Reset so the cannon lookup does not keep the tower's avatar when the cannon root has
			// no child.
			avatar = null;

			GameObject cannonRoot = CGameUtility.FindObjectChild(extraRight, "Cannon");
			{
				if (cannonRoot.transform.childCount > 0)
					avatar = cannonRoot.transform.GetChild(0).gameObject;
			}

			if (null == avatar)
			{
				avatar = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
				avatar.transform.SetParent(cannonRoot.transform, false);
				RectTransform avatarRectTransform = avatar.GetComponent<RectTransform>();
				avatarRectTransform.anchorMin = center;
				avatarRectTransform.anchorMax = center;
				avatarRectTransform.localPosition = Vector2.zero;
			}

			this.mEnemyCannon = avatar.GetComponent<CUGUIButtonCharacter>();
			this.mEnemyCannon.Init(false);
		}

		GameObject enemyPowerBG = CGameUtility.FindObjectChild(right, "PowerBG");

		this.mEnemyName = CGameUtility.FindObjectChild(enemyPowerBG      , "Name") .GetComponent<Text>();
		this.mEnemyRank = CGameUtility.FindObjectChild(enemyPowerBG      , "Rank") .GetComponent<Text>();
		this.mEnemyPower = CGameUtility.FindObjectChild(enemyPowerBG     , "Power").GetComponent<Text>();

		this.mFight = CGameUtility.FindObjectChild(right, "Fight").GetComponent<CUGUIButton>();
	}

	public override void OnEnter()
	{
		this.ParentPanel.SetActive(true);

		// OnExit clears these with RemoveAllListeners, so each enter/exit cycle leaves at most one
		// handler on each button.
		this.mDim.OnButtonClick.AddListener(OnClickClose);
		this.mExit.OnButtonClick.AddListener(OnClickClose);
		this.mFight.OnButtonClick.AddListener(OnClickFight);
		this.mChange.OnButtonClick.AddListener(OnClickChange);
	}

	public override bool OnVisible()
	{
		if (JUserProfile.Instance.IsTutorial())
		{
			CTutorialManager.Instance.LoadTutorialMenu(this);
		}
		return true;
	}

	public override void OnExit()
	{
		this.mDim.OnButtonClick.RemoveAllListeners();
		this.mExit.OnButtonClick.RemoveAllListeners();
		this.mFight.OnButtonClick.RemoveAllListeners();
		this.mChange.OnButtonClick.RemoveAllListeners();
	}

	public override void OnUpdateUGUI(float deltaTime)
	{
		// Escape closes the popup except during the tutorial, which leaves the tutorial flow in
		// control.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (!JUserProfile.Instance.IsTutorial())
				OnClickClose(null);
		}
	}

	private void OnClickClose(PointerEventData arg0)
	{
		// Closing only moves State to OnExit; the panel is not deactivated here.
		this.State = CUGUIManager.UGUIState.OnExit;
	}

	private void OnClickChange(PointerEventData arg0)
	{
		// Acts only when there is an active arena ID and a loaded node that is not destroyed. It
		// stores the SetCurrentTeam action and the target node name in CUserCache before it opens
		// the team selection panel.
		if (JUserProfile.Instance.Assault.CurrentArenaID != string.Empty && mNodeData != null && !mNodeData.IsDestroyed)
		{
			CUserCache.SetGameAction(MOBA.EGameAction.SetCurrentTeam);

			CUserCache.SetAssaultCurrentTargetNode(mNodeData._Node);

			CUGUIManager.Instance.ShowPanelOfScene("AssaultAttackTeamSelection2DPanel", true);
		}
	}

	private void OnClickFight(PointerEventData arg0)
	{
		if(JUserProfile.Instance.IsTutorial())
		{
			CTutorialManager.Instance.HideTutorial();
		}

		// With no living attacker the request is not sent; the handler falls back to the Change
		// flow so that a team can be chosen.
		if (this.mListCharID.Count == 0)
		{
			OnClickChange(null);
			return;
		}

		if (JUserProfile.Instance.Assault.CurrentArenaID != string.Empty && mNodeData != null && !mNodeData.IsDestroyed)
		{
			string nodeName = mNodeData._Node;

			var node = JUserProfile.Instance.AssaultMatch.DefenseInfo.GetDefenseNodeInfo(nodeName);
			int nodeId = node.NodeID;

			string matchId = JUserProfile.Instance.Assault.CurrentArenaID;


			// Each living attacker ID is mapped to its attacker roster index and duplicates are
			// dropped. For example, IDs a, b, a that map to 3, 7, 3 are sent as [3, 7].
			string[] teamArray = this.mListCharID.ToArray();

			List<int> teamIndexArray = new List<int>();
			for (int i = 0; i < teamArray.Length; i++)
			{
				int index = JUserProfile.Instance.AssaultMatch.Attacker.GetCharacterIndex(teamArray[i]);
				if (!teamIndexArray.Contains(index))
					teamIndexArray.Add(index);
			}

			// The callback passes on its bool, but the completion handler decides success from
			// JAccount's last flushed response.
			CAssaultMode.Instance.OnAssaultRequestMatch(matchId, nodeName, teamIndexArray.ToArray(), (result) =>
			{
				this._OnAssaultRequestMatchComplete(result);
			});
		}
	}

	private void _OnAssaultRequestMatchComplete(bool result)
	{
		JClientV2.JResponse response = JAccount.Instance.LastFlushActionResponse;
		// A null response or a nonzero Error counts as failure: loading is hidden and a one-button
		// dialog shows the error message, or an empty message when there is no response.
		if (response == null || response.Error != 0)
		{
			if (response != null)
				JCore.JLog.Log(-1, response.ErrorMessage);

			CUGUIManager.Instance.HideLoading();

			CDialog1ButtonPopup panel = CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty) as CDialog1ButtonPopup;
			panel.SetContent("Error", response != null ? response.ErrorMessage : string.Empty, "Ok");
		}
		else
		{
			// Online time is synced from the response before its data is decoded.
			JTimeManager.SyncOnlineTime(response);

			Dictionary<string, object> data = response.DecodeDataAsDic();

			// The profile is updated only when the payload has a dictionary at profile.m_Data, and
			// a match is loaded only when m_Data also has A2MissionData.
			if (data.ContainsKey("profile"))
			{
				Dictionary<string, object> profile = data["profile"] as Dictionary<string, object>;
				if (profile != null && profile["m_Data"] is Dictionary<string, object>)
				{
					Dictionary<string, object> m_Data = profile["m_Data"] as Dictionary<string, object>;
					JUserProfile.Instance.UpdateProfile(m_Data);

					if (m_Data.ContainsKey("A2MissionData"))
					{
						Dictionary<string, object> dicMissions = m_Data["A2MissionData"] as Dictionary<string, object>;

						// ID, Info, Seed, Node and Attacker are read by direct indexing, so each
						// must be present, and Seed must be numeric text; for example, "42"
						// becomes seed 42.
						string missionId = dicMissions["ID"].ToString();

						Dictionary<string, object> missionInfo = dicMissions["Info"] as Dictionary<string, object>;

						int seed = int.Parse(missionInfo["Seed"].ToString());
						string node = missionInfo["Node"].ToString();

						Dictionary<string, object> extraInfoData = null;
						if (m_Data.ContainsKey("extra"))
						{
							extraInfoData = m_Data["extra"] as Dictionary<string, object>;
						}

						// Each Attacker entry is turned to text and parsed as an int; for example,
						// [2, 5] gives roster indices {2, 5}.
						List<object> attackTeam = missionInfo["Attacker"] as List<object>;
						List<int> attackTeamIndex = new List<int>();
						for (int i = 0; i < attackTeam.Count; i++)
						{
							attackTeamIndex.Add(int.Parse(attackTeam[i].ToString()));
						}

						var n = JUserProfile.Instance.AssaultMatch.DefenseInfo.GetDefenseNodeInfo(node);
						int nodeId = n.NodeID;

						CDataManager.Instance.LoadAssaultMatchInfo(missionId, seed, node, nodeId, attackTeamIndex.ToArray(), extraInfoData);

						// The scene to open comes from the match info that LoadAssaultMatchInfo
						// has just stored.
						CUGUIManager.Instance.SwitchPlayScene(CDataManager.Instance.AssaultMatchInfo.NodeInfo.SceneID, string.Empty);
					}
				}
			}

			// Runs on any successful response, even one without mission data. A tutorial value
			// below 100000 saves checkpoint 100000; a value at or above it saves nothing.
			if (JUserProfile.Instance.IsTutorial())
			{
				if (JUserProfile.Instance.Tutorial < 100000)
					CTutorialManager.Instance.SaveTutorialCheckPoint(100000, true);
			}
		}
	}

	/// <summary>
	/// Looks the node up by name among the defender's nodes and closes the popup if it is not
	/// found. It needs OnInit to have bound the slot arrays first.
	/// </summary>
	public void LoadNode(string node)
	{
		mNodeData = JUserProfile.Instance.AssaultMatch.Defender.GetNode(node);
		if (mNodeData == null)
		{
			this.OnClickClose(null);
			return;
		}

		_LoadMyTeam();
		_LoadEnemyTeam();
	}

	private void _LoadMyTeam()
	{
		List<int> attackers = new List<int>();
		// Attackers are gathered from every node listed in ListBeAttackedByNode, in list order,
		// and node names the attacker does not know are skipped.
		if (mNodeData.ListBeAttackedByNode.Count == 1)
		{
			JAssaultNode attacker = JUserProfile.Instance.AssaultMatch.Attacker.GetNode(mNodeData.ListBeAttackedByNode[0]);
			if (attacker != null)
				attackers.AddRange(attacker.ListCharacterIndex);
		}
		else
		{
			for (int i = 0; i < mNodeData.ListBeAttackedByNode.Count; i++)
			{
				JAssaultNode attacker = JUserProfile.Instance.AssaultMatch.Attacker.GetNode(mNodeData.ListBeAttackedByNode[i]);
				if (attacker != null)
					attackers.AddRange(attacker.ListCharacterIndex);
			}
		}

		int targetMyPower = 0;
		int numAttacker = attackers.Count;
		// The shown count is capped at 5 and at the slot count. For example, 7 gathered attackers
		// with 6 slots show 5, and with 4 slots show 4; the extra ones are neither shown nor added
		// to mListCharID.
		if (numAttacker > 5)
			numAttacker = 5;
		if (numAttacker > mMyCharacters.Length)
			numAttacker = mMyCharacters.Length;

		mListCharID.Clear();

		for (int i = 0; i < numAttacker; ++i)
		{
			JCharacter character = JUserProfile.Instance.AssaultMatch.Attacker.GetCharacterData(attackers[i]);
			JCharacterStatus status = JUserProfile.Instance.AssaultMatch.Attacker.GetCharacterStatus(attackers[i]);

			// Entries that have no character data or no status are skipped and add nothing to the
			// power total.
			if (character != null && status != null)
			{
				CUGUIButtonCharacter avatar = mMyCharacters[i];
				avatar.gameObject.SetActive(true);
				avatar.SetData(character);
				// A living character goes into mListCharID and shows its HP and fury. A dead one
				// is flagged and shows -1 for both.
				if (status.HP > 0)
				{
					mListCharID.Add(character._ID);

					avatar.SetDead(false);
					avatar.SetHeath(status.HP);
					avatar.SetFury(status.Fury);
				}
				else
				{
					avatar.SetDead(true);
					avatar.SetHeath(-1);
					avatar.SetFury(-1);
				}

				// Power counts every displayed character, dead ones included.
				targetMyPower += character.Power;
			}
		}

		// Slots past the shown count have their data cleared.
		for (int i = numAttacker; i < mMyCharacters.Length; i++)
			mMyCharacters[i].SetData(null);

		this.mMyName.text = CGameUtility.ConvertName(JUserProfile.Instance.AssaultMatch.Attacker.Name);
		this.mMyRank.text = JUserProfile.Instance.AssaultMatch.Attacker.Rank.ToString();
		this.mMyPower.text = targetMyPower.ToString();
	}

	private void _LoadEnemyTeam()
	{
		int power = 0;

		// The node's character indices fill the enemy slots in order; the status is looked up with
		// the same index as chars[i].
		int[] chars = mNodeData.ListCharacterIndex.ToArray();
		for (int i = 0; i < chars.Length; i++)
		{
			bool isDead = false;

			JCharacter character = JUserProfile.Instance.AssaultMatch.Defender.GetCharacterData(chars[i], out isDead);

			if (character != null)
			{
				JCharacterStatus status = JUserProfile.Instance.AssaultMatch.Defender.GetCharacterStatus(mNodeData.ListCharacterIndex[i]);

				CUGUIButtonCharacter avatar = mEnemyCharacters[i];
				avatar.gameObject.SetActive(true);
				avatar.SetData(character);
				if (status.HP > 0)
				{
					avatar.SetDead(false);
					avatar.SetHeath(status.HP);
					avatar.SetFury(status.Fury);
				}
				else
				{
					avatar.SetDead(true);
					avatar.SetHeath(-1);
					avatar.SetFury(-1);
				}

				// The character's power is refreshed before it is added to the enemy total.
				character.UpdatePower(true);

				power += character.Power;
			}
		}

		for (int i = chars.Length; i < mEnemyCharacters.Length; i++)
		{
			mEnemyCharacters[i].SetData(null);
		}

		mEnemyTower.SetData(null);

		// The level is clamped to 1..1000 only for the upgrade lookup, so a level-0 tower still
		// gets an avatar. TowerLevel 0 looks up level 1, shows dimmed and adds no power;
		// TowerLevel 3 looks up level 3, shows its level, grade and star, and adds its power.
		int towerLV = Mathf.Clamp(mNodeData.TowerLevel, 1, 1000);

		JAssaultInfo.UpgradeExtraInfo towerPtr = CDataManager.Instance.AssaultInfo.GetTowerUpgradeInfo(towerLV);
		if (towerPtr != null)
		{
			string avatar = CDataManager.Instance.QuickLookupAvatar(towerPtr.LogicID);
			if (avatar != null)
			{
				mEnemyTower.SetAvatar(avatar);

				if (mNodeData.TowerLevel >= 1)
				{
					mEnemyTower.SetLevel(mNodeData.TowerLevel);
					mEnemyTower.SetGrade(towerPtr.LogicGrade);
					mEnemyTower.SetStar(towerPtr.LogicStar);
				}
				else
				{
					mEnemyTower.SetDim(true);
				}

				if (mNodeData.TowerLevel > 0)
					power += towerPtr.GetPower();
			}
		}

		mEnemyCannon.SetData(null);

		// The cannon follows the same clamped lookup, dimming and power rule as the tower.
		int cannonLV = Mathf.Clamp(mNodeData.CannonLevel, 1, 1000);

		JAssaultInfo.UpgradeExtraInfo cannonPtr = CDataManager.Instance.AssaultInfo.GetCannonUpgradeInfo(cannonLV);
		if (cannonPtr != null)
		{
			string avatar = CDataManager.Instance.QuickLookupAvatar(cannonPtr.LogicID);
			if (avatar != null)
			{
				mEnemyCannon.SetAvatar(avatar);

				if (mNodeData.CannonLevel >= 1)
				{
					mEnemyCannon.SetLevel(mNodeData.CannonLevel);
					mEnemyCannon.SetGrade(cannonPtr.LogicGrade);
					mEnemyCannon.SetStar(cannonPtr.LogicStar);
				}
				else
				{
					mEnemyCannon.SetDim(true);
				}

				if (mNodeData.CannonLevel > 0)
					power += cannonPtr.GetPower();
			}
		}

		// The name is passed through ConvertName before display; the rank and the summed power are
		// shown as plain numbers.
		this.mEnemyName.text = CGameUtility.ConvertName(JUserProfile.Instance.AssaultMatch.Defender.Name);
		this.mEnemyRank.text = JUserProfile.Instance.AssaultMatch.Defender.Rank.ToString();
		this.mEnemyPower.text = power.ToString();
	}
}
