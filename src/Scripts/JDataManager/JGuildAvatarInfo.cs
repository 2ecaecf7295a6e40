/*
 * Adds no members and reuses JAccountAvatarInfo exactly as it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class JGuildAvatarInfo : JAccountAvatarInfo
{
	public JGuildAvatarInfo()
	{	}


}
