/*
 * Byte-backed enums for a node's skin choice and its search state.
 */
using UnityEngine;

public enum NodeSkinOption : byte
{
    DEFAULT = 0,
    BEHAVIORTREE = 1,
}

public enum NodeState : byte
{
    Start = 0,
    End,
    Idle,
    Checked,
    Checking,
    IsWay,
}
