/// <summary>
/// Carries a CRuneData value through its Rune property.
/// </summary>
public class CJsonMapInfo
{
    public CRuneData Rune { get; set; }
}
