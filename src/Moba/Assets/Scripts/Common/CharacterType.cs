/// <summary>
/// The kind of character or object placed on a map, as set on its EntityProperty or RuneProperty.
/// The order follows MOBA.ECharacterType.
/// </summary>
public enum CharacterType
{
	Hero,
	Creep,
	Barrack,
	Tower,
	Dragon,
	Turret,
	NpcBuilding,
	NpcCreep,
	Object,
}
