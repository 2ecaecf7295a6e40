/// <summary>
/// A gem tablet as the jeweller handles it (CJewellerController keeps a list of them).
/// A hero's tablet is its CGemTabletData; this type carries no data of its own.
/// </summary>
public class CGemTablet
{
}
