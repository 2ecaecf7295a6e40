/*
 * Runs one multiplayer match on either end of the connection. When the match info marks this
 * process as the server, FixedUpdate steps a loading state machine that builds configs,
 * characters, skills and pools a little per call, then simulates play and records it through
 * CReplayManager. Otherwise it turns server messages into replay keyframes and applies them to
 * local entities. The Load* steps share the m_nLoadingFrame/m_nLoadingTarget/m_nLoadingQuantity
 * cursor, and each resets it to -1 when done so the next step can set its own range. StartMatch
 * must run first to subscribe network events and enter Loading, and MatchEnd unsubscribes them.
 */
using System;
using System.Collections.Generic;
using Lidgren.Network;
using UnityEngine;
using JNetworkLayer;
using JCore;
using System.Linq;
using MOBA;

/// <summary>
/// Public Instance lazily creates one shared object, and StartMatch replaces it with whichever
/// object starts the match.
/// </summary>
public class CMultiMode
{
	// Constant
	public static int MAX_TURN_BUFFER = 10;
	public static int MIN_TURN_CONFIRM = 5;
	
	// Loading members
	MOBA.EMatchLoading m_eLoadingStep;
	/// <summary>
	/// Shared cursor for the incremental loaders: m_nLoadingFrame counts calls within one step,
	/// m_nLoadingTarget is the call count the step needs, and -1 in the target tells the next step
	/// to initialise its own range.
	/// </summary>
	int m_nLoadingFrame;
	int m_nLoadingTarget;
	/// <summary>
	/// Index of the next item for the batched loaders, which handle five characters per call;
	/// LoadParticles also uses it as its preload offset.
	/// </summary>
	int m_nLoadingQuantity;
	CPlayPanel m_pPlayPanel;
	// List character id
	List<string> m_lstCharID = new List<string>();
	// Preloading
	List<CPoolerManager.PreloadItem> m_lstPreloadItem = new List<CPoolerManager.PreloadItem>();
	/// <summary>
	/// 角色音效音效列表(因constantly有retrigger缺陷需要preload)
	/// </summary>
	private List<CPoolerManager.PreloadItem> mListCharacterSounds = new List<CPoolerManager.PreloadItem>();

	
	// Playing members
	float m_LastTurnTime = 0;
	
	// Client
	public uint ExeturnID;
	float								gameTime;
	List<CCharacter>					m_ActiveCharacterList = new List<CCharacter>();
	Queue<NetIncomingMessage>			m_TurnQueue = new Queue<NetIncomingMessage>();
	
	// Playing
	public MOBA.EMatchPlaying m_ePlayingStep;
	/// <summary>
	/// Countdown started with 1 when play begins; each time it finishes, the server refreshes the
	/// clock, checks the end condition and restarts it.
	/// </summary>
	JTimer m_pCheckTimer;
	public EMatchState m_eGameState;
	EMatchResult m_eGameResult;
	float m_MatchTime = 0;
	/// <summary>
	/// Set lazily by Instance and overwritten by StartMatch with the object that starts the match.
	/// </summary>
	private static CMultiMode m_pInstance;
	bool canRetry;
	// Ending
	MOBA.EMatchEnding m_eEndingStep;
	
	//Replay
	Queue<CReplayViewerInfo.SReplayKeyframe> m_CmdBuffer = new Queue<CReplayViewerInfo.SReplayKeyframe>();
	private CPlayPanel mPlayPanel;
	private bool IsMatchStart;
	#region Loading process

	/// <summary>
	/// Spreads config loading over calls: call 1 loads the gameplay config, call 2 the logic node,
	/// call 3 collects the distinct character IDs of both teams and adds their count to the target
	/// of 3, and each later call loads one character. For example, teams of 3 and 3 sharing one ID
	/// give 5 IDs, a target of 8, and characters loaded on calls 4 to 8. Returns true after the
	/// last call.
	/// </summary>
	bool LoadConfigs()
	{
		// The Beginning step sets the target to -1, so this runs once per match load.
		if ( m_nLoadingTarget < 0 )
		{
			m_nLoadingTarget = 3;
			m_nLoadingFrame = 1;
		}
		
		if ( m_nLoadingFrame == 1 )
		{
			CDataManager.Instance.LoadGameplayConfig();
		}
		else if ( m_nLoadingFrame == 2 )
		{
			CDataManager.Instance.LoadLogicNode(CDataManager.Instance.MultiMatchInfo.NodeInfo.LogicID);
		}
		else if ( m_nLoadingFrame == 3 )
		{
			// Init list character id
			if (m_lstCharID == null)
				m_lstCharID = new List<string>();
			else
				m_lstCharID.Clear();
			
			// Add all character team a
			var list = CDataManager.Instance.MultiMatchInfo.OpponentInfo.ListCharacterTeamA;
			// Contains keeps each ID once, so a character fielded by both teams is loaded a single
			// time.
			for (int i = 0; i < list.Count; i++)
			{
				if (!m_lstCharID.Contains(list[i]._ID))
					m_lstCharID.Add(list[i]._ID);
			}
			
			// Add all character team b
			var list2 = CDataManager.Instance.MultiMatchInfo.OpponentInfo.ListCharacterTeamB;
			for (int i = 0; i < list2.Count; i++)
			{
				if (!m_lstCharID.Contains(list2[i]._ID))
					m_lstCharID.Add(list2[i]._ID);
			}

			// Grows the target after the fact, so the following calls run once per collected ID.
			m_nLoadingTarget += m_lstCharID.Count;
		}
		else if ( m_nLoadingFrame >= 4 )
		{
			int index = m_nLoadingFrame - 4;
			if (index < m_lstCharID.Count)
				CDataManager.Instance.LoadCharacter(m_lstCharID[index]);
		}
		
		m_nLoadingFrame++;
		if ( m_nLoadingFrame > m_nLoadingTarget )
		{
			// Dropping the list is allowed because the call-3 branch recreates it when null on the
			// next load.
			m_lstCharID = null;
			m_nLoadingTarget = -1;
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Creates or fetches the path-finding graph named after the scene ID and finishes at once.
	/// </summary>
	bool LoadPathFinding()
	{
		PathFindSystem.GetInstance("NodeGraph_"+CDataManager.Instance.MultiMatchInfo.NodeInfo.SceneID);
		return true;
	}

	/// <summary>
	/// Two-call audio step: call 1 clears music and starts background music, call 2 clears the SFX
	/// and voice clips.
	/// </summary>
	bool LoadAudio()
	{
		// Checks the frame rather than the target, so it relies on LoadProjectiles having set
		// m_nLoadingFrame to -1; the UserInput and Particle steps between them leave the frame
		// alone.
		if ( m_nLoadingFrame < 0 )
		{
			m_nLoadingTarget = 2;
			m_nLoadingFrame = 1;
		}
		
		if ( m_nLoadingFrame == 1 )
		{
			CAudioManager.Instance.ClearAllMusicClip();
			
			string[] music = CDataManager.Instance.MultiMatchInfo.NodeInfo.BGMusic.Split('|');
			// A single name or an empty value skips music; for "a|b" PlayMusic2D gets a with b as
			// its paired clip, and PlayNextMusic2D gets b with a.
			if ( music.Length >= 2 )
			{
				CAudioManager.Instance.PlayMusic2D( CDataManager.BGM_MUSIC_BASE_PATH, music[0], 1, 0, false, CDataManager.BGM_MUSIC_BASE_PATH, music[1] );
				CAudioManager.Instance.PlayNextMusic2D( CDataManager.BGM_MUSIC_BASE_PATH, music[1], 0, 1, true, CDataManager.BGM_MUSIC_BASE_PATH, music[0] );
			}
		}
		else if ( m_nLoadingFrame == 2 )
		{
			CAudioManager.Instance.ClearAllSFXClip();
			CAudioManager.Instance.ClearAllVoiceClip();
		}
		
		m_nLoadingFrame++;
		if ( m_nLoadingFrame > m_nLoadingTarget )
		{
			m_nLoadingTarget = -1;
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Builds one server-side character: creates the entity with the given index, applies team,
	/// data, level, skill levels, position and facing, merges its particle and sound preload items,
	/// applies quality, grade and item bonuses, and records the creation for replay with a JSON
	/// extra that clients read back in ApplyExtraEntityData.
	/// </summary>
	CCharacter LoadCharacter( JCharacter character, string charID, ETeam team, int index, Vector3 pos, Vector3 lookAt, ushort level, List<ushort> skillLevels )
	{
		CCharacterData charData = CDataManager.Instance.GetCharacterData(charID, true);
		CCharacter charPvE = CEntityManager.Instance.CreateObject( EEntityType.Character, charID, string.Empty, false, true, true, (ushort)index, charData.GetModel(), 1, 0, false ) as CCharacter;
		charPvE.SetAutoPlaySkill(false);
		charPvE.SetTeam( team );
		charPvE.SetCharacterData( charData );
		
		charPvE.ApplyLevelUp(level, 1); //PVE由於選人已經決定skill等級,所以不需要再做計算
		
		charPvE.SetSkillLevelData( skillLevels );
		charPvE.SetPosition( pos );
		charPvE.SetTargetPoint( pos );
		// Both team loaders pass Vector3.zero here, so every character spawns facing the world
		// origin.
		charPvE.UnityGameObject.transform.LookAt(lookAt);
		
		charPvE.CharController.RadaComponent.CurrentTeam = charPvE.GetTeam();
		
		CDataManager.Instance.MergePreloadList(m_lstPreloadItem, CDataManager.Instance.GetPreloadParticles(charID));
		
		// Must follow SetCharacterData, since the quality bonus is read from the data just
		// assigned.
		CGameUtility.ApplyAttributes(charPvE, charPvE.GetCharacterData().GetQualityBonus(character.Quality), character.GetGradeBonus(), character.GetItemBonus());

		//角色音效音效列表(因constantly有retrigger缺陷需要preload), 這段結構是為了當UseSFX2D帶入(string pool,string clipName) 那個pool
		CPoolerManager.PreloadItem item2 = new CPoolerManager.PreloadItem();
        // Heroes preload sounds under their full ID; others use the part before the first
        // underscore, so "abc_2" becomes "abc".
        if (charPvE.IsHero())
        {
			item2.ID = charData._ID;
		}
		else {
            string[] split = charData._ID.Split('_');
            string id = split[0];
			item2.ID = id;
        }

		// Wrapped in a one-item list because MergePreloadList takes a list.
		var ItemList = new List<CPoolerManager.PreloadItem> ();
		ItemList.Add (item2);
		CDataManager.Instance.MergePreloadList (mListCharacterSounds, ItemList);

        Dictionary<string, object> data = new Dictionary<string, object>();
		// Keys "s", "lv" and "star" are the scale, level and star that ApplyExtraEntityData parses
		// on clients; scale and star are fixed at 1 here.
		data["s"] = 1;
		data["lv"]=level;
		data["star"] = 1;
		string extra = JCore.MiniJSON.Json.Serialize(data);
		
		// Records the same index and model used above so clients can recreate the entity from the
		// replay stream.
		CReplayManager.Instance.OnCreateEntity(charPvE, 1, charID, string.Empty, (ushort)index, charData.GetModel(), false, extra);
		
		return charPvE;
	}

	/// <summary>
	/// Creates team A one character per call, taking the n-th JCharacter and the n-th attack spawn
	/// position, so ListPosTeamAttack needs at least as many entries as the team. Each character
	/// goes into the owner lists when the local team is A and the enemy lists otherwise, and gets a
	/// health bar sized by its scale.
	/// </summary>
	bool LoadCharactersTeamAttack()
	{
		if ( m_nLoadingTarget < 0 )
		{
			m_nLoadingTarget = CDataManager.Instance.MultiMatchInfo.OpponentInfo.ListCharacterTeamA.Count;
			m_nLoadingFrame = 1;
		}
		
		if ( m_nLoadingFrame <= m_nLoadingTarget )
		{
			int index = m_nLoadingFrame - 1;
			
			Vector3 pos = CDataManager.Instance.MultiNodeConfig.ListPosTeamAttack[index];
			JCharacter character = CDataManager.Instance.MultiMatchInfo.OpponentInfo.ListCharacterTeamA[index];
			ushort level = character.Level;
			List<ushort> skillLevels = new List<ushort>();
			character.SetSkillLevels(skillLevels);
			
			// The 1-based frame number is passed as the entity index.
			var charTeamA = LoadCharacter( character, character._ID, ETeam.TeamA, m_nLoadingFrame, pos, Vector3.zero, level, skillLevels );
			
			// Update the ownership type
			if (CDataManager.Instance.MultiMatchInfo.OpponentInfo.MyTeam == ETeam.TeamA)
			{
				CEntityManager.Instance.OwnerCharacters.Add(charTeamA);
				CEntityManager.Instance.OwnerHeroes.Add(charTeamA);
			}
			else
			{
				CEntityManager.Instance.EnemyCharacters.Add(charTeamA);
				CEntityManager.Instance.EnemyHeroes.Add(charTeamA);
			}

			// Below 1 uses the small bar, above 1 the large one, exactly 1 the standard one;
			// ApplyExtraEntityData repeats this choice on clients.
			if ( charTeamA.ScaleRatio < 1.0f )
			{
				CPoolerManager.Instance.UseUGUI_FilledChase( charTeamA, "FilledChaseSmall" );
			}
			else if ( charTeamA.ScaleRatio > 1.0f )
			{
				CPoolerManager.Instance.UseUGUI_FilledChase( charTeamA, "FilledChaseLarge" );
			}
			else
			{
				CPoolerManager.Instance.UseUGUI_FilledChase( charTeamA, "FilledChase" );
			}
		}
		
		m_nLoadingFrame++;
		if ( m_nLoadingFrame > m_nLoadingTarget )
		{
			m_nLoadingTarget = -1;
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Mirror of LoadCharactersTeamAttack for team B, using ListPosTeamDefense and the owner lists
	/// when the local team is B; its indices also start at 1.
	/// </summary>
	bool LoadCharactersTeamDefense()
	{
		if ( m_nLoadingTarget < 0 )
		{
			m_nLoadingTarget = CDataManager.Instance.MultiMatchInfo.OpponentInfo.ListCharacterTeamB.Count;
			m_nLoadingFrame = 1;
		}
		
		if ( m_nLoadingFrame <= m_nLoadingTarget )
		{
			int index = m_nLoadingFrame - 1;
			
			string charID = CDataManager.Instance.MultiMatchInfo.OpponentInfo.ListCharacterTeamB[index]._ID;
			Vector3 pos = CDataManager.Instance.MultiNodeConfig.ListPosTeamDefense[index];
			JCharacter character = CDataManager.Instance.MultiMatchInfo.OpponentInfo.ListCharacterTeamB[index];
			ushort level = character.Level;
			List<ushort> skillLevels = new List<ushort>();
			character.SetSkillLevels(skillLevels);
			
			var charTeamB = LoadCharacter( character, charID, ETeam.TeamB, m_nLoadingFrame, pos, Vector3.zero, level, skillLevels );
			
			// Update the ownership type
			if (CDataManager.Instance.MultiMatchInfo.OpponentInfo.MyTeam == ETeam.TeamB)
			{
				CEntityManager.Instance.OwnerCharacters.Add(charTeamB);
				CEntityManager.Instance.OwnerHeroes.Add(charTeamB);
			}
			else
			{
				CEntityManager.Instance.EnemyCharacters.Add(charTeamB);
				CEntityManager.Instance.EnemyHeroes.Add(charTeamB);
			}

			if ( charTeamB.ScaleRatio < 1.0f )
			{
				CPoolerManager.Instance.UseUGUI_FilledChase( charTeamB, "FilledChaseSmall" );
			}
			else if ( charTeamB.ScaleRatio > 1.0f )
			{
				CPoolerManager.Instance.UseUGUI_FilledChase( charTeamB, "FilledChaseLarge" );
			}
			else
			{
				CPoolerManager.Instance.UseUGUI_FilledChase( charTeamB, "FilledChase" );
			}
		}
		
		m_nLoadingFrame++;
		if ( m_nLoadingFrame > m_nLoadingTarget )
		{
			m_nLoadingTarget = -1;
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Polls across calls: the first call starts loading and returns false, and a later call that
	/// finds the list present creates the skill pooler and finishes.
	/// </summary>
	bool LoadSkillConfig()
	{
		if ( CDataManager.Instance.ListSkillComponentData == null )
		{
			CDataManager.Instance.LoadSkillConfig();
			return false;
		}
		
		CPoolerSkill.GetInstance();
		return true;
	}
	
	/// <summary>
	/// Assigns base skills five characters per call. The target is Count / 5 and the frame starts
	/// at 0, so with 12 characters the calls handle 0-4, 5-9 and 10-11, and the fourth call (frame
	/// 3) ends the step; with exactly 10, one extra call processes nothing. A null or empty skill
	/// table ends the step at once without touching the cursor.
	/// </summary>
	bool LoadSkillForCharacters()
	{
		if ( CDataManager.Instance.ListSkillComponentData == null )
			return true;
		if ( CDataManager.Instance.ListSkillComponentData.Count == 0 )
			return true;
		
		int process = 5;
		if ( m_nLoadingTarget == -1 )	// 用來判斷這個iterator被reset了嗎
		{
			m_nLoadingTarget = CEntityManager.Instance.Characters.Count / process;
			m_nLoadingFrame = 0;
			m_nLoadingQuantity = 0;
		}
		else
			m_nLoadingFrame++;

		if ( m_nLoadingFrame > m_nLoadingTarget )
		{
			m_nLoadingTarget = -1;
			m_nLoadingQuantity = 0;
			return true;
		}

		// Clamped so the last batch stops at the end of the list.
		int count = m_nLoadingQuantity + process;
		if ( count > CEntityManager.Instance.Characters.Count )
		{
			count = CEntityManager.Instance.Characters.Count;
		}

		List<uint> listSkillID = null;
		CCharacter  character = null;
		CCharacterController controller = null;
		for ( int i = m_nLoadingQuantity; i < count; i++ )
		{
			character = CEntityManager.Instance.Characters[i];
			if ( character == null ) 
			{
				// Null entries and characters without a controller still advance the cursor, so
				// the batch window stays aligned with the list.
				m_nLoadingQuantity++;
				continue;
			}
			controller = character.CharController;
			if ( controller == null ) 
			{
				m_nLoadingQuantity++;
				continue;
			}
			
			listSkillID = character.GetCharacterData().GetSkillID();
			for ( int j = 0; j < listSkillID.Count; j++ )
			{
				// 在assign skill data之前把位置先占住, 這樣就算slot沒有東西也可以做assign
				character.SkillComponentDataList.Add(null);
				// Every table entry with a matching SkillID is passed to slot j; a skill ID
				// without a match leaves the slot null.
				for ( int k = 0; k < CDataManager.Instance.ListSkillComponentData.Count; k++ )
				{
					if ( CDataManager.Instance.ListSkillComponentData[k].SkillID == listSkillID[j] )
					{
						character.SetSkillComponent( j, CDataManager.Instance.ListSkillComponentData[k] );
					}
				}
			}
			
			m_nLoadingQuantity++;
		}
		return false;
	}
	
	/// <summary>
	/// Appends gem-tablet abilities of local heroes after their base skills, five heroes per call
	/// with the same cursor scheme as LoadSkillForCharacters. Heroes with no profile entry or no
	/// tablet data are skipped but still counted.
	/// </summary>
	bool LoadExtraSkillForOwnerHeroes()
	{
		if ( CDataManager.Instance.ListSkillComponentData == null )
			return true;
		if ( CDataManager.Instance.ListSkillComponentData.Count == 0 )
			return true;
		
		int process = 5;
		if ( m_nLoadingTarget == -1 )	// 用來判斷這個iterator被reset了嗎
		{
			m_nLoadingTarget = CEntityManager.Instance.OwnerHeroes.Count / process;
			m_nLoadingFrame = 0;
			m_nLoadingQuantity = 0;
		}
		else
			m_nLoadingFrame++;
		
		if ( m_nLoadingFrame > m_nLoadingTarget )
		{
			m_nLoadingTarget = -1;
			m_nLoadingQuantity = 0;
			return true;
		}
		
		int count = m_nLoadingQuantity + process;
		if ( count > CEntityManager.Instance.OwnerHeroes.Count )
		{
			count = CEntityManager.Instance.OwnerHeroes.Count;
		}
		int skillCount = 0;
		List<uint> listSkillID;
		List<ushort> listSkillLevel;
		CCharacter character = null;
		for ( int i = m_nLoadingQuantity; i < count; i++ )
		{
			character = CEntityManager.Instance.OwnerHeroes[i];
			if ( character == null )
			{
				m_nLoadingQuantity++;
				continue;
			}
			
			if ( JUserProfile.Instance.GetCharacter(character.Name) == null )
			{
				m_nLoadingQuantity++;
				continue;
			}
			if ( JUserProfile.Instance.GetCharacter(character.Name).GemTabletData == null )
			{
				m_nLoadingQuantity++;
				continue;
			}
			
			// Offset for the new slots: a hero with 4 base skills and 2 abilities gets them in
			// slots 4 and 5. It must be read before the loop adds placeholders.
			skillCount = character.SkillComponentDataList.Count;
			
			listSkillID = JUserProfile.Instance.GetCharacter(character.Name).GemTabletData.ListAbilityID;
			// Levels are matched by position with ListAbilityID, so both lists need the same
			// length.
			listSkillLevel = JUserProfile.Instance.GetCharacter(character.Name).GemTabletData.ListAbilityLevel;

			for ( int j = 0; j < listSkillID.Count; j++ )
			{
				// 在assign skill data之前把位置先占住, 這樣就算slot沒有東西也可以做assign
				character.SkillComponentDataList.Add(null);
				for ( int k = 0; k < CDataManager.Instance.ListSkillComponentData.Count; k++ )
				{
					if ( CDataManager.Instance.ListSkillComponentData[k].SkillID == listSkillID[j] )
					{
						CSkillComponentData skillData = CDataManager.Instance.ListSkillComponentData[k];
						character.SetSkillComponent(j + skillCount, skillData, listSkillLevel[j]);
					}
				}
			}
			
			m_nLoadingQuantity++;
		}
		
		return false;
	}
	
	/// <summary>
	/// Always finishes immediately; enemy heroes get no extra skills here.
	/// </summary>
	bool LoadExtraSkillForEnemyHeroes()
	{
		return true;
	}
	
	/// <summary>
	/// Calls InitPassiveSkill(0) on each character's controller, five per call, with the same
	/// cursor and skip rules as LoadSkillForCharacters; it ends at once when the skill table is
	/// null or empty.
	/// </summary>
	bool LoadPassiveSkill()
	{
		if ( CDataManager.Instance.ListSkillComponentData == null )
			return true;
		if ( CDataManager.Instance.ListSkillComponentData.Count == 0 )
			return true;
		
		int process = 5;
		if ( m_nLoadingTarget == -1 )	// 用來判斷這個iterator被reset了嗎
		{
			m_nLoadingTarget = CEntityManager.Instance.Characters.Count / process;
			m_nLoadingFrame = 0;
			m_nLoadingQuantity = 0;
		}
		else
			m_nLoadingFrame++;

		if ( m_nLoadingFrame > m_nLoadingTarget )
		{
			m_nLoadingTarget = -1;
			m_nLoadingQuantity = 0;
			return true;
		}

		int count = m_nLoadingQuantity + process;
		if ( count > CEntityManager.Instance.Characters.Count )
		{
			count = CEntityManager.Instance.Characters.Count;
		}

		CCharacter  character = null;
		CCharacterController controller = null;
		for ( int i = m_nLoadingQuantity; i < count; i++ )
		{
			character = CEntityManager.Instance.Characters[i];
			if ( character == null ) 
			{
				m_nLoadingQuantity++;
				continue;
			}
			controller = character.CharController;
			if ( controller == null ) 
			{
				m_nLoadingQuantity++;
				continue;
			}
			
			controller.InitPassiveSkill(0);
			
			m_nLoadingQuantity++;
		}
		return false;
	}
	
	/// <summary>
	/// Creates the projectile pooler and calls GetInfoProjectile with 0, then sets the frame to -1
	/// so the later LoadAudio step starts its own range.
	/// </summary>
	bool LoadProjectiles()
	{
		CPoolerProjectile.GetInstance();
		JParticleUtility.GetInfoProjectile( 0 );
		
		m_nLoadingFrame = -1;
		return true;
	}
	
	/// <summary>
	/// Preloads five particles per call from m_lstPreloadItem, starting at m_nLoadingQuantity,
	/// which the PassiveSkill step left at 0; the step ends on the first call where
	/// PreloadParticles returns false.
	/// </summary>
	bool LoadParticles()
	{
		int process = 5;
		if ( CPoolerManager.Instance.PreloadParticles( m_lstPreloadItem, m_nLoadingQuantity, process ) == false )
			return true;
		else
			m_nLoadingQuantity += process;
		
		return false;
	}
	
	/// <summary>
	/// Preloads the UGUI text items in a single call.
	/// </summary>
	bool LoadUGUI()
	{
		CPoolerManager.Instance.PreloadTexts(CDataManager.Instance.GetPreloadUGUI());
		return true;
	}
	
	/// <summary>
	/// Creates one input entity per team, both with index 0, and enables control only on the one
	/// matching the local team; if the local team is neither, both stay disabled. It also merges
	/// the "default" particle set into the preload list before the Particle step reads it.
	/// </summary>
	bool LoadUserInput()
	{
		// Create 2 inputs and add to entity manager
		CInput input1 = CEntityManager.Instance.CreateObject( EEntityType.UserInput, "input", string.Empty, true, true, false, (ushort)0, string.Empty, 1, 0, false ) as CInput;
		input1.SetTeam( ETeam.TeamA );
		
		CInput input2 = CEntityManager.Instance.CreateObject( EEntityType.UserInput, "input", string.Empty, true, true, false, (ushort)0, string.Empty, 1, 0, false ) as CInput;
		input2.SetTeam( ETeam.TeamB );

		// If owner team is A, allow to control input A
		if (CDataManager.Instance.MultiMatchInfo.OpponentInfo.MyTeam == ETeam.TeamA)
		{
			input1.SetControlActive(true);
			input2.SetControlActive(false);
		}
		else if (CDataManager.Instance.MultiMatchInfo.OpponentInfo.MyTeam == ETeam.TeamB)
		{
			input1.SetControlActive(false);
			input2.SetControlActive(true);
		}
		else
		{
			input1.SetControlActive(false);
			input2.SetControlActive(false);
		}

		// Collect item int database clean list
		List<CPoolerManager.PreloadItem> listParticle = CDataManager.Instance.GetPreloadParticles("default");
		// Assign to global database clean list
		CDataManager.Instance.MergePreloadList(m_lstPreloadItem, listParticle);
		
		return true;
	}

	#endregion
	
	/// <summary>
	/// Advances at most one loading step per call in a fixed order: configs, path finding, team A,
	/// team B, skill config, skills, extra skills, passives, UI, projectiles, inputs, particles,
	/// audio. Later steps use what earlier ones built, e.g. the skill steps iterate the characters
	/// the team steps created. After Ending it sits in MPWaiting, which has no case here, so
	/// further calls do nothing.
	/// </summary>
	void _UpdateLoading()
	{
		switch ( m_eLoadingStep )
		{
		case MOBA.EMatchLoading.Beginning:
			Camera.main.transform.parent.position = Vector3.zero;
			// The seed comes from the shared match info and is set before any character or skill
			// is created.
			CGameUtility.SetRandomSeed( CDataManager.Instance.MultiMatchInfo.RandomSeed );

			// Setup the replay manager
			m_nLoadingFrame = -1;
			// Both cursor fields are -1 here so LoadConfigs initialises its own range.
			m_nLoadingTarget = -1;
			m_eLoadingStep = MOBA.EMatchLoading.Config;
			CReplayManager.Instance.Init();
			_GatherReplayMetaInfo();
			break;

		case MOBA.EMatchLoading.Config:
			if ( LoadConfigs() == true )
				m_eLoadingStep = MOBA.EMatchLoading.Map;
			break;
		case MOBA.EMatchLoading.Map:
			if ( LoadPathFinding() == true )
				m_eLoadingStep = MOBA.EMatchLoading.CharTeamA;
			break;
		case MOBA.EMatchLoading.CharTeamA:
			if ( LoadCharactersTeamAttack() == true )
				m_eLoadingStep = MOBA.EMatchLoading.CharTeamB;
			break;
		case MOBA.EMatchLoading.CharTeamB:
			if ( LoadCharactersTeamDefense() == true )
				m_eLoadingStep = MOBA.EMatchLoading.LoadSkillConfig;
			break;
		case MOBA.EMatchLoading.LoadSkillConfig:
			if ( LoadSkillConfig() == true )
				m_eLoadingStep = MOBA.EMatchLoading.Skill;
			break;
		case MOBA.EMatchLoading.Skill:
			if ( LoadSkillForCharacters() == true )
				m_eLoadingStep = MOBA.EMatchLoading.ExtraSkill;
			break;
		case MOBA.EMatchLoading.ExtraSkill:
			if ( LoadExtraSkillForOwnerHeroes() == true )
				m_eLoadingStep = MOBA.EMatchLoading.EnemyExtraSkill;
			break;
		case MOBA.EMatchLoading.EnemyExtraSkill:
			if ( LoadExtraSkillForEnemyHeroes() == true )
				m_eLoadingStep = MOBA.EMatchLoading.PassiveSkill;
			break;
		case MOBA.EMatchLoading.PassiveSkill:
			if ( LoadPassiveSkill() == true )
				m_eLoadingStep = MOBA.EMatchLoading.UGUI;
			break;
		case MOBA.EMatchLoading.UGUI:
			if ( LoadUGUI() == true )
				m_eLoadingStep = MOBA.EMatchLoading.Projectile;
			break;
		case MOBA.EMatchLoading.Projectile:
			if ( LoadProjectiles() == true )
				m_eLoadingStep = MOBA.EMatchLoading.UserInput;
			break;
		case MOBA.EMatchLoading.UserInput:
			if ( LoadUserInput() == true )
				m_eLoadingStep = MOBA.EMatchLoading.Particle;
			break;
		case MOBA.EMatchLoading.Particle:
			if ( LoadParticles() == true )
				m_eLoadingStep = MOBA.EMatchLoading.Audio;
			break;
		case MOBA.EMatchLoading.Audio:
			if ( LoadAudio() == true )
				m_eLoadingStep = MOBA.EMatchLoading.Ending;
			break;
		case MOBA.EMatchLoading.Ending:
			// Marks the start in the recording, then tells the server this side has finished
			// loading.
			CReplayManager.Instance.OnMatchStart();
			_SendLoadingComplete();
			m_eLoadingStep = MOBA.EMatchLoading.MPWaiting;
			break;
		}
	}

	void _GatherReplayMetaInfo()
	{
	}

	/// <summary>
	/// Runs this mode's tick and then the match manager's controller update, in that order, with
	/// the fixed time step from NonLogicUpdate.
	/// </summary>
	void _UpdateNetworkNoneLogic(float dt)
	{
		FixedUpdate(dt);
		CMatchManager.Instance._ManualUpdateController();
	}

	/// <summary>
	/// Must be paired with _UnRegisterNetworkEvent; subscribing twice would make each handler run
	/// twice per event.
	/// </summary>
	void _RegisterNetworkEvent()
	{
		CClientController.Instance.OnStatusChange += Instance_OnStatusChange;
		CClientController.Instance.OnLogicMessageRecieve += Instance_OnLogicMessageRecieve;
		CClientController.Instance.OnActionPharseStart += Instance_OnActionPharseStart;
	}

	void _SendLoadingComplete()
	{
		CClientController.Instance.LoadingComplete();
	}

	/// <summary>
	/// Also resets the client controller after removing the handlers.
	/// </summary>
	void _UnRegisterNetworkEvent()
	{
		 CClientController.Instance.OnStatusChange -= Instance_OnStatusChange;
		CClientController.Instance.OnLogicMessageRecieve -= Instance_OnLogicMessageRecieve;
		CClientController.Instance.OnActionPharseStart -= Instance_OnActionPharseStart;
		
		CClientController.Instance.Reset();
	}
	/// <summary>
	/// Shows a two-button popup; both buttons end action-phase audio and return to the main menu
	/// panel.
	/// </summary>
	void _Disconnect()
	{
		CDialog2ButtonsPopup pop = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopup("Dialog2ButtonsPopup", string.Empty);
		pop.SetContent("Disconnected", "...", CLanguageManager.LoadKey("_main_btnClose"), "retry");
		pop.SetAction(OnClickClose, OnClickRetry);
	}
	
	void OnClickClose()
	{
		CAudioManager.Instance.OnActionpharseEnd();
		CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.PopFlow("MainMenuPanel"), true);
	}
	
	void OnClickRetry()
	{
		CAudioManager.Instance.OnActionpharseEnd();
		CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.PopFlow("MainMenuPanel"), true);
	}

	void Instance_OnActionPharseStart ()
	{
		// Wall-clock time of the latest action phase start, taken from realtimeSinceStartup so
		// time scale does not affect it.
		m_LastTurnTime = Time.realtimeSinceStartup;
	}

	void Instance_OnStatusChange (CClientController.ClientStatus obj)
	{
		if (obj == CClientController.ClientStatus.Disconnect)
		{
			_Disconnect();
		}
	}
	
	/// <summary>
	/// Sends the input's pending commands to the server as a header byte, the input's UDID and the
	/// serialized list, reliable and ordered on channel 3. Nothing is sent when the list is empty.
	/// </summary>
	public void OnClientInput(CInput input)
	{
        CInputCommandList list = input.GetInputCommand();
        if (list.Commands.Count == 0)
        {
            return;
        }
        
        Debug.Log("OnInputCommandChange " + list.Version + " - " + list.Commands.Count);
        NetOutgoingMessage msg = CClientController.Instance.CreateMessage();
		msg.Write((byte)JFPSMessageHeader.ClientInput);
		msg.Write( input.UDID );
		
		list.Serialize(msg);
		CClientController.Instance.SendMessage(msg, NetDeliveryMethod.ReliableOrdered, 3);
	}
	
	/// <summary>
	/// Server side: reads the ushort UDID written by OnClientInput and hands the rest of the
	/// message to that input entity; unknown UDIDs or non-input entities are ignored.
	/// </summary>
	public void ServerSimulationInput(NetIncomingMessage msg)
	{
		var udid = msg.ReadUInt16();
		
		var e = CEntityManager.Instance.FindEntityByUDID(udid) as CInput;
		if ( e != null )
			e.OnMPInputCommand(msg);
	}
	
	/// <summary>
	/// ObjectInfo messages carry a uint turn ID before the commands, so it must be read first; the
	/// turn is stored and confirmed back to the server. SpawnObject messages hold commands only,
	/// and other headers are ignored.
	/// </summary>
	void Instance_OnLogicMessageRecieve(JFPSMessageHeader header, NetIncomingMessage msg)
	{
		switch (header)
		{
		case JFPSMessageHeader.ObjectInfo:
			var udid = msg.ReadUInt32();
			ClientAddToBuffer(msg);
			ExeturnID = udid;
			_SendTurnConfirm(udid);
			break;

		case JFPSMessageHeader.SpawnObject:
			ClientAddToBuffer(msg);
			break;
		}
	}

	/// <summary>
	/// Confirms a turn over the same reliable ordered channel 3 used for client input.
	/// </summary>
	private void _SendTurnConfirm(uint turnID)
	{
		NetOutgoingMessage msg = CClientController.Instance.CreateMessage();
		msg.Write((byte)JFPSMessageHeader.TurnConfirm);
		msg.Write(turnID);
		CClientController.Instance.SendMessage(msg, NetDeliveryMethod.ReliableOrdered, 3);
	}
	
	/// <summary>
	/// Reads a ushort command count, then each command; the first argument is the time, parsed from
	/// text and removed so payload arguments start at index 0. For Args ["1.5", 7] the keyframe
	/// gets Time 1.5 and Args [7].
	/// </summary>
	public void ClientAddToBuffer(NetIncomingMessage msg)
	{
		var commandCount = msg.ReadUInt16();
		for (int i = 0; i < commandCount; i++)
		{
			var command = new CReplayManager.RCommand(CReplayManager.EReplayCommandHeader.MatchInfo);
			command.ReadFromMessage(msg);
			
			var keyframe = new CReplayViewerInfo.SReplayKeyframe();
			keyframe.Header = command.Header;
			keyframe.Args = command.Args;
			keyframe.Time = float.Parse(command.Args[0].ToString());
			keyframe.Args.RemoveAt(0);
			m_CmdBuffer.Enqueue(keyframe);
		}
	}
	
	#region Update playing

	/// <summary>
	/// The cast applies to the difference before integer division by 1000: LimitedTime 180000 and
	/// curTime 45500 leave 134500, shown as 134. The panel field is checked for null first.
	/// </summary>
	void UpdateUITime(float curTime)
	{
		int time = (int)(CDataManager.Instance.MultiNodeConfig.LimitedTime - curTime) / 1000;
		if (m_pPlayPanel != null)
			m_pPlayPanel.SetTime(CGameUtility.ConvertTime(time));
	}

	/// <summary>
	/// Returns early while both teams have active characters and the limit is not reached; the
	/// product is 0 as soon as either count is 0. Otherwise team B wins only when team A has none
	/// left, and team A wins when B is wiped out or time runs out with both alive. Either way the
	/// timer restarts at 1 and play moves to WaitToEnding.
	/// </summary>
	void UpdateEndGame(float curTime)
    {
		MOBA.ETeam winTeam = ETeam.TeamA;
		MOBA.ETeam loseTeam = ETeam.TeamB;
		int nCountHeroTeamL = CEntityManager.Instance.CountActiveCharacterByTeam(MOBA.ETeam.TeamA);
		int nCountHeroTeamR = CEntityManager.Instance.CountActiveCharacterByTeam(MOBA.ETeam.TeamB);
		if (nCountHeroTeamL * nCountHeroTeamR != 0 && _CheckEndTime(curTime) == false)
			return;
		if (nCountHeroTeamL <= 0)
		{
			// Attack lose
			m_pCheckTimer.SetCountDown(1);
			winTeam = MOBA.ETeam.TeamB;
			loseTeam = MOBA.ETeam.TeamA;
			m_ePlayingStep = MOBA.EMatchPlaying.WaitToEnding;
		}
		else
		{
			{
				m_pCheckTimer.SetCountDown(1);
				winTeam = MOBA.ETeam.TeamA;
				loseTeam = MOBA.ETeam.TeamB;
				m_ePlayingStep = MOBA.EMatchPlaying.WaitToEnding;
			}
		}
	}

	bool _CheckEndTime( float curTime )
	{
		return curTime >= CDataManager.Instance.MultiNodeConfig.LimitedTime;
	}
	
	/// <summary>
	/// True when every owner character has health 0 or less, including when the list is empty.
	/// </summary>
	bool _CheckTeamOwnerDie()
	{
		List<CCharacter> charList = CEntityManager.Instance.OwnerCharacters;
		for ( int i = 0; i < charList.Count; i++ )
		{
			if ( charList[i].GetHealth() > 0 )
				return false;
		}
		return true;
	}
	
	/// <summary>
	/// Same check over the enemy list.
	/// </summary>
	bool _CheckTeamEnemyDie()
	{
		List<CCharacter> charList = CEntityManager.Instance.EnemyCharacters;
		for ( int i = 0; i < charList.Count; i++ )
		{
			if ( charList[i].GetHealth() > 0 )
				return false;
		}
		return true;
	}
	
	
	/// <summary>
	/// Server play loop. Beginning shows the full time and starts the check timer; Playing advances
	/// the simulation every call but checks the clock and end condition only when the timer
	/// finishes; WaitToEnding keeps simulating until one more countdown ends and then sets the
	/// match state to Ending.
	/// </summary>
	private void _UpdatePlaying(float dt)
	{
		switch ( m_ePlayingStep )
		{
		case MOBA.EMatchPlaying.Beginning:
			
			// Setup UITime by myself 
			UpdateUITime(0);
			m_pCheckTimer = new JTimer();
			m_pCheckTimer.SetCountDown(1);
			m_ePlayingStep = MOBA.EMatchPlaying.Playing;
			break;
			
		case MOBA.EMatchPlaying.Playing:
			
			CMOBA.Instance.FixedUpdate(dt);

			m_pCheckTimer.Update(dt);
			if ( m_pCheckTimer.IsJustDone() == true )
			{
				// Uses simulated time from CMOBA, not m_MatchTime, so the clock and end check
				// follow the simulation.
				float curTime = CMOBA.Instance.GetSimulateTime();
				UpdateUITime(curTime);
				UpdateEndGame(curTime);
				m_pCheckTimer.SetCountDown(1);
			}
			break;

		case MOBA.EMatchPlaying.WaitToEnding:
			
			CMOBA.Instance.FixedUpdate(dt);
			
			m_pCheckTimer.Update(dt);
			if ( m_pCheckTimer.IsJustDone() == true )
			{
				m_eGameState = MOBA.EMatchState.Ending;
			}
			break;
		}
	}

	#endregion
	
	public EMatchState State
	{
		get { return m_eGameState; }
	}
	
	/// <summary>
	/// Creates an instance on first access when none exists.
	/// </summary>
	public static CMultiMode Instance
	{
		get 
		{
			if (m_pInstance == null)
				m_pInstance = new CMultiMode();
			return m_pInstance;
		}
	}
	
	/// <summary>
	/// Must be called before the first FixedUpdate: it makes this object the shared instance,
	/// resets loading to Beginning, sets the state to Loading, subscribes network events and places
	/// the camera.
	/// </summary>
	public void StartMatch()
	{
		m_pInstance = this;
		m_eLoadingStep = MOBA.EMatchLoading.Beginning;
		m_eGameState = MOBA.EMatchState.Loading;
		_RegisterNetworkEvent();
		UpdateMatchInfo();
	}

	public void MatchEnd()
	{
		_UnRegisterNetworkEvent();
	}
	
	public void NonLogicUpdate()
	{
		_UpdateNetworkNoneLogic(Time.fixedDeltaTime);
	}
	
	/// <summary>
	/// Accumulates match time, then branches. The server runs the loading or playing machine and
	/// records replay on every call, including while Ending. A client applies buffered keyframes
	/// during Loading and Playing and waits for the result during Ending.
	/// </summary>
	public void FixedUpdate(float dt)
	{
		m_MatchTime += dt;
		if ( CDataManager.Instance.MultiMatchInfo.OpponentInfo.IsServer )
		{
			// the match server plays the match and records it for the clients
			if ( m_eGameState == EMatchState.Loading )
				_UpdateLoading();
			else if ( m_eGameState == EMatchState.Playing )
				_UpdatePlaying( dt );
			CReplayManager.Instance.UpdateReplayRecorder( dt );
			return;
		}
		switch ( m_eGameState )
		{
		case EMatchState.Playing:
			_UpdateClientLoading();
			break;

		case EMatchState.Ending:
			_UpdateEndingClient();
			break;

		case EMatchState.Loading:
			_UpdateClientLoading();
			break;
			
		}
	}
	
	#region Update ending
	
	/// <summary>
	/// Reads the MATCHRESULT user data as a JSON object with "win" and "canRetry"; the win value
	/// goes through int and byte to ETeam and is compared with the local team to choose the win or
	/// lose popup. The client controller is reset afterwards. Missing keys or unparsable values
	/// throw.
	/// </summary>
	private bool ShowResult()
	{

        CAudioManager.Instance.StopAllSFX2D();
        CAudioManager.Instance.StopAllSFX3D(null);

		JUserInfo info = CClientController.Instance.GetCurrentUser();
		object result = info.GetUserData(ENetworkUserDataKey.MATCHRESULT);
		string result2 = result.ToString();
		Debug.LogError(result2);
		Dictionary<string, object> resultList = JCore.MiniJSON.Json.Deserialize(result2) as Dictionary<string, object>;
		ETeam winTeam = (ETeam)(byte)int.Parse(resultList["win"].ToString());
		canRetry = bool.Parse(resultList["canRetry"].ToString());
		if (winTeam == CDataManager.Instance.MultiMatchInfo.OpponentInfo.MyTeam)
		{
			CaseWin();
		}
		else
		{
			CaseLose();
		}

		CClientController.Instance.Reset();

		return false;
	}

	/// <summary>
	/// Both popup buttons return to the main menu.
	/// </summary>
	private bool CaseWin()
	{
		CDialog2ButtonsPopup pop = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopup("Dialog2ButtonsPopup", string.Empty);
		pop.SetContent("YOU WIN", "Strong, so strong!!!", "Retry", "Close");
		pop.SetAction(_OnClickRetry, _OnClickClose);
		return true;
	}
	
	private bool CaseLose()
	{
		CDialog2ButtonsPopup pop = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopup("Dialog2ButtonsPopup", string.Empty);
		pop.SetContent("YOU LOSE", "Your team has destroyed", "Retry", "Close");
		pop.SetAction(_OnClickRetry, _OnClickClose);
		return true;

	}

	/// <summary>
	/// Polled each tick until the server has set MATCHRESULT on the current user.
	/// </summary>
	bool HasResult()
	{
		JUserInfo info = CClientController.Instance.GetCurrentUser();
		
		
		object result = info.GetUserData(ENetworkUserDataKey.MATCHRESULT);
		return result != null;
		
	}

	void _OnClickRetry()
	{
		CAudioManager.Instance.OnActionpharseEnd();
		CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.PopFlow("MainMenuPanel"), true);
	}
	
	void _OnClickClose()
	{
		CAudioManager.Instance.OnActionpharseEnd();
		CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.PopFlow("MainMenuPanel"), true);
	}
	
	/// <summary>
	/// Beginning polls for the result on every call; once it arrives the loading overlay is hidden,
	/// the popup shown, and the machine stays in ShowResult, which does nothing further.
	/// </summary>
	private void _UpdateEndingClient()
	{
		switch ( m_eEndingStep )
		{
		case MOBA.EMatchEnding.Beginning:
			if (HasResult())
			{
				CUGUIManager.Instance.HideLoading();
				ShowResult();
				m_eEndingStep = MOBA.EMatchEnding.ShowResult;
			}
			break;
			
		case MOBA.EMatchEnding.ShowResult:
			break;
		}
	}
	
	#endregion

	/// <summary>
	/// Number of keyframes still waiting to be applied.
	/// </summary>
	public int CmdBufferCount
	{
		get
		{
			return m_CmdBuffer.Count;
		}
	}

	/// <summary>
	/// Positions the camera parent from the gameplay config and clears the match-start flag.
	/// </summary>
	private void UpdateMatchInfo()
	{
		Camera.main.transform.parent.localPosition = CDataManager.Instance.GameplayConfig.Only1PieceCameraPosition;
		IsMatchStart = false;
	}

	/// <summary>
	/// Caches the play panel and fades its background over 1.0; if GetPanel yields no CPlayPanel
	/// the call on it throws.
	/// </summary>
	private void HideLoading()
	{
		mPlayPanel = CUGUIManager.Instance.GetPanel("PlayPanel") as CPlayPanel;
		mPlayPanel.HideBackground(1.0f);
	}

	/// <summary>
	/// Drains every buffered keyframe in arrival order in one call, ignoring their Time values, so
	/// all commands received since the last tick apply at once.
	/// </summary>
	public void _UpdateClientLoading()
	{
		while (m_CmdBuffer.Count > 0)
		{
			var keyFrame = m_CmdBuffer.Peek();
			m_CmdBuffer.Dequeue();
			_ProcessKeyFrame(keyFrame);
		}
	}

	/// <summary>
	/// Routes by header; headers without a case are dropped.
	/// </summary>
	private void _ProcessKeyFrame( CReplayViewerInfo.SReplayKeyframe keyFrame )
	{
		switch ( keyFrame.Header )
		{
		
		case CReplayManager.EReplayCommandHeader.EntityCreate:
			ProcessCreateEntity( keyFrame );
			break;
		
		case CReplayManager.EReplayCommandHeader.EntityInfo:
			ProcessUpdateEntity( keyFrame );
			break;
		
		case CReplayManager.EReplayCommandHeader.EntityAnimation:
			ProcessPlayAnimation( keyFrame );
			break;
		
		case CReplayManager.EReplayCommandHeader.CharacterDie:
			ProcessCharacterDie(keyFrame);
			break;

		case CReplayManager.EReplayCommandHeader.SpawnParticles:
			ProcessSpawnParticles( keyFrame );
			break;
		
		case CReplayManager.EReplayCommandHeader.UnSpawnParticles:
			ProcessUnSpawnParticles( keyFrame );
			break;

		case CReplayManager.EReplayCommandHeader.SpawnLineRender:
			ProcessSpawnLineRender( keyFrame );
			break;
		
		case CReplayManager.EReplayCommandHeader.UnSpawnLineRender:
			ProcessUnSpawnLineRender( keyFrame );
			break;

		case CReplayManager.EReplayCommandHeader.SpawnText:
			ProcessSpawnText( keyFrame );
			break;

		case CReplayManager.EReplayCommandHeader.MatchStart:
			ProcessOnMatchStart( keyFrame );
			break;
		
		case CReplayManager.EReplayCommandHeader.EndMatch:
			ProcessOnMatchEnd( keyFrame );
			break;
		}
	}

	/// <summary>
	/// Argument 0 is the character's UDID; unknown UDIDs are ignored.
	/// </summary>
	private void ProcessCharacterDie(CReplayViewerInfo.SReplayKeyframe keyframe)
	{
		var udid = keyframe.GetAsUShort(0);
		var character = CEntityManager.Instance.FindEntityByUDID(udid) as CCharacter;
		if (character == null)
			return;
		
		character.MPForceDie();
	}

	/// <summary>
	/// Switches the client to Ending, where FixedUpdate starts polling for the result.
	/// </summary>
	private void ProcessOnMatchEnd( CReplayViewerInfo.SReplayKeyframe keyFrame )
	{
		m_eGameState = MOBA.EMatchState.Ending;
	}
	
	/// <summary>
	/// Client side of the loading hand-off: hides the loading background, switches to Playing,
	/// creates the path-finding graph for the scene and reports loading complete.
	/// </summary>
	private void ProcessOnMatchStart( CReplayViewerInfo.SReplayKeyframe keyFrame )
	{
		HideLoading();
		m_eGameState = EMatchState.Playing;
		PathFindSystem.GetInstance("NodeGraph_"+CDataManager.Instance.MultiMatchInfo.NodeInfo.SceneID);
		CClientController.Instance.LoadingComplete();
	}
	
	/// <summary>
	/// Argument order is type, ID, loadout, UDID, model, persistence byte and extra JSON, and must
	/// match what the recorder writes. Characters are created with 1 in the argument where other
	/// types get 0; persistence is true for any nonzero byte.
	/// </summary>
	private void ProcessCreateEntity( CReplayViewerInfo.SReplayKeyframe keyframe )
	{
		int index = 0;
		EEntityType type = keyframe.GetAsEntityType(index++);
		string id = keyframe.GetAsString(index++);
		string loadOut = keyframe.GetAsString(index++);
		ushort udid = keyframe.GetAsUShort(index++);
		string charUnity = keyframe.GetAsString(index++);
		byte persistence = keyframe.GetAsByte(index++);
		string extraData = keyframe.GetAsString(index++);
		
		Debug.Log("Create " + type + " - " + id);
		
		CEntity entity = null;
		if (type == EEntityType.Character)
			entity = CEntityManager.Instance.CreateObject(type, id, loadOut, true, true, false, udid, charUnity, 1, 1, (persistence == 0) ? false : true);
		else
			entity = CEntityManager.Instance.CreateObject(type, id, loadOut, true, true, false, udid, charUnity, 0, 1, (persistence == 0) ? false : true);
		
		var _char = entity as CCharacter;
		if (_char != null)
			ApplyExtraEntityData(_char, extraData, id);
	}
	
	/// <summary>
	/// Applies character data, then the optional JSON extra with scale 1, level 1 and star 1 for
	/// missing keys. For the extra from LoadCharacter, {"s":1,"lv":5,"star":1}, this keeps the
	/// scale, applies level 5 with star 1 and picks the standard health bar. Scale multiplies the
	/// current local scale, so running this twice on one entity would compound it.
	/// </summary>
	private void ApplyExtraEntityData(CCharacter character, string extra, string charID)
	{
		var charData = CDataManager.Instance.GetCharacterData(charID, true);
		character.SetCharacterData(charData);
		
		if (extra != string.Empty)
		{
			var data = JCore.MiniJSON.Json.Deserialize(extra) as Dictionary<string, object>;
			float scale = 1;
			int level = 1;
			int star = 1;
			
			if (data.ContainsKey("s"))
				scale = float.Parse(data["s"].ToString());
			if (data.ContainsKey("lv"))
				level = int.Parse(data["lv"].ToString());
			if (data.ContainsKey("star"))
				star = int.Parse(data["star"].ToString());
			
			character.ScaleRatio = scale;
			character.UnityGameObject.transform.localScale *= scale;
			
			character.ApplyLevelUp(level, star);
		}
		
		if ( character.ScaleRatio < 1.0f )
		{
			CPoolerManager.Instance.UseUGUI_FilledChase( character, "FilledChaseSmall" );
		}
		else if ( character.ScaleRatio > 1.0f )
		{	
			CPoolerManager.Instance.UseUGUI_FilledChase( character, "FilledChaseLarge" );
		}
		else
		{
			CPoolerManager.Instance.UseUGUI_FilledChase( character, "FilledChase" );
		}
		
		JShadowManager.Instance.CreateShadow(character);
	}
	
	/// <summary>
	/// Argument 0 is the UDID; the type-specific handlers start reading at index 1. Unknown UDIDs
	/// are logged and skipped.
	/// </summary>
	private void ProcessUpdateEntity( CReplayViewerInfo.SReplayKeyframe keyframe )
	{
		int index = 0;
		ushort udid = keyframe.GetAsUShort(index++);
		var entity = CEntityManager.Instance.FindEntityByUDID(udid);
		if (entity == null)
		{
			Debug.LogError("Missing " + udid);
			return;
		}
		
		switch (entity.Type)
		{
		case EEntityType.Character:
			ProcessUpdateCharacterEntity(keyframe, entity as CCharacter);
			break;
			
		case EEntityType.Projectile:
			ProcessUpdateProjectileController(keyframe, entity as CProjectile);
			break;
			
		case EEntityType.Skill:
			ProcessUpdateSkillController(keyframe, entity as CSkill);
			break;
			
		case EEntityType.UserInput:
			ProcessUpdateInputController(keyframe, entity as CInput);
			break;
		}
	}
	
	/// <summary>
	/// Reads key/value groups until the parameters run out. How many values follow a key is known
	/// only from its case, so the keys the recorder writes and the cases here must match. The
	/// character is flagged as replay-driven afterwards.
	/// </summary>
	private void ProcessUpdateCharacterEntity( CReplayViewerInfo.SReplayKeyframe keyframe, CCharacter character )
	{
		int index = 1;
		while ( keyframe.IsOutOfParams(index) == false )
		{
			var key = (CReplayManager.EReplayPropertiesKey)keyframe.GetAsInt(index++);
			switch ( key )
			{
			case CReplayManager.EReplayPropertiesKey.EActive:
				bool val = (keyframe.GetAsInt(index++) == 1);
				character.SetActive(val);
				break;
				
			case CReplayManager.EReplayPropertiesKey.EPosition:
				float x = keyframe.GetAsFloat(index++);
				// Only x and z are sent; the current y is kept.
				float z = keyframe.GetAsFloat(index++);
				Vector3 position = character.GetPosition();
				position.x = x;
				position.z = z;
				character.SetPosition(position);
				
				var childPosition = character.UnityGameObject.transform.position;
				var distance = Vector3.Distance(position, childPosition);
				// Interpolation time scales with how far the logic position is from the drawn
				// transform: a gap of 2 gives twice INFO_SNAPSHOT_INTERVAL.
				var time = distance * CReplayManager.INFO_SNAPSHOT_INTERVAL;
				var replayController = character.UnityGameObject.GetComponent<CReplayViewerCharacterController>();
				replayController.ReplayInterpolation = time;
				break;
				
			case CReplayManager.EReplayPropertiesKey.ERotation:
				int q1 = keyframe.GetAsInt(index++);
				// A single integer angle in degrees about the up axis.
				character.SetRotation(Quaternion.AngleAxis(q1, Vector3.up));
				break;
				
			case CReplayManager.EReplayPropertiesKey.EHP:
				int health = keyframe.GetAsInt(index++);
				character.SetHealth(health);
				break;

			case CReplayManager.EReplayPropertiesKey.EFurry:
				float furry = keyframe.GetAsFloat(index++);
				character.SetFury(furry);
				break;

			case CReplayManager.EReplayPropertiesKey.ECharData:

				// A byte count followed by that many (byte field, float value) pairs; both values
				// are read before the attribute lookup, so a missing attribute still keeps the
				// reading in step.
				var count = keyframe.GetAsByte(index++);
				for (int i = 0; i < count; i++)
				{
					var field = (EEntityDataFields)keyframe.GetAsByte(index++);
					var data = keyframe.GetAsFloat(index++);
					
					var replayData = character.GetCharacterData();
					var attr = replayData.GetAttribute(field);
					if (attr == null)
						continue;
					
					// Existing modifiers are removed before the sent value is set.
					attr.RemoveAllModifier();
					attr.SetObjectValue(data, true);
				}
				break;
				
			case CReplayManager.EReplayPropertiesKey.ETeam:
				
				var team = (ETeam)keyframe.GetAsByte(index++);
				character.SetTeam(team);
				if (character.FilledChase != null)
					character.FilledChase.SetTeam(team);
				
				// The local team comes from the client controller as text and is parsed to int,
				// then byte, then ETeam. Only same-team characters join the owner lists, as pets
				// or heroes.
				var currTeam = (ETeam)(byte)(int.Parse(CClientController.Instance.GetCurrentTeam()));
				if (team == currTeam)
				{
					CEntityManager.Instance.OwnerCharacters.Add(character);
					if (character.IsPet())
						CEntityManager.Instance.OwnerPets.Add(character);
					else
						CEntityManager.Instance.OwnerHeroes.Add(character);
				}
				break;
			}
		}
		
		character.IsReplayMode = true;
	}
	
	/// <summary>
	/// Same key/value loop as for characters, but with a full 3D position and a raw quaternion.
	/// </summary>
	private void ProcessUpdateProjectileController( CReplayViewerInfo.SReplayKeyframe keyframe, CProjectile projectile )
	{
		int index = 1;
		while ( keyframe.IsOutOfParams(index) == false )
		{
			var key = (CReplayManager.EReplayPropertiesKey)keyframe.GetAsInt(index++);
			switch ( key )
			{
			case CReplayManager.EReplayPropertiesKey.EActive:
				bool val = (keyframe.GetAsInt(index++) == 1);
				
				// When a hidden projectile is shown again, replay mode is cleared during
				// SetActive; it is set again after the loop.
				if (projectile.UnityGameObject.activeSelf == false && val == true)
					projectile.IsReplayMode = false;
				
				projectile.SetActive(val);
				break;
				
			case CReplayManager.EReplayPropertiesKey.E3DPosition:
				float x = keyframe.GetAsFloat(index++);
				float y = keyframe.GetAsFloat(index++);
				float z = keyframe.GetAsFloat(index++);
				Vector3 position = projectile.GetPosition();
				position.x = x;
				position.y = y;
				position.z = z;
				projectile.SetPosition(position);
				
				var childPosition = projectile.UnityGameObject.transform.position;
				var distance = Vector3.Distance(position, childPosition);
				var time = distance * CReplayManager.INFO_SNAPSHOT_INTERVAL;
				var replayController = projectile.UnityGameObject.GetComponent<CReplayViewerProjectileController>();
				replayController.ReplayInterpolation = time;
				break;
				
			case CReplayManager.EReplayPropertiesKey.E3DRotation:
				float xx = keyframe.GetAsFloat(index++);
				float yy = keyframe.GetAsFloat(index++);
				float zz = keyframe.GetAsFloat(index++);
				float w = keyframe.GetAsFloat(index++);
				// Components arrive in x, y, z, w order.
				projectile.SetRotation(new Quaternion(xx, yy, zz, w));
				break;
			}
		}
		
		// Mark the entity as replay mode
		projectile.IsReplayMode = true;
	}
	
	/// <summary>
	/// Handles active state, planar position and yaw like the character handler, without
	/// interpolation or the replay flag.
	/// </summary>
	private void ProcessUpdateSkillController( CReplayViewerInfo.SReplayKeyframe keyframe, CSkill skill )
	{
		int index = 1;
		while ( keyframe.IsOutOfParams(index) == false )
		{
			var key = (CReplayManager.EReplayPropertiesKey)keyframe.GetAsInt(index++);
			switch ( key )
			{
			case CReplayManager.EReplayPropertiesKey.EActive:
				bool val = (keyframe.GetAsInt(index++) == 1);
				skill.SetActive(val);
				break;
				
			case CReplayManager.EReplayPropertiesKey.EPosition:
				float x = keyframe.GetAsFloat(index++);
				float z = keyframe.GetAsFloat(index++);
				Vector3 position = skill.GetPosition();
				position.x = x;
				position.z = z;
				skill.SetPosition(position);
				break;
				
			case CReplayManager.EReplayPropertiesKey.ERotation:
				int q1 = keyframe.GetAsInt(index++);
				skill.SetRotation(Quaternion.AngleAxis(q1, Vector3.up));
				break;
			}
		}	
	}
	
	/// <summary>
	/// Only the team key is handled; an input on another team loses control, and nothing here
	/// enables control again.
	/// </summary>
	private void ProcessUpdateInputController( CReplayViewerInfo.SReplayKeyframe keyframe, CInput input )
	{
		int index = 1;
		while ( keyframe.IsOutOfParams(index) == false )
		{
			var key = (CReplayManager.EReplayPropertiesKey)keyframe.GetAsInt(index++);
			switch ( key )
			{
				
			case CReplayManager.EReplayPropertiesKey.ETeam:
				var currTeam = (ETeam)(byte)(int.Parse(CClientController.Instance.GetCurrentTeam()));
				var team = (ETeam)keyframe.GetAsByte(index++);
				input.SetTeam(team);
				if (currTeam != team)
					input.SetControlActive(false);
				break;
			}
		}	
	}
	
	/// <summary>
	/// Arguments are UDID, animation state and an optional speed that defaults to 1 when absent.
	/// The state goes through sbyte before EAnimState. Non-character entities are ignored.
	/// </summary>
	private void ProcessPlayAnimation( CReplayViewerInfo.SReplayKeyframe keyframe )
	{
		int index = 0;
		ushort udid = keyframe.GetAsUShort(index++);
		int state = keyframe.GetAsInt(index++);
		var speed = 1f;
		if (keyframe.isOutOfRange(index) == false)
			speed = keyframe.GetAsFloat(index++);
		
		var entity = CEntityManager.Instance.FindEntityByUDID(udid);
		var character = entity as CCharacter;
		if (character == null) return;
		character.CharController.SetAnimState((EAnimState)(sbyte)state, speed);
	}
	
	/// <summary>
	/// Type 1 attaches the particle to an entity found by UDID; type 2 places it at a world
	/// position; other types do nothing. The particle UDID arrives as uint and is cast to ushort
	/// for the pooled object.
	/// </summary>
	private void ProcessSpawnParticles( CReplayViewerInfo.SReplayKeyframe keyframe )
	{
		int index = 0;
		byte spawnType = keyframe.GetAsByte(index++);
		switch (spawnType)
		{
		case 1:
			ushort transformUDID = keyframe.GetAsUShort(index++);
			string particlePath = keyframe.GetAsString(index++);
			int particleMode = keyframe.GetAsInt(index++);
			uint particleUDID = keyframe.GetAsUInt(index++);
			
			var transform = CEntityManager.Instance.FindEntityByUDID(transformUDID);
			if (transform == null)
				return;
			
			var particle = CPoolerManager.Instance.UseParticle(transform, particlePath, particleMode);
			if (particle != null)
			{
				var poolerParticle = particle.GetComponent<CPoolerObjectParticle>();
				poolerParticle.setUDID((ushort)particleUDID);
			}
			break;
		
		case 2:
			float x = keyframe.GetAsFloat(index++);
			float y = keyframe.GetAsFloat(index++);
			float z = keyframe.GetAsFloat(index++);
			Vector3 position = new Vector3(x, y, z);
			string particle2Path = keyframe.GetAsString(index++);
			int particle2Mode = keyframe.GetAsInt(index++);
			uint particle2UDID = keyframe.GetAsUInt(index++);
			
			var particle2 = CPoolerManager.Instance.UseParticle(position, particle2Path, particle2Mode, false);
			if (particle2 != null)
			{
				var poolerParticle2 = particle2.GetComponent<CPoolerObjectParticle>();
				poolerParticle2.setUDID((ushort)particle2UDID);
			}
			break;
		}
	}
	
	/// <summary>
	/// Needs both entities and their CDummyMapping components; if any is missing nothing spawns.
	/// The line runs between the chosen dummy points at the given speed.
	/// </summary>
	private void ProcessSpawnLineRender( CReplayViewerInfo.SReplayKeyframe keyframe )
	{
		int index = 0;
		ushort transformUDID = keyframe.GetAsUShort(index++);
		EDummyType startDummy = (EDummyType)keyframe.GetAsByte(index++);
		ushort targetUDID = keyframe.GetAsUShort(index++);
		EDummyType endDummy = (EDummyType)keyframe.GetAsByte(index++);
		string particlePath = keyframe.GetAsString(index++);
		float speed = keyframe.GetAsFloat(index++);
		ushort particleUDID = keyframe.GetAsUShort(index++);
		
		var transform = CEntityManager.Instance.FindEntityByUDID(transformUDID);
		var target = CEntityManager.Instance.FindEntityByUDID(targetUDID);
		if (transform == null || target == null)
			return;
		
		CDummyMapping dummys1 = transform.UnityGameObject.GetComponent<CDummyMapping>();
		CDummyMapping dummys2 = target.UnityGameObject.GetComponent<CDummyMapping>();
		if (dummys1 == null || dummys2 == null)
			return;
		
		var dummy1 = dummys1.GetDummy(startDummy).transform;
		var dummy2 = dummys2.GetDummy(endDummy).transform;
		var particle = CPoolerManager.Instance.UseLineRenderer(dummy1, dummy2, particlePath, speed);
		if (particle != null)
		{
			var poolerParticle = particle.GetComponent<CPoolerObjectParticle>();
			if (poolerParticle != null)
				poolerParticle.setUDID(particleUDID);
		}
	}
	
	/// <summary>
	/// Looks up by UDID and path; a missing particle is ignored.
	/// </summary>
	private void ProcessUnSpawnLineRender( CReplayViewerInfo.SReplayKeyframe keyframe )
	{
		int index = 0;
		string particlePath = keyframe.GetAsString(index++);
		ushort particleUDID = keyframe.GetAsUShort(index++);
		
		var particle = CPoolerManager.Instance.FindParticleByUDID(particleUDID, particlePath);
		if (particle == null)
			return;
		
		CPoolerManager.Instance.ReturnLineRenderer(particle);
	}
	
	/// <summary>
	/// Colour arrives as "r.g.b" with 0-255 parts, so "255.128.0" gives r 1, g about 0.502, b 0.
	/// Only characters get text; other UDIDs are ignored.
	/// </summary>
	private void ProcessSpawnText( CReplayViewerInfo.SReplayKeyframe keyframe )
	{
		int index = 0;
		ushort transformUDID = keyframe.GetAsUShort(index++);
		string text = keyframe.GetAsString(index++);
		string type = keyframe.GetAsString(index++);

		string rgbAsString = keyframe.GetAsString(index++);
		string[] rgb = rgbAsString.Split('.');
		Color color = new Color();
		color.r = int.Parse(rgb[0]) / 255f;
		color.g = int.Parse(rgb[1]) / 255f;
		color.b = int.Parse(rgb[2]) / 255f;

		int durationDuration = keyframe.GetAsInt(index++);
		string animationType = keyframe.GetAsString(index++);
		string charID = keyframe.GetAsString(index++);
		
		var character = CEntityManager.Instance.FindEntityByUDID(transformUDID) as CCharacter;
		if (character == null)
			return;
		
		CPoolerManager.Instance.UseUGUI_Text(character, text, type, color, durationDuration, animationType, charID);
	}
	
	/// <summary>
	/// The lookup passes the mode number as text; types 1 to 4 pick ReturnParticle,
	/// ReturnParticleImmediate, ReturnParticleByCount or ReturnParticleInstance, and any other type
	/// leaves the particle in place.
	/// </summary>
	private void ProcessUnSpawnParticles( CReplayViewerInfo.SReplayKeyframe keyframe )
	{
		int index = 0;
		byte unspawnType = keyframe.GetAsByte(index++);
		ushort particleUDID = keyframe.GetAsUShort(index++);
		int particleMode = keyframe.GetAsInt(index++);
		
		var particle = CPoolerManager.Instance.FindParticleByUDID(particleUDID, particleMode.ToString());
		if (particle == null)
			return;
		
		switch (unspawnType)
		{
		case 1:
			CPoolerManager.Instance.ReturnParticle(particle);
			break;
			
		case 2:
			CPoolerManager.Instance.ReturnParticleImmediate(particle);
			break;
			
		case 3:
			CPoolerManager.Instance.ReturnParticleByCount(particle);
			break;
			
		case 4:
			CPoolerManager.Instance.ReturnParticleInstance(particle);
			break;
		}
	}
	
}
