using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dynamic part of the path finding grid: the characters in play.
/// RefreshBoard clears the dynamic obstacles of PathFindSystem and marks again the nodes under every living
/// character (within its body radius) with rank UNIT_RANK and the character as mask: such nodes stay walkable, but
/// ways avoid them when they can and the closest-node search with a priority above UNIT_RANK skips them.
/// </summary>
public static class PathFindBoard
{
	private const int UNIT_RANK = 1;

	public static void RefreshBoard()
	{
		PathFindSystem pathFindSystem = PathFindSystem.Instance;
		if (pathFindSystem == null || pathFindSystem.Grid == null)
		{
			return;
		}

		pathFindSystem.BeginUpdateDynamicObstacle();

		if (CEntityManager.Instance == null || CEntityManager.Instance.Characters == null)
		{
			return;
		}

		List<CCharacter> characters = CEntityManager.Instance.Characters;
		for (int i = 0; i < characters.Count; i++)
		{
			CCharacter character = characters[i];
			if (character == null || !character.IsAlive())
			{
				continue;
			}

			GameObject gameObject = character.UnityGameObject;
			if (gameObject == null || !gameObject.activeInHierarchy)
			{
				continue;
			}

			CCharacterData data = character.GetCharacterData();
			float size = data != null ? data.GetBodyRadius() : 0.0f;
			pathFindSystem.UpdateDynamicObstacle(character.GetPosition(), size, UNIT_RANK, character);
		}
	}
}
