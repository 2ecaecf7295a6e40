/*
 * Lists each battle of one assault history entry, using an attack or a defense item prefab.
 * SetData stores the entry; when the entry has battles, it shows loading and sets mBattleIndex to
 * 0. OnUpdateUGUI then adds one item per frame until every battle is shown, then repositions the
 * list, wires the close buttons and hides loading. With no battles, the close buttons are wired at
 * once. OnExit removes those handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CAssaultHistoryPopup : CUGUIBase
{
	private JAssaultHistoryInfo mInfo = null;

    private CUGUIScrollView mBoard              = null;
    
	private CUGUIButton     mExit               = null;
	private CUGUIButton     mDim                = null;

	private bool			mIsAttack			= false;
    /// <summary>
    /// -1 means no fill is in progress; values from 0 to Count-1 give the next battle to add.
    /// </summary>
    private int             mBattleIndex        = -1;

	public CAssaultHistoryPopup(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state, string.Empty)
	{
	}

	public override void OnInit()
	{
		base.OnInit();

		this.ParentPanel = CGameUtility.FindObjectChild(this.PopupPanel, "PopupAssaultHistory");
		if (null == this.ParentPanel)
		{
			this.OnCreate("PopupAssaultHistory");
			this.ParentPanel = CGameUtility.FindObject(this.PopupPanel, "PopupAssaultHistory");
		}

		this.mDim                   = CGameUtility.FindObjectChild(this.ParentPanel, "Dim")             .GetComponent<CUGUIButton>();
		this.mExit                  = CGameUtility.FindObjectChild(this.ParentPanel, "Exit")            .GetComponent<CUGUIButton>();

		GameObject bg = CGameUtility.FindObjectChild(this.ParentPanel, "BG");

		this.mBoard                 = CGameUtility.FindObjectChild(bg, "Scroll").GetComponent<CUGUIScrollView>();
	}

	public override void OnEnter()
	{
		this.ParentPanel.SetActive(true);

		// Clears items left on the board from an earlier opening.
		this.mBoard.RemoveAllItem();
	}

	public override void OnExit()
	{
		this.mExit.OnButtonClick.RemoveAllListeners();
		this.mDim.OnButtonClick.RemoveAllListeners();
	}

	public override void OnUpdateUGUI(float dt)
	{
        // A mBattleIndex of -1 fails the first test, so mInfo is not read when no fill is running.
        if (mBattleIndex >= 0 && mBattleIndex < mInfo.ListBattle.Count)
        {
            GameObject uiObj = CPoolerManager.Instance.UseUGUI(
                (this.mIsAttack) ? "AssaultHistoryAttack" : "AssaultHistoryDefense");
            if (uiObj != null)
            {
                // The component is added if the pooled object lacks it, then initialized and given
                // this battle's index.
                CUGUIAssaultHistory scip = uiObj.GetComponent<CUGUIAssaultHistory>();
                if (scip == null)
                    scip = uiObj.AddComponent<CUGUIAssaultHistory>();
                scip.Init();
                scip.SetData(this.mInfo, this.mBattleIndex);

                this.mBoard.AddItem(uiObj);
            }

            // Advances after each item. With 3 battles, frames add 0, 1 and 2, and the third frame
            // ends the fill and resets the index to -1.
            if (++this.mBattleIndex == this.mInfo.ListBattle.Count)
            {
                this.mBattleIndex = -1;

                this.mBoard.Reposition(true);
                this.mBoard.MoveToStartInstance();

                // The close buttons are wired only after the fill, so Dim and Exit clicks do
                // nothing while loading; Escape still works outside the tutorial.
                this.mExit.OnButtonClick.AddListener(OnClickClose);
                this.mDim.OnButtonClick.AddListener(OnClickClose);

                CUGUIManager.Instance.HideLoading();
            }
        }

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (!JUserProfile.Instance.IsTutorial())
				OnClickClose(null);
		}
	}

	private void OnClickClose(PointerEventData arg0)
	{
		this.State = CUGUIManager.UGUIState.OnExit;
	}

	public void SetData(JAssaultHistoryInfo info, bool isAttack)
	{
		mInfo           = info;
		this.mIsAttack  = isAttack;
		{
			// With a null entry or no battles, no loading is shown and the close buttons are wired
			// right away.
			if (mInfo != null && mInfo.ListBattle.Count > 0)
			{
				if(!CUGUIManager.Instance.IsShowLoading())
				{
					CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
				}
				mBattleIndex = 0;
			}
			else
			{
				this.mExit.OnButtonClick.AddListener(OnClickClose);
				this.mDim.OnButtonClick.AddListener(OnClickClose);
			}
		}
	}
}
