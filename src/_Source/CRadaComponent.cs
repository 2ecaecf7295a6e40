using System.Collections.Generic;
using MOBA;
using UnityEngine;

/// <summary>
/// Radar of a character (or of the input controller): every SCAN_INTERVAL it lists the characters in play around
/// its object, within DetectedRange (no limit until set) and of ScanMode seen from CurrentTeam; Query hands out
/// those that QueryMode and a character type filter keep. The modes read as in CGameUtility: bit 0 alive only; bit 1 CurrentTeam (else the
/// other teams); bit 2 with bit 1 "without me", without bit 1 every team. The radar's own object is never listed.
/// BoundaryList holds the two corners (left-bottom, right-top) of the fighting zone, turned as the corners are.
/// </summary>
public class CRadaComponent
{
	private const float SCAN_INTERVAL = 0.2f;

	private GameObject m_pOwner;
	private float m_fDetectedRange = float.MaxValue;
	private ETeam m_eCurrentTeam;
	private EScanMode m_eScanMode = EScanMode.AllAlive;
	private EScanMode m_eQueryMode = EScanMode.AllAlive;

	private List<CCharacter> m_lsDetected = new List<CCharacter>();
	private List<GameObject> m_lsBoundary = new List<GameObject>();
	private float m_fScanCountDown;
	private bool m_bIsScanned;

	public CRadaComponent(GameObject owner)
	{
		m_pOwner = owner;
	}

	#region Properties
	public float DetectedRange
	{
		get { return m_fDetectedRange; }
		set { m_fDetectedRange = value; }
	}

	public ETeam CurrentTeam
	{
		get { return m_eCurrentTeam; }
		set { m_eCurrentTeam = value; }
	}

	public EScanMode ScanMode
	{
		get { return m_eScanMode; }
		set { m_eScanMode = value; }
	}

	public EScanMode QueryMode
	{
		get { return m_eQueryMode; }
		set { m_eQueryMode = value; }
	}

	public List<GameObject> BoundaryList
	{
		get { return m_lsBoundary; }
	}
	#endregion

	#region Methods
	public void Update(float dt)
	{
		m_fScanCountDown -= dt;
		if (m_bIsScanned && m_fScanCountDown > 0.0f)
		{
			return;
		}
		Scan();
	}

	/// <summary>
	/// Fills result with the detected characters that QueryMode keeps now and whose type is in filter
	/// (every type when filter is null or empty).
	/// </summary>
	public void Query(List<CEntity> result, List<ECharacterType> filter)
	{
		result.Clear();
		if (!m_bIsScanned)
		{
			Scan();
		}

		for (int i = 0; i < m_lsDetected.Count; i++)
		{
			CCharacter character = m_lsDetected[i];
			if (character.UnityGameObject == null || !IsKept(character, m_eQueryMode))
			{
				continue;
			}

			if (filter != null && filter.Count > 0)
			{
				CCharacterData data = character.GetCharacterData();
				if (data == null || !filter.Contains(data.GetCharacterType()))
				{
					continue;
				}
			}
			result.Add(character);
		}
	}

	/// <summary>
	/// Whether the radar's object stands inside the fighting zone; true while no zone is set.
	/// </summary>
	public bool IsCharInFightingZone()
	{
		if (m_lsBoundary.Count < 2 || m_lsBoundary[0] == null || m_lsBoundary[1] == null || m_pOwner == null)
		{
			return true;
		}

		Transform leftBot = m_lsBoundary[0].transform;
		Quaternion toZone = Quaternion.Inverse(leftBot.rotation);
		Vector3 corner = toZone * (m_lsBoundary[1].transform.position - leftBot.position);
		Vector3 position = toZone * (m_pOwner.transform.position - leftBot.position);

		return position.x >= Mathf.Min(0.0f, corner.x) && position.x <= Mathf.Max(0.0f, corner.x)
			&& position.z >= Mathf.Min(0.0f, corner.z) && position.z <= Mathf.Max(0.0f, corner.z);
	}

	private void Scan()
	{
		m_bIsScanned = true;
		m_fScanCountDown = SCAN_INTERVAL;
		m_lsDetected.Clear();

		if (m_pOwner == null || CEntityManager.Instance == null || CEntityManager.Instance.Characters == null)
		{
			return;
		}

		Vector3 center = m_pOwner.transform.position;
		float rangeSqr = m_fDetectedRange * m_fDetectedRange;
		List<CCharacter> characters = CEntityManager.Instance.Characters;
		for (int i = 0; i < characters.Count; i++)
		{
			CCharacter character = characters[i];
			if (character == null || character.UnityGameObject == null || character.UnityGameObject == m_pOwner)
			{
				continue;
			}
			if (!character.UnityGameObject.activeInHierarchy || !IsKept(character, m_eScanMode))
			{
				continue;
			}

			Vector3 position = character.GetPosition();
			float dx = position.x - center.x;
			float dz = position.z - center.z;
			if (dx * dx + dz * dz > rangeSqr)
			{
				continue;
			}
			m_lsDetected.Add(character);
		}
	}

	private bool IsKept(CCharacter character, EScanMode mode)
	{
		byte bits = (byte)mode;
		bool isAliveOnly = (bits & 0x01) != 0;
		bool isAlliance = (bits & 0x02) != 0;
		bool isExtended = (bits & 0x04) != 0;

		if (isAliveOnly && !character.IsAlive())
		{
			return false;
		}
		if (isAlliance)
		{
			return character.GetTeam() == m_eCurrentTeam;
		}
		return isExtended || character.GetTeam() != m_eCurrentTeam;
	}
	#endregion
}
