/*
 * Builds the text of the hero info panel's attribute tab for the chosen character. OnInit finds
 * the board and its four Text components under the parent panel. Each OnEnter runs _Refresh, which
 * brings the character's level data up to its level and star, then walks an element-specific list
 * of attribute fields. It writes one localized, scaled and rounded line per field, then fills in
 * the description and the comma-joined team and enemy names from the character's fate data.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using MOBA;
using System.Text;

public class CHeroInfoAttributeBoard : CHeroInfoBaseBoard
{

    /// <summary>
    /// Kept separately from the base class's ParentPanel, which OnInit treats as the GameObject to
    /// search for "Board_Attribute".
    /// </summary>
    CHeroInfoPanel parentPanel;

    private Text m_DisplayAttribute;
    private Text m_DisplayDescription;

    private Text m_DisplayTeam;
    private Text m_DisplayEnemies;

    public CHeroInfoAttributeBoard(GameObject parent, CHeroInfoPanel heroInfoV2)
        : base(parent, heroInfoV2)
    {
        parentPanel = heroInfoV2;
    }

    public override void OnInit()
    {
        base.OnInit();

        Board = CGameUtility.FindObject(ParentPanel, "Board_Attribute");

        m_DisplayAttribute = CGameUtility.FindObject(Board, "Attribute").GetComponent<Text>();

        m_DisplayDescription = CGameUtility.FindObject(Board, "Description").GetComponent<Text>();

        m_DisplayTeam = CGameUtility.FindObject(Board, "contentTeam").GetComponent<Text>();

        m_DisplayEnemies = CGameUtility.FindObject(Board, "contentEnemies").GetComponent<Text>();
    }

    public override void OnEnter()
    {
        _Refresh();
    }

    public override void SetActive(bool val)
    {
        base.SetActive(val);
    }

    private void _Refresh() 
    {
        StringBuilder sb = new StringBuilder();

        JCharacter chara = GetChosenChar();

        // Runs before the bonus reads below, because GetQualityBonus is read from this same
        // LevelData.
        chara.LevelData.ApplyLevelup(chara.Level, chara.Star);

        Dictionary<string, object> gradeData = chara.GetGradeBonus();
        Dictionary<string, object> qualityData = chara.LevelData.GetQualityBonus(chara.Quality);
        Dictionary<string, float> additionData = chara.AdditionalData.GetData();
        EElemental elem = chara.Info.Element;
        
        // Each entry is an attribute field number, and an entry of zero stands for a blank line
        // between groups of attributes.
        int[] display = CGameUtility.GetAttributeDisplay(elem);

        for (int i = 0; i < display.Length; ++i)
        {
            // Casting through byte keeps only the low eight bits of each entry before it becomes
            // an enum value.
            EEntityDataFields field = (EEntityDataFields)(byte)display[i];
            string fieldName = field.ToString();
            
            if ((byte)field == 0)
                sb.Append("\n");
            else
            {
                float addVal = 0;
                float val = 0;
                // The base value and the bonus come back separately through val and addVal; the
                // two are scaled and rounded on their own below.
                float dispVal = CGameUtility.GetDisplayValue(chara, gradeData, qualityData, additionData, field, out val, out addVal);
                
                // The value is scaled per attribute and then rounded for display, so a raw 0.153
                // with a scale of 100 becomes 15.3 and shows as 15.
                val *= CDataManager.Instance.GetAttributeScale(fieldName);
                val = Mathf.RoundToInt(val);
    
                sb.AppendFormat("{0}: {1}", CLanguageManager.LoadKey("txt" + fieldName.ToLower()), val);

                // The bonus is shown only when it is nonzero, giving a line such as "Attack: 120
                // (15)".
                if (addVal != 0)
                {
                    addVal *= CDataManager.Instance.GetAttributeScale(fieldName);
                    addVal = Mathf.RoundToInt(addVal);

                    sb.AppendFormat(" ({0})", addVal);
                }

                sb.AppendLine();
            }
        }
        
        m_DisplayAttribute.text = sb.ToString();
        m_DisplayDescription.text = CLanguageManager.LoadKey(chara.Info.Description);

        // Both fields are cleared first: the loops below append with +=, and a character without
        // fate data returns early and should show them empty.
        m_DisplayTeam.text = string.Empty;
        m_DisplayEnemies.text = string.Empty;

        JFateDisplay fate = CDataManager.Instance.GetFateDisplayByCharID(chara._ID);

        if (fate == null) return;
        
        // TeamName holds '|'-separated language keys; each one is localized and joined with ", ",
        // so "a|b" shows as "A, B". An empty TeamName gives a single empty key.
        string[] team = fate.TeamName.Split(new[] {'|'});

        for (int i = 0; i < team.Length; ++i)
            if(i == team.Length - 1)
                m_DisplayTeam.text += CLanguageManager.LoadKey(team[i]);
            else
                m_DisplayTeam.text += CLanguageManager.LoadKey(team[i]) + ", ";

        string[] enemies = fate.EnemyName.Split(new[] { '|' });

        for (int i = 0; i < enemies.Length; ++i)
            if (i == enemies.Length - 1)
                m_DisplayEnemies.text += CLanguageManager.LoadKey(enemies[i]);
            else
                m_DisplayEnemies.text += CLanguageManager.LoadKey(enemies[i]) + ", ";
    }

    /// <summary>
    /// Walks every grade below the current one, from grade minus one down to 1, so grade 3 visits
    /// the item lists of grades 2 and 1 and grade 1 or less visits none. For each item id it takes
    /// the first matching ListItemInfo entry and moves each nonzero attribute whose key equals the
    /// field's name from addVal into val, leaving their sum unchanged.
    /// </summary>
    private void CorrectAddtionalData(ref float val, ref float addVal, EEntityDataFields field)
    {
        int grade = GetChosenCharCurrentGrade();

        while (grade > 1)
        {
            grade--;

            string[] itemIds = GetItemListByGrade(grade);

            for (int i = 0; i < itemIds.Length; i++)
            {
                for (int j = 0; j < CDataManager.Instance.ListItemInfo.Count; j++)
                {
                    if (!CDataManager.Instance.ListItemInfo[j]._ID.Equals(itemIds[i]))
                        continue;

                    Dictionary<string, object> att = CDataManager.Instance.ListItemInfo[j].Attributes;

                    foreach (KeyValuePair<string, object> itemData in att)
                    {
                        string key = itemData.Key;
                        float equipVal = float.Parse(itemData.Value.ToString());

                        if (equipVal == 0)
                            continue;

                        if (!key.Equals(field.ToString()))
                            continue;

                        val += equipVal;
                        addVal -= equipVal;
                    }

                    break;
                }
            }
        }
    }
}
