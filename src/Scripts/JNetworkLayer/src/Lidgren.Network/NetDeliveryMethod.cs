/*
 * Why a message is resent: either a delay or a hole in the sequence.
 */
namespace Lidgren.Network
{
    internal enum MessageResendReason
    {
        Delay,
        HoleInSequence
    }
}
