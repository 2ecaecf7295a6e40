/*
 * Builds the two team rosters for a multiplayer match from a dictionary keyed "0" (team A) and "1"
 * (team B). Each key holds a "ListHero" list of character dictionaries that become JCharacter
 * objects. When only one team is present, the other roster is filled with the same characters.
 * IsServer starts false and MyTeam is left for callers to set.
 */
using System.Collections.Generic;
using UnityEngine;

public class JMultiMatchInfo
{
	//! constructor
	public JMultiMatchInfo(Dictionary<string, object> data)
	{
		this.IsServer = false;
		LoadJSON (data);
	}

	//! properties
	#region properties
	public List<JCharacter> ListCharacterTeamA{ get{ return mListCharacterTeamA; } }
	public List<JCharacter> ListCharacterTeamB{ get{ return mListCharacterTeamB; } }

	public MOBA.ETeam MyTeam{ get; set; }
	public bool IsServer { get; set; }
	#endregion //properties

	//! variables
	#region variables
	private List<JCharacter> mListCharacterTeamA;
	private List<JCharacter> mListCharacterTeamB;
	#endregion //variables

	//! methods
	#region methods
	public void LoadJSON(Dictionary<string, object> data)
	{
		if (data.ContainsKey ("0"))
		{
			// An existing list is cleared and reused, so references handed out earlier see the new
			// roster.
			if (mListCharacterTeamA == null)
			{
				mListCharacterTeamA = new List<JCharacter>();
			}
			else
			{
				mListCharacterTeamA.Clear ();
			}

			var dictD1 = data ["0"] as Dictionary<string, object>;
			List<object> listMeatDataObject = (List<object>)dictD1 ["ListHero"];
			for (int i = 0; i < listMeatDataObject.Count; i++)
			{
				JCharacter characterData = new JCharacter ((Dictionary<string, object>)listMeatDataObject [i]);
				mListCharacterTeamA.Add (characterData);
			}
		}

		if (data.ContainsKey ("1"))
		{
			if (mListCharacterTeamB == null)
			{
				mListCharacterTeamB = new List<JCharacter>();
			}
			else
			{
				mListCharacterTeamB.Clear ();
			}

			var dictD1100 = data ["1"] as Dictionary<string, object>;
			List<object> listOppDataObject = (List<object>)dictD1100["ListHero"];
			for (int i = 0; i < listOppDataObject.Count; i++)
			{
				JCharacter characterData = new JCharacter((Dictionary<string, object>)listOppDataObject [i]);
				mListCharacterTeamB.Add(characterData);
			}
		}

		// With only "0" present, team B becomes a new list holding the same JCharacter objects as
		// team A. The elements are shared, not copied.
		if (data.ContainsKey ("0") && !data.ContainsKey ("1")) 
		{
			mListCharacterTeamB = new List<JCharacter>();
			mListCharacterTeamB.AddRange (mListCharacterTeamA);
		}

		// Likewise, with only "1" present, team A mirrors team B. If neither key is present, both
		// lists keep their earlier state, which is null on a first load.
		if (data.ContainsKey ("1") && !data.ContainsKey ("0")) 
		{
			mListCharacterTeamA = new List<JCharacter>();
			mListCharacterTeamA.AddRange (mListCharacterTeamB);
		}
	}
	#endregion //methods
}
