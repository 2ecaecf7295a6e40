/*
 * Byte-sized enum that names the stages of a match-ending sequence.
 */
using UnityEngine;

namespace MOBA
{
    public enum EMatchEnding : byte
    {
        Beginning,
        ShowResult,
        Win,
        Lose,
        Error,
        ClearParticle,
        Tracking,
        Ending
    }
}
