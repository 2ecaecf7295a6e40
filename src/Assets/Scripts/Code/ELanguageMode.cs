using MOBA;

/// <summary>
///  The language names of the older popups, as values of CLanguageManager.defaultLanguage (MOBA.ELanguage).
/// </summary>
public static class ELanguageMode
{
	public const ELanguage ENGLISH = ELanguage.EN;
}
