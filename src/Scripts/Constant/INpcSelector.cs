/*
 * Contract for selectors, configured from a string-keyed dictionary, that choose a target
 * character or point for an owner.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MOBA
{
    internal interface INpcSelector
    {
        void Init(Dictionary<string, object> extraData);

        CCharacter SelectUnit(CEntity owner);

        Vector3 SelectPoint(CEntity owner);
    }
}
