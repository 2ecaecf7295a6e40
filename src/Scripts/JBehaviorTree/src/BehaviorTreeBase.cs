/*
 * Behavior node results and the delegate type that returns them, with Failure as 0.
 */
using UnityEngine;

namespace JBehaviorTree
{
	public delegate BehaviorReturnCode BehaviorReturn ();
	
	public enum BehaviorReturnCode
	{
		Failure = 0,
		Success = 1,
		Running = 2
	}
}
