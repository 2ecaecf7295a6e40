/// <summary>
/// A gem as the jeweller handles it (CJewellerController keeps a list of them).
/// The player's gems are JGem items; this type carries no data of its own.
/// </summary>
public class CGem
{
}
