/// <summary>
/// Holds a hook node's starting move value and two character arrays, one for the player's side and
/// one for the enemy side. Each stays zero or null until assigned.
/// </summary>
public class CHookNodeConfig
{
	private float mMoveAtStarting;

	private CNodeCharacterInfo[] mMyCharacters;

	private CNodeCharacterInfo[] mEnemyCharacters;

	public float MoveAtStarting
	{
		get
		{
			return mMoveAtStarting;
		}
		set
		{
			mMoveAtStarting = value;
		}
	}

	public CNodeCharacterInfo[] MyCharacters
	{
		get
		{
			return mMyCharacters;
		}
		set
		{
			mMyCharacters = value;
		}
	}

	public CNodeCharacterInfo[] EnemyCharacters
	{
		get
		{
			return mEnemyCharacters;
		}
		set
		{
			mEnemyCharacters = value;
		}
	}
}
