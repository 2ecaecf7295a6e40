/// <summary>
/// A piece of a gem tablet as the jeweller handles it (CJewellerController keeps a list of them).
/// This type carries no data of its own.
/// </summary>
public class CGemTabletPiece
{
}
