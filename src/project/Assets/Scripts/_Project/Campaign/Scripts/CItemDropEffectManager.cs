using System;
using System.Collections.Generic;
using JAnimationPath;
using UnityEngine;
using UnityEngine.UI;

//---------------------------------------
//--Class CItemDropEffectManager
//--Content: the campaign node's pre-rolled reward (gold and items), shared out among the enemies of the node.
//--         An enemy drops its share where it dies; the player taps a drop to collect it, or it is collected
//--         by itself after a while and when the piece is cleared. A collected drop flies to its counter on
//--         the play panel (CoinDropUI, ItemDropUI), which then counts it. A drop is the pooled particle that
//--         the gameplay config names in CoinDropParticle / ItemDropParticle ("id-profile"), or a bare object.
//--         Presentation only: it draws on its own random numbers, never on the logical ones of the match.
//---------------------------------------
public class CItemDropEffectManager
{
	private const float DROP_JUMP_DURATION = 0.5f;
	private const float DROP_JUMP_HEIGHT = 2f;
	private const float DROP_SPREAD = 1.5f;
	private const float DROP_AUTO_COLLECT_TIME = 2f;
	private const float DROP_FLY_DURATION = 0.6f;
	private const float DROP_TOUCH_RADIUS = 80f;

	private const string COIN_PARTICLE_FIELD = "CoinDropParticle";
	private const string ITEM_PARTICLE_FIELD = "ItemDropParticle";
	private const string COIN_UI = "CoinDropUI";
	private const string ITEM_UI = "ItemDropUI";

	private enum EDropState
	{
		Carried,
		Jumping,
		OnGround,
		Flying,
		Received
	}

	private class CDrop
	{
		public int Gold;
		public JItemInfo Item;
		public EDropState State = EDropState.Carried;
		public GameObject Object;
		public bool IsParticle;
		public ITrajectoryPath Path;
		public float TimeOnGround;
	}

	private CCampaignMode m_pMode;
	private System.Random m_pRandom;
	private Dictionary<ushort, List<CDrop>> m_dicCarriedDrop = new Dictionary<ushort, List<CDrop>>();
	private List<CDrop> m_lsDroppedDrop = new List<CDrop>();
	private Dictionary<string, object> m_PathExtraData = new Dictionary<string, object>();

	private string[] m_CoinParticle;
	private string[] m_ItemParticle;
	private bool m_isParticleLoaded;

	private GameObject m_pCoinUI;
	private GameObject m_pItemUI;
	private Text m_pCoinText;
	private Text m_pItemText;
	private bool m_isUILoaded;

	private int m_nReceivedGold;
	private int m_nReceivedItem;

	public CItemDropEffectManager(CCampaignMode mode)
	{
		m_pMode = mode;

		int seed = 0;
		if (CDataManager.Instance.CampaignMatchInfo != null)
		{
			seed = CDataManager.Instance.CampaignMatchInfo.RandomSeed;
		}
		m_pRandom = new System.Random(seed);

		m_pMode.OnSetRandomReward += SetRandomReward;
		m_pMode.OnUpdateItemDropEffect += UpdateItemDropEffect;
		m_pMode.OnUpdateControl += UpdateControl;
		m_pMode.OnAutoCollectTreasure += AutoCollectTreasure;
		m_pMode.OnUpdateReceivedItemEffect += UpdateReceivedItemEffect;
	}

	/// <summary>
	/// The match is over: hands the particles of the drops still on the ground or in the air to the mode, which returns
	/// them to their pool, and forgets every drop.
	/// </summary>
	public List<GameObject> GetUnclearParticleList()
	{
		List<GameObject> particles = new List<GameObject>();
		for (int i = 0; i < m_lsDroppedDrop.Count; i++)
		{
			CDrop drop = m_lsDroppedDrop[i];
			drop.Path = JTrajectoryPathFactory.Instance.Return(drop.Path);
			if (drop.Object == null)
			{
				continue;
			}

			if (drop.IsParticle)
			{
				particles.Add(drop.Object);
			}
			else
			{
				GameObject.Destroy(drop.Object);
			}
			drop.Object = null;
		}
		m_lsDroppedDrop.Clear();
		m_dicCarriedDrop.Clear();
		return particles;
	}

	#region Mode events

	/// <summary>
	/// Shares the pre-rolled reward out among the enemies of every piece: the gold evenly, each item to one of them.
	/// </summary>
	private void SetRandomReward()
	{
		m_dicCarriedDrop.Clear();
		m_lsDroppedDrop.Clear();
		m_nReceivedGold = 0;
		m_nReceivedItem = 0;

		Dictionary<string, object> preReward = CDataManager.Instance.CampaignPreReward;
		if (preReward == null)
		{
			return;
		}

		JReward reward = new JReward();
		reward.LoadJSON(preReward);

		List<CCharacter> enemies = new List<CCharacter>();
		for (int i = 0; i < CDataManager.Instance.CampaignNodeConfig.Pieces.Length; i++)
		{
			List<CCharacter> pieceEnemies = CEntityManager.Instance.GetEnemies(i);
			if (pieceEnemies != null)
			{
				enemies.AddRange(pieceEnemies);
			}
		}
		if (enemies.Count == 0)
		{
			return;
		}

		if (reward.Gold > 0)
		{
			int share = reward.Gold / enemies.Count;
			int rest = reward.Gold - share * enemies.Count;
			for (int i = 0; i < enemies.Count; i++)
			{
				int gold = share + (i == enemies.Count - 1 ? rest : 0);
				if (gold > 0)
				{
					AddCarriedDrop(enemies[i], gold, null);
				}
			}
		}

		if (reward.ListItemInfo != null)
		{
			for (int i = 0; i < reward.ListItemInfo.Count; i++)
			{
				AddCarriedDrop(enemies[m_pRandom.Next(enemies.Count)], 0, reward.ListItemInfo[i]);
			}
		}

		RefreshUI();
	}

	/// <summary>
	/// Drops the share of every enemy of the current piece that has died.
	/// </summary>
	private void UpdateItemDropEffect(int pieceIndex)
	{
		if (m_dicCarriedDrop.Count == 0)
		{
			return;
		}

		List<CCharacter> enemies = CEntityManager.Instance.GetEnemies(pieceIndex);
		if (enemies == null)
		{
			return;
		}

		for (int i = 0; i < enemies.Count; i++)
		{
			if (!enemies[i].IsAlive())
			{
				DropFrom(enemies[i]);
			}
		}
	}

	/// <summary>
	/// Collects the drop the player taps on.
	/// </summary>
	private void UpdateControl()
	{
		if (m_lsDroppedDrop.Count == 0 || !Input.GetMouseButtonDown(0))
		{
			return;
		}

		Camera camera = Camera.main;
		if (camera == null)
		{
			return;
		}

		Vector2 touch = Input.mousePosition;
		for (int i = 0; i < m_lsDroppedDrop.Count; i++)
		{
			CDrop drop = m_lsDroppedDrop[i];
			if (drop.State != EDropState.Jumping && drop.State != EDropState.OnGround)
			{
				continue;
			}

			Vector3 screen = camera.WorldToScreenPoint(drop.Object.transform.position);
			if (screen.z > 0f && Vector2.Distance(new Vector2(screen.x, screen.y), touch) <= DROP_TOUCH_RADIUS)
			{
				Collect(drop);
			}
		}
	}

	/// <summary>
	/// The piece is cleared: every enemy that has died drops its share, and everything on the ground is collected.
	/// </summary>
	private void AutoCollectTreasure()
	{
		List<ushort> carriers = new List<ushort>(m_dicCarriedDrop.Keys);
		for (int i = 0; i < carriers.Count; i++)
		{
			CCharacter enemy = CEntityManager.Instance.FindEntityByUDID(carriers[i]) as CCharacter;
			if (enemy != null && !enemy.IsAlive())
			{
				DropFrom(enemy);
			}
		}

		for (int i = 0; i < m_lsDroppedDrop.Count; i++)
		{
			CDrop drop = m_lsDroppedDrop[i];
			if (drop.State == EDropState.Jumping || drop.State == EDropState.OnGround)
			{
				Collect(drop);
			}
		}
	}

	/// <summary>
	/// Moves the drops: jumping out of the enemy, lying on the ground, flying to their counter.
	/// </summary>
	private void UpdateReceivedItemEffect(float dt)
	{
		for (int i = m_lsDroppedDrop.Count - 1; i >= 0; i--)
		{
			CDrop drop = m_lsDroppedDrop[i];
			switch (drop.State)
			{
				case EDropState.Jumping:
					{
						drop.Object.transform.position = drop.Path.Calculate(dt);
						if (drop.Path.IsComplete())
						{
							drop.Path = JTrajectoryPathFactory.Instance.Return(drop.Path);
							drop.TimeOnGround = 0f;
							drop.State = EDropState.OnGround;
						}
					}
					break;

				case EDropState.OnGround:
					{
						drop.TimeOnGround += dt;
						if (drop.TimeOnGround >= DROP_AUTO_COLLECT_TIME)
						{
							Collect(drop);
						}
					}
					break;

				case EDropState.Flying:
					{
						drop.Object.transform.position = drop.Path.Calculate(dt);
						if (drop.Path.IsComplete())
						{
							drop.Path = JTrajectoryPathFactory.Instance.Return(drop.Path);
							Receive(drop);
							m_lsDroppedDrop.RemoveAt(i);
						}
					}
					break;
			}
		}
	}

	#endregion

	#region Drops

	private void AddCarriedDrop(CCharacter enemy, int gold, JItemInfo item)
	{
		List<CDrop> drops;
		if (!m_dicCarriedDrop.TryGetValue(enemy.UDID, out drops))
		{
			drops = new List<CDrop>();
			m_dicCarriedDrop.Add(enemy.UDID, drops);
		}

		CDrop drop = new CDrop();
		drop.Gold = gold;
		drop.Item = item;
		drops.Add(drop);
	}

	private void DropFrom(CCharacter enemy)
	{
		List<CDrop> drops;
		if (!m_dicCarriedDrop.TryGetValue(enemy.UDID, out drops))
		{
			return;
		}
		m_dicCarriedDrop.Remove(enemy.UDID);

		Vector3 position = enemy.GetPosition();
		for (int i = 0; i < drops.Count; i++)
		{
			CDrop drop = drops[i];
			drop.Object = CreateDropObject(drop, position);

			float angle = (float)(m_pRandom.NextDouble() * Math.PI * 2d);
			float distance = (float)m_pRandom.NextDouble() * DROP_SPREAD;
			Vector3 landing = position + new Vector3(Mathf.Cos(angle) * distance, 0f, Mathf.Sin(angle) * distance);

			m_PathExtraData["begin"] = position;
			m_PathExtraData["end"] = landing;
			m_PathExtraData["duration"] = DROP_JUMP_DURATION;
			m_PathExtraData["height"] = DROP_JUMP_HEIGHT;
			drop.Path = JTrajectoryPathFactory.Instance.Create(ETrajectoryType.Throw, m_PathExtraData);
			drop.State = EDropState.Jumping;

			m_lsDroppedDrop.Add(drop);
		}
	}

	private void Collect(CDrop drop)
	{
		Vector3 position = drop.Object.transform.position;
		drop.Path = JTrajectoryPathFactory.Instance.Return(drop.Path);

		m_PathExtraData["begin"] = position;
		m_PathExtraData["end"] = GetCounterPosition(drop, position);
		m_PathExtraData["duration"] = DROP_FLY_DURATION;
		m_PathExtraData["height"] = 0f;
		drop.Path = JTrajectoryPathFactory.Instance.Create(ETrajectoryType.EaseInQuad, m_PathExtraData);
		drop.State = EDropState.Flying;
	}

	private void Receive(CDrop drop)
	{
		drop.State = EDropState.Received;
		if (drop.Item != null)
		{
			m_nReceivedItem++;
		}
		else
		{
			m_nReceivedGold += drop.Gold;
		}

		RemoveDropObject(drop);
		RefreshUI();
	}

	private GameObject CreateDropObject(CDrop drop, Vector3 position)
	{
		if (!m_isParticleLoaded)
		{
			m_CoinParticle = GetParticleConfig(COIN_PARTICLE_FIELD);
			m_ItemParticle = GetParticleConfig(ITEM_PARTICLE_FIELD);
			m_isParticleLoaded = true;
		}

		string[] particle = drop.Item != null ? m_ItemParticle : m_CoinParticle;
		GameObject go = null;
		if (particle != null)
		{
			go = CPoolerManager.Instance.UseParticle(position, particle[0], int.Parse(particle[1]), true);
			drop.IsParticle = true;
		}
		else
		{
			go = new GameObject(drop.Item != null ? "ItemDrop" : "CoinDrop");
			go.transform.position = position;
			drop.IsParticle = false;
		}
		return go;
	}

	private string[] GetParticleConfig(string field)
	{
		CGameplayConfig config = CDataManager.Instance.GameplayConfig;
		if (config == null || !config.IsFieldExit(field))
		{
			return null;
		}

		string[] particle = config.GetField(field).Split('-');
		if (particle.Length < 2)
		{
			Debug.LogError("[CItemDropEffectManager] GetParticleConfig(): " + field + " is not \"id-profile\".");
			return null;
		}
		return particle;
	}

	private void RemoveDropObject(CDrop drop)
	{
		if (drop.Object == null)
		{
			return;
		}

		if (drop.IsParticle)
		{
			CPoolerManager.Instance.ReturnParticleInstance(drop.Object);
		}
		else
		{
			GameObject.Destroy(drop.Object);
		}
		drop.Object = null;
	}

	/// <summary>
	/// The world point, at the drop's depth from the camera, that lies under the drop's counter on the play panel.
	/// </summary>
	private Vector3 GetCounterPosition(CDrop drop, Vector3 from)
	{
		Camera camera = Camera.main;
		if (camera == null)
		{
			return from;
		}

		LoadUI();
		GameObject counter = drop.Item != null ? m_pItemUI : m_pCoinUI;
		Vector3 screen = counter != null
			? counter.transform.position
			: new Vector3(Screen.width * 0.5f, Screen.height, 0f);
		screen.z = Mathf.Max(camera.WorldToScreenPoint(from).z, camera.nearClipPlane);
		return camera.ScreenToWorldPoint(screen);
	}

	#endregion

	#region UI

	private void LoadUI()
	{
		if (m_isUILoaded)
		{
			return;
		}

		CUGUIBase playPanel = CUGUIManager.Instance.GetPanel("PlayPanel");
		if (playPanel == null || playPanel.ParentPanel == null)
		{
			return;
		}

		m_pCoinUI = CGameUtility.FindObjectChild(playPanel.ParentPanel, COIN_UI);
		m_pItemUI = CGameUtility.FindObjectChild(playPanel.ParentPanel, ITEM_UI);
		m_pCoinText = GetCounterText(m_pCoinUI);
		m_pItemText = GetCounterText(m_pItemUI);
		m_isUILoaded = true;
	}

	private Text GetCounterText(GameObject counter)
	{
		GameObject text = CGameUtility.FindObject(counter, "Text");
		return text != null ? text.GetComponent<Text>() : null;
	}

	private void RefreshUI()
	{
		LoadUI();
		if (m_pCoinText != null)
		{
			m_pCoinText.text = m_nReceivedGold.ToString();
		}
		if (m_pItemText != null)
		{
			m_pItemText.text = m_nReceivedItem.ToString();
		}
	}

	#endregion
}
