/*
 * Position, size, speed and wait checks a path finder needs from a mover.
 */
using UnityEngine;

interface IPathFindController
{
    void SetPosition(Vector3 pos);
    Vector3 GetPosition();
    int GetObjectSize();
    float GetSpeed();
    void RefreshObstacles();
    bool ShouldWait(JNode checkPointNode);
}
