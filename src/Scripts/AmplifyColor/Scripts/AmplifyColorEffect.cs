/*
 * Quality levels for the color effect, either Mobile or Standard.
 */
using UnityEngine;

namespace AmplifyColor
{
    public enum Quality
    {
        Mobile,
        Standard
    }
}
