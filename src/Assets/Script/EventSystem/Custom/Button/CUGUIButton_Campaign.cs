/*
 * Drives one campaign map node button. Init stores the node info and, for nodes with enough
 * children, finds the star and elite-tab images. SetState picks the node sprite and material by
 * node type and state, and shows the stars only on completed main nodes. The star and elite
 * methods read the user profile to fill those images. The arrow, active and complete effects are
 * taken from the pooler once and parented to the node. Elite particles are tracked so that
 * ReturnParticle can hand them back to the pooler.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class CUGUIButtonCampaignNode : CUGUIButtonBasic {
	
	// Campaign node info
	private MOBA.ENodeState mNodeState	= MOBA.ENodeState.Unavailable;
	/// <summary>
	/// Stays -1 until SetStar is called with mStars present.
	/// </summary>
	private int mNodeStar				= -1;
	private int mNumOfEliteTabs			= 3;
	
	// node info
	private JNodeInfo mNodeInfo;
	
	// UI elements
	private Image mNode;
	private Image[] mStars;
	private Image[] mElites;
	private GameObject mArrow;
	private GameObject mActiveEffect;
	private GameObject mCompleteEffect;
	private List<GameObject> mEliteParticleList;

	public JNodeInfo Info { get {return mNodeInfo;} }
	public MOBA.ENodeState State{ get {return mNodeState;} }
	public int Star{ get {return mNodeStar;} }
	public Image NodeImg{ get {return mNode;} }
	public List<GameObject> EliteParticleList{ get {return mEliteParticleList;} }
	
	public void Init(JNodeInfo nodeInfo, CUGUICampaignChapter chapter)
	{				
		mNodeInfo = nodeInfo;

		mEliteParticleList = new List<GameObject>();

		mNode = gameObject.GetComponent<Image>();		
		// Nodes with fewer than three children get no star or elite images; mStars stays null and
		// the star methods then do nothing.
		if (this.transform.childCount >= 3)
		{
			mStars = new Image[3];
			mElites = new Image[5];
						
			mStars[0] = CGameUtility.FindObject(this.gameObject, "star_1").GetComponent<Image>();
			mStars[1] = CGameUtility.FindObject(this.gameObject, "star_2").GetComponent<Image>();
			mStars[2] = CGameUtility.FindObject(this.gameObject, "star_3").GetComponent<Image>();
			
			
			// Only main nodes look up elite tabs, filling the first mNumOfEliteTabs of the five
			// slots.
			if (mNodeInfo.Type == MOBA.ENodeType.Campaign_Main)
			{
				for (int i = 1; i <= mNumOfEliteTabs; i++)
				{
					mElites[i - 1] = CGameUtility.FindObject(this.gameObject, "Elite_" + i.ToString()).GetComponent<Image>();
				}
			}
		}
	}
	
	public void SetState(MOBA.ENodeState nodeState)
	{
		if (mNodeInfo != null)
		{
			mNodeState = nodeState;

			
			mNode.sprite = CUGUIAssetManager.LoadNodeStatus(mNodeInfo.Type, mNodeState);

			mNode.material = CUGUIAssetManager.LoadMaterialNodeStatus(mNodeInfo.Type, mNodeState);

			// If the main campaign node is already beaten, show its stars
			if (mNodeInfo.Type == MOBA.ENodeType.Campaign_Main && mNodeState == MOBA.ENodeState.Completed)
			{
				_SetStarActive(true);
			}
			else
				_SetStarActive(false);
		}
	}
	
	public void SetNodeColor(Color color)
	{		
		mNode.color = color;
	}

	public void SetStar(int star = 0)
	{
		if (mStars != null)
		{		
			mNodeStar = star;			
			
			for (int i = 0; i < 3; i++)
			{
				// Fills the first `star` slots; e.g. star 2 gives two filled and one empty.
				mStars[i].sprite = CUGUIAssetManager.LoadWorldMapStarStatus(i < star);
			}
		}
	}
	public void SetEliteStar(int eliteIndex, int star = 0)
	{
		if (mStars != null)
		{			
			for (int i = 0; i < 3; i++)
			{			
				// Only the first `star` images are replaced with the elite-specific sprite; the
				// rest keep whatever SetStar set.
				if(i<star)
					mStars[i].sprite = CUGUIAssetManager.LoadWorldMapEliteStarStatus(eliteIndex);
			}
		}
	}
	
	public void SetArrowStatus(bool enable)
	{
		if (mArrow == null)
		{
			mArrow = CPoolerManager.Instance.UseUGUI("CampaignArrow");
			// Passing false keeps the pooled arrow's local layout relative to the node rather than
			// its world position.
			mArrow.transform.SetParent(this.gameObject.transform, false);
		}
		
		if (mArrow != null)
			mArrow.SetActive(enable);
	}

	public void SetActiveEffect()
	{
		// The effect is created only on the first call, and creating it hides the complete effect;
		// SetCompleteEffect does the reverse.
		if (mActiveEffect == null)
		{
			if (mNodeInfo != null)
			{
				if (mNodeInfo.Type == MOBA.ENodeType.Campaign_Main)
					mActiveEffect = CPoolerManager.Instance.UseUGUI("FX_Node_Active");
				else
					mActiveEffect = CPoolerManager.Instance.UseUGUI("FX_ExtraNode_Active");
			}
			else
				mActiveEffect = CPoolerManager.Instance.UseUGUI("FX_Node_Active");

			mActiveEffect.transform.SetParent(this.gameObject.transform, false);

			if (mCompleteEffect != null)
				mCompleteEffect.SetActive(false);
		}
	}
	
	public void SetCompleteEffect()
	{				
		if (mCompleteEffect == null)
		{
			mCompleteEffect = CPoolerManager.Instance.UseUGUI("FX_Node_Complete");

			mCompleteEffect.transform.SetParent(this.gameObject.transform, false);

			if (mActiveEffect != null)
				mActiveEffect.SetActive(false);
		}
	}
	
	private void _SetStarActive(bool isActive)
	{
		if (mStars != null)
		{
			for (int i = 0; i < 3; i++)
			{
				mStars[i].gameObject.SetActive(isActive);
			}
		}
	}

	public void SetElideStatus()
	{
		if (mNodeInfo != null && mNodeInfo.Type == MOBA.ENodeType.Campaign_Main)
		{
			for (int i = 0; i < mNumOfEliteTabs; i++)
			{
				// Tabs past the end of EliteNodeIDList look up id -1.
				int eliteNodeID = (i < mNodeInfo.EliteNodeIDList.Count) ? mNodeInfo.EliteNodeIDList[i] : -1;

				JCampaignEliteNode jNode = JUserProfile.Instance.Campaign.GetEliteNode(eliteNodeID);

				int userLevel = JUserProfile.Instance.Level;

				// A tab is shown only when the elite node exists and the user's level meets its
				// requirement.
				if (jNode != null && userLevel >= jNode.Info.RequiredLevel)
				{
					mElites[i].gameObject.SetActive(true);

					// When the node is not complete, add a particle effect
					JCampaignNode node = JUserProfile.Instance.Campaign.GetNode(eliteNodeID);

					if (node != null)
					{
						mElites[i].sprite = CUGUIAssetManager.LoadAtlas_General("eliteOn_Available");

						// A star count of zero or less means the elite node is not cleared, so
						// particle "352" is attached and tracked for ReturnParticle.
						if (node.Star <= 0)
						{
							mEliteParticleList.Add(CPoolerManager.Instance.UseParticle(mElites[i].transform,"352"));
						}
					}
				}
				else
					mElites[i].gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// 設定菁英關卡顯示完成的 icon
	/// </summary>
	public void SetEliteStarStatus()
	{
		if (mNodeInfo != null && mNodeInfo.Type == MOBA.ENodeType.Campaign_Main)
		{
			for (int i = 0; i < mNumOfEliteTabs; i++)
			{
				int eliteNodeID = (i < mNodeInfo.EliteNodeIDList.Count) ? mNodeInfo.EliteNodeIDList[i] : -1;

				JCampaignNode node = JUserProfile.Instance.Campaign.GetNode(eliteNodeID);
				int userLevel = JUserProfile.Instance.Level;

				if (node != null && userLevel >= node.Info.RequiredLevel)
				{
					// Elite sprites are indexed from 1; e.g. the first tab (i = 0) uses index 1.
					int eliteIndex = i + 1;
					SetEliteStar(eliteIndex, node.Star);
				}
			}
		}
	}

	public void ReturnParticle()
	{
		for (int i = 0; i < mEliteParticleList.Count; i++)
		{
			CPoolerManager.Instance.ReturnParticleInstance(mEliteParticleList[i]);
		}

		// Clearing the list after returning the particles keeps them from being returned twice.
		mEliteParticleList.Clear();
	}

	
}
