/*
 * Holds a cached buff that breaks on interruption. If the character moves more than DELTA_MOVE
 * from where it stood when the buff was initialized, or becomes stunned, before the
 * catchinterrupttime countdown ends, the buff asks the character to remove the cached buff and
 * then stops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JCore;
using MOBA;

public class CBuffCatchInterrupt : CBuffBase
{
	private ushort cacheudid;
	
	private EAnimState animState;

	private Vector3 oldPos;

	private CCharacterController controller;

	/// <summary>
	/// Distance in world units from the starting position that counts as an interruption.
	/// </summary>
	private float DELTA_MOVE = 5f;
	
	public CBuffCatchInterrupt(CCharacter character, int id, Dictionary<string, object> values) : base(character, id, values)
	{
	}
	
	public override void InitBuff()
	{
		cacheudid = Convert.ToUInt16(Values["cacheudid"].ToString());
		animState = (EAnimState)Convert.ToUInt16(Values["animstate"].ToString());

		controller = Character.UnityGameObject.GetComponent<CCharacterController>();

		// The starting position is captured at InitBuff, so distance is measured from where the
		// character stood then.
		oldPos = Character.UnityGameObject.transform.position;
	}
	
	public override void InstanceBuff()
	{
		buffTimer.SetCountDown(Convert.ToSingle(Values["catchinterrupttime"].ToString()));
	}

	public override void UpgradeBuff()
	{
	}

	public override void UpdateBuff(float deltaTime)
	{
		buffTimer.Update(deltaTime);
		if(buffTimer.IsJustDone())
		{	
			// Running out of time stops only this buff and leaves the cached buff in place.
			this.eState = EBuffState.Stop;
		}
		
		if (JCore.JMathHelper.Distance(Character.UnityGameObject.transform.position, oldPos) > DELTA_MOVE || Character.IsStun())
		{
			// Movement or a stun removes the cached buff as well as stopping this one.
			Character.ActionRemoveCacheBuff(cacheudid);
			this.eState = EBuffState.Stop;
		}
	}

	public override void StopBuff()
	{
		// nothing to do!
	}

	public override void DestroyBuff()
	{
	}
}
