/*
 * Holds the node buttons of one crusade map and handles clicks on them. Init finds the children
 * Node_0 to Node_(NodeQuantity-1) and stores their buttons in order. AddNodeEvent and
 * RemoveNodeEvent attach and clear the click handler on each button. A click records the node in
 * mCurNode, and ProcessLastChosenNode acts on it. Available treasure nodes are picked through the
 * map panel, other available nodes open a node popup, and nodes in any other state do nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class CUGUICrusadeMap : MonoBehaviour
{
    private CCrusadeMapPanel mCrusadeMapPanel;
    private JCrusadePackageInfo mPackInfo;
    private List<CUGUIButtonCrusadeNode> mNodes = new List<CUGUIButtonCrusadeNode>();
    private CUGUIButtonCrusadeNode mCurNode;

    public JCrusadePackageInfo Info
    {
        get { return mPackInfo; }
    }

    private void OnClickNode(PointerEventData arg0)
    {
        // pointerPress is the node button itself.
        mCurNode = arg0.pointerPress.GetComponent<CUGUIButtonCrusadeNode>();
        ProcessLastChosenNode();
    }

    private void _OnClickYes()
    {
        // Stores the chosen node and the attack-team action before opening team selection.
        CUserCache.SetCrusadeCurrentNodeID(mCurNode.Info._ID);
        CUserCache.SetGameAction(MOBA.EGameAction.SetAttackTeam);
        CUGUIManager.Instance.ShowPanelOfScene("TeamSelectionPanel", true);
    }

    public void Init(CCrusadeMapPanel MOBAMapPanel, JCrusadePackageInfo packInfo)
    {
        // Null pack info leaves the map uninitialized; nodes are appended to mNodes rather than
        // replacing it.
        if (packInfo != null)
        {
            mCrusadeMapPanel = MOBAMapPanel;
            mPackInfo = packInfo;

            for (int i = 0; i < mPackInfo.NodeQuantity; i++)
            {
                mNodes.Add(CGameUtility.FindObject(gameObject, "Node_" + i).GetComponent<CUGUIButtonCrusadeNode>());
            }
        }
    }

    public void ProcessLastChosenNode()
    {
        // Requires mCurNode to have been set by a click first.
        if (mCurNode.State == MOBA.ENodeState.Available)
        {
            if (mCurNode.Info.Type == MOBA.ENodeType.Crusade_Treasure)
            {
                CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
                mCrusadeMapPanel.OnCrusadePickTreasure(mCurNode.Info._ID);
            }
            else
            {
                CCrusadeNodePopup popup = (CCrusadeNodePopup)CUGUIManager.Instance.ShowPopup("NodeMOBAPopup", string.Empty);
                popup.SetChapID(mPackInfo._Pack);
                popup.SetNodeID(mCurNode.Info);
            }
        }
    }

    public void LoadDefaultNodesStatus()
    {
        for (int i = 0; i < mNodes.Count; i++)
        {
            mNodes[i].SetState(MOBA.ENodeState.Unknown);
        }
    }

    public CUGUIButtonCrusadeNode GetButtonNode(int index)
    {
        // An index at or past the node count gives null.
        if (index < mNodes.Count)
        {
            return mNodes[index];
        }
        return null;
    }

    public void AddNodeEvent()
    {
        for (int i = 0; i < mNodes.Count; i++)
        {
            mNodes[i].OnButtonClick.AddListener(OnClickNode);
        }
    }

    public void RemoveNodeEvent()
    {
        for (int i = 0; i < mNodes.Count; i++)
        {
            // Clears every listener on the node, not only the one that AddNodeEvent added.
            mNodes[i].OnButtonClick.RemoveAllListeners();
        }
    }
}
