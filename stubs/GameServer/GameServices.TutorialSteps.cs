// The plain stand-in of the game's HTTP server: the tutorial's checkpoints (tutorial), kept so that a new login resumes from the last one saved.
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// CTutorialManager.SaveTutorialCheckPoint sends each checkpoint the player passes ({"step"}: 20000 to 140000), kept as the
	/// profile's Tutorial, which the next /data load hands back, and the game's panels show their steps from it. Between two
	/// checkpoints the game moves through the steps on its own side (the screens set JUserProfile.Tutorial), so only the tutorial's
	/// own answer carries the value kept: another action's answer would take the player back to the checkpoint. The last checkpoint
	/// ends the tutorial: the player keeps Tutorial 0 then, as a player past it has (JUserProfile.IsTutorial holds from 1 to the last
	/// checkpoint, and SaveTutorialCheckPoint sends nothing more at 0).
	/// </summary>
	public partial class GameServices
	{
		private const string TUTORIAL = "Tutorial";
		private const int TUTORIAL_LAST_STEP = 140000;		// the last checkpoint the game saves (its main menu past the artisan's level)
		private const int TUTORIAL_DONE = 0;

		// tutorial {"step"}: the step kept, or the tutorial's end at the last one, answered here only
		private void _SaveTutorialStep(Player player, JsonNode step, JsonObject answer)
		{
			int checkPoint = _Number(step);
			player.Profile[TUTORIAL] = (checkPoint >= TUTORIAL_LAST_STEP) ? TUTORIAL_DONE : checkPoint;
			answer[TUTORIAL] = player.Profile[TUTORIAL].DeepClone();
		}
	}
}
