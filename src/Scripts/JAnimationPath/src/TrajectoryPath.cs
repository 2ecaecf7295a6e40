/*
 * Trajectory curve kinds and a path contract. A path is configured by Init, started by Start,
 * stepped with Calculate, and checked through IsComplete and GetProgress.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JAnimationPath
{
    public enum ETrajectoryType
    {
        Zero,
        Linear,
        EaseInQuad,
        EaseOutQuad,
        EaseInOutQuad,
        EraseInBack,
        EraseOutBack,
        EraseInOutBack,
        Throw,
        KnockBack
    }

    public interface ITrajectoryPath
    {
        void Init (Dictionary<string, object> extraData);
        Vector3 Calculate (float dt);

        bool IsComplete ();

        void Start ();

        float GetProgress ();
    }

    
}
