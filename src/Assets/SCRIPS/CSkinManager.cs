/*
 * Looks up the fixed default skin IDs for a character ID and returns them either as a string array
 * or as one pipe-separated string. Both methods hold the same hand-written table in two separate
 * switch statements, so adding or changing a character's skins means editing both to keep them in
 * step. Neither method touches the static fields, and the methods share no state.
 */
using UnityEngine;
using System.Collections.Generic;

public class CSkinManager
{
	private static Dictionary<string, int> ha;
	private static Dictionary<string, int> hb;

	/// <summary>
	/// Builds a new array on every call, so a caller may change its entries without altering what
	/// later callers get. For example, "h1" gives six entries, "1011" through "1016", while "h20"
	/// gives a single entry.
	/// </summary>
	public static string[] GetDefaultSkins(string characterID)
	{
		// Matching is exact and case-sensitive, so "H1" or " h1" falls to default. A null
		// characterID also reaches default, because a C# string switch does not throw on null.
		switch(characterID)
		{
		case "h1":
			return new string[]
			{"1011","1012","1013","1014","1015","1016"};
		case "h2":
			return new string[]
			{"2011","2012","2013","2014","2015","2016","2017","2018","2019"};
		case "h3":
			return new string[]
			{"3121","3122","3123","3124","3125","3126","3127"};
		case "h4":
			return new string[]
			{"4011","4012","4013","4014","4015","4016"};
		case "h5":
			return new string[]
			{"5011","5012","5013","5014","5015","5016"};
		case "h6":
			return new string[]
			{"6011","6012","6013","6014","6015","6016","6017"};
		case "h7":
			return new string[]
			{"7011","7012","7013","7014","7015","7016"};
		case "h8":
			return new string[]
			{"8011","8012","8013","8014","8015","8016"};
		case "h9":
			return new string[]
			{"9011","9012","9013","9014","9015","9016"};
		case "h10":
			return new string[]
			{"10011","10012","10013","10014","10015","10016"};
		case "h11":
			return new string[]
			{"11011","11012","11013","11014","11015","11016"};
		case "h12":
			return new string[]
			{"12011","12012","12013","12014","12015"};
		case "h13":
			return new string[]
			{"13011","13012","13013","13015","13016"};
		case "h14":
			return new string[]
			{"14011","14012","14013","14014","14015","14016"};
		case "h15":
			return new string[]
			{"15011","15012","15013","15014","15015","15016"};
		case "h16":
			return new string[]
			{"16011","16012","16013","16014","16015","16016"};
		case "h17":
			return new string[]
			{"17011","17012","17013","17014","17015","17016"};
		case "h18":
			return new string[]
			{"18011","18012","18013","18014","18015","18016"};
		case "h19":
			return new string[]
			{"19011","19012","19013","19014","19015","19016"};
		case "h20":
			return new string[]
			{"20011"};
		case "h21":
			return new string[]
			{"21011"};
		case "h22":
			return new string[]
			{"22011","22012","22013","22014","22015","22016"};
		case "h23":
			return new string[]
			{"23011","23012","23013","23014","23015","23016","23017"};
		case "h24":
			return new string[]
			{"24011","24012","24013","24014","24015","24016"};
		case "h25":
			return new string[]
			{"25011","25012","25013","25014","25015","25016"};
		// Unknown IDs yield null rather than an empty array, so callers must check for null before
		// indexing or reading Length.
		default:
			return null;
		}
	}

	/// <summary>
	/// Returns the same IDs as GetDefaultSkins joined with '|'. For example, "h12" gives
	/// "12011|12012|12013|12014|12015", and splitting that on '|' yields the same five entries the
	/// array form returns.
	/// </summary>
	public static string GetStringDefaultSkins(string characterID)
	{
		switch (characterID) {
		case "h1":
			return "1011|1012|1013|1014|1015|1016";
		case "h2":
			return "2011|2012|2013|2014|2015|2016|2017|2018|2019";
		case "h3":
			return "3121|3122|3123|3124|3125|3126|3127";
		case "h4":
			return "4011|4012|4013|4014|4015|4016";
		case "h5":
			return "5011|5012|5013|5014|5015|5016";
		case "h6":
			return "6011|6012|6013|6014|6015|6016|6017";
		case "h7":
			return "7011|7012|7013|7014|7015|7016";
		case "h8":
			return "8011|8012|8013|8014|8015|8016";
		case "h9":
			return "9011|9012|9013|9014|9015|9016";
		case "h10":
			return "10011|10012|10013|10014|10015|10016";
		case "h11":
			return "11011|11012|11013|11014|11015|11016";
		case "h12":
			return "12011|12012|12013|12014|12015";
		case "h13":
			return "13011|13012|13013|13015|13016";
		case "h14":
			return "14011|14012|14013|14014|14015|14016";
		case "h15":
			return "15011|15012|15013|15014|15015|15016";
		case "h16":
			return "16011|16012|16013|16014|16015|16016";
		case "h17":
			return "17011|17012|17013|17014|17015|17016";
		case "h18":
			return "18011|18012|18013|18014|18015|18016";
		case "h19":
			return "19011|19012|19013|19014|19015|19016";
		case "h20":
			return "20011";
		case "h21":
			return "21011";
		case "h22":
			return "22011|22012|22013|22014|22015|22016";
		case "h23":
			return "23011|23012|23013|23014|23015|23016|23017";
		case "h24":
			return "24011|24012|24013|24014|24015|24016";
		case "h25":
			return "25011|25012|25013|25014|25015|25016";
		// As in the array form, an unknown or null ID gives null, not an empty string.
		default:
			return null;
		}
	}
}
