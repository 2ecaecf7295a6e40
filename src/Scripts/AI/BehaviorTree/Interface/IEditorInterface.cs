/*
 * Lets a behavior tree editor get the entity it belongs to.
 */
using JBehaviorTree;

public interface IBehaviorTreeEditor
{
	CEntity GetObjectEntity ();
}
