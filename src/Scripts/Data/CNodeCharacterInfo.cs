/*
 * Parses one character entry of a node from a JSON-style dictionary into three parts: base
 * identity and stats, extra spawn and summon data, and a filtered list of conditional buffs.
 * LoadJSON builds BaseInfo and ExtraInfo from the same dictionary. It then checks each entry under
 * "Buffs" with BuffInfo.Init and keeps only those that pass. Several keys have alternate names or
 * fallbacks, and absent keys leave defaults such as level 1 or null collections. The (id, skins)
 * constructor builds only the base part, so Extra and ListBuff stay null for such instances.
 */
using MOBA;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class CNodeCharacterInfo
{
    /// <summary>
    /// Kinds of trigger a buff condition string can parse into; BuffInfo.Init picks one from the
    /// prefix of that string.
    /// </summary>
    public enum ConditionType
    {
        HP,
        HPPercent,
        Time,
        Hit,
        BeingCrownControl,
        BeingKilled,
        CharacterAppear,
    }

    /// <summary>
    /// Identity, placement and growth stats of a character; properties can only be changed from
    /// outside through the Set methods below.
    /// </summary>
    public class BaseInfo
    {
        // property
        public UInt16 Index { get; private set; }
        public string ID { get; private set; }
        public string Skins { get; private set; }
        public Vector3 Position { get; private set; }
		public int Level { get; private set; }
		public int LevelOffset  { get; private set; }
        public int Star { get; private set; }
		public int Grade { get; private set; }
		public List<UInt16> ListSkillLevel { get; private set; }
        public bool IsBoss { get; private set; }

		/// <summary>
		/// Label looked up in CDataManager's scale table on every read of Scale or ParticleScale;
		/// the empty default means no lookup happens.
		/// </summary>
		private string mScaleLabel = string.Empty;

        public float Scale
        {
            get
            {
                // Falls back to 1 both when no label was given and when the label has no matching
                // scale entry.
                if (mScaleLabel != string.Empty)
                {
                    JScaleInfo scaleInfo = CDataManager.Instance.GetScaleInfo(mScaleLabel);
                    if (scaleInfo != null)
                    {
                        return scaleInfo.Scale;
                    }
                }
                return 1f;
            }
        }
        public float ParticleScale
        {
            get
            {
                // Same lookup and fallback as Scale but returns the particle factor, so both
                // values stay tied to one label.
                if (mScaleLabel != string.Empty)
                {
                    JScaleInfo scaleInfo = CDataManager.Instance.GetScaleInfo(mScaleLabel);
                    if (scaleInfo != null)
                    {
                        return scaleInfo.ParticleScale;
                    }
                }
                return 1f;
            }
        }

        // constructor
        public BaseInfo(string id, string skins)
        {
            // Only ID and Skins are set here; the rest keep type defaults, such as Level 0 and a
            // null ListSkillLevel, unlike the dictionary constructor, which defaults Level, Star
            // and Grade to 1.
            ID = id;
            Skins = skins;
        }

        public BaseInfo(Dictionary<string, object> data)
        {
            // "CharIndex" wins over "Index" when both are present; the value must parse as UInt16
            // (0 to 65535) or Parse throws.
            if (data.ContainsKey("CharIndex"))
            {
                Index = UInt16.Parse(data["CharIndex"].ToString());
            }
            else if (data.ContainsKey("Index"))
            {
                Index = UInt16.Parse(data["Index"].ToString());
            }
            else
            {
                Index = 0;
            }

            // Same precedence for the ID: "CharID" first, then "ID", else null.
            if (data.ContainsKey("CharID"))
            {
                ID = data["CharID"].ToString();
            }
            else if (data.ContainsKey("ID"))
            {
                ID = data["ID"].ToString();
            }
            else
            {
                ID = null;
            }

            // A present but null "Skins" value is treated like a missing key, giving an empty
            // string.
            if (data.ContainsKey("Skins") && data["Skins"] != null)
            {
                Skins = data["Skins"].ToString();
            }
            else
            {
                Skins = String.Empty;
            }

            if (data.ContainsKey("Scale"))
            {
                mScaleLabel = data["Scale"].ToString();
            }
            else
            {
                mScaleLabel = string.Empty;
            }

            if (data.ContainsKey("Pos"))
            {
                // The position is written as space-separated components, e.g. "1 0 2".
                Position = CGameUtility.ConvertStringToVector3(data["Pos"].ToString(), ' ');
            }
            else
            {
                Position = Vector3.zero;
            }

            // A missing level defaults to 1, while a missing offset below defaults to 0.
            if (data.ContainsKey("Lv"))
            {
                Level = Int32.Parse(data["Lv"].ToString());
            }
            else
            {
                Level = 1;
            }

			if (data.ContainsKey("LvOffset"))
			{
				LevelOffset = Int32.Parse(data["LvOffset"].ToString());
			}
			else
			{
				LevelOffset = 0;
			}

            if (data.ContainsKey("Star"))
            {
                Star = Int32.Parse(data["Star"].ToString());
            }
			else
			{
				Star = 1;
			}
			
			if (data.ContainsKey("Grade"))
			{
				Grade = Int32.Parse(data["Grade"].ToString());
			}
			else
			{
				Grade = 1;
			}

			// "SkillLV" takes a comma-separated list and wins over "Skills", which uses '|'
			// instead, e.g. "1,2,3" or "1|2|3"; with neither key the list stays null.
			if (data.ContainsKey("SkillLV") && data["SkillLV"] != null)
			{
				ListSkillLevel = new List<UInt16>();
				ListSkillLevel.AddRange(CGameUtility.ConvertStringToArrayUShort(data["SkillLV"].ToString(), ','));
			}
			else if (data.ContainsKey("Skills"))
			{
					ListSkillLevel = new List<UInt16>();
					ListSkillLevel.AddRange(CGameUtility.ConvertStringToArrayUShort(data["Skills"].ToString(), '|'));
			}

            if (data.ContainsKey("Boss"))
            {
                // The text must be one Boolean.Parse accepts, such as "true" or "False"; any other
                // text throws.
                IsBoss = Boolean.Parse(data["Boss"].ToString());
            }
            else
            {
                IsBoss = false;
            }
        }

        // setter method
        public void SetID(string id)
        {
            ID = id;
        }

        public void SetLevel(int level)
        {
            Level = level;
        }

        public void SetGrade(int grade)
        {
            Grade = grade;
        }

        public void SetStar(int star)
        {
            Star = star;
        }

        public void SetPostion(Vector3 pos)
        {
            Position = pos;
        }

		public void SetSkillLevel(List<UInt16> skillLevels)
		{
			// Keeps the caller's list itself, so later changes to that list show through here.
			ListSkillLevel = skillLevels;
		}
    }

    /// <summary>
    /// Timing, recall and summon settings read from the same dictionary as BaseInfo; each absent
    /// key leaves a default or null.
    /// </summary>
    public class ExtraInfo
    {
        public int EnteredTime { get; private set; }
        public int RecallHP { get; private set; }
        public UInt16[] RecallIndexes { get; private set; }
        public bool IsSummonedMonster { get; private set; }
        public bool IsSummoned { get; private set; }
        public List<UInt16[]> ListSummonedIndexes { get; private set; }
        public Vector3[] TargetPositions { get; private set; }

        // constructor
        public ExtraInfo(Dictionary<string, object> data)
        {
            // An absent "EnteredTime" leaves 0; a present value is multiplied by 1000, so "3"
            // becomes 3000.
            if (data.ContainsKey("EnteredTime"))
            {
                EnteredTime = Int32.Parse(data["EnteredTime"].ToString()) * 1000;
            }

            if (data.ContainsKey("RecallHP"))
            {
                RecallHP = Int32.Parse(data["RecallHP"].ToString());
            }
            else
            {
                // -999999 is stored when "RecallHP" is absent.
                RecallHP = -999999;
            }

            if (data.ContainsKey("RecallIndexes"))
            {
                RecallIndexes = CGameUtility.ConvertStringToArrayUShort(data["RecallIndexes"].ToString(), '|');
            }
            else
            {
                RecallIndexes = null;
            }

            // The constructor always clears IsSummoned; only SetSemmoned can turn it on.
            IsSummoned = false;

            if (data.ContainsKey("SummonedMonster"))
            {
                IsSummonedMonster = Boolean.Parse(data["SummonedMonster"].ToString());
            }
            else
            {
                IsSummonedMonster = false;
            }

            // "1_2|3" splits on '|' into groups and on '_' within each group, giving [[1, 2],
            // [3]]; every piece must parse as UInt16.
            if (data.ContainsKey("SummonedIndexes"))
            {
                //parse string indexes
                List<string[]> arrStrIdx = new List<string[]>();
                string[] arrTmp = data["SummonedIndexes"].ToString().Split('|');
                for (int i = 0; i < arrTmp.Length; i++)
                {
                    arrStrIdx.Add(arrTmp[i].Split('_'));
                }

                //new summoned Indexes
                ListSummonedIndexes = new List<UInt16[]>();
                for (int i = 0; i < arrStrIdx.Count; i++)
                {
                    ListSummonedIndexes.Add(new UInt16[arrStrIdx[i].Length]);
                    for (int j = 0; j < arrStrIdx[i].Length; j++)
                    {
                        ListSummonedIndexes[i][j] = UInt16.Parse(arrStrIdx[i][j]);
                    }
                }
            }
            else
            {
                ListSummonedIndexes = null;
            }

            if (data.ContainsKey("TargetPos"))
            {
                // Vectors are separated by '|' and their components by a space, e.g. "1 0 2|3 0
                // 4".
                TargetPositions = CGameUtility.ConvertStringToArrayVector3(data["TargetPos"].ToString(), '|', ' ');
            }
            else
            {
                TargetPositions = null;
            }
        }

        // setter method
        public void SetEnteredTime(int time)
        {
            EnteredTime = time;
        }

        public void SetSemmoned(bool isSummoned)
        {
            IsSummoned = isSummoned;
        }

        public void SetTargetPositions(Vector3[] pos)
        {
            // Stores the caller's array, not a copy.
            TargetPositions = pos;
        }
    }

    /// <summary>
    /// One conditional buff: an ID, its raw Value dictionary, and a parsed trigger. ID and Value
    /// stay unset until Init succeeds.
    /// </summary>
    public class BuffInfo
    {
        public int ID
        {
            get;
            private set;
        }
        public Dictionary<string, object> Value
        {
            get;
            private set;
        }
        public string ConditionFunction
        {
            get;
            private set;
        }
        public ConditionType Condition
        {
            get;
            private set;
        }
        public int ConditionValueInt
        {
            get;
            private set;
        }
        public float ConditionValueFloat
        {
            get;
            private set;
        }
        public string ConditionValueString
        {
            get;
            private set;
        }

        public BuffInfo()
        {
        }

        public bool Init(Dictionary<string, object> data)
        {
            // Returns false without touching any property when ID, Value or Condition is missing.
            // The condition is split on '_': two parts mean a prefix with an argument, one part
            // means a bare keyword, and any other count is rejected. A rejection nulls
            // strCondition, which logs an error and returns false; ID and Value are set only on
            // success.
            if (data.ContainsKey("ID") && data.ContainsKey("Value") && data.ContainsKey("Condition"))
            {
                string strCondition = data["Condition"].ToString();

                // Stored before validation, so it keeps the raw text even when Init then returns
                // false.
                ConditionFunction = strCondition;

                string[] strParsedCondition = strCondition.Split('_');

                if (strParsedCondition.Length == 2)                        // condition has 2 parts
                {
                    if (strCondition.StartsWith("hp"))                    // hp
                    {
                        // "hp_50%" strips the trailing '%' and gives 50 / 100 = 0.5; "hp_50"
                        // instead stores 50 as an int.
                        if (strCondition.EndsWith("%"))                    // HP percent
                        {
                            Condition = ConditionType.HPPercent;
                            strParsedCondition[1] = strParsedCondition[1].Substring(0, strParsedCondition[1].Length - 1);
                            ConditionValueFloat = int.Parse(strParsedCondition[1]) / 100.0f;
                        }
                        else                                            // HP value
                        {
                            Condition = ConditionType.HP;
                            ConditionValueInt = int.Parse(strParsedCondition[1]);
                        }
                    }
                    else if (strCondition.StartsWith("time"))        // time count
                    {
                        Condition = ConditionType.Time;
                        // Multiplied by 1000, so "time_5" gives 5000.
                        ConditionValueInt = int.Parse(strParsedCondition[1]) * 1000;
                    }
                    else if (strCondition.StartsWith("hit"))        // hit count
                    {
                        Condition = ConditionType.Hit;
                        ConditionValueInt = int.Parse(strParsedCondition[1]);
                    }
                    else if (strCondition.StartsWith("appear"))    // character appear
                    {
                        Condition = ConditionType.CharacterAppear;
                        // The text after '_' is kept as is, with no parsing.
                        ConditionValueString = strParsedCondition[1];
                    }
                    else                                            // invalid
                    {
                        strCondition = null;
                    }
                }
                else if (strParsedCondition.Length == 1)                // condition has only one part
                {
                    // Only a single-part string can match "die" or "cc"; "die_1" has two parts and
                    // falls to the invalid branch above.
                    if (strCondition.StartsWith("die"))                // being killed
                    {
                        Condition = ConditionType.BeingKilled;
                    }
                    else if (strCondition.StartsWith("cc"))            // being crown controlled
                    {
                        Condition = ConditionType.BeingCrownControl;
                    }
                    else                                                // invalid
                    {
                        strCondition = null;
                    }
                }
                else                                                    // unknown
                {
                    strCondition = null;
                }

                if (strCondition !=  null)
                {
                    ID = int.Parse(data["ID"].ToString());
                    // The cast throws if "Value" is not a Dictionary<string, object>.
                    Value = (Dictionary<string, object>)data["Value"];

                    JCore.JLog.Log(JCore.JLogSystem.ELogType.Notice, "valid condition \"" + data["Condition"].ToString() + "\"");

                    return true;
                }
                else
                {
                    JCore.JLog.Log(JCore.JLogSystem.ELogType.Error, "invalid condition \"" + data["Condition"].ToString() + "\"");
                }
            }
            return false;
        }
    }

    /// <summary>
    /// A lighter ID-plus-Value pair with no condition; each property stays at its default when its
    /// key is missing.
    /// </summary>
    public class Buff
    {
        public int ID
        {
            get;
            private set;
        }
        public Dictionary<string, object> Value
        {
            get;
            private set;
        }

        // constructor
        public Buff(Dictionary<string, object> data)
        {
            if (data.ContainsKey("ID"))
            {
                ID = int.Parse(data["ID"].ToString());
            }
            if (data.ContainsKey("Value"))
            {
                Value = (Dictionary<string, object>)data["Value"];
            }
        }
    }

    private BaseInfo mBaseInfo;
    private ExtraInfo mExtraInfo;
    /// <summary>
    /// Null unless the source dictionary had a "Buffs" key.
    /// </summary>
    private List<BuffInfo> mListBuffInfo;

    // property
    public BaseInfo Base { get { return mBaseInfo; } }
    public ExtraInfo Extra { get { return mExtraInfo; } }
    public List<BuffInfo> ListBuff { get { return mListBuffInfo; } }

    public CNodeCharacterInfo(Dictionary<string, object> data)
    {
        LoadJSON(data);
    }

    public CNodeCharacterInfo(string id, string skins)
    {
        mBaseInfo = new BaseInfo(id, skins);
    }

    // public method
    public void LoadJSON(Dictionary<string, object> data)
    {
        // Both parts read the same dictionary, so one JSON entry carries base and extra keys side
        // by side.
        mBaseInfo = new BaseInfo(data);
        mExtraInfo = new ExtraInfo(data);
        if (data.ContainsKey("Buffs"))
        {
            mListBuffInfo = new List<BuffInfo>();
            // "Buffs" must be a List<object> of Dictionary<string, object> entries or the casts
            // throw; entries whose Init fails are skipped, so the list may end up shorter or
            // empty.
            List<object> arrayBuffs = (List<object>)data["Buffs"];
            int count = arrayBuffs.Count;
            for (int i = 0; i < count; ++i)
            {
                var buff = new BuffInfo();
                if (buff.Init((Dictionary<string, object>)arrayBuffs[i]))
                {
                    mListBuffInfo.Add(buff);
                }
            }
        }
    }
}
