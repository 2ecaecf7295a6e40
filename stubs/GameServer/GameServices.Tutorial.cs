// The plain stand-in of the game's HTTP server: the tutorial's starting hero (choose_started_hero), picked after the hook intro.
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// The hero that CStartingHeroPanel sends (its "choice") joins the player's ListHero at its default star, grade and
	/// quality (Data/Characters.json), kept on the player so that the next /data load hands it back: the login then
	/// goes past the hook intro (CLoginPanel starts it only for a player with no hero). The client reads the hero from
	/// the answer's profile (ListHero); a hero it owns already is not given twice.
	/// </summary>
	public partial class GameServices
	{
		public const int ERROR_STARTED_HERO = 404;			// no hero of that id

		// choose_started_hero {choice}: false when the choice is not a hero
		private bool _ChooseStartedHero(Player player, string heroID, JsonObject answer)
		{
			JsonObject info = _CharacterInfo(heroID);
			if (info == null || _ListOf(heroID) != LIST_HERO)
			{
				return false;
			}
			if (_FindCharacter(player, heroID) != null)
			{
				return true;
			}

			JsonObject hero = _NewCharacter(heroID, _Number(info["DefaultStar"]), _Number(info["DefaultGrade"]), _Number(info["DefaultQuality"]));
			_ProfileList(player, LIST_HERO).Add(hero);
			_AnswerList(answer, LIST_HERO).Add(hero.DeepClone());
			return true;
		}
	}
}
