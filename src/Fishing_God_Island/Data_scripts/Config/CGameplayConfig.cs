/*
 * Holds gameplay tuning values: match time, piece width and camera positions, AI and command
 * timings, milestone and coefficient floats, multiplayer hero-pick counts and phase times, level
 * thresholds and related settings. Each typed property reads and writes its backing field
 * directly, with no validation and no derived state. RawData keeps a key-value map beside them, so
 * keys without a typed property can still be queried through IsFieldExit and GetField.
 */
using System.Collections.Generic;
using UnityEngine;

public class CGameplayConfig
{
	private int m_nCharBuilderVersion;

	private int m_nTimeMatch;

	private int m_nPieceWidth;

	private Vector3 m_vOnly1PieceCamera;

	/// <summary>
	/// Null until ListPieceCameraPosition is assigned, unlike the list in m_pSkillLevelMaxOffset.
	/// </summary>
	private List<Vector3> m_lstPieceCamera;

	private float m_fCommandCountdown;

	private float m_fAITimeDelay;

	private float m_fElementIncreasePercent;

	private float m_fElementReducePercent;

	private float m_fF1_MILESTONE;

	private float m_fF2_MILESTONE;

	private float m_fF3_MILESTONE;

	private float m_fF_INITIALIZATION;

	private float m_fF_REGEN;

	private float m_fFURY_REGEN_COEFFICIENT;

	private float m_fATTACK_COEFFICIENT;

	private float m_fATTACKED_COEFFICIENT;

	private float m_fLASTHIT_COEFFICIENT;

	private float m_fCOMPLETE_WAVE_COEFFICIENT;

	/// <summary>
	/// This is the only collection created up front, so SkillLevelMaxOffset returns an empty list
	/// rather than null before anything is assigned; the setter can still replace it, null
	/// included.
	/// </summary>
	private List<int> m_pSkillLevelMaxOffset = new List<int>();

	private int m_MPTotalHeroChoices;

	private int m_MPHeroChoicesFirstPhase;

	private float m_MPFirstPhaseTime;

	private int m_MPHeroChoicesSecondPhase;

	private float m_MPSecondPhaseTime;

	private float m_MPReadyCooldown;

	private int m_MiniumLevelSkillPoint;

	private int m_MiniumLevelRaid;

	/// <summary>
	/// Values are boxed objects, so readers must cast or convert each entry themselves; the map is
	/// null until assigned.
	/// </summary>
	private Dictionary<string, object> m_APBehaviourBoundary;

	private Vector2 m_TransitionPiece1;

	private Vector2 m_TransitionPiece2;

	private int m_NumOfPartiesForAP;

	private Vector2 m_NodeDifficulty;

	private int m_InactiveMoveIndicatorAtAccLevel;

	public int CharBuilderVersion
	{
		get
		{
			return m_nCharBuilderVersion;
		}
		set
		{
			m_nCharBuilderVersion = value;
		}
	}

	public int TimeMatch
	{
		get
		{
			return m_nTimeMatch;
		}
		set
		{
			m_nTimeMatch = value;
		}
	}

	public int PieceWidth
	{
		get
		{
			return m_nPieceWidth;
		}
		set
		{
			m_nPieceWidth = value;
		}
	}

	public Vector3 Only1PieceCameraPosition
	{
		get
		{
			return m_vOnly1PieceCamera;
		}
		set
		{
			m_vOnly1PieceCamera = value;
		}
	}

	public List<Vector3> ListPieceCameraPosition
	{
		get
		{
			return m_lstPieceCamera;
		}
		set
		{
			m_lstPieceCamera = value;
		}
	}

	public Vector3 CameraTransitionPiece1
	{
		get
		{
			return m_TransitionPiece1;
		}
		set
		{
			m_TransitionPiece1 = value;
		}
	}

	public Vector3 CameraTransitionPiece2
	{
		get
		{
			return m_TransitionPiece2;
		}
		set
		{
			m_TransitionPiece2 = value;
		}
	}

	public float CommandCountdown
	{
		get
		{
			return m_fCommandCountdown;
		}
		set
		{
			m_fCommandCountdown = value;
		}
	}

	public float AITimeDelay
	{
		get
		{
			return m_fAITimeDelay;
		}
		set
		{
			m_fAITimeDelay = value;
		}
	}

	/// <summary>
	/// The three milestone values are independent fields; nothing here orders them or keeps one
	/// below the next.
	/// </summary>
	public float F1_MILESTONE
	{
		get
		{
			return m_fF1_MILESTONE;
		}
		set
		{
			m_fF1_MILESTONE = value;
		}
	}

	public float F2_MILESTONE
	{
		get
		{
			return m_fF2_MILESTONE;
		}
		set
		{
			m_fF2_MILESTONE = value;
		}
	}

	public float F3_MILESTONE
	{
		get
		{
			return m_fF3_MILESTONE;
		}
		set
		{
			m_fF3_MILESTONE = value;
		}
	}

	public float F_INITIALIZATION
	{
		get
		{
			return m_fF_INITIALIZATION;
		}
		set
		{
			m_fF_INITIALIZATION = value;
		}
	}

	public float F_REGEN
	{
		get
		{
			return m_fF_REGEN;
		}
		set
		{
			m_fF_REGEN = value;
		}
	}

	public float FURY_REGEN_COEFFICIENT
	{
		get
		{
			return m_fFURY_REGEN_COEFFICIENT;
		}
		set
		{
			m_fFURY_REGEN_COEFFICIENT = value;
		}
	}

	public float ATTACK_COEFFICIENT
	{
		get
		{
			return m_fATTACK_COEFFICIENT;
		}
		set
		{
			m_fATTACK_COEFFICIENT = value;
		}
	}

	public float ATTACKED_COEFFICIENT
	{
		get
		{
			return m_fATTACKED_COEFFICIENT;
		}
		set
		{
			m_fATTACKED_COEFFICIENT = value;
		}
	}

	public float LASTHIT_COEFFICIENT
	{
		get
		{
			return m_fLASTHIT_COEFFICIENT;
		}
		set
		{
			m_fLASTHIT_COEFFICIENT = value;
		}
	}

	public float COMPLETE_WAVE_COEFFICIENT
	{
		get
		{
			return m_fCOMPLETE_WAVE_COEFFICIENT;
		}
		set
		{
			m_fCOMPLETE_WAVE_COEFFICIENT = value;
		}
	}

	public List<int> SkillLevelMaxOffset
	{
		get
		{
			return m_pSkillLevelMaxOffset;
		}
		set
		{
			m_pSkillLevelMaxOffset = value;
		}
	}

	/// <summary>
	/// The total, first-phase and second-phase hero counts are stored separately and are not
	/// cross-checked against each other here.
	/// </summary>
	public int MPTotalHeroChoices
	{
		get
		{
			return m_MPTotalHeroChoices;
		}
		set
		{
			m_MPTotalHeroChoices = value;
		}
	}

	public int MPHeroChoicesFirstPhase
	{
		get
		{
			return m_MPHeroChoicesFirstPhase;
		}
		set
		{
			m_MPHeroChoicesFirstPhase = value;
		}
	}

	public float MPFirstPhaseTime
	{
		get
		{
			return m_MPFirstPhaseTime;
		}
		set
		{
			m_MPFirstPhaseTime = value;
		}
	}

	public int MPHeroChoicesSecondPhase
	{
		get
		{
			return m_MPHeroChoicesSecondPhase;
		}
		set
		{
			m_MPHeroChoicesSecondPhase = value;
		}
	}

	public float MPSecondPhaseTime
	{
		get
		{
			return m_MPSecondPhaseTime;
		}
		set
		{
			m_MPSecondPhaseTime = value;
		}
	}

	public float MPReadyCooldown
	{
		get
		{
			return m_MPReadyCooldown;
		}
		set
		{
			m_MPReadyCooldown = value;
		}
	}

	public int MiniumLevelSkillPoint
	{
		get
		{
			return m_MiniumLevelSkillPoint;
		}
		set
		{
			m_MiniumLevelSkillPoint = value;
		}
	}

	public int MiniumLevelRaid
	{
		get
		{
			return m_MiniumLevelRaid;
		}
		set
		{
			m_MiniumLevelRaid = value;
		}
	}

	public Dictionary<string, object> APBehaviourBoundary
	{
		get
		{
			return m_APBehaviourBoundary;
		}
		set
		{
			m_APBehaviourBoundary = value;
		}
	}

	public int NumOfPartiesForAP
	{
		get
		{
			return m_NumOfPartiesForAP;
		}
		set
		{
			m_NumOfPartiesForAP = value;
		}
	}

	public Vector2 NodeDifficulty
	{
		get
		{
			return m_NodeDifficulty;
		}
		set
		{
			m_NodeDifficulty = value;
		}
	}

	public int InactiveMoveIndicatorAtAccLevel
	{
		get
		{
			return m_InactiveMoveIndicatorAtAccLevel;
		}
		set
		{
			m_InactiveMoveIndicatorAtAccLevel = value;
		}
	}

	/// <summary>
	/// Null until assigned, which both lookups below treat as having no fields at all.
	/// </summary>
	public Dictionary<string, object> RawData { get; set; }

	/// <summary>
	/// Returns true only when RawData exists and holds the key; a key mapped to null still counts
	/// as present. Example: with RawData {"Speed": 3}, "Speed" gives true and "Range" gives false.
	/// </summary>
	public bool IsFieldExit(string field)
	{
		if (RawData == null)
		{
			return false;
		}
		if (!RawData.ContainsKey(field))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns the value's string form, or null when RawData is missing or lacks the key, so a
	/// caller cannot tell those two cases apart. Example: with RawData {"Speed": 3}, "Speed" gives
	/// "3" and "Range" gives null. Numbers come back as text and must be parsed by the caller.
	/// </summary>
	public string GetField(string field)
	{
		if (RawData == null)
		{
			return null;
		}
		if (!RawData.ContainsKey(field))
		{
			return null;
		}
		return RawData[field].ToString();
	}
}
