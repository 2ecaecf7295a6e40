using UnityEngine;
using System.Collections.Generic;

//
// Player ability information class
//
public class CAbility
{
	// Character ability
	private JCharacter m_pCharacter = null;

	// Game ability json
	private JSkillInfo m_pAbility = null;

	// Ability id & level
	private uint   m_nAbilityID    = 0;
	private ushort m_nAbilityLevel = 0;
	
	// Ability left value & right value
	private int	m_nLeftValue  = 0;
	private int	m_nRightValue = 0;

	// Ability description
	private string	m_strDescription  	= string.Empty;
	private string  m_strField			= string.Empty;
	private string  m_strLeftValue      = string.Empty;
	private string  m_strRightValue    	= string.Empty;
	
	// Constructor for CAbility
	public CAbility( JCharacter character, uint abilityID, ushort abilityLevel )
	{
		// Setup character & ability
		m_pCharacter = character;
		m_nAbilityID = abilityID;
		m_nAbilityLevel = abilityLevel;
		// The skill info is looked up by the id as a decimal string. It may be null, and both
		// description builders then stop early and leave their placeholder text.
		m_pAbility = CDataManager.Instance.GetSkillInfo( m_nAbilityID.ToString( ) );

		// Get description
		GetStatDescription ( );
		// Each builder first writes placeholder text, so a missing or non-stat config still leaves
		// something to display.
		GetSkillDescription ( );
	}
	
	// Get ability field
	public string Field {
		get { return m_strField; }
	}
	// Get ability left value
	public string LeftValue {
		get { return m_strLeftValue; }
	}
	// Get ability right value
	public string RightValue {
		get { return m_strRightValue; }
	}

	// Get ability int left value
	public int nLeftValue {
		get { return m_nLeftValue; }
	}

	// Get ability int right value
	public int nRightValue {
		get { return m_nRightValue; }
	}

	// Get ability description
	public string Description {
		get { return m_strDescription; }
	}
	
	// Convert percent % -> value
	private int ConvertPercentValueToValue( MOBA.EEntityDataFields field, string value )
	{
		// Validate character
		if( m_pCharacter == null )
			return 0;

		// Validate field
		if( field == MOBA.EEntityDataFields.None )
			return 0;

		// Convert field
		string strField = field.ToString( );

		// Get level data by level
		m_pCharacter.LevelData.ApplyLevelup( this.m_pCharacter.Level, m_pCharacter.Star );

		// Get grade & quality bonus
		Dictionary<string, object> dtGradeBonus = m_pCharacter.GetGradeBonus ( );
		Dictionary<string, object> dtQualityBonus = m_pCharacter.LevelData.GetQualityBonus( m_pCharacter.Quality );

		// Get attribute value
		JNetworkLayer.JObjectProperties<float> attribute = m_pCharacter.LevelData.GetAttribute( field );
		// The result is round(total × value / 100), where total is the current attribute plus
		// grade, quality and additional bonuses. For example, a total of 250 and value "12" give
		// 30.
		if( attribute == null )
			return 0;

		// Calculate grade & quality bonus
		float fValue = attribute.CurrentValue;
		// Bonus dictionaries are keyed by the enum name, and their values are parsed from their
		// string form.
		if( dtGradeBonus != null && dtGradeBonus.ContainsKey( strField ) )
		    fValue += float.Parse(dtGradeBonus[ strField ].ToString( ));

		if( dtQualityBonus != null && dtQualityBonus.ContainsKey( strField ) )
		    fValue += float.Parse(dtQualityBonus[ strField ].ToString( ));

		// Add additional data		
		fValue += m_pCharacter.AdditionalData.GetAttributeData( field );

		// Get value
		float fConvertValue = float.Parse( value );

		// Return converted value
		return Mathf.RoundToInt (fValue * fConvertValue / 100);
	}
	
	// Get field localize
	private string GetFieldLocalize( MOBA.EEntityDataFields field )
	{
		// Validate
		if( field == MOBA.EEntityDataFields.None )
			return string.Empty;

		return CLanguageManager.LoadKey( "txt" + field.ToString( ).ToLower( ) );
	}
	
	// Get player stat description
	private void GetStatDescription( )
	{
		// These placeholders stay when the ability is not of type "stat" or its config is missing.
		m_strField = "...............";
		m_strLeftValue = "...";
		m_strRightValue = "...";

		// Get attribute field & value	
		MOBA.EEntityDataFields field = MOBA.EEntityDataFields.None;
	
		// Validate skill
		if( m_pAbility == null )
			return;
		// Check type then return
		if( m_pAbility.Type != "stat" )
			return;

		// Get skill config
		Dictionary<string, object> skill = null;
		skill = this.GetSkillConfig(m_nAbilityID, m_nAbilityLevel);
		if( skill == null )
			return;

		// Keys match by substring. A modify key scales with whatever field has been read so far,
		// which is None if no datafield key came before it.
		foreach( KeyValuePair<string, object> pair in skill )
		{
			// Get attribute field
			if( pair.Key.Contains( "datafield" ) )
			{
				// The stored value is parsed as a byte before the enum cast, so values above 255
				// fail to parse.
				field = (MOBA.EEntityDataFields)(byte.Parse( pair.Value.ToString( ) ));
				m_strField = GetFieldLocalize( field );
			}
			// Get modify value left & right value
			else if( pair.Key.Contains( "modifyvalue" ) )
			{
				float scale = float.Parse( pair.Value.ToString() );
				scale *= CDataManager.Instance.GetAttributeScale(field.ToString());
				// The value is rounded before formatting so the text carries no decimals. For
				// example, 12.4 × scale 10 gives "+124", and -3.6 gives " -4".
				scale = Mathf.RoundToInt( scale );

				m_nLeftValue = Mathf.RoundToInt( scale );
				if( scale >= 0 )
					m_strLeftValue = "+" + scale.ToString( );
				else
					m_strLeftValue = " -" + (-scale).ToString( );
			}
			// Get modify percent left & right value
			else if( pair.Key.Contains( "modifypercent" ))
			{
				float scale = float.Parse( pair.Value.ToString() );
				scale *= CDataManager.Instance.GetAttributeScale(field.ToString());
				// Percent entries are scaled and formatted exactly like flat values. The left
				// value keeps whichever modify key is read last.
				scale = Mathf.RoundToInt( scale );

				m_nLeftValue = Mathf.RoundToInt( scale );
				if( scale >= 0 )
					m_strLeftValue = "+" + scale.ToString( );
				else
					m_strLeftValue = " -" + (-scale).ToString( );
			}
		}
		
		// Get skill config
		skill = this.GetSkillConfig(m_nAbilityID, (ushort)(m_nAbilityLevel + 1));
		
		// Right values come from the next level's config and reuse the field found for the current
		// level. The ushort cast wraps 65535 + 1 to 0.
		foreach( KeyValuePair<string, object> pair in skill )
		{
			// Get modify value left & right value
			if( pair.Key.Contains( "modifyvalue" ) )
			{
				float scale = float.Parse( pair.Value.ToString() );
				scale *= CDataManager.Instance.GetAttributeScale(field.ToString());
				scale = Mathf.RoundToInt( scale );

				m_nRightValue = Mathf.RoundToInt (scale);
				if( scale >= 0 )
					m_strRightValue = "+" + scale.ToString( );
				else
					m_strRightValue = " -" + (-scale).ToString( );
			}
			// Get modify percent left & right value
			else if( pair.Key.Contains( "modifypercent" ))
			{
				float scale = float.Parse( pair.Value.ToString() );
				scale *= CDataManager.Instance.GetAttributeScale(field.ToString());
				scale = Mathf.RoundToInt( scale );

				m_nRightValue = Mathf.RoundToInt( scale );
				if( scale >= 0 )
					m_strRightValue = "+" + scale.ToString( );
				else
					m_strRightValue = " -" + (-scale).ToString( );
			}
		}
	}
	
	// Get skill description
	private void GetSkillDescription( )
	{
		// This placeholder is kept when any lookup below fails.
		m_strDescription = "OoO";
		
		if( m_pAbility == null )
			return;
		
		// Get config skill
		Dictionary<string, object> skill = CDataManager.Instance.GetSkillConfig( m_nAbilityID );
		if( skill == null )
			return;
		
		// Choose base skill level
		Dictionary<string, object> levelUp = CDataManager.Instance.ChoiceBaseSkillLevel( skill, this.m_nAbilityLevel );
		// A base entry is picked for the level and then levelled up. Its keys fill the macros in
		// the ability description.
		if( levelUp == null )
			return;
		
		// Skill level up
		levelUp = CDataManager.Instance.SkillLevelup( skill, levelUp, this.m_nAbilityLevel );
		if( levelUp == null )
			return;
		
		// Expand skill description
		m_strDescription = JCore.JTextHelper.ExpandStringMacro( m_pAbility.Description, levelUp );
	}

	/****************************************************
	 * Utilities
	 * *************************************************/
	// Get ability setting
	private Dictionary<string, object> GetSkillConfig( uint skillID, ushort level )
	{
		// Returns null when the config is missing or its Skill_ID differs from the requested id.
		Dictionary<string, object> config = CDataManager.Instance.GetSkillConfig( skillID );
		if( config == null )
			return null;
		if( skillID != uint.Parse(config[ "Skill_ID" ].ToString( )) )
			return null;

		// Get Config - Level
		List<object> levels = (List<object>)config["Data"];
		// Scans from the end, so the last entry whose level is at or below the requested one wins.
		// For example, entries 1, 5 and 10 with level 7 pick 5.
		for( int i = levels.Count - 1; i >= 0; i-- )
		{
			var td = (Dictionary<string, object>)levels[ i ];
			if( level >= int.Parse( td[ "level" ].ToString( ) ) )
			{
				return CDataManager.Instance.SkillLevelup( config, td, level );
			}
		}

		// A level below every entry falls back to the first entry. An empty Data list throws here.
		var td1 = (Dictionary<string, object>)levels[ 0 ];
		return CDataManager.Instance.SkillLevelup( config, td1, level );
	}
}
