/*
 * Character card that also keeps the arena opponent info it is given; a null value leaves the
 * stored info unchanged.
 */
using UnityEngine;

public class CUGUIButtonCharacterArena : CUGUIButtonCharacter
{
	//control
	private JArenaOpponentInfo mArenaOpponentInfo;

    public JArenaOpponentInfo ArenaOpponentInfo
    {
        get { return mArenaOpponentInfo; }
    }

	public void SetArenaOpponentInfo(JArenaOpponentInfo value)
	{
        if (value != null)
			mArenaOpponentInfo = value;
	}
}
