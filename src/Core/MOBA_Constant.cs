/// <summary>
/// Constants of the battle display.
/// FORMATCODE_*: the one-character codes put in front of (or after) a damage label; the damage font draws each
/// code as the icon of its element or hit status. The codes of the other elements and statuses are written
/// where they are used (CCharacter.GetFormatCodeDamageElement): these must differ from them.
/// </summary>
public static class MOBA_Constant
{
	#region Format code: element
	public const string FORMATCODE_PHYSICAL = "*";
	public const string FORMATCODE_DARKNESS = "@";
	public const string FORMATCODE_LIGHT = "#";
	#endregion

	#region Format code: hit status
	public const string FORMATCODE_MISS = "~";
	public const string FORMATCODE_BLOCK = "<";
	public const string FORMATCODE_ABSORB = ">";
	#endregion
}
