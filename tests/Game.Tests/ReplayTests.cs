/*
 * Records a short campaign match with CReplayManager, saves it, loads the file back through
 * CDataManager and reads the keyframes back in time order. Two characters are built as the game
 * builds them, and their changes are captured on engine frames through CMatchManager. The
 * keyframes are then checked: entity creations and match start at time 0, followed by EntityInfo
 * snapshots whose last position and HP must match the final state. A plain JSON file that is not
 * in the compressed format must fail to load and leave no replay info behind.
 */
using System.IO;
using System.Threading;
using MOBA;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ReplayTests
	{
		// a character as CEntityManager.CreateObject builds it, with the data and team a mode gives it
		private static CCharacter Character(string id, ushort index, ETeam team)
		{
			GameObject gameObject = new GameObject(id);
			gameObject.AddComponent<CCharacterController>();
			CCharacter character = new CCharacter(EEntityType.Character, id, gameObject, false, true, true, index);
			character.RegisterObjectProperties();
			CCharacterData data = new CCharacterData();
			// Full HP is 500, so the four steps below leave the boss at 400, 300, 200 and then
			// 100.
			data.SetHP(500f);
			character.SetCharacterData(data);
			character.SetTeam(team);
			return character;
		}

		[Fact]
		public void RecordedMatchLoadsBackFrameByFrameAndACorruptFileDoesNot()
		{
			CReplayManager recorder = CReplayManager.Instance;
			recorder.Init();
			// The node id "20001" comes back as NodeInfo._ID on load.
			recorder.OnMatchInfo(CReplayManager.EReplayGameType.Campaign, "20001", "{\"teamA\":[\"h001|3|1|1|0\"]}");
			// their controllers join CMatchManager, which ticks the recorder every fixed frame
			CCharacter hero = Character("h001", 0, ETeam.TeamA);
			CCharacter boss = Character("m001", 1, ETeam.TeamB);
			recorder.OnCreateEntity(hero, 1, "h001", string.Empty, 0, "h001", false, "{\"s\":1,\"lv\":3,\"star\":1}");
			recorder.OnCreateEntity(boss, 1, "m001", string.Empty, 1, "m001", true, "{\"s\":1.5,\"lv\":5,\"star\":2}");
			recorder.OnMatchStart();
			// CMatchManager's start delay: a second before it ticks the controllers and the recorder
			PlayerLoop.RunFrame(1f);
			// Four 0.25 s frames, one change before each, so the recorder can snapshot each
			// change: the hero's x goes 1 to 4 and the boss's HP 500 - 100 × step.
			for (int step = 1; step <= 4; step++)
			{
				hero.SetPosition(new Vector3(step, 0f, 0f));
				boss.SetHealth(500 - 100 * step);
				PlayerLoop.RunFrame(0.25f);
			}
			bool saved = false;
			// Saving finishes later through the callback, so frames are pumped for up to 300
			// rounds with a 5 ms sleep each until it fires.
			recorder.Stop(false, string.Empty, key => saved = true);
			for (int frame = 0; frame < 300 && !saved; frame++)
			{
				Thread.Sleep(5);
				PlayerLoop.RunFrame(0.02f);
			}
			Object.DestroyImmediate(hero.UnityGameObject);
			Object.DestroyImmediate(boss.UnityGameObject);
			// CMatchManager is destroyed too, so later tests have nothing left ticking characters
			// or the recorder.
			Object.DestroyImmediate(CMatchManager.Instance.gameObject);
			Assert.True(saved);

			// the file CReplayManager records to
			Assert.True(CDataManager.Instance.LoadReplayViewerInfo(Application.temporaryCachePath + "/tmp.txt"));
			CReplayViewerInfo replay = CDataManager.Instance.ReplayViewerInfo;
			Assert.Equal(CReplayManager.EReplayGameType.Campaign, replay.GameType);
			Assert.Equal(20001, replay.NodeInfo._ID);
			CReplayViewerInfo.SReplayKeyframe keyframe;
			// The two creations and the match start are all due at time 0, and nothing else is due
			// by 0.05 s.
			Assert.True(replay.PopKeyFrame(0f, out keyframe));
			Assert.Equal(CReplayManager.EReplayCommandHeader.EntityCreate, keyframe.Header);
			Assert.Equal("h001", keyframe.GetAsString(1));
			Assert.True(replay.PopKeyFrame(0f, out keyframe));
			Assert.Equal("m001", keyframe.GetAsString(1));
			Assert.Equal(1, keyframe.GetAsByte(5));
			Assert.True(replay.PopKeyFrame(0f, out keyframe));
			Assert.Equal(CReplayManager.EReplayCommandHeader.MatchStart, keyframe.Header);
			Assert.False(replay.PopKeyFrame(0.05f, out keyframe));

			// snapshots as CReplayViewerMode reads them: the UDID, then (key, values...) from EActive on; a changed
			// position or HP comes right after EActive
			float heroX = 0f;
			int bossHP = 500;
			// float.MaxValue makes every remaining keyframe due; later snapshots overwrite earlier
			// ones, so the values left are the last recorded.
			while (replay.PopKeyFrame(float.MaxValue, out keyframe))
			{
				Assert.Equal(CReplayManager.EReplayCommandHeader.EntityInfo, keyframe.Header);
				// A snapshot with no parameter 3 has no property key and gets -1, which matches
				// neither check.
				int key = keyframe.IsOutOfParams(3) ? -1 : keyframe.GetAsInt(3);
				if (keyframe.GetAsUShort(0) == hero.UDID && key == (int)CReplayManager.EReplayPropertiesKey.EPosition)
				{
					heroX = keyframe.GetAsFloat(4);
				}
				else if (keyframe.GetAsUShort(0) == boss.UDID && key == (int)CReplayManager.EReplayPropertiesKey.EHP)
				{
					bossHP = keyframe.GetAsInt(4);
				}
			}
			Assert.Equal(4f, heroX);
			Assert.Equal(100, bossHP);

			// a replay that is not in JFileHelper's compressed form
			string corrupt = Path.Combine(Application.temporaryCachePath, "corrupt.txt");
			// Plain uncompressed JSON, so the load fails and ReplayViewerInfo is left null.
			File.WriteAllText(corrupt, "[{\"h\":0,\"d\":[0,0,\"20001\",\"{}\"]}]");
			Assert.False(CDataManager.Instance.LoadReplayViewerInfo(corrupt));
			Assert.Null(CDataManager.Instance.ReplayViewerInfo);
		}
	}
}
