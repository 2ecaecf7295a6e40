/*
 * Shows one crusade map node as a button whose look follows its state. SetData only stores the
 * node info, so call it before SetState, which picks the sprite from the node type and state.
 * Unavailable or Completed nodes are disabled and grayed, and any other state is enabled. An arrow
 * from the pool marks Available nodes.
 */
using UnityEngine;
using UnityEngine.UI;
using MOBA;

public class CUGUIButtonCrusadeNode : CUGUIButton
{
	private JNodeInfo mNodeInfo;
    private GameObject mArrow;
	private Image mImage;
	private ENodeState mNodeState = ENodeState.Unavailable;


    public JNodeInfo Info
    {
        get { return mNodeInfo; }
    }

    public ENodeState State
    {
        get { return mNodeState; }
    }

	public void SetData(JNodeInfo nodeInfo)
	{
		mNodeInfo = nodeInfo;
	}

	/// <summary>
	/// The image is the first child of this transform. Without node info, the sprite comes from the
	/// Crusade_Unknown type.
	/// </summary>
	public void SetState(ENodeState nodeState)
	{
		mNodeState = nodeState;

		if(mImage == null)
		{
			mImage = transform.GetChild(0).GetComponent<Image>();
		}

		if(mNodeState == ENodeState.Unavailable ||
		   mNodeState == ENodeState.Completed)
		{
			SetEnable(false);
			mImage.material = CUGUIAssetManager.Get2DGray();
		}
		else
		{
			SetEnable(true);
			mImage.material = null;
		}

		if(mNodeInfo == null)
		{
            mImage.sprite = CUGUIAssetManager.LoadNodeStatus(ENodeType.Crusade_Unknown, mNodeState);
		}
		else
		{
			mImage.sprite = CUGUIAssetManager.LoadNodeStatus(mNodeInfo.Type, mNodeState);
		}
		
		if(mNodeState == ENodeState.Available)
		{
			// An arrow is taken from the pool only when none is held and the image has no
			// children. It is parented to this button, and later calls only show or hide it.
			if(mArrow == null && mImage.gameObject.transform.childCount == 0)
			{
                mArrow = CPoolerManager.Instance.UseUGUI("CrusadeArrow");
                mArrow.transform.SetParent(gameObject.transform, false);
			}

			if(mArrow != null)
			{
				mArrow.SetActive(true);
			}
		}
		else
		{
			if(mArrow != null)
			{
				mArrow.SetActive(false);
			}
		}
	}
}
