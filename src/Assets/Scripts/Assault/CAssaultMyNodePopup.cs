/*
 * Shows one of the player's own defense nodes in a popup: up to five heroes, a tower and a cannon,
 * the node name and their summed power, with an edit button that opens team selection for that
 * node. OnInit builds the panel and its slots, reusing an existing child or a pooled
 * "SampleHeroV2" object, and OnEnter and OnExit bind and unbind the exit button. LoadData fills
 * the slots from JUserProfile and rebinds the dim and edit buttons, closing the popup when the
 * node is unknown. Closing only sets State to OnExit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MOBA;

public class CAssaultMyNodePopup : CUGUIBase
{
	private Text mNode;
	private Text mPower;
    private CUGUIButtonCharacter[] mCharacters;
	private CUGUIButtonCharacter mTower;
	private CUGUIButtonCharacter mCannon;

	private CUGUIButton mDim;
	private CUGUIButton mEdit;
	private CUGUIButton mExit;
	
	/// <summary>
	/// The node loaded by LoadData; OnClickEdit reads its _Node and does nothing while it is null.
	/// </summary>
	private JAssaultNode mData;

	public CAssaultMyNodePopup(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state, string.Empty)
	{
	}
	
	public override void OnInit()
	{
		base.OnInit();
		// Reuses an existing PopupAssaultMyNode panel and creates one only when absent.
		ParentPanel = CGameUtility.FindObjectChild(PopupPanel, "PopupAssaultMyNode");
		if(ParentPanel == null)
		{	
			OnCreate("PopupAssaultMyNode");
			ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupAssaultMyNode");
		}
		
		Vector2 half = Vector2.one * 0.5f;

		mDim = CGameUtility.FindObjectChild(ParentPanel, "Dim").GetComponent<CUGUIButton>();
		mEdit = CGameUtility.FindObjectChild(ParentPanel, "Edit").GetComponent<CUGUIButton>();
		// Hero slots and the exit button are resolved only on the first OnInit; later calls keep
		// the cached references.
		if(mCharacters == null)
		{
			GameObject team = CGameUtility.FindObjectChild(ParentPanel, "Team");
			mExit = CGameUtility.FindObjectChild(team, "Exit").GetComponent<CUGUIButton>();
			mCharacters = new CUGUIButtonCharacter[5];
			for(int i = 0; i < mCharacters.Length; ++i)
			{
				GameObject root = null;
                // Slot i sits under the Team child named i + 1. An existing first child is reused;
                // otherwise a pooled hero view is parented and centred with both anchors at 0.5.
                GameObject obj = CGameUtility.FindObjectChild(team, (i + 1).ToString());
				if(obj.transform.childCount > 0)
				{
					root = obj.transform.GetChild(0).gameObject;
				}
				
				if(root == null)
				{
					root = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
					root.transform.SetParent(obj.transform, false);
					
					RectTransform rect = root.GetComponent<RectTransform>();
					rect.anchorMin = half;
					rect.anchorMax = half;
					rect.localPosition = Vector2.zero;
				}
				
				mCharacters[i] = root.GetComponent<CUGUIButtonCharacter>();
				mCharacters[i].Init(false);
			}
		}
		
		GameObject extra = CGameUtility.FindObjectChild(ParentPanel, "Extra");
		mNode = CGameUtility.FindObjectChild(extra, "Node").GetComponent<Text>();
		// Tower and cannon slots follow the same reuse-or-pool rule and are both rebuilt when
		// either is missing.
		if(mTower == null || mCannon == null)
		{
			GameObject tobj = CGameUtility.FindObjectChild(extra, "Tower");
			
			GameObject tower = null;
			if(tobj.transform.childCount > 0)
			{
				tower = tobj.transform.GetChild(0).gameObject;
			}
			
			if(tower == null)
			{
				tower = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
				tower.transform.SetParent(tobj.transform, false);
				
				RectTransform rect = tower.GetComponent<RectTransform>();
				rect.anchorMin = half;
				rect.anchorMax = half;
				rect.localPosition = Vector2.zero;
			}
			
			mTower = tower.GetComponent<CUGUIButtonCharacter>();
			mTower.Init(false);

            GameObject cobj = CGameUtility.FindObjectChild(extra, "Cannon");

            GameObject cannon = null;
            if (cobj.transform.childCount > 0)
            {
                cannon = cobj.transform.GetChild(0).gameObject;
            }
            
            if (cannon == null)
            {
                cannon = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
                cannon.transform.SetParent(cobj.transform, false);

                RectTransform rect = cannon.GetComponent<RectTransform>();
                rect.anchorMin = half;
                rect.anchorMax = half;
                rect.localPosition = Vector2.zero;
            }

            mCannon = cannon.GetComponent<CUGUIButtonCharacter>();
            mCannon.Init(false);
		}
		
		GameObject power = CGameUtility.FindObjectChild(ParentPanel, "Power");
		mPower = CGameUtility.FindObjectChild(power, "Text").GetComponent<Text>();
	}
	
	public override void OnEnter()
	{
		ParentPanel.SetActive(true);
		mExit.OnButtonClick.AddListener(OnClickClose);
	}
	
	public override void OnUpdateUGUI(float deltaTime)
	{
		// Escape closes the popup, except during the tutorial.
		if(Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial())
		{
			OnClickClose(null);
		}
	}
	
	public override void OnExit()
	{
		mExit.OnButtonClick.RemoveAllListeners();
	}
	
	private void OnClickClose(PointerEventData arg0)
	{
		State = CUGUIManager.UGUIState.OnExit;
	}

	private void OnClickEdit(PointerEventData arg0)
	{
		if(mData != null)
		{
			// The popup closes first; then the mode, action and node are stored in CUserCache and
			// the selection panel is opened.
			OnClickClose(null);

            CUserCache.SetGameMode(EGameMode.Assault);
            CUserCache.SetGameAction(EGameAction.SetDefenseTeam);
            CUserCache.SetAssaultCurrentDefenseNode(mData._Node);
            CUGUIManager.Instance.ShowPanelOfScene("AssaultDefenseTeamSelection2DPanel", true);
		}
	}
	
	public void LoadData(string node)
	{
		mData = JUserProfile.Instance.Assault.GetDefenseNode(node);
		
		if(mData != null)
		{
			int power = 0;
			var ids = mData.ListCharacterID.ToArray();
			// Hero slot i follows the node's ID i. A hero missing from the profile leaves that
			// slot untouched and adds no power.
			for(int i = 0; i < ids.Length; ++i)
			{
				var info = JUserProfile.Instance.GetCharacter(ids[i]);
				if(info != null)
				{
					var item = mCharacters[i];
					item.gameObject.SetActive(true);
					item.SetData(info);
					power += info.Power;
				}
			}
			
			// Slots beyond the node's ID count are cleared, so 3 IDs clears slots 3 and 4.
			for(int i = ids.Length; i < mCharacters.Length; ++i)
			{
				mCharacters[i].SetData(null);
			}

			mTower.SetData(null);
			// The level is clamped to 1..1000, so level 0 still fetches level-1 data for a dimmed
			// avatar, and power is added only above level 0. TowerLevel 0 shows a dim icon and
			// adds nothing; TowerLevel 3 shows the level, star and grade of entry 3 and adds its
			// power.
			int index = Mathf.Clamp(mData.TowerLevel, 1, 1000);
			var t = CDataManager.Instance.AssaultInfo.GetTowerUpgradeInfo(index);
			if(t != null)
			{
				string avatar = CDataManager.Instance.QuickLookupAvatar(t.LogicID);
				if(avatar != null)
				{
					mTower.SetAvatar(avatar);

					if(mData.TowerLevel >= 1)
					{
						mTower.SetLevel(mData.TowerLevel);
						mTower.SetStar(t.LogicStar);
						mTower.SetGrade(t.LogicGrade);
					}
					else
					{
						mTower.SetDim(true);
					}

                    if (mData.TowerLevel > 0)
                    {
                        power += t.GetPower();
                    }
				}
			}

			mCannon.SetData(null);
			// The cannon uses the same clamp, dim and power rules as the tower.
			index = Mathf.Clamp(mData.CannonLevel, 1, 1000);
            var c = CDataManager.Instance.AssaultInfo.GetCannonUpgradeInfo(index);
            if(c != null)
            {
                string avatar = CDataManager.Instance.QuickLookupAvatar(c.LogicID);
                if(avatar != null)
                {
                    mCannon.SetAvatar(avatar);

                    if(mData.CannonLevel >= 1)
                    {
                        mCannon.SetLevel(mData.CannonLevel);
                        mCannon.SetStar(c.LogicStar);
                        mCannon.SetGrade(c.LogicGrade);
                    }
                    else
                    {
                        mCannon.SetDim(true);
                    }

                    if (mData.CannonLevel > 0)
                    {
                        power += c.GetPower();
                    }
                }
            }
            
            mNode.text = mData._Node;
		    mPower.text = power.ToString();
			
			// Dim and edit handlers are rebound on each load, replacing earlier ones.
			mDim.OnButtonClick.RemoveAllListeners();
			mDim.OnButtonClick.AddListener(OnClickClose);
			mEdit.OnButtonClick.RemoveAllListeners();
			mEdit.OnButtonClick.AddListener(OnClickEdit);
		}
		else
		{
			// An unknown node closes the popup at once.
			OnClickClose(null);
		}
	}
}
