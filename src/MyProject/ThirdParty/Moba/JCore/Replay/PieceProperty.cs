/*
 * Unity component that only stores per-piece numeric settings on a GameObject and has no behavior.
 */
using UnityEngine;

public class PieceProperty : MonoBehaviour {
    public int Index;
    public int LimitedTime;
    public float StartingPoint;
    public float RecallSpacing;
}
