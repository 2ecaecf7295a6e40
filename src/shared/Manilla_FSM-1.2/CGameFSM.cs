/// <summary>
/// Class with no members; it defines no state or behavior.
/// </summary>
class CGameFSM
{

}
