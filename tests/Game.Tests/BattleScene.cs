using System;
using System.Collections.Generic;
using MOBA;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// A battle on the stand-in set up as a game mode sets it up: a signed-in player's profile, the match manager
	/// of a hook match in play, and characters made by CEntityManager.CreateObject from their config with their
	/// skills. Tick runs the simulation step and then the controllers, as a mode's playing loop does.
	/// </summary>
	internal sealed class BattleScene : IDisposable
	{
		/// <summary>
		/// Seconds one Tick frame advances: 50 frames make a second, so a BuffTime of 0.09 spans
		/// 4.5 frames.
		/// </summary>
		public const float STEP = 0.02f;

		private readonly CMatchManager m_Match;
		private readonly GameObject m_Canvas;

		public BattleScene()
		{
			// the play scene's canvas, whose Pooler holds the damage labels
			m_Canvas = new GameObject("Canvas", typeof(RectTransform));
			new GameObject("Pooler", typeof(RectTransform)).transform.SetParent(m_Canvas.transform, false);
			new JUserProfile().CreateInstance();
			CDataManager.Instance.LoadHookMatchInfo();
			CDataManager.Instance.LoadSkillConfig();
			m_Match = CMatchManager.Instance;
			// Hits land only while the mode is Playing: BattleTests sees a hit during Ending
			// change no health.
			CHookMode.Instance.State = EMatchState.Playing;
			CPoolerSkill.GetInstance();
		}

		/// <summary>
		/// Each call takes the next character index. GetCharacterData gives a fresh copy
		/// (ConfigDataTests), so an fsm given here changes only this character.
		/// </summary>
		public CCharacter Add(string id, ETeam team, float x, string fsm = null)
		{
			CCharacterData data = CDataManager.Instance.GetCharacterData(id);
			if (fsm != null)
			{
				data.SetFSM(fsm);
			}
			ushort index = (ushort)CEntityManager.Instance.Characters.Count;
			CCharacter character = (CCharacter)CEntityManager.Instance.CreateObject(EEntityType.Character, id, string.Empty, false, true, true, index, data.GetModel());
			character.SetTeam(team);
			character.SetCharacterData(data);
			character.SetPosition(new Vector3(x, 0f, 0f));
			character.SetTargetPoint(new Vector3(x, 0f, 0f));
			character.CharController.RadaComponent.CurrentTeam = team;
			character.ApplyLevelUp(1, 1);
			List<uint> skills = data.GetSkillID();
			character.SetSkillLevelData(new List<ushort> { 1 });
			for (int i = 0; i < skills.Count; i++)
			{
				// A null slot for each skill first, since SetSkillComponent fills slot i; a skill
				// ID with no component data leaves its slot null.
				character.SkillComponentDataList.Add(null);
				foreach (CSkillComponentData skill in CDataManager.Instance.ListSkillComponentData)
				{
					if (skill.SkillID == skills[i])
					{
						character.SetSkillComponent(i, skill);
					}
				}
			}
			return character;
		}

		/// <summary>
		/// With controllers the match manager's controllers run after each step. The health-trigger
		/// test turns them on to see the target's state become Stun.
		/// </summary>
		public void Tick(int frames, bool controllers = false)
		{
			for (int i = 0; i < frames; i++)
			{
				CMOBA.Instance.FixedUpdate(STEP);
				if (controllers)
				{
					m_Match._ManualUpdateController();
				}
			}
		}

		public void Dispose()
		{
			// the scene goes, with the singletons that the battle made in it
			UnityEngine.Object.DestroyImmediate(m_Match.gameObject);
			UnityEngine.Object.DestroyImmediate(m_Canvas);
			UnityEngine.Object.DestroyImmediate(GameObject.Find("PoolerManager"));
			UnityEngine.Object.DestroyImmediate(GameObject.Find("JAutoQualitySetting"));
			// a data manager without the hook match, so that the next match manager starts no mode
			new CDataManager();
		}
	}
}
