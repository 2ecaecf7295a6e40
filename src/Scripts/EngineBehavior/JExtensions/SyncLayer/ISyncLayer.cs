/*
 * Sync layer contract that reports a sync time and advances through Update.
 */
using UnityEngine;

interface ISyncLayer
{
    int GetSyncTime();
    void Update();
}
