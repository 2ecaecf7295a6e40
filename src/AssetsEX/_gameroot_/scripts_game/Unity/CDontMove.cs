/*
 * Pins the transform to the serialized position and rotation every frame, undoing any movement.
 */
using UnityEngine;

public class CDontMove : MonoBehaviour
{
    public Vector3 position;
    public Quaternion rotate;

    void Update()
    {
        transform.position = position;
        transform.rotation = rotate;
    }
}
