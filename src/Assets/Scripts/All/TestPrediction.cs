/*
 * Each physics step, casts eight straight probes from this object's position toward fixed
 * horizontal offsets. For each probe, it stores the grid node position that
 * PathFindSystem.PredictedTargetPoint returns.
 */
using UnityEngine;

public class TestPrediction : MonoBehaviour 
{
    int tmp1;
    int tmp2;
    //--
    Vector3[] vPool;
    Vector3[] vSatellite;
    //--
    Vector3 v1;
    Vector3 v2;
    Vector3 v3;
    //--
    PathFindSystem pathFindSys;
    //--
    public float distance = 50f;
    [Range(1, 100)]
    public int loopPerFrame = 1;

    void Start()
    {
        // Reads the existing singleton, so PathFindSystem.GetInstance must run before this Start,
        // otherwise later calls hit null.
        pathFindSys = PathFindSystem.Instance;
        vSatellite = new Vector3[8];
        vPool = new Vector3[8];
        // Offsets are scaled once here, so changing distance after Start has no effect; diagonal
        // entries reach distance times 1.414, about 70.7 for 50.
        vPool[0] = new Vector3(1.0f, 0.0f, 0.0f) * distance;
        vPool[1] = new Vector3(1.0f, 0.0f, 1.0f) * distance;
        vPool[2] = new Vector3(0.0f, 0.0f, 1.0f) * distance;
        vPool[3] = new Vector3(-1.0f, 0.0f, 0.0f) * distance;
        vPool[4] = new Vector3(-1.0f, 0.0f, -1.0f) * distance;
        vPool[5] = new Vector3(0.0f, 0.0f, -1.0f) * distance;
        vPool[6] = new Vector3(1.0f, 0.0f, -1.0f) * distance;
        vPool[7] = new Vector3(-1.0f, 0.0f, 1.0f) * distance;
    }

    void FixedUpdate()
    {
        // Each outer pass overwrites the same eight entries, so loopPerFrame only multiplies the
        // work per physics step.
        for (tmp1 = 0; tmp1 < loopPerFrame; tmp1++)
        {
            for (tmp2 = 0; tmp2 < vPool.Length; tmp2++)
            {
                v1 = transform.position;
                v2 = vPool[tmp2] + v1;
                vSatellite[tmp2] = pathFindSys.PredictedTargetPoint(v1, v2).Position;
            }
        }
    }
}
