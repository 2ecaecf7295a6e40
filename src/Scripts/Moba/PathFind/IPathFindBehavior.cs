/*
 * Path-following behavior that sets a target and is then stepped manually with a time step.
 */
using UnityEngine;

interface IPathFindBehavior
{
    void SetTarget(Vector3 target);
    void ManualFixedUpdate(float dt);
}
